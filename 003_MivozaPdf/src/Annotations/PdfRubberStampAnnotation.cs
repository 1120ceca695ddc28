using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    ///  Represents annotation that shows short descriptive text that appears as if stamped on a page.
    /// </summary>
    public class PdfRubberStampAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initializes a new instance of PdfRubberStampAnnotation class with default rectangle of 1 inch high and 1 inch wide.
        /// </summary>
        public PdfRubberStampAnnotation()
		{
			this.AttachOutline[PdfNames.Subtype] = PdfNames.Stamp;
			this.AttachOutline[PdfNames.Name] = PdfNames.Draft;
			this.AttachOutline[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0D, 0.0D, 1.0D, 1.0D });
			this.AttachOutline[PdfNames.C] = new PdfCosArray(new double[] { 1.0D, 0.0D, 0.0D });
			this.annotationType = PdfAnnotationType.RubberStamp;
		}

	    internal PdfRubberStampAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
		{
			this.annotationType = PdfAnnotationType.RubberStamp;
		}

		internal override void RefreshAppearance()
		{
			// A null stamp name falls back to a single space so the upper-cased text and the form
			// built from it are never null.
			string text = (StampName ?? " ").ToUpper();

			var displayStyle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			// The form is sized from the text measured in 10 pt bold Helvetica, so its width and
			// height follow the stamp name's length.
			var form = new PdfFormXObject(displayStyle.GetTextWidth(text), displayStyle.Size);
			var appearanceOptions = new PdfStringAppearanceOptions();
			appearanceOptions.Font = displayStyle;
			appearanceOptions.Brush = new PdfBrush(this.Color);

		    var stringLayoutOptions = new PdfStringLayoutOptions();
		    // X and Y sit at the form's centre; with centre and middle alignment the text is drawn
		    // centred on that point.
		    stringLayoutOptions.X = form.Width / 2;
		    stringLayoutOptions.Y = form.Height / 2;
		    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
		    stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

		    form.Graphics.DrawString(text, appearanceOptions, stringLayoutOptions);
			form.Graphics.CompressAndClose();
            var stampAppearance = new PdfCosStream();
			stampAppearance[PdfNames.Type] = PdfNames.XObject;
			stampAppearance[PdfNames.Subtype] = PdfNames.Form;
			stampAppearance[PdfNames.FormType] = new PdfCosNumber(1.0D);
			var xcont = new PdfCosDictionary();
			// The text form is registered under /StampText, the same name the content stream below
			// paints, so the two must stay in step.
			xcont["/StampText"] = form.ContentStreamContainer;
			var arrayA = new PdfCosArray();
            arrayA.Add(PdfNames.PDF);
            var cosdtReceivedA = new PdfCosDictionary();
            cosdtReceivedA[PdfNames.ProcSet] = arrayA;
            cosdtReceivedA[PdfNames.XObject] = xcont;
            // Stays empty unless opacity is in [0, 1), so a fully opaque stamp writes no graphics
            // state operator and no ExtGState resource.
            string opacityCommand = "";
            if (base.Opacity < 1 && base.Opacity >= 0)
{
var container2 = new PdfCosDictionaryContainer();
container2[PdfNames.Type] = PdfNames.ExtGState;
// CA and ca carry the same value so strokes and fills share one opacity; 0.5 gives a half
// transparent border and text.
container2[PdfNames.CA] = new PdfCosNumber(base.Opacity);
container2[PdfNames.ca] = new PdfCosNumber(base.Opacity);
var xcont2 = new PdfCosDictionary();
xcont2["/Opacity"] = container2;
cosdtReceivedA[PdfNames.ExtGState] = xcont2;
opacityCommand = "/Opacity gs\r\n";
}
			stampAppearance[PdfNames.Resources] = cosdtReceivedA;
			stampAppearance.InternalStream = new PdfBlockStream();
PdfTokenWriter.WriteAscii(stampAppearance.InternalStream, opacityCommand);
			// BBox starts at the origin and takes only the rectangle's size; for a rect of 100,200
			// to 250,260 it is [0 0 150 60].
			double[] rectangleValues = this.StandardRectangle.ToDoubleArray();
			double[] arrayForBBox = new double[4];
			arrayForBBox[2] = System.Math.Abs(rectangleValues[2] - rectangleValues[0]);
			arrayForBBox[3] = System.Math.Abs(rectangleValues[3] - rectangleValues[1]);
			// At a quarter turn either way width and height swap, so the 150 by 60 box becomes 60
			// by 150 before the matrix is built from it.
			if (this.Rotation == 90 || this.Rotation == -90 || this.Rotation == 270 || this.Rotation == -270)
			{
				double swap = arrayForBBox[2];
				arrayForBBox[2] = arrayForBBox[3];
				arrayForBBox[3] = swap;
			}
			stampAppearance[PdfNames.BBox] = new PdfCosArray(arrayForBBox);
			double[] arrayForMatrix = PdfOperatorWriter.GetRotationMatrix(arrayForBBox, this.Rotation);
			stampAppearance[PdfNames.Matrix] = new PdfCosArray(arrayForMatrix);
			// With no color the stream holds at most the opacity operator and is left unfiltered;
			// only this branch draws and compresses.
			if (this.Color != null)
			{
				int componentCount = this.Color.GetComponents(doubleBuffer, 0);
                PdfOperatorWriter.WriteStrokeColorSpace(stampAppearance.InternalStream, this.Color.ColorSpace.ContentStreamName);
                PdfOperatorWriter.WriteStrokeColor(stampAppearance.InternalStream, this.Color.ColorSpace, doubleBuffer, 0, componentCount);
                PdfOperatorWriter.WriteFillColorSpace(stampAppearance.InternalStream, this.Color.ColorSpace.ContentStreamName);
                PdfOperatorWriter.WriteFillColor(stampAppearance.InternalStream, this.Color.ColorSpace, doubleBuffer, 0, componentCount);
                PdfOperatorWriter.WriteLineWidth(stampAppearance.InternalStream, 1.0D);
				// The outline is inset 1 unit on each side, so its size is the box less 2 in each
				// direction.
				PdfOperatorWriter.WriteCurvedCornerRectangle(stampAppearance.InternalStream, 1, 1, arrayForBBox[2] - 2, arrayForBBox[3] - 2, 5, 5, 0);
                PdfOperatorWriter.WriteStroke(stampAppearance.InternalStream);
                PdfOperatorWriter.WriteConcatMatrix(stampAppearance.InternalStream, 1, 0, 0, -1, 0, 10);
                // The text form is scaled to the box width less 8 and to the full box height, so
                // stretching follows the stamp rectangle.
                PdfOperatorWriter.WriteImage(stampAppearance.InternalStream, @"/StampText", 4, 0, form.Width, form.Height, 0,
					(arrayForBBox[2] - 8) / form.Width, arrayForBBox[3] / form.Height, 1, 1);
				stampAppearance.InternalStream = StreamFilters.FlateCompress(stampAppearance.InternalStream);
				// Filter is set only after the stream is compressed on the line above; setting it
				// without that step would misdescribe the data.
				stampAppearance[PdfNames.Filter] = PdfNames.FlateDecode;
			}
            var cosdtReceivedB = new PdfCosDictionary();
            cosdtReceivedB[PdfNames.N] = stampAppearance;
			this.AttachOutline[PdfNames.AP] = cosdtReceivedB;
            this.appearance = new PdfAnnotationAppearance(stampAppearance);
		}

	    /// <summary>
		/// Gets a name representing the desired rubber stamp annotation's appearance.
		/// </summary>
		public string StampName
		{
			get
			{
			    // The stored name starts with a slash, which is cut off; a missing /Name reads as
			    // "/" and so yields an empty string.
			    string name = this.AttachOutline.GetEntryAsString("/Name", "/").Substring(1);
			    return PdfLexerUtils.UnescapeName(name);
			}
			set
			{
				// An empty name is rejected along with null, both as ArgumentNullException.
				if (value == null || value == "")
				{
					throw new System.ArgumentNullException("StampName cannot be null or empty.");
				}
				// Setting the current name again does nothing and skips the appearance rebuild.
				if (!value.Equals(this.StampName))
				{
                    // Only the fourteen standard names rebuild the appearance; any other name is
                    // stored in converted form and the old appearance stays.
                    if (PdfRubberStampAnnotationName.IsStandardName(value))
                    {
                        AttachOutline[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
                        RefreshAppearance();
                    }
                    else
                    {
                        this.AttachOutline[PdfNames.Name] = PdfNames.GetMatchingName("/" + PdfLexerUtils.EscapeName(value));
                    }
				}
			}
		}

		/// <summary>
		/// Gets or sets the opacity of the rubber stamp annotation's appearance.
		/// </summary>
		public override double Opacity
		{
			get { return base.Opacity; }
			set
			{
				if (this.Opacity != value)
				{
					base.Opacity = value;

					// Opacity changes reach the drawn appearance only for standard stamp names;
					// for others just the stored value changes.
					if (PdfRubberStampAnnotationName.IsStandardName(this.StampName))
					{
						this.RefreshAppearance();
					}
				}
			}
		}

        /// <summary>
		/// Gets or sets the color of the rubber stamp annotation.
		/// </summary>
		public PdfColor Color
		{
			get
			{
				PdfColor color = null;
				var cosArray = this.AttachOutline[PdfNames.C] as PdfCosArray;
				if (cosArray != null)
				{
					var colorComponents = cosArray.LoadIcon();
					// The component count picks the color space: 1 gray, 3 RGB, 4 CMYK; any other
					// count yields null.
					switch (colorComponents.Length)
					{
						case 1:
							color = new PdfGrayColor(colorComponents[0]);
							break;
						case 3:
							// RGB components in 0 to 1 are rounded to bytes, so 0.5 becomes 128
							// and 1.0 becomes 255.
							color = new PdfRgbColor((byte)((255.0 * colorComponents[0]) + 0.5), (byte)((255.0 * colorComponents[1]) + 0.5), (byte)((255.0 * colorComponents[2]) + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
							break;
					}
				}
				return color;
			}
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
					}
					var colorComponents = value.ComponentArray;
					AttachOutline[PdfNames.C] = new PdfCosArray(colorComponents);
				}
				else
				{
					// Null removes the color entry; the rebuild that follows then writes an
					// appearance with no drawn border or text.
					AttachOutline[PdfNames.C] = null;
				}
				this.RefreshAppearance();
			}
		}

		internal override PdfStandardRectangle StandardRectangle
		{
			get { return base.StandardRectangle; }
			set
			{
				// The rectangle is stored before the rebuild because the appearance box is taken
				// from it.
				base.StandardRectangle = value;
				this.RefreshAppearance();
			}
		}
	}

	/// <summary>
	/// Represents the name of rubber stamp annotation's appearance.
	/// </summary>
	public class PdfRubberStampAnnotationName
	{
		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Approved.
		/// </summary>
		public const string Approved = "Approved";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text As-Is.
		/// </summary>
		public const string AsIs = "AsIs";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Confidential.
		/// </summary>
		public const string Confidential = "Confidential";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Departmental.
		/// </summary>
		public const string Departmental = "Departmental";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Draft.
		/// </summary>
		public const string Draft = "Draft";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Experimental.
		/// </summary>
		public const string Experimental = "Experimental";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Expired.
		/// </summary>
		public const string Expired = "Expired";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Final.
		/// </summary>
		public const string Final = "Final";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text For Comment.
		/// </summary>
		public const string ForComment = "ForComment";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text For Public Release.
		/// </summary>
		public const string ForPublicRelease = "ForPublicRelease";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Not Approved.
		/// </summary>
		public const string NotApproved = "NotApproved";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Not For Public Release.
		/// </summary>
		public const string NotForPublicRelease = "NotForPublicRelease";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Sold.
		/// </summary>
		public const string Sold = "Sold";

		/// <summary>
		/// Rubber stamp annotation's appearance that contains text Top Secret.
		/// </summary>
		public const string TopSecret = "TopSecret";

		private PdfRubberStampAnnotationName()
		{
		}

		/// <summary>
		/// Exact, case-sensitive match against the fourteen standard names.
		/// </summary>
		internal static bool IsStandardName(string name)
		{
			return (name == Approved || name == AsIs || name == Confidential ||
				name == Departmental || name == Draft || name == Experimental ||
				name == Expired || name == Final || name == ForComment ||
				name == ForPublicRelease || name == NotApproved || name == NotForPublicRelease ||
				name == Sold || name == TopSecret);
		}
	}
}
