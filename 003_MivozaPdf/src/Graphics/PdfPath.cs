using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a vector path made of subpaths of lines and Bezier curves. Methods whose names
	/// start with Add take absolute coordinates; the others are relative to the current point.
	/// </summary>
	public class PdfPath
	{
		private PdfBlockStream pathStream = new PdfBlockStream();
		private double currentX, currentY, startX, startY;
		// Last control point of a cubic or quadratic curve, for the smooth variants.
		private double controlX, controlY;
		private bool lastCubic, lastQuadratic;
		private double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;

		/// <summary>
		/// Initializes a new empty path.
		/// </summary>
		public PdfPath()
		{
		}

		internal PdfStream ContentStream
		{
			get { return pathStream; }
		}

		/// <summary>
		/// Gets the current point of the path.
		/// </summary>
		public PdfPoint CurrentPoint
		{
			get { return new PdfPoint(currentX, currentY); }
		}

		/// <summary>
		/// Gets the rectangle that holds all the points of the path (control points included).
		/// </summary>
		public PdfVisualRectangle BBox
		{
			get
			{
				if (minX > maxX)
				{
					return new PdfVisualRectangle(0, 0, 0, 0);
				}
				return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		/// <summary>
		/// Starts a new subpath at the specified point.
		/// </summary>
		public void StartSubpath(double x, double y)
		{
			PdfOperatorWriter.WriteMoveTo(pathStream, x, y);
			startX = x;
			startY = y;
			SetCurrent(x, y);
		}

		/// <summary>
		/// Starts a new subpath at an offset from the current point.
		/// </summary>
		public void MoveTo(double dx, double dy)
		{
			StartSubpath(currentX + dx, currentY + dy);
		}

		/// <summary>
		/// Adds a line from the current point to the specified point.
		/// </summary>
		public void AddLineTo(double x, double y)
		{
			PdfOperatorWriter.WriteLineTo(pathStream, x, y);
			SetCurrent(x, y);
		}

		/// <summary>
		/// Adds a line from the current point to a point at an offset from it.
		/// </summary>
		public void LineTo(double dx, double dy)
		{
			AddLineTo(currentX + dx, currentY + dy);
		}

		/// <summary>
		/// Adds a cubic Bezier curve from the current point to (x3, y3).
		/// </summary>
		public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			PdfOperatorWriter.WriteCurveTo(pathStream, x1, y1, x2, y2, x3, y3);
			Include(x1, y1);
			Include(x2, y2);
			SetCurrent(x3, y3);
			controlX = x2;
			controlY = y2;
			lastCubic = true;
		}

		/// <summary>
		/// Adds a cubic Bezier curve whose points are offsets from the current point.
		/// </summary>
		public void CurveTo(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
		{
			AddBezierTo(currentX + dx1, currentY + dy1, currentX + dx2, currentY + dy2, currentX + dx3, currentY + dy3);
		}

		/// <summary>
		/// Adds a cubic Bezier curve whose first control point is the reflection of the previous
		/// curve's second control point (or the current point when the previous segment is no cubic curve).
		/// </summary>
		public void AddSmoothBezierTo(double x2, double y2, double x3, double y3)
		{
			double x1 = lastCubic ? 2 * currentX - controlX : currentX;
			double y1 = lastCubic ? 2 * currentY - controlY : currentY;
			AddBezierTo(x1, y1, x2, y2, x3, y3);
		}

		/// <summary>
		/// Relative form of <see cref="AddSmoothBezierTo"/>.
		/// </summary>
		public void SmoothCurveTo(double dx2, double dy2, double dx3, double dy3)
		{
			AddSmoothBezierTo(currentX + dx2, currentY + dy2, currentX + dx3, currentY + dy3);
		}

		/// <summary>
		/// Adds a quadratic Bezier curve with control point (qx, qy) ending at (x, y).
		/// </summary>
		public void AddQuadraticBezierTo(double qx, double qy, double x, double y)
		{
			double x0 = currentX, y0 = currentY;
			// A quadratic curve is written as the cubic curve with the same shape.
			AddBezierTo(x0 + 2.0 / 3.0 * (qx - x0), y0 + 2.0 / 3.0 * (qy - y0), x + 2.0 / 3.0 * (qx - x), y + 2.0 / 3.0 * (qy - y), x, y);
			controlX = qx;
			controlY = qy;
			lastCubic = false;
			lastQuadratic = true;
		}

		/// <summary>
		/// Relative form of <see cref="AddQuadraticBezierTo"/>.
		/// </summary>
		public void QuadraticCurveTo(double dqx, double dqy, double dx, double dy)
		{
			AddQuadraticBezierTo(currentX + dqx, currentY + dqy, currentX + dx, currentY + dy);
		}

		/// <summary>
		/// Adds a quadratic Bezier curve whose control point is the reflection of the previous
		/// quadratic curve's control point (or the current point).
		/// </summary>
		public void AddQuadraticBezierSTo(double x, double y)
		{
			double qx = lastQuadratic ? 2 * currentX - controlX : currentX;
			double qy = lastQuadratic ? 2 * currentY - controlY : currentY;
			AddQuadraticBezierTo(qx, qy, x, y);
		}

		/// <summary>
		/// Relative form of <see cref="AddQuadraticBezierSTo"/>.
		/// </summary>
		public void QuadraticCurveToSmooth(double dx, double dy)
		{
			AddQuadraticBezierSTo(currentX + dx, currentY + dy);
		}

		/// <summary>
		/// Adds a rectangle as a closed subpath.
		/// </summary>
		public void AddRectangle(double x, double y, double width, double height)
		{
			PdfOperatorWriter.WriteRectangle(pathStream, x, y, width, height, 0);
			Include(x + width, y + height);
			startX = x;
			startY = y;
			SetCurrent(x, y);
		}

		/// <summary>
		/// Adds a rounded rectangle as a closed subpath; rx and ry are the width and height of the corner ellipses.
		/// </summary>
		public void AddRoundRectangle(double x, double y, double width, double height, double rx, double ry)
		{
			PdfOperatorWriter.WriteRoundedRectangle(pathStream, x, y, width, height, rx, ry, 0);
			Include(x, y);
			Include(x + width, y + height);
			startX = x + rx / 2.0;
			startY = y;
			CloseSubpath();
		}

		/// <summary>
		/// Closes the current subpath with a line to its start point.
		/// </summary>
		public void CloseSubpath()
		{
			PdfOperatorWriter.WriteClosePath(pathStream);
			SetCurrent(startX, startY);
		}

		private void SetCurrent(double x, double y)
		{
			currentX = x;
			currentY = y;
			lastCubic = false;
			lastQuadratic = false;
			Include(x, y);
		}

		private void Include(double x, double y)
		{
			minX = Math.Min(minX, x);
			minY = Math.Min(minY, y);
			maxX = Math.Max(maxX, x);
			maxY = Math.Max(maxY, y);
		}
	}
}
