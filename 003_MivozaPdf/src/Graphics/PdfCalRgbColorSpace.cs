using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the PDF CalRGB color color space which allows a RGB color to be defined in a device independent way. For more information see "8.6.5.3 CalRGB Colour Spaces" section in PDF 32000-1:2008.
	/// </summary>
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
        /// <summary>
        /// Shared scratch buffer, so concurrent conversions on the same color space instance would
        /// overwrite each other's values. Only the first three slots are used.
        /// </summary>
        double[] data; // used to convert colors to rgb to avoid creating new arrays       

        internal PdfCalRgbColorSpace(PdfCosArray container)
            : base(container)
        {
            type = PdfColorSpaceType.CalRgb;
            data = new double[32];
        }

		/// <summary>
		/// Initializes a new instance of the PdfCalRgbColorSpace class with default white point settings.
		/// </summary>
		public PdfCalRgbColorSpace() : base(new PdfCosArray())
		{
            // Element 0 is the family name and element 1 the dictionary that every accessor reads
            // at index 1.
            CosArray.Add(PdfNames.CalRGB);
            CosArray.Add(new PdfCosDictionary());
            WhitePoint = new double[] { 0.9505, 1.0000, 1.0890 };

            type = PdfColorSpaceType.CalRgb;
            data = new double[32];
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
				if (cosWhitePoint != null)
				{
					whitePoint = cosWhitePoint.LoadIcon();
				}

				return whitePoint;
			}
			set
			{
				// 3 comp 
				if(value == null || value.Length != 3)
				{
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
        /// Gets or sets an array of three numbers R, G, B, specifying the gamma exponents for the color components.
		/// </summary>
        public double[] Gamma
		{
			get
			{
				double[] gamma = null;
                var cosDictionary = CosArray[1] as PdfCosDictionary;
				PdfCosArray cosGamma = cosDictionary[PdfNames.Gamma] as PdfCosArray;
				if (cosGamma != null)
				{
					gamma = cosGamma.LoadIcon();
				}

				return gamma;
			}
			set
			{
				// 3 comp 
				if(value != null && value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("Gamma", "Gamma array must have 3 elements.");
				}

                var cosDictionary = CosArray[1] as PdfCosDictionary;
				if(value != null)
				{
					cosDictionary[PdfNames.Gamma] = new PdfCosArray(value);
				}
				else
				{
					cosDictionary[PdfNames.Gamma] = null;
				}
			}
		}

        /// <summary>
        /// Gets or sets a 3x3 matrix specifying the linear interpretation of the decoded CIE A B C color components.
        /// </summary>
        public double[] Matrix
        {
            get
            {
                double[] matrix = null;
                var cosDictionary = CosArray[1] as PdfCosDictionary;
                var cosMatrix = cosDictionary[PdfNames.Matrix] as PdfCosArray;
                if (cosMatrix != null)
                {
                    matrix = cosMatrix.LoadIcon();
                }
                return matrix;
            }
            set
            {
                // 9 comp 
                if (value != null && value.Length != 9)
                {
                    throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 9 elements.");
                }

                var cosDictionary = CosArray[1] as PdfCosDictionary;
                if (value != null)
                {
                    cosDictionary[PdfNames.Matrix] = new PdfCosArray(value);
                }
                else
                {
                    cosDictionary[PdfNames.Matrix] = null;
                }
            }
        }
        
        /// <summary>
        /// Gets the number of components in the CalRGB color space which is 3.
        /// </summary>
		public override int ColorComponentCount
        {
            // Gets the number of components in the CalRGB color space. CalRGB color space requires 3 components.
            get { return 3; }
        }

        internal override PdfColorSpaceType EffectiveType
        {
            get { return PdfColorSpaceType.Rgb; }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Gamma and Matrix are read from the dictionary on every call; a missing entry falls
            // back to identity behaviour.
            double[] gamma = Gamma;
            
            // default gamma in case none is specified
            if(gamma == null)
            {
                gamma = new double[] {1.0, 1.0, 1.0};
            }        

            Array.Copy(color, colorOffset, data, 0, 3);                                        

            int i;
            for(i=0; i<3; i++)
            {
                // Each component is first quantized to 0..255 before gamma is applied, so the
                // result is limited to 8-bit precision. For example 0.5 becomes 128, then 128/255
                // raised to the gamma.
                data[i] = (int)(255*data[i] + 0.5);
                data[i] = (int)(255*(Math.Pow((data[i]/255), gamma[i])) + 0.5);
                data[i] = data[i]/255;
            }                                    

            // default in case matrix is not specified
            double[] matrix = Matrix;
            if(matrix == null)
            {
                matrix = new double[] {1, 0, 0, 0, 1, 0, 0, 0, 1};
            }

            double matrixX, matrixY, matrixZ; // X = [0], Y = [1], Z = [2]
            // The matrix is stored column by column as XA YA ZA XB ..., so X uses indices 0, 3 and
            // 6.
            matrixX = matrix[0] * data[0] + matrix[3] * data[1] + matrix[6] * data[2];
            matrixY = matrix[1] * data[0] + matrix[4] * data[1] + matrix[7] * data[2];
            matrixZ = matrix[2] * data[0] + matrix[5] * data[1] + matrix[8] * data[2];
            double[] tmp = new double[3];

            // Linear XYZ to linear sRGB conversion. The sign on matrixZ in the green row differs
            // from the CalGray version of this step.
            tmp[0] = matrixX * 3.240479 - matrixY * 1.53715 - matrixZ * 0.498535;
            tmp[1] = -matrixX * 0.969256 + matrixY * 1.875992 + matrixZ * 0.041556;
            tmp[2] = matrixX * 0.055648 - matrixY * 0.204043 + matrixZ * 1.057311;

            for (i=0; i<3; i++)
            {
                // Clamping comes after the transfer curve because negative values take the linear
                // branch, while NaN can only come from Math.Pow on a negative input.
                tmp[i] = (tmp[i] <= 0.0031308) ? (12.92 * tmp[i]) : (1.055 * Math.Pow(tmp[i], (1/2.4000)) - 0.055);
                tmp[i] = tmp[i] > 1 ? 1 : (tmp[i] < 0 ? 0 : tmp[i]);
            }

            rgb[rgbOffset] = (byte)(255 * tmp[0] + 0.5);
            rgb[rgbOffset + 1] = (byte)(255 * tmp[1] + 0.5);
            rgb[rgbOffset + 2] = (byte)(255 * tmp[2] + 0.5);
        }        

        /// <summary>
        /// Fills three destination slots with sRGB values in 0..1, which matches EffectiveType
        /// reporting Rgb.
        /// </summary>
        internal override void GetColorComponents(double[] source, int sourceIndex, double[] destination, int destIndex)
        {                           
            double[] gamma = Gamma;
            
            // default gamma in case none is specified
            if(gamma == null)
            {
                gamma = new double[] {1.0, 1.0, 1.0};
            }        

            Array.Copy(source, sourceIndex, data, 0, 3);                                        

            int i;
            for(i=0; i<3; i++)
            {
                data[i] = (int)(255*data[i] + 0.5);
                data[i] = (int)(255*(Math.Pow((data[i]/255), gamma[i])) + 0.5);
                data[i] = data[i]/255;
            }                                    

            // default in case matrix is not specified
            double[] matrix = Matrix;
            if(matrix == null)
            {
                matrix = new double[] {1, 0, 0, 0, 1, 0, 0, 0, 1};
            }

            double matrixX, matrixY, matrixZ; // X = [0], Y = [1], Z = [2]
            matrixX = matrix[0] * data[0] + matrix[3] * data[1] + matrix[6] * data[2];
            matrixY = matrix[1] * data[0] + matrix[4] * data[1] + matrix[7] * data[2];
            matrixZ = matrix[2] * data[0] + matrix[5] * data[1] + matrix[8] * data[2];

            destination[destIndex] = matrixX * 3.240479 - matrixY * 1.53715 - matrixZ * 0.498535;
            destination[destIndex + 1] = -matrixX * 0.969256 + matrixY * 1.875992 + matrixZ * 0.041556;
            destination[destIndex + 2] = matrixX * 0.055648 - matrixY * 0.204043 + matrixZ * 1.057311;

            for (i=0; i<3; i++)
            {
                destination[destIndex + i] = (destination[destIndex + i] <= 0.0031308) ? (12.92 * destination[destIndex + i]) 
                    : (1.055 * Math.Pow(destination[destIndex + i], (1 / 2.4000)) - 0.055);
                destination[destIndex + i] = destination[destIndex + i] > 1 ? 1 : (destination[destIndex + i] < 0 ? 0 : destination[destIndex + i]);
            }
        }

        internal override PdfColor CreateColor(double[] comps)
        {
            PdfCalRgbColor color = new PdfCalRgbColor(this);
            // These setters throw for components outside 0..1.
            color.Red = comps[0];
            color.Green = comps[1];
            color.Blue = comps[2];

            return color;
        }       
	}

}
