/*
 * Models a radio-button group whose state lives in its child widgets. Each widget carries a
 * checked flag and an export value, and the field's selection, value and Checked properties are
 * derived by scanning the widgets in order. Two bits of FieldFlags are exposed as booleans. Values
 * arrive through SetFieldValue, ValueString and the FDF and XFDF imports, which map a string to
 * the first widget whose export value matches.
 */
using System;




using Mivoza.Pdf.Core;

using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Forms
{
    public class PdfRadioButtonField : PdfField
    {
        public PdfRadioButtonField(string name)
            : base(name)
        {
            // The name is validated before any dictionary entry is written.
            ValidateName(name);

            Type = PdfFieldType.RadioButton;

            FieldDictionary[PdfNames.FT] = PdfNames.Btn;
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            // A new group starts unselected, with an empty /Kids array for widgets to be added to.
            FieldDictionary[PdfNames.V] = PdfNames.Off;

            FieldDictionary[PdfNames.Kids] = new PdfCosArray();
            // 32768 is 1 << 15, the field-flag bit that marks a button field as a radio group.
            FieldDictionary[PdfNames.Ff] = new PdfCosNumber(32768);

            HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
        }

        /// <summary>
        /// Loaded from an existing dictionary; only a root field takes the given name and builds
        /// HierarchyRoot from the dictionary.
        /// </summary>
        internal PdfRadioButtonField(string fieldName, PdfCosDictionary dictionary, bool isRoot)
            : base(fieldName)
        {
            ValidateName(fieldName);

            Type = PdfFieldType.RadioButton;

            FieldDictionary = dictionary;

            if (isRoot)
            {
                name = fieldName;
                HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
            }

            // Widgets are built from the given dictionary for root and non-root fields alike.
            BuildWidgets();
        }

        public bool NoToggleToOff
        {
            get
            {
                int flags = FieldFlags;
                // Bit 14 of the field flags; the setter changes only that bit and keeps the rest
                // as read.
                return (flags & (1 << 14)) == (1 << 14);
            }

            set
            {
                int flags = FieldFlags;
                if (value)
                    flags |= (1 << 14);
                else
                    flags &= ~(1 << 14);

                FieldFlags = flags;
            }
        }

        public bool RadiosInUnison
        {
            get
            {
                int flags = FieldFlags;
                // Bit 25, read and written the same way as bit 14 above.
                return (flags & (1 << 25)) == (1 << 25);
            }

            set
            {
                int flags = FieldFlags;
                if (value)
                    flags |= (1 << 25);
                else
                    flags &= ~(1 << 25);

                FieldFlags = flags;
            }
        }

        public int SelectedIndex
        {
            get
            {
                int foundIndex = -1;
                // The first checked widget wins, so with several checked the lowest index is
                // returned; none checked gives -1.
                for (int i = 0; i < Widgets.Count; i++)
                {
                    PdfRadioButtonWidget radioButtonWidget = Widgets[i] as PdfRadioButtonWidget;
                    if (radioButtonWidget.Checked)
                    {
                        foundIndex = i;
                        break;
                    }
                }
                return foundIndex;
            }

            set
            {
                // -1 is the only allowed negative value; with 3 widgets, 3 throws.
                if (value < -1 || value >= Widgets.Count)
                    throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");

                if (value == -1)
                {
                    // -1 unchecks every widget through Checked.
                    Checked = false;
                    return;
                }

                PdfRadioButtonWidget radioButtonWidget = Widgets[value] as PdfRadioButtonWidget;
                // Only the chosen widget is set; the others are not changed here.
                radioButtonWidget.Checked = true;
            }
        }

        internal string ValueString
        {
            get
            {
                if (SelectedIndex != -1)
                {
                    string exportValue = (Widgets[SelectedIndex] as PdfCheckWidget).ExportValue;
                    return exportValue;
                }
                else
                    return null;
            }
            set
            {
                // Null and "Off" both mean no selection.
                if (value == null || value == "Off")
                {
                    SelectedIndex = -1;
                    return;
                }

                bool found = false;
                for (int i = 0; i < Widgets.Count; i++)
                {
                    string candidateValue = (Widgets[i] as PdfCheckWidget).ExportValue;
                    if (candidateValue == value)
                    {
                        SelectedIndex = i;
                        found = true;
                        break;
                    }
                }

                // An unknown non-empty value throws, e.g. "Maybe" when the widgets export only
                // "Yes" and "No"; an empty string clears the selection instead.
                if (!found)
                {
                    if (value != string.Empty)
                        throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + Name + "\" does not contain the value \"" + value + "\"");
                    else
                        SelectedIndex = -1;
                }
            }
        }

        public bool Checked
        {
            get
            {
                bool result = false;
                for (int i = 0; i < Widgets.Count; i++)
                {
                    PdfRadioButtonWidget radioButtonWidget = Widgets[i] as PdfRadioButtonWidget;
                    // True when any widget is checked.
                    result = result || radioButtonWidget.Checked;
                }
                return result;
            }

            set
            {
                // Setting true checks every widget at once, not just one of them.
                for (int i = 0; i < Widgets.Count; i++)
                {
                    PdfRadioButtonWidget radioButtonWidget = Widgets[i] as PdfRadioButtonWidget;
                    radioButtonWidget.Checked = value;
                }
            }
        }

        protected override object GetFieldValue()
        {
            for (int i = 0; i < Widgets.Count; i++)
            {
                PdfRadioButtonWidget radioButtonWidget = Widgets[i] as PdfRadioButtonWidget;
                if (radioButtonWidget.Checked)
                    return radioButtonWidget.ExportValue;
            }

            // No checked widget gives an empty string, not null as ValueString does.
            return "";
        }


        protected override void SetFieldValue(object value)
        {
            if (value == null)
            {
                Checked = false;
                return;
            }

            // A bool goes through Checked, so true checks all widgets.
            if (value.GetType() == typeof(bool))
            {
                Checked = (bool)value;
                return;
            }

            string exportValue = value.ToString();

            // Every widget is unchecked first, so a value matching no export value leaves the
            // group unselected without an error.
            Checked = false;
            for (int i = 0; i < Widgets.Count; i++)
            {
                PdfRadioButtonWidget radioButtonWidget = Widgets[i] as PdfRadioButtonWidget;
                if (radioButtonWidget.ExportValue == exportValue)
                {
                    radioButtonWidget.Checked = true;
                    return;
                }
            }
        }

        protected override void SetFieldDefaultValue(object value)
        {
            if (value != Value)
            {
                // /DV is written as a name; null is stored as a name built from "".
                string exportValue = value != null ? value.ToString() : "";
                FieldDictionary[PdfNames.DV] = new PdfCosName(exportValue);
            }
        }

        internal override void ImportFdfField(FdfField data)
        {
            // ReadOnly is set false for the value assignment and put back to its earlier value
            // before the base import runs.
            bool wasReadOnly = ReadOnly;
            ReadOnly = false;
            if (data.Value.Length > 0)
            {
                // A leading slash is dropped, e.g. "/Yes" becomes "Yes"; an empty value is not
                // applied at all.
                int skipCount = data.Value.StartsWith("/") ? 1 : 0;
                ValueString = data.Value.Substring(skipCount);
            }
            ReadOnly = wasReadOnly;
            base.ImportFdfField(data);

            // long.MaxValue marks a flag set the data does not carry. A full flag set decides bit
            // 14 outright; otherwise the set flags decide it and the clear flags can then turn it
            // off, so a bit present in both ends up cleared.
            if (data.FieldFlags != long.MaxValue)
            {
                NoToggleToOff = (data.FieldFlags & (1 << 14)) == (1 << 14);
            }
            else
            {
                if (data.SetFieldFlags != long.MaxValue)
                {
                    NoToggleToOff = (data.SetFieldFlags & (1 << 14)) == (1 << 14);
                }
                if (data.ClearFieldFlags != long.MaxValue && (data.ClearFieldFlags & (1 << 14)) == (1 << 14))
                {
                    // Here the bit being present means the flag is cleared.
                    NoToggleToOff = false;
                }
            }
        }

        internal override void ImportXfdfField(FormFieldValueNode data)
        {
            // Same read-only handling as the FDF import, but the value is used as given with no
            // slash stripping, and the base import is not called.
            bool wasReadOnly = ReadOnly;
            ReadOnly = false;
            ValueString = data.Value;
            ReadOnly = wasReadOnly;
        }
    }
}
