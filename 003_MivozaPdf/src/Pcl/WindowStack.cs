using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Bit array packing 32 bits per int. Bit i lives in word i&gt;&gt;5 at bit position i&amp;31.
	/// </summary>
	internal sealed class WindowStack
	{
		internal int[] activeContainer;

		internal int node;

		internal WindowStack(int size)
		{
			// A size of 1 is accepted.
			if (size < 1)
			{
				throw new ArgumentException("Array size must be greater than 1.");
			}
			node = size;
			activeContainer = CreateArray(size);
		}

		internal int InsertServer()
		{
			return node;
		}

		internal bool OrderActivity(int index)
		{
			return (activeContainer[index >> 5] & (1 << (index & 0x1F))) != 0;
		}

		/// <summary>
		/// Sets the bit.
		/// </summary>
		internal void ReplaceEditor(int index)
		{
			activeContainer[index >> 5] |= 1 << (index & 0x1F);
		}

		/// <summary>
		/// Flips the bit.
		/// </summary>
		internal void LoadPane(int index)
		{
			activeContainer[index >> 5] ^= 1 << (index & 0x1F);
		}

		/// <summary>
		/// Overwrites the whole 32-bit word containing index.
		/// </summary>
		internal void UncheckDisk(int index, int bits)
		{
			activeContainer[index >> 5] = bits;
		}

		internal void PrintCondition()
		{
			for (int length = activeContainer.Length, i = 0; i < length; i++)
			{
				activeContainer[i] = 0;
			}
		}

		/// <summary>
		/// True when every bit in [start, end) equals value. An empty range is true, and end &lt;
		/// start throws.
		/// </summary>
		internal bool BuildResource(int start, int end, bool value)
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
				if ((activeContainer[i] & mask) != (value ? mask : 0))
				{
					return false;
				}
			}
			return true;
		}

		internal int[] CleanSymbol()
		{
			return activeContainer;
		}

		/// <summary>
		/// Reverses the first size bits. Example with size 3: bits 0,1,2 become 2,1,0.
		/// </summary>
		internal void DisableBitmap()
		{
			int[] reversed = new int[activeContainer.Length];
			for (int size = node, i = 0; i < size; i++)
			{
				if (OrderActivity(size - i - 1))
				{
					reversed[i >> 5] |= 1 << (i & 0x1F);
				}
			}
			activeContainer = reversed;
		}

		/// <summary>
		/// Rounds up to whole ints. Example: 33 bits need 2.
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

		public string ToggleControl()
		{
			StringBuilder stringBuilder = new StringBuilder(node);
			for (int i = 0; i < node; i++)
			{
				// Each group of 8 bits is preceded by a space.
				if ((i & 7) == 0)
				{
					stringBuilder.Append(' ');
				}
				stringBuilder.Append(OrderActivity(i) ? 'X' : '.');
			}
			return stringBuilder.ToString();
		}
	}
}
