/*
 * Read-only list of words that only internal code can build, by wrapping a list it supplies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextWordCollection : ReadOnlyCollection<PdfTextWord>
    {
        internal PdfTextWordCollection(IList<PdfTextWord> fragments)
            : base(fragments)
        {
        }
    }
}
