using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Specifies destination within pdf document.
	/// </summary>
	public abstract class PdfDestination
	{
		/// <summary>
		/// Reference to pdf destination cos array.
		/// </summary>
		private PdfCosArray cosArray;

		/// <summary>
		/// Destination type.
		/// </summary>
		protected PdfDestinationType type;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Mivoza.Pdf.Destinations.PdfDestination"/> class.
		/// </summary>
		public PdfDestination()
		{
			this.cosArray = new PdfCosArray();
			this.cosArray.Add(PdfCosNull.EnableSymbol);
			this.cosArray.Add(Mivoza.Pdf.Core.PdfNames.XYZ);
			this.cosArray.Add(new PdfCosNumber(0d));
			this.cosArray.Add(new PdfCosNumber(792d));
			this.cosArray.Add(new PdfCosNumber(1d));
		}

		#endregion

		#region Internal properties

		/// <summary>
		/// Gets or sets value of binded cos array.
		/// </summary>
		/// <value>The cos array.</value>
		internal PdfCosArray CosArray
		{
			get
			{
				return this.cosArray;
			}

			set
			{
				this.cosArray = value;
			}
		}


		internal PdfCosArray WrappedObject
		{
			get { return this.cosArray; }
		}

		internal PdfCosArray ReplaceEditor
		{
			get { return this.cosArray; }
		}

		internal PdfCosArray cosContainer
		{
			get { return this.cosArray; }
			set { this.cosArray = value; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public PdfDestinationType Type
		{
			get
			{
				return this.type;
			}
		}

		#endregion
	}
}
