/*
 * Converts SVG markup held in an XmlNode tree into PDF drawing objects: stroke and fill styles
 * become pens and brushes, gradients become shading pattern colours, and colour, length, transform
 * and arc values become their PDF counterparts. GetPenAndBrush is the main path. It asks
 * GetStyleValue for each property, and GetStyleValue walks up the ancestors through attributes,
 * inline styles and document CSS. Plain values then go to ParseColor, while url() values go
 * through GetGradientColor, FindGradient and the linear or radial builders, which share
 * CreateGradientFunction for the stops. References of the form url(#id) are resolved by searching
 * the direct children or defs blocks of each ancestor, nearest first, and all members are static
 * and keep no state between calls.
 */
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.PdfFunctions;
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using System.Globalization;


namespace Mivoza.Pdf.Pcl
{
    internal class SvgHelper
    {
        /// <summary>
        /// Resolves a reference attribute to an element declared inside a defs block of some
        /// ancestor. The value may be "url(#name)", "#name" or a bare name, and it is reduced to
        /// the bare id before the search. Children of defs are matched by id alone, whatever their
        /// element name. The search starts at the parent, so a defs nested directly inside the
        /// element itself is not seen. Returns null when the attribute is missing or no defs child
        /// carries that id.
        /// </summary>
        internal static XmlNode FindReferencedElement(XmlNode element, XmlName attributeName)
        {
            XmlNode result = null;
            XmlName ID = new XmlName("id");
            String id = null;
            if (element.Attributes.TryGetValue(attributeName, out id))
            {
                // Removes the four characters "url(" and the final character, taken to be ")", so
                // "url(#grad1)" becomes "#grad1".
                if (id.StartsWith("url("))
                {
                    id = id.Substring(4, id.Length - 5);
                }

                // The leading "#" is dropped as a separate step, so "#grad1" and "url(#grad1)"
                // both end up as "grad1".
                if (id.StartsWith("#")) 
                {
                    id = id.Substring(1);
                }

                // Climbs one ancestor at a time and inspects every direct child of each one, so
                // defs blocks that are siblings of the element or of any of its ancestors are all
                // reachable, nearest level first.
                for (XmlNode node1 = element.ParentNode; node1 != null; node1 = node1.ParentNode)
                {

                    for (int i = 0; i < node1.ChildNodes.Count; i++)
                    {

                        if (node1.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode defsNode = node1.ChildNodes[i];
                            for (int j = 0; j < defsNode.ChildNodes.Count; j++)
                            {
                                string attID = null;
                                // A child without an id gets null from TryGetValue, which never
                                // equals the non-null id being sought.
                                defsNode.ChildNodes[j].Attributes.TryGetValue(ID, out attID);
                                if (attID == id)
                                {
                                    result = defsNode.ChildNodes[j];
                                    // This break leaves only the loop over the defs children; the
                                    // climb up the ancestors is ended by the check after the child
                                    // loop.
                                    break;
                                }
                            }
                        }

                        

                    }
                    // Climbing stops at the first ancestor level that produced a match, so an id
                    // declared closer to the element is preferred over the same id further up.
                    if (result != null) break;

                }




            }

            return result;
        }


		/// <summary>
		/// Works like FindReferencedElement but accepts only clipPath elements. A clipPath that is
		/// a direct child of an ancestor counts, not only one wrapped in defs. Returns null when
		/// the attribute is absent or nothing matches.
		/// </summary>
		internal static XmlNode FindClipPath(XmlNode element, XmlName attributeName)
		{
			XmlNode result = null;
			XmlName ID = new XmlName("id");
			String id = null;
			if (element.Attributes.TryGetValue(attributeName, out id))
			{
				if (id.StartsWith("url("))
				{
					id = id.Substring(4, id.Length - 5);
				}

				if (id.StartsWith("#"))
				{
					id = id.Substring(1);
				}

				for (XmlNode node1 = element.ParentNode; node1 != null; node1 = node1.ParentNode)
				{

					for (int i = 0; i < node1.ChildNodes.Count; i++)
					{

						// A clipPath sitting directly among the ancestor's children is checked
						// first, and a match there ends the scan of this level at once.
						if (node1.ChildNodes[i].Name.Value == @"clipPath")
						{
							String attID = null;
							node1.ChildNodes[i].Attributes.TryGetValue(ID, out attID);
							if (attID == id)
							{
								result = node1.ChildNodes[i];
								break;
							}
						}

						if (node1.ChildNodes[i].Name.Value == "defs")
						{
							XmlNode defsNode = node1.ChildNodes[i];
							for (int j = 0; j < defsNode.ChildNodes.Count; j++)
							{
								string attID = null;
								defsNode.ChildNodes[j].Attributes.TryGetValue(ID, out attID);
								// Inside defs, both the element name and the id must match, so a
								// gradient or other element that shares the id is passed over.
								if (defsNode.ChildNodes[j].Name.Value == @"clipPath" && attID == id)
								{
									result = defsNode.ChildNodes[j];
									break;
								}
							}
						}



					}
					if (result != null) break;

				}




			}

			return result;
		}

        /// <summary>
        /// Entry point for gradient lookup. A fresh visited set is created for each call, so
        /// reference cycles are tracked per lookup. The node returned may be a merged copy when the
        /// gradient inherits from another one through xlink:href.
        /// </summary>
        internal static XmlNode FindGradient(XmlNode element, XmlName attributeName)
        {
            return FindGradient(element, attributeName, new HashSet<XmlNode>());
        }

