/*
 * Tests that PDFs written by the library, rewritten by the external qpdf tool or assembled byte by
 * byte here read back to the same page text. They also check that appending, page replacement,
 * encryption, portfolios, optional content and partial loading keep their data through a save and
 * reload. Write produces input files, Texts reads them back as trimmed text per page, and Qpdf
 * both rewrites and validates files through PdfWriteTests.Run. Objects and Handmade build raw
 * files with their own cross-reference tables, and the Lzw and PngPredicted encoders fill them so
 * the reader's stream filters get data the library did not write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Portfolios;
using SkiaSharp;
using Xunit;

namespace ZALLELIX.Tests
{
    /// <summary>
    /// The PDF library's reader: files it wrote and files qpdf wrote, appending, encryption, stream filters.
    /// </summary>
    public class PdfReaderTests
    {
        /// <summary>
        /// Builds a fresh document with one page per text, each drawn in 14-point Helvetica at (50,
        /// 100), and returns the saved bytes; most tests start from this output.
        /// </summary>
        static byte[] Write(params string[] texts)
        {
            var document = new PdfFixedDocument();
            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
            foreach (var text in texts)
                document.Pages.Add().Graphics.DrawString(text, font, new PdfBrush(PdfRgbColor.Black), 50, 100);
            var stream = new MemoryStream();
            document.Save(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// A null password opens the file without one; each page's text is trimmed so results
        /// compare directly to the strings given to Write.
        /// </summary>
        static string[] Texts(byte[] pdf, string password = null)
        {
            var document = new PdfFixedDocument(new MemoryStream(pdf), password);
            return document.Pages.Cast<PdfPage>().Select(p => new PdfContentExtractor(p).ExtractText().Trim()).ToArray();
        }

        /// <summary>Runs qpdf on the file; with --check it only has to pass, else the file it writes is returned.</summary>
        static byte[] Qpdf(byte[] pdf, string options)
        {
            // An empty target makes Run add no output path, so qpdf only checks; otherwise a
            // random temp file receives qpdf's output.
            string target = options.Contains("--check") ? "" : Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            PdfWriteTests.Run("qpdf", options, pdf, target);
            if (target == "")
                return null;
            var result = File.ReadAllBytes(target);
            File.Delete(target);
            return result;
        }

        [Fact]
        public void ReadsFilesOfTheLibraryAndOfQpdf()
        {
            var own = Write("Hello one", "Hello two");
            // Generating object streams moves objects into compressed /ObjStm streams, so reading
            // this copy takes a different path from reading the library's own plain layout.
            var other = Qpdf(own, "--object-streams=generate");

            // Confirms the rewrite really produced object streams; otherwise both reads below
            // would exercise the same path.
            Assert.Contains("/ObjStm", Encoding.Latin1.GetString(other));
            Assert.Equal(new[] { "Hello one", "Hello two" }, Texts(own));
            Assert.Equal(new[] { "Hello one", "Hello two" }, Texts(other));
        }

        [Fact]
        public void AppendedFileAddsItsPagesAtTheEnd()
        {
            var document = new PdfFixedDocument(new MemoryStream(Write("List one", "List two")));
            using (var sheets = new MemoryStream())
            {
                // As the product list does it: the stream is appended right after saving, unrewound.
                new PdfFixedDocument(new MemoryStream(Write("Sheet three"))).Save(sheets);
                document.AppendFile(sheets);
            }
            var merged = new MemoryStream();
            document.Save(merged);

            // Order matters: the appended sheet must come after both original pages.
            Assert.Equal(new[] { "List one", "List two", "Sheet three" }, Texts(merged.ToArray()));
            Qpdf(merged.ToArray(), "--check");
        }

        [Theory]
        [InlineData("rc4", 128)]
        [InlineData("aes", 128)]
        [InlineData("aes", 256)]
        public void EncryptedFileOpensOnlyWithAPassword(string algorithm, int keySize)
        {
            // The theory runs once per handler and key size: RC4 at 128 bits, AES at 128 and 256.
            PdfStandardSecurityHandler security = algorithm == "rc4" ? new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            security.KeySize = keySize;
            security.UserPassword = "user";
            security.OwnerPassword = "owner";
            var encrypted = new MemoryStream();
            new PdfFixedDocument(new MemoryStream(Write("Secret page"))).Save(encrypted, security);
            var pdf = encrypted.ToArray();

            // The page text must not appear in the raw bytes, which shows the content stream
            // itself is encrypted.
            Assert.DoesNotContain("Secret page", Encoding.Latin1.GetString(pdf));
            Assert.Equal(new[] { "Secret page" }, Texts(pdf, "user"));
            Assert.Equal(new[] { "Secret page" }, Texts(pdf, "owner"));
            // A wrong password and no password both fail with the same exception rather than
            // yielding empty text.
            Assert.Throws<PdfInvalidPasswordException>(() => Texts(pdf, "wrong"));
            Assert.Throws<PdfInvalidPasswordException>(() => Texts(pdf));
            // qpdf opening the file with the user password confirms another reader accepts the
            // encryption dictionary.
            Qpdf(pdf, "--password=user --check");
        }

        [Fact]
        public void DocumentSavedEncryptedThenPlainOpensWithoutPassword()
        {
            var document = new PdfFixedDocument(new MemoryStream(Write("Open page")));
            // The first save encrypts into a throwaway stream; the second, given no handler, must
            // write a file with nothing of that encryption left.
            document.Save(new MemoryStream(), new PdfRc4SecurityHandler { UserPassword = "user", OwnerPassword = "owner" });
            var plain = new MemoryStream();
            document.Save(plain);

            // Texts passes no password here, so an encrypted result would throw.
            Assert.Equal(new[] { "Open page" }, Texts(plain.ToArray()));
            Qpdf(plain.ToArray(), "--check");
        }

        [Fact]
        public void PortfolioStartupFileAndFolderEntriesReloadAndClear()
        {
            var portfolio = new PdfPortfolio();
            var item = new PdfPortfolioItem { FileName = "a.txt", Payload = new byte[] { 65 } };
            portfolio.Items.Add(item);
            portfolio.StartupDocument = item;
            var folder = new PdfPortfolioFolder("Docs") { PortfolioAttributes = new PdfPortfolioItemAttributes() };
            folder.PortfolioAttributes["Author"] = new PdfCosString("Ann");
            folder.Thumbnail = new PdfPngImage(new MemoryStream(new SKBitmap(2, 2).Encode(SKEncodedImageFormat.Png, 100).ToArray()));
            portfolio.Folders.Add(folder);
            // Saves to memory and opens the bytes as a new portfolio, so each assertion sees what
            // was written rather than the live objects.
            PdfPortfolio Reload(PdfPortfolio document)
            {
                var saved = new MemoryStream();
                document.Save(saved);
                return new PdfPortfolio(new MemoryStream(saved.ToArray()));
            }

            var loaded = Reload(portfolio);
            Assert.Equal("a.txt", loaded.StartupDocument.FileName);
            Assert.Equal("Ann", (loaded.Folders[0].PortfolioAttributes["Author"] as PdfCosString).Value);
            Assert.NotNull(loaded.Folders[0].Thumbnail);
            // Setting each value to null and saving again must remove the entries from the file,
            // not let the old values be read back.
            loaded.StartupDocument = null;
            loaded.Folders[0].PortfolioAttributes = null;
            loaded.Folders[0].Thumbnail = null;

            var cleared = Reload(loaded);
            Assert.Null(cleared.StartupDocument);
            Assert.Null(cleared.Folders[0].PortfolioAttributes);
            Assert.Null(cleared.Folders[0].Thumbnail);
        }

        [Fact]
        public void DecodesLzwAndFlatePredictorContent()
        {
            var lines = Enumerable.Range(0, 40).Select(i => $"BT /F1 9 Tf 50 {760 - i * 16} Td (Line {i} in LZW) Tj ET\n");
            var lzw = Lzw(Encoding.ASCII.GetBytes(string.Concat(lines)));
            // Ten columns matches the /Columns 10 that Handmade declares for this stream.
            var flate = PngPredicted(Encoding.ASCII.GetBytes("BT /F1 9 Tf 300 100 Td (Flate with predictor) Tj ET\n"), 10);

            // Both streams are the contents of the one page, so a single extracted text holds all
            // three checks.
            var text = Texts(Handmade(lzw, flate))[0];

            Assert.Contains("Line 0 in LZW", text);
            Assert.Contains("Line 39 in LZW", text);
            Assert.Contains("Flate with predictor", text);
        }

        [Fact]
        public void ReplacingAPageInANestedPageTreeKeepsTheOtherPages()
        {
            // The first two pages sit in an inner Pages node, the third right under the root.
            var document = new PdfFixedDocument(new MemoryStream(Objects(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 6 0 R] /Count 3 >>",
                "<< /Type /Pages /Parent 2 0 R /Kids [4 0 R 5 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 3 0 R /MediaBox [0 0 100 100] >>",
                "<< /Type /Page /Parent 3 0 R /MediaBox [0 0 200 200] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] >>")));
            // Index 1 is the second page, inside the inner Pages node; index 2 is the third,
            // directly under the root.
            document.Pages[1] = new PdfPage();
            document.Pages[2] = new PdfPage { MediaBox = new PdfStandardRectangle(0, 0, 400, 400) };
            var saved = new MemoryStream();
            document.Save(saved);

            // A new page without a media box reads back 612 wide while page one keeps its 100,
            // showing only the replaced pages changed.
            var widths = new PdfFixedDocument(new MemoryStream(saved.ToArray())).Pages.Select(p => p.Width);
            Assert.Equal(new[] { 100d, 612d, 400d }, widths);
            Qpdf(saved.ToArray(), "--check");
        }

        [Fact]
        public void OptionalContentStatesFollowTheLastSaveAndLoadWithoutPages()
        {
            var document = new PdfFixedDocument { OptionalContentProperties = new PdfOptionalContentProperties() };
            var group = new PdfOptionalContentGroup { Name = "Layer", DefaultState = PdfOptionalContentGroupDefaultState.Off, Locked = true };
            var graphics = document.Pages.Add().Graphics;
            graphics.BeginOptionalContentGroup(group);
            graphics.DrawString("Layer text", new PdfStandardFont(PdfStandardFontFace.Helvetica, 14), new PdfBrush(PdfRgbColor.Black), 50, 100);
            graphics.EndOptionalContentGroup();
            // This save writes Off and locked; the changes after it must reach the second save
            // instead of that earlier state being reused.
            document.Save(new MemoryStream());
            group.DefaultState = PdfOptionalContentGroupDefaultState.On;
            group.Locked = false;
            var saved = new MemoryStream();
            document.Save(saved);

            var loaded = new PdfFixedDocument(new MemoryStream(saved.ToArray())).Pages[0].OptionalContentGroups[0];
            Assert.Equal(PdfOptionalContentGroupDefaultState.On, loaded.DefaultState);
            Assert.False(loaded.Locked);
            // With pages disabled in the feature set, the document still loads but exposes no page
            // collection.
            Assert.Null(new PdfFixedDocument(new MemoryStream(saved.ToArray()), new PdfDocumentFeatures { EnablePages = false }).Pages);
        }

        [Fact]
        public void PageWithOneContentsStreamSavesAndFlattensWhenLoadedWithoutGraphics()
        {
            // A document loaded with a feature set is saved as an update appended to its own stream.
            MemoryStream Growable(byte[] pdf) { var stream = new MemoryStream(); stream.Write(pdf); stream.Position = 0; return stream; }
            // A MemoryStream built over an array cannot grow, so Growable copies into an empty one
            // that can take the appended update; --coalesce-contents leaves the page one contents
            // stream instead of an array.
            var file = Growable(Qpdf(Write("Single stream"), "--coalesce-contents"));
            var document = new PdfFixedDocument(file, new PdfDocumentFeatures());
            // The update goes into the same stream the document was read from; SaveGraphics on a
            // page with a single contents stream must not throw between BeginSave and EndSave.
            document.BeginSave(file);

            Assert.Null(Record.Exception(() => document.Pages[0].SaveGraphics()));
            document.EndSave();
            Assert.Equal(new[] { "Single stream" }, Texts(file.ToArray()));
            Qpdf(file.ToArray(), "--check");

            var form = new PdfFixedDocument();
            var page = form.Pages.Add();
            page.Graphics.DrawString("Page text", new PdfStandardFont(PdfStandardFontFace.Helvetica, 14), new PdfBrush(PdfRgbColor.Black), 50, 300);
            var field = new PdfTextBoxField("name");
            page.Fields.Add(field);
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 100, 200, 30);
            field.Text = "Filled Value";
            var saved = new MemoryStream();
            form.Save(saved);
            // Coalescing gives the form page a single contents stream for the flattened field
            // appearance to join.
            var coalesced = Qpdf(saved.ToArray(), "--coalesce-contents");
            // Both routes, all fields and one named field, run on a fresh growable copy of the
            // same bytes, so neither sees the other's result.
            foreach (Action<PdfForm> flatten in new Action<PdfForm>[] { f => f.FlattenFields(), f => f.FlattenField(f.Fields["name"]) })
            {
                file = Growable(coalesced);
                // Fields and page annotations are enabled because flattening works on the field
                // and its widget, which is a page annotation.
                document = new PdfFixedDocument(file, new PdfDocumentFeatures { EnableDocumentFormFields = true, EnablePageAnnotations = true });
                flatten(document.Form);
                document.Save(file);

                Qpdf(file.ToArray(), "--check");
                // pdftotext reads the file independently of this library; page text and field
                // value must both appear as page content.
                var text = PdfWriteTests.Run("pdftotext", "", file.ToArray());
                Assert.Contains("Page text", text);
                Assert.Contains("Filled Value", text);
            }
        }

        /// <summary>A file of the given objects, numbered from 1, the first being the catalog.</summary>
        internal static byte[] Objects(params string[] objects)
        {
            // The header "%PDF-1.4\n" is 9 bytes, so object 1 starts at offset 9 and its entry
            // reads 0000000009.
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Entry 0 heads the free list; every entry line is exactly 20 bytes, as the xref
            // format requires.
            var xref = new StringBuilder($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // The offset is taken before the object is appended, so it points at "N 0 obj";
                // Latin-1 makes character count equal byte count.
                xref.Append($"{pdf.Length:D10} 00000 n \n");
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            // startxref is pdf.Length, where the xref table begins because it directly follows the
            // last object; /Size counts entry 0 as well.
            return Encoding.Latin1.GetBytes($"{pdf}{xref}trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{pdf.Length}\n%%EOF\n");
        }

        /// <summary>One page whose contents are an LZWDecode stream and a FlateDecode stream with /Predictor 12.</summary>
        static byte[] Handmade(byte[] lzw, byte[] flate)
        {
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Put(string s) => pdf.Write(Encoding.Latin1.GetBytes(s));
            void Object(string dictionary, byte[] data = null)
            {
                // The offset is recorded before writing and the number is the count after adding,
                // so calls are numbered 1, 2, 3 in order and each offset matches its number.
                offsets.Add(pdf.Position);
                Put($"{offsets.Count} 0 obj\n{dictionary}\n");
                // /Length covers the data alone; the newline before endstream is outside it.
                if (data != null) { Put("stream\n"); pdf.Write(data); Put("\nendstream\n"); }
                Put("endobj\n");
            }
            Put("%PDF-1.4\n");
            Object("<< /Type /Catalog /Pages 2 0 R >>");
            Object("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
            // The page refers to objects 4 and 5 as contents and 6 as font F1, so the calls below
            // must stay in this order.
            Object("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 6 0 R >> >> /Contents [4 0 R 5 0 R] >>");
            Object($"<< /Length {lzw.Length} /Filter /LZWDecode >>", lzw);
            Object($"<< /Length {flate.Length} /Filter /FlateDecode /DecodeParms << /Predictor 12 /Columns 10 >> >>", flate);
            Object("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            // Taken before the table is written so startxref points at the xref keyword.
            long xref = pdf.Position;
            Put($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                Put($"{offset:D10} 00000 n \n");
            Put($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return pdf.ToArray();
        }

        /// <summary>LZW with 9 to 12 bit codes and early change, as PDF's LZWDecode reads it (input short of a full table).</summary>
        static byte[] Lzw(byte[] data)
        {
            var output = new MemoryStream();
            // Codes 0 to 255 are single bytes keyed as one-character strings; 256 and 257 are
            // clear and end of data, so new entries start at 258.
            var table = Enumerable.Range(0, 256).ToDictionary(i => ((char)i).ToString(), i => i);
            int bits = 0, count = 0, width = 9, next = 258;
            void Code(int code)
            {
                // Appends the code's width bits below any pending bits, then writes every complete
                // byte, most significant first.
                bits = (bits << width) | code;
                for (count += width; count >= 8; count -= 8)
                    output.WriteByte((byte)(bits >> (count - 8)));
                // Keeps only the unwritten bits, at most 7, so the accumulator never holds more
                // than 7 + 12 bits.
                bits &= (1 << count) - 1;
            }
            // Width rises as soon as next reaches 512, 1024 or 2048, one code before the table
            // needs it; this is the early change PDF's LZWDecode assumes by default.
            void Grow() { if (++next == 1 << width) width++; }
            // A leading clear code tells the decoder to start from the 258-entry table at 9 bits.
            Code(256);
            string word = "";
            foreach (byte b in data)
            {
                if (table.ContainsKey(word + (char)b)) { word += (char)b; continue; }
                // No longer match exists: emit the longest one, add it plus the new byte as the
                // next code, and restart from that byte.
                Code(table[word]);
                table[word + (char)b] = next;
                Grow();
                word = ((char)b).ToString();
            }
            // Flushes the last match; input must be non-empty, as the table has no entry for an
            // empty word.
            Code(table[word]);
            // Advances the count as after every other emitted code, so the end code is written at
            // the width the decoder then expects.
            Grow();
            Code(257);
            // Pads the final partial byte with zero bits on the right.
            if (count > 0)
                output.WriteByte((byte)(bits << (8 - count)));
            return output.ToArray();
        }

        /// <summary>Rows of the given width, PNG filters Sub and Up in turn, then zlib.</summary>
        static byte[] PngPredicted(byte[] data, int columns)
        {
            // Pads with zero bytes to whole rows, e.g. 23 bytes at 10 columns become 30; NUL is
            // white space in a content stream, so the text is unchanged.
            Array.Resize(ref data, (data.Length + columns - 1) / columns * columns);
            var rows = new MemoryStream();
            for (int row = 0; row * columns < data.Length; row++)
            {
                // Each row starts with its PNG filter type, 1 (Sub) on even rows and 2 (Up) on odd
                // ones; PNG predictors take the filter per row.
                rows.WriteByte((byte)(1 + row % 2));
                for (int i = row * columns; i < (row + 1) * columns; i++)
                {
                    // Sub subtracts the byte to the left, 0 at the row start; Up subtracts the
                    // byte above, which exists because odd rows are never the first.
                    int before = row % 2 == 0 ? (i > row * columns ? data[i - 1] : 0) : (row > 0 ? data[i - columns] : 0);
                    // The byte cast wraps the difference modulo 256, as PNG filtering does.
                    rows.WriteByte((byte)(data[i] - before));
                }
            }
            var packed = new MemoryStream();
            // leaveOpen keeps packed readable after disposing the zlib stream flushes its last
            // block.
            using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
                rows.WriteTo(zlib);
            return packed.ToArray();
        }
    }
}
