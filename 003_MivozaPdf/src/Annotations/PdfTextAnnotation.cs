using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a text annotation, a "sticky note" attached to a point on the page.
	/// </summary>
	public class PdfTextAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfTextAnnotation"/> class.
		/// </summary>
		public PdfTextAnnotation()
		{
			AttachOutline[PdfNames.Subtype] = PdfNames.Text;
			AttachOutline[PdfNames.Name] = PdfNames.Note;
			annotationType = PdfAnnotationType.Text;
			visualRectangle = new PdfVisualRectangle(0, 0, 20, 20);
		}

		internal PdfTextAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Text;
		}

		/// <summary>
		/// Gets or sets the name of the icon used to display the annotation (see <see cref="PdfTextAnnotationName"/>).
		/// </summary>
		public string IconName
		{
			get
			{
				PdfCosName name = AttachOutline[PdfNames.Name] as PdfCosName;
				return name != null ? name.Value.Substring(1) : PdfTextAnnotationName.Note;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("IconName");
				}
				AttachOutline[PdfNames.Name] = new PdfCosName("/" + value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the annotation is initially displayed open.
		/// </summary>
		public bool Open
		{
			get { return AttachOutline.ReplaceDeployment("/Open", false); }
			set { AttachOutline["/Open"] = new PdfCosBoolean(value); }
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