        /// <summary>
        /// Finds a linearGradient or radialGradient by the id held in attributeName. It searches
        /// direct children of each ancestor and the children of their defs blocks, nearest ancestor
        /// first. If the found gradient has its own xlink:href, the method recurses on that
        /// attribute of the found node, so chains of any length are followed. visited collects
        /// every gradient reached along the chain.
        /// </summary>
        private static XmlNode FindGradient(XmlNode element, XmlName attributeName, HashSet<XmlNode> visited)
        {
            XmlNode result = null;
            XmlName ID = new XmlName("id");
            String id = null;
            if (element.Attributes.TryGetValue(attributeName, out id))
            {
                if (id.StartsWith("url("))
                {
                    id = id.Substring(4, id.Length - 5);
                }

                if (id.StartsWith("#")) 
                {
                    id = id.Substring(1);
                }

                for (XmlNode node1 = element.ParentNode; node1 != null; node1 = node1.ParentNode)
                {

                    for (int i = 0; i < node1.ChildNodes.Count; i++)
                    {

                        // Gradients placed directly among an ancestor's children are accepted as
                        // well as those inside defs, and a direct match ends this level's scan at
                        // once.
                        if (node1.ChildNodes[i].Name.Value == "linearGradient" || node1.ChildNodes[i].Name.Value == "radialGradient")
                        {
                            String attID = null;
                            node1.ChildNodes[i].Attributes.TryGetValue(ID, out attID);
                            if (attID == id)
                            {
                                result = node1.ChildNodes[i];
                                break;
                            }
                        }

                        if (node1.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode defsNode = node1.ChildNodes[i];
                            for (int j = 0; j < defsNode.ChildNodes.Count; j++)
                            {
                                string attID = null;
                                defsNode.ChildNodes[j].Attributes.TryGetValue(ID, out attID);
                                // Only the two gradient element kinds count here; any other
                                // element inside defs with the same id is skipped.
                                if (defsNode.ChildNodes[j].Name.Value == "linearGradient" || defsNode.ChildNodes[j].Name.Value == "radialGradient")
                                {
                                    if (attID == id)
                                    {
                                        result = defsNode.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }



                    }
                    if (result != null) break;

                }




            }

            if (result != null)
            {
                // A gradient reached a second time means the href chain loops back on itself, and
                // returning null ends the recursion instead of following the loop forever.
                // Example: A refers to B and B refers back to A. The call made for B's href finds
                // A, which is already in the set, so that call returns null.
                if (!visited.Add(result))
                {
                    return null;
                }

                // Inheritance between gradients is followed only through this one attribute name.
                XmlName hrefTag = new XmlName("xlink:href");
                if (result.Attributes.ContainsKey(hrefTag))
                {
                    // The referencing gradient's geometry attributes are copied onto a copy of the
                    // node it references, and that copy is returned. Stops are taken from the end
                    // of the chain, and the referenced node itself is left as it is.
                    XmlNode node1 = FindGradient(result, hrefTag, visited);
                    if (node1 != null)
                    {
                        // Only the attribute dictionary is built anew here, so the overrides
                        // written next land on the copy and not on the gradient that was
                        // referenced.
                        node1 = new XmlNode(node1.Name) { Document = node1.Document, ParentNode = node1.ParentNode, ChildNodes = node1.ChildNodes, Attributes = new Dictionary<XmlName, string>(node1.Attributes) };
                        // Only gradientUnits and the geometry attributes are carried over from the
                        // referencing gradient, and any of them it leaves unset keep the
                        // referenced value. Example: A has x1="0.2" and an href to B, which has
                        // x1="0" and x2="1"; the result has x1 0.2 and x2 1.
                        CopyAttributes(result, node1, new string[] {"gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy" });
                    }
                    result = node1;
                }
            }

            return result;
         }

        /// <summary>
        /// For each listed name the source actually has, the target's value is overwritten with the
        /// source's value. Names missing on the source leave the target as it was, and no attribute
        /// is ever removed.
        /// </summary>
        private static void CopyAttributes(XmlNode source, XmlNode target, string[] attributeNames)
        {
            for (int i = 0; i < attributeNames.Length; i++)
            {
                XmlName currentID = new XmlName(attributeNames[i]);
                if (source.Attributes.ContainsKey(currentID))
                {
                    target.Attributes[currentID] = source.Attributes[currentID];
                }
            }
        }

        /// <summary>
        /// Reads a gradient coordinate; a percentage is turned into a fraction, so "50%" gives 0.5.
        /// </summary>
        private static double ReadGradientCoordinate(XmlNode gradientNode, XmlName attributeName, double defaultValue)
        {
            bool isPercentage = false;
            double value = ReadLengthAttribute(gradientNode, attributeName, defaultValue, out isPercentage);
            // A value without % is returned unchanged, so "0.5" and "50%" both give 0.5, while
            // "2cm" gives its length in points, about 56.69.
            return isPercentage ? value / 100.0 : value;
        }

        /// <summary>
        /// Turns a url() paint reference into a shading pattern colour. The default is returned
        /// when no linear or radial gradient with stops is found.
        /// </summary>
        internal static PdfColor GetGradientColor(XmlNode element, XmlName attributeName, PdfVisualRectangle bounds, PdfColor defaultColor)
        {
            // Starts from the caller's default. GetPenAndBrush passes null, so a gradient that
            // cannot be resolved there yields no pen or no brush.
            PdfColor result = defaultColor;
            XmlNode gradientNode = FindGradient(element, attributeName);
            // The child count check guarantees that CreateGradientFunction has at least one stop
            // to read; a gradient without children falls back to the default.
            if (gradientNode != null && gradientNode.ChildNodes.Count > 0)
            {
                if (gradientNode.Name.Value == "linearGradient")
                {
                    result = CreateLinearGradientColor(gradientNode, bounds);
                }
                if (gradientNode.Name.Value == "radialGradient")
                {
                    result = CreateRadialGradientColor(gradientNode, bounds);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an axial shading from (x1, y1) to (x2, y2). Under objectBoundingBox the defaults
        /// 0, 0, 1, 1 run the axis from the (Left, Top) corner of bounds to the opposite corner.
        /// </summary>
        private static PdfColor CreateLinearGradientColor(XmlNode gradientNode, PdfVisualRectangle bounds)
        {
            double x1 = ReadGradientCoordinate(gradientNode, new XmlName("x1"), 0.0f);
            double y1 = ReadGradientCoordinate(gradientNode, new XmlName("y1"), 0.0f);
            double x2 = ReadGradientCoordinate(gradientNode, new XmlName("x2"), 1.0f);
            double y2 = ReadGradientCoordinate(gradientNode, new XmlName("y2"), 1.0f);

            String coordinatesScale = @"objectBoundingBox";
            // TryGetValue writes null into coordinatesScale when the attribute is missing, so the
            // preset value has to be restored in that case.
            if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out coordinatesScale))
            {
                coordinatesScale = @"objectBoundingBox";
            }

            // Bounding-box units map fractions onto the shape's bounds. Example: with Left 10, Top
            // 20, Width 100 and Height 50, x1 "25%" becomes 0.25 and then 10 + 100 × 0.25 = 35,
            // and y2 of 1 becomes 20 + 50 = 70. Any other gradientUnits value, such as
            // userSpaceOnUse, leaves the coordinates unchanged.
            if (coordinatesScale == @"objectBoundingBox")
            {
                x1 = bounds.Left + bounds.Width * x1;
                y1 = bounds.Top + bounds.Height * y1;
                x2 = bounds.Left + bounds.Width * x2;
                y2 = bounds.Top + bounds.Height * y2;
            }

            PdfFunction function = CreateGradientFunction(gradientNode);
            PdfAxialShading shading = new PdfAxialShading();
            // Extending both ends paints the area before the start point with the first colour and
            // the area past the end point with the last colour, instead of leaving those areas
            // unpainted.
            shading.ExtendStart = true;
            shading.ExtendEnd = true;
            // Stop colours are read through ParseColor, which builds PdfRgbColor values, and that
            // matches this RGB colour space.
            shading.ColorSpace = new PdfRgbColorSpace();
            shading.Function = function;
            shading.StartPoint = new PdfPoint(x1, y1);
            shading.EndPoint = new PdfPoint(x2, y2);
            // The shading is wrapped in a pattern and a pattern colour space so that
            // GetPenAndBrush can recognise it by its Pattern colour-space type and build a pattern
            // pen or brush.
            PdfShadingPattern pattern = new PdfShadingPattern(shading);
			PdfPatternColorSpace colorspace = new PdfPatternColorSpace(pattern);
			PdfPatternColor result = new PdfPatternColor(colorspace);
            return result;
        }

        /// <summary>
        /// Builds a radial shading whose start circle is a single point at the focus (fx, fy) and
        /// whose end circle is centred at (cx, cy) with radius r. Colours therefore spread outward
        /// from the focus to the outer circle. Under objectBoundingBox the defaults are centre 0, 0
        /// and a radius of half the box width.
        /// </summary>
        private static PdfColor CreateRadialGradientColor(XmlNode gradientNode, PdfVisualRectangle bounds)
        {
            double cx = ReadGradientCoordinate(gradientNode, new XmlName("cx"), 0.0f);
            double cy = ReadGradientCoordinate(gradientNode, new XmlName("cy"), 0.0f);
            double r = ReadGradientCoordinate(gradientNode, new XmlName("r"), 0.5f);
            // The focus defaults to the centre values already read, so without fx or fy the start
            // and end circles are concentric.
            double fx = ReadGradientCoordinate(gradientNode, new XmlName("fx"), cx);
            double fy = ReadGradientCoordinate(gradientNode, new XmlName("fy"), cy);

            String coordinatesScale = @"objectBoundingBox";
            if (!gradientNode.Attributes.TryGetValue(new XmlName("gradientUnits"), out coordinatesScale))
            {
                coordinatesScale = @"objectBoundingBox";
            }

            if (coordinatesScale == @"objectBoundingBox")
            {
                cx = bounds.Left + bounds.Width * cx;
                cy = bounds.Top + bounds.Height * cy;

                // The radius is scaled by the width only, so on a non-square box the gradient
                // stays circular. Example: Width 200, Height 100 and r 0.5 give a radius of 100.
                r = bounds.Width * r;

                fx = bounds.Left + bounds.Width * fx;
                fy = bounds.Top + bounds.Height * fy;
            }


            PdfFunction function = CreateGradientFunction(gradientNode);
            PdfRadialShading shading = new PdfRadialShading();
            shading.ExtendStart = true;
            shading.ExtendEnd = true;
            shading.ColorSpace = new PdfRgbColorSpace();
            shading.Function = function;
            shading.StartCircleCenter = new PdfPoint(fx, fy);
            shading.StartCircleRadius = 0.0f;
            shading.EndCircleCenter = new PdfPoint(cx, cy);
            shading.EndCircleRadius = r;

            PdfShadingPattern pattern = new PdfShadingPattern(shading);
			PdfPatternColorSpace colorspace = new PdfPatternColorSpace(pattern);
			PdfPatternColor result = new PdfPatternColor(colorspace);
            return result;

        }



        /// <summary>
        /// Turns the gradient's child stops into a PDF function over the domain 0 to 1. Each child
        /// contributes one offset and one colour, whatever its element name. The list is then
        /// padded so that it starts at 0 and ends at 1. Two points give a single linear exponential
        /// function; more points give a stitching function with one linear piece per neighbouring
        /// pair of colours.
        /// </summary>
        private static PdfFunction CreateGradientFunction(XmlNode gradientNode)
        {
            PdfFunction fn = null;
            List<double> bounds = new List<double>();
            List<PdfColor> colors = new List<PdfColor>();
            bool isPercentage = false;
            for (int i = 0; i < gradientNode.ChildNodes.Count; i++)
            {
                XmlNode child = gradientNode.ChildNodes[i];
                // Offsets go through ReadLengthAttribute, so "40%" becomes 0.4 and a missing
                // offset is 0. Offsets are used in document order and are neither sorted nor
                // clamped.
                double offset = ReadLengthAttribute(child, new XmlName("offset"), 0, out isPercentage);
                if (isPercentage) offset /= 100.0;
                bounds.Add(offset);

                // A stop without a stop-color attribute is black. Neither stop-opacity nor stop
                // properties given through a style attribute are read here.
                PdfColor clr = ReadColorAttribute(child, new XmlName("stop-color"), PdfRgbColor.Black);
                colors.Add(clr);
            }

            // Padding repeats the end colours so that the range before the first stop and after
            // the last one stays a solid colour. Example: stops at 0.2 (A) and 0.8 (B) become
            // bounds 0, 0.2, 0.8, 1 with colours A, A, B, B.
            if (bounds[0] > 0)
            {
                bounds.Insert(0, 0);
                colors.Insert(0, colors[0]);
            }
            if (bounds[bounds.Count - 1] < 1)
            {
                bounds.Add(1);
                colors.Add(colors[colors.Count - 1]);
            }

            // Exactly two points occur when the stops already sit at 0 and 1, or when a single
            // stop at 0 or 1 was padded into a constant colour.
            if (bounds.Count == 2)
            {

                PdfExponentialFunction funcExp = new PdfExponentialFunction();
                // An exponent of 1 makes the interpolation between C0 and C1 linear.
                funcExp.Exponent = 1.0f;
                funcExp.Domain = new double[2] { 0.0, 1.0 };
                funcExp.C0 = colors[0].ComponentArray;
                funcExp.C1 = colors[1].ComponentArray;
                fn = funcExp;

            }
            else
            {
                PdfStitchingFunction funcStit = new PdfStitchingFunction();
                funcStit.Domain = new double[2] { 0.0, 1.0 };

                List<double> encode = new List<double>();
                // There is one sub-function per gap between neighbouring colours, so the padded
                // example above yields three pieces: A to A, A to B and B to B.
                for (int i = 0; i < colors.Count - 1; i++)
                {
                    PdfExponentialFunction funcExp = new PdfExponentialFunction();
                    funcExp.Exponent = 1.0f;
                    funcExp.Domain = new double[2] { 0.0, 1.0 };
                    funcExp.C0 = colors[i].ComponentArray;
                    funcExp.C1 = colors[i + 1].ComponentArray;
                    funcStit.Functions.Add(funcExp);
                    // Each piece's Encode pair 0, 1 maps that piece's slice of the domain onto its
                    // full 0 to 1 input; for the example, Encode becomes 0, 1, 0, 1, 0, 1.
                    encode.Add(0.0);
                    encode.Add(1.0);
                }

                funcStit.Encode = encode.ToArray();

                // remove first and last color
                bounds.RemoveAt(bounds.Count - 1);
                bounds.RemoveAt(0);

                // A stitching function takes only the inner split points, one fewer than its
                // sub-functions, which is why the padded 0 and 1 are removed. The example is left
                // with Bounds 0.2, 0.8 for its three pieces.
                funcStit.Bounds = bounds.ToArray();
                fn = funcStit;
            }
            return fn;
        }

        /// <summary>
        /// Resolves an element's stroke and fill into a PDF pen and brush. Each property is read
        /// through GetStyleValue, so values inherited from ancestors and from CSS apply. Either
        /// output is null when nothing should be drawn: no stroke colour, a stroke width of 0, fill
        /// "none", fill-opacity 0, or a url() reference that does not resolve. bounds is used only
        /// for gradients in objectBoundingBox units.
        /// </summary>
        internal static void GetPenAndBrush(XmlNode element, XmlName strokeName, XmlName fillName, PdfVisualRectangle bounds, out PdfPen strokePen, out PdfBrush fillBrush)
        {
            PdfColor pen = null;
            String strokeString = GetStyleValue(element, strokeName);
            // An absent stroke comes back from GetStyleValue as an empty string, and ParseColor
            // then keeps the null default, so shapes get no stroke unless one is set somewhere.
            if (strokeString.StartsWith("url"))
            {
                // A url() value becomes a shading pattern colour; null is the fallback, so a
                // failed lookup leaves no pen.
                pen = GetGradientColor(element, strokeName, bounds, null);
            }
            else
            {
                pen = ParseColor(strokeString, null);
            }

            String strokeWidthString = GetStyleValue(element, new XmlName("stroke-width"));
            double strokeWidth = 1.0f;
            if (strokeWidthString.Length > 0)
            {
				// Units such as "2mm" are converted to points. An unparsable width comes back from
				// ParseLength as 0, and that suppresses the pen below.
				strokeWidth = ParseLength(strokeWidthString, strokeWidth);
            }

            String linecapString = GetStyleValue(element, new XmlName("stroke-linecap"));
            // Flat is the default cap and stays in place unless the value is "round" or "square".
            PdfLineCap linecap = PdfLineCap.Flat;
            if (linecapString.Length > 0)
            {
                linecap = ParseLineCap(linecapString, linecap);
            }

            String linejoinString = GetStyleValue(element, new XmlName("stroke-linejoin"));
            PdfLineJoin linejoin = PdfLineJoin.Miter;
            if (linejoinString.Length > 0)
            {
                linejoin = ParseLineJoin(linejoinString, linejoin);
            }

            String offsetString = GetStyleValue(element, new XmlName("stroke-dashoffset"));
            double offset = 0.0f;
            if (offsetString.Length > 0)
            {
                // A failed parse leaves the offset at 0, because TryParse writes 0 on failure.
                double.TryParse(offsetString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
            }

            String dashPatternString = GetStyleValue(element, new XmlName("stroke-dasharray"));
            double[] dashPattern = null;
            if (dashPatternString.Length > 0)
            {
                List<double> pattern = new List<double>(8);
                // The dash list is split on commas only, each token is parsed on its own, and
                // tokens that do not parse are skipped. Example: "5,3" gives 5 and 3, while "5 3"
                // is a single token that fails to parse and gives an empty pattern.
                String[] arr = dashPatternString.Split(new char[] { ',' });
                double value = 0.0f;
                for (int i = 0; i < arr.Length; i++)
                {
                    if (double.TryParse(arr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        pattern.Add(value);
                    }
                }
                dashPattern = pattern.ToArray();
            }

            PdfColor color = PdfRgbColor.Black;
            String colorString = GetStyleValue(element, fillName);
            if (colorString.StartsWith("url"))
            {
                color = GetGradientColor(element, fillName, bounds, null);
            }
            else
            {
                // Unlike the stroke, the fill defaults to black, so an element with no fill
                // anywhere in its ancestry is filled black; "none" turns the fill into null.
                color = ParseColor(colorString, PdfRgbColor.Black);
            }

            String colorOpacityString = GetStyleValue(element, new XmlName("fill-opacity"));
            double colorOpacity = 1.0f;
            // Only the value 0 has an effect here, and it removes the fill. Any other opacity,
            // including an unparsable one reset to 1, leaves the colour fully opaque.
            if (colorOpacityString.Length > 0 && 
                !double.TryParse(colorOpacityString, NumberStyles.Float, CultureInfo.InvariantCulture, out colorOpacity))
            {
                colorOpacity = 1.0f;
            }
            if (colorOpacity == 0.0f)
            {
                color = null;
            }

            // Pattern colours need the pattern-specific brush and pen classes, while ordinary
            // colours use the plain ones. The pen additionally requires a nonzero width.
            fillBrush = color != null ? color.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(color) : new PdfPatternBrush(color as PdfPatternColor) : null;
            strokePen = (pen != null && strokeWidth != 0.0f) ? pen.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(pen, strokeWidth) : new PdfPatternPen(pen as PdfPatternColor, strokeWidth) : null;
            // Cap, join and dash settings are applied only when a pen exists, and dashPattern
            // stays null when stroke-dasharray is absent.
            if (strokePen != null)
            {
                strokePen.LineCap = linecap;
                strokePen.LineJoin = linejoin;
                strokePen.DashOffset = offset;
                strokePen.DashPattern = dashPattern;
            }


        }

        /// <summary>
        /// Maps an SVG stroke-linecap keyword to PdfLineCap. "butt" and any unknown keyword return
        /// the passed-in value unchanged, which GetPenAndBrush sets to Flat. Matching is
        /// case-sensitive and does no trimming.
        /// </summary>
        internal static PdfLineCap ParseLineCap(string value, PdfLineCap lineCap)
        {
            switch (value)
            {
                case "butt":
                    break;
                case "round":
                    lineCap = PdfLineCap.Round;
                    break;
                case "square":
                    lineCap = PdfLineCap.Square;
                    break;
            }
            return lineCap;
        }

        /// <summary>
        /// Maps an SVG stroke-linejoin keyword to PdfLineJoin. "miter" and any unknown keyword
        /// return the passed-in value, which GetPenAndBrush sets to Miter. Matching is
        /// case-sensitive.
        /// </summary>
        internal static PdfLineJoin ParseLineJoin(string value, PdfLineJoin lineJoin)
        {
            switch (value)
            {
                case "miter":
                    break;
                case "round":
                    lineJoin = PdfLineJoin.Round;
                    break;
                case "bevel":
                    lineJoin = PdfLineJoin.Bevel;
                    break;
            }
            return lineJoin;
        }

        /// <summary>
        /// A convenience overload that discards the percentage flag. The value handed on is 0, and
        /// an unparsable string yields 0.
        /// </summary>
        internal static double ParseLength(string value, double defaultValue)
        {
            bool temp = false;
            return ParseLength(value, 0.0f, out temp);
        }

        /// <summary>
        /// Converts a length string to points. A trailing % is removed and reported through
        /// isPercentage, leaving the bare number, so "50%" gives 50. Then one unit suffix is
        /// removed and scaled: cm by 72/2.54, mm by 72/25.4 and in by 72, while pt, px and em count
        /// as 1. Example: "2.5cm" gives 2.5 × 28.3465 ≈ 70.87. An unparsable number gives 0,
        /// because double.TryParse writes 0 into its out value on failure.
        /// </summary>
        internal static double ParseLength(string value, double result, out bool isPercentage)
        {
            isPercentage = false;
            double parsed = result;
            double scale = 1.0f;
            value = value.Trim();
            // The percent sign is checked before the units, so a plain "50%" reaches the number
            // parse with its sign already removed.
            if (value.EndsWith("%"))
            {
                isPercentage = true;
                value = value.Substring(0, value.Length - 1);
            }
            if (value.EndsWith("cm"))
            {
                scale = 28.346456692913385;
                value = value.Substring(0, value.Length - 2);
            }
            else if (value.EndsWith("mm"))
            {
                scale = 2.834645669291339;
                value = value.Substring(0, value.Length - 2);
            }
            else if (value.EndsWith("in"))
            {
                scale = 72;
                value = value.Substring(0, value.Length - 2);
            }
            else if (value.EndsWith("pt") || value.EndsWith("px") || value.EndsWith("em"))
            {
                value = value.Substring(0, value.Length - 2);
            }
            // Parsing uses the invariant culture, so the decimal separator is always "." whatever
            // the machine's locale.
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed);
            return parsed * scale;
        }

        internal static double ReadLengthAttribute(XmlNode element, XmlName attributeName, double defaultValue)
        {
            bool temp = false;
            return ReadLengthAttribute(element, attributeName, defaultValue, out temp);
        }

        /// <summary>
        /// defaultValue is returned only when the attribute is absent. A present attribute always
        /// goes through ParseLength, so an empty or unparsable value gives 0 rather than the
        /// default.
        /// </summary>
        internal static double ReadLengthAttribute(XmlNode element, XmlName attributeName, double defaultValue, out bool isPercentage)
        {
            isPercentage = false;
            double result = defaultValue;
            String valueString = null;
            if (element.Attributes.TryGetValue(attributeName, out valueString))
            {
                result = ParseLength(valueString, defaultValue, out isPercentage);
            }
            return result;
        }

        /// <summary>
        /// Returns defaultColor when the attribute is absent. A present value goes to ParseColor
        /// with that default, so "none" gives null and an unknown keyword gives the default.
        /// </summary>
        internal static PdfColor ReadColorAttribute(XmlNode element, XmlName attributeName, PdfColor defaultColor)
        {
            PdfColor result = defaultColor;
            String colorString = null;
            if (element.Attributes.TryGetValue(attributeName, out colorString))
            {
                result = ParseColor(colorString, result);
            }
            return result;
        }

        /// <summary>
        /// Parses an SVG colour value into an RGB colour after trimming. "none" returns null, and
        /// an empty or unrecognised value returns the fallback. The recognised forms are #rgb,
        /// #rrggbb, rgb(r,g,b) with integer parts, and lower-case colour keywords matched
        /// case-sensitively.
        /// </summary>
        internal static PdfColor ParseColor(string styleStr, PdfColor result)
        {
            PdfColor clr = result;

            styleStr = styleStr.Trim();
            if (styleStr == "none") // set color to none if style is set to none
            {
                clr = null;
            }
            else if (styleStr != "")
            {
                if (styleStr.StartsWith("#"))
                {
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    // A seven-character value uses two hex digits per channel, and any other
                    // length uses one. Example: "#1a2b3c" gives 26, 43, 60, while "#1a2" gives 1,
                    // 10, 2 before expansion.
                    int size = styleStr.Length == 7 ? 2 : 1;
                    int.TryParse(styleStr.Substring(1, size), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                    int.TryParse(styleStr.Substring(1 + size, size), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                    int.TryParse(styleStr.Substring(1 + 2 * size, size), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);

				    // in case of short hex value, repeat each digit
				    if (size == 1)
				    {
					    // Expanding a single digit d to d × 16 + d doubles it: 1 becomes 17, a
					    // (10) becomes 170 and 2 becomes 34, so "#1a2" equals "#11aa22".
					    r = r * 16 + r;
					    g = g * 16 + g;
					    b = b * 16 + b;
				    }

                    // A channel that fails to parse stays 0, because int.TryParse writes 0 on
                    // failure.
                    clr = new PdfRgbColor((byte)r, (byte)g, (byte)b);
                }
                else if (styleStr.StartsWith("rgb"))
                {
                    // The "rgb" prefix and all parentheses are dropped, and the rest is split on
                    // commas. "rgb(10, 20, 30)" yields "10", " 20" and " 30", which int.TryParse
                    // accepts because NumberStyles.Integer allows surrounding whitespace.
                    styleStr = styleStr.Substring(3);
                    styleStr = styleStr.Replace("(", "");
                    styleStr = styleStr.Replace(")", "");
                    String[] rgb = styleStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Any other number of parts keeps the fallback. Percentage parts such as "50%"
                    // fail to parse and become 0.
                    if (rgb.Length == 3)
                    {
                        int r = 0;
                        int g = 0;
                        int b = 0;
                        int.TryParse(rgb[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
                        int.TryParse(rgb[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
                        int.TryParse(rgb[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b);

                        clr = new PdfRgbColor((byte)r, (byte)g, (byte)b);
                    }
                }
                else if (styleStr == "aliceblue") clr = new PdfRgbColor(240, 248, 255);
                else if (styleStr == "antiquewhite") clr = new PdfRgbColor(250, 235, 215);
                else if (styleStr == "aqua") clr = new PdfRgbColor(0, 255, 255);
                else if (styleStr == "aquamarine") clr = new PdfRgbColor(127, 255, 212);
                else if (styleStr == "azure") clr = new PdfRgbColor(240, 255, 255);
                else if (styleStr == "beige") clr = new PdfRgbColor(245, 245, 220);
                else if (styleStr == "bisque") clr = new PdfRgbColor(255, 228, 196);
                else if (styleStr == "black") clr = new PdfRgbColor(0, 0, 0);
                else if (styleStr == "blanchedalmond") clr = new PdfRgbColor(255, 235, 205);
                else if (styleStr == "blue") clr = new PdfRgbColor(0, 0, 255);
                else if (styleStr == "blueviolet") clr = new PdfRgbColor(138, 43, 226);
                else if (styleStr == "brown") clr = new PdfRgbColor(165, 42, 42);
                else if (styleStr == "burlywood") clr = new PdfRgbColor(222, 184, 135);
                else if (styleStr == "cadetblue") clr = new PdfRgbColor(95, 158, 160);
                else if (styleStr == "chartreuse") clr = new PdfRgbColor(127, 255, 0);
                else if (styleStr == "chocolate") clr = new PdfRgbColor(210, 105, 30);
                else if (styleStr == "coral") clr = new PdfRgbColor(255, 127, 80);
                else if (styleStr == "cornflowerblue") clr = new PdfRgbColor(100, 149, 237);
                else if (styleStr == "cornsilk") clr = new PdfRgbColor(255, 248, 220);
                else if (styleStr == "crimson") clr = new PdfRgbColor(220, 20, 60);
                else if (styleStr == "cyan") clr = new PdfRgbColor(0, 255, 255);
                else if (styleStr == "darkblue") clr = new PdfRgbColor(0, 0, 139);
                else if (styleStr == "darkcyan") clr = new PdfRgbColor(0, 139, 139);
                else if (styleStr == "darkgoldenrod") clr = new PdfRgbColor(184, 134, 11);
                else if (styleStr == "darkgray") clr = new PdfRgbColor(169, 169, 169);
                else if (styleStr == "darkgreen") clr = new PdfRgbColor(0, 100, 0);
                else if (styleStr == "darkgrey") clr = new PdfRgbColor(169, 169, 169);
                else if (styleStr == "darkkhaki") clr = new PdfRgbColor(189, 183, 107);
                else if (styleStr == "darkmagenta") clr = new PdfRgbColor(139, 0, 139);
                else if (styleStr == "darkolivegreen") clr = new PdfRgbColor(85, 107, 47);
                else if (styleStr == "darkorange") clr = new PdfRgbColor(255, 140, 0);
                else if (styleStr == "darkorchid") clr = new PdfRgbColor(153, 50, 204);
                else if (styleStr == "darkred") clr = new PdfRgbColor(139, 0, 0);
                else if (styleStr == "darksalmon") clr = new PdfRgbColor(233, 150, 122);
                else if (styleStr == "darkseagreen") clr = new PdfRgbColor(143, 188, 143);
                else if (styleStr == "darkslateblue") clr = new PdfRgbColor(72, 61, 139);
                else if (styleStr == "darkslategray") clr = new PdfRgbColor(47, 79, 79);
                else if (styleStr == "darkslategrey") clr = new PdfRgbColor(47, 79, 79);
                else if (styleStr == "darkturquoise") clr = new PdfRgbColor(0, 206, 209);
                else if (styleStr == "darkviolet") clr = new PdfRgbColor(148, 0, 211);
                else if (styleStr == "deeppink") clr = new PdfRgbColor(255, 20, 147);
                else if (styleStr == "deepskyblue") clr = new PdfRgbColor(0, 191, 255);
                else if (styleStr == "dimgray") clr = new PdfRgbColor(105, 105, 105);
                else if (styleStr == "dimgrey") clr = new PdfRgbColor(105, 105, 105);
                else if (styleStr == "dodgerblue") clr = new PdfRgbColor(30, 144, 255);
                else if (styleStr == "firebrick") clr = new PdfRgbColor(178, 34, 34);
                else if (styleStr == "floralwhite") clr = new PdfRgbColor(255, 250, 240);
                else if (styleStr == "forestgreen") clr = new PdfRgbColor(34, 139, 34);
                else if (styleStr == "fuchsia") clr = new PdfRgbColor(255, 0, 255);
                else if (styleStr == "gainsboro") clr = new PdfRgbColor(220, 220, 220);
                else if (styleStr == "ghostwhite") clr = new PdfRgbColor(248, 248, 255);
                else if (styleStr == "gold") clr = new PdfRgbColor(255, 215, 0);
                else if (styleStr == "goldenrod") clr = new PdfRgbColor(218, 165, 32);
                else if (styleStr == "gray") clr = new PdfRgbColor(128, 128, 128);
                else if (styleStr == "green") clr = new PdfRgbColor(0, 128, 0);
                else if (styleStr == "greenyellow") clr = new PdfRgbColor(173, 255, 47);
                else if (styleStr == "grey") clr = new PdfRgbColor(128, 128, 128);
                else if (styleStr == "honeydew") clr = new PdfRgbColor(240, 255, 240);
                else if (styleStr == "hotpink") clr = new PdfRgbColor(255, 105, 180);
                else if (styleStr == "indianred") clr = new PdfRgbColor(205, 92, 92);
                else if (styleStr == "indigo") clr = new PdfRgbColor(75, 0, 130);
                else if (styleStr == "ivory") clr = new PdfRgbColor(255, 255, 240);
                else if (styleStr == "khaki") clr = new PdfRgbColor(240, 230, 140);
                else if (styleStr == "lavender") clr = new PdfRgbColor(230, 230, 250);
                else if (styleStr == "lavenderblush") clr = new PdfRgbColor(255, 240, 245);
                else if (styleStr == "lawngreen") clr = new PdfRgbColor(124, 252, 0);
                else if (styleStr == "lemonchiffon") clr = new PdfRgbColor(255, 250, 205);
                else if (styleStr == "lightblue") clr = new PdfRgbColor(173, 216, 230);
                else if (styleStr == "lightcoral") clr = new PdfRgbColor(240, 128, 128);
                else if (styleStr == "lightcyan") clr = new PdfRgbColor(224, 255, 255);
                else if (styleStr == "lightgoldenrodyellow") clr = new PdfRgbColor(250, 250, 210);
                else if (styleStr == "lightgray") clr = new PdfRgbColor(211, 211, 211);
                else if (styleStr == "lightgreen") clr = new PdfRgbColor(144, 238, 144);
                else if (styleStr == "lightgrey") clr = new PdfRgbColor(211, 211, 211);
                else if (styleStr == "lightpink") clr = new PdfRgbColor(255, 182, 193);
                else if (styleStr == "lightsalmon") clr = new PdfRgbColor(255, 160, 122);
                else if (styleStr == "lightseagreen") clr = new PdfRgbColor(32, 178, 170);
                else if (styleStr == "lightskyblue") clr = new PdfRgbColor(135, 206, 250);
                else if (styleStr == "lightslategray") clr = new PdfRgbColor(119, 136, 153);
                else if (styleStr == "lightslategrey") clr = new PdfRgbColor(119, 136, 153);
                else if (styleStr == "lightsteelblue") clr = new PdfRgbColor(176, 196, 222);
                else if (styleStr == "lightyellow") clr = new PdfRgbColor(255, 255, 224);
                else if (styleStr == "lime") clr = new PdfRgbColor(0, 255, 0);
                else if (styleStr == "limegreen") clr = new PdfRgbColor(50, 205, 50);
                else if (styleStr == "linen") clr = new PdfRgbColor(250, 240, 230);
                else if (styleStr == "magenta") clr = new PdfRgbColor(255, 0, 255);
                else if (styleStr == "maroon") clr = new PdfRgbColor(128, 0, 0);
                else if (styleStr == "mediumaquamarine") clr = new PdfRgbColor(102, 205, 170);
                else if (styleStr == "mediumblue") clr = new PdfRgbColor(0, 0, 205);
                else if (styleStr == "mediumorchid") clr = new PdfRgbColor(186, 85, 211);
                else if (styleStr == "mediumpurple") clr = new PdfRgbColor(147, 112, 219);
                else if (styleStr == "mediumseagreen") clr = new PdfRgbColor(60, 179, 113);
                else if (styleStr == "mediumslateblue") clr = new PdfRgbColor(123, 104, 238);
                else if (styleStr == "mediumspringgreen") clr = new PdfRgbColor(0, 250, 154);
                else if (styleStr == "mediumturquoise") clr = new PdfRgbColor(72, 209, 204);
                else if (styleStr == "mediumvioletred") clr = new PdfRgbColor(199, 21, 133);
                else if (styleStr == "midnightblue") clr = new PdfRgbColor(25, 25, 112);
                else if (styleStr == "mintcream") clr = new PdfRgbColor(245, 255, 250);
                else if (styleStr == "mistyrose") clr = new PdfRgbColor(255, 228, 225);
                else if (styleStr == "moccasin") clr = new PdfRgbColor(255, 228, 181);
                else if (styleStr == "navajowhite") clr = new PdfRgbColor(255, 222, 173);
                else if (styleStr == "navy") clr = new PdfRgbColor(0, 0, 128);
                else if (styleStr == "oldlace") clr = new PdfRgbColor(253, 245, 230);
                else if (styleStr == "olive") clr = new PdfRgbColor(128, 128, 0);
                else if (styleStr == "olivedrab") clr = new PdfRgbColor(107, 142, 35);
                else if (styleStr == "orange") clr = new PdfRgbColor(255, 165, 0);
                else if (styleStr == "orangered") clr = new PdfRgbColor(255, 69, 0);
                else if (styleStr == "orchid") clr = new PdfRgbColor(218, 112, 214);
                else if (styleStr == "palegoldenrod") clr = new PdfRgbColor(238, 232, 170);
                else if (styleStr == "palegreen") clr = new PdfRgbColor(152, 251, 152);
                else if (styleStr == "paleturquoise") clr = new PdfRgbColor(175, 238, 238);
                else if (styleStr == "palevioletred") clr = new PdfRgbColor(219, 112, 147);
                else if (styleStr == "papayawhip") clr = new PdfRgbColor(255, 239, 213);
                else if (styleStr == "peachpuff") clr = new PdfRgbColor(255, 218, 185);
                else if (styleStr == "peru") clr = new PdfRgbColor(205, 133, 63);
                else if (styleStr == "pink") clr = new PdfRgbColor(255, 192, 203);
                else if (styleStr == "plum") clr = new PdfRgbColor(221, 160, 221);
                else if (styleStr == "powderblue") clr = new PdfRgbColor(176, 224, 230);
                else if (styleStr == "purple") clr = new PdfRgbColor(128, 0, 128);
                else if (styleStr == "red") clr = new PdfRgbColor(255, 0, 0);
                else if (styleStr == "rosybrown") clr = new PdfRgbColor(188, 143, 143);
                else if (styleStr == "royalblue") clr = new PdfRgbColor(65, 105, 225);
                else if (styleStr == "saddlebrown") clr = new PdfRgbColor(139, 69, 19);
                else if (styleStr == "salmon") clr = new PdfRgbColor(250, 128, 114);
                else if (styleStr == "sandybrown") clr = new PdfRgbColor(244, 164, 96);
                else if (styleStr == "seagreen") clr = new PdfRgbColor(46, 139, 87);
                else if (styleStr == "seashell") clr = new PdfRgbColor(255, 245, 238);
                else if (styleStr == "sienna") clr = new PdfRgbColor(160, 82, 45);
                else if (styleStr == "silver") clr = new PdfRgbColor(192, 192, 192);
                else if (styleStr == "skyblue") clr = new PdfRgbColor(135, 206, 235);
                else if (styleStr == "slateblue") clr = new PdfRgbColor(106, 90, 205);
                else if (styleStr == "slategray") clr = new PdfRgbColor(112, 128, 144);
                else if (styleStr == "slategrey") clr = new PdfRgbColor(112, 128, 144);
                else if (styleStr == "snow") clr = new PdfRgbColor(255, 250, 250);
                else if (styleStr == "springgreen") clr = new PdfRgbColor(0, 255, 127);
                else if (styleStr == "steelblue") clr = new PdfRgbColor(70, 130, 180);
                else if (styleStr == "tan") clr = new PdfRgbColor(210, 180, 140);
                else if (styleStr == "teal") clr = new PdfRgbColor(0, 128, 128);
                else if (styleStr == "thistle") clr = new PdfRgbColor(216, 191, 216);
                else if (styleStr == "tomato") clr = new PdfRgbColor(255, 99, 71);
                else if (styleStr == "turquoise") clr = new PdfRgbColor(64, 224, 208);
                else if (styleStr == "violet") clr = new PdfRgbColor(238, 130, 238);
                else if (styleStr == "wheat") clr = new PdfRgbColor(245, 222, 179);
                else if (styleStr == "white") clr = new PdfRgbColor(255, 255, 255);
                else if (styleStr == "whitesmoke") clr = new PdfRgbColor(245, 245, 245);
                else if (styleStr == "yellow") clr = new PdfRgbColor(255, 255, 0);
                else if (styleStr == "yellowgreen") clr = new PdfRgbColor(154, 205, 50);
            }

            return clr;

        }

        /// <summary>
        /// Splits an inline style string into trimmed name/value pairs, so "fill:red; stroke :
        /// blue;" gives fill → red and stroke → blue. Empty declarations, such as the one after a
        /// trailing semicolon, are skipped. A repeated name keeps its last value.
        /// </summary>
        internal static Dictionary<string, string> ParseStyle(string style)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
			String[] declarations = style.Split(new char[] { ';' });
            String name = "";
            for (int i = 0; i < declarations.Length; i++)
            {
                String[] parts = declarations[i].Split(new char[] { ':' });
                name = parts[0].Trim();
                if (name != "")
                {
                    properties[name] = parts[1].Trim();
                }
            }


            return properties;
        }

        #region position

		/// <summary>
		/// Builds a matrix from an SVG transform list such as "translate(10,20) rotate(45)". The
		/// list is split on parentheses into alternating names and argument strings. Each
		/// recognised operation is applied to one accumulated matrix in list order, and unknown
		/// names such as skewX are skipped. When the attribute is absent the method returns null
		/// rather than a fresh matrix, so callers must handle null.
		/// </summary>
		internal static PdfMatrix ParseTransform(XmlNode element, XmlName attributeName)
		{
			PdfMatrix result = null;

			String transformList = null;
			if (element.Attributes.TryGetValue(attributeName, out transformList))
			{
				result = new PdfMatrix();
				String[] parts = transformList.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				// Stepping by two pairs each name with the argument string that follows it, and a
				// trailing name without arguments is never read. Example: "translate(10,20)
				// scale(2)" splits into "translate", "10,20", " scale" and "2".
				for (int i = 0; i < parts.Length - 1; i += 2)
				{
					String token = parts[i].Trim();

					if (token == "translate")
					{
						// Arguments may be separated by spaces, commas or both. A missing ty stays
						// 0, so translate(5) moves along x only.
						String[] arr = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double tx = 0;
						double.TryParse(arr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tx);
						double ty = 0;
						if (arr.Length > 1)
						{
							double.TryParse(arr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out ty);
						}

						result.Translate(tx, ty);
					}
					else if (token == "rotate")
					{
						double angle = 0;
						String[] rotateArgs = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						if (rotateArgs.Length > 0)
						{
							double.TryParse(rotateArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out angle);
						}
						// With a centre given, the rotation is wrapped in a translation to the
						// centre and back, as in SVG's rotate(a, cx, cy). With one or two
						// arguments, only the angle is used.
						if (rotateArgs.Length > 2)
						{
							double rcx = 0;
							double.TryParse(rotateArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out rcx);
							double rcy = 0;
							double.TryParse(rotateArgs[2], NumberStyles.Float, CultureInfo.InvariantCulture, out rcy);
							result.Translate(rcx, rcy);
							result.Rotate(angle);
							result.Translate(-rcx, -rcy);
						}
						else
						{
							result.Rotate(angle);
						}
					}
					else if (token == "scale")
					{
						String[] arr = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double sx = 0;
						double.TryParse(arr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out sx);
						// A single argument scales both axes equally, so scale(2) acts as scale(2,
						// 2).
						double sy = sx;
						if (arr.Length > 1)
						{
							double.TryParse(arr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sy);
						}

						result.Scale(sx, sy);
					}
					else if (token == "matrix")
					{
						// The six numbers are taken in the order of SVG's matrix(a b c d e f),
						// handed to the PdfMatrix constructor in that same order, and then
						// multiplied into the accumulated matrix.
						String[] arr = parts[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
						double m11 = 0;
						double.TryParse(arr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m11);
						double m21 = 0;
						double.TryParse(arr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m21);
						double m12 = 0;
						double.TryParse(arr[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m12);
						double m22 = 0;
						double.TryParse(arr[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m22);
						double mdx = 0;
						double.TryParse(arr[4], NumberStyles.Float, CultureInfo.InvariantCulture, out mdx);
						double mdy = 0;
						double.TryParse(arr[5], NumberStyles.Float, CultureInfo.InvariantCulture, out mdy);

						result.Multiply(new PdfMatrix(m11, m21, m12, m22, mdx, mdy));
					}
				}


			}

			return result;
		}

        #endregion

        #region Objects

        /// <summary>
        /// Finds the effective value of one style property for an element by walking from the
        /// element up through its ancestors. At each node the sources are consulted in this order:
        /// the presentation attribute, the node's parsed inline Style, the CSS rule for ".class",
        /// then the CSS rule for the element name. The walk stops at the first node that supplies
        /// the property. Returns "" when no node supplies it.
        /// </summary>
        internal static String GetStyleValue(XmlNode element, XmlName styleName)
        {
            String result = "";
            Dictionary<String, String> styleStack = new Dictionary<String, String>();
            XmlName classNode = new XmlName("class");
            for (XmlNode node1 = element; node1 != null; node1 = node1.ParentNode)
            {
                String attributeValue;
                if (node1.Attributes.TryGetValue(styleName, out attributeValue))
                {
                    // The attribute is stored with the indexer, and the later sources only fill
                    // keys that are still missing. On one node, the presentation attribute
                    // therefore wins over inline style and CSS, and inline style wins over the
                    // class and element rules.
                    styleStack[styleName.Value] = attributeValue;
                }

                Dictionary<String, String> inlineStyle = node1.Style;
                if (inlineStyle != null)
                {
                    foreach (KeyValuePair<String, String> kvp in inlineStyle)
                    {
                        if (!styleStack.ContainsKey(kvp.Key))
                        {
                            styleStack[kvp.Key] = kvp.Value;
                        }
                    }
                }

                // Only two kinds of key are looked up in Document.Css: "." followed by the class
                // attribute, and the element name.
                if (node1.Document.Css != null)
                {
                    String className = null;
                    // The class attribute is used whole as one key, so class="a b" looks up ".a b"
                    // rather than two separate classes.
                    if (node1.Attributes.TryGetValue(classNode, out className))
                    {
                        if (node1.Document.Css.ContainsKey(@"." + className))
                        {
                            Dictionary<string, string> classStyle = node1.Document.Css[@"." + className];
                            foreach (KeyValuePair<String, String> kvp in classStyle)
                            {
                                if (!styleStack.ContainsKey(kvp.Key))
                                {
                                    styleStack[kvp.Key] = kvp.Value;
                                }
                            }
                        }
                    }

                    if (node1.Document.Css.ContainsKey(node1.Name.Value))
                    {
                        Dictionary<string, string> nodeStyle = node1.Document.Css[node1.Name.Value];
                        {
                            foreach (KeyValuePair<String, String> kvp in nodeStyle)
                            {
                                if (!styleStack.ContainsKey(kvp.Key))
                                {
                                    styleStack[kvp.Key] = kvp.Value;
                                }
                            }
                        }
                    }
                }

                // When the property is still missing, TryGetValue sets result to null and the walk
                // moves on to the parent; the null left after the last node is replaced by ""
                // below.
                if (styleStack.TryGetValue(styleName.Value, out result)) break;

            }
            if (result == null) result = "";
            return result;
        }

        /// <summary>
        /// Converts an SVG elliptical arc from endpoint form into centre form, with largeArc and
        /// sweep as the SVG flags that select one of four candidate arcs. Returns six values: the
        /// radii rx and ry, enlarged if they were too small to join the points; the centre cx and
        /// cy; and the start angle and angular extent, both in degrees. A negative extent runs in
        /// the opposite direction.
        /// </summary>
        internal static double[] ArcToCenter(PdfPoint startPoint, PdfPoint endPoint, double rx, double ry, double angle, bool largeArc, bool sweep)
        {
            double[] result = new double[6];

            double x1 = startPoint.X;
            double y1 = startPoint.Y;
            double x2 = endPoint.X;
            double y2 = endPoint.Y;
            // Half the vector from end to start, rotated by -angle into the ellipse's own axes,
            // gives x1p and y1p; the centre is then solved in that rotated frame.
            double dx2 = (x1 - x2) / 2.0;
            double dy2 = (y1 - y2) / 2.0;
            double phiAng = (angle * Math.PI) / 180.0;
            double cosPhi = Math.Cos(phiAng);
            double sinPhi = Math.Sin(phiAng);
            double x1p = cosPhi * dx2 + sinPhi * dy2;
            double y1p = -sinPhi * dx2 + cosPhi * dy2;

            rx = Math.Abs(rx);
            ry = Math.Abs(ry);

            double rx2 = rx * rx;
            double ry2 = ry * ry;
            double x1p2 = x1p * x1p;
            double y1p2 = y1p * y1p;

            // A value above 1 means no ellipse with these radii passes through both points, so
            // both radii are scaled up by its square root until one just fits. Example: start
            // (0,0), end (10,0), rx = ry = 2 and angle 0 give x1p = -5, y1p = 0 and a check value
            // of 25/4 = 6.25, so both radii become 2 × 2.5 = 5.
            double radiisCheck = x1p2 / rx2 + y1p2 / ry2;
            if (radiisCheck > 1)
            {
                rx = System.Math.Sqrt(radiisCheck) * rx;
                ry = System.Math.Sqrt(radiisCheck) * ry;
                rx2 = rx * rx;
                ry2 = ry * ry;
            }

            // The two flags choose between the two possible centres; equal flags take the negative
            // root.
            double sign = (largeArc == sweep) ? -1 : 1;
            double sq = (rx2 * ry2 - rx2 * y1p2 - ry2 * x1p2) / (rx2 * y1p2 + ry2 * x1p2);
            // After enlarging, the numerator should be 0, but rounding can make it slightly
            // negative, and clamping avoids the square root of a negative number. In the example
            // it is exactly 0, so the centre lands on the midpoint (5, 0).
            sq = (sq < 0) ? 0 : sq;
            double coef = (sign * System.Math.Sqrt(sq));
            double cxp = coef * ((rx * y1p) / ry);
            double cyp = coef * -((ry * x1p) / rx);
            double sx2 = (x1 + x2) / 2.0;
            double sy2 = (y1 + y2) / 2.0;
            // The centre found in the rotated frame is rotated back by angle and moved to the
            // midpoint of the two endpoints.
            double cx = sx2 + (cosPhi * cxp - sinPhi * cyp);
            double cy = sy2 + (sinPhi * cxp + cosPhi * cyp);
            // u and v are the vectors from the centre to the start and end points, scaled by the
            // radii. The start angle is the angle of u from the x axis, and the extent is the
            // angle from u to v, signed by their cross product.
            double ux = (x1p - cxp) / rx;
            double uy = (y1p - cyp) / ry;
            double vx = (-x1p - cxp) / rx;
            double vy = (-y1p - cyp) / ry;
            double p, n;

            //// ANGLE

            // Compute the angle start
			n = System.Math.Sqrt(ux * ux + uy * uy);
            p = ux;
            sign = (uy < 0) ? -1.0 : 1.0;
            // In the example u = (-1, 0), so acos(-1) gives a start angle of 180.
            double angleStart = sign * System.Math.Acos(p / n);
            angleStart = angleStart * (180.0 / System.Math.PI);

            // Compute the angle extent
            n = System.Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
            p = ux * vx + uy * vy;
            sign = (ux * vy - uy * vx < 0) ? -1.0 : 1.0;
            // In the example v = (1, 0), so the dot product is -1 and the extent is 180 before the
            // sweep adjustment.
            double angleExtent = sign * System.Math.Acos(p / n);
            angleExtent = angleExtent * (180.0 / System.Math.PI);

            // The sweep flag fixes the direction: without it the extent is made negative, and with
            // it positive. The example keeps 180 when sweep is true and becomes -180 when it is
            // false.
            if (!sweep && angleExtent > 0)
            {
                angleExtent -= 360.0;
            }
            else if (sweep && angleExtent < 0)
            {
                angleExtent += 360.0;
            }

            // The C# % operator keeps the sign of its left operand, so a start angle of -90 stays
            // -90 rather than becoming 270.
            angleExtent %= 360;
            angleStart %= 360;

			// The layout is positional: index 0 is rx, 1 is ry, 2 and 3 are the centre, 4 is the
			// start angle and 5 is the extent.
			result[0] = rx;
			result[1] = ry;
			result[2] = cx;
			result[3] = cy;
			result[4] = angleStart;
			result[5] = angleExtent;


            return result;

        }
        #endregion
    }

}
