using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tz operator.
	/// Set the horizontal scaling.
	/// </summary>
	public class PdfSetTextHorizontalScalingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Percent, so 100 means normal width and 50 half width; the value is written without any
		/// clamping.
		/// </summary>
		double scaling;

		/// <summary>
		/// Initializes a new instance of the PdfSetTextHorizontalScalingOperator class.
		/// </summary>
		public PdfSetTextHorizontalScalingOperator() : base(PdfContentStreamOperatorType.SetTextHorizontalScaling) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetTextHorizontalScalingOperator class with specified parameters.
		/// </summary>
		/// <param name="horizontalScaling">The horizontal scaling, in percent.</param>
		public PdfSetTextHorizontalScalingOperator(double horizontalScaling) : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
			scaling = horizontalScaling;
		}

		/// <summary>
		/// Gets or sets the horizontal scaling, in percent.
		/// </summary>
		public double HorizontalScaling { get { return scaling; } set { scaling = value; } }

		internal override void Write(Stream stream)
		{
			// The single operand comes before the keyword written by the base call.
			PdfTokenWriter.WriteNumber(stream, scaling);
			base.Write(stream);
		}
	}
}
