using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Represents a raw binary stream.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfBlockStream : PdfStream
	{
        /// <summary>
        /// Block size. Position p lies in block p / 1024 at offset p % 1024, so 2500 is block 2,
        /// offset 452.
        /// </summary>
        internal const int BlockSize = 1024;
        /// <summary>
        /// streamPosition is the position and streamLength the length; the block list can hold more than
        /// the length.
        /// </summary>
        private long streamPosition;
		private long streamLength;
        private List<byte[]> blocks;

		/// <summary>
		/// Creates a new instance of the PdfStream
		/// </summary>
		public PdfBlockStream(): base()
		{
			this.blocks = new List<byte[]>();
			// One empty block is ready from the start, so the first write needs no allocation.
			this.blocks.Add(new byte[BlockSize]);
			this.streamPosition = 0;
			this.streamLength = 0;
		}

		internal List<byte[]> Blocks
		{
			get { return blocks; }
		}

		/// <summary>
		/// Gets the length in bytes of the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Length"/> property.</returns>
		public override long Length
		{
			get { return this.streamLength; }
		}

		/// <summary>
		/// Gets or sets the position within the stream.
		/// </summary>
		/// <returns>The value of the <see cref="Stream.Position"/> property.</returns>
		public override long Position
		{
			get { return this.streamPosition; }
			// Ignored while the stream is empty; otherwise the position is clamped to the length.
			set { if (this.streamLength > 0) this.streamPosition = (value > this.streamLength) ? this.streamLength : value; }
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
			if (this.streamLength == 0 || this.streamPosition == this.streamLength)
				return 0;

			int blockIndex = (int)(this.streamPosition / BlockSize);
			int blockOffset = (int)(this.streamPosition - blockIndex * BlockSize);
			// Reads stop at the length, not at the block capacity.
			int bytesToRead = (int)Math.Min(this.streamLength - this.streamPosition, count);
			if (bytesToRead <= (BlockSize - blockOffset))
			{
				Array.Copy(this.blocks[blockIndex], blockOffset, buffer, offset, bytesToRead);
			}
			else
			{
				// First the tail of the current block, then whole blocks, then a partial last
				// block.
				Array.Copy(this.blocks[blockIndex], blockOffset, buffer, offset, (BlockSize - blockOffset));
				offset += (BlockSize - blockOffset);
				++blockIndex;
				int remaining = bytesToRead - (BlockSize - blockOffset);
				while (remaining > 0)
				{
					int ef = Math.Min(remaining, BlockSize);
					Array.Copy(this.blocks[blockIndex], 0, buffer, offset, ef);
					offset += ef;
					++blockIndex;
					remaining -= ef;
				}
			}

			this.streamPosition += bytesToRead;

			return bytesToRead;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int ReadByte()
		{
			if (this.streamPosition == this.streamLength)
				return -1;

			int data = (int)(this.streamPosition / BlockSize);
			int op = (int)(this.streamPosition - data * BlockSize);
			++this.streamPosition;

			return this.blocks[data][op];
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (count <= 0)
				return;

			if (this.streamPosition + count > this.blocks.Count * BlockSize)
			{
				// Bytes past the current capacity, rounded up to whole blocks. With one block,
				// position 1000 and count 100, 76 bytes overflow and one block is added.
				long last = this.streamPosition + count - this.blocks.Count * BlockSize;
				long newBlockCount = (last + BlockSize - 1) / (BlockSize);
				for (int i = 0; i < newBlockCount; i++)
				{
					this.blocks.Add(new byte[BlockSize]);
				}
			}

			int blockIndex = (int)(this.streamPosition / BlockSize);
			int blockOffset = (int)(this.streamPosition - blockIndex * BlockSize);
			if (count <= (BlockSize - blockOffset))
			{
				Array.Copy(buffer, offset, this.blocks[blockIndex], blockOffset, count);
			}
			else
			{
				Array.Copy(buffer, offset, this.blocks[blockIndex], blockOffset, (BlockSize - blockOffset));
				offset += (BlockSize - blockOffset);
				++blockIndex;
				int remaining = count - (BlockSize - blockOffset);
				while (remaining > 0)
				{
					int bytesToCopy = Math.Min(remaining, BlockSize);
					Array.Copy(buffer, offset, this.blocks[blockIndex], 0, bytesToCopy);
					offset += bytesToCopy;
					++blockIndex;
					remaining -= bytesToCopy;
				}
			}

			this.streamPosition += count;
			// The length grows only when a write ends past it; overwriting inside leaves it
			// unchanged.
			if (this.streamPosition > this.streamLength)
				this.streamLength = this.streamPosition;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void WriteByte(byte value)
		{
			// At exactly the capacity boundary a new block is appended with the value at index 0.
			if (this.streamPosition == this.blocks.Count*BlockSize)
			{
				byte[] buffer = new byte[BlockSize];
				buffer[0] = value;
				this.blocks.Add(buffer);
			}
      else
      {
        var index =(int) (this.streamPosition / BlockSize);
        var i = (int) (this.streamPosition - index * BlockSize);
        this.blocks[index][i] = value;
      }

		  ++this.streamPosition;
			if (this.streamPosition > this.streamLength)
				this.streamLength = this.streamPosition;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override void SetLength(long value)
		{
			// Blocks needed, rounded up: 1025 bytes need 2. Extra blocks are dropped and missing
			// ones added.
			long num = (value + BlockSize - 1) / (BlockSize);
			if (num >= this.blocks.Count)
			{
				num -= this.blocks.Count;
				for (int i = 0; i < num; i++)
				{
					this.blocks.Add(new byte[BlockSize]);
				}
			}
			else
			{
				for (int i = (this.blocks.Count - 1); i >= num; i--)
				{
					this.blocks.RemoveAt(i);
				}
			}

			this.streamLength = value;
			if (this.streamPosition > this.streamLength)
				this.streamPosition = this.streamLength;
		}

		/// <summary>
		/// Sets the length of the current stream.
		/// </summary>
		/// <param name="value">The desired length of the current stream in bytes.</param>
		/// <param name="truncate">True to truncate stream, throws new exception otherwise</param>
		/// <exception cref="System.IO.IOException">An I/O error occurs.</exception>
		/// <exception cref="System.NotSupportedException">The stream does not support both writing and seeking, such as if the stream is constructed from a pipe or console output.</exception>
		/// <exception cref="System.ObjectDisposedException"><see cref="System.IO.Stream.CanWrite"/> is set to false.</exception>
		public void SetLength(long value, bool truncate)
		{
			if (truncate)
			{
				this.SetLength(value);
				return;
			}

			// Without truncation the block list is never shortened, so bytes beyond a shorter
			// length stay in memory.
			while ((long)this.blocks.Count * BlockSize < value)
				this.blocks.Add(new byte[BlockSize]);
			this.streamLength = value;
			if (this.streamPosition > this.streamLength)
				this.streamPosition = this.streamLength;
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
					this.streamPosition = offset;
					break;

				case SeekOrigin.Current:
					this.streamPosition += offset;
					break;

				case SeekOrigin.End:
					this.streamPosition = this.streamLength + offset;
					break;

			}

			if (this.streamPosition < 0)
				this.streamPosition = 0;
			if (this.streamPosition > this.streamLength)
				this.streamPosition = this.streamLength;
			return this.streamPosition;
		}

		/// <summary>
		/// Implements abstract member of Stream
		/// </summary>
		public override int Peek()
		{
			if (this.streamPosition == this.streamLength)
				return -1;

			int num = (int)(this.streamPosition / BlockSize);
			int i = (int)(this.streamPosition - num * BlockSize);

			return this.blocks[num][i];
		}

		/// <summary>
		/// Writes the entire contents of this PdfStream to another stream.
		/// </summary>
		public override void WriteTo(Stream stream)
		{
			int block = 0;
			long last = this.streamLength;
			while (last > 0)
			{
				int count = (int)Math.Min(last, BlockSize);
				// The last block is written only up to the length.
				stream.Write(this.blocks[block], 0, count);
				++block;
				last = last - count;
			}
		}

		/// <summary>
		/// Creates an independent copy of current stream so that it can be safely read or modified independently.
		/// </summary>
		public override PdfStream Clone()
		{
			var clone = new PdfBlockStream();
			// The clone gets its own copies of the blocks, so writes through either stream stay separate.
			clone.blocks = new List<byte[]>();
			foreach (var block in this.blocks)
				clone.blocks.Add((byte[])block.Clone());
			clone.streamLength = this.streamLength;
			clone.streamPosition = 0;
			return clone;
		}

		internal List<byte[]> InternalArray
		{
			get { return Blocks; }
		}

		internal byte[] GetBytes()
		{
			return ToByteArray();
		}

		internal byte[] ToArray()
		{
			return ToByteArray();
		}

		internal byte[] ToByteArray()
		{
			// Copies exactly Length bytes into a new array.
			byte[] retVal = new byte[this.streamLength];

			int offset = 0;
			
			int blockIndex = 0;
			long remaining = this.streamLength;
			while (remaining > 0)
			{
				int count = (int)Math.Min(remaining, BlockSize);
				Array.Copy(this.blocks[blockIndex], 0, retVal, offset, count);
				offset += count;
				remaining = remaining - count;
				blockIndex++;
			}

			return retVal;
		}

		internal void CopyToArray(byte[] buffer)
		{
			int offset = 0;
			int blockIndex = 0;
			// Copies at most the caller's array length.
			var remaining = Math.Min(this.streamLength, buffer.Length);
			while (remaining > 0)
			{
				int count = (int)Math.Min(remaining, BlockSize);
				Array.Copy(this.blocks[blockIndex], 0, buffer, offset, count);
				offset += count;
				remaining = remaining - count;
				blockIndex++;
			}
		}

        /// <summary>
        /// Reads one line into the array, including its CR, LF or CRLF, and returns the byte count.
        /// The end of the stream also ends the line.
        /// </summary>
        internal int ReadLine(byte[] buffer)
        {
            int count = 0;
            for (int i = ReadByte(); i != -1; i = ReadByte())
            {
                buffer[count++] = (byte)i;
                if (i == '\r')
                {
                    i = Peek();
                    if (i == '\n')
                    {
                        i = ReadByte();
                        buffer[count++] = (byte)i;
                    }
                    // A lone CR ends the line like LF.
                    i = '\n';
                }

                if (i == '\n') break;
            }

            return count;

        }
    }
}
