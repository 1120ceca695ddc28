using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfPushButtonField : PdfField
    {

        /// <summary>
        /// Builds a new push button field that is its own widget annotation, with a default
        /// rectangle, border and font.
        /// </summary>
        public PdfPushButtonField(string name)
            : base(name)
        {
            ValidateName(name);
            Type = PdfFieldType.PushButton;
            FieldDictionary[PdfNames.FT] = PdfNames.Btn;
            // Ff 65536 sets the push button flag, telling Btn readers this is not a check box or
            // radio button.
            FieldDictionary[PdfNames.Ff] = new PdfCosNumber(65536);
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            FieldDictionary[PdfNames.H] = PdfNames.I;
            // The 1-by-1 rectangle is a placeholder until a real size is assigned.
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(0, 0, 1, 1);
            // F 4 is the Print annotation flag, so the button appears when the document is
            // printed.
            FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            var border = new PdfCosDictionary();
            border[PdfNames.S] = PdfNames.S;
            border[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = border;
            HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
            // Widgets[0] is used right after this call, so it has to run before the font and
            // colour are set.
            BuildWidgets();
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }


        /// <param name="name">The field name of PdfPushButtonField.</param>
        /// <param name="dictionary">The dictionary of PdfPushButtonField annotation.</param>
        /// <param name="flag">The flag indicating whether the name and field data are initialized from the dictionary.</param>
        internal PdfPushButtonField(string name, PdfCosDictionary dictionary, bool flag)
            : base(name)
        {
            Type = PdfFieldType.PushButton;
            FieldDictionary = dictionary;
            if (flag)
            {
                this.name = name;
                HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
            }
            BuildWidgets();
        }

        /// <summary>
        /// Gets or sets the text displayed on a push button.
        /// </summary>
        public string Caption
        {
            get
            {
                // Casting with as gives null if the first widget is not a PdfPushButtonWidget, and
                // reading Caption then throws.
                return (Widgets[0] as PdfPushButtonWidget).Caption;
            }
            set
            {
                (Widgets[0] as PdfPushButtonWidget).Caption = value;
            }
        }

        /// <summary>
        /// Gets or sets alternate name of field. Most likely this will be name which should be shown to user to find more information about field or correct value. If the alternate name is empty, the caption is returned.
        /// </summary>
        public override string AlternateName
        {
            get
            {
                string am = base.AlternateName;
                // Only an exact empty string falls back to the caption; a null alternate name is
                // returned unchanged.
                if (am == "")
                    am = Caption;
                return am;
            }
            set
            {
                base.AlternateName = value;
            }
        }
    }
}
