using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the 3d annotation deactivation modes.
	/// </summary>
	public enum Pdf3DDeactivationMode
	{
		/// <summary>
		/// Deactivates the annotation as soon as its page is closed.
		/// </summary>
		PageClose = 0,
		/// <summary>
		/// Deactivates the annotation as soon as its page is invisible.
		/// </summary>
		PageInvisible = 1,
		/// <summary>
		/// Deactivates the annotation explicitly done by the viewer.
		/// </summary>
		ExplicitDeactivation = 2
	}
}
