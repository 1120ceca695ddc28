using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// v operator.
	/// Append curved segment to path, from the current point to (X3, Y3).
	/// The current point is used as first control point and (X2, Y2) as second control point.
	/// </summary>
	public class PdfVCurveToOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// No first control point is stored, because the current point serves as it.
		/// </summary>
		double controlX2;
		double controlY2;
		double endX3;
		double endY3;

		/// <summary>
		/// Initializes a new instance of the PdfVCurveToOperator.
		/// </summary>
		public PdfVCurveToOperator() : base(PdfContentStreamOperatorType.VCurveTo) { }

		/// <summary>
		/// Initializes a new instance of the PdfVCurveToOperator with specified parameters.
		/// </summary>
		public PdfVCurveToOperator(double x2, double y2, double x3, double y3) : base(PdfContentStreamOperatorType.VCurveTo)
		{
			controlX2 = x2;
			controlY2 = y2;
			endX3 = x3;
			endY3 = y3;
		}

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
			// Order is x2 y2 x3 y3; the control point comes before the endpoint. From 0,0 the
			// operands 10 20 30 0 bend the curve toward 10,20.
			PdfTokenWriter.WriteNumber(stream, controlX2, controlY2, endX3, endY3);
			base.Write(stream);
		}
	}
}
