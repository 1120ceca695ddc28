using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents RGB color space
    /// </summary>
    public class PdfRgbColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Initialize new instance of <see cref="PdfRgbColorSpace"/> class.
        /// </summary>
        public PdfRgbColorSpace()
            : base(PdfNames.DeviceRGB)
        {
            // The type is set after the base constructor, which receives only the DeviceRGB name.
            type = PdfColorSpaceType.Rgb;
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // This space has no state of its own, so any two PdfRgbColorSpace instances compare
            // equal.
            PdfRgbColorSpace csp = obj as PdfRgbColorSpace;

            if (csp == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serves as a hash function
        ///            for the current System.Object.
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override string ColorspaceName
        {
            get
            {
                return "/DeviceRGB";
            }
        }

        /// <summary>
        /// Gets number of components for color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 3;
            }
        }

        internal override PdfColorSpaceType EffectiveType
        {
            get
            {
                return PdfColorSpaceType.Rgb;
            }
        }

        /// <summary>
        /// Converts color values to RGB color values
        /// </summary>
        /// <param name="color">Color values</param>
        /// <param name="colorOffset">Color values offset</param>
        /// <param name="rgb">RGB color array</param>
        /// <param name="rgbOffset">RGB array offset where color values will be written</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Scales 0..1 to 0..255 and rounds half up. For example, 0.5 * 255 + 0.5 = 128. Inputs
            // are expected to lie within 0..1.
            rgb[rgbOffset] = (byte)(color[colorOffset] * 255 + 0.5);
            rgb[rgbOffset + 1] = (byte)(color[colorOffset + 1] * 255 + 0.5);
            rgb[rgbOffset + 2] = (byte)(color[colorOffset + 2] * 255 + 0.5);
        }

        internal override void GetColorComponents(double[] sourceColor, int sourceOffset, double[] destinationColor, int destinationOffset)
        {
            // DeviceRGB needs no transform, so the three components are copied unchanged.
            destinationColor[destinationOffset] = sourceColor[sourceOffset];
            destinationColor[destinationOffset + 1] = sourceColor[sourceOffset + 1];
            destinationColor[destinationOffset + 2] = sourceColor[sourceOffset + 2];
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // Only an array of exactly three components is used, with the same rounding as
            // ConvertToRgb; for example, {1, 0, 0.5} gives (255, 0, 128). A null array or any
            // other length gives black.
            var color = components != null && components.Length == 3 ? new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5)) : new PdfRgbColor();
            return color;
        }
    }
}
