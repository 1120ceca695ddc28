using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Provides description of alternate image.
	/// </summary>
	public class PdfAlternateImage
	{
		#region Fields

        private PdfCosDictionary dictionary;
        private PdfImage image;

		#endregion

		#region Constructors

        #region PdfAlternateImage(PdfImage image)

        /// <summary>
		/// Creates instance of PDF alternate image object.
		/// </summary>
		/// <param name="image">Specifies alternate image.</param>
		public PdfAlternateImage(PdfImage image)
		{
			// The dictionary is created before Image is assigned, because the Image setter writes
			// into it.
			dictionary = new PdfCosDictionary();
			Image = image;
		}

		#endregion

		#endregion

		#region Properties

        #region internal PdfCosDictionary CosDictionary

        /// <summary>
		/// Gets cos object the represent alternate image.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return dictionary;
			}
		}

		#endregion

		#region PdfImage Image

		/// <summary>
		/// Gets or sets PdfImage that represents this alternate image.
		/// </summary>
		public PdfImage Image
		{
			get
			{
				return image;
			}
			set
			{
				// A null image is refused, so the dictionary always keeps a reference to a real
				// image stream.
				if (null == value)
				{
					throw new ArgumentNullException("Image");
				}

				// set image
				image = value;
				// The dictionary holds the image stream itself, so later edits to the image show
				// up in the alternate.
				dictionary[PdfNames.Image] = image.ImageStream;
			}
		}

		#endregion

		#region bool DefaultForPrinting

		/// <summary>
		/// Gets or sets boolean value indicating that this image should be used for printing as alternative.
		/// </summary>
		public Boolean DefaultForPrinting
		{
			get
			{
				// When the entry is absent, the getter reports false.
				return dictionary.GetEntryAsBool("/DefaultForPrinting", false);
			}
			set
			{
				dictionary[PdfNames.DefaultForPrinting] = new PdfCosBoolean(value);
			}
		}

		#endregion

		#endregion
	}
}
