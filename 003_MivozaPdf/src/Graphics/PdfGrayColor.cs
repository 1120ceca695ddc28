using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Gray color.
	/// </summary>
	public class PdfGrayColor : PdfColor
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PdfGrayColor"/> class.
		/// </summary>
		public PdfGrayColor()
			: base(new PdfGrayColorSpace())
		{
			// Zero is black in DeviceGray.
			this._grayValue = 0;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfGrayColor"/> class with specified gray value.
		/// </summary>
		/// <param name="g">Gray value.</param>
		public PdfGrayColor(double g)
			: this()
		{
			this._grayValue = g;
		}

		/// <summary>
		/// Gets or sets a gray value.
		/// </summary>
		public double G
		{
			get
			{
				return this._grayValue;
			}
			set
			{
				// Same range as the setter's error message: 0 and 1 are allowed.
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("G", "G cannot be less than 0 or greater than 1");
				}

				this._grayValue = value;
			}
		}

		/// <summary>
		/// Determines whether the specified PdfGrayColor instance is considered equal to another.
		/// </summary>
		/// <param name="obj">PdfGrayColor to compare with this PdfGrayColor.</param>
		public override bool Equals(object obj)
		{
			PdfGrayColor color = obj as PdfGrayColor;

			if (color == null)
			{
				return false;
			}

			// Exact double comparison; values differing by rounding are not equal.
			return color._grayValue == this._grayValue;
		}

		/// <summary>
		/// Gets the hash code for the PdfGrayColor.
		/// </summary>
		public override int GetHashCode()
		{
			return this._grayValue.GetHashCode();
		}

		/// <summary>
		/// Creates a new PdfColor object that is a copy of the current PdfColor instance.
		/// </summary>
		public override PdfColor Copy()
		{
			PdfGrayColor copy = new PdfGrayColor(this._grayValue);
			return copy;
		}

		internal override int ToCosArray(double[] color, int offset)
		{
			color[offset] = this._grayValue;
			return 1;
		}

		private double _grayValue;
	}
}
