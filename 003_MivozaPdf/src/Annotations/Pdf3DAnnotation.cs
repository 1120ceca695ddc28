using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents PDF 3D annotation.
	/// </summary>
	public class Pdf3DAnnotation : PdfAnnotation
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="Pdf3DAnnotation"/> class.
		/// </summary>
		public Pdf3DAnnotation() : base()
		{
			// The base constructor creates the dictionary, so Subtype must be written after it.
			this.AttachOutline[PdfNames.Subtype] = PdfNames._3D;
			this.annotationType = PdfAnnotationType._3D;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="Pdf3DAnnotation"/> class loaded from existing annotation.
		/// </summary>
		/// <param name="cosDictionary">The PDF annotation COS dictionary.</param>
		internal Pdf3DAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
		{
			// Missing 3DD or 3DA entries leave the stream or activation null.
			PdfCosDictionary stream = this.AttachOutline[PdfNames._3DD] as PdfCosDictionary;
			if (stream != null)
			{
				this.stream3D = new Pdf3DStream(stream);
			}

			PdfCosDictionary view = this.AttachOutline[PdfNames._3DA] as PdfCosDictionary;
			if (view != null)
			{
				this.activation = new Pdf3DActivation(view);
			}

			// Set after the base constructor, which leaves the type Unknown.
			this.annotationType = PdfAnnotationType._3D;
		}
		#endregion // constructors

		#region Properties

		/// <summary>
		/// Gets or sets PDF 3D stream.
		/// </summary>
		public Pdf3DStream Stream
		{
			get
			{
				return this.stream3D;
			}
			set
			{
				this.stream3D = value;
				if (this.stream3D != null)
				{
					// Setting the stream writes its COS object into 3DD; null removes the key.
					this.AttachOutline[PdfNames._3DD] = this.stream3D.CosDictionary;
				}
				else
				{
					this.AttachOutline[PdfNames._3DD] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets PDF 3D activation.
		/// </summary>
		public Pdf3DActivation Activation
		{
			get
			{
				return this.activation;
			}
			set
			{
				this.activation = value;
				if (this.activation != null)
				{
					this.AttachOutline[PdfNames._3DA] = this.activation.CosDictionary;
				}
				else
				{
					this.AttachOutline[PdfNames._3DA] = null;
				}
			}
		}
		#endregion // properties

		#region Private fields

		private Pdf3DStream stream3D;
		private Pdf3DActivation activation;
		#endregion // private fields
	}
}
