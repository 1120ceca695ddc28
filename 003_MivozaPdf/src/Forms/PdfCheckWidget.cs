using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public partial class PdfCheckWidget : PdfFieldWidget
    {
        /// <summary>
        /// Index into optionsArray for this widget's export value, or -1 when the state name is the
        /// export value itself. It decides how DisplayAppeanranceState, Checked and ExportValue
        /// name the on state.
        /// </summary>
        private int optionIndex;
        /// <summary>
        /// The parent field's /Opt array. Only the internal constructor assigns it, and ExportValue
        /// writes to it only when optionIndex is not -1.
        /// </summary>
        private PdfCosArray optionsArray;
        /// <summary>
        /// Export text without a leading slash. It starts as "Yes" and the internal constructor
        /// replaces it from /AP or /Opt.
        /// </summary>
        protected string exportValue;
        /// <summary>
        /// Unchecked normal appearance, followed by the rollover and down pairs. Each checked
        /// variant sits under the on-state key and each unchecked one under "/Off" in /AP /N, /R or
        /// /D.
        /// </summary>
        private PdfAnnotationAppearance uncheckedAppearance;
        private PdfAnnotationAppearance rolloverAppearance;
        private PdfAnnotationAppearance uncheckedRolloverAppearance;
        private PdfAnnotationAppearance downAppearance;
        private PdfAnnotationAppearance uncheckedDownAppearance;

        /// <summary>
        /// A new widget starts non-indexed with export value "Yes", so its on-state name is "/Yes"
        /// once ReplaceAllSlashes has run.
        /// </summary>
        public PdfCheckWidget()
        {
            exportValue = "Yes";
            optionIndex = -1;
        }

        public PdfCheckStyle CheckStyle
        {
            get
            {
                // The result stays Unknown when /MK is missing or when /CA holds any string not
                // matched below.
                PdfCheckStyle style = PdfCheckStyle.Unknown;
                PdfCosDictionary mkDictionary = InternalObject[PdfNames.MK] as PdfCosDictionary;
                if (mkDictionary != null)
                {
                    string zaDictionary = mkDictionary.GetElementAsString("/CA");
                    if (zaDictionary == "4")
                    {
                        style = PdfCheckStyle.Check;
                    }
                    else if (zaDictionary == "l")
                    {
                        style = PdfCheckStyle.Circle;
                    }
                    else if (zaDictionary == "8" || zaDictionary == "6" || zaDictionary == "7")
                    {
                        style = PdfCheckStyle.Cross;
                    }
                    else if (zaDictionary == "u")
                    {
                        style = PdfCheckStyle.Diamond;
                    }
                    else if (zaDictionary == "n")
                    {
                        style = PdfCheckStyle.Square;
                    }
                    else if (zaDictionary == "H")
                    {
                        style = PdfCheckStyle.Star;
                    }
                }

                return style;
            }
            set
            {
                // A known style writes /CA and creates /MK if it is absent. Unknown removes /CA
                // and also drops /MK once it holds nothing else.
                if (value != PdfCheckStyle.Unknown)
                {
                    PdfCosDictionary mkDictionary = InternalObject[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();
                        InternalObject[PdfNames.MK] = mkDictionary;
                    }

                    // A style not matched by the branches below keeps this initial "4".
                    string zaDictionary = "4";

                    if (value == PdfCheckStyle.Check)
                    {
                        zaDictionary = "4";
                    }
                    else if (value == PdfCheckStyle.Circle)
                    {
                        zaDictionary = "l";
                    }
                    else if (value == PdfCheckStyle.Cross)
                    {
                        zaDictionary = "8";
                    }
                    else if (value == PdfCheckStyle.Diamond)
                    {
                        zaDictionary = "u";
                    }
                    else if (value == PdfCheckStyle.Square)
                    {
                        zaDictionary = "n";
                    }
                    else if (value == PdfCheckStyle.Star)
                    {
                        zaDictionary = "H";
                    }

                    mkDictionary[PdfNames.CA] = new PdfCosString(zaDictionary);
                }
                else
                {
                    PdfCosDictionary mkDictionary = InternalObject[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary != null)
                    {
                        mkDictionary[PdfNames.CA] = null;
                        if (mkDictionary.Count == 0)
                        {
                            InternalObject[PdfNames.MK] = null;
                        }
                    }
                }

                // Redraws both normal appearances with the new style. RefreshAppearance returns at
                // once while Field is null or its update is in progress, so the call is harmless
                // before the widget joins a field.
                RefreshAppearance();
            }
        }

        public string ExportValue
        {
            get
            {
                return exportValue;
            }
            set
            {
                // Null and "" are rejected because the value is used to build an appearance state
                // name ("/" plus the value).
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentException("ExportValue cannot be null or an empty string for a check widget.");
                }

                // Non-indexed case: the /N state key is derived from the export value, so the
                // stored stream moves from the old key to the new one. Only /N is renamed here;
                // entries in /R and /D keep their old keys.
                if (optionIndex == -1)
                {
                    // This key is computed before exportValue is reassigned, so it still names the
                    // existing entry in /N.
                    string oldExportValue = "/" + PdfHelper.ReplaceAllSlashes(exportValue);
                    exportValue = value;

                    PdfCosDictionary apDictionary = InternalObject[PdfNames.AP] as PdfCosDictionary;
                    if (apDictionary != null)
                    {
                        PdfCosDictionary normalAppDictionary = apDictionary[PdfNames.N] as PdfCosDictionary;
                        if (normalAppDictionary != null)
                        {
                            PdfCosObject stream = normalAppDictionary[oldExportValue];
                            normalAppDictionary.RemoveElement(oldExportValue);
                            normalAppDictionary["/" + PdfHelper.ReplaceAllSlashes(exportValue)] = stream;
                        }
                    }
                }
                else
                {
                    // Indexed case: state names stay "/" plus optionIndex, so only the /Opt entry
                    // is rewritten and /AP is left untouched.
                    exportValue = value;
                    optionsArray[optionIndex] = new PdfCosString(value);
                }
            }
        }

        public bool Checked
        {
            get
            {
                // Non-indexed case: the widget is checked when /AS equals "/" plus the raw export
                // value, for example "/Yes".
                if (optionIndex == -1)
                {
                    return AppearanceState == "/" + ExportValue;
                }
                else
                {
                    // In the indexed case the state name is "/" plus optionIndex, so a widget at
                    // /Opt index 2 is checked only when /AS is "/2".
                    return AppearanceState == "/" + optionIndex;
                }
            }
            set
            {
                // When the field dictionary's /T is empty, /V is written on its /Parent instead.
                PdfCosDictionary fieldDictionary = Field.FieldDictionary;
                if (fieldDictionary.GetElementAsString("/T") == string.Empty)
                {
                    fieldDictionary = fieldDictionary[PdfNames.Parent] as PdfCosDictionary;
                }

                if (value)
                {
                    // /V is reset to /Off first, so it stays /Off if no widget of the field
                    // matches the export value.
                    fieldDictionary[PdfNames.V] = PdfNames.Off;
                    // Every widget of the field with the same export value is switched on and
                    // every other widget is switched off. Siblings that share an export value
                    // therefore check together, and /V ends as the state of the last matching
                    // widget.
                    for (int i = 0; i < Field.Widgets.Count; ++i)
                    {
                        var checkWidget = Field.Widgets[i] as PdfCheckWidget;
                        if (checkWidget.ExportValue == ExportValue)
                        {
                            checkWidget.AppearanceState = PdfHelper.CutOff(checkWidget.DisplayAppeanranceState);
                            fieldDictionary[PdfNames.V] = new PdfCosName(checkWidget.AppearanceState);
                        }
                        else
                        {
                            checkWidget.AppearanceState = "/Off";
                        }
                    }
                }
                else
                {
                    // Unchecking touches only widgets that share this export value. /V is cleared
                    // to /Off only while it still names one of their states, so another checked
                    // value in the field survives.
                    for (int i = 0; i < Field.Widgets.Count; ++i)
                    {
                        var checkWidget = Field.Widgets[i] as PdfCheckWidget;
                        if (checkWidget.ExportValue == ExportValue)
                        {
                            if (fieldDictionary.GetElementAsString("/V") == checkWidget.AppearanceState)
                            {
                                fieldDictionary[PdfNames.V] = PdfNames.Off;
                            }

                            checkWidget.AppearanceState = "/Off";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Backed by the inherited appearance field, which LoadAppearance and RefreshAppearance
        /// also fill.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateNormalAppearance
        {
            get
            {
                return appearance;
            }
            set
            {
                if (appearance != value)
                {
                    appearance = value;
                    // The stream is keyed by the on-state name current at set time, and a null
                    // value removes that key. The reference check skips the /AP write when the
                    // same object is assigned again.
                    SetAppearance("/N", DisplayAppeanranceState, appearance);
                }
            }
        }

        public PdfAnnotationAppearance UncheckedStateNormalAppearance
        {
            get
            {
                return uncheckedAppearance;
            }
            set
            {
                if (uncheckedAppearance != value)
                {
                    uncheckedAppearance = value;
                    // Always keyed "/Off" in /AP /N, whatever the export value or index is.
                    SetAppearance("/N", "/Off", uncheckedAppearance);
                }
            }
        }

        public PdfAnnotationAppearance CheckedStateRolloverAppearance
        {
            get
            {
                return rolloverAppearance;
            }
            set
            {
                if (rolloverAppearance != value)
                {
                    rolloverAppearance = value;
                    // Stored in /AP /R under the on-state name. RefreshAppearance never
                    // regenerates this entry, so it changes only through this setter or
                    // LoadAppearance.
                    SetAppearance("/R", DisplayAppeanranceState, rolloverAppearance);
                }
            }
        }

        public PdfAnnotationAppearance UncheckedStateRolloverAppearance
        {
            get
            {
                return uncheckedRolloverAppearance;
            }
            set
            {
                if (uncheckedRolloverAppearance != value)
                {
                    uncheckedRolloverAppearance = value;
                    // Stored in /AP /R under "/Off"; a null value removes the entry.
                    SetAppearance("/R", "/Off", uncheckedRolloverAppearance);
                }
            }
        }

        public PdfAnnotationAppearance CheckedStateDownAppearance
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
                    // Stored in /AP /D under the on-state name. RefreshAppearance never redraws
                    // the down pair.
                    SetAppearance("/D", DisplayAppeanranceState, downAppearance);
                }
            }
        }

        public PdfAnnotationAppearance UncheckedStateDownAppearance
        {
            get
            {
                return uncheckedDownAppearance;
            }
            set
            {
                if (uncheckedDownAppearance != value)
                {
                    uncheckedDownAppearance = value;
                    // Stored in /AP /D under "/Off"; a null value removes the entry.
                    SetAppearance("/D", "/Off", uncheckedDownAppearance);
                }
            }
        }

        /// <summary>
        /// The defaults are set first, so a dictionary without /AP /N keeps export value "Yes" and
        /// optionIndex -1.
        /// </summary>
        internal PdfCheckWidget(PdfCosDictionary internalObject) : base(internalObject)
        {
            exportValue = "Yes";
            optionIndex = -1;

            PdfCosDictionary apDictionary = InternalObject[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary != null)
            {
                PdfCosDictionary apStateDictionary = apDictionary[PdfNames.N] as PdfCosDictionary;
                if (apStateDictionary != null)
                {
                    // Only the first non-"/Off" key counts, because every path inside the if ends
                    // in break.
                    string[] keys = apStateDictionary.Keys;
                    foreach (string key in keys)
                    {
                        if (key != "/Off")
                        {
                            // The key loses its leading slash and goes through CutOff. If any
                            // check below fails, the loop breaks with this name kept as the export
                            // value and optionIndex stays -1.
                            exportValue = PdfHelper.CutOff(key.Substring(1));

                            PdfCosDictionary fieldDictionary = InternalObject[PdfNames.Parent] as PdfCosDictionary;
                            if (fieldDictionary == null)
                            {
                                break;
                            }

                            optionsArray = fieldDictionary[PdfNames.Opt] as PdfCosArray;
                            if (optionsArray == null)
                            {
                                break;
                            }

                            // A parent /Opt array is used only when the state name parses as an
                            // invariant integer below the array length. Then the export text comes
                            // from /Opt and optionIndex keeps the index; for example state "/1"
                            // with /Opt [(A) (B)] gives export value "B" and optionIndex 1.
                            int exportValueInt = -1;
                            if (!int.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out exportValueInt))
                            {
                                break;
                            }

                            if (exportValueInt >= optionsArray.Length)
                            {
                                break;
                            }

                            exportValue = optionsArray.GetElementAsString(exportValueInt);
                            optionIndex = exportValueInt;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the on-state name: "/" plus ReplaceAllSlashes of the export value, or "/" plus
        /// optionIndex in the indexed case, for example "/2" for index 2.
        /// </summary>
        internal string DisplayAppeanranceState
        {
            get
            {
                string appearanceState = "";
                if (optionIndex == -1)
                {
                    appearanceState = "/" + PdfHelper.ReplaceAllSlashes(ExportValue);
                }
                else
                {
                    appearanceState = "/" + optionIndex;
                }

                return appearanceState;
            }
        }

        /// <summary>
        /// Reads /AS and falls back to "/Off" when the key is absent, so a widget with no state
        /// counts as unchecked.
        /// </summary>
        internal string AppearanceState
        {
            get
            {
                return InternalObject.GetElementAsString("/AS", "/Off");
            }

            set
            {
                // Writing the current value again does nothing.
                if (value != AppearanceState)
                {
                    InternalObject[PdfNames.AS] = new PdfCosName(value);

                    // A /V already present on the widget dictionary is overwritten with the same
                    // name so the two stay equal; an absent /V is not created.
                    string afDictionary = InternalObject.GetElementAsString("/V");
                    if (afDictionary != string.Empty)
                    {
                        InternalObject[PdfNames.V] = new PdfCosName(value);
                    }
                }
            }
        }

        private void SetAppearance(string appearanceMode, string appearanceState, PdfAnnotationAppearance pdfAnnotationAppearance)
        {
            // Drops the first character (the leading slash), runs ReplaceAllSlashes on the rest
            // and restores the slash. Callers therefore pass full names such as "/Off" or
            // DisplayAppeanranceState.
            appearanceState = appearanceState.Substring(1);
            appearanceState = PdfHelper.ReplaceAllSlashes(appearanceState);
            appearanceState = "/" + appearanceState;

            // A non-null appearance stores its stream container under the state key, creating /AP
            // and the mode dictionary when either is missing.
            if (pdfAnnotationAppearance != null)
            {
                PdfCosDictionary apDictionary = InternalObject[PdfNames.AP] as PdfCosDictionary;
                if (apDictionary == null)
                {
                    apDictionary = new PdfCosDictionary();
                    InternalObject[PdfNames.AP] = apDictionary;
                }

                PdfCosDictionary appearanceDictionary = apDictionary[appearanceMode] as PdfCosDictionary;
                if (appearanceDictionary == null)
                {
                    appearanceDictionary = new PdfCosDictionary();
                    apDictionary[appearanceMode] = appearanceDictionary;
                }

                appearanceDictionary[appearanceState] = pdfAnnotationAppearance.ContentStreamContainer;
            }
            else
            {
                // A null appearance removes the state key and drops the mode dictionary once it is
                // empty. /AP itself is kept even when it ends up empty.
                PdfCosDictionary apDictionary = InternalObject[PdfNames.AP] as PdfCosDictionary;
                if (apDictionary != null)
                {
                    PdfCosDictionary appearanceDictionary = apDictionary[appearanceMode] as PdfCosDictionary;
                    if (appearanceDictionary != null)
                    {
                        appearanceDictionary.RemoveElement(appearanceState);
                        if (appearanceDictionary.Count == 0)
                        {
                            apDictionary.RemoveElement(appearanceMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the existing /N, /R and /D streams in appearance objects without redrawing them.
        /// </summary>
        internal override void LoadAppearance()
        {
            PdfCosDictionary apDictionary = InternalObject[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary != null)
            {
                PdfCosDictionary normalAppearanceDictionary = apDictionary[PdfNames.N] as PdfCosDictionary;
                if (normalAppearanceDictionary != null)
                {
                    string[] keys = normalAppearanceDictionary.Keys;
                    foreach (string key in keys)
                    {
                        // "/Off" fills the unchecked slot and any other key fills the checked
                        // slot. If several on states exist, the last one in Keys order wins;
                        // values that are not streams are ignored.
                        if (key == "/Off")
                        {
                            PdfCosStream uncheckedNormalStream = normalAppearanceDictionary[key] as PdfCosStream;
                            if (uncheckedNormalStream != null)
                            {
                                uncheckedAppearance = new PdfAnnotationAppearance(uncheckedNormalStream);
                                // Each loaded stream has IsModified set to false right after it is
                                // wrapped.
                                uncheckedAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream normalStream = normalAppearanceDictionary[key] as PdfCosStream;
                            if (normalStream != null)
                            {
                                appearance = new PdfAnnotationAppearance(normalStream);
                                appearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }

                // The same "/Off"-versus-other split applies to the rollover dictionary.
                PdfCosDictionary rolloverAppearanceDictionary = apDictionary[PdfNames.R] as PdfCosDictionary;
                if (rolloverAppearanceDictionary != null)
                {
                    string[] keys = rolloverAppearanceDictionary.Keys;
                    foreach (string key in keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream uncheckedRolloverStream = rolloverAppearanceDictionary[key] as PdfCosStream;
                            if (uncheckedRolloverStream != null)
                            {
                                uncheckedRolloverAppearance = new PdfAnnotationAppearance(uncheckedRolloverStream);
                                uncheckedRolloverAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream rolloverStream = rolloverAppearanceDictionary[key] as PdfCosStream;
                            if (rolloverStream != null)
                            {
                                rolloverAppearance = new PdfAnnotationAppearance(rolloverStream);
                                rolloverAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }

                // The same split again for the down dictionary.
                PdfCosDictionary downAppearanceDictionary = apDictionary[PdfNames.D] as PdfCosDictionary;
                if (downAppearanceDictionary != null)
                {
                    string[] keys = downAppearanceDictionary.Keys;
                    foreach (string key in keys)
                    {
                        if (key == "/Off")
                        {
                            PdfCosStream uncheckedDownStream = downAppearanceDictionary[key] as PdfCosStream;
                            if (uncheckedDownStream != null)
                            {
                                uncheckedDownAppearance = new PdfAnnotationAppearance(uncheckedDownStream);
                                uncheckedDownAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                        else
                        {
                            PdfCosStream downStream = downAppearanceDictionary[key] as PdfCosStream;
                            if (downStream != null)
                            {
                                downAppearance = new PdfAnnotationAppearance(downStream);
                                downAppearance.ContentStreamContainer.IsModified = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appearances are not rebuilt while the field itself is generating appearances, so the
        /// check-mark is not regenerated from inside that process, nor before the widget has a
        /// field.
        /// </summary>
        internal override void RefreshAppearance()
        {
            if (Field == null || Field.UpdateInProgress)
            {
                return;
            }

            PdfStandardRectangle widgetRectangle = StandardRectangle;
            int rotation = Rotation;
            double width = widgetRectangle.Width;
            double height = widgetRectangle.Height;
            // A 20 by 10 rectangle with rotation 90, 270, -90 or -270 yields a 10 wide, 20 high
            // appearance; other rotations keep the size.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double tmp = width;
                width = height;
                height = tmp;
            }

            // Assigning through the property also registers the stream in /AP /N under the current
            // on-state name.
            CheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
            CheckedStateNormalAppearance.Graphics.Reset();

            // One matrix object from GetRotationMatrix is written to /Matrix in both streams.
            var matrix = GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            // The checked appearance gets background, border and mark.
            RefreshAppearanceCore(appearance, "/N", true);

            // The unchecked appearance is stored under "/Off" and drawn without the mark.
            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
            UncheckedStateNormalAppearance.Graphics.Reset();

            uncheckedAppearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            RefreshAppearanceCore(uncheckedAppearance, "/N", false);
        }

        private void RefreshAppearanceCore(PdfAnnotationAppearance pdfAnnotationAppearance, string aspect, bool processChecked)
        {
            // Steps run as background, then border, then the optional mark, then CompressAndClose.
            // That last step must stay last so all drawing is done before the stream is compressed
            // and closed.
            DrawBackground(pdfAnnotationAppearance);

            // A pressed border is requested only for "/D". RefreshAppearance passes only "/N", so
            // the flag is always false from there. The returned array supplies the insets that
            // ProcessChecked uses.
            var border = DrawBorder(pdfAnnotationAppearance, aspect == "/D");

            if (processChecked)
            {
                ProcessChecked(pdfAnnotationAppearance, border);
            }

            pdfAnnotationAppearance.Graphics.CompressAndClose();
        }

        private void ProcessChecked(PdfAnnotationAppearance pdfAnnotationAppearance, double[] border)
        {
            const double offset = 2d;

            // Insets the appearance by the border widths and 2 more units on each side. With a 20
            // by 20 appearance and border [1,1,1,1], the corners are (3,3) and (17,17).
            PdfStandardRectangle drawRectangle = new PdfStandardRectangle(border[0] + offset, border[1] + offset, pdfAnnotationAppearance.Width - border[2] - offset, pdfAnnotationAppearance.Height - border[3] - offset);
            
            // When TextColor is null, no mark is drawn at all.
            PdfColor checkColor = TextColor;
            if (checkColor != null)
            {
                // The color components go into doubleBuffer from index 0, and the returned opacity
                // is passed to both color writes below.
                int opacity = checkColor.WriteToContext(doubleBuffer, 0);

                pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.TryToScale(checkColor.ColorSpace.ContentStreamResourceName);

                PdfCommandsHelper.WriteSetNonStrokeColor(pdfAnnotationAppearance.Graphics.ContentStream.InternalStream, checkColor.ColorSpace, doubleBuffer, 0, opacity);
                
                PdfCommandsHelper.WriteSetNonStrokeColorSpace(pdfAnnotationAppearance.Graphics.ContentStream.InternalStream, checkColor.ColorSpace.ContentStreamResourceName);

                PdfCommandsHelper.WriteSelectNonStrokeColorForm(pdfAnnotationAppearance.Graphics.ContentStream.InternalStream, checkColor.ColorSpace, doubleBuffer, 0, opacity);

                switch (CheckStyle)
                {
                    case PdfCheckStyle.Check:
                        // Four six-number operations built from drawRectangle come before a fixed
                        // literal path, and that path's trailing f fills it.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, 1, drawRectangle.LLX, drawRectangle.URY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(drawRectangle.Width / 11.83, 0, 0, drawRectangle.Height / 11.426, 0.0, 0.0);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, 1, -1.3007813, 1.4000387);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, -1, 0.0, 0.0);
                        string cmd = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.Write(cmd);
                        break;

                    case PdfCheckStyle.Circle:
                        // The circle is an ellipse filling drawRectangle, closed by a fill.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteEllipse(drawRectangle.LLX, drawRectangle.LLY, drawRectangle.Width, drawRectangle.Height, 0);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteFillOperator();
                        break;

                    case PdfCheckStyle.Cross:
                        // The cross is both diagonals of drawRectangle, stroked with line width 1.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLineWidth(1);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLine(drawRectangle.LLX, drawRectangle.LLY, drawRectangle.URX, drawRectangle.URY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLine(drawRectangle.LLX, drawRectangle.URY, drawRectangle.URX, drawRectangle.LLY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteStrokeOperator();
                        break;

                    case PdfCheckStyle.Diamond:
                        // The diamond's vertices are the edge midpoints. For corners (3,3) and
                        // (17,17) they are (3,10), (10,17), (17,10) and (10,3), then filled.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteMoveTo(drawRectangle.LLX, drawRectangle.LLY + drawRectangle.Height / 2);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLineTo(drawRectangle.LLX + drawRectangle.Width / 2, drawRectangle.URY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLineTo(drawRectangle.URX, drawRectangle.LLY + drawRectangle.Height / 2);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteLineTo(drawRectangle.LLX + drawRectangle.Width / 2, drawRectangle.LLY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteFillOperator();
                        break;

                    case PdfCheckStyle.Square:
                        // The square fills all of drawRectangle.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteRectangle(drawRectangle.LLX, drawRectangle.LLY, drawRectangle.Width, drawRectangle.Height, 0);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteFillOperator();
                        break;

                    case PdfCheckStyle.Star:
                        // The star follows the same pattern as the check: four operations from
                        // drawRectangle, then a fixed path ending in f.
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, 1, drawRectangle.LLX, drawRectangle.URY);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(drawRectangle.Width / 11.9, 0, 0, drawRectangle.Height / 11.324, 0.0, 0.0);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, 1, -1.7688802, 3.052578);
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.WriteOperation(1, 0, 0, -1, 0.0, 0.0);
                        string cmd2 = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";
                        pdfAnnotationAppearance.Graphics.ContentStream.InternalStream.Write(cmd2);
                        break;

                    default:

                        break;
                }
            }
        }

        internal override string GetDefaultAppearance(PdfFont font, PdfColor fontColor)
        {
            // Starts from the base default appearance string.
            string fontAp = base.GetDefaultAppearance(font, fontColor);

            if (font == null)
            {
                // With no font given, ZapfDingbats at size 0 is prefixed. In a PDF default
                // appearance string, a size of 0 means the viewer auto-sizes the text.
                fontAp = "/ZapfDingbats 0 Tf " + fontAp;
            }

            return fontAp;
        }
    }

    /// <summary>
    /// Check-box kind of check widget; both constructors defer to PdfCheckWidget with no extra
    /// state.
    /// </summary>
    public class PdfCheckBoxWidget : PdfCheckWidget
    {
        public PdfCheckBoxWidget()
        {
        }

        internal PdfCheckBoxWidget(PdfCosDictionary internalObject) : base(internalObject)
        {
        }
    }
}
