using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PDF CalGray color color space which allows a grayscale color to be defined in a device independent way. For more information see "8.6.5.2 CalGray Colour Spaces" section in PDF 32000-1:2008.
    /// </summary>
	public class PdfCalGrayColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Used when wrapping an existing array read from the document, so nothing is written to
        /// it; element 1 is expected to be the parameter dictionary.
        /// </summary>
        internal PdfCalGrayColorSpace(PdfCosArray container)
            : base(container)
        {
            type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCalGrayColorSpace class with default white point and gamma settings.
        /// </summary>
        public PdfCalGrayColorSpace()
            : base(new PdfCosArray())
        {
            // Element 0 is the family name and element 1 the parameter dictionary; every accessor
            // below reads index 1, so this order must be kept.
            CosArray.Add(PdfNames.CalGray);
            CosArray.Add(new PdfCosDictionary());
            // WhitePoint is required by the CalGray dictionary, so a new space always gets one;
            // the setter rejects anything but three values.
            WhitePoint = new double[] { 0.9505, 1.0000, 1.0890 };
            Gamma = 1.0000;

            type = PdfColorSpaceType.CalGray;
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return CosColorSpaceObject as PdfCosArray;
            }
        }        
        
        /// <summary>
        /// Gets or sets array of three numbers specifying the tristimulus value, in the CIE 1931 XYZ space, of the diffuse white point.
        /// </summary>
        public double[] WhitePoint
        {
            get
            {
                double[] whitePoint = null;
                var cosDictionary = CosArray[1] as PdfCosDictionary;
                PdfCosArray cosWhitePoint = cosDictionary[PdfNames.WhitePoint] as PdfCosArray;
                if (cosWhitePoint != null) {
                    whitePoint = cosWhitePoint.LoadIcon();
                }

                return whitePoint;
            }
            set
            {
                // 3 comp 
                if(value == null || value.Length != 3) {
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                }
                var cosDictionary = CosArray[1] as PdfCosDictionary;
                cosDictionary[PdfNames.WhitePoint] = new PdfCosArray(value);
            }
        }
        
        /// <summary>
        /// Gets or sets array of three numbers specifying the tristimulus value, in the CIE 1931 XYZ space, of the diffuse black point.
        /// </summary>
        public double[] BlackPoint
        {
            get
            {
                double[] blackPoint = null;
                var cosDictionary = CosArray[1] as PdfCosDictionary;
                PdfCosArray cosBlackPoint = cosDictionary[PdfNames.BlackPoint] as PdfCosArray;
                if (cosBlackPoint != null)
                {
                    blackPoint = cosBlackPoint.LoadIcon();
                }
                return blackPoint;
            }
            set
            {
                // if null then just set it to default                
                if(value != null && value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                }

                var cosDictionary = CosArray[1] as PdfCosDictionary;
                if(value != null)
                {
                    cosDictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
                }
                else
                {
                    cosDictionary[PdfNames.BlackPoint] = null;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a gamma. A positive number specifying the gamma exponent of the gray component.
        /// </summary>
        public double Gamma
        {
            get
            {
                var cosDictionary = CosArray[1] as PdfCosDictionary;
                // A missing Gamma entry reads as 1.0, so a gray value passes through unchanged
                // before the XYZ step.
                return cosDictionary.GetEntryAsNumber("/Gamma", 1.0);
            }
            set
            {

                var cosDictionary = CosArray[1] as PdfCosDictionary;
                cosDictionary[PdfNames.Gamma] = new PdfCosNumber(value);
            }
        }
        /// <summary>
        /// Gets the number of components in the CalGray color space which is 1.
        /// </summary>
		public override int ColorComponentCount
        {
            get { return 1; }
        }

        internal override PdfColorSpaceType EffectiveType
        {
            get { return PdfColorSpaceType.Gray; }
        }

        /// <summary>
        /// The gray value is raised to Gamma and then scales the white point into XYZ.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            double[] whitePoint = WhitePoint;
            // Gray A raised to Gamma scales each white point component; with the default white point,
            // Gamma 1.0 and A = 0.5 this gives X = 0.475, Y = 0.5, Z = 0.545.
            double gray = Math.Pow(color[colorOffset], Gamma);
            double a = whitePoint[0] * gray;
            double b = whitePoint[1] * gray;
            double c = whitePoint[2] * gray;

            double[] tmp = new double[3];
            // Linear XYZ to linear sRGB matrix; the results can fall outside 0..1 and are clamped
            // after the transfer curve.
            tmp[0] = a * 3.2410 - b * 1.5374 - c * 0.4986;
            tmp[1] = -a * 0.9692 + b * 1.8760 - c * 0.0416;
            tmp[2] = a * 0.0556 - b * 0.2040 + c * 1.0570;

            for (int i = 0; i < 3; i++)
            {
                // sRGB transfer curve: linear below 0.0031308, power 1/2.4 above. Clamping comes
                // after, because a negative input would make Math.Pow return NaN.
                tmp[i] = tmp[i] <= 0.0031308 ? (12.92 * tmp[i]) : (1.055 * Math.Pow(tmp[i], (1 / 2.4)) - 0.055);
                tmp[i] = tmp[i] > 1 ? 1 : (tmp[i] < 0 ? 0 : tmp[i]);
            }

            // Adding 0.5 before the cast rounds to the nearest byte; the clamp above keeps the
            // value within 0..255.
            rgb[rgbOffset] = (byte)(255 * tmp[0] + 0.5);
            rgb[rgbOffset + 1] = (byte)(255 * tmp[1] + 0.5);
            rgb[rgbOffset + 2] = (byte)(255 * tmp[2] + 0.5);
        }        

        /// <summary>
        /// Same path as ConvertToRgb, but it ends in one gray value, which matches EffectiveType
        /// reporting Gray.
        /// </summary>
        internal override void GetColorComponents(double[] source, int sourceIndex, double[] destination, int destIndex)
        {
            double[] whitePoint = WhitePoint;
            double gray = Math.Pow(source[sourceIndex], Gamma);
            double a = whitePoint[0] * gray;
            double b = whitePoint[1] * gray;
            double c = whitePoint[2] * gray;

            double[] tmp = new double[3];
            tmp[0] = a * 3.2410 - b * 1.5374 - c * 0.4986;
            tmp[1] = -a * 0.9692 + b * 1.8760 - c * 0.0416;
            tmp[2] = a * 0.0556 - b * 0.2040 + c * 1.0570;

            for (int i = 0; i < 3; i++)
            {
                tmp[i] = tmp[i] <= 0.0031308 ? (12.92 * tmp[i]) : (1.055 * Math.Pow(tmp[i], (1 / 2.4)) - 0.055);
                tmp[i] = tmp[i] > 1 ? 1 : (tmp[i] < 0 ? 0 : tmp[i]);
            }

            // The weights add up to 1.0, so white (1,1,1) maps to gray 1.0.
            destination[destIndex] = 0.210 * tmp[0] + 0.720 * tmp[1] + 0.070 * tmp[2];
        }

        internal override PdfColor CreateColor(double[] comps)
        {
            PdfCalGrayColor color = new PdfCalGrayColor(this);
            color.Gray = comps[0];
            return color;
        }
    }
}
