// The PDF library's example: a caller in code writes a PDF with text, an image, a form field and a barcode, reopens it,
// prints its page count and text, appends it to itself and saves the result encrypted. Output folder: the first argument.
using System;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;

static class Program
{
    static int Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : ".";
        Directory.CreateDirectory(folder);

        // Write: text in a standard font, a 32 x 16 RGB image from raw pixels, a text field and a Code 39 barcode.
        var document = new PdfFixedDocument();
        var page = document.Pages.Add();
        page.Graphics.DrawString("Hello from the PDF library", new PdfStandardFont(PdfStandardFontFace.Helvetica, 20), new PdfBrush(PdfRgbColor.Black), 50, 50);
        var pixels = new byte[32 * 16 * 3];
        for (int i = 0; i < pixels.Length; i += 3)
            pixels[i + (i / 3 % 32 < 16 ? 0 : 2)] = 255; // left half red, right half blue
        var image = new PdfRawImage(new MemoryStream(pixels)) { Width = 32, Height = 16, BitsPerComponent = 8, ColorSpace = new PdfRgbColorSpace() };
        page.Graphics.DrawImage(image, 50, 100, 128, 64);
        var field = new PdfTextBoxField("name");
        page.Fields.Add(field);
        field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 200, 200, 30);
        field.Text = "Jane Doe";
        page.Graphics.DrawBarcode(new PdfCode39Barcode("ABC123"), 50, 260);
        string written = Path.Combine(folder, "example.pdf");
        using (var file = File.Create(written))
            document.Save(file);
        Console.WriteLine("wrote " + Path.GetFileName(written));

        // Read: page count and text.
        var bytes = File.ReadAllBytes(written);
        var read = new PdfFixedDocument(new MemoryStream(bytes));
        Console.WriteLine("pages: " + read.Pages.Count);
        Console.WriteLine(new PdfContentExtractor(read.Pages[0]).ExtractText().Replace("\r", "").Trim());

        // Append the file to itself and save the result encrypted (AES 256, password "secret").
        read.AppendFile(new MemoryStream(bytes));
        var security = new PdfAesSecurityHandler { KeySize = 256, UserPassword = "secret", OwnerPassword = "owner" };
        string encrypted = Path.Combine(folder, "example-encrypted.pdf");
        using (var file = File.Create(encrypted))
            read.Save(file, security);
        Console.WriteLine("wrote " + Path.GetFileName(encrypted) + " (" + read.Pages.Count + " pages, password \"secret\")");
        return 0;
    }
}
