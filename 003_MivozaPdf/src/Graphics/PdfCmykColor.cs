using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PDF DeviceCMYK color. It is used by PDF objects that support PDF color operations.
    /// </summary>   
	public class PdfCmykColor : PdfColor
	{
        double _c = 0;
		double _m = 0;
		double _y = 0;
		/// <summary>
		/// Defaults to K = 1 with C, M and Y at 0, so a new color is black.
		/// </summary>
		double _k = 1;

        /// <summary>
        /// Initializes a new instance of the PdfCmykColor class.
        /// </summary>
		public PdfCmykColor() : base(new PdfCmykColorSpace())
		{
            _k = 1;
		}
        /// <summary>
        /// Initializes a new instance of the PdfCmykColor class with the specified CMYK color components.
        /// </summary>
        /// <param name="c">The cyan component.</param>
        /// <param name="m">The magenta component.</param>
        /// <param name="y">The yellow component.</param>
        /// <param name="k">The black component.</param>
		public PdfCmykColor(double c, double m, double y, double k) : this()
        {
			// Fields are set directly, so this constructor skips the 0..1 range checks done by the
			// property setters.
			_c = c;
			_m = m;
			_y = y;
			_k = k;				
        }
        /// <summary>
        /// Gets or sets the cyan component of the color whose value is between [0,1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
        public double C 
		{ 
			get{return _c;} 
			set 
			{ 
                if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("C", "Value must be between 0 and 1");
				}
				_c = value; 
			}
		}
        /// <summary>
        /// Gets or sets the magenta component of the color whose value is between [0,1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
		public double M 
		{ 
			get{return _m;} 
			set 
			{ 
                if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("M", "Value must be between 0 and 1");
				}
				_m = value; 
			}
        }
        /// <summary>
        /// Gets or sets the yellow component of the color whose value is between [0,1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
		public double Y 
		{ 
			get{return _y;} 
			set 
			{ 
                if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Y", "Value must be between 0 and 1");
				}
				_y = value; 
			}
        }       
        /// <summary>
        /// Gets or sets the black component of the color whose value is between [0,1], where 0 represents minimum color intensity and 1 represents maximum color intensity.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">A ArgumentOutOfRangeException is thrown when a value is out of the allowed range.</exception>
		public double K 
		{ 
			get{return _k;} 
			set 
			{ 
                if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("K", "Value must be between 0 and 1");
				}
				_k = value; 
			}
		}

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCmykColor objColor = obj as PdfCmykColor;
            if (objColor == null)
            {
                return false;
            }

            // The color space is not compared, since every DeviceCMYK space is equal to every
            // other.
            return objColor.C == C && objColor.M == M && objColor.Y == Y && objColor.K == K;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Weighted sum hash: different colors can collide, but equal colors always hash the
            // same.
            return (_c * 1000 + _m * 100 + _y * 10 + _k).GetHashCode();
        }
        
        /// <summary>
        /// Creates a deep copy of the color.
        /// </summary>
        /// <returns>Return the copy of the color.</returns>
        public override PdfColor Copy()
        {
            // The copy gets a new PdfCmykColorSpace, which still compares equal to the original.
            return new PdfCmykColor(_c, _m, _y, _k);
        }

        /// <summary>
        /// Writes C, M, Y and K to four slots and returns 4.
        /// </summary>
        internal override int ToCosArray(double[] destinationArray, int destinationPosition)
        {            
            destinationArray[destinationPosition] = _c;
            destinationArray[destinationPosition + 1] = _m;
            destinationArray[destinationPosition + 2] = _y;
            destinationArray[destinationPosition + 3] = _k;
            return 4;
        }
	}
}
