/*
 * Represents a text box form field whose options live in bits of the field flags. Each boolean
 * property reads or writes one bit of Configuration. The setters for Multiline, Password, Comb and
 * FileSelect switch off options that cannot be combined with them. Text and SetFieldValue store
 * the value in /V and redraw every widget. The FDF and XFDF import methods copy an incoming value
 * into these properties, and FDF import also copies flag masks.
 */
namespace Mivoza.Pdf.Forms
{
    using System;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Pcl;

    public class PdfTextBoxField : PdfField
    {
        public PdfTextBoxField(string name)
            : base(name)
        {
            InitializeExtension(name);

            Type = PdfFieldType.TextBox;
            Core[PdfNames.FT] = PdfNames.Tx;

            Core[PdfNames.Type] = PdfNames.Annot;
            Core[PdfNames.Subtype] = PdfNames.Widget;
            // The field and its widget share this dictionary, which gets a 1x1 placeholder
            // rectangle and the Print flag.
            Core[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            Core[PdfNames.F] = new PdfCosNumber(4);
            Core[PdfNames.T] = new PdfCosString(name);

            PdfCosDictionary borderDictionary = new PdfCosDictionary();
            borderDictionary[PdfNames.S] = PdfNames.S;
            borderDictionary[PdfNames.W] = new PdfCosNumber(1);

            Core[PdfNames.BS] = borderDictionary;

            // Setting Scroll to true clears the do-not-scroll bit rather than setting a bit.
            Scroll = true;
            ReadOnly = false;

            MergeResource = FormFieldHelper.SplitQualifiedName(Core);
            AttachWidgets();

            // These lines must follow AttachWidgets, since they configure the first widget it
            // attaches.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        internal PdfTextBoxField(string fieldName, PdfCosDictionary core, bool createWidget)
            : base(fieldName)
        {
            Type = PdfFieldType.TextBox;
            Core = core;

            if (createWidget)
            {
                name = fieldName;
                MergeResource = FormFieldHelper.SplitQualifiedName(Core);
            }

            AttachWidgets();
        }

        public string Text
        {
            get
            {
                // Returns null when /V is absent.
                return Core.GetStringValue("/V", null);
            }
            set
            {
                SetFieldValue(value);
            }
        }

        public bool Multiline
        {
            get
            {
                int flag = Configuration;
                // Bit 4096 (bit 13 of the field flags) marks a multiline text box.
                return ((flag & 4096) == 4096);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag |= 4096;
                }
                else
                {
                    flag &= ~4096;
                }
                Configuration = flag;

                // Turning multiline on clears Password and Comb; turning it off changes nothing
                // else.
                if (Multiline == true)
                {
                    Password = Comb = false;
                }
            }
        }

        public bool Scroll
        {
            get
            {
                int flag = Configuration;
                // The bit means do-not-scroll, so the property is its inverse: Scroll is true
                // while the bit is clear.
                return ((flag & 8388608) != 8388608);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag &= ~8388608;
                }
                else
                {
                    flag |= 8388608;
                }
                Configuration = flag;
            }
        }

        public bool SpellCheck
        {
            get
            {
                int flag = Configuration;
                // The same inverse logic applies here: the 4194304 bit disables spell checking, so
                // SpellCheck reports true while the bit is clear.
                return ((flag & 4194304) != 4194304);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag &= ~4194304;
                }
                else
                {
                    flag |= 4194304;
                }
                Configuration = flag;
            }
        }

