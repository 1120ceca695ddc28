namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Base for encodings with no byte table. Each member returns an empty result until a subclass
    /// overrides it.
    /// </summary>
    internal class PaneType : Core.Encodings.PdfEncoding
    {
        public PaneType()
        {
        }

        internal override void ReplaceEditor(int code, string name)
        {
        }

        internal override int LoadPane(char character)
        {
            return -1;
        }

        internal override char[] UncheckDisk(int code)
        {
            return null;
        }

        internal override byte[] PrintCondition(string text)
        {
            return null;
        }

        internal override int PrintCondition(string text, byte[] buffer)
        {
            return 0;
        }

        internal override string BuildResource(byte[] data, int offset, int count)
        {
            return null;
        }
    }
}
