using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents jpeg image.
	/// </summary>
	public class PdfJpegImage : PdfImage
	{
		#region Constructors

        /// <summary>
		/// Construct new instance of <see cref="PdfJpegImage"/> object from specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains jpeg image.</param>
		public PdfJpegImage(Stream stream)
		{
			LoadData(stream);
		}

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

        #region LoadData(Stream stream)

        /// <summary>
        /// Method that performs reading of image stream. Supports both variable and fixed length base streams.
        /// </summary>
        /// <param name="stream">Stream that contains the image.</param>
        private void LoadData(Stream stream)
		{
			// A fresh stream replaces the one from the base constructor, so /Subtype has to be
			// written again.
			ImageStream = new PdfCosStream();
			ImageStream[PdfNames.Subtype] = PdfNames.Image;

            PdfBlockStream baseStreamAsBlockStream = stream as PdfBlockStream;
			
			// A block stream that is passed in is used directly, without copying. The image then
			// shares it with the caller.
			if(baseStreamAsBlockStream != null)
			{
				ImageStream.InternalStream = baseStreamAsBlockStream;
			}
			else
			{
				//read ALL data from stream
				var imageData = new Byte[64 * 1024];

                ImageStream.InternalStream = new PdfBlockStream(); //use block stream to avoid saving huge chunks of memory
				var readBytes = stream.Read(imageData, 0, imageData.Length);
				while (readBytes > 0)
				{
					ImageStream.InternalStream.Write(imageData, 0, readBytes);

					readBytes = stream.Read(imageData, 0, imageData.Length);
				}

				 // The position is rewound so that the decoder below reads the copied data from
				 // the start.
				 ImageStream.InternalStream.Position = 0;
			}

			ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

            JpegDecoder img = new JpegDecoder(ImageStream.InternalStream);
			img.ReadHeader();
			
			int min = 0;
			int max = 1;
			
            // For this case with four components, each Decode pair is inverted to [1 0], so every
            // component value is flipped. Otherwise the pairs stay [0 1].
            if (img.HasAdobeMarker && img.ComponentCount == 4)
			{
				min = 1;
				max = 0;
			}

			var decodeArray = new PdfCosArray();

			for (Int32 i = 0; i < img.ComponentCount; i++)
			{
				decodeArray.Add(new PdfCosNumber(min));
				decodeArray.Add(new PdfCosNumber(max));
			}

			ImageStream[PdfNames.Decode] = decodeArray;

            ImageType = (ImageOrientation)img.Orientation;
			
			// These setters throw when the decoder reports a width or height of zero or less.
			Width = img.Width;
			Height = img.Height;

			ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // Component counts other than 1, 3 or 4 leave no color space set.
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

		#endregion
	}
}
