namespace Mivoza.Pdf.Pcl
{
    internal static class PdfStringConverter
    {
        /// <summary>
        /// The text as bytes of the default single-byte encoding.
        /// </summary>
        internal static byte[] Convert(string text)
        {
            return WinAnsiEncoding.Instance.Encode(text);
        }
    }
}
