using System;
using System.Linq;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a USPS horizontal bars barcode.
    /// </summary>
    public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode" /> class.
        /// </summary>
        public PdfUspsHorizontalBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode" /> class.
        /// </summary>
        /// <param name="data">A <see cref="String">String</see> value that specified the data to be encoded.</param>
        public PdfUspsHorizontalBarcode(string data)
            : base(data)
        {
        }

        #region 1D Barcode Methods

        /// <summary>
        /// Initializes the barcode symbology.
        /// </summary>
        protected override void Initialize()
        {
            // The quiet zones are counted in multiples of xDimension when the size is worked out.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1;
            stopSymbol = 'E';
            barcodeTextPosition = PdfBarcodeTextPosition.None;
            allowedSymbols = "1";
            // Bars are 9 wide and 72 long, and each bar is followed by a gap of one bar width.
            xDimension = 9;
            yDimension = 72;
            intercharacterGapSize = 0;

            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1 });
            symbolTable['E'] = new BarcodeSymbol('E', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Gets the actual width of the barcode.
        /// </summary>
        /// <returns>A <see cref="System.Double">Double</see> value that specified the actual width of the barcode.</returns>
        protected override double GetActualWidth()
        {
            // The barcode is drawn turned on its side, so the width comes from the bar length
            // (yDimension) plus the quiet zones.
            double actualWidth = yDimension + ((TopQuietZone + BottomQuietZone) * xDimension);
            if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (font != null)
                {
                    actualWidth += font.Size;
                }
            }

            return actualWidth;
        }

        /// <summary>
        /// Gets the actual height of the barcode.
        /// </summary>
        /// <returns>A <see cref="System.Double">Double</see>value that specified the actual height of the barcode.</returns>
        protected override double GetActualHeight()
        {
            // The height comes from the pattern length along the row of bars.
            return GetBarcodeWidth() * xDimension;
        }

        internal protected override void Render()
        {
            string barcodeSymbols = GetBarcodeSymbols();
            // On its side, the computed width works as the vertical extent; a value of zero means
            // nothing is drawn.
            double actualHeight = GetActualWidth();
            if (actualHeight == 0)
            {
                return;
            }
            double textlen = 0;
            double textsize = 0;
            // Height and Width are swapped on purpose because of the sideways layout.
            double xdim = Height;
            double ydim = Width;
            double xpos = topPosition + (TopQuietZone * xDimension);
            string text = GetBarcodeText();
            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textlen = font.GetTextWidth(text);
                textsize = font.Size;
            }
            if (backgroundColor != null)
            {
                renderer.FillRectangle(left, topPosition, ydim, xdim, backgroundColor);
            }
            xdim -= (TopQuietZone + BottomQuietZone) * xDimension;
            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        xpos += (textsize + 1);
                    }
                }
            }

            double ytemp = left + (LeftQuietZone * xDimension);

            for (int i = 0; i < barcodeSymbols.Length; i++)
            {
                renderer.FillRectangle(ytemp, xpos, yDimension, xDimension, barColor);
                // Each step covers one bar and one gap, matching the two-element pattern of symbol
                // 1.
                xpos += 2 * xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign verticalAlign = (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
                renderer.DrawTextCore(text, font, left, topPosition + (TopQuietZone * xDimension), actualHeight, xdim, textlen, verticalAlign, textColor, backgroundColor);
            }
        }

        /// <summary>
        /// Gets the data to be encoded from the attribute data, applying encode mode for the sections of the barcode.
        /// </summary>
        /// <param name="originalData">The original data.</param>
        /// <returns>A <see cref="System.String">String</see> value that specified the barcode symbols to be encoded</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // Makes a run of one fewer 1 than the data length; data of length 0 would give a
            // negative count and throw.
            return "".PadLeft(originalData.Length - 1, '1');
        }
        #endregion
    }
}
