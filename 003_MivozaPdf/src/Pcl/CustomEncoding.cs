/*
 * Holds a table from character codes to strings, filled through MapCode and read back through
 * GetCharacters. PdfEncoding.CreateEncoding fills it from 4-byte records of a stream. Encoding
 * text and decoding byte runs are not supported here: those members return null, 0 or -1.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    internal class CustomEncoding : MultiByteEncoding
    {
        internal CustomEncoding()
        {
            differences = new Dictionary<int, string>();
        }

        internal override void MapCode(int code, string name)
        {
            // A repeated code replaces the earlier entry instead of throwing.
            this.differences[code] = name;
        }

        internal override int GetCode(char character)
        {
            return -1;
        }

        internal override char[] GetCharacters(int code)
        {
            string tableEntry = "";
            bool exists = this.differences.TryGetValue(code, out tableEntry);

            // An unmapped code gives an empty array, not null.
            if (!exists)
                return "".ToCharArray();

            return tableEntry.ToCharArray();
        }

        internal override byte[] Encode(string text)
        {
            return null;
        }

        internal override int Encode(string text, byte[] buffer)
        {
            return 0;
        }

        internal override string Decode(byte[] data, int offset, int count)
        {
            return null;
        }

        #region members

        private Dictionary<int, string> differences;

        #endregion
    }
}
