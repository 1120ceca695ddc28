using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the 3d annotation deactivation state.
	/// </summary>
	public enum Pdf3DDeactivationState
	{
		/// <summary>
		/// Represents an annotation that does not have rendered 3d content.
		/// </summary>
		Uninstantiated = 0,
		/// <summary>
		/// Represents an annotation that does have rendered 3d content (not deactivated).
		/// </summary>
		Instantiated = 1,
		/// <summary>
		/// Represents an annotation that does have rendered 3d content.
		/// </summary>
		Live = 2
	}
}
