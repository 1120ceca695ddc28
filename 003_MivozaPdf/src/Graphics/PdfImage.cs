using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents image.
	/// </summary>
	public class PdfImage
	{
		#region Fields

        private PdfCosStream imageStream;
        private ImageOrientation imageType;
        /// <summary>
        /// Cache variable for colorspace object.
        /// </summary>
        protected PdfColorSpace colorSpace;
        private PdfImageMask mask;
        private PdfAlternateImageCollection alternateImages;
        private PdfMeasure measure;
        private PdfPointData pointData;

		#endregion

		#region Constructors

        #region PdfImage()

        /// <summary>
		/// Creates instance of PDF image object.
		/// </summary>
		internal PdfImage()
		{
			imageStream = new PdfCosStream();
			imageStream[PdfNames.Subtype] = PdfNames.Image;
			// The type starts as TopLeft. JPEG loaders overwrite it from the decoder.
			imageType = ImageOrientation.TopLeft;
		}

		#endregion

		#endregion

		#region Properties

        #region internal PdfCosStream ImageStream

        /// <summary>
		/// Gets or sets CosStream with image that describes this image.
		/// </summary>
		internal PdfCosStream ImageStream
		{
			get
			{
				return imageStream;
			}
			set
			{
				imageStream = value;
			}
		}

		#endregion

		#region internal ImageOrientation ImageType

		/// <summary>
		/// Gets or sets image type.
		/// </summary>
		internal ImageOrientation ImageType
		{
			get
			{
				return imageType;
			}
			set
			{
				imageType = value;
			}
		}

		#endregion

		#region internal Int32 OrientedWidth

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal Int32 OrientedWidth
		{
			get
			{
				// For these four types, width and height are used as stored. Any other type swaps
				// them. OrientedHeight below mirrors this swap.
				if (imageType == ImageOrientation.TopLeft || imageType == ImageOrientation.TopRight || imageType == ImageOrientation.BottomLeft || imageType == ImageOrientation.BottomRight)
				{
					return Width;
				}
				else
				{
					return Height;
				}
			}
		}

		#endregion

		#region internal Int32 OrientedHeight

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal Int32 OrientedHeight
		{
			get
			{
				if (imageType == ImageOrientation.TopLeft || imageType == ImageOrientation.TopRight || imageType == ImageOrientation.BottomLeft || imageType == ImageOrientation.BottomRight)
				{
					return Height;
				}
				else
				{
					return Width;
				}
			}
		}

		#endregion

		#region PdfCosDictionary CosDictionary

		/// <summary>
		/// Gets CosDictionary that is associated with this image.
		/// Use it to get access to any property of the image that is not
		/// provided by PdfImage class.
		/// </summary>
		/// <remarks>
		/// Direct modification of underlying CosDictionary can lead to unpredictable results. Use with care.
		/// </remarks>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return imageStream;
			}
		}

		#endregion

        #region Int32 Width

        /// <summary>
		/// Gets image width.
		/// </summary>
		public virtual Int32 Width
		{
			get
			{
				// A missing /Width entry reads as 0. The base setter ignores its value, so only
				// the subclasses can store a width.
				return imageStream.GetEntryAsInt("/Width", 0);
			}
			set
			{
			}
		}

		#endregion

		#region Int32 Height

		/// <summary>
		/// Gets image height.
		/// </summary>
		public virtual Int32 Height
		{
			get
			{
				return imageStream.GetEntryAsInt("/Height", 0);
			}
			set
			{
			}
		}

		#endregion

		#region Boolean Interpolate

        /// <summary>
		/// Gets or sets boolean value indicating whether to apply interpolation to image.
		/// If true, interpolation must be applied to image, if false, replacement method should be used.
		/// </summary>
		public Boolean Interpolate
		{
			get
			{
				return imageStream.GetEntryAsBool("/Interpolate", false);
			}
			set
			{
				imageStream[PdfNames.Interpolate] = new PdfCosBoolean(value);
			}
		}

		#endregion

		#region PdfColorSpace ColorSpace

		/// <summary>
		/// Gets or sets image color space. Can't be null.
		/// All PDF color space types can be assigned. Assign any color space decendant to change color space.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return colorSpace;
			}
			set
			{
				// The cached object and the /ColorSpace entry are updated together. Assigning null
				// removes the entry.
				colorSpace = value;
				if (colorSpace != null)
				{
					ImageStream[PdfNames.ColorSpace] = colorSpace.CosColorSpaceObject;
				}
				else
				{
					ImageStream[PdfNames.ColorSpace] = null;
				}
			}
		}

		#endregion

		#region Int32 BitsPerComponent

		/// <summary>
		/// Gets or sets bits per component.
		/// </summary>
		public Int32 BitsPerComponent
		{
			get
			{
				return ImageStream.GetEntryAsInt("/BitsPerComponent", 0);
			}
			set
			{
				// Only the depths 1, 2, 4, 8 and 16 are accepted.
				if (value != 1 && value != 2 && value != 4 && value != 8 && value != 16)
				{
					throw new ArgumentOutOfRangeException("BitsPerComponent", "BitsPerComponent must be 1, 2, 4, 8 or 16.");
				}
				ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(value);
			}
		}

		#endregion

		#region PdfImageMask Mask

		/// <summary>
		/// Gets or sets image mask. Mask describes the area that should be masked when image will be drawn.
		/// Set this property value to null if image is not masked.
		/// </summary>
		/// <example>
		/// <code title="All image types creation example">
		/// using(PdfFileWriter fileWriter = new PdfFileWriter(outputDocumentPath))
		/// {
		/// 	PdfFixedSize pageSize = PdfPageSizes.A4Rotated;
		/// 	PdfPage page = new PdfPage(pageSize.Width, pageSize.Height);
		/// 
		/// 	// jpeg image drawing example
		/// 	using (Stream imageStream = File.OpenRead(jpegImagePath))
		/// 	{
		/// 		using(PdfContentWriter writer = new PdfContentWriter(page))
		/// 		{
		/// 			PdfJpegImage jpegImage = new PdfJpegImage(imageStream);
		/// 			PdfResourceName jpegImageName = fileWriter.AddGraphicsResource(jpegImage);
		/// 			writer.DrawImage(jpegImageName, 0, 0, 136.8 * 2, 107.01 * 2);
		/// 		}
		/// 	}
		/// 
		/// 	// jp2 image drawing example
		/// 	using (Stream imageStream = File.OpenRead(jp2ImagePath))
		/// 	{
		/// 		using(PdfContentWriter writer = new PdfContentWriter(page))
		/// 		{
		/// 			PdfJpeg2000Image jp2Image = new PdfJpeg2000Image(imageStream);
		/// 			PdfResourceName jp2Name = fileWriter.AddGraphicsResource(jp2Image);
		/// 			writer.DrawImage(jp2Name, 0, 200, 633.66 / 2, 411.84 / 2);
		/// 		}
		/// 	}
		/// 
		/// 	// png image drawing example
		/// 	using (Stream imageStream = File.OpenRead(pngImagePath))
		/// 	{
		/// 		using(PdfContentWriter writer = new PdfContentWriter(page))
		/// 		{
		/// 			PdfPngImage pngImage = new PdfPngImage(imageStream);
		/// 			PdfResourceName pngName = fileWriter.AddGraphicsResource(pngImage);
		/// 			writer.DrawImage(pngName, 300, 0, pageSize.Width, pageSize.Height);
		/// 
		/// 			// colormask must be applied to the in image, unmask red and green colors in original image.
		/// 			pngImage.Mask = new PdfColorMask(new PdfRgbColor(200, 0, 0), new PdfRgbColor(255, 255, 255));
		/// 			writer.DrawImage(pngName, 300, 0, 633.66 / 2, 411.84 / 2);
		/// 		}
		/// 	}
		/// 
		/// 	using (Stream imageStream = File.OpenRead(tiffImagePath))
		/// 	{
		/// 		using(PdfContentWriter writer = new PdfContentWriter(page))
		/// 		{
		/// 			PdfXLTiffImage tiffImage = new PdfXLTiffImage(imageStream);
		/// 			PdfResourceName tiffName = fileWriter.AddGraphicsResource(tiffImage);
		/// 			writer.DrawImage(tiffName, 0, 300, 612 * 2, 792 * 2);
		/// 		}
		/// 	}
		/// 
		/// 	fileWriter.AddPage(page);
		/// }
		/// </code>
		/// </example>
		public PdfImageMask Mask
		{
			get
			{
				return mask;
			}
			set
			{
				// Both mask entries are cleared first, so switching between a soft mask and any
				// other mask never leaves a stale entry behind.
				imageStream[PdfNames.Mask] = null;
				imageStream[PdfNames.SMask] = null;

				mask = value;

				if (mask != null)
				{
					PdfCosObject imageMaskObject = mask.ToCosObject();

					if (imageMaskObject != null)
					{
						// The type test must come before the stream check, because PdfSoftMask
						// derives from PdfStencilMask and also returns a stream.
						if (mask is PdfSoftMask)
						{
							imageStream[PdfNames.SMask] = imageMaskObject;
						}
						else
						{
							if (imageMaskObject is PdfCosStream)
							{
								PdfCosStream maskStream = imageMaskObject as PdfCosStream;
								// The stream is forced to be a stencil: ImageMask is set to true
								// and ColorSpace is dropped. This changes the source image's
								// stream as well.
								maskStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
								maskStream[PdfNames.ColorSpace] = null;
							}
							imageStream[PdfNames.Mask] = imageMaskObject;
						}
					}
				}
			}
		}

		#endregion

		#region PdfAlternateImageCollection AlternateImages

		/// <summary>
		/// Gets collection of alternate images. Can be null.
		/// </summary>
		public PdfAlternateImageCollection AlternateImages
		{
			get
			{
				return alternateImages;
			}
			set
			{
				alternateImages = value;
				if (null == alternateImages)
				{
					imageStream[PdfNames.Alternates] = null;
				}
				else
				{
					// The collection's live array is linked in, so later adds and removals show up
					// without reassigning the property.
					imageStream[PdfNames.Alternates] = alternateImages.CosArray;
				}
			}
		}

		#endregion

		#region PdfMeasure Measure

		/// <summary>
		/// Gets or sets measure dictionary. Can be null.
		/// </summary>
		public PdfMeasure Measure
		{
			get
			{
				return measure;
			}
			set
			{
				measure = value;
				if (measure != null)
				{
					// The measure's object is stored here, or the entry is removed when the
					// measure is null.
					imageStream[PdfNames.Measure] = measure.CosDictionary;
				}
				else
				{
					imageStream[PdfNames.Measure] = null;
				}
			}
		}

		#endregion

		#region PdfPointData PointData

		/// <summary>
		/// Gets or sets cos array with point data dictionaries.
		/// </summary>
		public PdfPointData PointData
		{
			get
			{
				return pointData;
			}
			set
			{
				pointData = value;
				if (pointData != null)
				{
					// The point data's array is stored here, or the entry is removed when the
					// point data is null.
					imageStream[PdfNames.PtData] = pointData.UpdateProject;
				}
				else
				{
					imageStream[PdfNames.PtData] = null;
				}
			}
		}

		#endregion

		#endregion
	}
}
