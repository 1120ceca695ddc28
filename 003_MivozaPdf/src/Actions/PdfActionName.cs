using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents the name of an action (PDF Viewer Control defined names).
	/// </summary>
	public enum PdfActionName
	{
		/// <summary>
		/// Represents the NextPage action name.
		/// </summary>
		NextPage,
		/// <summary>
		/// Represents the PrevPage action name.
		/// </summary>
		PrevPage,
		/// <summary>
		/// Represents the FirstPage action name,
		/// </summary>
		FirstPage,
		/// <summary>
		/// Represents the LastPage action name.
		/// </summary>
		LastPage,
		/// <summary>
		/// Represents the Print action name.
		/// </summary>
		Print
	}
}
