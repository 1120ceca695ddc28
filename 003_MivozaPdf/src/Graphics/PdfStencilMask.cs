using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes stencil image mask.
	/// </summary>
	public class PdfStencilMask : PdfImageMask
	{
		#region Fields

        /// <summary>
		/// Stream of the mask object.
		/// </summary>
		protected PdfCosStream maskObject;

		#endregion

		#region Constructors

        /// <summary>
		/// Creates instance of stencil mask, derived classes can be instantiated only.
		/// </summary>
		protected PdfStencilMask()
		{
		}

		#region PdfStencilMask(PdfImage sourceImage)

        /// <summary>
		/// Creates instance of stencil image mask from the specified image (1bpp only).
		/// </summary>
		/// <param name="sourceImage">Source image to create stencil from.</param>
		public PdfStencilMask(PdfImage sourceImage)
		{
			if (null == sourceImage)
			{
				throw new ArgumentNullException("Source image cannot be null.");
			}
			if (null == sourceImage.ColorSpace)
			{
				throw new ArgumentNullException("Source image colorspace cannot be null.");
			}
			// Bits per component times the component count must equal 1. For example, 1 bit in a
			// gray space passes, while 1 bit in an RGB space gives 3 and is rejected.
			if (1 != sourceImage.BitsPerComponent * sourceImage.ColorSpace.ColorComponentCount)
			{
				throw new ArgumentOutOfRangeException("image", "Stencil masks can be created only from 1bpp images.");
			}

			// set color space and image mask properties
			sourceImage.ColorSpace = new PdfGrayColorSpace();
			// The source image's own stream is marked as a mask and kept, so later changes to that
			// image affect the mask too.
			sourceImage.ImageStream[PdfNames.ImageMask] = new PdfCosBoolean(true);

			maskObject = sourceImage.ImageStream;
		}

		#endregion

		#endregion

		#region Methods

        #region ToCosObject()

        /// <summary>
		/// Converts stencil mask to pdf primitive.
		/// </summary>
		/// <returns>Pdf primitive that describes the image clipping mask.</returns>
		internal override PdfCosObject ToCosObject()
		{
			return maskObject;
		}

		#endregion

		#endregion
	}
}
