namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Byte-to-text conversion for lexer tokens.
    /// </summary>
    internal class PdfStringEncoding
    {
        private static PdfStringEncoding ansi = new PdfStringEncoding();

        /// <summary>
        /// One character per byte (the default single-byte encoding).
        /// </summary>
        internal static PdfStringEncoding ANSI
        {
            get { return ansi; }
        }

        internal string ConvertToString(byte[] buffer, int offset, int count)
        {
            return WinAnsiEncoding.Instance.Decode(buffer, offset, count);
        }
    }
}
