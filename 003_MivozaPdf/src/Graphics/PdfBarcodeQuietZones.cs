namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents quite zones around barcode.
    /// </summary>
    public class PdfBarcodeQuietZones
    {
        /// <summary>
        /// Initializes a new instance of the PdfBarcodeQuietZones class.
        /// </summary>
        public PdfBarcodeQuietZones()
        {
        }

        /// <summary>
        /// Gets or sets distance between left barcode edge and its encoded data.
        /// </summary>
        public double Left
        {
            get
            {
                return this.left;
            }

            set
            {
                // Measured in X-dimension multiples, not page units: Render and GetActualWidth
                // scale it by xDimension, so the default 2 at X-dimension 0.864 gives 1.728 units.
                this.left = value;
            }
        }

        /// <summary>
        /// Gets or sets distance between right barcode edge and its encoded data.
        /// </summary>
        public double Right
        {
            get { return this.right; }
            // Also in X-dimension multiples; GetBarcodeWidth adds it after the last symbol, with
            // no intercharacter gap before it.
            set { this.right = value; }
        }

        /// <summary>
        /// Gets or sets distance between top barcode edge and its encoded data.
        /// </summary>
        public double Top
        {
            get { return this.top; }
            // In X-dimension multiples; GetActualHeight adds Top and Bottom times xDimension to
            // the bar height, and Render takes them off the bar area.
            set { this.top = value; }
        }

        /// <summary>
        /// Gets or sets distance between bottom barcode edge and its encoded data.
        /// </summary>
        public double Bottom
        {
            get { return this.bottom; }
            set { this.bottom = value; }
        }

        /// <summary>
        /// Distance between left barcode edge and its encoded data.
        /// </summary>
        private double left;

        /// <summary>
        /// Distance between right barcode edge and its encoded data.
        /// </summary>
        protected double right;

        /// <summary>
        /// Distance between top barcode edge and its encoded data.
        /// </summary>
        protected double top;

        /// <summary>
        /// Distance between bottom barcode edge and its encoded data.
        /// </summary>
        protected double bottom;
    }
}
