using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Provides method to evaluate exponential function.
	/// </summary>
	public class PdfExponentialFunction : PdfFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfExponentialFunction"/> class.
		/// </summary>
		/// <param name="cosDictionary">The function dictionary.</param>
		internal PdfExponentialFunction(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="PdfExponentialFunction"/> class.
		/// </summary>
		public PdfExponentialFunction()
		{
			this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfExponentialFunction"/> class with default settings.
		/// </summary>
		/// <param name="useDefaults">Not used.</param>
		internal PdfExponentialFunction(bool useDefaults)
			: this()
		{
			// The default Range has four pairs and C0 four zeros, which gives four outputs; with
			// no C1 stored, Calculate uses ones for it.
			this.Domain = new double[2] { 0, 1 };
			this.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
			this.Exponent = 1;
			double[] c0 = new double[4];
			this.C0 = c0;
			this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="PdfExponentialFunction"/> class.
		/// </summary>
		/// <param name="c0">An array of n numbers defining the function result when x = 0.0. </param>
		/// <param name="c1">An array of n numbers defining the function result when x = 1.0. </param>
		/// <param name="exponent">The interpolation exponent. Each input value x will return n values.</param>
		public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
		{
			this.C0 = c0;
			this.C1 = c1;
			this.Exponent = exponent;
			this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		#region function properties

		/// <summary>
		/// Gets or sets An array of n numbers defining the function result when x = 0.0.
		/// </summary>
		public double[] C0
		{
			get
			{
				double[] returnValue = null;
				PdfCosArray cosC0 = this.CosDictionary[PdfNames.C0] as PdfCosArray;

				if (cosC0 != null)
				{
					returnValue = cosC0.LoadIcon();
				}

				return returnValue;
			}

			set
			{
				if (value != null)
				{
					this.CosDictionary[PdfNames.C0] = new PdfCosArray(value);
				}
				else
				{
					this.CosDictionary[PdfNames.C0] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets array of n numbers defining the function result when x = 1.0.
		/// </summary>
		public double[] C1
		{
			get
			{
				double[] returnValue = null;
				PdfCosArray cosC1 = this.CosDictionary[PdfNames.C1] as PdfCosArray;
				if (cosC1 != null)
				{
					returnValue = cosC1.LoadIcon();
				}

				return returnValue;
			}

			set
			{
				if (value != null)
				{
					this.CosDictionary[PdfNames.C1] = new PdfCosArray(value);
				}
				else
				{
					this.CosDictionary[PdfNames.C1] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the interpolation exponent.
		/// </summary>
		public double Exponent
		{
			get
			{
				// A missing N reads as 0, and x to the power 0 is 1, so the result is C1 for any
				// input.
				return this.CosDictionary.GetEntryAsNumber("/N", 0);
			}

			set
			{
				this.CosDictionary[PdfNames.N] = new PdfCosNumber(value);
			}
		}

		#endregion

		/// <summary>
		/// Gets the number of return values.
		/// </summary>
		internal override int OutputCount
		{
			get
			{
				int returnValue = base.OutputCount;

				// With no Range the output count comes from the C0 length, then the C1 length, and
				// otherwise is 1.
				if (returnValue == 0)
				{
					double[] c0 = this.C0;
					if (c0 != null)
					{
						returnValue = c0.Length;
					}
					else
					{
						double[] c1 = this.C1;
						if (c1 != null)
						{
							returnValue = c1.Length;
						}
						else
						{
							returnValue = 1;
						}
					}
				}

				return returnValue;
			}
		}

		/// <summary>
		/// Calculates function's output using specified input.
		/// </summary>
		/// <param name="input">Input.</param>
		/// <returns>Result.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			int outputCount = this.OutputCount;

			double[] C0 = this.C0;
			if (C0 == null)
			{
				// Missing C0 is treated as all zeros and missing C1 as all ones, and missing Range
				// clamps each output to the range 0 to 1.
				C0 = new double[outputCount];
			}

			double[] C1 = this.C1;
			if (C1 == null)
			{
				C1 = new double[outputCount];
				for (int i = 0; i < C1.Length; i++)
				{
					C1[i] = 1;
				}
			}

			double[] range = this.Range;
			if (range == null)
			{
				range = new double[2 * outputCount];
				for (int i = 0; i < range.Length; i += 2)
				{
					range[i] = 0;
					range[i + 1] = 1;
				}
			}

			// Domain has no fallback here, so a function with no Domain fails when clamping below.
			double[] domain = this.Domain;

			double exponent = this.Exponent;

			// Only the first input is used, and it is clamped into the Domain range; for example
			// with Domain 0 to 1, an input of 1.5 becomes 1.
			double x = input[0] > domain[1] ? domain[1] : input[0] < domain[0] ? domain[0] : input[0];
			double x1 = System.Math.Pow(x, exponent);

			double[] returnValue = new double[outputCount];
			for (int i = 0; i < outputCount; ++i)
			{
				// Linear blend by x to the power N; for example C0 0, C1 10, N 2 and x 0.5 give
				// 2.5, then clamped to the Range pair.
				returnValue[i] = C0[i] + x1 * (C1[i] - C0[i]);
				returnValue[i] = returnValue[i] > range[2 * i + 1] ? range[2 * i + 1] : returnValue[i] < range[2 * i] ? range[2 * i] : returnValue[i];
			}

			return returnValue;
		}
	}
}
