using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes color key image mask.
	/// </summary>
	public class PdfColorMask : PdfImageMask
	{
		#region Fields

        private PdfColor startColor;
        private PdfColor endColor;

		#endregion

		#region Constructors

        #region PdfColorMask()

        /// <summary>
		/// Creates instance of color key image mask with matching start and end color, visibility of the image will depends on the color of painted object.
		/// </summary>
		public PdfColorMask()
		{
			startColor = new PdfRgbColor(255, 255, 255);
			endColor = new PdfRgbColor(255, 255, 255);
		}

		#endregion

		#region PdfColorMask(PdfColor startColor, PdfColor endColor)

		/// <summary>
		/// Creates instance of color key image mask with specified start and end color.
		/// </summary>
		/// <param name="startColor">Start color, colors between start and end color are masked.</param>
		/// <param name="endColor">End color, colors between start and end color are masked.</param>
		public PdfColorMask(PdfColor startColor, PdfColor endColor)
		{
			this.startColor = startColor;
			this.endColor = endColor;
		}

		#endregion

		#endregion

		#region Properties

        #region PdfColor StartColor

        /// <summary>
		/// Start color, colors between start and end color are masked.
		/// </summary>
		public PdfColor StartColor
		{
			get
			{
				return startColor;
			}
			set
			{
				startColor = value;
			}
		}

		#endregion

		#region PdfColor EndColor

		/// <summary>
		/// End color, colors between start and end color are masked.
		/// </summary>
		public PdfColor EndColor
		{
			get
			{
				return endColor;
			}
			set
			{
				endColor = value;
			}
		}

		#endregion

		#endregion

		#region Methods

        #region ToCosObject()

        /// <summary>
		/// Converts color mask.
		/// </summary>
		/// <returns>Pdf primitive that describes the image clipping mask.</returns>
		internal override PdfCosObject ToCosObject()
		{
			PdfCosArray array = null;

			// When either color is null no array is built and null is returned. The Mask setter
			// then writes no Mask entry.
			if (startColor != null && endColor != null)
			{
				Double[] startComponents = startColor.ComponentArray;
				Double[] endComponents = endColor.ComponentArray;

				// RGB components come in as fractions from 0 to 1 and are rounded to integer 0–255
				// values. For example, 0.784 * 255 + 0.5 = 200.42, which truncates to 200.
				if (startColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
				{
					startComponents = new Double[] { (Int32)((startComponents[0] * 255) + 0.5), (Int32)((startComponents[1] * 255) + 0.5), (Int32)((startComponents[2] * 255) + 0.5) };
				}

				if (endColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
				{
					endComponents = new Double[] { (Int32)((endComponents[0] * 255) + 0.5), (Int32)((endComponents[1] * 255) + 0.5), (Int32)((endComponents[2] * 255) + 0.5) };
				}

				array = new PdfCosArray();

				// The color-key array alternates min and max per component, so an RGB pair gives
				// [r1 r2 g1 g2 b1 b2]. When the two colors have different component counts, the
				// extra components are dropped.
				Int32 count = Math.Min(startComponents.Length, endComponents.Length);
				for (Int32 i = 0; i < count; i++)
				{
					array.Add(new PdfCosNumber(startComponents[i]));
					array.Add(new PdfCosNumber(endComponents[i]));
				}
			}

			return array;
		}

		#endregion

		#endregion
	}
}
