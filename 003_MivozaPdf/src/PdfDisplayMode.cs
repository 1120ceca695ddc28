using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the display mode for PDF documents.
	/// </summary>
	public enum PdfDisplayMode
	{
		/// <summary>
		/// Neither document outline nor thumbnail images visible.
		/// The default value.
		/// </summary>
		UseNone = 0,
		/// <summary>
		/// Document outline visible.
		/// </summary>
		UseOutlines,
		/// <summary>
		/// Thumbnail images visible.
		/// </summary>
		UseThumbs,
		/// <summary>
		/// Full-screen mode, with no menu bar, window controls, or any other window visible.
		/// </summary>
		FullScreen,
		/// <summary>
		/// Optional content group panel visible
		/// </summary>
		UseOC,
		/// <summary>
		/// Attachments panel visible
		/// </summary>
		UseAttachments
	}
}
