using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tm operator.
	/// Set the text matrix.
	/// </summary>
	public class PdfSetTextMatrixOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// All six fields default to zero after the parameterless constructor, which gives a
		/// degenerate matrix unless they are set.
		/// </summary>
		double matrix11;
		double matrix12;
		double matrix21;
		double matrix22;
		double matrixDX;
		double matrixDY;

		/// <summary>
		/// Initializes a new instance of the PdfSetTextMatrixOperator class.
		/// </summary>
		public PdfSetTextMatrixOperator() : base(PdfContentStreamOperatorType.SetTextMatrix) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetTextMatrixOperator class with specified parameters.
		/// </summary>
		public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) : base(PdfContentStreamOperatorType.SetTextMatrix)
		{
			matrix11 = m11;
			matrix12 = m12;
			matrix21 = m21;
			matrix22 = m22;
			matrixDX = dx;
			matrixDY = dy;
		}

		/// <summary>
		/// Gets or sets the x value of the first matrix row.
		/// </summary>
		public double M11 { get { return matrix11; } set { matrix11 = value; } }

		/// <summary>
		/// Gets or sets the y value of the first matrix row.
		/// </summary>
		public double M12 { get { return matrix12; } set { matrix12 = value; } }

		/// <summary>
		/// Gets or sets the x value of the second matrix row.
		/// </summary>
		public double M21 { get { return matrix21; } set { matrix21 = value; } }

		/// <summary>
		/// Gets or sets the y value of the second matrix row.
		/// </summary>
		public double M22 { get { return matrix22; } set { matrix22 = value; } }

		/// <summary>
		/// Gets or sets the x value of the third matrix row.
		/// </summary>
		public double DX { get { return matrixDX; } set { matrixDX = value; } }

		/// <summary>
		/// Gets or sets the y value of the third matrix row.
		/// </summary>
		public double DY { get { return matrixDY; } set { matrixDY = value; } }

		internal override void Write(Stream stream)
		{
			// Written in the order m11 m12 m21 m22 dx dy; reordering changes the meaning of the
			// operands. The identity matrix at 72, 700 is 1 0 0 1 72 700.
			PdfTokenWriter.WriteNumber(stream, matrix11, matrix12, matrix21, matrix22, matrixDX, matrixDY);
			base.Write(stream);
		}
	}
}
