using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// " operator.
	/// Move to the next line and show a text string, using word spacing and character spacing.
	/// </summary>
	public class PdfShowText4Operator : PdfContentStreamOperator
	{
		/// <summary>
		/// A null string suppresses the whole operator, including both spacing operands.
		/// </summary>
		PdfCosString textString;
		double wordSpace;
		double charSpace;

		/// <summary>
		/// Initializes a new instance of the PdfShowText4Operator class.
		/// </summary>
		public PdfShowText4Operator() : base(PdfContentStreamOperatorType.ShowText4) { }

		/// <summary>
		/// Initializes a new instance of the PdfShowText4Operator class with the specified parameters.
		/// </summary>
		/// <param name="text">The string of text to show.</param>
		/// <param name="wordSpacing">The word spacing.</param>
		/// <param name="characterSpacing">The character spacing.</param>
		public PdfShowText4Operator(PdfCosString text, double wordSpacing, double characterSpacing) : base(PdfContentStreamOperatorType.ShowText4)
		{
			textString = text;
			wordSpace = wordSpacing;
			charSpace = characterSpacing;
		}

		/// <summary>
		/// Gets or sets the string of text to show.
		/// </summary>
		public PdfCosString Text { get { return textString; } set { textString = value; } }

		/// <summary>
		/// Gets or sets the word spacing.
		/// </summary>
		public double WordSpacing { get { return wordSpace; } set { wordSpace = value; } }

		/// <summary>
		/// Gets or sets the character spacing.
		/// </summary>
		public double CharacterSpacing { get { return charSpace; } set { charSpace = value; } }

		internal override void Write(Stream stream)
		{
			if (textString != null)
			{
				// Word spacing comes before character spacing, then the string; swapping them
				// changes the meaning.
				PdfTokenWriter.WriteNumber(stream, wordSpace, charSpace);
				// Stored bytes take priority; otherwise the text value is converted.
				byte[] textItemBinaryValue = textString.BinaryValue != null ? textString.BinaryValue : PdfStringUtils.EncodeTextString(textString.Value);
				textString.WriteLiteralString(stream, textItemBinaryValue);
				base.Write(stream);
			}
		}
	}
}
