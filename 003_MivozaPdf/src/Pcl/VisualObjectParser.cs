/*
 * Turns the operators of a PDF content stream into a flat list of visual objects: paths, images,
 * shadings, text runs and form wrappers. HandleOperator is the single entry point called for each
 * operator. It updates the graphics state on top of the inherited stack, builds up the pending
 * path, and emits an object whenever a paint, image, shading or text-show operator arrives. Each
 * emitted object gets its own snapshot of the CTM, alpha values, state name and current clipping
 * path. Form XObjects are parsed by a nested parser that shares the same context and recursion
 * guard, and their results are either merged inline or wrapped in one container object.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Pcl
{
	internal class VisualObjectParser : Mivoza.Pdf.Content.PdfContentParser
	{
		/// <summary>
		/// Helper parser that turns text-show operators into fragments; it is re-synced with the
		/// active graphics state before every font or show operator it receives.
		/// </summary>
		private TextFragmentParser textContentParser;
		/// <summary>
		/// Path segments in user space collected since the last painting or end-path operator;
		/// points are mapped through the CTM only when the path is painted.
		/// </summary>
		private List<PdfPathItem> activePath;
		/// <summary>
		/// Output list in content-stream order, read by callers and by a parent parser after a
		/// nested form has been parsed.
		/// </summary>
		private List<PdfVisualObject> visualObjects;
		/// <summary>
		/// Form streams currently being parsed on this chain of nested parsers; a child parser is
		/// given the same list instance, so a form that draws itself, directly or through other
		/// forms, is skipped instead of recursing.
		/// </summary>
		private List<PdfCosStream> activeForms;
		/// <summary>
		/// Starts from a default graphics state, for parsing a page's top-level stream.
		/// </summary>
		internal VisualObjectParser()
			: this(new PdfGraphicsState())
		{
		}
		/// <summary>
		/// Starts from a given state, so a nested form parser inherits the caller's CTM, colours
		/// and clip. The text helper is seeded with the same state.
		/// </summary>
		internal VisualObjectParser(PdfGraphicsState initialState)
			: base(initialState)
		{
			this.visualObjects = new List<PdfVisualObject>();
			this.textContentParser = new TextFragmentParser(initialState);
			this.activePath = new List<PdfPathItem>();
			this.activeForms = new List<PdfCosStream>();
		}
		internal List<PdfVisualObject> VisualObjects
		{
			get
			{
				return this.visualObjects;
			}
		}
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// The context is expected to be a VisualObjectProcessContext; it supplies the
			// resources, the image-data flag and the container flag used below.
			VisualObjectProcessContext contentStream = this.context as VisualObjectProcessContext;
			this.textContentParser.Context = contentStream;
			// The state is read before the operator is applied, so every branch below edits or
			// snapshots the top of the stack.
			PdfGraphicsState activeState = this.graphicsState.Peek();
			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// q pushes a copy of the current state, so later changes can be discarded by Q.
				this.graphicsState.Push(new PdfGraphicsState(activeState));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				this.graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.SetGraphicsState)
			{
				// gs: the state name is recorded even when no matching dictionary is found in the
				// resources.
				PdfCosName dictName = objectOperands[0] as PdfCosName;
				activeState.ExtGStateName = dictName.Value;
				PdfCosDictionary dict = this.FindExtGStateInResources((this.context as VisualObjectProcessContext).Resources, dictName);
				if (dict != null)
				{
					// Missing ca or CA keys keep the current alpha, because the current value is
					// passed as the default.
					activeState.FillAlpha = dict.GetKeyValueAsNumber(PdfNames.ca, activeState.FillAlpha);
					activeState.StrokeAlpha = dict.GetKeyValueAsNumber(PdfNames.CA, activeState.StrokeAlpha);
					try
					{
						// The name keeps its leading slash. Substring(1) strips it, and parsing
						// ignores case, so "/Multiply" becomes Multiply. An array value or an
						// unknown name throws, the empty catch swallows it, and the previous blend
						// mode stays in place.
						string blendModeString = dict.GetKeyValueAsString(PdfNames.BM, "/Normal");
						activeState.BlendMode = (PdfBlendMode)System.Enum.Parse(typeof(PdfBlendMode), blendModeString.Substring(1), true);
					}
					catch { }
				}
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				this.HandleConcatenateMatrix(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				this.HandleSetLineWidth(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				this.HandleSetLineCap(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				this.HandleSetLineJoin(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetLineDashPattern)
			{
				this.HandleSetLineDashPattern(activeState, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTo || op == PdfContentStreamOperatorType.LineTo)
			{
				// Coordinates come from operand indices 1 and 2; index 0 is not read by any path
				// operator here.
				PdfPathItem item = new PdfPathItem(op == PdfContentStreamOperatorType.MoveTo ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo)
				{ Points = new PdfPoint[] {new PdfPoint(doubleOperands[1], doubleOperands[2])}
				};
				this.activePath.Add(item);
			}
			else if (op == PdfContentStreamOperatorType.CCurveTo)
			{
				// c carries two control points and an end point, stored in operand order.
				PdfPathItem item = new PdfPathItem(PdfPathItemType.CCurveTo) { Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4]), new PdfPoint(doubleOperands[5], doubleOperands[6]) } };
				this.activePath.Add(item);
			}
			else if (op == PdfContentStreamOperatorType.VCurveTo || op == PdfContentStreamOperatorType.YCurveTo)
			{
				// v and y carry only two points. The item type records which control point is
				// implied by the current point or the end point.
				PdfPathItem item = new PdfPathItem(op == PdfContentStreamOperatorType.VCurveTo ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo)
				{ Points = new PdfPoint[] {new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4])}
				};
				this.activePath.Add(item);
			}
			else if (op == PdfContentStreamOperatorType.Rectangle)
			{
				// re x y w h is stored as two opposite corners. For example, re 10 20 30 40 gives
				// (10,20) and (40,60).
				PdfPathItem item = new PdfPathItem(PdfPathItemType.Rectangle) { Points = new PdfPoint[2] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4]) } };
				this.activePath.Add(item);
			}
			else if (op == PdfContentStreamOperatorType.CloseSubpath)
			{
				PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
				this.activePath.Add(item);
			}
			else if (op == PdfContentStreamOperatorType.Stroke)
			{
				this.HandleStroke(activeState);
			}
			else if (op == PdfContentStreamOperatorType.CloseStroke)
			{
				// s, and the b and b* operators below, close the subpath before painting, by
				// appending an explicit CloseSubpath item.
				PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
				this.activePath.Add(item);
				this.HandleStroke(activeState);
			}
			else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2 || op == PdfContentStreamOperatorType.FillOddEven)
			{
				// f, its alternate form and f* share HandleFill. Only f* selects even-odd filling.
				this.HandleFill(activeState, op);
			}
			else if (op == PdfContentStreamOperatorType.FillNonZeroStroke || op == PdfContentStreamOperatorType.FillEvenOddStroke)
			{
				this.HandleFillAndStroke(activeState, op);
			}
			else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke)
			{
				PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
				this.activePath.Add(item);
				this.HandleFillAndStroke(activeState, op);
			}
			else if (op == PdfContentStreamOperatorType.EndPath)
			{
				this.HandleEndPath(activeState);
			}
			else if (op == PdfContentStreamOperatorType.SetClipNonZero || op == PdfContentStreamOperatorType.SetClipEvenOdd)
			{
				this.HandleClip(activeState, op);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				// Do looks the name up in the current resources, which is the form's own
				// dictionary while a nested form is being parsed.
				PdfCosName xObjectID = objectOperands[0] as PdfCosName;
				PdfCosStream xObject = this.FindXObjectInResources(contentStream.Resources, xObjectID);
				if (xObject != null)
				{
					string xObjectSubtype = xObject.GetKeyValueAsString("/Subtype", "");
					if (xObjectSubtype == "/Image")
					{
						// Without IncludeImageData, only an empty image is created, and the
						// metadata below is filled in without decoding pixels.
						PdfVisualImage img = contentStream.IncludeImageData ? PdfImageDecoder.Decode(xObject, false, true, null) : new PdfVisualImage();
						img.ImageID = xObjectID.Value;
						// Image space maps onto the unit square. Transforming its corners by the
						// CTM gives the placed image's outline on the page; for a CTM of 200 0 0
						// 100 50 50 the corners are (50,50), (250,50), (250,150) and (50,150).
						PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
						activeState.CTM.TransformPoints(imageCorners);
						img.ImageCorners = imageCorners;

						img.Width = xObject.GetEntryAsInt(PdfNames.Width, 0);
						img.Height = xObject.GetEntryAsInt(PdfNames.Height, 0);

						// Resolution is pixels per inch of displayed size; 600 pixels shown across
						// 144 points gives 600*72/144 = 300. A zero display size skips the
						// division and leaves the DPI unset.
						if (img.DisplayWidth != 0)
						{
							img.DpiX = (img.Width * 72) / (img.DisplayWidth);
						}

						if (img.DisplayHeight != 0)
						{
							img.DpiY = (img.Height * 72) / img.DisplayHeight;
						}

						img.BitsPerComponent = xObject.GetEntryAsInt(PdfNames.BitsPerComponent, 0);
						// The colour space is set only when the stream has one; image masks and
						// similar streams without it keep the default.
						if (xObject[PdfNames.ColorSpace] != null)
							img.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(xObject[PdfNames.ColorSpace]);

						PdfVisualObject io = new PdfImageVisualObject(img)
						{
							CTM = new PdfMatrix(activeState.CTM),
							GraphicsState = new PdfVisualObjectGraphicsState(),
						};
						// The clip is assigned by reference, so all objects drawn under the same
						// clip share one clipping-path object.
						io.GraphicsState.ClippingPath = activeState.ClippingPath;
						io.GraphicsState.FillAlpha = activeState.FillAlpha;
						io.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
						io.GraphicsState.ExtGStateName = activeState.ExtGStateName;
						this.visualObjects.Add(io);
					}
					else if (xObjectSubtype == "/Form" && !this.activeForms.Contains(xObject))
					{
						PdfCosArray matrix = xObject[PdfNames.Matrix] as PdfCosArray;
						if (matrix != null)
						{
							// The form's /Matrix maps form space into the caller's user space.
							// activeState is rebound to a new state built from the current one
							// before the multiplication, and this rebound state is what the child
							// parser, the bounding box and the wrapper CTM use below.
							PdfMatrix formMatrix = new PdfMatrix(matrix.LoadIcon());
							activeState = new PdfGraphicsState(activeState);
							activeState.CTM.Multiply(formMatrix);
						}

						VisualObjectParser xObjectParser = new VisualObjectParser(activeState);
						// Sharing the list, not copying it, lets every nesting depth see the full
						// chain of forms being parsed.
						xObjectParser.activeForms = this.activeForms;
						// While the form is parsed, its stream dictionary acts as the resource
						// dictionary, with a Parent entry pointing at the outer resources. Both
						// the entry and the context's resources are put back after parsing.
						xObject[PdfNames.Parent] = contentStream.Resources;
						PdfCosDictionary parentResource = contentStream.Resources;
						contentStream.Resources = xObject;
						xObjectParser.Context = contentStream;
						// The form is marked as active before parsing and unmarked in the finally
						// block, so the guard is cleared even when parsing throws.
						this.activeForms.Add(xObject);
						try
						{
							xObjectParser.ParseContent(xObject.DecodedStream, true, true);
						}
						finally
						{
							this.activeForms.Remove(xObject);
						}
						xObject[PdfNames.Parent] = null;
						contentStream.Resources = parentResource;
						// With KeepGraphicContainers set, the form is kept as a single wrapper object with
						// its own bounds and transparency group. Otherwise the child's objects are
						// added inline, as if drawn directly on the page.
						if (contentStream.KeepGraphicContainers)
						{
							PdfPoint[] cornerl = null;
							double lx = 0, ly = 0, tx = 0, ty = 0;
							// Without a /BBox the wrapper has null corners and zero width and
							// height.
							PdfCosArray bbox = xObject[PdfNames.BBox] as PdfCosArray;
							if (bbox != null)
							{
								double[] bboxValues = bbox.LoadIcon();

								// Min and max normalise the box whatever order its corners are
								// given in. For example, [100 50 0 0] gives lx=0, ly=0, tx=100 and
								// ty=50, so the width is 100 and the height is 50.
								lx = System.Math.Min(bboxValues[0], bboxValues[2]);
								ly = System.Math.Min(bboxValues[1], bboxValues[3]);
								tx = System.Math.Max(bboxValues[0], bboxValues[2]);
								ty = System.Math.Max(bboxValues[1], bboxValues[3]);

								PdfPoint[] corners = new PdfPoint[] { 
									new PdfPoint(lx, ly), 
									new PdfPoint(tx, ly), 
									new PdfPoint(tx, ty), 
									new PdfPoint(lx, ty) };

								// The box corners are taken to page space with the CTM that
								// already includes the form matrix.
								activeState.CTM.TransformPoints(corners);
								cornerl = corners;
							}

							// The child's objects are copied into a separate list that backs the
							// wrapper's collection.
							List<PdfVisualObject> vios = new List<PdfVisualObject>();
							for (int i = 0; i < xObjectParser.VisualObjects.Count; i++)
							{
								vios.Add(xObjectParser.VisualObjects[i]);
							}

							PdfFormXObjectVisualObject xvio = new PdfFormXObjectVisualObject();
							xvio.FormXObjectID = xObjectID.Value;
							xvio.VisualObjects = new PdfVisualObjectCollection(vios);
							xvio.CTM = new PdfMatrix(activeState.CTM);
							xvio.GraphicsState = new PdfVisualObjectGraphicsState();
							xvio.GraphicsState.FillAlpha = activeState.FillAlpha;
							xvio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
							xvio.GraphicsState.ClippingPath = activeState.ClippingPath;
							xvio.GraphicsState.ExtGStateName = activeState.ExtGStateName;

							xvio.FormXObjectCorners = cornerl;
							xvio.Width = tx - lx;
							xvio.Height = ty - ly;
							// A /Group dictionary on the form is loaded as the wrapper's
							// transparency group.
							PdfCosDictionary group = xObject[PdfNames.Group] as PdfCosDictionary;
							if (group != null)
							{
								xvio.TransparencyGroup = PdfGroupXObject.Load(group);
							}

							this.visualObjects.Add(xvio);
						}
						else
						{
							// Inline mode appends the child's objects in order, after anything
							// this parser emitted earlier.
							for (int i = 0; i < xObjectParser.VisualObjects.Count; i++)
							{
								this.visualObjects.Add(xObjectParser.VisualObjects[i]);
							}
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// BI: the inline image dictionary is read from the parser's work buffer, and the
				// image has no resource name, so ImageID stays null.
				PdfCosDictionary imageDictionary = this.objectParser.ReadInlineImageDictionary(this.workBuffer, 0L, 0);
				PdfVisualImage img = new PdfVisualImage();
				img.ImageID = null;
				PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
				activeState.CTM.TransformPoints(imageCorners);
				img.ImageCorners = imageCorners;

				// Inline images may use the abbreviated keys /W and /H. The full name wins, and
				// the short form is tried only when the full one yields 0.
				img.Width = imageDictionary.GetEntryAsInt("/Width", 0);
				if (img.Width == 0) img.Width = imageDictionary.GetEntryAsInt("/W", 0);

				img.Height = imageDictionary.GetEntryAsInt("/Height", 0);
				if (img.Height == 0) img.Height = imageDictionary.GetEntryAsInt("/H", 0);

				if (img.DisplayWidth != 0)
				{
					img.DpiX = (img.Width * 72) / img.DisplayWidth;
				}

				if (img.DisplayHeight != 0)
				{
					img.DpiY = (img.Height * 72) / img.DisplayHeight;
				}

				// Decoding goes through the shared inline-image handler. If it returns null, the
				// image keeps no stream, colour space or bit depth, but it is still emitted with
				// its geometry.
				PdfVisualImage imgRes = this.HandleInlineImage(new PdfContentStreamContainer(contentStream.Resources as PdfCosDictionaryContainer), imageDictionary, contentStream.IncludeImageData);
				if (imgRes != null)
				{
					img.ImageStream = imgRes.ImageStream;
					img.ColorSpace = imgRes.ColorSpace;
					img.BitsPerComponent = imgRes.BitsPerComponent;
				}

				PdfVisualObject io = new PdfImageVisualObject(img)
				{
					CTM = new PdfMatrix(activeState.CTM),
					GraphicsState = new PdfVisualObjectGraphicsState(),
				};
				io.GraphicsState.ClippingPath = activeState.ClippingPath;
				io.GraphicsState.FillAlpha = activeState.FillAlpha;
				io.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
				io.GraphicsState.ExtGStateName = activeState.ExtGStateName;
				this.visualObjects.Add(io);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				this.HandleSetStrokeColorSpace(activeState, contentStream.Resources, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				this.HandleSetFillColorSpace(activeState, contentStream.Resources, objectOperands[0] as PdfCosName);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColor)
			{
				this.HandleSetStrokeColor(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				// SCN sets the numeric components first. When the stroke space is a pattern and a
				// name operand is present, the pattern name is recorded and the colour space is
				// replaced by a pattern space that carries only that name.
				this.HandleSetStrokeColor(activeState, doubleOperands);
				if (objectOperands.Count > 0 && activeState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					PdfCosName pid = objectOperands[0] as PdfCosName;
					activeState.StrokePatternColorID = pid.Value;
					activeState.StrokeColorSpace = new PdfPatternColorSpace(null) { ContentStreamName = pid.Value };
				}
			}
			else if (op == PdfContentStreamOperatorType.SetFillColor)
			{
				this.HandleSetFillColor(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetFillColorN)
			{
				// Mirrors the stroke case for the fill colour, using the fill colour space and the
				// fill pattern name.
				this.HandleSetFillColor(activeState, doubleOperands);
				if (objectOperands.Count > 0 && activeState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					PdfCosName pid = objectOperands[0] as PdfCosName;
					activeState.FillPatternColorID = pid.Value;
					activeState.FillColorSpace = new PdfPatternColorSpace(null) { ContentStreamName = pid.Value };
				}
			}
			else if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				this.HandleSetRgbStroke(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				this.HandleSetRgbFill(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				this.HandleSetCmykStroke(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				this.HandleSetCmykFill(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				this.HandleSetGrayStroke(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				this.HandleSetGrayFill(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetShading)
			{
				// sh paints a shading over the current clip with no path. A missing name operand
				// or a shading not found in the resources emits nothing.
				if (objectOperands.Count > 0)
				{
					PdfCosName shadingID = objectOperands[0] as PdfCosName;
					PdfCosDictionaryContainer shadingDictionary = FindShadingInResources(contentStream.Resources, shadingID) as PdfCosDictionaryContainer;
					if (shadingDictionary != null)
					{
						PdfShading shading = PdfShading.Load(shadingDictionary);
						PdfShadingVisualObject svio = new PdfShadingVisualObject();
						svio.Shading = shading;
						svio.ShadingID = shadingID.Value;
						svio.CTM = new PdfMatrix(activeState.CTM);
						svio.GraphicsState = new PdfVisualObjectGraphicsState();
						svio.GraphicsState.ClippingPath = activeState.ClippingPath;
						svio.GraphicsState.FillAlpha = activeState.FillAlpha;
						svio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
						svio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
						this.visualObjects.Add(svio);
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				this.HandleBeginText(activeState);
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				this.HandleSetTextMatrix(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				this.HandleMoveTextPosition(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				this.HandleMoveTextPositionSetLeading(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				this.HandleMoveStartNextTextLine(activeState);
			}
			else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
			{
				this.HandleSetCharacterSpacing(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetWordSpacing)
			{
				this.HandleSetWordSpacing(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
			{
				this.HandleSetTextHorizontalScaling(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextLeading)
			{
				this.HandleSetTextLeading(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				this.HandleSetTextRendering(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRise)
			{
				this.HandleSetTextRise(activeState, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				// The text helper keeps its own copy of the state pointer, so it is re-synced
				// before every operator passed to it. This lets font, matrix and spacing changes
				// made by this parser take effect.
				this.textContentParser.ResetGraphicsState(activeState);
				this.textContentParser.HandleOperator(op, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4)
			{
				this.textContentParser.ResetGraphicsState(activeState);
				this.textContentParser.HandleOperator(op, doubleOperands, objectOperands);
				// One show operator can yield several fragments. Each becomes a text object
				// stamped with the CTM, text matrix, spacing and font that are current after the
				// operator has run.
				for (int i = 0; i < this.textContentParser.TextFragments.Count; i++)
				{
					PdfTextVisualObject tio = new PdfTextVisualObject(this.textContentParser.TextFragments[i]);
					tio.RenderingMode = activeState.TextRenderingMode;
					tio.CTM = new PdfMatrix(activeState.CTM);
					tio.TextMatrix = new PdfMatrix(activeState.Tm);
					tio.GraphicsState = new PdfVisualObjectGraphicsState();
					tio.GraphicsState.ClippingPath = activeState.ClippingPath;
					tio.GraphicsState.FillAlpha = activeState.FillAlpha;
					tio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
					tio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
					tio.CharacterSpacing = activeState.CharacterSpacing;
					tio.WordSpacing = activeState.WordSpacing;
					tio.HorizontalScaling = activeState.HorizontalScaling;
					tio.TextLeading = activeState.TextLeading;
					tio.TextRise = activeState.TextRise;
					tio.FontDictionary = activeState.FontDictionary;
					tio.FontDictionaryID = activeState.FontDictionaryID;
					this.visualObjects.Add(tio);
				}
				// Fragments are cleared so the next show operator does not emit them a second
				// time.
				this.textContentParser.TextFragments.Clear();
			}
		}
		/// <summary>
		/// Despite its name, this builds only the stroke pen. The pen takes its colour from the
		/// stroke colour space and its width, caps, joins and dashes from the state. A pattern
		/// space yields a pattern pen.
		/// </summary>
		private void AddFillPathItem(PdfGraphicsState activeState, PdfPathVisualObject item)
		{
			if (activeState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				item.Pen = new PdfPatternPen(activeState.StrokeColorSpace.ApplyColor(activeState.StrokeColor) as PdfPatternColor, activeState.LineWidth);
			}
			else
			{
				item.Pen = new PdfPen(activeState.StrokeColorSpace.ApplyColor(activeState.StrokeColor), activeState.LineWidth);
			}
			item.Pen.LineCap = activeState.LineCap;
			item.Pen.LineJoin = activeState.LineJoin;
			item.Pen.DashPattern = activeState.DashPattern;
			item.Pen.DashOffset = activeState.DashPhase;
		}
		/// <summary>
		/// Returns copies of the pending path items with every point mapped through the CTM into
		/// page space. Items with no points, such as CloseSubpath, are copied unchanged.
		/// </summary>
		private List<PdfPathItem> TransformPath(PdfGraphicsState activeState)
		{
			List<PdfPathItem> path = new List<PdfPathItem>();
			for (int i = 0; i < this.activePath.Count; i++)
			{
				PdfPathItem item = new PdfPathItem(this.activePath[i]);
				if (item.Points != null)
				{
					for (int j = 0; j < item.Points.Length; j++)
					{
						item.Points[j] = activeState.CTM.TransformPoint(item.Points[j]);
					}
				}
				path.Add(item);
			}
			return path;
		}
		/// <summary>
		/// Stroke-only paint: the object has a pen but no brush or fill mode. The pending path is
		/// then started afresh.
		/// </summary>
		private void HandleStroke(PdfGraphicsState activeState)
		{
			List<PdfPathItem> path = this.TransformPath(activeState);

			PdfPathVisualObject vio = new PdfPathVisualObject();
			vio.PathItems = new PdfPathItemCollection(path);

			this.AddFillPathItem(activeState, vio);
			vio.CTM = new PdfMatrix(activeState.CTM);
			vio.GraphicsState = new PdfVisualObjectGraphicsState();
			vio.GraphicsState.ClippingPath = activeState.ClippingPath;
			vio.GraphicsState.FillAlpha = activeState.FillAlpha;
			vio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
			vio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
			this.visualObjects.Add(vio);

			this.activePath = new List<PdfPathItem>();
		}
		/// <summary>
		/// Fill-only paint: the object has a brush but no pen. f* selects even-odd, and the other
		/// fill operators select nonzero winding.
		/// </summary>
		private void HandleFill(PdfGraphicsState activeState, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> path = this.TransformPath(activeState);

			PdfPathVisualObject vio = new PdfPathVisualObject();
			vio.PathItems = new PdfPathItemCollection(path);

			vio.FillMode = op == PdfContentStreamOperatorType.FillOddEven ? PdfFillMode.EvenOdd : PdfFillMode.Winding;
			if (activeState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				vio.Brush = new PdfPatternBrush(activeState.FillColorSpace.ApplyColor(activeState.FillColor) as PdfPatternColor);
			}
			else
			{
				vio.Brush = new PdfBrush(activeState.FillColorSpace.ApplyColor(activeState.FillColor));
			}
			vio.CTM = new PdfMatrix(activeState.CTM);
			vio.GraphicsState = new PdfVisualObjectGraphicsState();
			vio.GraphicsState.ClippingPath = activeState.ClippingPath;
			vio.GraphicsState.FillAlpha = activeState.FillAlpha;
			vio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
			vio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
			this.visualObjects.Add(vio);

			this.activePath = new List<PdfPathItem>();
		}
		/// <summary>
		/// Fill-and-stroke paint: B* selects even-odd, and its closing form b* arrives here with an
		/// op that is not FillEvenOddStroke, so it gets winding. Both the pen and the brush are
		/// set.
		/// </summary>
		private void HandleFillAndStroke(PdfGraphicsState activeState, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> path = this.TransformPath(activeState);

			PdfPathVisualObject vio = new PdfPathVisualObject();
			vio.PathItems = new PdfPathItemCollection(path);
			vio.FillMode = op == PdfContentStreamOperatorType.FillEvenOddStroke ? PdfFillMode.EvenOdd : PdfFillMode.Winding;
			this.AddFillPathItem(activeState, vio);

			if (activeState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				vio.Brush = new PdfPatternBrush(activeState.FillColorSpace.ApplyColor(activeState.FillColor) as PdfPatternColor);
			}
			else
			{
				vio.Brush = new PdfBrush(activeState.FillColorSpace.ApplyColor(activeState.FillColor));
			}
			vio.CTM = new PdfMatrix(activeState.CTM);
			vio.GraphicsState = new PdfVisualObjectGraphicsState();
			vio.GraphicsState.ClippingPath = activeState.ClippingPath;
			vio.GraphicsState.FillAlpha = activeState.FillAlpha;
			vio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
			vio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
			this.visualObjects.Add(vio);

			this.activePath = new List<PdfPathItem>();
		}
		/// <summary>
		/// The clip path is emitted as an object of its own and then becomes the state's clipping
		/// path, so objects drawn later reference it. The pending path is not reset here, so the
		/// painting or n operator that follows in the stream consumes it.
		/// </summary>
		private void HandleClip(PdfGraphicsState activeState, PdfContentStreamOperatorType op)
		{
			List<PdfPathItem> path = this.TransformPath(activeState);

			PdfPathVisualObject vio = new PdfPathVisualObject();
			vio.PathItems = new PdfPathItemCollection(path);

			vio.FillMode = op == PdfContentStreamOperatorType.SetClipEvenOdd ? PdfFillMode.EvenOdd : PdfFillMode.Winding;
			vio.IsClippingPath = true;
			vio.CTM = new PdfMatrix(activeState.CTM);
			vio.GraphicsState = new PdfVisualObjectGraphicsState();
			// The new clip object stores the clip that was active before it, which chains nested
			// clips.
			vio.GraphicsState.ClippingPath = activeState.ClippingPath;
			vio.GraphicsState.FillAlpha = activeState.FillAlpha;
			vio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
			vio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
			this.visualObjects.Add(vio);
			activeState.ClippingPath = vio;
		}
		/// <summary>
		/// n with an empty pending path does nothing.
		/// </summary>
		private void HandleEndPath(PdfGraphicsState activeState)
		{
			if (this.activePath.Count == 0)
				return;

			// ignore endpath if previous visual object is an clippingPath
			if (this.visualObjects.Count > 0)
			{
				// When the last emitted object is a clip, W n only discards the path that was just
				// used for clipping. Emitting it again would duplicate the clip as an unpainted
				// path.
				PdfPathVisualObject vio = this.visualObjects[this.visualObjects.Count - 1] as PdfPathVisualObject;
				if (vio != null && vio.IsClippingPath)
				{
					this.activePath = new List<PdfPathItem>();
					return;
				}
			}

			// Otherwise the unpainted path is still emitted, with no pen or brush, so its geometry
			// is kept in the output.
			List<PdfPathItem> path = this.TransformPath(activeState);

			PdfPathVisualObject pio = new PdfPathVisualObject();
			pio.PathItems = new PdfPathItemCollection(path);
			pio.CTM = new PdfMatrix(activeState.CTM);
			pio.GraphicsState = new PdfVisualObjectGraphicsState();
			pio.GraphicsState.ClippingPath = activeState.ClippingPath;
			pio.GraphicsState.FillAlpha = activeState.FillAlpha;
			pio.GraphicsState.StrokeAlpha = activeState.StrokeAlpha;
			pio.GraphicsState.ExtGStateName = activeState.ExtGStateName;
			this.visualObjects.Add(pio);

			this.activePath = new List<PdfPathItem>();
		}
	}
}
