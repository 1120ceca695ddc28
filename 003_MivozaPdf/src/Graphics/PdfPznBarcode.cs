using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PZN code 39 barcode.
    /// </summary>
    public class PdfPznBarcode : PdfCode39Barcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPznBarcode" /> class.
        /// </summary>
        public PdfPznBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPznBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfPznBarcode(string data)
        {
            // Sets the data through the property instead of chaining to the base data constructor,
            // so the setter's handling applies after the parameterless base setup has run.
            Data = data;
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            allowedSymbols = "0123456789";
            // A PZN payload is exactly six digits; the check digit is computed and added
            // separately.
            requiredLength = new int[] { 6 };
            showCheckSum = true;
        }

        /// <summary>
        /// Gets the checksum symbols for the specified data.
        /// </summary>
        /// <returns>An <see cref="System.Char">Char</see> value that specifies the checksum symbol.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            int sum = 0;
            // Weights start at 2 and rise by one per digit, so six digits use weights 2 to 7.
            int multiplier = 2;
            string encodedData = GetDataToEncode(data);
            for (int i = 0; i < encodedData.Length; i++)
            {
                // Each digit is looked up by its symbol value instead of its character code, so
                // the weights multiply the digit values.
                BarcodeSymbol symbol = symbolTable[encodedData[i]];
                sum += symbol.ReplaceEditor * multiplier;
                multiplier++;
            }
            sum %= 11;
            // A remainder of 10 has no single-digit symbol, so no check digit is produced and null
            // is returned.
            if (sum != 10)
            {
                char checkSymbol = GetSymbolByValue(sum);
                if (checkSymbol != '\0')
                {
                    return new char[] { checkSymbol };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the barcode symbols.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string symbols = base.GetBarcodeSymbols();
            // Inserting at index 1 puts the dash right after the leading start symbol, so it is
            // encoded as part of the bars.
            symbols = symbols.Insert(1, "-");

            return symbols;
        }

        /// <summary>
        /// Gets the text of barcode.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // Stays the null character when no check digit exists, and in that case nothing is
            // appended to the text.
            char checkSum = '\0';
            if (showCheckSum)
            {
                char[] checkSumSymbols = GetCheckSumSymbols();
                if (checkSumSymbols != null)
                {
                    checkSum = checkSumSymbols[0];
                }
            }

            string barcodeText = "PZN-" + data;
            if (checkSum != '\0')
            {
                barcodeText += checkSum;
            }

            return barcodeText;
        }

        #endregion
    }
}
