using System.IO;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents a content stream operator. Operators without operands are instances of this class,
	/// the others are instances of the derived classes.
	/// </summary>
	public class PdfContentStreamOperator
	{
		PdfContentStreamOperatorType operatorType;
		PdfContentStreamContainer context;

		/// <summary>
		/// Initializes a new instance of the PdfContentStreamOperator class.
		/// </summary>
		/// <param name="type">The operator type.</param>
		public PdfContentStreamOperator(PdfContentStreamOperatorType type)
		{
			operatorType = type;
		}

		/// <summary>
		/// Gets the operator type.
		/// </summary>
		public PdfContentStreamOperatorType Type
		{
			get { return operatorType; }
		}

		/// <summary>
		/// Gets or sets the content stream container the operator belongs to.
		/// </summary>
		public PdfContentStreamContainer Context
		{
			get { return context; }
			set { context = value; }
		}

		/// <summary>
		/// Writes the operator keyword; derived classes write their operands first.
		/// </summary>
		internal virtual void Write(Stream stream)
		{
			PdfTokenWriter.WriteAscii(stream, GetKeyword(operatorType));
		}

		/// <summary>
		/// Returns the keyword of the operator type: the characters are packed one per byte, first
		/// character in the highest byte.
		/// </summary>
		internal static string GetKeyword(PdfContentStreamOperatorType type)
		{
			int value = (int)type;
			StringBuilder sb = new StringBuilder(3);
			for (int shift = 16; shift >= 0; shift -= 8)
			{
				int ch = (value >> shift) & 0xFF;
				if (ch != 0)
					sb.Append((char)ch);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the operator type packed from the keyword bytes.
		/// </summary>
		internal static PdfContentStreamOperatorType GetOperatorType(byte[] keyword, int length)
		{
			int value = 0;
			for (int i = 0; i < length && i < 4; i++)
			{
				value = (value << 8) | keyword[i];
			}
			return (PdfContentStreamOperatorType)value;
		}
	}
}
