using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a SCC-14 barcode.
    /// </summary>
    public class PdfScc14Barcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfScc14Barcode" /> class.
        /// </summary>
        public PdfScc14Barcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfScc14Barcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfScc14Barcode(string data)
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
            allowedSymbols = "0123456789";
            // Thirteen data digits are required; the fourteenth is the computed check digit.
            requiredLength = new int[] { 13 };
            showCheckSum = true;
            enableCheckSum = true;
        }

        /// <summary>
        /// Gets the check sum symbols for the specified data.
        /// </summary>
        /// <returns>An <see cref="System.Char">Char</see> value that specified the check sum symbol.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] checkSum = new char[1];
                int sum = 0;
                bool trigger = true;
                // Weights alternate 3,1,3,... starting from the rightmost data digit, so the
                // rightmost digit always gets weight 3.
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int multiplier = (trigger) ? 3 : 1;
                    int currentVal = data[i] - '0';
                    sum += (currentVal * multiplier);
                    trigger = !trigger;
                }
                // Example: data 0000000000001 gives a sum of 3, so the check digit is 7.
                if (sum % 10 == 0)
                {
                    checkSum[0] = '0';
                }
                else
                {
                    checkSum[0] = (char)('0' + (10 - (sum % 10)));
                }

                return checkSum;
            }

            return null;
        }

        /// <summary>
        /// Gets the text of barcode.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string checkSumString = "";
            if (showCheckSum)
            {
                char[] checkSum = GetCheckSumSymbols();
                if (checkSum != null)
                {
                    checkSumString = new string(checkSum[0], 1);
                }
            }

            // The (01) prefix appears only in the human-readable text; the encoded symbols carry
            // it as plain digits after FNC1.
            return "(01)" + data + checkSumString;
        }

        /// <summary>
        /// Gets the barcode symbols.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startSymbol = this.startSymbol != (char)0 && showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string stopSymbol = this.stopSymbol != (char)0 && showStartStopCharacters ? new string(this.stopSymbol, 1) : "";
            // The value 0xF0 is used here as the FNC1 marker and must come before the application
            // identifier digits.
            string fnc1 = new string((char)0xF0, 1);
            char[] checkSum = GetCheckSumSymbols();
            // Assumes the check digit is enabled; if it were not, the null result would fail at
            // this indexing.
            string checkSumSymbol = new string(checkSum[0], 1);
            string symbols = startSymbol + fnc1 + "01" + data + checkSumSymbol + stopSymbol;

            return symbols;
        }
        #endregion
    }
}
