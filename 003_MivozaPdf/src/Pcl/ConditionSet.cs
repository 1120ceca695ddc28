using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Bit matrix stored row by row. Each row is padded to whole ints (pathID), so a width of 40
	/// uses 2 ints per row.
	/// </summary>
	internal sealed class ConditionSet
	{
		internal int activeContainer;

		internal int node;

		internal int pathID;

		internal int[] previousAddress;

		internal ConditionSet(int dimension)
			: this(dimension, dimension)
		{
		}

		internal ConditionSet(int width, int height)
		{
			if (width < 1 || height < 1)
			{
				throw new ArgumentException("Width and Height cannot be less than zero.");
			}
			activeContainer = width;
			node = height;
			int rowSize = width >> 5;
			if ((width & 0x1F) != 0)
			{
				rowSize++;
			}
			pathID = rowSize;
			previousAddress = new int[rowSize * height];
		}

		internal bool ReplaceEditor(int x, int y)
		{
			// Row y starts at int y*pathID, and x then selects an int and a bit within it.
			int offset = y * pathID + (x >> 5);
			return ((previousAddress[offset] >> (x & 0x1F)) & 1) != 0;
		}

		internal void LoadPane(int x, int y)
		{
			int offset = y * pathID + (x >> 5);
			previousAddress[offset] |= 1 << (x & 0x1F);
		}

		internal void UncheckDisk(int x, int y)
		{
			int offset = y * pathID + (x >> 5);
			previousAddress[offset] ^= 1 << (x & 0x1F);
		}

		internal void PrintCondition()
		{
			for (int length = previousAddress.Length, i = 0; i < length; i++)
			{
				previousAddress[i] = 0;
			}
		}

		/// <summary>
		/// Sets every bit in the rectangle. Right and bottom are exclusive and must stay within the
		/// matrix.
		/// </summary>
		internal void BuildResource(int left, int top, int width, int height)
		{
			if (top < 0 || left < 0)
			{
				throw new ArgumentException("Left and top must be greater than 0.");
			}
			if (height < 1 || width < 1)
			{
				throw new ArgumentException("Height and Width must greater than 1");
			}
			int right = left + width;
			int bottom = top + height;
			if (bottom > node || right > activeContainer)
			{
				throw new ArgumentException("Region does not fit the matrix");
			}
			for (int y = top; y < bottom; y++)
			{
				int offset = y * pathID;
				for (int x = left; x < right; x++)
				{
					previousAddress[offset + (x >> 5)] |= 1 << (x & 0x1F);
				}
			}
		}

		/// <summary>
		/// A row that is null or shorter than the width is replaced, so callers must use the
		/// returned array. Words are copied whole.
		/// </summary>
		internal BitArray CleanSymbol(int y, BitArray row)
		{
			if (row == null || row.GetSize() < activeContainer)
			{
				row = new BitArray(activeContainer);
			}
			int offset = y * pathID;
			for (int i = 0; i < pathID; i++)
			{
				row.SetBulk(i << 5, previousAddress[offset + i]);
			}
			return row;
		}

		internal int DisableBitmap()
		{
			return activeContainer;
		}

		internal int TogglePlugin()
		{
			return node;
		}

		internal int HideWindow()
		{
			return activeContainer;
		}

		public string OrderActivity()
		{
			StringBuilder stringBuilder = new StringBuilder(node * (activeContainer + 1));
			for (int y = 0; y < node; y++)
			{
				for (int x = 0; x < activeContainer; x++)
				{
					stringBuilder.Append(ReplaceEditor(x, y) ? "X " : "  ");
				}
				stringBuilder.Append('\n');
			}
			return stringBuilder.ToString();
		}
	}
}
