/*
 * Writes links, form fields, barcodes, a document security store and a signature dictionary onto
 * one-page documents and checks them after a save and reparse. Visual results are checked by
 * rendering with pdftoppm into grayscale and counting dark pixels in a box given in the same
 * top-left coordinates as the widgets' visual rectangles. Form tests go through fill, reload,
 * flatten and reload again, so both the stored field values and the flattened page content are
 * checked. FDF tests move data between documents or apply flag entries to fields that already
 * exist.
 */
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Xunit;

namespace ZALLELIX.Tests
{
    /// <summary>
    /// The PDF library's interactive parts written on a page and read back with its own reader.
    /// </summary>
    public class PdfInteractiveTests
    {
        /// <summary>
        /// Saves into memory and parses a fresh copy, so the checks see only what the saved bytes
        /// carry.
        /// </summary>
        static PdfFixedDocument Reload(PdfFixedDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            return new PdfFixedDocument(new MemoryStream(stream.ToArray()));
        }

        /// <summary>
        /// Returns a new document together with its single page.
        /// </summary>
        static PdfFixedDocument OnePage(out PdfPage page)
        {
            var document = new PdfFixedDocument();
            page = document.Pages.Add();
            return document;
        }

        /// <summary>Dark pixels pdftoppm draws at 72 dpi in a box of the first page, taken from its top left as a visual rectangle is.</summary>
        static int DarkPixels(PdfFixedDocument document, int x, int y, int width, int height)
        {
            // pdftoppm crops to the box with -x, -y, -W and -H at 72 dpi, one pixel per point, and
            // -gray with -singlefile writes target plus ".pgm".
            string target = Path.GetTempFileName();
            var stream = new MemoryStream();
            document.Save(stream);
            PdfWriteTests.Run("pdftoppm", $"-gray -singlefile -r 72 -x {x} -y {y} -W {width} -H {height}", stream.ToArray(), target);
            var pgm = File.ReadAllBytes(target + ".pgm");
            File.Delete(target);
            File.Delete(target + ".pgm");
            // The last width x height bytes of the PGM are the gray samples; values below 128
            // count as dark.
            return pgm.Skip(pgm.Length - width * height).Count(b => b < 128);
        }

        [Fact]
        public void LinkKeepsItsUriAction()
        {
            var document = OnePage(out var page);
            var link = new PdfLinkAnnotation();
            page.Annotations.Add(link);
            link.VisualRectangle = new PdfVisualRectangle(50, 50, 200, 30);
            link.Action = new PdfUriAction("https://example.com/a?b=1");

            var read = Reload(document).Pages[0].Annotations.OfType<PdfLinkAnnotation>().Single();
            Assert.Equal("https://example.com/a?b=1", Assert.IsType<PdfUriAction>(read.Action).URI);
            // The width is compared to three decimal places, since reading back may bring
            // rounding.
            Assert.Equal(200, read.VisualRectangle.Width, 3);
        }

        [Fact]
        public void FilledTextFieldFlattensIntoPageText()
        {
            var document = OnePage(out var page);
            var field = new PdfTextBoxField("name");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 200, 30);
            field.Text = "Filled Value";

            var read = Reload(document);
            Assert.Equal("Filled Value", Assert.IsType<PdfTextBoxField>(read.Form.Fields["name"]).Text);
            // Flattening draws each field's appearance into page content and removes the fields
            // and their widget annotations.
            read.Form.FlattenFields();

            var flat = Reload(read);
            Assert.Empty(flat.Form.Fields);
            Assert.DoesNotContain(flat.Pages[0].Annotations, a => a is PdfFieldWidget);
            Assert.Contains("Filled Value", new PdfContentExtractor(flat.Pages[0]).ExtractText());
        }

        [Fact]
        public void CheckedBoxDrawsItsMarkAndFlattensIt()
        {
            var document = OnePage(out var page);
            var field = new PdfCheckBoxField("agree");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 20, 20);
            field.Checked = true;
            // More than 20 of the box's 400 pixels must be dark, so the check mark is drawn before
            // any save.
            Assert.True(DarkPixels(document, 50, 100, 20, 20) > 20);

