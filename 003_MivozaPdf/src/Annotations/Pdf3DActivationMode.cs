using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the 3d annotation activation modes.
	/// </summary>
	public enum Pdf3DActivationMode
	{
		/// <summary>
		/// Activates the annotation as soon as its page is opened.
		/// </summary>
		PageOpen = 0,
		/// <summary>
		/// Activates the annotation as soon as its page is opened if its status is visible.
		/// </summary>
		PageVisible = 1,
		/// <summary>
		/// Activates the annotation explicitly done by the viewer.
		/// </summary>
		ExplicitActivation = 2
	}
}
