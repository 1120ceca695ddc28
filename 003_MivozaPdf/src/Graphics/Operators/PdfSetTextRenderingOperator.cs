using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tr operator.
	/// Set the text rendering mode, which determines whether showing text paints.
	/// 0 - Fill text.
	/// 1 - Stroke text.
	/// 2 - Fill, then stroke text.
	/// 3 - Neither fill nor stroke text (invisible).
	/// 4 - Fill text and add to the path for clipping.
	/// 5 - Stroke text and add to the path for clipping.
	/// 6 - Fill, then stroke text and add to the path for clipping.
	/// 7 - Add text to the path for clipping.
	/// </summary>
	public class PdfSetTextRenderingOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The setter clamps to 0 through 7, but the constructor assigns directly and so can store
		/// any integer.
		/// </summary>
		int renderingMode;

		/// <summary>
		/// Initializes a new instance of the PdfSetTextRenderingOperator class.
		/// </summary>
		public PdfSetTextRenderingOperator() : base(PdfContentStreamOperatorType.SetTextRendering) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetTextRenderingOperator class with the specified parameter.
		/// </summary>
		/// <param name="textRendering">The text rendering.</param>
		public PdfSetTextRenderingOperator(int textRendering) : base(PdfContentStreamOperatorType.SetTextRendering)
		{
			renderingMode = textRendering;
		}

		/// <summary>
		/// Gets or sets the text rendering.
		/// </summary>
		public int TextRendering { get { return renderingMode; } set { renderingMode = value < 0 ? 0 : value > 7 ? 7 : value; } }

		internal override void Write(Stream stream)
		{
			// Written as an integer operand, not a real number, before the keyword.
			PdfTokenWriter.WriteInteger(stream, renderingMode);
			base.Write(stream);
		}
	}
}
