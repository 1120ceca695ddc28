using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// ri operator.
	/// Set the color rendering intent in the graphics state.
	/// </summary>
	public class PdfSetRenderingIntentOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Stays null after the parameterless constructor; Write then writes nothing at all
		/// for this operator, not even the operator keyword.
		/// </summary>
		PdfCosName intent;

		/// <summary>
		/// Initializes a new instance of the PdfSetRenderingIntentOperator class.
		/// </summary>
		public PdfSetRenderingIntentOperator() : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSetRenderingIntentOperator class with specified parameter.
		/// </summary>
		/// <param name="renderingIntent">The rendering intent.</param>
		public PdfSetRenderingIntentOperator(PdfCosName renderingIntent) : base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
			intent = renderingIntent;
		}

		/// <summary>
		/// Gets or sets value that indicate the rendering intent to be used when rendering content.
		/// </summary>
		public PdfCosName RenderingIntent { get { return intent; } set { if (value == null) { throw new System.ArgumentNullException(nameof(RenderingIntent)); } intent = value; } }

		internal override void Write(Stream stream)
		{
			if (intent != null)
			{
				// The name operand comes first, then a space separator, then the base call writes
				// the operator keyword, giving the postfix order a content stream requires.
				PdfTokenWriter.WriteAscii(stream, intent.Value);
				stream.WriteByte((byte)' ');
				// Kept inside the null check so an operator is never emitted without its operand.
				base.Write(stream);
			}
		}
	}
}
