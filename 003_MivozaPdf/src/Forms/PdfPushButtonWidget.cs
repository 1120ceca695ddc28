/*
 * Builds and stores the look of a push-button form widget in its annotation dictionary, reached
 * through AttachOutline. Property setters write straight into that dictionary. Extra faces go
 * under /AP, and caption, icon and icon layout go under /MK. A sub-dictionary is dropped once it
 * is empty, and caption, icon, icon size, layout and alignment changes then call
 * RefreshAppearance. LoadAppearance is the reverse path, reading /AP and /MK back into the private
 * fields. RefreshAppearance builds a fresh normal face sized to the rotated widget box, and
 * DrawAppearance paints background, border, clip, icon and caption into it before compressing and
 * closing the stream.
 */
using System;


using Mivoza.Pdf.Annotations;


using Mivoza.Pdf.Core;

using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Forms
{
    public class PdfPushButtonWidget : PdfFieldWidget
    {
        /// <summary>
        /// Rollover face, kept in step with the /AP /R stream by the RolloverAppearance setter and
        /// filled from it by LoadAppearance; RefreshAppearance never redraws it.
        /// </summary>
        private PdfAnnotationAppearance rolloverAppearance;

        /// <summary>
        /// Down face, kept in step with /AP /D the same way as the rollover face; it is not redrawn
        /// by RefreshAppearance either.
        /// </summary>
        private PdfAnnotationAppearance downAppearance;

        /// <summary>
        /// Icon form mirrored at /MK /I; DrawAppearance draws it only when iconSize has both sides
        /// above zero.
        /// </summary>
        private PdfFormXObject icon;

        /// <summary>
        /// Size the icon is drawn at; the Icon setter fills it with the icon's own size only while
        /// it is null or 0 by 0, so a size set beforehand is kept.
        /// </summary>
        private PdfSize iconSize;

        public PdfPushButtonWidget() { }

        internal PdfPushButtonWidget(PdfCosDictionary dictionary)
            : base(dictionary) { }

        /// <summary>
        /// Null when the owning field is not a push-button field, since the cast uses as.
        /// </summary>
        internal PdfPushButtonField PushButtonField
        {
            get
            {
                return Field as PdfPushButtonField;
            }
        }

        public PdfAnnotationAppearance RolloverAppearance
        {
            get
            {
                return rolloverAppearance;
            }
            set
            {
                // An equal value returns at once, so no /AP entry is created or changed.
                if (rolloverAppearance != value)
                {
                    rolloverAppearance = value;
                    if (rolloverAppearance != null)
                    {
                        // /AP is created on first use; an existing entry that is not a dictionary
                        // is replaced by a new one.
                        PdfCosDictionary apDictionary = AttachOutline[PdfNames.AP] as PdfCosDictionary;
                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();
                            AttachOutline[PdfNames.AP] = apDictionary;
                        }
                        apDictionary[PdfNames.R] = rolloverAppearance.ContentStreamContainer;
                    }
                    else
                    {
                        // Clearing targets only /R, and /AP itself is dropped when its Count is
                        // zero afterward, e.g. when no /N or /D is left.
                        PdfCosDictionary apDictionary = AttachOutline[PdfNames.AP] as PdfCosDictionary;
                        if (apDictionary != null)
                        {
                            apDictionary[PdfNames.R] = null;
                            if (apDictionary.Count == 0)
                                AttachOutline[PdfNames.AP] = null;
                        }
                    }
                }
            }
        }

        public PdfAnnotationAppearance DownAppearance
        {
            get
            {
                return downAppearance;
            }
            set
            {
                if (downAppearance != value)
                {
                    downAppearance = value;
                    if (downAppearance != null)
                    {
                        // Same pattern as RolloverAppearance, with the stream under /AP /D.
                        PdfCosDictionary apDictionary = AttachOutline[PdfNames.AP] as PdfCosDictionary;
                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();
                            AttachOutline[PdfNames.AP] = apDictionary;
                        }
                        apDictionary[PdfNames.D] = downAppearance.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary apDictionary = AttachOutline[PdfNames.AP] as PdfCosDictionary;
                        if (apDictionary != null)
                        {
                            apDictionary[PdfNames.D] = null;
                            if (apDictionary.Count == 0)
                                AttachOutline[PdfNames.AP] = null;
                        }
                    }
                }
            }
        }

        public PdfPushButtonHighlightMode HighlightMode
        {
            get
            {
                PdfPushButtonHighlightMode result = PdfPushButtonHighlightMode.None;

                // A missing /H reads as an empty string and falls to the default case, giving
                // None.
                string tmp = AttachOutline.GetEntryAsString("/H", "");

                switch (tmp)
                {
                    case "/I":
                        result = PdfPushButtonHighlightMode.Invert;
                        break;


                    case "/O":
                        result = PdfPushButtonHighlightMode.Outline;
                        break;


                    case "/P":
                        result = PdfPushButtonHighlightMode.Push;
                        break;


                    default:
                        break;


                }
                return result;
            }


            set
            {
                // The name is a slash plus the first letter of the enum member's name, so Invert,
                // Outline and Push give /I, /O and /P as the getter expects, while None gives /N,
                // which the getter reads back as None through its default case. No refresh
                // follows.
                AttachOutline[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }

        public string Caption
        {
            get
            {
                string result = "";

                PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                if (mkDictionary != null)
                {
                    // A missing /MK or /CA gives an empty caption.
                    result = mkDictionary.GetEntryAsString("/CA", "");
                }
                return result;
            }
            set
            {
                // Null and empty both clear /CA rather than store an empty string.
                if (!string.IsNullOrEmpty(value))
                {
                    PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();
                        AttachOutline[PdfNames.MK] = mkDictionary;
                    }
                    mkDictionary[PdfNames.CA] = new PdfCosString(value);
                }
                else
                {
                    PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary != null)
                    {
                        mkDictionary[PdfNames.CA] = null;
                        if (mkDictionary.Count == 0)
                            AttachOutline[PdfNames.MK] = null;
                    }
                }
                // Runs on every assignment, even an unchanged caption, so the normal face is
                // rebuilt each time.
                RefreshAppearance();
            }
        }

        public PdfFormXObject Icon
        {
            get
            {
                return icon;
            }
            set
            {
                if (icon != value)
                {
                    icon = value;

                    if (icon != null)
                    {
                        // Only a missing or 0 by 0 size is replaced; e.g. a 16 by 16 size set
                        // earlier survives assigning a 32 by 32 icon.
                        if (iconSize == null || (iconSize.Height == 0 && iconSize.Width == 0))
                        {
                            iconSize = new PdfSize(icon.Width, icon.Height);
                        }

                        PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                        if (mkDictionary == null)
                        {
                            mkDictionary = new PdfCosDictionary();
                            AttachOutline[PdfNames.MK] = mkDictionary;
                        }
                        // The icon stream is stored under /MK /I, which is where LoadAppearance
                        // reads it back.
                        mkDictionary[PdfNames.I] = value.ContentStreamContainer;
                    }
                    else
                    {
                        // Setting null clears /MK /I and any emptied /MK, but iconSize keeps its
                        // last value.
                        PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                        if (mkDictionary != null)
                        {
                            mkDictionary[PdfNames.I] = null;
                            if (mkDictionary.Count == 0)
                                AttachOutline[PdfNames.MK] = null;
                        }
                    }
                    // The redraw sits inside the inequality check, so assigning the same icon
                    // again draws nothing.
                    RefreshAppearance();
                }
            }
        }

        public PdfSize IconSize
        {
            get
            {
                return iconSize;
            }
            set
            {
                // A changed size redraws right away; DrawAppearance skips the icon while either
                // side is 0 or less.
                if (iconSize != value)
                {
                    iconSize = value;
                    RefreshAppearance();
                }
            }
        }

        public PdfPushButtonIconLayout IconLayout
        {
            get
            {
                PdfPushButtonIconLayout result = PdfPushButtonIconLayout.NoIcon;

                PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                if (mkDictionary != null)
                {
                    // /TP is read as an integer and cast to the layout enum; with /MK present but
                    // no /TP the cast value is 0.
                    result = (PdfPushButtonIconLayout)mkDictionary.GetEntryAsInt("/TP", 0);
                }

                return result;
            }


            set
            {
                // Compared through the getter, so writing the layout already stored leaves /MK
                // untouched and skips the redraw.
                if (IconLayout != value)
                {
                    PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();
                        AttachOutline[PdfNames.MK] = mkDictionary;
                    }
                    // Stored as the enum's integer value, the same number the getter casts back.
                    mkDictionary[PdfNames.TP] = new PdfCosNumber((double)value);
                    RefreshAppearance();
                }
            }
        }

        public PdfStringHorizontalAlign Align
        {
            get
            {
                // A missing /Q reads as 1 before the cast.
                return (PdfStringHorizontalAlign)(AttachOutline.GetEntryAsInt("/Q", 1));
            }


            set
            {
                if (value != Align)
                {
                    AttachOutline[PdfNames.Q] = new PdfCosNumber((double)value);
                    RefreshAppearance();
                }
            }
        }

        internal override void LoadAppearance()
        {
            // The base load runs first; appearance is then overwritten here whenever /AP /N holds
            // a stream.
            base.LoadAppearance();

            PdfCosDictionary apDictionary = AttachOutline[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary != null)
            {
                PdfCosStream nStream = apDictionary[PdfNames.N] as PdfCosStream;
                if (nStream != null)
                {
                    // Fields are assigned directly rather than through the setters, so loading
                    // writes nothing back into /AP.
                    appearance = new PdfAnnotationAppearance(nStream);
                }

                PdfCosStream rStream = apDictionary[PdfNames.R] as PdfCosStream;
                if (rStream != null)
                {
                    rolloverAppearance = new PdfAnnotationAppearance(rStream);
                }

                PdfCosStream dStream = apDictionary[PdfNames.D] as PdfCosStream;
                if (dStream != null)
                {
                    downAppearance = new PdfAnnotationAppearance(dStream);
                }
            }

            // An /MK /I entry that is not a stream leaves icon and iconSize as they were.
            PdfCosDictionary mkDictionary = AttachOutline[PdfNames.MK] as PdfCosDictionary;
            if (mkDictionary != null)
            {
                PdfCosStream iStream = mkDictionary[PdfNames.I] as PdfCosStream;
                if (iStream != null)
                {
                    icon = new PdfFormXObject(iStream);
                    // A loaded icon is drawn at its natural size, as the Icon setter gives it.
                    iconSize = new PdfSize(icon.Width, icon.Height);
                }
            }
        }

        /// <summary>
        /// Regenerates the normal appearance only; the rollover and down streams are never redrawn
        /// here. Nothing is drawn while StandardRectangle.IsEmpty is true.
        /// </summary>
        internal override void RefreshAppearance()
        {
            if (!StandardRectangle.IsEmpty)
            {
                PdfStandardRectangle nBox = StandardRectangle;
                int rotation = Rotation;

                double width = nBox.Width;
                double height = nBox.Height;

                // For a quarter-turn rotation the box is transposed, e.g. a 100x20 box at 90
                // degrees gives a 20x100 appearance; the matrix from GetRotationMatrix is assumed to
                // turn it back.
                switch (rotation)
                {
                    // Only these four exact values swap the sides; 0, 180 or any other angle keeps
                    // the box as it is.
                    case 90:
                    case 270:
                    case -90:
                    case -270:
                        double tmpWidth = width;
                        width = height;
                        height = tmpWidth;
                        break;
                }

                // Each refresh starts from a new face, so earlier drawing is discarded rather than
                // appended to.
                NormalAppearance = new PdfAnnotationAppearance(width, height);

                NormalAppearance.Graphics.Reset();

                PdfCosArray matrix = GetRotationMatrix();

                // The /Matrix entry is set on appearance, the object DrawAppearance then draws
                // into, before any drawing starts.
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

                // Only the normal face is drawn; "/N" does not equal "/D", so DrawBorder receives
                // false.
                DrawAppearance(appearance, "/N");
            }
        }

        /// <summary>
        /// Paints one face in a fixed order: background, border, a clip inside the border, then
        /// icon and caption, then closes the stream. appearanceName only decides the flag passed to
        /// DrawBorder.
        /// </summary>
        private void DrawAppearance(PdfAnnotationAppearance targetAppearance, string appearanceName)
        {
            double nWidth = targetAppearance.Width;
            double nHeight = targetAppearance.Height;

            DrawBackground(targetAppearance);

            // DrawBorder returns four insets that are used as left, bottom, right and top, going
            // by how the clip rectangle below subtracts them.
            double[] padding = DrawBorder(targetAppearance, appearanceName == "/D");

            // Example: a 100 by 20 face with every inset 2 clips to x 2, y 2, width 96, height 16,
            // so later drawing cannot spill onto the border.
            PdfOperatorWriter.WriteRectangle(targetAppearance.Graphics.ContentStream.InternalStream, padding[0], padding[1], nWidth - padding[0] - padding[2], nHeight - padding[1] - padding[3], 0);
            PdfOperatorWriter.WriteClip(targetAppearance.Graphics.ContentStream.InternalStream);

            string caption = Caption;
            // Caption layout, icon layouts and text all need a font and a non-empty caption;
            // without them only the icon branch at the end can draw.
            if (Font != null && !string.IsNullOrEmpty(caption))
            {
                // An appearanceFont, when set, supplies the text and its resources, while the
                // positioning metrics below still come from Font.
                PdfFont tmpFont = appearanceFont != null ? appearanceFont : Font;
                // The caption's characters are added to the font's subset before the font
                // dictionary is linked into the resources.
                tmpFont.AddTextToSubset(caption);

                PdfCosDictionary resourcesDictionary = targetAppearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if (resourcesDictionary == null)
                {
                    resourcesDictionary = new PdfCosDictionary();
                    targetAppearance.ContentStreamContainer[PdfNames.Resources] = resourcesDictionary;
                }

                PdfCosDictionary fontDictionary = resourcesDictionary[PdfNames.Font] as PdfCosDictionary;
                if (fontDictionary == null)
                {
                    fontDictionary = new PdfCosDictionary();
                    resourcesDictionary[PdfNames.Font] = fontDictionary;
                }
                // The resource key is the font name without its subset prefix; an entry already
                // under that key is overwritten.
                fontDictionary[tmpFont.NameWithoutSubsetPrefix] = (PdfCosObject)tmpFont.CosDictionary;

                // /ProcSet is rebuilt and replaced on every draw, discarding any earlier array.
                PdfCosArray procsetArray = new PdfCosArray();
                procsetArray.Add(PdfNames.PDF);
                procsetArray.Add(PdfNames.Text);
                procsetArray.Add(PdfNames.ImageC);
                procsetArray.Add(PdfNames.ImageB);
                procsetArray.Add(PdfNames.ImageI);
                resourcesDictionary[PdfNames.ProcSet] = procsetArray;

                string tmpSetting = GetDefaultAppearanceString(tmpFont, TextColor);

                // A size of 0 is changed to 10 on the font object itself, so the change outlasts
                // this call, and the appearance string is built again to pick it up.
                if (tmpFont.Size == 0)
                {
                    tmpFont.Size = 10;
                    tmpSetting = GetDefaultAppearanceString(tmpFont, TextColor);
                }

                // startX is the vertical baseline offset and startY the horizontal one, since Td
                // below receives startY first; e.g. a face 20 high with cap height 7 gives startX
                // 6.5.
                double startX = (nHeight - Font.CapHeight) / 2;
                // A cap height above the face height would make the offset negative, so it is
                // pinned to 1.
                if (startX < 0)
                {
                    startX = 1;
                }
                // This value survives only when Align matches none of the cases below.
                double startY = (nWidth - (padding[0] + 2) - (padding[1] + 2) - Font.GetTextWidth(caption)) / 2;

                switch (Align)
                {
                    case PdfStringHorizontalAlign.Left:
                    case PdfStringHorizontalAlign.Justified:
                        // Left and Justified start at twice the left inset, never below 2; e.g.
                        // inset 3 gives 6.
                        startY = Math.Max(padding[0] * 2, 2);
                        break;


                    case PdfStringHorizontalAlign.Center:
                        // Centre ignores the insets: a 100-wide face with 40 of text starts at 30.
                        startY = (nWidth - Font.GetTextWidth(caption)) / 2;
                        break;


                    case PdfStringHorizontalAlign.Right:
                        // Right keeps the right inset plus 2 clear: width 100, inset 2 and text 40
                        // start at 56.
                        startY = nWidth - (padding[2] + 2) - Font.GetTextWidth(caption);
                        break;
                }

                // An icon with a zero or negative side is skipped entirely, leaving the caption
                // where Align put it.
                if (icon != null && iconSize.Width > 0 && iconSize.Height > 0)
                {
                    // DrawFormXObject takes a top-left origin with y growing downward, as on a
                    // page, while this face is written bottom-up; the icon is placed in a flipped
                    // space, so imageY is measured from the top and the icon stays upright.
                    PdfOperatorWriter.WriteSaveState(targetAppearance.Graphics.ContentStream.InternalStream);
                    PdfOperatorWriter.WriteYFlipTransform(targetAppearance.Graphics.ContentStream.InternalStream, 0, 0, nWidth, nHeight, 0);
                    // Each layout draws the icon and, where needed, moves startX or startY so the
                    // caption clears it; NoIcon draws nothing.
                    switch (IconLayout)
                    {
                        case PdfPushButtonIconLayout.NoIcon:
                            break;

                        case PdfPushButtonIconLayout.IconTop:
                            {
                                // The icon and one cap height of text are centred as a block.
                                // Example: face 60 high, cap height 8, icon 32 gives imageY 10
                                // from the top, and the baseline ends at 60 - (10 + 32 + 8 + 1) =
                                // 9.
                                double imageY = (nHeight - Font.CapHeight - iconSize.Height) / 2;
                                targetAppearance.Graphics.DrawFormXObject(icon, (targetAppearance.Width - iconSize.Width) / 2d, imageY, iconSize.Width, iconSize.Height);
                                // With the icon above the text the caption baseline goes below
                                // it, at imageY + icon height + line height + 1 from the top.
                                startX = nHeight - (imageY + iconSize.Height + Font.CapHeight + 1);
                            }
                            break;


                        case PdfPushButtonIconLayout.IconBottom:
                            {
                                // The caption goes above the icon: with the same 60, 8 and 32,
                                // imageY is 10 + 8 + 1 = 19 from the top, and startX becomes 60 -
                                // (19 - 8) = 49 from the bottom, 11 from the top.
                                double imageY = (nHeight - Font.CapHeight - iconSize.Height) / 2 + Font.CapHeight + 1;
                                targetAppearance.Graphics.DrawFormXObject(icon, (targetAppearance.Width - iconSize.Width) / 2, imageY, iconSize.Width, iconSize.Height);
                                startX = nHeight - (imageY - Font.CapHeight);
                            }
                            break;


                        case PdfPushButtonIconLayout.IconLeft:
                            {
                                // Side layouts centre the icon vertically and shift the caption
                                // sideways rather than up or down.
                                double imageY = (nHeight - iconSize.Height) / 2;
                                switch (Align)
                                {
                                    case PdfStringHorizontalAlign.Left:
                                    case PdfStringHorizontalAlign.Justified:
                                        // Left: the icon takes the caption's start and the caption
                                        // moves right by the icon width plus 1.
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY, imageY, iconSize.Width, iconSize.Height);
                                        startY = startY + iconSize.Width + 1;
                                        break;


                                    case PdfStringHorizontalAlign.Center:
                                        // Centre: the icon sits half its width left of the centred
                                        // start, and the caption moves right by half that width
                                        // plus 1.
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY - iconSize.Width / 2, imageY, iconSize.Width, iconSize.Height);
                                        startY = startY + iconSize.Width / 2 + 1;
                                        break;


                                    case PdfStringHorizontalAlign.Right:
                                        // Right: the caption stays put and the icon is drawn just
                                        // before it, one unit clear.
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY - iconSize.Width - 1, imageY, iconSize.Width, iconSize.Height);
                                        break;
                                }
                            }
                            break;


                        case PdfPushButtonIconLayout.IconRight:
                            {
                                double imageY = (nHeight - iconSize.Height) / 2;
                                switch (Align)
                                {
                                    case PdfStringHorizontalAlign.Left:
                                    case PdfStringHorizontalAlign.Justified:
                                        // With Left the caption keeps its start and the icon is
                                        // drawn 1 unit past the caption's end.
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY + Font.GetTextWidth(caption) + 1, imageY, iconSize.Width, iconSize.Height);
                                        break;


                                    case PdfStringHorizontalAlign.Center:
                                        // Centre and Right move the caption left by half or all of
                                        // the icon width so the pair fits, then draw the icon
                                        // after the caption as with Left.
                                        startY = startY - iconSize.Width / 2;
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY + Font.GetTextWidth(caption) + 1, imageY, iconSize.Width, iconSize.Height);
                                        break;


                                    case PdfStringHorizontalAlign.Right:
                                        startY = startY - iconSize.Width;
                                        targetAppearance.Graphics.DrawFormXObject(icon, startY + Font.GetTextWidth(caption) + 1, imageY, iconSize.Width, iconSize.Height);
                                        break;
                                }
                            }
                            break;


                        case PdfPushButtonIconLayout.IconOnly:
                        case PdfPushButtonIconLayout.IconOverlay:
                            // IconOnly and IconOverlay both centre the icon in the whole face;
                            // they differ only in whether the caption is written afterward.
                            targetAppearance.Graphics.DrawFormXObject(icon, (targetAppearance.Width - iconSize.Width) / 2, (targetAppearance.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
                            break;
                    }
                    // Restoring the state undoes the flip before any text is written, so the
                    // caption uses the unflipped coordinates.
                    PdfOperatorWriter.WriteRestoreState(targetAppearance.Graphics.ContentStream.InternalStream);
                }

                // The caption is written after the icon, so with IconOverlay it lies on top of it.
                if (IconLayout != PdfPushButtonIconLayout.IconOnly)
                {
                    // Text object: the appearance string built from the font and TextColor comes
                    // first, then Td moves to startY, startX and Tj shows the encoded caption.
                    PdfTokenWriter.WriteAscii(targetAppearance.Graphics.ContentStream.InternalStream, "BT\n");
                    PdfTokenWriter.WriteAscii(targetAppearance.Graphics.ContentStream.InternalStream, tmpSetting + "\n");

                    PdfStream contentStream = targetAppearance.Graphics.ContentStream.InternalStream;
                    double[] textPosition = new double[2];
                    textPosition[0] = startY;
                    textPosition[1] = startX;
                    PdfTokenWriter.WriteNumber(contentStream, textPosition);

                    PdfTokenWriter.WriteAscii(targetAppearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // The encoded bytes already carry their string delimiters and go into the
                    // stream unchanged.
                    byte[] tmpBuffer = tmpFont.EncodeStringWithDelimiters(caption);

                    targetAppearance.Graphics.ContentStream.InternalStream.Write(tmpBuffer, 0, tmpBuffer.Length);

                    PdfTokenWriter.WriteAscii(targetAppearance.Graphics.ContentStream.InternalStream, " Tj\n");
                    PdfTokenWriter.WriteAscii(targetAppearance.Graphics.ContentStream.InternalStream, "ET\n");
                }
            }
            else if (icon != null && iconSize.Width > 0 && iconSize.Height > 0 && IconLayout != PdfPushButtonIconLayout.NoIcon)
            {
                // With no caption to place it by, the icon is centred as in the icon-only layout,
                // in the same flipped space.
                PdfOperatorWriter.WriteSaveState(targetAppearance.Graphics.ContentStream.InternalStream);
                PdfOperatorWriter.WriteYFlipTransform(targetAppearance.Graphics.ContentStream.InternalStream, 0, 0, nWidth, nHeight, 0);
                targetAppearance.Graphics.DrawFormXObject(icon, (targetAppearance.Width - iconSize.Width) / 2, (targetAppearance.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
                PdfOperatorWriter.WriteRestoreState(targetAppearance.Graphics.ContentStream.InternalStream);
            }

            // Runs on every path, including faces with only background and border, so each draw
            // finishes the face exactly once.
            targetAppearance.Graphics.CompressAndClose();
        }
    }
}
