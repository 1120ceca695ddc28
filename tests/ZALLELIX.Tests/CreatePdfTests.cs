/*
 * Drives the app's create_pdf page action end to end. Each test builds an argument object with two
 * priced items, images given as PNG or JPEG data URLs or as a file path, a gallery and translated
 * captions. It posts that object as an appaction message through the shared app harness, checks
 * the reply's error flag, and reads the written PDF back page by page with the PDF library to
 * check text and image counts. Message ids come from one static counter, so every request gets its
 * own id and concurrent replies can be told apart.
 */
using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Unity;
using Xunit;
using ZALLELIX.Core;

namespace ZALLELIX.Tests
{
    /// <summary>create_pdf with each template, through the page message and the app's services; the PDF is read back with the library.</summary>
    [Collection("app")]
    public class CreatePdfTests
    {
        /// <summary>
        /// Shared harness from the "app" collection, so these tests run against one app instance
        /// and not in parallel with the collection's other classes.
        /// </summary>
        readonly AppHarness app;
        /// <summary>
        /// Static so ids keep rising across all tests of the class; any id already used would make
        /// a reply ambiguous in the concurrent test.
        /// </summary>
        static int nextId = 700;
        /// <summary>
        /// Resolved from the container on every access, so it follows whatever file service the app
        /// has registered at that moment.
        /// </summary>
        static string Root => WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();

        public CreatePdfTests(AppHarness app) => this.app = app;

        /// <summary>
        /// Encodes a solid-colour bitmap of the given size in the given format and returns only the
        /// Base64 payload, without a data-URL prefix.
        /// </summary>
        static string Image(SKEncodedImageFormat format, SKColor color, int width, int height)
        {
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(color);
            using var data = SKImage.FromBitmap(bitmap).Encode(format, 90);
            return Convert.ToBase64String(data.ToArray());
        }

        static JObject Arguments(string template, string path)
        {
            // Two distinguishable sources: a red 200 x 120 PNG and a blue 120 x 160 JPEG, so both
            // decoders are used.
            string png = "data:image/png;base64," + Image(SKEncodedImageFormat.Png, SKColors.Red, 200, 120);
            string jpg = "data:image/jpg;base64," + Image(SKEncodedImageFormat.Jpeg, SKColors.Blue, 120, 160);
            // The directory must exist before red.png and the output PDFs are written into it.
            Directory.CreateDirectory(Path.Combine(Root, "pdf"));
            // The PNG data URL prefix "data:image/png;base64," is 22 characters, so Substring(22)
            // leaves the Base64 payload whose bytes become red.png; the third image entry
            // "/pdf/red.png" points at this file.
            File.WriteAllBytes(Path.Combine(Root, "pdf", "red.png"), Convert.FromBase64String(png.Substring(22)));
            // Item 1 carries three images and item 2 one, the gallery three; both item totals are
            // 200.00 EUR, giving the 400.00 EUR subtotal. Labels and descriptions are HTML bodies,
            // while sublabels and prices are plain text.
            return JObject.FromObject(new
            {
                path, template, show_prices = true,
                translations = new JObject { ["Description"] = "Beschreibung", ["Single Price"] = "Einzelpreis", ["price_label"] = "Preis", ["Gallery"] = "Galerie", ["Product Sheet"] = "Produktblatt" },
                recipient = "<body><p>Jane Buyer</p></body>", address = "<body><p>Seller Ltd</p></body>", subject = "Offer 42",
                items = new[]
                {
                    new { index = "1", label = "<body><p>Oak Table</p></body>", sublabel = "TBL-100", description = "<body><p>Solid oak top</p></body>", quantity = 2,
                          single_price = "100.00 EUR", total_price = "200.00 EUR", images = new[] { new { path = png }, new { path = jpg }, new { path = "/pdf/red.png" } }, total_price_information = new object[0] },
                    new { index = "2", label = "<body><p>Lounge Chair</p></body>", sublabel = "CHR-200", description = "<body><p>Grey fabric</p></body>", quantity = 4,
                          single_price = "50.00 EUR", total_price = "200.00 EUR", images = new[] { new { path = jpg } }, total_price_information = new object[] { new { label = "Fabric", value = "20.00 EUR" } } },
                },
                gallery = new[] { new { path = png }, new { path = jpg }, new { path = "/pdf/red.png" } },
                total_price_information = new[] { new { label = "Subtotal", value = "400.00 EUR" }, new { label = "Grand total", value = "476.00 EUR" } },
                suffix_text = "Valid for 30 days.", list_footer = "Prices in EUR", footer = "Seller Ltd - Shop Road 2",
            });
        }

