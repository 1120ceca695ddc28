namespace Mivoza.Pdf.Graphics
{
	using System;

	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Pcl;
	using Mivoza.Pdf.Spatial;

	/// <summary>
	/// Represents the PDF form XObject.
	/// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
	{
		PdfGraphics graphics;
		PdfMeasure measure;
		PdfPointData pointData;
		PdfGroupXObject transparencyGroup;

		/// <summary>
		/// Initializes a new instance of the PdfFormXObject class with the specified width and height.
		/// </summary>
		/// <param name="width">A value of the form horizontal size in default user space units.</param>
		/// <param name="height">A value of the form vertical size in default user space units.</param>
		public PdfFormXObject(double width, double height) : base(new PdfCosStream())
		{
			// Type, Subtype and BBox are required for the stream to be used as a form; Width and
			// Height later read BBox back.
			this.ContentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			this.ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
			this.ContentStreamContainer[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, width, height });

			// The ProcSet entry lists all the standard procedure sets so that text and images
			// drawn later are covered.
			PdfCosArray procSetArray = new PdfCosArray();
			procSetArray.Add(new PdfCosName("/PDF"));
			procSetArray.Add(new PdfCosName("/Text"));
			procSetArray.Add(new PdfCosName("/ImageB"));
			procSetArray.Add(new PdfCosName("/ImageC"));

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSetArray;

			this.ContentStreamContainer[PdfNames.Resources] = resources;

			this.graphics = new PdfGraphics(this);

			// The graphics object writes into this form's own stream, which gets a fresh block
			// stream to hold the content.
			this.graphics.ContentStream = this.ContentStreamContainer as PdfCosStream;
			this.graphics.ContentStream.InternalStream = new PdfBlockStream();

			// Writes the bounding box as the first content, the same call WritePrologue uses.
			PdfOperatorWriter.WriteYFlipTransform(this.graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
		}

		/// <summary>
		/// Initializes a new instance of the PdfFormXObject class from an existing COS stream read from a PDF document.
		/// </summary>
		/// <param name="cosFormXObject">A COS stream object that contains PDF form XObject information.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfFormXObject(PdfCosStream cosFormXObject) : base(cosFormXObject)
		{
			// Subtype is forced to Form even if the stream read from the document carried another
			// value.
			this.ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

			this.graphics = new PdfGraphics(this);
			this.graphics.ContentStream = this.ContentStreamContainer as PdfCosStream;

			var cosTGroup = this.ContentStreamContainer[PdfNames.Group] as PdfCosDictionary;

			if (cosTGroup != null)
			{
				// An existing Group entry is wrapped so TransparencyGroup reflects what the
				// document already holds.
				this.transparencyGroup = PdfGroupXObject.Load(cosTGroup);
			}
		}

		/// <summary>
		/// Initializes a new instance of the PdfFormXObject class with specified image object.
		/// </summary>
		/// <param name="image">A PdfImage that represents an image object.</param>
		internal PdfFormXObject(PdfImage image) : base(new PdfCosStream())
		{
			this.ContentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			this.ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

			// The form is sized to the image, so BBox is 0, 0, width, height.
			double width = image.OrientedWidth;
			double height = image.OrientedHeight;

			this.ContentStreamContainer[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, width, height });

			PdfCosArray procSetArray = new PdfCosArray();
			procSetArray.Add(new PdfCosName("/PDF"));
			procSetArray.Add(new PdfCosName("/Text"));
			procSetArray.Add(new PdfCosName("/ImageB"));
			procSetArray.Add(new PdfCosName("/ImageC"));

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSetArray;

			this.ContentStreamContainer[PdfNames.Resources] = resources;

			this.graphics = new PdfGraphics(this);

			this.graphics.ContentStream = this.ContentStreamContainer as PdfCosStream;
			this.graphics.ContentStream.InternalStream = new PdfBlockStream();

			PdfOperatorWriter.WriteYFlipTransform(this.graphics.ContentStream.InternalStream, 0, 0, width, height, 0);

			ImageOrientation orientation = image.ImageType;

			// The image's own setting is reset while it is drawn, so DrawImage draws it plainly
			// and the case below alone applies the placement; it is restored afterwards.
			image.ImageType = ImageOrientation.TopLeft;

			switch (orientation)
			{
				case ImageOrientation.TopLeft:
					this.graphics.DrawImage(image, 0, 0, width, height);
					break;
				case ImageOrientation.TopRight:
					this.graphics.DrawImage(image, 0, 0, width, height, 0, PdfFlipDirection.HorizontalFlip);
					break;
				case ImageOrientation.BottomRight:
					// A 180 degree turn needs the origin at the far corner, width, height, to keep
					// the picture inside the box.
					this.graphics.DrawImage(image, width, height, width, height, 180);
					break;
				case ImageOrientation.BottomLeft:
					this.graphics.DrawImage(image, width, height, width, height, 180, PdfFlipDirection.HorizontalFlip);
					break;
				case ImageOrientation.LeftTop:
					this.graphics.DrawImage(image, width, 0, width, height, -90, PdfFlipDirection.HorizontalFlip);
					break;
				case ImageOrientation.RightTop:
					// Width and height are swapped here because the picture is turned a quarter.
					this.graphics.DrawImage(image, width, 0, height, width, -90);
					break;
				case ImageOrientation.RightBottom:
					this.graphics.DrawImage(image, 0, height, width, height, 90, PdfFlipDirection.HorizontalFlip);
					break;
				case ImageOrientation.LeftBottom:
					this.graphics.DrawImage(image, 0, height, width, height, 90);
					break;
				default:
					this.graphics.DrawImage(image, 0, 0, width, height);
					break;
			}

			image.ImageType = orientation;
		}

		/// <summary>
		/// Writes a transformation that moves the origin to the top and flips the vertical axis.
		/// </summary>
		internal override void RegisterConfig()
		{
			// Moves the origin up by Height and then flips y, so later drawing uses a top-left
			// origin with y growing downward.
			PdfOperatorWriter.WriteConcatMatrix(this.graphics.ContentStream.InternalStream, 1, 0, 0, 1, 0, Height);
			PdfOperatorWriter.WriteConcatMatrix(this.graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);
		}

		/// <summary>
		/// Writes the bounding box of the form to the content stream.
		/// </summary>
		internal override void WritePrologue()
		{
			PdfCosArray bbox = this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray;

			// BBox is read as left, bottom, right, top; a form without a four-number BBox array
			// fails here.
			double x = bbox.GetElementAsNumber(0);
			double y = bbox.GetElementAsNumber(1);
			double right = bbox.GetElementAsNumber(2);
			double top = bbox.GetElementAsNumber(3);

			PdfOperatorWriter.WriteYFlipTransform(this.graphics.ContentStream.InternalStream, x, y, right, top, 0);
		}

		// public properties

		/// <summary>
		/// Gets this dictionary that contains all the form XObject properties.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return ContentStreamContainer;
			}
		}

		/// <summary>
		/// Gets the value of the form horizontal size in default user space units. 0 specifies the minimum value.
		/// </summary>
		public virtual double Width
		{
			get
			{
				PdfCosArray bbox = this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray;

				double x = bbox.GetElementAsNumber(0);
				double right = bbox.GetElementAsNumber(2);

				// Width is right minus left, so a BBox of 10, 0, 110, 50 gives 100.
				return right - x;
			}
		}

		/// <summary>
		/// Gets the value of the form vertical size in default user space units. 0 specifies the minimum value.
		/// </summary>
		public virtual double Height
		{
			get
			{
				PdfCosArray bbox = this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray;

				double y = bbox.GetElementAsNumber(1);
				double top = bbox.GetElementAsNumber(3);

				return top - y;
			}
		}

		/// <summary>
		/// Gets a PDF graphics object, to be used for drawing.
		/// </summary>
		public PdfGraphics Graphics
		{
			get
			{
				return this.graphics;
			}
		}

		/// <summary>
		/// Gets or sets measure associated with the form XObject.
		/// </summary>
		public PdfMeasure Measure
		{
			get
			{
				return this.measure;
			}
			set
			{
				this.measure = value;

				// Setting null removes the Measure entry so the dictionary and the field stay in
				// step.
				if (this.measure != null)
				{
					this.ContentStreamContainer[PdfNames.Measure] = this.measure.CosDictionary;
				}
				else
				{
					this.ContentStreamContainer[PdfNames.Measure] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets value of additional data information associated with form.
		/// </summary>
		public PdfPointData PointData
		{
			get
			{
				return this.pointData;
			}
			set
			{
				this.pointData = value;

				if (this.pointData != null)
				{
					this.ContentStreamContainer[PdfNames.PtData] = this.pointData.CosDictionary;
				}
				else
				{
					this.ContentStreamContainer[PdfNames.PtData] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets transparency group associated with the form XObject.
		/// </summary>
		public PdfGroupXObject TransparencyGroup
		{
			get
			{
				return this.transparencyGroup;
			}
			set
			{
				this.transparencyGroup = value;

				if (this.transparencyGroup != null)
				{
					this.ContentStreamContainer[PdfNames.Group] = this.transparencyGroup.CosObject;
				}
				else
				{
					this.ContentStreamContainer[PdfNames.Group] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a PDF matrix to be applied to form. Matrix is used to scale or rotate the form, and then translate it before drawing it into canvas.
		/// </summary>
		public PdfMatrix Matrix
		{
			get
			{
				PdfMatrix matrix = null;

				PdfCosArray cosMatrixArray = this.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;

				// Only a six-number array counts as a matrix; anything else gives null.
				if (cosMatrixArray != null && cosMatrixArray.Length == 6)
				{
					matrix = new PdfMatrix(cosMatrixArray.LoadIcon());
				}

				return matrix;
			}
			set
			{
				if (value != null)
				{
					// Stored in PDF order a, b, c, d, e, f.
					this.ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });

					return;
				}

				// Null removes the Matrix entry, leaving the default identity.
				this.ContentStreamContainer[PdfNames.Matrix] = null;
			}
		}
	}
}
