/*
 * Represents a freehand ink annotation whose paths live in the InkList entry as flat arrays of
 * alternating x and y numbers. The Points property converts between page coordinates and PDF
 * coordinates through the owning Page. Setting Points also resizes Rect to the drawn extent.
 * InkColor is stored in the C entry and InkWidth in the BS dictionary's W entry. The setters of
 * Points, InkColor and InkWidth each finish by calling RefreshAppearance, which rebuilds a
 * compressed Form XObject from these entries and stores it as the normal appearance, so the drawn
 * image follows the dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The Ink annotation displays a freehand scribble composed of one or more disjoint paths.
    /// </summary>
    public class PdfInkAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initializes a new instance of the PdfInkAnnotation class. 
        /// </summary>
        public PdfInkAnnotation()
        {
            // A new annotation starts with an empty InkList, a placeholder 1x1 Rect and colour
            // components 1,0,0, which InkColor reads back as RGB (255,0,0).
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Ink;

            // Init InkList.
            AnnotationDictionary[PdfNames.InkList] = new PdfCosArray();

            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Ink;
        }

        /// <summary>
        /// Wraps an existing dictionary as it is, so none of the default entries written by the
        /// public constructor are added here.
        /// </summary>
        internal PdfInkAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            annotationType = PdfAnnotationType.Ink;
        }

        /// <summary>
        /// Gets or sets the Ink points of the current annotation.
        /// </summary>
        public PdfPoint[][] Points
        {
            get
            {
                PdfPoint[][] points = null;

                // Each InkList element is one path, for example [10 20 30 40] is the two points
                // (10,20) and (30,40).
                PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;

                if (inkList != null && inkList.Length > 0)
                {
                    // An absent or empty InkList makes the getter return null rather than an empty
                    // array.
                    points = new PdfPoint[inkList.Length][];

                    for (int i = 0; i < points.Length; i++)
                    {
                        // A non-array element leaves its row null in the result.
                        PdfCosArray vertice = inkList[i] as PdfCosArray;

                        if (vertice != null)
                        {
                            // Integer division drops a trailing unpaired number, so 5 numbers give
                            // 2 points.
                            points[i] = new PdfPoint[vertice.Length / 2];

                            for (int j = 0; j < points[i].Length; j++)
                            {
                                double x = vertice.GetElementAsNumber(2 * j);
                                double y = vertice.GetElementAsNumber(2 * j + 1);

                                // Without a page there is no conversion, so raw PDF coordinates
                                // are returned.
                                if (Page != null)
                                {
                                    points[i][j] = PdfPointConverter.PdfPointToPagePoint(new PdfPoint(x, y), Page);
                                }
                                else
                                {
                                    points[i][j] = new PdfPoint(x, y);
                                }
                            }
                        }
                    }
                }

                return points;
            }
            set
            {
                // Page is needed because every incoming point is converted to PDF space against
                // it.
                if (Page == null)
                {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }

                if (value == null)
                {
                    // A null value removes InkList entirely and leaves Rect and the appearance as
                    // they were, because this path returns before RefreshAppearance.
                    AnnotationDictionary[PdfNames.InkList] = null;
                    return;
                }

                // Running bounds start at opposite extremes so the first non-null point sets all
                // four.
                double minX = 999999;
                double minY = 999999;

                double maxX = -999999;
                double maxY = -999999;

                bool pointsExist = false;

                PdfCosArray inkList = new PdfCosArray();
                // The new array replaces the old InkList before filling, so earlier paths are
                // discarded.
                AnnotationDictionary[PdfNames.InkList] = inkList;

                for (int i = 0; i < value.Length; i++)
                {
                    // Null or empty paths are skipped and not written at all, so InkList indexes
                    // can differ from the input indexes.
                    if (value[i] != null && value[i].Length > 0)
                    {
                        PdfCosArray vertice = new PdfCosArray();

                        for (int j = 0; j < value[i].Length; j++)
                        {
                            // Null points are skipped inside a path, and a path whose points are
                            // all null is still added as an empty array.
                            if (value[i][j] != null)
                            {
                                PdfPoint point = PdfPointConverter.PagePointToPdfPoint(value[i][j], Page);

                                vertice.Add(new PdfCosNumber(point.X));
                                vertice.Add(new PdfCosNumber(point.Y));

                                if (point.X < minX)
                                {
                                    minX = point.X;
                                }

                                if (point.X > maxX)
                                {
                                    maxX = point.X;
                                }

                                if (point.Y < minY)
                                {
                                    minY = point.Y;
                                }

                                if (point.Y > maxY)
                                {
                                    maxY = point.Y;
                                }

                                pointsExist = true;
                            }
                        }

                        inkList.Add(vertice);
                    }
                }

                // With no usable points Rect keeps its previous value.
                if (pointsExist)
                {
                    // Rect pads the extent by 25 units on every side, so points (100,200) and
                    // (150,260) give Rect [75 175 175 285].
                    AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
                }

                RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the annotation line color.
        /// </summary>
        public PdfColor InkColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (c != null)
                {
                    // One component maps to gray, three to RGB and four to CMYK.
                    double[] f = c.ToNumberArray();

                    // Any other component count yields a null colour, which also suppresses the
                    // stroke in RefreshAppearance.
                    switch (f.Length)
                    {
                        case 1: color = new PdfGrayColor(f[0]); break;
                        // Components in the range 0 to 1 are scaled to bytes with rounding, so 0.5
                        // becomes (byte)(127.5 + 0.5) = 128.
                        case 3: color = new PdfRgbColor((byte)(0xff * f[0] + 0.5), (byte)(0xff * f[1] + 0.5), (byte)(0xff * f[2] + 0.5)); break;
                        case 4: color = new PdfCmykColor(f[0], f[1], f[2], f[3]); break;
                    }
                }

                return color;
            }
            set
            {
                if (value != null)
                {
                    // Only these three colour spaces have a matching case in the getter.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
                    }

                    double[] c = value.Components;

                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(c);
                }
                else
                {
                    // Clearing C makes InkColor return null, and RefreshAppearance then draws no
                    // stroke.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the pen width.
        /// </summary>
        /// <remarks>
        /// Gets or sets the annotation pen width in virtual PDF space units.
        /// </remarks>
        public double InkWidth
        {
            get
            {
                double borderWidth = 1;

                var bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                if (bs != null)
                {
                    // A BS dictionary without W still yields the default width of 1.
                    borderWidth = bs.GetNumber("/W", 1);
                }

                return borderWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // Setting the current width does nothing, which avoids rebuilding the appearance.
                if (value != InkWidth)
                {
                    var bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                    if (bs == null)
                    {
                        bs = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bs;
                        bs[PdfNames.S] = PdfNames.S; // Set mandatory value.
                    }

                    bs[PdfNames.W] = new PdfCosNumber(value);

                    RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual rectangle.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                // Rect is derived from the points by the Points setter, so the rectangle cannot be
                // set on its own.
                throw new InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead.");
            }
        }

        internal override void RefreshAppearance()
        {
            // Builds the normal appearance as a Form XObject whose content stream holds the
            // stroked paths.
            var icon = new PdfCosStream();

            icon[PdfNames.Type] = PdfNames.XObject;
            icon[PdfNames.Subtype] = PdfNames.Form;
            icon[PdfNames.FormType] = new PdfCosNumber(1);

            var procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);

            // Write resource.
            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSetArray;

            string header = "";

            // Only an opacity from 0 up to but not including 1 adds a graphics state, and the
            // header's gs operator selects it by the name /Opacity registered below.
            if (Opacity < 1 && Opacity >= 0)
            {
                var opacityDict = new PdfCosDictionaryContainer();

                opacityDict[PdfNames.Type] = PdfNames.ExtGState;
                opacityDict[PdfNames.CA] = new PdfCosNumber(Opacity);
                // CA sets the stroking alpha and ca the non-stroking alpha, so both carry the same
                // opacity.
                opacityDict[PdfNames.ca] = new PdfCosNumber(Opacity);

                var extState = new PdfCosDictionary();
                extState["/Opacity"] = opacityDict;

                resources[PdfNames.ExtGState] = extState;

                header = "/Opacity gs\n";
            }

            icon[PdfNames.Resources] = resources;
            icon.InternalStream = new PdfBlockStream();
            // The header is written first so the opacity applies to everything drawn after it.
            icon.InternalStream.WriteText(header);

            double xShift = 0;
            double yShift = 0;

            // Upright annotation.
            PdfStandardRectangle rect = StandardRectangle;

            double width = rect.Width;
            double height = rect.Height;

            int rotation = Rotation;

            // Upright annotation that compensates for page rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rect.Height;
                height = rect.Width;
                xShift = rect.Width / width;
                yShift = rect.Height / height;
                icon.InternalStream.WriteNumbers(new double[] { yShift, 0, 0, xShift });
                icon.InternalStream.WriteText("0 0 cm\n");
            }

            var bbox = new double[] { 0, 0, width, height };

            icon[PdfNames.BBox] = new PdfCosArray(bbox);

            // The Matrix maps the BBox according to the same rotation, so the form is drawn
            // upright relative to the page.
            double[] matrixArray = PdfRotationHelper.GetRotationMatrix(bbox, rotation);
            icon[PdfNames.Matrix] = new PdfCosArray(matrixArray);

            double borderWidth = InkWidth;

            // Nothing is stroked when there is no colour or the width is zero, and the appearance
            // is then an empty form.
            if (InkColor != null && borderWidth > 0)
            {
                // doubleBuffer receives the colour components, and the returned count tells
                // WriteColor how many of them to use.
                int numColorComp = InkColor.WriteBuffer(doubleBuffer, 0);
                icon.InternalStream.WriteColor(doubleBuffer, 0, numColorComp, true);

                icon.InternalStream.WriteNumbers(new double[] { borderWidth });
                icon.InternalStream.WriteText("w\n");

                PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;

                if (inkList != null)
                {
                    for (int k = 0; k < inkList.Length; k++)
                    {
                        PdfCosArray vertices = inkList[k] as PdfCosArray;

                        if (vertices != null && vertices.Length > 0)
                        {
                            double[] vertexArray = vertices.ToNumberArray();

                            if (vertexArray.Length > 1)
                            {
                                // Vertices are shifted by the Rect's lower-left corner so they are
                                // relative to the form origin at (0,0).
                                double xFirst = vertexArray[0] - rect.LLX;
                                double yFirst = vertexArray[1] - rect.LLY;

                                icon.InternalStream.WriteNumbers(new double[] { xFirst, yFirst });
                                icon.InternalStream.WriteText("m\n");
                            }

                            // The loop starts at the second point and stops before an unpaired
                            // trailing number.
                            for (int i = 2; i + 1 < vertexArray.Length; i += 2)
                            {
                                double x = vertexArray[i] - rect.LLX;
                                double y = vertexArray[i + 1] - rect.LLY;

                                icon.InternalStream.WriteNumbers(new double[] { x, y });
                                icon.InternalStream.WriteText("l\n");
                            }

                            // S is written only when the path has at least two points, so a single
                            // point writes only its m operator.
                            if (vertexArray.Length > 3)
                            {
                                icon.InternalStream.WriteText("S\n");
                            }
                        }
                    }
                }
            }

            // The stream is compressed before Filter is set, so the filter entry matches the
            // stored bytes.
            icon.InternalStream = icon.InternalStream.Compress();
            icon[PdfNames.Filter] = PdfNames.FlateDecode;

            var appearanceDict = new PdfCosDictionary();
            appearanceDict[PdfNames.N] = icon;

            // Replacing AP drops any other appearance entries the annotation had, leaving only N.
            AnnotationDictionary[PdfNames.AP] = appearanceDict;

            // Grab appearance from mutated object to avoid cloning appearance.
            appearance = new PdfAnnotationAppearance(icon);
        }
    }
}
