/*
 * Writes text as UTF-16 code units, two big-endian bytes per char. It maps a code back to the
 * single char with that value. Decoding byte runs and looking up codes for characters are not
 * supported.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class Ucs2Encoding : MultiByteEncoding
    {
        public Ucs2Encoding()
        {
        }

        #region members

        /// <summary>
        /// Shared instance exposed through Instance; FromName creates its own new Ucs2Encoding
        /// instead.
        /// </summary>
        private static Ucs2Encoding instance = new Ucs2Encoding();

        #endregion

        internal override int GetCode(char character)
        {
            return -1;
        }

        internal override char[] GetCharacters(int code)
        {
            // The cast keeps the low 16 bits, so codes above 0xFFFF wrap.
            return new char[] { (char)code };
        }

        internal override byte[] Encode(string text)
        {
            byte[] buffer = null;

            if (text != null)
            {
                // Two bytes per char, so the buffer exactly fits what the other Encode writes.
                buffer = new byte[text.Length * 2];
                Encode(text, buffer);
            }

            return buffer;
        }

        /// <summary>
        /// buffer must hold at least 2 × text.Length bytes, or the indexing throws.
        /// </summary>
        internal override int Encode(string text, byte[] buffer)
        {
            int num = 0;

            if (text != null)
            {
                // write bytes in 2-byte big endian order

                for (int i = 0; i < text.Length; ++i)
                {
                    int ch = text[i];

                    // Example: 'é' (0x00E9) gives bytes 0x00, 0xE9; a surrogate pair is written as
                    // two separate code units.
                    buffer[2 * i] = (byte)((ch >> 8) & 0xFF);
                    buffer[(2 * i) + 1] = (byte)(ch & 0xFF);
                }

                num = text.Length * 2;
            }

            return num;
        }

        internal override string Decode(byte[] data, int offset, int count)
        {
            return null;
        }

        internal static Ucs2Encoding Instance
        {
            get { return instance; }
        }
    }
}
