using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Tf operator.
	/// Set the text font.
	/// </summary>
	public class PdfSetTextFontAndSizeOperator : PdfContentStreamOperator
	{
		PdfCosName fontName;
		double size;
		/// <summary>
		/// Set only through the Font setter, so a font passed to the internal constructor is not
		/// re-registered in the resources.
		/// </summary>
		bool fontChanged;
		PdfFont currentFont;

		/// <summary>
		/// Initializes a new instance of the PdfSetTextFontAndSizeOperator class.
		/// </summary>
		public PdfSetTextFontAndSizeOperator() : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSetTextFontAndSizeOperator class with specified parameters.
		/// </summary>
		/// <param name="fontID">The ID name of font of the font dictionary.</param>
		/// <param name="fontSize">The font size.</param>
		public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize) : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
			fontName = fontID;
			size = fontSize;
		}

		/// <summary>
		/// Used when the font already exists in the font resources; fontChanged stays false.
		/// </summary>
		internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font) : this(fontID, fontSize)
		{
			currentFont = font;
		}

		/// <summary>
		/// Gets or sets the ID name of font of the font dictionary.
		/// </summary>
		public PdfCosName FontID { get { return fontName; } set { if (value == null) { throw new System.ArgumentNullException(nameof(FontID)); } fontName = value; } }

		/// <summary>
		/// Gets or sets the font size.
		/// </summary>
		public double FontSize { get { return size; } set { size = value; } }

		/// <summary>
		/// Gets or sets the font that is painted after.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return currentFont;
			}
			set
			{
				// Reference comparison: only a different instance marks the font for registration.
				fontChanged = !(value == currentFont);
				currentFont = value;
			}
		}

		internal override void Write(Stream stream)
		{
			if (fontName != null)
			{
				// Operands in order: font name, a space, then the size, followed by the keyword.
				// The size is written even when it is zero.
				PdfTokenWriter.WriteAscii(stream, fontName.Value);
				stream.WriteByte((byte)' ');
				PdfTokenWriter.WriteNumber(stream, size);
				base.Write(stream);
				// The resource entry is written only after the operator text, and only with a
				// changed font and a context.
				if (fontChanged && currentFont != null && Context != null)
				{
					PdfCosDictionary resourcesRoot = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resourcesRoot == null)
					{
						// Missing Resources and Font dictionaries are created so the entry can
						// always be added.
						resourcesRoot = new PdfCosDictionary();
						Context.ContentStreamContainer[PdfNames.Resources] = resourcesRoot;
					}
					PdfCosDictionary collectionRoot = resourcesRoot[PdfNames.Font] as PdfCosDictionary;
					if (collectionRoot == null)
					{
						collectionRoot = new PdfCosDictionary();
						resourcesRoot[PdfNames.Font] = collectionRoot;
					}
					// An existing entry with the same name is replaced by this font.
					collectionRoot[fontName] = currentFont.CosDictionary;
				}
			}
		}
	}
}
