/*
 * Rewrites color image XObjects referenced from a page's content stream as grayscale images,
 * leaving the content operators unchanged. TransformOperator looks up each drawn image in the
 * container's resources, decodes it, and hands it to ConvertImageToGray. ConvertImageToGray picks
 * a conversion by color space type. Each conversion builds a new Flate-compressed stream from the
 * original's entries; it returns null when the sample depth is unsupported, and the original image
 * is then kept.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents a transformation which converts all Color images to Gray scale images.
	/// </summary>
	public class PdfConvertImagesToGrayTransform : PdfPageTransform
	{
		/// <summary>
		/// Initializes a new instance of PdfConvertImagesToGrayTransform class.
		/// </summary>
		public PdfConvertImagesToGrayTransform()
		{
		}

		/// <summary>
		/// Transforms single PDF content stream operator.
		/// </summary>
		/// <param name="input">Content stream operator to transform.</param>
		/// <param name="output">The list of result content stream operators  </param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Only image-drawing operators trigger a conversion; every operator, converted or not,
			// is still added to the output at the end.
			var displayImageOperator = input as PdfDisplayImageXObjectOperator;

			if (displayImageOperator != null)
			{
				var resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					var xObject = resources[PdfNames.XObject] as PdfCosDictionary;
					
					if (xObject != null)
					{
						// The operator's ImageID is the key in the resource XObject dictionary; a
						// missing or non-stream entry is skipped.
						var imageObject = xObject[displayImageOperator.ImageID] as PdfCosStream;

						if (imageObject != null)
						{
							var colorSpace = imageObject.GetEntryAsString("/ColorSpace", ""); 

							// Images with no ColorSpace entry, which reads as "", and images
							// already in DeviceGray are left untouched.
							if (colorSpace != "" && colorSpace != "/DeviceGray")
							{
								PdfVisualImage visualImage = PdfImageDecoder.PublishFunction(imageObject, true);
								PdfCosStream cosStream = ConvertImageToGray(visualImage);
								// Replacing the dictionary entry changes the image for every later
								// lookup under this resource name; a null result keeps the
								// original image.
								if (cosStream != null)
									xObject[displayImageOperator.ImageID] = cosStream;
							}
						}
					}
				}
			}

			output.Add(input);
		}

		private PdfCosStream ConvertImageToGray(PdfVisualImage image)
		{
			PdfCosStream cosStream =null;
			if (image.ColorSpace.Type == PdfColorSpaceType.Rgb || image.ColorSpace.Type == PdfColorSpaceType.CalRgb)
			{
				cosStream=ConvertRgbImageToGray(image);
			}
			else
					if(image.ColorSpace.Type == PdfColorSpaceType.CalGray)
					{
						// CalGray samples are already single-component, so the decoded bytes are
						// only recompressed and relabeled, and BitsPerComponent is kept.
						cosStream = new PdfCosStream(image.CosStream.Items);
						cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
						cosStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
						cosStream.InternalStream = StreamFilters.FlateCompress(image.ImageStream);
					}
				else
					if (image.ColorSpace.Type == PdfColorSpaceType.Indexed)
					{
						
							cosStream = ConvertIndexedImageToGray(image);
						
					}

					else
					{
						cosStream = ConvertGenericImageToGray(image);
					}
			return cosStream;

		}
		private PdfCosStream ConvertRgbImageToGray(PdfVisualImage image)
		{
			// Other depths return null, so the caller leaves the image as it was.
			if (image.BitsPerComponent != 8 && image.BitsPerComponent != 4)
				return null;
			PdfBlockStream blockStream = new PdfBlockStream();
			if (image.BitsPerComponent == 8)
			{
				byte[] buffer = new byte[3];
				while (image.ImageStream.Read(buffer, 0, 3) == 3)
				{
					// Weights sum to 1.0, so the largest result is 255.5, which truncates to 255
					// and fits a byte; pure red (255,0,0) gives 53.55 + 0.5 = 54.05, stored as 54.
					byte gray = (byte)(0.21 * buffer[0] + 0.72 * buffer[1] + 0.07 * buffer[2] + 0.5); // +0.5 for round
					blockStream.WriteByte(gray);
				}
			}
			else
				if (image.BitsPerComponent == 4)
				{
					// At 4 bits two pixels share three bytes: the first pixel of a pair reads two
					// bytes, and the second reads one more byte plus the low nibble left in tmpb.
					bool alterPart = true;
					byte red = 0;
					byte green = 0;
					byte blue = 0;
					byte tmp = 0;
					byte tmpb = 0;

					for (int i = 0; i < image.Height; i++)
					{
						// Resetting per row treats every row as starting on a byte boundary.
						alterPart = true;
						for (int j = 0; j < image.Width; j++)
						{
							if (alterPart)
							{

								tmp = (byte)image.ImageStream.ReadByte();
								tmpb = (byte)image.ImageStream.ReadByte();
								red = (byte)(tmp | 0xF);

								green = (byte)((tmp << 4) | 0xF);
								blue = (byte)(tmpb | 0xF);
							}
							else
							{
								tmp = (byte)image.ImageStream.ReadByte();
								red = (byte)((tmpb << 4) | 0xF);

								green = (byte)(tmp | 0xF);
								blue = (byte)((tmp << 4) | 0xF);

							}
							byte gray = (byte)(0.21 * red + 0.72 * green + 0.07 * blue+ 0.5); // +0.5 for round
							blockStream.WriteByte(gray);
							alterPart = !alterPart;
						}
					}
				}
				
			// Rewinding is needed because writing left the position at the end, and compression
			// starts from the current position.
			blockStream.Position = 0;
			PdfCosStream newStream = new PdfCosStream(image.CosStream.Items);
			newStream[PdfNames.Filter] = PdfNames.FlateDecode;
			newStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
			// Output is always one byte per pixel, even for 4-bit input.
			newStream[PdfNames.BitsPerComponent] = 	 new PdfCosNumber(8);
			newStream.InternalStream = StreamFilters.FlateCompress(blockStream);
			return newStream;
		}
		private PdfCosStream ConvertIndexedImageToGray(PdfVisualImage image)
		{
			(image.ColorSpace as PdfIndexedColorSpace).Init();
			// The RGB table holds three bytes per palette entry, so the gray palette has a third
			// as many entries.
			byte[] sourceColors = (image.ColorSpace as PdfIndexedColorSpace).RgbColorTable;
			byte[] grayColors = new byte[sourceColors.Length / 3];
			for (int i = 0; i < grayColors.Length; i++)
			{
				grayColors[i] = (byte)(0.21 * sourceColors[3 * i] + 0.72 * sourceColors[3 * i + 1] + 0.07 * sourceColors[3 * i + 2] + 0.5);
			}
			PdfIndexedColorSpace grayIndexed = new PdfIndexedColorSpace();
			grayIndexed.BaseColorSpace = new PdfGrayColorSpace();
			grayIndexed.ColorCount = grayColors.Length;
			grayIndexed.ColorTable = grayColors;
			PdfCosStream newStream = new PdfCosStream(image.CosStream.Items);
			newStream[PdfNames.Filter] = PdfNames.FlateDecode;
			newStream[PdfNames.ColorSpace] = grayIndexed.CosColorSpaceObject;
			// Index samples keep their values and width; only the palette they point into changes.
			newStream.InternalStream = StreamFilters.FlateCompress(image.ImageStream);
			return newStream;
			
		}

		private PdfCosStream ConvertGenericImageToGray(PdfVisualImage image)
		{
			if (image.BitsPerComponent != 8)
				return null;
			PdfBlockStream blockStream = new PdfBlockStream();
			int numOfColorComponets = image.ColorSpace.ColorComponentCount;
	double [] color;
			if (image.BitsPerComponent == 8)
			{
				color = new double[numOfColorComponets];
				// Each pixel is one byte per component; a short read at the end stops the loop, so
				// a trailing partial pixel is dropped.
				while (image.ImageStream.Read(workBuffer, 0, numOfColorComponets) == numOfColorComponets)
				{
					
					for (int i = 0; i < numOfColorComponets; i++)
					{
						color[i] = workBuffer[i] / 255.0;
					}
					//convert to rgb

					image.ColorSpace.ConvertToRgb(color ,0, workBuffer, 0);
					byte gray = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5); // +0.5 for round
					blockStream.WriteByte(gray);
				}
			}
			
			
			blockStream.Position = 0;
			PdfCosStream newStream = new PdfCosStream(image.CosStream.Items);
			newStream[PdfNames.Filter] = PdfNames.FlateDecode;
			newStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
			newStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            newStream.InternalStream = StreamFilters.FlateCompress(blockStream);
			return newStream;
		}
	}
}
