namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Several names share a value, for example None and Level0 are both 0. A switch can
    /// hold only one of each pair, and ToString on a shared value may return either name.
    /// </summary>
    internal enum ZlibLevel: int {None = 0, Level0 = 0, BestSpeed = 1, Level1 = 1, Level2 = 2, Level3 = 3, Level4 = 4, Level5 = 5, Default = 6, Level6 = 6, Level7 = 7, Level8 = 8, BestCompression = 9, Level9 = 9}
}
