/*
 * Rewrites page content operator by operator so that colors are given in DeviceCMYK. Each color
 * space and color operator is replaced with its CMYK counterpart, computed from the color space
 * active for stroke or fill; these active spaces live on two stacks that follow the save and
 * restore graphics state operators. Images drawn inline or through XObject resources are decoded
 * and re-encoded as 8-bit CMYK samples, or, for Indexed spaces, get a rewritten palette. Soft mask
 * Matte colors are converted the same way. Resolved color spaces are cached per content stream
 * container, and the first operator is preceded by a prologue that sets black CMYK for stroke and
 * fill.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Converts the colors used in page content to the CMYK color space.
	/// </summary>
	public class PdfConvertToCmykTransform : PdfPageTransform
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instence of the PdfConvertToCmykTransform class.
		/// </summary>
		public PdfConvertToCmykTransform()
		{
			// Each stack holds one entry per saved graphics state level, and its last element is
			// the active space. Starting with gray matches the PDF initial state, so a color
			// operator that comes before any color space operator is read as a gray value.
			m_activeStrokeColorSpaceContainer = new List<PdfColorSpace>();
			m_activeStrokeColorSpaceContainer.Add(new PdfGrayColorSpace());

			m_activeFillColorSpaceContainer = new List<PdfColorSpace>();
			m_activeFillColorSpaceContainer.Add(new PdfGrayColorSpace());

			m_colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();
			// Scratch output for ToDeviceColor, shared by every conversion in the class; only its
			// first three or four entries are read back.
			m_colorUtilBuffer = new double[8];
			// Makes the first TransformOperator call emit the CMYK prologue.
			m_isDevice = true;
		}

		#endregion

		/// <summary>
		/// Performs transformation of the specified operator .
		/// </summary>
		/// <param name="input">The input PdfContentStreamOperator.</param>
		/// <param name="output">The output list of operators.</param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// The prologue goes before the first input operator, so the content starts in
			// DeviceCMYK with black (K = 1) stroke and fill, the CMYK form of the gray default
			// black. The flag is then cleared and is not set again in this class.
			if (m_isDevice)
			{
				PdfSetStrokeColorSpaceOperator cs = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(cs);

				double[] values1 = new double[4] { 0, 0, 0, 1 };

				PdfSetStrokeColorOperator scol = new PdfSetStrokeColorOperator(values1);
				output.Add(scol);

				PdfSetFillColorSpaceOperator fcs = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(fcs);

				double[] values2 = new double[4] { 0, 0, 0, 1 };

				PdfSetFillColorOperator fcol = new PdfSetFillColorOperator(values2);
				output.Add(fcol);

				m_isDevice = false;
			}

			if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// Pushes a copy of the top so that a color space set inside the saved state is
				// dropped again on restore. Only references are pushed, so the color space objects
				// are shared between levels.
				m_activeStrokeColorSpaceContainer.Add(m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1]);
				m_activeFillColorSpaceContainer.Add(m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1]);
			}
			else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// The bottom entry is never removed, so an unbalanced restore leaves the outer
				// space active instead of emptying the stack and failing on the next color
				// operator.
				if (m_activeStrokeColorSpaceContainer.Count > 1)
				{
					m_activeStrokeColorSpaceContainer.RemoveAt(m_activeStrokeColorSpaceContainer.Count - 1);
				}

				if (m_activeFillColorSpaceContainer.Count > 1)
				{
					m_activeFillColorSpaceContainer.RemoveAt(m_activeFillColorSpaceContainer.Count - 1);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				PdfColorSpace newCS = null;

				PdfCosName csID = null;

				// The operator type was already checked, so when this cast fails the input is a
				// fill color space operator.
				PdfSetStrokeColorSpaceOperator setStrokeCS = input as PdfSetStrokeColorSpaceOperator;

				if (setStrokeCS != null)
				{
					csID = setStrokeCS.ColorSpaceID;
				}
				else
				{
					PdfSetFillColorSpaceOperator setFillCS = input as PdfSetFillColorSpaceOperator;

					csID = setFillCS.ColorSpaceID;
				}

				// Names are looked up per content stream container, because the same name can map
				// to different spaces in different resource dictionaries.
				if (!m_colorSpaceCache.ContainsKey(this.Context))
				{
					m_colorSpaceCache[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
				}

				Dictionary<PdfCosName, PdfColorSpace> cache = m_colorSpaceCache[this.Context];

				if (cache.ContainsKey(csID))
				{
					newCS = cache[csID];
				}
				else
				{
					// Device color space names and Pattern are built directly, with no resource
					// lookup. Any other name must appear in the container's /ColorSpace resources.
					if (csID.Value == "/DeviceRGB" || csID.Value == "/DeviceCMYK" || csID.Value == "/DeviceGray" || csID.Value == "/Pattern")
					{
						// Pattern is built with no underlying space; colors set under it are later
						// passed through unchanged.
						newCS = csID.Value == "/Pattern" ? new PdfPatternColorSpace(null) : PdfColorSpace.CreateFromCosColorSpace(csID);
					}
					else
					{
						PdfCosDictionary res = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

						if (res != null)
						{
							PdfCosDictionary colorSpace = res[PdfNames.ColorSpace] as PdfCosDictionary;

							if (colorSpace != null)
							{
								PdfCosObject resCS = colorSpace[csID];

								if (resCS != null)
								{
									newCS = PdfColorSpace.CreateFromCosColorSpace(resCS);
								}
							}
						}
					}
				}

				// When the name can't be resolved, newCS stays null: the stacks keep their
				// previous space and the operator is written out unchanged.
				if (newCS != null)
				{
					if (newCS.Type == PdfColorSpaceType.Indexed)
					{
						// Indexed spaces are initialised here, before any color operator converts
						// an index through them.
						newCS.Init();
					}

					if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
					{
						// The stack records the original space, not DeviceCMYK, because later
						// color operands are still expressed in it and must be converted from it.
						// Pattern space operators are kept as they are, so their pattern names
						// still resolve.
						m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1] = newCS;

						if (newCS.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}
					else
					{
						m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1] = newCS;

						if (newCS.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}

					cache[csID] = newCS;
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
			{
				// A fresh array is used, so channels that no branch sets stay 0. An active space
				// whose ColorSpaceType is none of Rgb, Cmyk or Gray yields (0, 0, 0, 0).
				double[] colorComponents = new double[4];

				PdfSetStrokeColorOperator setStrokeCol = input as PdfSetStrokeColorOperator;

				m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ToDeviceColor(setStrokeCol.ColorComponents, 0, m_colorUtilBuffer, 0);

				// The branch on ColorSpaceType decides how the buffer is read: three entries for
				// Rgb, four for Cmyk, one for Gray.
				if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);
				}
				else if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int i = 0; i < colorComponents.Length; i++)
					{
						colorComponents[i] = m_colorUtilBuffer[i];
					}
				}
				else if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Gray)
				{
					// Gray maps to the black channel only: gray 0.25 gives (0, 0, 0, 0.75), and
					// white 1 gives no ink.
					colorComponents[3] = 1 - m_colorUtilBuffer[0];
				}

				input = new PdfSetStrokeColorOperator(colorComponents);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
			{
				// Same conversion as the stroke branch, made against the fill stack.
				double[] colorComponents = new double[4];

				PdfSetFillColorOperator setFillCol = input as PdfSetFillColorOperator;

				m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ToDeviceColor(setFillCol.ColorComponents, 0, m_colorUtilBuffer, 0);

				if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);
				}
				else if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int i = 0; i < colorComponents.Length; i++)
					{
						colorComponents[i] = m_colorUtilBuffer[i];
					}
				}
				else if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Gray)
				{
					colorComponents[3] = 1 - m_colorUtilBuffer[0];
				}

				input = new PdfSetFillColorOperator(colorComponents);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				double[] colorComponents = new double[4];

				PdfSetStrokeColorNOperator setStrokeCol = input as PdfSetStrokeColorNOperator;

				// Under a Pattern space the operands name a pattern, so the operator passes
				// through unchanged. Otherwise it becomes a plain set color operator with four
				// operands, which matches the DeviceCMYK space already written for this stack.
				if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ToDeviceColor(setStrokeCol.ColorComponents, 0, m_colorUtilBuffer, 0);

					if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);
					}
					else if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int i = 0; i < colorComponents.Length; i++)
						{
							colorComponents[i] = m_colorUtilBuffer[i];
						}
					}
					else if (m_activeStrokeColorSpaceContainer[m_activeStrokeColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Gray)
					{
						colorComponents[3] = 1 - m_colorUtilBuffer[0];
					}

					input = new PdfSetStrokeColorOperator(colorComponents);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
			{
				double[] colorComponents = new double[4];

				PdfSetFillColorNOperator setFillCol = input as PdfSetFillColorNOperator;

				// Same rule as the stroke branch: Pattern fills are kept, and other fills become
				// four-operand set color operators.
				if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ToDeviceColor(setFillCol.ColorComponents, 0, m_colorUtilBuffer, 0);

					if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);
					}
					else if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int i = 0; i < colorComponents.Length; i++)
						{
							colorComponents[i] = m_colorUtilBuffer[i];
						}
					}
					else if (m_activeFillColorSpaceContainer[m_activeFillColorSpaceContainer.Count - 1].ColorSpaceType == PdfColorSpaceType.Gray)
					{
						colorComponents[3] = 1 - m_colorUtilBuffer[0];
					}

					input = new PdfSetFillColorOperator(colorComponents);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
			{
				PdfSetGrayStrokeOperator setGray = input as PdfSetGrayStrokeOperator;

				// K = 1 - G, so a gray of 0.2 becomes (0, 0, 0, 0.8).
				input = new PdfSetCmykStrokeOperator(0, 0, 0, 1 - setGray.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
			{
				PdfSetGrayFillOperator setGray = input as PdfSetGrayFillOperator;

				input = new PdfSetCmykFillOperator(0, 0, 0, 1 - setGray.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
			{
				PdfSetRgbStrokeOperator setRgb = input as PdfSetRgbStrokeOperator;

				double[] rgb = new double[3] { setRgb.R, setRgb.G, setRgb.B };

				double[] colorComponents = new double[4];

				// RGB operands go straight to RgbToCmyk with no stack lookup, because these
				// operators carry their own device space.
				PdfColorUtility.RgbToCmyk(rgb[0], rgb[1], rgb[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);

				input = new PdfSetCmykStrokeOperator(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
			{
				PdfSetRgbFillOperator setRgb = input as PdfSetRgbFillOperator;

				double[] rgb = new double[3] { setRgb.R, setRgb.G, setRgb.B };

				double[] colorComponents = new double[4];

				PdfColorUtility.RgbToCmyk(rgb[0], rgb[1], rgb[2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);

				input = new PdfSetCmykFillOperator(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
			{
				PdfBeginImageDataOperator imgData = input as PdfBeginImageDataOperator;

				// Gray inline images are left alone, while every other resolvable space, CMYK
				// included, is rebuilt. The bytes are wrapped in a temporary stream carrying the
				// inline dictionary's entries, so RecolorImage can decode them like an XObject.
				// Compression is off, and the result's decoded bytes are copied back into the
				// operator.
				PdfColorSpace cs = PdfColorSpace.CreateFromCosColorSpace(imgData.ImageDictionary[PdfNames.ColorSpace]);

				if (cs != null && cs.Type != PdfColorSpaceType.Gray && imgData.ImageData != null)
				{
					PdfCosStream img = new PdfCosStream(imgData.ImageDictionary.Items);

					img.InternalStream = new PdfBlockStream();

					img.InternalStream.Write(imgData.ImageData, 0, imgData.ImageData.Length);

					PdfCosStream newImg = RecolorImage(img, cs, false);

					imgData.ImageData = (newImg.DecodedStream as PdfBlockStream).ToArray();

					// The inline dictionary takes the color space and depth produced by recoloring,
					// so the rewritten bytes and the declared space agree.
					imgData.ImageDictionary[PdfNames.ColorSpace] = newImg[PdfNames.ColorSpace];
					imgData.ImageDictionary[PdfNames.BitsPerComponent] = newImg[PdfNames.BitsPerComponent];
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfDisplayImageXObjectOperator dispXObj = input as PdfDisplayImageXObjectOperator;

				if (dispXObj != null)
				{
					// The image is resolved by name in the container's XObject resources. Unless
					// its space is Gray or CMYK, it is replaced under the same name with a
					// Flate-compressed CMYK copy, so later uses of that name in this container
					// find a CMYK image and skip conversion.
					PdfCosDictionary res = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

					if (res != null)
					{
						PdfCosDictionary xObject = res[PdfNames.XObject] as PdfCosDictionary;

						if (xObject != null)
						{
							PdfCosStream img = xObject[dispXObj.ImageID] as PdfCosStream;

							if (img != null)
							{
								PdfColorSpace cs = PdfColorSpace.CreateFromCosColorSpace(img[PdfNames.ColorSpace]);

								if (cs != null && cs.Type != PdfColorSpaceType.Gray && cs.Type != PdfColorSpaceType.Cmyk)
								{
									PdfCosStream newImg = RecolorImage(img, cs, true);

									xObject[dispXObj.ImageID] = newImg;
								}
							}
						}
					}
				}
			}

			output.Add(input);
		}

		/// <summary>
		/// Performs cleanup of resources associated with the page.
		/// </summary>
		protected override void CleanUp()
		{
			PdfCosDictionary res = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
		}

		/// <summary>
		/// Returns the stream to use in place of img. The SMask is read from the original stream
		/// first, because the non-Indexed path replaces img with a new stream. Indexed images keep
		/// their index samples and only their palette is rewritten, so the same stream object is
		/// returned.
		/// </summary>
		PdfCosStream RecolorImage(PdfCosStream img, PdfColorSpace colorSpace, bool compress)
		{
			PdfCosDictionary mask = img[PdfNames.SMask] as PdfCosDictionary;

			if (colorSpace.Type == PdfColorSpaceType.Indexed)
			{
				PdfIndexedColorSpace baseCS = colorSpace as PdfIndexedColorSpace;

				if (baseCS.BaseColorSpace.ColorSpaceType != PdfColorSpaceType.Gray && baseCS.BaseColorSpace.ColorSpaceType != PdfColorSpaceType.Cmyk)
				{
					baseCS.Init();

					double[] oldColorTable = baseCS.DecodedColorTable;

					// The table is read as three values per entry, so the base is handled as RGB.
					// For example, a 768-value table gives 256 entries and a 1024-byte CMYK table.
					int count = oldColorTable.Length / 3;

					double[] colorComponents = new double[4];
					byte[] newColorTable = new byte[count * 4];

					for (int i = 0; i < count; i++)
					{
						PdfColorUtility.RgbToCmyk(oldColorTable[3 * i + 0], oldColorTable[3 * i + 1], oldColorTable[3 * i + 2], out colorComponents[0], out colorComponents[1], out colorComponents[2], out colorComponents[3]);

						// Each channel is scaled to 0–255 and rounded half up by adding 0.5 before
						// truncation: 0.5 gives 127.5 + 0.5 = 128.
						newColorTable[4 * i + 0] = (byte)((colorComponents[0] * 255) + 0.5);
						newColorTable[4 * i + 1] = (byte)((colorComponents[1] * 255) + 0.5);
						newColorTable[4 * i + 2] = (byte)((colorComponents[2] * 255) + 0.5);
						newColorTable[4 * i + 3] = (byte)((colorComponents[3] * 255) + 0.5);
					}

					baseCS.BaseColorSpace = new PdfCmykColorSpace();
					baseCS.ColorTable = newColorTable;
				}
			}
			else
			{
				// All other spaces are fully decoded and re-encoded as 8-bit DeviceCMYK samples.
				PdfVisualImage visImg = PdfImageDecoder.DecodeImage(img, true);

				img = WriteRawData(visImg, compress);

				// The soft mask and a stencil mask are carried over to the new stream, which is
				// built from scratch; a colour key Mask array holds ranges of the old samples.
				img[PdfNames.SMask] = mask;
				img[PdfNames.Mask] = visImg.CosStream[PdfNames.Mask] as PdfCosStream;
			}

			// A soft mask's Matte color is given in the parent image's color space, so it is
			// converted with the original colorSpace to stay consistent with the new CMYK samples.
			if (mask != null)
			{
				PdfCosArray matte = mask[PdfNames.Matte] as PdfCosArray;

				if (matte != null)
				{
					mask[PdfNames.Matte] = RecolorArray(matte, colorSpace);
				}
			}

			return img;
		}

		/// <summary>
		/// Builds a new image XObject stream from decoded samples, writing each pixel as four bytes
		/// C, M, Y, K whatever the input depth.
		/// </summary>
		PdfCosStream WriteRawData(PdfVisualImage img, bool compress)
		{
			// The buffer holds the four output bytes of one pixel.
			byte[] buffer = workBuffer;

			PdfBlockStream stream = new PdfBlockStream();

			int componentsCount = img.ColorSpace.ColorComponentCount;

			// Samples of 1, 2, 4, 8 and 16 bits are converted. For any other depth the new image
			// gets its dictionary but an empty data stream.
			if (img.BitsPerComponent == 8 || img.BitsPerComponent == 1 || img.BitsPerComponent == 2 || img.BitsPerComponent == 4 || img.BitsPerComponent == 16)
			{
				double[] colorComponents = new double[componentsCount];
				double[] cmyk = new double[4];
				// The largest sample value for the depth, used to normalise samples to 0–1: 255
				// for 8 bits, 1 for 1 bit and 65535 for 16 bits.
				int maxValue = (1 << img.BitsPerComponent) - 1;
				// Bytes per packed row, rounded up to a whole byte. For example, 10 pixels of 3
				// components at 4 bits are 120 bits, giving (120 + 7) / 8 = 15 bytes, so each row
				// starts on a byte boundary.
				byte[] row = new byte[(img.Width * componentsCount * img.BitsPerComponent + 7) / 8];

				// One row is read per pass and its pixels are converted one at a time. A trailing
				// partial row ends the loop and is dropped.
				for (int y = 0; y < img.Height && img.ImageStream.Read(row, 0, row.Length) == row.Length; y++)
				{
					for (int x = 0; x < img.Width; x++)
					{
						for (int i = 0; i < componentsCount; i++)
						{
							// Sample i of pixel x starts at bit (x * componentsCount + i) *
							// BitsPerComponent of the row. With 3 components at 4 bits, the second
							// sample of pixel 2 starts at bit 28.
							colorComponents[i] = PdfConvertToRgbTransform.ReadSample(row, (x * componentsCount + i) * img.BitsPerComponent, img.BitsPerComponent) / (double)maxValue;
						}

						img.ColorSpace.ToDeviceColor(colorComponents, 0, m_colorUtilBuffer, 0);

						if (img.ColorSpace.ColorSpaceType == PdfColorSpaceType.Rgb)
						{
							PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
						}
						else if (img.ColorSpace.ColorSpaceType == PdfColorSpaceType.Cmyk)
						{
							for (int i = 0; i < cmyk.Length; i++)
							{
								cmyk[i] = m_colorUtilBuffer[i];
							}
						}
						else if (img.ColorSpace.ColorSpaceType == PdfColorSpaceType.Gray)
						{
							// cmyk is reused across pixels, so C, M and Y are cleared explicitly
							// here.
							cmyk[0] = cmyk[1] = cmyk[2] = 0;
							cmyk[3] = 1 - m_colorUtilBuffer[0];
						}

						buffer[0] = (byte)((cmyk[0] * 255) + 0.5);
						buffer[1] = (byte)((cmyk[1] * 255) + 0.5);
						buffer[2] = (byte)((cmyk[2] * 255) + 0.5);
						buffer[3] = (byte)((cmyk[3] * 255) + 0.5);

						stream.Write(buffer, 0, 4);
					}
				}
			}

			// Rewinds the stream so that compression, or a later reader, starts at the first byte.
			stream.Position = 0;

			PdfCosStream newImg = new PdfCosStream();
			newImg[PdfNames.Type] = PdfNames.XObject;
			newImg[PdfNames.Subtype] = PdfNames.Image;
			newImg[PdfNames.Width] = new PdfCosNumber(img.Width);
			newImg[PdfNames.Height] = new PdfCosNumber(img.Height);
			newImg[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
			// The output is always 8-bit DeviceCMYK with no Decode array, whatever the input depth
			// or decoding was.
			newImg[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

			if (compress)
			{
				// Only the Flate filter is set; other entries of the source dictionary, such as
				// DecodeParms, are not copied into newImg.
				newImg[PdfNames.Filter] = PdfNames.FlateDecode;

				newImg.InternalStream = StreamFilters.FlateCompress(stream);
			}
			else
			{
				newImg.InternalStream = stream;
			}

			return newImg;
		}

		PdfCosArray RecolorArray(PdfCosArray array, PdfColorSpace colorSpace)
		{
			// Converts one color given in colorSpace, here a Matte entry, into a four-element CMYK
			// array using the same rules as the color operators.
			double[] newArray = new double[4];
			double[] arr = array.ToArray();

			colorSpace.ToDeviceColor(arr, 0, m_colorUtilBuffer, 0);

			if (colorSpace.ColorSpaceType == PdfColorSpaceType.Rgb)
			{
				PdfColorUtility.RgbToCmyk(m_colorUtilBuffer[0], m_colorUtilBuffer[1], m_colorUtilBuffer[2], out newArray[0], out newArray[1], out newArray[2], out newArray[3]);
			}
			else if (colorSpace.ColorSpaceType == PdfColorSpaceType.Cmyk)
			{
				for (int i = 0; i < newArray.Length; i++)
				{
					newArray[i] = m_colorUtilBuffer[i];
				}
			}
			else if (colorSpace.ColorSpaceType == PdfColorSpaceType.Gray)
			{
				newArray[0] = newArray[1] = newArray[2] = 0;
				newArray[3] = 1 - m_colorUtilBuffer[0];
			}

			return new PdfCosArray(newArray);
		}

		/// <summary>
		/// Stroke and fill stacks of the original color spaces, kept in step with the graphics
		/// state nesting and never empty.
		/// </summary>
		List<PdfColorSpace> m_activeStrokeColorSpaceContainer;
		List<PdfColorSpace> m_activeFillColorSpaceContainer;

		/// <summary>
		/// Resolved color spaces per container, keyed by resource name; nothing in this class
		/// removes entries.
		/// </summary>
		Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> m_colorSpaceCache;

		double[] m_colorUtilBuffer;

		/// <summary>
		/// True until the CMYK prologue has been emitted.
		/// </summary>
		bool m_isDevice;
	}
}
