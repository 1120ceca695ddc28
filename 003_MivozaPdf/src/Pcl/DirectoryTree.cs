namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Default single-byte text encoding (WinAnsiEncoding, code page 1252).
    /// </summary>
    internal class DirectoryTree : ConnectionSite
    {
        private static DirectoryTree instance = new DirectoryTree();

        internal DirectoryTree()
            : this(1252)
        {
        }

        /// <summary>
        /// Fills the table: byte i stands for the character the code page gives it.
        /// </summary>
        protected DirectoryTree(int codePage)
        {
            for (int i = 0; i < 256; i++)
            {
                previousReason[i] = (byte)i;
            }
            previousAddress = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(codePage).GetString(previousReason);
        }

        internal static DirectoryTree UnregisterDevice
        {
            get { return instance; }
        }
    }
}
