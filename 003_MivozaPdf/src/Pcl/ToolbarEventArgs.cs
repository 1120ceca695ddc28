/*
 * An int enum marked with FlagsAttribute, with members taking consecutive values 0 through 6.
 */
namespace Mivoza.Pdf.Pcl
{
    [System.FlagsAttribute]
    internal enum ToolbarEventArgs: int {activeContainer = 0, node = 1, pathID = 2, previousAddress = 3, previousReason = 4, lockInstance = 5, addressCount = 6}
}