        /// <summary>
        /// Wraps the arguments in the page message shape the app handles: id, type "appaction",
        /// action "create_pdf" and the arguments object.
        /// </summary>
        static string Message(int id, JObject arguments)
            => new JObject { ["id"] = id, ["type"] = "appaction", ["action"] = "create_pdf", ["arguments"] = arguments }.ToString();

        /// <summary>
        /// Takes the next id for each call and returns the reply, whose "error" field the tests
        /// read.
        /// </summary>
        JObject Create(JObject arguments) => app.Post(Message(nextId++, arguments), 60000);

        /// <summary>Text and image count of each page of the PDF written under the files folder.</summary>
        static (string Text, int Images)[] Read(string path)
        {
            // Output paths start with "/", so they are appended to the files folder by plain
            // concatenation, not Path.Combine.
            using var stream = File.OpenRead(Root + path);
            var document = new PdfFixedDocument(stream);
            // One extractor per page; ExtractImages(false) gives the images drawn on that page,
            // and only their count is kept.
            return Enumerable.Range(0, document.Pages.Count).Select(i => new PdfContentExtractor(document.Pages[i]))
                .Select(e => (e.ExtractText(), e.ExtractImages(false).Count)).ToArray();
        }

        static void Has(string text, params string[] parts)
        {
            foreach (var part in parts) Assert.Contains(part, text);
        }

        [Fact]
        public void ProductSheetGivesEachItemItsPage()
        {
            Assert.False((bool)Create(Arguments("productsheet", "/pdf/sheet.pdf"))["error"]);
            var pages = Read("/pdf/sheet.pdf");
            // One page per item: the first page holds item 1's three images, the second item 2's
            // single image.
            Assert.Equal(new[] { 3, 1 }, pages.Select(p => p.Images));
            // German captions come from the translations object; "1/2" is the page number over the
            // page count.
            Has(pages[0].Text, "Produktblatt", "TBL-100", "Oak Table", "Solid oak top", "Preis", "100.00 EUR", "Seller Ltd - Shop Road 2", "1/2");
            // Item 2's line of extra price information (label and value) must appear on its own
            // page.
            Has(pages[1].Text, "CHR-200", "Lounge Chair", "Grey fabric", "Fabric", "20.00 EUR", "2/2");
        }

        [Fact]
        public void ArticleListTablesItemsAndTotals()
        {
            Assert.False((bool)Create(Arguments("articlelist", "/pdf/list.pdf"))["error"]);
            var pages = Read("/pdf/list.pdf");
            // Joined because the table may run over several pages; the page number check uses the
            // real count, so "1/n" holds for any length.
            var text = string.Join("\n", pages.Select(p => p.Text));
            Has(text, "Jane Buyer", "Seller Ltd", "Offer 42", "Pos.", "Beschreibung", "Einzelpreis", "Oak Table", "TBL-100", "100.00 EUR", "Lounge Chair",
                "50.00 EUR", "200.00 EUR", "Subtotal", "400.00 EUR", "Grand total", "476.00 EUR", "Valid for 30 days.", "Prices in EUR", $"1/{pages.Length}");
            // Four images: item 1's three plus item 2's one; the gallery is not part of this
            // template.
            Assert.Equal(4, pages.Sum(p => p.Images));
        }

        [Fact]
        public void ArticleListMosaicAppendsTheGallery()
        {
            Assert.False((bool)Create(Arguments("articlelist_mosaic", "/pdf/mosaic.pdf"))["error"]);
            var pages = Read("/pdf/mosaic.pdf");
            Has(string.Join("\n", pages.Select(p => p.Text)), "Oak Table", "Lounge Chair", "200.00 EUR", "476.00 EUR");
            // The gallery is appended after the list, so the caption "Galerie" and the last page
            // number "n/n" sit on the last page.
            Has(pages.Last().Text, "Galerie", $"{pages.Length}/{pages.Length}");
            // Exactly the gallery's three images on that last page.
            Assert.Equal(3, pages.Last().Images);
        }

        [Fact]
        public void GalleryMosaicLaysOutTheGallery()
        {
            Assert.False((bool)Create(Arguments("gallery_mosaic", "/pdf/gallery.pdf"))["error"]);
            // Assert.Single demands that the three gallery images fit on one page.
            var page = Assert.Single(Read("/pdf/gallery.pdf"));
            Has(page.Text, "Seller Ltd");
            Assert.Equal(3, page.Images);
        }

