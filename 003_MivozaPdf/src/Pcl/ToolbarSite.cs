namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The value 7 is skipped, so firstData is 8 rather than one past addressCount.
    /// </summary>
    internal enum ToolbarSite: int {activeContainer = 0, node = 1, pathID = 2, previousAddress = 3, previousReason = 4, lockInstance = 5, addressCount = 6, firstData = 8}
}
