using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Cos = Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents stitching type of PDF function.
    /// </summary>
    /// <remarks>
    /// <para>Stitching functions incorporate a number of subfunctions to form a "stitched" function.</para>
    /// <para>For more information on stitching function type, see PDF Reference Manual, Version 1.6, Section 3.9.4, "Type 3 (Stitching) Functions".</para>
    /// </remarks>
    public class PdfStitchingFunction : PdfFunction
    {
        /// <summary>
        /// A collection of 1-input functions that make up the stitching function.
        /// </summary>
        protected PdfFunctionCollection functions;

        internal PdfStitchingFunction(Cos.PdfCosDictionary dictionary) : base(dictionary)
        {
            Cos.PdfCosArray functionsArray = CosDictionary[PdfNames.Functions] as Cos.PdfCosArray;

            if (functionsArray == null)
            {
                functionsArray = new Cos.PdfCosArray();
                CosDictionary[PdfNames.Functions] = functionsArray;
            }

            functions = new PdfFunctionCollection(functionsArray);
        }

        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.PdfFunctions.PdfStitchingFunction class.
        /// </summary>
        public PdfStitchingFunction()
        {
            Cos.PdfCosArray functionsArray = new Cos.PdfCosArray();
            CosDictionary[PdfNames.Functions] = functionsArray;
            functions = new PdfFunctionCollection(functionsArray);
            CosDictionary[PdfNames.FunctionType] = new Cos.PdfCosNumber(3);
        }

        /// <summary>
        /// Gets collection of 1-input functions.
        /// </summary>
        public PdfFunctionCollection Functions
        {
            get
            {
                return functions;
            }
        }

        /// <summary>
        /// Gets an array of k – 1 numbers that, in combination with Domain, define the intervals to which each function from the Functions array applies.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null.</exception>
        public double[] Bounds
        {
            get
            {
                double[] bounds = null;
                Cos.PdfCosArray boundsArray = CosDictionary[PdfNames.Bounds] as Cos.PdfCosArray;
                if (boundsArray != null)
                {
                    bounds = boundsArray.LoadIcon();
                }

                return bounds;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }

                CosDictionary[PdfNames.Bounds] = new Cos.PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets an array of 2k numbers that, taken in pairs, map each subset of the domain defined by Domain and Bounds into the domain of the corresponding function.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null.</exception>
        public double[] Encode
        {
            get
            {
                double[] encode = null;
                Cos.PdfCosArray encodeArray = CosDictionary[PdfNames.Encode] as Cos.PdfCosArray;
                if (encodeArray != null)
                {
                    encode = encodeArray.LoadIcon();
                }

                return encode;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Encode");
                }

                CosDictionary[PdfNames.Encode] = new Cos.PdfCosArray(value);
            }
        }

        /// <inheritdoc />
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            int i; double intervalStart, intervalEnd;
            int n = functions.Count;
            double[] bounds = Bounds;
            double[] domain = Domain;
            double[] encode = Encode;

            if (encode == null)
            {
                encode = new double[2 * n];
                for (i = 0; i < n; i++)
                {
                    encode[2 * i] = 0;
                    encode[2 * i + 1] = 1;
                }
            }

            input[0] = input[0] > domain[1] ? domain[1] : (input[0] < domain[0] ? domain[0] : input[0]);
            for (i = 0; i < n - 1; i++)
            {
                if (input[0] < bounds[i])
                {
                    break;
                }
            }

            if (i == 0 && n == 1)
            {
                intervalStart = domain[0];
                intervalEnd = domain[1];
            }
            else if (i == 0)
            {
                intervalStart = domain[0];
                intervalEnd = bounds[0];
            }
            else if (i == (n - 1))
            {
                intervalStart = bounds[n - 2];
                intervalEnd = domain[1];
            }
            else
            {
                intervalStart = bounds[i - 1];
                intervalEnd = bounds[i];
            }

            input[0] = MathHelper.Interpolate(input[0], intervalStart, intervalEnd, encode[2 * i], encode[2 * i + 1]);
            return functions[i].Calculate(input);
        }
    }
}
