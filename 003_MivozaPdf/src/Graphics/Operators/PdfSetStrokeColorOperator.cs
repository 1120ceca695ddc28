using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// SC operator.
	/// Sets the color components for a stroking operation in own color space of the current stroking color space.
	/// </summary>
	public class PdfSetStrokeColorOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The setter rejects null, but the parameterless constructor and the constructor argument
		/// can still leave this null.
		/// </summary>
		double[] components;

		/// <summary>
		/// Initializes an instance of the PdfSetStrokeColorOperator class.
		/// </summary>
		public PdfSetStrokeColorOperator() : base(PdfContentStreamOperatorType.SetStrokeColor) { }

		/// <summary>
		/// Initializes an instance of the PdfSetStrokeColorOperator class with the specified color components.
		/// </summary>
		/// <param name="colorComponents">The color component.</param>
		public PdfSetStrokeColorOperator(double[] colorComponents) : base(PdfContentStreamOperatorType.SetStrokeColor) { components = colorComponents; }

		/// <summary>
		/// Gets or sets the color components.
		/// </summary>
		public double[] ColorComponents { get { return components; } set { if (value == null) { throw new System.ArgumentNullException(nameof(ColorComponents)); } components = value; } }

		internal override void Write(Stream stream)
		{
			// Unlike the N variant, this writes the components without a null check.
			PdfTokenWriter.WriteNumber(stream, components);
			base.Write(stream);
		}
	}
}
