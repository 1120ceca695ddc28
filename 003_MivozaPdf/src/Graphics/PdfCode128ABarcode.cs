/*
 * Supplies a fixed Code 128 character set in which each allowed input char is its own key in
 * symbolTable, so encoding passes the data through unchanged. Initialize runs the base setup
 * first. It then narrows allowedSymbols and fills symbolTable with a value and a width array per
 * key, plus start, stop and switch entries. Because isMixedBarcode is false, the inherited
 * GetCheckSumSymbols sums the data chars directly and turns the result back into a key through
 * GetSymbolByValue. PdfCode128Barcode also creates short-lived instances of this class and copies
 * entries out of their Symbols table when it writes set-A codes.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code128-A barcode.
    /// </summary>
    public class PdfCode128ABarcode : PdfCode128Barcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode128ABarcode"/> class.
        /// </summary>
        public PdfCode128ABarcode()
        {            
            // The implicit base constructor has just set isMixedBarcode to true. Resetting it
            // makes the inherited GetCheckSumSymbols find the check key by value through
            // GetSymbolByValue, instead of by adding checkSumOffset, which this class's
            // GetDataToEncode never sets.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode128ABarcode"/> class with specified data to encode.
        /// </summary>
        /// <param name="data">A data to encode.</param>
        public PdfCode128ABarcode(string data) : base(data)
        {
            // base(data) chains through the parameterless base constructor and assigns Data there,
            // so Data is set while the flag is still true; the flag only flips after that chain
            // returns.
            isMixedBarcode = false;
        }

        #endregion

        #region Methods

        /// <summary>
		/// Initializes a barcode, sets allowed symbols and default values.
		/// </summary>
		protected override void Initialize()
		{
            // base.Initialize must run first. It sets stopSymbol, the checksum flags and the wider
            // allowedSymbols list, and the assignment two lines down replaces that list with this
            // set's narrower one.
            base.Initialize();
            startSymbol = '\u00f9';
            allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_\u00f0\u00f1\u00f2\u00f3\u00f4";

            symbolTable['\0'] = new BarcodeSymbol('\0', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            symbolTable['\x01'] = new BarcodeSymbol('\x01', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            symbolTable['\x02'] = new BarcodeSymbol('\x02', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            symbolTable['\x03'] = new BarcodeSymbol('\x03', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            symbolTable['\x04'] = new BarcodeSymbol('\x04', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            symbolTable['\x05'] = new BarcodeSymbol('\x05', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            symbolTable['\x06'] = new BarcodeSymbol('\x06', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            symbolTable['\x07'] = new BarcodeSymbol('\x07', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            symbolTable['\x08'] = new BarcodeSymbol('\x08', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            symbolTable['\x09'] = new BarcodeSymbol('\x09', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            symbolTable['\x0A'] = new BarcodeSymbol('\x0A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            symbolTable['\x0B'] = new BarcodeSymbol('\x0B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            symbolTable['\x0C'] = new BarcodeSymbol('\x0C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            symbolTable['\x0D'] = new BarcodeSymbol('\x0D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            symbolTable['\x0E'] = new BarcodeSymbol('\x0E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            symbolTable['\x0F'] = new BarcodeSymbol('\x0F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            symbolTable['\x10'] = new BarcodeSymbol('\x10', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            symbolTable['\x11'] = new BarcodeSymbol('\x11', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            symbolTable['\x12'] = new BarcodeSymbol('\x12', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            symbolTable['\x13'] = new BarcodeSymbol('\x13', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            symbolTable['\x14'] = new BarcodeSymbol('\x14', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            symbolTable['\x15'] = new BarcodeSymbol('\x15', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            symbolTable['\x16'] = new BarcodeSymbol('\x16', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            symbolTable['\x17'] = new BarcodeSymbol('\x17', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            symbolTable['\x18'] = new BarcodeSymbol('\x18', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            symbolTable['\x19'] = new BarcodeSymbol('\x19', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            symbolTable['\x1A'] = new BarcodeSymbol('\x1A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            symbolTable['\x1B'] = new BarcodeSymbol('\x1B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            symbolTable['\x1C'] = new BarcodeSymbol('\x1C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            symbolTable['\x1D'] = new BarcodeSymbol('\x1D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            symbolTable['\x1E'] = new BarcodeSymbol('\x1E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            symbolTable['\x1F'] = new BarcodeSymbol('\x1F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // Printable chars run from value 0 for space to 63 for underscore, one step per char,
            // so for these keys the value is the char code minus 32. For example, 'A' is 65 - 32 =
            // 33 and '0' is 48 - 32 = 16.
            symbolTable[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            symbolTable['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            symbolTable['"'] = new BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            symbolTable['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            symbolTable['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            symbolTable['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            symbolTable['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            symbolTable['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            symbolTable['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            symbolTable[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            symbolTable['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            symbolTable['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            symbolTable[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            symbolTable['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            symbolTable['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            symbolTable['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            symbolTable['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            symbolTable['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            symbolTable['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            symbolTable['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            symbolTable['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            symbolTable['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            symbolTable['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            symbolTable['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            symbolTable['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            symbolTable['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            symbolTable[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            symbolTable[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            symbolTable['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            symbolTable['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            symbolTable['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            symbolTable['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            symbolTable['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            symbolTable['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            symbolTable['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            symbolTable['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            symbolTable['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            symbolTable['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            symbolTable['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            symbolTable['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            symbolTable['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            symbolTable['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            symbolTable['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            symbolTable['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            symbolTable['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            symbolTable['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            symbolTable['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            symbolTable['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            symbolTable['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            symbolTable['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            symbolTable['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            symbolTable['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            symbolTable['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            symbolTable['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            symbolTable['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            symbolTable['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            symbolTable['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            symbolTable['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            symbolTable['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            symbolTable['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            symbolTable['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            symbolTable[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            symbolTable['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            symbolTable['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            symbolTable['\u00f0'] = new BarcodeSymbol('\u00f0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            symbolTable['\u00f1'] = new BarcodeSymbol('\u00f1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            symbolTable['\u00f2'] = new BarcodeSymbol('\u00f2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            symbolTable['\u00f3'] = new BarcodeSymbol('\u00f3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            symbolTable['\u00f4'] = new BarcodeSymbol('\u00f4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            symbolTable['\u00fc'] = new BarcodeSymbol('\u00fc', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            symbolTable['\u00fb'] = new BarcodeSymbol('\u00fb', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            // The start entry has value 103. Check values are always reduced modulo 103 to the
            // range 0..102, so no check value equals it.
            symbolTable['\u00f9'] = new BarcodeSymbol('\u00f9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });
            // The stop entry is the only one with seven widths rather than six. Its value of -1
            // lies outside 0..102, so no check value matches it either.
            symbolTable['\u00ff'] = new BarcodeSymbol('\u00ff', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Each input char is already its own key, so the data is returned as is. This override
        /// replaces the mixed encoder, which would clear symbolTable and build made-up keys.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            return originalData;
        }

        #endregion 

        #region Fields

        /// <summary>
        /// These constants equal the keys the mixed encoder writes for a shift and for switches to
        /// C and B. That encoder uses the literal chars rather than these names, so a change here
        /// does not reach it.
        /// </summary>
        internal const char shiftSymbol = '\u00f4';
        internal const char codeCSymbol = '\u00fc';
        internal const char codeBSymbol = '\u00fb';
        
        #endregion
    }
}
