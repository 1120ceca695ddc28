/*
 * A link annotation that stores its action or destination, highlight mode, border colour and
 * border width as entries of the annotation dictionary held in AttachOutline. Whenever the border
 * or the rectangle changes, it rebuilds a form XObject that serves as the link's appearance.
 * Action and Destination exclude each other: giving one a non-null value clears the other, both in
 * its field and in the dictionary. The internal constructor reads an existing dictionary and
 * rebuilds the action and destination objects from its A and Dest entries.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	public class PdfLinkAnnotation : PdfAnnotation
	{
		private PdfAction action;

		private PdfDestination destination;

		public PdfAction Action
		{
			get
			{
				return action;
			}
			set
			{
				// Assigning the object already held does nothing, so the dictionary entries are
				// not rewritten.
				if (action != value)
				{
					action = value;
					if (action != null)
					{
						// Writing A also drops any Dest entry, so the dictionary never carries
						// both. Clearing the action to null leaves an existing destination
						// untouched.
						AttachOutline[PdfNames.A] = action.CosAction;
						AttachOutline[PdfNames.Dest] = null;
						destination = null;
					}
					else
					{
						AttachOutline[PdfNames.A] = null;
					}
				}
			}
		}

		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (destination != value)
				{
					destination = value;
					if (destination != null)
					{
						// This mirrors the Action setter: writing Dest removes A and forgets the
						// cached action.
						AttachOutline[PdfNames.Dest] = destination.ReplaceEditor;
						AttachOutline[PdfNames.A] = null;
						action = null;
					}
					else
					{
						AttachOutline[PdfNames.Dest] = null;
					}
				}
			}
		}

		public PdfLinkAnnotationHighlightStyle HighlightStyle
		{
			get
			{
				PdfLinkAnnotationHighlightStyle result = PdfLinkAnnotationHighlightStyle.None;
				// A missing or unrecognised /H entry falls through to None.
				string text = AttachOutline.GetEntryAsString("/H", "");
				switch (text)
				{
				case "/I":
					result = PdfLinkAnnotationHighlightStyle.Invert;
					break;
				case "/O":
					result = PdfLinkAnnotationHighlightStyle.Outline;
					break;
				case "/P":
					result = PdfLinkAnnotationHighlightStyle.Push;
					break;
				}
				return result;
			}
			set
			{
				// The setter writes the first letter of the enum name, so Invert gives /I, Outline
				// gives /O and Push gives /P. None gives /N, which the getter does not match and
				// so reads back as None.
				AttachOutline[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				PdfColor result = null;
				PdfCosArray pdfCosArray = AttachOutline[PdfNames.C] as PdfCosArray;
				if (pdfCosArray != null)
				{
					double[] array = pdfCosArray.LoadIcon();
					// The number of components picks the colour space: 1 is gray, 3 is RGB and 4
					// is CMYK. Any other count returns null. For RGB, each 0–1 component is
					// rounded to a byte; for example, 0.5 becomes 127.5 + 0.5, which truncates to
					// 128.
					switch (array.Length)
					{
					case 1:
						result = new PdfGrayColor(array[0]);
						break;
					case 3:
						result = new PdfRgbColor((byte)(255.0 * array[0] + 0.5), (byte)(255.0 * array[1] + 0.5), (byte)(255.0 * array[2] + 0.5));
						break;
					case 4:
						result = new PdfCmykColor(array[0], array[1], array[2], array[3]);
						break;
					}
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					// Only these three spaces are accepted, because the getter can decode a C
					// array only by its component count.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}
					double[] colorComponents = value.ComponentArray;
					AttachOutline[PdfNames.C] = new PdfCosArray(colorComponents);
				}
				else
				{
					AttachOutline[PdfNames.C] = null;
				}
				// The appearance is rebuilt even when the colour is cleared, which removes the
				// drawn border.
				RefreshAppearance();
			}
		}

		public double BorderWidth
		{
			get
			{
				// The width is 1.0 when there is no BS dictionary or when it has no W entry.
				double result = 1.0;
				PdfCosDictionary pdfCosDictionary = AttachOutline[PdfNames.BS] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					result = pdfCosDictionary.GetEntryAsNumber("/W", 1.0);
				}
				return result;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				// An unchanged width skips both the dictionary write and the appearance rebuild.
				if (value != BorderWidth)
				{
					PdfCosDictionary pdfCosDictionary = AttachOutline[PdfNames.BS] as PdfCosDictionary;
					if (pdfCosDictionary == null)
					{
						pdfCosDictionary = new PdfCosDictionary();
						AttachOutline[PdfNames.BS] = pdfCosDictionary;
						// A newly created border style dictionary gets style S, the PDF solid
						// style.
						pdfCosDictionary[PdfNames.S] = PdfNames.S;
					}
					pdfCosDictionary[PdfNames.W] = new PdfCosNumber(value);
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
				// The appearance box is derived from the rectangle, so it must be regenerated
				// whenever the rectangle changes.
				base.StandardRectangle = value;
				RefreshAppearance();
			}
		}

		public PdfLinkAnnotation()
		{
			AttachOutline[PdfNames.Subtype] = PdfNames.Link;
			AttachOutline[PdfNames.H] = PdfNames.I;
			AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
			annotationType = PdfAnnotationType.Link;
		}

		internal PdfLinkAnnotation(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
			PdfCosDictionary pdfCosDictionary = AttachOutline[PdfNames.A] as PdfCosDictionary;
			if (pdfCosDictionary != null)
			{
				action = PdfAction.CreateAction(pdfCosDictionary);
			}
			PdfCosArray pdfCosArray = AttachOutline[PdfNames.Dest] as PdfCosArray;
			if (pdfCosArray != null)
			{
				// A Dest array that starts with a number refers to a page by its index. Otherwise
				// its first element is taken as the page itself.
				if (pdfCosArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(pdfCosArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(pdfCosArray);
				}
			}
			else
			{
				// A string or name Dest becomes a named destination. Any other Dest value leaves
				// destination null.
				PdfCosString pdfCosString = AttachOutline[PdfNames.Dest] as PdfCosString;
				if (pdfCosString != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = pdfCosString;
				}
				else
				{
					PdfCosName pdfCosName = AttachOutline[PdfNames.Dest] as PdfCosName;
					if (pdfCosName != null)
					{
						destination = new PdfNamedDestination();
						(destination as PdfNamedDestination).NameObject = pdfCosName;
					}
				}
			}
			annotationType = PdfAnnotationType.Link;
		}

		internal override void RefreshAppearance()
		{
			PdfCosStream pdfCosStream = new PdfCosStream();
			pdfCosStream[PdfNames.Type] = PdfNames.XObject;
			pdfCosStream[PdfNames.Subtype] = PdfNames.Form;
			pdfCosStream[PdfNames.FormType] = new PdfCosNumber(1.0);
			PdfCosArray pdfCosArray = new PdfCosArray();
			pdfCosArray.Add(PdfNames.PDF);
			PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
			pdfCosDictionary[PdfNames.ProcSet] = pdfCosArray;
			pdfCosStream[PdfNames.Resources] = pdfCosDictionary;
			PdfStandardRectangle rectangle = StandardRectangle;
			double width = rectangle.Width;
			double height = rectangle.Height;
			int rotation = Rotation;
			// For quarter turns, the box swaps width and height. For example, a 100×20 rectangle
			// rotated by 90 gets a BBox of 0 0 20 100, and the rotation matrix is computed from
			// that box.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = rectangle.Height;
				height = rectangle.Width;
			}
			double[] array = new double[4]
			{
				0.0,
				0.0,
				width,
				height
			};
			pdfCosStream[PdfNames.BBox] = new PdfCosArray(array);
			double[] array2 = PdfOperatorWriter.GetRotationMatrix(array, rotation);
			pdfCosStream[PdfNames.Matrix] = new PdfCosArray(array2);
			pdfCosStream.InternalStream = new PdfBlockStream();
			double num = BorderWidth;
			// A border is drawn only when there is a colour and the width is positive; otherwise
			// the stream stays empty.
			if (BorderColor != null && num > 0.0)
			{
				int num2 = BorderColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteDeviceColor(pdfCosStream.InternalStream, doubleBuffer, 0, num2, true);
				PdfTokenWriter.WriteNumber(pdfCosStream.InternalStream, new double[] { num });
				PdfTokenWriter.WriteAscii(pdfCosStream.InternalStream, "w\n");
				// The rectangle is inset by half the line width so the stroke stays inside the
				// box. A width of 2 on a 100×20 box gives 1 1 98 18.
				PdfTokenWriter.WriteNumber(pdfCosStream.InternalStream, new double[] { num / 2.0, num / 2.0, width - num, height - num });
				PdfTokenWriter.WriteAscii(pdfCosStream.InternalStream, "re S\n");
			}
			// Compression happens after all operators are written, and Filter is set so readers
			// can decode the stream.
			pdfCosStream.InternalStream = StreamFilters.FlateCompress(pdfCosStream.InternalStream);
			pdfCosStream[PdfNames.Filter] = PdfNames.FlateDecode;
			PdfCosDictionary pdfCosDictionary2 = new PdfCosDictionary();
			pdfCosDictionary2[PdfNames.N] = pdfCosStream;
			// The whole AP dictionary is replaced and holds only the normal appearance.
			AttachOutline[PdfNames.AP] = pdfCosDictionary2;
			appearance = new PdfAnnotationAppearance(pdfCosStream);
		}
	}
}
