using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content {
	/// <summary>
	/// Represents optional content stream of page.
	/// </summary>
	public class PdfPageOptionalContent :PdfPageContent {

		/// <summary>
		/// Builds the form the same way as a normal page content.
		/// </summary>
		internal PdfPageOptionalContent( PdfCosDictionary pageDictionary )
			: base( pageDictionary ) {
		}
	}
}
