using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents XL jpeg image.
	/// </summary>
	public class PdfXLJpegImage : PdfImage
	{
		#region Constructors

        #region PdfXLJpegImage(Stream stream)

        /// <summary>
		/// Construct new instance of <see cref="PdfXLJpegImage"/> object from specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains jpeg image.</param>
		public PdfXLJpegImage(Stream stream)
			: this(stream, false)
		{
		}

		#endregion

		#region PdfXLJpegImage(Stream stream, Boolean disposeStream)

		/// <summary>
		/// Construct new instance of <see cref="PdfXLJpegImage"/> object from specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains jpeg image.</param>
		/// <param name="disposeStream">True if the underlying stream should be disposed when the image gets disposed, false otherwise.</param>
		public PdfXLJpegImage(Stream stream, Boolean disposeStream)
		{
			if (null == stream)
			{
				throw new ArgumentNullException("stream");
			}
			LoadData(stream, disposeStream);
		}

		#endregion

		#endregion

		#region Properties

		#region Int32 Width

        /// <summary>
		/// Gets image width.
		/// </summary>
		public override Int32 Width
		{
			get
			{
				return ImageStream.GetEntryAsInt("/Width", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
				}
				ImageStream[PdfNames.Width] = new PdfCosNumber(value);
			}
		}

		#endregion

		#region Int32 Height

		/// <summary>
		/// Gets image height.
		/// </summary>
		public override Int32 Height
		{
			get
			{
				return ImageStream.GetEntryAsInt("/Height", 0);
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
				}
				ImageStream[PdfNames.Height] = new PdfCosNumber(value);
			}
		}

		#endregion

		#endregion

		#region Methods

		#region LoadData(Stream stream, Boolean disposeStream)

		/// <summary>
        /// Handles loading of a received image.
		/// </summary>
		/// <param name="stream">Stream to read the image from.</param>
		/// <param name="disposeStream">True if the underlying stream should be owned by the image and therefore disposed. False otherwise.</param>
		private void LoadData(Stream stream, Boolean disposeStream)
		{
			// The start position is saved so the stream can be rewound after the header parse,
			// because the data itself is read later.
			long streamStart = stream.Position;

			PdfCosStreamLazyLoad cosStreamLazyLoad = new PdfCosStreamLazyLoad(stream, disposeStream);
			// The stream data is not copied now. LoadLazyData fills the target from the stream
			// when the content is requested.
			cosStreamLazyLoad.WriteContent += new WriteContentHandler(LoadLazyData);
			ImageStream = cosStreamLazyLoad;

			ImageStream[PdfNames.Subtype] = PdfNames.Image;
			ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

            // The header parse advances the stream. The next step restores its position, which
            // requires the stream to be seekable.
            JpegDecoder img = new JpegDecoder(stream);
			img.ReadHeader();

			stream.Position = streamStart;

			int min = 0;
			int max = 1;

            // Four components with this flag get an inverted [1 0] Decode range for each
            // component.
            if (img.HasAdobeMarker && img.ComponentCount == 4)
			{
				min = 1;
				max = 0;
			}

			var decodeArray = new PdfCosArray();

			// Each component adds a min/max pair, so three components give six entries.
			for (int imageArrayIndex = 0; imageArrayIndex < img.ComponentCount; imageArrayIndex++)
			{
				decodeArray.Add(new PdfCosNumber(min));
				decodeArray.Add(new PdfCosNumber(max));
			}

			ImageStream[PdfNames.Decode] = decodeArray;

			ImageType = (ImageOrientation)img.Orientation;

			// The width and height from the decoder must be positive, or these setters throw.
			Width = img.Width;
			Height = img.Height;

			ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

			switch (img.ComponentCount)
			{
				default:
					break;
				case 1:
					ColorSpace = new PdfGrayColorSpace();
					break;
				case 3:
					ColorSpace = new PdfRgbColorSpace();
					break;
				case 4:
					ColorSpace = new PdfCmykColorSpace();
					break;
			}
		}

		#endregion

        #region LoadLazyData(Stream stream, SaveContext target, long position)

        /// <summary>
		/// Delegate to be executed by PdfXLJpegImage upon lazy-loading.
		/// </summary>
		/// <param name="stream">Stream to read the image data from.</param>
		/// <param name="target">Underlying object to store the read data in.</param>
		/// <param name="position">The position in the passed stream where the image data begins.</param>
		private void LoadLazyData(Stream stream, SaveContext target, long position)
		{
			// The position is cast to int, so offsets beyond Int32.MaxValue do not fit.
			target.SecurityHandler.EncryptStream(stream, target.Stream, (int)position, 0);
		}

		#endregion

		#endregion
	}
}
