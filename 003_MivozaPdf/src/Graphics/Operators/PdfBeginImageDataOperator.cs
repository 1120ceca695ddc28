using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents an inline image: the &quot;BI&quot; dictionary, the &quot;ID&quot; operator with the image data and the closing &quot;EI&quot;.
	/// </summary>
	public class PdfBeginImageDataOperator : PdfContentStreamOperator
	{
		PdfCosDictionary imageDictionary;
		byte[] imageData;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBeginImageDataOperator" /> class.
		/// </summary>
		public PdfBeginImageDataOperator() : base(PdfContentStreamOperatorType.BeginImageData) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBeginImageDataOperator" /> class.
		/// </summary>
		/// <param name="imageDictionary">The inline image dictionary.</param>
		/// <param name="imageData">The image data.</param>
		public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData) : base(PdfContentStreamOperatorType.BeginImageData)
		{
			this.imageDictionary = imageDictionary;
			this.imageData = imageData;
		}

		/// <summary>
		/// Gets or sets the inline image dictionary.
		/// </summary>
		public PdfCosDictionary ImageDictionary { get { return imageDictionary; } set { imageDictionary = value; } }

		/// <summary>
		/// Gets or sets the image data.
		/// </summary>
		public byte[] ImageData { get { return imageData; } set { imageData = value; } }

		internal override void Write(Stream stream)
		{
			PdfTokenWriter.WriteAscii(stream, "BI\n");
			if (imageDictionary != null)
			{
				imageDictionary.WriteEntries(new SaveContext(0, stream, new NoSecurityHandler(), false), 0);
				stream.WriteByte((byte)'\n');
			}
			base.Write(stream);
			stream.WriteByte((byte)'\n');
			if (imageData != null)
			{
				stream.Write(imageData, 0, imageData.Length);
			}
			PdfTokenWriter.WriteAscii(stream, "\nEI");
		}
	}
}
