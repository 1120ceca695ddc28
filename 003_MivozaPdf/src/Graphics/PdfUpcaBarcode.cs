using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a UPC-A barcode.
    /// </summary>
    public class PdfUpcaBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpcaBarcode" /> class.
        /// </summary>
        public PdfUpcaBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpcaBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfUpcaBarcode(string data)
            : base(data)
        {
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            separateCheckDigit = true;
            splitData = true;
            // Eleven data digits are required; the check digit makes twelve.
            requiredLength = new int[] { 11 };
            groupEncodeCount = 6;
            groupDisplayCount = 5;
        }

        /// <summary>
        /// Gets the text of barcode.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode text.</returns>
        protected override string GetBarcodeText()
        {
            char[] checkSum = null;
            string checkSumString = "";
            if (enableCheckSum)
            {
                checkSum = GetCheckSumSymbols();
                // When the check digit is disabled, the text is only the data.
                checkSumString += checkSum[0];
            }

            return data + checkSumString;
        }

        /// <summary>
        /// Gets the barcode symbols.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startSymbol = this.startSymbol != (char)0 && showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string stopSymbol = this.stopSymbol != (char)0 && showStartStopCharacters ? new string(this.stopSymbol, 1) : "";
            string text = GetBarcodeText();
            // The leading 0 lets the inherited encoder handle the 12-digit code as a 13-digit code
            // with the first digit zero.
            string symbols = startSymbol + GetDataToEncode("0" + text) + stopSymbol;

            return symbols;
        }
        #endregion
    }
}
