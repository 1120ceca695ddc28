namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents LEITCODE bar code.
    /// </summary>
    public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLeitcodeBarcode"/> class.
        /// </summary>
        public PdfLeitcodeBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLeitcodeBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfLeitcodeBarcode(string data) : base(data)  
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Thirteen digits: the five-, three-, three- and two-digit groups in the text format
            // below.
            this.requiredLength = new int[] {13};
            this.showCheckSum = true;
        }

        /// <summary>
        /// Gets the check sum symbols for current data.
        /// </summary>
        /// <returns>The check sum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            char[] tmpArray = new char[1];

            int cSum = 0;
            // Same 4/9 weighting and mod-10 complement as Identcode; for example, digits summing
            // to 47 give check digit 3.
            int[] rate = new int[2] { 4, 9 };

            for (int i = 0; i < this.data.Length; i++)
                cSum += (this.data[i] - '0') * rate[i % 2];

            cSum %= 10;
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
            // Needs the 13 data digits plus the check digit, 14 chars in all; a shorter text makes
            // Substring throw. The layout is 5.3 3.2 1.
            tempResult = tempResult.Substring(0, 5) + "." + tempResult.Substring(5, 3) + " " + tempResult.Substring(8, 3) + "." + tempResult.Substring(11, 2) + " " + tempResult.Substring(13, 1);

            return tempResult; //build proper leitcode presenting string ('fünfstellige Postleitzahl'.'dreistellige Kundenkennzahl' 'dreistellige Briefnummer''zweistellige Versandstücknummer' 'einstellige Prüfziffer'. for instance '44808.210 567.78 5')
        }
    }
}
