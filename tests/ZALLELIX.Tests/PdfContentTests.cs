/*
 * Exercises the PDF library's content handling on pages it writes itself or on pages assembled as
 * raw PDF text: parsing content streams into operators, text extraction with fragment positions,
 * colour-space transforms, Bates numbers and redaction. Most tests change a document, save it and
 * parse it again, so the assertions see what was written rather than the objects held in memory.
 * Hand-built files place the catalog, page tree, page and content stream as objects 1 to 4, with
 * fonts, patterns or images from object 5 on. Two tests render through pdftoppm and read pixels
 * straight from the raw PPM output.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace ZALLELIX.Tests
{
    /// <summary>
    /// The PDF library's content jobs on a page it wrote and read back: operators, text with positions, gray transform, redaction.
    /// </summary>
    public class PdfContentTests
    {
        /// <summary>
        /// Saves into memory and parses a fresh document from a copy of the bytes, so nothing from
        /// the in-memory object graph carries over.
        /// </summary>
        static PdfFixedDocument Reload(PdfFixedDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            return new PdfFixedDocument(new MemoryStream(stream.ToArray()));
        }

        /// <summary>A red square, blue "Hello World" at (100,100) and black "Secret Line" at (100,200), read back.</summary>
        static PdfFixedDocument ColourPage()
        {
            var document = new PdfFixedDocument();
            var page = document.Pages.Add();
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);
            page.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 50, 300, 100, 50);
            page.Graphics.DrawString("Hello World", font, new PdfBrush(new PdfRgbColor(0, 0, 255)), 100, 100);
            page.Graphics.DrawString("Secret Line", font, new PdfBrush(PdfRgbColor.Black), 100, 200);
            return Reload(document);
        }

        /// <summary>A page whose red text uses the given font dictionary (as object 5), written by hand.</summary>
        static PdfFixedDocument HandWritten(string font, string text)
        {
            // Sets font F1 at 12 points, fills with DeviceRGB red (1 0 0), moves to (10, 50) and
            // shows the given string operand; the caller passes it already in PDF literal or hex
            // form.
            string content = "BT /F1 12 Tf /DeviceRGB cs 1 0 0 sc 10 50 Td " + text + " Tj ET";
            // The page's Resources maps /F1 to object 5, which is the font dictionary passed in as
            // the last array element.
            var objects = new[] { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]/Resources<</Font<</F1 5 0 R>>>>/Contents 4 0 R>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream", font };
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Records each object's offset before appending it; ToList forces this to run in
            // order. The text is ASCII, so character offsets equal byte offsets.
            var offsets = objects.Select((o, i) => { int at = pdf.Length; pdf.Append(i + 1 + " 0 obj" + o + "\nendobj\n"); return at; }).ToList();
            // The xref table has six entries: the free entry for object 0, then objects 1 to 5 as
            // 10-digit offsets.
            pdf.Append("xref\n0 6\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            // startxref is set to the position of the first "xref", which is the table just
            // appended, since no object text contains that word.
            pdf.Append("trailer<</Size 6/Root 1 0 R>>\nstartxref\n" + pdf.ToString().IndexOf("xref") + "\n%%EOF");
            return new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString())));
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time; it serves to find the
        /// font relative to the test sources.
        /// </summary>
        static string Source([CallerFilePath] string file = "") => file;

        /// <summary>A 200 x 100 page with the given content and resources; objects 5 on are the given ones.</summary>
        static byte[] Written(string content, string resources, params string[] more)
        {
            // Objects 1 to 4 match the hand-written layout; the extra objects follow in array
            // order, so more[0] becomes object 5, more[1] object 6, and so on.
            var objects = new[] { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]/Resources" + resources + "/Contents 4 0 R>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream" }.Concat(more).ToArray();
            return PdfReaderTests.Objects(objects);
        }

        /// <summary>A 2 x 1 image XObject with the given entries and hex-coded samples.</summary>
        static string Image(string entries, string hex) =>
            "<</Type/XObject/Subtype/Image/Width 2/Height 1" + entries + "/Filter/ASCIIHexDecode/Length " + (hex.Length + 1) + ">>stream\n" + hex + ">\nendstream";

        static PdfContentStreamOperatorCollection Operators(PdfPage page) => new PdfContentExtractor(page).ExtractContentStreamOperators();

        [Fact]
        public void WrittenPageParsesBackIntoOperators()
        {
            // The page drew the filled rectangle first, then two strings.
            var operators = Operators(ColourPage().Pages[0]).ToList();
            var types = operators.Select(o => o.Type).ToList();

            // The rectangle comes back as a path: a move, three lines, a close and a nonzero fill,
            // checked as the six operators from the first MoveTo.
            int path = types.IndexOf(PdfContentStreamOperatorType.MoveTo);
            Assert.Equal(new[] { PdfContentStreamOperatorType.MoveTo, PdfContentStreamOperatorType.LineTo, PdfContentStreamOperatorType.LineTo,
                PdfContentStreamOperatorType.LineTo, PdfContentStreamOperatorType.CloseSubpath, PdfContentStreamOperatorType.FillNonZero }, types.Skip(path).Take(6));
            var move = (PdfMoveToOperator)operators[path];
            // The path starts at the corner given to DrawRectangle.
            Assert.Equal((50d, 300d), (move.X, move.Y));
            // The first fill colour is the square's red, 255 0 0 scaled to components 1 0 0.
            Assert.Equal(new[] { 1d, 0, 0 }, operators.OfType<PdfSetFillColorOperator>().First().ColorComponents);
            Assert.All(operators.OfType<PdfSetTextFontAndSizeOperator>(), o => Assert.Equal(24, o.FontSize));
            // Each of the two DrawString calls makes its own text object.
            Assert.Equal(2, types.Count(t => t == PdfContentStreamOperatorType.BeginText));
            // Save and restore operators must pair up, or later content would inherit a changed
            // graphics state.
            Assert.Equal(types.Count(t => t == PdfContentStreamOperatorType.SaveGraphicsState), types.Count(t => t == PdfContentStreamOperatorType.RestoreGraphicsState));
        }

        [Fact]
        public void TextComesOutWithPositions()
        {
            var extractor = new PdfContentExtractor(ColourPage().Pages[0]);
            // Lines are compared after removing carriage returns, so the check does not depend on
            // the line break style.
            Assert.Equal("Hello World\nSecret Line", extractor.ExtractText().Replace("\r", "").Trim());

            var hello = extractor.ExtractTextFragments().Single(f => f.Text == "Hello World");
            // Helvetica 24: 124 points wide (5167/1000 em), 17.232 points of ascent above the baseline.
            Assert.Equal(100, hello.FragmentCorners.Min(c => c.X), 1);
            // The right edge is 100 + 124 = 224.
            Assert.Equal(224, hello.FragmentCorners.Max(c => c.X), 1);
            Assert.Equal(100, hello.FragmentCorners.Min(c => c.Y), 1);
            // The top edge is 100 + 17.232 = about 117.2, checked to one decimal place.
            Assert.Equal(117.2, hello.FragmentCorners.Max(c => c.Y), 1);
            Assert.Equal(24, hello.FontSize);
        }

        [Fact]
        public void GrayTransformLeavesOnlyGrayColours()
        {
            var document = ColourPage();
            // The transform rewrites the page's colour operators in place; the reload checks what
            // was saved.
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());
            var page = Reload(document).Pages[0];
            var operators = Operators(page).ToList();

            // Any fill colour-space operator left must name DeviceGray.
            Assert.All(operators.OfType<PdfSetFillColorSpaceOperator>(), o => Assert.Equal("/DeviceGray", o.ColorSpaceID.Value));
            // Luminance weights: red 0.2125, blue 0.0721.
            Assert.Equal(new[] { 0.21, 0.07, 0 }, operators.OfType<PdfSetFillColorOperator>().Select(o => o.ColorComponents.Single()));
            Assert.DoesNotContain(operators, o => o.Type == PdfContentStreamOperatorType.SetRgbFill);
            Assert.Contains("Hello World", new PdfContentExtractor(page).ExtractText());
        }

        [Fact]
        public void PagesWithUnicodeType1AndCjkFontsParseAndTurnGray()
        {
            var document = new PdfFixedDocument();
            // The font file is found from this source file's folder, two levels up and then in the
            // Android project's Assets folder.
            using (var font = File.OpenRead(Path.Combine(Path.GetDirectoryName(Source()), "..", "..", "002_ZALLELIXAndroid", "Assets", "OpenSans-Regular.ttf")))
                document.Pages.Add().Graphics.DrawString("Hi", new PdfUnicodeTrueTypeFont(font, 12, true), new PdfBrush(new PdfRgbColor(255, 0, 0)), 10, 50);
            // Three pages with red text meant to extract as "Hi": an embedded Unicode TrueType
            // font, a non-embedded Type1 Helvetica and a Type0 CJK font with a two-byte encoding.
            var documents = new[] { Reload(document),
                HandWritten("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/FontDescriptor<</Type/FontDescriptor/FontName/Helvetica/Flags 32>>>>", "(Hi)"),
                HandWritten("<</Type/Font/Subtype/Type0/BaseFont/STSong-Light/Encoding/UniGB-UCS2-H/DescendantFonts[<</Type/Font/Subtype/CIDFontType0" +
                    "/BaseFont/STSong-Light/CIDSystemInfo<</Registry(Adobe)/Ordering(GB1)/Supplement 2>>/FontDescriptor<</Type/FontDescriptor" +
                    "/FontName/STSong-Light/Flags 6>>>>]>>", "<00480069>") };
            foreach (var pdf in documents)
            {
                // The text must first parse back as a show-text operator of either form.
                Assert.Contains(Operators(pdf.Pages[0]), o => o.Type == PdfContentStreamOperatorType.ShowText || o.Type == PdfContentStreamOperatorType.ShowText2);
                new PdfPageTransformer(pdf.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());
                var page = Reload(pdf).Pages[0];
                // The single red fill becomes 0.21 gray, whatever the font type.
                Assert.Equal(0.21, Operators(page).OfType<PdfSetFillColorOperator>().Single().ColorComponents.Single());
                Assert.Equal("Hi", new PdfContentExtractor(page).ExtractText().Trim());
            }
        }

        [Fact]
        public void ColourTransformsKeepAPatternFillSetThroughThePatternName()
        {
            // The fill colour space is set to Pattern, pattern P1 is selected by name, then a 100
            // x 50 rectangle is filled.
            string content = "/Pattern cs /P1 scn 0 0 100 50 re f";
            // Object 5 is an axial shading pattern whose colours run in DeviceRGB.
            var objects = new[] { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]/Resources<</Pattern<</P1 5 0 R>>>>/Contents 4 0 R>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream",
                "<</PatternType 2/Shading<</ShadingType 2/ColorSpace/DeviceRGB/Coords[0 0 100 0]/Function<</FunctionType 2/Domain[0 1]/C0[1 0 0]/C1[0 0 1]/N 1>>>>>>" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = objects.Select((o, i) => { int at = pdf.Length; pdf.Append(i + 1 + " 0 obj" + o + "\nendobj\n"); return at; }).ToList();
            pdf.Append("xref\n0 6\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdf.Append("trailer<</Size 6/Root 1 0 R>>\nstartxref\n" + pdf.ToString().IndexOf("xref") + "\n%%EOF");

            foreach (PdfPageTransform transform in new PdfPageTransform[] { new PdfConvertToCmykTransform(), new PdfConvertToGrayTransform(), new PdfConvertToRgbTransform() })
            {
                // Parsed again for each transform, because a transform changes the document it
                // runs on.
                var document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString())));
                new PdfPageTransformer(document.Pages[0]).ApplyTransform(transform);
                var operators = Operators(Reload(document).Pages[0]).ToList();

                Assert.Contains(operators.OfType<PdfSetFillColorSpaceOperator>(), o => o.ColorSpaceID.Value == "/Pattern");
                // The pattern fill must still select /P1 through scn, not a colour converted into
                // the target space.
                Assert.Equal("/P1", operators.OfType<PdfSetFillColorNOperator>().Single().PatternID.Value);
            }
        }

        [Fact]
        public void ColourTransformsKeepAnImagesSoftMaskAndStencilMask()
        {
            // Both colour images point at object 7 as soft mask and object 8 as stencil mask.
            string masks = "/BitsPerComponent 8/SMask 7 0 R/Mask 8 0 R";
            // Im0 is CMYK (2 pixels x 4 bytes = 16 hex digits) and Im1 is RGB (2 x 3 bytes = 12
            // digits); objects 7 and 8 are a gray 8-bit image and a 1-bit image mask.
            byte[] pdf = Written("q 100 0 0 50 0 0 cm /Im0 Do Q q 100 0 0 50 100 0 cm /Im1 Do Q", "<</XObject<</Im0 5 0 R/Im1 6 0 R>>>>",
                Image("/ColorSpace/DeviceCMYK" + masks, "ff000000000000ff"), Image("/ColorSpace/DeviceRGB" + masks, "ff00000000ff"),
                Image("/ColorSpace/DeviceGray/BitsPerComponent 8", "ff80"), Image("/ImageMask true/BitsPerComponent 1", "40"));

            foreach (PdfPageTransform transform in new PdfPageTransform[] { new PdfConvertToCmykTransform(), new PdfConvertToGrayTransform(), new PdfConvertToRgbTransform() })
            {
                var document = new PdfFixedDocument(new MemoryStream(pdf));
                new PdfPageTransformer(document.Pages[0]).ApplyTransform(transform);
                var resources = (PdfCosDictionary)Reload(document).Pages[0].CosDictionary["/Resources"];
                var images = new[] { "/Im0", "/Im1" }.Select(name => (PdfCosStream)((PdfCosDictionary)resources["/XObject"])[name]).ToList();

                // Each transform turns one or both images into its own space; masks stay with them.
                Assert.Single(images.Select(image => image["/ColorSpace"].ToString()).Distinct());
                // The masks must still be streams after conversion, not dropped or turned into
                // names.
                Assert.All(images, image => Assert.IsType<PdfCosStream>(image["/SMask"]));
                Assert.All(images, image => Assert.IsType<PdfCosStream>(image["/Mask"]));
            }
        }

        [Fact]
        public void CmykTransformConvertsImagesOfOtherDepths()
        {
            // Red then blue: an inline image of 4 bits per component, an image XObject of 16.
            byte[] pdf = Written("q 100 0 0 50 0 0 cm BI /W 2 /H 1 /CS /RGB /BPC 4 /F /AHx ID f0000f> EI Q q 100 0 0 50 100 0 cm /Im0 Do Q",
                "<</XObject<</Im0 5 0 R>>>>", Image("/ColorSpace/DeviceRGB/BitsPerComponent 16", "ffff0000000000000000ffff"));
            // The inline image has 2 pixels of three 4-bit samples, 3 bytes or 6 hex digits; the
            // XObject has 2 pixels of three 16-bit samples, 12 bytes or 24 hex digits.
            var document = new PdfFixedDocument(new MemoryStream(pdf));
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToCmykTransform());
            var stream = new MemoryStream();
            document.Save(stream);

            string target = Path.GetTempFileName();
            // Renders at 72 dpi, so the 200 x 100 point page becomes 200 x 100 pixels; -singlefile
            // writes the output to target plus ".ppm".
            PdfWriteTests.Run("pdftoppm", "-r 72 -singlefile", stream.ToArray(), target);
            var ppm = File.ReadAllBytes(target + ".ppm");
            File.Delete(target);
            File.Delete(target + ".ppm");
            // Pixels (x, 75) of the 200 x 100 page, drawn from the image halves at x 0-50, 50-100, 100-150 and 150-200.
            foreach (int x in new[] { 25, 75, 125, 175 })
            {
                // The last 3 x 200 x 100 bytes of the PPM are the RGB pixels; row 75 from the top
                // lies at page y 25, inside both images. For x = 25 the pixel starts 3 x (15000 +
                // 25) = 45075 bytes into that data.
                var rgb = ppm.Skip(ppm.Length - 3 * 200 * 100 + 3 * (200 * 75 + x)).Take(3).ToArray();
                // Each image covers 100 pixels and its left half is red, so x 25 and 125 must be
                // red and x 75 and 175 blue.
                bool red = x % 100 < 50;
                // The bounds are loose so that shifts from the CMYK round trip still pass, while
                // red and blue stay distinct.
                Assert.True(red ? rgb[0] > 200 && rgb[2] < 80 : rgb[2] > 120 && rgb[0] < 80, x + ": " + string.Join(" ", rgb));
            }
        }

        [Fact]
        public void UnderlinedTextDrawnWithAPenOnlyGetsItsLine()
        {
            var document = new PdfFixedDocument();
            var graphics = document.Pages.Add().Graphics;
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24) { Underline = true };
            // A red 1-point pen and no brush, so the letters are outlined, not filled.
            var outline = new PdfStringAppearanceOptions(font, new PdfPen(new PdfRgbColor(255, 0, 0), 1), null);
            graphics.DrawString("Open", outline, new PdfStringLayoutOptions() { X = 100, Y = 100 });
            graphics.DrawString("Boxed", outline, new PdfStringLayoutOptions() { X = 100, Y = 200, Width = 300, Height = 50 });

            var page = Reload(document).Pages[0];
            // Two line operators, one underline per string, whether the string is laid out at a
            // point or in a box.
            Assert.Equal(2, Operators(page).Count(o => o.Type == PdfContentStreamOperatorType.LineTo));
            Assert.Equal("Open\nBoxed", new PdfContentExtractor(page).ExtractText().Replace("\r", "").Trim());
        }

        [Fact]
        public void BatesNumberComesOffAPageWithReadContent()
        {
            var document = ColourPage();
            // Writes the number with prefix "DOC" at (20, 20) on each page; the first page gets
            // DOC000001.
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider { Prefix = "DOC" }, new PdfBatesNumberAppearance { Location = new PdfPoint(20, 20) });
            Assert.Equal("DOC000001", PdfBatesNumber.ReadBatesNumber(document.Pages[0]));

            // Removal must take out only the number; the page's own text stays.
            PdfBatesNumber.RemoveBatesNumber(document.Pages[0]);
            string text = new PdfContentExtractor(Reload(document).Pages[0]).ExtractText();
            Assert.Contains("Hello World", text);
            Assert.DoesNotContain("DOC000001", text);
        }

        [Fact]
        public void RedactedTextIsGone()
        {
            var document = ColourPage();
            // "Added Note" at (250, 190) lies inside the redaction box spanning x 90 to 390 and y
            // 170 to 210, as does "Secret Line" at (100, 200). "Hello World" at y 100 lies
            // outside.
            document.Pages[0].Graphics.DrawString("Added Note", new PdfStandardFont(PdfStandardFontFace.Helvetica, 10), new PdfBrush(PdfRgbColor.Black), 250, 190);
            var redactor = new PdfContentRedactor(document.Pages[0]);
            // The redaction calls run in order: begin, mark areas, apply.
            redactor.BeginRedaction();
            redactor.RedactArea(new PdfVisualRectangle(90, 170, 300, 40));
            redactor.ApplyRedaction();

            string text = new PdfContentExtractor(Reload(document).Pages[0]).ExtractText();
            Assert.Contains("Hello World", text);
            Assert.DoesNotContain("Secret", text);
            Assert.DoesNotContain("Added", text);
        }
    }
}
