using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the abstract class; base class for all one dimension barcode symbologies.
    /// </summary>
    public abstract class Pdf1DBarcode
        : PdfBarcode
    {
        /// <summary>
        /// Initializes a new instance of the Pdf1DBarcode class.
        /// </summary>
        /// <remarks>
        /// Default settings are:
        /// X-dimension 0.8640000224113464
        /// Quite Zones 2
        /// Font Size 10
        /// BarcodeTextPosition Bottom
        /// ShowCheckSum false
        /// IntercharacterGapSize 1.
        /// </remarks>
        public Pdf1DBarcode()
        {
            this.enableCheckSum = false;
            this.xDimension = 0.8640000224113464d;
            this.font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            this.barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
            this.showCheckSum = false;
            this.showStartStopCharacters = true;
            this.intercharacterGapSize = 1;
            this.QuietZones.Left = this.QuietZones.Right = 2;
            this.requiredLength = null;
            this.startSymbol = (char)0;
            this.stopSymbol = (char)0;
            this.allowedSymbols = "";
            this.symbolTable = new Dictionary<char, BarcodeSymbol>();
            this.barWidthReduction = 0;

            // Runs last so a subclass Initialize can override the defaults above, such as Code 11
            // turning the checksum on. It runs before any subclass constructor body.
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Pdf1DBarcode class with data to encode.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public Pdf1DBarcode(string data)
            : this()
        {
            this.Data = data;
        }

        /// <summary>
        /// Gets or sets value indicating that whether barcode data is encoded with checksum characters.
        /// </summary>
        public bool EnableCheckSum
        {
            get
            {
                return this.enableCheckSum;
            }

            set
            {
                this.enableCheckSum = value;
            }
        }

        /// <summary>
        /// Gets or sets the for the barcode data.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return this.font;
            }

            set
            {
                this.font = value;
            }
        }

        /// <summary>
        /// Gets or sets the position of the barcode data.
        /// </summary>
        public PdfBarcodeTextPosition BarcodeTextPosition
        {
            get
            {
                return this.barcodeTextPosition;
            }

            set
            {
                this.barcodeTextPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether checksum characters should be rendered as character data.
        /// </summary>
        /// <remarks>
        /// Checksum characters will be encoded into barcode if EnableCheckSum is set to true.
        /// </remarks>
        public bool ShowCheckSum
        {
            get
            {
                return this.showCheckSum;
            }

            set
            {
                this.showCheckSum = value;
            }
        }

        #region Internal

        /// <summary>
        /// Gets or sets the possible data length.
        /// </summary>
        /// <value>The length.</value>
        internal int[] RequiredLength
        {
            get { return this.requiredLength; }
            set { this.requiredLength = value; }
        }

        /// <summary>
        /// Gets or sets the start symbol.
        /// </summary>
        /// <value>The symbol.</value>
        internal char StartSymbol
        {
            get { return this.startSymbol; }
            set { this.startSymbol = value; }
        }

        /// <summary>
        /// Gets or sets the stop symbol.
        /// </summary>
        /// <value>The symbol</value>
        internal char StopSymbol
        {
            get { return this.stopSymbol; }
            set { this.stopSymbol = value; }
        }

        /// <summary>
        /// Gets or sets the size of the inter character gap.
        /// </summary>
        /// <value>The size.</value>
        internal double IntercharacterGapSize
        {
            get { return this.intercharacterGapSize; }
            set { this.intercharacterGapSize = value; }
        }

        /// <summary>
        /// Gets or sets the dictionary of allowed symbols.
        /// </summary>
        /// <value>The symbols.</value>
        internal string AllowedSymbols
        {
            get { return this.allowedSymbols; }
            set { this.allowedSymbols = value; }
        }

        /// <summary>
        /// Gets or sets the symbols.
        /// </summary>
        /// <value>The symbols.</value>
        internal Dictionary<char, BarcodeSymbol> Symbols
        {
            get { return this.symbolTable; }
            set { this.symbolTable = value; }
        }

        #endregion

        /// <summary>
        /// The distance between edges of the barcode to expand bars rendering at
        /// X-edges of the bar.
        /// </summary>
        protected double barWidthReduction;

        /// <summary>
        /// True if checksum characters are added to barcode symbol data, false otherwise.
        /// </summary>
        protected bool enableCheckSum;

        /// <summary>
        /// Represents font to use for barcode data characters rendering
        /// </summary>
        protected PdfFont font;

        /// <summary>
        /// Indicates position of the data to encode.
        /// </summary>
        protected PdfBarcodeTextPosition barcodeTextPosition;

        /// <summary>
        /// True if checksum characters should be rendered as character data.
        /// </summary>
        protected bool showCheckSum;

        /// <summary>
        /// True if start and stop characters should be rendered as character data.
        /// </summary>
        protected bool showStartStopCharacters;

        /// <summary>
        /// List of possible data length.
        /// </summary>
        protected int[] requiredLength;

        /// <summary>
        /// The start symbol.
        /// </summary>
        protected char startSymbol;

        /// <summary>
        /// The stop data.
        /// </summary>
        protected char stopSymbol;

        /// <summary>
        /// Width of the space between barcode symbols.
        /// </summary>
        protected double intercharacterGapSize;

        /// <summary>
        /// List of allowed barcode symbols.
        /// </summary>
        protected string allowedSymbols;

        /// <summary>
        /// Dictionary of symbols.
        /// </summary>
        internal Dictionary<char, BarcodeSymbol> symbolTable;

        #region Protected Methods

        /// <summary>
        /// Initializes the allowed symbols and
        /// </summary>
        protected override void Initialize()
        {
            //use virtual function to initiate barcode symbols
        }

        /// <summary>
        /// Returns width of the barcode.
        /// </summary>
        /// <returns>Actual width of the barcode. Includes height of bars and height of encoded barcode data.</returns>
        protected override double GetActualWidth()
        {
            // GetBarcodeWidth already includes the left and right quiet zones, so no extra term is
            // added here.
            return GetBarcodeWidth() * this.xDimension;
        }

        /// <summary>
        /// Gets height of the barcode.
        /// </summary>
        /// <returns>Actual height of the barcode. Includes height of bars and height of encoded barcode data.</returns>
        protected override double GetActualHeight()
        {
            double height = this.yDimension + (this.QuietZones.Top + this.QuietZones.Bottom) * this.xDimension ;

            // Only Top and Bottom reserve room for text; the embedded positions draw text over the
            // bar area without adding height.
            if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (this.font != null)
                {
                    height += this.font.Size;
                }
            }

            return height;
        }

        /// <summary>
        /// Validates barcode data.
        /// </summary>
        /// <param name="rawData">Data to validate.</param>
        /// <returns>True of data is valid, false otherwise.</returns>
        protected internal override bool ValidateData(string rawData)
        {
            // Empty or null data counts as valid here; rendering then draws only the start and
            // stop symbols, if any.
            if (rawData == null || rawData.Length == 0)
            {
                return true;
            }

            //validate symbols
            for (int i = 0; i < rawData.Length; i++)
            {
                // Start, stop and checksum symbols are not part of allowedSymbols, so user data
                // cannot contain them.
                if (this.allowedSymbols.IndexOf((char)rawData[i]) == -1)
                {
                    return false;
                }
            }

            //validate length
            if (this.requiredLength != null)
            {
                for (int i = 0; i < this.requiredLength.Length; i++)
                {
                    if (rawData.Length == this.requiredLength[i])
                    {
                        return true;
                    }
                }

                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Renders barcode.
        /// </summary>
        protected internal override void Render()
        {
            string symbols = this.GetBarcodeSymbols();
            double width = this.GetBarcodeWidth() * this.xDimension;

            // Nothing is drawn, not even the background, when the width is zero.
            if (width == 0)
            {
                return;
            }

            double textWidth = 0;
            double textHeight = 0;

            double top = this.Height;
            double left = this.Width;
            double posY = this.Top + this.QuietZones.Top * this.xDimension;
            string text = this.GetBarcodeText();

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textWidth = this.font.GetTextWidth(text);
                textHeight = this.font.Size;
            }

            if (this.backgroundColor != null)
            {
                this.target.DrawRectangle(this.Left, this.Top, left, top, this.backgroundColor);
            }

            // Quiet zones are taken off before the text, so the text area is measured inside them.
            top -= (this.QuietZones.Top + this.QuietZones.Bottom) * this.xDimension;
            double heightBars = top;

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    // The extra 1 leaves a one-unit gap between bars and text.
                    heightBars = top - textHeight - 1;

                    if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        // With text on top, the bars move down by the text height plus the same
                        // gap.
                        posY += textHeight + 1;
                    }
                }
            }

            // Relative to Left; DrawSymbol adds Left itself.
            double offsetX = this.QuietZones.Left * this.xDimension;
            
            for (int i = 0; i < symbols.Length; i++)
            {
                double singleSymbolWidth = this.DrawSymbol(symbols[i], offsetX, posY, heightBars, this.xDimension);
                // The gap is also added after the last symbol, but that only moves offsetX and
                // does not change the drawn width.
                offsetX += singleSymbolWidth + this.intercharacterGapSize * this.xDimension;
            }

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign vertical = (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
                this.target.DrawString(text, this.font, this.Left, this.Top + this.QuietZones.Top * this.xDimension, width, top, textWidth, vertical, this.textColor, this.backgroundColor);
            }
        }

        /// <summary>
        /// Returns required width for symbol at given offset with given X,Y dimension.
        /// </summary>
        /// <param name="symbol">Symbol.</param>
        /// <param name="offsetX">Offset from left edge.</param>
        /// <param name="offsetY">Offset from top edge.</param>
        /// <param name="height">Height of the symbol.</param>
        /// <param name="xDimension">X-dimension of the symbol.</param>
        /// <returns>Width required to draw symbol.</returns>
        internal override double DrawSymbol(char symbol, double offsetX, double offsetY, double height, double xDimension)
        {
            // The indexer throws for a symbol missing from the dictionary, so every symbol passed
            // in must have been registered in Initialize.
            BarcodeSymbol symbolSetting = this.symbolTable[symbol];
            double offsetLeft = offsetX;
            offsetX += this.Left;

            if (symbolSetting != null)
            {
                for (int i = 0; i < symbolSetting.Pattern.Length; i++)
                {
                    // Even indices are bars and odd indices are spaces, so patterns must start
                    // with a bar.
                    if (i % 2 == 0)
                    {
                        // Each bar is narrowed by barWidthReduction and centred in its slot; bars
                        // that would end up with zero or negative width are skipped.
                        if (symbolSetting.Pattern[i] * xDimension - this.barWidthReduction > 0)
                        {
                            this.target.DrawRectangle(offsetX + this.barWidthReduction / 2, offsetY, symbolSetting.Pattern[i] * xDimension - this.barWidthReduction, height, this.barColor);
                        }
                    }

                    // Spaces and bars both advance by their full width, so the reduction never
                    // changes the symbol width.
                    offsetX += symbolSetting.Pattern[i] * xDimension;
                }
            }

            // Returns the width in page units, independent of where Left places the barcode.
            return offsetX - this.Left - offsetLeft;
        }

        /// <summary>
        /// Returns the width of given symbol id. Typically one dimensional bars.
        /// </summary>
        /// <param name="symbol">Symbol to calculate width for.</param>
        /// <returns>Width of the symbol with xDimension = 1</returns>
        internal virtual double GetSymbolWidth(char symbol)
        {
            BarcodeSymbol symbolSetting = this.symbolTable[symbol];

            if (symbolSetting == null)
            {
                return 0;
            }

            // Ratio 1 means the pattern bytes are read as exact module counts.
            return symbolSetting.GetWidth(1);
        }

        /// <summary>
        /// Returns barcode width for xDimension = 1.
        /// </summary>
        /// <returns>Barcode width with xDimension = 1.</returns>
        protected internal virtual double GetBarcodeWidth()
        {
            // Example: Codabar "1" encodes "A1B" with widths 10, 9 and 10, plus two gaps of 1 and
            // quiet zones of 2 each, giving 35 modules; times 0.864 that is 30.24 units.
            double width = this.QuietZones.Left;

            string symbols = this.GetBarcodeSymbols();

            for (int i = 0; i < symbols.Length; i++)
            {
                width += this.GetSymbolWidth(symbols[i]);

                // The gap is only between symbols, never after the last one.
                if (i != symbols.Length - 1)
                {
                    width += this.intercharacterGapSize;
                }
            }

            width += this.QuietZones.Right;
            return width;
        }

        /// <summary>
        /// Returns the symbol for given id.
        /// </summary>
        /// <param name="checkValue">The symbol.</param>
        /// <returns>The symbol for given id.</returns>
        protected char GetSymbolByValue(int checkValue)
        {
            // Returns the first match, so when several symbols share a value, the result depends
            // on the dictionary's enumeration order.
            foreach (KeyValuePair<char, BarcodeSymbol> symbolKeyValue in this.symbolTable)
            {
                if (symbolKeyValue.Value.Value == checkValue)
                {
                    return symbolKeyValue.Value.Symbol;
                }
            }

            // (char)0 means "no symbol"; callers treat it as absent.
            return (char)0;
        }

        /// <summary>
        /// Calculates checksum if needed.
        /// </summary>
        protected internal virtual char[] GetCheckSumSymbols()
        {
            return null;
        }

        /// <summary>
        /// Gets the barcode symbols to be encoded.
        /// </summary>
        /// <returns>String with barcode symbols.</returns>
        protected virtual string GetBarcodeSymbols()
        {
            char[] checkSumSymbols = null;
            string checkSumText = "";

            checkSumSymbols = this.GetCheckSumSymbols();

            if (checkSumSymbols != null)
            {
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    checkSumText += checkSumSymbols[i];
                }
            }

            // A start or stop symbol of (char)0 means the symbology has none, and
            // showStartStopCharacters can suppress them too.
            string startSymbol = this.startSymbol == (char)0 || !this.showStartStopCharacters ? "" : new String(this.startSymbol, 1);
            string stopSymbol = this.stopSymbol == (char)0 || !this.showStartStopCharacters ? "" : new String(this.stopSymbol, 1);
            // The checksum goes after the data and before the stop symbol.
            string barcodeSymbols = startSymbol + this.GetDataToEncode(this.data) + checkSumText + stopSymbol;
            return barcodeSymbols;
        }

        /// <summary>
        /// Gets the barcode symbols to be encoded.
        /// </summary>
        /// <returns>String with barcode symbols.</returns>
        protected virtual string GetBarcodeText()
        {
            // The caption never includes start or stop symbols; checksum characters appear only
            // when ShowCheckSum is set.
            string text = this.data;
            char[] checkSumSymbols = this.GetCheckSumSymbols();

            if (this.showCheckSum &&  checkSumSymbols != null)
            {
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    text += checkSumSymbols[i];
                }
            }

            return text;
        }

        /// <summary>
        /// Gets raw data to encode.
        /// </summary>
        /// <param name="originalData">Raw data. Original data supplied by user, prior modifying.</param>
        /// <returns>Final data to encode.</returns>
        protected virtual string GetDataToEncode(string originalData)
        {
            return originalData;
        }

        #endregion
    }
}
