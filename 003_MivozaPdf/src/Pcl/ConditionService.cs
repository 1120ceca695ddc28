using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class ConditionService
    {
        static internal void PublishFunction(double a, double b, double c, double d, double r, out double oX, out double oY)
        {
            oX = c;
            oY = d;
            // Rotates point (c, d) about centre (a, b) by r degrees; the radius is kept and only
            // the angle changes. The y difference is taken as b - d because y grows downward here,
            // so a positive r turns the point counter-clockwise on screen. Example: centre (0, 0),
            // point (10, 0), r = 90 gives (0, -10).
            double oldr = Math.Sqrt((c - a) * (c - a) + (d - b) * (d - b));
            // Angle of the point as seen from the centre, in degrees; Atan2 covers all four
            // quadrants and gives 0 when both differences are zero, so the centre itself maps to
            // itself.
            double beta = Math.Atan2(b - d, c - a) * 180 / Math.PI;
            beta = beta + r;
            oX = a + oldr * Math.Cos(beta * Math.PI / 180);
            oY = b - oldr * Math.Sin(beta * Math.PI / 180);
        }

        static internal double UpdateProject(double[] mat)
        {
            PdfMatrix m = new PdfMatrix(mat);
            return m.GetRotationAngle();
        }

        /// <summary>
        /// Matrix that moves the box's origin corner to zero for a page turned 0, 90, 180 or 270
        /// degrees; box is read as [x0, y0, x1, y1]. Any other angle returns null.
        /// </summary>
        static internal double[] ToggleControl(double[] box, int computer)
        {
            double[] mat = null;
            switch (computer)
            {
                case 0:
                    mat = new double[] { 1, 0, 0, 1, -box[0], -box[1] };
                    break;
                case 90:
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
        /// True when any part of the polygon is left after clipping to the rectangle, that is when
        /// they overlap by more than a touch.
        /// </summary>
        static internal bool InsertServer(PdfStandardRectangle filter, PdfPoint[] points)
        {
            PdfPoint[] points2 = filter.OrderActivity(points);

            return points2.Length > 0;
        }

        /// <summary>
        /// Clips a polygon to the rectangle given by two corners, filter[0] the low corner and
        /// filter[1] the high one, one edge at a time: top (y &lt;= max), right (x &lt;= max),
        /// bottom (y &gt;= min), left (x &gt;= min). Each pass takes the closed polygon from the
        /// one before, so an empty list passes straight through and gives an empty result.
        /// </summary>
        static internal PdfPoint[] OrderActivity(PdfPoint[] filter, PdfPoint[] points)
        {
            List<PdfPoint> pL = ReplaceEditor(filter[1].Y, new List<PdfPoint>(points));
            pL = LoadPane(filter[1].X, pL);
            pL = UncheckDisk(filter[0].Y, pL);
            pL = PrintCondition(filter[0].X, pL);
            return pL.ToArray();
        }

        /// <summary>
        /// One clipping pass against a horizontal line, keeping points with Y &lt;= filter. Each
        /// edge wraps from the last point back to the first. A crossing point is added only when
        /// the edge strictly crosses the line; a vertex lying exactly on the line is kept as it is
        /// and adds no extra point.
        /// </summary>
        static List<PdfPoint> ReplaceEditor(double filter, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.Y <= filter)
                {
                    pL.Add(p1);
                }
                if ((p1.Y < filter && p2.Y > filter) || (p1.Y > filter && p2.Y < filter))
                {
                    if (p1.X == p2.X)
                    {
                        pL.Add(new PdfPoint(p1.X, filter));
                    }
                    else
                    {
                        PdfPoint iP = CleanSymbol(filter, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Same pass against a vertical line, keeping points with X &lt;= filter; an edge with
        /// equal Y is clipped at its own Y so no slope is needed.
        /// </summary>
        static List<PdfPoint> LoadPane(double filter, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.X <= filter)
                {
                    pL.Add(p1);
                }
                if ((p1.X < filter && p2.X > filter) || (p1.X > filter && p2.X < filter))
                {
                    if (p1.Y == p2.Y)
                    {
                        pL.Add(new PdfPoint(filter, p1.Y));
                    }
                    else
                    {
                        PdfPoint iP = BuildResource(filter, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Horizontal pass keeping points with Y &gt;= filter; the crossing test is the same strict
        /// test as in the upper pass.
        /// </summary>
        static List<PdfPoint> UncheckDisk(double filter, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.Y >= filter)
                {
                    pL.Add(p1);
                }
                if (((p1.Y > filter && p2.Y < filter) || (p1.Y < filter && p2.Y > filter)))
                {
                    if (p1.X == p2.X)
                    {
                        pL.Add(new PdfPoint(p1.X, filter));
                    }
                    else
                    {
                        PdfPoint iP = CleanSymbol(filter, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        /// <summary>
        /// Vertical pass keeping points with X &gt;= filter.
        /// </summary>
        static List<PdfPoint> PrintCondition(double filter, List<PdfPoint> points)
        {
            List<PdfPoint> pL = new List<PdfPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint p1 = points[i];
                PdfPoint p2 = i == points.Count - 1 ? points[0] : points[i + 1];
                if (p1.X >= filter)
                {
                    pL.Add(p1);
                }
                if ((p1.X < filter && p2.X > filter) || (p1.X > filter && p2.X < filter))
                {
                    if (p1.Y == p2.Y)
                    {
                        pL.Add(new PdfPoint(filter, p1.Y));
                    }
                    else
                    {
                        PdfPoint iP = BuildResource(filter, p1, p2);
                        pL.Add(iP);
                    }
                }
            }
            return pL;
        }

        static PdfPoint BuildResource(double filter, PdfPoint point1, PdfPoint point2)
        {
            double a = 0;
            double b = 0;
            DisableBitmap(point1, point2, out a, out b);
            // Evaluates the line at the vertical boundary x = filter to get the crossing point.
            return new PdfPoint(filter, a * filter + b);
        }

        static PdfPoint CleanSymbol(double filter, PdfPoint point1, PdfPoint point2)
        {
            double a = 0;
            double b = 0;
            DisableBitmap(point1, point2, out a, out b);
            // Solves y = a*x + b for x at the horizontal boundary. The Y crossing test guarantees
            // the Y values differ, so a is not zero here; the equal-X case is handled by the
            // caller before this is reached.
            return new PdfPoint((filter - b) / a, filter);
        }

        static private void DisableBitmap(PdfPoint point1, PdfPoint point2, out double a, out double b)
        {
            // Slope and intercept of the line through the two points (y = a*x + b). Callers only
            // reach this when the X values differ or when crossing a horizontal boundary, so the
            // division by point2.X - point1.X is never by zero on those paths.
            a = (point2.Y - point1.Y) / (point2.X - point1.X);
            b = (point1.Y * point2.X - point2.Y * point1.X) / (point2.X - point1.X);
        }

        /// <summary>
        /// Splits an arc of a1 degrees that starts at a0 on the ellipse inside the box (f0, f1, w,
        /// h) into n cubic Bezier pieces of at most 90 degrees each. Each piece fills 8 values:
        /// start point, two control points, end point. Example: a1 = 200 gives n = 3 pieces of
        /// about 66.7 degrees.
        /// </summary>
        static internal double[] TogglePlugin(double f0, double f1, double w, double h, double a0, double a1)
        {
            double a;
            int n;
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
            // Half of the piece angle in radians; the divisor 360 rather than 180 already halves
            // it.
            double a_rad = (a * Math.PI) / 360.0;
            // Control-handle length for a unit circle, 4/3 * (1 - cos(t)) / sin(t) with t half the
            // piece angle; about 0.5523 for a 90 degree piece. An a1 of 0 gives 0/0 here, which is
            // NaN.
            double k = Math.Abs(1.3333333333333333 * (1 - Math.Cos(a_rad)) / Math.Sin(a_rad));

            for (int i = 0; i < n; i++)
            {
                double cx = f0 + w / 2.0;
                double cy = f1 + h / 2.0;
                double a0_rad = ((a0 + i * a) * Math.PI) / 180.0;
                double a1_rad = ((a0 + (i + 1) * a) * Math.PI) / 180.0;
                double ca0 = (double)Math.Cos(a0_rad);
                double ca1 = (double)Math.Cos(a1_rad);
                double sa0 = (double)Math.Sin(a0_rad);
                double sa1 = (double)Math.Sin(a1_rad);

                // The sign of the sweep decides on which side of the radius the handles are
                // placed, so both directions keep the tangent along the path.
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
        /// Sets up a y-flipped space for a page turned by computer degrees: it moves to a corner
        /// taken from x, y, w and h, rotates, and then mirrors y. Angles other than 0, 90, 180, 270
        /// and -90 write nothing.
        /// </summary>
        static internal void HideWindow(System.IO.Stream Value, double x, double y, double w, double h, int computer)
        {
            if (computer == 0)
            {
                PdfTokenWriter.WriteAscii(Value, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(Value, x, h);
                PdfTokenWriter.WriteAscii(Value, "cm\n");
                PdfTokenWriter.WriteAscii(Value, "1 0 0 -1 0 0 cm\n");
            }
            if (computer == 90)
            {
                PdfTokenWriter.WriteAscii(Value, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(Value, x, y);
                PdfTokenWriter.WriteAscii(Value, "cm\n");
                PdfTokenWriter.WriteAscii(Value, "0 1 -1 0 0 0 cm\n");
                PdfTokenWriter.WriteAscii(Value, "1 0 0 -1 0 0 cm\n");
            }
            if (computer == 180)
            {
                PdfTokenWriter.WriteAscii(Value, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(Value, w, y);
                PdfTokenWriter.WriteAscii(Value, "cm\n");
                PdfTokenWriter.WriteAscii(Value, "-1 0 0 1 0 0 cm\n");
            }
            if (computer == 270 || computer == -90)
            {
                PdfTokenWriter.WriteAscii(Value, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(Value, w, h);
                PdfTokenWriter.WriteAscii(Value, "cm\n");
                PdfTokenWriter.WriteAscii(Value, "0 -1 1 0 0 0 cm\n");
                PdfTokenWriter.WriteAscii(Value, "1 0 0 -1 0 0 cm\n");
            }
        }

        static internal void ReduceStub(System.IO.Stream canvas, double width)
        {
            PdfTokenWriter.WriteNumber(canvas, width);
            PdfTokenWriter.WriteAscii(canvas, "w\n");
        }

        static internal void UnregisterDevice(System.IO.Stream canvas, double limit)
        {
            PdfTokenWriter.WriteNumber(canvas, limit);
            PdfTokenWriter.WriteAscii(canvas, "M\n");
        }

        static internal void ClearBuilder(System.IO.Stream canvas, int capStyle)
        {
            PdfTokenWriter.WriteNumber(canvas, capStyle);
            PdfTokenWriter.WriteAscii(canvas, "J\n");
        }

        static internal void EnableClient(System.IO.Stream canvas, int joinStyle)
        {
            PdfTokenWriter.WriteNumber(canvas, joinStyle);
            PdfTokenWriter.WriteAscii(canvas, "j\n");
        }

        /// <summary>
        /// A null dash array writes an empty dash, which draws a solid line.
        /// </summary>
        static internal void HideQueue(System.IO.Stream canvas, double[] dashvalues, double dashphase)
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

        static internal void ExtractNetwork(System.IO.Stream canvas, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2, x3, y3);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
        }

        static internal void OpenCommand(System.IO.Stream canvas, string name)
        {
            PdfTokenWriter.WriteAscii(canvas, name);
            PdfTokenWriter.WriteAscii(canvas, " gs\n");
        }

        static internal void AllocateXmlFile(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "q\n");
        }

        static internal void ToggleEmulator(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "Q\n");
        }

        static internal void SaveActivity(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "W\nn\n");
        }

        static internal void BuildDatabase(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "W*\nn\n");
        }

        static internal void UpdateDatabase(System.IO.Stream canvas, string crName)
        {
            PdfTokenWriter.WriteAscii(canvas, crName);
            PdfTokenWriter.WriteAscii(canvas, " CS\n");
        }

        static internal void FindDockingPane(System.IO.Stream canvas, string crName)
        {
            PdfTokenWriter.WriteAscii(canvas, crName);
            PdfTokenWriter.WriteAscii(canvas, " cs\n");
        }

        static internal void SelectForm(System.IO.Stream canvas, PdfColorSpace cs, double[] origv, int precision, int valueCount)
        {
            PdfTokenWriter.WriteNumber(canvas, origv, precision, valueCount);
            PdfTokenWriter.WriteAscii(canvas, cs.StrokeOperator + "\n");
        }

        /// <summary>
        /// Stroke colour for pattern or special spaces; the values and the pattern name are each
        /// optional, and SCN is written either way.
        /// </summary>
        static internal void RegisterConfig(System.IO.Stream canvas, PdfColorSpace cs, string pName, double[] origvp, int precision, int valueCount)
        {
            if (origvp != null)
            {
                PdfTokenWriter.WriteNumber(canvas, origvp, precision, valueCount);
            }
            if (pName != null)
            {
                PdfTokenWriter.WriteAscii(canvas, pName + " ");
            }
            PdfTokenWriter.WriteAscii(canvas, "SCN\n");
        }

        static internal void ListAction(System.IO.Stream canvas, PdfColorSpace cs, double[] origv, int precision, int valueCount)
        {
            PdfTokenWriter.WriteNumber(canvas, origv, precision, valueCount);
            PdfTokenWriter.WriteAscii(canvas, cs.FillOperator + "\n");
        }

        static internal void SortStream(System.IO.Stream canvas, PdfColorSpace cs, string pName, double[] origvp, int precision, int valueCount)
        {
            if (origvp != null)
            {
                PdfTokenWriter.WriteNumber(canvas, origvp, precision, valueCount);
            }
            if (pName != null)
            {
                PdfTokenWriter.WriteAscii(canvas, pName + " ");
            }
            PdfTokenWriter.WriteAscii(canvas, "scn\n");
        }

        static internal void OrderCommand(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "S\n");
        }

        static internal void ShowVector(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "f\n");
        }

        static internal void CheckView(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "f*\n");
        }

        static internal void ClearPartition(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "B\n");
        }

        static internal void CheckActivity(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "B*\n");
        }

        static internal void IncreaseMenuItem(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "n\n");
        }

        static internal void ListGroup(System.IO.Stream canvas, string sName)
        {
            PdfTokenWriter.WriteAscii(canvas, sName);
            PdfTokenWriter.WriteAscii(canvas, " sh\n");
        }

        static internal void ReduceDisk(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "h\n");
        }

        static internal void SelectEditor(System.IO.Stream canvas, double x, double y)
        {
            PdfTokenWriter.WriteNumber(canvas, x, y);
            PdfTokenWriter.WriteAscii(canvas, "m\n");
        }

        static internal void GenerateGroup(System.IO.Stream canvas, double x, double y)
        {
            PdfTokenWriter.WriteNumber(canvas, x, y);
            PdfTokenWriter.WriteAscii(canvas, "l\n");
        }

        static internal void TestQueue(System.IO.Stream canvas, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2, x3, y3);
            PdfTokenWriter.WriteAscii(canvas, "c\n");
        }

        static internal void UpdateToolbar(System.IO.Stream canvas, double x1, double y1, double x2, double y2)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2);
            PdfTokenWriter.WriteAscii(canvas, "v\n");
        }

        static internal void HideConfig(System.IO.Stream canvas, double x1, double y1, double x2, double y2)
        {
            PdfTokenWriter.WriteNumber(canvas, x1, y1, x2, y2);
            PdfTokenWriter.WriteAscii(canvas, "y\n");
        }

        /// <summary>
        /// A single straight line from (xv0, yv0) to (xv1, yv1), left open.
        /// </summary>
        static internal void ReplaceDeployment(System.IO.Stream canvas, double xv0, double yv0, double xv1, double yv1)
        {
            SelectEditor(canvas, xv0, yv0);
            GenerateGroup(canvas, xv1, yv1);
        }

        /// <summary>
        /// Rectangle as a closed path whose three far corners are turned by ry degrees about (x,
        /// y), so it rotates around its first corner.
        /// </summary>
        static internal void ReduceAspect(System.IO.Stream canvas, double x, double y, double w, double h, double ry)
        {
            double x1, y1;
            PublishFunction(x, y, x + w, y, ry, out x1, out y1);
            double x2, y2;
            PublishFunction(x, y, x + w, y + h, ry, out x2, out y2);
            double x3, y3;
            PublishFunction(x, y, x, y + h, ry, out x3, out y3);
            SelectEditor(canvas, x, y);
            GenerateGroup(canvas, x1, y1);
            GenerateGroup(canvas, x2, y2);
            GenerateGroup(canvas, x3, y3);
            ReduceDisk(canvas);
        }

        /// <summary>
        /// Rectangle with corners cut by rx and ry, turned by precisionValue degrees about (x, y).
        /// Each corner is drawn as a 'y' curve with the sharp corner as its only control point. x0
        /// and y0 are not passed to the rotation, and the path is not closed with h.
        /// </summary>
        static internal void UncheckWindow(System.IO.Stream canvas, double x, double y, double w, double h, double rx, double ry, double precisionValue)
        {
            double x0 = x;
            double y0 = y;
            double x1 = x + w;
            double y1 = y;
            double x2 = x + w;
            double y2 = y + h;
            double x3 = x;
            double y3 = y + h;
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
            PublishFunction(x, y, x1, y1, precisionValue, out x1, out y1);
            PublishFunction(x, y, x2, y2, precisionValue, out x2, out y2);
            PublishFunction(x, y, x3, y3, precisionValue, out x3, out y3);
            PublishFunction(x, y, xBottomStart, yBottomStart, precisionValue, out xBottomStart, out yBottomStart);
            PublishFunction(x, y, xBottomEnd, yBottomEnd, precisionValue, out xBottomEnd, out yBottomEnd);
            PublishFunction(x, y, xRightStart, yRightStart, precisionValue, out xRightStart, out yRightStart);
            PublishFunction(x, y, xRightEnd, yRightEnd, precisionValue, out xRightEnd, out yRightEnd);
            PublishFunction(x, y, xTopStart, yTopStart, precisionValue, out xTopStart, out yTopStart);
            PublishFunction(x, y, xTopEnd, yTopEnd, precisionValue, out xTopEnd, out yTopEnd);
            PublishFunction(x, y, xLeftStart, yLeftStart, precisionValue, out xLeftStart, out yLeftStart);
            PublishFunction(x, y, xLeftEnd, yLeftEnd, precisionValue, out xLeftEnd, out yLeftEnd);
            SelectEditor(canvas, xBottomStart, yBottomStart);
            GenerateGroup(canvas, xBottomEnd, yBottomEnd);
            HideConfig(canvas, x1, y1, xRightStart, yRightStart);
            GenerateGroup(canvas, xRightEnd, yRightEnd);
            HideConfig(canvas, x2, y2, xTopStart, yTopStart);
            GenerateGroup(canvas, xTopEnd, yTopEnd);
            HideConfig(canvas, x3, y3, xLeftStart, yLeftStart);
            GenerateGroup(canvas, xLeftEnd, yLeftEnd);
            HideConfig(canvas, x0, y0, xBottomStart, yBottomStart);
        }

        /// <summary>
        /// Rounded rectangle with corner radii rx/2 and ry/2, built from four straight sides and
        /// four quarter-curves, then turned by precisionValue degrees about (x, y). The path ends
        /// back on its start point, with no h.
        /// </summary>
        static internal void EnablePage(System.IO.Stream canvas, double x, double y, double w, double h, double rx, double ry, double precisionValue)
        {
            // 0.55 is close to the handle length that makes a cubic Bezier follow a quarter circle
            // (about 0.5523).
            double k = 0.55;
            double hw = rx / 2.0;
            double hh = ry / 2.0;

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
            double xLeftBezier = xStart;
            double yLeftBezier = yStart;

            PublishFunction(x, y, xStart, yStart, precisionValue, out xStart, out yStart);
            PublishFunction(x, y, xBottomEnd, yBottomEnd, precisionValue, out xBottomEnd, out yBottomEnd);
            PublishFunction(x, y, xBottomBcp1, yBottomBcp1, precisionValue, out xBottomBcp1, out yBottomBcp1);
            PublishFunction(x, y, xBottomBcp2, yBottomBcp2, precisionValue, out xBottomBcp2, out yBottomBcp2);
            PublishFunction(x, y, xBottomBezier, yBottomBezier, precisionValue, out xBottomBezier, out yBottomBezier);

            PublishFunction(x, y, xRightEnd, yRightEnd, precisionValue, out xRightEnd, out yRightEnd);
            PublishFunction(x, y, xRightBcp1, yRightBcp1, precisionValue, out xRightBcp1, out yRightBcp1);
            PublishFunction(x, y, xRightBcp2, yRightBcp2, precisionValue, out xRightBcp2, out yRightBcp2);
            PublishFunction(x, y, xRightBezier, yRightBezier, precisionValue, out xRightBezier, out yRightBezier);

            PublishFunction(x, y, xTopEnd, yTopEnd, precisionValue, out xTopEnd, out yTopEnd);
            PublishFunction(x, y, xTopBcp1, yTopBcp1, precisionValue, out xTopBcp1, out yTopBcp1);
            PublishFunction(x, y, xTopBcp2, yTopBcp2, precisionValue, out xTopBcp2, out yTopBcp2);
            PublishFunction(x, y, xTopBezier, yTopBezier, precisionValue, out xTopBezier, out yTopBezier);

            PublishFunction(x, y, xLeftEnd, yLeftEnd, precisionValue, out xLeftEnd, out yLeftEnd);
            PublishFunction(x, y, xLeftBcp1, yLeftBcp1, precisionValue, out xLeftBcp1, out yLeftBcp1);
            PublishFunction(x, y, xLeftBcp2, yLeftBcp2, precisionValue, out xLeftBcp2, out yLeftBcp2);
            PublishFunction(x, y, xLeftBezier, yLeftBezier, precisionValue, out xLeftBezier, out yLeftBezier);

            SelectEditor(canvas, xStart, yStart);
            GenerateGroup(canvas, xBottomEnd, yBottomEnd);
            TestQueue(canvas, xBottomBcp1, yBottomBcp1, xBottomBcp2, yBottomBcp2, xBottomBezier, yBottomBezier);
            GenerateGroup(canvas, xRightEnd, yRightEnd);
            TestQueue(canvas, xRightBcp1, yRightBcp1, xRightBcp2, yRightBcp2, xRightBezier, yRightBezier);
            GenerateGroup(canvas, xTopEnd, yTopEnd);
            TestQueue(canvas, xTopBcp1, yTopBcp1, xTopBcp2, yTopBcp2, xTopBezier, yTopBezier);
            GenerateGroup(canvas, xLeftEnd, yLeftEnd);
            TestQueue(canvas, xLeftBcp1, yLeftBcp1, xLeftBcp2, yLeftBcp2, xLeftBezier, yLeftBezier);
        }

        /// <summary>
        /// Polygon from flat x, y pairs; it needs at least one pair, and an odd length reads past
        /// the end.
        /// </summary>
        static internal void SaveMenuItem(System.IO.Stream canvas, double[] waypoints)
        {
            SelectEditor(canvas, waypoints[0], waypoints[1]);
            for (int i = 2; i < waypoints.Length; i += 2)
            {
                GenerateGroup(canvas, waypoints[i], waypoints[i + 1]);
            }
            ReduceDisk(canvas);
        }

        static internal void FormatDeployment(System.IO.Stream canvas, double[][] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                SaveMenuItem(canvas, points[i]);
            }
        }

        /// <summary>
        /// Ellipse filling the box, drawn as four quarter Bezier curves starting at the right
        /// middle point and turned by ry degrees about (x, y).
        /// </summary>
        static internal void JoinOutline(System.IO.Stream canvas, double x, double y, double w, double h, double ry)
        {
            double k = 0.55;
            double hw = w / 2.0;
            double hh = h / 2.0;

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

            PublishFunction(x, y, x1, y1, ry, out x1, out y1);
            PublishFunction(x, y, x2, y2, ry, out x2, out y2);
            PublishFunction(x, y, x3, y3, ry, out x3, out y3);
            PublishFunction(x, y, x4, y4, ry, out x4, out y4);
            PublishFunction(x, y, x5, y5, ry, out x5, out y5);
            PublishFunction(x, y, x6, y6, ry, out x6, out y6);
            PublishFunction(x, y, x7, y7, ry, out x7, out y7);
            PublishFunction(x, y, x8, y8, ry, out x8, out y8);
            PublishFunction(x, y, x9, y9, ry, out x9, out y9);
            PublishFunction(x, y, x10, y10, ry, out x10, out y10);
            PublishFunction(x, y, x11, y11, ry, out x11, out y11);
            PublishFunction(x, y, x12, y12, ry, out x12, out y12);
            SelectEditor(canvas, x1, y1);
            TestQueue(canvas, x2, y2, x3, y3, x4, y4);
            TestQueue(canvas, x5, y5, x6, y6, x7, y7);
            TestQueue(canvas, x8, y8, x9, y9, x10, y10);
            TestQueue(canvas, x11, y11, x12, y12, x1, y1);
        }

        /// <summary>
        /// Arc like the splitter above, turned by ry degrees about (x, y). sequence 0 leaves an
        /// open arc, 1 is a pie slice drawn from the centre and then closed, and 2 is a chord
        /// closed straight back to the start.
        /// </summary>
        static internal void SaveVector(System.IO.Stream canvas, double x, double y, double w, double h, double a0, double a1, double ry, int sequence)
        {
            double a;
            int n;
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

                // The centre is turned as well, so the pie form starts from the rotated centre.
                PublishFunction(x, y, cx, cy, ry, out cx, out cy);
                PublishFunction(x, y, p[0], p[1], ry, out p[0], out p[1]);
                PublishFunction(x, y, p[2], p[3], ry, out p[2], out p[3]);
                PublishFunction(x, y, p[4], p[5], ry, out p[4], out p[5]);
                PublishFunction(x, y, p[6], p[7], ry, out p[6], out p[7]);
                if (first)
                {
                    switch (sequence)
                    {
                        case 0:
                        case 2:
                            SelectEditor(canvas, p[0], p[1]);
                            break;
                        case 1:
                            SelectEditor(canvas, cx, cy);
                            GenerateGroup(canvas, p[0], p[1]);
                            break;
                    }

                    first = false;
                }
                TestQueue(canvas, p[2], p[3], p[4], p[5], p[6], p[7]);
            }
            if (sequence == 1 || sequence == 2)
            {
                ReduceDisk(canvas);
            }
        }

        static internal void DeployControl(System.IO.Stream canvas, double x, double y, double cp1x, double cp1y, double cp2x, double cp2y, double ex, double ey)
        {
            SelectEditor(canvas, x, y);
            TestQueue(canvas, cp1x, cp1y, cp2x, cp2y, ex, ey);
        }

        /// <summary>
        /// A start point followed by groups of six numbers, one cubic curve each, then the path is
        /// closed; a length that is not 2 plus a multiple of 6 reads past the end.
        /// </summary>
        static internal void ShowBuilder(System.IO.Stream canvas, double[] waypoints)
        {
            SelectEditor(canvas, waypoints[0], waypoints[1]);
            for (int i = 2; i < waypoints.Length; i += 6)
            {
                TestQueue(canvas, waypoints[i], waypoints[i + 1], waypoints[i + 2], waypoints[i + 3], waypoints[i + 4], waypoints[i + 5]);
            }
            ReduceDisk(canvas);
        }

        /// <summary>
        /// Places image name in a box turned by a degrees. italic and prefix are expected to be 1
        /// or -1: each -1 mirrors one axis, and the origin is moved to the matching corner so the
        /// mirrored image stays inside the same box.
        /// </summary>
        static internal void QuoteAssistant(System.IO.Stream canvas, string name, double x, double y, double w, double h, double a, double ry, double rx, int italic, int prefix)
        {
            // The angle is negated because y grows downward in this space.
            a = -a;
            double beta_rad = Math.PI * a / 180;
            double sb = Math.Sin(beta_rad);
            double cb = Math.Cos(beta_rad);
            double xf = x - h * sb;
            double yf = y + h * cb;
            if (italic == -1 && prefix == -1)
            {
                PublishFunction(x, y, x + w, y, -a, out xf, out yf);
            }
            else if (italic == -1)
            {
                xf = x;
                yf = y;
            }
            else if (prefix == -1)
            {
                PublishFunction(x, y, x + w, y + h, -a, out xf, out yf);
            }
            PdfTokenWriter.WriteAscii(canvas, "q\n");
            PdfTokenWriter.WriteNumber(canvas, cb, sb, -sb, cb, xf, yf);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
            // The second matrix scales by the box size (ry wide, rx high) and flips y, so the
            // image draws upright.
            PdfTokenWriter.WriteNumber(canvas, ry * prefix, 0, 0, -rx * italic, 0, 0);
            PdfTokenWriter.WriteAscii(canvas, "cm\n");
            PdfTokenWriter.WriteAscii(canvas, name + " Do\nQ\n");
        }

        static internal void DisconnectRegistry(System.IO.Stream canvas, byte[] commands, string fName, double fSize, int charSpacing, double h, double rx, double ry)
        {
            AllocateLine(canvas, charSpacing, h, rx, ry);
            LoadIcon(canvas, fName, fSize);
            ListActivator(canvas, commands);
            QuoteDeployment(canvas);
        }

        /// <summary>
        /// Starts a text object. The text matrix has a y flip built in, so glyphs stay upright in a
        /// y-down space; h and rx are the text origin and ry the turn angle in degrees. The int
        /// parameter is written as the rendering mode (Tr).
        /// </summary>
        static internal void AllocateLine(System.IO.Stream canvas, int iHorzAligment, double h, double rx, double ry)
        {
            ry = -ry;
            double beta_rad = Math.PI * ry / 180;
            double sb = Math.Sin(beta_rad);
            double cb = Math.Cos(beta_rad);
            PdfTokenWriter.WriteAscii(canvas, "BT\n");
            PdfTokenWriter.WriteNumber(canvas, cb, sb, sb, -cb, h, rx);
            PdfTokenWriter.WriteAscii(canvas, "Tm\n");
            PdfTokenWriter.WriteAscii(canvas, iHorzAligment + " Tr\n");
        }

        static internal void AddIcon(System.IO.Stream canvas, int renderingMode)
        {
            PdfTokenWriter.WriteInteger(canvas, renderingMode);
            PdfTokenWriter.WriteAscii(canvas, "Tr\n");
        }

        /// <summary>
        /// Writes the prepared TJ array contents raw between '[' and ']'; 0x5B is the '['
        /// character. The bytes must already be valid array content.
        /// </summary>
        static internal void ListActivator(System.IO.Stream canvas, byte[] characters)
        {
            canvas.WriteByte(0x5B);
            canvas.Write(characters, 0, characters.Length);
            PdfTokenWriter.WriteAscii(canvas, "] TJ\n");
        }

        static internal void DeleteActivator(System.IO.Stream canvas, double wSpace)
        {
            PdfTokenWriter.WriteNumber(canvas, wSpace);
            PdfTokenWriter.WriteAscii(canvas, "Tw\n");
        }

        static internal void ConnectNode(System.IO.Stream canvas, double l, double t)
        {
            PdfTokenWriter.WriteNumber(canvas, l, t);
            PdfTokenWriter.WriteAscii(canvas, "Td\n");
        }

        static internal void LoadIcon(System.IO.Stream canvas, string name, double size)
        {
            PdfTokenWriter.WriteAscii(canvas, name + " ");
            PdfTokenWriter.WriteNumber(canvas, size);
            PdfTokenWriter.WriteAscii(canvas, "Tf\n");
        }

        static internal void QuoteDeployment(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "ET\n");
        }

        static internal void PrintSymbol(System.IO.Stream canvas, double charSpacing)
        {
            PdfTokenWriter.WriteNumber(canvas, charSpacing);
            PdfTokenWriter.WriteAscii(canvas, "Tc\n");
        }

        static internal void SortFile(System.IO.Stream canvas, double horizontalScale)
        {
            PdfTokenWriter.WriteNumber(canvas, horizontalScale);
            PdfTokenWriter.WriteAscii(canvas, "Tz\n");
        }

        static internal void FindProject(System.IO.Stream canvas, string name)
        {
            // Names that already start with '/' are passed through as names; others are formatted
            // by the helper.
            string s = PdfLexerUtils.EscapeName(name, name.StartsWith("/"));
            PdfTokenWriter.WriteAscii(canvas, s + " BMC\n");
        }

        static internal void FindProject(System.IO.Stream canvas, string name, PdfCosDictionary properties)
        {
            string s = PdfLexerUtils.EscapeName(name, name.StartsWith("/"));
            PdfTokenWriter.WriteAscii(canvas, s + " ");
            // Writes the properties dictionary straight after the tag in the content stream, with
            // no object wrapper.
            DriveDesigner v = new DriveDesigner(0, canvas, new NoSecurityHandler(), false);
            properties.ListAction(v, 0L);
            PdfTokenWriter.WriteAscii(canvas, " BDC\n");
        }

        static internal void GenerateActivator(System.IO.Stream canvas, string name)
        {
            PdfTokenWriter.WriteAscii(canvas, "/OC " + name + " BDC\n");
        }

        static internal void AttachOutline(System.IO.Stream canvas)
        {
            PdfTokenWriter.WriteAscii(canvas, "EMC\n");
        }
    }
}
