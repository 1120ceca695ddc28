namespace Mivoza.Pdf.Graphics
{
    using System;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Base class for all barcode types.
    /// </summary>
    public abstract class PdfBarcode
    {
        /// <summary>
        /// PDF graphics interface.
        /// </summary>
        internal BarcodeGraphics renderer;

        /// <summary>
        /// Specifies left position of the barecode.
        /// </summary>
        protected double left;

        /// <summary>
        /// Specifies top position of the barecode.
        /// </summary>
        internal double topPosition;

        /// <summary>
        /// Background color of the barcode.
        /// </summary>
        protected PdfColor backgroundColor;

        /// <summary>
        /// Color of bars in barcode.
        /// </summary>
        protected PdfColor barColor;

        /// <summary>
        /// Text representation of data color.
        /// </summary>
        protected PdfColor textColor;

        /// <summary>
        /// Data for encoding.
        /// </summary>
        protected string data;

        /// <summary>
        /// Quiet zones of barcode.
        /// </summary>
        private PdfBarcodeQuietZones quietZones;

        /// <summary>
        /// X dimension.
        /// </summary>
        protected double xDimension;

        /// <summary>
        /// Y dimension.
        /// </summary>
        protected double yDimension;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBarcode"/> class.
        /// </summary>
        public PdfBarcode()
        {
            // Defaults are white background, black bars and text, and a quiet zone of 3 on every
            // side; subclasses may override the dimensions.
            this.backgroundColor = new PdfRgbColor(255, 255, 255);
            this.barColor = new PdfRgbColor(0, 0, 0);
            this.textColor = new PdfRgbColor(0, 0, 0);
            this.renderer = new BarcodeGraphics();
            this.xDimension = 0.864;
            this.yDimension = 50;
            this.quietZones = new PdfBarcodeQuietZones();
            // A single chained assignment keeps all four quiet zones equal until the caller
            // changes them through QuietZones.
            this.quietZones.Left = this.quietZones.Right = this.quietZones.Top = this.quietZones.Bottom = 3;
        }

        /// <summary>
        /// Gets or sets PDF graphics interface.
        /// </summary>
        internal BarcodeGraphics target => this.renderer;

        internal BarcodeGraphics resources => this.renderer;

        internal double Left => this.left;

        internal double Top => this.topPosition;

        internal double top => this.topPosition;

        internal double quietZoneWidth => this.quietZones.Left;

        internal double rightQuietZoneWidth => this.quietZones.Right;

        internal double lineExtensionTop => this.quietZones.Top;

        internal double lineExtensionDown => this.quietZones.Bottom;

        internal PdfGraphics Graphics
        {
            get
            {
                // The graphics target lives on the container, so RenderBars draws to whatever is
                // set here.
                return this.renderer.Graphics;
            }

            set
            {
                this.renderer.Graphics = value;
            }
        }

        /// <summary>
        /// Gets left quiet zone.
        /// </summary>
        internal double LeftQuietZone
        {
            get
            {
                return this.quietZones.Left;
            }
        }

        /// <summary>
        /// Gets right quiet zone.
        /// </summary>
        internal double RightQuietZone
        {
            get
            {
                return this.quietZones.Right;
            }
        }

        /// <summary>
        /// Gets top quiet zone.
        /// </summary>
        internal double TopQuietZone
        {
            get
            {
                return this.quietZones.Top;
            }
        }

        /// <summary>
        /// Gets bottom quiet zone.
        /// </summary>
        internal double BottomQuietZone
        {
            get
            {
                return this.quietZones.Bottom;
            }
        }

        /// <summary>
        /// Gets or sets left position of the barcode.
        /// </summary>
        internal double X
        {
            get
            {
                return this.left;
            }

            set
            {
                this.left = value;
            }
        }

        /// <summary>
        /// Gets or sets top position of the barcode.
        /// </summary>
        internal double Y
        {
            get
            {
                return this.topPosition;
            }

            set
            {
                this.topPosition = value;
            }
        }

        /// <summary>
        /// Gets width of barcode.
        /// </summary>
        public double Width
        {
            get
            {
                // Width is always computed by the subclass; this base returns 0 unless
                // GetActualWidth is overridden.
                return this.GetActualWidth();
            }
        }

        /// <summary>
        /// Gets height of barcode.
        /// </summary>
        public double Height
        {
            get
            {
                // Height is always computed by the subclass; this base returns 0 unless
                // GetActualHeight is overridden.
                return this.GetActualHeight();
            }
        }

        /// <summary>
        /// Gets or sets background color of the barcode.
        /// <value>
        /// Specify null for transparent color.
        /// </value>
        /// </summary>
        public PdfColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }

            set
            {
                this.backgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets bar color of the barcode.
        /// <value>
        /// Null values not supported.
        /// </value>
        /// </summary>
        public PdfColor BarColor
        {
            get
            {
                return this.barColor;
            }

            set
            {
                this.barColor = value;
            }
        }

        /// <summary>
        /// Gets or sets text data color of the barcode.
        /// <value>
        /// Null values not supported.
        /// </value>
        /// </summary>
        public PdfColor TextColor
        {
            get
            {
                return this.textColor;
            }

            set
            {
                this.textColor = value;
            }
        }

        /// <summary>
        /// Gets or sets data.
        /// <value>
        /// Null values not supported.
        /// </value>
        /// </summary>
        public string Data
        {
            get
            {
                return this.data;
            }

            set
            {
                // The value is passed to ValidateData before the field is set, so a rejected value
                // leaves the previous data unchanged.
                if (!this.ValidateData(value))
                {
                    throw new ArgumentOutOfRangeException("Data", "Unsupported characters in barcode data or invalid data length.");
                }

                this.data = value;
            }
        }

        /// <summary>
        /// Gets quiet zones.
        /// </summary>
        public PdfBarcodeQuietZones QuietZones
        {
            get
            {
                return this.quietZones;
            }
        }

        /// <summary>
        /// Gets or sets X dimension.
        /// </summary>
        public double XDimension
        {
            get
            {
                return this.xDimension;
            }

            set
            {
                // Zero is rejected as well as negatives, because every bar width is a multiple of
                // this value.
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
                }

                this.xDimension = value;
            }
        }

        /// <summary>
        /// Gets or sets Y dimension.
        /// </summary>
        public virtual double YDimension
        {
            get
            {
                return this.yDimension;
            }

            set
            {
                // Zero is rejected as well as negatives, because this value is the bar height.
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
                }

                this.yDimension = value;
            }
        }

        /// <summary>
        /// Initialize barcode internals.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Get actual width of barcode.
        /// </summary>
        /// <returns>Actual width ..</returns>
        protected virtual double GetActualWidth()
        {
            return 0.0;
        }

        /// <summary>
        /// Get actual height of barcode.
        /// </summary>
        /// <returns>Actual height ..</returns>
        protected virtual double GetActualHeight()
        {
            return 0.0;
        }

        /// <summary>
        /// Validate data parameter.
        /// </summary>
        /// <param name="rawData">Not null raw data.</param>
        /// <returns>Valid data.</returns>
        protected internal virtual bool ValidateData(string rawData)
        {
            // The base accepts any string; subclasses narrow the allowed characters and length.
            return true;
        }

        /// <summary>
        /// Render barcode on graphics interface.
        /// </summary>
        protected internal virtual void Render()
        {
        }

        /// <summary>
        /// Translates an X, Y coordinate into the equivalent value in the default user space system.
        /// </summary>
        /// <param name="directive">Directive type.</param>
        /// <param name="x">The X-coordinate of the point to transform.</param>
        /// <param name="y">The Y-coordinate of the point to transform.</param>
        /// <param name="scaleX">The X-scale value.</param>
        /// <param name="scaleY">The Y-scale value.</param>
        /// <returns>The equivalent value in the default user space system.</returns>
        internal virtual double DrawSymbol(char directive, double x, double y, double scaleX, double scaleY)
        {
            return 0;
        }

        /// <summary>
        /// Render bars.
        /// </summary>
        /// <param name="bars">Bars to render.</param>
        /// <param name="left">Bars left location.</param>
        /// <param name="top">Bars top location.</param>
        /// <param name="barWidth">Width of bar.</param>
        /// <param name="barHeight">Height of bar.</param>
        /// <param name="evenIsBar">Draw even bars if false.</param>
        /// <returns>Actual width of render bars.</returns>
        protected internal double RenderBars(byte[] bars, double left, double top, double barWidth, double barHeight, bool evenIsBar)
        {
            // The start position is kept so the total drawn width can be returned after left has
            // moved.
            double originalLeft = left;

            // When evenIsBar is true, elements 0, 2, 4 and so on are drawn and the odd ones are
            // gaps; when it is false, the odd ones are drawn instead.
            bool shouldDrawBar = evenIsBar;

            for (int i = 0; i < bars.Length; i++)
            {
                if (shouldDrawBar)
                {
                    // Each element is a width in modules, so a value of 3 with barWidth 0.864
                    // draws a rectangle 2.592 wide.
                    this.renderer.FillRectangle(left, top, bars[i] * barWidth, barHeight, this.barColor);
                }

                // Gaps advance the position too. A zero element moves nothing but still flips the
                // bar/gap state.
                left += bars[i] * barWidth;
                shouldDrawBar = !shouldDrawBar;
            }

            // For bars [2,1,3] and barWidth 1, the result is 6 whether or not the gaps were drawn.
            return left - originalLeft;
        }

        /// <summary>
        /// Get bars array.
        /// </summary>
        /// <param name="bitCode">Bits.</param>
        /// <param name="bitCount">Bits count.</param>
        /// <param name="barCount">Expected bar count.</param>
        /// <param name="stopBarWidth">Stop bar with(if set creates additional stop bar in width.</param>
        /// <returns>Bars. First bar gray bar.</returns>
        protected internal byte[] GetBarsArray(int bitCode, byte bitCount, int barCount, byte stopBarWidth)
        {
            // One extra slot is reserved at the end for the stop bar only when stopBarWidth is
            // non-zero.
            byte[] data = new byte[stopBarWidth > 0 ? barCount + 1 : barCount];

            // The array is filled from the end backwards, so the run of the lowest bits ends up
            // last.
            int i = data.Length - 1;

            if (stopBarWidth > 0)
            {
                // The stop bar is always the final element, after all runs taken from bitCode.
                data[i] = stopBarWidth;
                i--;
            }

            byte count = 0;
            // The first run starts with the value of bit 0, so the first iteration only counts it.
            int bit = bitCode & 1;

            // Bits are read from least to most significant, and each change of value closes one
            // run. barCount must equal the number of runs. If it is larger, the leading elements
            // stay 0; if it is smaller, the index goes below zero and an exception is thrown.
            for (int j = 0; j < bitCount; j++)
            {
                int newBit = (bitCode >> j) & 1;

                if (newBit == bit)
                {
                    count++;
                }
                else
                {
                    // A finished run length is stored and the next run starts with its first bit
                    // already counted. For example, bitCode 3 (binary 0011) with bitCount 4 gives
                    // two runs, [2,2].
                    data[i] = count;
                    i--;
                    count = 1;
                }

                bit = newBit;
            }

            // The last open run is written after the loop. With bitCount 0 this stores a width of
            // 0.
            data[i] = count;

            return data;
        }
    }
}
