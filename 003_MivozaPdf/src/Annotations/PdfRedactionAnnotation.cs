/*
 * Builds a redaction annotation's dictionary and appearance streams and keeps them in sync. Each
 * property setter writes its entry (IC, C, BS or RO) into AttachOutline and then calls
 * RefreshAppearance. RefreshAppearance rebuilds the normal appearance as a bordered rectangle.
 * Through CreateOverlayAppearance it also builds one overlay stream, which is stored under both
 * the R and D appearance entries. That overlay is either the assigned form XObject scaled to the
 * annotation box or a rectangle filled with the interior colour. Both streams swap width and
 * height for quarter-turn rotations and are Flate-compressed before they are stored under AP.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a redaction annotation in a PDF document (ISO-32000-2008)
    /// </summary>
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Form drawn as the overlay, kept next to the RO entry so that CreateOverlayAppearance can
        /// reference it and read its Width and Height for scaling.
        /// </summary>
        private PdfFormXObject overlayAppearance;

        #region ctor

        /// <summary>
        /// Creates a new instance of the PdfRedactionAnnotation class.
        /// </summary>
        public PdfRedactionAnnotation()
        {
            // Only the subtype is set here, so the base class supplies the other annotation
            // entries; the default entries below give the first RefreshAppearance call a size and colours
            // to draw.
            AttachOutline[PdfNames.Subtype] = PdfNames.Redact;

            AttachOutline[PdfNames.Rect] = new PdfCosArray(0, 0, 1, 1);
            // C and IC start with three components, so BorderColor and OverlayInteriorColor read
            // them back as black RGB.
            AttachOutline[PdfNames.C] = new PdfCosArray(0d, 0d, 0d);
            AttachOutline[PdfNames.IC] = new PdfCosArray(0d, 0d, 0d);

            // The type must be set before RefreshAppearance so the appearance is built for a redaction.
            this.annotationType = PdfAnnotationType.Redaction;
            this.RefreshAppearance();
        }

        /// <summary>
        /// Creates a new instance of the PdfRedactionAnnotation class
        /// </summary>
        /// <param name="cosDictionary">Graph projection of the annotation</param>
        internal PdfRedactionAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.Redaction;
            // An RO stream already in the dictionary is wrapped so that OverlayAppearance returns
            // it; the loaded AP entry is kept, since no refresh runs here.
            var outstream = cosDictionary[PdfNames.RO] as PdfCosStream;
            if (outstream != null) //appearance stream
            {
                this.overlayAppearance = new PdfFormXObject(outstream);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the interior color of the overlay appearance.
        /// </summary>
        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                PdfRgbColor result = null;
                // IC holds numbers in 0..1, which are turned into bytes by truncating 255 * v +
                // 0.5, so 0.5 gives 128 and 1 gives 255.
                var colArray = this.AttachOutline[PdfNames.IC] as PdfCosArray;
                if (colArray != null)
                {
                    var values = colArray.LoadIcon();
                    switch (values.Length)
                    {
                        // A single entry is a gray level, copied into all three channels.
                        case 1:
                            result = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[0] + 0.5), (byte)(255 * values[0] + 0.5));
                            break;
                        // Four entries also give an RGB colour, built from the first three values;
                        // any other length leaves the result null.
                        case 3:
                        case 4:
                            result = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[1] + 0.5), (byte)(255 * values[2] + 0.5));
                            break;
                    }
                }

                return result;
            }
            set
            {
                // The setter writes and redraws only when the new colour differs from the one read
                // back through the getter.
                if (this.OverlayInteriorColor != value)
                {
                    if (value != null)
                    {
                        var colorValues = value.ComponentArray;                       
                        this.AttachOutline[PdfNames.IC] = new PdfCosArray(colorValues);
                    }
                    else
                    {
                        // Null clears IC, so CreateOverlayAppearance writes no fill colour and no
                        // paint operator for the overlay rectangle.
                        this.AttachOutline[PdfNames.IC] = null;
                    }

                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Stroke color for Redact Annotation
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor result = null;
                var colArray = this.AttachOutline[PdfNames.C] as PdfCosArray;
                if (colArray != null)
                {
                    var values = colArray.LoadIcon();
                    // The component count picks the colour class: one for gray, three for RGB
                    // bytes rounded as in OverlayInteriorColor, and four for CMYK kept as doubles;
                    // other lengths give null.
                    switch (values.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(values[0]);
                            break;
                        case 3:
                            result = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[1] + 0.5), (byte)(255 * values[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;                        
                    }
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    // Only gray, RGB and CMYK are accepted, which are the three lengths the getter
                    // can decode.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    var colorValues = value.ComponentArray;

                    this.AttachOutline[PdfNames.C] = new PdfCosArray(colorValues);

                }
                else
                {
                    this.AttachOutline[PdfNames.C] = null;
                }

                // This setter redraws even when the colour is unchanged.
                this.RefreshAppearance();
            }
        }

        /// <summary>
        /// Border Width for Redact annotation
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // The width defaults to 1 when there is no BS dictionary or the dictionary has no
                // W entry.
                var result = 1d;
                if (this.AttachOutline[PdfNames.BS] is PdfCosDictionary brd)
                {
                    result = brd.GetEntryAsNumber("/W", 1d);
                }

                return result;
            }
            set
            {
                // Zero is allowed; RefreshAppearance then writes neither the stroke colour nor the
                // w operator.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // An equal value returns early, so no BS dictionary is created just to store the
                // default of 1.
                if (value != this.BorderWidth)
                {
                    var brd = this.AttachOutline[PdfNames.BS] as PdfCosDictionary;
                    if (brd == null)
                    {
                        brd = new PdfCosDictionary();
                        this.AttachOutline[PdfNames.BS] = brd;

                        // A newly created BS dictionary gets its S entry before W is written.
                        brd[PdfNames.S] = PdfNames.S;
                    }

                    brd[PdfNames.W] = new PdfCosNumber(value);

                    this.RefreshAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the overlay appearance
        /// </summary>
        public PdfFormXObject OverlayAppearance
        {
            get
            {
                return this.overlayAppearance;
            }
            set
            {
                this.overlayAppearance = value;
                if (this.overlayAppearance != null)
                {
                    this.AttachOutline[PdfNames.RO] = this.overlayAppearance.ContentStreamContainer;
                }
                else
                {
                    this.AttachOutline[PdfNames.RO] = null;
                }

                this.RefreshAppearance();
            }
        }

        #endregion

        #region Internal stuff
        /// <summary>
        /// Rebuilds the normal appearance and replaces the whole AP dictionary, so any appearance
        /// set elsewhere is overwritten each time a property or the rectangle changes.
        /// </summary>
        internal override void RefreshAppearance()
        {
            var contentStream = new PdfCosStream();
            contentStream[PdfNames.Type] = PdfNames.XObject;
            contentStream[PdfNames.Subtype] = PdfNames.Form;
            contentStream[PdfNames.FormType] = new PdfCosNumber(1);
            var procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;
            
            var opacityScript = "";

            // Only opacities from 0 up to, but not including, 1 add an ExtGState named Opacity
            // that sets both stroke (CA) and fill (ca) alpha; at 1 the content starts without a gs
            // operator.
            if (this.Opacity < 1 && this.Opacity >= 0)
            {
                var opacityObject = new PdfCosDictionaryContainer();
                opacityObject[PdfNames.Type] = PdfNames.ExtGState;
                opacityObject[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                opacityObject[PdfNames.ca] = new PdfCosNumber(this.Opacity);

                var opacityDic = new PdfCosDictionary();
                opacityDic["/Opacity"] = opacityObject;

                resources[PdfNames.ExtGState] = opacityDic;

                opacityScript = "/Opacity gs\r\n";
            }



            contentStream[PdfNames.Resources] = resources;

            var icon_vRec = this.StandardRectangle;
            var icon_hSize = icon_vRec.Width;
            var icon_vSize = icon_vRec.Height;

            var rotation = this.Rotation;

            // For quarter turns the box is built in the rotated frame, so a 100 by 40 rectangle at
            // 90 degrees gives BBox 0 0 40 100, and GetRotationMatrix receives that box with the
            // rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                icon_hSize = icon_vRec.Height;
                icon_vSize = icon_vRec.Width;
            }

            double[] icon_bBox = { 0, 0, icon_hSize, icon_vSize };
            contentStream[PdfNames.BBox] = new PdfCosArray(icon_bBox);

            var icon_matrix = PdfOperatorWriter.GetRotationMatrix(icon_bBox, rotation);
            contentStream[PdfNames.Matrix] = new PdfCosArray(icon_matrix);

            contentStream.InternalStream = new PdfBlockStream();

            PdfTokenWriter.WriteAscii(contentStream.InternalStream, opacityScript);

            var borderWidth = this.BorderWidth;
            // Painting operators chosen by index: none, fill, stroke, and fill plus stroke.
            var iccFlags = new string[] { "", "f", "S", "B" };
            var iccItemIndex = 0;

            // A stroke colour is written only with a positive width, and index 2 then ends the
            // path with S; GetComponents fills doubleBuffer, and its result goes to
            // WriteDeviceColor with true here, against false for the interior fill.
            if (this.BorderColor != null && borderWidth > 0)
            {
                var colorStr = this.BorderColor.GetComponents(doubleBuffer,0);
                PdfTokenWriter.WriteDeviceColor(contentStream.InternalStream, doubleBuffer, 0, colorStr, true);
                iccItemIndex = 2;
            }

            if (borderWidth > 0)
            {
                PdfTokenWriter.WriteNumber(contentStream.InternalStream, borderWidth);
                PdfTokenWriter.WriteAscii(contentStream.InternalStream, "w\n");
            }

            // The rectangle is inset by half the width: a width of 2 on a 100 by 50 box writes 1 1
            // 98 48 re.
            PdfTokenWriter.WriteNumber(contentStream.InternalStream, borderWidth / 2, borderWidth / 2, icon_hSize - borderWidth, icon_vSize - borderWidth);
            PdfTokenWriter.WriteAscii(contentStream.InternalStream, "re\n");
            PdfTokenWriter.WriteAscii(contentStream.InternalStream, (iccFlags[iccItemIndex]) + "\n");


            // Compression replaces the buffer, and the Filter entry is set to match so the stream
            // can be decoded.
            contentStream.InternalStream = StreamFilters.FlateCompress(contentStream.InternalStream);
            contentStream[PdfNames.Filter] = PdfNames.FlateDecode;

            var appearanceDict = new PdfCosDictionary();
            appearanceDict[PdfNames.N] = contentStream;

            // One overlay stream object serves as both the rollover (R) and down (D) appearance.
            var overlayStream = this.CreateOverlayAppearance();
            appearanceDict[PdfNames.R] = overlayStream;
            appearanceDict[PdfNames.D] = overlayStream;


            this.AttachOutline[PdfNames.AP] = appearanceDict;
            // The appearance object wraps the same stream that is stored under N.
            this.appearance = new PdfAnnotationAppearance(contentStream);
        }

        /// <summary>
        /// Builds the form for the R and D entries, with the same box and rotation handling as
        /// RefreshAppearance but without opacity or a border.
        /// </summary>
        internal PdfCosStream CreateOverlayAppearance()
        {
            var cloneStream = new PdfCosStream();
            cloneStream[PdfNames.Type] = PdfNames.XObject;
            cloneStream[PdfNames.Subtype] = PdfNames.Form;
            cloneStream[PdfNames.FormType] = new PdfCosNumber(1);
            var procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            var tonedResources = new PdfCosDictionary();
            tonedResources[PdfNames.ProcSet] = procSet;
            cloneStream[PdfNames.Resources] = tonedResources;

            var icon_vRec = this.StandardRectangle;
            var icon_hSize = icon_vRec.Width;
            var icon_vSize = icon_vRec.Height;

            var rotation = this.Rotation;

            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                icon_hSize = icon_vRec.Height;
                icon_vSize = icon_vRec.Width;
            }

            double[] icon_bBox = { 0, 0, icon_hSize, icon_vSize };
            cloneStream[PdfNames.BBox] = new PdfCosArray(icon_bBox);

            var icon_matrix = PdfOperatorWriter.GetRotationMatrix(icon_bBox, rotation);
            cloneStream[PdfNames.Matrix] = new PdfCosArray(icon_matrix);

            cloneStream.InternalStream = new PdfBlockStream();

            // An assigned overlay is drawn as a named XObject scaled so that its own size fills
            // the box: a 50 by 25 form in a 100 by 50 box gets 2 0 0 2 0 0 cm.
            if (this.overlayAppearance != null)
            {
                var xObject = new PdfCosDictionary();
                tonedResources[PdfNames.XObject] = xObject;
                xObject["/OverlayAppearance"] = this.overlayAppearance.ContentStreamContainer;

                PdfTokenWriter.WriteNumber(cloneStream.InternalStream, icon_hSize / this.overlayAppearance.Width, 0, 0, icon_vSize / this.overlayAppearance.Height, 0, 0);
                PdfTokenWriter.WriteAscii(cloneStream.InternalStream, " cm\n/OverlayAppearance Do");
            }
            else
            {
                // The border is fixed at 0 here, so the rectangle covers the whole box, and
                // integer division keeps the offsets at 0.
                var borderWidth = 0;
                var iccFlags = new string[] { "", "f", "S", "B" };
                var iccItemIndex = 0;

                // With an interior colour the index moves to 1 and the rectangle is filled with f;
                // without one, no paint operator follows the rectangle.
                if (this.OverlayInteriorColor != null)
                {
                    var colorStr = this.OverlayInteriorColor.GetComponents(doubleBuffer,0);
                    PdfTokenWriter.WriteDeviceColor(cloneStream.InternalStream, doubleBuffer, 0, colorStr, false);
                    iccItemIndex++;
                }

                PdfTokenWriter.WriteNumber(cloneStream.InternalStream, borderWidth / 2, borderWidth / 2, icon_hSize - borderWidth, icon_vSize - borderWidth);
                PdfTokenWriter.WriteAscii(cloneStream.InternalStream, "re\n");
                PdfTokenWriter.WriteAscii(cloneStream.InternalStream, (iccFlags[iccItemIndex]) + "\n");
            }

            cloneStream.InternalStream = StreamFilters.FlateCompress(cloneStream.InternalStream);
            cloneStream[PdfNames.Filter] = PdfNames.FlateDecode;

            return cloneStream;
        }

        /// <summary>
        /// Setting the rectangle redraws both appearances so that their boxes match the new size.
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
        #endregion
    }
}
