using System.Collections.Generic;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents errors that occur during PDF/A validation or PDF/A document generation.
    /// </summary>
    public class PdfAAggregateException : PdfAException
    {
        private PdfAExceptionCollection innerExceptions;

        internal PdfAAggregateException(PdfAError errorCode, string message, List<PdfAException> innerExceptions)
            : base(errorCode, message)
        {
            // The list is wrapped as read-only, so callers cannot change the collection.
            this.innerExceptions = new PdfAExceptionCollection(innerExceptions);
        }

        /// <summary>
        /// Gets a collection of PDF/A exceptions that caused the current exception.
        /// </summary>
        public PdfAExceptionCollection InnerExceptions
        {
            // Holds the individual PDF/A failures gathered under this exception's code.
            get { return this.innerExceptions; }
        }
    }
}
