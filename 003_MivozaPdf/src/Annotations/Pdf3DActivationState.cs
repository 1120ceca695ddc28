using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the 3d annotation activation state.
	/// </summary>
	public enum Pdf3DActivationState
	{
		/// <summary>
		/// Represents an annotation that has its 3d content instantiated but not live.
		/// </summary>
		Instantiated = 0,
		/// <summary>
		/// Represents an annotation that has its 3d content live.
		/// </summary>
		Live = 1
	}
}
