using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent a visual rectangle for drawing operation.
	/// </summary>
	public class PdfVisualRectangle
	{
		/// <summary>
		/// Gets intersection status with another rectangle.
		/// </summary>
		/// <param name="visualRectangle">Other PDF visual rectangle to check for intersection.</param>
		public bool IntersectsWith(PdfVisualRectangle visualRectangle)
		{
			// A null rectangle never intersects, so the method returns false instead of throwing.
			bool result = false;

			// Edges count as touching: rectangles that only share a border, or a zero-width
			// rectangle on the edge, still intersect.
			if (visualRectangle != null)
				result = visualRectangle.Left <= Left + Width
				         && visualRectangle.Left + visualRectangle.Width >= Left
				         && visualRectangle.Top <= Top + Height
				         && visualRectangle.Top + visualRectangle.Height >= Top;
			return result;
		}

		/// <summary>
		/// Gets is the point in the rectangle.
		/// </summary>
		/// <param name="point">The point to check.</param>
		public bool IsPointInRectangle(PdfPoint point)
		{
			if (point == null)
				throw new ArgumentNullException("point");

			return IsPointInRectangle(point.X, point.Y);
		}

		/// <summary>
		/// Gets is the point in the rectangle.
		/// </summary>
		/// <param name="x">X coordinate of the point to check.</param>
		/// <param name="y">Y coordinate of the point to check.</param>
		public bool IsPointInRectangle(double x, double y)
		{
			// Bounds are inclusive on all four sides, so a point exactly on the right or top edge
			// counts as inside; a zero-size rectangle contains only its own corner point.
			return x >= _left && x <= (_left + _width) && y >= _top && y <= (_top + _height);
		}

		/// <summary>
		/// Initializes new instance of a <see cref="PdfVisualRectangle" /> class.
		/// </summary>
		public PdfVisualRectangle() { }

		/// <summary>
		/// Initializes new instance of a <see cref="PdfVisualRectangle" /> class.
		/// </summary>
		/// <param name="left">Left location of the rectangle.</param>
		/// <param name="top">Bottom location of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public PdfVisualRectangle(double left, double top, double width, double height)
		{
			// Left and top go straight to the fields, while width and height pass through the
			// setters so that negative sizes throw.
			_left = left;
			_top = top;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Initializes new instance of a <see cref="PdfVisualRectangle" /> class.
		/// </summary>
		/// <param name="source">A source rectangle.</param>
		public PdfVisualRectangle(PdfVisualRectangle source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// Copies the fields directly, since the source already holds sizes that passed the
			// non-negative check.
			_left = source._left;
			_top = source._top;
			_width = source._width;
			_height = source._height;
		}

		/// <summary>
		/// Gets or sets a left location of the rectangle.
		/// </summary>
		public double Left
		{
			get { return _left; }
			set { _left = value; }
		}

		/// <summary>
		/// Gets or sets a bottom location of the rectangle.
		/// </summary>
		public double Top
		{
			get { return _top; }
			set { _top = value; }
		}

		/// <summary>
		/// Gets or sets a width of this rectangle.
		/// </summary>
		public double Width
		{
			get { return _width; }
			set
			{
				// Zero is allowed; only negative widths are rejected.
				if (value < 0)
					throw new ArgumentOutOfRangeException("Width cannot be less than zero.");

				_width = value;
			}
		}

		/// <summary>
		/// Gets or sets a height of this rectangle.
		/// </summary>
		public double Height
		{
			get { return _height; }
			set
			{
				// Zero is allowed; only negative heights are rejected.
				if (value < 0)
					throw new ArgumentOutOfRangeException("Height cannot be less than zero.");

				_height = value;
			}
		}

		/// <summary>
		/// Gets a string representation of this rectangle.
		/// </summary>
		public override string ToString()
		{
			// Invariant culture keeps the decimal separator a dot whatever the current culture,
			// and the format drops trailing zeros after up to six decimals.
			return string.Format(CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", _left, _top, _width, _height);
		}

		#region Private fields

		private double _left;
		private double _top;
		private double _width;
		private double _height;

		#endregion
	}
}
