/*
 * Flags over text and images; Text | Image gives 3, and 0 selects neither.
 */
namespace Mivoza.Pdf.Redaction
{
    [System.FlagsAttribute]
    public enum PdfContentRedactType
    {
        Text = 1,
        Image = 2
    }
}
