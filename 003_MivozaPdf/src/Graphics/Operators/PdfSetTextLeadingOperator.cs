using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// TL operator.
	/// Set the text leading.
	/// </summary>
	public class PdfSetTextLeadingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The value is written unchecked; any sign is passed through as given.
		/// </summary>
		double leading;

		/// <summary>
		/// Initializes  a new instance of the PdfSetTextLeadingOperator class.
		/// </summary>
		public PdfSetTextLeadingOperator() : base(PdfContentStreamOperatorType.SetTextLeading) { }

		/// <summary>
		/// Initializes  a new instance of the PdfSetTextLeadingOperator class with the specified parameter.
		/// </summary>
		/// <param name="textLeading">The text leading.</param>
		public PdfSetTextLeadingOperator(double textLeading) : base(PdfContentStreamOperatorType.SetTextLeading)
		{
			leading = textLeading;
		}

		/// <summary>
		/// Gets or sets the text leading.
		/// </summary>
		public double TextLeading { get { return leading; } set { leading = value; } }

		internal override void Write(Stream stream)
		{
			// The single operand comes before the keyword.
			PdfTokenWriter.WriteNumber(stream, leading);
			base.Write(stream);
		}
	}
}
