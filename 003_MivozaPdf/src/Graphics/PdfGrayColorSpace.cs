using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents DeviceGray color space.
	/// </summary>
	public class PdfGrayColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PdfGrayColorSpace"/> class.
		/// </summary>
		public PdfGrayColorSpace()
			: base(PdfNames.DeviceGray)
		{
			this.type = PdfColorSpaceType.Gray;
		}

		/// <summary>
		/// Determines whether the specified PdfGrayColorSpace instance is considered equal to another.
		/// </summary>
		/// <param name="obj">PdfGrayColorSpace to compare with this PdfGrayColorSpace.</param>
		public override bool Equals(object obj)
		{
			// All DeviceGray spaces carry no parameters, so any two instances compare equal.
			if (obj as PdfGrayColorSpace == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the hash code for the PdfGrayColorSpace.
		/// </summary>
		public override int GetHashCode()
		{
			// Equals treats every instance as equal but this hash is from the base class; equal
			// spaces only hash alike if the base hash does not depend on the instance.
			return base.GetHashCode();
		}

		internal override string ColorspaceName
		{
			get
			{
				return "/DeviceGray";
			}
		}

		/// <summary>
		/// Gets a number of color components defined by color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get
			{
				return 1;
			}
		}

		internal override PdfColorSpaceType EffectiveType
		{
			get
			{
				return PdfColorSpaceType.Gray;
			}
		}

		/// <summary>
		/// Converts color from current color space to RGB color space.
		/// </summary>
		/// <param name="color">Color value to convert.</param>
		/// <param name="colorOffset">Color value offset.</param>
		/// <param name="rgb">Buffer to store converted RBG color components.</param>
		/// <param name="rgbOffset">RGB color components buffer offset.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Rounds to nearest byte, e.g. 0.5 * 255 + 0.5 = 128.0 gives 128. Values outside 0..1
			// are not clamped before the cast.
			rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = (byte)(color[colorOffset] * 255 + 0.5);
		}

		internal override void GetColorComponents(double[] color, int colorOffset, double[] colorComponents, int offset)
		{
			colorComponents[offset] = color[colorOffset];
		}

		internal override PdfColor CreateColor(double[] data)
		{
			// Missing data yields black (0) instead of an index error.
			if (data == null || data.Length == 0)
			{
				data = new double[1];
			}

			PdfGrayColor color = new PdfGrayColor(data[0]);
			return color;
		}
	}
}
