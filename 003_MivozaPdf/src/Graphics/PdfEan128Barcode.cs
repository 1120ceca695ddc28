/*
 * Builds GS1-128 (EAN128) barcodes as a specialisation of the Code 128 barcode base class. It
 * reloads the base symbol table with the Code 128 set B characters plus several special symbols,
 * and puts the FNC1 symbol and the application identifier in front of the data. Initialize fills
 * the table that maps each character to its Code 128 value and width pattern. GetDataToEncode adds
 * the prefix, GetBarcodeSymbols wraps the prefixed data and checksum in the start and stop
 * symbols, and GetBarcodeText builds the readable caption. The identifier is read each time these
 * methods run, so a change takes effect on their next call.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides methods for drawing Code128 barcode with EAN128 encoding.
    /// </summary>
    public class PdfEan128Barcode : PdfCode128Barcode
    {
        /// <summary>
        /// Application identifier placed after FNC1 in the encoded symbols and inside parentheses
        /// in the caption; it stays null until the property is set.
        /// </summary>
        private string applicationIdentifier;

        /// <summary>
        /// Creates instance of the PdfEan128Barcode class.
        /// </summary>
        public PdfEan128Barcode()
        {
            // Both constructors set isMixedBarcode to false, so a constructor added later should
            // do the same to keep instances consistent.
            this.isMixedBarcode = false;
        }

        /// <summary>
        /// Creates instance of the PdfEan128Barcode class.
        /// </summary>
        /// <param name="data">The data to encode in barcode.</param>
        public PdfEan128Barcode(string data) : base(data)
        {
            // Same flag as the parameterless constructor; the data itself is handled by the base
            // constructor.
            this.isMixedBarcode = false;
        }

        /// <summary>
        /// Gets or sets the Application Identifier (the AI number which describes the type of the encoded data), without parentheses.
        /// </summary>
        public string ApplicationIdentifier
        {
            // Plain accessors with no validation: null, empty or non-digit identifiers are stored
            // as given and flow straight into the encoded symbols and the caption.
            get
            {
                return this.applicationIdentifier;
            }
            set
            {
                this.applicationIdentifier = value;
            }
        }

        protected override void Initialize()
        {
            // The base runs first, so the assignments below replace any start symbol, allowed set
            // or table entries it set for the same keys; reversing the order would let base values
            // win.
            base.Initialize();

            // In Code 128, value 104 is Start Code B, and the table entry for this character below
            // carries that value.
            this.startSymbol = 'ý';
            // Printable ASCII from space to DEL, followed by five special characters that stand
            // for Code 128 function values through the table below.
            this.allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007Fðñòóô";

            // Each entry holds a character, its Code 128 value and six bar and space widths in
            // modules, which sum to eleven; for space, 2+1+2+2+2+2 = 11.
            this.symbolTable[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            this.symbolTable['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            this.symbolTable['"'] = new BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            this.symbolTable['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            this.symbolTable['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            this.symbolTable['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            this.symbolTable['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            this.symbolTable['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            this.symbolTable['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            this.symbolTable[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            this.symbolTable['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            this.symbolTable['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            this.symbolTable[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            this.symbolTable['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            this.symbolTable['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            this.symbolTable['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            this.symbolTable['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            this.symbolTable['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            this.symbolTable['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            this.symbolTable['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            this.symbolTable['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            this.symbolTable['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            this.symbolTable['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            this.symbolTable['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            this.symbolTable['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            this.symbolTable['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            this.symbolTable[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            this.symbolTable[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            this.symbolTable['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            this.symbolTable['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            this.symbolTable['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            this.symbolTable['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            this.symbolTable['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            // Values rise by one per ASCII character, so 'A' (code 65) maps to value 65 - 32 = 33;
            // this is Code 128 set B.
            this.symbolTable['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            this.symbolTable['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            this.symbolTable['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            this.symbolTable['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            this.symbolTable['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            this.symbolTable['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            this.symbolTable['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            this.symbolTable['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            this.symbolTable['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            this.symbolTable['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            this.symbolTable['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            this.symbolTable['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            this.symbolTable['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            this.symbolTable['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            this.symbolTable['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            this.symbolTable['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            this.symbolTable['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            this.symbolTable['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            this.symbolTable['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            this.symbolTable['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            this.symbolTable['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            this.symbolTable['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            this.symbolTable['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            this.symbolTable['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            this.symbolTable['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            this.symbolTable['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            this.symbolTable['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            this.symbolTable['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            this.symbolTable[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            this.symbolTable['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            this.symbolTable['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            this.symbolTable['`'] = new BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            this.symbolTable['a'] = new BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            this.symbolTable['b'] = new BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            this.symbolTable['c'] = new BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            this.symbolTable['d'] = new BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            this.symbolTable['e'] = new BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            this.symbolTable['f'] = new BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            this.symbolTable['g'] = new BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            this.symbolTable['h'] = new BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            this.symbolTable['i'] = new BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            this.symbolTable['j'] = new BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            this.symbolTable['k'] = new BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            this.symbolTable['l'] = new BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            this.symbolTable['m'] = new BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            this.symbolTable['n'] = new BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            this.symbolTable['o'] = new BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            this.symbolTable['p'] = new BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            this.symbolTable['q'] = new BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            this.symbolTable['r'] = new BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            this.symbolTable['s'] = new BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            this.symbolTable['t'] = new BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            this.symbolTable['u'] = new BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            this.symbolTable['v'] = new BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            this.symbolTable['w'] = new BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            this.symbolTable['x'] = new BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            this.symbolTable['y'] = new BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            this.symbolTable['z'] = new BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            this.symbolTable['{'] = new BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            this.symbolTable['|'] = new BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            this.symbolTable['}'] = new BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            this.symbolTable['~'] = new BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            // DEL closes the run of ordinary characters with value 95; the special characters
            // follow.
            this.symbolTable['\x007F'] = new BarcodeSymbol('\x007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // Value 102 is FNC1 in Code 128. GetDataToEncode puts this character in front of the
            // data, which marks the symbol as GS1-128.
            this.symbolTable['ð'] = new BarcodeSymbol('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            // From here on the values are not in character order: ñ is 97, ò 96, ó 100, ô 98, õ 99
            // and ö 101. The checksum depends on these values, not on the character codes.
            this.symbolTable['ñ'] = new BarcodeSymbol('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            this.symbolTable['ò'] = new BarcodeSymbol('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            this.symbolTable['ó'] = new BarcodeSymbol('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            this.symbolTable['ô'] = new BarcodeSymbol('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            this.symbolTable['õ'] = new BarcodeSymbol('õ', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            this.symbolTable['ö'] = new BarcodeSymbol('ö', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // Start symbol assigned above, value 104.
            this.symbolTable['ý'] = new BarcodeSymbol('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
            // Seven widths that sum to thirteen instead of six that sum to eleven, and value -1,
            // so this entry is not a data value that can enter a checksum sum.
            this.symbolTable['ÿ'] = new BarcodeSymbol('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Prepends FNC1 and the identifier to whatever it is given. With identifier "01" and data
        /// "123" the result is "ð01123". A null identifier adds nothing, because string
        /// concatenation treats null as empty.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // GetBarcodeSymbols passes data with the checksum already appended, so the checksum
            // ends up after the identifier and data.
            return "ð" + applicationIdentifier + originalData;
        }

        /// <summary>
        /// Produces the human-readable text, for example "(01)123" for identifier "01" and data
        /// "123". The checksum character is added only when showCheckSum is set.
        /// </summary>
        protected override string GetBarcodeText()
        {
            // Stays empty when the checksum is not shown or no checksum symbols are returned.
            string checksumText = "";

            if (this.showCheckSum == true)
            {
                char[] checksumSymbols = this.GetCheckSumSymbols();

                // Null is tolerated here; the caption then carries no checksum.
                if (checksumSymbols != null)
                {
                    // Only the first checksum symbol is shown, as a one-character string.
                    checksumText = new string(checksumSymbols[0], 1);
                }
            }

            // A null identifier gives "()" in front of the data, because concatenation turns null
            // into an empty string.
            return "(" + this.applicationIdentifier + ")" + this.data + checksumText;
        }

        /// <summary>
        /// Assembles the full symbol string to draw: start, FNC1, identifier, data, checksum and
        /// stop, in that order.
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            // The start symbol is left out when it is the null character or when
            // showStartStopCharacters is false; the stop symbol on the next line follows the same
            // rule.
            string startSymbols = this.startSymbol == '\0' || this.showStartStopCharacters == false ? "" : this.startSymbol.ToString();
            string stopSymbols = this.stopSymbol == '\0' || this.showStartStopCharacters == false ? "" : this.stopSymbol.ToString();
            // Unlike GetBarcodeText, the result is indexed directly, so this path expects
            // GetCheckSumSymbols to return at least one symbol.
            char[] checksumSymbols = this.GetCheckSumSymbols();
            string checksumText = checksumSymbols[0].ToString();
            // With start 'ý', identifier "01", data "12" and checksum character c, the result is
            // "ýð0112c" followed by the stop symbol, if any. The checksum goes in before the
            // prefix is added, so it still lands after the data.
            string barcodeSymbols =  startSymbols + this.GetDataToEncode(this.data + checksumText) + stopSymbols;

            return barcodeSymbols;
        }
    }
}
