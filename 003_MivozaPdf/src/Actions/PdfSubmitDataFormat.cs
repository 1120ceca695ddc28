using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents the format for PDF submitted data.
	/// </summary>
	public enum PdfSubmitDataFormat
	{
		/// <summary>
		/// Represents the HTML form format for submitted data.
		/// </summary>
		HTML,
		/// <summary>
		/// Represents the Forms Data Format for submitted data.
		/// </summary>
		FDF,
		/// <summary>
		/// Represents the XML Forms Data Format for submitted data.
		/// </summary>
		XFDF,
		/// <summary>
		/// Represents the PDF document format for submitted data.
		/// </summary>
		Pdf
	}
}
