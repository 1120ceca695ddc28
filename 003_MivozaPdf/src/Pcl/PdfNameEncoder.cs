namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Name body escaping (#xx), through PdfLexerUtils.
    /// </summary>
    internal static class PdfNameEncoder
    {
        internal static string Encode(string name)
        {
            return PdfLexerUtils.EscapeName(name);
        }

        internal static string Decode(string name)
        {
            return PdfLexerUtils.UnescapeName(name);
        }
    }
}
