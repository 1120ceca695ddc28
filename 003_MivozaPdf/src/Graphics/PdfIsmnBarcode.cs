namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents ISMN bar code.
    /// </summary>
    public class PdfIsmnBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIsmnBarcode"/> class.
        /// </summary>
        public PdfIsmnBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfIsmnBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIsmnBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Same settings as the ISBN class; only the prefix below differs.
            this.separateCheckDigit = false;
            this.splitData = true;
            // Nine caller digits plus the three-digit prefix and a check digit make 13.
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
            return "979";
        }

    }
}
