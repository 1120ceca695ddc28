using Mivoza.Pdf;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents abstract implementation for Postal barcodes.
  /// Intelligent Mail (Onecode)
  /// POSTNET
  /// Planet barcode standards (FIM)
  /// </summary>
  public abstract class PdfPostalBarcode : Pdf1DBarcode
  {
    /// <summary>
    /// Initializes a new instance of the PdfPostalBarcode class.
    /// </summary>
    public PdfPostalBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the PdfPostalBarcode class.
        /// </summary>
        /// <param name = "data">Barcode date.</param>
    public PdfPostalBarcode(string data) : base(data)
    {
    }

    /// <summary>
    /// Initializes PdfPostalBarcode object.
    /// </summary>
    protected override void Initialize()
    {
      enableCheckSum = true;
    }

    /// <summary>
    /// Draws the barcode.
    /// </summary>
    protected internal override void Render()
    {
      string barcodeSymbols = GetBarcodeSymbols();
      double barcodeWidth = GetBarcodeWidth();

      // nothing to draw.
      if (barcodeWidth == 0)
      {
        return;
      }

      double barHeight = 0;
      double textHeight = 0;
      double textWidth = 0;

      double actualHeight = Height;

      double actualWidth = Width;

      double barcodeY = top + lineExtensionTop * xDimension;

      barHeight = actualHeight - (lineExtensionTop + lineExtensionDown) * xDimension;

      string barcodeText = GetBarcodeText();

      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        // barcode text width.
        textWidth = font.GetCharacterWidth(barcodeText);
        textHeight = font.Size;
        // One unit of spacing separates text from the bars.
        barHeight = barHeight - textHeight - 1;

        if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
        {
          // Top text moves bars below it; line extensions are not added in this case.
          barcodeY = top + textHeight + 1;
        }
      }

      // Drawing background color.
      if (backgroundColor != null)
      {
        resources.DrawRectangle(left, top, actualWidth, actualHeight, backgroundColor);
      }

      double offset = quietZoneWidth * xDimension;

      for (int i = 0; i < barcodeSymbols.Length; i++)
      {
        double yOffset = DrawSymbol(barcodeSymbols[i], offset, barcodeY, barHeight, xDimension);
        offset += yOffset + intercharacterGapSize * xDimension;
      }

      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        PdfStringVerticalAlign vAlign = (PdfStringVerticalAlign) (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);

        resources.DrawText(barcodeText, font, left, top + lineExtensionTop * xDimension, Width, actualHeight - (lineExtensionTop + lineExtensionDown) * xDimension, textWidth, vAlign, textColor, backgroundColor);
      }
    }

    /// <summary>
    /// DrawSymbol draws bars and gaps.
    /// </summary>
    /// <param name="symbol">Barcode symbol for draw.</param>
    /// <param name="xPos">    Bar begin x coordinate.</param>
    /// <param name="yPos">    Bar begin y coordinate.</param>
    /// <param name="height">  Bar height.</param>
    /// <param name="dim">     Bar width.</param>
    internal override double DrawSymbol(char symbol, double xPos, double yPos, double height, double dim)
    {
      // The explicit cast requires every pattern in this table to be a PostalBarPattern.
      PostalBarPattern barCollection = (PostalBarPattern) (object) symbolTable[symbol];
      double loopStart = xPos;
      xPos += left;
      // something wrong with the charset file
      if (barCollection != null)
      {
        for (int i = 0; i < barCollection.Bars.Length; i++)
        {
          // Codes select the bar form: 1 lower half, 2 full, 3 ascender from the top, 0 tracker
          // centred, 6 descender to the bottom.
          if (barCollection.Bars[i] == 1)
          {
            // Starting at half height anchors the half bar to the bottom edge.
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos + height / 2 /*centering*/, dim - barWidthReduction, height / 2, barColor);
          }

          if (barCollection.Bars[i] == 2)
          {
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos, dim - barWidthReduction, height, barColor);
          }

          if (barCollection.Bars[i] == 3)
          {
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos, dim - barWidthReduction, 0.625 * height, barColor);
          }

          if (barCollection.Bars[i] == 0)
          {
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos + 0.375 * height, dim - barWidthReduction, 0.25 * height, barColor);
          }

          if (barCollection.Bars[i] == 6)
          {
            resources.DrawRectangle(xPos + barWidthReduction / 2, yPos + 0.375 * height, dim - barWidthReduction, 0.625 * height, barColor);
          }

          xPos += dim;

          // Every bar is followed by one module of space, except after the last, so symbols do not
          // gain a trailing gap.
          if (i != barCollection.Bars.Length - 1)
          {
            xPos += dim;
          }
        }
      }

      return xPos - left - loopStart;
    }
  }
}
