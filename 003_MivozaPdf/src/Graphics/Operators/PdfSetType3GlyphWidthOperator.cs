using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// d0 operator.
	/// Tell that following content stream is a description of a glyph in Type3 font.
	/// This operator is permitted only within glyph DescriptionStreamData in type 3 font.
	/// </summary>
	public class PdfSetType3GlyphWidthOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The horizontal and vertical displacement of the glyph width vector, both zero by
		/// default.
		/// </summary>
		double widthX;
		double widthY;

		/// <summary>
		/// Initializes  a new instance of the PdfSetType3GlyphWidthOperator class.
		/// </summary>
		public PdfSetType3GlyphWidthOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidth) { }

		/// <summary>
		/// Initializes  a new instance of the PdfSetType3GlyphWidthOperator class with the specified parameters.
		/// </summary>
		public PdfSetType3GlyphWidthOperator(double wx, double wy) : base(PdfContentStreamOperatorType.SetType3GlyphWidth)
		{
			widthX = wx;
			widthY = wy;
		}

		/// <summary>
		/// Gets or sets the X glyph width horizontal displacement in the width vector.
		/// </summary>
		public double WX { get { return widthX; } set { widthX = value; } }

		/// <summary>
		/// Gets or sets the WY glyph width vertical displacement in the width vector.
		/// </summary>
		public double WY { get { return widthY; } set { widthY = value; } }

		internal override void Write(Stream stream)
		{
			// Both width components come before the keyword, x first.
			PdfTokenWriter.WriteNumber(stream, widthX, widthY);
			base.Write(stream);
		}
	}
}
