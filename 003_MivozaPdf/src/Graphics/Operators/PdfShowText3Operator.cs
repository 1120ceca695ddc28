using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// ' operator.
	/// Move to the next line and show a text string.
	/// </summary>
	public class PdfShowText3Operator : PdfContentStreamOperator
	{
		/// <summary>
		/// A null string writes nothing, not even the keyword.
		/// </summary>
		PdfCosString textString;

		/// <summary>
		/// Initializes a new instance of the PdfShowText3Operator class.
		/// </summary>
		public PdfShowText3Operator() : base(PdfContentStreamOperatorType.ShowText3) { }
		/// <summary>
		/// Initializes a new instance of the PdfShowText3Operator class with specified parameter.
		/// </summary>
		/// <param name="text">The string of text to show.</param>
		public PdfShowText3Operator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText3) { textString = text; }

		/// <summary>
		/// Gets or sets the string of text to show.
		/// </summary>
		public PdfCosString Text { get { return textString; } set { textString = value; } }

		internal override void Write(Stream stream)
		{
			if (textString != null)
			{
				// Stored bytes take priority over the text value.
				byte[] textItemBinaryValue = textString.BinaryValue != null ? textString.BinaryValue : PdfStringUtils.EncodeTextString(textString.Value);
				textString.WriteLiteralString(stream, textItemBinaryValue);
				// Written only after the string, keeping the operand before the keyword.
				base.Write(stream);
			}
		}
	}
}
