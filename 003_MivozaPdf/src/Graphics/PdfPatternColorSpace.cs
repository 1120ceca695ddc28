using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF pattern color space.
    /// </summary>
    public class PdfPatternColorSpace : PdfColorSpace
    {
        private PdfPattern _pattern;

        /// <summary>
        /// Initializes a new instance of PDF pattern color space based on specified PDF pattern.
        /// </summary>
        public PdfPatternColorSpace(PdfPattern pattern)
            : base(new PdfCosArray())
        {
            // The pattern is stored as given; this constructor performs no null check.
            this._pattern = pattern;

            type = PdfColorSpaceType.Pattern;
            // Pattern colours are set with the SCN and scn operators, which accept a pattern name
            // operand.
            strokeOperator = "SCN";
            fillOperator = "scn";

            // The family name must come first in the array, followed by the underlying colour
            // space. Adding these entries in the other order would produce an invalid colour space
            // array.
            this.CosArray.Add(PdfNames.Pattern);
            this.CosArray.Add(PdfNames.DeviceRGB);
        }

        internal PdfCosArray CosArray
        {
            // Returns the same array passed to the base constructor, so additions here change the
            // written colour space.
            get { return this.CosColorSpace as PdfCosArray; }
        }

        /// <summary>
        /// Gets value indicating PDF pattern in color space.
        /// </summary>
        public PdfPattern Pattern
        {
            get { return this._pattern; }
        }

        internal override PdfColor CreateColor(double[] colorValues)
        {
            // The colour values passed in are ignored; every call returns a new pattern colour
            // bound to this space.
            return new PdfPatternColor(this);
        }
    }
}
