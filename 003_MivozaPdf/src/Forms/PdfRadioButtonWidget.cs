namespace Mivoza.Pdf.Forms
{
    using System;
    using Mivoza.Pdf.Annotations;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;

    public class PdfRadioButtonWidget : PdfCheckWidget
    {
        public PdfRadioButtonWidget()
        {
            // Type /Annot with Subtype /Widget makes the dictionary a widget annotation, and /H /I
            // selects invert highlighting when the button is clicked.
            InternalObject[PdfNames.Type] = PdfNames.Annot;
            InternalObject[PdfNames.Subtype] = PdfNames.Widget;
            InternalObject[PdfNames.H] = PdfNames.I;

            // The state starts as /Off, so a new button is unchecked.
            InternalObject[PdfNames.AS] = PdfNames.Off;

            InternalObject[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // Annotation flag 4 is the Print bit, so the widget is printed with the page.
            InternalObject[PdfNames.F] = new PdfCosNumber(4);

            PdfCosDictionary normalDictionary = new PdfCosDictionary();
            // The on state is named /Yes, and its /AP /N entry starts as null.
            normalDictionary[PdfNames.Yes] = PdfCosNull.Instance;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = normalDictionary;

            InternalObject[PdfNames.AP] = appearanceDictionary;

            Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1);
            TextColor = new PdfRgbColor(0, 0, 0);
            // A new button draws the Circle style, ZapfDingbats "l" in /MK /CA.
            CheckStyle = PdfCheckStyle.Circle;

            CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        internal PdfRadioButtonWidget(PdfCosDictionary core)
            : base(core)
        {

        }

        internal override void UpdateAppearance(PdfAnnotationAppearance appearanceContent)
        {
            PdfColor backgroundColor = BackgroundColor;

            // With no background color nothing is drawn here.
            if (backgroundColor != null)
            {
                PdfBrush backBrush = new PdfBrush(backgroundColor);

                if (CheckStyle == PdfCheckStyle.Circle)
                {
                    appearanceContent.Graphics.DrawEllipse(backBrush, 0, 0, appearanceContent.Width, appearanceContent.Height);
                }
                else
                {
                    appearanceContent.Graphics.DrawRectangle(backBrush, 0, 0, appearanceContent.Width, appearanceContent.Height);
                }
            }
        }

        internal override double[] UpdateAppearance(PdfAnnotationAppearance appearanceContent, bool isChecked)
        {
            PdfColor borderColor = BorderColor;
            double borderWidth = BorderWidth;

            // A border needs both a width and a color. A colored border with zero width gets width
            // 1, and a nonzero width with no color gets black. With neither, no border is drawn
            // and the insets stay zero.
            if ((borderWidth == 0) && (borderColor != null))
            {
                borderWidth = 1;
            }
            if ((borderWidth != 0) && (borderColor == null))
            {
                borderColor = new PdfRgbColor(0, 0, 0);
            }

            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;

            if (borderColor != null)
            {
                PdfPen borderPen = new PdfPen(borderColor, borderWidth);

                if (CheckStyle == PdfCheckStyle.Circle)
                {
                    // The shape is inset by half the pen width so the stroke, which is centered on
                    // the path, stays inside the box. For a 20x20 box and width 2, the ellipse is
                    // drawn at (1,1) with size 18x18.
                    appearanceContent.Graphics.DrawEllipse(borderPen, borderWidth / 2, borderWidth / 2, appearanceContent.Width - borderWidth, appearanceContent.Height - borderWidth);
                }
                else
                {
                    appearanceContent.Graphics.DrawRectangle(borderPen, borderWidth / 2, borderWidth / 2, appearanceContent.Width - borderWidth, appearanceContent.Height - borderWidth);
                }

                // All four insets equal the full border width, so width 2 returns {2, 2, 2, 2} in
                // left, top, right, bottom order.
                left = bottom = right = top = borderWidth;
            }

            return new double[] { left, top, right, bottom };
        }
    }
}
