using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// The class containing the utility functions for color operations.
    /// </summary>   
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public class PdfColorUtility
	{
        /// <summary>
        /// Initializes a new instance of the PdfColorUtility class.
        /// </summary>
        public PdfColorUtility()
        {                                              
        }

        /// <summary>
        /// The method converts the CMYK color into RGB.
        /// </summary>
        /// <param name="cmyk">An array of double containing the CMYK color.</param>
        /// <param name="cmykOffset">Offset within the CMYK color array at which to begin conversion from CMYK to RGB.</param>
        /// <param name="r">The red value.</param>
        /// <param name="g">The green value.</param>
        /// <param name="b">The blue value.</param>
		public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
		{
            // Complements of C, M, Y and K; each term below is a corner of the CMYK cube weighted
            // by its trilinear interpolation factor.
            double c1 = 1 - cmyk[cmykOffset];
            double m1 = 1 - cmyk[cmykOffset + 1];
            double y1 = 1 - cmyk[cmykOffset + 2];
            double k1 = 1 - cmyk[cmykOffset + 3];
            
            // see http://stackoverflow.com/questions/2167882/java-cmyk-to-rgb-next-iteration
            double tmp = c1 * m1 * y1 * k1;
            r = g = b = tmp;

            // Corners not listed here contribute 0 to that channel. The all-ink corner has no
            // term, so it maps to black.
            tmp = c1 * m1 * y1 * cmyk[cmykOffset + 3];
            r += 0.1373 * tmp;
            g += 0.1216 * tmp;
            b += 0.1255 * tmp;

            tmp = c1 * m1 * cmyk[cmykOffset + 2] * k1;
            r += tmp;
            g += 0.9490 * tmp;

            tmp = c1 * m1 * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            r += 0.1098 * tmp;
            g += 0.1020 * tmp;

            tmp = c1 * cmyk[cmykOffset + 1] * y1 * k1;
            r += 0.9255 * tmp;
            b += 0.5490 * tmp;

            tmp = c1 * cmyk[cmykOffset + 1] * y1 * cmyk[cmykOffset + 3];
            r += 0.1412 * tmp;

            tmp = c1 * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k1;
            r += 0.9294 * tmp;
            g += 0.1098 * tmp;
            b += 0.1412 * tmp;

            tmp = c1 * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            r += 0.1333 * tmp;

            tmp = cmyk[cmykOffset] * m1 * y1 * k1;
            g += 0.6784 * tmp;
            b += 0.9373 * tmp;

            tmp = cmyk[cmykOffset] * m1 * y1 * cmyk[cmykOffset + 3];
            g += 0.0588 * tmp;
            b += 0.1412 * tmp;

            tmp = cmyk[cmykOffset] * m1 * cmyk[cmykOffset + 2] * k1;
            g += 0.6510 * tmp;
            b += 0.3137 * tmp;

            tmp = cmyk[cmykOffset] * m1 * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            g += 0.0745 * tmp;

            tmp = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y1 * k1;
            r += 0.1804 * tmp;
            g += 0.1922 * tmp;
            b += 0.5725 * tmp;

            tmp = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y1 * cmyk[cmykOffset + 3];
            b += 0.0078 * tmp;

            tmp = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k1;
            r += 0.2118 * tmp;
            g += 0.2119 * tmp;
            b += 0.2235 * tmp;
		}

        internal static void RgbToCmyk(double c, double m, double y, out double r, out double g, out double b, out double k)
        {
            // Pure zero input is handled separately, because the general formula would divide by
            // zero when k is 1.
            if (c == 0 && m == 0 && y == 0)
            {
                r = g = b = 0.0;
                k = 1.0;
            }
            else
            {
                // k is 1 minus the largest of c, m and y. For example c = 0.8, m = 0.4, y = 0.2
                // gives k = 0.2 and r = 0, g = 0.5, b = 0.75.
                k = 1 - Math.Max(c, Math.Max(m, y));
                r = (1 - c - k) / (1 - k);
                g = (1 - m - k) / (1 - k);
                b = (1 - y - k) / (1 - k);
            }            
        }
	}
}
