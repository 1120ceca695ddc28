namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents IDENTCODE bar code.
    /// </summary>
    public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIdentcodeBarcode"/> class.
        /// </summary>
        public PdfIdentcodeBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIdentcodeBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIdentcodeBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.requiredLength = new int[] {11};
            this.showCheckSum = true;
        }

        /// <summary>
        /// Gets the check sum symbols for current data.
        /// </summary>
        /// <returns>The check sum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // Identcode carries a single check digit.
            char[] tmpArray = new char[1];

            int cSum = 0;
            // Weights alternate 4, 9, 4, 9 from the first digit. For example "12" gives 1*4 + 2*9
            // = 22.
            int[] rate = new int[2] { 4, 9 };

            // Each char is assumed to be a digit, so '0' is subtracted without checking the range.
            for (int i = 0; i < this.data.Length; i++)
                cSum += (this.data[i] - '0') * rate[i % 2];

            cSum %= 10;
            // The outer modulo maps a remainder of 0 to check digit 0 instead of 10. For example,
            // a sum of 22 gives 2, then (10 - 2) % 10 = 8.
            cSum = (10 - cSum) % 10;
            tmpArray[0] = (char) ((int) '0' + cSum);

            return tmpArray;
        }

        /// <summary>
        /// Gets the barcode text.
        /// </summary>
        /// <returns>The barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string tempResult = base.GetBarcodeText();
            // Needs the 11 data digits plus the check digit, 12 chars in all; a shorter text makes
            // Substring throw. The layout is 2.3 3.3 1.
            tempResult = tempResult.Substring(0, 2) + "." + tempResult.Substring(2, 3) + " " + tempResult.Substring(5, 3) + "." + tempResult.Substring(8, 3) + " " + tempResult.Substring(11, 1);

            return tempResult; //build proper ident code presenting string (structured: 2n(dot)3n(space)3n(dot)3n(space)1n, example: 01.100 100.345 2)
        }
    }
}
