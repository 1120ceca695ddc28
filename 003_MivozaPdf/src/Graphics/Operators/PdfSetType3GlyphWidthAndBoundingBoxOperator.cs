using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// d1 operator.
	/// Tell that following content stream is a description of a glyph in Type3 font.
	/// This operator is permitted only within glyph DescriptionStreamData in type 3 font.
	/// </summary>
	public class PdfSetType3GlyphWidthAndBoundingBoxOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Six operands: width vector, then the lower-left and upper-right corners of the glyph
		/// box.
		/// </summary>
		double widthX;
		double widthY;
		double lowerLeftX;
		double lowerLeftY;
		double upperRightX;
		double upperRightY;

		/// <summary>
		/// Initializes  a new instance of the PdfSetType3GlyphWidthAndBoundingBoxOperator class.
		/// </summary>
		public PdfSetType3GlyphWidthAndBoundingBoxOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox) { }

		/// <summary>
		/// Initializes  a new instance of the PdfSetType3GlyphWidthAndBoundingBoxOperator class with the specified parameters.
		/// </summary>
		public PdfSetType3GlyphWidthAndBoundingBoxOperator(double wx, double wy, double llx, double lly, double urx, double ury) : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox)
		{
			widthX = wx;
			widthY = wy;
			lowerLeftX = llx;
			lowerLeftY = lly;
			upperRightX = urx;
			upperRightY = ury;
		}

		/// <summary>
		/// Gets or sets the X glyph width horizontal displacement in the width vector.
		/// </summary>
		public double WX { get { return widthX; } set { widthX = value; } }

		/// <summary>
		/// Gets or sets the WY glyph width vertical displacement in the width vector.
		/// </summary>
		public double WY { get { return widthY; } set { widthY = value; } }

		/// <summary>
		/// Gets or sets the LLX (X-coordinate of the lower-left corner of the glyph bounding box).
		/// </summary>
		public double LLX { get { return lowerLeftX; } set { lowerLeftX = value; } }

		/// <summary>
		/// Gets or sets the LLY (Y-coordinate of the lower-left corner of the glyph bounding box).
		/// </summary>
		public double LLY { get { return lowerLeftY; } set { lowerLeftY = value; } }

		/// <summary>
		/// Gets or sets the URX (X-coordinate of the upper-right corner of the glyph bounding box).
		/// </summary>
		public double URX { get { return upperRightX; } set { upperRightX = value; } }

		/// <summary>
		/// Gets or sets the URY (Y-coordinate of the upper-right corner of the glyph bounding box).
		/// </summary>
		public double URY { get { return upperRightY; } set { upperRightY = value; } }

		internal override void Write(Stream stream)
		{
			// The order is wx wy llx lly urx ury; the box fields must not be reordered. A 500-wide
			// glyph with box 0,0 to 500,700 gives 500 0 0 0 500 700.
			PdfTokenWriter.WriteNumber(stream, widthX, widthY, lowerLeftX, lowerLeftY, upperRightX, upperRightY);
			base.Write(stream);
		}
	}
}
