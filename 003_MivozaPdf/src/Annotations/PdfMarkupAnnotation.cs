/*
 * Forms the base for annotations that keep author, subject, opacity and reply data in their
 * dictionary. A new annotation gets a CreationDate from the local clock and a Subject equal to its
 * runtime type name, such as PdfCircleAnnotation.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	public class PdfMarkupAnnotation : PdfAnnotation
	{
		PdfAnnotation inReplyTo;

		protected PdfMarkupAnnotation()
			: base()
		{
			AttachOutline[PdfNames.CreationDate] = new PdfCosString(PdfStringUtils.FormatPdfDate(System.DateTime.Now));
			Subject = this.GetType().Name;
		}

		internal PdfMarkupAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		public virtual double Opacity
		{
			get
			{
				// A missing CA reads as 1, and stored values are clamped to 0–1.
				double value = AttachOutline.GetEntryAsNumber("/CA", 1);
				if (value > 1)
				{
					value = 1;
				}
				if (value < 0)
				{
					value = 0;
				}
				return value;
			}
			set
			{
				// The change test uses the unclamped value and then clamps it, e.g. 1.5 is stored
				// as 1; RefreshAppearance lets subclasses redraw.
				if (Opacity != value)
				{
					if (value > 1)
					{
						value = 1;
					}
					if (value < 0)
					{
						value = 0;
					}
					AttachOutline[PdfNames.CA] = new PdfCosNumber(value);
					RefreshAppearance();
				}
			}
		}

		public string Author
		{
			get
			{
				// A missing T reads as the empty string, as does a missing Subj below.
				return AttachOutline.GetEntryAsString("/T", "");
			}
			set
			{
				if (value != Author)
				{
					AttachOutline[PdfNames.T] = new PdfCosString(value);
				}
			}
		}

		public string Subject
		{
			get
			{
				return AttachOutline.GetEntryAsString("/Subj", "");
			}
			set
			{
				if (value != Subject)
				{
					AttachOutline[PdfNames.Subj] = new PdfCosString(value);
				}
			}
		}

		public PdfAnnotation InReplyTo
		{
			get
			{
				return inReplyTo;
			}
			set
			{
				// A reply points IRT at the parent's dictionary, hides this annotation, defaults
				// RT to R and takes the parent's Rect when none is set. Clearing removes IRT and
				// RT but leaves Hidden unchanged.
				if (value != InReplyTo)
				{
					inReplyTo = value;
					if (inReplyTo == null)
					{
						AttachOutline[PdfNames.IRT] = null;
						AttachOutline[PdfNames.RT] = null;
					}
					else
					{
						AttachOutline[PdfNames.IRT] = value.AttachOutline;
						Hidden = true;
						if (AttachOutline[PdfNames.RT] == null)
						{
							AttachOutline[PdfNames.RT] = PdfNames.R;
						}
						if (AttachOutline[PdfNames.Rect] == null)
						{
							AttachOutline[PdfNames.Rect] = inReplyTo.AttachOutline[PdfNames.Rect];
						}
					}
				}
			}
		}
	}
}
