namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents MSI Plessey bar code.
    /// </summary>
    public class PdfMsiPlesseyBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMsiPlesseyBarcode"/> class.
        /// </summary>
        public PdfMsiPlesseyBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMsiPlesseyBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfMsiPlesseyBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = (char) 0x00fe; //start symbol is "þ"
            this.stopSymbol = (char) 0x00ff; //stop symbol is "ÿ"
            this.enableCheckSum = true;
            this.allowedSymbols = "0123456789";
            // No gap between characters: the patterns join directly into one continuous bar
            // sequence.
            this.intercharacterGapSize = 0.0f;

            // Each digit is four bits, most significant first: 1,2 encodes a 0 bit and 2,1 encodes
            // a 1 bit. For example, '5' is 0101.
            this.symbolTable['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2 });
            this.symbolTable['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1 });
            this.symbolTable['2'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2 });
            this.symbolTable['3'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1 });
            this.symbolTable['4'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2 });
            this.symbolTable['5'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1 });
            this.symbolTable['6'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2 });
            this.symbolTable['7'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1 });
            this.symbolTable['8'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2 });
            this.symbolTable['9'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1 });
            this.symbolTable[(char) 0x00fe] = new Mivoza.Pdf.Pcl.BarcodeSymbol((char) 0x00fe, 0, new byte[] { 2, 1 });      //start char is þ
            this.symbolTable[(char) 0x00ff] = new Mivoza.Pdf.Pcl.BarcodeSymbol((char) 0x00ff, 0, new byte[] { 1, 2, 1 });  //stop char is ÿ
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
                // Weights start at 2 on the rightmost digit and climb to 7, then start again at 2.
                int i_rt = 2;

                // Walks from right to left so the rightmost digit always gets weight 2.
                for (int i = this.data.Length - 1; i >= 0; i--)
                {
                    int value = this.data[i] - '0';
                    cSum += value * i_rt;
                    i_rt++;
                    if (i_rt > 7)
                        i_rt = 2;
                }

                // A remainder of 1 gives 11 - 1 = 10, which is written as the two digits '1' and
                // '0' since a single char after '9' has no pattern in the table above.
                if (cSum % 11 == 0) tmpArray[0] = '0';
                else if (cSum % 11 == 1) tmpArray = new char[] { '1', '0' };
                else tmpArray[0] = (char)((int)'0' + (11 - (cSum % 11)));

                return tmpArray;
            }

            return null;
        }
    }
}
