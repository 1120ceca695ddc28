namespace Mivoza.Pdf.Pcl
{
    internal static class ByteUtils
    {
        /// <summary>
        /// Position of needle in buffer at or after start, or -1.
        /// </summary>
        internal static int IndexOf(byte[] buffer, int start, byte[] needle)
        {
            return PdfLexerUtils.IndexOf(buffer, start, needle);
        }

        /// <summary>
        /// True when count bytes of a from aOffset equal those of b from bOffset; false when
        /// either range runs past its array.
        /// </summary>
        internal static bool AreEqual(byte[] a, int aOffset, byte[] b, int bOffset, int count)
        {
            if (aOffset + count > a.Length || bOffset + count > b.Length)
                return false;

            for (int i = 0; i < count; i++)
            {
                if (a[aOffset + i] != b[bOffset + i])
                    return false;
            }

            return true;
        }

        internal static bool IsWhiteSpace(int b)
        {
            return PdfLexerUtils.IsWhiteSpace(b);
        }
    }
}
