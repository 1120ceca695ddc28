using System;
using System.IO;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a PDF annotation.
	/// </summary>
	public class PdfAnnotation
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="PdfAnnotation"/> class.
		/// </summary>
		protected PdfAnnotation()
		{
			// The scratch buffer is allocated in both constructors so derived classes can rely on
			// it being non-null.
			this.doubleBuffer = new double[32];

			this.annotationDictionary = new PdfCosDictionaryContainer();
			this.annotationDictionary[PdfNames.Type] = PdfNames.Annot;
			// Flag value 4 sets only the Print bit, so a new annotation prints by default and has
			// no other flags.
			this.annotationDictionary[PdfNames.F] = new PdfCosNumber(4.0);
			// M and NM are stamped at construction: each new annotation gets a fresh modification
			// time and a unique identifier formatted as a hyphenated GUID.
			this.annotationDictionary[PdfNames.M] = new PdfCosString(PdfStringUtils.FormatPdfDate(DateTime.Now));
			this.annotationDictionary[PdfNames.NM] = new PdfCosString(Guid.NewGuid().ToString("D"));
			// Rect and the unrotated visual rectangle start as the same 1x1 box; the Page setter
			// later rewrites Rect from the visual rectangle.
			this.annotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
			this.visualRectangle = new PdfVisualRectangle(0.0, 0.0, 1.0, 1.0);
			this.annotationType = PdfAnnotationType.Unknown;
			this.CreationDate = DateTime.Now;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfAnnotation"/> class that is loaded from existing annotation.
		/// </summary>
		/// <param name="cosDictionary">The PDF annotation COS dictionary.</param>
		internal PdfAnnotation(PdfCosDictionary cosDictionary)
		{
			// The loaded dictionary is used as is, not copied, so every property setter writes
			// straight into the document's annotation object.
			this.annotationDictionary = cosDictionary;
			this.annotationType = PdfAnnotationType.Unknown;

			// The buffer must exist before the virtual appearance and action builders run, because
			// derived overrides execute before the derived constructor body.
			this.doubleBuffer = new double[32];

			// appearance
			this.LoadAppearance();

			// actions
			this.LoadActions();
		}
		#endregion // constructors

		#region Properties

		/// <summary>
		/// Gets PDF annotation type.
		/// </summary>
		public PdfAnnotationType Type
		{
			get
			{
				return this.annotationType;
			}
		}

		/// <summary>
		/// Gets COS container of PDF annotation.
		/// </summary>
		internal PdfCosDictionary AttachOutline
		{
			get
			{
				return this.annotationDictionary;
			}
			set
			{
				this.annotationDictionary = value;
			}
		}

		internal PdfCosDictionary AnnotationDictionary => this.annotationDictionary;

		internal PdfCosDictionary m_pdfCosDictionary => this.annotationDictionary;

		/// <summary>
		/// Gets COS container of PDF annotation.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.annotationDictionary;
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the mouse enters the annotation activation area.
		/// </summary>
		public PdfAction MouseEnter
		{
			get
			{
				return this.mouseEnterAction;
			}
			set
			{
				this.mouseEnterAction = value;
				// Storing the action also creates or updates the AA dictionary; assigning null
				// removes the key and drops AA once it is empty.
				this.SetAction("/E", this.mouseEnterAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the mouse exits the annotation activation area.
		/// </summary>
		public PdfAction MouseLeave
		{
			get
			{
				return this.mouseLeaveAction;
			}
			set
			{
				this.mouseLeaveAction = value;
				this.SetAction("/X", this.mouseLeaveAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the mouse button is pressed inside the annotation activation area.
		/// </summary>
		public PdfAction MouseDown
		{
			get
			{
				return this.mouseDownAction;
			}
			set
			{
				this.mouseDownAction = value;
				this.SetAction("/D", this.mouseDownAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the mouse button is released inside the annotation activation area.
		/// </summary>
		public PdfAction MouseUp
		{
			get
			{
				return this.mouseUpAction;
			}
			set
			{
				this.mouseUpAction = value;
				this.SetAction("/U", this.mouseUpAction);
				// Clearing A after writing /U leaves AA /U as the only stored mouse-up action,
				// since loading maps A onto this same property.
				this.annotationDictionary[PdfNames.A] = null;
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the page containing the annotation is opened.
		/// </summary>
		public PdfAction PageOpen
		{
			get
			{
				return this.pageOpenAction;
			}
			set
			{
				this.pageOpenAction = value;
				this.SetAction("/PO", this.pageOpenAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the page containing the annotation is closed.
		/// </summary>
		public PdfAction PageClose
		{
			get
			{
				return this.pageCloseAction;
			}
			set
			{
				this.pageCloseAction = value;
				this.SetAction("/PC", this.pageCloseAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the page containing the annotation is visible.
		/// </summary>
		public PdfAction PageVisible
		{
			get
			{
				return this.pageVisibleAction;
			}
			set
			{
				this.pageVisibleAction = value;
				this.SetAction("/PV", this.pageVisibleAction);
			}
		}

		/// <summary>
		/// Gets or sets action to perform when the page containing the annotation is not visible.
		/// </summary>
		public PdfAction PageInvisible
		{
			get
			{
				return this.pageInvisibleAction;
			}
			set
			{
				this.pageInvisibleAction = value;
				this.SetAction("/PI", this.pageInvisibleAction);
			}
		}
		
		/// <summary>
		/// Gets page associated with annotation.
		/// </summary>
		public PdfPage Page
		{
			get
			{
				return this.page;
			}
			internal set
			{
				this.page = value;

				if (this.page != null)
				{
					if (this.visualRectangle != null)
					{
						// set the annotation rectangle to correct value based on selected rotation
						this.StandardRectangle = PdfPageHelper.ToStandardRectangle(this.visualRectangle, this.page);
					}

					// set annotation default rotation to page rotation
					if (this.Rotation == 0 && this.page.Rotation != 0 && this.annotationDictionary["/P"] == null)
					{
						this.Rotation = this.page.Rotation;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets annotation rotation relative to the page rotation.
		/// </summary>
		public virtual int Rotation
		{
			get
			{
				int rotation = this.annotationDictionary.GetEntryAsInt("/Rotate", 0);
				// Negative stored values are normalized into 0..359; for example -90 reads as 270.
				if (rotation < 0)
				{
					rotation = 360 + rotation;
				}

				return rotation;
			}
			set
			{
				// Only the four right angles are accepted; the setter throws for any other value,
				// including negatives such as -90.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						this.annotationDictionary[PdfNames.Rotate] = new PdfCosNumber((double)value);
						if (this.appearance != null)
						{
							// Keeps an existing appearance stream turned the same way as the
							// Rotate entry.
							this.appearance.Rotation = value;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation identifier.
		/// </summary>
		public string ID
		{
			get
			{
				return this.annotationDictionary.GetKeyValueAsString(PdfNames.NM, string.Empty);
			}
			set
			{
				// Assigning null deletes NM, after which the getter returns an empty string.
				if (value != null)
				{
					this.annotationDictionary[PdfNames.NM] = new PdfCosString(value);
				}
				else
				{
					this.annotationDictionary[PdfNames.NM] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a text that shall be displayed for the annotation.
		/// </summary>
		public virtual string Contents
		{
			get
			{
				return this.annotationDictionary.GetEntryAsString("/Contents", string.Empty);
			}
			set
			{
				// Writing is skipped when the text is unchanged, so reassigning the same value
				// leaves the dictionary untouched.
				if (value != this.Contents)
				{
					this.annotationDictionary[PdfNames.Contents] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the date and time when the annotation was created.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				string strDate = this.annotationDictionary.GetEntryAsString("/CreationDate", string.Empty);
				// An absent CreationDate is passed to the parser as an empty string.
				return PdfStringUtils.ParsePdfDate(strDate);
			}
			set
			{
				if (value != this.CreationDate)
				{
					this.annotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfStringUtils.FormatPdfDate(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets the date and time when the annotation was most recently modified.
		/// </summary>
		public DateTime ModifiedDate
		{
			get
			{
				// The getter and the setter both use /M, so a value set here is returned by this
				// getter.
				string strDate = this.annotationDictionary.GetEntryAsString("/M", string.Empty);
				return PdfStringUtils.ParsePdfDate(strDate);
			}
			set
			{
				if (value != this.ModifiedDate)
				{
					this.annotationDictionary[PdfNames.M] = new PdfCosString(PdfStringUtils.FormatPdfDate(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall be invisible.
		/// </summary>
		public bool Invisible
		{
			get
			{
				// Each flag property tests a single bit of the F integer; an absent F reads as 0,
				// meaning every flag is false.
				return this.IsFlagSet(1);
			}
			set
			{
				this.SetFlag(1, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall be hidden.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return this.IsFlagSet(2);
			}
			set
			{
				this.SetFlag(2, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall be printed.
		/// </summary>
		public bool Print
		{
			get
			{
				return this.IsFlagSet(4);
			}
			set
			{
				this.SetFlag(4, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall not be zoomed.
		/// </summary>
		public bool NoZoom
		{
			get
			{
				return this.IsFlagSet(8);
			}
			set
			{
				this.SetFlag(8, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall not be rotated to the page rotation.
		/// </summary>
		public bool NoRotate
		{
			get
			{
				return this.IsFlagSet(16);
			}
			set
			{
				this.SetFlag(16, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation does not display but should participate in printing.
		/// </summary>
		public bool NoView
		{
			get
			{
				return this.IsFlagSet(32);
			}
			set
			{
				this.SetFlag(32, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall be read only.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return this.IsFlagSet(64);
			}
			set
			{
				this.SetFlag(64, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation shall be locked.
		/// </summary>
		public bool Locked
		{
			get
			{
				return this.IsFlagSet(128);
			}
			set
			{
				this.SetFlag(128, value);
			}
		}

		/// <summary>
		/// Gets or sets whether an annotation should toggle NoView flag on mouse enter and mouse leave.
		/// </summary>
		public bool ToggleNoView
		{
			get
			{
				return this.IsFlagSet(256);
			}
			set
			{
				this.SetFlag(256, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the contents of an annotation shall be locked.
		/// </summary>
		public bool LockedContents
		{
			get
			{
				return this.IsFlagSet(512);
			}
			set
			{
				this.SetFlag(512, value);
			}
		}

		/// <summary>
		/// Gets or sets the annotation activation area.
		/// </summary>
		internal virtual PdfStandardRectangle StandardRectangle
		{
			get
			{
				PdfStandardRectangle rectangle = null;
				PdfCosArray cosArray = this.annotationDictionary[PdfNames.Rect] as PdfCosArray;
				if (cosArray != null)
				{
					rectangle = new PdfStandardRectangle(cosArray);
				}

				return rectangle;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
				}

				// Corners are swapped so LLX <= URX and LLY <= URY before storing; for example
				// (10, 5, 2, 1) becomes (2, 1, 10, 5). The caller's object is modified in place.
				if (value.LLX > value.URX)
				{
					double temp = value.LLX;
					value.LLX = value.URX;
					value.URX = temp;
				}

				if (value.LLY > value.URY)
				{
					double temp = value.LLY;
					value.LLY = value.URY;
					value.URY = temp;
				}

				this.annotationDictionary[PdfNames.Rect] = value.UpdateProject; // PdfCosArray
			}
		}

		/// <summary>
		/// Gets or sets the annotation activation area.
		/// </summary>
		public virtual PdfVisualRectangle VisualRectangle
		{
			get
			{
				// Without a page there is no rotation to apply, so the cached unrotated rectangle
				// is returned as given.
				if (this.page == null)
				{
					return this.visualRectangle;
				}
				else
				{
					// With a page the value is recomputed from Rect and the page each time, not
					// taken from the cache.
					return PdfPageHelper.ToVisualRectangle(this.StandardRectangle, this.Page);
				}
			}
			set
			{
				this.visualRectangle = value;
				if (this.page != null)
				{
					// set the annotation rectangle to correct value based on selected rotation
					this.StandardRectangle = PdfPageHelper.ToStandardRectangle(value, this.page);
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation normal appearance state.
		/// </summary>
		public virtual PdfAnnotationAppearance NormalAppearance
		{
			get
			{
				return this.appearance;
			}
			set
			{
				if (this.appearance != value)
				{
					this.appearance = value;
					if (this.appearance != null)
					{
						// Replaces the entire AP dictionary with one holding only N, discarding
						// any rollover and down appearances.
						PdfCosDictionary apContainer = new PdfCosDictionary();
						apContainer[PdfNames.N] = this.appearance.ContentStreamContainer;
						this.annotationDictionary[PdfNames.AP] = apContainer;
						// Clears the standard flag so the assigned appearance is not regenerated
						// from annotation properties.
						this.isStandardAppearance = false;
					}
					else
					{
						this.annotationDictionary[PdfNames.AP] = null;
					}
				}
			}
		}
		#endregion // properties

		#region Methods

		/// <summary>
		/// Flattens this annotation. Remove annotation from document and joins annotation graphics with page content.
		/// </summary>
		public virtual void Flatten()
		{
			PdfCosStream stream = null;
			bool isNewStream = true;
			// Assumes the annotation has a page; a single stream (or its reference, as a page loaded
			// without graphics keeps it) or absent Contents is turned into an array, and a detached
			// annotation fails here.
			PdfCosArray contents = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents == null)
			{
				PdfCosObject singleStream = this.Page.ContentStreamContainer[PdfNames.Contents];
				contents = new PdfCosArray(new double[0]);
				if (singleStream != null)
				{
					contents.Add(singleStream);
				}

				this.Page.ContentStreamContainer[PdfNames.Contents] = contents;
			}
			for (int i = 0; i < contents.Length; i++)
			{
				PdfCosStream cosStream = contents[i] as PdfCosStream;
				// The page stream tagged AnnotationsLayer is reused so repeated flattening appends
				// to one shared layer; with several tags, the last one wins.
				if (cosStream != null && cosStream.GetEntryAsString("/XFSPDF:Type", string.Empty) == "/AnnotationsLayer")
				{
					stream = cosStream;
					isNewStream = false; 
				}
			}

			if (stream == null)
			{
				stream = new PdfCosStream();
				stream["/XFSPDF:Type"] = new PdfCosName("/AnnotationsLayer");
				stream.InternalStream = new PdfBlockStream();
			}

			// The graphics are written before the annotation is removed, because DrawAppearanceInto
			// still reads Page and its resources.
			this.DrawAppearanceInto(stream.InternalStream);

			this.Page.Annotations.Remove(this);

			if (isNewStream)
			{
				// A new layer is appended last so flattened graphics paint above the existing page
				// content.
				contents.Add(stream);
			}
		}
		#endregion //methods

		#region Internal

		/// <summary>
		/// Instantiates and initializes derived PDF annotation from specified COS container in accordance to the annotation subtype.
		/// Returns initialized annotation instance. If annotation subtype is not supported then returns instance of this class PdfAnnotation.
		/// </summary>
		/// <param name="cosContainer">The PDF annotation COS container.</param>
		/// <returns>Instance of specific class that is derived from <see cref="PdfAnnotation"/> class.</returns>
		internal static PdfAnnotation CreateAnnotation(PdfCosDictionary cosContainer)
		{
			PdfAnnotation annotation = null;
			// Any missing or unknown subtype falls back to a plain PdfAnnotation whose type stays
			// Unknown.
			string subtype = cosContainer.GetEntryAsString("/Subtype", string.Empty);

			if (subtype == "/Text")
			{
				annotation = new PdfTextAnnotation(cosContainer);
			}
			else if (subtype == "/Stamp")
			{
				annotation = new PdfRubberStampAnnotation(cosContainer);
			}
			else if (subtype == "/FileAttachment")
			{
				annotation = new PdfFileAttachmentAnnotation(cosContainer);
			}
			else if (subtype == "/Circle")
			{
				annotation = new PdfCircleAnnotation(cosContainer);
			}
			else if (subtype == "/Square")
			{
				annotation = new PdfSquareAnnotation(cosContainer);
			}
			else if (subtype == "/Ink")
			{
				annotation = new PdfInkAnnotation(cosContainer);
			}
			else if (subtype == "/Line")
			{
				annotation = new PdfLineAnnotation(cosContainer);
			}
			else if (subtype == "/Link")
			{
				annotation = new PdfLinkAnnotation(cosContainer);
			}
			else if (subtype == "/Highlight")
			{
				// Highlight, Underline, StrikeOut and Squiggly all map to the same markup class.
				annotation = new PdfTextMarkupAnnotation(cosContainer);
			}
			else if (subtype == "/Underline")
			{
				annotation = new PdfTextMarkupAnnotation(cosContainer);
			}
			else if (subtype == "/StrikeOut")
			{
				annotation = new PdfTextMarkupAnnotation(cosContainer);
			}
			else if (subtype == "/Squiggly")
			{
				annotation = new PdfTextMarkupAnnotation(cosContainer);
			}
			else if (subtype == "/FreeText")
			{
				annotation = new PdfFreeTextAnnotation(cosContainer);
			}
			else if (subtype == "/Screen")
			{
				annotation = new PdfScreenAnnotation(cosContainer);
			}
			else if (subtype == "/Sound")
			{
				annotation = new PdfSoundAnnotation(cosContainer);
			}
			else if (subtype == "/RichMedia")
			{
				annotation = new PdfRichMediaAnnotation(cosContainer);
			}
			else if (subtype == "/Polygon")
			{
				annotation = new PdfPolygonAnnotation(cosContainer);
			}
			else if (subtype == "/PolyLine")
			{
				annotation = new PdfPolylineAnnotation(cosContainer);
			}
			else if (subtype == "/3D")
			{
				annotation = new Pdf3DAnnotation(cosContainer);
			}
			else if (subtype == "/Redact")
			{
				annotation = new PdfRedactionAnnotation(cosContainer);
			}
			else
			{
				annotation = new PdfAnnotation(cosContainer);
			}

			return annotation;
		}

		/// <summary>
		/// Gets parent annotation content stream.
		/// </summary>
		/// <returns></returns>
		internal virtual PdfCosStream GetNormalAppearanceStream()
		{
			PdfCosStream contentStream = null;

			PdfCosDictionary apContainer = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apContainer == null)
			{
				// Gives derived types a chance to generate an AP when none exists; the base
				// implementation does nothing, so the result may stay null.
				this.RefreshAppearance();
				apContainer = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			}

			if (apContainer != null)
			{
				PdfCosDictionary normalAppearance = apContainer[PdfNames.N] as PdfCosDictionary;
				string as_value = this.annotationDictionary.GetEntryAsString("/AS", string.Empty);

				// When AS is set, N is treated as a dictionary of states and the current state's
				// stream is chosen.
				if (as_value != string.Empty && normalAppearance != null)
				{
					normalAppearance = normalAppearance[as_value] as PdfCosDictionary;
				}

				// Returns null unless the selected entry is a stream, which happens when N is a
				// state dictionary and AS is empty.
				contentStream = normalAppearance as PdfCosStream;
			}

			return contentStream;
		}

		internal virtual void RefreshAppearance()
		{
		}

		/// <summary>
		/// Build annotation appearance. Loads annotation appearance state or creates new one.
		/// </summary>
		internal virtual void LoadAppearance()
		{
			PdfCosDictionary apContainer = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apContainer != null)
			{
				// get normal appearance state
				PdfCosStream normalAppearance = apContainer[PdfNames.N] as PdfCosStream;
				if (normalAppearance != null)
				{
					this.appearance = new PdfAnnotationAppearance(normalAppearance);
					// Only a stream-valued N is wrapped; N as a state dictionary leaves the
					// appearance null.
					normalAppearance.IsModified = false;
				}
			}
		}

		/// <summary>
		/// Builds actions of this annotation. Extracts all additional actions and additional actions for form fields.
		/// </summary>
		internal virtual void LoadActions()
		{
			if (this.annotationDictionary[PdfNames.AA] is PdfCosDictionary aaDictionary)
			{
				this.InitAdditionalAction(aaDictionary, "/E", ref this.mouseEnterAction);
				this.InitAdditionalAction(aaDictionary, "/X", ref this.mouseLeaveAction);
				this.InitAdditionalAction(aaDictionary, "/D", ref this.mouseDownAction);
				this.InitAdditionalAction(aaDictionary, "/U", ref this.mouseUpAction);
				this.InitAdditionalAction(aaDictionary, "/PO", ref this.pageOpenAction);
				this.InitAdditionalAction(aaDictionary, "/PC", ref this.pageCloseAction);
				this.InitAdditionalAction(aaDictionary, "/PV", ref this.pageVisibleAction);
				this.InitAdditionalAction(aaDictionary, "/PI", ref this.pageInvisibleAction);
			}

			if (this.annotationDictionary[PdfNames.A] is PdfCosDictionary actionDictionary)
			{
				// Loaded last, so a top-level A action overrides AA /U as the mouse-up action.
				this.mouseUpAction = PdfAction.CreateAction(actionDictionary);
			}
		}

		protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
		{
			// Keys that are absent or not dictionaries leave the ref field unchanged.
			if (aaDictionary[actionKey] is PdfCosDictionary cosAction)
			{
				action = PdfAction.CreateAction(cosAction);
			}
		}
		
		/// <summary>
		/// Sets annotation action based on action key.
		/// </summary>
		/// <param name="actionKey">Action key.</param>
		/// <param name="action">PDF action.</param>
		internal void SetAction(string actionKey, PdfAction action)
		{
			PdfCosDictionary additionalActions;
			if (action != null)
			{
				// set actions dictionary
				additionalActions = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
				if (additionalActions == null)
				{
					additionalActions = new PdfCosDictionary();
					this.annotationDictionary[PdfNames.AA] = additionalActions;
				}

				additionalActions[actionKey] = action.CosAction;
			}
			else
			{
				// remove actions dictionary
				additionalActions = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
				if (additionalActions != null)
				{
					additionalActions[actionKey] = null;
					if (additionalActions.Count == 0)
					{
						this.annotationDictionary[PdfNames.AA] = null;
					}
				}
			}
		}

		internal void DrawAppearanceInto(Stream stream)
		{
			PdfStandardRectangle rectangle = this.StandardRectangle;
			// Min is used so an unnormalized Rect still yields its lower-left corner.
			double X = Math.Min(rectangle.LLX, rectangle.URX);
			double Y = Math.Min(rectangle.LLY, rectangle.URY);
			double width = rectangle.Width;
			double height = rectangle.Height;
			PdfCosStream contentStream = this.GetNormalAppearanceStream();
			// A zero-area Rect or missing appearance writes nothing and registers no resource.
			if (contentStream != null && width > 0 && height > 0)
			{
				double[] matData = null;
				PdfMatrix matrix = new PdfMatrix();
				PdfCosArray matArray = contentStream[PdfNames.Matrix] as PdfCosArray;
				if (matArray != null)
				{
					matData = matArray.LoadIcon();
					// Only the first six entries of Matrix are used, and the array is assumed to
					// hold at least six.
					matrix = new PdfMatrix(matData[0], matData[1], matData[2], matData[3], matData[4], matData[5]);
				}

				PdfCosArray bBoxArray = contentStream[PdfNames.BBox] as PdfCosArray;
				if (bBoxArray == null)
				{
					// A missing BBox is filled with a unit box and written back into the
					// appearance stream.
					bBoxArray = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
					contentStream[PdfNames.BBox] = bBoxArray;
				}

				double[] bBox = bBoxArray.LoadIcon();
				bBox = matrix.TransformRectangle(bBox[0], bBox[1], bBox[2], bBox[3]);
				// Scale maps the transformed BBox onto Rect; a zero-width box gives 0 instead of
				// dividing by zero. For example, BBox width 50 into Rect width 100 gives 2.
				double scaleWidth = bBox[2] == bBox[0] ? 0.0 : width / (bBox[2] - bBox[0]);
				double scaleHeight = bBox[3] == bBox[1] ? 0.0 : height / (bBox[3] - bBox[1]);
				double translationX = X - bBox[0];
				double translationY = Y - bBox[1];

				// Appending at the end keeps earlier flattened annotations in the layer.
				stream.Seek(0, SeekOrigin.End);
				// q/Q isolate the clip and cm so they do not leak into later content; re W n clips
				// drawing to Rect.
				PdfTokenWriter.WriteAscii(stream, " q\n");
				PdfTokenWriter.WriteNumber(stream, new double[] { X, Y, width, height });
				PdfTokenWriter.WriteAscii(stream, " re W n\n");
				PdfTokenWriter.WriteNumber(stream, new double[] { scaleWidth, 0.0, 0.0, scaleHeight, translationX, translationY });
				PdfTokenWriter.WriteAscii(stream, " cm\n");
				// A fresh GUID name for each call avoids clashes with existing XObject names on
				// the page.
				string id = "/" + Guid.NewGuid().ToString().ToUpperInvariant();
				PdfTokenWriter.WriteAscii(stream, id + " Do\n");
				PdfTokenWriter.WriteAscii(stream, " Q\n");

				// register resource
				PdfCosDictionary resources = this.Page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
				if (resources == null)
				{
					resources = new PdfCosDictionary();
					this.Page.ContentStreamContainer[PdfNames.Resources] = resources;
				}

				PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
				if (xObjects == null)
				{
					xObjects = new PdfCosDictionary();
					resources[PdfNames.XObject] = xObjects;
				}

				// The appearance stream is registered under the same name the Do operator uses;
				// without this the reference dangles.
				xObjects[id] = contentStream;
			}
		}

		/// <summary>
		/// Processes the resources of all appearance states.
		/// </summary>
		internal void ProcessAllAppearanceResources()
		{
			PdfCosDictionary apContainer = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apContainer != null)
			{
				foreach (string key in apContainer.Keys)
				{
					// Each key is converted back to a name object because the dictionary indexer
					// takes names.
					PdfCosName subKeyName = PdfNames.GetMatchingName(key);
					PdfCosDictionary cosContainer = apContainer[subKeyName] as PdfCosDictionary;
					if (cosContainer != null)
					{
						this.ProcessAppearanceResources(cosContainer);
					}
				}
			}
		}

		/// <summary>
		/// Gets transformation matrix to set the annotation to correct rotation and visible rectangle.
		/// </summary>
		/// <returns></returns>
		internal PdfCosArray GetRotationMatrix()
		{
			PdfCosArray transform = new PdfCosArray(new double[] { 1.0, 0.0, 0.0, 1.0, 0.0, 0.0 });

			// Rotation never returns a negative value, so the negative cases are not reached
			// through this getter.
			switch (this.Rotation)
			{
				case 90:
				case -270:
					// Rotates 90 degrees and shifts by the width so the result stays in positive
					// coordinates; for example, at width 20, point (0, 0) maps to (20, 0).
					transform = new PdfCosArray(new double[] { 0.0, 1.0, -1.0, 0.0, this.StandardRectangle.Width, 0.0 });
					break;
				case 180:
				case -180:
					transform = new PdfCosArray(new double[] { -1.0, 0.0, 0.0, -1.0, this.StandardRectangle.Width, this.StandardRectangle.Height });
					break;
				case 270:
				case -90:
					transform = new PdfCosArray(new double[] { 0.0, -1.0, 1.0, 0.0, 0.0, this.StandardRectangle.Height });
					break;
			}

			return transform;
		}

		/// <summary>
		/// Processes the resources of an appearance form XObject or of the appearance states it holds.
		/// </summary>
		/// <param name="dictionary">The appearance dictionary.</param>
		private void ProcessAppearanceResources(PdfCosDictionary dictionary)
		{
			string subType = dictionary.GetKeyValueAsString(PdfNames.Subtype, string.Empty);

			// A Form entry is a single appearance stream; anything else is treated as a state
			// dictionary whose entries each carry resources.
			if (subType == "/Form")
			{
				PdfCosDictionary resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfPageHelper.EmbedFontSubsets(resources);
				}
			}
			else
			{
				string[] keys = dictionary.Keys;
				PdfCosName keyName = null;
				for (int i = 0; i < keys.Length; i++)
				{
					keyName = PdfNames.GetMatchingName(keys[i]);
					PdfCosDictionary subDictionary = dictionary[keyName] as PdfCosDictionary;
					if (subDictionary != null)
					{
						PdfCosDictionary resources = subDictionary[PdfNames.Resources] as PdfCosDictionary;
						if (resources != null)
						{
							PdfPageHelper.EmbedFontSubsets(resources);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks that PDF flag is set in PDF annotation.
		/// </summary>
		/// <param name="flag">PDF annotation flag.</param>
		/// <returns></returns>
		private bool IsFlagSet(int flag)
		{
			int flags = 0;
			PdfCosNumber cosFlag = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
			if (cosFlag != null)
			{
				// A fractional F is truncated toward zero by the cast.
				flags = (int)cosFlag.Value;
			}

			// Comparing to flag itself means a mask with several bits is true only when all of
			// them are set.
			return (flags & flag) == flag;
		}

		/// <summary>
		/// Sets or remove PDF annotation flag.
		/// </summary>
		/// <param name="flag">PDF annotation flag.</param>
		/// <param name="value">True to set flag, or false to remove flag.</param>
		internal void SetFlag(int flag, bool value)
		{
			PdfCosNumber cosFlag = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
			if (cosFlag == null)
			{
				// A missing F is created as a fresh number and then modified in place.
				cosFlag = new PdfCosNumber();
				this.annotationDictionary[PdfNames.F] = cosFlag;
			}

			int flags = (int)cosFlag.Value;

			if (value)
			{
				flags |= flag;
			}
			else
			{
				flags &= ~flag;
			}

			cosFlag.Value = flags;
		}
		#endregion

		#region Fields

		protected double[] doubleBuffer;
		private PdfCosDictionary annotationDictionary;               // Main annotation cos container.
		protected PdfAnnotationType annotationType;             // Type of annotation.

		private PdfAction mouseEnterAction;                     // "/E MouseEnter"
		private PdfAction mouseLeaveAction;                     // "/X MouseExit"
		private PdfAction mouseDownAction;                      // "/D MouseDown"
		private PdfAction mouseUpAction;                        // "/U MouseUp"
		private PdfAction pageOpenAction;                       // "/PO PageOpen"
		private PdfAction pageCloseAction;                      // "/PC PageClose"
		private PdfAction pageVisibleAction;                    // "/PV PageVisible"
		private PdfAction pageInvisibleAction;                  // "/PI PageInvisible"

		protected PdfPage page;                                 // The page of annotation.
		protected PdfVisualRectangle visualRectangle;           // Unrotated visual annotation rectangle.
		protected PdfAnnotationAppearance appearance;           // Annotation appearance.
		protected bool isStandardAppearance = true;             // Whether appearance stream is calculated from annotation properties.
		#endregion
	}
}
