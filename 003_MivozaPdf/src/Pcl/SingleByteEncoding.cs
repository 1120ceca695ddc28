using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// codes and characters are parallel: the byte at index i encodes the character
    /// at index i. characters is not assigned in this class, so it must be set before any
    /// member that reads it runs.
    /// </summary>
    internal class SingleByteEncoding : PdfEncoding
    {
        internal SingleByteEncoding()
        {
            codes = new byte[256];
        }

        /// <summary>
        /// (byte) keeps the low 8 bits, so code 300 matches byte 44. Only the first matching
        /// position is replaced, and an unmatched code is ignored. name should be one character, or
        /// the later characters no longer line up with codes.
        /// </summary>
        internal override void MapCode(int code, string name)
        {
            int i = System.Array.IndexOf(codes, (byte)code);
            if (i != -1)
            {
                string before = characters.Substring(0, i);
                string after = characters.Substring(i + 1);

                characters = before + name + after;
            }
        }

        /// <summary>
        /// Returns the position in the table, not the byte at that position, with -1 meaning
        /// absent.
        /// </summary>
        internal override int GetCode(char character)
        {
            return characters.IndexOf(character);
        }

        internal override char[] GetCharacters(int code)
        {
            // code must appear in codes, otherwise i is -1 and the indexing throws.
            int i = System.Array.IndexOf(codes, (byte)code);
            return new char[] { characters[i] };
        }

        internal override byte[] Encode(string text)
        {
            if (text == null)
                return null;

            byte[] buffer = new byte[text.Length];
            for (int i = 0; i < text.Length; ++i)
            {
                int index = characters.IndexOf(text[i]);
                // An unmapped character up to 0xFF is written as its own value, and any other as a
                // space: 'é' gives 0xE9, '€' gives 0x20.
                buffer[i] = index >= 0 ? codes[index] : (byte)(text[i] <= 0xFF ? text[i] : ' ');
            }

            return buffer;
        }

        internal override int Encode(string text, byte[] buffer)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            // Text longer than buffer is cut off, and the count actually written is returned.
            int num = System.Math.Min(text.Length, buffer.Length);
            for (int i = 0; i < num; ++i)
            {
                int index = characters.IndexOf(text[i]);
                buffer[i] = index >= 0 ? codes[index] : (byte)(text[i] <= 0xFF ? text[i] : ' ');
            }

            return num;
        }

        internal override string Decode(byte[] data, int offset, int count)
        {
            if (data == null)
                return null;

            char[] chars = new char[count];
            for (int i = offset; i < offset + count; ++i)
            {
                // Every byte must appear in codes, otherwise index is -1 and the lookup
                // throws.
                int index = System.Array.IndexOf(codes, data[i]);
                chars[i - offset] = characters[index];
            }

            return new string(chars);
        }

        /// <summary>
        /// True when every character has a table entry. Null or empty text also gives true.
        /// </summary>
        internal override bool CanEncode(string text)
        {
            if (text != null)
            {
                for (int i = 0; i < text.Length; ++i)
                {
                    int index = characters.IndexOf(text[i]);

                    if (index == -1)
                        return false;
                }
            }

            return true;
        }

        #region protected members

        protected string characters;
        protected byte[] codes;

        #endregion
    }
}
