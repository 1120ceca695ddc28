using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Codabar symbology. Each character is encoded with 7 elements (4 bars and 3 spaces).
    /// </summary>
    public class PdfCodabarBarcode
        : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfCodabarBarcode class.
        /// </summary>
        public PdfCodabarBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCodabarBarcode class with specified data to encode.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfCodabarBarcode(string data)
        {
            // The base constructor without arguments still runs first, so Initialize has filled
            // the symbols before Data is set.
            this.Data = data;
        }

        /// <summary>
        /// Initializes allowed symbols.
        /// </summary>
        protected override void Initialize()
        {
            //specific to codabar specification
            //http://en.wikipedia.org/wiki/Codabar

            this.startSymbol = 'A';
            // A and B are used only as start and stop; they are missing from allowedSymbols, so
            // data cannot contain them.
            this.stopSymbol = 'B';

            this.allowedSymbols = "0123456789-$:/.+";

            // Seven elements, alternating bar and space, each one or two modules wide. All values
            // are 0 because no Codabar checksum is computed here.
            this.symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
            this.symbolTable['1'] = new BarcodeSymbol('1', 0, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
            this.symbolTable['2'] = new BarcodeSymbol('2', 0, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
            this.symbolTable['3'] = new BarcodeSymbol('3', 0, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
            this.symbolTable['4'] = new BarcodeSymbol('4', 0, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
            this.symbolTable['5'] = new BarcodeSymbol('5', 0, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
            this.symbolTable['6'] = new BarcodeSymbol('6', 0, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
            this.symbolTable['7'] = new BarcodeSymbol('7', 0, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
            this.symbolTable['8'] = new BarcodeSymbol('8', 0, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
            this.symbolTable['9'] = new BarcodeSymbol('9', 0, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
            this.symbolTable['-'] = new BarcodeSymbol('-', 0, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
            this.symbolTable['$'] = new BarcodeSymbol('$', 0, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
            this.symbolTable[':'] = new BarcodeSymbol(':', 0, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
            this.symbolTable['/'] = new BarcodeSymbol('/', 0, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
            this.symbolTable['.'] = new BarcodeSymbol('.', 0, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
            this.symbolTable['+'] = new BarcodeSymbol('+', 0, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
            this.symbolTable['A'] = new BarcodeSymbol('A', 0, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
            this.symbolTable['B'] = new BarcodeSymbol('B', 0, new byte[] { 1, 2, 1, 2, 1, 1, 2 });
        }
    }
}
