using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Pharmacode bar code.
    /// </summary>
    public class PdfPharmacodeBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// The narrow to wide ratio.
        /// </summary>
        protected double wideToNarrowRatio;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPharmacodeBarcode"/> class.
        /// </summary>
        public PdfPharmacodeBarcode() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPharmacodeBarcode"/> class.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfPharmacodeBarcode(string data) : base(data) 
        {
        }

        /// <summary>
        /// Gets or sets the ratio between wide and narrow.
        /// </summary>
        public double WideToNarrowRatio
        {
            get
            {
                return this.wideToNarrowRatio;
            }
            set
            {
                this.wideToNarrowRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the intercharacter space size.
        /// </summary>
        public double IntercharacterSpaceSize
        {
            get
            {
                return this.intercharacterGapSize;
            }
            set
            {
                this.intercharacterGapSize = value;
            }
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = '\0';        //no start char
            this.stopSymbol = '\0';         //no stop char
            // Initialize fixes the bar sizes here; WideToNarrowRatio and IntercharacterSpaceSize
            // can change them afterward.
            this.xDimension = 1.44f;        //fixed value of X-dimension parameter
            this.wideToNarrowRatio = 3.0f;  //fixed value of W/N ratio parameter
            this.intercharacterGapSize = 2.8f;  //fixed value of gap parameter 
            this.allowedSymbols = "0123456789";

            // Only the first byte is read: a value above 1 draws a wide bar, so '0' is wide and
            // '1' is narrow.
            this.symbolTable['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('0', 0, new byte[] { 3 });
            this.symbolTable['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('1', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Overridable method. Shows symbols one by one.
        /// </summary>
        /// <param name="currentSymbol">Current symbol.</param>
        /// <param name="x">Current x - position.</param>
        /// <param name="y">Level of drawing bar.</param>
        /// <param name="height">Parameter for drawing bar - z.</param>
        /// <param name="narrowWidth">Parameter for drawing bar - x.</param>
        /// <returns>Actual width.</returns>
        internal override double DrawSymbol(char currentSymbol, double x, double y, double height, double narrowWidth)
        {
            Mivoza.Pdf.Pcl.BarcodeSymbol symbol = this.symbolTable[currentSymbol];
            double actualWidth = x;
            // The returned width is measured from the x passed in, so the left offset is added
            // here and subtracted again at the end.
            x += this.left;

            if (symbol.LoadPane[0] > 1)
            {
                //draw wide bar
                this.renderer.FillRectangle(x + this.barWidthReduction / 2.0f, y, (narrowWidth * this.wideToNarrowRatio) - this.barWidthReduction, height, this.barColor);
                x += narrowWidth * this.wideToNarrowRatio;
            }
            else
            {
                //draw narrow bar
                this.renderer.FillRectangle(x + this.barWidthReduction / 2.0f, y, narrowWidth - this.barWidthReduction, height, this.barColor);
                x += narrowWidth;
            }

            return x - this.left - actualWidth; //return actual width
        }

        /// <summary>
        /// Gets the data to encode.
        /// </summary>
        /// <param name="originalData">The original data.</param>
        /// <returns>The data to encode.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder tempResult = new StringBuilder();
            // Assumes ValidateData has already passed, so the value is in 3..131070 and the parse
            // succeeds.
            int value = int.Parse(originalData);

            // Uses bijective base-2 digits: an even value becomes a wide bar, and the value
            // becomes (v - 2) / 2; an odd value becomes narrow, and the value becomes (v - 1) / 2.
            // Example: 3 gives "11" (two narrow bars), 4 gives "10".
            while (value != 0)
            {
                if (value % 2 == 0)
                {
                    tempResult.Insert(0, "0");
                    value = (value - 2) / 2;
                }
                else
                {
                    tempResult.Insert(0, "1");
                    value = (value - 1) / 2;
                }
            }

            return tempResult.ToString();
        }

        /// <summary>
        /// Validates the data for current barcode type.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <returns>
        /// <c>true</c> if data is valid; otherwise, <c>false</c>.
        /// </returns>
        protected internal override bool ValidateData(string rawData)
        {
            bool tempResult = base.ValidateData(rawData);

            if (tempResult)
            {
                int val;
                // 3 is the smallest value that gives two bars, and 131070 gives sixteen wide bars.
                // A value outside this range, or one that does not parse, is rejected.
                tempResult = int.TryParse(rawData, out val) && val >= 3 && val <= 131070;
            }

            return tempResult;
        }
    }
}
