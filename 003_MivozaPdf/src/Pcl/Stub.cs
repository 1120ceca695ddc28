namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Numbering starts at 1, so default(Stub), which is 0, matches no named member.
    /// </summary>
    internal enum Stub: int {activeContainer = 1, node = 2, pathID = 3, previousAddress = 4, previousReason = 5, lockInstance = 6, addressCount = 7, firstData = 8}
}
