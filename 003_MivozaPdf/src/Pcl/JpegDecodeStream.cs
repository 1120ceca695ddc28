using System.IO;
using BitMiracle.LibJpeg.Classic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Decodes the DCT (JPEG) data of an image XObject into ARGB pixels with LibJpeg.NET.
	/// </summary>
	internal class JpegDecodeStream
	{
		private PdfCosStream image;
		private bool copStream = true;

		internal JpegDecodeStream(PdfCosStream image)
		{
			this.image = image;
		}

		/// <summary>
		/// When true, the coded data is copied into memory before it is decoded; otherwise it is
		/// read straight from the source stream.
		/// </summary>
		internal bool CopStream
		{
			get { return this.copStream; }
			set { this.copStream = value; }
		}

		/// <summary>
		/// Decodes the source into one ARGB value per pixel. With keepPosition the source position
		/// is restored afterwards.
		/// </summary>
		internal void CopyTo(PdfStream source, PdfArgbStream destination, bool keepPosition)
		{
			long position = source.Position;
			Stream input = source;

			if (this.copStream)
			{
				MemoryStream copy = new MemoryStream();
				source.CopyTo(copy);
				copy.Position = 0;
				input = copy;
			}

			jpeg_decompress_struct decoder = new jpeg_decompress_struct(new jpeg_error_mgr());
			decoder.jpeg_stdio_src(input);
			decoder.jpeg_save_markers((int)JPEG_MARKER.APP14, 0xFFFF);
			decoder.jpeg_read_header(true);

			// Adobe CMYK JPEGs store inverted values.
			bool inverted = false;
			if (decoder.Jpeg_color_space == J_COLOR_SPACE.JCS_CMYK || decoder.Jpeg_color_space == J_COLOR_SPACE.JCS_YCCK)
			{
				foreach (jpeg_marker_struct marker in decoder.Marker_list)
				{
					inverted |= marker.Marker == (byte)JPEG_MARKER.APP14;
				}
			}

			if (decoder.Jpeg_color_space == J_COLOR_SPACE.JCS_YCbCr)
			{
				decoder.Out_color_space = J_COLOR_SPACE.JCS_RGB;
			}
			else if (decoder.Jpeg_color_space == J_COLOR_SPACE.JCS_YCCK)
			{
				decoder.Out_color_space = J_COLOR_SPACE.JCS_CMYK;
			}

			decoder.jpeg_start_decompress();

			int width = decoder.Output_width;
			int components = decoder.Output_components;
			byte[][] row = new byte[1][];
			row[0] = new byte[width * components];
			int[] pixels = destination.Buffer;
			int index = 0;

			while (decoder.Output_scanline < decoder.Output_height)
			{
				decoder.jpeg_read_scanlines(row, 1);
				byte[] line = row[0];

				for (int x = 0; x < width && index < pixels.Length; x++)
				{
					int r, g, b;
					int p = x * components;

					if (components == 1)
					{
						r = g = b = line[p];
					}
					else if (components == 3)
					{
						r = line[p];
						g = line[p + 1];
						b = line[p + 2];
					}
					else
					{
						int c = line[p], m = line[p + 1], y = line[p + 2], k = line[p + 3];

						if (inverted)
						{
							c = 255 - c;
							m = 255 - m;
							y = 255 - y;
							k = 255 - k;
						}

						r = (255 - c) * (255 - k) / 255;
						g = (255 - m) * (255 - k) / 255;
						b = (255 - y) * (255 - k) / 255;
					}

					pixels[index++] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
				}
			}

			decoder.jpeg_finish_decompress();

			if (keepPosition)
			{
				source.Position = position;
			}
		}
	}
}
