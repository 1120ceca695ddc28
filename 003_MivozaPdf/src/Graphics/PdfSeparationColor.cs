namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Separation color.
    /// </summary>
    public class PdfSeparationColor : PdfColor
    {
        double tint = 1;

        /// <summary>
        /// This constructor creates a separation color with the provided color space.
        /// </summary>
        public PdfSeparationColor(PdfSeparationColorSpace colorSpace) : base(colorSpace)
        {
            
        }

        /// <summary>
        /// Tint. Valid values are from 0.0 to 1.0. Where 0.0 corresponds to no colorant; 1.0 corresponds to the maximum amount of colorant.
        /// </summary>
        public double Tint
        {
            get
            {
                return tint;
            }
            set
            {
                // Out-of-range tints are clamped rather than rejected: setting -0.3 stores 0 and
                // 1.7 stores 1.
                tint = value;

                if (tint < 0)
                {
                    tint = 0;
                }

                if (tint > 1)
                {
                    tint = 1;
                }
            }
        }

        /// <summary>
        /// Determines whether this instance and another specified Object object have the same value. 
        /// </summary>
        /// <param name="obj">An Object to compare to this instance. </param>
        /// <returns>
        /// <b>True</b> if the value of the value parameter is the same as the value of this instance; otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            PdfSeparationColor color = (obj as PdfSeparationColor);
            if (color == null)
            {
                return false;
            }

            if (this.ColorSpace != color.ColorSpace)
            {
                return false;
            }

            // Color spaces are compared by reference, so two equal-looking separation spaces built
            // separately are not equal.
            return (color.Tint == this.Tint);
        }

        /// <summary>
        /// Returns the hash code for this object. 
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes only the tint, which stays consistent with Equals because equal colors always
            // share a tint.
            return this.tint.GetHashCode();
        }

        /// <summary>
        /// Writes one operand, the tint, for the SCN or scn operator and returns the count written.
        /// </summary>
        internal override int ToCosArray(double[] values, int offset)
        {
            // /Cs1 CS
            // /Cs1 cs
            // c SCN
            // c scn

            values[offset] = this.tint;

            return 1;
        }

        /// <summary>
        /// Make copy of this color object.
        /// </summary>
        public override PdfColor Copy()
        {
            PdfSeparationColor color = new PdfSeparationColor((this.ColorSpace as PdfSeparationColorSpace));
            // Copying through the property re-applies the clamp, which holds already since the
            // stored tint is always within 0..1.
            color.Tint = this.Tint;
            return color;
        }
    }
}
