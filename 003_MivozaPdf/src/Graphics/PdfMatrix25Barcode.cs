namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Matrix 2 of 5 bar code.
    /// </summary>
    public class PdfMatrix25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix25Barcode"/> class.
        /// </summary>
        public PdfMatrix25Barcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix25Barcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfMatrix25Barcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            // Start and stop share one char and so one pattern, registered once below.
            this.startSymbol = this.stopSymbol = (char) 0x00ff;
            this.allowedSymbols = "0123456789";
            // A 2 in the patterns below means a wide element at twice the narrow width.
            this.wideToNarrowRatio = 2.0;
            // Five elements per digit, exactly two of them wide.
            this.symbolTable['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('0', 0, new byte[] { 1, 1, 2, 2, 1 });
            this.symbolTable['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            this.symbolTable['2'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            this.symbolTable['3'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            this.symbolTable['4'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            this.symbolTable['5'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            this.symbolTable['6'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            this.symbolTable['7'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            this.symbolTable['8'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            this.symbolTable['9'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('9', 9, new byte[] { 1, 2, 1, 2, 1 });
            // Keyed by this.startSymbol, so this line must stay after the assignment above.
            this.symbolTable[this.startSymbol] = new Mivoza.Pdf.Pcl.BarcodeSymbol(this.startSymbol, 0, new byte[] { 2, 1, 1, 1, 1 });  //start and stop char
        }
    }
}
