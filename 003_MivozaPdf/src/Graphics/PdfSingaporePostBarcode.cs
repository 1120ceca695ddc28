using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Singapore Post Barcode.
    /// </summary>
    public class PdfSingaporePostBarcode : PdfRm4sccBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSingaporePostBarcode" /> class.
        /// </summary>
        public PdfSingaporePostBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSingaporePostBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified data.</param>
        public PdfSingaporePostBarcode(string data)
            : base(data)
        {
        }
    }
}
