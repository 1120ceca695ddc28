namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents KIX barcode.
    /// </summary>
    public class PdfKixBarcode : PdfRm4sccBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfKixBarcode"/> class.
        /// </summary>
        public PdfKixBarcode() {}
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfKixBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfKixBarcode(string data) : base(data) { }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            // Keeps the RM 4SCC alphabet and bar patterns but drops their start and stop bars.
            base.Initialize();

            // '\0' marks "no start or stop symbol"; the Pharmacode class uses the same convention.
            this.startSymbol = '\0';
            this.stopSymbol = '\0';
        }

        /// <summary>
        /// Gets the check sum symbols for current data.
        /// </summary>
        /// <returns>The check sum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // KIX adds no check char, even though the base class turns enableCheckSum on.
            return null;
        }
    }
}
