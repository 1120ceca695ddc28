using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
        /// <summary>
    /// Represents a collection of images contained in PDF content stream.
    /// </summary>
        public class PdfVisualImageCollection : ReadOnlyCollection<PdfVisualImage>
        {
				/// <summary>
				/// Wraps the given list without copying it, so later changes to the list show
				/// through this collection.
				/// </summary>
				internal PdfVisualImageCollection(IList<PdfVisualImage> list) : base(list)
				{
				}
		}
}
