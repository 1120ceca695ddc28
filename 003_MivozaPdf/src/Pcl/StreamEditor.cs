/*
 * An int enum whose five members take consecutive values 0 through 4.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum StreamEditor: int {activeContainer = 0, node = 1, pathID = 2, previousAddress = 3, previousReason = 4}
}
