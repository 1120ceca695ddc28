using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics;
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging.Png
{
	/// <summary>
	/// Class that implements the encoder for Png images.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PngEncoder : ImageEncoder
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PngEncoder"/> class.
		/// </summary>
		/// <param name="width">The width of the encoded image.</param>
		/// <param name="height">The height of the encoded image.</param>
		/// <param name="input">Bitmap data source.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PngEncoder(int width, int height, PdfStream input)
			: base(width, height, input)
		{
			this.bitsPerComponent = 8;
		}

		#endregion

		#region Fields

		private static byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		#endregion

		#region Properties

		/// <summary>
		/// Contain colors palette for indexed color space type.
		/// </summary>
		internal byte[] Palette { get; set; }

		/// <summary>
		/// Gets/sets the color space type of the image.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpaceType ColorSpaceType { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Encodes the image bitmap data and outputs the encoded data to the specified output stream.
		/// </summary>
		/// <param name="outputStream">Output stream to receive the encoded image bitmap data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(Stream outputStream)
		{
			outputStream.Write(signature, 0, signature.Length);
			// Create header
			int channels = 1;
			byte[] header = CreateHeader(ref channels);
			WriteChunk(outputStream, "IHDR", header);
			if (this.Palette != null)
			{
				WriteChunk(outputStream, "PLTE", this.Palette);
			}

			WriteImageData(outputStream, channels);
			WriteChunk(outputStream, "IEND", null);
		}

		private void WriteChunk(Stream output, string chunkType, byte[] data)
		{
			int dataLength = data != null ? data.Length : 0;

			// Write data length
			output.WriteByte((byte)((dataLength >> 24) & 0xff));
			output.WriteByte((byte)((dataLength >> 16) & 0xff));
			output.WriteByte((byte)((dataLength >> 8) & 0xff));
			output.WriteByte((byte)((dataLength) & 0xff));

			// Data type
			byte[] asiicType = WinAnsiEncoding.Instance.Encode(chunkType);
			output.Write(asiicType, 0, asiicType.Length);

			if (data != null)
			{
				// Write bytes data
				output.Write(data, 0, data.Length);
			}

			PngCrc crcBytes = new PngCrc();
			crcBytes.Update(asiicType, 0, asiicType.Length);

			if (data != null)
			{
				crcBytes.Update(data, 0, data.Length);
			}

			// Write crc
			int crc = crcBytes.Value;

			output.WriteByte((byte)((crc >> 24) & 0xff));
			output.WriteByte((byte)((crc >> 16) & 0xff));
			output.WriteByte((byte)((crc >> 8) & 0xff));
			output.WriteByte((byte)((crc) & 0xff));
		}

		private void WriteImageData(Stream output, int channels)
		{
			byte[] buffer = new byte[0x10000];
			PdfBlockStream dataStream = new PdfBlockStream();
			int rowBytes = (this.width * channels * this.bitsPerComponent + 7) / 8;
			byte[] row = new byte[rowBytes];

			for (int i = 0; i < this.height; i++)
			{
				// Write filter type byte before each scanline
				// filter type None
				dataStream.WriteByte((byte)0);

				// Read scanline from bitmap
				this.input.Read(row, 0, row.Length);

				// Write scanline to the data stream
				dataStream.Write(row, 0, row.Length);
			}

			// Zlib encode
			dataStream = StreamFilters.FlateCompress(dataStream);

			long length = dataStream.Length;

			// Data Length
			output.WriteByte((byte)((length >> 24) & 0xff));
			output.WriteByte((byte)((length >> 16) & 0xff));
			output.WriteByte((byte)((length >> 8) & 0xff));
			output.WriteByte((byte)((length) & 0xff));

			// Data Type (IDAT)
			byte[] type = new byte[] { 73, 68, 65, 84 };
			output.Write(type, 0, type.Length);

			// Data
			dataStream.WriteTo(output);

			// Crc Data
			PngCrc crc = new PngCrc();
			crc.Update(type, 0, type.Length);
			dataStream.Position = 0;
			int bytesRead = dataStream.Read(buffer, 0, buffer.Length);

			while (bytesRead > 0)
			{
				crc.Update(buffer, 0, bytesRead);
				bytesRead = dataStream.Read(buffer, 0, buffer.Length);
			}

			// Crc Value
			int value = crc.Value;

			output.WriteByte((byte)((value >> 24) & 0xff));
			output.WriteByte((byte)((value >> 16) & 0xff));
			output.WriteByte((byte)((value >> 8) & 0xff));
			output.WriteByte((byte)((value) & 0xff));
		}

		/// <summary>
		/// Creates the header data and determines the number of color channels.
		/// </summary>
		/// <param name="channels">Receives the number of color channels.</param>
		private byte[] CreateHeader(ref int channels)
		{
			channels = 1;
			byte colorType = 0;

			if (this.Palette != null)
			{
				colorType = 3;
				channels = 1;
			}
			else if (this.ColorSpaceType == PdfColorSpaceType.Gray || this.input.Length == this.width * this.height ||
					this.bitsPerComponent == 1)
			{
				colorType = 0;
				channels = 1;
			}
			else if (this.input.Length == this.width * this.height * 4)
			{
				colorType = 6;
				channels = 4;
			}
			else
			{
				colorType = 2;
				channels = 3;
			}

			byte[] header = new byte[13];
			header[0] = (byte)((this.width >> 24) & 0xff);
			header[1] = (byte)((this.width >> 16) & 0xff);
			header[2] = (byte)((this.width >> 8) & 0xff);
			header[3] = (byte)((this.width) & 0xff);
			header[4] = (byte)((this.height >> 24) & 0xff);
			header[5] = (byte)((this.height >> 16) & 0xff);
			header[6] = (byte)((this.height >> 8) & 0xff);
			header[7] = (byte)((this.height) & 0xff);
			header[8] = (byte)this.bitsPerComponent;
			header[9] = colorType; // Color type
			header[10] = 0; // Compression method
			header[11] = 0; // Filter method
			header[12] = 0; // Interlace method
			return header;
		}
		#endregion
	}
}
