using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Ts operator.
	/// Set the text rise, specify value to move baseline up or down.
	/// Value is vertical distance measured in unscaled text space units.
	/// </summary>
	public class PdfSetTextRiseOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Exposed through a property named TextRendering; the value stored is the rise.
		/// </summary>
		double rise;

		/// <summary>
		/// Initializes a new instance of the PdfSetTextRiseOperator class.
		/// </summary>
		public PdfSetTextRiseOperator() : base(PdfContentStreamOperatorType.SetTextRise) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetTextRiseOperator class with the specified parameters.
		/// </summary>
		/// <param name="textRise">The text rise.</param>
		public PdfSetTextRiseOperator(double textRise) : base(PdfContentStreamOperatorType.SetTextRise)
		{
			rise = textRise;
		}

		/// <summary>
		/// Gets or sets the text rise value.
		/// </summary>
		public double TextRendering { get { return rise; } set { rise = value; } }

		internal override void Write(Stream stream)
		{
			// The single operand comes before the keyword.
			PdfTokenWriter.WriteNumber(stream, rise);
			base.Write(stream);
		}
	}
}
