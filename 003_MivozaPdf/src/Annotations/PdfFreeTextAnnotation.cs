/*
 * Models a PDF free text annotation whose settings live in its annotation dictionary
 * (AttachOutline) and whose look is rebuilt as a normal appearance stream. The public setters
 * write entries such as Contents, C, BS and the DA string, then call RefreshAppearance.
 * RefreshAppearance strokes a border, clips to the area inside it, fills the interior and lays out
 * the contents line by line with the current font and text color. When an annotation is read from
 * an existing dictionary, LoadAppearance recovers the font and size from the DA string and the DR
 * resources. BorderColor and TextColor read and write the same color operator in DA.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a free text annotation.
    /// </summary>
    public class PdfFreeTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Current font used for the DA string and for text layout; set by the Font setter or
        /// rebuilt by LoadAppearance, and may stay null.
        /// </summary>
        private PdfFont _font;

        /// <summary>
        /// Initializes a new instance of the PdfFreeTextAnnotation class. 
        /// </summary>
        public PdfFreeTextAnnotation()
        {
            // The DA literal written here is overwritten within this constructor: setting
            // BorderColor rewrites DA with no font, because _font is still null, and setting Font
            // afterwards writes it again with both the font and the color.
            this.AttachOutline[PdfNames.Subtype] = PdfNames.FreeText;
            this.AttachOutline[PdfNames.DA] = new PdfCosString("/Courier 12 Tf 0 0 0 rg");

            this.BorderColor = new PdfRgbColor(0, 0, 0);
            this.BorderWidth = 1;
            this.Font = new PdfStandardFont(PdfStandardFontFace.Courier, 12);
            this.annotationType = PdfAnnotationType.FreeText;
        }

        /// <summary>
        /// Wraps an existing annotation dictionary, so no defaults are written; LoadAppearance
        /// rebuilds _font from the stored DA and DR entries.
        /// </summary>
        internal PdfFreeTextAnnotation(PdfCosDictionary container)
            : base(container)
        {
            this.annotationType = PdfAnnotationType.FreeText;

            this.LoadAppearance();
        }

        #region Public proprties

        /// <summary>
        /// Gets or sets the text to be displayed in the annotation.
        /// </summary>
        public override string Contents
        {
            get 
            {
                return base.Contents;
            }
            set
            {
                // Only a real change writes the entry and rebuilds the appearance; a null value
                // clears the Contents entry.
                if (value != this.Contents)
                {
                    if (value != null)
                    {
                        this.AttachOutline[PdfNames.Contents] = new PdfCosString(value);
                    }
                    else
                    {
                        this.AttachOutline[PdfNames.Contents] = null;
                    }

                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color of the text box or inline text annotation.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                // The interior color is stored under the C key; when it is absent or not an array,
                // the getter returns null.
                PdfCosArray interiorColor = this.AttachOutline[PdfNames.C] as PdfCosArray;
                if (interiorColor != null)
                {
                    double[] colorValues = interiorColor.LoadIcon();
                    // The component count selects the color space: 1 is gray, 3 is RGB and 4 is
                    // CMYK; any other count yields null.
                    switch (colorValues.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorValues[0]);
                            break;
                        case 3:
                            // Each RGB component from 0 to 1 is scaled to a byte and rounded half
                            // up, e.g. 0.5 gives 127.5 + 0.5 = 128.
                            color = new PdfRgbColor((byte)((255 * colorValues[0]) + 0.5), (byte)((255 * colorValues[1]) + 0.5), (byte)((255 * colorValues[2]) + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(colorValues[0], colorValues[1], colorValues[2], colorValues[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        // The interior color is written as raw components, so the getter can read
                        // it back only for gray, RGB or CMYK.
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    double[] colorValues = value.ComponentArray;
                    this.AttachOutline[PdfNames.C] = new PdfCosArray(colorValues);
                }
                else
                {
                    this.AttachOutline[PdfNames.C] = null;
                }

                // The appearance is rebuilt on every set, including a set to null, because the
                // fill is drawn from this entry.
                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the color of the border drawn around the text box.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                // Delegates to TextColor, so the border and the text share one color taken from
                // the DA string.
                return this.TextColor;
            }
            set
            {
                if (value != null && 
                    value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                    value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                }

                this.TextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the border drawn around the text box. A value of 0 indicates no border.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // Falls back to 1 when there is no BS dictionary or no W entry in it.
                double borderWidth = 1;
                PdfCosDictionary borderStyle = this.AttachOutline[PdfNames.BS] as PdfCosDictionary;
                if (borderStyle != null)
                {
                    borderWidth = borderStyle.GetEntryAsNumber("/W", 1);
                }

                return borderWidth;
            }
            set
            {
                // Zero is allowed and means no border: DrawBorder then strokes nothing and returns
                // zero insets.
                if (value < 0d)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // Only a change writes anything, so setting 1 on an annotation without a BS
                // dictionary leaves none created, because the getter already reports 1.
                if (value != this.BorderWidth)
                {
                    PdfCosDictionary borderStyle = this.AttachOutline[PdfNames.BS] as PdfCosDictionary;
                    // The BS dictionary is created the first time a width other than the current
                    // one is set.
                    if (borderStyle == null)
                    {
                        borderStyle = new PdfCosDictionary();
                        this.AttachOutline[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    borderStyle[PdfNames.W] = new PdfCosNumber(value);
                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font for contents.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return this._font;
            }
            set
            {
                this._font = value;
                // The DA string and the DR font entry are rewritten before the appearance is
                // rebuilt, so both use the new font together with the current text color.
                this.UpdateDefaultAppearance(this._font, this.TextColor);
                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the color of the content text.
        /// </summary>
        public PdfColor TextColor
        {
            get
            {
                PdfColor color = null;
                // The DA string is read back here rather than from a field, so the color always
                // reflects what is stored in the dictionary.
                string DA = FormFieldHelper.GetDefaultAppearance(this.AttachOutline);
                if (DA != string.Empty)
                {
                    string[] clauses = DA.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // Scans the operators from the end and stops at the first color found, so the
                    // last color operator in DA wins; for "/Courier 12 Tf 0 0 0 rg" the rg branch
                    // yields RGB(0,0,0).
                    for (int i = clauses.Length - 1; i >= 0; i--)
                    {
                        switch (clauses[i])
                        {
                            case "g":
                                // The operands come before their operator, so the gray value is
                                // the token right before "g".
                                double gray = double.Parse(clauses[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                color = new PdfGrayColor(gray);
                                break;
                            case "rg":
                                // Operands are read right to left, so blue is the nearest token
                                // and red is three tokens back.
                                double blue = double.Parse(clauses[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                double green = double.Parse(clauses[i - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                double red = double.Parse(clauses[i - 3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                color = new PdfRgbColor((byte)(red * 255 + 0.5), (byte)(green * 255 + 0.5), (byte)(blue * 255 + 0.5));
                                break;
                            case "k":
                                double k = double.Parse(clauses[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                double y = double.Parse(clauses[i - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                double m = double.Parse(clauses[i - 3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                double c = double.Parse(clauses[i - 4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                color = new PdfCmykColor(c, m, y, k);
                                break;
                            case "sc":
                                // For "sc" the operand count is not fixed, so numbers are
                                // collected backwards until a token does not parse, and the count
                                // picks gray, RGB or CMYK.
                                List<double> arguments = new List<double>();
                                for (int j = i - 1; j >= 0; j--)
                                {
                                    double value = 0;
                                    if (double.TryParse(clauses[j], out value))
                                    {
                                        arguments.Insert(0, value);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                switch (arguments.Count)
                                {
                                    case 1:
                                        color = new PdfGrayColor(arguments[0]);
                                        break;
                                    case 3:
                                        color = new PdfRgbColor((byte)((arguments[0] * 255) + 0.5), (byte)((arguments[1] * 255) + 0.5), (byte)((arguments[2] * 255) + 0.5));
                                        break;
                                    case 4:
                                        color = new PdfCmykColor(arguments[0], arguments[1], arguments[2], arguments[3]);
                                        break;
                                }

                                break;
                        }

                        // Stops the backward scan once a color is found; operators such as Tf
                        // leave color null and the scan goes on.
                        if (color != null)
                        {
                            break;
                        }
                    }
                }

                return color;
            }
            set
            {
                if (value != null &&
                    value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                    value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                }

                // Rewrites DA with the current font, so a null value drops the color operator
                // while keeping the Tf part.
                this.UpdateDefaultAppearance(this._font, value);
                this.RefreshAppearance();
            }
        }
        #endregion Public proprties

        #region Internal propierties overrides
        /// <summary>
        /// Changing the rectangle changes the appearance size, so the appearance is rebuilt after
        /// the base stores the value.
        /// </summary>
        internal override PdfStandardRectangle StandardRectangle
        {
            get
            {
                return base.StandardRectangle;
            }
            set
            {
                base.StandardRectangle = value;
                this.RefreshAppearance();
            }
        }
        #endregion Internal propierties overrides

        #region Internal methods overrides
        /// <summary>
        /// Recovers the font from the DA string: the font name must have a matching entry found
        /// through FindFont, and the size comes from the Tf operand.
        /// </summary>
        internal override void LoadAppearance()
        {
            // Loads all attributes
            base.LoadAppearance();

            PdfCosDictionary resources = null;
            string fontName = string.Empty;
            double fontSize = 0;

            // Parses Default Appearance String
            string DA = FormFieldHelper.GetDefaultAppearance(this.AttachOutline);
            if (DA != string.Empty)
            {
                // Splitting on '/' as well as spaces turns "/Courier 12 Tf" into Courier, 12, Tf,
                // so the slash is added back to the name below.
                string[] clauses = DA.Split(new char[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
                // The scan runs backwards and does not stop at a match, so when DA holds several
                // Tf operators the values left over come from the first one.
                for (int i = clauses.Length - 1; i >= 0; i--)
                {
                    if (clauses[i] == "Tf")
                    {
                        if ((i - 2) >= 0)
                        {
                            fontName = "/" + clauses[i - 2];
                        }

                        double.TryParse(clauses[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out fontSize);
                    }
                }
            }

            // Without a font name, _font keeps whatever value it had, which is null for an
            // annotation built from a dictionary.
            if (fontName != string.Empty)
            {
                resources = FormFieldHelper.FindFont(this.AttachOutline, fontName);
                if (resources != null)
                {
                    this._font = PdfFont.CreateFont(resources);
                    if (this._font != null)
                    {
                        this._font.Size = fontSize;
                    }
                }
            }
        }
        #endregion Internal methods overrides

        /// <summary>
        /// Stores the DA string and, when a font is given, replaces the DR Font dictionary with a
        /// new one that holds only this font.
        /// </summary>
        private void UpdateDefaultAppearance(PdfFont font, PdfColor fillColor)
        {
            string DA = this.GetDefaultAppearance(font, fillColor);
            this.AttachOutline[PdfNames.DA] = new PdfCosString(DA);

            if (font != null)
            {
                PdfCosDictionary defaultResources = this.AttachOutline[PdfNames.DR] as PdfCosDictionary;
                if (defaultResources == null)
                {
                    defaultResources = new PdfCosDictionary();
                    this.AttachOutline[PdfNames.DR] = defaultResources;
                }
                PdfCosDictionary fonts = new PdfCosDictionary();
                fonts[font.NameWithoutSubsetPrefix] = font.CosDictionary;
                defaultResources[PdfNames.Font] = fonts;
            }
        }

        /// <summary>
        /// Builds the DA text from a font part and a color part, each optional and each ending in a
        /// space, e.g. Courier at 12 with RGB(0,0,0) gives the font name followed by "12 Tf 0 0 0
        /// rg ".
        /// </summary>
        private string GetDefaultAppearance(PdfFont font, PdfColor fillColor)
        {
            string daString = string.Empty;

            if (font != null)
            {
                // The 0.###### format with the invariant culture keeps at most six decimals and
                // uses a dot, e.g. 1/3 becomes 0.333333 and 12.0 becomes 12.
                daString = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0} {1:0.######} Tf ", font.NameWithoutSubsetPrefix, font.Size);
            }

            string fillColorString = string.Empty;
            if (fillColor != null)
            {
                double[] fillcolors = fillColor.ComponentArray;
                // The component count picks the operator: g for one value, rg for three and k for
                // four; any other count gives no color part.
                switch (fillcolors.Length)
                {
                    case 1:
                        fillColorString = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0:0.######} g ", fillcolors[0]);
                        break;
                    case 3:
                        fillColorString = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0:0.######} {1:0.######} {2:0.######} rg ", fillcolors[0], fillcolors[1], fillcolors[2]);
                        break;
                    case 4:
                        fillColorString = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", fillcolors[0], fillcolors[1], fillcolors[2], fillcolors[3]);
                        break;
                }
            }

            return daString + fillColorString;
        }

        internal override void RefreshAppearance()
        {
            // An empty rectangle produces no appearance; this is why property setters can call
            // this method before a rectangle exists.
            if (this.StandardRectangle.IsEmpty == true)
            {
                return;
            }

            // Creates normal appearance
            PdfStandardRectangle rectangle = this.StandardRectangle;
            int rotation = this.Rotation;
            double width = rectangle.Width;
            double height = rectangle.Height;
            // For a quarter-turn rotation the box is laid out in rotated space, so a 200 by 50
            // rectangle at 90 degrees gives a 50 by 200 appearance.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double swapWidth = width;
                    width = height;
                    height = swapWidth;
                    break;
            }

            this.NormalAppearance = new PdfAnnotationAppearance(width, height);
            this.NormalAppearance.Graphics.Reset();

            // Sets transformation matrix
            PdfCosArray matrix = this.GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            // Sets resources
            PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);
            resources[PdfNames.ProcSet] = procSet;

            // Only an opacity in the range 0 to below 1 adds an ExtGState named Opacity with
            // stroke and fill alpha, and selects it with gs before any drawing.
            if (this.Opacity < 1 && this.Opacity >= 0)
            {
                PdfCosDictionaryContainer graphicsState = new PdfCosDictionaryContainer();
                graphicsState[PdfNames.Type] = PdfNames.ExtGState;
                graphicsState[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                graphicsState[PdfNames.ca] = new PdfCosNumber(this.Opacity);
                PdfCosDictionary states = new PdfCosDictionary();
                states["/Opacity"] = graphicsState;
                resources[PdfNames.ExtGState] = states;
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "/Opacity gs\r\n");
            }

            // Draws border
            double[] borderInsets = this.DrawBorder(appearance, false);
            // The clip rectangle sits inside the border insets; with a width of 100, a height of
            // 40 and a border of 2 it is (2, 2, 96, 36).
            PdfOperatorWriter.WriteRectangle(appearance.Graphics.ContentStream.InternalStream, borderInsets[0], borderInsets[1], width - borderInsets[0] - borderInsets[2], height - borderInsets[1] - borderInsets[3], 0);

            // The clip is set before the interior fill and the text, so both stay inside the
            // border even though FillInterior fills the whole box.
            PdfOperatorWriter.WriteClip(appearance.Graphics.ContentStream.InternalStream);

            // Draws background/interior color
            PdfColor fillColor = this.InteriorColor;
            if (fillColor != null)
            {
                this.FillInterior(appearance, fillColor);
            }

            // Without a font, the border and fill alone make up the appearance and the stream is
            // closed early.
            if (this.Font == null)
            {
                appearance.Graphics.CompressAndClose();
                return;
            }

            PdfCosDictionary defaultResources = this.AttachOutline[PdfNames.DR] as PdfCosDictionary;
            if (defaultResources == null)
            {
                defaultResources = new PdfCosDictionary();
                this.AttachOutline[PdfNames.DR] = defaultResources;
            }
            // The DR Font dictionary is replaced each time, so it holds only the current font.
            PdfCosDictionary defaultFonts = new PdfCosDictionary();
            defaultResources[PdfNames.Font] = defaultFonts;
            defaultFonts[this.Font.NameWithoutSubsetPrefix] = this.Font.CosDictionary;

            string da = this.GetDefaultAppearance(this.Font, this.TextColor);
            this.AttachOutline[PdfNames.DA] = new PdfCosString(da);

            // GetSubstituteFont may return a different font for this text; when it does, the text
            // is added to that font's subset and that font is the one written into the stream's
            // resources.
            string text = this.Contents;
            PdfFont resourceFont = FormFieldHelper.GetSubstituteFont(this.Font, text, null);
            if (resourceFont != this.Font)
            {
                resourceFont.AddTextToSubset(text);
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }
            fonts[resourceFont.NameWithoutSubsetPrefix] = resourceFont.CosDictionary;

            // The text is wrapped in a marked content section and a text object, and the DA for
            // the font actually used sets the font and color inside it.
            PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

            string resourceFontAppearance = this.GetDefaultAppearance(resourceFont, this.TextColor);
            PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, resourceFontAppearance);

            PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "\n");

            List<string> lines = null;
            double maxHeight = 0;

            // Lines are spaced at 1.2 times the font size, e.g. 14.4 points for a 12 point font.
            const double lineSpacingMultiplier = 1.2f;

            PdfStringLayoutOptions textFormat = new PdfStringLayoutOptions();
            textFormat.Width = width;
            // The layout width is the full appearance width, not the width inside the border.
            lines = TextLayoutHelper.SplitLines(text, resourceFont, textFormat);

            // Places the first baseline one line height plus two points below the top, e.g. a
            // height of 50 with a 12 point font gives 33.6; a negative result falls back to 1.
            maxHeight = height - 2 - (resourceFont.Size * lineSpacingMultiplier);
            if (maxHeight < 0)
            {
                maxHeight = 1;
            }

            // Td moves relative to the start of the previous line, so only the first step holds
            // the absolute position and later steps move down one line.
            double firstStep = maxHeight;
            double prevMargin = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                // The left margin is twice the left border width but at least 2; the horizontal
                // step is taken against prevMargin, so after the first line it is 0.
                double margin = Math.Max(borderInsets[0] * 2, 2);

                // Trailing line breaks left by the line splitting are removed before the line is
                // encoded as a delimited string for Tj.
                byte[] line = resourceFont.EncodeStringWithDelimiters(lines[i].TrimEnd('\r', '\n'));

                PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, new double[] { margin - prevMargin, firstStep });
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "Td\n");
                appearance.Graphics.ContentStream.InternalStream.Write(line, 0, line.Length);
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                prevMargin = margin;
                // After the first line each Td moves down one line height, e.g. (0, -14.4) for a
                // 12 point font.
                firstStep = -resourceFont.Size * lineSpacingMultiplier;
            }

            PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
            appearance.Graphics.CompressAndClose();
        }

        /// <summary>
        /// Strokes the border inset by half its width, so the whole stroke lies inside the box, and
        /// returns the insets as left, top, right and bottom.
        /// </summary>
        private double[] DrawBorder(PdfAnnotationAppearance container, bool drawRectOnly)
        {
            PdfColor borderColor = this.BorderColor;
            double borderWidth = this.BorderWidth;
            double leftBorderWidth = 0;
            double topBorderWidth = 0;
            double righBorderWidth = 0;
            double bottomBorderWidth = 0;

            // With no color or with a zero width nothing is drawn and all four insets stay 0.
            if (borderColor != null && borderWidth > 0)
            {
                double width = container.Width;
                double height = container.Height;

                // Draws rectangle
                PdfOperatorWriter.WriteMoveTo(container.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
                PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, width - (borderWidth / 2), +borderWidth / 2);
                PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, width - (borderWidth / 2), height - (borderWidth / 2));
                PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, +borderWidth / 2, height - (borderWidth / 2));
                PdfOperatorWriter.WriteClosePath(container.Graphics.ContentStream.InternalStream);

                PdfOperatorWriter.WriteStrokeColorSpace(container.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.ContentStreamName);

                // The components go into the shared doubleBuffer, and the returned count tells the
                // stroke-color writer how many of them to use.
                int colorPrecision = borderColor.GetComponents(this.doubleBuffer, 0);

                PdfOperatorWriter.WriteStrokeColor(container.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, this.doubleBuffer, 0, colorPrecision);

                PdfOperatorWriter.WriteLineWidth(container.Graphics.ContentStream.InternalStream, borderWidth);
                PdfOperatorWriter.WriteStroke(container.Graphics.ContentStream.InternalStream);
                leftBorderWidth = borderWidth;
                topBorderWidth = borderWidth;
                righBorderWidth = borderWidth;
                bottomBorderWidth = borderWidth;
            }

            return new double[] { leftBorderWidth, topBorderWidth, righBorderWidth, bottomBorderWidth };
        }

        /// <summary>
        /// Fills the whole appearance box with the given color; the clip set beforehand keeps the
        /// fill inside the border.
        /// </summary>
        private void FillInterior(PdfAnnotationAppearance container, PdfColor fillColor)
        {
            // Draws rectangle
            double width = container.Width;
            double height = container.Height;
            PdfOperatorWriter.WriteMoveTo(container.Graphics.ContentStream.InternalStream, 0, 0);
            PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, width, 0);
            PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, width, height);
            PdfOperatorWriter.WriteLineTo(container.Graphics.ContentStream.InternalStream, 0, height);
            PdfOperatorWriter.WriteClosePath(container.Graphics.ContentStream.InternalStream);

            PdfOperatorWriter.WriteFillColorSpace(container.Graphics.ContentStream.InternalStream, fillColor.ColorSpace.ContentStreamName);

            // Uses the same shared doubleBuffer as DrawBorder; this is safe to reuse because the
            // components are written out right after they are read.
            int colorPrecision = fillColor.GetComponents(this.doubleBuffer, 0);

            PdfOperatorWriter.WriteFillColor(container.Graphics.ContentStream.InternalStream, fillColor.ColorSpace, this.doubleBuffer, 0, colorPrecision);

            PdfOperatorWriter.WriteFill(container.Graphics.ContentStream.InternalStream);
        }
    }
}
