namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents IATA 2 of 5 barcode.
    /// </summary>
    public class PdfIata25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIata25Barcode"/> class.
        /// </summary>
        public PdfIata25Barcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIata25Barcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIata25Barcode(string data) : base(data)  
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            // No base.Initialize call here, so this method alone sets every symbol, pattern and
            // ratio the drawing code reads for this type.
            this.startSymbol = (char) 0x00fe; //start symbol is "þ"
            this.stopSymbol = (char) 0x00ff;  //stop symbol is "ÿ"
            this.allowedSymbols = "0123456789";
            // Wide elements are drawn at twice the narrow width; the pattern tables below use 2 to
            // mark a wide element and 1 for a narrow one.
            this.wideToNarrowRatio = 2.0;
            // Each digit pattern has nine elements, and exactly two of them are wide, which lets a
            // reader check each character it decodes.
            this.symbolTable['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });
            this.symbolTable['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });
            this.symbolTable['2'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });
            this.symbolTable['3'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('3', 3, new byte[] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });
            this.symbolTable['4'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });
            this.symbolTable['5'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('5', 5, new byte[] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });
            this.symbolTable['6'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('6', 6, new byte[] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });
            this.symbolTable['7'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });
            this.symbolTable['8'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });
            this.symbolTable['9'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('9', 9, new byte[] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });
            // The start and stop entries are keyed by the same chars set above; changing one
            // without the other leaves the drawing code unable to find the pattern.
            this.symbolTable[(char) 0x00fe] = new Mivoza.Pdf.Pcl.BarcodeSymbol((char) 0x00fe, 0, new byte[] { 1, 1, 1 });      //start char is þ
            this.symbolTable[(char) 0x00ff] = new Mivoza.Pdf.Pcl.BarcodeSymbol((char) 0x00ff, 0, new byte[] { 2, 1, 1 });      //stop char is ÿ
        }
    }
}
