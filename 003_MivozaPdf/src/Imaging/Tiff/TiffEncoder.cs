using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging.Tiff
{
	/// <summary>
	/// Writes a little-endian TIFF frame whose image data, copied unchanged from input, is one
	/// strip covering the whole image.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TiffEncoder : ImageEncoder
	{
		private int dpiX;
		private int dpiY;
		private byte[] palette;
		private bool includeAlphaChannel;
		private short photometricInterpretation;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TiffEncoder(int width, int height, PdfStream input)
			: base(width, height, input)
		{
			dpiX = 96;
			dpiY = 96;

			this.photometricInterpretation = 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DpiX
		{
			get { return dpiX; }
			set { this.dpiX = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DpiY
		{
			get { return dpiY; }
			set { this.dpiY = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Palette
		{
			get { return palette; }
			set { palette = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IncludeAlphaChannel
		{
			get { return this.includeAlphaChannel; }
			set { this.includeAlphaChannel = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public short PhotometricInterpretation
		{
			get { return this.photometricInterpretation; }
			set { this.photometricInterpretation = value; }
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(System.IO.Stream outputStream)
		{
			// 0x03 writes the file header and marks the frame as last, giving a single-frame file.
			EncodeFrame(outputStream, 0x03);
		}

		/// <summary>
		/// Bit 0x02 of frameType writes the file header; bit 0x01 ends the frame chain. A
		/// multi-frame file uses 0x02 for the first frame, 0 for middle ones and 0x01 for the last,
		/// each written where the previous frame's data ended.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EncodeFrame(System.IO.Stream outputStream, int frameType)
		{
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream);

			if ((frameType & 0x02) == 0x02)
			{
				//The header -- byte order and "magic number"
				writer.Write((short)0x4949); //"II"; little endian
				writer.Write((short)42);     //TIFF version (42)
				// 8 is the header size, so the first directory follows it directly.
				writer.Write((int)8);        //Offset to first frame
			}

			//The TIFF frame
			//Start is at current file position
			long startFrame = outputStream.Position;

			// Fifteen fixed entries, plus one for the colour map and one for the extra-samples
			// tag. The count must match the entries written below, since the data offset is
			// computed from it.
			short directoryEntryCount = this.palette != null ? (short)16 : (short)15;

			if (this.includeAlphaChannel)
			{
				directoryEntryCount++;
			}

			//Number of directory entries
			writer.Write(directoryEntryCount);

			//Directory entries
			//Tag ID          Tpe     Length (must always be one)
			//Data value
			WriteDirectoryEntry(writer, (short)0x100, (short)0x4, width);    //Width in pixels

			WriteDirectoryEntry(writer, (short)0x101, (short)0x4, height);   //Height in pixels

			WriteDirectoryEntry(writer, (short)0x102, (short)0x03, bitsPerComponent); //Bits per channel

			//Compression
			//0x1 no-compression
			//0x2 CCITT Group 2
			//0x3 CCITT Group 3
			//0x4 CCITT Group 4
			//0x5 Lempel-Ziv and Welch
			//0x6 6-bit JPEG
			//0x7 JPEG
			//0x8 Adobe Deflate
			if (this.photometricInterpretation == 0x00 || this.photometricInterpretation == 0x01)
			{
				if (bitsPerComponent == 0x01)
				{
					// Only the tag is written here; input is copied as given, so bilevel data must
					// already be Group 4 coded.
					WriteDirectoryEntry(writer, (short)0x103, (short)0x03, 0x04); // CCITT Group 4
				}
				else
				{
					WriteDirectoryEntry(writer, (short)0x103, (short)0x03, 0x01); // No compression
				}
			}
			else
			{
				WriteDirectoryEntry(writer, (short)0x103, (short)0x03, 0x01); // No compression
			}

			//Photometric interpretaion; 0x2 is RGB (no palette)
			//0x3 is Palette color
			//0x4 is Transparency Mask
			//0x5 CMYK
			//0x6 YCbCr
			//0x8 1976 CIE L*a*b*
			WriteDirectoryEntry(writer, (short)0x106, (short)0x3, this.photometricInterpretation);

			//Fill order
			WriteDirectoryEntry(writer, (short)0x10A, (short)0x3, 0x1);

			// Each palette byte becomes one 16-bit colour map value, so a 768-byte palette needs
			// 1536 bytes.
			int offsetAfterDirectoryEntry = this.palette != null ? (this.palette.Length * 2) : 0;

			// Count field, 12-byte entries, next-directory offset, two 8-byte resolution
			// rationals, then the colour map. With 15 entries, no palette and the frame at 8: 8 +
			// 2 + 180 + 4 + 16 = 210, with the resolutions at 194 and 202.
			long offsetData = startFrame + 2 + directoryEntryCount * 12 + 4 + 8 + 8 + offsetAfterDirectoryEntry;

			WriteDirectoryEntry(writer, (short)0x111, (short)0x4, (int)offsetData);   //Pointer to data

			//Samples per pixel
			int spp = 1;
			if (this.photometricInterpretation == 0x00 || this.photometricInterpretation == 0x01 || this.photometricInterpretation == 0x03)
			{
				spp = 1;
			}
			else if (this.photometricInterpretation == 0x02)
			{
				spp = 3;
				if (this.includeAlphaChannel)
				{
					spp++;
				}
			}
			else if (this.photometricInterpretation == 0x05)
			{
				spp = 4;
			}

			WriteDirectoryEntry(writer, (short)0x115, (short)0x3, spp);
			//Rows per strip (entire image height)
			WriteDirectoryEntry(writer, (short)0x116, (short)0x4, height);

			//Strip byte counts
			WriteDirectoryEntry(writer, (short)0x117, (short)0x4, (int)input.Length);

			//X-resolution (pixels/unit)
			WriteDirectoryEntry(writer, (short)0x11A, (short)0x05, (int)(offsetData - offsetAfterDirectoryEntry - 16));

			//Y-resolution (pixels/unit)
			WriteDirectoryEntry(writer, (short)0x11B, (short)0x05, (int)(offsetData - offsetAfterDirectoryEntry - 8));

			//T.4/T.6 Parameters (if used)
			WriteDirectoryEntry(writer, (short)0x124, (short)0x4, 0x00);
			WriteDirectoryEntry(writer, (short)0x125, (short)0x4, 0x00);

			//Resolution unit. 0x01 for no absolute unit, 0x02 for inch
			WriteDirectoryEntry(writer, (short)0x128, (short)0x3, 0x02);

			//Write color map
			if (this.palette != null)
			{
				// Color map index
				WriteDirectoryEntry(writer, (short)0x140, (short)0x3, (int)(offsetData - offsetAfterDirectoryEntry), this.palette.Length);
			}
			// Entries go in ascending tag order, so the extra-samples tag comes last.
			if (this.includeAlphaChannel)
			{
				// Extra sample type (associated alpha data)
				WriteDirectoryEntry(writer, (short)0x152, (short)0x3, 0x1);
			}

			//Termination; no more frames
			if ((frameType & 0x01) == 0x01)
			{
				// A zero next-directory offset ends the frame chain.
				writer.Write((int)0);
			}
			else
			{
				// The next frame's directory is expected right after this frame's data.
				writer.Write((int)(offsetData + input.Length));
			}

			//Write X-resolution
			writer.Write(this.dpiX);
			// Resolution is stored as the rational dpi/1.
			writer.Write(1);

			//Write Y-resolution
			writer.Write(this.dpiY);
			writer.Write(1);

			if (this.palette != null)
			{
				byte[] colorMap = new byte[offsetAfterDirectoryEntry];
				int iOffset = this.palette.Length / 3;
				// Colour map planes: all reds, then greens, then blues; each 8-bit value fills
				// both bytes of its 16-bit entry, so 0xFF becomes 0xFFFF.
				for (int i = 0; i < iOffset; i++)
				{
					colorMap[2 * i] = this.palette[3 * i];          // Red
					colorMap[2 * i + 1] = this.palette[3 * i];     // Red

					colorMap[2 * (i + iOffset)] = this.palette[3 * i + 1];      // Green
					colorMap[2 * (i + iOffset) + 1] = this.palette[3 * i + 1];   // Green

					colorMap[2 * (i + 2 * iOffset)] = this.palette[3 * i + 2];    // Blue
					colorMap[2 * (i + 2 * iOffset) + 1] = this.palette[3 * i + 2];    // Blue
				}
				outputStream.Write(colorMap, 0, offsetAfterDirectoryEntry);
			}

			//Write data
			input.WriteTo(outputStream);
		}

		private void WriteDirectoryEntry(System.IO.BinaryWriter writer, short tag, short type, int value)
		{
			WriteDirectoryEntry(writer, tag, type, value, 1);
		}

		/// <summary>
		/// A 12-byte entry: tag, type, count, value. Written little-endian, a 16-bit value lands in
		/// the field's first two bytes, as TIFF expects for II files.
		/// </summary>
		private void WriteDirectoryEntry(System.IO.BinaryWriter writer, short tag, short type, int value, int typeCount)
		{
			writer.Write(tag);
			writer.Write(type);
			writer.Write(typeCount);
			writer.Write(value);
		}
	}
}
