using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a file attachment annotation: a file embedded in the document and shown as an icon on the page.
	/// </summary>
	public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
	{
		internal PdfFileAttachmentAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.FileAttachment;
		}

		/// <summary>
		/// Gets or sets the position of the top left corner of the annotation icon.
		/// </summary>
		public PdfPoint Location
		{
			get
			{
				PdfVisualRectangle rectangle = VisualRectangle;
				return new PdfPoint(rectangle.Left, rectangle.Top);
			}
			set
			{
				PdfVisualRectangle rectangle = VisualRectangle;
				VisualRectangle = new PdfVisualRectangle(value.X, value.Y, rectangle.Width, rectangle.Height);
			}
		}
	}
}
