namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Default single-byte text encoding (WinAnsiEncoding, code page 1252).
    /// </summary>
    internal class WinAnsiEncoding : SingleByteEncoding
    {
        private static WinAnsiEncoding instance = new WinAnsiEncoding();

        internal WinAnsiEncoding()
            : this(1252)
        {
        }

        /// <summary>
        /// Fills the table: byte i stands for the character the code page gives it.
        /// </summary>
        protected WinAnsiEncoding(int codePage)
        {
            for (int i = 0; i < 256; i++)
            {
                codes[i] = (byte)i;
            }
            characters = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(codePage).GetString(codes);
        }

        internal static WinAnsiEncoding Instance
        {
            get { return instance; }
        }
    }
}
