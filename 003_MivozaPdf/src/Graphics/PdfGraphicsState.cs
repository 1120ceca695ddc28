/*
 * Tracks the graphics and text parameters last written to a PDF content stream, so drawing code
 * can emit only the operators whose values changed. A new state holds the defaults set by the
 * parameterless constructor, and the copy constructor makes a state with its own color arrays,
 * dash array and matrix objects. The two WriteChanges overloads compare a pen or brush against the
 * recorded stroke or fill values and register color spaces and patterns with the content-stream
 * container. They then write the needed operators and record the new values, so the next call
 * compares against what was last written. GetFontBaseName reads the base font name from the
 * current font dictionary.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using Core;
    using Core.Cos;
    using Content;

    /// <summary>
    /// The EditorBrowsable attribute hides the type from editor code completion, though it stays
    /// public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfGraphicsState
    {
        /// <summary>
        /// A state built by the copy constructor holds this same path object, not a duplicate of
        /// it.
        /// </summary>
        Mivoza.Pdf.Content.PdfPathVisualObject clippingPath;
        string extGStateName;
        /// <summary>
        /// Components in the stroke color space; the default is a single 0 in DeviceGray.
        /// </summary>
        double[] strokeColor;
        PdfColorSpace strokeColorSpace;
        /// <summary>
        /// Resource name of the stroke pattern, or "" when the stroke color is not a pattern.
        /// WriteChanges maps a null pattern name to "" before comparing against it.
        /// </summary>
        string strokePatternColorID;
        /// <summary>
        /// Starts as "/DeviceGray". Neither WriteChanges overload changes it; they track the
        /// current space through strokeColorSpace.
        /// </summary>
        string strokeColorSpaceID;
        double[] fillColor;
        PdfColorSpace fillColorSpace;
        string fillPatternColorID;
        string fillColorSpaceID;
        double lineWidth;
        double miterLimit;
        PdfLineCap lineCap;
        PdfLineJoin lineJoin;
        PdfBlendMode blendMode;
        double strokeAlpha;
        double fillAlpha;
        double dashPhase;
        double[] dashPattern;
        PdfMatrix ctm;
        /// <summary>
        /// Shared by reference between a state and its copies. GetFontBaseName reads its /BaseFont
        /// entry.
        /// </summary>
        Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary;
        double fontSize;
        string fontDictionaryID;
        PdfMatrix tm;
        PdfMatrix tlm;
        double characterSpacing;
        double wordSpacing;
        double horizontalScaling;
        double textLeading;
        Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode textRenderingMode;
        double textRise;
        int clipDepth;

        /// <summary>
        /// Defaults: black (gray 0) DeviceGray stroke and fill, full opacity, width 1, flat cap,
        /// miter join, miter limit 10, no dash pattern, new matrices, horizontal scaling 1 and
        /// fill-text rendering. Font size, font dictionary and font ID are not set, so they stay 0
        /// and null.
        /// </summary>
        public PdfGraphicsState() 
        {
            this.strokeColorSpace = new PdfGrayColorSpace();
            this.strokeColorSpaceID = "/DeviceGray";
            this.strokePatternColorID = "";
            this.strokeColor = new double[] { 0 };
            this.fillColorSpace = new PdfGrayColorSpace();
            this.fillColorSpaceID = "/DeviceGray";
            this.fillPatternColorID = "";
            this.fillColor = new double[] { 0 };
            this.strokeAlpha = 1;
            this.fillAlpha = 1;
            this.lineWidth = 1;
            this.lineCap = PdfLineCap.Flat;
            this.lineJoin = PdfLineJoin.Miter;
            this.dashPhase = 0;
            this.dashPattern = null;
            this.miterLimit = 10;
            this.ctm = new PdfMatrix();
            this.tm = new PdfMatrix();
            this.tlm = new PdfMatrix();
            this.characterSpacing = 0;
            this.wordSpacing = 0;
            this.horizontalScaling = 1;
            this.textLeading = 0;
            this.textRenderingMode = Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode.FillText;
            this.textRise = 0;
            this.clipDepth = 0;
            this.blendMode = PdfBlendMode.Normal;
            this.extGStateName = "";
            this.clippingPath = null;
        }

        /// <summary>
        /// Color and dash arrays are cloned, so editing their elements in one state leaves the
        /// other unchanged, and the matrices are new PdfMatrix objects built from the source's.
        /// Color spaces, the font dictionary and the clipping path are shared references. A null
        /// array in the source stays null here. A null source throws NullReferenceException at the
        /// first property read.
        /// </summary>
        public PdfGraphicsState(PdfGraphicsState source) 
        {
            this.strokeColorSpace = source.StrokeColorSpace;
            this.strokeColorSpaceID = source.StrokeColorSpaceID;
            this.strokePatternColorID = source.StrokePatternColorID;
            if (source.StrokeColor != null)
            {
                this.strokeColor = (double[])source.StrokeColor.Clone();
            }
            this.fillColorSpace = source.FillColorSpace;
            this.fillColorSpaceID = source.FillColorSpaceID;
            this.fillPatternColorID = source.FillPatternColorID;
            if (source.FillColor != null)
            {
                this.fillColor = (double[])source.FillColor.Clone();
            }
            this.strokeAlpha = source.StrokeAlpha;
            this.fillAlpha = source.FillAlpha;
            this.lineWidth = source.LineWidth;
            this.lineCap = source.LineCap;
            this.lineJoin = source.LineJoin;
            this.dashPhase = source.DashPhase;
            if (source.DashPattern != null)
            {
                this.dashPattern = (double[])source.DashPattern.Clone();
            }
            this.miterLimit = source.MiterLimit;
            this.ctm = new PdfMatrix(source.CTM);
            this.tm = new PdfMatrix(source.Tm);
            this.tlm = new PdfMatrix(source.Tlm);
            this.characterSpacing = source.CharacterSpacing;
            this.wordSpacing = source.WordSpacing;
            this.horizontalScaling = source.HorizontalScaling;
            this.textLeading = source.TextLeading;
            this.textRenderingMode = source.TextRenderingMode;
            this.textRise = source.TextRise;
            this.fontSize = source.FontSize;
            this.fontDictionaryID = source.FontDictionaryID;
            this.fontDictionary = source.FontDictionary;
            this.clipDepth = source.ClipDepth;
            this.blendMode = source.BlendMode;
            this.extGStateName = source.ExtGStateName;
            this.clippingPath = source.clippingPath;
        }

        internal Mivoza.Pdf.Content.PdfPathVisualObject ClippingPath 
        {
            get { return this.clippingPath; }
            set { this.clippingPath = value; }
        }

        internal string ExtGStateName 
        {
            get { return this.extGStateName; }
            set { this.extGStateName = value; }
        }

        /// <summary>
        /// Returns and stores the array itself. A caller that edits its elements changes the
        /// recorded stroke color, and with it the comparisons WriteChanges makes.
        /// </summary>
        public virtual double[] StrokeColor 
        {
            get { return this.strokeColor; }
            set { this.strokeColor = value; }
        }

        public PdfColorSpace StrokeColorSpace 
        {
            get { return this.strokeColorSpace; }
            set { this.strokeColorSpace = value; }
        }
        
        public string StrokePatternColorID 
        {
            get { return this.strokePatternColorID; }
            set { this.strokePatternColorID = value; }
        }

        public string StrokeColorSpaceID 
        {
            get { return this.strokeColorSpaceID; }
            set { this.strokeColorSpaceID = value; }
        }

        public virtual double[] FillColor 
        {
            get { return this.fillColor; }
            set { this.fillColor = value; }
        }

        public PdfColorSpace FillColorSpace 
        {
            get { return this.fillColorSpace; }
            set { this.fillColorSpace = value; }
        }

        public string FillPatternColorID 
        {
            get { return this.fillPatternColorID; }
            set { this.fillPatternColorID = value; }
        }

        public string FillColorSpaceID
        {
            get { return this.fillColorSpaceID; }
            set { this.fillColorSpaceID = value; }
        }

        public double LineWidth 
        {
            get { return this.lineWidth; }
            set { this.lineWidth = value; }
        }

        public double MiterLimit 
        {
            get { return this.miterLimit; }
            set { this.miterLimit = value; }
        }

        public PdfLineCap LineCap 
        {
            get { return this.lineCap; }
            set { this.lineCap = value; }
        }

        public PdfLineJoin LineJoin 
        {
            get { return this.lineJoin; }
            set { this.lineJoin = value; }
        }

        public PdfBlendMode BlendMode 
        {
            get { return this.blendMode; }
            set { this.blendMode = value; }
        }

        public double StrokeAlpha 
        {
            get { return this.strokeAlpha; }
            set { this.strokeAlpha = value; }
        }

        public double FillAlpha 
        {
            get { return this.fillAlpha; }
            set { this.fillAlpha = value; }
        }

        public double DashPhase 
        {
            get { return this.dashPhase; }
            set { this.dashPhase = value; }
        }

        /// <summary>
        /// Null, the default, means no dash pattern has been recorded. The setter stores the given
        /// reference.
        /// </summary>
        public double[] DashPattern 
        {
            get { return this.dashPattern; }
            set { this.dashPattern = value; }
        }

        public PdfMatrix CTM 
        {
            get { return this.ctm; }
            set { this.ctm = value; }
        }

        public Mivoza.Pdf.Core.Cos.PdfCosDictionary FontDictionary 
        {
            get { return this.fontDictionary; }
            set { this.fontDictionary = value; }
        }

        public double FontSize 
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        public string FontDictionaryID 
        {
            get { return this.fontDictionaryID; }
            set { this.fontDictionaryID = value; }
        }

        public PdfMatrix Tm 
        {
            get { return this.tm; }
            set { this.tm = value; }
        }

        public PdfMatrix Tlm 
        {
            get { return this.tlm; }
            set { this.tlm = value; }
        }

        public double CharacterSpacing 
        {
            get { return this.characterSpacing; }
            set { this.characterSpacing = value; }
        }

        public double WordSpacing 
        {
            get { return this.wordSpacing; }
            set { this.wordSpacing = value; }
        }

        public double HorizontalScaling 
        {
            get { return this.horizontalScaling; }
            set { this.horizontalScaling = value; }
        }

        public double TextLeading 
        {
            get { return this.textLeading; }
            set { this.textLeading = value; }
        }

        public Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode TextRenderingMode 
        {
            get { return this.textRenderingMode; }
            set { this.textRenderingMode = value; }
        }

        public double TextRise 
        {
            get { return this.textRise; }
            set { this.textRise = value; }
        }

        public int ClipDepth 
        {
            get { return this.clipDepth; }
            set { this.clipDepth = value; }
        }

        /// <summary>
        /// Brings the stroke parameters in line with pen, writing to stream only where a value
        /// differs from the recorded one. A null pen writes nothing. A pen with a null color skips
        /// the color step but still checks width, cap, join and dash. Throws ArgumentException when
        /// the pen's color uses an uncolored tiling pattern and the pen is not a PdfPatternPen with
        /// a paint color.
        /// </summary>
        internal void WriteChanges(System.IO.Stream stream, PdfPen pen, PdfContentStreamContainer container)
        {
            if (pen == null)
            {
                return;
            }
            if (pen.Color != null)
            {
                string colorSpaceName = "";
                string patternName = null;
                double[] paintColor = null;
                // A pattern color needs both a color space name and a pattern resource name. Any
                // other color needs only its color space registered.
                if (pen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
                {
                    PdfPattern pattern = (pen.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                    // An uncolored tiling pattern has no color of its own, so the pen's paint
                    // color supplies the components, and the paint color's space has to be named
                    // inside the pattern color space.
                    if (pattern is PdfUncoloredTilingPattern)
                    {
                        PdfPatternPen patternPen = pen as PdfPatternPen;
                        if (patternPen == null || patternPen.UncoloredPatternPaintColor == null)
                        {
                            throw new System.ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");
                        }
                        paintColor = patternPen.UncoloredPatternPaintColor.ComponentArray;
                        // Both spaces are registered. Element 1 of the pattern color space's array
                        // is then set to the name returned for the paint color space, so the array
                        // names that registered resource.
                        string paintColorSpaceName = container.RegisterColorSpace(patternPen.UncoloredPatternPaintColor.ColorSpace);
                        colorSpaceName = container.RegisterColorSpace(pen.Color.ColorSpace);
                        PdfPatternColorSpace patternColorSpace = pen.Color.ColorSpace as PdfPatternColorSpace;
                        patternColorSpace.CosArray[1] = new PdfCosName(paintColorSpaceName);
                    }
                    else
                    {
                        // A colored pattern uses the Pattern space name directly, with no color
                        // space registration.
                        colorSpaceName = "/Pattern";
                    }
                    // Both pattern kinds register the pattern itself, which yields the name passed
                    // to the color operator.
                    patternName = container.RegisterPattern(pattern);
                }
                else
                {
                    colorSpaceName = container.RegisterColorSpace(pen.Color.ColorSpace);
                }
                // When the pen colour and pattern match the recorded stroke colour and pattern, no
                // colour operators are written at all.
                if (!pen.Color.HasSameComponents(this.strokeColor) || (patternName ?? "") != this.strokePatternColorID)
                {
                    // The color space operator is written only when Equals reports a different
                    // space. Example: going from gray 0 to gray 0.5 in the same gray space writes
                    // only the color operator.
                    if (!pen.Color.ColorSpace.Equals(this.strokeColorSpace))
                    {
                        Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteStrokeColorSpace(stream, colorSpaceName);
                    }
                    // The state is recorded before the writes, so the writer calls below read the
                    // new space and components.
                    this.strokeColor = pen.Color.ComponentArray;
                    this.strokeColorSpace = pen.Color.ColorSpace;
                    this.strokePatternColorID = patternName ?? "";
                    // Three forms: a plain color writes its components; a colored pattern writes
                    // only the pattern name (null components, count 0); an uncolored pattern
                    // writes the paint components with the pattern name.
                    if (patternName == null)
                    {
                        Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteStrokeColor(stream, this.strokeColorSpace, this.strokeColor, 0, this.strokeColor.Length);
                    }
                    else if (paintColor == null)
                    {
                        Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteStrokeColorN(stream, this.strokeColorSpace, patternName, null, 0, 0);
                    }
                    else
                    {
                        Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteStrokeColorN(stream, this.strokeColorSpace, patternName, paintColor, 0, paintColor.Length);
                    }
                }
            }
            // Each remaining parameter is compared and written on its own. Example: with width 1
            // recorded, a pen of width 2 sets lineWidth to 2 and writes one width operator, and a
            // second pen of width 2 writes nothing.
            if (pen.Width != this.lineWidth)
            {
                this.lineWidth = pen.Width;
                Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteLineWidth(stream, this.lineWidth);
            }
            if (pen.LineCap != this.lineCap)
            {
                this.lineCap = pen.LineCap;
                Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteLineCap(stream, (int)this.lineCap);
            }
            if (pen.LineJoin != this.lineJoin)
            {
                this.lineJoin = pen.LineJoin;
                Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteLineJoin(stream, (int)this.lineJoin);
            }
            // The dash arrays are compared by reference, not element by element. The recorded
            // array is a clone of the pen's, so later edits to the pen's array leave the recorded
            // value as it was.
            if (pen.DashOffset != this.dashPhase || pen.DashPattern != this.dashPattern)
            {
                this.dashPhase = pen.DashOffset;
                this.dashPattern = pen.DashPattern != null ? (double[])pen.DashPattern.Clone() : null;
                Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteDashPattern(stream, this.dashPattern, this.dashPhase);
            }
        }

        /// <summary>
        /// Fill counterpart of the pen overload. It handles color only, since a brush carries no
        /// line parameters. A null brush or a null brush color writes nothing. Throws
        /// ArgumentException when an uncolored tiling pattern is used without a PdfPatternBrush
        /// paint color.
        /// </summary>
        internal void WriteChanges(System.IO.Stream stream, PdfBrush brush, PdfContentStreamContainer container)
        {
            if (brush == null || brush.Color == null)
            {
                return;
            }
            string colorSpaceName = "";
            string patternName = null;
            double[] paintColor = null;
            if (brush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                PdfPattern pattern = (brush.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                if (pattern is PdfUncoloredTilingPattern)
                {
                    PdfPatternBrush patternBrush = brush as PdfPatternBrush;
                    if (patternBrush == null || patternBrush.UncoloredPatternPaintColor == null)
                    {
                        throw new System.ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");
                    }
                    paintColor = patternBrush.UncoloredPatternPaintColor.ComponentArray;
                    string paintColorSpaceName = container.RegisterColorSpace(patternBrush.UncoloredPatternPaintColor.ColorSpace);
                    colorSpaceName = container.RegisterColorSpace(brush.Color.ColorSpace);
                    PdfPatternColorSpace patternColorSpace = brush.Color.ColorSpace as PdfPatternColorSpace;
                    patternColorSpace.CosArray[1] = new PdfCosName(paintColorSpaceName);
                }
                else
                {
                    colorSpaceName = "/Pattern";
                }
                patternName = container.RegisterPattern(pattern);
            }
            else
            {
                colorSpaceName = container.RegisterColorSpace(brush.Color.ColorSpace);
            }
            // Nothing is written when the components and the pattern name match the recorded fill
            // values. A null pattern name is compared as "", the value a non-pattern fill records.
            if (!brush.Color.HasSameComponents(this.fillColor) || (patternName ?? "") != this.fillPatternColorID)
            {
                if (!brush.Color.ColorSpace.Equals(this.fillColorSpace))
                {
                    Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteFillColorSpace(stream, colorSpaceName);
                }
                // The fill values are recorded before the writes, so the fill writers read the new
                // space and components.
                this.fillColor = brush.Color.ComponentArray;
                this.fillColorSpace = brush.Color.ColorSpace;
                this.fillPatternColorID = patternName ?? "";
                if (patternName == null)
                {
                    Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteFillColor(stream, this.fillColorSpace, this.fillColor, 0, this.fillColor.Length);
                }
                else if (paintColor == null)
                {
                    Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteFillColorN(stream, this.fillColorSpace, patternName, null, 0, 0);
                }
                else
                {
                    Mivoza.Pdf.Pcl.PdfOperatorWriter.WriteFillColorN(stream, this.fillColorSpace, patternName, paintColor, 0, paintColor.Length);
                }
            }
        }

        /// <summary>
        /// Returns the current font's /BaseFont name without its leading slash or anything up to a
        /// '+'. Returns "" when no font dictionary is set or the entry is missing. Example: in
        /// "/AAAAAA+Body" the '+' is at index 7, so Substring(8) gives "Body" and also drops the
        /// slash. "/Body" has no '+' and loses only its first character.
        /// </summary>
        internal string GetFontBaseName() 
        {
            string fontName = "";
            if (this.fontDictionary != null)
            {
                fontName = this.fontDictionary.GetEntryAsString("/BaseFont", "");
                // Only the first '+' counts; everything before it and the '+' itself are
                // discarded.
                int index = fontName.IndexOf("+");
                if (index >= 0)
                {
                    fontName = fontName.Substring(index + 1);
                }
                else if (fontName.StartsWith("/"))
                {
                    fontName = fontName.Substring(1);
                }
            }
            return fontName;
        }
    }
}
