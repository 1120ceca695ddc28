using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <preliminary/>
    ///<summary>
    /// Provides function that are able to draw on a PDF page.
    ///</summary>
    public class PdfGraphics
    {
        ///<summary>
        /// The content stream container enclosing this graphics object.
        ///</summary>
        protected PdfContentStreamContainer graphicsContainer;

        private PdfCosStream contentStream;
        private Stack<PdfGraphicsState> graphicsStates;

        /// <summary>
        /// Starts with a single bottom state on the stack. RestoreGraphicsState refuses to pop
        /// below it, so the stack is never empty while drawing.
        /// </summary>
        internal PdfGraphics(PdfContentStreamContainer contentStreamContainer)
        {
            graphicsContainer = contentStreamContainer;

            graphicsStates = new Stack<PdfGraphicsState>();
            PdfGraphicsState state = new PdfGraphicsState();
            // The bottom state is seeded with these dash, cap and join values rather than
            // defaults. Keep them if WriteChanges compares incoming pen settings against the current
            // state.
            state.DashPhase = 99999999;
            state.DashPattern = new double[0];
            state.LineCap = (PdfLineCap)99999;
            state.LineJoin = (PdfLineJoin)99999;
            graphicsStates.Push(state);

            // The content stream gets a fresh block stream here, so drawing can start before any
            // content is attached.
            this.contentStream = new PdfCosStream();
            this.contentStream.InternalStream = new PdfBlockStream();
            this.contentStream.IsWrittenByGraphics = true;
        }

        internal PdfContentStreamContainer Container
        {
            get { return graphicsContainer; }
        }
        internal PdfCosStream ContentStream
        {
            get { return contentStream; }
            set { contentStream = value; }
        }

        internal PdfGraphicsState CurrentState
        {
            get { return graphicsStates.Peek(); }
        }

        /// <summary>
        /// Resets the surface for redrawing. Clears any filter, empties or recreates the data, and
        /// drops every saved state. Any save not yet restored is discarded without writing a
        /// restore.
        /// </summary>
        internal virtual void Reset()
        {
            // The filter is removed first because the data is about to be rewritten uncompressed.
            // A leftover filter entry would describe bytes that are no longer compressed.
            contentStream[PdfNames.Filter] = null;

            if (contentStream.InternalStream != null)
            {
                // Truncating reuses the existing stream object, so any holder of InternalStream
                // keeps a valid reference.
                contentStream.InternalStream.SetLength(0);
            }
            else
            {
                contentStream.InternalStream = new PdfBlockStream();
            }

            // Unlike the constructor, this pushes a plain default state without the seeded dash,
            // cap and join values.
            graphicsStates.Clear();
            graphicsStates.Push(new PdfGraphicsState());
        }

        // Line
        ///<summary>
        /// Draws a line using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the line.
        ///</param>
        ///<param name="x1">
        /// The x-coordinate of the first point.
        ///</param>
        ///<param name="y1">
        /// The y-coordinate of the first point.
        ///</param>
        ///<param name="x2">
        /// The x-coordinate of the second point.
        ///</param>
        ///<param name="y2">
        /// The y-coordinate of the second point.
        ///</param>
        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2) // x and y: in user space
        {
            // A null pen draws nothing and throws nothing. Callers rely on this so they can pass
            // null safely.
            if (pen != null)
            {
                // The pen's settings must be written before the path so that the stroke uses them.
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                PdfOperatorWriter.WriteLine(contentStream.InternalStream, x1, y1, x2, y2);
                PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
            }
        }

        ///<summary>
        /// Draws a line using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the line.
        ///</param>
        ///<param name="pt1">
        /// The first point as a PdfPoint.
        ///</param>
        ///<param name="pt2">
        /// The second point as a PdfPoint.
        ///</param>
        public void DrawLine(PdfPen pen, PdfPoint pt1, PdfPoint pt2) // x and y: in user space
        {
            DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        // Rectangle
        ///<summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
        {
            DrawRectangle(pen, null, x, y, width, height, 0);
        }

        ///<summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            DrawRectangle(pen, null, x, y, width, height, rotation);
        }

        ///<summary>
        /// Fills a rectangle specified by a coordinate pair, a width, and a height using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
        {
            DrawRectangle(null, brush, x, y, width, height, 0);
        }


        ///<summary>
        /// Fills a rectangle specified by a coordinate pair, a width, and a height using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            DrawRectangle(null, brush, x, y, width, height, rotation);
        }

        ///<summary>
        /// Fills a rectangle specified by a coordinate pair, a width, and a height using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        /// /// <param name="brush">
        /// The Brush object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            DrawRectangle(pen, brush, x, y, width, height, 0);
        }

        ///<summary>
        /// Fills a rectangle specified by a coordinate pair, a width, and a height using the specified brush and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        /// /// <param name="brush">
        /// The Brush object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the rectangle.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            // With neither pen nor brush, nothing is written at all, including no path. Each
            // WriteChanges is still called with a possibly null argument, so it must tolerate null.
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                PdfOperatorWriter.WriteRectangle(contentStream.InternalStream, x, y, width, height, rotation);
                // The painting operator depends on which tools were given: both fills and strokes,
                // pen alone strokes, brush alone fills. The same three-way choice recurs in every
                // shape method below.
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        //Round Rectangle
        ///<summary>
        /// Draws a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, 0);
        }

        ///<summary>
        /// Draws a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        ///<summary>
        /// Fills a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the round rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
        }

        ///<summary>
        /// Fills a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the round rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        ///<summary>
        /// Fills a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the round rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
        }

        ///<summary>
        /// Fills a round rectangle specified by a coordinate pair, a width, a height, ellipse width and ellipse height using the specified brush and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the rectangle.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the round rectangle.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the round rectangle.
        ///</param>
        ///<param name="width">
        /// The width of the round rectangle.
        ///</param>
        ///<param name="height">
        /// The height of the round rectangle.
        ///</param>
        ///<param name="ellipseWidth">
        /// The width of the rectangle's corners.
        ///</param>
        ///<param name="ellipseHeight">
        /// The height of the rectangle's corners.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            // Same pen/brush rules as the rectangle. The corner ellipse sizes and the rotation are
            // passed straight to the path writer.
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                PdfOperatorWriter.WriteRoundedRectangle(contentStream.InternalStream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        // Path (pen)
        ///<summary>
        /// Draws a Path using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the path.
        ///</param>
        ///<param name="path">
        /// The Path object to draw.
        ///</param>
        ///<exception cref="System.ArgumentNullException">
        /// path is null.
        ///</exception>
        public void DrawPath(PdfPen pen, PdfPath path)
        {
            DrawPath(pen, null, path);
        }

        ///<summary>
        /// Fills the interior of a Path using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the path.
        ///</param>
        ///<param name="path">
        /// The Path object to draw.
        ///</param>
        public void DrawPath(PdfBrush brush, PdfPath path)
        {
            DrawPath(null, brush, path);
        }

        ///<summary>
        /// Fills the interior of a Path using the specified brush, fill mode.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the path.
        ///</param>
        ///<param name="path">
        /// The Path object to draw.
        ///</param>
        ///<param name="fillMode">
        /// Initial fill mode of the drawn Path.
        ///</param>
        public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            DrawPath(null, brush, path, fillMode);
        }

        ///<summary>
        /// Fills the interior of a Path using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the path.
        ///</param>
        /// /// <param name="brush">
        /// The Brush object that determines the color, width, and style of the path.
        ///</param>
        ///<param name="path">
        /// The Path object to draw.
        ///</param>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
        {
            DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
        }

        ///<summary>
        /// Fills the interior of a Path using the specified brush and fill mode and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the path.
        ///</param>
        /// /// <param name="brush">
        /// The Brush object that determines the color, width, and style of the path.
        ///</param>
        ///<param name="path">
        /// The Path object to draw.
        ///</param>
        /// <param name="fillMode">
        /// Initial fill mode of the drawn Path.
        ///</param>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            // The path is checked before the pen/brush test, so a null path throws even when both
            // tools are null.
            if (path == null)
            {
                throw new ArgumentNullException("path", "path cannot be null.");
            }
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                // The path's already-built operators are copied into this stream as they are. The
                // path object is not consumed and can be drawn again.
                path.ContentStream.WriteTo(contentStream.InternalStream);
                if (pen != null && brush != null)
                {
                    // The fill mode only matters when filling. A pen-only draw ignores it.
                    if (fillMode == PdfFillMode.NonZeroWinding)
                    {
                        PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                    }
                    else
                    {
                        PdfOperatorWriter.WriteEvenOddFillStroke(contentStream.InternalStream);
                    }
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else // brush != null
                {
                    if (fillMode == PdfFillMode.NonZeroWinding)
                    {
                        PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                    }
                    else
                    {
                        PdfOperatorWriter.WriteEvenOddFill(contentStream.InternalStream);
                    }
                }
            }
        }

        // Ellipse
        ///<summary>
        /// Draws an ellipse specified by a coordinate pair, a width, and a height using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height)
        {
            DrawEllipse(pen, null, x, y, width, height, 0);
        }

        ///<summary>
        /// Draws an ellipse specified by a coordinate pair, a width, and a height using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            DrawEllipse(pen, null, x, y, width, height, rotation);
        }

        ///<summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a coordinate pair, a width, and a height, using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
        {
            DrawEllipse(null, brush, x, y, width, height, 0);
        }

        ///<summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a coordinate pair, a width, and a height, using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            DrawEllipse(null, brush, x, y, width, height, rotation);
        }

        ///<summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a coordinate pair, a width, and a height, using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            DrawEllipse(pen, brush, x, y, width, height, 0);
        }

        ///<summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a coordinate pair, a width, and a height, using the specified brush and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the ellipse.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the ellipse.
        ///</param>
        ///<param name="height">
        /// The height of the ellipse.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            // Ellipses follow the same null and operator rules as rectangles.
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                PdfOperatorWriter.WriteEllipse(contentStream.InternalStream, x, y, width, height, rotation);
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        // Arc
        ///<summary>
        /// Draws an arc from the specified ellipse using the specified pen, start angle and sweep angle.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Draws an arc from the specified ellipse using the specified pen, start angle and sweep angle and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        ///<summary>
        /// Fills the interior of an arc from the specified ellipse using the specified brush, start angle and sweep angle.
        ///</summary>
        ///<param name="brush">
        /// A Brush object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Fills the interior of an arc from the specified ellipse using the specified brush, start angle and sweep angle and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// A Brush object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        ///<summary>
        /// Fills the interior of an arc from the specified ellipse using the specified brush, start angle and sweep angle and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="brush">
        /// A Brush object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Fills the interior of an arc from the specified ellipse using the specified brush, start angle and sweep angle and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="brush">
        /// A Brush object that determines the color, width, and style of the arc.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the ellipse.
        ///</param>
        ///<param name="width">
        /// The width of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="height">
        /// The height of the bounding rectangle that defines the ellipse from which the arc is drawn.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the arc.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            // The last argument to WriteArc selects the shape kind. Arc passes 0, pie passes 1
            // and chord passes 2; the rest of the code is shared.
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                // For an arc, a brush still fills whatever region the path writer produces for
                // kind 0.
                PdfOperatorWriter.WriteArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 0);
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        // Pie
        ///<summary>
        /// Draws a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            // Routes through the pen-only overload with rotation 0. That overload supplies the
            // null brush.
            DrawPie(pen, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Draws a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawPie(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        ///<summary>
        /// Fills the interior of a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            // Routes through the brush-only overload with rotation 0, mirroring the pen path.
            DrawPie(brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Fills the interior of a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawPie(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Fills the interior of a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        /// <summary>
        /// Fills the interior of a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines using the specified brush and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the pie shape.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the pie shape.
        ///</param>
        ///<param name="width">
        /// The width of the pie shape.
        ///</param>
        ///<param name="height">
        /// The height of the pie shape.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the first side of the pie shape.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to the second side of the pie shape.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                // Kind 1 means pie; everything else is shared with arc and chord.
                PdfOperatorWriter.WriteArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 1);
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        // Chord
        ///<summary>
        /// Draws a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(pen, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Draws a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawChord(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        ///<summary>
        /// Fills the interior of a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified brush.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        ///<summary>
        /// Fills the interior of a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawChord(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Fills the interior of a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified brush and draws its boundary using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(pen, brush, x, y, width, height, startAngle, sweepAngle, 0);
        }

        /// <summary>
        /// Fills the interior of a chord defined by an ellipse specified by a coordinate pair, a width, and a height and a line using the specified brush and draws its boundary using the specified pen and rotates it using the specified angle.
        ///</summary>
        ///<param name="pen">
        /// The Pen object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the chord.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the chord.
        ///</param>
        ///<param name="width">
        /// The width of the chord.
        ///</param>
        ///<param name="height">
        /// The height of the chord.
        ///</param>
        ///<param name="startAngle">
        /// Angle in degrees measured clockwise from the x-axis to the starting point of the chord.
        ///</param>
        ///<param name="sweepAngle">
        /// Angle in degrees measured clockwise from the startAngle parameter to ending point of the chord.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
                // Kind 2 means chord; everything else is shared with arc and pie.
                PdfOperatorWriter.WriteArc(contentStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 2);
                if (pen != null && brush != null)
                {
                    PdfOperatorWriter.WriteFillStroke(contentStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
                }
                else
                {
                    PdfOperatorWriter.WriteFill(contentStream.InternalStream);
                }
            }
        }

        // Bezier
        ///<summary>
        /// Draws a Bezier spline defined by four points using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the Bezier spline.
        ///</param>
        ///<param name="pt1">
        /// The first point that defines the Bezier spline as a PdfPoint.
        ///</param>
        ///<param name="pt2">
        /// The second point that defines the Bezier spline as a PdfPoint.
        ///</param>
        ///<param name="pt3">
        /// The third point that defines the Bezier spline as a PdfPoint.
        ///</param>
        ///<param name="pt4">
        /// The fourth point that defines the Bezier spline as a PdfPoint.
        ///</param>
        public void DrawBezier(PdfPen pen, PdfPoint pt1, PdfPoint pt2, PdfPoint pt3, PdfPoint pt4)
        {
            DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
        }

        ///<summary>
        /// Draws a Bezier spline defined by four points using the specified pen.
        ///</summary>
        ///<param name="pen">
        /// A Pen object that determines the color, width, and style of the Bezier spline.
        ///</param>
        ///<param name="x1">
        /// The x-coordinate of the first point.
        ///</param>
        ///<param name="y1">
        /// The y-coordinate of the first point.
        ///</param>
        ///<param name="x2">
        /// The x-coordinate of the second point.
        ///</param>
        ///<param name="y2">
        /// The y-coordinate of the second point.
        ///</param>
        ///<param name="x3">
        /// The x-coordinate of the third point.
        ///</param>
        ///<param name="y3">
        /// The y-coordinate of the third point.
        ///</param>
        ///<param name="x4">
        /// The x-coordinate of the fourth point.
        ///</param>
        ///<param name="y4">
        /// The y-coordinate of the fourth point.
        ///</param>
        public void DrawBezier(PdfPen pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            // Bezier curves are stroke-only. A null pen writes nothing.
            if (pen != null)
            {
                CurrentState.WriteChanges(contentStream.InternalStream, pen, graphicsContainer);
                PdfOperatorWriter.WriteBezierCurve(contentStream.InternalStream, x1, y1, x2, y2, x3, y3, x4, y4);
                PdfOperatorWriter.WriteStroke(contentStream.InternalStream);
            }
        }

        // Image
        ///<summary>
        /// Draws an image using the specified dimensions.
        ///</summary>
        ///<param name="image">
        /// The PdfImage object to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="width">
        /// The width of the drawn image.
        ///</param>
        ///<param name="height">
        /// The height of the drawn image.
        /// </param>
        ///<returns>
        /// Image width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Image is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Image width and image height parameter are both zero.
        ///</exception>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            return DrawImage(image, x, y, width, height, 0);
        }

        ///<summary>
        /// Draws an image using the specified dimensions and rotates it using the specified angle.
        ///</summary>
        ///<param name="image">
        /// The PdfImage object to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="width">
        /// The width of the drawn image.
        ///</param>
        ///<param name="height">
        /// The height of the drawn image.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        /// </param>
        ///<returns>
        /// Image width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Image is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Image width and image height parameter are both zero.
        ///</exception>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
        {
            return DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        ///<summary>
        /// Draws an image using the specified dimensions and rotates it using the specified angle. The image will be flipped according to the specified flip direction.
        ///</summary>
        ///<param name="image">
        /// The PdfImage object to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn image.
        ///</param>
        ///<param name="width">
        /// The width of the drawn image.
        ///</param>
        ///<param name="height">
        /// The height of the drawn image.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        ///<param name="flipDirection">
        /// Image flip direction.
        /// </param>
        ///<returns>
        /// Image width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Image is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Image width and image height parameter are both zero.
        ///</exception>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            // Size rules: both zero throws. Both negative fits the image inside the absolute box
            // while keeping the aspect ratio. One value at or below zero is derived from the
            // other. Both positive stretch the image as given. The returned size is the size
            // actually used.
            if (image == null)
            {
                throw new ArgumentNullException("image", "image cannot be null");
            }
            if (width == 0 && height == 0)
            {
                throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");
            }
            PdfSize size = new PdfSize(width, height);
            // Aspect ratio of the source image as a quotient of its two integer dimensions, cast
            // to double so the division is not truncated. A zero denominator gives infinity or NaN
            // rather than throwing.
            double aspectRatio = (double)image.OrientedWidth / (double)image.OrientedHeight;

            // Fit example: for an image with ratio 2 (200 by 100) and a box of -300 by -100,
            // widthFromHeight is 300 / 2 = 150. That exceeds 100, so the width becomes 100 * 2 =
            // 200, and the result is 200 by 100.
            if (width < 0 && height < 0) // fit
            {
                width = -width;
                height = -height;
                size.Width = width;
                size.Height = height;
                // Despite its name, widthFromHeight is the height implied by the width.
                double widthFromHeight = width / aspectRatio;
                if (widthFromHeight > height)
                {
                    width = height * aspectRatio;
                    size.Width = width;
                }
                else
                {
                    height = widthFromHeight;
                    size.Height = height;
                }
            }
            else if (height <= 0) // keep aspect ratio
            {
                height = width / aspectRatio;
                size.Height = height;
            }
            else if (width <= 0) // keep aspect ratio
            {
                width = height * aspectRatio;
                size.Width = width;
            }
            // Only images in this state are placed directly as a resource. Any other image is
            // wrapped in a form XObject and drawn through DrawFormXObject with the already
            // resolved size.
            if (image.ImageType == ImageOrientation.TopLeft)
            {
                string imageResourceName = graphicsContainer.RegisterXObject(image.ImageStream);
                // Each flip flag becomes a -1 multiplier for its axis. The two flags are
                // independent, so both may be set together.
                int vertFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
                int horizFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;
                // The width and height are passed twice: once as the placement box and once as the
                // scale. An image is drawn at unit size, so its scale equals the target size. Form
                // XObjects instead divide by their own size.
                PdfOperatorWriter.WriteImage(contentStream.InternalStream, imageResourceName, x, y, width, height, rotation, width, height, vertFlip, horizFlip);
            }
            else
            {
                var formXObject = new PdfFormXObject(image);
                DrawFormXObject(formXObject, x, y, width, height, rotation, flipDirection);
            }

            return size;
        }

        // Stencil mark
        ///<summary>
        /// Draws the specified stencil mask using the specified brush.
        ///</summary>
        ///<param name="stencilMask">
        /// The PdfStencilMask object to display.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color and style of the drawn stencil mask.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="width">
        /// The width of the drawn stencil mask.
        ///</param>
        ///<param name="height">
        /// The height of the stencil mask.
        /// </param>
        ///<returns>
        /// Stencil mask width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Stencil mask or brush is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Stencil mask width and stencil mask height parameter are both zero.
        ///</exception>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height)
        {
            return DrawStencilMask(stencilMask, brush, x, y, width, height, 0);
        }

        ///<summary>
        /// Draws the specified stencil mask using the specified brush and rotates it using the specified angle.
        ///</summary>
        ///<param name="stencilMask">
        /// The PdfStencilMask object to display.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color and style of the drawn stencil mask.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="width">
        /// The width of the drawn stencil mask.
        ///</param>
        ///<param name="height">
        /// The height of the stencil mask.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        /// </param>
        ///<returns>
        /// Stencil mask width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Stencil mask or brush is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Stencil mask width and stencil mask height parameter are both zero.
        ///</exception>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            return DrawStencilMask(stencilMask, brush, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        ///<summary>
        /// Draws the specified stencil mask using the specified brush and rotates it using the specified angle. The stencil mask will be flipped according to the specified flip direction.
        ///</summary>
        ///<param name="stencilMask">
        /// The PdfStencilMask object to display.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color and style of the drawn stencil mask.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn stencil mask.
        ///</param>
        ///<param name="width">
        /// The width of the drawn stencil mask.
        ///</param>
        ///<param name="height">
        /// The height of the stencil mask.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        ///</param>
        ///<param name="flipDirection">
        /// Stencil Mask flip direction.
        /// </param>
        ///<returns>
        /// Stencil mask width and height as PdfSize.
        ///</returns>
        ///<exception cref="System.ArgumentNullException">
        /// Stencil mask or brush is null.
        ///</exception>
        ///<exception cref="System.ArgumentOutOfRangeException">
        /// Stencil mask width and stencil mask height parameter are both zero.
        ///</exception>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (stencilMask == null)
            {
                throw new ArgumentNullException("stencilMask", "stencilMask cannot be null");
            }
            // A brush whose Color is null is rejected like a null brush, because a stencil mask
            // takes all its colour from the brush.
            if (brush == null || brush.Color == null)
            {
                throw new ArgumentNullException("brush", "brush cannot be null");
            }
            if (width == 0 && height == 0)
            {
                throw new ArgumentOutOfRangeException("Stencil mask width and stencil mask heigt cannot be both zero");
            }

            // The mask is registered as a resource before the size checks that follow, so its
            // pixel dimensions can be read from the stream dictionary.
            Core.Cos.PdfCosStream streamBase = stencilMask.ToCosObject() as PdfCosStream;
            string stencilMaskResourceName = graphicsContainer.RegisterXObject(streamBase);
            // A missing /Width or /Height reads as 0. A zero height makes the aspect ratio
            // infinite or NaN, which then flows into the derived size.
            double imageWidth = streamBase.GetEntryAsNumber("/Width", 0);
            double imageHeight = streamBase.GetEntryAsNumber("/Height", 0);

            PdfSize size = new PdfSize(width, height);
            double aspectRatio = imageWidth / imageHeight;
            // Same fit and keep-aspect rules as DrawImage, but the ratio comes from the mask's own
            // dictionary.
            if (width < 0 && height < 0) // fit
            {
                width = -width;
                height = -height;
                size.Width = width;
                size.Height = height;
                double widthFromHeight = width / aspectRatio;
                if (widthFromHeight > height)
                {
                    width = height * aspectRatio;
                    size.Width = width;
                }
                else
                {
                    height = widthFromHeight;
                    size.Height = height;
                }
            }
            else if (height <= 0) // keep aspect ratio
            {
                height = width / aspectRatio;
                size.Height = height;
            }
            else if (width <= 0) // keep aspect ratio
            {
                width = height * aspectRatio;
                size.Width = width;
            }
            int vertFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int horizFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

            // The brush colour must be set before the mask is placed, because the mask paints in
            // the current fill colour.
            CurrentState.WriteChanges(contentStream.InternalStream, brush, graphicsContainer);
            PdfOperatorWriter.WriteImage(contentStream.InternalStream, stencilMaskResourceName, x, y, width, height, rotation, width, height, vertFlip, horizFlip);

            return size;
        }

        // Text
        ///<summary>
        /// Draws the specified text string at the specified location using the specified brush and font.
        ///</summary>
        ///<param name="s">
        /// String to draw.
        ///</param>
        ///<param name="font">
        /// PdfFont that defines the text format.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the text.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn text string.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn text string.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// String is null.
        ///</exception>
        public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
        {
            // This overload gives no width, so the layout width stays at its default and
            // DrawString draws the text unbounded from this point.
            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
            slo.X = x;
            slo.Y = y;
            DrawString(s, sao, slo);
        }

        ///<summary>
        /// Draws the specified text string at the specified location using the specified brush and font.
        ///</summary>
        ///<param name="s">
        /// String to draw.
        ///</param>
        ///<param name="font">
        /// PdfFont that defines the text format.
        ///</param>
        ///<param name="brush">
        /// The Brush object that determines the color, width, and style of the text.
        ///</param>
        ///<param name="rectangle">
        /// Rectangular area that determines the origin and size of the drawn text.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// String is null.
        ///</exception>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle)
        {
            // The rectangle's top-left becomes the layout origin, and its width makes the text
            // wrap, unless the width is not positive.
            if (rectangle == null)
            {
                throw new ArgumentNullException("rectangle");
            }
            var sao = new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
            slo.X = rectangle.Left;
            slo.Y = rectangle.Top;
            slo.Width = rectangle.Width;
            slo.Height = rectangle.Height;
            DrawString(s, sao, slo);
        }

        ///<summary>
        /// Draws the specified text string at the specified location using the specified string appearance options and string layout options.
        ///</summary>
        ///<param name="s">
        /// String to draw.
        ///</param>
        ///<param name="stringAppearanceOptions">
        /// PdfStringAppearanceOptions that defines the string formatting and appearance.
        ///</param>
        ///<param name="stringLayoutOptions">
        /// PdfStringLayoutOptions that defines the string layout.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// String, stringAppearanceOptions or stringLayoutOptions is null.
        ///</exception>
        public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            if (stringAppearanceOptions == null)
            {
                throw new ArgumentNullException("stringAppearanceOptions");
            }
            if (stringLayoutOptions == null)
            {
                throw new ArgumentNullException("stringlayoutOptions");
            }
            // A width of zero or less selects single-line drawing, where alignment is applied
            // around the point. A positive width selects wrapped drawing inside the box.
            if (stringLayoutOptions.Width <= 0)
            {
                DrawUnboundedString(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen, stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y, stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign, stringLayoutOptions.VerticalAlign);
            }
            else
            {
                DrawBoundedString(s, stringAppearanceOptions, stringLayoutOptions);
            }
        }

        private void DrawUnboundedString(string text, PdfFont font, PdfPen textPen, PdfBrush textBrush, double x, double y, double rotation, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign)
        {
            // A missing font or empty text draws nothing and throws nothing. Decoration lines are
            // skipped too.
            if (font == null || text == null || text == "")
            {
                return;
            }

            // Makes sure the container has a /Resources dictionary with a /Font sub-dictionary
            // before the font is registered. A non-dictionary value under either key is replaced.
            var resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }
            var fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // Colours are written only when one of them is given. Otherwise the text uses whatever
            // colour is already current.
            if (textPen != null || textBrush != null)
            {
                CurrentState.WriteChanges(this.contentStream.InternalStream, textPen, graphicsContainer);
                CurrentState.WriteChanges(this.contentStream.InternalStream, textBrush, graphicsContainer);
            }
            // Registering the font yields the resource name the text operators refer to.
            var fontName = graphicsContainer.RegisterFont(font);

            var trueTypeFont = font as PdfTrueTypeFont;
            if (trueTypeFont != null)
            {
                // For TrueType fonts, linked data stored under this key is attached before the
                // used characters are recorded. The recorded characters decide what the font must
                // include when written.
                var pdfTrueTypeFontDictionary = font.CosDictionary["/XFPDF:P"] as PdfCosTaggedNull;
                if (pdfTrueTypeFontDictionary != null)
                {
                    trueTypeFont.FontProgram = pdfTrueTypeFontDictionary.Tag as TrueTypeFontProgram;
                }
                // Records the characters of this text on the font.
                trueTypeFont.AddTextToSubset(text);
            }
            int textRenderingMode = (int)font.TextRenderingMode;
            // A rendering mode of -1 means it is derived from which of pen and brush are present.
            if (textRenderingMode == -1)
            {
                textRenderingMode = TextLayoutHelper.GetTextRenderingMode(textPen, textBrush);
            }
            var encodedString = font.EncodeStringWithDelimiters(text);
            // Shifts x and y by reference according to the alignment and rotation. The decoration
            // code below therefore measures from the shifted origin.
            TextLayoutHelper.AlignOrigin(text, font, horizontalAlign, verticalAlign, ref x, ref y, rotation);

            PdfOperatorWriter.WriteText(this.contentStream.InternalStream, encodedString, fontName, font.Size, textRenderingMode, x, y, rotation);

            if (font.Underline || font.Strikethrough)
            {
                // Decoration thickness comes from the widths of "i" and "m". Equal widths take a
                // tenth of the width, otherwise a third. For "i" at 3 and "m" at 9, the thickness
                // is 1 and the pen width is 0.75.
                var lowercaseHeight = font.GetTextWidth("i");
                var uppercaseHeight = font.GetTextWidth("m");
                double thickness = lowercaseHeight == uppercaseHeight ? lowercaseHeight / 10 : lowercaseHeight / 3;

                // The pen takes its colour from the brush, or from the text pen when no brush is
                // given.
                PdfPen pen = new PdfPen(textBrush != null ? textBrush.Color : textPen.Color, thickness * 0.75);

                if (font.Underline)
                {
                    double x1 = x;
                    // The underline sits one thickness below the baseline point in the unrotated
                    // frame. Both ends are then rotated about (x, y) to follow the text.
                    double y1 = y + thickness;
                    double x2 = x1 + font.GetTextWidth(text);
                    double y2 = y + thickness;
                    PdfOperatorWriter.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
                    PdfOperatorWriter.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);

                    DrawLine(pen, x1, y1, x2, y2);
                }

                if (font.Strikethrough)
                {
                    double x1 = x;
                    double x2 = x1 + font.GetTextWidth(text);
                    double y1 = y;
                    double y2 = y;
                    // A StrikethroughOffset of zero means none was set. The line then goes near
                    // half of CapHeight above the baseline, adjusted by the thickness.
                    if (font.StrikethroughOffset == 0d)
                    {
                        y1 -= font.CapHeight / 2 - thickness;
                        y2 -= font.CapHeight / 2 - thickness;
                    }
                    else
                    {
                        y1 -= font.StrikethroughOffset;
                        y2 -= font.StrikethroughOffset;
                    }

                    PdfOperatorWriter.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
                    PdfOperatorWriter.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);

                    // DrawLine writes the pen's settings and strokes, so decorations follow the
                    // text operators in the stream and are drawn over the text.
                    DrawLine(pen, x1, y1, x2, y2);
                }
            }
        }

        private void DrawBoundedString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
        {
            var resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }
            var fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // Unlike the unbounded path, a tool counts here only if it also has a non-null Color.
            if ((appearance.Pen != null && appearance.Pen.Color != null) || (appearance.Brush != null && appearance.Brush.Color != null))
            {
                CurrentState.WriteChanges(this.contentStream.InternalStream, appearance.Pen, graphicsContainer);
                CurrentState.WriteChanges(this.contentStream.InternalStream, appearance.Brush, graphicsContainer);
            }
            var fontName = graphicsContainer.RegisterFont(appearance.Font);

            var trueTypeFont = appearance.Font as PdfTrueTypeFont;
            if (trueTypeFont != null)
            {
                var pdfTrueTypeFontDictionary = appearance.Font.CosDictionary["/XFPDF:P"] as PdfCosTaggedNull;
                if (pdfTrueTypeFontDictionary != null)
                {
                    trueTypeFont.FontProgram = pdfTrueTypeFontDictionary.Tag as TrueTypeFontProgram;
                }
                trueTypeFont.AddTextToSubset(text);
            }
            int textRenderingMode = (int)appearance.Font.TextRenderingMode;
            if (textRenderingMode == -1)
            {
                textRenderingMode = TextLayoutHelper.GetTextRenderingMode(appearance.Pen, appearance.Brush);
            }

            // Splits the text into lines that fit the layout. The second call may trim or adjust
            // the lines, and it returns the block height through width.
            var lines = TextLayoutHelper.SplitLines(text, appearance.Font, layout);
            double width = 0;
            lines = TextLayoutHelper.ClipLines(lines, appearance, layout, out width);

            if (lines.Count > 0)
            {
                double x0 = layout.X;
                double y0 = layout.Y;

                var decorationLines = new List<double>();
                double x = layout.X;
                double y = layout.Y;
                // Moves the starting point by the block height in the rotated frame before the
                // text object begins.
                TextLayoutHelper.ApplyRotatedOffset(ref x, ref y, 0d, width, layout.Rotation);
                double lastLineWidth = 0;
                double lastLineLeading = 0;
                // currentLeading tracks each line's vertical position relative to y0, starting
                // from the block height. It is stored per line for the decorations.
                double currentLeading = width;
                PdfOperatorWriter.WriteBeginText(this.contentStream.InternalStream, textRenderingMode, x, y, layout.Rotation);
                PdfOperatorWriter.WriteFont(this.contentStream.InternalStream, fontName, appearance.Font.Size);
                for (int counter = 0; counter < lines.Count; counter++)
                {
                    // The separator is detected before trimming. Justification is skipped for the
                    // last line of a paragraph so that it is not stretched.
                    bool endsWithParagraphSeparator = lines[counter].EndsWith("\r") || lines[counter].EndsWith("\n");

                    string s = lines[counter].TrimEnd('\r', '\n', ' ');

                    double lineOffset = 0;

                    double w = appearance.Font.GetTextWidth(s);

                    if (layout.HorizontalAlign == PdfStringHorizontalAlign.Left)
                    {
                        lineOffset = 0;
                    }
                    if (layout.HorizontalAlign == PdfStringHorizontalAlign.Center)
                    {
                        // Centring example: a 200 wide box and a 120 wide line give an offset of
                        // 40.
                        lineOffset = (layout.Width - w) / 2;
                    }
                    if (layout.HorizontalAlign == PdfStringHorizontalAlign.Right)
                    {
                        lineOffset = (layout.Width - w);
                    }
                    //Td
                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, (lineOffset - lastLineWidth), lastLineLeading);
                    byte[] cos = null;
                    // Only inner lines of a paragraph are spread to the full width, and never the
                    // final line. Their decoration width is still the unjustified width w.
                    if (layout.HorizontalAlign == PdfStringHorizontalAlign.Justified && (!endsWithParagraphSeparator) && (counter != lines.Count - 1))
                    {
                        cos = appearance.Font.EncodeJustifiedString(s, layout.Width);
                    }
                    else
                    {
                        cos = appearance.Font.EncodeStringWithDelimiters(s);
                    }
                    //Tj
                    PdfOperatorWriter.WriteShowTextArray(this.contentStream.InternalStream, cos);
                    // Each line stores three values in order: x start, y, and width. The loop
                    // below walks them in steps of 3.
                    decorationLines.Add(x0 + lineOffset);
                    decorationLines.Add(y0 + currentLeading);
                    decorationLines.Add(w);

                    // The next move is down by the font's line height plus the spacing adjustment,
                    // stored as a negative value.
                    lastLineLeading = -(appearance.Font.LineSpacing + layout.LineSpacingAdjustment);
                    lastLineWidth = lineOffset;

                    currentLeading -= lastLineLeading;
                }
                //ET
                PdfOperatorWriter.WriteEndText(this.contentStream.InternalStream);

                if (appearance.Font.Underline || appearance.Font.Strikethrough)
                {
                    double h = appearance.Font.GetTextWidth("i");
                    double H = appearance.Font.GetTextWidth("m");
                    // Same thickness rule as the unbounded path, but here the pen width is the
                    // full m without the 0.75 factor.
                    double m = h == H ? h / 10 : h / 3;

                    // Takes its colour from the brush, or from the pen when no brush is given.
                    PdfPen pen = new PdfPen(appearance.Brush != null ? appearance.Brush.Color : appearance.Pen.Color, m);

                    for (int counter = 0; counter < decorationLines.Count; counter += 3)
                    {
                        if (appearance.Font.Underline)
                        {
                            double x1 = decorationLines[counter];
                            double y1 = decorationLines[counter + 1] + m;
                            double x2 = x1 + decorationLines[counter + 2];
                            double y2 = decorationLines[counter + 1] + m;
                            PdfOperatorWriter.RotatePoint(x0, y0, x1, y1, layout.Rotation, out x1, out y1);
                            PdfOperatorWriter.RotatePoint(x0, y0, x2, y2, layout.Rotation, out x2, out y2);

                            DrawLine(pen, x1, y1, x2, y2);
                        }

                        if (appearance.Font.Strikethrough)
                        {
                            double x1 = decorationLines[counter];
                            // Bounded strikethrough always uses half of CapHeight and ignores
                            // StrikethroughOffset, unlike the unbounded path.
                            double y1 = decorationLines[counter + 1] - appearance.Font.CapHeight / 2;
                            double x2 = x1 + decorationLines[counter + 2];
                            double y2 = decorationLines[counter + 1] - appearance.Font.CapHeight / 2;
                            PdfOperatorWriter.RotatePoint(x0, y0, x1, y1, layout.Rotation, out x1, out y1);
                            PdfOperatorWriter.RotatePoint(x0, y0, x2, y2, layout.Rotation, out x2, out y2);

                            DrawLine(pen, x1, y1, x2, y2);
                        }
                    }
                }
            }
        }

        // Formatted text
        ///<summary>
        /// Draws the formatted text content at the specified location.
        ///</summary>
        ///<param name="formattedContent">
        /// The formatted content to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn formatted content.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// formattedContent is null.
        ///</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y)
        {
            DrawFormattedContent(formattedContent, x, y, 0);
        }

        ///<summary>
        /// Draws the formatted text content at the specified location with specified rotation.
        ///</summary>
        ///<param name="formattedContent">
        /// The formatted content to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// formattedContent is null.
        ///</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double rotation)
        {
            // The rotation-only overload passes a zero width and height. A zero height then
            // becomes the large default bound below.
            DrawFormattedContent(formattedContent, x, y, 0, 0, rotation);
        }

        ///<summary>
        /// Draws the formatted text content at the specified location with specified bounds.
        ///</summary>
        ///<param name="formattedContent">
        /// The formatted content to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="width">
        /// The width of the drawn formatted content.
        ///</param>
        ///<param name="height">
        /// The height of the drawn formatted content.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// formattedContent is null.
        ///</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height)
        {
            DrawFormattedContent(formattedContent, x, y, width, height, 0);
        }

        ///<summary>
        /// Draws the formatted text content at the specified location with specified bounds and rotation.
        ///</summary>
        ///<param name="formattedContent">
        /// The formatted content to display.
        ///</param>
        ///<param name="x">
        /// The x-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="y">
        /// The y-coordinate of the upper-left corner of the drawn formatted content.
        ///</param>
        ///<param name="width">
        /// The width of the drawn formatted content.
        ///</param>
        ///<param name="height">
        /// The height of the drawn formatted content.
        ///</param>
        ///<param name="rotation">
        /// Rotation angle in degrees.
        /// </param>
        ///<exception cref="System.ArgumentNullException">
        /// formattedContent is null.
        ///</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation)
        {
            if (formattedContent == null)
            {
                throw new ArgumentNullException("formattedContent");
            }
            // Negative sizes are rejected here. A zero width is allowed and passed on to layout.
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }
            // A zero height means no height limit. It is replaced by a very large value, so every
            // laid-out line fits.
            if (height == 0)
            {
                height = 9999999;
            }

            DrawFormattedContentCore(formattedContent, x, y, width, height, rotation);
        }

        private void DrawFormattedContentCore(PdfFormattedContent content, double x, double y, double width, double height, double rotation)
        {
            // Lays out the content for the width. A non-positive total height means nothing to
            // draw, and nothing is written to the stream or the stack.
            PdfFormattedLineCollection info = content.BuildWrappedLines(width);

            double totalHeight = info.Height;
            if (totalHeight <= 0)
            {
                return;
            }

            double firstLeading = info[0].Ascent;

            var resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }
            var fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // The pushed state must be popped after the matching restore below. This keeps the
            // stack and the stream's save/restore nesting in step.
            PdfGraphicsState state = new PdfGraphicsState(CurrentState);
            graphicsStates.Push(state);

            //q
            PdfOperatorWriter.WriteSaveState(this.contentStream.InternalStream);

            // The placement is written as one matrix: translate to (x, y), then rotate. Everything
            // below is drawn in this local frame.
            PdfMatrix matrix = new PdfMatrix(1, 0, 0, 1, x, y);
            matrix.Rotate(rotation);
            PdfOperatorWriter.WriteConcatMatrix(this.contentStream.InternalStream, matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);

            //transform
            PdfOperatorWriter.WriteConcatMatrix(this.contentStream.InternalStream, 1, 0, 0, 1, 0, firstLeading);

            // Counts how many laid-out lines fit in the height. Every pass below draws only that
            // many.
            int numberOfBlocks = content.CountFittingLines(height);

            //draw backgrounds
            DrawParagraphBackgrounds(info, numberOfBlocks, width);

            //draw all texts
            DrawBlockBackgrounds(info, numberOfBlocks);

            //draw text adornments
            DrawTexts(info, numberOfBlocks, content.WrapWidth);

            //draw underlines and strikethroughs
            DrawDecorations(info, numberOfBlocks);

            //Q
            PdfOperatorWriter.WriteRestoreState(this.contentStream.InternalStream);

            // The stack is popped only after the restore operator, matching the save at the start.
            graphicsStates.Pop();

            //draw hyperlinks
            AddHyperlinks(info, x, y + firstLeading, numberOfBlocks, content.WrapWidth);
        }

        /// <summary>
        /// Fills one rectangle per paragraph. Heights are summed from spacing and line advances,
        /// and a rectangle spans from the end of the previous paragraph (maxHeight) to the current
        /// position.
        /// </summary>
        private void DrawParagraphBackgrounds(PdfFormattedLineCollection lines, int lineCount, double width)
        {
            double maxHeight = 0;
            double currentHeight = 0;
            double firstLeading = 0;
            for (int counter = 0; counter < lineCount; counter++)
            {
                if (lines[counter].IsFirstLine)
                {
                    currentHeight += lines[counter].Paragraph.SpacingBefore;
                    // Only the first line of the whole content records its leading. A later
                    // paragraph start resets it to 0, because the initial transform already covers
                    // line 0.
                    firstLeading = counter == 0 ? lines[counter].Height : 0;
                }

                if (lines[counter].IsLastLine)
                {
                    currentHeight += lines[counter].Paragraph.SpacingAfter;

                    if (lines[counter].Paragraph.BackgroundColor != null && lines[counter].Paragraph.BackgroundColor.Color != null)
                    {
                        CurrentState.WriteChanges(this.contentStream.InternalStream, lines[counter].Paragraph.BackgroundColor, graphicsContainer);
                        // The rectangle height is negative so that it extends back over the
                        // paragraph's lines. Example: with maxHeight 0, currentHeight 50 and
                        // firstLeading 12, the height is -(50 - 0 + 12) = -62.
                        PdfOperatorWriter.WriteRectangle(this.contentStream.InternalStream, 0, currentHeight - lines[counter].Paragraph.BackgroundBaselineOffset, width, -(currentHeight - maxHeight + firstLeading), 0);
                        PdfOperatorWriter.WriteFill(this.contentStream.InternalStream);
                    }

                    maxHeight = currentHeight;
                }

                // A paragraph's last line always advances by its natural height, whatever the
                // spacing mode.
                if (lines[counter].IsLastLine)
                {
                    currentHeight += lines[counter].Height;
                    continue;
                }
                // Any other spacing mode adds nothing to the height.
                switch (lines[counter].Paragraph.LineSpacingMode)
                {
                    case PdfFormattedParagraphLineSpacing.Single:
                        {
                            currentHeight += lines[counter].Height;
                            break;
                        }
                    case PdfFormattedParagraphLineSpacing.Exact:
                        {
                            currentHeight += lines[counter].Paragraph.LineSpacing;
                            break;
                        }
                    case PdfFormattedParagraphLineSpacing.Leading:
                        currentHeight += lines[counter].Height + lines[counter].Paragraph.LineSpacing;
                        break;
                    case PdfFormattedParagraphLineSpacing.Multiple:
                        {
                            currentHeight += lines[counter].Height * lines[counter].Paragraph.LineSpacing;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Walks lines and blocks with the same advance rules as DrawTexts, so each background
        /// lines up with its text. Any change to spacing or width rules must be made in all four
        /// walkers.
        /// </summary>
        private void DrawBlockBackgrounds(PdfFormattedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock block = null;
            PdfFormattedBlockCollection blocks = null;
            double x = 0;
            double firstLeading = 0;
            int j = 0;
            for (int i = 0; i < lineCount; i++)
            {
                blocks = lines[i].Blocks;
                x = lines[i].Left;
                if (lines[i].IsFirstLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingBefore;
                }
                for (j = 0; j < blocks.Count; j++)
                {
                    block = (PdfFormattedTextBlock)blocks[j];
                    // Justified widths apply only to lines that are neither paragraph ends nor
                    // excluded by EndsWithLineBreak. This condition must match DrawTexts exactly.
                    double blockWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && (!lines[i].IsLastLine) && (!lines[i].EndsWithLineBreak) ? block.LayoutWidth : block.NaturalWidth;
                    double ascenderWidth = Math.Max(block.SuperscriptWidth, block.SubscriptWidth);
                    // The wider of the superscript and subscript runs is held back from the block
                    // width and added after them.
                    blockWidth -= ascenderWidth;

                    if (block.BackgroundColor != null && block.BackgroundColor.Color != null)
                    {
                        CurrentState.WriteChanges(this.contentStream.InternalStream, block.BackgroundColor, graphicsContainer);
                        PdfOperatorWriter.WriteRectangle(this.contentStream.InternalStream, x, firstLeading - block.BackgroundBaselineOffset, blockWidth, -lines[i].Height, 0);
                        PdfOperatorWriter.WriteFill(this.contentStream.InternalStream);
                    }

                    x += blockWidth;

                    //draw formatted text blocks format through text background
                    for (int l = 0; l < 2; l++)
                    {
                        double offset = 0;
                        List<PdfFormattedTextBlock> data = null;
                        if (l == 0)
                        {
                            data = block.Superscript;
                            offset = block.SuperscriptOffset;
                        }
                        else
                        {
                            data = block.Subscript;
                            offset = block.SubscriptOffset;
                        }

                        // Super and subscript items start where the main block ends and stack
                        // horizontally. The two passes both restart from the same x.
                        double componentwidth = x;
                        for (int k = 0; k < data.Count; k++)
                        {
                            var item = data[k];
                            double itemWidth = item.NaturalWidth;
                            if (item.BackgroundColor != null && item.BackgroundColor.Color != null)
                            {
                                CurrentState.WriteChanges(this.contentStream.InternalStream, item.BackgroundColor, graphicsContainer);
                                PdfOperatorWriter.WriteRectangle(this.contentStream.InternalStream, componentwidth, -offset + firstLeading, itemWidth, -item.Ascent, 0);
                                PdfOperatorWriter.WriteFill(this.contentStream.InternalStream);
                            }
                            componentwidth += itemWidth;
                        }
                    }

                    x += ascenderWidth;
                }
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            {
                                firstLeading += lines[i].Height;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Exact:
                            {
                                firstLeading += lines[i].Paragraph.LineSpacing;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Leading:
                            firstLeading += lines[i].Height + lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            {
                                firstLeading += lines[i].Height * lines[i].Paragraph.LineSpacing;
                                break;
                            }
                    }
                }
                // Spacing after a paragraph is added after the line's own advance, the reverse of
                // the order used in DrawParagraphBackgrounds.
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingAfter;
                }
            }
        }

        /// <summary>
        /// Writes every line as one text object. Positions are relative moves, so the x reached
        /// must be undone with -x at each line change.
        /// </summary>
        private void DrawTexts(PdfFormattedLineCollection lines, int lineCount, double width)
        {
            PdfFormattedTextBlock block = null;
            string value = "";
            PdfFormattedBlockCollection blocks = null;
            double x = 0;
            int j = 0;

            // The text object starts in mode 2. Each block then sets its own mode.
            int textRenderingMode = 2;
            PdfOperatorWriter.WriteBeginText(this.contentStream.InternalStream, 2, 0, 0, 0);

            for (int i = 0; i < lineCount; i++)
            {
                if (lines[i].IsFirstLine)
                {
                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, 0, -lines[i].Paragraph.SpacingBefore);
                }

                blocks = lines[i].Blocks;
                x = lines[i].Left;

                if (x != 0)
                {
                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, x, 0);
                }

                for (j = 0; j < blocks.Count; j++)
                {
                    block = (PdfFormattedTextBlock)blocks[j];

                    value = block.Text;

                    // Trailing spaces are dropped only on the last block of a line, so they
                    // neither add width nor get stretched by justification.
                    if (j == blocks.Count - 1)
                    {
                        value = value.TrimEnd(' ');
                    }
                    if (block.TextColor != null && block.TextColor.Color != null)
                    {
                        CurrentState.WriteChanges(this.contentStream.InternalStream, block.TextColor, graphicsContainer);
                    }
                    textRenderingMode = (int)block.Font.TextRenderingMode;
                    if (textRenderingMode == -1)
                    {
                        textRenderingMode = TextLayoutHelper.GetTextRenderingMode(null, block.TextColor);
                    }
                    PdfOperatorWriter.WriteTextRenderingMode(this.contentStream.InternalStream, textRenderingMode);
                    var fontName = graphicsContainer.RegisterFont(block.Font);

                    var trueTypeFont = block.Font as PdfTrueTypeFont;
                    if (trueTypeFont != null)
                    {
                        var pdfTrueTypeFontDictionary = block.Font.CosDictionary["/XFPDF:P"] as PdfCosTaggedNull;
                        if (pdfTrueTypeFontDictionary != null)
                        {
                            trueTypeFont.FontProgram = pdfTrueTypeFontDictionary.Tag as TrueTypeFontProgram;
                        }
                        trueTypeFont.AddTextToSubset(value);
                    }

                    PdfOperatorWriter.WriteFont(this.contentStream.InternalStream, fontName, block.Font.Size);
                    byte[] cos = null;
                    double blockWidth = 0;
                    double ascenderWidth = Math.Max(block.SubscriptWidth, block.SuperscriptWidth);
                    if (lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && (!lines[i].IsLastLine) && (!lines[i].EndsWithLineBreak))
                    {
                        blockWidth = block.LayoutWidth;
                        cos = block.Font.EncodeJustifiedString(value, blockWidth);
                    }
                    else
                    {
                        blockWidth = block.NaturalWidth;
                        cos = block.Font.EncodeStringWithDelimiters(value);
                    }
                    blockWidth -= ascenderWidth;
                    // For this block type, the gap to the right edge is filled with repeats of its
                    // character. For a width of 500, x of 100, blockWidth of 50 and a character 6
                    // wide: the gap is 350, the count is 58, a move of 2 is made first, and 348
                    // worth of characters are drawn.
                    var componentBlock = block as PdfFormattedLeaderBlock;
                    if (componentBlock != null)
                    {
                        var spaceWidth = width - x - blockWidth;
                        if (componentBlock.LeaderCharacter != 0)
                        {
                            var componentBlockWidth = block.Font.GetTextWidth(componentBlock.LeaderCharacter.ToString());
                            // A zero character width would make this division infinite. The
                            // integer cast then gives an undefined count.
                            var countOfComponentBlock = (int)(spaceWidth / componentBlockWidth);
                            if (countOfComponentBlock > 0)
                            {
                                PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, spaceWidth - countOfComponentBlock * componentBlockWidth, 0);
                                string componentString = "".PadLeft(countOfComponentBlock, componentBlock.LeaderCharacter);
                                var componentCos = componentBlock.Font.EncodeStringWithDelimiters(componentString);
                                PdfOperatorWriter.WriteShowTextArray(this.contentStream.InternalStream, componentCos);
                                spaceWidth = countOfComponentBlock * componentBlockWidth;
                            }
                        }
                        PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, spaceWidth, 0);
                        // After the fill, x is set to the position of the right-aligned block, so
                        // the line-change move of -x still returns to the left edge.
                        x = width - blockWidth;
                    }
                    PdfOperatorWriter.WriteShowTextArray(this.contentStream.InternalStream, cos);
                    // Glyphs advance the text position by themselves, but the explicit move keeps
                    // block positions independent of the shown glyph widths.
                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, blockWidth, 0);

                    DrawSuperscriptsAndSubscripts(block);

                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, ascenderWidth, 0);

                    x += blockWidth + ascenderWidth;
                }

                // The next line's own spacing mode sets the vertical step. This differs from the
                // background walkers, which use the current line's mode.
                if (i < lines.Count - 1)
                {
                    if (lines[i].IsLastLine)
                    {
                        PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, 0, -lines[i].Paragraph.SpacingAfter);
                        PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -x, -lines[i + 1].Height);
                    }
                    else
                    {
                        switch (lines[i + 1].Paragraph.LineSpacingMode)
                        {
                            case PdfFormattedParagraphLineSpacing.Single:
                                {
                                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -x, -lines[i + 1].Height);
                                    break;
                                }
                            case PdfFormattedParagraphLineSpacing.Exact:
                                {
                                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -x, -lines[i + 1].Paragraph.LineSpacing);
                                    break;
                                }
                            case PdfFormattedParagraphLineSpacing.Leading:
                                PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -x, -(lines[i + 1].Height + lines[i + 1].Paragraph.LineSpacing));
                                break;
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                {
                                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -x, -lines[i + 1].Height * lines[i + 1].Paragraph.LineSpacing);
                                    break;
                                }
                        }
                    }
                }
            }
            // Closes the text object opened at the top. It is written even when lineCount is 0.
            PdfOperatorWriter.WriteEndText(this.contentStream.InternalStream);
        }

        /// <summary>
        /// Draws superscripts and then subscripts. Each pass moves to its offset, draws the run,
        /// and moves back by the run's width and offset, so the caller's position is unchanged.
        /// </summary>
        private void DrawSuperscriptsAndSubscripts(PdfFormattedTextBlock parentBlock)
        {
            PdfFormattedTextBlock block = null;
            int textRenderingMode = 0;
            double maxHeight = 0;
            double offset = 0;
            for (int l = 0; l < 2; l++)
            {
                List<PdfFormattedTextBlock> data = null;
                if (l == 0)
                {
                    data = parentBlock.Superscript;
                    offset = parentBlock.SuperscriptOffset;
                }
                else
                {
                    data = parentBlock.Subscript;
                    offset = parentBlock.SubscriptOffset;
                }
                maxHeight = 0;
                // maxHeight is 0 here, so this moves only vertically by the offset.
                PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, maxHeight, offset);
                for (int k = 0; k < data.Count; k++)
                {
                    block = data[k];
                    if (block.TextColor != null && block.TextColor.Color != null)
                    {
                        CurrentState.WriteChanges(this.contentStream.InternalStream, block.TextColor, graphicsContainer);
                    }
                    textRenderingMode = (int)block.Font.TextRenderingMode;
                    if (textRenderingMode == -1)
                    {
                        textRenderingMode = TextLayoutHelper.GetTextRenderingMode(null, block.TextColor);
                    }
                    PdfOperatorWriter.WriteTextRenderingMode(this.contentStream.InternalStream, textRenderingMode);
                    var fontName = graphicsContainer.RegisterFont(block.Font);

                    var trueTypeFont = block.Font as PdfTrueTypeFont;
                    if (trueTypeFont != null)
                    {
                        var pdfTrueTypeFontDictionary = block.Font.CosDictionary["/XFPDF:P"] as PdfCosTaggedNull;
                        if (pdfTrueTypeFontDictionary != null)
                        {
                            trueTypeFont.FontProgram = pdfTrueTypeFontDictionary.Tag as TrueTypeFontProgram;
                        }
                        trueTypeFont.AddTextToSubset(block.Text);
                    }

                    PdfOperatorWriter.WriteFont(this.contentStream.InternalStream, fontName, block.Font.Size);
                    byte[] cos = null;
                    double blockWidth = 0;
                    double ascenderWidth = Math.Max(block.SubscriptWidth, block.SuperscriptWidth);
                    blockWidth = block.NaturalWidth;
                    cos = block.Font.EncodeStringWithDelimiters(block.Text);
                    blockWidth -= ascenderWidth;
                    PdfOperatorWriter.WriteShowTextArray(this.contentStream.InternalStream, cos);
                    PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, blockWidth, 0);

                    maxHeight += blockWidth + ascenderWidth;
                }
                // Undoes this pass's horizontal run and vertical offset together.
                PdfOperatorWriter.WriteMoveTextPosition(this.contentStream.InternalStream, -maxHeight, -offset);
            }
        }

        /// <summary>
        /// Underlines and strikethroughs for formatted content, drawn outside the text object. Each
        /// block with a text colour and a decoration gets its own stroke.
        /// </summary>
        private void DrawDecorations(PdfFormattedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock block = null;
            PdfFormattedBlockCollection blocks = null;
            double x = 0;
            double firstLeading = 0;
            int j = 0;
            for (int i = 0; i < lineCount; i++)
            {
                blocks = lines[i].Blocks;
                x = lines[i].Left;
                if (lines[i].IsFirstLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingBefore;
                }
                for (j = 0; j < blocks.Count; j++)
                {
                    block = (PdfFormattedTextBlock)blocks[j];
                    double blockWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && (!lines[i].IsLastLine) && (!lines[i].EndsWithLineBreak) ? block.LayoutWidth : block.NaturalWidth;
                    double ascenderWidth = Math.Max(block.SuperscriptWidth, block.SubscriptWidth);
                    blockWidth -= ascenderWidth;

                    if (block.TextColor != null && block.TextColor.Color != null)
                    {
                        if (block.Font.Underline || block.Font.Strikethrough)
                        {
                            var h = block.Font.GetTextWidth("i");
                            var H = block.Font.GetTextWidth("m");
                            var m = h == H ? h / 10 : h / 3;

                            // The pen width is 0.75 of m, and the underline sits 1.5 m below the
                            // baseline. For m equal to 1, the pen is 0.75 wide and the underline
                            // is 1.5 down.
                            PdfPen pen = new PdfPen(block.TextColor.Color, m * 0.75);
                            CurrentState.WriteChanges(this.contentStream.InternalStream, pen, graphicsContainer);

                            if (block.Font.Underline)
                            {
                                PdfOperatorWriter.WriteMoveTo(this.contentStream.InternalStream, x, firstLeading + m * 1.5);
                                PdfOperatorWriter.WriteLineTo(this.contentStream.InternalStream, x + blockWidth, firstLeading + m * 1.5);
                            }

                            if (block.Font.Strikethrough)
                            {
                                // A zero StrikethroughOffset falls back to half of CapHeight.
                                var offset = block.Font.StrikethroughOffset == 0d ? block.Font.CapHeight / 2 : block.Font.StrikethroughOffset;
                                PdfOperatorWriter.WriteMoveTo(this.contentStream.InternalStream, x, firstLeading - offset);
                                PdfOperatorWriter.WriteLineTo(this.contentStream.InternalStream, x + blockWidth, firstLeading - offset);
                            }
                            //S
                            PdfOperatorWriter.WriteStroke(this.contentStream.InternalStream);
                        }
                    }

                    x += blockWidth;

                    for (int l = 0; l < 2; l++)
                    {
                        double offset = 0;
                        List<PdfFormattedTextBlock> data = null;
                        if (l == 0)
                        {
                            data = block.Superscript;
                            offset = block.SuperscriptOffset;
                        }
                        else
                        {
                            data = block.Subscript;
                            offset = block.SubscriptOffset;
                        }

                        double componentwidth = x;
                        for (int k = 0; k < data.Count; k++)
                        {
                            var item = data[k];
                            double itemWidth = item.NaturalWidth;
                            if (item.TextColor != null && item.TextColor.Color != null)
                            {
                                if (item.Font.Underline || item.Font.Strikethrough)
                                {
                                    var h = item.Font.GetTextWidth("i");
                                    var H = item.Font.GetTextWidth("m");
                                    var m = h == H ? h / 10 : h / 3;

                                    PdfPen pen = new PdfPen(item.TextColor.Color, m * 0.75);
                                    CurrentState.WriteChanges(this.contentStream.InternalStream, pen, graphicsContainer);

                                    if (item.Font.Underline)
                                    {
                                        PdfOperatorWriter.WriteMoveTo(this.contentStream.InternalStream, componentwidth, -offset + firstLeading + m * 1.5);
                                        PdfOperatorWriter.WriteLineTo(this.contentStream.InternalStream, componentwidth + itemWidth, -offset + firstLeading + m * 1.5);
                                    }

                                    if (item.Font.Strikethrough)
                                    {
                                        // Sub and superscript strikethrough always uses half of
                                        // CapHeight and ignores StrikethroughOffset.
                                        PdfOperatorWriter.WriteMoveTo(this.contentStream.InternalStream, componentwidth, -offset + firstLeading - item.Font.CapHeight / 2);
                                        PdfOperatorWriter.WriteLineTo(this.contentStream.InternalStream, componentwidth + itemWidth, -offset + firstLeading - item.Font.CapHeight / 2);
                                    }
                                    //S
                                    PdfOperatorWriter.WriteStroke(this.contentStream.InternalStream);
                                }
                            }
                            componentwidth += itemWidth;
                        }
                    }

                    x += ascenderWidth;
                }
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            {
                                firstLeading += lines[i].Height;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Exact:
                            {
                                firstLeading += lines[i].Paragraph.LineSpacing;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Leading:
                            firstLeading += lines[i].Height + lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            {
                                firstLeading += lines[i].Height * lines[i].Paragraph.LineSpacing;
                                break;
                            }
                    }
                }
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingAfter;
                }
            }
        }

        /// <summary>
        /// Adds a link annotation for each block or script item that has an Action. This happens
        /// only when the container is a page; other containers get no links.
        /// </summary>
        private void AddHyperlinks(PdfFormattedLineCollection lines, double originX, double originY, int lineCount, double width)
        {
            PdfFormattedTextBlock block = null;
            PdfFormattedBlockCollection blocks = null;
            double x = 0;
            double firstLeading = 0;
            int j = 0;
            for (int i = 0; i < lineCount; i++)
            {
                blocks = lines[i].Blocks;
                x = lines[i].Left;
                if (lines[i].IsFirstLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingBefore;
                }
                for (j = 0; j < blocks.Count; j++)
                {
                    block = (PdfFormattedTextBlock)blocks[j];
                    double blockWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && (!lines[i].IsLastLine) && (!lines[i].EndsWithLineBreak) ? block.LayoutWidth : block.NaturalWidth;
                    double ascenderWidth = Math.Max(block.SuperscriptWidth, block.SubscriptWidth);
                    blockWidth -= ascenderWidth;

                    if (block.Action != null)
                    {
                        var componentBlock = block as PdfFormattedLeaderBlock;
                        if (componentBlock != null)
                        {
                            // For the character-filling block type, the link covers everything
                            // from x to the right edge, matching the filled gap drawn in
                            // DrawTexts.
                            blockWidth = width - x;
                        }

                        var page = graphicsContainer as PdfPage;
                        if (page != null)
                        {
                            var linkAnnotation = new PdfLinkAnnotation();
                            page.Annotations.Add(linkAnnotation);
                            linkAnnotation.BorderWidth = 0;
                            linkAnnotation.BorderColor = null;
                            linkAnnotation.Action = block.Action;
                            linkAnnotation.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
                            // The rectangle's bottom is the baseline position minus the line
                            // height, and its height is the line height.
                            linkAnnotation.VisualRectangle = new PdfVisualRectangle(originX + x, originY + firstLeading - lines[i].Height, blockWidth, lines[i].Height);
                        }
                    }

                    x += blockWidth;

                    for (int l = 0; l < 2; l++)
                    {
                        double offset = 0;
                        List<PdfFormattedTextBlock> data = null;
                        if (l == 0)
                        {
                            data = block.Superscript;
                            offset = block.SuperscriptOffset;
                        }
                        else
                        {
                            data = block.Subscript;
                            offset = block.SubscriptOffset;
                        }

                        double componentwidth = x;
                        for (int k = 0; k < data.Count; k++)
                        {
                            var item = data[k];
                            double itemWidth = item.NaturalWidth;
                            if (item.Action != null)
                            {
                                var page = graphicsContainer as PdfPage;
                                if (page != null)
                                {
                                    var linkAnnotation = new PdfLinkAnnotation();
                                    page.Annotations.Add(linkAnnotation);
                                    linkAnnotation.BorderWidth = 0;
                                    linkAnnotation.BorderColor = null;
                                    linkAnnotation.Action = item.Action;
                                    linkAnnotation.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
                                    linkAnnotation.VisualRectangle = new PdfVisualRectangle(originX + componentwidth, -offset + originY + firstLeading - item.Ascent, itemWidth, item.Ascent);
                                }
                            }
                            componentwidth += itemWidth;
                        }
                    }

                    x += ascenderWidth;
                }
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            {
                                firstLeading += lines[i].Height;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Exact:
                            {
                                firstLeading += lines[i].Paragraph.LineSpacing;
                                break;
                            }
                        case PdfFormattedParagraphLineSpacing.Leading:
                            firstLeading += lines[i].Height + lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            {
                                firstLeading += lines[i].Height * lines[i].Paragraph.LineSpacing;
                                break;
                            }
                    }
                }
                if (lines[i].IsLastLine)
                {
                    firstLeading += lines[i].Paragraph.SpacingAfter;
                }
            }
        }

        // Shading
        ///<summary>
        /// Paints the entire clipping region with the specified pattern.
        ///</summary>
        ///<param name="shading">
        /// The pattern object that is used to fill the clipping region.
        ///</param>
        ///<exception cref="System.ArgumentNullException">
        /// A shading pattern object is null.
        ///</exception>
        public void DrawShading(PdfShading shading)
        {
            if (shading == null)
            {
                throw new ArgumentNullException("shading", "shading cannot be null.");
            }

            // Registers the shading as a resource and paints it over the whole current clip. It
            // does not save or restore state.
            var resource = graphicsContainer.RegisterShading(shading);
            PdfOperatorWriter.WriteShading(contentStream.InternalStream, resource);
        }

        // Clipping
        ///<summary>
        /// Sets a new clipping region by intersecting the current clipping region one with a new region.
        ///</summary>
        ///<param name="path">
        /// The Path object that represents the new clip region.
        ///</param>
        ///<exception cref="System.ArgumentNullException">
        /// path is null.
        ///</exception>
        public void SetClip(PdfPath path) // X = (existing clip region) intersect path;
        {
            SetClip(path, PdfFillMode.NonZeroWinding);
        }

        ///<summary>
        /// Sets a new clipping region by intersecting the current clipping region one with a new region specified a path and fill mode.
        ///</summary>
        ///<param name="path">
        /// The Path object that represents the new clip region.
        ///</param>
        ///<param name="fillMode">
        /// Fill mode for clipping.
        ///</param>
        ///<exception cref="System.ArgumentNullException">
        /// path is null.
        ///</exception>
        public void SetClip(PdfPath path, PdfFillMode fillMode) // X = (existing clip region) intersect path;
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "path cannot be null.");
            }

            // Writes the path and then the clip operator for the fill mode. Without a following
            // painting operator, the clip may not take effect in readers.
            path.ContentStream.WriteTo(contentStream.InternalStream);
            if (fillMode == PdfFillMode.NonZeroWinding)
            {
                PdfOperatorWriter.WriteClip(contentStream.InternalStream);
            }
            else
            {
                PdfOperatorWriter.WriteEvenOddClip(contentStream.InternalStream);
            }
        }

        // Save & restore
        ///<summary>
        /// Saves the current State of the Graphics and identifies the saved state with a state object.
        ///</summary>
        public void SaveGraphicsState() // q
        {
            // The new state copies the current one, so later WriteChanges comparisons start from the
            // inherited settings.
            PdfGraphicsState state = new PdfGraphicsState(CurrentState);
            graphicsStates.Push(state);
            PdfOperatorWriter.WriteSaveState(contentStream.InternalStream);
        }

        ///<summary>
        /// Restores the Graphics to the state it was in when the last save operation was performed.
        ///</summary>
        ///<exception cref="System.InvalidOperationException">
        /// Invalid graphics state restore.
        ///</exception>
        public void RestoreGraphicsState() // Q
        {
            // The bottom state belongs to the surface itself, so a restore without a matching save
            // throws instead of writing an unmatched restore.
            if (graphicsStates.Count == 1)
            {
                throw new InvalidOperationException("Invalid graphics state restore.");
            }
            // The operator is written before popping. If the write throws, the stack still matches
            // the stream.
            PdfOperatorWriter.WriteRestoreState(contentStream.InternalStream);
            graphicsStates.Pop();
        }

        /// <summary>
        /// Compress page content stream data and close the stream. You should call this method only after you drawn all your content.
        ///</summary>
        public void CompressAndClose()
        {
            // Sets the filter entry and replaces the data with its compressed form. Any drawing
            // after this call appends uncompressed bytes to compressed data.
            contentStream[PdfNames.Filter] = PdfNames.FlateDecode;
            contentStream.InternalStream = StreamFilters.FlateCompress(contentStream.InternalStream);
        }

        ///<summary>
        /// Sets the values of a number of parameters in the current extended graphics state of the Graphics.
        ///</summary>
        ///<param name="extendedGraphicState">
        /// The extended graphic state object.
        ///</param>
        ///<exception cref="System.ArgumentNullException">
        /// extendedGraphicState is null.
        ///</exception>
        public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
        {
            // No null check is made here. Null handling depends on the container.
            string resource = graphicsContainer.RegisterGraphicsState(extendedGraphicState);
            PdfOperatorWriter.WriteGraphicsState(contentStream.InternalStream, resource);
        }

        // Concatenate matrix to current transformation matrix
        /// <summary>
        /// Sets the transformation matrix of the Graphics.
        /// </summary>
        /// <param name="m11">X scale coordinate value.</param>
        /// <param name="m12">X rotation and/or shearing coordinate value.</param>
        /// <param name="m21">Y rotation and/or shearing coordinate value.</param>
        /// <param name="m22">Y scale coordinate value.</param>
        /// <param name="tx">X translation coordinate value.</param>
        /// <param name="ty">Y translation coordinate value.</param>
        public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            PdfOperatorWriter.WriteConcatMatrix(contentStream.InternalStream, m11, m12, m21, m22, tx, ty);
        }

        /// <summary>
        /// Adds a translation tranform.
        /// </summary>
        /// <param name="tx">X translation coordinate value.</param>
        /// <param name="ty">Y translation coordinate value.</param>
        public void TranslateTransform(double tx, double ty)
        {
            MultiplyTransform(1, 0, 0, 1, tx, ty);
        }

        /// <summary>
        /// Adds a scale tranform.
        /// </summary>
        /// <param name="sx">X scale coordinate value.</param>
        /// <param name="sy">Y scale coordinate value.</param>
        public void ScaleTransform(double sx, double sy)
        {
            MultiplyTransform(sx, 0, 0, sy, 0, 0);
        }

        /// <summary>
        /// Adds counter clockwise rotation tranform.
        /// </summary>
        /// <param name="rotate">Rotation degree.</param>
        public void RotateTransform(double rotate)
        {
            // The angle is negated and truncated to float precision. For 90 degrees, sin is -1 and
            // cos is 0, which gives the matrix (0, -1, 1, 0).
            float senRot = (float)Math.Sin(-(rotate * Math.PI) / 180);
            float cosRot = (float)Math.Cos(-(rotate * Math.PI) / 180);
            MultiplyTransform(cosRot, senRot, -senRot, cosRot, 0, 0);
        }

        // Barcode
        /// <summary>
        /// Draws barcode image at the specified location.
        /// </summary>
        /// <param name="barcode">Barcode object.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        public void DrawBarcode(PdfBarcode barcode, double x, double y)
        {
            // The barcode is given the position and this surface, then draws itself through the
            // public drawing methods.
            barcode.X = x;
            barcode.Y = y;
            barcode.Graphics = this;
            barcode.Render();
        }

        // Form XObject
        /// <summary>
        /// Draws the specified Form XObject with the specified size (zero size is not allowed).
        /// </summary>
        /// <param name="formXObject">The Form XObject to display.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">The width of the drawn Form XObject.</param>
        /// <param name="height">The height of the drawn Form XObject.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
        {
            DrawFormXObject(formXObject, x, y, width, height, 0, PdfFlipDirection.NoFlip);
        }

        /// <summary>
        /// Draws the specified Form XObject with the specified size (zero size is not allowed).
        /// </summary>
        /// <param name="formXObject">The Form XObject to display.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">The width of the drawn Form XObject.</param>
        /// <param name="height">The height of the drawn Form XObject.</param>
        /// <param name="rotation">Rotation angle.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation)
        {
            DrawFormXObject(formXObject, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        /// <summary>
        /// Draws the specified Form XObject with the specified size (zero size is not allowed).
        /// </summary>
        /// <param name="formXObject">The Form XObject to display.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">The width of the drawn Form XObject.</param>
        /// <param name="height">The height of the drawn Form XObject.</param>
        /// <param name="flipDirection">Form XObject flip direction.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, PdfFlipDirection flipDirection)
        {
            DrawFormXObject(formXObject, x, y, width, height, 0, flipDirection);
        }

        /// <summary>
        /// Draws the specified Form XObject with the specified size (zero size is not allowed).
        /// </summary>
        /// <param name="formXObject">The Form XObject to display.</param>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">The width of the drawn Form XObject.</param>
        /// <param name="height">The height of the drawn Form XObject.</param>
        /// <param name="rotation">Rotation angle.</param>
        /// <param name="flipDirection">Form XObject flip direction.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (formXObject == null)
            {
                throw new ArgumentNullException("formXObject", "formXObject cannot be null");
            }
            // A zero size is rejected because the scale below divides the target size by the
            // form's size.
            if (width == 0)
            {
                throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");
            }
            if (height == 0)
            {
                throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");
            }
            var svgDrawing = formXObject as Svg.PdfSvgDrawing;
            if (svgDrawing != null)
            {
                // An SVG drawing is rendered into its form content only once, guarded by its flag,
                // before being registered.
                if (!svgDrawing.IsRendered)
                {
                    svgDrawing.RenderSvgDrawing();
                }
            }
            string formResourceName = graphicsContainer.RegisterXObject(formXObject.ContentStreamContainer);

            int vertFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int horizFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

            // The scale is the target size over the form's own size. For a form 100 wide drawn 250
            // wide, the scale is 2.5.
            PdfOperatorWriter.WriteImage(contentStream.InternalStream, formResourceName, x, y, width, height, rotation, width / formXObject.Width, height / formXObject.Height, vertFlip, horizFlip);
        }
        // Marked content
        ///<summary>
        /// Marks the beginning of a marked-content sequence in a content stream.
        ///</summary>
        ///<param name="tag">
        /// The name of the tag.
        /// </param>
        public void BeginMarkedContent(string tag)
        {
            // Begin and end calls are not counted. Callers must balance them.
            PdfOperatorWriter.WriteBeginMarkedContent(contentStream.InternalStream, tag);
        }

        ///<summary>
        /// Marks the beginning of a marked-content sequence in a content stream and associates a given property list with it.
        ///</summary>
        ///<param name="tag">
        /// The name of the tag.
        ///</param>
        ///<param name="inlineDictionary">
        /// The dictionary that specifies the property list.
        /// </param>
        public void BeginMarkedContent(string tag, PdfCosDictionary inlineDictionary)
        {
            PdfOperatorWriter.WriteBeginMarkedContent(contentStream.InternalStream, tag, inlineDictionary);
        }

        ///<summary>
        /// Marks the end of a marked-content sequence in a content stream.
        ///</summary>
        public void EndMarkedContent()
        {
            PdfOperatorWriter.WriteEndMarkedContent(contentStream.InternalStream);
        }
    }
}
