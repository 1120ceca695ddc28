using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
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

        static PdfContentStreamOperatorCollection Operators(PdfPage page) => new PdfContentExtractor(page).ExtractContentStreamOperators();

        [Fact]
        public void WrittenPageParsesBackIntoOperators()
        {
            var operators = Operators(ColourPage().Pages[0]).ToList();
            var types = operators.Select(o => o.Type).ToList();

            int path = types.IndexOf(PdfContentStreamOperatorType.MoveTo);
            Assert.Equal(new[] { PdfContentStreamOperatorType.MoveTo, PdfContentStreamOperatorType.LineTo, PdfContentStreamOperatorType.LineTo,
                PdfContentStreamOperatorType.LineTo, PdfContentStreamOperatorType.CloseSubpath, PdfContentStreamOperatorType.FillNonZero }, types.Skip(path).Take(6));
            var move = (PdfMoveToOperator)operators[path];
            Assert.Equal((50d, 300d), (move.X, move.Y));
            Assert.Equal(new[] { 1d, 0, 0 }, operators.OfType<PdfSetFillColorOperator>().First().ColorComponents);
            Assert.All(operators.OfType<PdfSetTextFontAndSizeOperator>(), o => Assert.Equal(24, o.FontSize));
            Assert.Equal(2, types.Count(t => t == PdfContentStreamOperatorType.BeginText));
            Assert.Equal(types.Count(t => t == PdfContentStreamOperatorType.SaveGraphicsState), types.Count(t => t == PdfContentStreamOperatorType.RestoreGraphicsState));
        }

        [Fact]
        public void TextComesOutWithPositions()
        {
            var extractor = new PdfContentExtractor(ColourPage().Pages[0]);
            Assert.Equal("Hello World\nSecret Line", extractor.ExtractText().Replace("\r", "").Trim());

            var hello = extractor.ExtractTextFragments().Single(f => f.Text == "Hello World");
            // Helvetica 24: 124 points wide (5167/1000 em), 17.232 points of ascent above the baseline.
            Assert.Equal(100, hello.FragmentCorners.Min(c => c.X), 1);
            Assert.Equal(224, hello.FragmentCorners.Max(c => c.X), 1);
            Assert.Equal(100, hello.FragmentCorners.Min(c => c.Y), 1);
            Assert.Equal(117.2, hello.FragmentCorners.Max(c => c.Y), 1);
            Assert.Equal(24, hello.FontSize);
        }

        [Fact]
        public void GrayTransformLeavesOnlyGrayColours()
        {
            var document = ColourPage();
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());
            var page = Reload(document).Pages[0];
            var operators = Operators(page).ToList();

            Assert.All(operators.OfType<PdfSetFillColorSpaceOperator>(), o => Assert.Equal("/DeviceGray", o.ColorSpaceID.Value));
            // Luminance weights: red 0.2125, blue 0.0721.
            Assert.Equal(new[] { 0.21, 0.07, 0 }, operators.OfType<PdfSetFillColorOperator>().Select(o => o.ColorComponents.Single()));
            Assert.DoesNotContain(operators, o => o.Type == PdfContentStreamOperatorType.SetRgbFill);
            Assert.Contains("Hello World", new PdfContentExtractor(page).ExtractText());
        }

        [Fact]
        public void RedactedTextIsGone()
        {
            var document = ColourPage();
            var redactor = new PdfContentRedactor(document.Pages[0]);
            redactor.BeginRedaction();
            redactor.RedactArea(new PdfVisualRectangle(90, 170, 300, 40));
            redactor.ApplyRedaction();

            string text = new PdfContentExtractor(Reload(document).Pages[0]).ExtractText();
            Assert.Contains("Hello World", text);
            Assert.DoesNotContain("Secret", text);
        }
    }
}
