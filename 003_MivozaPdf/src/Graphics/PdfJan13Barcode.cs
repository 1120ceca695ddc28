namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents JAN13 barcode.
    /// </summary>
    public class PdfJan13Barcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfJan13Barcode"/> class.
        /// </summary>
        public PdfJan13Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfJan13Barcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfJan13Barcode(string data): base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.separateCheckDigit = false;
            this.splitData = true;
            // Ten digits here, because the prefix has two digits: 2 + 10 + check digit = 13.
            this.requiredLength = new int[] { 10 };
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 6;
        }


        /// <summary>
        /// Gets the prefix of data to encode.
        /// </summary>
        /// <returns>The prefix of data to encode.</returns>
        protected override string GetDataPrefix()
        {
            // Two-digit prefix, which is why the required length above is 10 and not 9.
            return "49";
        }
    }
}
