using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents exception that is thrown whenever PdfBarcode operation fails.
    /// </summary>
    public class PdfBarcodeException : PdfException
    {
        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfBarcodeException class with a specified error message.
        /// </summary>
        /// <param name="message">String with exception description.</param>
        public PdfBarcodeException(string message)
            : base(message)
        {
        }
    }
}
