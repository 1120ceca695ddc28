using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the Pdf3DAnimationStyle.
	/// </summary>
	public enum Pdf3DAnimationStyle
	{
		/// <summary>
		/// No animation.
		/// </summary>
		None,
		/// <summary>
		/// A linear animation style.
		/// </summary>
		Linear,
		/// <summary>
		/// An oscillating animation style.
		/// </summary>
		Oscillating
	}
}