        [Fact]
        public void CreatePdfRequestsAtOnceEachGetTheirPdf()
        {
            // The mark is taken before any message is posted and is passed to every wait; first is
            // the id the first request will get.
            int mark = app.Mark(), first = nextId;
            var templates = new[] { "articlelist_mosaic", "productsheet", "articlelist", "productsheet" };
            // In Message(nextId, Arguments(... nextId++ ...)) the id is read before the path's
            // increment, so id and file number match: with nextId at 710 the message has id 710
            // and writes once710.pdf. ToList builds all four messages before any is posted.
            var messages = templates.Select(template => Message(nextId, Arguments(template, $"/pdf/once{nextId++}.pdf"))).ToList();
            // PostOnly sends without waiting, so the four requests, including the same template
            // twice, are in flight together.
            foreach (var message in messages) app.PostOnly(message);
            for (int id = first; id < nextId; id++)
            {
                // Each reply is matched by type and id rather than by arrival order, then its own
                // file is read back.
                Assert.False((bool)app.WaitMessage(mark, m => (string)m["type"] == "reply" && (int?)m["id"] == id, 60000)["error"]);
                Has(string.Join("\n", Read($"/pdf/once{id}.pdf").Select(p => p.Text)), "Oak Table", "Lounge Chair", "100.00 EUR");
            }
        }

        [Theory]
        [InlineData("articlelist")]
        [InlineData("productsheet")]
        public void WithoutTranslationsTheDefaultCaptionsAreUsed(string template)
        {
            var arguments = Arguments(template, "/pdf/plain.pdf");
            // Without translations the templates must fall back to their built-in English
            // captions.
            arguments.Remove("translations");
            Assert.False((bool)Create(arguments)["error"]);
            // The caption checked differs per template: the list's column caption "Quantity", the
            // sheet's "Price".
            Has(string.Join("\n", Read("/pdf/plain.pdf").Select(p => p.Text)), "Oak Table", "Solid oak top", "Lounge Chair", template == "articlelist" ? "Quantity" : "Price");
        }

        [Theory]
        [InlineData("productsheet", "<body><ul><li>Solid oak top</li><li>Steel legs</li></ul></body>")]
        [InlineData("productsheet", "<body><br/>Solid oak top<p>Steel legs</p></body>")]
        public void DescriptionListsAndBreaksKeepTheirText(string template, string description)
        {
            var arguments = Arguments(template, "/pdf/desc.pdf");
            // Replaces item 1's description with HTML using a list or a line break, both with two
            // text pieces.
            arguments["items"][0]["description"] = description;
            Assert.False((bool)Create(arguments)["error"]);
            Has(string.Join("\n", Read("/pdf/desc.pdf").Select(p => p.Text)), "Solid oak top", "Steel legs");
        }

        [Fact]
        public void GalleryMosaicDrawsAnImageWiderThanThePage()
        {
            var arguments = Arguments("gallery_mosaic", "/pdf/wide.pdf");
            ((JArray)arguments["gallery"]).Insert(0, new JObject { ["path"] = "data:image/png;base64," + Image(SKEncodedImageFormat.Png, SKColors.Green, 3000, 100) });
            Assert.False((bool)Create(arguments)["error"]);
            // Still one page, now with four images: the wide one plus the three from the gallery.
            Assert.Equal(4, Assert.Single(Read("/pdf/wide.pdf")).Images);
        }

        [Theory]
        [InlineData("gallery_mosaic", "gallery", true)]
        [InlineData("productsheet", "images", false)]
        [InlineData("productsheet", "description", true)]
        [InlineData("articlelist", "images", false)]
        public void CreatePdfRules(string template, string without, bool error)
        {
            // Four cases: gallery_mosaic without a gallery must fail, product sheet and article
            // list without any item images must succeed, and a product sheet whose second item
            // lacks a description must fail.
            var arguments = Arguments(template, "/pdf/rule.pdf");
            if (without == "gallery") arguments.Remove("gallery");
            if (without == "images") foreach (JObject item in arguments["items"]) item.Remove("images");
            if (without == "description") ((JObject)arguments["items"][1]).Remove("description");
            Assert.Equal(error, (bool)Create(arguments)["error"]);
            // Text is checked only when a PDF is expected; the product sheet shows item text, and
            // the article list's grand total proves the totals were drawn.
            if (!error) Has(string.Join("\n", Read("/pdf/rule.pdf").Select(p => p.Text)), template == "productsheet" ? "Oak Table" : "476.00 EUR");
        }
    }
}
