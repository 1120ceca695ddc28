using System;
using System.IO;
using System.ComponentModel;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Int data stream
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfArgbStream : PdfStream
	{
		private int[] buffer;
        private long position;
		/// <summary>
		/// Bytes per int. Positions and lengths count bytes, not ints.
		/// </summary>
		private const int bytesPerValue = 4;

		/// <summary>
		/// Creates a new instance of the PdfStream
		/// </summary>
		public PdfArgbStream(int size) : base()
		{
			this.buffer = new int[size];
			this.position = 0;
		}

		/// <summary>
		/// Creates a new instance of the PdfStream
		/// </summary>
		public PdfArgbStream(int[] data) : base()
		{
			// Keeps the caller's array without copying, so changes to it show through Buffer.
			this.buffer = data;
			this.position = 0;
		}


		/// <summary>
		/// Returns the underlying integer array of this PdfStream
		/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public int[] Buffer
		{
			get { return buffer; }
		}

		/// <summary>
		/// Gets the length in bytes of the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Length"/> property.</returns>
		public override long Length
		{
			// 10 ints give a length of 40 bytes.
			get { return this.buffer.Length*bytesPerValue; }
		}


		/// <summary>
		/// Gets or sets the position within the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Stream.Position"/> property.</returns>
		public override long Position
		{
			get { return this.position; }
			// Only the upper end is clamped here; Seek clamps both ends.
			set { this.position = (value > this.buffer.Length * bytesPerValue) ? (this.buffer.Length * bytesPerValue) : value; }
		}

		/// <summary>
		/// Gets a value indicating whether this stream is always able to read.
		/// </summary>
		public override bool CanRead
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether this stream is always able to be written to.
		/// </summary>
		public override bool CanWrite
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether this stream is always able to seek.
		/// </summary>
		public override bool CanSeek
		{
			get { return true; }
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.buffer.Length == 0 || this.position == this.buffer.Length * bytesPerValue)
				return 0;

      var bytesToRead = (int)Math.Min(this.buffer.Length * bytesPerValue - this.position, count);
        // BlockCopy takes byte offsets, so position is used directly as the byte offset
        // into the int array.
        System.Buffer.BlockCopy(this.buffer, (int)this.position, buffer, offset, bytesToRead);

			this.position += bytesToRead;
			return bytesToRead;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int ReadByte()
		{
			if (this.position == this.buffer.Length*bytesPerValue)
				return -1;

			return System.Buffer.GetByte(this.buffer, (int)this.position++);
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void WriteByte(byte value)
		{
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void SetLength(long value)
		{
		}

		/// <summary>
		/// Does nothing
		/// </summary>
		public override void Flush()
		{
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					this.position = offset;
					break;

				case SeekOrigin.Current:
					this.position = this.position + offset;
					break;

				case SeekOrigin.End:
					this.position = this.buffer.Length*bytesPerValue + offset;
					break;

			}
      if(position < 0)
        position = 0;
      if(position > buffer.Length*bytesPerValue)
        position = buffer.Length*bytesPerValue;

			return this.position;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int Peek()
		{
			if (this.position == this.buffer.Length * bytesPerValue)
				return -1;

			return System.Buffer.GetByte(this.buffer, (int)this.position);
		}


		/// <summary>
		/// Writes the entire contents of this PdfStream to another stream.
		/// </summary>
		public override void WriteTo(Stream stream)
		{
		}

		/// <summary>
		/// Creates an independent copy of current stream so that it can be safely read or modified independently.
		/// </summary>
		public override PdfStream Clone()
		{
			// The clone shares the int array with this stream; only its position is separate.
			var clone = new PdfArgbStream(buffer);
			clone.position = 0;
			return clone;
		}

	}
}
