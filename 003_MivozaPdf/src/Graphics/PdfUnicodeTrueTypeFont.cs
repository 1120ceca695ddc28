using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
	/// Represents a TrueType font with Unicode mapping.
	/// </summary>
	public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
	{
		#region Constructors

		internal PdfUnicodeTrueTypeFont(PdfCosDictionary fontDictionary, bool autoSelectEncoding) : base(fontDictionary, autoSelectEncoding)
		{
		}


		/// <summary>
		/// Initializes a new instance of PdfUnicodeTrueTypeFont class with specified font and size.
		/// </summary>
		/// <param name="stream">The stream that contains the font data from a font file.</param>
		/// <param name="size">The size of the font expressed as a number of points.</param>
		/// <param name="embed">Defines that font is will be embedded into a document cross-reference stream.</param> 
		public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed) : base (stream, size, embed, true)
		{
            
		}


		/// <summary>
		/// Initializes a new instance of PdfUnicodeTrueTypeFont class with specified font, index, size and encoding.
		/// </summary>
		/// <param name="stream">The stream that contains the font data from a font file.</param>
		/// <param name="index">The index of the font in the collection.</param>
		/// <param name="size">The size of the font expressed as a number of points.</param> 
		/// <param name="embed">Defines that font is will be embedded into a document cross-reference stream.</param> 
        public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed) : base(stream, index, size, embed, true)
		{


		}


		/// <summary>
		/// Initializes a new instance of PdfUnicodeTrueTypeFont class copying the specified Unicode font.
		/// </summary>
		/// <param name="font">The instance of the PdfUnicodeTrueTypeFont class to copy from.</param>
		public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) : base(font)
		{

		}


		/// <summary>
		/// Initializes a new instance of PdfUnicodeTrueTypeFont class copying the specified Unicode font and applying specified size.
		/// </summary>
		/// <param name="font">The instance of the PdfUnicodeTrueTypeFont class to copy from.</param>
		/// <param name="size">The size of the font expressed as a number of points.</param> 
		public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size) : this(font)
		{
			Size = size;
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets or sets the flag that indicates whether the text will be copyable from document. By default 'EnableTextCopy' is false. 
		/// If 'EnableTextCopy' set to true, all pages in the document should have same 'TextColor' and 'Size' properties. 
		/// Also if 'EnableTextCopy' set to true, all text in the document should be drawn only using 'DrawText' and 'DrawTransformedText' methods. 
		/// </summary>
		public bool EnableTextCopy { get { return enableTextCopy; } set { enableTextCopy = value; } }

		#endregion
	}
}
