/*
 * An int enum whose members run from -1 to 6 in declaration order.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum StoreSettings: int {activeContainer = -1, node = 0, pathID = 1, previousAddress = 2, previousReason = 3, lockInstance = 4, addressCount = 5, firstData = 6}
}
