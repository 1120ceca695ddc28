using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	/// <summary>
    /// Represents a collection of Pdf.Content.PdfTextFragment.
    /// </summary>
    public sealed class PdfTextFragmentCollection : ReadOnlyCollection<PdfTextFragment>
    {
		/// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="fragments">Underlying collection to use.</param>
        internal PdfTextFragmentCollection(IList<PdfTextFragment> fragments)
            : base(fragments)
        {
        }
    }
}
