/*
 * Extends a Code 93 barcode so that it accepts every character code from 0 to 127. Initialize
 * widens allowedSymbols and builds a lookup that maps each of those characters to one or two
 * characters. GetDataToEncode expands the data through that lookup, one input character at a time.
 * Digits, uppercase letters and space map to themselves, while every other code becomes a prefix
 * symbol followed by an uppercase letter. The lookup is filled only in Initialize, so
 * GetDataToEncode depends on Initialize having run first.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents two-width width Code93 Extended barcode object that can be inserted into PDF document.
    /// </summary>
    public class PdfCode93ExtendedBarcode : Mivoza.Pdf.Graphics.PdfCode93Barcode
    {
        /// <summary>
        /// Keyed by input character, and each value is the one- or two-character sequence written
        /// in its place. It stays null until Initialize runs and is rebuilt from scratch on each
        /// call to it.
        /// </summary>
        private Dictionary<char, char[]> extendedCharacterMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode93ExtendedBarcode" /> backed by this type.
        /// </summary>
        public PdfCode93ExtendedBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode93ExtendedBarcode" /> backed by this type by using specified data string.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfCode93ExtendedBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes the barcode object. </summary>
        protected override void Initialize()
        {
            // The base setup runs first, so whatever allowedSymbols value it assigns is replaced
            // by the wider set below, not the other way round.
            base.Initialize();

            // Lists every character from code 0 through 127 in order: the control characters as
            // escapes, then space through tilde, then code 127. This matches the keys of the map
            // built next.
            allowedSymbols = "\0\x1\x2\x3\x4\x5\x6\a\b\t\n\v\f\r\x000E\x000F\x0010\x0011\x0012\x0013\x0014\x0015\x0016\x0017\x0018\x0019\x001A\x001B\x001C\x001D\x001E\x001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x007F";

            // A fresh dictionary drops any entries from an earlier Initialize call, and the 128
            // assignments below give each code from 0 to 127 exactly one entry.
            extendedCharacterMap = new Dictionary<char, char[]>();
            // Code 0 is paired with 'ü' and 'U', outside the run that follows. In that run, codes
            // 1 to 26 take 'û' plus the letter at the same position in the alphabet, so code 1
            // gives "ûA" and code 26 gives "ûZ".
            extendedCharacterMap[(char)0] = new char[] { 'ü', 'U' };
            extendedCharacterMap[(char)1] = new char[] { 'û', 'A' };
            extendedCharacterMap[(char)2] = new char[] { 'û', 'B' };
            extendedCharacterMap[(char)3] = new char[] { 'û', 'C' };
            extendedCharacterMap[(char)4] = new char[] { 'û', 'D' };
            extendedCharacterMap[(char)5] = new char[] { 'û', 'E' };
            extendedCharacterMap[(char)6] = new char[] { 'û', 'F' };
            extendedCharacterMap[(char)7] = new char[] { 'û', 'G' };
            extendedCharacterMap[(char)8] = new char[] { 'û', 'H' };
            extendedCharacterMap[(char)9] = new char[] { 'û', 'I' };
            extendedCharacterMap[(char)10] = new char[] { 'û', 'J' };
            extendedCharacterMap[(char)11] = new char[] { 'û', 'K' };
            extendedCharacterMap[(char)12] = new char[] { 'û', 'L' };
            extendedCharacterMap[(char)13] = new char[] { 'û', 'M' };
            extendedCharacterMap[(char)14] = new char[] { 'û', 'N' };
            extendedCharacterMap[(char)15] = new char[] { 'û', 'O' };
            extendedCharacterMap[(char)16] = new char[] { 'û', 'P' };
            extendedCharacterMap[(char)17] = new char[] { 'û', 'Q' };
            extendedCharacterMap[(char)18] = new char[] { 'û', 'R' };
            extendedCharacterMap[(char)19] = new char[] { 'û', 'S' };
            extendedCharacterMap[(char)20] = new char[] { 'û', 'T' };
            extendedCharacterMap[(char)21] = new char[] { 'û', 'U' };
            extendedCharacterMap[(char)22] = new char[] { 'û', 'V' };
            extendedCharacterMap[(char)23] = new char[] { 'û', 'W' };
            extendedCharacterMap[(char)24] = new char[] { 'û', 'X' };
            extendedCharacterMap[(char)25] = new char[] { 'û', 'Y' };
            extendedCharacterMap[(char)26] = new char[] { 'û', 'Z' };
            // Codes 27 to 31 continue with the 'ü' prefix and the letters A to E.
            extendedCharacterMap[(char)27] = new char[] { 'ü', 'A' };
            extendedCharacterMap[(char)28] = new char[] { 'ü', 'B' };
            extendedCharacterMap[(char)29] = new char[] { 'ü', 'C' };
            extendedCharacterMap[(char)30] = new char[] { 'ü', 'D' };
            extendedCharacterMap[(char)31] = new char[] { 'ü', 'E' };
            // Space is the only character below the digits that maps to itself as a single
            // character.
            extendedCharacterMap[(char)32] = new char[] { ' ' };
            // Codes 33 to 47 take 'ý' with the letters A to O, so '!' (33) becomes "ýA" and '/'
            // (47) becomes "ýO".
            extendedCharacterMap[(char)33] = new char[] { 'ý', 'A' };
            extendedCharacterMap[(char)34] = new char[] { 'ý', 'B' };
            extendedCharacterMap[(char)35] = new char[] { 'ý', 'C' };
            extendedCharacterMap[(char)36] = new char[] { 'ý', 'D' };
            extendedCharacterMap[(char)37] = new char[] { 'ý', 'E' };
            extendedCharacterMap[(char)38] = new char[] { 'ý', 'F' };
            extendedCharacterMap[(char)39] = new char[] { 'ý', 'G' };
            extendedCharacterMap[(char)40] = new char[] { 'ý', 'H' };
            extendedCharacterMap[(char)41] = new char[] { 'ý', 'I' };
            extendedCharacterMap[(char)42] = new char[] { 'ý', 'J' };
            extendedCharacterMap[(char)43] = new char[] { 'ý', 'K' };
            extendedCharacterMap[(char)44] = new char[] { 'ý', 'L' };
            extendedCharacterMap[(char)45] = new char[] { 'ý', 'M' };
            extendedCharacterMap[(char)46] = new char[] { 'ý', 'N' };
            extendedCharacterMap[(char)47] = new char[] { 'ý', 'O' };
            // Digits map to themselves, so a purely numeric input comes back unchanged from
            // GetDataToEncode.
            extendedCharacterMap[(char)48] = new char[] { '0' };
            extendedCharacterMap[(char)49] = new char[] { '1' };
            extendedCharacterMap[(char)50] = new char[] { '2' };
            extendedCharacterMap[(char)51] = new char[] { '3' };
            extendedCharacterMap[(char)52] = new char[] { '4' };
            extendedCharacterMap[(char)53] = new char[] { '5' };
            extendedCharacterMap[(char)54] = new char[] { '6' };
            extendedCharacterMap[(char)55] = new char[] { '7' };
            extendedCharacterMap[(char)56] = new char[] { '8' };
            extendedCharacterMap[(char)57] = new char[] { '9' };
            // The colon (58) takes 'ý' and 'Z', while codes 59 to 64 go back to the 'ü' prefix
            // with F to J, and '@' (64) uses V.
            extendedCharacterMap[(char)58] = new char[] { 'ý', 'Z' };
            extendedCharacterMap[(char)59] = new char[] { 'ü', 'F' };
            extendedCharacterMap[(char)60] = new char[] { 'ü', 'G' };
            extendedCharacterMap[(char)61] = new char[] { 'ü', 'H' };
            extendedCharacterMap[(char)62] = new char[] { 'ü', 'I' };
            extendedCharacterMap[(char)63] = new char[] { 'ü', 'J' };
            extendedCharacterMap[(char)64] = new char[] { 'ü', 'V' };
            // Uppercase letters 65 to 90 map to themselves as single characters.
            extendedCharacterMap[(char)65] = new char[] { 'A' };
            extendedCharacterMap[(char)66] = new char[] { 'B' };
            extendedCharacterMap[(char)67] = new char[] { 'C' };
            extendedCharacterMap[(char)68] = new char[] { 'D' };
            extendedCharacterMap[(char)69] = new char[] { 'E' };
            extendedCharacterMap[(char)70] = new char[] { 'F' };
            extendedCharacterMap[(char)71] = new char[] { 'G' };
            extendedCharacterMap[(char)72] = new char[] { 'H' };
            extendedCharacterMap[(char)73] = new char[] { 'I' };
            extendedCharacterMap[(char)74] = new char[] { 'J' };
            extendedCharacterMap[(char)75] = new char[] { 'K' };
            extendedCharacterMap[(char)76] = new char[] { 'L' };
            extendedCharacterMap[(char)77] = new char[] { 'M' };
            extendedCharacterMap[(char)78] = new char[] { 'N' };
            extendedCharacterMap[(char)79] = new char[] { 'O' };
            extendedCharacterMap[(char)80] = new char[] { 'P' };
            extendedCharacterMap[(char)81] = new char[] { 'Q' };
            extendedCharacterMap[(char)82] = new char[] { 'R' };
            extendedCharacterMap[(char)83] = new char[] { 'S' };
            extendedCharacterMap[(char)84] = new char[] { 'T' };
            extendedCharacterMap[(char)85] = new char[] { 'U' };
            extendedCharacterMap[(char)86] = new char[] { 'V' };
            extendedCharacterMap[(char)87] = new char[] { 'W' };
            extendedCharacterMap[(char)88] = new char[] { 'X' };
            extendedCharacterMap[(char)89] = new char[] { 'Y' };
            extendedCharacterMap[(char)90] = new char[] { 'Z' };
            // Codes 91 to 96 use 'ü' with the letters K to O and then W for code 96.
            extendedCharacterMap[(char)91] = new char[] { 'ü', 'K' };
            extendedCharacterMap[(char)92] = new char[] { 'ü', 'L' };
            extendedCharacterMap[(char)93] = new char[] { 'ü', 'M' };
            extendedCharacterMap[(char)94] = new char[] { 'ü', 'N' };
            extendedCharacterMap[(char)95] = new char[] { 'ü', 'O' };
            extendedCharacterMap[(char)96] = new char[] { 'ü', 'W' };
            // Lowercase letters 97 to 122 become 'þ' followed by the uppercase form of the same
            // letter, so 'a' gives "þA" and 'z' gives "þZ".
            extendedCharacterMap[(char)97] = new char[] { 'þ', 'A' };
            extendedCharacterMap[(char)98] = new char[] { 'þ', 'B' };
            extendedCharacterMap[(char)99] = new char[] { 'þ', 'C' };
            extendedCharacterMap[(char)100] = new char[] { 'þ', 'D' };
            extendedCharacterMap[(char)101] = new char[] { 'þ', 'E' };
            extendedCharacterMap[(char)102] = new char[] { 'þ', 'F' };
            extendedCharacterMap[(char)103] = new char[] { 'þ', 'G' };
            extendedCharacterMap[(char)104] = new char[] { 'þ', 'H' };
            extendedCharacterMap[(char)105] = new char[] { 'þ', 'I' };
            extendedCharacterMap[(char)106] = new char[] { 'þ', 'J' };
            extendedCharacterMap[(char)107] = new char[] { 'þ', 'K' };
            extendedCharacterMap[(char)108] = new char[] { 'þ', 'L' };
            extendedCharacterMap[(char)109] = new char[] { 'þ', 'M' };
            extendedCharacterMap[(char)110] = new char[] { 'þ', 'N' };
            extendedCharacterMap[(char)111] = new char[] { 'þ', 'O' };
            extendedCharacterMap[(char)112] = new char[] { 'þ', 'P' };
            extendedCharacterMap[(char)113] = new char[] { 'þ', 'Q' };
            extendedCharacterMap[(char)114] = new char[] { 'þ', 'R' };
            extendedCharacterMap[(char)115] = new char[] { 'þ', 'S' };
            extendedCharacterMap[(char)116] = new char[] { 'þ', 'T' };
            extendedCharacterMap[(char)117] = new char[] { 'þ', 'U' };
            extendedCharacterMap[(char)118] = new char[] { 'þ', 'V' };
            extendedCharacterMap[(char)119] = new char[] { 'þ', 'W' };
            extendedCharacterMap[(char)120] = new char[] { 'þ', 'X' };
            extendedCharacterMap[(char)121] = new char[] { 'þ', 'Y' };
            extendedCharacterMap[(char)122] = new char[] { 'þ', 'Z' };
            // The last five codes, 123 to 127, use 'ü' with the letters P to T, which completes
            // the table at code 127.
            extendedCharacterMap[(char)123] = new char[] { 'ü', 'P' };
            extendedCharacterMap[(char)124] = new char[] { 'ü', 'Q' };
            extendedCharacterMap[(char)125] = new char[] { 'ü', 'R' };
            extendedCharacterMap[(char)126] = new char[] { 'ü', 'S' };
            extendedCharacterMap[(char)127] = new char[] { 'ü', 'T' };
        }

        /// <summary>
        /// Gets the string with character that has to be encoded in data.
        /// </summary>
        /// <param name="originalData">The original data.</param>
        /// <returns>The string with encoded data.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // Each input character adds one or two characters, so for n input characters the
            // result holds between n and 2n. For example, "a1" gives "þA" for 'a' and "1" for '1',
            // so the result is "þA1" with length 3. An empty input returns an empty string.
            StringBuilder stringBuilder = new StringBuilder();

            // originalData must not be null, because its Length is read directly. Characters are
            // handled in input order, so the expanded output keeps that order.
            for (int i = 0; i < originalData.Length; i++)
            {
                // The lookup uses the character itself as the key, so the input is expected to
                // hold only codes 0 to 127, the keys filled in Initialize.
                char[] encodedCharacters = extendedCharacterMap[originalData[i]];

                if (encodedCharacters != null)
                {
                    // Appends the mapped characters in their stored order, prefix before letter.
                    // For example, a line feed (code 10) contributes "û" and then "J".
                    for (int j = 0; j < encodedCharacters.Length; j++)
                    {
                        stringBuilder.Append(encodedCharacters[j]);
                    }
                }
            }

            // The returned string is the expanded form of originalData that replaces it when the
            // barcode is encoded, so its length can differ from the input's length.
            return stringBuilder.ToString();
        }
    }
}
