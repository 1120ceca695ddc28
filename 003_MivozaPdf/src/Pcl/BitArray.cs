/*
 * Fixed-size bit set packed 32 bits per int, with the lowest index in each int's least significant
 * bit. Bit i lives in word i >> 5 at bit i & 31. The size is set once at construction, and the
 * word count is rounded up.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	internal sealed class BitArray
	{
		internal int[] bits;

		internal int bitCount;

		internal BitArray(int size)
		{
			if (size < 1)
			{
				throw new ArgumentException("Array size must be greater than 1.");
			}
			bitCount = size;
			bits = CreateArray(size);
		}

		internal int GetSize()
		{
			return bitCount;
		}

		/// <summary>
		/// Example: index 37 reads word 1, bit 5.
		/// </summary>
		internal bool Get(int index)
		{
			return (bits[index >> 5] & (1 << (index & 0x1F))) != 0;
		}

		internal void Set(int index)
		{
			bits[index >> 5] |= 1 << (index & 0x1F);
		}

		internal void Flip(int index)
		{
			bits[index >> 5] ^= 1 << (index & 0x1F);
		}

		/// <summary>
		/// Overwrites the whole 32-bit word containing index with newBits, not just one bit.
		/// </summary>
		internal void SetBulk(int index, int newBits)
		{
			bits[index >> 5] = newBits;
		}

		internal void Clear()
		{
			for (int length = bits.Length, i = 0; i < length; i++)
			{
				bits[i] = 0;
			}
		}

		/// <summary>
		/// True when every bit in the half-open range [start, end) equals value; an empty range is
		/// true, and end below start throws. end is made inclusive, then each word touched is
		/// compared under a mask covering only the range's bits. For example, start 30 and end 35
		/// check bits 30–31 of word 0 and bits 0–2 of word 1.
		/// </summary>
		internal bool IsRange(int start, int end, bool value)
		{
			if (end < start)
			{
				throw new ArgumentException();
			}
			if (end == start)
			{
				return true;
			}
			end--;
			int firstInt = start >> 5;
			int lastInt = end >> 5;
			for (int i = firstInt; i <= lastInt; i++)
			{
				int firstBit = ((i <= firstInt) ? (start & 0x1F) : 0);
				int lastBit = ((i >= lastInt) ? (end & 0x1F) : 31);
				int mask;
				if (firstBit == 0 && lastBit == 31)
				{
					mask = -1;
				}
				else
				{
					mask = 0;
					for (int bit = firstBit; bit <= lastBit; bit++)
					{
						mask |= 1 << bit;
					}
				}
				if ((bits[i] & mask) != (value ? mask : 0))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the backing array itself, so writes through it change this instance; Reverse
		/// replaces it with a new array.
		/// </summary>
		internal int[] GetBitArray()
		{
			return bits;
		}

		/// <summary>
		/// Bit i of the result takes old bit bitCount − 1 − i. The result is built in a fresh array
		/// so the source is not overwritten while it is being read.
		/// </summary>
		internal void Reverse()
		{
			int[] reversed = new int[bits.Length];
			for (int size = bitCount, i = 0; i < size; i++)
			{
				if (Get(size - i - 1))
				{
					reversed[i >> 5] |= 1 << (i & 0x1F);
				}
			}
			bits = reversed;
		}

		/// <summary>
		/// Ceiling of size / 32; for example, 33 bits need 2 ints.
		/// </summary>
		private static int[] CreateArray(int size)
		{
			int length = size >> 5;
			if ((size & 0x1F) != 0)
			{
				length++;
			}
			return new int[length];
		}

		/// <summary>
		/// X marks a set bit and . a clear one, with a space before each group of eight.
		/// </summary>
		public string ToDisplayString()
		{
			StringBuilder stringBuilder = new StringBuilder(bitCount);
			for (int i = 0; i < bitCount; i++)
			{
				if ((i & 7) == 0)
				{
					stringBuilder.Append(' ');
				}
				stringBuilder.Append(Get(i) ? 'X' : '.');
			}
			return stringBuilder.ToString();
		}
	}
}
