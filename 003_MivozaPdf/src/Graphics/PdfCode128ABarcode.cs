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
            // A subclass works with fixed symbols, so GetCheckSumSymbols looks its check character
            // up by value instead of through an offset.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode128ABarcode"/> class with specified data to encode.
        /// </summary>
        /// <param name="data">A data to encode.</param>
        public PdfCode128ABarcode(string data) : base(data)
        {
            isMixedBarcode = false;
        }

        #endregion

        #region Methods

        /// <summary>
		/// Initializes a barcode, sets allowed symbols and default values.
		/// </summary>
		protected override void Initialize()
		{
            // The base call runs first so that these assignments replace its start and allowed
            // set. Without it, the gap and checksum defaults would not be set.
            base.Initialize();
            // 0xF9 is the Start A key. The table below gives it value 103.
            startSymbol = '\u00f9';
            // Set A covers control characters 0–31 and ASCII from space to '_', plus function keys
            // 0xF0–0xF4. There are no lowercase letters.
            allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_\u00f0\u00f1\u00f2\u00f3\u00f4";

            // Each entry is key, symbol value and widths for bar, space, bar and so on. Control
            // characters take values 64–95 in set A.
            categoryAvailable['\0'] = new QueueConverter('\0', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            categoryAvailable['\x01'] = new QueueConverter('\x01', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            categoryAvailable['\x02'] = new QueueConverter('\x02', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            categoryAvailable['\x03'] = new QueueConverter('\x03', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            categoryAvailable['\x04'] = new QueueConverter('\x04', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            categoryAvailable['\x05'] = new QueueConverter('\x05', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            categoryAvailable['\x06'] = new QueueConverter('\x06', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            categoryAvailable['\x07'] = new QueueConverter('\x07', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            categoryAvailable['\x08'] = new QueueConverter('\x08', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            categoryAvailable['\x09'] = new QueueConverter('\x09', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            categoryAvailable['\x0A'] = new QueueConverter('\x0A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            categoryAvailable['\x0B'] = new QueueConverter('\x0B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            categoryAvailable['\x0C'] = new QueueConverter('\x0C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            categoryAvailable['\x0D'] = new QueueConverter('\x0D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            categoryAvailable['\x0E'] = new QueueConverter('\x0E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            categoryAvailable['\x0F'] = new QueueConverter('\x0F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            categoryAvailable['\x10'] = new QueueConverter('\x10', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            categoryAvailable['\x11'] = new QueueConverter('\x11', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            categoryAvailable['\x12'] = new QueueConverter('\x12', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            categoryAvailable['\x13'] = new QueueConverter('\x13', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            categoryAvailable['\x14'] = new QueueConverter('\x14', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            categoryAvailable['\x15'] = new QueueConverter('\x15', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            categoryAvailable['\x16'] = new QueueConverter('\x16', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            categoryAvailable['\x17'] = new QueueConverter('\x17', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            categoryAvailable['\x18'] = new QueueConverter('\x18', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            categoryAvailable['\x19'] = new QueueConverter('\x19', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            categoryAvailable['\x1A'] = new QueueConverter('\x1A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            categoryAvailable['\x1B'] = new QueueConverter('\x1B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            categoryAvailable['\x1C'] = new QueueConverter('\x1C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            categoryAvailable['\x1D'] = new QueueConverter('\x1D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            categoryAvailable['\x1E'] = new QueueConverter('\x1E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            categoryAvailable['\x1F'] = new QueueConverter('\x1F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // Printable ASCII from space to '_' takes values 0–63, in character order.
            categoryAvailable[' '] = new QueueConverter(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            categoryAvailable['!'] = new QueueConverter('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            categoryAvailable['"'] = new QueueConverter('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            categoryAvailable['#'] = new QueueConverter('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            categoryAvailable['$'] = new QueueConverter('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            categoryAvailable['%'] = new QueueConverter('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            categoryAvailable['&'] = new QueueConverter('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            categoryAvailable['\''] = new QueueConverter('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            categoryAvailable['('] = new QueueConverter('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            categoryAvailable[')'] = new QueueConverter(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            categoryAvailable['*'] = new QueueConverter('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            categoryAvailable['+'] = new QueueConverter('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            categoryAvailable[','] = new QueueConverter(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            categoryAvailable['-'] = new QueueConverter('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            categoryAvailable['.'] = new QueueConverter('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            categoryAvailable['/'] = new QueueConverter('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            categoryAvailable['0'] = new QueueConverter('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            categoryAvailable['1'] = new QueueConverter('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            categoryAvailable['2'] = new QueueConverter('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            categoryAvailable['3'] = new QueueConverter('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            categoryAvailable['4'] = new QueueConverter('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            categoryAvailable['5'] = new QueueConverter('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            categoryAvailable['6'] = new QueueConverter('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            categoryAvailable['7'] = new QueueConverter('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            categoryAvailable['8'] = new QueueConverter('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            categoryAvailable['9'] = new QueueConverter('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            categoryAvailable[':'] = new QueueConverter(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            categoryAvailable[';'] = new QueueConverter(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            categoryAvailable['<'] = new QueueConverter('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            categoryAvailable['='] = new QueueConverter('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            categoryAvailable['>'] = new QueueConverter('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            categoryAvailable['?'] = new QueueConverter('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            categoryAvailable['@'] = new QueueConverter('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            categoryAvailable['A'] = new QueueConverter('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            categoryAvailable['B'] = new QueueConverter('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            categoryAvailable['C'] = new QueueConverter('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            categoryAvailable['D'] = new QueueConverter('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            categoryAvailable['E'] = new QueueConverter('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            categoryAvailable['F'] = new QueueConverter('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            categoryAvailable['G'] = new QueueConverter('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            categoryAvailable['H'] = new QueueConverter('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            categoryAvailable['I'] = new QueueConverter('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            categoryAvailable['J'] = new QueueConverter('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            categoryAvailable['K'] = new QueueConverter('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            categoryAvailable['L'] = new QueueConverter('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            categoryAvailable['M'] = new QueueConverter('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            categoryAvailable['N'] = new QueueConverter('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            categoryAvailable['O'] = new QueueConverter('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            categoryAvailable['P'] = new QueueConverter('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            categoryAvailable['Q'] = new QueueConverter('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            categoryAvailable['R'] = new QueueConverter('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            categoryAvailable['S'] = new QueueConverter('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            categoryAvailable['T'] = new QueueConverter('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            categoryAvailable['U'] = new QueueConverter('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            categoryAvailable['V'] = new QueueConverter('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            categoryAvailable['W'] = new QueueConverter('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            categoryAvailable['X'] = new QueueConverter('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            categoryAvailable['Y'] = new QueueConverter('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            categoryAvailable['Z'] = new QueueConverter('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            categoryAvailable['['] = new QueueConverter('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            categoryAvailable['\\'] = new QueueConverter('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            categoryAvailable[']'] = new QueueConverter(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            categoryAvailable['^'] = new QueueConverter('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            categoryAvailable['_'] = new QueueConverter('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            // Function and shift keys use values 96–102, which are not in key order.
            // GetSymbolByValue relies on these values being right.
            categoryAvailable['\u00f0'] = new QueueConverter('\u00f0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            categoryAvailable['\u00f1'] = new QueueConverter('\u00f1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            categoryAvailable['\u00f2'] = new QueueConverter('\u00f2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            categoryAvailable['\u00f3'] = new QueueConverter('\u00f3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            categoryAvailable['\u00f4'] = new QueueConverter('\u00f4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            // These switch entries are the ones that the mixed encoder reads from code A to send C
            // and B switches.
            categoryAvailable['\u00fc'] = new QueueConverter('\u00fc', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            categoryAvailable['\u00fb'] = new QueueConverter('\u00fb', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            categoryAvailable['\u00f9'] = new QueueConverter('\u00f9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });
            // The stop key has value -1 so that no checksum value ever resolves to it. It has
            // seven widths because the stop pattern carries an extra final bar.
            categoryAvailable['\u00ff'] = new QueueConverter('\u00ff', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Data for set A is passed through unchanged. No set switching or per-key remapping is
        /// done for a single set.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            return originalData;
        }

        #endregion 

        #region Fields

        /// <summary>
        /// These constants match the literal keys the mixed encoder uses for shift, switch to C and
        /// switch to B.
        /// </summary>
        internal const char shiftSymbol = '\u00f4';
        internal const char codeCSymbol = '\u00fc';
        internal const char codeBSymbol = '\u00fb';
        
        #endregion
    }
}
