namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Members 1 to 8 are consecutive, but fontList and dataInstance jump to 32946 and 32773, so
    /// the values cannot be treated as one contiguous range.
    /// </summary>
    internal enum ServerQueue: int {activeContainer = 1, node = 2, pathID = 3, previousAddress = 4, previousReason = 5, lockInstance = 6, addressCount = 7, firstData = 8, fontList = 32946, dataInstance = 32773}
}
