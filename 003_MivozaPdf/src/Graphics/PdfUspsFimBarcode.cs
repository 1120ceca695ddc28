using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a USPS FIM barcode.
    /// </summary>
    public class PdfUspsFimBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode" /> class.
        /// </summary>
        public PdfUspsFimBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfUspsFimBarcode(string data)
            : base(data)
        {
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            // No start or stop symbol and no gaps, so the pattern for the single letter alone
            // makes up the whole barcode.
            startSymbol = '\0';
            stopSymbol = '\0';
            enableCheckSum = false;
            showCheckSum = false;
            allowedSymbols = "ABCD";
            intercharacterGapSize = 0;
            // Exactly one letter from A to D.
            requiredLength = new int[] { 1 };
            barcodeTextPosition = PdfBarcodeTextPosition.None;

            // Bar and space widths alternate in each pattern; each letter has its own layout of
            // wide (5 or 3) and narrow (1) elements.
            symbolTable['A'] = new BarcodeSymbol('A', 0, new byte[] { 1, 1, 1, 5, 1, 5, 1, 1, 1 });
            symbolTable['B'] = new BarcodeSymbol('B', 1, new byte[] { 1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1 });
            symbolTable['C'] = new BarcodeSymbol('C', 2, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1 });
            symbolTable['D'] = new BarcodeSymbol('D', 3, new byte[] { 1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1 });
        }
        #endregion
    }
}