        public bool Password
        {
            get
            {
                int flag = Configuration;
                return ((flag & 8192) == 8192);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag |= 8192;
                }
                else
                {
                    flag &= ~8192;
                }
                Configuration = flag;

                // Password excludes Multiline and Comb. The flags it clears are set to false,
                // which triggers no further clearing, so the chain stops after one step.
                if (Password == true)
                {
                    Multiline = Comb = false;
                }
            }
        }

        public bool Comb
        {
            get
            {
                int flag = Configuration;
                return ((flag & 16777216) == 16777216);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag |= 16777216;
                }
                else
                {
                    flag &= ~16777216;
                }
                Configuration = flag;

                // Comb tests value rather than reading the flag back, which has the same effect
                // because the bit was just written.
                if (value == true)
                {
                    Multiline = Password = false;
                }
            }
        }

        public bool FileSelect
        {
            get
            {
                int flag = Configuration;
                return ((flag & 1048576) == 1048576);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag |= 1048576;
                }
                else
                {
                    flag &= ~1048576;
                }
                Configuration = flag;

                // A file-select box drops spell checking, password and multiline, and turns
                // scrolling on.
                if (FileSelect == true)
                {
                    SpellCheck = false;
                    Scroll = true;
                    Password = false;
                    Multiline = false;
                }
            }
        }

        public string DefaultValue
        {
            get
            {
                return Core.GetStringValue("/DV", null);
            }
            set
            {
                if (value == null)
                {
                    Core[PdfNames.DV] = null;
                    return;
                }
                Core[PdfNames.DV] = new PdfCosString(value);
            }
        }

        internal bool DoNotScroll
        {
            get
            {
                int flag = Configuration;
                return ((flag & 33554432) == 33554432);
            }
            set
            {
                int flag = Configuration;
                if (value)
                {
                    flag |= 33554432;
                }
                else
                {
                    flag &= ~33554432;
                }
                Configuration = flag;
            }
        }

        public int MaxLength
        {
            get
            {
                // An absent /MaxLen reads as 0.
                return Core.GetIntValue("/MaxLen", 0);
            }
            set
            {
                // The write is skipped when the value already matches, so setting 0 on a field
                // without /MaxLen adds no entry.
                if (MaxLength != value)
                {
                    Core[PdfNames.MaxLen] = new PdfCosNumber(value);
                }
            }
        }

        protected override void SetFieldValue(object value)
        {
            // Nothing is written or redrawn when value equals Value. Otherwise /V holds
            // value.ToString(), or is removed for null, and every widget then redraws from the new
            // value.
            if (value != Value)
            {
                if (value != null)
                {
                    Core[PdfNames.V] = new PdfCosString(value.ToString());
                }
                else
                {
                    Core[PdfNames.V] = null;
                }

                for (int i = 0; i < Widgets.Count; i++)
                {
                    Widgets[i].RefreshAppearance();
                }
            }
        }

        internal override void ImportFdfField(FdfField properties)
        {
            // ReadOnly is saved, cleared while the value is assigned and then restored, so the
            // import leaves the read-only state as it found it.
            bool readOnly = ReadOnly;
            ReadOnly = false;
            Value = properties.Value;
            Text = properties.Value;
            ReadOnly = readOnly;

            base.ImportFdfField(properties);

            // long.MaxValue means "not supplied". FieldFlags takes priority and returns before
            // SetFieldFlags and ClearFieldFlags are looked at.
            if (properties.FieldFlags != long.MaxValue)
            {
                // The flags are applied in order, and later setters can clear earlier ones. With
                // bits 4096 and 16777216 both set, Multiline turns on, then Comb turns on and
                // clears it, which leaves only Comb.
                Multiline = ((properties.FieldFlags & 4096) == 4096);
                Password = ((properties.FieldFlags & 8192) == 8192);
                SpellCheck = !((properties.FieldFlags & 4194304) == 4194304);
                Scroll = !((properties.FieldFlags & 8388608) == 8388608);
                Comb = ((properties.FieldFlags & 16777216) == 16777216);
                return;
            }
            if (properties.SetFieldFlags != long.MaxValue)
            {
                // Each of the five flags takes its state from the mask, so a bit missing from
                // SetFieldFlags turns Multiline, Password or Comb off and turns SpellCheck or
                // Scroll on.
                Multiline = ((properties.SetFieldFlags & 4096) == 4096);
                Password = ((properties.SetFieldFlags & 8192) == 8192);
                SpellCheck = !((properties.SetFieldFlags & 4194304) == 4194304);
                Scroll = !((properties.SetFieldFlags & 8388608) == 8388608);
                Comb = ((properties.SetFieldFlags & 16777216) == 16777216);
            }
            // The clear mask is applied after the set mask, so a bit present in both masks ends
            // cleared.
            if (properties.ClearFieldFlags != long.MaxValue)
            {
                // A bit present in the clear mask clears its flag; absent bits leave it unchanged.
                if ((properties.ClearFieldFlags & 4096) == 4096)
                    Multiline = false;
                if ((properties.ClearFieldFlags & 8192) == 8192)
                    Password = false;
                if ((properties.ClearFieldFlags & 4194304) == 4194304)
                    SpellCheck = true;
                if ((properties.ClearFieldFlags & 8388608) == 8388608)
                    Scroll = true;
                if ((properties.ClearFieldFlags & 16777216) == 16777216)
                    Comb = false;
            }
        }

        internal override void ImportXfdfField(FormFieldValueNode dataXmlFile)
        {
            // ReadOnly is saved and restored as in the FDF import. XFDF data brings no flags here,
            // so only the value is copied.
            bool readOnly = ReadOnly;
            ReadOnly = false;

            Value = dataXmlFile.Value;
            Text = dataXmlFile.Value;

            ReadOnly = readOnly;
        }
    }
}
