/*
 * Thin wrappers that hand name bodies to PdfLexerUtils for #xx escaping and unescaping.
 */
namespace Mivoza.Pdf.Pcl
{
    internal static class PdfNameHelper
    {
        internal static string EncodeName(string name)
        {
            return PdfLexerUtils.EscapeName(name);
        }

        internal static string DecodeName(string name)
        {
            // A null name, or one without '#', is returned unchanged.
            return PdfLexerUtils.UnescapeName(name);
        }
    }
}
