/*
 * Loads an SVG document from a stream and replays its elements as vector drawing calls into this
 * form XObject's content, so the result can be placed on a page like any other form. Construction
 * only parses the XML and checks that the root is svg; nothing is drawn until RenderSvgDrawing
 * walks the tree from the root. ReadNode sizes the form from the root's width, height and viewBox,
 * then ProcessNode recurses through the children, calling a start, shape and end handler for each
 * element in that order. Start handlers push graphics state for transforms and clip paths, and end
 * handlers pop it again, using _hasLayers to remember which leaf elements pushed. Path data,
 * including arcs, is tokenized by hand in ParsePathData and turned into PdfPath segments by
 * ParseAll.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Svg
{
	/// <summary>
	/// Provides capabilities to read and visualize SVG vector graphics.
	/// </summary>
	/// <remarks>This class is inherited from PdfFormXObject class. Any SVG vector graphics can be drawn using
	/// PdfGraphics.DrawFormXObject method.</remarks>
	/// <example>
	///   <para>Draw SVG vector graphics:</para>
	///   <code lang="C#">
	/// <![CDATA[
	/// PdfFixedDocument document = new PdfFixedDocument();
	/// PdfPage page = document.Pages.Add();
	/// 
	/// using (FileStream svgfile = new FileStream(@"C:\SVG\TigerDrawing.svg", FileMode.Open, FileAccess.Read, FileShare.Read))
	/// {
	///     PdfSvgDrawing drawing = new PdfSvgDrawing(svgfile);
	///     
	///     drawing.RenderSvgDrawing();
	/// 
	///     page.Graphics.DrawFormXObject(drawing, 0, 0, drawing.Width, 
	///	    drawing.Height);
	/// }
	/// 
	/// using (FileStream stream = new FileStream(@"C:\results\output.pdf", FileMode.Create))
	/// {    
	///     document.Save(stream);
	/// }
	/// ]]>
	///   </code>
	/// </example>
	public class PdfSvgDrawing : PdfFormXObject
	{
		/// <summary>
		/// Parsed SVG tree, loaded once in Init and read-only afterwards.
		/// </summary>
		private XmlDocument _document;
		/// <summary>
		/// Supplies the XML name keys used for every attribute lookup, so lookups compare against
		/// the cached names rather than raw strings.
		/// </summary>
		private XmlNameCache _nameTable;
		/// <summary>
		/// Guard that makes RenderSvgDrawing run its tree walk at most once per instance.
		/// </summary>
		private bool _rendered;
		/// <summary>
		/// Leaf elements whose start handler pushed a graphics state for a transform or clip; the
		/// matching end handler pops the state only when its node is found here, then removes the
		/// entry.
		/// </summary>
		private Dictionary<XmlNode, bool> _hasLayers;
		/// <summary>
		/// The four default fonts are shared across all text elements; ProcessTextNode changes
		/// their size and decoration while drawing and sets them back afterwards.
		/// </summary>
		private PdfFont _defaultRegularFont;
		private PdfFont _defaultBoldFont;
		private PdfFont _defaultItalicFont;
		private PdfFont _defaultBoldItalicFont;


		/// <summary>
		/// Creates new instance of the PdfSvgDrawing class with the specified SVG file stream.
		/// </summary>
		/// <exception cref="ArgumentException">stream doesn't represent valid SVG graphics data.</exception>
		/// <param name="stream">Input SVG file stream.</param>
		/// <example>
		/// <para>Draw SVG graphics:</para>
		/// <code lang="C#">
		/// <![CDATA[
		/// PdfFixedDocument document = new PdfFixedDocument();
		/// PdfPage page = document.Pages.Add();
		/// 
		/// using (FileStream svgfile = new FileStream(@"C:\SVG\TigerDrawing.svg", FileMode.Open, FileAccess.Read, FileShare.Read))
		/// {
		///     PdfSvgDrawing drawing = new PdfSvgDrawing(svgfile);
		///     
		///     drawing.RenderSvgDrawing();
		/// 
		///     page.Graphics.DrawFormXObject(drawing, 0, 0, drawing.Width, drawing.Height);
		///	}
		///	
		/// using (FileStream stream = new FileStream(@"C:\output.pdf", FileMode.Create))
		/// {
		///     document.Save(stream);
		/// }
		/// ]]>
		/// </code>
		/// </example>
		public PdfSvgDrawing(Stream stream)
			: base(1, 1)
		{
			// The base form starts at 1 by 1; its bounding box is replaced in ReadNode once the
			// SVG size is known.
			Init(stream);
		}

		/// <summary>
		/// Lets other code check whether the drawing has already been rendered into the content
		/// stream.
		/// </summary>
		internal bool IsRendered => _rendered;

		private void Init(Stream stream)
		{
			// Every text element falls back to these Helvetica fonts, chosen by the element's
			// weight and style, because SVG font-family values are not read.
			this._defaultRegularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this._defaultBoldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			this._defaultItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10);
			this._defaultBoldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10);

			this._rendered = false;
			this._document = new XmlDocument();
			// Parsing happens eagerly so malformed XML fails in the constructor, before any
			// drawing.
			this._document.Load(stream);
			this._nameTable = new XmlNameCache();
			this._hasLayers = new Dictionary<XmlNode, bool>();

			// Only the local name is compared, so a namespace-prefixed svg root is accepted; an
			// empty document or any other root element is rejected.
			if (this._document.Root == null || this._document.Root.Name.LocalName != "svg")
			{
				throw new ArgumentException("<svg> root node is missing.");
			}
		}

		/// <summary>
		/// Gets or sets default standard font that will be used when text element doesn't have specified font.
		/// </summary>
		public PdfFont DefaultRegularFont
		{
			get
			{
				return _defaultRegularFont;
			}
			// Any value is stored as given; a null font here reaches ProcessTextNode, which reads
			// its Size, whenever a text element with a positive font size selects it.
			set
			{
				_defaultRegularFont = value;
			}
		}

		/// <summary>
		/// Gets or sets default standard bold font that will be used when text element doesn't have specified font.
		/// </summary>
		public PdfFont DefaultBoldFont
		{
			get
			{
				return _defaultBoldFont;
			}
			set
			{
				_defaultBoldFont = value;
			}
		}

		/// <summary>
		/// Gets or sets default standard italic font that will be used when text element doesn't have specified font.
		/// </summary>
		public PdfFont DefaultItalicFont
		{
			get
			{
				return _defaultItalicFont;
			}
			set
			{
				_defaultItalicFont = value;
			}
		}

		/// <summary>
		/// Gets or sets default standard bold italic font that will be used when text element doesn't have specified font.
		/// </summary>
		public PdfFont DefaultBoldItalicFont
		{
			get
			{
				return _defaultBoldItalicFont;
			}
			set
			{
				_defaultBoldItalicFont = value;
			}
		}

		/// <summary>
		/// Renders and parses SVG vector graphics represented by this PdfSvgDrawing instance. 
		/// </summary>
		public void RenderSvgDrawing()
		{
			// The flag is set before the walk starts, so a second call does nothing even if the
			// first one threw partway through.
			if (!this._rendered)
			{
				this._rendered = true;
				this.ReadNode(this._document.Root);
			}
		}

		/// <summary>
		/// Sizes the form from the root element and draws its children. Width and height come from
		/// the attributes; a missing or non-positive value falls back to the viewBox size, and a
		/// percentage is taken of the viewBox size. For example width="50%", no height and viewBox
		/// "0 0 400 300" give 200 by 300. When both sizes are positive the form's bounding box is
		/// set, the content stream is replaced, and the children are drawn, either directly or into
		/// a nested form that maps viewBox units.
		/// </summary>
		private void ReadNode(XmlNode node)
		{
			double x = 0;
			double y = 0;
			double width = 0;
			double height = 0;

			bool isPercentageWidth = false;
			bool isPercentageHeight = false;

			double nodeWidth = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("width"), 0, out isPercentageWidth);
			double nodeHeight = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("height"), 0, out isPercentageHeight);

			string viewBoxStr;
			// A missing viewBox leaves x, y, width and height at zero, which turns off both the
			// fallback sizing and the viewBox scaling below.
			node.Attributes.TryGetValue(this._nameTable.GetName("viewBox"), out viewBoxStr);

			if (viewBoxStr != null)
			{
				string[] viewBoxParts = viewBoxStr.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

				// A missing part reaches TryParse as null, which fails and leaves the value at 0,
				// so a short viewBox such as "0 0 100" gives a height of 0.
				double.TryParse(GetViewBoxPart(viewBoxParts, 0), NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				double.TryParse(GetViewBoxPart(viewBoxParts, 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y);
				double.TryParse(GetViewBoxPart(viewBoxParts, 2), NumberStyles.Any, CultureInfo.InvariantCulture, out width);
				double.TryParse(GetViewBoxPart(viewBoxParts, 3), NumberStyles.Any, CultureInfo.InvariantCulture, out height);
			}

			if (nodeWidth <= 0)
			{
				nodeWidth = width;
			}
			else if (isPercentageWidth)
			{
				nodeWidth = nodeWidth * width / 100;
			}

			if (nodeHeight <= 0)
			{
				nodeHeight = height;
			}
			else if (isPercentageHeight)
			{
				nodeHeight = nodeHeight * height / 100;
			}

			// Without a positive size nothing at all is drawn and the form keeps its initial 1 by
			// 1 box.
			if (nodeWidth > 0 && nodeHeight > 0)
			{
				PdfCosArray bBox = new PdfCosArray(new double[] { 0, 0, nodeWidth, nodeHeight });
				this.contentStreamContainer[PdfNames.BBox] = bBox;

				// A fresh block stream replaces whatever the base constructor set up, so the flip
				// transform below is the first operator in the content.
				this.Graphics.ContentStream.InternalStream = new PdfBlockStream();

				// The flip makes SVG's top-left, downward-y coordinates map onto the PDF form
				// space, so child coordinates can be used unchanged.
				PdfOperatorWriter.WriteYFlipTransform(this.Graphics.ContentStream.InternalStream, 0, 0, nodeWidth, nodeHeight, 0);

				PdfGraphics nodeGraphics = this.Graphics;

				if (width > 0 && height > 0)
				{
					// Uniform scaling by the smaller ratio keeps the aspect ratio and fits the
					// viewBox inside the node size; with the 200 by 300 node over a 400 by 300
					// viewBox the scale is min(0.5, 1) = 0.5.
					double scale = Math.Min(nodeWidth / width, nodeHeight / height);
					this.Graphics.ScaleTransform(scale, scale);

					// Children are drawn into a nested form of viewBox size, placed at the origin
					// under the scale above, and shifted by the viewBox origin so that the
					// viewBox's top-left corner lands at 0,0.
					PdfFormXObject viewBoxMatrixXObject = new PdfFormXObject(width, height);

					this.Graphics.DrawFormXObject(viewBoxMatrixXObject, 0, 0, viewBoxMatrixXObject.Width, viewBoxMatrixXObject.Height);
					nodeGraphics = viewBoxMatrixXObject.Graphics;
					nodeGraphics.TranslateTransform(-x, -y);
				}

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					this.ProcessNode(nodeGraphics, node.ChildNodes[i]);
				}
			}
		}

		/// <summary>
		/// Returns null instead of throwing when the viewBox has fewer parts than requested.
		/// </summary>
		private static string GetViewBoxPart(string[] parts, int index)
		{
			return index < parts.Length ? parts[index] : null;
		}

		/// <summary>
		/// Recursive dispatcher for one element. The start handler pushes state, the shape handler
		/// draws, children are visited with the same graphics object, and the end handler pops
		/// state; reordering these calls would apply transforms or clips to the wrong content.
		/// </summary>
		private void ProcessNode(PdfGraphics graphics, XmlNode node)
		{
			if (node.Type == XmlNodeType.Text)
			{
				return;
			}

			// Definitions and clip paths are never drawn directly; their content is only reached
			// through use references and clip-path lookups.
			if (node.Name.Value == "defs" || node.Name.Value == "clipPath")
				return;

			if (node.Name.Value == "use")
			{
				 // The use element is swapped for the element it references, which is then
				 // processed in its place; attributes on the use element itself, such as its
				 // transform, are not applied. When the reference cannot be resolved the node
				 // becomes null and nothing is drawn.
				 node = SvgHelper.FindReferencedElement(node, this._nameTable.GetName("xlink:href"));
			}

			if (node != null)
			{
				this.ProcessNodeStart(graphics, node);
				this.ProcessNodeTransform(graphics, node);

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					this.ProcessNode(graphics, node.ChildNodes[i]);
				}

				this.ProcessNodeEnd(graphics, node);
			}
		}

		/// <summary>
		/// Despite its name, this is where each supported shape is actually drawn; g has no entry
		/// because a group only changes state, and unknown element names fall through without
		/// output.
		/// </summary>
		private void ProcessNodeTransform(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					this.ProcessSvgWithViewBoxTranform(graphics, node);
					break;
				case "rect":
					this.ProcessRectangleTransform(graphics, node);
					break;
				case "circle":
					this.ProcessCircleTransform(graphics, node);
					break;
				case "ellipse":
					this.ProcessEllipseTransform(graphics, node);
					break;
				case "line":
					this.ProcessLineTransform(graphics, node);
					break;
				case "polyline":
					this.ProcessPolyTransform(graphics, node, false);
					break;
				case "polygon":
					this.ProcessPolyTransform(graphics, node, true);
					break;
				case "path":
					this.ProcessPathTransform(graphics, node);
					break;
				case "text":
					this.ProcessTextTransform(graphics, node);
					break;
			}
		}

		/// <summary>
		/// Runs before drawing to push graphics state; polyline and polygon share one handler since
		/// their state handling is the same.
		/// </summary>
		private void ProcessNodeStart(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					this.ProcessSvgNodeStart(graphics, node);
					break;
				case "g":
					this.ProcessGroupStart(graphics, node);
					break;
				case "rect":
					this.ProcessRectangleStart(graphics, node);
					break;
				case "circle":
					this.ProcessCircleStart(graphics, node);
					break;
				case "ellipse":
					this.ProcessEllipseStart(graphics, node);
					break;
				case "line":
					this.ProcessLineStart(graphics, node);
					break;
				case "polyline":
				case "polygon":
					this.ProcessPolyStart(graphics, node);
					break;
				case "path":
					this.ProcessPathStart(graphics, node);
					break;
				case "text":
					this.ProcessTextStart(graphics, node);
					break;
			}
		}

		/// <summary>
		/// Each case undoes what the matching start handler pushed, so this switch must stay in
		/// step with ProcessNodeStart.
		/// </summary>
		private void ProcessNodeEnd(PdfGraphics graphics, XmlNode node)
		{
			switch (node.Name.LocalName)
			{
				case "svg":
					this.ProcessSvgNodeEnd(graphics, node);
					break;
				case "g":
					this.ProcessGroupEnd(graphics, node);
					break;
				case "rect":
					this.ProcessRectangleEnd(graphics, node);
					break;
				case "circle":
					this.ProcessCircleEnd(graphics, node);
					break;
				case "ellipse":
					this.ProcessEllipseEnd(graphics, node);
					break;
				case "line":
					this.ProcessLineEnd(graphics, node);
					break;
				case "polyline":
				case "polygon":
					this.ProcessPolyEnd(graphics, node);
					break;
				case "path":
					this.ProcessPathEnd(graphics, node);
					break;
				case "text":
					this.ProcessTextEnd(graphics, node);
					break;
			}
		}

		/// <summary>
		/// Groups always save state, unlike leaf shapes, so ProcessGroupEnd can restore
		/// unconditionally. The clip is set after the transform, so clip coordinates are read in
		/// the group's transformed space.
		/// </summary>
		private void ProcessGroupStart(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			PdfMatrix mtx = SvgHelper.ParseTransform(node, this._nameTable.GetName("transform"));

			if (mtx != null)
			{
				graphics.MultiplyTransform(mtx.M11, mtx.M12, mtx.M21, mtx.M22, mtx.TX, mtx.TY);
			}

			XmlNode clipNode = SvgHelper.FindClipPath(node, this._nameTable.GetName("clip-path"));
			if (clipNode != null)
			{
				this.IterateNodeBoxes(graphics, node, clipNode);
			}
		}

		private void ProcessGroupEnd(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		/// <summary>
		/// A nested svg always pushes state, which ProcessSvgNodeEnd pops after the clip and
		/// viewBox mapping set in ProcessSvgWithViewBoxTranform and all children are done.
		/// </summary>
		private void ProcessSvgNodeStart(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();

			XmlNode clipNode = SvgHelper.FindClipPath(node, this._nameTable.GetName("clip-path"));
			if (clipNode != null)
			{
				this.IterateNodeBoxes(graphics, node, clipNode);
			}
		}

		/// <summary>
		/// Clips a nested svg to its width by height box, then maps its viewBox into that box
		/// according to preserveAspectRatio. The viewBox's third and fourth numbers are its width
		/// and height, held in toX and toY. Without a usable alignment the axes are scaled
		/// independently. For example width 200, height 100, viewBox "0 0 100 100" with xMidYMid
		/// meet gives ratios 2 and 1, a uniform scale of 1 and a shift of (200 - 100) / 2 = 50
		/// along x to center the content.
		/// </summary>
		private void ProcessSvgWithViewBoxTranform(PdfGraphics graphics, XmlNode node)
		{
			double width = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("width"), 0);
			double height = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("height"), 0);

			PdfPath clipBox = new PdfPath();
			clipBox.AddRectangle(0, 0, width, height);
			graphics.SetClip(clipBox);

			string viewBoxStr;
			node.Attributes.TryGetValue(this._nameTable.GetName("viewBox"), out viewBoxStr);

			if (viewBoxStr != null)
			{
				string[] viewBoxParts = viewBoxStr.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

				double fromX = 0;
				double.TryParse(GetViewBoxPart(viewBoxParts, 0), NumberStyles.Any, CultureInfo.InvariantCulture, out fromX);

				double fromY = 0;
				double.TryParse(GetViewBoxPart(viewBoxParts, 1), NumberStyles.Any, CultureInfo.InvariantCulture, out fromY);

				double toX = 0;
				double.TryParse(GetViewBoxPart(viewBoxParts, 2), NumberStyles.Any, CultureInfo.InvariantCulture, out toX);

				double toY = 0;
				double.TryParse(GetViewBoxPart(viewBoxParts, 3), NumberStyles.Any, CultureInfo.InvariantCulture, out toY);

				// A viewBox with a non-positive width or height adds no mapping; only the clip set
				// above applies.
				if (toX > 0 && toY > 0)
				{
					double sourceWidth = toX;
					double sourceHeight = toY;

					bool useRawScale = true;

					string preserveAspectRatioStr;

					node.Attributes.TryGetValue(this._nameTable.GetName("preserveAspectRatio"), out preserveAspectRatioStr);

					if (preserveAspectRatioStr != null)
					{
						// Splitting is on single spaces only, so three or more parts are read as a
						// defer keyword followed by align and scale, two parts as either defer
						// plus align or align plus scale, and one part as the align value alone.
						string[] preserveAspectRatioParts = preserveAspectRatioStr.Split(new char[] { ' ' });

						string aspectAlign = "none";
						string aspectScale = "meet";

						if (preserveAspectRatioParts.Length >= 3)
						{
							aspectAlign = preserveAspectRatioParts[1].Trim();
							aspectScale = preserveAspectRatioParts[2].Trim();
						}
						else if (preserveAspectRatioParts.Length == 2)
						{
							if (preserveAspectRatioParts[0].Trim() == "defer")
							{
								aspectAlign = preserveAspectRatioParts[1].Trim();
							}
							else
							{
								aspectAlign = preserveAspectRatioParts[0].Trim();
								aspectScale = preserveAspectRatioParts[1].Trim();
							}
						}
						else if (preserveAspectRatioParts.Length == 1)
						{
							aspectAlign = preserveAspectRatioParts[0].Trim();
						}

						// A none alignment, or an empty one, keeps useRawScale set so the viewBox
						// is stretched to fill the box on both axes.
						if (aspectAlign != "none" && aspectAlign != "")
						{
							useRawScale = false;

							double rootAspectRatio = width / height;
							double viewBoxAspectRatio = sourceWidth / sourceHeight;
							double rx = width / sourceWidth;
							double ry = height / sourceHeight;

							// A viewBox relatively wider than the box leaves slack on the vertical
							// axis when fitting with meet, and on the horizontal axis when filling
							// with slice, so only that axis takes the alignment offset.
							if (viewBoxAspectRatio > rootAspectRatio)
							{
								// Any scale keyword other than meet is handled as slice.
								if (aspectScale == "meet")
								{
									double minScale = Math.Min(rx, ry);

									// Min alignment on the slack axis needs no shift, so these
									// branches are deliberately left empty.
									if (aspectAlign == "xMinYMin" || aspectAlign == "xMidYMin" || aspectAlign == "xMaxYMin")
									{

									}
									else if (aspectAlign == "xMinYMid" || aspectAlign == "xMidYMid" || aspectAlign == "xMaxYMid")
									{
										graphics.TranslateTransform(0, (height - minScale * sourceHeight) / 2);
									}
									else if (aspectAlign == "xMinYMax" || aspectAlign == "xMidYMax" || aspectAlign == "xMaxYMax")
									{
										graphics.TranslateTransform(0, (height - minScale * sourceHeight));
									}

									graphics.ScaleTransform(minScale, minScale);
								}
								else
								{
									double maxScale = Math.Max(rx, ry);

									if (aspectAlign == "xMinYMin" || aspectAlign == "xMinYMid" || aspectAlign == "xMinYMax")
									{

									}
									else if (aspectAlign == "xMidYMin" || aspectAlign == "xMidYMid" || aspectAlign == "xMidYMax")
									{
										graphics.TranslateTransform((width - maxScale * sourceWidth) / 2, 0);
									}
									else if (aspectAlign == "xMaxYMin" || aspectAlign == "xMaxYMid" || aspectAlign == "xMaxYMax")
									{
										graphics.TranslateTransform((width - maxScale * sourceWidth), 0);
									}

									graphics.ScaleTransform(maxScale, maxScale);
								}
							}
							else
							{
								// Here the viewBox is relatively taller or equal, so meet leaves
								// slack horizontally and slice overflows vertically; the offsets
								// move to the other axis accordingly.
								if (aspectScale == "meet")
								{
									double minScale = Math.Min(rx, ry);

									if (aspectAlign == "xMinYMin" || aspectAlign == "xMinYMid" || aspectAlign == "xMinYMax")
									{

									}
									else if (aspectAlign == "xMidYMin" || aspectAlign == "xMidYMid" || aspectAlign == "xMidYMax")
									{
										graphics.TranslateTransform((width - minScale * sourceWidth) / 2, 0);
									}
									else if (aspectAlign == "xMaxYMin" || aspectAlign == "xMaxYMid" || aspectAlign == "xMaxYMax")
									{
										graphics.TranslateTransform((width - minScale * sourceWidth), 0);
									}

									graphics.ScaleTransform(minScale, minScale);
								}
								else
								{
									double maxScale = Math.Max(rx, ry);

									if (aspectAlign == "xMinYMin" || aspectAlign == "xMidYMin" || aspectAlign == "xMaxYMin")
									{

									}
									else if (aspectAlign == "xMinYMid" || aspectAlign == "xMidYMid" || aspectAlign == "xMaxYMid")
									{
										graphics.TranslateTransform(0, (height - maxScale * sourceHeight) / 2);
									}
									else if (aspectAlign == "xMinYMax" || aspectAlign == "xMidYMax" || aspectAlign == "xMaxYMax")
									{
										graphics.TranslateTransform(0, (height - maxScale * sourceHeight));
									}

									graphics.ScaleTransform(maxScale, maxScale);
								}
							}
						}
					}

					if (useRawScale)
					{
						graphics.ScaleTransform(width / toX, height / toY);
					}

					// Shifting by the viewBox origin after scaling places that origin at the box's
					// top-left corner; the shift is applied in viewBox units.
					graphics.TranslateTransform(-fromX, -fromY);
				}
			}
		}

		private void ProcessSvgNodeEnd(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		private void ProcessRectangleStart(PdfGraphics graphics, XmlNode node)
		{
			// Pushes state only when the rectangle carries a transform or clip path, recording
			// that in _hasLayers for ProcessRectangleEnd.
			this.ProcessChildNodeBoxes(graphics, node);
		}

		/// <summary>
		/// Draws the rectangle with its stroke and fill. A rectangle with a non-positive width or
		/// height draws nothing, although the pen and brush are still resolved against its box.
		/// </summary>
		private void ProcessRectangleTransform(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("x"), 0);
			double y = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("y"), 0);

			double width = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("width"), 0);
			double height = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("height"), 0);

			double rx = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("rx"), 0);
			double ry = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("ry"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;

			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);

			if (width > 0 && height > 0)
			{
				// Rounded corners follow SVG rules: a missing radius copies the other and each is
				// clamped to half the side. For width 40, height 20 and rx 15 alone, ry becomes 15
				// and is clamped to 10, so the call receives corner sizes 30 and 20, which are
				// diameters rather than radii.
				if (rx > 0 || ry > 0)
				{
					if (rx <= 0)
						rx = ry;

					if (ry <= 0)
						ry = rx;

					if (rx > (width / 2))
						rx = width / 2;

					if (ry > (height / 2))
						ry = height / 2;

					graphics.DrawRoundRectangle(pen, brush, x, y, width, height, rx * 2, ry * 2);
				}
				else
				{
					graphics.DrawRectangle(pen, brush, x, y, width, height);
				}
			}
		}

		private void ProcessRectangleEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		private void ProcessCircleStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		private void ProcessCircleTransform(PdfGraphics graphics, XmlNode node)
		{
			double cx = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("cx"), 0);
			double cy = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("cy"), 0);

			double r = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("r"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;

			// The circle's bounding square is handed to GetPenAndBrush, so any paint that depends
			// on the shape's box uses the same box that is drawn.
			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);

			if (r > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		private void ProcessCircleEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		private void ProcessEllipseStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		private void ProcessEllipseTransform(PdfGraphics graphics, XmlNode node)
		{
			double cx = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("cx"), 0);
			double cy = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("cy"), 0);

			double rx = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("rx"), 0);
			double ry = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("ry"), 0);

			PdfPen pen = null;
			PdfBrush brush = null;

			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);

			// Only the horizontal radius is tested before drawing; an ry of 0 still reaches
			// DrawEllipse with a zero height.
			if (rx > 0)
			{
				graphics.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
			}
		}

		private void ProcessEllipseEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		private void ProcessLineStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		private void ProcessLineTransform(PdfGraphics graphics, XmlNode node)
		{
			double fromX = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("x1"), 0);
			double fromY = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("y1"), 0);

			double toX = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("x2"), 0);
			double toY = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("y2"), 0);

			// The stroke and fill are resolved against the line's bounding box, built from the
			// smaller and larger end coordinates so its width and height are never negative.
			double minX = Math.Min(fromX, toX);
			double maxX = Math.Max(fromX, toX);

			double minY = Math.Min(fromY, toY);
			double maxY = Math.Max(fromY, toY);

			PdfPen pen = null;
			PdfBrush brush = null;

			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY), out pen, out brush);

			// Only the pen is passed, so any fill resolved above has no effect on a line.
			graphics.DrawLine(pen, fromX, fromY, toX, toY);
		}

		private void ProcessLineEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		private void ProcessPolyStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		/// <summary>
		/// Builds a polyline or polygon from the points attribute, read as x,y pairs separated by
		/// whitespace or commas. The first pair starts the subpath and each later pair adds a
		/// straight segment; a trailing lone value gets y = 0 and unparsable numbers become 0. An
		/// element with no points yields an empty path.
		/// </summary>
		private void ProcessPolyTransform(PdfGraphics graphics, XmlNode node, bool isClosed)
		{
			PdfPath path = new PdfPath();

			string value = "";

			if (node.Attributes.ContainsKey(this._nameTable.GetName("points")))
			{
				value = node.Attributes[this._nameTable.GetName("points")];
			}

			string[] points = value.Split(new char[] { ' ', ',', '\x0009', '\x000D', '\x000A' }, StringSplitOptions.RemoveEmptyEntries);
			bool isStart = true;

			for (int i = 0; i < points.Length; i += 2)
			{
				double x = 0;
				double.TryParse(points[i], NumberStyles.Any, CultureInfo.InvariantCulture, out x);

				double y = 0;

				if (i + 1 < points.Length)
				{
					double.TryParse(points[i + 1], NumberStyles.Any, CultureInfo.InvariantCulture, out y);
				}

				if (isStart)
				{
					path.StartSubpath(x, y);
					isStart = false;
				}
				else
				{
					path.AddLineTo(x, y);
				}
			}

			// Closing the subpath adds the segment back to the first point, which is the only
			// difference between polygon and polyline.
			if (isClosed)
			{
				path.CloseSubpath();
			}

			PdfPen pen = null;
			PdfBrush brush = null;

			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), path.BBox, out pen, out brush);

			graphics.DrawPath(pen, brush, path);
		}

		private void ProcessPolyEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		private void ProcessPathStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		private void ProcessPathTransform(PdfGraphics graphics, XmlNode node)
		{
			string value = "";

			if (node.Attributes.ContainsKey(this._nameTable.GetName("d")))
			{
				value = node.Attributes[this._nameTable.GetName("d")];
			}

			// A missing or empty d attribute produces no drawing at all, not even a resolved pen
			// or brush.
			if (value.Length == 0)
				return;

			PdfPath path = new PdfPath();
			this.ParsePathData(path, value);

			PdfPen pen = null;
			PdfBrush brush = null;

			SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), path.BBox, out pen, out brush);

			graphics.DrawPath(pen, brush, path);
		}

		/// <summary>
		/// Hand-written tokenizer for SVG path data. Digits accumulate into an integer while
		/// exponent counts decimal places, so "12.34" becomes 1234 / 100. Separators, command
		/// letters, Z and a minus sign after digits each finish the current number. Each command
		/// letter hands the numbers collected since the previous command to ParseAll under that
		/// previous command, so a command's arguments are applied only when the next command or the
		/// end of the string is reached.
		/// </summary>
		private void ParsePathData(PdfPath extendedPath, string path)
		{
			char lastCommand = '\0';
			// Each number uses at least one character, so the count can never exceed the string
			// length and the buffer cannot overflow.
			double[] nums = new double[Math.Max(1024, path.Length + 1)];
			int numsCount = 0;

			bool hasCurrentNum = false;
			bool isExponent = false;
			double mantissa = 0;
			double currentNum = 0;
			int numSign = 1;
			// Divisor for fractional digits, not the scientific exponent; that one is kept in
			// mantissa and isExponent.
			double exponent = 1;
			bool isFraction = false;

			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] == 'M' || path[i] == 'm'
					|| path[i] == 'L' || path[i] == 'l'
					|| path[i] == 'H' || path[i] == 'h'
					|| path[i] == 'V' || path[i] == 'v'
					|| path[i] == 'C' || path[i] == 'c'
					|| path[i] == 'S' || path[i] == 's'
					|| path[i] == 'Q' || path[i] == 'q'
					|| path[i] == 'T' || path[i] == 't'
					|| path[i] == 'A' || path[i] == 'a')
				{
					if (hasCurrentNum)
					{
						currentNum = numSign * currentNum / exponent;
						if (isExponent)
						{
							currentNum = mantissa * Math.Pow(10, currentNum);
						}
						nums[numsCount] = currentNum;
						numsCount++;
						currentNum = 0;
						numSign = 1;
						exponent = 1;
						isFraction = false;
					}

					hasCurrentNum = false;
					isExponent = false;

					// On the first command lastCommand is still the zero character with no
					// numbers, so ParseAll does nothing.
					this.ParseAll(extendedPath, lastCommand, nums, numsCount);

					lastCommand = path[i];
					numsCount = 0;
				}

				if (path[i] == 'Z' || path[i] == 'z')
				{
					if (hasCurrentNum)
					{
						currentNum = numSign * currentNum / exponent;
						if (isExponent)
						{
							currentNum = mantissa * Math.Pow(10, currentNum);
						}
						nums[numsCount] = currentNum;
						numsCount++;
						currentNum = 0;
						numSign = 1;
						exponent = 1;
						isFraction = false;
					}

					hasCurrentNum = false;
					isExponent = false;

					this.ParseAll(extendedPath, lastCommand, nums, numsCount);

					numsCount = 0;
					// Resetting the command means numbers after Z that have no new command letter
					// are collected but match no case in ParseAll and are dropped.
					lastCommand = '\0';

					extendedPath.CloseSubpath();
				}

				if (path[i] == ' ' || path[i] == ','
					|| path[i] == '\x0009' || path[i] == '\x000A' || path[i] == '\x000D')
				{
					if (hasCurrentNum)
					{
						currentNum = numSign * currentNum / exponent;
						if (isExponent)
						{
							currentNum = mantissa * Math.Pow(10, currentNum);
						}
						nums[numsCount] = currentNum;
						numsCount++;
						currentNum = 0;
						numSign = 1;
						exponent = 1;
						isFraction = false;
					}

					hasCurrentNum = false;
					isExponent = false;
				}

				if (path[i] >= '0' && path[i] <= '9')
				{
					hasCurrentNum = true;
					currentNum = (currentNum * 10) + (path[i] - '0');
					if (isFraction)
						exponent *= 10;
				}

				// A minus after digits starts a new number, so "10-5" yields 10 and -5. After an e
				// the current number is not finished, so the sign belongs to the exponent.
				if (path[i] == '-')
				{
					if (hasCurrentNum == true && isExponent == false)
					{
						nums[numsCount] = numSign * currentNum / exponent; 
						numsCount++;
						currentNum = 0;
						numSign = 1;
						exponent = 1;
						isFraction = false;
					}

					hasCurrentNum = false;
					numSign = -1;
				}

				// In "1.5e-3", the e stores 1.5 as mantissa, the minus makes the sign negative,
				// the 3 is read, and at the end 1.5 × 10^-3 = 0.0015 is stored.
				if (path[i] == 'e') // exponent
				{
					if (hasCurrentNum)
					{
						mantissa = numSign * currentNum / exponent;
						currentNum = 0;
						numSign = 1;
						exponent = 1;
						isFraction = false;
					}

					hasCurrentNum = false;
					isExponent = true;
				}

				// Marks that later digits are fractional; each of them multiplies the divisor by
				// 10.
				if (path[i] == '.') // fraction
				{
					isFraction = true;
				}
			}

			if (hasCurrentNum)
			{
				currentNum = numSign * currentNum / exponent;
				if (isExponent)
				{
					currentNum = mantissa * Math.Pow(10, currentNum);
				}
				nums[numsCount] = currentNum;
				numsCount++;
				currentNum = 0;
				numSign = 1;
				exponent = 1;
				isFraction = false;
			}

			// Flushes the last command's numbers, since no following command letter triggers it.
			if (numsCount > 0)
				this.ParseAll(extendedPath, lastCommand, nums, numsCount);
		}

		/// <summary>
		/// Turns one command's collected numbers into path segments, repeating the command for each
		/// full group of arguments, so "L 1 2 3 4" adds two lines. Leftover values that do not fill
		/// a group are ignored. Uppercase commands use the PdfPath Add methods, while lowercase
		/// ones go through the MoveTo, LineTo and CurveTo family.
		/// </summary>
		private void ParseAll(PdfPath path, char command, double[] nums, int numsCount)
		{
			double x0, y0, x1, y1, x2, y2, rx, ry, xrot;
			bool largeArcFlag, sweepFlag;

			switch (command)
			{
				case 'M':
					// The step equals numsCount, so this loop runs once when at least two numbers
					// exist: only the first pair moves the pen, and the remaining pairs become
					// line segments in the next loop.
					for (int i = 0; i < numsCount - 1; i += numsCount)
					{
						path.StartSubpath(nums[i], nums[i + 1]);
					}

					for (int i = 2; i < numsCount - 1; i += 2)
					{
						path.AddLineTo(nums[i], nums[i + 1]);
					}
					break;
				case 'm':
					for (int i = 0; i < numsCount - 1; i += numsCount)
					{
						path.MoveTo(nums[i], nums[i + 1]);
					}

					for (int i = 2; i < numsCount - 1; i += 2)
					{
						path.LineTo(nums[i], nums[i + 1]);
					}
					break;
				case 'L':
					for (int i = 0; i < numsCount - 1; i += 2)
					{
						path.AddLineTo(nums[i], nums[i + 1]);
					}
					break;
				case 'l':
					for (int i = 0; i < numsCount - 1; i += 2)
					{
						path.LineTo(nums[i], nums[i + 1]);
					}
					break;
				case 'H':
					for (int i = 0; i < numsCount; i++)
					{
						// Horizontal lines keep the current Y coordinate, and vertical lines keep
						// the current X, matching the absolute H and V commands.
						path.AddLineTo(nums[i], path.CurrentPoint.Y);
					}
					break;
				case 'h':
					for (int i = 0; i < numsCount; i++)
					{
						path.LineTo(nums[i], 0);
					}
					break;
				case 'V':
					for (int i = 0; i < numsCount; i++)
					{
						path.AddLineTo(path.CurrentPoint.X, nums[i]);
					}
					break;
				case 'v':
					for (int i = 0; i < numsCount; i++)
					{
						path.LineTo(0, nums[i]);
					}
					break;
				case 'C':
					for (int i = 0; i < numsCount - 5; i += 6)
					{
						path.AddBezierTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3], nums[i + 4], nums[i + 5]);
					}
					break;
				case 'c':
					for (int i = 0; i < numsCount - 5; i += 6)
					{
						path.CurveTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3], nums[i + 4], nums[i + 5]);
					}
					break;
				case 'S':
					for (int i = 0; i < numsCount - 3; i += 4)
					{
						path.AddSmoothBezierTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3]);
					}
					break;
				case 's':
					for (int i = 0; i < numsCount - 3; i += 4)
					{
						path.SmoothCurveTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3]);
					}
					break;
				case 'Q':
					for (int i = 0; i < numsCount - 3; i += 4)
					{
						path.AddQuadraticBezierTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3]);
					}
					break;
				case 'q':
					for (int i = 0; i < numsCount - 3; i += 4)
					{
						path.QuadraticCurveTo(nums[i], nums[i + 1], nums[i + 2], nums[i + 3]);
					}
					break;
				case 'T':
					for (int i = 0; i < numsCount - 1; i += 2)
					{
						path.AddQuadraticBezierSTo(nums[i], nums[i + 1]);
					}
					break;
				case 't':
					for (int i = 0; i < numsCount - 1; i += 2)
					{
						path.QuadraticCurveToSmooth(nums[i], nums[i + 1]);
					}
					break;
				case 'A':
				case 'a':
					double[] arcPoints;
					double[] matrix;
					PdfMatrix pdfMatrix;
					PdfPoint start;

					// Arcs take seven numbers each: rx, ry, x-axis rotation, large-arc flag, sweep
					// flag and end point. numsCount / 7 drops any incomplete trailing group.
					for (int i = numsCount / 7, j = 0; j < i; j++)
					{
						rx = nums[7 * j];
						ry = nums[7 * j + 1];
						xrot = nums[7 * j + 2];
						largeArcFlag = nums[7 * j + 3] != 0;
						sweepFlag = nums[7 * j + 4] != 0;
						x2 = nums[7 * j + 5];
						y2 = nums[7 * j + 6];

						// A zero radius degenerates to a straight line to the end point, which is
						// also taken as absolute for the lowercase command here.
						if (rx == 0 || ry == 0)
						{
							path.AddLineTo(x2, y2);
						}
						else
						{
							start = new PdfPoint(x2, y2);

							// For the relative form, the end point is offset by the current point
							// before the center is computed, because ArcToCenter works in absolute
							// coordinates.
							if (command == 'a')
							{
								start.X = path.CurrentPoint.X + start.X;
								start.Y = path.CurrentPoint.Y + start.Y;
							}

							arcPoints = SvgHelper.ArcToCenter(path.CurrentPoint, start, rx, ry, xrot, largeArcFlag, sweepFlag);

							x2 = arcPoints[2] - arcPoints[0];
							y2 = arcPoints[3] - arcPoints[1];
							x1 = arcPoints[0] * 2;
							y1 = arcPoints[1] * 2;
							x0 = -arcPoints[4];
							y0 = -arcPoints[5];

							// The arc is split into Bezier pieces in the unrotated frame. The
							// three matrices then move the points by the negative of
							// arcPoints[2..3], rotate them by the arc's x-axis rotation, and move
							// them back, which rotates them about that point.
							matrix = PdfOperatorWriter.SplitArc(x2, y2, x1, y1, x0, y0);

							pdfMatrix = new PdfMatrix();
							pdfMatrix.Translate(-arcPoints[2], -arcPoints[3]);
							pdfMatrix.TransformPoints(matrix);

							pdfMatrix = new PdfMatrix();
							pdfMatrix.Rotate(xrot);
							pdfMatrix.TransformPoints(matrix);

							pdfMatrix = new PdfMatrix();
							pdfMatrix.Translate(arcPoints[2], arcPoints[3]);
							pdfMatrix.TransformPoints(matrix);

							// Each piece is 8 numbers: a line to its start point, followed by a
							// cubic Bezier through two control points to its end point.
							for (int k = 0; k < matrix.Length; k += 8)
							{
								path.AddLineTo(matrix[k], matrix[k + 1]);
								path.AddBezierTo(matrix[k + 2], matrix[k + 3], matrix[k + 4], matrix[k + 5], matrix[k + 6], matrix[k + 7]);
							}
						}
					}
					break;
			}
		}

		private void ProcessPathEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		/// <summary>
		/// Draws each child of a text element in turn, starting at the element's x and y. Each
		/// child reports how far it moved, and the next child starts from the accumulated position
		/// unless it has its own x or y. For example, with x = 10, a first child whose text plus a
		/// trailing space measures 30 units wide pushes the second child's default x to 40.
		/// </summary>
		private void ProcessTextTransform(PdfGraphics graphics, XmlNode node)
		{
			double dxAccum = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("x"), 0);
			double dyAccum = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("y"), 0);

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				PdfSize size = this.ProcessTextNode(graphics, node.ChildNodes[i], dxAccum, dyAccum);

				dxAccum += size.Width;
				dyAccum += size.Height;
			}
		}

		private void ProcessTextStart(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessChildNodeBoxes(graphics, node);
		}

		private void ProcessTextEnd(PdfGraphics graphics, XmlNode node)
		{
			this.ProcessLayerEnd(graphics, node);
		}

		/// <summary>
		/// Draws one child of a text element and returns its advance: width is dx plus the measured
		/// width of the text with a trailing space, and height is dy. A child without a positive
		/// font size draws nothing and returns a zero size.
		/// </summary>
		private PdfSize ProcessTextNode(PdfGraphics graphics, XmlNode node, double xAccum, double yAccum)
		{
			PdfMatrix mtx = SvgHelper.ParseTransform(node, this._nameTable.GetName("transform"));

			if (mtx != null)
			{
				graphics.SaveGraphicsState();
				graphics.MultiplyTransform(mtx.M11, mtx.M12, mtx.M21, mtx.M22, mtx.TX, mtx.TY);
			}
			PdfSize size = new PdfSize(0, 0);

			// Explicit x and y on the child replace the accumulated position; dx and dy are then
			// added on top.
			double x = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("x"), xAccum);
			double y = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("y"), yAccum);

			double dx = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("dx"), 0);
			double dy = SvgHelper.ReadLengthAttribute(node, this._nameTable.GetName("dy"), 0);

			x += dx;
			y += dy;

			string fontSizeStr = SvgHelper.GetStyleValue(node, this._nameTable.GetName("font-size"));
			double fontSize = 0;

			if (fontSizeStr.Length > 0)
			{
				fontSize = SvgHelper.ParseLength(fontSizeStr, fontSize);
			}

			if (fontSize > 0)
			{
				PdfStringHorizontalAlign textAlign = PdfStringHorizontalAlign.Left;

				PdfStringVerticalAlign verticalAlign = PdfStringVerticalAlign.Bottom; 

				string textAnchorStr = SvgHelper.GetStyleValue(node, this._nameTable.GetName("text-anchor"));

				switch (textAnchorStr)
				{
					case "start":
						textAlign = PdfStringHorizontalAlign.Left;
						break;
					case "middle":
						textAlign = PdfStringHorizontalAlign.Center;
						break;
					case "end":
						textAlign = PdfStringHorizontalAlign.Right;
						break;
				}

				// Bold means bold, bolder or a numeric weight of 600 to 900; italic also covers
				// oblique. Any other combination uses the regular default font.
				PdfFont font = this._defaultRegularFont;

				string fontStyleStr = SvgHelper.GetStyleValue(node, this._nameTable.GetName("font-style"));

				bool isItalic = fontStyleStr == "italic" || fontStyleStr == "oblique";

				string fontWeightStr = SvgHelper.GetStyleValue(node, this._nameTable.GetName("font-weight"));

				bool isBold = fontWeightStr == "bold" || fontWeightStr == "bolder" || fontWeightStr == "600"
					|| fontWeightStr == "700" || fontWeightStr == "800" || fontWeightStr == "900";

				if (isBold && isItalic)
				{
					font = this._defaultBoldItalicFont;
				}
				else if (isBold)
				{
					font = this._defaultBoldFont;
				}
				else if (isItalic)
				{
					font = this._defaultItalicFont;
				}

				double fontPreviousSize = font.Size;
				// The shared default font is changed here and restored below, so each text element
				// is drawn at its own size without creating a new font object.
				font.Size = fontSize;

				string textDecorationStr = SvgHelper.GetStyleValue(node, this._nameTable.GetName("text-decoration"));

				switch (textDecorationStr)
				{
					case "underline":
						font.Underline = true;
						break;
					case "line-through":
						font.Strikethrough = true;
						break;
				}

				PdfPen pen = null;
				PdfBrush brush = null;

				// The box handed to GetPenAndBrush is the unspaced text width by the font size,
				// anchored at the drawing point.
				SvgHelper.GetPenAndBrush(node, this._nameTable.GetName("stroke"), this._nameTable.GetName("fill"), new PdfVisualRectangle(x, y, font.MeasureString(node.Content), fontSize), out pen, out brush);

				PdfStringLayoutOptions options = new PdfStringLayoutOptions();
				options.X = x;
				options.Y = y;
				options.HorizontalAlign = textAlign;
				options.VerticalAlign = verticalAlign;

				PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
				appearance.Font = font;
				appearance.Brush = brush;
				appearance.Pen = pen;

				// The trailing space is drawn and measured as well, so consecutive children are
				// spaced one space apart.
				graphics.DrawString(node.Content + " ", appearance, options);

				double stringWidth = font.MeasureString(node.Content + " ");

				size.Width = dx + stringWidth;
				size.Height = dy;

				// Size is restored, but underline and strikethrough are always cleared rather than
				// restored, so decorations set on the default fonts by other code do not persist
				// after any decorated text is drawn.
				font.Size = fontPreviousSize;
				font.Underline = false;
				font.Strikethrough = false;
			}

			// The restore depends on whether the transform attribute is present, not on whether
			// ParseTransform returned a matrix above.
			if (node.Attributes.ContainsKey(this._nameTable.GetName("transform")))
			{
				graphics.RestoreGraphicsState();
			}

			return size;
		}


		/// <summary>
		/// Shared start handler for every leaf shape. It pushes state only when a transform or clip
		/// path is present and records the node in _hasLayers, so the matching ProcessLayerEnd pops
		/// exactly once. The transform is applied before the clip, so the clip path is read in the
		/// element's own coordinate space.
		/// </summary>
		private void ProcessChildNodeBoxes(PdfGraphics graphics, XmlNode node)
		{
			PdfMatrix matrix = SvgHelper.ParseTransform(node, this._nameTable.GetName("transform"));

			XmlNode clipNode = SvgHelper.FindClipPath(node, this._nameTable.GetName("clip-path"));

			if (matrix != null || clipNode != null)
			{
				graphics.SaveGraphicsState();
				this._hasLayers[node] = true;
			}

			if (matrix != null)
			{
				graphics.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
			}

			if (clipNode != null)
			{
				this.IterateNodeBoxes(graphics, node, clipNode);
			}
		}

		/// <summary>
		/// Removing the entry after the restore keeps the dictionary holding only nodes whose
		/// pushed state is still open.
		/// </summary>
		private void ProcessLayerEnd(PdfGraphics graphics, XmlNode node)
		{
			if (this._hasLayers.ContainsKey(node))
			{
				graphics.RestoreGraphicsState();
				this._hasLayers.Remove(node);
			}
		}

		/// <summary>
		/// Builds one clip path from the path and rect children of a clipPath element and sets it
		/// on the current graphics state. All children are merged into a single path, and other
		/// child shapes are ignored. A clipPath with no usable children sets an empty clip.
		/// </summary>
		private void IterateNodeBoxes(PdfGraphics graphics, XmlNode node, XmlNode clipNode)
		{
			PdfPath clipPath = new PdfPath();

			XmlNode childNode = null;

			for (int i = 0; i < clipNode.ChildNodes.Count; i++)
			{
				childNode = clipNode.ChildNodes[i];
				if (childNode.Name.Value == "path")
				{
					string pathValue = null;
					childNode.Attributes.TryGetValue(this._nameTable.GetName("d"), out pathValue);

					if (pathValue != null)
					{
						this.ParsePathData(clipPath, pathValue);
					}
				}
				if (childNode.Name.Value == "rect")
				{
					double x = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("x"), 0);
					double y = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("y"), 0);

					double width = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("width"), 0);
					double height = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("height"), 0);

					double rx = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("rx"), 0);
					double ry = SvgHelper.ReadLengthAttribute(childNode, this._nameTable.GetName("ry"), 0);

					// Rounded corners follow the same copy and clamp rules as
					// ProcessRectangleTransform, and are likewise passed as diameters.
					if (width > 0 && height > 0)
					{
						if (rx > 0 || ry > 0)
						{
							if (rx <= 0)
								rx = ry;

							if (ry <= 0)
								ry = rx;

							if (rx > (width / 2))
								rx = width / 2;

							if (ry > (height / 2))
								ry = height / 2;

							clipPath.AddRoundRectangle(x, y, width, height, rx * 2, ry * 2);
						}
						else
						{
							clipPath.AddRectangle(x, y, width, height);
						}
					}
				}
			}

			string fillClipRule = null;
			
			// A clip-rule on the clipPath element takes precedence; otherwise the clipped
			// element's style is consulted. Only evenodd selects even-odd filling, and anything
			// else falls back to nonzero winding.
			clipNode.Attributes.TryGetValue(this._nameTable.GetName("clip-rule"), out fillClipRule);

			if (fillClipRule == null)
			{
				fillClipRule = SvgHelper.GetStyleValue(node, this._nameTable.GetName("clip-rule"));
			}

			graphics.SetClip(clipPath, fillClipRule == "evenodd" ? PdfFillMode.EvenOdd : PdfFillMode.Winding);
		}
	}
}
