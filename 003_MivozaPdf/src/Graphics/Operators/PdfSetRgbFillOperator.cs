using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// rg operator.
	/// Set the color space for nonstroking operations to DeviceRGB and set the color to be used for nonstroking operations to the value specified by c1 and cn operands. n specify three component values C1 through C3.
	/// </summary>
	public class PdfSetRgbFillOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Each component is kept in the range 0 to 1 by the property setters, so the written
		/// operands are always within that range.
		/// </summary>
		double red;
		double green;
		double blue;

		/// <summary>
		/// Initializes a new instance of the PdfSetRgbFillOperator class.
		/// </summary>
		public PdfSetRgbFillOperator() : base(PdfContentStreamOperatorType.SetRgbFill)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSetRgbFillOperator class with specified colors.
		/// </summary>
		public PdfSetRgbFillOperator(double r, double g, double b) : base(PdfContentStreamOperatorType.SetRgbFill)
		{
			// Assigned through the properties rather than the fields so constructor input is
			// clamped too; for example, 1.5 is stored as 1 and -0.2 as 0.
			R = r;
			G = g;
			B = b;
		}

		/// <summary>
		/// Gets or sets red component of the color used for filling paths.
		/// </summary>
		public double R { get { return red; } set { red = value < 0 ? 0 : value > 1d ? 1d : value; } }

		/// <summary>
		/// Gets or sets green component of the color used for filling paths.
		/// </summary>
		public double G { get { return green; } set { green = value < 0 ? 0 : value > 1d ? 1d : value; } }

		/// <summary>
		/// Gets or sets blue component of the color used for filling paths.
		/// </summary>
		public double B { get { return blue; } set { blue = value < 0 ? 0 : value > 1d ? 1d : value; } }

		internal override void Write(Stream stream)
		{
			// All three components are written before the base call adds the operator keyword.
			PdfTokenWriter.WriteNumber(stream, red, green, blue);
			base.Write(stream);
		}
	}
}
