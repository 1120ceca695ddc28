/*
 * Creates and edits polyline and polygon markup annotations by reading and writing entries of the
 * annotation's PDF dictionary: Vertices, Rect, C, IC, BS and AP. Each setter that changes what is
 * drawn calls RefreshAppearance, which rebuilds a compressed form XObject from the current
 * vertices, colors, line width, opacity and rotation and stores it as the normal appearance.
 * Points are converted between page and PDF coordinates through the attached Page. Setting points
 * also recomputes Rect, and RefreshAppearance uses that Rect as the drawing box. When
 * annotationType is Polygon, the same drawing path is closed before it is painted.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a polyline / polygon annotation.
    /// </summary>
    public class PdfPolylineAnnotation : PdfMarkupAnnotation
    {
        /// <overloads>
        /// Initializes a new instance of the <see cref="PdfPolylineAnnotation" /> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolylineAnnotation" /> class.
        /// </summary>
        public PdfPolylineAnnotation()
        {
            // The default Rect is a 1x1 box at the origin and C is RGB 1 0 0 (red), so the first
            // RefreshAppearance has a box and a stroke color before any points exist.
            CosDictionary[PdfNames.Subtype] = PdfNames.PolyLine;
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            CosDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });

            annotationType = PdfAnnotationType.Polyline;
            RefreshAppearance();
        }

        /// <summary>
        /// Existing dictionary entries, including any stored appearance, are kept, because this
        /// constructor does not call RefreshAppearance.
        /// </summary>
        internal PdfPolylineAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            annotationType = PdfAnnotationType.Polyline;
        }

        /// <summary>
        /// Gets or sets the array of points defining the polyline / polygon.
        /// </summary>
        /// <value>An array of <see cref="PdfPoint" />'s defining the polyline or polygon points.</value>
        /// <remarks>Page property must be not null before setting the Points property.</remarks>
        public PdfPoint[] Points
        {
            get
            {
                PdfPoint[] points = null;

                // Vertices is a flat number array laid out as x0 y0 x1 y1 and so on.
                PdfCosArray verticesArray = CosDictionary[PdfNames.Vertices] as PdfCosArray;

                if (verticesArray != null && verticesArray.Length > 0)
                {
                    // Integer division drops a trailing unpaired number. For example, 5 numbers
                    // give 2 points.
                    points = new PdfPoint[verticesArray.Length / 2];

                    for (int i = 0; i < points.Length; i++)
                    {
                        double x = verticesArray.GetElementAsNumber(2 * i);
                        double y = verticesArray.GetElementAsNumber(2 * i + 1);

                        // Without a page, the stored PDF coordinates are returned without
                        // conversion.
                        if (Page != null)
                        {
                            points[i] = PdfPointConverter.PdfPointToPagePoint(new PdfPoint(x, y), Page);
                        }
                        else
                        {
                            points[i] = new PdfPoint(x, y);
                        }
                    }
                }

                // Returns null, not an empty array, when Vertices is missing or empty.
                return points;
            }

            set
            {
                // The page is required because every point is converted from page coordinates to
                // PDF coordinates against it.
                if (Page == null)
                {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }

                if (value == null)
                {
                    // Returning here leaves Rect and the current appearance unchanged.
                    CosDictionary[PdfNames.Vertices] = null;
                    return;
                }

                // These are running bounds that start from sentinel values, which the first
                // accepted point overwrites.
                double xMin = 999999;
                double yMin = 999999;
                double xMax = -999999;
                double yMax = -999999;

                bool hasPoints = false;

                // The new array replaces any previous vertices before the loop fills it, so old
                // points never mix with new ones.
                PdfCosArray verticesArray = new PdfCosArray();
                CosDictionary[PdfNames.Vertices] = verticesArray;

                for (int i = 0; i < value.Length; i++)
                {
                    // Null entries are skipped, so they add no vertex and do not affect the
                    // bounds.
                    if (value[i] != null)
                    {
                        PdfPoint rp = PdfPointConverter.PagePointToPdfPoint(value[i], Page);

                        verticesArray.Add(new PdfCosNumber(rp.X));
                        verticesArray.Add(new PdfCosNumber(rp.Y));

                        if (rp.X < xMin) xMin = rp.X;
                        if (rp.X > xMax) xMax = rp.X;
                        if (rp.Y < yMin) yMin = rp.Y;
                        if (rp.Y > yMax) yMax = rp.Y;

                        hasPoints = true;
                    }
                }

                if (hasPoints)
                {
                    // Rect is padded by 25 units on every side. For example, points spanning
                    // (100,200) to (300,400) give Rect 75 175 325 425. If no point was non-null,
                    // the previous Rect stays while Vertices is empty.
                    CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { xMin - 25, yMin - 25, xMax + 25, yMax + 25 });
                }
                
                RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the annotation visual rectangle on pdf page.
        /// </summary>
        /// <value>A <see cref="PdfVisualRectangle" /> object representing the annotation visual 
        /// rectangle rotated in respect to the page display rotation.</value>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }

            set
            {
                // Rect is derived from Points, so setting the rectangle directly is refused.
                throw new InvalidOperationException("VisualRectangle property cannot be set for polyline / polygon annotations, use the Points property instead.");
            }
        }

        /// <summary>
        /// Gets or sets annotation interior color.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor interiorColor = null;

                PdfCosArray icArray = CosDictionary[PdfNames.IC] as PdfCosArray;
                if (icArray != null)
                {
                    // The component count selects the color type: 1 gives gray, 3 gives RGB and 4
                    // gives CMYK. Any other count yields null.
                    double[] icItems = icArray.ToNumberArray();

                    switch (icItems.Length)
                    {
                        case 1:
                            interiorColor = new PdfGrayColor(icItems[0]);
                            break;

                        case 3:
                            // RGB components from 0 to 1 are scaled to bytes with rounding. For
                            // example, 0.5 gives 127.5 + 0.5 = 128.
                            interiorColor = new PdfRgbColor((byte)(255 * icItems[0] + 0.5), (byte)(255 * icItems[1] + 0.5), (byte)(255 * icItems[2] + 0.5));
                            break;

                        case 4:
                            interiorColor = new PdfCmykColor(icItems[0], icItems[1], icItems[2], icItems[3]);
                            break;
                    }
                }

                return interiorColor;
            }

            set
            {
                if (InteriorColor != value)
                {
                    if (value != null)
                    {
                        // Only these three color types are accepted, because the getter maps the
                        // stored components back by their count alone.
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] icItems = value.ComponentValues;
                        CosDictionary[PdfNames.IC] = new PdfCosArray(icItems);
                    }
                    else
                    {
                        // With IC removed, the getter returns null and RefreshAppearance emits no
                        // fill color or fill operator.
                        CosDictionary[PdfNames.IC] = null;
                    }

                    RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets annotation line color.
        /// </summary>
        public PdfColor LineColor
        {
            get
            {
                PdfColor lineColor = null;

                PdfCosArray cArray = CosDictionary[PdfNames.C] as PdfCosArray;
                if (cArray != null)
                {
                    double[] cItems = cArray.ToNumberArray();

                    switch (cItems.Length)
                    {
                        case 1:
                            lineColor = new PdfGrayColor(cItems[0]);
                            break;

                        case 3:
                            lineColor = new PdfRgbColor((byte)(255 * cItems[0] + 0.5), (byte)(255 * cItems[1] + 0.5), (byte)(255 * cItems[2] + 0.5));
                            break;

                        case 4:
                            lineColor = new PdfCmykColor(cItems[0], cItems[1], cItems[2], cItems[3]);
                            break;
                    }
                }

                return lineColor;
            }

            set
            {
                // Unlike InteriorColor, this setter rebuilds the appearance even when the value is
                // unchanged.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] cItems = value.ComponentValues;
                    CosDictionary[PdfNames.C] = new PdfCosArray(cItems);
                }
                else
                {
                    // With no C entry, RefreshAppearance writes no stroke color and does not
                    // select a stroke operator.
                    CosDictionary[PdfNames.C] = null;
                }

                RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets line width of the annotation.
        /// </summary>
        public double LineWidth
        {
            get
            {
                // The width defaults to 1.0 when either the BS dictionary or its W entry is
                // absent.
                double lineWidth = 1.0;

                PdfCosDictionary bsDictionary = CosDictionary[PdfNames.BS] as PdfCosDictionary;

                if (bsDictionary != null)
                {
                    lineWidth = bsDictionary.GetNumber("/W", 1.0);
                }

                return lineWidth;
            }

            set
            {
                // Zero is allowed. It suppresses both the stroke and the w operator in
                // RefreshAppearance.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("LineWidth");
                }

                if (value != LineWidth)
                {
                    PdfCosDictionary bsDictionary = CosDictionary[PdfNames.BS] as PdfCosDictionary;

                    if (bsDictionary == null)
                    {
                        // The border-style dictionary is created on the first width change, with
                        // style S, which is solid in the PDF border style scheme.
                        bsDictionary = new PdfCosDictionary();
                        CosDictionary[PdfNames.BS] = bsDictionary;

                        bsDictionary[PdfNames.S] = PdfNames.S;
                    }

                    bsDictionary[PdfNames.W] = new PdfCosNumber(value);

                    RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Rebuilds the normal appearance as a fresh form XObject each time. It writes, in order,
        /// the opacity state, an optional rotation scale, the colors, the line width, and then the
        /// path in Rect-relative coordinates. The stored Rect must therefore already enclose the
        /// vertices, which the Points setter ensures.
        /// </summary>
        internal override void RefreshAppearance()
        {
            PdfCosStream icon = new PdfCosStream();

            icon[PdfNames.Type] = PdfNames.XObject;
            icon[PdfNames.Subtype] = PdfNames.Form;

            icon[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resourcesDictionary = new PdfCosDictionary();
            resourcesDictionary[PdfNames.ProcSet] = procSet;

            string opacityCommand = "";

            // Opacity in the range 0 to below 1 adds an ExtGState named Opacity that sets both
            // stroke (CA) and fill (ca) alpha. Opacity of 1 or outside the range writes no gs.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer opacityDictionaryContainer = new PdfCosDictionaryContainer();
                opacityDictionaryContainer[PdfNames.Type] = PdfNames.ExtGState;
                opacityDictionaryContainer[PdfNames.CA] = new PdfCosNumber(Opacity);
                opacityDictionaryContainer[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary extendGStateDictionary = new PdfCosDictionary();
                extendGStateDictionary["/Opacity"] = opacityDictionaryContainer;
                resourcesDictionary[PdfNames.ExtGState] = extendGStateDictionary;

                opacityCommand = "/Opacity gs\r\n";
            }

            icon[PdfNames.Resources] = resourcesDictionary;

            icon.InternalStream = new PdfBlockStream();
            PdfContentWriter.WriteText(icon.InternalStream, opacityCommand);


            PdfStandardRectangle bbox = StandardRectangle;
            double width = bbox.Width;
            double height = bbox.Height;

            int annotationRotation = Rotation;

            // For quarter turns, the form box swaps width and height, and a scale maps back. For
            // example, a Rect of 200x100 gives width 100 and height 200, m11 = 2 and m22 = 0.5,
            // which writes 0.5 0 0 2 0 0 cm.
            if (annotationRotation == 90 || annotationRotation == -90 ||
                annotationRotation == 270 || annotationRotation == -270)
            {
                width = bbox.Height;
                height = bbox.Width;

                double m11 = bbox.Width / width;
                double m22 = bbox.Height / height;

                PdfContentWriter.WriteNumbers(icon.InternalStream, new double[] { m22, 0, 0, m11 });
                PdfContentWriter.WriteText(icon.InternalStream, "0 0 cm\n");
            }

            double[] bboxNumbers = new double[] { 0, 0, width, height };

            icon[PdfNames.BBox] = new PdfCosArray(bboxNumbers);

            // The Matrix turns the BBox by the annotation rotation, so the drawing follows the
            // page display rotation.
            double[] matrixNumbers = PdfMatrixHelper.CreateRotationMatrix(bboxNumbers, annotationRotation);

            icon[PdfNames.Matrix] = new PdfCosArray(matrixNumbers);

            double lineWidth = LineWidth;
            // The index is a sum that picks the operator: 0 paints nothing, 1 fills only (f), 2
            // strokes only (S) and 3 fills and strokes (B). The line color adds 2 only when the
            // width is positive, and the interior color adds 1.
            string[] paintOperators = { "", "f", "S", "B" };
            int operatorIndex = 0;

            if (LineColor != null && lineWidth > 0)
            {
                // doubleBuffer is a scratch buffer shared by both colors, so the line color must
                // be written before the interior color overwrites it.
                int lineColorOperationIndex = LineColor.FillComponents(doubleBuffer, 0);

                PdfContentWriter.WriteColor(icon.InternalStream, doubleBuffer, 0, lineColorOperationIndex, true);
                operatorIndex = 2;
            }

            if (InteriorColor != null)
            {
                int interiorColorOperatorIndex = InteriorColor.FillComponents(doubleBuffer, 0);

                PdfContentWriter.WriteColor(icon.InternalStream, doubleBuffer, 0, interiorColorOperatorIndex, false);
                operatorIndex += 1;
            }

            // When the width is zero, no w operator is written and the graphics state default
            // remains.
            if (lineWidth > 0)
            {
                PdfContentWriter.WriteNumbers(icon.InternalStream, new double[] { lineWidth });
                PdfContentWriter.WriteText(icon.InternalStream, "w\n");
            }

            PdfCosArray verticesArray = CosDictionary[PdfNames.Vertices] as PdfCosArray;

            if (verticesArray != null && verticesArray.Length > 0)
            {
                double[] vertices = verticesArray.ToNumberArray();

                if (vertices.Length > 1)
                {
                    // Vertices are shifted by the Rect lower-left corner so they fit the form's
                    // BBox, which starts at 0,0. For example, (100,200) with LLX 75 and LLY 175
                    // becomes 25 25.
                    double x = vertices[0] - bbox.LLX;
                    double y = vertices[1] - bbox.LLY;
                    PdfContentWriter.WriteNumbers(icon.InternalStream, new double[] { x, y });
                    PdfContentWriter.WriteText(icon.InternalStream, "m\n");
                }

                // Each following pair adds a straight segment from the previous point.
                for (int i = 2; i < vertices.Length; i += 2)
                {
                    double xn = vertices[i] - bbox.LLX;
                    double yn = vertices[i + 1] - bbox.LLY;
                    PdfContentWriter.WriteNumbers(icon.InternalStream, new double[] { xn, yn });
                    PdfContentWriter.WriteText(icon.InternalStream, "l\n");
                }

                // A paint operator is written only for two or more points. A single point leaves
                // an unpainted moveto.
                if (vertices.Length > 3)
                {
                    // Polygons close the path with h, so the stroke returns to the first vertex.
                    if (annotationType == PdfAnnotationType.Polygon)
                    {
                        PdfContentWriter.WriteText(icon.InternalStream, "h ");
                    }

                    PdfContentWriter.WriteText(icon.InternalStream, paintOperators[operatorIndex] + "\n");
                }
            }

            // The Filter entry must match the compression so readers decode the content stream.
            icon.InternalStream = PdfStreamCompressor.FlateCompress(icon.InternalStream);
            icon[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = icon;
            
            // The whole AP dictionary is replaced, which discards any other appearance states it
            // held.
            CosDictionary[PdfNames.AP] = appearanceDictionary;
            appearance = new PdfAnnotationAppearance(icon);
        }
    }
}
