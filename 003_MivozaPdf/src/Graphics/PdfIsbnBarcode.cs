namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents ISBN barcode.
    /// </summary>
    public class PdfIsbnBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIsbnBarcode"/> class.
        /// </summary>
        public PdfIsbnBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIsbnBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIsbnBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The ISBN settings are repeated in the ISMN, ISSN and JAN13 classes, which differ
            // only in prefix and, for JAN13, length.
            this.separateCheckDigit = false;
            this.splitData = true;
            // Nine digits from the caller; with the three-digit prefix and the check digit they
            // make up the 13 digits of an EAN-13 code.
            this.requiredLength = new int[] {9};
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 6;
        }

        /// <summary>
        /// Gets the prefix of data to encode.
        /// </summary>
        /// <returns>The prefix of data to encode.</returns>
        protected override string GetDataPrefix()
        {
            // Prepended to the caller's nine digits before they are encoded.
            return "978";
        }
    }
}
