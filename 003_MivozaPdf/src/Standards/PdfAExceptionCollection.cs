using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents a collection of PDF/A exceptions.
    /// </summary>
    public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException>
    {
        /// <summary>
        /// Wraps the given list without copying it, so later changes to that list show through.
        /// </summary>
        internal PdfAExceptionCollection(List<PdfAException> list) : base(list)
        {
        }
    }
}
