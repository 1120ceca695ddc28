using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the page scaling option that should be selected when a print dialog is displayed. 
	/// </summary>
	public enum PdfPrintScaling
	{
		/// <summary>
		/// Print page as-is.
		/// </summary>
		None,//PrintScaling = None
		/// <summary>
		/// Conforming readers should use their current print scaling.
		/// </summary>
		AppDefault//AppDefault
	}
}
