/*
 * PDF/A conformance levels; PdfA1b is 0, so it is the default value.
 */
namespace Mivoza.Pdf.Standards
{
    public enum PdfAFormat
    {
        PdfA1b = 0,
        PdfA2a = 1,
        PdfA2b = 2,
        PdfA2u = 3,
        PdfA3a = 4,
        PdfA3b = 5,
        PdfA3u = 6
    }
}
