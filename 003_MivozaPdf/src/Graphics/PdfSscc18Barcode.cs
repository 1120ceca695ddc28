using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a SSCC-18 barcode.
    /// </summary>
    public class PdfSscc18Barcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSscc18Barcode" /> class.
        /// </summary>
        public PdfSscc18Barcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSscc18Barcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfSscc18Barcode(string data)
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
            // Seventeen data digits are required; the eighteenth is the computed check digit.
            requiredLength = new int[] { 17 };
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
                // Weights alternate 3,1,3,... starting from the rightmost data digit, the same
                // scheme as the other 3/1 check digits.
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int multiplier = (trigger) ? 3 : 1;
                    int currentVal = data[i] - '0';
                    sum += (currentVal * multiplier);
                    trigger = !trigger;
                }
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

            // The (00) prefix appears only in the human-readable text; the encoded symbols carry
            // 00 after FNC1.
            return "(00)" + data + checkSumString;
        }

        /// <summary>
        /// Gets the barcode symbols.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startSymbol = this.startSymbol != (char)0 && showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string stopSymbol = this.stopSymbol != (char)0 && showStartStopCharacters ? new string(this.stopSymbol, 1) : "";
            string fnc1 = new string((char)0xF0, 1);
            // Assumes the check digit is enabled; a null result would fail at the indexing below.
            char[] checkSum = GetCheckSumSymbols();
            string checkSumSymbol = new string(checkSum[0], 1);
            string symbols = startSymbol + fnc1 + "00" + data + checkSumSymbol + stopSymbol;

            return symbols;
        }
        #endregion
    }
}
