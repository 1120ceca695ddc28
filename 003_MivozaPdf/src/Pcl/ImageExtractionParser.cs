using System.Collections.Generic;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// A content-stream parser that records every image drawn, whether a named image XObject, one
	/// inside a nested form, or an inline image, with its page corners, pixel size and resolution.
	/// </summary>
	class ImageExtractionParser : PdfContentParser
	{
		/// <summary>
		/// When false, image XObjects are described from their dictionary entries instead of being
		/// decoded.
		/// </summary>
		bool includeImageData = false;
		List<PdfVisualImage> images;
		/// <summary>
		/// Forms currently being parsed; this list is shared by reference with every nested parser
		/// so that recursion can be detected.
		/// </summary>
		List<object> openForms = new List<object>();

		internal ImageExtractionParser()
		{
			images = new List<PdfVisualImage>();
		}

		internal ImageExtractionParser(PdfGraphicsState initialGraphicsState)
			: base(initialGraphicsState)
		{
			images = new List<PdfVisualImage>();
		}

		internal bool IncludeImageData
		{
			get
			{
				return includeImageData;
			}
			set
			{
				includeImageData = value;
			}
		}

		internal List<PdfVisualImage> Images
		{
			get
			{
				return images;
			}
		}

		/// <summary>
		/// Compares by reference, so only a form object that is already open on the current chain
		/// counts as open.
		/// </summary>
		private bool IsFormOpen(object form)
		{
			foreach (var f in openForms)
			{
				if (ReferenceEquals(f, form))
				{
					return true;
				}
			}
			return false;
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// The pushed state is a copy, so later changes until the restore leave the saved
				// state untouched.
				PdfGraphicsState state = graphicsState.Peek();

				graphicsState.Push(new PdfGraphicsState(state));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4],
					doubleOperands[5], doubleOperands[6]);

				PdfGraphicsState currentState = graphicsState.Peek();
				// Modifies the CTM of the top state in place, so it affects only the drawing until
				// the next restore.
				currentState.CTM.Multiply(matrix);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				var uId = objectOperands[0] as PdfCosName;

				var xobj = this.FindXObjectInResources(this.context as PdfCosDictionary, uId);

				if (xobj != null)
				{
					var gState = this.graphicsState.Peek();

					var subType = xobj.GetEntryAsString("/Subtype", "");

					if (subType == "/Image")
					{
						PdfVisualImage visualImage = null;

						// Decoding the full image costs time and memory, so it is done only when
						// image data was requested.
						if (includeImageData)
						{
							visualImage = PdfImageDecoder.Decode(xobj, false, true, null);
						}
						else
						{
							visualImage = new PdfVisualImage();
							visualImage.BitsPerComponent = xobj.GetEntryAsInt(PdfNames.BitsPerComponent, 0);

							var cs = xobj[PdfNames.ColorSpace];

							if (cs != null)
							{
								visualImage.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
							}

							visualImage.IsImageMask = xobj.GetKeyValueAsBool(PdfNames.ImageMask, false);

							visualImage.CosStream = xobj;
						}

						visualImage.ImageID = uId.Value;

						// These are the corners of the unit square, which image space maps onto;
						// the CTM turns them into the image's placement on the page.
						var im = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };

						gState.CTM.TransformPoints(im);

						visualImage.ImageCorners = im;

						visualImage.Width = xobj.GetEntryAsInt("/Width", 0);
						visualImage.Height = xobj.GetEntryAsInt("/Height", 0);

						if (visualImage.DisplayWidth != 0)
						{
							// Gives pixels per inch: a Width of 300 shown over a DisplayWidth of
							// 144 points gives 300 * 72 / 144 = 150.
							visualImage.DpiX = (visualImage.Width * 72) / visualImage.DisplayWidth;
						}

						if (visualImage.DisplayHeight != 0)
						{
							visualImage.DpiY = (visualImage.Height * 72) / visualImage.DisplayHeight;
						}

						this.images.Add(visualImage);

					}
					else if (subType == "/Form" && !IsFormOpen(xobj))
					{
						var mx = xobj[PdfNames.Matrix] as PdfCosArray;

						if (mx != null)
						{
							PdfMatrix m = new PdfMatrix(mx.LoadIcon());

							// Copies the state before applying the form matrix so that the
							// caller's CTM stays unchanged.
							gState = new PdfGraphicsState(gState);
							gState.CTM.Multiply(m);
						}

						var parser = new ImageExtractionParser(gState);
						parser.openForms = openForms;

						// Pushed before the nested parse and popped in finally, so the shared list
						// is restored even when parsing throws.
						openForms.Add(xobj);
						try
						{
							// Links the form to the calling context while its content is parsed;
							// the link is cleared after a successful parse.
							xobj[PdfNames.Parent] = this.context as PdfCosDictionary;
							parser.Context = xobj;

							parser.IncludeImageData = includeImageData;
							parser.ParseContent(xobj.DecodedStream, false, true);

							xobj[PdfNames.Parent] = null;
						}
						finally
						{
							openForms.RemoveAt(openForms.Count - 1);
						}

						// Images found inside the form are appended in drawing order after those
						// already collected.
						for (int i = 0; i < parser.Images.Count; i++)
						{
							this.images.Add(parser.Images[i]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// Reads the inline image's parameter dictionary from the operands in the work
				// buffer.
				var inlineParams = this.objectParser.UncheckDisk(this.workBuffer, 0, 0);

				PdfVisualImage image = new PdfVisualImage();

				image.ImageID = null;

				var im = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };

				var gState = this.graphicsState.Peek();

				gState.CTM.TransformPoints(im);

				image.ImageCorners = im;
				image.Width = inlineParams.GetEntryAsInt("/Width", 0);

				if (image.Width == 0)
				{
					// Inline images may use the abbreviated keys W, H, CS and BPC, so each
					// abbreviated key is tried when the full key yields nothing.
					image.Width = inlineParams.GetEntryAsInt("/W", 0);
				}

				image.Height = inlineParams.GetEntryAsInt("/Height", 0);

				if (image.Height == 0)
				{
					image.Height = inlineParams.GetEntryAsInt("/H", 0);
				}

				if (image.DisplayWidth != 0)
				{
					image.DpiX = (image.Width * 72) / image.DisplayWidth;
				}

				if (image.DisplayHeight != 0)
				{
					image.DpiY = (image.Height * 72) / image.DisplayHeight;
				}

				// Skips the single whitespace byte that follows the ID operator, and treats a CR
				// followed by LF as one separator, so that reading starts at the first data byte.
				int ch = this.objectParser.InsertServer.ReadByte();

				if (ch == 0x0d)
				{
					if (this.objectParser.InsertServer.Peek() == 0x0a)
					{
						ch = this.objectParser.InsertServer.ReadByte();
					}
				}

				// If the handler returns no image, the colour space and bit depth are taken from
				// the parameter dictionary instead.
				var img = this.HandleInlineImage(new PdfContentStreamContainer(this.context as PdfCosDictionaryContainer), inlineParams, includeImageData);

				if (img != null)
				{
					image.ImageStream = img.ImageStream;
					image.ColorSpace = img.ColorSpace;
					image.BitsPerComponent = img.BitsPerComponent;
				}
				else
				{
					var cs = inlineParams[PdfNames.ColorSpace];

					if (cs == null)
					{
						cs = inlineParams["/CS"];
					}

					if (cs != null)
					{
						image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
					}

					image.BitsPerComponent = inlineParams.GetEntryAsInt(PdfNames.BitsPerComponent, 0);

					if (image.BitsPerComponent == 0)
					{
						image.BitsPerComponent = inlineParams.GetEntryAsInt("/BPC", 0);
					}
				}
				images.Add(image);
			}
		}

	}
}
