namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Base class for all 2D barcode types.
    /// </summary>
    public abstract class Pdf2DBarcode : PdfBarcode
    {
        /// <summary>
        /// Binary data for encoding.
        /// </summary>
        protected byte[] binaryData;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf2DBarcode"/> class.
        /// </summary>
        public Pdf2DBarcode()
        {
            // 2D codes start with no text, so GetData returns null until Data or BinaryData is
            // set.
            this.data = null;
            // The same module size as the base, stored as its single-precision value widened to
            // double.
            this.xDimension = 0.8640000224113464;
            // Height of one 2D module row, much smaller than the 1D bar height of 50.
            this.yDimension = 9.0;
        }

        /// <summary>
        /// Gets or sets the binary data for encoding.
        /// </summary>
        public byte[] BinaryData
        {
            get
            {
                return this.binaryData;
            }

            set
            {
                this.binaryData = value;
            }
        }

        /// <summary>
        /// Gets data as byte array.
        /// <value>
        /// Null if this and BinaryData null.
        /// </value>
        /// </summary>
        protected byte[] GetData()
        {
            // BinaryData takes priority; when it is set, Data is ignored.
            if (this.binaryData != null)
            {
                return this.binaryData;
            }
            else if (this.data != null)
            {
                // Text is converted to bytes only when no binary data was given, and the
                // conversion runs on every call.
                return WinAnsiEncoding.Instance.Encode(data);
            }

            return null;
        }

        /// <summary>
        /// Validate data parameter.
        /// </summary>
        /// <param name="rawData">Not null raw data.</param>
        /// <returns>Valid data.</returns>
        protected internal override bool ValidateData(string rawData)
        {
            // All strings are accepted, since 2D data may also come in as raw bytes.
            return true;
        }
    }
}
