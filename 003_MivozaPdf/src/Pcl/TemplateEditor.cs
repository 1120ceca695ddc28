/*
 * A flags enum with a single member, activeContainer, equal to 1.
 */
namespace Mivoza.Pdf.Pcl
{
    [System.FlagsAttribute]
    internal enum TemplateEditor: int {activeContainer = 1}
}
