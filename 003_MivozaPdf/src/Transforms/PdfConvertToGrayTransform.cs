/*
 * Rewrites a page's content stream so that its colours come out gray. TransformOperator receives
 * each operator in order, may replace it with a gray equivalent, and adds the result to the output
 * list. Colour-space operators are resolved to PdfColorSpace objects and recorded on two stacks,
 * one for stroking and one for filling. Both stacks follow q/Q nesting, so later colour operators
 * are converted from the space that was current when they ran. Inline images and image XObjects
 * are decoded and rebuilt as 8-bit DeviceGray, while indexed images only have their palette
 * rewritten. Every gray value uses the weights 0.21, 0.72 and 0.07 for red, green and blue.
 */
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
	// class represents page transform that performs conversion of all colors on the page to equivalent gray colors.
	public class PdfConvertToGrayTransform : PdfPageTransform
	{
		/// <summary>
		/// Both stacks start with one DeviceGray entry, which RestoreGraphicsState never pops.
		/// m_ColorComponents is one scratch buffer shared by every conversion, so conversions on
		/// one instance cannot overlap.
		/// </summary>
		public PdfConvertToGrayTransform() : base()
		{
            m_CurentColorSpace = new List<PdfColorSpace>();
            m_CurentColorSpace.Add(new PdfGrayColorSpace());

            m_ActiveColorSpace = new List<PdfColorSpace>();
            m_ActiveColorSpace.Add(new PdfGrayColorSpace());

            m_ColorSpaceContainer = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            m_ColorComponents = new double[8];
        }

        /// <summary>
        /// Each branch either builds a replacement operator or updates state and keeps input as it
        /// is. Whatever input ends up as is added to output once at the end, so each incoming
        /// operator yields exactly one outgoing operator.
        /// </summary>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            if(input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes the current top reference onto both stacks, so a colour space set
                // inside a q...Q pair is dropped again at Q.
                m_CurentColorSpace.Add(m_CurentColorSpace[m_CurentColorSpace.Count - 1]);
                m_ActiveColorSpace.Add(m_ActiveColorSpace[m_ActiveColorSpace.Count - 1]);
            }
            else if(input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The count check keeps the base DeviceGray entry when a stream has more Q than q
                // operators.
                if(m_CurentColorSpace.Count > 1)
                {
                    m_CurentColorSpace.RemoveAt(m_CurentColorSpace.Count - 1);
                }

                if(m_ActiveColorSpace.Count > 1)
                {
                    m_ActiveColorSpace.RemoveAt(m_ActiveColorSpace.Count - 1);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace colorSpace = null;

                PdfCosName colorSpaceID = null;

                // Only stroke and fill colour-space operators reach this branch, so when the
                // stroke cast fails the fill cast is relied on.
                var setStrokeColorSpaceOp = input as PdfSetStrokeColorSpaceOperator;

                if(setStrokeColorSpaceOp != null)
                {
                    colorSpaceID = setStrokeColorSpaceOp.ColorSpaceID;
                }
                else
                {
                    var setFillColorSpaceOp = input as PdfSetFillColorSpaceOperator;

                    colorSpaceID = setFillColorSpaceOp.ColorSpaceID;
                }

                // Context is the container being transformed. Each container keeps its own name
                // table, because the same name can map to different resources in different
                // containers.
                if(!m_ColorSpaceContainer.ContainsKey(Context))
                {
                    m_ColorSpaceContainer[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }

                var colorSpaceContainer = m_ColorSpaceContainer[Context];

                // A name already resolved in this container is reused without reading the
                // resources again.
                if(colorSpaceContainer.ContainsKey(colorSpaceID))
                {
                    colorSpace = colorSpaceContainer[colorSpaceID];
                }
                else if(colorSpaceID.Value == "/DeviceRGB" || colorSpaceID.Value == "/DeviceCMYK" || colorSpaceID.Value == "/DeviceGray" || colorSpaceID.Value == "/Pattern")
                {
                    // Device family names and /Pattern are built directly without a resource
                    // lookup; /Pattern gets a pattern space with no base space.
                    colorSpace = colorSpaceID.Value == "/Pattern" ? new PdfPatternColorSpace(null) : PdfColorSpace.CreateFromCosColorSpace(colorSpaceID);
                }
                else
                {
                    // Any other name is looked up in the container's Resources /ColorSpace
                    // dictionary. If a dictionary or the entry is missing, colorSpace stays null
                    // and the operator passes through unchanged, with no state update.
                    var contentStreamContainerAsDic = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                    if(contentStreamContainerAsDic != null)
                    {
                        var resourcesDic = contentStreamContainerAsDic[PdfNames.ColorSpace] as PdfCosDictionary;

                        if(resourcesDic != null)
                        {
                            var colorSpaceObject = resourcesDic[colorSpaceID];

                            if(colorSpaceObject != null)
                            {
                                colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
                            }
                        }
                    }
                }

                if(colorSpace != null)
                {
                    // Indexed spaces get Init before they are stored, as ConvertStreamToGray also
                    // does before reading the palette.
                    if(colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        colorSpace.Init();
                    }

                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        // The original space goes on the stack because later SC/SCN operands are
                        // still expressed in it. The emitted operator switches the stream itself
                        // to DeviceGray. Pattern spaces keep their original operator, matching the
                        // SCN branches, which pass pattern colours through.
                        m_CurentColorSpace[m_CurentColorSpace.Count - 1] = colorSpace;

                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }
                    else
                    {
                        m_ActiveColorSpace[m_ActiveColorSpace.Count - 1] = colorSpace;

                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }

                    // Also reached on the cached path, where it rewrites the same entry.
                    colorSpaceContainer[colorSpaceID] = colorSpace;
                }
            }
            else if(input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                var setStrokeColorop = input as PdfSetStrokeColorOperator;

                // The operands are in the space recorded by the last stroke colour-space operator,
                // not in the DeviceGray space the output stream now uses.
                var colorSpace = m_CurentColorSpace[m_CurentColorSpace.Count - 1];

                // ToFamilyComponents writes the operands, mapped into the space's family, into the
                // shared scratch buffer read below.
                colorSpace.ToFamilyComponents(setStrokeColorop.ColorComponents, 0, m_ColorComponents, 0);

                var colorArray = new double[1];

                if(colorSpace.FamilyType == PdfColorSpaceType.Rgb)
                {
                    // The weights sum to 1.0, so a neutral (0.5, 0.5, 0.5) stays 0.5, while pure
                    // red (1, 0, 0) becomes 0.21.
                    colorArray[0] = 0.21 * m_ColorComponents[0] + 0.72 * m_ColorComponents[1] + 0.07 * m_ColorComponents[2];
                }
                else if (colorSpace.FamilyType == PdfColorSpaceType.Cmyk)
                {
                    double r = 0; 
                    double g = 0; 
                    double b = 0;
                    // CMYK is first converted to RGB by PdfColorUtility and then weighted the same
                    // way, so all families share one gray formula.
                    PdfColorUtility.ConvertCmykToRgb(m_ColorComponents, 0, ref r, ref g, ref b);

                    colorArray[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if(colorSpace.FamilyType == PdfColorSpaceType.Gray)
                {
                    colorArray[0] = m_ColorComponents[0];
                }

                // The replacement carries a single component, which fits the DeviceGray space set
                // by the rewritten colour-space operator.
                input = new PdfSetStrokeColorOperator(colorArray);
            }
			else if(input.Type == PdfContentStreamOperatorType.SetFillColor)
			{
				var setFillColorop = input as PdfSetFillColorOperator;

				// Mirrors the stroke branch but reads the fill stack.
				var colorSpace = m_ActiveColorSpace[m_ActiveColorSpace.Count - 1];

				colorSpace.ToFamilyComponents(setFillColorop.ColorComponents, 0, m_ColorComponents, 0);

				var colorArray = new double[1];

				if(colorSpace.FamilyType == PdfColorSpaceType.Rgb){
					colorArray[0] = 0.21 * m_ColorComponents[0] + 0.72 * m_ColorComponents[1] + 0.07 * m_ColorComponents[2];
				}
				else if(colorSpace.FamilyType == PdfColorSpaceType.Cmyk){
					double r = 0; 
					double g = 0; 
					double b = 0;
					PdfColorUtility.ConvertCmykToRgb(m_ColorComponents, 0, ref r, ref g, ref b);

					colorArray[0] = 0.21 * r + 0.72 * g + 0.07 * b;
				}
				else if(colorSpace.FamilyType == PdfColorSpaceType.Gray){
					colorArray[0] = m_ColorComponents[0];
				}

				input = new PdfSetFillColorOperator(colorArray);
			}
			else if(input.Type == PdfContentStreamOperatorType.SetStrokeColorN){
				var setStrokeColorop = input as PdfSetStrokeColorNOperator;

				var colorSpace = m_CurentColorSpace[m_CurentColorSpace.Count - 1];

				// Pattern colours pass through unchanged, because the colour-space operator for a
				// pattern was also left unchanged.
				if(colorSpace.Type != PdfColorSpaceType.Pattern)
				{
					colorSpace.ToFamilyComponents(setStrokeColorop.ColorComponents, 0, m_ColorComponents, 0);

					var colorArray = new double[1];

					if(colorSpace.FamilyType == PdfColorSpaceType.Rgb){
						colorArray[0] = 0.21 * m_ColorComponents[0] + 0.72 * m_ColorComponents[1] + 0.07 * m_ColorComponents[2];
					}
					else if(colorSpace.FamilyType == PdfColorSpaceType.Cmyk){
						double r = 0; 
						double g = 0; 
						double b = 0;
						PdfColorUtility.ConvertCmykToRgb(m_ColorComponents, 0, ref r, ref g, ref b);

						colorArray[0] = 0.21 * r + 0.72 * g + 0.07 * b;
					}
					else if(colorSpace.FamilyType == PdfColorSpaceType.Gray){
						colorArray[0] = m_ColorComponents[0];
					}

					// The N form is replaced by the plain SC form, since a gray value needs no
					// pattern name operand.
					input = new PdfSetStrokeColorOperator(colorArray);
				}
			}
			else if(input.Type == PdfContentStreamOperatorType.SetFillColorN){
				var setFillColorop = input as PdfSetFillColorNOperator;

				var colorSpace = m_ActiveColorSpace[m_ActiveColorSpace.Count - 1];

				if(colorSpace.Type != PdfColorSpaceType.Pattern)
				{
					colorSpace.ToFamilyComponents(setFillColorop.ColorComponents, 0, m_ColorComponents, 0);

					var colorArray = new double[1];

					if(colorSpace.FamilyType == PdfColorSpaceType.Rgb){
						colorArray[0] = 0.21 * m_ColorComponents[0] + 0.72 * m_ColorComponents[1] + 0.07 * m_ColorComponents[2];
					}
					else if(colorSpace.FamilyType == PdfColorSpaceType.Cmyk){
						double r = 0; 
						double g = 0; 
						double b = 0;
						PdfColorUtility.ConvertCmykToRgb(m_ColorComponents, 0, ref r, ref g, ref b);

						colorArray[0] = 0.21 * r + 0.72 * g + 0.07 * b;
					}
					else if(colorSpace.FamilyType == PdfColorSpaceType.Gray){
						colorArray[0] = m_ColorComponents[0];
					}

					input = new PdfSetFillColorOperator(colorArray);
				}
			}
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                var setColorOperator = input as PdfSetCmykStrokeOperator;

                // K, k, RG and rg set their colour space implicitly. They are replaced with G/g
                // gray operators, and the stacks are left alone.
                double[] cmykArray = new double[] { setColorOperator.C, setColorOperator.M, setColorOperator.Y, setColorOperator.K };

                double r = 0, g = 0, b = 0;

                PdfColorUtility.ConvertCmykToRgb(cmykArray, 0, ref r, ref g, ref b);

                var gray = 0.21 * r + 0.72 * g + 0.07 * b;

                input = new PdfSetGrayStrokeOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                var setColorOperator = input as PdfSetCmykFillOperator;

                double[] cmykArray = new double[] { setColorOperator.C, setColorOperator.M, setColorOperator.Y, setColorOperator.K };

                double r = 0, g = 0, b = 0;

                PdfColorUtility.ConvertCmykToRgb(cmykArray, 0, ref r, ref g, ref b);

                var gray = 0.21 * r + 0.72 * g + 0.07 * b;

                input = new PdfSetGrayFillOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                var setColorOperator = input as PdfSetRgbStrokeOperator;

                // For example, (0.2, 0.4, 0.6) gives 0.042 + 0.288 + 0.042 = 0.372.
                var gray = 0.21 * setColorOperator.R + 0.72 * setColorOperator.G + 0.07 * setColorOperator.B;

                input = new PdfSetGrayStrokeOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                var setColorOperator = input as PdfSetRgbFillOperator;

                var gray = 0.21 * setColorOperator.R + 0.72 * setColorOperator.G + 0.07 * setColorOperator.B;

                input = new PdfSetGrayFillOperator(gray);
            }
            else if(input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                var beginImageDataOp = input as PdfBeginImageDataOperator;

                // The inline image dictionary names its own space. Gray images, and images whose
                // space cannot be built, are left as they are.
                var colorSpace = PdfColorSpace.CreateFromCosColorSpace(beginImageDataOp.ImageDictionary[PdfNames.ColorSpace]);

                if(colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray)
                {
                    if(beginImageDataOp.ImageData != null)
                    {
                        // The inline bytes are wrapped in a temporary stream that carries the
                        // image dictionary, so the same decoding path as for XObjects can read
                        // them. Passing false keeps the result uncompressed for writing back as
                        // plain bytes.
                        var newImage = new PdfCosStream(beginImageDataOp.ImageDictionary.Items);

                        newImage.InternalStream = new PdfBlockStream();

                        newImage.InternalStream.Write(beginImageDataOp.ImageData, 0, beginImageDataOp.ImageData.Length);
                        
                        var newImageStream = ConvertStreamToGray(newImage, colorSpace, false);

                        beginImageDataOp.ImageData = (newImageStream.DecodedStream as PdfBlockStream).ToByteArray();

                        // ColorSpace and BitsPerComponent are copied from the returned stream, so
                        // the dictionary matches the data just stored.
                        beginImageDataOp.ImageDictionary[PdfNames.ColorSpace] = newImageStream[PdfNames.ColorSpace];
                        beginImageDataOp.ImageDictionary[PdfNames.BitsPerComponent] = newImageStream[PdfNames.BitsPerComponent];
                        // The data above is decoded, so the inline image no longer has a filter.
                        beginImageDataOp.ImageDictionary[PdfNames.Filter] = null;
                    }
                }
            }
			else if(input.Type == PdfContentStreamOperatorType.DisplayXObject){
				// The cast is null for operators of other classes, which pass through unchanged.
				var displayXObjecrOp = input as PdfDisplayImageXObjectOperator;

				if(displayXObjecrOp != null)
				{
					// The image is looked up by the operator's name in the current container's
					// Resources /XObject dictionary.
					var resourcesAsDic = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

					if(resourcesAsDic != null)
					{
						var xobjectDic = resourcesAsDic[PdfNames.XObject] as PdfCosDictionary;

						if(xobjectDic != null)
						{
							var ximage = xobjectDic[displayXObjecrOp.ImageID] as PdfCosStream;

							if(ximage != null)
							{
								var colorSpace = PdfColorSpace.CreateFromCosColorSpace(ximage[PdfNames.ColorSpace]);

								if(colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray)
								{
									var newImage = ConvertStreamToGray(ximage, colorSpace, true);

									// The resource entry is replaced, so every later Do of this
									// name in the container draws the gray copy. For a non-indexed
									// image, the next Do finds a gray space and skips conversion.
									xobjectDic[displayXObjecrOp.ImageID] = newImage;
								}
							}
						}
					}
				}
			}

			output.Add(input);
		}

		protected override void CleanUp()
		{
			var resourcesAsDic = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
		}

		/*
		 * converts an indexed color space table to gray in place,
		 * otherwise decodes the image stream and returns a new gray image stream
		*/

		private PdfCosStream ConvertStreamToGray(PdfCosStream xObject, PdfColorSpace displayColorSpace, bool createFlateImage)
		{
			// For indexed images only the palette changes: the index samples stay valid, and the
			// same stream object is returned.
			if(displayColorSpace.Type == PdfColorSpaceType.Indexed)
			{
				var indexedDisplayColorSpace = displayColorSpace as PdfIndexedColorSpace;

				if(indexedDisplayColorSpace.BaseColorSpace.FamilyType != PdfColorSpaceType.Gray)
				{
					indexedDisplayColorSpace.Init();

					var rgbColorTable = indexedDisplayColorSpace.RgbColorTable;

					// RgbColorTable holds three bytes per entry, so a 256-entry palette has 768
					// bytes.
					int colorCount = rgbColorTable.Length / 3;

					var grayColorTable = new byte[colorCount];

					for(int i = 0; i < colorCount; i++)
					{
						// Adding 0.5 before the byte cast rounds the result. Pure red (255, 0, 0)
						// gives 53.55 + 0.5, which is stored as 54.
						grayColorTable[i] = (byte) (0.21 * rgbColorTable[3 * i] + 0.72 * rgbColorTable[3 * i + 1] + 0.07 * rgbColorTable[3 * i + 2] + .5);
					}

					// The space object is changed in place rather than copied.
					indexedDisplayColorSpace.BaseColorSpace = new PdfGrayColorSpace();

					indexedDisplayColorSpace.ColorTable = grayColorTable;
				}
			}
			else
			{
				// Other spaces are decoded into a PdfVisualImage and rebuilt as a new stream, and
				// the xObject passed in is not modified.
				var pdfImage = PdfImageDecoder.PublishFunction(xObject, true);

				xObject = ConvertImageToGray(pdfImage, createFlateImage);
			}

			return xObject;
		}

		/// <summary>
		/// Reads the decoded samples one row at a time and writes one byte per pixel, so the data
		/// is width × height bytes of 8-bit gray.
		/// </summary>
		private PdfCosStream ConvertImageToGray(PdfVisualImage pdfImage, bool isXObject)
		{
			var convertedImageStream = new PdfBlockStream();

			int colorComponentCount =  pdfImage.ColorSpace.ColorComponentCount;

			int width = pdfImage.Width;
			int height = pdfImage.Height;

			bool isRgb = pdfImage.ColorSpace.Type == PdfColorSpaceType.Rgb;

			// Only these depths are converted. For any other depth the loops are skipped, and the
			// data stream stays empty.
			if(pdfImage.BitsPerComponent == 8 || pdfImage.BitsPerComponent == 1 || pdfImage.BitsPerComponent == 2 || pdfImage.BitsPerComponent == 4 || pdfImage.BitsPerComponent == 16)
			{
				double[] tempColorSpaceNativeColor = new double[colorComponentCount];
				double r = 0, g = 0, b = 0;
				double gray = 0;
				// Rows start on a byte boundary, so the size rounds up. For example, 10 pixels × 3
				// components × 4 bits is 120 bits, and (120 + 7) / 8 = 15 bytes.
				var componentData = new byte[(pdfImage.Width * colorComponentCount * pdfImage.BitsPerComponent + 7) / 8];

				for(int i = 0; i < height; i++)
				{
					pdfImage.ImageStream.Read(componentData, 0, componentData.Length);

					for(int j = 0; j < width; j++)
					{
						// RGB samples, already scaled to 0..255, are weighted directly. Other
						// spaces are scaled to 0..1, mapped to their family, weighted and scaled
						// back.
						if (isRgb)
						{
                            gray = 0.21 * GetSample(componentData, j * 3, pdfImage.BitsPerComponent) + 0.72 * GetSample(componentData, j * 3 + 1, pdfImage.BitsPerComponent) + 0.07 * GetSample(componentData, j * 3 + 2, pdfImage.BitsPerComponent);

                            convertedImageStream.WriteByte((byte)(gray + 0.5));
						}
						else
						{
							for(int n = 0; n < colorComponentCount; n++)
							{
								tempColorSpaceNativeColor[n] = GetSample(componentData, j * colorComponentCount + n, pdfImage.BitsPerComponent) / 255.0;
							}

                            pdfImage.ColorSpace.ToFamilyComponents(tempColorSpaceNativeColor, 0, m_ColorComponents, 0);

                            if (pdfImage.ColorSpace.FamilyType == PdfColorSpaceType.Rgb)
                            {
                                gray = 0.21 * m_ColorComponents[0] + 0.72 * m_ColorComponents[1] + 0.07 * m_ColorComponents[2];
                            }
                            else if (pdfImage.ColorSpace.FamilyType == PdfColorSpaceType.Cmyk)
                            {
                                PdfColorUtility.ConvertCmykToRgb(m_ColorComponents, 0, ref r, ref g, ref b);

                                gray = 0.21 * r + 0.72 * g + 0.07 * b;
                            }
                            else if(pdfImage.ColorSpace.FamilyType == PdfColorSpaceType.Gray)
                            {
                                gray = m_ColorComponents[0];
                            }

							// Here gray is in 0..1, so 0.5 becomes 0.5 × 255 + 0.5 = 128.
							convertedImageStream.WriteByte((byte) (gray * 255.0 + .5));
						}
					}
				}
			}

			// Rewound so that the Flate compressor, or the inline caller, reads from the start.
			convertedImageStream.Position = 0;

			//now we can fill new xobject

			var grayImage = new PdfCosStream();

			grayImage[PdfNames.Type] = PdfNames.XObject;
			grayImage[PdfNames.Subtype] = PdfNames.Image;

			grayImage[PdfNames.Width] = new PdfCosNumber(pdfImage.Width);
			grayImage[PdfNames.Height] = new PdfCosNumber(pdfImage.Height);

			grayImage[PdfNames.ColorSpace] = PdfNames.DeviceGray;
			grayImage[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

			// The soft mask and a stencil mask stay with the image; a colour key Mask array holds
			// ranges of the old samples, and Decode is already applied to the decoded samples.
			grayImage[PdfNames.SMask] = pdfImage.CosStream[PdfNames.SMask];
			grayImage[PdfNames.Mask] = pdfImage.CosStream[PdfNames.Mask] as PdfCosStream;

			if(isXObject)
			{
				// XObjects are stored Flate-compressed with a matching Filter entry. Inline data
				// stays raw, and the caller clears its filter.
				grayImage[PdfNames.Filter] = PdfNames.FlateDecode;

				grayImage.InternalStream = StreamFilters.FlateCompress(convertedImageStream);
			}
			else
			{
				grayImage.InternalStream = convertedImageStream;
			}

			return grayImage;
		}

		// returns the sample at the given component index scaled to the 0..255 range
		private static double GetSample(byte[] data, int index, int bitsPerComponent)
		{
			// 8-bit samples are addressed by byte and are already in 0..255.
			if(bitsPerComponent == 8)
			{
				return data[index];
			}

			// Other depths are read from bit offset index × bitsPerComponent; at 4 bits, component
			// 3 starts at bit 12.
			int value = PdfConvertToRgbTransform.ReadSample(data, index * bitsPerComponent, bitsPerComponent);

			if(bitsPerComponent == 16)
			{
				// 65535 / 257 = 255, so 16-bit values map onto 0..255.
				return value / 257.0;
			}

			// Scales by the largest value at this depth: a 4-bit 8 becomes 8 × 255 / 15 = 136, and
			// a 1-bit 1 becomes 255.
			return value * 255.0 / ((1 << bitsPerComponent) - 1);
		}

        #region privates

        #region fields

        /// <summary>
        /// Stroke colour-space stack, with one entry per q depth; only the top entry is read.
        /// </summary>
        private List<PdfColorSpace> m_CurentColorSpace;

        /// <summary>
        /// Fill colour-space stack, kept in step with the stroke stack on q and Q.
        /// </summary>
        private List<PdfColorSpace> m_ActiveColorSpace;

        /// <summary>
        /// Scratch output for ToFamilyComponents, with eight slots.
        /// </summary>
        private double[] m_ColorComponents;

        /// <summary>
        /// Per-container cache from colour-space name to resolved space. Nothing here clears it, so
        /// entries last as long as the transform.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> m_ColorSpaceContainer;
        #endregion

        #endregion
    }
}
