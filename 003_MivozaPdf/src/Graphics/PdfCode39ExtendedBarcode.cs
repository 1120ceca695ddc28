/*
 * Extends a Code 39 barcode so that any character code from 0 to 127 can be encoded, by rewriting
 * each input character as one or two characters from a narrower set. Initialize first runs the
 * base setup, then widens allowedSymbols to all 128 codes and fills extendedSymbols with the
 * rewrite for each code. GetDataToEncode walks the input and joins the rewrites, so its output
 * holds only A–Z, 0–9, space and the prefix characters $, %, / and +. Initialize must run before
 * GetDataToEncode, because the lookup table is built only there and is null until then.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Adds no drawing logic of its own; it changes only the permitted symbols and the text that is
    /// passed on for encoding.
    /// </summary>
    public class PdfCode39ExtendedBarcode : PdfCode39Barcode
    {
        public PdfCode39ExtendedBarcode()
        {
        }

        /// <summary>
        /// The data is handed to the base constructor unchanged; the expansion into pairs happens
        /// later, in GetDataToEncode.
        /// </summary>
        public PdfCode39ExtendedBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Maps each code from 0 to 127 to its replacement sequence of one or two characters; the
        /// map has exactly one key per code in allowedSymbols.
        /// </summary>
        private Dictionary<char, char[]> extendedSymbols;

        protected override void Initialize()
        {
            // The base setup runs first, so the assignment below replaces any allowedSymbols value
            // the base may set.
            base.Initialize();

            // Lists every code from 0x00 through 0x7F once and in order, 128 characters in all; it
            // must match the keys of extendedSymbols.
            this.allowedSymbols = "\x00\x01\x02\x03\x04\x05\x06\x07\x08\x09\x0A\x0B\x0C\x0D\x0E\x0F\x10\x11\x12\x13"
               + "\x14\x15\x16\x17\x18\x19\x1A\x1B\x1C\x1D\x1E\x1F !\"#$%&'()*+,-./"
               + "0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmno"
               + "pqrstuvwxyz{|}~\x7F";

            // A fresh table is built on every call to Initialize, so a repeated call leaves no
            // stale entries.
            this.extendedSymbols = new Dictionary<char, char[]>();
            // Code 0 is the only control code that uses the % prefix; codes 1 to 26 follow.
            extendedSymbols[(char)0] = new char[] { '%', 'U' };
            // Codes 1 to 26 take $ followed by the letter at the same position, so code 1 becomes
            // "$A" and code 26 becomes "$Z".
            extendedSymbols[(char)1] = new char[] { '$', 'A' };
            extendedSymbols[(char)2] = new char[] { '$', 'B' };
            extendedSymbols[(char)3] = new char[] { '$', 'C' };
            extendedSymbols[(char)4] = new char[] { '$', 'D' };
            extendedSymbols[(char)5] = new char[] { '$', 'E' };
            extendedSymbols[(char)6] = new char[] { '$', 'F' };
            extendedSymbols[(char)7] = new char[] { '$', 'G' };
            extendedSymbols[(char)8] = new char[] { '$', 'H' };
            extendedSymbols[(char)9] = new char[] { '$', 'I' };
            extendedSymbols[(char)10] = new char[] { '$', 'J' };
            extendedSymbols[(char)11] = new char[] { '$', 'K' };
            extendedSymbols[(char)12] = new char[] { '$', 'L' };
            extendedSymbols[(char)13] = new char[] { '$', 'M' };
            extendedSymbols[(char)14] = new char[] { '$', 'N' };
            extendedSymbols[(char)15] = new char[] { '$', 'O' };
            extendedSymbols[(char)16] = new char[] { '$', 'P' };
            extendedSymbols[(char)17] = new char[] { '$', 'Q' };
            extendedSymbols[(char)18] = new char[] { '$', 'R' };
            extendedSymbols[(char)19] = new char[] { '$', 'S' };
            extendedSymbols[(char)20] = new char[] { '$', 'T' };
            extendedSymbols[(char)21] = new char[] { '$', 'U' };
            extendedSymbols[(char)22] = new char[] { '$', 'V' };
            extendedSymbols[(char)23] = new char[] { '$', 'W' };
            extendedSymbols[(char)24] = new char[] { '$', 'X' };
            extendedSymbols[(char)25] = new char[] { '$', 'Y' };
            extendedSymbols[(char)26] = new char[] { '$', 'Z' };
            // Codes 27 to 31 continue with %A through %E.
            extendedSymbols[(char)27] = new char[] { '%', 'A' };
            extendedSymbols[(char)28] = new char[] { '%', 'B' };
            extendedSymbols[(char)29] = new char[] { '%', 'C' };
            extendedSymbols[(char)30] = new char[] { '%', 'D' };
            extendedSymbols[(char)31] = new char[] { '%', 'E' };
            // Space maps to itself, as a single character with no prefix.
            extendedSymbols[(char)32] = new char[] { ' ' };
            // The punctuation codes 33 to 47 take / plus a letter in order: 33 becomes "/A", 45
            // ('-') becomes "/M" and 47 ('/') becomes "/O".
            extendedSymbols[(char)33] = new char[] { '/', 'A' };
            extendedSymbols[(char)34] = new char[] { '/', 'B' };
            extendedSymbols[(char)35] = new char[] { '/', 'C' };
            extendedSymbols[(char)36] = new char[] { '/', 'D' };
            extendedSymbols[(char)37] = new char[] { '/', 'E' };
            extendedSymbols[(char)38] = new char[] { '/', 'F' };
            extendedSymbols[(char)39] = new char[] { '/', 'G' };
            extendedSymbols[(char)40] = new char[] { '/', 'H' };
            extendedSymbols[(char)41] = new char[] { '/', 'I' };
            extendedSymbols[(char)42] = new char[] { '/', 'J' };
            extendedSymbols[(char)43] = new char[] { '/', 'K' };
            extendedSymbols[(char)44] = new char[] { '/', 'L' };
            extendedSymbols[(char)45] = new char[] { '/', 'M' };
            extendedSymbols[(char)46] = new char[] { '/', 'N' };
            extendedSymbols[(char)47] = new char[] { '/', 'O' };
            // Digits map to themselves, so "42" is passed on as "42" with no growth in length.
            extendedSymbols[(char)48] = new char[] { '0' };
            extendedSymbols[(char)49] = new char[] { '1' };
            extendedSymbols[(char)50] = new char[] { '2' };
            extendedSymbols[(char)51] = new char[] { '3' };
            extendedSymbols[(char)52] = new char[] { '4' };
            extendedSymbols[(char)53] = new char[] { '5' };
            extendedSymbols[(char)54] = new char[] { '6' };
            extendedSymbols[(char)55] = new char[] { '7' };
            extendedSymbols[(char)56] = new char[] { '8' };
            extendedSymbols[(char)57] = new char[] { '9' };
            // Colon is not part of the /A–/O run; it takes "/Z".
            extendedSymbols[(char)58] = new char[] { '/', 'Z' };
            // Codes 59 to 63 resume the % sequence with %F through %J, following on from code 31's
            // %E.
            extendedSymbols[(char)59] = new char[] { '%', 'F' };
            extendedSymbols[(char)60] = new char[] { '%', 'G' };
            extendedSymbols[(char)61] = new char[] { '%', 'H' };
            extendedSymbols[(char)62] = new char[] { '%', 'I' };
            extendedSymbols[(char)63] = new char[] { '%', 'J' };
            // '@' takes "%V", which is out of step with the neighbouring % entries.
            extendedSymbols[(char)64] = new char[] { '%', 'V' };
            // Uppercase letters map to themselves as single characters.
            extendedSymbols[(char)65] = new char[] { 'A' };
            extendedSymbols[(char)66] = new char[] { 'B' };
            extendedSymbols[(char)67] = new char[] { 'C' };
            extendedSymbols[(char)68] = new char[] { 'D' };
            extendedSymbols[(char)69] = new char[] { 'E' };
            extendedSymbols[(char)70] = new char[] { 'F' };
            extendedSymbols[(char)71] = new char[] { 'G' };
            extendedSymbols[(char)72] = new char[] { 'H' };
            extendedSymbols[(char)73] = new char[] { 'I' };
            extendedSymbols[(char)74] = new char[] { 'J' };
            extendedSymbols[(char)75] = new char[] { 'K' };
            extendedSymbols[(char)76] = new char[] { 'L' };
            extendedSymbols[(char)77] = new char[] { 'M' };
            extendedSymbols[(char)78] = new char[] { 'N' };
            extendedSymbols[(char)79] = new char[] { 'O' };
            extendedSymbols[(char)80] = new char[] { 'P' };
            extendedSymbols[(char)81] = new char[] { 'Q' };
            extendedSymbols[(char)82] = new char[] { 'R' };
            extendedSymbols[(char)83] = new char[] { 'S' };
            extendedSymbols[(char)84] = new char[] { 'T' };
            extendedSymbols[(char)85] = new char[] { 'U' };
            extendedSymbols[(char)86] = new char[] { 'V' };
            extendedSymbols[(char)87] = new char[] { 'W' };
            extendedSymbols[(char)88] = new char[] { 'X' };
            extendedSymbols[(char)89] = new char[] { 'Y' };
            extendedSymbols[(char)90] = new char[] { 'Z' };
            // Codes 91 to 95 continue the % run with %K through %O.
            extendedSymbols[(char)91] = new char[] { '%', 'K' };
            extendedSymbols[(char)92] = new char[] { '%', 'L' };
            extendedSymbols[(char)93] = new char[] { '%', 'M' };
            extendedSymbols[(char)94] = new char[] { '%', 'N' };
            extendedSymbols[(char)95] = new char[] { '%', 'O' };
            // The backtick takes "%W", next after '@' at "%V".
            extendedSymbols[(char)96] = new char[] { '%', 'W' };
            // Lowercase letters take + plus their uppercase form, so "ab" becomes "+A+B", twice
            // the input length.
            extendedSymbols[(char)97] = new char[] { '+', 'A' };
            extendedSymbols[(char)98] = new char[] { '+', 'B' };
            extendedSymbols[(char)99] = new char[] { '+', 'C' };
            extendedSymbols[(char)100] = new char[] { '+', 'D' };
            extendedSymbols[(char)101] = new char[] { '+', 'E' };
            extendedSymbols[(char)102] = new char[] { '+', 'F' };
            extendedSymbols[(char)103] = new char[] { '+', 'G' };
            extendedSymbols[(char)104] = new char[] { '+', 'H' };
            extendedSymbols[(char)105] = new char[] { '+', 'I' };
            extendedSymbols[(char)106] = new char[] { '+', 'J' };
            extendedSymbols[(char)107] = new char[] { '+', 'K' };
            extendedSymbols[(char)108] = new char[] { '+', 'L' };
            extendedSymbols[(char)109] = new char[] { '+', 'M' };
            extendedSymbols[(char)110] = new char[] { '+', 'N' };
            extendedSymbols[(char)111] = new char[] { '+', 'O' };
            extendedSymbols[(char)112] = new char[] { '+', 'P' };
            extendedSymbols[(char)113] = new char[] { '+', 'Q' };
            extendedSymbols[(char)114] = new char[] { '+', 'R' };
            extendedSymbols[(char)115] = new char[] { '+', 'S' };
            extendedSymbols[(char)116] = new char[] { '+', 'T' };
            extendedSymbols[(char)117] = new char[] { '+', 'U' };
            extendedSymbols[(char)118] = new char[] { '+', 'V' };
            extendedSymbols[(char)119] = new char[] { '+', 'W' };
            extendedSymbols[(char)120] = new char[] { '+', 'X' };
            extendedSymbols[(char)121] = new char[] { '+', 'Y' };
            extendedSymbols[(char)122] = new char[] { '+', 'Z' };
            // Codes 123 to 127 end the table with %P through %T.
            extendedSymbols[(char)123] = new char[] { '%', 'P' };
            extendedSymbols[(char)124] = new char[] { '%', 'Q' };
            extendedSymbols[(char)125] = new char[] { '%', 'R' };
            extendedSymbols[(char)126] = new char[] { '%', 'S' };
            extendedSymbols[(char)127] = new char[] { '%', 'T' };
        }

        /// <summary>
        /// Builds the expanded text by concatenating each character's entry from extendedSymbols.
        /// For example, "Ab\x01" becomes "A" + "+B" + "$A" = "A+B$A". An empty input gives an empty
        /// string. A null input throws on the Length access, and a character above 127 has no key,
        /// so the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Input order is kept exactly; each output group appears at the position of its source
            // character.
            for (int i = 0; i < originalData.Length; i++)
            {
                char[] value = this.extendedSymbols[originalData[i]];
                if (value != null)
                {
                    // Each entry holds one or two characters, so the result is between one and two
                    // times the input length.
                    for (int j = 0; j < value.Length; j++)
                    {
                        stringBuilder.Append(value[j]);
                    }
                }
            }

            // The result is what the base class encodes in place of the original data.
            return stringBuilder.ToString();
        }
    }
}
