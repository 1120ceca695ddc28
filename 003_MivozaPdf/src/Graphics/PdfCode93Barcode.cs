/*
 * Configures a one-dimensional barcode for the Code93 character set and computes its two check
 * characters. Initialize sets the inherited start, stop, allowed-character and checksum settings
 * and fills symbolTable, giving each character a numeric value and a byte array.
 * GetCheckSumSymbols reads values back from symbolTable through ReplaceEditor and builds two
 * weighted sums modulo 47. It works on the output of GetDataToEncode rather than on data directly.
 * The second check character is computed over text that already includes the first, so the two
 * passes must run in this order.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a 1D Code93 barcode.
    /// </summary>
    public class PdfCode93Barcode : Pdf1DBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new Code93 barcode.
        /// </summary>
        public PdfCode93Barcode()
        {
        }

        /// <summary>
        /// Initializes a new Code93 barcode with the given data.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfCode93Barcode(string data) : this()
        {
            // Chaining to this() runs the parameterless constructor first, so any setup it
            // triggers is done before Data is assigned.
            Data = data;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop characters are looked up in symbolTable like any other symbol, so
            // changing either one needs a matching table entry below.
            startSymbol = '*';
            stopSymbol = 'ÿ';
            // Forty-three data characters: ten digits, twenty-six letters and seven punctuation
            // marks, in the same order as the table values 0x00 to 0x2A below.
            allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
            enableCheckSum = true;
            intercharacterGapSize = 0;

            // Each entry pairs a character with a numeric value and a byte array; the data
            // characters all carry six-element arrays.
            this.symbolTable['0'] = new Pcl.BarcodeSymbol('0', 0x00, new byte[] { 0x01, 0x03, 0x01, 0x01, 0x01, 0x02, });
            this.symbolTable['1'] = new Pcl.BarcodeSymbol('1', 0x01, new byte[] { 0x01, 0x01, 0x01, 0x02, 0x01, 0x03, });
            this.symbolTable['2'] = new Pcl.BarcodeSymbol('2', 0x02, new byte[] { 0x01, 0x01, 0x01, 0x03, 0x01, 0x02, });
            this.symbolTable['3'] = new Pcl.BarcodeSymbol('3', 0x03, new byte[] { 0x01, 0x01, 0x01, 0x04, 0x01, 0x01, });
            this.symbolTable['4'] = new Pcl.BarcodeSymbol('4', 0x04, new byte[] { 0x01, 0x02, 0x01, 0x01, 0x01, 0x03, });
            this.symbolTable['5'] = new Pcl.BarcodeSymbol('5', 0x05, new byte[] { 0x01, 0x02, 0x01, 0x02, 0x01, 0x02, });
            this.symbolTable['6'] = new Pcl.BarcodeSymbol('6', 0x06, new byte[] { 0x01, 0x02, 0x01, 0x03, 0x01, 0x01, });
            this.symbolTable['7'] = new Pcl.BarcodeSymbol('7', 0x07, new byte[] { 0x01, 0x01, 0x01, 0x01, 0x01, 0x04, });
            this.symbolTable['8'] = new Pcl.BarcodeSymbol('8', 0x08, new byte[] { 0x01, 0x03, 0x01, 0x02, 0x01, 0x01, });
            this.symbolTable['9'] = new Pcl.BarcodeSymbol('9', 0x09, new byte[] { 0x01, 0x04, 0x01, 0x01, 0x01, 0x01, });
            this.symbolTable['A'] = new Pcl.BarcodeSymbol('A', 0x0A, new byte[] { 0x02, 0x01, 0x01, 0x01, 0x01, 0x03, });
            this.symbolTable['B'] = new Pcl.BarcodeSymbol('B', 0x0B, new byte[] { 0x02, 0x01, 0x01, 0x02, 0x01, 0x02, });
            this.symbolTable['C'] = new Pcl.BarcodeSymbol('C', 0x0C, new byte[] { 0x02, 0x01, 0x01, 0x03, 0x01, 0x01, });
            this.symbolTable['D'] = new Pcl.BarcodeSymbol('D', 0x0D, new byte[] { 0x02, 0x02, 0x01, 0x01, 0x01, 0x02, });
            this.symbolTable['E'] = new Pcl.BarcodeSymbol('E', 0x0E, new byte[] { 0x02, 0x02, 0x01, 0x02, 0x01, 0x01, });
            this.symbolTable['F'] = new Pcl.BarcodeSymbol('F', 0x0F, new byte[] { 0x02, 0x03, 0x01, 0x01, 0x01, 0x01, });
            this.symbolTable['G'] = new Pcl.BarcodeSymbol('G', 0x10, new byte[] { 0x01, 0x01, 0x02, 0x01, 0x01, 0x03, });
            this.symbolTable['H'] = new Pcl.BarcodeSymbol('H', 0x11, new byte[] { 0x01, 0x01, 0x02, 0x02, 0x01, 0x02, });
            this.symbolTable['I'] = new Pcl.BarcodeSymbol('I', 0x12, new byte[] { 0x01, 0x01, 0x02, 0x03, 0x01, 0x01, });
            this.symbolTable['J'] = new Pcl.BarcodeSymbol('J', 0x13, new byte[] { 0x01, 0x02, 0x02, 0x01, 0x01, 0x02, });
            this.symbolTable['K'] = new Pcl.BarcodeSymbol('K', 0x14, new byte[] { 0x01, 0x03, 0x02, 0x01, 0x01, 0x01, });
            this.symbolTable['L'] = new Pcl.BarcodeSymbol('L', 0x15, new byte[] { 0x01, 0x01, 0x01, 0x01, 0x02, 0x03, });
            this.symbolTable['M'] = new Pcl.BarcodeSymbol('M', 0x16, new byte[] { 0x01, 0x01, 0x01, 0x02, 0x02, 0x02, });
            this.symbolTable['N'] = new Pcl.BarcodeSymbol('N', 0x17, new byte[] { 0x01, 0x01, 0x01, 0x03, 0x02, 0x01, });
            this.symbolTable['O'] = new Pcl.BarcodeSymbol('O', 0x18, new byte[] { 0x01, 0x02, 0x01, 0x01, 0x02, 0x02, });
            this.symbolTable['P'] = new Pcl.BarcodeSymbol('P', 0x19, new byte[] { 0x01, 0x03, 0x01, 0x01, 0x02, 0x01, });
            this.symbolTable['Q'] = new Pcl.BarcodeSymbol('Q', 0x1A, new byte[] { 0x02, 0x01, 0x02, 0x01, 0x01, 0x02, });
            this.symbolTable['R'] = new Pcl.BarcodeSymbol('R', 0x1B, new byte[] { 0x02, 0x01, 0x02, 0x02, 0x01, 0x01, });
            this.symbolTable['S'] = new Pcl.BarcodeSymbol('S', 0x1C, new byte[] { 0x02, 0x01, 0x01, 0x01, 0x02, 0x02, });
            this.symbolTable['T'] = new Pcl.BarcodeSymbol('T', 0x1D, new byte[] { 0x02, 0x01, 0x01, 0x02, 0x02, 0x01, });
            this.symbolTable['U'] = new Pcl.BarcodeSymbol('U', 0x1E, new byte[] { 0x02, 0x02, 0x01, 0x01, 0x02, 0x01, });
            this.symbolTable['V'] = new Pcl.BarcodeSymbol('V', 0x1F, new byte[] { 0x02, 0x02, 0x02, 0x01, 0x01, 0x01, });
            this.symbolTable['W'] = new Pcl.BarcodeSymbol('W', 0x20, new byte[] { 0x01, 0x01, 0x02, 0x01, 0x02, 0x02, });
            this.symbolTable['X'] = new Pcl.BarcodeSymbol('X', 0x21, new byte[] { 0x01, 0x01, 0x02, 0x02, 0x02, 0x01, });
            this.symbolTable['Y'] = new Pcl.BarcodeSymbol('Y', 0x22, new byte[] { 0x01, 0x02, 0x02, 0x01, 0x02, 0x01, });
            this.symbolTable['Z'] = new Pcl.BarcodeSymbol('Z', 0x23, new byte[] { 0x01, 0x02, 0x03, 0x01, 0x01, 0x01, });
            this.symbolTable['-'] = new Pcl.BarcodeSymbol('-', 0x24, new byte[] { 0x01, 0x02, 0x01, 0x01, 0x03, 0x01, });
            this.symbolTable['.'] = new Pcl.BarcodeSymbol('.', 0x25, new byte[] { 0x03, 0x01, 0x01, 0x01, 0x01, 0x02, });
            this.symbolTable[' '] = new Pcl.BarcodeSymbol(' ', 0x26, new byte[] { 0x03, 0x01, 0x01, 0x02, 0x01, 0x01, });
            this.symbolTable['$'] = new Pcl.BarcodeSymbol('$', 0x27, new byte[] { 0x03, 0x02, 0x01, 0x01, 0x01, 0x01, });
            this.symbolTable['/'] = new Pcl.BarcodeSymbol('/', 0x28, new byte[] { 0x01, 0x01, 0x02, 0x01, 0x03, 0x01, });
            this.symbolTable['+'] = new Pcl.BarcodeSymbol('+', 0x29, new byte[] { 0x01, 0x01, 0x03, 0x01, 0x02, 0x01, });
            this.symbolTable['%'] = new Pcl.BarcodeSymbol('%', 0x2A, new byte[] { 0x02, 0x01, 0x01, 0x01, 0x03, 0x01, });
            // Start and stop both carry value 0x00, the same value as '0'. The stop entry's array
            // has seven elements rather than six.
            this.symbolTable['*'] = new Pcl.BarcodeSymbol('*', 0x00, new byte[] { 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, });
            this.symbolTable['ÿ'] = new Pcl.BarcodeSymbol('ÿ', 0x00, new byte[] { 0x01, 0x01, 0x01, 0x01, 0x04, 0x01, 0x01, });
            // These four characters are not in allowedSymbols, but their values 0x2B to 0x2E fill
            // the range so that every remainder 0 to 46 of a modulo-47 sum has a table entry.
            this.symbolTable['û'] = new Pcl.BarcodeSymbol('û', 0x2B, new byte[] { 0x01, 0x02, 0x01, 0x02, 0x02, 0x01, });
            this.symbolTable['ü'] = new Pcl.BarcodeSymbol('ü', 0x2C, new byte[] { 0x03, 0x01, 0x02, 0x01, 0x01, 0x01, });
            this.symbolTable['ý'] = new Pcl.BarcodeSymbol('ý', 0x2D, new byte[] { 0x03, 0x01, 0x01, 0x01, 0x02, 0x01, });
            this.symbolTable['þ'] = new Pcl.BarcodeSymbol('þ', 0x2E, new byte[] { 0x01, 0x02, 0x02, 0x02, 0x01, 0x01, });
        }

        /// <summary>
        /// GetCheckSumSymbols.
        /// </summary>
        /// <returns>The check symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // When the checksum is disabled the method returns null instead of an array.
            if (enableCheckSum)
            {
                // Both slots start as '\0' and keep that value if the value-to-symbol lookup
                // returns 0.
                char[] checkSum = new char[2];
                int value = 0;
                string text = GetDataToEncode(this.data);
                int textLength = text.Length;

                for (int i = 0; i < textLength; i++)
                {
                    // Weights count from the right end of the text and cycle 1 to 20, with 20
                    // standing in for a remainder of 0. For a 21-character text, i=0 gets weight 1
                    // and i=1 gets weight 20.
                    int weight = ((textLength - i) % 20);

                    if (weight == 0)
                    {
                        weight = 20;
                    }

                    Pcl.BarcodeSymbol converter = this.symbolTable[text[i]];

                    // A character whose lookup yields null adds nothing to the sum.
                    if (converter != null)
                    {
                        value += converter.ReplaceEditor * weight;
                    }
                }

                // Worked example: for text "AB" with values 10 and 11, the weights are 2 and 1, so
                // 20 + 11 = 31, and 31 % 47 = 31.
                value = value % 47;

                char checkSum1 = GetSymbolByValue(value);

                // The first check character is appended to text so that the second pass also
                // weights it; skipping the append would change the second result.
                if (checkSum1 != 0)
                {
                    checkSum[0] = checkSum1;
                    text += checkSum1;
                }

                value = 0;
                // The length is read again because text may have grown by one character.
                textLength = text.Length;

                for (int i = 0; i < textLength; i++)
                {
                    // Same scheme as the first pass, but the weights cycle 1 to 15.
                    int weight = ((textLength - i) % 15);

                    if (weight == 0)
                    {
                        weight = 15;
                    }

                    Pcl.BarcodeSymbol converter = this.symbolTable[text[i]];

                    if (converter != null)
                    {
                        value += converter.ReplaceEditor * weight;
                    }
                }

                // Continuing the example, if the first check value 31 maps to a character carrying
                // 31, the text "AB" plus that character gives 10×3 + 11×2 + 31×1 = 83, and 83 % 47
                // = 36.
                value = value % 47;

                char checkSum2 = GetSymbolByValue(value);

                if (checkSum2 != 0)
                {
                    checkSum[1] = checkSum2;
                }

                // Index 0 holds the first check character and index 1 the second.
                return checkSum;
            }

            return null;
        }

        #endregion
    }
}
