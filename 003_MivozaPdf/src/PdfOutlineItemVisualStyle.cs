using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the outline item visual style.
	/// </summary>
	[Flags]
	public enum PdfOutlineItemVisualStyle
	{
		/// <summary>
		/// Regular font style
		/// </summary>
		Regular,
		/// <summary>
		/// Italic font style
		/// </summary>
		Italic,
		/// <summary>
		/// Bold font style
		/// </summary>
		Bold
	}
}
