using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents LAB colors.
	/// </summary>
	public class PdfLabColor : PdfColor
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PdfLabColor"/> class.
		/// </summary>
		public PdfLabColor(PdfLabColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		/// <summary>
		/// Gets or sets L value of LAB color.
		/// </summary>
		public double L
		{
			get
			{
				return this._l;
			}
			set
			{
				// L uses the fixed 0..100 range; only A and B depend on the space.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("L", "L cannot be less than 0 or greater than 100");
				}

				this._l = value;
			}
		}

		/// <summary>
		/// Gets or sets A value of LAB color.
		/// </summary>
		public double A
		{
			get
			{
				return this._a;
			}
			set
			{
				PdfLabColorSpace labColorSpace = this.ColorSpace as PdfLabColorSpace;

				// Without a Range on the space, A is not checked; with one, Range[0] and Range[1]
				// bound A.
				if (labColorSpace.Range != null)
				{
					if (value < labColorSpace.Range[0] || value > labColorSpace.Range[1])
					{
						throw new ArgumentOutOfRangeException("A", "A cannot be outside the Lab colorspace range.");
					}
				}

				this._a = value;
			}
		}

		/// <summary>
		/// Gets or sets B value of LAB color.
		/// </summary>
		public double B
		{
			get
			{
				return this._b;
			}
			set
			{
				PdfLabColorSpace labColorSpace = this.ColorSpace as PdfLabColorSpace;

				if (labColorSpace.Range != null)
				{
					// Range[2] and Range[3] bound B.
					if (value < labColorSpace.Range[2] || value > labColorSpace.Range[3])
					{
						throw new ArgumentOutOfRangeException("B", "B cannot be outside the Lab colorspace range.");
					}
				}

				this._b = value;
			}
		}

		/// <summary>
		/// Determines whether the specified PdfLabColor instance is considered equal to another.
		/// </summary>
		/// <param name="obj">PdfLabColor to compare with this PdfLabColor.</param>
		public override bool Equals(object obj)
		{
			PdfLabColor color = obj as PdfLabColor;

			if (color == null)
			{
				return false;
			}

			if (this.ColorSpace.Equals(color.ColorSpace) == false)
			{
				return false;
			}

			return color.L == this._l && color.A == this._a && color.B == this._b;
		}

		/// <summary>
		/// Gets the hash code for the PdfLabColor.
		/// </summary>
		public override int GetHashCode()
		{
			// Weighted sum, e.g. L 50, A 1, B 2 gives 5012; different colours can share a hash.
			return (this.L * 100 + this.A * 10 + this.B).GetHashCode();
		}

		/// <summary>
		/// Creates a new PdfColor object that is a copy of the current PdfColor instance.
		/// </summary>
		public override PdfColor Copy()
		{
			PdfLabColor copy = new PdfLabColor(this.ColorSpace as PdfLabColorSpace);
			// Copying through the setters re-checks values against the range of the shared colour
			// space.
			copy.L = this._l;
			copy.A = this._a;
			copy.B = this._b;
			return copy;
		}

		internal override int ToCosArray(double[] color, int offset)
		{
			color[offset] = this._l;
			color[offset + 1] = this._a;
			color[offset + 2] = this._b;
			return 3;
		}

		private double _l;

		private double _a;

		private double _b;
	}
}
