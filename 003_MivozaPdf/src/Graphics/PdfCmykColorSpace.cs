using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PDF DeviceCMYK color space which allows colors to be defined using cyan, magenta, yellow and black components. For more information see "8.6.4.3 Device CMYK Colour Spaces" section in PDF 32000-1:2008.
    /// </summary>
    public class PdfCmykColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Initializes a new instance of the PdfCmykColorSpace class.
        /// </summary>
        public PdfCmykColorSpace()
            : base(PdfNames.DeviceCMYK)
        {            
            type = PdfColorSpaceType.Cmyk;
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // DeviceCMYK takes no parameters, so any two instances are treated as equal.
            return obj as PdfCmykColorSpace != null;
        }

        internal override string ColorspaceName
        {
            get
            {
                return "/DeviceCMYK";
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Equals ignores instance identity, but the base hash may not; equal spaces are only
            // sure to hash alike if the base hash does not depend on the instance.
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the number of components in the DeviceCMYK color space which is 4.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 4;
            }
        }

        internal override PdfColorSpaceType EffectiveType
        {
            get { return PdfColorSpaceType.Cmyk; }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            double r = 0, g = 0, b = 0;
            PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);

            // Adding 0.5 rounds to the nearest byte; r, g and b are expected to lie in 0..1.
            rgb[rgbOffset] = (byte)(r * 255 + 0.5);
            rgb[rgbOffset + 1] = (byte)(g * 255 + 0.5);
            rgb[rgbOffset + 2] = (byte)(b * 255 + 0.5);           
        }

        /// <summary>
        /// DeviceCMYK is already a base device space, so the four components are copied unchanged.
        /// </summary>
        internal override void GetColorComponents(double[] source, int sourceIndex, double[] destination, int destIndex)
        {            
            destination[destIndex] = source[sourceIndex];
            destination[destIndex + 1] = source[sourceIndex + 1];
            destination[destIndex + 2] = source[sourceIndex + 2];
            destination[destIndex + 3] = source[sourceIndex + 3];            
        }

        internal override PdfColor CreateColor(double[] comps)
        {
            PdfCmykColor color = new PdfCmykColor(comps[0], comps[1], comps[2], comps[3]);

            return color;
        } 
    }
}
