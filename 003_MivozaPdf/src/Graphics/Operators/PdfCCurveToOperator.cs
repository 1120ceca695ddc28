using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// c operator.
	/// Append a cubic Bezier curve to the path, from the current point to (X3, Y3), with (X1, Y1) and (X2, Y2) as control points.
	/// </summary>
	public class PdfCCurveToOperator : PdfContentStreamOperator
	{
		double controlX1;
		double controlY1;
		double controlX2;
		double controlY2;
		double endX3;
		double endY3;

		/// <summary>
		/// Initializes a new instance of the PdfCCurveToOperator class.
		/// </summary>
		public PdfCCurveToOperator() : base(PdfContentStreamOperatorType.CCurveTo) { }

		/// <summary>
		/// Initializes a new instance of the PdfCCurveToOperator class with specified parameters.
		/// </summary>
		public PdfCCurveToOperator(double x1, double y1, double x2, double y2, double x3, double y3) : base(PdfContentStreamOperatorType.CCurveTo)
		{
			controlX1 = x1;
			controlY1 = y1;
			controlX2 = x2;
			controlY2 = y2;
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
		/// Gets X2 horizontal coordinate of the second control point of curve.
		/// </summary>
		public double X2 { get { return controlX2; } set { controlX2 = value; } }

		/// <summary>
		/// Gets Y2 vertical coordinate of the second control point of curve.
		/// </summary>
		public double Y2 { get { return controlY2; } set { controlY2 = value; } }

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
			PdfTokenWriter.WriteNumber(stream, new double[] { controlX1, controlY1, controlX2, controlY2, endX3, endY3 });
			base.Write(stream);
		}
	}
}
