/*
 * Growable bit sequence that packs bits most significant first into a byte array, for building bit
 * streams a few bits at a time. Appends go through AppendByte, which doubles the array when it is
 * full. sizeInBits counts the valid bits, and the array may be longer than SizeInBytes.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	internal sealed class BitVector
	{
		private const int DefaultCapacity = 32;

		private int sizeInBits;

		private byte[] bytes;

		internal BitVector()
		{
			sizeInBits = 0;
			bytes = new byte[DefaultCapacity];
		}

		/// <summary>
		/// Bit index lives in byte index &gt;&gt; 3, counted from the high bit: index 10 reads bit
		/// 5 of byte 1, the 0x20 mask.
		/// </summary>
		internal int GetBit(int index)
		{
			if (index < 0 || index >= sizeInBits)
			{
				throw new IndexOutOfRangeException("index");
			}
			int value = bytes[index >> 3] & 0xFF;
			return (value >> 7 - (index & 7)) & 1;
		}

		internal int Size()
		{
			return sizeInBits;
		}

		internal int SizeInBytes()
		{
			return sizeInBits + 7 >> 3;
		}

		internal void AppendBit(int bit)
		{
			if (bit != 0 && bit != 1)
			{
				throw new ArgumentOutOfRangeException("bit");
			}
			// At a byte boundary a zero byte is appended to reserve space, then sizeInBits is
			// wound back by 8 so that only the single new bit counts.
			int bitInByte = sizeInBits & 7;
			if (bitInByte == 0)
			{
				AppendByte(0);
				sizeInBits -= 8;
			}
			bytes[sizeInBits >> 3] |= (byte)(bit << 7 - bitInByte);
			sizeInBits++;
		}

		/// <summary>
		/// Appends the low numberOfBits bits of value, highest first, where numberOfBits is 0..32;
		/// whole bytes are copied when the vector is byte-aligned. Example: AppendBits(5, 3)
		/// appends 1, 0, 1.
		/// </summary>
		internal void AppendBits(int value, int numberOfBits)
		{
			if (numberOfBits < 0 || numberOfBits > DefaultCapacity)
			{
				throw new ArgumentOutOfRangeException("numberOfBits");
			}
			int remaining = numberOfBits;
			while (remaining > 0)
			{
				if ((sizeInBits & 7) == 0 && remaining >= 8)
				{
					int nextByte = (value >> remaining - 8) & 0xFF;
					AppendByte(nextByte);
					remaining -= 8;
				}
				else
				{
					int bit = (value >> remaining - 1) & 1;
					AppendBit(bit);
					remaining--;
				}
			}
		}

		internal void AppendBitVector(BitVector other)
		{
			int otherSize = other.Size();
			for (int i = 0; i < otherSize; i++)
			{
				AppendBit(other.GetBit(i));
			}
		}

		/// <summary>
		/// XORs, in place, the bytes covering this vector's length with the other vector's bytes.
		/// </summary>
		internal void Xor(BitVector other)
		{
			for (int length = sizeInBits + 7 >> 3, i = 0; i < length; i++)
			{
				bytes[i] ^= other.bytes[i];
			}
		}

		public string ToBitString()
		{
			StringBuilder stringBuilder = new StringBuilder(sizeInBits);
			for (int i = 0; i < sizeInBits; i++)
			{
				if (GetBit(i) == 0)
				{
					stringBuilder.Append('0');
				}
				else if (GetBit(i) == 1)
				{
					stringBuilder.Append('1');
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Backing array, returned as is and possibly longer than SizeInBytes.
		/// </summary>
		internal byte[] GetArray()
		{
			return bytes;
		}

		private void AppendByte(int value)
		{
			if (sizeInBits >> 3 == bytes.Length)
			{
				byte[] larger = new byte[bytes.Length << 1];
				Array.Copy(bytes, 0, larger, 0, bytes.Length);
				bytes = larger;
			}
			bytes[sizeInBits >> 3] = (byte)value;
			sizeInBits += 8;
		}
	}
}
