using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a file attachment annotation: a file embedded in the document and shown as an icon on the page.
	/// </summary>
	public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFileAttachmentAnnotation"/> class.
		/// </summary>
		public PdfFileAttachmentAnnotation()
		{
			AttachOutline[PdfNames.Subtype] = new PdfCosName("/FileAttachment");
			AttachOutline[PdfNames.Name] = new PdfCosName("/PushPin");
			annotationType = PdfAnnotationType.FileAttachment;
			visualRectangle = new PdfVisualRectangle(0, 0, 20, 20);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFileAttachmentAnnotation"/> class with the attached file.
		/// </summary>
		/// <param name="fileName">The name of the attached file.</param>
		/// <param name="payload">The content of the attached file.</param>
		public PdfFileAttachmentAnnotation(string fileName, byte[] payload) : this()
		{
			FileName = fileName;
			Payload = payload;
		}

		internal PdfFileAttachmentAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.FileAttachment;
		}

		MethodService FileSpecification
		{
			get
			{
				PdfCosDictionary fs = AttachOutline[PdfNames.FS] as PdfCosDictionary;
				if (fs == null)
				{
					MethodService spec = new MethodService();
					AttachOutline[PdfNames.FS] = spec.Dictionary;
					return spec;
				}
				return new MethodService(fs);
			}
		}

		/// <summary>
		/// Gets or sets the name of the attached file.
		/// </summary>
		public string FileName
		{
			get { return FileSpecification.FileName; }
			set { FileSpecification.FileName = value; }
		}

		/// <summary>
		/// Gets or sets the content of the attached file.
		/// </summary>
		public byte[] Payload
		{
			get
			{
				AspectList ef = FileSpecification.EmbeddedFiles;
				return (ef != null && ef.FileStream != null) ? ef.FileStream.Data : null;
			}
			set
			{
				MethodService spec = FileSpecification;
				AspectList ef = spec.EmbeddedFiles;
				if (ef == null)
				{
					ef = new AspectList();
					spec.EmbeddedFiles = ef;
				}
				AssemblyInvoker file = ef.FileStream;
				if (file == null)
				{
					file = new AssemblyInvoker();
					file.Stream[PdfNames.Type] = new PdfCosName("/EmbeddedFile");
					ef.FileStream = file;
				}
				file.Data = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the icon used to display the annotation.
		/// </summary>
		public string IconName
		{
			get
			{
				PdfCosName name = AttachOutline[PdfNames.Name] as PdfCosName;
				return name != null ? name.Value.Substring(1) : "PushPin";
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
