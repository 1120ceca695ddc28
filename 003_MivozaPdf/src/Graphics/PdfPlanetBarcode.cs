namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Planet barcode.
    /// </summary>
    public class PdfPlanetBarcode : PdfPostalBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPlanetBarcode"/> class.
        /// </summary>
        public PdfPlanetBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPlanetBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfPlanetBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Frame bars are tall, which matches the single 2 in the table entry below.
            this.startSymbol = this.stopSymbol = (char) 0x002a;//stop and start symbol is "*"
            this.enableCheckSum = true;
            this.allowedSymbols = "0123456789";
            // Twelve or fourteen data digits; the check digit is added after them.
            this.requiredLength = new int[] {12, 14}; //12 or 14 data digits

            // Each digit is five bars; 2 marks a tall bar and 1 a short one. Every digit has
            // exactly two short bars, except that '0' has three.
            this.symbolTable['0'] = new Mivoza.Pdf.Pcl.PostalBarPattern('0', 0, new byte[] { 2, 2, 1, 1, 1 });
            this.symbolTable['1'] = new Mivoza.Pdf.Pcl.PostalBarPattern('1', 1, new byte[] { 1, 1, 1, 2, 2 });
            this.symbolTable['2'] = new Mivoza.Pdf.Pcl.PostalBarPattern('2', 2, new byte[] { 1, 1, 2, 1, 2 });
            this.symbolTable['3'] = new Mivoza.Pdf.Pcl.PostalBarPattern('3', 3, new byte[] { 1, 1, 2, 2, 1 });
            this.symbolTable['4'] = new Mivoza.Pdf.Pcl.PostalBarPattern('4', 4, new byte[] { 1, 2, 1, 1, 2 });
            this.symbolTable['5'] = new Mivoza.Pdf.Pcl.PostalBarPattern('5', 5, new byte[] { 1, 2, 1, 2, 1 });
            this.symbolTable['6'] = new Mivoza.Pdf.Pcl.PostalBarPattern('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            this.symbolTable['7'] = new Mivoza.Pdf.Pcl.PostalBarPattern('7', 7, new byte[] { 2, 1, 1, 1, 2 });
            this.symbolTable['8'] = new Mivoza.Pdf.Pcl.PostalBarPattern('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            this.symbolTable['9'] = new Mivoza.Pdf.Pcl.PostalBarPattern('9', 9, new byte[] { 2, 1, 2, 1, 1 });
            this.symbolTable[(char) 0x002a] = new Mivoza.Pdf.Pcl.PostalBarPattern((char) 0x002a, 0, new byte[] { 2 });  //start and stop char is "*"
        }

        /// <summary>
        /// Gets the check sum symbols for current data.
        /// </summary>
        /// <returns>The check sum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (this.enableCheckSum)
            {
                char[] tmpArray = new char[1];

                int cSum = 0;

                // All digits carry equal weight, so the direction of the loop does not change the
                // sum.
                for (int i = this.data.Length - 1; i >= 0; i--)
                {
                    int value = this.data[i] - '0';
                    cSum += value;
                }
                // The check digit brings the total up to a multiple of 10. For example, a sum of
                // 47 gives 3.
                if (cSum % 10 == 0) tmpArray[0] = '0';
                else tmpArray[0] = (char)((int)'0' + (10 - (cSum % 10)));

                return tmpArray;
            }

            return null;
        }
    }
}
