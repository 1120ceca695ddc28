/*
 * Draws the normal appearance of a signature widget from its field's digital signature.
 * RefreshAppearance sizes an appearance to the widget rectangle, turned for quarter rotations. It
 * then lays up to four Helvetica lines (signer, reason, location and signing time) into a form
 * XObject named /n2. That form and an empty one named /n0 are drawn into a 100x100 form, which is
 * then scaled into the appearance. PdfSignatureField.CreateAppearance calls this method when a
 * signature is present.
 */
namespace Mivoza.Pdf.Forms
{
    using System;
    using System.Globalization;
    using Mivoza.Pdf.Annotations;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Pcl;

    public class PdfSignatureWidget : PdfFieldWidget
    {
        public PdfSignatureWidget()
        {

        }

        internal PdfSignatureWidget(PdfCosDictionary core)
            : base(core)
        {

        }

        internal PdfSignatureField SignatureField
        {
            get
            {
                // Null when the owning field is not a PdfSignatureField.
                return Field as PdfSignatureField;
            }
        }

        internal override void RefreshAppearance()
        {
            // An unsigned field keeps its current appearance here, because
            // PdfSignatureField.CreateAppearance clears it itself.
            if (SignatureField.Signature == null)
            {
                return;
            }

            PdfStandardRectangle viewPort = StandardRectangle;
            int rotation = Rotation;

            double width = viewPort.Width;
            double heigth = viewPort.Height;

            // For 90 or 270 degrees of either sign, width and height swap. A 200x50 rectangle
            // turned 90 degrees therefore gets a 50x200 appearance box before the rotation matrix
            // is applied.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    {
                        double temp = width;
                        width = heigth;
                        heigth = temp;
                    }
                    break;
            };

            NormalAppearance = new PdfAnnotationAppearance(width, heigth);

            PdfCosArray matrix = GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            PdfBrush brush = new PdfBrush(TextColor != null ? TextColor : new PdfRgbColor(0, 0, 0));

            // Each line is empty when its source value is null or empty, and empty lines are
            // skipped when drawing below.
            string signedBy = string.IsNullOrEmpty(SignatureField.Signature.ContactInfo) ? "" : "Digitally signed by " + SignatureField.Signature.ContactInfo;
            string reason = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : "Reason: " + SignatureField.Signature.Reason;
            string locaton = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : "Location: " + SignatureField.Signature.Location;
            string signDate = "";

            // The signing time comes from the signature's /M string, is parsed as a PDF date and
            // is formatted with the invariant culture. With no /M string there is no date line.
            PdfCosString signingTime = SignatureField.Signature.Core[PdfNames.M] as PdfCosString;
            if (signingTime != null)
            {
                signDate = string.Format(CultureInfo.InvariantCulture, "{0}", PdfDateConverter.ParseDate(signingTime.Value));
            }

            double signedByWidth = font.MeasureTextWidth(signedBy);
            double reasonWidth = font.MeasureTextWidth(reason);
            double locatonWidth = font.MeasureTextWidth(locaton);
            double signDateWidth = font.MeasureTextWidth(signDate);

            // The text form is as wide as the longest line plus 2 points, which matches the x of 1
            // used when drawing; a widest line of 120 gives 122.
            double mediaBoxWidth = Math.Max(signedByWidth, reasonWidth);
            mediaBoxWidth = Math.Max(mediaBoxWidth, locatonWidth);
            mediaBoxWidth = Math.Max(mediaBoxWidth, signDateWidth) + 2;

            PdfFormXObject viewPortXObject2 = new PdfFormXObject(mediaBoxWidth, 40);

            viewPortXObject2.ContentStreamContainer[PdfNames.Name] = new PdfCosName(@"/n2");

            // Lines start at y 1 and advance by 10, so four lines reach y 31 and fit the form's
            // height of 40. With only a reason and a location, those two land at 1 and 11.
            double startPoint = 1;

            if (signedBy != "")
            {
                viewPortXObject2.Graphics.DrawString(signedBy, font, brush, 1, startPoint);
                startPoint += 10;
            }

            if (reason != "")
            {
                viewPortXObject2.Graphics.DrawString(reason, font, brush, 1, startPoint);
                startPoint += 10;
            }

            if (locaton != "")
            {
                viewPortXObject2.Graphics.DrawString(locaton, font, brush, 1, startPoint);
                startPoint += 10;
            }

            if (signDate != "")
            {
                viewPortXObject2.Graphics.DrawString(signDate, font, brush, 1, startPoint);
                startPoint += 10;
            }

            PdfFormXObject viewPortXObject1 = new PdfFormXObject(mediaBoxWidth, 40);

            viewPortXObject1.ContentStreamContainer[PdfNames.Name] = new PdfCosName(@"/n0");

            // Both forms are scaled to fill this 100x100 form, which is scaled again to the
            // widget's size, so the text is stretched to the widget box whatever its measured
            // width.
            PdfFormXObject viewPortXObject = new PdfFormXObject(100, 100);

            viewPortXObject.Graphics.DrawFormXObject(viewPortXObject1, 0, 0, viewPortXObject.Width, viewPortXObject.Height);
            viewPortXObject.Graphics.DrawFormXObject(viewPortXObject2, 0, 0, viewPortXObject.Width, viewPortXObject.Height);

            appearance.Graphics.DrawFormXObject(viewPortXObject, 0, 0, width, heigth);
        }
    }
}
