/*
 * Turns drawing requests into PDF content-stream operator text on a caller's Stream, and holds the
 * geometry those requests need: turning a point about a pivot, page-rotation matrices, clipping a
 * polygon to a rectangle, and splitting arcs into cubic Bezier pieces. The methods are static and
 * keep no state. The stream is all they share, so the caller sets the operator order and must pair
 * q with Q, BT with ET, and BMC or BDC with EMC. Shape writers compute corners and control points
 * in an unturned box, pass each through RotatePoint about (x, y), then emit m, l, c, y and h.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfOperatorWriter
    {
        /// <summary>
        /// Turns point (c, d) about pivot (a, b) by r degrees and returns the result in oX, oY. The
        /// angle is read with y negated (b - d) and the result is built with b minus the sine, so
        /// in a y-up space a positive r turns clockwise. Example: pivot (0, 0), point (1, 0) and r
        /// = 90 give beta 0 + 90 and a result of about (0, -1). A point equal to the pivot has
        /// radius 0 and comes back unchanged.
        /// </summary>
        static internal void RotatePoint(double a, double b, double c, double d, double r, out double oX, out double oY)
        {
            // c and d are by-value copies, so a caller may pass the same variables as input and as
            // out, as the shape writers below do.
            oX = c;
            oY = d;
            // Distance from pivot to point. It is kept through the turn, so only the angle
            // changes.
            double oldr = Math.Sqrt((c - a) * (c - a) + (d - b) * (d - b));
            double beta = Math.Atan2(b - d, c - a) * 180 / Math.PI;
            beta = beta + r;
            oX = a + oldr * Math.Cos(beta * Math.PI / 180);
            oY = b - oldr * Math.Sin(beta * Math.PI / 180);
        }

        /// <summary>
        /// Builds a PdfMatrix from the six-value array and asks it for its angle; units and range
        /// are whatever PdfMatrix returns.
        /// </summary>
        static internal double GetRotationAngle(double[] mat)
        {
            PdfMatrix m = new PdfMatrix(mat);
            return m.GetRotationAngle();
        }

        /// <summary>
        /// Returns the six-value matrix [a b c d e f] that moves a box, given as four numbers, so
        /// that one corner lands on the origin, for page rotations 0, 90, 180 and 270. Any other
        /// value, -90 included, leaves mat null. With x' = a*x + c*y + e and y' = b*x + d*y + f,
        /// the corner sent to (0, 0) is (box[0], box[1]) for 0, (box[0], box[3]) for 90, (box[2],
        /// box[3]) for 180 and (box[2], box[1]) for 270.
        /// </summary>
        static internal double[] GetRotationMatrix(double[] box, int rotation)
        {
            double[] mat = null;
            switch (rotation)
            {
                case 0:
                    mat = new double[] { 1, 0, 0, 1, -box[0], -box[1] };
                    break;
                case 90:
                    // Trace for 90: x' = -y + box[3] and y' = x - box[0]. The point (box[0],
                    // box[3]) becomes (0, 0), and a point one unit to its right becomes (0, 1).
                    mat = new double[] { 0, 1, -1, 0, box[3], -box[0] };
                    break;
                case 180:
                    mat = new double[] { -1, 0, 0, -1, box[2], box[3] };
                    break;
                case 270:
                    mat = new double[] { 0, -1, 1, 0, -box[1], box[2] };
                    break;
            }

            return mat;
        }

        /// <summary>
        /// True when clipping the polygon to the rectangle leaves at least one point. The clipping
        /// itself is done by the rectangle's own ClipPolygon.
        /// </summary>
        static internal bool Overlaps(PdfStandardRectangle rectangle, PdfPoint[] points)
        {
            PdfPoint[] points2 = rectangle.ClipPolygon(points);

            return points2.Length > 0;
        }

        /// <summary>
        /// Clips a polygon to the rectangle given by two corners, corners[0] the low corner and
        /// corners[1] the high one, one edge at a time: top (y &lt;= max), right (x &lt;= max),
        /// bottom (y &gt;= min), left (x &gt;= min). Each pass takes the closed polygon from the
        /// one before, so an empty list passes straight through and gives an empty result.
        /// </summary>
        static internal PdfPoint[] ClipPolygon(PdfPoint[] corners, PdfPoint[] points)
        {
            // Trace with corners (0, 0) and (10, 10) and the triangle (5, 5), (15, 5), (5, 15).
            // The top pass gives (5, 5), (15, 5), (10, 10), (5, 10). The right pass gives (5, 5),
            // (10, 5), (10, 10), (5, 10). The bottom and left passes keep all four. Points are
            // copied into a new list first, so the caller's array is not changed.
            List<PdfPoint> pL = ClipTop(corners[1].Y, new List<PdfPoint>(points));
            pL = ClipRight(corners[1].X, pL);
            pL = ClipBottom(corners[0].Y, pL);
            pL = ClipLeft(corners[0].X, pL);
            return pL.ToArray();
        }

        /// <summary>
        /// One clipping pass against a horizontal line, keeping points with Y &lt;= boundary. Each
        /// edge wraps from the last point back to the first. A crossing point is added only when
        /// the edge strictly crosses the line; a vertex lying exactly on the line is kept as it is
        /// and adds no extra point.
        /// </summary>
        static List<PdfPoint> ClipTop(double boundary, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                // The last point pairs with the first, so the closing edge is tested too. A single
                // point pairs with itself and never crosses.
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.Y <= boundary)
                {
                    pL.Add(p1);
                }
                // The test is strict on both sides. When p2 lies exactly on the boundary, no
                // crossing is added, because p2 is kept as p1 on the next step. It also means the
                // edge's Y values differ, so the slope used by CrossingAtY is never zero.
                if ((p1.Y < boundary && p2.Y > boundary) || (p1.Y > boundary && p2.Y < boundary))
                {
                    // A vertical edge has no finite slope, so its crossing takes its own X.
                    // GetLineEquation would divide by zero here.
                    if (p1.X == p2.X)
                    {
                        pL.Add(new PdfPoint(p1.X, boundary));
                    }
                    else
                    {
                        PdfPoint iP = CrossingAtY(boundary, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Same pass against a vertical line, keeping points with X &lt;= boundary; an edge with
        /// equal Y is clipped at its own Y so no slope is needed.
        /// </summary>
        static List<PdfPoint> ClipRight(double boundary, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.X <= boundary)
                {
                    pL.Add(p1);
                }
                // As in the upper pass, the strict test means the edge's X values differ, which
                // keeps GetLineEquation's divisor nonzero.
                if ((p1.X < boundary && p2.X > boundary) || (p1.X > boundary && p2.X < boundary))
                {
                    // A horizontal edge crosses at its own Y, so that shared value is written
                    // directly instead of going through the line equation.
                    if (p1.Y == p2.Y)
                    {
                        pL.Add(new PdfPoint(boundary, p1.Y));
                    }
                    else
                    {
                        PdfPoint iP = CrossingAtX(boundary, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Horizontal pass keeping points with Y &gt;= boundary; the crossing test is the same strict
        /// test as in the upper pass.
        /// </summary>
        static List<PdfPoint> ClipBottom(double boundary, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                // The inside test flips to >=. Points lying on the boundary are kept here as well,
                // so a polygon that only touches a side of the rectangle still keeps those points.
                if (p1.Y >= boundary)
                {
                    pL.Add(p1);
                }
                if (((p1.Y > boundary && p2.Y < boundary) || (p1.Y < boundary && p2.Y > boundary)))
                {
                    if (p1.X == p2.X)
                    {
                        pL.Add(new PdfPoint(p1.X, boundary));
                    }
                    else
                    {
                        PdfPoint iP = CrossingAtY(boundary, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Vertical pass keeping points with X &gt;= boundary.
        /// </summary>
        static List<PdfPoint> ClipLeft(double boundary, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.X >= boundary)
                {
                    pL.Add(p1);
                }
                // Same strict crossing test as the right-hand pass; only the kept side differs.
                if ((p1.X < boundary && p2.X > boundary) || (p1.X > boundary && p2.X < boundary))
                {
                    if (p1.Y == p2.Y)
                    {
                        pL.Add(new PdfPoint(boundary, p1.Y));
                    }
                    else
                    {
                        PdfPoint iP = CrossingAtX(boundary, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Crossing of a segment with the line x = boundary. Callers reach this only when the two X
        /// values differ.
        /// </summary>
        static PdfPoint CrossingAtX(double boundary, PdfPoint point1, PdfPoint point2)
        {
            double a = 0;
            double b = 0;
            GetLineEquation(point1, point2, out a, out b);
            // Evaluates the line at the vertical boundary x = boundary to get the crossing point.
            return new PdfPoint(boundary, a * boundary + b);
        }

        /// <summary>
        /// Crossing with the line y = boundary, found by solving boundary = a*x + b for x. Callers
        /// pass only edges whose X values differ and whose Y values differ, so neither division is
        /// by zero. Example: the edge (15, 5) to (5, 15) gives a = -1 and b = 20, and boundary 10
        /// gives x = (10 - 20) / -1 = 10.
        /// </summary>
        static PdfPoint CrossingAtY(double boundary, PdfPoint point1, PdfPoint point2)
        {
            double a = 0;
            double b = 0;
            GetLineEquation(point1, point2, out a, out b);
            return new PdfPoint((boundary - b) / a, boundary);
        }

        /// <summary>
        /// Slope a and intercept b of the line y = a*x + b through both points. Both divide by
        /// point2.X - point1.X, so the points must differ in X.
        /// </summary>
        static private void GetLineEquation(PdfPoint point1, PdfPoint point2, out double a, out double b)
        {
            a = (point2.Y - point1.Y) / (point2.X - point1.X);
            // At x = point1.X, a*x + b reduces to point1.Y. For (15, 5) and (5, 15): b = (5*5 -
            // 15*15) / (5 - 15) = 20.
            b = (point1.Y * point2.X - point2.Y * point1.X) / (point2.X - point1.X);
        }

        /// <summary>
        /// Splits an elliptical arc in the box at (f0, f1), sized w by h, into cubic Bezier pieces
        /// of at most 90 degrees each. a0 is the start angle and a1 the sweep, both in degrees; a
        /// negative sweep runs the other way. The result holds eight numbers per piece: start
        /// point, first control, second control and end point. Each piece's end repeats as the next
        /// piece's start.
        /// </summary>
        static internal double[] SplitArc(double f0, double f1, double w, double h, double a0, double a1)
        {
            double a;
            int n;
            // A sweep up to 90 degrees either way fits in one piece. Larger sweeps are split into
            // n equal pieces. Examples: a1 = 270 gives n = 3 and a = 90; a1 = 200 gives n = 3 and
            // a = 66.67; a1 = -120 gives n = 2 and a = -60.
            if (Math.Abs(a1) <= 90)
            {
                a = a1;
                n = 1;
            }
            else
            {
                n = (int)Math.Ceiling(Math.Abs(a1) / 90);
                a = a1 / n;
            }

            double[] p = new double[n * 8];
            double w2 = w / 2.0;
            double h2 = h / 2.0;
            // Dividing by 360 rather than 180 gives half the piece angle, in radians.
            double a_rad = (a * Math.PI) / 360.0;
            // Handle length k = 4/3 * (1 - cos) / sin of that half angle, the usual factor for
            // matching a circular arc with one cubic. For a = 90 the half angle is 45 degrees, so
            // k = 1.3333 * 0.2929 / 0.7071, about 0.5523. Abs keeps k positive for negative
            // sweeps; the direction is set by the sign branch below.
            double k = Math.Abs(1.3333333333333333 * (1 - Math.Cos(a_rad)) / Math.Sin(a_rad));

            for (int i = 0; i < n; i++)
            {
                double cx = f0 + w / 2.0;
                double cy = f1 + h / 2.0;
                // Piece i runs from a0 + i*a to a0 + (i+1)*a. Points are placed at cx + w2*cos and
                // cy - h2*sin, so a growing angle moves toward smaller y.
                double a0_rad = ((a0 + i * a) * Math.PI) / 180.0;
                double a1_rad = ((a0 + (i + 1) * a) * Math.PI) / 180.0;
                double ca0 = (double)Math.Cos(a0_rad);
                double ca1 = (double)Math.Cos(a1_rad);
                double sa0 = (double)Math.Sin(a0_rad);
                double sa1 = (double)Math.Sin(a1_rad);

                // The first control steps from the start along the tangent (-sin, -cos), and the
                // second steps back from the end along the same tangent. For a negative sweep the
                // signs of the k terms flip, so the handles point the way the piece actually runs.
                if (a > 0)
                {
                    p[8 * i + 0] = cx + w2 * ca0;
                    p[8 * i + 1] = cy - h2 * sa0;
                    p[8 * i + 2] = cx + w2 * (ca0 - k * sa0);
                    p[8 * i + 3] = cy - h2 * (sa0 + k * ca0);
                    p[8 * i + 4] = cx + w2 * (ca1 + k * sa1);
                    p[8 * i + 5] = cy - h2 * (sa1 - k * ca1);
                    p[8 * i + 6] = cx + w2 * ca1;
                    p[8 * i + 7] = cy - h2 * sa1;
                }
                else
                {
                    p[8 * i + 0] = cx + w2 * ca0;
                    p[8 * i + 1] = cy - h2 * sa0;
                    p[8 * i + 2] = cx + w2 * (ca0 + k * sa0);
                    p[8 * i + 3] = cy - h2 * (sa0 - k * ca0);
                    p[8 * i + 4] = cx + w2 * (ca1 - k * sa1);
                    p[8 * i + 5] = cy - h2 * (sa1 + k * ca1);
                    p[8 * i + 6] = cx + w2 * ca1;
                    p[8 * i + 7] = cy - h2 * sa1;
                }
            }
            return p;
        }

        /// <summary>
        /// Sets up a y-flipped space for a page turned by rotation degrees: it moves to a corner
        /// taken from x, y, w and h, rotates, and then mirrors y. Angles other than 0, 90, 180, 270
        /// and -90 write nothing.
        /// </summary>
        static internal void WriteYFlipTransform(System.IO.Stream canvas, double x, double y, double w, double h, int rotation)
        {
            // Rotation 0. The later cm applies to a point first, so (px, py) is flipped and then
            // moved, ending at (x + px, h - py). With x = 0 and h = 792, the origin lands at (0,
            // 792) and y grows downward.
            if (rotation == 0)
            {
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(canvas, x, h);
                PdfTokenWriter.WriteAscii(canvas, "cm\n");
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 -1 0 0 cm\n");
            }
            // Rotation 90: flip, then the quarter turn, then the move. (px, py) ends at (x + py, y
            // + px), so the axes swap.
            if (rotation == 90)
            {
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(canvas, x, y);
                PdfTokenWriter.WriteAscii(canvas, "cm\n");
                PdfTokenWriter.WriteAscii(canvas, "0 1 -1 0 0 0 cm\n");
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 -1 0 0 cm\n");
            }
            // Rotation 180 uses a single horizontal mirror, which is a half turn combined with the
            // y flip. (px, py) ends at (w - px, y + py).
            if (rotation == 180)
            {
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(canvas, w, y);
                PdfTokenWriter.WriteAscii(canvas, "cm\n");
                PdfTokenWriter.WriteAscii(canvas, "-1 0 0 1 0 0 cm\n");
            }
            // Rotation 270 or -90: (px, py) ends at (w - py, h - px). The four checks are separate
            // ifs, but at most one can match a given value.
            if (rotation == 270 || rotation == -90)
            {
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(canvas, w, h);
                PdfTokenWriter.WriteAscii(canvas, "cm\n");
                PdfTokenWriter.WriteAscii(canvas, "0 -1 1 0 0 0 cm\n");
                PdfTokenWriter.WriteAscii(canvas, "1 0 0 -1 0 0 cm\n");
            }
        }

        /// <summary>
        /// w sets the line width. The operator text follows the number with no space of its own, as
        /// in the other single-number setters below.
        /// </summary>
        static internal void WriteLineWidth(System.IO.Stream canvas, double width)
        {
            PdfTokenWriter.WriteNumber(canvas, width);
            PdfTokenWriter.WriteAscii(canvas, "w\n");
        }

        /// <summary>
        /// M sets the miter limit, the ratio at which mitered joins are cut to bevels.
        /// </summary>
        static internal void WriteMiterLimit(System.IO.Stream canvas, double limit)
        {
            PdfTokenWriter.WriteNumber(canvas, limit);
            PdfTokenWriter.WriteAscii(canvas, "M\n");
        }

        /// <summary>
        /// J takes the cap style as an integer: 0 butt, 1 round, 2 square.
        /// </summary>
        static internal void WriteLineCap(System.IO.Stream canvas, int capStyle)
        {
            PdfTokenWriter.WriteNumber(canvas, capStyle);
            PdfTokenWriter.WriteAscii(canvas, "J\n");
        }

        /// <summary>
        /// j takes the join style: 0 miter, 1 round, 2 bevel.
        /// </summary>
        static internal void WriteLineJoin(System.IO.Stream canvas, int joinStyle)
        {
            PdfTokenWriter.WriteNumber(canvas, joinStyle);
            PdfTokenWriter.WriteAscii(canvas, "j\n");
        }

        /// <summary>
        /// d sets the dash array and phase. A null array writes the empty array with phase 0, which
        /// gives a solid line; otherwise the values go inside the brackets and dashphase follows.
        /// </summary>
        static internal void WriteDashPattern(System.IO.Stream canvas, double[] dashvalues, double dashphase)
        {
            if (dashvalues == null)
            {
                PdfTokenWriter.WriteAscii(canvas, "[] 0 d\n");
                return;
            }
            PdfTokenWriter.WriteAscii(canvas, "[");
            PdfTokenWriter.WriteNumber(canvas, dashvalues);
            PdfTokenWriter.WriteAscii(canvas, "] ");
            PdfTokenWriter.WriteNumber(canvas, dashphase);
            PdfTokenWriter.WriteAscii(canvas, "d\n");
        }

        /// <summary>
        /// Concatenates onto the current matrix with cm. The six values are positional: a, b, c, d,
        /// e, f.
        /// </summary>
        static internal void WriteConcatMatrix(System.IO.Stream canvas, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2, x3, y3);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
        }

        /// <summary>
        /// name is written as it stands, with no slash or escaping added, so it must already be a
        /// resource name such as /GS0.
        /// </summary>
        static internal void WriteGraphicsState(System.IO.Stream canvas, string name)
        {
            PdfTokenWriter.WriteAscii(canvas, name);
            PdfTokenWriter.WriteAscii(canvas, " gs\n");
        }

        /// <summary>
        /// q pushes the graphics state. Each q needs a matching WriteRestoreState (Q) on the same
        /// stream.
        /// </summary>
        static internal void WriteSaveState(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "q\n");
        }

        static internal void WriteRestoreState(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "Q\n");
        }

        /// <summary>
        /// W makes the current path the new clip under the nonzero rule, and n ends the path
        /// without painting it. Call this after the path is built; the clip applies to what is
        /// drawn next.
        /// </summary>
        static internal void WriteClip(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "W\nn\n");
        }

        /// <summary>
        /// Same as WriteClip, but with the even-odd rule (W*).
        /// </summary>
        static internal void WriteEvenOddClip(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "W*\nn\n");
        }

        /// <summary>
        /// CS selects the stroking color space by name, written as given.
        /// </summary>
        static internal void WriteStrokeColorSpace(System.IO.Stream canvas, string crName)
        {
            PdfTokenWriter.WriteAscii(canvas, crName);
            PdfTokenWriter.WriteAscii(canvas, " CS\n");
        }

        static internal void WriteFillColorSpace(System.IO.Stream canvas, string crName)
        {
            PdfTokenWriter.WriteAscii(canvas, crName);
            PdfTokenWriter.WriteAscii(canvas, " cs\n");
        }

        /// <summary>
        /// Writes valueCount components from origv, starting at index start, then the stroking
        /// operator supplied by the color space object. The number of components must suit that
        /// space.
        /// </summary>
        static internal void WriteStrokeColor(System.IO.Stream canvas, PdfColorSpace cs, double[] origv, int start, int valueCount)
        {
            PdfTokenWriter.WriteNumber(canvas, origv, start, valueCount);
            PdfTokenWriter.WriteAscii(canvas, cs.StrokeOperator + "\n");
        }

        /// <summary>
        /// SCN form, used for spaces such as Pattern. Components are written only when origvp is
        /// not null, and the pattern name only when pName is not null. A colored pattern passes
        /// just a name; an uncolored one passes both.
        /// </summary>
        static internal void WriteStrokeColorN(System.IO.Stream canvas, PdfColorSpace cs, string pName, double[] origvp, int start, int valueCount)
        {
            if (origvp != null)
            {
                PdfTokenWriter.WriteNumber(canvas, origvp, start, valueCount);
            }
            if (pName != null)
            {
                PdfTokenWriter.WriteAscii(canvas, pName + " ");
            }
            PdfTokenWriter.WriteAscii(canvas, "SCN\n");
        }

        /// <summary>
        /// Fill counterpart of WriteStrokeColor, using the space's fill operator.
        /// </summary>
        static internal void WriteFillColor(System.IO.Stream canvas, PdfColorSpace cs, double[] origv, int start, int valueCount)
        {
            PdfTokenWriter.WriteNumber(canvas, origv, start, valueCount);
            PdfTokenWriter.WriteAscii(canvas, cs.FillOperator + "\n");
        }

        /// <summary>
        /// Fill counterpart of WriteStrokeColorN, ending with scn.
        /// </summary>
        static internal void WriteFillColorN(System.IO.Stream canvas, PdfColorSpace cs, string pName, double[] origvp, int start, int valueCount)
        {
            if (origvp != null)
            {
                PdfTokenWriter.WriteNumber(canvas, origvp, start, valueCount);
            }
            if (pName != null)
            {
                PdfTokenWriter.WriteAscii(canvas, pName + " ");
            }
            PdfTokenWriter.WriteAscii(canvas, "scn\n");
        }

        /// <summary>
        /// S strokes the current path and ends it.
        /// </summary>
        static internal void WriteStroke(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "S\n");
        }

        /// <summary>
        /// f fills with the nonzero rule; f* below uses even-odd.
        /// </summary>
        static internal void WriteFill(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "f\n");
        }

        static internal void WriteEvenOddFill(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "f*\n");
        }

        /// <summary>
        /// B fills (nonzero) and then strokes the same path; B* uses even-odd.
        /// </summary>
        static internal void WriteFillStroke(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "B\n");
        }

        static internal void WriteEvenOddFillStroke(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "B*\n");
        }

        /// <summary>
        /// n ends the current path without painting it.
        /// </summary>
        static internal void WriteEndPath(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "n\n");
        }

        /// <summary>
        /// sh paints the named shading over the current clip region and needs no path.
        /// </summary>
        static internal void WriteShading(System.IO.Stream canvas, string sName)
        {
            PdfTokenWriter.WriteAscii(canvas, sName);
            PdfTokenWriter.WriteAscii(canvas, " sh\n");
        }

        /// <summary>
        /// h closes the current subpath with a straight line back to its start point.
        /// </summary>
        static internal void WriteClosePath(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "h\n");
        }

        static internal void WriteMoveTo(System.IO.Stream canvas, double x, double y)
        {
            PdfTokenWriter.WriteNumber(canvas, x, y);
            PdfTokenWriter.WriteAscii(canvas, "m\n");
        }

        static internal void WriteLineTo(System.IO.Stream canvas, double x, double y)
        {
            PdfTokenWriter.WriteNumber(canvas, x, y);
            PdfTokenWriter.WriteAscii(canvas, "l\n");
        }

        /// <summary>
        /// c adds a cubic Bezier from the current point. v below reuses the current point as the
        /// first control, and y reuses the end point as the second control.
        /// </summary>
        static internal void WriteCurveTo(System.IO.Stream canvas, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2, x3, y3);
            PdfTokenWriter.WriteAscii(canvas, "c\n");
        }

        static internal void WriteVCurveTo(System.IO.Stream canvas, double x1, double y1, double x2, double y2)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2);
            PdfTokenWriter.WriteAscii(canvas, "v\n");
        }

        static internal void WriteYCurveTo(System.IO.Stream canvas, double x1, double y1, double x2, double y2)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2);
            PdfTokenWriter.WriteAscii(canvas, "y\n");
        }

        /// <summary>
        /// Only builds the two-point path; a painting call such as WriteStroke must follow.
        /// </summary>
        static internal void WriteLine(System.IO.Stream canvas, double xv0, double yv0, double xv1, double yv1)
        {
            WriteMoveTo(canvas, xv0, yv0);
            WriteLineTo(canvas, xv1, yv1);
        }

        /// <summary>
        /// Rectangle as a closed path whose three far corners are turned by rotation degrees about (x,
        /// y), so it rotates around its first corner.
        /// </summary>
        static internal void WriteRectangle(System.IO.Stream canvas, double x, double y, double w, double h, double rotation)
        {
            // The corner (x, y) is the pivot and stays in place. Trace with x = 0, y = 0, w = 10,
            // h = 5 and rotation 90: (10, 0) turns to (0, -10), (10, 5) to (5, -10) and (0, 5) to
            // (5, 0), giving the path (0, 0), (0, -10), (5, -10), (5, 0).
            double x1, y1;
            RotatePoint(x, y, x + w, y, rotation, out x1, out y1);
            double x2, y2;
            RotatePoint(x, y, x + w, y + h, rotation, out x2, out y2);
            double x3, y3;
            RotatePoint(x, y, x, y + h, rotation, out x3, out y3);
            WriteMoveTo(canvas, x, y);
            WriteLineTo(canvas, x1, y1);
            WriteLineTo(canvas, x2, y2);
            WriteLineTo(canvas, x3, y3);
            WriteClosePath(canvas);
        }

        /// <summary>
        /// Rectangle with corners cut by rx and ry, turned by rotation degrees about (x, y).
        /// Each corner is drawn as a 'y' curve with the sharp corner as its only control point. x0
        /// and y0 are not passed to the rotation, and the path is not closed with h.
        /// </summary>
        static internal void WriteCurvedCornerRectangle(System.IO.Stream canvas, double x, double y, double w, double h, double rx, double ry, double rotation)
        {
            // Corners run anticlockwise from (x, y) in a y-up space: the pivot, then right, far,
            // and upper-left. Horizontal sides are trimmed by rx/2 at each end and vertical sides
            // by ry/2.
            double x0 = x;
            double y0 = y;
            double x1 = x + w;
            double y1 = y;
            double x2 = x + w;
            double y2 = y + h;
            double x3 = x;
            double y3 = y + h;
            // All trimmed points are derived here from the unturned corners. This must come before
            // the RotatePoint calls below, which overwrite x1 to y3 in place.
            double xBottomStart = x0 + rx / 2;
            double yBottomStart = y0;
            double xBottomEnd = x1 - rx / 2;
            double yBottomEnd = y1;
            double xRightStart = x1;
            double yRightStart = y1 + ry / 2;
            double xRightEnd = x2;
            double yRightEnd = y2 - ry / 2;
            double xTopStart = x2 - rx / 2;
            double yTopStart = y2;
            double xTopEnd = x3 + rx / 2;
            double yTopEnd = y3;
            double xLeftStart = x3;
            double yLeftStart = y3 - ry / 2;
            double xLeftEnd = x0;
            double yLeftEnd = y0 + ry / 2;
            // The pivot corner (x0, y0) equals (x, y), and RotatePoint returns a point at the
            // pivot unchanged, so it needs no call.
            RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
            RotatePoint(x, y, x2, y2, rotation, out x2, out y2);
            RotatePoint(x, y, x3, y3, rotation, out x3, out y3);
            RotatePoint(x, y, xBottomStart, yBottomStart, rotation, out xBottomStart, out yBottomStart);
            RotatePoint(x, y, xBottomEnd, yBottomEnd, rotation, out xBottomEnd, out yBottomEnd);
            RotatePoint(x, y, xRightStart, yRightStart, rotation, out xRightStart, out yRightStart);
            RotatePoint(x, y, xRightEnd, yRightEnd, rotation, out xRightEnd, out yRightEnd);
            RotatePoint(x, y, xTopStart, yTopStart, rotation, out xTopStart, out yTopStart);
            RotatePoint(x, y, xTopEnd, yTopEnd, rotation, out xTopEnd, out yTopEnd);
            RotatePoint(x, y, xLeftStart, yLeftStart, rotation, out xLeftStart, out yLeftStart);
            RotatePoint(x, y, xLeftEnd, yLeftEnd, rotation, out xLeftEnd, out yLeftEnd);
            // Path order: bottom side, bend at (x1, y1), right side, far bend, top side,
            // upper-left bend, left side, and a last bend through the pivot corner back to the
            // start. With y, the end point doubles as the second control, so each bend is pulled
            // only toward its sharp corner.
            WriteMoveTo(canvas, xBottomStart, yBottomStart);
            WriteLineTo(canvas, xBottomEnd, yBottomEnd);
            WriteYCurveTo(canvas, x1, y1, xRightStart, yRightStart);
            WriteLineTo(canvas, xRightEnd, yRightEnd);
            WriteYCurveTo(canvas, x2, y2, xTopStart, yTopStart);
            WriteLineTo(canvas, xTopEnd, yTopEnd);
            WriteYCurveTo(canvas, x3, y3, xLeftStart, yLeftStart);
            WriteLineTo(canvas, xLeftEnd, yLeftEnd);
            WriteYCurveTo(canvas, x0, y0, xBottomStart, yBottomStart);
        }

        /// <summary>
        /// Rounded rectangle with corner radii rx/2 and ry/2, built from four straight sides and
        /// four quarter-curves, then turned by rotation degrees about (x, y). The path ends
        /// back on its start point, with no h.
        /// </summary>
        static internal void WriteRoundedRectangle(System.IO.Stream canvas, double x, double y, double w, double h, double rx, double ry, double rotation)
        {
            // 0.55 is close to the 0.5523 that SplitArc's handle formula gives for 90 degrees, so
            // each corner is near an elliptical quarter.
            double k = 0.55;
            double hw = rx / 2.0;
            double hh = ry / 2.0;

            // Example: x = 0, y = 0, w = 100, h = 50 and rx = ry = 20 give hw = hh = 10. The path
            // starts at (10, 0), runs to (90, 0), and curves to (100, 10) through the controls
            // (95.5, 0) and (100, 4.5).
            double xStart = x + hw;
            double yStart = y;
            double xBottomEnd = x + w - hw;
            double yBottomEnd = y;
            double xBottomBcp1 = xBottomEnd + k * hw;
            double yBottomBcp1 = y;
            double xBottomBcp2 = x + w;
            double yBottomBcp2 = y + hh - k * hh;
            double xBottomBezier = x + w;
            double yBottomBezier = y + hh;

            double xRightEnd = x + w;
            double yRightEnd = y + h - hh;
            double xRightBcp1 = x + w;
            double yRightBcp1 = yRightEnd + k * hh;
            double xRightBcp2 = x + w - hw + k * hw;
            double yRightBcp2 = y + h;
            double xRightBezier = x + w - hw;
            double yRightBezier = y + h;

            double xTopEnd = x + hw;
            double yTopEnd = y + h;
            double xTopBcp1 = xTopEnd - k * hw;
            double yTopBcp1 = y + h;
            double xTopBcp2 = x;
            double yTopBcp2 = y + h - hh + k * hh;
            double xTopBezier = x;
            double yTopBezier = y + h - hh;

            double xLeftEnd = x;
            double yLeftEnd = y + hh;
            double xLeftBcp1 = x;
            double yLeftBcp1 = y + hh - k * hh;
            double xLeftBcp2 = x + hw - k * hw;
            double yLeftBcp2 = y;
            // The last curve's end is copied from the start before either is turned. Both then go
            // through the same RotatePoint call, so the path ends on exactly the start point.
            double xLeftBezier = xStart;
            double yLeftBezier = yStart;

            RotatePoint(x, y, xStart, yStart, rotation, out xStart, out yStart);
            RotatePoint(x, y, xBottomEnd, yBottomEnd, rotation, out xBottomEnd, out yBottomEnd);
            RotatePoint(x, y, xBottomBcp1, yBottomBcp1, rotation, out xBottomBcp1, out yBottomBcp1);
            RotatePoint(x, y, xBottomBcp2, yBottomBcp2, rotation, out xBottomBcp2, out yBottomBcp2);
            RotatePoint(x, y, xBottomBezier, yBottomBezier, rotation, out xBottomBezier, out yBottomBezier);

            RotatePoint(x, y, xRightEnd, yRightEnd, rotation, out xRightEnd, out yRightEnd);
            RotatePoint(x, y, xRightBcp1, yRightBcp1, rotation, out xRightBcp1, out yRightBcp1);
            RotatePoint(x, y, xRightBcp2, yRightBcp2, rotation, out xRightBcp2, out yRightBcp2);
            RotatePoint(x, y, xRightBezier, yRightBezier, rotation, out xRightBezier, out yRightBezier);

            RotatePoint(x, y, xTopEnd, yTopEnd, rotation, out xTopEnd, out yTopEnd);
            RotatePoint(x, y, xTopBcp1, yTopBcp1, rotation, out xTopBcp1, out yTopBcp1);
            RotatePoint(x, y, xTopBcp2, yTopBcp2, rotation, out xTopBcp2, out yTopBcp2);
            RotatePoint(x, y, xTopBezier, yTopBezier, rotation, out xTopBezier, out yTopBezier);

            RotatePoint(x, y, xLeftEnd, yLeftEnd, rotation, out xLeftEnd, out yLeftEnd);
            RotatePoint(x, y, xLeftBcp1, yLeftBcp1, rotation, out xLeftBcp1, out yLeftBcp1);
            RotatePoint(x, y, xLeftBcp2, yLeftBcp2, rotation, out xLeftBcp2, out yLeftBcp2);
            RotatePoint(x, y, xLeftBezier, yLeftBezier, rotation, out xLeftBezier, out yLeftBezier);

            WriteMoveTo(canvas, xStart, yStart);
            WriteLineTo(canvas, xBottomEnd, yBottomEnd);
            WriteCurveTo(canvas, xBottomBcp1, yBottomBcp1, xBottomBcp2, yBottomBcp2, xBottomBezier, yBottomBezier);
            WriteLineTo(canvas, xRightEnd, yRightEnd);
            WriteCurveTo(canvas, xRightBcp1, yRightBcp1, xRightBcp2, yRightBcp2, xRightBezier, yRightBezier);
            WriteLineTo(canvas, xTopEnd, yTopEnd);
            WriteCurveTo(canvas, xTopBcp1, yTopBcp1, xTopBcp2, yTopBcp2, xTopBezier, yTopBezier);
            WriteLineTo(canvas, xLeftEnd, yLeftEnd);
            WriteCurveTo(canvas, xLeftBcp1, yLeftBcp1, xLeftBcp2, yLeftBcp2, xLeftBezier, yLeftBezier);
        }

        /// <summary>
        /// waypoints is a flat x, y list. It needs at least one pair and an even length, since each
        /// step reads i and i + 1. Example: {0, 0, 10, 0, 10, 10} writes m, then two l, then h,
        /// giving a closed triangle.
        /// </summary>
        static internal void WritePolygon(System.IO.Stream canvas, double[] waypoints)
        {
            WriteMoveTo(canvas, waypoints[0], waypoints[1]);
            for (int i = 2; i < waypoints.Length; i += 2)
            {
                WriteLineTo(canvas, waypoints[i], waypoints[i + 1]);
            }
            WriteClosePath(canvas);
        }

        /// <summary>
        /// All polygons go into one path as separate closed subpaths. The fill operator chosen next
        /// (nonzero f or even-odd f*) decides whether inner ones show as holes.
        /// </summary>
        static internal void WritePolygons(System.IO.Stream canvas, double[][] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                WritePolygon(canvas, points[i]);
            }
        }

        /// <summary>
        /// Ellipse filling the box, drawn as four quarter Bezier curves starting at the right
        /// middle point and turned by rotation degrees about (x, y).
        /// </summary>
        static internal void WriteEllipse(System.IO.Stream canvas, double x, double y, double w, double h, double rotation)
        {
            // Same 0.55 handle factor as in WriteRoundedRectangle; hw and hh are the two radii.
            double k = 0.55;
            double hw = w / 2.0;
            double hh = h / 2.0;

            // Point 1 is the right-middle start. Points 2 to 12 are the controls and ends of four
            // curves through top middle, left middle and bottom middle, and the last curve ends
            // back on point 1. Example: x = 0, y = 0, w = 20, h = 10 starts at (20, 5), and the
            // first curve passes (20, 7.75) and (15.5, 10) to reach (10, 10).
            double x1 = x + w;
            double y1 = y + hh;
            double x2 = x + w;
            double y2 = y + hh + k * hh;
            double x3 = x + hw + k * hw;
            double y3 = y + h;
            double x4 = x + hw;
            double y4 = y + h;
            double x5 = x + hw - k * hw;
            double y5 = y + h;
            double x6 = x;
            double y6 = y + hh + k * hh;
            double x7 = x;
            double y7 = y + hh;
            double x8 = x;
            double y8 = y + hh - k * hh;
            double x9 = x + hw - k * hw;
            double y9 = y;
            double x10 = x + hw;
            double y10 = y;
            double x11 = x + hw + k * hw;
            double y11 = y;
            double x12 = x + w;
            double y12 = y + hh - k * hh;

            RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
            RotatePoint(x, y, x2, y2, rotation, out x2, out y2);
            RotatePoint(x, y, x3, y3, rotation, out x3, out y3);
            RotatePoint(x, y, x4, y4, rotation, out x4, out y4);
            RotatePoint(x, y, x5, y5, rotation, out x5, out y5);
            RotatePoint(x, y, x6, y6, rotation, out x6, out y6);
            RotatePoint(x, y, x7, y7, rotation, out x7, out y7);
            RotatePoint(x, y, x8, y8, rotation, out x8, out y8);
            RotatePoint(x, y, x9, y9, rotation, out x9, out y9);
            RotatePoint(x, y, x10, y10, rotation, out x10, out y10);
            RotatePoint(x, y, x11, y11, rotation, out x11, out y11);
            RotatePoint(x, y, x12, y12, rotation, out x12, out y12);
            WriteMoveTo(canvas, x1, y1);
            WriteCurveTo(canvas, x2, y2, x3, y3, x4, y4);
            WriteCurveTo(canvas, x5, y5, x6, y6, x7, y7);
            WriteCurveTo(canvas, x8, y8, x9, y9, x10, y10);
            // Ends on the start point itself, so the ellipse is closed without h.
            WriteCurveTo(canvas, x11, y11, x12, y12, x1, y1);
        }

        /// <summary>
        /// Arc like the splitter above, turned by rotation degrees about (x, y). arcType 0 leaves an
        /// open arc, 1 is a pie slice drawn from the centre and then closed, and 2 is a chord
        /// closed straight back to the start.
        /// </summary>
        static internal void WriteArc(System.IO.Stream canvas, double x, double y, double w, double h, double a0, double a1, double rotation, int arcType)
        {
            double a;
            int n;
            // Piece count and angle follow the same rule as SplitArc, so a1 = 180 gives two
            // 90-degree pieces. k below is the same handle length.
            if (Math.Abs(a1) <= 90)
            {
                a = a1;
                n = 1;
            }
            else
            {
                n = (int)Math.Ceiling(Math.Abs(a1) / 90);
                a = a1 / n;
            }

            double hw = w / 2.0;
            double hh = h / 2.0;
            double a_rad = (a * Math.PI) / 360.0;
            double k = Math.Abs(1.3333333333333333 * (1 - Math.Cos(a_rad)) / Math.Sin(a_rad));
            bool first = true;

            for (int i = 0; i < n; i++)
            {
                // The centre is recomputed on every pass because the RotatePoint call below
                // overwrites cx and cy in place. Without this, each later piece would turn an
                // already turned centre.
                double cx = x + w / 2.0;
                double cy = y + h / 2.0;
                double a0_rad = ((a0 + i * a) * Math.PI) / 180.0;
                double a1_rad = ((a0 + (i + 1) * a) * Math.PI) / 180.0;
                double ca0 = (double)Math.Cos(a0_rad);
                double ca1 = (double)Math.Cos(a1_rad);
                double sa0 = (double)Math.Sin(a0_rad);
                double sa1 = (double)Math.Sin(a1_rad);
                double[] p = null;
                if (a > 0)
                {
                    p = new double[] { cx + hw * ca0, cy - hh * sa0, cx + hw * (ca0 - k * sa0), cy - hh * (sa0 + k * ca0), cx + hw * (ca1 + k * sa1), cy - hh * (sa1 - k * ca1), cx + hw * ca1, cy - hh * sa1 };
                }
                else
                {
                    p = new double[] { cx + hw * ca0, cy - hh * sa0, cx + hw * (ca0 + k * sa0), cy - hh * (sa0 - k * ca0), cx + hw * (ca1 - k * sa1), cy - hh * (sa1 + k * ca1), cx + hw * ca1, cy - hh * sa1 };
                }

                // The turned centre is used only by the pie case (arcType 1), where the path
                // starts there.
                RotatePoint(x, y, cx, cy, rotation, out cx, out cy);
                RotatePoint(x, y, p[0], p[1], rotation, out p[0], out p[1]);
                RotatePoint(x, y, p[2], p[3], rotation, out p[2], out p[3]);
                RotatePoint(x, y, p[4], p[5], rotation, out p[4], out p[5]);
                RotatePoint(x, y, p[6], p[7], rotation, out p[6], out p[7]);
                // The start is written once, on the first piece. Later pieces begin where the
                // previous curve ended, so only their c operator is written.
                if (first)
                {
                    switch (arcType)
                    {
                        case 0:
                        case 2:
                            WriteMoveTo(canvas, p[0], p[1]);
                            break;
                        case 1:
                            WriteMoveTo(canvas, cx, cy);
                            WriteLineTo(canvas, p[0], p[1]);
                            break;
                    }

                    first = false;
                }
                WriteCurveTo(canvas, p[2], p[3], p[4], p[5], p[6], p[7]);
            }
            // Pie and chord both close with h. The pie's closing line runs back to the centre it
            // started from; the chord's runs straight back to the arc's first point. An open arc
            // (0) is left unclosed.
            if (arcType == 1 || arcType == 2)
            {
                WriteClosePath(canvas);
            }
        }

        /// <summary>
        /// Starts a new subpath at (x, y) and adds one cubic ending at (ex, ey).
        /// </summary>
        static internal void WriteBezierCurve(System.IO.Stream canvas, double x, double y, double cp1x, double cp1y, double cp2x, double cp2y, double ex, double ey)
        {
            WriteMoveTo(canvas, x, y);
            WriteCurveTo(canvas, cp1x, cp1y, cp2x, cp2y, ex, ey);
        }

        /// <summary>
        /// waypoints holds a start pair followed by six numbers per curve, so its length must be 2
        /// + 6*m. Example: 14 values give a move and two curves, read at i = 2 and i = 8, and the
        /// path is then closed with h.
        /// </summary>
        static internal void WriteClosedBezierPath(System.IO.Stream canvas, double[] waypoints)
        {
            WriteMoveTo(canvas, waypoints[0], waypoints[1]);
            for (int i = 2; i < waypoints.Length; i += 6)
            {
                WriteCurveTo(canvas, waypoints[i], waypoints[i + 1], waypoints[i + 2], waypoints[i + 3], waypoints[i + 4], waypoints[i + 5]);
            }
            WriteClosePath(canvas);
        }

        /// <summary>
        /// Places image name in a box turned by a degrees. verticalFlip and horizontalFlip are expected to be 1
        /// or -1: each -1 mirrors one axis, and the origin is moved to the matching corner so the
        /// mirrored image stays inside the same box.
        /// </summary>
        static internal void WriteImage(System.IO.Stream canvas, string name, double x, double y, double w, double h, double a, double scaleX, double scaleY, int verticalFlip, int horizontalFlip)
        {
            // The angle is negated so that the cm matrix below, [cb sb -sb cb], turns the box the
            // same way a positive angle turns shapes through RotatePoint in the other writers.
            a = -a;
            double beta_rad = Math.PI * a / 180;
            double sb = Math.Sin(beta_rad);
            double cb = Math.Cos(beta_rad);
            // The default origin is the corner (x, y + h) turned about (x, y) by the same angle:
            // (0, h) turned gives (-h*sin, h*cos). The scale below flips y, so the image runs
            // downward from there. Example: a = 0, x = 10, y = 20, h = 50 gives the origin (10,
            // 70).
            double xf = x - h * sb;
            double yf = y + h * cb;
            // With flips, the origin moves to the corner the mirrored image grows from. Both flips
            // use the turned (x + w, y), vertical alone uses (x, y), and horizontal alone uses the
            // turned (x + w, y + h). RotatePoint gets -a, which undoes the negation above.
            if (verticalFlip == -1 && horizontalFlip == -1)
            {
                RotatePoint(x, y, x + w, y, -a, out xf, out yf);
            }
            else if (verticalFlip == -1)
            {
                xf = x;
                yf = y;
            }
            else if (horizontalFlip == -1)
            {
                RotatePoint(x, y, x + w, y + h, -a, out xf, out yf);
            }
            // q and Q bracket the two cm operators, so the placement matrix does not carry into
            // later drawing.
            PdfTokenWriter.WriteAscii(canvas, "q\n");
            PdfTokenWriter.WriteNumber(canvas, cb, sb, -sb, cb, xf, yf);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
            // The second matrix scales by the box size (scaleX wide, scaleY high) and flips y, so the
            // image draws upright.
            PdfTokenWriter.WriteNumber(canvas, scaleX * horizontalFlip, 0, 0, -scaleY * verticalFlip, 0, 0);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
            // Do paints the named XObject into the unit square of the current space. name must be
            // a resource name, since it is written as given.
            PdfTokenWriter.WriteAscii(canvas, name + " Do\nQ\n");
        }

        /// <summary>
        /// Writes one complete text object: BT with its matrix and rendering mode, then the font,
        /// then the TJ array, then ET. commands are the already-built bytes that go between the
        /// array's brackets.
        /// </summary>
        static internal void WriteText(System.IO.Stream canvas, byte[] commands, string fName, double fSize, int renderingMode, double x, double y, double rotation)
        {
            WriteBeginText(canvas, renderingMode, x, y, rotation);
            WriteFont(canvas, fName, fSize);
            WriteShowTextArray(canvas, commands);
            WriteEndText(canvas);
        }

        /// <summary>
        /// Starts a text object. The text matrix has a y flip built in, so glyphs stay upright in a
        /// y-down space; x and y are the text origin and rotation the turn angle in degrees. The int
        /// parameter is written as the rendering mode (Tr).
        /// </summary>
        static internal void WriteBeginText(System.IO.Stream canvas, int renderingMode, double x, double y, double rotation)
        {
            // Negated so the matrix turns text the same way a positive angle turns shapes in the
            // other writers. The fourth entry, -cb, flips y: with rotation 0 the matrix is 1 0 0
            // -1 x y.
            rotation = -rotation;
            double beta_rad = Math.PI * rotation / 180;
            double sb = Math.Sin(beta_rad);
            double cb = Math.Cos(beta_rad);
            PdfTokenWriter.WriteAscii(canvas, "BT\n");
            PdfTokenWriter.WriteNumber(canvas, cb, sb, sb, -cb, x, y);
            PdfTokenWriter.WriteAscii(canvas, "Tm\n");
            // PDF rendering modes run from 0 to 7; for example, 0 fills, 1 strokes and 3 draws
            // nothing visible.
            PdfTokenWriter.WriteAscii(canvas, renderingMode + " Tr\n");
        }

        static internal void WriteTextRenderingMode(System.IO.Stream canvas, int renderingMode)
        {
            PdfTokenWriter.WriteInteger(canvas, renderingMode);
            PdfTokenWriter.WriteAscii(canvas, "Tr\n");
        }

        /// <summary>
        /// characters are copied byte for byte between the brackets, so they must already be valid
        /// TJ array content: strings and spacing numbers. The single byte written first opens the
        /// array, and the ] before TJ closes it.
        /// </summary>
        static internal void WriteShowTextArray(System.IO.Stream canvas, byte[] characters)
        {
            canvas.WriteByte(0x5B);
            canvas.Write(characters, 0, characters.Length);
            PdfTokenWriter.WriteAscii(canvas, "] TJ\n");
        }

        /// <summary>
        /// Tw adds wSpace to each single-byte space character (code 32).
        /// </summary>
        static internal void WriteWordSpacing(System.IO.Stream canvas, double wSpace)
        {
            PdfTokenWriter.WriteNumber(canvas, wSpace);
            PdfTokenWriter.WriteAscii(canvas, "Tw\n");
        }

        /// <summary>
        /// Td moves to the start of the next line, offset by (l, t) from the start of the current
        /// line in text space. Under the flipped matrix from WriteBeginText with rotation 0, a
        /// positive t moves toward smaller page y.
        /// </summary>
        static internal void WriteMoveTextPosition(System.IO.Stream canvas, double l, double t)
        {
            PdfTokenWriter.WriteNumber(canvas, l, t);
            PdfTokenWriter.WriteAscii(canvas, "Td\n");
        }

        /// <summary>
        /// name is written as given with a space, then the size, then Tf. A font must be set inside
        /// BT before any show operator.
        /// </summary>
        static internal void WriteFont(System.IO.Stream canvas, string name, double size)
        {
            PdfTokenWriter.WriteAscii(canvas, name + " ");
            PdfTokenWriter.WriteNumber(canvas, size);
            PdfTokenWriter.WriteAscii(canvas, "Tf\n");
        }

        static internal void WriteEndText(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "ET\n");
        }

        /// <summary>
        /// Tc adds charSpacing text-space units after each glyph.
        /// </summary>
        static internal void WriteCharacterSpacing(System.IO.Stream canvas, double charSpacing)
        {
            PdfTokenWriter.WriteNumber(canvas, charSpacing);
            PdfTokenWriter.WriteAscii(canvas, "Tc\n");
        }

        /// <summary>
        /// Tz takes a percentage; 100 is normal width.
        /// </summary>
        static internal void WriteHorizontalScaling(System.IO.Stream canvas, double horizontalScale)
        {
            PdfTokenWriter.WriteNumber(canvas, horizontalScale);
            PdfTokenWriter.WriteAscii(canvas, "Tz\n");
        }

        /// <summary>
        /// The name goes through PdfLexerUtils.EscapeName, together with whether it already starts
        /// with a slash. A null name throws at StartsWith before anything is written. Pair with
        /// WriteEndMarkedContent.
        /// </summary>
        static internal void WriteBeginMarkedContent(System.IO.Stream canvas, string name)
        {
            string s = PdfLexerUtils.EscapeName(name, name.StartsWith("/"));
            PdfTokenWriter.WriteAscii(canvas, s + " BMC\n");
        }

        static internal void WriteBeginMarkedContent(System.IO.Stream canvas, string name, PdfCosDictionary properties)
        {
            string s = PdfLexerUtils.EscapeName(name, name.StartsWith("/"));
            PdfTokenWriter.WriteAscii(canvas, s + " ");
            SaveContext v = new SaveContext(0, canvas, new NoSecurityHandler(), false);
            properties.WriteTo(v, 0L);
            PdfTokenWriter.WriteAscii(canvas, " BDC\n");
        }

        /// <summary>
        /// Tags content as optional. name is written as given, so it must be the properties
        /// resource name of the group, slash included. Close with WriteEndMarkedContent.
        /// </summary>
        static internal void WriteBeginOptionalContent(System.IO.Stream canvas, string name)
        {
            PdfTokenWriter.WriteAscii(canvas, "/OC " + name + " BDC\n");
        }

        /// <summary>
        /// EMC closes the most recent BMC or BDC.
        /// </summary>
        static internal void WriteEndMarkedContent(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "EMC\n");
        }
    }
}
