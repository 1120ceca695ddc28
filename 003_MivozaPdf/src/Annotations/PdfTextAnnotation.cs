using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a text annotation, a "sticky note" attached to a point on the page.
	/// </summary>
	public class PdfTextAnnotation : PdfMarkupAnnotation
	{
		internal PdfTextAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Text;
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
