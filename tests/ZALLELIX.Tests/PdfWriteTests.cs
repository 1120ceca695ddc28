/*
 * Tests the library's write side by saving fixed documents, flow documents, images, barcodes and
 * form fields to memory, then checking the bytes with the external qpdf and poppler tools or
 * decoding their output with SkiaSharp. Run is the shared bridge: it puts the PDF in a temp file,
 * runs one tool, fails the test on a nonzero exit and returns what the tool printed. CheckedText
 * pairs a qpdf check with pdftotext. Font, Image and Png build inputs where exact bytes matter,
 * while Modules and LastImage turn rendered or extracted output back into numbers to compare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BitMiracle.LibTiff.Classic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;
using SkiaSharp;
using Xunit;

namespace ZALLELIX.Tests
{
    /// <summary>
    /// The PDF library's write path: fixed and flow documents saved to a stream, checked with qpdf and poppler.
    /// </summary>
    public class PdfWriteTests
    {
        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so fonts are found
        /// relative to the source tree, two folders up, whatever the working directory.
        /// </summary>
        static Stream Font(string name, [CallerFilePath] string file = "") =>
            File.OpenRead(Path.Combine(Path.GetDirectoryName(file), "..", "..", "002_ZALLELIXAndroid", "Assets", name + ".ttf"));

        static MemoryStream Image(SKEncodedImageFormat format)
        {
            // A 40 x 20 image in one colour, opaque so the PNG carries no alpha, which lets the
            // first test expect exactly two images.
            using (var bitmap = new SKBitmap(new SKImageInfo(40, 20, SKColorType.Rgba8888, SKAlphaType.Opaque)))
            {
                bitmap.Erase(SKColors.SteelBlue);
                using (var data = bitmap.Encode(format, 90))
                    return new MemoryStream(data.ToArray());
            }
        }

        /// <summary>Runs a qpdf or poppler tool on the file and returns what it prints; it has to succeed.</summary>
        internal static string Run(string tool, string options, byte[] pdf, string target = null)
        {
            // The tools read a path, so the PDF goes to a temp file; it is deleted before the exit
            // code is checked, so a failing assertion leaves no file behind.
            string source = Path.GetTempFileName();
            File.WriteAllBytes(source, pdf);
            // Arguments are options, input, then target; with no target pdftotext gets "-" and
            // writes to standard output, which Run returns, while other tools get nothing after
            // the input.
            using (var process = Process.Start(new ProcessStartInfo(tool, $"{options} {source} {target ?? (tool == "pdftotext" ? "-" : "")}") { RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = process.StandardOutput.ReadToEnd(), error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                File.Delete(source);
                // Output and errors together form the failure message, so a failed check shows the
                // tool's own complaint.
                Assert.True(process.ExitCode == 0, output + error);
                return output;
            }
        }

        /// <summary>
        /// Pages holds pdftotext options such as "-f 1 -l 1"; an empty string extracts every page.
        /// </summary>
        static string CheckedText(byte[] pdf, string pages = "")
        {
            Run("qpdf", "--check", pdf);
            return Run("pdftotext", pages, pdf);
        }

        [Fact]
        public void FixedDocumentHoldsTextFontsImagesAndShapes()
        {
            var document = new PdfFixedDocument();
            var graphics = document.Pages.Add().Graphics;
            var black = new PdfBrush(PdfRgbColor.Black);
            graphics.DrawString("Standard Helvetica text", new PdfStandardFont(PdfStandardFontFace.Helvetica, 14), black, 50, 50);
            using (var font = Font("OpenSans-Regular"))
                graphics.DrawString("Open Sans TrueType Grüße", new PdfAnsiTrueTypeFont(font, 12, true), black, 50, 80);
            graphics.DrawImage(new PdfJpegImage(Image(SKEncodedImageFormat.Jpeg)), 50, 120, 80, 40);
            graphics.DrawImage(new PdfPngImage(Image(SKEncodedImageFormat.Png)), 150, 120, 80, 40);
            graphics.DrawLine(new PdfPen(PdfRgbColor.Blue, 2), 50, 200, 300, 200);
            graphics.DrawRectangle(new PdfPen(PdfRgbColor.Red, 1), new PdfBrush(PdfRgbColor.LightGray), 50, 220, 200, 60);
            var stream = new MemoryStream();
            document.Save(stream);

            var text = CheckedText(stream.ToArray());
            Assert.Contains("Standard Helvetica text", text);
            Assert.Contains("Open Sans TrueType Grüße", text);
            // pdffonts must list OpenSans, so the TrueType font is present in the file under that
            // name.
            Assert.Contains("OpenSans", Run("pdffonts", "", stream.ToArray()));
            var images = Run("pdfimages", "-list", stream.ToArray());
            // The JPEG must stay DCT-encoded, which pdfimages lists as " jpeg ".
            Assert.Contains(" jpeg ", images);
            // pdfimages lists masks under other types, so lines of type " image " count only the
            // pictures: one per draw.
            Assert.Equal(2, images.Split('\n').Count(l => l.Contains(" image ")));
        }

        [Fact]
        public void FlowDocumentTableWithHeaderAndFooterSpansTwoPages()
        {
            var defaults = new PdfFlowDocumentDefaults();
            // A4 in points.
            defaults.PageDefaults.Width = 595;
            defaults.PageDefaults.Height = 842;
            var document = new PdfFlowDocument(defaults);
            PdfFont font;
            using (var stream = Font("OpenSans-Regular"))
                font = new PdfAnsiTrueTypeFont(stream, 9, true);

            var paragraph = new PdfFormattedParagraph();
            paragraph.Blocks.Add(new PdfFormattedTextBlock("Article list header", font));
            var headerText = new PdfFormattedContent();
            headerText.Paragraphs.Add(paragraph);
            var header = new PdfFlowDocumentHeader() { TopMargin = 30 };
            header.Content.Add(new PdfFlowTextContent(headerText));
            document.HeadersFooters.MainHeader = header;
            var footerTable = new PdfFlowTableContent(1);
            footerTable.Rows.Add().Cells.Add(new PdfFlowTableStringCell("Article list footer") { Font = font });
            var footer = new PdfFlowDocumentFooter() { BottomMargin = 30 };
            footer.Content.Add(footerTable);
            document.HeadersFooters.MainFooter = footer;

            // Two fixed columns of 80 and 300 points; 45 rows of at least 20 points need 900 or
            // more, more than one 842-point page, hence exactly two pages.
            var table = new PdfFlowTableContent(new[] { new PdfFlowTableColumn(80, false), new PdfFlowTableColumn(300, false) });
            // The header row must repeat, which the checks below test by finding "Number" on both
            // pages.
            var headerRow = table.HeaderRows.Add();
            headerRow.Cells.Add(new PdfFlowTableStringCell("Number") { Font = font });
            headerRow.Cells.Add(new PdfFlowTableStringCell("Article") { Font = font });
            for (int i = 1; i <= 45; i++)
            {
                var row = table.Rows.Add();
                row.MinHeight = 20;
                row.Cells.Add(new PdfFlowTableStringCell("No " + i) { Font = font });
                row.Cells.Add(new PdfFlowTableStringCell("Article " + i) { Font = font });
            }
            document.AddContent(table);
            var output = new MemoryStream();
            document.Save(output, true);

            var pdf = output.ToArray();
            // Each page is extracted alone with -f and -l, so header, footer and row checks apply
            // per page.
            var pages = new[] { CheckedText(pdf, "-f 1 -l 1"), CheckedText(pdf, "-f 2 -l 2") };
            Assert.Matches(@"Pages:\s+2\s", Run("pdfinfo", "", pdf));
            Assert.All(pages, page => Assert.Contains("Article list header", page));
            Assert.All(pages, page => Assert.Contains("Article list footer", page));
            Assert.All(pages, page => Assert.Contains("Number", page));
            // The newline stops "Article 1" from matching "Article 10" to "Article 19".
            Assert.Contains("Article 1\n", pages[0]);
            Assert.Contains("Article 45\n", pages[1]);
        }

        [Fact]
        public void FlowDocumentStartsItsFirstPageExplicitly()
        {
            var document = new PdfFlowDocument();
            // Starting a page before any content must not leave an empty page ahead of it: the
            // file must hold a single page.
            document.StartNewPage();
            var paragraph = new PdfFormattedParagraph();
            paragraph.Blocks.Add(new PdfFormattedTextBlock("First section", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));
            var text = new PdfFormattedContent();
            text.Paragraphs.Add(paragraph);
            document.AddContent(new PdfFlowTextContent(text));
            var output = new MemoryStream();
            document.Save(output);

            var pdf = output.ToArray();
            Assert.Matches(@"Pages:\s+1\s", Run("pdfinfo", "", pdf));
            Assert.Contains("First section", CheckedText(pdf));
        }

        [Fact]
        public void Group4TiffOfSeveralStripsKeepsItsPixels()
        {
            const int width = 300, height = 70;
            // Black inside a circle of radius 30 (30² = 900) centred at (150, 35), plus stripes
            // where x % 97 < y % 5 and the whole row 64, so strips get varied runs.
            Func<int, int, bool> black = (x, y) => (x - 150) * (x - 150) + (y - 35) * (y - 35) < 900 || x % 97 < y % 5 || y == 64;
            var photometrics = new[] { Photometric.MINISWHITE, Photometric.MINISBLACK };
            var document = new PdfFixedDocument();
            var graphics = document.Pages.Add().Graphics;
            foreach (var photometric in photometrics)
            {
                var tiffData = new MemoryStream();
                using (var tiff = Tiff.ClientOpen("strips", "w", tiffData, new TiffStream()))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, width);
                    tiff.SetField(TiffTag.IMAGELENGTH, height);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, photometric);
                    tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                    // 16 rows a strip splits the 70 rows into five strips, the last holding 6.
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 16);
                    for (int y = 0; y < height; y++)
                    {
                        // One bit a pixel, rounded up to whole bytes: 300 pixels take 38 bytes.
                        var row = new byte[(width + 7) / 8];
                        // Under MinIsWhite a set bit is black and under MinIsBlack it is white, so
                        // a bit is set when black(x, y) agrees with MinIsWhite; bits fill each
                        // byte from its high end.
                        for (int x = 0; x < width; x++)
                            if (black(x, y) == (photometric == Photometric.MINISWHITE))
                                row[x / 8] |= (byte)(0x80 >> x % 8);
                        tiff.WriteScanline(row, y);
                    }
                }
                // The photometric's numeric value, 0 or 1, places the images 100 points apart.
                graphics.DrawImage(new PdfXLTiffImage(new MemoryStream(tiffData.ToArray())), 50, 50 + 100 * (int)photometric, width, height);
            }
            var pdf = new MemoryStream();
            document.Save(pdf);

            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // pdfimages numbers extracted images from 000 in page order, so files -000 and -001
            // match photometric values 0 and 1 in the draw order above.
            Run("pdfimages", "-png", pdf.ToArray(), root);
            foreach (var photometric in photometrics)
                using (var image = SKBitmap.Decode($"{root}-00{(int)photometric}.png"))
                {
                    File.Delete($"{root}-00{(int)photometric}.png");
                    Assert.Equal((width, height), (image.Width, image.Height));
                    // Every pixel must be dark, red below 128, exactly where the predicate says,
                    // whichever photometric stored it.
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                            Assert.True(black(x, y) == image.GetPixel(x, y).Red < 128, $"{photometric} pixel {x},{y}");
                }
        }

        [Fact]
        public void RgbTiffWithAlphaListsItsTagsInAscendingOrder()
        {
            var pixels = new PdfBlockStream();
            // Two pixels of four 8-bit samples, RGB plus alpha, make 8 bytes.
            pixels.Write(new byte[8], 0, 8);
            var tiff = new MemoryStream();
            new TiffEncoder(2, 1, pixels) { BitsPerComponent = 8, PhotometricInterpretation = 2, IncludeAlphaChannel = true }.Encode(tiff);

            var bytes = tiff.ToArray();
            // Reads the first IFD as sitting at offset 8 of a little-endian file: its entry count
            // at byte 8, then 12-byte entries, each starting with its tag, from byte 10.
            var tags = Enumerable.Range(0, BitConverter.ToInt16(bytes, 8)).Select(i => BitConverter.ToUInt16(bytes, 10 + 12 * i)).ToList();
            // Tag 0x152 (338) is ExtraSamples, which describes the alpha channel; TIFF requires
            // entries sorted by tag, which the next line checks.
            Assert.Contains((ushort)0x152, tags);
            Assert.Equal(tags.OrderBy(t => t), tags);
        }

        /// <summary>Draws the barcode at one point a module and reads the widths of its bars and spaces, in modules, off a rendered row.</summary>
        static int[] Modules(Pdf1DBarcode barcode)
        {
            // One point a module; rendering at 288 dpi makes that 288 / 72 = 4 pixels.
            barcode.XDimension = 1;
            var document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(barcode, 10, 10);
            var pdf = new MemoryStream();
            document.Save(pdf);
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A crop 2400 by 120 pixels from the top left, without antialiasing, so each pixel is
            // plainly dark or light.
            Run("pdftoppm", "-r 288 -aa no -aaVector no -gray -png -singlefile -x 0 -y 0 -W 2400 -H 120", pdf.ToArray(), root);
            using (var image = SKBitmap.Decode(root + ".png"))
            {
                File.Delete(root + ".png");
                // Row 80 is 20 points down, 10 below where the barcode starts.
                var dark = Enumerable.Range(0, image.Width).Select(x => image.GetPixel(x, 80).Red < 128).ToList();
                var runs = new List<int>();
                // Runs span the first dark pixel to the last and alternate bar and space, starting
                // with a bar; each pixel extends the current run or starts the next.
                for (int x = dark.IndexOf(true); x <= dark.LastIndexOf(true); x++)
                    if (runs.Count > 0 && dark[x] == dark[x - 1]) runs[runs.Count - 1]++; else runs.Add(1);
                // Pixels become modules: a run of 8 pixels gives 2, and one of 9 still rounds to
                // 2.
                return runs.Select(r => (int)Math.Round(r / 4.0)).ToArray();
            }
        }

        [Fact]
        public void BarcodesDrawTheirSymbologyPatterns()
        {
            // Codabar "123" ends with the stop character B: narrow bar, wide space, narrow bar, wide space, narrow bar, narrow space, wide bar.
            Assert.Equal(new[] { 1, 2, 1, 2, 1, 1, 2 }, Modules(new PdfCodabarBarcode("123")).TakeLast(7).ToArray());
            // Code 93: the start character, then the digit 4 as 1-2-1-1-1-3 (nine modules).
            Assert.Equal(new[] { 1, 1, 1, 1, 4, 1, 1, 2, 1, 1, 1, 3 }, Modules(new PdfCode93Barcode("4")).Take(12).ToArray());
            // Code 32 always holds six base-32 symbols between its start and stop: 8 characters of 5 bars.
            Assert.Equal(40, (Modules(new PdfCode32Barcode("12345678")).Length + 1) / 2);
            // MSI "6" has the mod 11 check 10, written as the digits 1 and 0: start bar, 3 digits of 4 bars, 2 stop bars.
            Assert.Equal(15, (Modules(new PdfMsiPlesseyBarcode("6")).Length + 1) / 2);
            // Code 128 "A": start A, A, the check symbol (103 + 33) % 103 = 33, which is A again, and the stop.
            Assert.Equal(new[] { 2, 1, 1, 4, 1, 2, 1, 1, 1, 3, 2, 3, 1, 1, 1, 3, 2, 3, 2, 3, 3, 1, 1, 1, 2 }, Modules(new PdfCode128Barcode("A")));
            // Code 128 "AB": start B, A (33), B (34), the check symbol (104 + 33 + 2 * 34) % 103 = 102, and the stop.
            Assert.Equal(new[] { 2, 1, 1, 2, 1, 4, 1, 1, 1, 3, 2, 3, 1, 3, 1, 1, 2, 3, 4, 1, 1, 1, 3, 1, 2, 3, 3, 1, 1, 1, 2 }, Modules(new PdfCode128Barcode("AB")));
            // 300 times "A" is encoded too (start B and the first A shown), though a key value repeats past its 256 keys.
            var repeated = System.Threading.Tasks.Task.Run(() => Modules(new PdfCode128Barcode(new string('A', 300))).Take(12).ToArray());
            // Runs on a worker task so an encoding of the long input that does not finish fails
            // after 20 seconds instead of holding up the test run.
            Assert.True(repeated.Wait(20000));
            Assert.Equal(new[] { 2, 1, 1, 2, 1, 4, 1, 1, 1, 3, 2, 3 }, repeated.Result);
            // A 21-digit USPS PIC that does not start with 91 is drawn as well.
            Assert.NotEmpty(Modules(new PdfUspsPicBarcode("920550000000000000001")));
        }

        [Fact]
        public void MemoryStreamKeepsBytesWrittenPastItsSize()
        {
            // A stream of four bytes takes six more from position 2, then a seventh byte after them.
            var stream = new PdfMemoryStream(4) { Position = 2 };
            // Position 2 in a 4-byte stream leaves room for 2 of the 6 bytes; the rest go past the
            // initial size.
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
            stream.WriteByte(7);
            // Buffer must hold exactly the 9 bytes reached, the two never-written leading bytes
            // being zero.
            Assert.Equal(new byte[] { 0, 0, 1, 2, 3, 4, 5, 6, 7 }, stream.Buffer);
        }

        [Fact]
        public void StoredEncodingDecodesTheFontThatNamesIt()
        {
            // A font whose /Encoding is /Custom, and a stored encoding of that name (ended by a plain '\n') mapping code 0x41 to 'B'.
            var objects = new[] { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]/Contents[4 0 R]/Resources<</Font<</F1 5 0 R>>>>>>",
                "<</Length 31>>stream\nBT /F1 12 Tf 10 10 Td (A) Tj ET\nendstream", "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/Custom>>" };
            // /Length 31 is the exact length of "BT /F1 12 Tf 10 10 Td (A) Tj ET".
            var document = new PdfFixedDocument(new MemoryStream(PdfReaderTests.Objects(objects)));
            var extractor = new Mivoza.Pdf.Content.PdfContentExtractor(document.Pages[0]);
            // The encoding is added to the extractor before extraction, so the font's /Custom name
            // can resolve to it.
            extractor.Encodings.Add(Mivoza.Pdf.Core.Encodings.PdfEncoding.CreateEncoding(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("/Custom\n\0A\0B"))));
            // "B" rather than "A" shows code 0x41 went through the stored encoding instead of a
            // standard one.
            Assert.Equal("B", extractor.ExtractText().Trim());
        }

        [Fact]
        public void SvgGradientsReferencingOneTemplateKeepTheirOwnGeometry()
        {
            // Two 50-point squares: the left one's gradient runs right to left, the right one's keeps the default left to right; both take the stops of "t".
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='50'><defs>" +
                "<linearGradient id='t'><stop offset='0' stop-color='red'/><stop offset='1' stop-color='blue'/></linearGradient>" +
                "<linearGradient id='a' x1='1' x2='0' xlink:href='#t'/><linearGradient id='b' xlink:href='#t'/></defs>" +
                "<rect x='0' y='0' width='50' height='50' fill='url(#a)'/><rect x='50' y='0' width='50' height='50' fill='url(#b)'/></svg>";
            var drawing = new Mivoza.Pdf.Graphics.Svg.PdfSvgDrawing(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(svg)));
            drawing.RenderSvgDrawing();
            var document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormXObject(drawing, 0, 0, drawing.Width, drawing.Height);
            var pdf = new MemoryStream();
            document.Save(pdf);

            string qdf = Path.GetTempFileName();
            // QDF mode with object streams disabled leaves the shading dictionaries readable as
            // plain text.
            Run("qpdf", "--qdf --object-streams=disable", pdf.ToArray(), qdf);
            // Collapsing white space to single spaces makes the checks independent of how qpdf
            // lays out arrays.
            string content = string.Join(" ", File.ReadAllText(qdf).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            File.Delete(qdf);
            // The left square's gradient starts at x 50 and ends at 0, the right one's runs from
            // 50 to 100, so neither took the other's geometry.
            Assert.Contains("/Coords [ 50 0 0 50 ]", content);
            Assert.Contains("/Coords [ 50 0 100 50 ]", content);
        }

        [Fact]
        public void LoadedAttachmentKeepsItsStoredDates()
        {
            var document = new PdfFixedDocument();
            document.Pages.Add();
            var attachment = new PdfDocumentFileAttachment(new byte[] { 1, 2, 3 }) { FileName = "a.txt" };
            // Both dates carry nonzero seconds, so a lost time part would fail the checks.
            attachment.CreationDate = new DateTime(2020, 1, 2, 3, 4, 5);
            attachment.ModifyDate = new DateTime(2021, 6, 7, 8, 9, 10);
            document.FileAttachments.Add(attachment);

            var stream = new MemoryStream();
            document.Save(stream);
            // Reopened from the saved bytes, so the dates are read from the file, not the live
            // object.
            document = new PdfFixedDocument(new MemoryStream(stream.ToArray()));

            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), document.FileAttachments.Single().CreationDate);
            Assert.Equal(new DateTime(2021, 6, 7, 8, 9, 10), document.FileAttachments.Single().ModifyDate);
        }

        [Fact]
        public void SplitFormattedContentKeepsItsWordsAndHeights()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            var bold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            var paragraph = new PdfFormattedParagraph();
            paragraph.Blocks.Add(new PdfFormattedTextBlock("First line words ", font));
            // "Sec" in bold and "ond line" in regular form one word across two blocks.
            paragraph.Blocks.Add(new PdfFormattedTextBlock("Sec", bold));
            paragraph.Blocks.Add(new PdfFormattedTextBlock("ond line", font));
            var content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);

            // A box 80 wide and 15 high holds only one line of 10-point text.
            var fitting = content.SplitByBox(80, 15, true);
            Assert.Single(fitting.ParagraphHeights);
            // The remaining paragraph starts with the whole word "Second", so the word split over
            // two blocks moved as one, trailing space kept.
            Assert.Equal("Second line ", content.Paragraphs[0].ToString());
        }

        [Fact]
        public void KoreanTextFieldBreaksItsLinesAtSpaces()
        {
            // A multiline field, 54 points wide (50 for text), in the predefined Korean font at 12 points: 12 a syllable, 6 a space.
            string font = "<</Type/Font/Subtype/Type0/BaseFont/HYGoThic-Medium/Encoding/UniKS-UCS2-H/DescendantFonts[<</Type/Font/Subtype/CIDFontType0" +
                "/BaseFont/HYGoThic-Medium/CIDSystemInfo<</Registry(Adobe)/Ordering(Korea1)/Supplement 1>>/FontDescriptor<</Type/FontDescriptor/FontName/HYGoThic-Medium/Flags 6>>>>]>>";
            // /Ff 4096 is bit 13, multiline; /Rect from x 10 to 64 gives the 54-point width.
            var objects = new[] { "<</Type/Catalog/Pages 2 0 R/AcroForm<</Fields[4 0 R]>>>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]/Annots[4 0 R]>>",
                "<</Type/Annot/Subtype/Widget/FT/Tx/T(name)/Ff 4096/Rect[10 10 64 110]/P 3 0 R/DA(/F1 12 Tf 0 g)/DR<</Font<</F1 5 0 R>>>>>>", font };
            var document = new PdfFixedDocument(new MemoryStream(PdfReaderTests.Objects(objects)));
            ((PdfTextBoxField)document.Form.Fields["name"]).Text = "가나 다라 마바";
            var pdf = new MemoryStream();
            document.Save(pdf);

            string qdf = Path.GetTempFileName();
            Run("qpdf", "--qdf --object-streams=disable", pdf.ToArray(), qdf);
            string content = File.ReadAllText(qdf);
            File.Delete(qdf);
            // "가나 다" would fit, but the line breaks after the last space: 가나 / 다라 / 마바.
            Assert.Contains("<AC00B0980020> Tj", content);
            // "가나 다" is 12 + 12 + 6 + 12 = 42 points, under 50, and "가나 다라" is 54; the hex strings
            // are each line's UCS-2 codes, a trailing space (0020) ending the first two.
            Assert.Contains("<B2E4B77C0020> Tj", content);
            Assert.Contains("<B9C8BC14> Tj", content);
        }

        /// <summary>A PNG written by hand: the header, the extra chunks and the filtered rows, zlib-packed.</summary>
        static MemoryStream Png(int width, int height, int depth, int colorType, bool interlaced, byte[] rows, params (string type, byte[] data)[] chunks)
        {
            var png = new MemoryStream();
            // The fixed eight-byte PNG signature.
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // PNG stores integers big-endian.
            void Int(uint value) => png.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
            void Chunk(string type, byte[] data)
            {
                var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                // Bitwise CRC-32 over chunk type and data with the reflected polynomial
                // 0xEDB88320, starting from all ones and inverted at the end, as PNG requires.
                uint crc = 0xFFFFFFFF;
                foreach (byte b in body)
                    for (int k = 0, c = b; k < 8; k++, c >>= 1)
                        crc = (crc >> 1) ^ (((crc ^ (uint)c) & 1) != 0 ? 0xEDB88320 : 0);
                // Length counts the data only; the type comes before the data and the CRC after
                // it.
                Int((uint)data.Length);
                png.Write(body);
                Int(~crc);
            }
            // Width and height are 4-byte fields with only the low byte set, so up to 255 pixels a
            // side; then depth, colour type, compression 0, filter 0 and the interlace flag.
            Chunk("IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, (byte)depth, (byte)colorType, 0, 0, (byte)(interlaced ? 1 : 0) });
            foreach (var chunk in chunks)
                Chunk(chunk.type, chunk.data);
            // Rows must already carry their filter bytes; they are packed into one IDAT chunk.
            var packed = new MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true))
                zlib.Write(rows);
            Chunk("IDAT", packed.ToArray());
            Chunk("IEND", new byte[0]);
            // Rewound so the image reader starts at the signature.
            png.Position = 0;
            return png;
        }

        /// <summary>The last image pdfimages takes out of a page showing the PNG: its soft mask if it has one.</summary>
        static SKBitmap LastImage(MemoryStream png)
        {
            var document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawImage(new PdfPngImage(png), 50, 50, 80, 40);
            var pdf = new MemoryStream();
            document.Save(pdf);
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // pdfimages writes root-000.png, root-001.png and so on, a mask right after its image,
            // so the last sorted name is the mask when one exists.
            Run("pdfimages", "-png", pdf.ToArray(), root);
            var files = Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(root) + "-*.png").OrderBy(f => f).ToList();
            var image = SKBitmap.Decode(files.Last());
            files.ForEach(File.Delete);
            return image;
        }

        [Fact]
        public void PngTransparencyAndInterlacingKeepTheirValues()
        {
            // 2-bit palette indices 0 1 2 3 3 2 1 0 / 3 3 3 3 0 0 0 0, each index with its own tRNS alpha.
            byte[] alpha = { 0, 85, 170, 255 };
            // Each 8-pixel row is 2 bytes after filter byte 0: 0x1B is 00 01 10 11, indices 0 1 2
            // 3; 0xE4 gives 3 2 1 0; 0xFF and 0x00 give the second row.
            var mask = LastImage(Png(8, 2, 2, 3, false, new byte[] { 0, 0x1B, 0xE4, 0, 0xFF, 0x00 },
                ("PLTE", new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255, 9, 9, 9 }), ("tRNS", alpha)));
            int[][] indices = { new[] { 0, 1, 2, 3, 3, 2, 1, 0 }, new[] { 3, 3, 3, 3, 0, 0, 0, 0 } };
            // The mask's red channel must equal the tRNS alpha of each pixel's palette index.
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 8; x++)
                    Assert.Equal(alpha[indices[y][x]], mask.GetPixel(x, y).Red);

            // 16-bit RGBA: the mask takes the high byte of each alpha sample.
            mask = LastImage(Png(2, 1, 16, 6, false, new byte[] { 0, 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0x80, 0xFF, 1, 2, 3, 4, 5, 6, 0x40, 0x00 }));
            Assert.Equal(new[] { 0x80, 0x40 }, new[] { mask.GetPixel(0, 0).Red, mask.GetPixel(1, 0).Red }.Select(r => (int)r));

            // Adam7 interlaced 8-bit gray, 3 x 3: the passes starting at x 4 or y 4 hold no rows.
            Func<int, int, byte> gray = (x, y) => (byte)(30 + 20 * (y * 3 + x));
            var rows = new MemoryStream();
            // Each Adam7 pass as start x, start y, step x and step y; every reduced row gets
            // filter byte 0, and passes starting past the image write nothing.
            foreach (var (x0, y0, dx, dy) in new[] { (0, 0, 8, 8), (4, 0, 8, 8), (0, 4, 4, 8), (2, 0, 4, 4), (0, 2, 2, 4), (1, 0, 2, 2), (0, 1, 1, 2) })
                for (int y = y0; y < 3 && x0 < 3; y += dy)
                {
                    rows.WriteByte(0);
                    for (int x = x0; x < 3; x += dx)
                        rows.WriteByte(gray(x, y));
                }
            // Gray without alpha has no mask, so the last extracted image is the picture itself.
            var image = LastImage(Png(3, 3, 8, 0, true, rows.ToArray()));
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(gray(x, y), image.GetPixel(x, y).Red);
        }

        [Fact]
        public void WritePathRefusesWrongInput()
        {
            // Sixteen bytes that form no font, PNG or JPEG.
            var junk = new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            Assert.Throws<ArgumentException>(() => new PdfAnsiTrueTypeFont(junk, 10, true));
            // Each constructor reads from the stream, so it is rewound before the next one.
            junk.Position = 0;
            Assert.Throws<ArgumentException>(() => new PdfUnicodeTrueTypeFont(junk, 10, true));
            junk.Position = 0;
            Assert.Throws<PngDecodeException>(() => new PdfPngImage(junk));
            junk.Position = 0;
            Assert.ThrowsAny<Exception>(() => new PdfJpegImage(junk));
            var document = new PdfFixedDocument();
            var graphics = document.Pages.Add().Graphics;
            Assert.Throws<ArgumentNullException>(() => graphics.DrawString(null, new PdfStandardFont(PdfStandardFontFace.Helvetica, 10), new PdfBrush(PdfRgbColor.Black), 10, 10));
            // A MemoryStream over an array with writable false cannot be written, and Save refuses
            // it with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => document.Save(new MemoryStream(new byte[16], false)));
        }
    }
}
