/*
 * Resizable byte buffer whose size can be smaller than its array's capacity; At returns bytes as
 * unsigned values 0–255.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	internal sealed class ByteArray
	{
		private const int InitialCapacity = 32;

		private byte[] bytes;

		private int size;

		internal ByteArray()
		{
			bytes = null;
			size = 0;
		}

		internal ByteArray(int length)
		{
			bytes = new byte[length];
			size = length;
		}

		/// <summary>
		/// Wraps the given array without copying, so later changes to either one are shared.
		/// </summary>
		internal ByteArray(byte[] data)
		{
			bytes = data;
			size = bytes.Length;
		}

		internal int At(int index)
		{
			return bytes[index] & 0xFF;
		}

		internal void Set(int index, int value)
		{
			bytes[index] = (byte)value;
		}

		internal int Size()
		{
			return size;
		}

		internal bool IsEmpty()
		{
			return size == 0;
		}

		/// <summary>
		/// Grows to the larger of 32 and twice the size when full or on the first append; for
		/// example, a full 40-byte buffer grows to 80.
		/// </summary>
		internal void AppendByte(int value)
		{
			if (size == 0 || size >= bytes.Length)
			{
				int newCapacity = Math.Max(InitialCapacity, size << 1);
				Reserve(newCapacity);
			}
			bytes[size] = (byte)value;
			size++;
		}

		/// <summary>
		/// Never shrinks; existing bytes are copied into the larger array.
		/// </summary>
		internal void Reserve(int capacity)
		{
			if (bytes == null || bytes.Length < capacity)
			{
				byte[] larger = new byte[capacity];
				if (bytes != null)
				{
					Array.Copy(bytes, 0, larger, 0, bytes.Length);
				}
				bytes = larger;
			}
		}

		/// <summary>
		/// Replaces the contents with a fresh copy of count bytes from source, starting at offset.
		/// </summary>
		internal void Set(byte[] source, int offset, int count)
		{
			bytes = new byte[count];
			size = count;
			for (int i = 0; i < count; i++)
			{
				bytes[i] = source[offset + i];
			}
		}
	}
}
