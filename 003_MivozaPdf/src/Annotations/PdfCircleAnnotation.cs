/*
 * Defines an ellipse-shaped markup annotation whose look is generated in code. The constructor
 * writes a unit Rect and a red C entry. InteriorColor, BorderColor, BorderWidth and
 * StandardRectangle write their PDF entries and then call RefreshAppearance. That method reads
 * these values back, along with Opacity and Rotation, and draws the ellipse as four Bézier curves
 * into a Flate-compressed form XObject. It then stores that stream as the normal appearance in AP.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System;

namespace Mivoza.Pdf.Annotations
{
	public class PdfCircleAnnotation : PdfMarkupAnnotation
	{
		public PdfCircleAnnotation()
			: base()
		{
			AttachOutline[PdfNames.Subtype] = PdfNames.Circle;
			AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AttachOutline[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });//default - red
			annotationType = PdfAnnotationType.Circle;
			RefreshAppearance();
		}

		internal PdfCircleAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Circle;
		}

		public PdfColor InteriorColor
		{
			get
			{
				PdfColor value = null;
				PdfCosArray color = AttachOutline[PdfNames.IC] as PdfCosArray;
				if (color != null)
				{
					// One component maps to gray, three to RGB and four to CMYK; any other count
					// gives null. RGB parts are scaled to 0–255 with rounding, e.g. 0.5 becomes
					// 128.
					double[] doubles = color.LoadIcon();
					switch (doubles.Length)
					{
						case 1:
							value = new PdfGrayColor(doubles[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(255d * doubles[0] + 0.5), (byte)(255d * doubles[1] + 0.5), (byte)(255d * doubles[2] + 0.5));
							break;
						case 4:
							value = new PdfCmykColor(doubles[0], doubles[1], doubles[2], doubles[3]);
							break;
					}
				}
				return value;
			}
			set
			{
				if (InteriorColor != value)
				{
					if (value != null)
					{
						// Only gray, RGB and CMYK colours fit the IC entry; any other colour space
						// throws.
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray && 
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb && 
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}

						double[] doubles = value.ComponentArray;
						AttachOutline[PdfNames.IC] = new PdfCosArray(doubles);
					}
					else
					{
						// Removing IC makes RefreshAppearance draw with no fill.
						AttachOutline[PdfNames.IC] = null;
					}
					RefreshAppearance();
				}
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				PdfColor value = null;
				PdfCosArray color = AttachOutline[PdfNames.C] as PdfCosArray;
				if (color != null)
				{
					double[] doubles = color.LoadIcon();
					switch (doubles.Length)
					{
						case 1:
							value = new PdfGrayColor(doubles[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(255d * doubles[0] + 0.5), (byte)(255d * doubles[1] + 0.5), (byte)(255d * doubles[2] + 0.5));
							break;
						case 4:
							value = new PdfCmykColor(doubles[0], doubles[1], doubles[2], doubles[3]);
							break;
					}
				}
				return value;
			}
			set
			{
				// Unlike InteriorColor, this setter rewrites C and redraws even when the colour is
				// unchanged.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && 
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb && 
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}

					double[] doubles = value.ComponentArray;
					AttachOutline[PdfNames.C] = new PdfCosArray(doubles);
				}
				else
				{
					AttachOutline[PdfNames.C] = null;
				}
				RefreshAppearance();
			}
		}

		public double BorderWidth
		{
			get
			{
				// With no BS dictionary, or no W in it, the width is 1.
				double value = 1;
				PdfCosDictionary bs = AttachOutline[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					value = bs.GetEntryAsNumber("/W", 1);
				}
				return value;
			}
			set
			{
				// Zero is allowed; it suppresses both the stroke and the w operator.
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("BorderWidth");
				}
				if (value != BorderWidth)
				{
					PdfCosDictionary bs = AttachOutline[PdfNames.BS] as PdfCosDictionary;
					if (bs == null)
					{
						bs = new PdfCosDictionary();
						AttachOutline[PdfNames.BS] = bs;
						// A new border style dictionary gets style S, which PDF reads as a solid
						// border.
						bs[PdfNames.S] = PdfNames.S;
					}
					bs[PdfNames.W] = new PdfCosNumber(value);
					RefreshAppearance();
				}
			}
		}

		internal override PdfStandardRectangle StandardRectangle
		{
			get
			{
				return base.StandardRectangle;
			}
			set
			{
				// Redraws so the BBox and ellipse follow the new size.
				base.StandardRectangle = value;
				RefreshAppearance();
			}
		}

		internal override void RefreshAppearance()
		{
			PdfCosStream normal = new PdfCosStream();

			normal[PdfNames.Type] = PdfNames.XObject;
			normal[PdfNames.Subtype] = PdfNames.Form;
			normal[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			string gs = "";

			// An ExtGState named Opacity, with both stroking CA and filling ca, is added only when
			// Opacity is below 1; at full opacity no gs operator is written.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
				extGState[PdfNames.ca] = new PdfCosNumber(Opacity);

				PdfCosDictionary dic = new PdfCosDictionary();
				dic["/Opacity"] = extGState;
				resources[PdfNames.ExtGState] = dic;

				gs = "/Opacity gs\r\n";
			}

			normal[PdfNames.Resources] = resources;

			PdfStandardRectangle rectangle = StandardRectangle;
			double width = rectangle.Width;
			double height = rectangle.Height;

			int rotation = Rotation;
			// For quarter turns the BBox takes the swapped size, and the Matrix is built from that
			// box and the angle.
			if ((rotation == 90) || (rotation == -90) || (rotation == 270) || (rotation == -270))
			{
				width = rectangle.Height;
				height = rectangle.Width;
			}

			double[] bBox = new double[] { 0, 0, width, height };
			normal[PdfNames.BBox] = new PdfCosArray(bBox);

			double[] matrix = PdfOperatorWriter.GetRotationMatrix(bBox, rotation);
			normal[PdfNames.Matrix] = new PdfCosArray(matrix);

			normal.InternalStream = new PdfBlockStream();

			PdfTokenWriter.WriteAscii(normal.InternalStream, gs);

			double penWidth = BorderWidth;

			// index picks the painting operator: 0 none, 1 f (fill only), 2 S (stroke only), 3 B
			// (fill and stroke). A stroke sets it to 2 and a fill adds 1.
			string[] postfix = new string[] { "", "f", "S", "B" };
			int index = 0;
			if (BorderColor != null && penWidth > 0)//Stroke
			{
				// GetComponents fills the shared doubleBuffer and returns a value that
				// WriteDeviceColor uses to pick the operator; true selects the stroking colour,
				// false below the filling one.
				int colorOperatorIndex = BorderColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteDeviceColor(normal.InternalStream, doubleBuffer, 0, colorOperatorIndex, true);
				index = 2;
			}

			if (InteriorColor != null)//Fill
			{
				int colorOperatorIndex = InteriorColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteDeviceColor(normal.InternalStream, doubleBuffer, 0, colorOperatorIndex, false);
				index++;
			}

			if (penWidth > 0)
			{
				PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { penWidth });
				PdfTokenWriter.WriteAscii(normal.InternalStream, "w\n");
			}

			// k scales each control point's offset along the curve. The four curves start at the
			// right end of the horizontal axis and run counter-clockwise through top, left and
			// bottom.
			double k = 0.552299976348877;
			double hw = width / 2;
			double hh = height / 2;
			// dw and dh are the radii, inset by half the pen plus one unit so the stroke stays
			// inside the BBox. E.g. width 100 and pen 2 give hw 50 and dw 48, so the path spans x
			// 2 to 98 and the stroke spans 1 to 99.
			double dw = (width - penWidth) / 2 - 1;
			double dh = (height - penWidth) / 2 - 1;
			PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { hw + dw, hh });
			PdfTokenWriter.WriteAscii(normal.InternalStream, "m\n");
			PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { hw + dw, hh + dh * k, hw + dw * k, hh + dh, hw, hh + dh });
			PdfTokenWriter.WriteAscii(normal.InternalStream, "c\n");
			PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { hw - dw * k, hh + dh, hw - dw, hh + dh * k, hw - dw, hh });
			PdfTokenWriter.WriteAscii(normal.InternalStream, "c\n");
			PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { hw - dw, hh - dh * k, hw - dw * k, hh - dh, hw, hh - dh });
			PdfTokenWriter.WriteAscii(normal.InternalStream, "c\n");
			PdfTokenWriter.WriteNumber(normal.InternalStream, new double[] { hw + dw * k, hh - dh, hw + dw, hh - dh * k, hw + dw, hh });
			PdfTokenWriter.WriteAscii(normal.InternalStream, "c\n");
			PdfTokenWriter.WriteAscii(normal.InternalStream, postfix[index] + "\n");

			// The stream is compressed after drawing, and the Filter entry tells readers to
			// inflate it.
			normal.InternalStream = StreamFilters.FlateCompress(normal.InternalStream);
			normal[PdfNames.Filter] = PdfNames.FlateDecode;

			// AP is replaced by a dictionary holding only N, and the appearance field wraps the
			// same stream.
			PdfCosDictionary dictionary = new PdfCosDictionary();
			dictionary[PdfNames.N] = normal;
			AttachOutline[PdfNames.AP] = dictionary;
			appearance = new PdfAnnotationAppearance(normal);
		}
	}
}
