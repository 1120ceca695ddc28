/*
 * An int enum with two members, activeContainer 0 and node 1.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum StreamAttribute: int {activeContainer = 0, node = 1}
}
