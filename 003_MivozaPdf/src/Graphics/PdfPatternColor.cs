using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF pattern color
    /// </summary>
    public class PdfPatternColor : PdfColor
    {
        /// <summary>
        /// Initializes a new instance of PDF pattern based on specified pattern color space.
        /// </summary>
        /// <param name="colorSpace">The PDF pattern color space.</param>
        public PdfPatternColor(PdfPatternColorSpace colorSpace)
            : base(colorSpace)
        {

        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null for null input or for any other colour type, so both cases
            // return false below.
            PdfPatternColor color = obj as PdfPatternColor;

            if (color == null) 
                return false;

            // Two pattern colours are equal only when they share the same colour space instance.
            // Separate spaces built over the same pattern compare unequal.
            if (object.ReferenceEquals(ColorSpace, color.ColorSpace) == false) 
                return false;

            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override int ToCosArray(double[] values, int offset)
        {
            return 0;
        }

        /// <summary>
        /// Returns copy of this color.
        /// </summary>
        /// <returns>A copy of this color.</returns>
        public override PdfColor Copy()
        {
            // The copy reuses the same colour space instance, so the copy and the original compare
            // equal under Equals.
            PdfPatternColor pattern = new PdfPatternColor(this.ColorSpace as PdfPatternColorSpace);
            return pattern;
        }

    }
}
