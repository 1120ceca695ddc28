using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
    /// Represents the PDF CalRGB color in a device independent way.
	/// </summary>
	public class PdfCalRgbColor : PdfColor
	{
		/// <summary>
		/// Components start at 0, so a new color is black until it is set.
		/// </summary>
		private double _red = 0;
		private double _green = 0;
		private double _blue = 0;

        /// <summary>
		/// Initializes a new instance of the PdfCalRgbColor class with the specified color space.
		/// </summary>
        /// <param name="colorSpace">The PdfCalRgbColorSpace color space the color belongs to.</param>
		public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		/// <summary>
        /// Gets or sets the value of the red component.
		/// </summary>
        /// <remarks>
		/// The value of the red component must be in the range of [0:1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </remarks>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
		public double Red
		{
			get { return _red; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
				}
				_red = value;
			}
		}
		/// <summary>
        /// Gets or sets the value of the green component.
		/// </summary>
		/// <remarks>
		/// The value of the green component must be in the range [0:1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </remarks>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
        public double Green
		{
			get { return _green; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
				}
				_green = value;
			}
		}

		/// <summary>
        /// Gets or sets the value of the blue component.
		/// </summary>
		/// <remarks>
		/// The value of the blue component must be in the range of [0:1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </remarks>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
        public double Blue
		{
			get { return _blue; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
				}
				_blue = value;
			}
		}

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns> 
        public override bool Equals(object obj)
        {
            PdfCalRgbColor objColor = obj as PdfCalRgbColor;
            if(objColor == null)
            {
                return false;
            }

            // check color space
            if(!this.ColorSpace.Equals(objColor.ColorSpace))
            {
                return false;
            }

            // Exact double comparison, so values that differ only by rounding are not equal.
            return objColor.Red == Red && objColor.Green == Green && objColor.Blue == Blue;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. Is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Weighted sum hash: different colors can share a code (for example red 0.01 and green
            // 0.1), but equal colors always share one.
            return (_red * 100 + _green * 10 + _blue).GetHashCode();
        }

        /// <summary>
        /// Creates a deep copy of the color.
        /// </summary>
        /// <returns>Return the copy of the color.</returns>
        public override PdfColor Copy()
        {
            // The color space is shared with the copy, not cloned; only the component values are
            // copied.
            var ret = new PdfCalRgbColor(ColorSpace as PdfCalRgbColorSpace);
            ret.Red = this.Red;
            ret.Green = this.Green;
            ret.Blue = this.Blue;
            return ret;
        }

        /// <summary>
        /// Writes red, green and blue to three slots from destinationPosition and returns 3, the
        /// number of slots used.
        /// </summary>
        internal override int ToCosArray(double[] destinationArray, int destinationPosition)
        {            
            destinationArray[destinationPosition] = _red;
            destinationArray[destinationPosition + 1] = _green;
            destinationArray[destinationPosition + 2] = _blue;
            return 3;
        }
	}
}
