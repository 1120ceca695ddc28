/*
 * Wraps a PDF line annotation dictionary, reading and writing its entries for line color (/C),
 * interior color (/IC), border width (/BS /W), endpoints (/L) and line-end symbols (/LE). Setters
 * that change style or geometry write the new entries, recompute the /Rect bounding box when
 * endpoints or width change, and then call RefreshAppearance. RefreshAppearance rebuilds the
 * normal appearance stream from scratch by reading the current property values back through the
 * getters. It draws the end symbols first and then the main line, shortened where needed, and
 * paints them all with one operator chosen from the colors present. The endpoint setters need the
 * annotation to be on a page, because public points are converted between visual and page
 * coordinates.
 */
using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a line annotation.
    /// </summary>
    public class PdfLineAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Occurs when instance of <see cref="PdfLineAnnotation"/> is created.
        /// </summary>
        public PdfLineAnnotation()
        {
            // A new annotation starts as a red line (C = [1 0 0]) from (0,0) to (1,1), with Rect
            // equal to the same unit square. The appearance is built immediately, so the
            // annotation is drawable before any property is set.
            this.AttachOutline[PdfNames.Subtype] = PdfNames.Line;
            this.AttachOutline[PdfNames.C] = new PdfCosArray(new double[] { 1.0, 0.0, 0.0 });
            this.AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
            this.AttachOutline[PdfNames.L] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
            this.annotationType = PdfAnnotationType.Line;
            this.RefreshAppearance();
        }

        /// <summary>
        /// Wraps an existing dictionary, such as one loaded from a file. Unlike the public
        /// constructor, it leaves the stored /AP as it is and only records the annotation type.
        /// </summary>
        internal PdfLineAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.Line;
        }

        /// <summary>
        /// Gets or sets the interior color of the line. The property is used to fill the the line end of closed arrows and circles, the parts which are filled with LineColor by default.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">InteriorColor must be Gray, RGB or CMYK.</exception>
        public PdfColor InteriorColor
        {
            get
            {
                // Interprets /IC by its component count: 1 gives gray, 3 gives RGB and 4 gives
                // CMYK. Any other count, or an absent or non-array entry, yields null.
                PdfColor result = null;
                PdfCosArray icArray = this.AttachOutline[PdfNames.IC] as PdfCosArray;

                if (icArray != null)
                {
                    double[] lineColorValues = icArray.LoadIcon();

                    switch (lineColorValues.Length)
                    {
                        case 1: result = new PdfGrayColor(lineColorValues[0]); break;
                        // RGB components in 0..1 are scaled to bytes with rounding; e.g. 0.5 gives
                        // 255*0.5+0.5 = 128.0, which is cast to 128. Gray and CMYK values are
                        // passed through unscaled.
                        case 3: result = new PdfRgbColor((byte)(255 * lineColorValues[0] + 0.5), (byte)(255 * lineColorValues[1] + 0.5), (byte)(255 * lineColorValues[2] + 0.5)); break;
                        case 4: result = new PdfCmykColor(lineColorValues[0], lineColorValues[1], lineColorValues[2], lineColorValues[3]); break;
                    }
                }
                return result;
            }
            set
            {
                // When the new value compares equal to the current one, nothing is written and the
                // appearance is not rebuilt.
                if (this.InteriorColor != value)
                {
                    if (value != null)
                    {
                        // Only device gray, RGB and CMYK are accepted because /IC stores raw
                        // component values with no color space; the getter relies on the component
                        // count alone to rebuild the color.
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] colorValues = value.ComponentArray;
                        this.AttachOutline[PdfNames.IC] = new PdfCosArray(colorValues);
                    }
                    else
                    {
                        // Assigning null drops the interior fill. RefreshAppearance then paints
                        // with S instead of B, or with no operator when there is no line color
                        // either.
                        this.AttachOutline[PdfNames.IC] = null;
                    }

                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the line color. 
        /// </summary>
        public PdfColor LineColor
        {
            get
            {
                PdfColor result = null;
                // Decodes /C the same way InteriorColor decodes /IC. The default constructor
                // stores [1 0 0], so a fresh annotation reads back as RGB (255,0,0).
                PdfCosArray cArray = this.AttachOutline[PdfNames.C] as PdfCosArray;

                if (cArray != null)
                {
                    double[] lineColorValues = cArray.LoadIcon();

                    switch (lineColorValues.Length)
                    {
                        case 1: result = new PdfGrayColor(lineColorValues[0]); break;
                        case 3: result = new PdfRgbColor((byte)(255 * lineColorValues[0] + 0.5), (byte)(255 * lineColorValues[1] + 0.5), (byte)(255 * lineColorValues[2] + 0.5)); break;
                        case 4: result = new PdfCmykColor(lineColorValues[0], lineColorValues[1], lineColorValues[2], lineColorValues[3]); break;
                    }
                }
                return result;
            }
            set
            {
                // Unlike InteriorColor, there is no equality short-circuit, so every assignment
                // rewrites /C and rebuilds the appearance.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] colorValues = value.ComponentArray;
                    this.AttachOutline[PdfNames.C] = new PdfCosArray(colorValues);
                }
                else
                {
                    // Without /C the line is no longer stroked, because RefreshAppearance only
                    // sets opIndex to 2 when a line color exists.
                    this.AttachOutline[PdfNames.C] = null;
                }

                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the width of the line, in user space units.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">LineWidth cannot be negative</exception>
        public double LineWidth
        {
            get
            {
                // Falls back to 1.0 when /BS is absent or has no /W entry.
                double result = 1.0;
                PdfCosDictionary bsDictionary = this.AttachOutline[PdfNames.BS] as PdfCosDictionary;

                if (bsDictionary != null)
                {
                    result = bsDictionary.GetEntryAsNumber("/W", 1.0);
                }
                return result;
            }
            set
            {
                // Zero is allowed; a zero width skips both the stroke color and the w operator in
                // RefreshAppearance.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != this.LineWidth)
                {
                    PdfCosDictionary bsDictionary = this.AttachOutline[PdfNames.BS] as PdfCosDictionary;

                    // A /BS dictionary is created on demand with an /S entry before /W is stored
                    // in it.
                    if (bsDictionary == null)
                    {
                        bsDictionary = new PdfCosDictionary();
                        this.AttachOutline[PdfNames.BS] = bsDictionary;
                        bsDictionary[PdfNames.S] = PdfNames.S;
                    }

                    bsDictionary[PdfNames.W] = new PdfCosNumber(value);
                    // Rect is recomputed so the bounding box keeps a margin of five widths around
                    // the line. This leaves room for end symbols, whose size also grows with width
                    // (arrows up to 5 widths, circles up to 3).
                    PdfCosArray l = this.AttachOutline[PdfNames.L] as PdfCosArray;

                    if (l != null && l.Length == 4)
                    {
                        double x1 = l.GetElementAsNumber(0);
                        double y1 = l.GetElementAsNumber(1);
                        double x2 = l.GetElementAsNumber(2);
                        double y2 = l.GetElementAsNumber(3);
                        // Read after /W has been written, so this is the width just assigned.
                        // Example: L = [10 10 50 20] with width 2 gives Rect [0 0 60 30].
                        double oldWidth = this.LineWidth;
                        this.AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(x1, x2) - 5 * oldWidth, Math.Min(y1, y2) - 5 * oldWidth, Math.Max(x1, x2) + 5 * oldWidth, Math.Max(y1, y2) + 5 * oldWidth }); 
                    }
                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the start line ending symbol.
        /// </summary>
        public PdfLineEndSymbol StartLineSymbol
        {
            get
            {
                PdfLineEndSymbol result = PdfLineEndSymbol.None;
                // /LE holds two names, index 0 for the start and index 1 for the end. When /LE is
                // absent, neither end has a symbol.
                PdfCosArray leArray = this.AttachOutline.GetEntryAsArray("/LE", null);

                if (leArray != null)
                {
                    PdfCosName item = leArray[0] as PdfCosName;

                    string strValue = item.Value;

                    // Names other than the four recognised ones leave the result at None.
                    if (strValue == "/None")
                    {
                        result = PdfLineEndSymbol.None;
                    }
                    else
                    {
                        if (strValue == "/Circle")
                        {
                            result = PdfLineEndSymbol.Circle;
                        }
                        else
                        {
                            if (strValue == "/ClosedArrow")
                            {
                                result = PdfLineEndSymbol.ClosedArrow;
                            }
                            else
                            {
                                if (strValue == "/OpenArrow")
                                {
                                    result = PdfLineEndSymbol.OpenArrow;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                if (value != this.StartLineSymbol)
                {
                    PdfCosArray leArray = this.AttachOutline[PdfNames.LE] as PdfCosArray;

                    // When /LE does not exist yet, it is created as [/None /None], so only this
                    // slot changes and the other end keeps its default.
                    if (leArray == null)
                    {
                        leArray = new PdfCosArray();
                        leArray.Add(new PdfCosName("/None"));
                        leArray.Add(new PdfCosName("/None"));
                        this.AttachOutline[PdfNames.LE] = leArray;
                    }

                    // The enum member's name becomes the PDF name; e.g. ClosedArrow is written as
                    // /ClosedArrow, which is exactly the string the getter compares against.
                    leArray[0] = new PdfCosName("/" + value);
                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the end line ending symbol.
        /// </summary>
        public PdfLineEndSymbol EndLineSymbol
        {
            get
            {
                PdfLineEndSymbol result = PdfLineEndSymbol.None;
                PdfCosArray leArray = this.AttachOutline.GetEntryAsArray("/LE", null);

                if (leArray != null)
                {
                    // Same lookup as StartLineSymbol, but at index 1.
                    PdfCosName item = leArray[1] as PdfCosName;

                    string strValue = item.Value;

                    if (strValue == "/None")
                    {
                        result = PdfLineEndSymbol.None;
                    }
                    else
                    {
                        if (strValue == "/Circle")
                        {
                            result = PdfLineEndSymbol.Circle;
                        }
                        else
                        {
                            if (strValue == "/ClosedArrow")
                            {
                                result = PdfLineEndSymbol.ClosedArrow;
                            }
                            else
                            {
                                if (strValue == "/OpenArrow")
                                {
                                    result = PdfLineEndSymbol.OpenArrow;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                if (value != this.EndLineSymbol)
                {
                    PdfCosArray leArray = this.AttachOutline[PdfNames.LE] as PdfCosArray;

                    if (leArray == null)
                    {
                        leArray = new PdfCosArray();
                        leArray.Add(new PdfCosName("/None"));
                        leArray.Add(new PdfCosName("/None"));
                        this.AttachOutline[PdfNames.LE] = leArray;
                    }

                    // Only slot 1 is overwritten; the start symbol in slot 0 stays as stored.
                    leArray[1] = new PdfCosName("/" + value);
                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual rectangle of the annotation.
        /// The Visual Rectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead. 
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                // Rect is always derived from /L plus the width margin by the point and width
                // setters, so setting it directly is refused.
                throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
            }
        }

        /// <summary>
        /// Gets or sets the start point (in default user space) of the line annotation.
        /// </summary>
        public PdfPoint StartPoint
        {
            get
            {
                PdfPoint point = null;
                PdfCosArray lArray = this.AttachOutline[PdfNames.L] as PdfCosArray;

                // Returns null unless /L holds exactly four entries. The point is converted to
                // visual coordinates only when the annotation is attached to a page; otherwise the
                // raw page-space values are returned.
                if (lArray != null && lArray.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = lArray.GetElementAsNumber(0);
                    point.Y = lArray.GetElementAsNumber(1);

                    if (this.Page != null)
                    {
                        point = PdfPageHelper.ToVisualPoint(point, this.Page);
                    }
                }
                return point;
            }
            set
            {
                // The page check runs before the null check, so on a detached annotation even a
                // null value raises ArgumentException. The page is needed to convert the visual
                // point into page space.
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint");
                }

                PdfCosArray lArray = this.AttachOutline[PdfNames.L] as PdfCosArray;

                // A malformed or absent /L is replaced by the default unit line [0 0 1 1], so the
                // end point becomes (1,1) if none was set.
                if (lArray == null || lArray.Length != 4)
                {
                    lArray = new PdfCosArray();
                    lArray.Add(new PdfCosNumber(0.0));
                    lArray.Add(new PdfCosNumber(0.0));
                    lArray.Add(new PdfCosNumber(1.0));
                    lArray.Add(new PdfCosNumber(1.0));
                    this.AttachOutline[PdfNames.L] = lArray;
                }

                // Converted to page space before storing, since /L and /Rect are both kept in page
                // coordinates.
                value = PdfPageHelper.ToPagePoint(value, this.Page);
                lArray[0] = new PdfCosNumber(value.X);
                lArray[1] = new PdfCosNumber(value.Y);

                double x2 = lArray.GetElementAsNumber(2);
                double y2 = lArray.GetElementAsNumber(3);

                double lineWidth = this.LineWidth;

                // Rect is the box around both endpoints, padded by five line widths; e.g. start
                // (100,200), end (300,250) and width 1 give [95 195 305 255].
                this.AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x2) - 5 * lineWidth, Math.Min(value.Y, y2) - 5 * lineWidth, Math.Max(value.X, x2) + 5 * lineWidth, Math.Max(value.Y, y2) + 5 * lineWidth }); 

                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the end point (in default user space) of the line annotation.
        /// </summary>
        public PdfPoint EndPoint
        {
            get
            {
                PdfPoint point = null;
                PdfCosArray lArray = this.AttachOutline[PdfNames.L] as PdfCosArray;

                // Mirror of StartPoint, using elements 2 and 3 of /L.
                if (lArray != null && lArray.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = lArray.GetElementAsNumber(2);
                    point.Y = lArray.GetElementAsNumber(3);

                    if (this.Page != null)
                    {
                        point = PdfPageHelper.ToVisualPoint(point, this.Page);
                    }
                }

                return point;
            }
            set
            {
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the EndPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint");
                }

                PdfCosArray lArray = this.AttachOutline[PdfNames.L] as PdfCosArray;

                if (lArray == null || lArray.Length != 4)
                {
                    lArray = new PdfCosArray();
                    lArray.Add(new PdfCosNumber(0.0));
                    lArray.Add(new PdfCosNumber(0.0));
                    lArray.Add(new PdfCosNumber(1.0));
                    lArray.Add(new PdfCosNumber(1.0));
                    this.AttachOutline[PdfNames.L] = lArray;
                }

                // Only elements 2 and 3 are overwritten; the start point is read back from
                // elements 0 and 1 to rebuild Rect.
                value = PdfPageHelper.ToPagePoint(value, this.Page);
                lArray[2] = new PdfCosNumber(value.X);
                lArray[3] = new PdfCosNumber(value.Y);

                // x1 and x2 here hold /L elements 0 and 1, which are the stored start x and start
                // y.
                double x1 = lArray.GetElementAsNumber(0);
                double x2 = lArray.GetElementAsNumber(1);

                double lineWidth = this.LineWidth;

                this.AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x1) - 5 * lineWidth, Math.Min(value.Y, x2) - 5 * lineWidth, Math.Max(value.X, x1) + 5 * lineWidth, Math.Max(value.Y, x2) + 5 * lineWidth });

                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Regenerates the normal appearance as a Flate-compressed form XObject and stores it under
        /// /AP /N. Every property setter calls it, and it reads colors, width, symbols and /L back
        /// through the getters, so it must run after the entries are written.
        /// </summary>
        internal override void RefreshAppearance()
        {
            PdfCosStream aps = new PdfCosStream();
            aps[PdfNames.Type] = PdfNames.XObject;
            aps[PdfNames.Subtype] = PdfNames.Form;
            aps[PdfNames.FormType] = new PdfCosNumber(1.0);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            string opacityCommand = "";

            // The opacity graphics state is added only for values in [0, 1). At 1.0, or outside
            // that range, no ExtGState is registered and the stream starts with an empty command.
            if (this.Opacity < 1.0 && this.Opacity >= 0)
            {
                PdfCosDictionaryContainer exdicContainer = new PdfCosDictionaryContainer();
                exdicContainer[PdfNames.Type] = PdfNames.ExtGState;
                // CA and ca are both set, so stroked lines and filled symbol interiors get the
                // same transparency. The state is registered under the resource name /Opacity,
                // which the gs command refers to.
                exdicContainer[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                exdicContainer[PdfNames.ca] = new PdfCosNumber(this.Opacity);
                PdfCosDictionary opacityDic = new PdfCosDictionary();
                opacityDic["/Opacity"] = exdicContainer;
                resources[PdfNames.ExtGState] = opacityDic;
                opacityCommand = "/Opacity gs\r\n";
            }

            aps[PdfNames.Resources] = resources;
            aps.InternalStream = new PdfBlockStream();

            PdfTokenWriter.WriteAscii(aps.InternalStream, opacityCommand);

            PdfStandardRectangle rect = this.StandardRectangle;
            double rectWidth = rect.Width;
            double rectHeight = rect.Height;
            int rotation = this.Rotation;

            // For quarter-turn rotations the box dimensions are swapped, and a scaling cm is
            // emitted first with rateX = width/height and rateY = height/width. For example, a 40
            // by 10 rect gives "0.25 0 0 4 0 0 cm".
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                double rectSwap = rect.Height;
                rectHeight = rect.Width;
                rectWidth = rectSwap;
                double rateX = rect.Width / rectSwap;
                double rateY = rect.Height / rectHeight;
                PdfTokenWriter.WriteNumber(aps.InternalStream, new double[] { rateY, 0, 0, rateX });
                PdfTokenWriter.WriteAscii(aps.InternalStream, "0 0 cm\n");
            }

            // BBox uses the possibly swapped size, and the Matrix from GetRotationMatrix maps it
            // according to the annotation's rotation.
            double[] bbox = new double[] { 0, 0, rectWidth, rectHeight };
            aps[PdfNames.BBox] = new PdfCosArray(bbox);
            double[] matrix = PdfOperatorWriter.GetRotationMatrix(bbox, rotation);
            aps[PdfNames.Matrix] = new PdfCosArray(matrix);

            double lineWidth = this.LineWidth;
            // ops is indexed by opIndex: 0 paints nothing, 1 fills (f), 2 strokes (S) and 3 fills
            // and strokes (B). A visible line color contributes 2 and an interior color adds 1, so
            // both together give B and an interior color alone gives f.
            string[] ops = new string[] { "", "f", "S", "B" };
            int opIndex = 0;

            // The line color is emitted only when the width is positive. doubleBuffer is a scratch
            // array that receives the components, and b is their count.
            if (this.LineColor != null && lineWidth > 0.0)
            {
                int b = this.LineColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteDeviceColor(aps.InternalStream, doubleBuffer, 0, b, true);
                opIndex = 2;
            }

            if (this.InteriorColor != null)
            {
                int b = this.InteriorColor.GetComponents(doubleBuffer, 0);
                // The last argument to WriteDeviceColor is true for the line color and false for
                // the interior color, pairing them with the stroke and fill parts of the operator.
                PdfTokenWriter.WriteDeviceColor(aps.InternalStream, doubleBuffer, 0, b, false);
                opIndex++;
            }

            if (lineWidth > 0.0)
            {
                PdfTokenWriter.WriteNumber(aps.InternalStream, new double[] { lineWidth });
                PdfTokenWriter.WriteAscii(aps.InternalStream, "w\n");
            }

            PdfCosArray lArray = this.AttachOutline[PdfNames.L] as PdfCosArray;

            if (lArray != null && lArray.Length == 4)
            {
                // /L is in page coordinates; subtracting the rect's lower-left corner moves the
                // endpoints into the form's own space, whose BBox starts at (0,0).
                PdfPoint start = new PdfPoint(lArray.GetElementAsNumber(0) - rect.LLX, lArray.GetElementAsNumber(1) - rect.LLY);
                PdfPoint end = new PdfPoint(lArray.GetElementAsNumber(2) - rect.LLX, lArray.GetElementAsNumber(3) - rect.LLY);
                // Both symbol helpers receive the original endpoints and emit their subpaths
                // before the main line, so the single paint operator written after the line
                // applies to the symbols too. Each returns where the main line should begin or
                // end, pulled back to the symbol's base for closed arrows and circles.
                PdfPoint newStart = this.DrawStartSymbol(aps.InternalStream, start, end);
                PdfPoint newEnd = this.DrawEndSymbol(aps.InternalStream, start, end);
                PdfTokenWriter.WriteNumber(aps.InternalStream, new double[] { newStart.X, newStart.Y });
                PdfTokenWriter.WriteAscii(aps.InternalStream, "m\n");
                PdfTokenWriter.WriteNumber(aps.InternalStream, new double[] { newEnd.X, newEnd.Y });
                PdfTokenWriter.WriteAscii(aps.InternalStream, "l " + ops[opIndex] + "\n");
            }

            // Compression happens after all content is written, and /Filter is set to match so
            // readers decompress the bytes before parsing operators.
            aps.InternalStream = StreamFilters.FlateCompress(aps.InternalStream);

            aps[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary apDictionary = new PdfCosDictionary();
            apDictionary[PdfNames.N] = aps;
            // The whole /AP entry is replaced with a dictionary holding only /N, so any other
            // appearances stored there before are no longer referenced.
            this.AttachOutline[PdfNames.AP] = apDictionary;
            appearance = new PdfAnnotationAppearance(aps);
        }

        /// <summary>
        /// Draws the start symbol at start, with its direction taken from pos (the other endpoint),
        /// and returns the point where the main line should start. None draws nothing and returns
        /// start unchanged.
        /// </summary>
        private PdfPoint DrawStartSymbol(Stream stream, PdfPoint start, PdfPoint pos)
        {
            PdfLineEndSymbol startSymbol = this.StartLineSymbol;
            PdfPoint newStart = null;

            switch (startSymbol)
            {
                case PdfLineEndSymbol.None: newStart = start; break;
                case PdfLineEndSymbol.Circle: newStart = this.DrawCircle(stream, start, pos); break;
                case PdfLineEndSymbol.ClosedArrow: newStart = this.DrawArrow(stream, start, pos, false); break;
                case PdfLineEndSymbol.OpenArrow: newStart = this.DrawArrow(stream, start, pos, true); break;
            }

            return newStart;
        }

        /// <summary>
        /// Arguments are passed to the shared helpers in swapped order, so the end symbol sits at
        /// pos and faces back toward start.
        /// </summary>
        private PdfPoint DrawEndSymbol(Stream stream, PdfPoint start, PdfPoint pos)
        {
            PdfLineEndSymbol endSymbol = this.EndLineSymbol;
            PdfPoint newEnd = null;

            switch (endSymbol)
            {
                case PdfLineEndSymbol.None: newEnd = pos; break;
                case PdfLineEndSymbol.Circle: newEnd = this.DrawCircle(stream, pos, start); break;
                case PdfLineEndSymbol.ClosedArrow: newEnd = this.DrawArrow(stream, pos, start, false); break;
                case PdfLineEndSymbol.OpenArrow: newEnd = this.DrawArrow(stream, pos, start, true); break;
            }
            return newEnd;
        }

        /// <summary>
        /// Draws an arrowhead with its tip at start, pointing away from pos. Its size relSize is
        /// the smaller of a third of the line length and five widths, which keeps the head within
        /// short lines.
        /// </summary>
        private PdfPoint DrawArrow(Stream stream, PdfPoint start, PdfPoint pos, bool isOpen)
        {
            double width = this.LineWidth;
            double length = Math.Sqrt((start.X - pos.X) * (start.X - pos.X) + (start.Y - pos.Y) * (start.Y - pos.Y));
            double relSize = Math.Min(length / 3, width * 5);
            // arcT is measured with the y difference negated, and cornerY subtracts the sine term
            // to compensate, so the corner lies relSize along the line from start toward pos.
            // Example: start (0,0), pos (30,0), width 1 give relSize min(10,5)=5, arcT 0, corner
            // (5,0), left (5,-2.5) and right (5,2.5).
            double arcT = Math.Atan2(start.Y - pos.Y, pos.X - start.X);
            double cornerX = start.X + relSize * Math.Cos(arcT);
            double cornerY = start.Y - relSize * Math.Sin(arcT);
            double leftX = cornerX - relSize / 2 * Math.Sin(arcT);
            double leftY = cornerY - relSize / 2 * Math.Cos(arcT);
            double rightX = cornerX + relSize / 2 * Math.Sin(arcT);
            double rightY = cornerY + relSize / 2 * Math.Cos(arcT);
            // The head is drawn as left, tip, right; a closed arrow adds h to close the triangle
            // into a fillable shape.
            PdfTokenWriter.WriteNumber(stream, new double[] { leftX, leftY });
            PdfTokenWriter.WriteAscii(stream, "m ");
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X, start.Y });
            PdfTokenWriter.WriteAscii(stream, "l ");
            PdfTokenWriter.WriteNumber(stream, new double[] { rightX, rightY });
            PdfTokenWriter.WriteAscii(stream, "l ");
            if (!isOpen)
            {
                PdfTokenWriter.WriteAscii(stream, "h ");
            }
            // A closed arrow returns the corner, so the main line stops at the triangle's base
            // instead of running to the tip; an open arrow returns the tip, where the line meets
            // the two barbs. If both endpoints coincide, length and relSize are 0 and the head
            // collapses onto start.
            PdfPoint newStart = isOpen ? start : new PdfPoint(cornerX, cornerY);
            return newStart;
        }

        /// <summary>
        /// Draws a circle centred on start with radius relSize, the smaller of a third of the line
        /// length and three widths. It is built from four cubic Bézier quarter arcs, starting at
        /// the rightmost point and running counterclockwise.
        /// </summary>
        private PdfPoint DrawCircle(Stream stream, PdfPoint start, PdfPoint pos)
        {
            // magk is the usual control-point factor for approximating a quarter circle with one
            // cubic curve, about 0.5523 of the radius.
            const double magk = 0.552299976348877;
            double width = this.LineWidth;
            double length = Math.Sqrt((start.X - pos.X) * (start.X - pos.X) + (start.Y - pos.Y) * (start.Y - pos.Y));
            double relSize = Math.Min(length / 3, width * 3);
            // Uses the same direction math as DrawArrow to find the rim point facing pos. For
            // example, start (0,0), pos (30,0) and width 1 give radius 3 and a returned point of
            // (3,0), so the main line begins at the circle's edge.
            double arcT = Math.Atan2(start.Y - pos.Y, pos.X - start.X);
            double cornerX = start.X + relSize * Math.Cos(arcT);
            double cornerY = start.Y - relSize * Math.Sin(arcT);
            // The path ends back at its starting point without an h. The paint operator chosen in
            // RefreshAppearance decides whether it is filled, stroked or both.
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X + relSize, start.Y });
            PdfTokenWriter.WriteAscii(stream, "m\n");
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X + relSize, start.Y + relSize * magk, start.X + relSize * magk, start.Y + relSize, start.X, start.Y + relSize });
            PdfTokenWriter.WriteAscii(stream, "c\n");
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X - relSize * magk, start.Y + relSize, start.X - relSize, start.Y + relSize * magk, start.X - relSize, start.Y });
            PdfTokenWriter.WriteAscii(stream, "c\n");
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X - relSize, start.Y - relSize * magk, start.X - relSize * magk, start.Y - relSize, start.X, start.Y - relSize });
            PdfTokenWriter.WriteAscii(stream, "c\n");
            PdfTokenWriter.WriteNumber(stream, new double[] { start.X + relSize * magk, start.Y - relSize, start.X + relSize, start.Y - relSize * magk, start.X + relSize, start.Y });
            PdfTokenWriter.WriteAscii(stream, "c\n");
            PdfPoint newStart = new PdfPoint(cornerX, cornerY);
            return newStart;
        }
    }
}
