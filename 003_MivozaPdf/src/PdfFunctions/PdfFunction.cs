using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Base class for PDF functions.
	/// </summary>
	public abstract class PdfFunction
	{
		private PdfCosDictionary cosDictionary;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFunction"/> class.
		/// </summary>
		/// <param name="cosDictionary">Function cosDictionary.</param>
		internal PdfFunction(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="PdfFunction"/> class.
		/// </summary>
		public PdfFunction()
		{
			cosDictionary = new PdfCosDictionaryContainer();
		}

		/// <summary>
		/// Gets or sets underlying cos dictionary.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get { return cosDictionary; }
			set { cosDictionary = value; }
		}

		/// <summary>
		/// Gets number of input arguments.
		/// </summary>
		internal int InputCount
		{
			// Domain and Range hold min and max pairs, so the number of inputs and outputs is half
			// the array length; a missing array counts as zero.
			get
			{
				if (Domain == null)
				{
					return 0;
				}

				return Domain.Length / 2;
			}
		}

		/// <summary>
		/// Gets the number of return values.
		/// </summary>
		internal virtual int OutputCount
		{
			get
			{
				if (Range == null)
				{
					return 0;
				}

				return Range.Length / 2;
			}
		}

		/// <summary>
		/// Gets or sets function's Domain.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] returnValue = null;
				PdfCosArray cosRange = cosDictionary[PdfNames.Domain] as PdfCosArray;

				if (cosRange != null)
				{
					returnValue = cosRange.LoadIcon();
				}

				return returnValue;
			}

			set
			{
				// Domain cannot be removed with null, but Range can; setting Range to null stores
				// a null entry.
				if (value == null)
				{
					throw new ArgumentNullException("Domain");
				}

				cosDictionary[PdfNames.Domain] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets function's Range.
		/// </summary>
		public double[] Range
		{
			get
			{
				double[] returnValue = null;
				PdfCosArray cosRange = cosDictionary[PdfNames.Range] as PdfCosArray;
				if (cosRange != null)
				{
					returnValue = cosRange.LoadIcon();
				}

				return returnValue;
			}

			set
			{
				if (value != null)
				{
					cosDictionary[PdfNames.Range] = new PdfCosArray(value);
				}
				else
				{
					cosDictionary[PdfNames.Range] = null;
				}
			}
		}

		/// <summary>
		/// Returns according PdfFunction instance from given cosFunction dictionary.
		/// </summary>
		/// <param name="cosFunction">Cos function dictionary.</param>
		/// <returns>PdfFunction instance.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
		{
			PdfFunction returnValue = null;

			// An unknown or missing FunctionType, including type 1, gives back null, so callers
			// have to check the result.
			int functionType = cosFunction.GetEntryAsInt("/FunctionType", -1);
			switch (functionType)
			{
				case 0: // sampled
					returnValue = new PdfSampleFunction(cosFunction);
					break;

				case 2: // exponential
					returnValue = new PdfExponentialFunction(cosFunction);
					break;

				case 3: // stitching
					returnValue = new PdfStitchingFunction(cosFunction);
					break;

				case 4: // PostScript
					returnValue = new PdfPostScriptFunction(cosFunction);
					break;
			}

			return returnValue;
		}

		/// <summary>
		/// Calculates function's output using specified input.
		/// </summary>
		/// <param name="input">input.</param>
		/// <returns>Result.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual double[] Calculate(double[] input)
		{
			// Subclasses that do not override this throw, so not every function type can be
			// evaluated.
			throw new NotSupportedException();
		}
	}
}
