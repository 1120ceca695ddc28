using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents two-width width EAN-Coop 2of5 barcode object that can be inserted into PDF document.
    /// </summary>
    public class PdfCoop25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCoop25Barcode" /> class - backed by this type.
        /// </summary>
        public PdfCoop25Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCoop25Barcode" /> class - backed by this type that with specified data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfCoop25Barcode(string data): base(data)
        {
        }
        /// <summary>
        /// Initializes the barcode object.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop symbols are characters outside the digit set, so a data digit can
            // never be taken for either one.
            startSymbol = 'þ';
            stopSymbol = 'ÿ';
            allowedSymbols = "0123456789";
            wideToNarrowRatio = 2.0;

            // Each digit pattern has five elements, and exactly two of them have width 2.
            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[5] { 2, 2, 1, 1, 1 });
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[5] { 1, 1, 1, 2, 2 });
            symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[5] { 1, 1, 2, 1, 2 });
            symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[5] { 1, 1, 2, 2, 1 });
            symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[5] { 1, 2, 1, 1, 2 });
            symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[5] { 1, 2, 1, 2, 1 });
            symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[5] { 1, 2, 2, 1, 1 });
            symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[5] { 2, 1, 1, 1, 2 });
            symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[5] { 2, 1, 1, 2, 1 });
            symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[5] { 2, 1, 2, 1, 1 });
            
            // The start and stop marks have three elements each, and both are registered with the
            // value 0.
            symbolTable[startSymbol] = new BarcodeSymbol(startSymbol, 0, new byte[3] { 2, 1, 2 });
            symbolTable[stopSymbol] = new BarcodeSymbol(stopSymbol, 0, new byte[3] { 1, 2, 2 });
        }
    }
}
