/*
 * Declares an internal class that has no members and does nothing yet.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class PackageList
    {
    }
}
