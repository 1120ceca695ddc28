using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// The exception that is thrown when PDF/A error occurs.
    /// </summary>
    public class PdfAException : PdfException
    {
        /// <summary>
        /// Set once by the constructor and never changed, so the code stays the same for the life
        /// of the exception.
        /// </summary>
        private PdfAError errorCode;

        /// <summary>
        /// Creates new instance of PdfAException class.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="message">Error message.</param>
        public PdfAException(PdfAError errorCode, string message)
            : base(message)
        {
            // The message goes to the base exception and the code is stored here, so callers can
            // tell errors apart without parsing text.
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public PdfAError ErrorCode
        {
            get { return this.errorCode; }
        }
    }
}
