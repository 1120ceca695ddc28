using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// y operator.
	/// Append curved segment to path, from the current point to (X3, Y3).
	/// (X1, Y1) is used as first control point and the final point (X3, Y3) as second control point.
	/// </summary>
	public class PdfYCurveToOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// No second control point is stored, because the endpoint serves as it.
		/// </summary>
		double controlX1;
		double controlY1;
		double endX3;
		double endY3;

		/// <summary>
		/// Initializes a new instance of the PdfYCurveToOperator class.
		/// </summary>
		public PdfYCurveToOperator() : base(PdfContentStreamOperatorType.YCurveTo) { }

		/// <summary>
		/// Initializes a new instance of the PdfYCurveToOperator class with specified parameter.
		/// </summary>
		public PdfYCurveToOperator(double x1, double y1, double x3, double y3) : base(PdfContentStreamOperatorType.YCurveTo)
		{
			controlX1 = x1;
			controlY1 = y1;
			endX3 = x3;
			endY3 = y3;
		}

		/// <summary>
		/// Gets X1 horizontal coordinate of the first control point of curve.
		/// </summary>
		public double X1 { get { return controlX1; } set { controlX1 = value; } }

		/// <summary>
		/// Gets Y1 vertical coordinate of the first control point of curve.
		/// </summary>
		public double Y1 { get { return controlY1; } set { controlY1 = value; } }

		/// <summary>
		/// Gets X3 horizontal coordinate of the final endpoint of curve.
		/// </summary>
		public double X3 { get { return endX3; } set { endX3 = value; } }

		/// <summary>
		/// Gets Y3 vertical coordinate of the final endpoint of curve.
		/// </summary>
		public double Y3 { get { return endY3; } set { endY3 = value; } }

		internal override void Write(Stream stream)
		{
			// Order is x1 y1 x3 y3; the control point comes before the endpoint. The operands 10
			// 20 30 0 end at 30,0 with that point also acting as the second control point.
			PdfTokenWriter.WriteNumber(stream, controlX1, controlY1, endX3, endY3);
			base.Write(stream);
		}
	}
}
