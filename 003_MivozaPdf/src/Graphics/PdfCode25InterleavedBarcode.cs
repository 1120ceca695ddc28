/*
 * Turns a string of decimal digits into barcode symbols that each carry two digits, building on
 * PdfCode25Barcode. Initialize fills the inherited fields with a digits-only alphabet, a start and
 * a stop character, and a lookup table keyed by the characters whose codes run from 0 to 99, plus
 * the two delimiters. GetBarcodeSymbols appends whatever GetCheckSumSymbols returns to the data
 * and passes the combined text to GetDataToEncode. It then wraps the result in the start and stop
 * characters when they are set and shown. GetDataToEncode replaces each pair of digits with one
 * character whose code is the pair's value, so each character it emits for a digit pair is a key
 * of symbolTable.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Relies on the inherited data field and showStartStopCharacters flag; any character
    /// GetDataToEncode can produce must have a matching key in the table that Initialize fills.
    /// </summary>
    public class PdfCode25InterleavedBarcode : PdfCode25Barcode
    {
        public PdfCode25InterleavedBarcode()
        {
        }

        /// <summary>
        /// No padding or pairing happens here; the data is only split into digit pairs later, each
        /// time GetBarcodeSymbols runs.
        /// </summary>
        public PdfCode25InterleavedBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Replaces the base settings with this symbology's alphabet, delimiters and symbol table,
        /// keyed by pair characters rather than by the digits the caller supplies.
        /// </summary>
        protected override void Initialize()
        {
            // Both delimiters have codes above 99 (254 and 255), so no two-digit pair value can
            // produce the same character as the start or stop symbol.
            startSymbol = 'þ';
            stopSymbol = 'ÿ';

            // Only digits are listed because GetDataToEncode reads the text two characters at a
            // time as decimal numbers.
            allowedSymbols = "0123456789";

            // These layout values are stored in inherited fields; nothing in this class reads them
            // back.
            intercharacterGapSize = 0;
            wideToNarrowRatio = 3;

            // In every entry the key character's code equals the second argument, and the entries
            // run from 0 to 99 in order; codes 36 and up are written as printable characters ('$'
            // is 36, 'c' is 99), lower ones as escapes, and every data entry has a ten-element
            // pattern.
            symbolTable['\0'] = new BarcodeSymbol('\0', 0, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });

            symbolTable['\x0001'] = new BarcodeSymbol('\x0001', 1, new byte[] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });

            symbolTable['\x0002'] = new BarcodeSymbol('\x0002', 2, new byte[] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });

            symbolTable['\x0003'] = new BarcodeSymbol('\x0003', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });

            symbolTable['\x0004'] = new BarcodeSymbol('\x0004', 4, new byte[] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });

            symbolTable['\x0005'] = new BarcodeSymbol('\x0005', 5, new byte[] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });

            symbolTable['\x0006'] = new BarcodeSymbol('\x0006', 6, new byte[] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });

            symbolTable['\x0007'] = new BarcodeSymbol('\x0007', 7, new byte[] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });

            symbolTable['\x0008'] = new BarcodeSymbol('\x0008', 8, new byte[] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });

            symbolTable['\x0009'] = new BarcodeSymbol('\x0009', 9, new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });

            symbolTable['\x000a'] = new BarcodeSymbol('\x000a', 10, new byte[] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });

            symbolTable['\x000b'] = new BarcodeSymbol('\x000b', 11, new byte[] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });

            symbolTable['\x000c'] = new BarcodeSymbol('\x000c', 12, new byte[] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });

            symbolTable['\x000d'] = new BarcodeSymbol('\x000d', 13, new byte[] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });

            symbolTable['\x000e'] = new BarcodeSymbol('\x000e', 14, new byte[] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });

            symbolTable['\x000f'] = new BarcodeSymbol('\x000f', 15, new byte[] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });

            symbolTable['\x0010'] = new BarcodeSymbol('\x0010', 16, new byte[] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });

            symbolTable['\x0011'] = new BarcodeSymbol('\x0011', 17, new byte[] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });

            symbolTable['\x0012'] = new BarcodeSymbol('\x0012', 18, new byte[] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });

            symbolTable['\x0013'] = new BarcodeSymbol('\x0013', 19, new byte[] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });

            symbolTable['\x0014'] = new BarcodeSymbol('\x0014', 20, new byte[] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });

            symbolTable['\x0015'] = new BarcodeSymbol('\x0015', 21, new byte[] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });

            symbolTable['\x0016'] = new BarcodeSymbol('\x0016', 22, new byte[] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });

            symbolTable['\x0017'] = new BarcodeSymbol('\x0017', 23, new byte[] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });

            symbolTable['\x0018'] = new BarcodeSymbol('\x0018', 24, new byte[] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });

            symbolTable['\x0019'] = new BarcodeSymbol('\x0019', 25, new byte[] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });

            symbolTable['\x001a'] = new BarcodeSymbol('\x001a', 26, new byte[] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });

            symbolTable['\x001b'] = new BarcodeSymbol('\x001b', 27, new byte[] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });

            symbolTable['\x001c'] = new BarcodeSymbol('\x001c', 28, new byte[] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });

            symbolTable['\x001d'] = new BarcodeSymbol('\x001d', 29, new byte[] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });

            symbolTable['\x001e'] = new BarcodeSymbol('\x001e', 30, new byte[] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });

            symbolTable['\x001f'] = new BarcodeSymbol('\x001f', 31, new byte[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });

            symbolTable['\x0020'] = new BarcodeSymbol('\x0020', 32, new byte[] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });

            symbolTable['\x0021'] = new BarcodeSymbol('\x0021', 33, new byte[] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });

            symbolTable['\x0022'] = new BarcodeSymbol('\x0022', 34, new byte[] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });

            symbolTable['\x0023'] = new BarcodeSymbol('\x0023', 35, new byte[] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });

            // From here on the key is written as a literal character, but the rule still holds:
            // '$' has code 36, matching its value.
            symbolTable['$'] = new BarcodeSymbol('$', 36, new byte[] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });

            symbolTable['%'] = new BarcodeSymbol('%', 37, new byte[] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });

            symbolTable['&'] = new BarcodeSymbol('&', 38, new byte[] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });

            symbolTable['\''] = new BarcodeSymbol('\'', 39, new byte[] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });

            symbolTable['('] = new BarcodeSymbol('(', 40, new byte[] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });

            symbolTable[')'] = new BarcodeSymbol(')', 41, new byte[] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });

            symbolTable['*'] = new BarcodeSymbol('*', 42, new byte[] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });

            symbolTable['+'] = new BarcodeSymbol('+', 43, new byte[] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });

            symbolTable[','] = new BarcodeSymbol(',', 44, new byte[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });

            symbolTable['-'] = new BarcodeSymbol('-', 45, new byte[] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });

            symbolTable['.'] = new BarcodeSymbol('.', 46, new byte[] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });

            symbolTable['/'] = new BarcodeSymbol('/', 47, new byte[] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });

            // This key is the character for pair value 48, not the digit zero; caller digits never
            // reach the table directly, only the characters GetDataToEncode builds from pairs.
            symbolTable['0'] = new BarcodeSymbol('0', 48, new byte[] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });

            symbolTable['1'] = new BarcodeSymbol('1', 49, new byte[] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });

            symbolTable['2'] = new BarcodeSymbol('2', 50, new byte[] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });

            symbolTable['3'] = new BarcodeSymbol('3', 51, new byte[] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });

            symbolTable['4'] = new BarcodeSymbol('4', 52, new byte[] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });

            symbolTable['5'] = new BarcodeSymbol('5', 53, new byte[] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });

            symbolTable['6'] = new BarcodeSymbol('6', 54, new byte[] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });

            symbolTable['7'] = new BarcodeSymbol('7', 55, new byte[] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });

            symbolTable['8'] = new BarcodeSymbol('8', 56, new byte[] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });

            symbolTable['9'] = new BarcodeSymbol('9', 57, new byte[] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });

            symbolTable[':'] = new BarcodeSymbol(':', 58, new byte[] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });

            symbolTable[';'] = new BarcodeSymbol(';', 59, new byte[] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });

            symbolTable['<'] = new BarcodeSymbol('<', 60, new byte[] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });

            symbolTable['='] = new BarcodeSymbol('=', 61, new byte[] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });

            symbolTable['>'] = new BarcodeSymbol('>', 62, new byte[] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });

            symbolTable['?'] = new BarcodeSymbol('?', 63, new byte[] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });

            symbolTable['@'] = new BarcodeSymbol('@', 64, new byte[] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });

            symbolTable['A'] = new BarcodeSymbol('A', 65, new byte[] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });

            symbolTable['B'] = new BarcodeSymbol('B', 66, new byte[] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });

            symbolTable['C'] = new BarcodeSymbol('C', 67, new byte[] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });

            symbolTable['D'] = new BarcodeSymbol('D', 68, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });

            symbolTable['E'] = new BarcodeSymbol('E', 69, new byte[] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });

            symbolTable['F'] = new BarcodeSymbol('F', 70, new byte[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });

            symbolTable['G'] = new BarcodeSymbol('G', 71, new byte[] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });

            symbolTable['H'] = new BarcodeSymbol('H', 72, new byte[] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });

            symbolTable['I'] = new BarcodeSymbol('I', 73, new byte[] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });

            symbolTable['J'] = new BarcodeSymbol('J', 74, new byte[] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });

            symbolTable['K'] = new BarcodeSymbol('K', 75, new byte[] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });

            symbolTable['L'] = new BarcodeSymbol('L', 76, new byte[] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });

            symbolTable['M'] = new BarcodeSymbol('M', 77, new byte[] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });

            symbolTable['N'] = new BarcodeSymbol('N', 78, new byte[] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });

            symbolTable['O'] = new BarcodeSymbol('O', 79, new byte[] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });

            symbolTable['P'] = new BarcodeSymbol('P', 80, new byte[] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });

            symbolTable['Q'] = new BarcodeSymbol('Q', 81, new byte[] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });

            symbolTable['R'] = new BarcodeSymbol('R', 82, new byte[] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });

            symbolTable['S'] = new BarcodeSymbol('S', 83, new byte[] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });

            symbolTable['T'] = new BarcodeSymbol('T', 84, new byte[] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });

            symbolTable['U'] = new BarcodeSymbol('U', 85, new byte[] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });

            symbolTable['V'] = new BarcodeSymbol('V', 86, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });

            symbolTable['W'] = new BarcodeSymbol('W', 87, new byte[] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });

            symbolTable['X'] = new BarcodeSymbol('X', 88, new byte[] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });

            symbolTable['Y'] = new BarcodeSymbol('Y', 89, new byte[] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });

            symbolTable['Z'] = new BarcodeSymbol('Z', 90, new byte[] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });

            symbolTable['['] = new BarcodeSymbol('[', 91, new byte[] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });

            symbolTable['\\'] = new BarcodeSymbol('\\', 92, new byte[] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });

            symbolTable[']'] = new BarcodeSymbol(']', 93, new byte[] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });

            symbolTable['^'] = new BarcodeSymbol('^', 94, new byte[] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });

            symbolTable['_'] = new BarcodeSymbol('_', 95, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });

            symbolTable['`'] = new BarcodeSymbol('`', 96, new byte[] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });

            symbolTable['a'] = new BarcodeSymbol('a', 97, new byte[] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });

            symbolTable['b'] = new BarcodeSymbol('b', 98, new byte[] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });

            symbolTable['c'] = new BarcodeSymbol('c', 99, new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });

            // The delimiter entries have value 0 and shorter patterns, four and three elements,
            // unlike the ten of each data pair.
            symbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 1, 1, 1, 1 });

            // The stop entry is the last one added, so the table ends up with 102 entries: 100
            // pair values plus the two delimiters.
            symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 2, 1, 1 });

        }

        /// <summary>
        /// Builds the full symbol string: optional start character, then the paired data plus
        /// checksum, then optional stop character.
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            // A start symbol of code 0 or a cleared showStartStopCharacters flag each drop the
            // delimiter; the same test is repeated for the stop symbol.
            string prefix = (startSymbol == 0 || showStartStopCharacters == false) ? "" : new string(startSymbol, 1);
            string postfix = (stopSymbol == 0 || showStartStopCharacters == false) ? "" : new string(stopSymbol, 1);

            char[] checkSum = null;
            string checkSumData = "";

            // The checksum characters come from the base class and may be null, in which case
            // nothing is appended.
            checkSum = GetCheckSumSymbols();

            if (checkSum != null)
            {
                // Concatenates the checksum characters one by one into a string so they can be
                // joined to the data before pairing.
                for (int i = 0; i < checkSum.Length; i++)
                {
                    checkSumData = checkSumData + checkSum[i];
                }
            }

            // The checksum is appended before pairing, so its digits count toward the odd-length
            // test: data "123" with checksum "4" gives "1234", which becomes the characters with
            // codes 12 and 34. Data "12" with checksum "3" gives "123", which is padded to "0123"
            // and becomes 1 and 23. If data is null, C# concatenation treats it as empty.
            string finalData = prefix + GetDataToEncode(data+checkSumData) + postfix;

            return finalData;
        }

        /// <summary>
        /// Maps each two-digit group to the single character whose code is that number, which is
        /// the key the symbol table uses for that pair.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            string currentData = originalData;

            // An odd count of digits cannot be split into pairs, so a leading "0" is added; it
            // does not change the number, and "7" becomes "07", which is encoded as code 7.
            if (currentData.Length % 2 == 1)
            {
                currentData = "0" + currentData;
            }

            // Steps two characters at a time; because the length is even here, Substring never
            // runs past the end. An empty string skips the loop and yields an empty result.
            for (int i = 0; i < currentData.Length; i += 2)
            {
                string dataPart = currentData.Substring(i, 2);
                // If a pair is not a valid integer, such as one containing a letter, int.Parse
                // throws a FormatException. Digit pairs give values from 0 to 99, which land on
                // table keys.
                char symbol = (char)(int.Parse(dataPart));
                output.Append(symbol);
            }

            // The result holds half as many characters as the padded input: six digits yield three
            // characters.
            return (output).ToString();
        }
    }
}
