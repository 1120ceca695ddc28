using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tj operator.
	/// Show a text string.
	/// </summary>
	public class PdfShowTextOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// A null string writes nothing, not even the keyword.
		/// </summary>
		PdfCosString textString;

		/// <summary>
		/// Initializes a new instance of the PdfShowTextOperator class.
		/// </summary>
		public PdfShowTextOperator() : base(PdfContentStreamOperatorType.ShowText) { }
		/// <summary>
		/// Initializes a new instance of the PdfShowTextOperator class with specified parameter.
		/// </summary>
		/// <param name="text">The string of text to show.</param>
		public PdfShowTextOperator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText) { textString = text; }

		/// <summary>
		/// Gets or sets the string of text to show.
		/// </summary>
		public PdfCosString Text { get { return textString; } set { textString = value; } }

		internal override void Write(Stream stream)
		{
			if (textString != null)
			{
				// Stored bytes take priority; otherwise the text value is converted.
				byte[] textItemBinaryValue = textString.BinaryValue != null ? textString.BinaryValue : PdfStringUtils.EncodeTextString(textString.Value);
				textString.WriteLiteralString(stream, textItemBinaryValue);
				// The keyword follows the string operand.
				base.Write(stream);
			}
		}
	}
}
