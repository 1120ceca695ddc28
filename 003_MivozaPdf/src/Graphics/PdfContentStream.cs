using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a content stream in a PDF document.
    /// </summary>
    public class PdfContentStream
    {
        /// <summary>
        /// Every write looks up ContentStream.InternalStream on this container at call time, so
        /// output always goes to the container's current stream.
        /// </summary>
        private PdfGraphics activeContainer;

        #region PdfContentStream()

        public PdfContentStream(PdfGraphics graphics)
        {
            // A container is required, since every method writes through it.
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            this.activeContainer = graphics;
        }

        #endregion PdfContentStream()

        #region Methods

        #region Public

        /// <summary>
        /// Writes a byte to the content stream.
        /// </summary>
        /// <param name="b">byte to write.</param>
        public void WriteByte(Byte b)
        {
            // Raw bytes are written with no separator. The caller must supply any whitespace
            // needed between tokens.
            this.activeContainer.ContentStream.InternalStream.WriteByte(b);
        }

        /// <summary>
        /// Writes an array of bytes to the content stream.
        /// </summary>
        /// <param name="buffer">byte buffer.</param>
        public void WriteBytes(Byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            this.WriteBytes(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Adds operator to content stream.
        /// </summary>
        /// <param name="op"></param>
        public void AddOperator(PdfContentStreamOperator op)
        {
            // The operator serializes itself, including its own operands and spacing, directly
            // into the stream.
            op.SerializeOperator(this.activeContainer.ContentStream.InternalStream);
        }

        /// <summary>
        /// Clear container.
        /// </summary>
        public void Clear()
        {
            // Delegates to the container, so whatever it clears is gone for all later writes
            // through this object.
            this.activeContainer.Clear();
        }

        public void ResetPdfCoordinateSystem()
        {
            // Saves the host's transform matrix. It is meant to be paired with
            // RestoreVisualCoordinateSystem.
            this.activeContainer.Host.SaveTransformMatrix();
        }

        public void RestoreVisualCoordinateSystem()
        {
            // Restores the matrix saved by ResetPdfCoordinateSystem.
            this.activeContainer.Host.RestoreTransformMatrix();
        }

        /// <summary>
        /// Writes the sequence of bytes to the content stream.
        /// </summary>
        /// <param name="buffer">buffer of bytes.</param>
        /// <param name="offset">offset in buffer.</param>
        /// <param name="count">number of bytes to write.</param>
        public void WriteBytes(Byte[] buffer, Int32 offset, Int32 count)
        {
            // No separator is added here either. The bytes land between operators exactly as
            // given.
            this.activeContainer.ContentStream.InternalStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Close, fill and then stroke the path, using the nonzero winding number rule or the even-odd rule
        /// to determine the region to fill.
        /// </summary>
        public void CloseFillNonZeroStroke(PdfFillMode fillMode)
        {
            // Any fill mode other than NonZeroWinding selects the even-odd form "b*".
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, fillMode == PdfFillMode.NonZeroWinding ? "b " : "b* ");
        }

        /// <summary>
        /// Fill and then stroke the path, using the nonzero winding number rule or the even-odd rule
        /// to determine the region to fill.
        /// </summary>
        public void FillNonZeroStroke(PdfFillMode fillMode)
        {
            // Any mode other than NonZeroWinding writes the even-odd form "B*".
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, fillMode == PdfFillMode.NonZeroWinding ? "B " : "B* ");
        }

        /// <summary>
        /// Begin a marked-content sequence with property list.
        /// </summary>
        /// <param name="tag">tag of marked-content sequence.</param>
        /// <param name="properties">propery list; dictionary or name object.</param>
        public void BeginMarkedContentWithPropertyList(PdfCosName tag, PdfCosObject properties)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // Only a name or a dictionary is accepted as a property list. Any other COS type is
            // refused before a single byte is written, so a failed call leaves the stream
            // unchanged.
            if (properties.Type != PdfCosObjectType.Name && properties.Type != PdfCosObjectType.Dictionary)
            {
                throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
            }

            // A fresh writer with a new context is built on each call, so nothing carries over
            // between operators. Tag and properties are written in that order because the operands
            // must come before the BDC operator.
            PdfCosWriter writer = new PdfCosWriter(0, this.activeContainer.ContentStream.InternalStream, new PdfCosWriterContext(), false);
            tag.Serialize(writer, 0L);
            properties.Serialize(writer, 0L);

            // The leading space keeps the operator from running into the last token written by the
            // serializer. The trailing space separates it from whatever is written next.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, " BDC ");
        }

        /// <summary>
        /// Begin a inline image definition.
        /// </summary>
        public void BeginInlineImage()
        {
            // An inline image is written as BI, then its key-value pairs, then ID, the data, and
            // EI.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "BI ");
        }

        /// <summary>
        /// Begin a marked-content sequence.
        /// </summary>
        /// <param name="tag">tag of marked-content sequence.</param>
        public void BeginMarkedContent(PdfCosName tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            String rawName = tag.Value;
            // The tag's value is re-encoded as a raw PDF name before use, so that characters not
            // allowed in a name token are escaped. The result is emitted directly in front of the
            // operator.
            rawName = NameEncoder.EncodeRawName(rawName, true);

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rawName + " BMC ");
        }

        /// <summary>
        /// Begin a text object.
        /// </summary>
        public void BeginText()
        {
            // BT must be closed by ET. Text operators are valid only between them.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "BT ");
        }

        /// <summary>
        /// Begin a compatibility section.
        /// </summary>
        public void BeginCompatibilitySection()
        {
            // BX must be matched by EX.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "BX ");
        }

        /// <summary>
        /// Append curved segment to path.
        /// </summary>
        /// <param name="x1">1st x ordinate of point on curve.</param>
        /// <param name="y1">1st y ordinate of point on curve.</param>
        /// <param name="x2">2nd x ordinate of point on curve.</param>
        /// <param name="y2">2nd y ordinate of point on curve.</param>
        /// <param name="x3">3rd x ordinate of point on curve.</param>
        /// <param name="y3">3rd y ordinate of point on curve.</param>
        public void CCurveTo(Double x1, Double y1, Double x2, Double y2, Double x3, Double y3)
        {
            // All six operands go before "c": two control points, then the end point.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x1, y1, x2, y2, x3, y3 });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "c ");
        }

        /// <summary>
        /// Concatenate matrix to current transformation matrix.
        /// </summary>
        /// <param name="a">11th element of the matrix.</param>
        /// <param name="b">12th element of the matrix.</param>
        /// <param name="c">21th element of the matrix.</param>
        /// <param name="d">22th element of the matrix.</param>
        /// <param name="e">31th element of the matrix.</param>
        /// <param name="f">32th element of the matrix.</param>
        public void ConcatenateMatrix(Double a, Double b, Double c, Double d, Double e, Double f)
        {
            // cm multiplies onto the current matrix rather than replacing it. For example, 1 0 0 1
            // 10 20 shifts all later drawing by 10 in x and 20 in y.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { a, b, c, d, e, f });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "cm ");
        }

        /// <summary>
        /// Set the nonstroking color space.
        /// </summary>
        /// <param name="colorSpace">colorSpace to set.</param>
        public void SetFillColorSpace(PdfColorSpace colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace");
            }

            // The colour space is added to the host's resources, and only its resource name is
            // emitted before "cs".
            String rName = this.activeContainer.Host.AddColorSpace(colorSpace);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " cs ");
        }

        /// <summary>
        /// Set the stroking color space.
        /// </summary>
        /// <param name="colorSpace">colorSpace to set.</param>
        public void SetStrokeColorSpace(PdfColorSpace colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace");
            }

            // As with the fill colour space, the stream refers to the resource name returned by
            // the host.
            String rName = this.activeContainer.Host.AddColorSpace(colorSpace);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " CS ");
        }

        /// <summary>
        /// Set the line dash pattern.
        /// </summary>
        /// <param name="dashPhase">distance into the dash pattern at which to start the dash.</param>
        /// <param name="dashPattern">The dash array's lengths are measured with respect to the transformed user coordinate system in effect when the pattern(line) is used, not when the pattern(line) is defined. 
        /// If the dash array has an odd number of elements, the array is concatenated with a copy of it to form an array with an even number of elements.</param>
        public void SetLineDashPattern(double dashPhase, double[] dashPattern)
        {
            // Brackets are always written, so a null or empty pattern yields "[]". With a phase of
            // 0 that gives a solid line. For example, { 3, 2 } with phase 0 writes "[3 2]0 d", or
            // whatever separators WriteReals puts between the numbers.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "[");
            if (dashPattern != null && dashPattern.Length > 0)
            {
                StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, dashPattern);
            }
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "]");
            // The phase follows the closing bracket because it is the second operand of d.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { dashPhase });

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "d ");
        }
        
        /// <summary>
        /// Show raster image.
        /// </summary>
        /// <param name="image">object to show.</param>
        public void ShowImage(PdfImage image)
        {
            // The image's dictionary is registered as an XObject resource, and Do paints it by
            // that name.
            String rName = this.activeContainer.Host.AddXObject(image.CosDictionary);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " Do ");
        }

        /// <summary>
        /// Show form xobject.
        /// </summary>
        /// <param name="xObject">object to show.</param>
        public void ShowFormXObject(PdfFormXObject xObject)
        {
            // Forms and images share the same XObject registration and the same Do operator.
            String rName = this.activeContainer.Host.AddXObject(xObject.CosDictionary);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " Do ");
        }

        /// <summary>
        /// Define a marked-content point with property list.
        /// </summary>
        /// <param name="tag">tag of marked-content point.</param>
        /// <param name="properties">propery list; dictionary or name object.</param>
        public void DefineMarkedContentPointWithPropertyList(PdfCosName tag, PdfCosObject properties)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // Checked before writing, so an invalid argument leaves no partial operator in the
            // stream.
            if (properties.Type != PdfCosObjectType.Name && properties.Type != PdfCosObjectType.Dictionary)
            {
                throw new ArgumentOutOfRangeException("properties", "properties must be either a dictionary or a name object.");
            }

            // Same pattern as the BDC case: tag, then property list, then the operator.
            PdfCosWriter writer = new PdfCosWriter(0, this.activeContainer.ContentStream.InternalStream, new PdfCosWriterContext(), false);
            tag.Serialize(writer, 0L);
            properties.Serialize(writer, 0L);

            // The leading space keeps DP from joining the last serialized token.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, " DP ");
        }

        /// <summary>
        /// End an inline image object.
        /// </summary>
        public void EndInlineImage()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "EI ");
        }

        /// <summary>
        /// End a marked-content sequence.
        /// </summary>
        public void EndMarkedContent()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "EMC ");
        }

        /// <summary>
        /// End a text object.
        /// </summary>
        public void EndText()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "ET ");
        }

        /// <summary>
        /// End a compatibility section.
        /// </summary>
        public void EndCompatibilitySection()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "EX ");
        }

        /// <summary>
        /// Fill the path, using the nonzero winding number rule or the even-odd rule
        /// to determine the region to fill.
        /// </summary>
        public void FillPath(PdfFillMode fillMode)
        {
            // Any mode other than NonZeroWinding writes "f*".
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, fillMode == PdfFillMode.NonZeroWinding ? "f " : "f* ");
        }

        /// <summary>
        /// Set the nonstroking color to gray.
        /// </summary>
        /// <param name="g">The gray level.</param>
        public void SetGrayFillColor(Double g)
        {
            // Clamped to the 0..1 gray range. For example, -0.5 is written as 0 and 1.7 is written
            // as 1.
            g = g < 0 ? 0 : g > 1 ? 1 : g;
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { g });

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "g ");
        }

        /// <summary>
        /// Set the stroking color to gray.
        /// </summary>
        /// <param name="g">The gray level.</param>
        public void SetGrayStrokeColor(Double g)
        {
            // Same clamping as the fill gray: values outside 0..1 are pinned to the nearest bound.
            g = g < 0 ? 0 : g > 1 ? 1 : g;
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { g });

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "G ");
        }

        /// <summary>
        /// Set the specified extended graphics state parameter.
        /// </summary>
        /// <param name="gs">ExtendedGraphicState.</param>
        public void SetExtendedGraphicsState(PdfExtendedGraphicState gs)
        {
            // The graphics state is referenced by the resource name the host assigns.
            String rName = this.activeContainer.Host.AddExtendedGraphicsState(gs);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " gs ");
        }

        /// <summary>
        /// Append a straight line segment from the current point to the start point
        /// of the path.
        /// </summary>
        public void CloseSubpath()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "h ");
        }

        /// <summary>
        /// Set the flatness tolerance in the graphics state.
        /// </summary>
        /// <param name="flatness">flatness tolerance.</param>
        public void SetFlatnessTolerance(Double flatness)
        {
            // Clamped to 0..100. For example, 150 is written as 100 and -3 is written as 0.
            flatness = flatness < 0 ? 0 : flatness > 100 ? 100 : flatness;
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { flatness });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "i ");
        }

        /// <summary>
        /// Begin inline image data.
        /// </summary>
        public void BeginInlineImageData()
        {
            // Image data written after ID goes in raw through WriteBytes.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "ID ");
        }

        /// <summary>
        /// Set the line join in the graphics state.
        /// </summary>
        /// <param name="lineJoin"></param>
        public void SetLineJoin(PdfLineJoin lineJoin)
        {
            // The enum's integer value is the operand, so the enum values must match the PDF
            // line-join codes.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { (int)lineJoin });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "j ");
        }

        /// <summary>
        /// Set the line cap style in the graphics state.
        /// </summary>
        /// <param name="lineCap">lineCap to set.</param>
        public void SetLineCap(PdfLineCap lineCap)
        {
            // The enum's integer value is the operand, so the enum values must match the PDF
            // line-cap codes.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { (int)lineCap });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "J ");
        }

        /// <summary>
        /// Set the nonstroking color for CMYK color space.
        /// </summary>
        /// <param name="c">The cyan component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="m">The magenta component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="y">The yellow component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="k">The black component. Component value must be in the 0.0 to 1.0 range.</param>
        public void SetCmykFillColor(Double c, Double m, Double y, Double k)
        {
            // Values are written exactly as given; no range check is applied here.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { c, m, y, k });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "k ");
        }

        /// <summary>
        /// Set the stroking color for CMYK color space.
        /// </summary>
        /// <param name="c">The cyan component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="m">The magenta component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="y">The yellow component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="k">The black component. Component value must be in the 0.0 to 1.0 range.</param>
        public void SetCmykStrokeColor(Double c, Double m, Double y, Double k)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { c, m, y, k });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "K ");
        }

        /// <summary>
        /// Append a straight line segment from the current point to the point specified.
        /// </summary>
        /// <param name="x">x position.</param>
        /// <param name="y">y position.</param>
        public void LineTo(Double x, Double y)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x, y });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "l ");
        }

        /// <summary>
        /// Set the current point without adding anything to the path.
        /// </summary>
        /// <param name="x">x position.</param>
        /// <param name="y">y position.</param>
        public void MoveTo(Double x, Double y)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x, y });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "m ");
        }

        /// <summary>
        /// Set the miter limit in the graphics state.
        /// </summary>
        /// <param name="miterLimit">miterLimit to set.</param>
        public void SetMiterLimit(Double miterLimit)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { miterLimit });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "M ");
        }

        /// <summary>
        /// Define a marked-content point.
        /// </summary>
        /// <param name="tag">tag of marked-content point.</param>
        public void DefineMarkedContentPoint(PdfCosName tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            String rawName = tag.Value;
            // Same name encoding as for BMC, so the tag is a valid name token.
            rawName = NameEncoder.EncodeRawName(rawName, true);

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rawName + " MP ");
        }

        /// <summary>
        /// End the path object without filling or stroking it.
        /// </summary>
        public void EndPath()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "n ");
        }

        /// <summary>
        /// Save the current graphics state.
        /// </summary>
        public void SaveGraphicsState()
        {
            // Every q must be matched by a later Q in the same stream.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "q ");
        }

        /// <summary>
        /// Restore the current graphics state.
        /// </summary>
        public void RestoreGraphicsState()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Q ");
        }

        /// <summary>
        /// Append a rectangle to the current path as a complete subpath.
        /// </summary>
        /// <param name="x">x of the lower-left corner of the rectangle.</param>
        /// <param name="y">y of the lower-left corner of the rectangle.</param>
        /// <param name="width">width of the rectangle.</param>
        /// <param name="height">height of the rectangle.</param>
        public void Rectangle(Double x, Double y, Double width, Double height)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x, y, width, height });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "re ");
        }

        /// <summary>
        /// Set the nonstroking color for RGB color space.
        /// </summary>
        /// <param name="r">The red component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="g">The green component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="b">The blue component. Component value must be in the 0.0 to 1.0 range.</param>
        public void SetRgbFillColor(Double r, Double g, Double b)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { r, g, b });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "rg ");
        }

        /// <summary>
        /// Set the stroking color for RGB color space.
        /// </summary>
        /// <param name="r">The red component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="g">The green component. Component value must be in the 0.0 to 1.0 range.</param>
        /// <param name="b">The blue component. Component value must be in the 0.0 to 1.0 range.</param>
        public void SetRgbStrokeColor(Double r, Double g, Double b)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { r, g, b });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "RG ");
        }

        /// <summary>
        /// Close and then stroke the path.
        /// </summary>
        public void CloseAndStrokePath()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "s ");
        }

        /// <summary>
        /// Stroke the path.
        /// </summary>
        public void StrokePath()
        {
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "S ");
        }

        /// <summary>
        /// Set the nonstroking color in the specified color space.
        /// </summary>
        /// <param name="color">color to set.</param>
        public void SetFillColor(double[] color)
        {
            // The number of components must match the current fill colour space. The array is
            // written as passed.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, color);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "sc ");
        }

        /// <summary>
        /// Set the stroking color in the specified color space.
        /// </summary>
        /// <param name="color">color to set.</param>
        public void SetStrokeColor(double[] color)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, color);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "SC ");
        }

        /// <summary>
        /// Set the nonstroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="color">The color to set.</param>
        public void SetFillColorN(double[] color)
        {
            this.SetFillColorN(color, null);
        }

        /// <summary>
        /// Set the nonstroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="pattern">The pattern to use.</param>
        public void SetFillColorN(PdfPattern pattern)
        {
            this.SetFillColorN(null, pattern);
        }

        /// <summary>
        /// Set the nonstroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="color">The color to set.</param>
        /// <param name="pattern">The pattern to use.</param>
        public void SetFillColorN(double[] color, PdfPattern pattern)
        {
            // The operands are written in a fixed order: colour components first, then the pattern
            // name, then scn. The PDF syntax requires the pattern name to be the last operand.
            // When both arguments are null, only "scn " is written.
            if (color != null)
            {
                StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, color);
            }

            if (pattern != null)
            {
                // Registers the pattern in the host's resources. The returned resource name, not
                // the pattern object, is what goes into the stream.
                String rName = this.activeContainer.Host.AddPattern(pattern);
                StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " ");
            }

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "scn ");
        }

        /// <summary>
        /// Set the stroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="color">The color to set.</param>
        public void SetStrokeColorN(double[] color)
        {
            this.SetStrokeColorN(color, null);
        }

        /// <summary>
        /// Set the stroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="pattern">The pattern to use.</param>
        public void SetStrokeColorN(PdfPattern pattern)
        {
            this.SetStrokeColorN(null, pattern);
        }

        /// <summary>
        /// Set the stroking color space to Pattern, and specify the pattern to use.
        /// </summary>
        /// <param name="color">The color to set.</param>
        /// <param name="pattern">The pattern to use.</param>
        public void SetStrokeColorN(double[] color, PdfPattern pattern)
        {
            // Same operand order as the fill variant: components, then pattern name, then SCN.
            if (color != null)
            {
                StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, color);
            }

            if (pattern != null)
            {
                // The pattern is looked up by the resource name returned from the host.
                String rName = this.activeContainer.Host.AddPattern(pattern);
                StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " ");
            }

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "SCN ");
        }

        /// <summary>
        /// Paint the shape and color shading described by a shading dictionary in the current.
        /// </summary>
        /// <param name="sh">shading object.</param>
        public void ShowShading(PdfShading sh)
        {
            if (sh == null)
            {
                throw new ArgumentNullException("sh");
            }
            
            // The shading is registered as a resource, and sh paints it by name within the current
            // clip.
            String rName = this.activeContainer.Host.AddShading(sh);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " sh ");
        }

        /// <summary>
        /// Move to the start of the next line.
        /// </summary>
        public void MoveToStartOfNextTextLine()
        {
            // T* moves by the current leading, as set by TL or TD.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "T* ");
        }

        /// <summary>
        /// Set the character spacing for text.
        /// </summary>
        /// <param name="characterSpacing">characterSpacing to set.</param>
        public void SetCharacterSpacing(Double characterSpacing)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { characterSpacing });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tc ");
        }

        /// <summary>
        /// Move to the start of the next line of text, offset from the start of the current line.
        /// </summary>
        /// <param name="tx">x offset.</param>
        /// <param name="ty">y offset.</param>
        public void MoveTextPosition(Double tx, Double ty)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { tx, ty });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Td ");
        }

        /// <summary>
        /// Move to the start of the next line of text, offset from the start of the current line.
        /// Leading will be set to -ty.
        /// </summary>
        /// <param name="tx">x offset.</param>
        /// <param name="ty">y offset.</param>
        public void MoveTextPositionAndSetLeading(Double tx, Double ty)
        {
            // TD also sets the leading to -ty. For example, 0 -14 TD moves down 14 units and sets
            // the leading to 14, so later T* steps repeat that move.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { tx, ty });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "TD ");
        }

        /// <summary>
        /// Set the text font and size for text.
        /// </summary>
        /// <param name="font">font to use.</param>
        /// <param name="size">font size.</param>
        public void SetTextFontAndSize(PdfFont font, Double size)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            // The font name comes first, then the size, then Tf, matching the operand order of the
            // operator.
            String rName = this.activeContainer.Host.AddFont(font);
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, rName + " ");
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { size });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tf ");
        }

        /// <summary>
        /// Show text.
        /// </summary>
        /// <param name="text">text to show.</param>
        public void ShowText(PdfCosBinaryString text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // Serializes the string with its own delimiters before Tj.
            PdfCosWriter writer = new PdfCosWriter(0, this.activeContainer.ContentStream.InternalStream, new PdfCosWriterContext(), false);
            text.Serialize(writer, 0L);

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tj ");
        }

        /// <summary>
        /// Show text array.
        /// </summary>
        /// <param name="textArray">text array to show.</param>
        public void ShowTextArray(PdfCosArray textArray)
        {
            if (textArray == null)
            {
                throw new ArgumentNullException("textArray");
            }

            // The array's strings and numeric adjustments are serialized as one array operand for
            // TJ.
            PdfCosWriter writer = new PdfCosWriter(0, this.activeContainer.ContentStream.InternalStream, new PdfCosWriterContext(), false);
            textArray.Serialize(writer, 0L);

            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "TJ ");
        }

        /// <summary>
        /// Set the text leading, which shall be a number expressed in unscaled text space units.
        /// </summary>
        /// <param name="textLeading">textLeading to set.</param>
        public void SetTextLeading(Double textLeading)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { textLeading });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "TL ");
        }

        /// <summary>
        /// Set the text matrix, Tm, and the text line matrix, Tlm, to be transformation matrix.
        /// </summary>
        public void SetTextMatrix(Double a, Double b, Double c, Double d, Double e, Double f)
        {
            // Tm replaces both the text matrix and the line matrix rather than concatenating onto
            // them.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { a, b, c, d, e, f });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tm ");
        }

        /// <summary>
        /// Set the text rendering mode in the graphics state.
        /// </summary>
        /// <param name="textRenderingMode">The new text rendering mode.</param>
        public void SetTextRendering(PdfTextRenderingMode textRenderingMode)
        {
            // Written as an integer, not a real, because the rendering mode is an integer code
            // taken from the enum's value.
            StreamWriterHelper.WriteIntegers(this.activeContainer.ContentStream.InternalStream, new Int64[] { (int)textRenderingMode });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tr ");
        }

        /// <summary>
        /// Set the text rise, which shall be a number expressed in unscaled text space units.
        /// Text rise specifies the displacement above or below the baseline in text space.
        /// </summary>
        /// <param name="textRise">textRise to set.</param>
        public void SetTextRise(Double textRise)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { textRise });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Ts ");
        }

        /// <summary>
        /// Set the word spacing for text.
        /// </summary>
        /// <param name="wordSpacing">wordSpacing to set.</param>
        public void SetWordSpacing(Double wordSpacing)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { wordSpacing });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tw ");
        }

        /// <summary>
        /// Set the horizontal scaling for text.
        /// </summary>
        /// <param name="horizontalScaling">horizontalScaling to set.</param>
        public void SetTextHorizontalScaling(Double horizontalScaling)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { horizontalScaling });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "Tz ");
        }

        /// <summary>
        /// Append curved segment to path, with the initial point replicated from the current point.
        /// </summary>
        /// <param name="x2">2nd x ordinate of point on curve.</param>
        /// <param name="y2">2nd y ordinate of point on curve.</param>
        /// <param name="x3">3rd x ordinate of point on curve.</param>
        /// <param name="y3">3rd y ordinate of point on curve.</param>
        public void VCurveTo(Double x2, Double y2, Double x3, Double y3)
        {
            // v takes the current point as its first control point, so only the second control
            // point and the end point are written.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x2, y2, x3, y3 });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "v ");
        }

        /// <summary>
        /// Set the line width in the graphics state.
        /// </summary>
        /// <param name="lineWidth">lineWidth to set.</param>
        public void SetLineWidth(Double lineWidth)
        {
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { lineWidth });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "w ");
        }

        /// <summary>
        /// Modify the current path as clipping path, using the nonzero winding number rule
        /// or the even-odd rule.
        /// </summary>
        public void SetClipPath(PdfFillMode fillMode)
        {
            // Any mode other than NonZeroWinding writes "W*". In PDF the clip takes effect only
            // after the next path-painting operator, such as n from EndPath.
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, fillMode == PdfFillMode.NonZeroWinding ? "W " : "W* ");
        }

        /// <summary>
        /// Append curved segment to path, with the final point replicated as the second control point.
        /// </summary>
        /// <param name="x1">1st x ordinate of point on curve.</param>
        /// <param name="y1">1st y ordinate of point on curve.</param>
        /// <param name="x3">3rd x ordinate of point on curve.</param>
        /// <param name="y3">3rd y ordinate of point on curve.</param>
        public void YCurveTo(Double x1, Double y1, Double x3, Double y3)
        {
            // y uses the end point as its second control point, so only the first control point
            // and the end point are written.
            StreamWriterHelper.WriteReals((Stream)this.activeContainer.ContentStream.InternalStream, new Double[] { x1, y1, x3, y3 });
            StreamWriterHelper.WriteString(this.activeContainer.ContentStream.InternalStream, "y ");
        }

        #endregion Public

        #endregion Methods
    }
}
