using System;
using System.IO;
using System.ComponentModel;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Represents a raw binary stream.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfMemoryStream : PdfStream
	{
		private byte[] buffer;
        private long position;

		/// <summary>
		/// Creates a new instance of the PdfStream
		/// </summary>
		public PdfMemoryStream(int size) : base()
		{
			this.buffer = new byte[size];
			this.position = 0;
		}

		/// <summary>
		/// Creates a new instance of the PdfStream
		/// </summary>
		public PdfMemoryStream(byte[] data) : base()
		{
			this.buffer = data;
			this.position = 0;
		}


		/// <summary>
		/// Returns the underlying bytes array of this PdfStream
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Buffer
		{
			get { return buffer; }
		}

		/// <summary>
		/// Gets the length in bytes of the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Length"/> property.</returns>
		public override long Length
		{
			get { return this.buffer.Length; }
		}


		/// <summary>
		/// Gets or sets the position within the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Stream.Position"/> property.</returns>
		public override long Position
		{
			get { return this.position; }
			set { this.position = (value > this.buffer.Length) ? this.buffer.Length : value; }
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
			if (this.buffer.Length == 0 || this.position == this.buffer.Length)
				return 0;

			int retVal = (int)Math.Min(this.buffer.Length - this.position, count);
			System.Buffer.BlockCopy(this.buffer, (int)this.position, buffer, offset, retVal);
			this.position += retVal;
			return retVal;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int ReadByte()
		{
			if (this.position == this.buffer.Length)
				return -1;

			return (int)this.buffer[this.position++];
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (this.position + count > this.buffer.Length)
				SetLength(this.position + count);
			int bytesToCopy = (int)Math.Min(this.buffer.Length - this.position, (long)count);
			if (bytesToCopy <= 0)
				return;
			System.Buffer.BlockCopy(buffer, offset, this.buffer, (int)this.position, bytesToCopy);
			this.position += bytesToCopy;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void WriteByte(byte value)
		{
			if (this.position >= this.buffer.Length)
				SetLength(this.position + 1);
			this.buffer[this.position++] = value;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void SetLength(long value)
		{
			if (value != this.buffer.Length)
			{
				byte[] retVal = new byte[value];
				int copyLength = Math.Min(this.buffer.Length, retVal.Length);
				System.Buffer.BlockCopy(this.buffer, 0, retVal, 0, copyLength);
				this.buffer = retVal;
			}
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
					this.position = this.buffer.Length + offset;
					break;

			}

			if (this.position < 0)
				this.position = 0;

			if (this.position > this.buffer.Length)
				this.position = this.buffer.Length;

			return this.position;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int Peek()
		{
			if (this.position == this.buffer.Length)
				return -1;

			return this.buffer[this.position];
		}


		/// <summary>
		/// Writes the entire contents of this PdfStream to another stream.
		/// </summary>
		public override void WriteTo(Stream stream)
		{
			stream.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Creates an independent copy of current stream so that it can be safely read or modified independently.
		/// </summary>
		public override PdfStream Clone()
		{
			var clone = new PdfMemoryStream((byte[])buffer.Clone());
			clone.position = 0;
			return clone;
		}
	}
}
