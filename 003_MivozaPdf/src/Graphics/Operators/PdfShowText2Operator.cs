using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// TJ operator.
	/// Show text, allowing individual character positioning.
	/// </summary>
	public class PdfShowText2Operator : PdfContentStreamOperator
	{
		/// <summary>
		/// A null array writes nothing, not even the brackets or the keyword.
		/// </summary>
		PdfCosArray textArray;

		/// <summary>
		/// Initializes a new instance of the PdfShowText2Operator class.
		/// </summary>
		public PdfShowText2Operator() : base(PdfContentStreamOperatorType.ShowText2) { }

		/// <summary>
		/// Initializes a new instance of the PdfShowText2Operator class with specified parameter.
		/// </summary>
		/// <param name="text">The array of strings and numbers of text to show.</param>
		public PdfShowText2Operator(PdfCosArray text) : base(PdfContentStreamOperatorType.ShowText2) { textArray = text; }

		/// <summary>
		/// Gets or sets the array of strings and numbers of text to show.
		/// </summary>
		public PdfCosArray Text { get { return textArray; } set { textArray = value; } }

		internal override void Write(Stream stream)
		{
			if (textArray != null)
			{
				stream.WriteByte((byte)'[');
				// Items other than numbers and strings are skipped silently, so the output array
				// can be shorter than this one.
				for (int i = 0; i < textArray.Length; i++)
				{
					if (textArray[i].Type == PdfCosObjectType.Number)
					{
						// Numbers are positioning adjustments written between the strings.
						PdfTokenWriter.WriteNumber(stream, (textArray[i] as PdfCosNumber).Value);
					}
					else if (textArray[i].Type == PdfCosObjectType.String)
					{
						PdfCosString textItem = textArray[i] as PdfCosString;
						// Raw bytes are used when present; otherwise the text value is converted
						// to bytes first.
						byte[] textItemBinaryValue = textItem.BinaryValue != null ? textItem.BinaryValue : PdfStringUtils.EncodeTextString(textItem.Value);
						textItem.WriteLiteralString(stream, textItemBinaryValue);
					}
				}
				stream.WriteByte((byte)']');
				// The keyword follows the closing bracket.
				base.Write(stream);
			}
		}
	}
}
