using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tw operator.
	/// Set the word spacing, which is space added to the width of each ASCII SPACE character (20h) showed with Tj or ' operators.
	/// </summary>
	public class PdfSetWordSpacingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The value is written unchecked and may be negative.
		/// </summary>
		double spacing;

		/// <summary>
		/// Initializes a new instance of the PdfSetWordSpacingOperator class.
		/// </summary>
		public PdfSetWordSpacingOperator() : base(PdfContentStreamOperatorType.SetWordSpacing) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetWordSpacingOperator class with the specified parameter.
		/// </summary>
		/// <param name="wordSpacing">The word spacing.</param>
		public PdfSetWordSpacingOperator(double wordSpacing) : base(PdfContentStreamOperatorType.SetWordSpacing)
		{
			spacing = wordSpacing;
		}

		/// <summary>
		/// Gets or sets the word spacing.
		/// </summary>
		public double WordSpacing { get { return spacing; } set { spacing = value; } }

		internal override void Write(Stream stream)
		{
			// The single operand comes before the keyword.
			PdfTokenWriter.WriteNumber(stream, spacing);
			base.Write(stream);
		}
	}
}