            var read = Reload(document);
            read.Form.FlattenFields();
            var flat = Reload(read).Pages[0];
            // The flattened box comes back as a single form XObject drawn with Do; its content is
            // decoded to inspect the check path.
            var mark = new PdfContentExtractor(flat).ExtractContentStreamOperators().OfType<PdfDisplayFormXObjectOperator>().Single();
            var drawn = new StreamReader(flat.GetXObjectResource(mark.FormXObjectID).DecodedStream).ReadToEnd();
            Assert.EndsWith(" c f", drawn.TrimEnd());   // the check path is filled
        }

        [Fact]
        public void FdfExportFillsTheFieldOfAnotherDocument()
        {
            var source = OnePage(out var page);
            var field = new PdfTextBoxField("name");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 200, 30);
            field.Text = "Exported Value";
            var fdf = new MemoryStream();
            // Exports the field values as FDF, naming "form.pdf" as the file they belong to.
            source.Form.ExportData(fdf, PdfFormDataFormat.FDF, "form.pdf");

            var target = OnePage(out page);
            page.Fields.Add(new PdfTextBoxField("name"));
            // Fields are matched by name, so the target needs its own "name" field to receive the
            // value.
            target.Form.ImportData(new MemoryStream(fdf.ToArray()), PdfFormDataFormat.FDF);
            Assert.Equal("Exported Value", Assert.IsType<PdfTextBoxField>(target.Form.Fields["name"]).Text);
        }

        [Theory]
        [InlineData("/ClrFf 4096", "False False True False False")]   // clears multiline, leaves the rest
        [InlineData("/Ff 4096", "True False True False False")]       // multiline, still exported
        public void FdfFlagsChangeOnlyTheFlagsTheyName(string flags, string expected)
        {
            var document = OnePage(out var page);
            var field = new PdfTextBoxField("name") { Multiline = true };
            var list = new PdfListBoxField("list");
            page.Fields.Add(field);
            page.Fields.Add(list);
            var fdf = "%FDF-1.2\n1 0 obj\n<< /FDF << /Fields [<< /T (name) /V (x) " + flags + " >> << /T (list) " + flags + " >>] >> >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n";
            document.Form.ImportData(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(fdf)), PdfFormDataFormat.FDF);
            // Both flag entries apply to both fields. The list box shares the flag bits but its
            // Sort must stay false, and the text field's Export stays true in both cases.
            Assert.Equal(expected, $"{field.Multiline} {field.ReadOnly} {field.Export} {field.Comb} {list.Sort}");
        }

        [Fact]
        public void EditableComboKeepsTypedTextAfterASelection()
        {
            var document = OnePage(out var page);
            var field = new PdfComboBoxField("city") { Editable = true };
            page.Fields.Add(field);
            field.Items.Add(new PdfListItem("Paris", "Paris"));
            // Selecting the item first, then typing a value not in the list, must store the typed
            // text.
            field.SelectedIndex = 0;
            field.Value = "Lyon";
            Assert.Equal("Lyon", Reload(document).Form.Fields["city"].Value);
        }

        [Fact]
        public void TextSetBeforeTheRectangleShowsWhole()
        {
            var document = OnePage(out var page);
            var field = new PdfTextBoxField("name");
            page.Fields.Add(field);
            // The text is set while the widget has no rectangle yet; the appearance must be laid
            // out again once the rectangle is given.
            field.Text = "WWWWWWWW";
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 200, 30);

            Assert.True(DarkPixels(document, 62, 100, 150, 30) > 100);   // the letters past the first W
        }

        [Fact]
        public void RadioGroupMarksTheSelectedButtonAndFlattensIt()
        {
            var document = OnePage(out var page);
            var field = new PdfRadioButtonField("size");
            foreach (var value in new[] { "S", "M", "L" })
                field.Widgets.Add(new PdfRadioButtonWidget { ExportValue = value });
            page.Fields.Add(field);
            // Buttons sit 40 points apart at x 50, 90 and 130, each 20 x 20.
            for (int i = 0; i < 3; i++)
                field.Widgets[i].VisualRectangle = new PdfVisualRectangle(50 + 40 * i, 100, 20, 20);
            field.SelectedIndex = 1;

            // inside each button's ring only the second holds a dot
            Assert.Equal(new[] { 0, 1, 0 }, new[] { 50, 90, 130 }.Select(x => System.Math.Sign(DarkPixels(document, x + 4, 104, 12, 12))));
            var read = Reload(document);
            Assert.Equal(1, Assert.IsType<PdfRadioButtonField>(read.Form.Fields["size"]).SelectedIndex);
            read.Form.FlattenFields();
            var flat = Reload(read);
            Assert.Empty(flat.Form.Fields);
            // After flattening, the middle button's dot is still drawn at 90 + 4 = 94.
            Assert.True(DarkPixels(flat, 94, 104, 12, 12) > 20);
        }

        [Theory]
        [InlineData(PdfPushButtonIconLayout.IconOnly, "Go", 110)]
        [InlineData(PdfPushButtonIconLayout.IconOverlay, "", 110)]
        [InlineData(PdfPushButtonIconLayout.IconOverlay, "Go", 110)]
        [InlineData(PdfPushButtonIconLayout.IconTop, "Go", 106)]      // above the caption
        [InlineData(PdfPushButtonIconLayout.IconBottom, "Go", 115)]   // below it
        public void PushButtonDrawsItsIconOutsideTheText(PdfPushButtonIconLayout layout, string caption, int iconTop)
        {
            var document = OnePage(out var page);
            var button = new PdfPushButtonField("go");
            page.Fields.Add(button);
            var widget = (PdfPushButtonWidget)button.Widgets[0];
            // The widget spans x 50 to 150, so a centred 20-point icon spans 50 + (100 - 20) / 2 =
            // 90 to 110, the box checked below.
            widget.VisualRectangle = new PdfVisualRectangle(50, 100, 100, 40);
            var icon = new PdfFormXObject(20, 20);
            // The band is 20 x 5 points, 100 pixels at 72 dpi; more than 75 dark means it is
            // largely there.
            icon.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(0, 0, 0)), 0, 0, 20, 5);   // a band along its top
            (button.Caption, widget.IconLayout, widget.Icon) = (caption, layout, icon);

            // Alone or overlaid, the icon is centred vertically: 100 + (40 - 20) / 2 = 110.
            Assert.True(DarkPixels(document, 90, iconTop, 20, 5) > 75);   // the band, at the icon's top where the layout puts it
            var read = Reload(document);
            var face = ((PdfPushButtonWidget)read.Form.Fields["go"].Widgets[0]).NormalAppearance;
            var drawn = new StreamReader(((PdfCosStream)face.ContentStreamContainer).DecodedStream).ReadToEnd();
            // Matches a BT with no ET before either a Do or the end of the stream, which would
            // mean an unclosed text object or an icon drawn inside one.
            Assert.DoesNotMatch(@"(?s)BT((?!ET).)*(Do|$)", drawn);   // each text object closed, no icon in one
            ((PdfPushButtonField)read.Form.Fields["go"]).Caption = "Stop";   // the loaded icon is redrawn
            // After the caption change on the loaded field, the band must still be at the same
            // place.
            Assert.True(DarkPixels(read, 90, iconTop, 20, 5) > 75);
        }

        [Theory]
        [InlineData("code39", "ABC123", "ABC123", 1 + 8 * 5 + 1)]         // background, *ABC123* as 8 symbols of 5 bars, text background
        [InlineData("ean13", "590123412345", "5 901234 123457", 1 + 30)]  // background, guards 3 x 2 bars + 12 digits x 2 bars; check digit 7
        public void BarcodesDrawTheirBarsAndText(string kind, string data, string text, int fills)
        {
            var document = OnePage(out var page);
            // Both barcodes are drawn at (50, 50) with default settings.
            page.Graphics.DrawBarcode(kind == "code39" ? new PdfCode39Barcode(data) : new PdfEan13Barcode(data), 50, 50);

            var read = Reload(document).Pages[0];
            var extractor = new PdfContentExtractor(read);
            // Extracted text is split on spaces and line breaks and joined with single spaces, so
            // only the order of the text pieces matters.
            Assert.Equal(text, string.Join(" ", extractor.ExtractText().Split(new[] { ' ', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries)));
            // Each bar, the background and the text background count as one nonzero fill: 42 for
            // Code 39 and 31 for EAN-13.
            Assert.Equal(fills, extractor.ExtractContentStreamOperators().Count(o => o.Type == PdfContentStreamOperatorType.FillNonZero));
        }

        [Fact]
        public void SecurityStoreAndSignatureDictionaryReadBack()
        {
            var document = OnePage(out var page);
            // The store's certificate collection is created by hand before the three-byte item is
            // added.
            var store = new PdfDocumentSecurityStore { Certificates = new PdfDocumentSecurityStoreItemCollection() };
            store.Certificates.Add(new PdfDocumentSecurityStoreItem(new byte[] { 1, 2, 3 }));
            document.DocumentSecurityStore = store;

            var field = new PdfSignatureField("sig");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(300, 300, 150, 50);
            // The signature dictionary is built by hand and set as the widget's /V, with no
            // cryptographic signing; only its text entries are read back.
            var signature = new PdfCosDictionary();
            signature["/Type"] = new PdfCosName("/Sig");
            signature["/Name"] = new PdfCosString("Jane Doe");
            signature["/Reason"] = new PdfCosString("Approval");
            signature["/Location"] = new PdfCosString("Berlin");
            field.Widgets[0].CosDictionary["/V"] = signature;

            var read = Reload(document);
            var data = new MemoryStream();
            // The certificate bytes come back through the item's Data stream and must match byte
            // for byte.
            read.DocumentSecurityStore.Certificates.Single().Data.CopyTo(data);
            Assert.Equal(new byte[] { 1, 2, 3 }, data.ToArray());
            var readSignature = Assert.IsType<PdfSignatureField>(read.Form.Fields["sig"]).Signature;
            Assert.Equal(("Jane Doe", "Approval", "Berlin"), (readSignature.Name, readSignature.Reason, readSignature.Location));
        }
    }
}
