using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents a collection of <see cref="Mivoza.Pdf.Content.PdfTextSearchResult"/> objects.
	/// This object is a result from call to method <see cref="Mivoza.Pdf.Content.PdfTextPage.Search(string, PdfTextExtractionOptions)"/>.
    /// </summary>
    public sealed class PdfTextSearchResultCollection : ReadOnlyCollection<PdfTextSearchResult>
    {
        internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> textSearchResults)
            : base(textSearchResults)
        {
        }
    }
}
