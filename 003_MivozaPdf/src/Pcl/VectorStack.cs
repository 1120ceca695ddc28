/*
 * An int enum with four members, valued 0 through 3.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum VectorStack: int {activeContainer = 0, node = 1, pathID = 2, previousAddress = 3}
}
