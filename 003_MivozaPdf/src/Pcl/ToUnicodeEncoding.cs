/*
 * Maps codes to Unicode strings and records each code's byte length (1 or 2), which callers can
 * query. SetCodeKind fills codeKinds and MapCode fills differences. The two tables are filled
 * independently, and GetCharacters reads only differences. Encoding text and decoding byte runs
 * are not supported here.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    internal class ToUnicodeEncoding : MultiByteEncoding
    {
        internal ToUnicodeEncoding()
        {
            differences = new Dictionary<int, string>();
            codeKinds = new Dictionary<int, int>();
        }

        /// <summary>
        /// A code of kind 1 counts as single-byte even without a mapping. A code with any other
        /// recorded kind counts only if it also has a mapping. A code never passed to SetCodeKind
        /// never counts.
        /// </summary>
        internal bool IsSingleByteCode(int code)
        {
            bool exists = false;

            if (codeKinds.ContainsKey(code))
            {
                if (codeKinds[code] == 1)
                    exists = true;
                else
                    exists = differences.ContainsKey(code);
            }

            return exists;
        }

        /// <summary>
        /// Only a recorded kind of exactly 2 counts; a mapping alone is not enough.
        /// </summary>
        internal bool IsTwoByteCode(int code)
        {
            bool exists = false;

            if (codeKinds.ContainsKey(code))
                if (codeKinds[code] == 2)
                    exists = true;

            return exists;
        }

        internal void SetCodeKind(int code, int kind)
        {
            codeKinds[code] = kind;
        }

        internal override void MapCode(int code, string name)
        {
            this.differences[code] = name;
        }

        internal override int GetCode(char character)
        {
            return -1;
        }

        internal override char[] GetCharacters(int code)
        {
            string tableEntry = "";

            // An unmapped code keeps the empty entry and yields an empty array.
            if (differences.ContainsKey(code))
                tableEntry = differences[code];

            // Code 0 mapped to a NUL character also yields an empty array, so a zero code decodes
            // to no text.
            if (code == 0 && tableEntry == "\0")
                tableEntry = "";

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

        private Dictionary<int, int> codeKinds;
        private Dictionary<int, string> differences;

        #endregion
    }
}
