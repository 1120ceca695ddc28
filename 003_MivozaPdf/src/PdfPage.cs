using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf 
{
    /// <summary>
	/// Represents a page within the PDF document. 
	/// </summary>
    public class PdfPage : PdfContentStreamContainer 	{
		private bool _isDisposed;
		private PdfFixedDocument _document;
		private PdfAnnotationCollection _annotations;
		private PdfFieldCollection _fields;
		private PdfPageGraphics _graphics;
		private PdfPageGraphics _backgroundGraphics;
		private PdfPageGraphics _contentGraphics;
		private PdfStandardRectangle _mediaBox;
		private PdfStandardRectangle _cropBox;
		private PdfStandardRectangle _artBox;
		private PdfStandardRectangle _trimBox;
		private PdfStandardRectangle _bleedBox;		
		private PdfViewportCollection _viewports;
		private PdfOptionalContentGroupCollection _optionalContentGroups;

		/// <summary>
		/// LoadPageBoxes runs first, so that the page boxes are known before any graphics size
		/// themselves from them.
		/// </summary>
		internal PdfPage(PdfCosDictionaryContainer contentStream, bool graphicsState, bool annotationState, bool fieldState) : base(contentStream)
		{
			this.LoadPageBoxes(this.ContentStreamContainer);
			if (graphicsState)
			{
				this.InitializeGraphicsLayers();		
			}

			if (annotationState)
			{
				_annotations = new PdfAnnotationCollection(this);				
			}

			if (fieldState)
			{
				// Fields are created with no owner argument, and the page is then assigned to
				// Page.
				_fields = new PdfFieldCollection(null);
                _fields.Page = this;
			}

			PdfCosArray vp = contentStream[PdfNames.VP] as PdfCosArray;

			if (vp != null)
			{
				_viewports = new PdfViewportCollection(vp);
			}

			// Optional content groups always start empty here and are filled by LoadOptionalContentGroups.
			_optionalContentGroups = new PdfOptionalContentGroupCollection();
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPage"/> class.
		/// </summary>
		public PdfPage() : base(new PdfCosDictionaryContainer())
		{			
			// Created before MediaBox is assigned, so that the MediaBox setter also reaches these
			// graphics.
			_contentGraphics = new PdfPageGraphics(this);			
			this.ContentStreamContainer[PdfNames.Type] = PdfNames.Page;
			this.ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();
			PdfCosArray contents = new PdfCosArray();
			this.ContentStreamContainer[PdfNames.Contents] = contents;
			contents.Add(_contentGraphics.PrologueStream);
			contents.Add(_contentGraphics.ContentStream);
			contents.Add(_contentGraphics.EpilogueStream);
			// A new page defaults to US Letter, and it has no background graphics.
			this.MediaBox = new PdfStandardRectangle(0d, 0d, 612d, 792d);

			_contentGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);

			_graphics = _contentGraphics;
			_annotations = new PdfAnnotationCollection(this);
			_fields = new PdfFieldCollection(null);
			_fields.Page = this;
			_optionalContentGroups = new PdfOptionalContentGroupCollection();
		}

		#region Internal methods & properties

		internal bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
			set
			{
				_isDisposed = value;
			}
		}

		/// <summary>
		/// MediaBox and CropBox entries that are present but do not have 4 elements cause an
		/// exception, while such ArtBox, TrimBox and BleedBox entries are ignored. The lookup of
		/// every box goes through PdfPageHelper.GetInheritedAttribute, not directly through the page
		/// dictionary.
		/// </summary>
		private void LoadPageBoxes(PdfCosDictionaryContainer page)
		{
			PdfCosArray mediaBox = PdfPageHelper.GetInheritedAttribute(page, PdfNames.MediaBox) as PdfCosArray;
			if (mediaBox != null)
			{
				if (mediaBox.Length == 4)
				{
					_mediaBox = new PdfStandardRectangle(mediaBox);
				}
				else
				{
					// invalid mediaBox syntax.
					throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
				}
			}
			else
			{
				//fallback to letter size paper
				this.MediaBox = new PdfStandardRectangle(0d, 0d, 612d, 792d);
			}
			
			PdfCosArray cropBox = PdfPageHelper.GetInheritedAttribute(page, PdfNames.CropBox) as PdfCosArray;
			if (cropBox != null)
			{
				if (cropBox.Length == 4)
				{
					_cropBox = new PdfStandardRectangle(cropBox);
				}
				else
				{
					// invalid cropBox syntax.
					throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
				}
			}
			
			PdfCosArray artBox = PdfPageHelper.GetInheritedAttribute(page, PdfNames.ArtBox) as PdfCosArray;
			if (artBox != null && artBox.Length == 4)
			{
				_artBox = new PdfStandardRectangle(artBox);
			}

			PdfCosArray trimBox = PdfPageHelper.GetInheritedAttribute(page, PdfNames.TrimBox) as PdfCosArray;
			if (trimBox != null && trimBox.Length == 4)
			{
				_trimBox = new PdfStandardRectangle(trimBox);
			}

			PdfCosArray bleedBox = PdfPageHelper.GetInheritedAttribute(page, PdfNames.BleedBox) as PdfCosArray;
			if (bleedBox != null && bleedBox.Length == 4)
			{
				_bleedBox = new PdfStandardRectangle(bleedBox);
			}
		}

		/// <summary>
		/// Reads the optional content groups from /Properties in the page resources. The default
		/// state and lock flag of each group come from the D dictionary passed in, matched by the
		/// original object number of the group.
		/// </summary>
		internal void LoadOptionalContentGroups(PdfCosDictionary pageProperties)
		{
			PdfCosArray ocgOnArray = null;
			PdfCosArray ocgOffArray = null;
			PdfCosArray ocgLockedArray = null;

			if (pageProperties != null)
			{
				PdfCosDictionary propertyDictionary = pageProperties[PdfNames.D] as PdfCosDictionary;

				if (propertyDictionary != null)
				{
					ocgOnArray = propertyDictionary[PdfNames.ON] as PdfCosArray;
					ocgOffArray = propertyDictionary[PdfNames.OFF] as PdfCosArray;
					ocgLockedArray = propertyDictionary[PdfNames.Locked] as PdfCosArray;
				}
			}

			PdfCosDictionary resourcesDictionary = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resourcesDictionary != null)
			{
				PdfCosDictionary propertiesDictionary = resourcesDictionary[PdfNames.Properties] as PdfCosDictionary;

				if (propertiesDictionary != null)
				{
					// Held true while groups are being added and reset to false afterwards. The
					// flag stays true if an exception is thrown inside the loop.
					this._optionalContentGroups.AllowChanges = true;

					string[] keys = propertiesDictionary.Keys;

					foreach (string ocgName in keys)
					{
						PdfCosDictionaryContainer ocgTemp = propertiesDictionary[ocgName] as PdfCosDictionaryContainer;

						if (ocgTemp != null)
						{
							string ocgType = ocgTemp.GetKeyValueAsString(PdfNames.Type, "");

							// Only entries whose Type is /OCG become groups. Other property lists
							// are skipped.
							if (ocgType == "/OCG")
							{
								PdfOptionalContentGroup ocg = new PdfOptionalContentGroup(ocgTemp);
								this._optionalContentGroups.Add(ocg);

								if (ocgOnArray != null)
								{
									for (int i = 0; i < ocgOnArray.Length; i++)
									{
										IndirectReference ocgOnTemp = ocgOnArray[i] as IndirectReference;

										if (ocgOnTemp != null && ocgOnTemp.Number == ocgTemp.OriginalObjectNumber)
										{
											ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
										}
									}
								}
								else
								{
									ocg.DefaultState = PdfOptionalContentGroupDefaultState.On;
								}

								// OFF is checked after ON, so a group listed in both arrays ends
								// up Off.
								if (ocgOffArray != null)
								{
									for (int i = 0; i < ocgOffArray.Length; i++)
									{
										IndirectReference ocgOffTemp = ocgOffArray[i] as IndirectReference;

										if (ocgOffTemp != null && ocgOffTemp.Number == ocgTemp.OriginalObjectNumber)
										{
											ocg.DefaultState = PdfOptionalContentGroupDefaultState.Off;
										}
									}
								}

								if (ocgLockedArray != null)
								{
									for (int i = 0; i < ocgLockedArray.Length; i++)
									{
										IndirectReference ocgLockedTemp = ocgLockedArray[i] as IndirectReference;

										if (ocgLockedTemp != null && ocgLockedTemp.Number == ocgTemp.OriginalObjectNumber)
										{
											ocg.Locked = true;
										}
									}
								}
							}
						}
					}

					this._optionalContentGroups.AllowChanges = false;
				}
			}
		}
		
		internal void InitializeGraphicsLayers()
		{
			// Ensure PageContent is an array.
			PdfCosArray contents = null;
			
			if (this.ContentStreamContainer[PdfNames.Contents] == null)
			{
				contents = new PdfCosArray();
				this.ContentStreamContainer[PdfNames.Contents] = contents;
			}
			else
			{
				contents = this.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			}

			// Contents is either missing, an array, or a single stream or reference. A non-array
			// value is wrapped into a new array so that streams can be inserted before and after
			// it. Any other value is dropped.
			if (contents == null)
			{
				contents = new PdfCosArray();
				PdfCosStream existingContentsStream = this.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
				if (existingContentsStream != null)
				{
					contents.Add(existingContentsStream);
				}
				else 
				{
					IndirectReference existingForm = this.ContentStreamContainer[PdfNames.Contents] as IndirectReference;
					if (existingForm != null)
					{
						contents.Add(existingForm);
					}
				}

				this.ContentStreamContainer[PdfNames.Contents] = contents;
			}

			_backgroundGraphics = new PdfPageGraphics(this);
			
			_contentGraphics = new PdfPageGraphics(this);
			// Both color spaces are cleared on the foreground graphics, which follow unknown
			// existing content.
			_contentGraphics.CurrentState.StrokeColorSpace = null;
			_contentGraphics.CurrentState.FillColorSpace = null;

			PdfCosStream initContentStream = new PdfCosStream();
			initContentStream["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
            initContentStream.InternalStream = new PdfBlockStream();
			// The page content is rebuilt as background streams, this " q" stream, the existing
			// content, the closing " Q" stream, then the foreground streams. The q/Q pair keeps
			// any graphics state the existing content leaves behind from reaching what is drawn
			// later through the foreground graphics.
			PdfTokenWriter.WriteAscii(initContentStream.InternalStream," q\n");
			// Inserted at index 0 before the background streams, which are then inserted at 0 to 2
			// and push this stream to index 3. Reordering these calls changes which layer ends up
			// inside the q/Q pair.
			contents.Insert(0, initContentStream);

			PdfCosStream finishContentStream = new PdfCosStream();
            finishContentStream.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteAscii(finishContentStream.InternalStream, " Q\n");
			contents.Add(finishContentStream);

			// Background streams go in front of everything, so whatever is drawn through them is
			// painted first and ends up under the existing page content.
			contents.Insert(0, _backgroundGraphics.PrologueStream);
			contents.Insert(1, _backgroundGraphics.ContentStream);
			contents.Insert(2, _backgroundGraphics.EpilogueStream);

			// Foreground streams come after the closing " Q", so they start from the graphics
			// state that was saved before the existing content ran.
			contents.Add(_contentGraphics.PrologueStream);
			contents.Add(_contentGraphics.ContentStream);
			contents.Add(_contentGraphics.EpilogueStream);				

			_backgroundGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);							
			_contentGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);
			_graphics = _contentGraphics;
		}
        
		/// <summary>
		/// Every annotation dictionary gets its /P entry pointed back to this page. A widget is
		/// first resolved through the field collection, and any other annotation, or a widget that
		/// resolution did not return, is built as a plain annotation.
		/// </summary>
		internal void LoadAnnotations()
		{
			PdfCosArray pageAnnotations = ContentStreamContainer[PdfNames.Annots] as PdfCosArray;

			if (pageAnnotations == null)
			{
				return;
			}
			
			for (int i = 0; i < pageAnnotations.Length; i++)
			{
				PdfAnnotation currentAnnotation = null; 
				PdfCosDictionary currentAnnotationDictionary = pageAnnotations[i] as PdfCosDictionary;
				
				if (currentAnnotationDictionary != null)
				{
					currentAnnotationDictionary[PdfNames.P] = this.ContentStreamContainer;
					string subtype = currentAnnotationDictionary.GetEntryAsString("/Subtype", "");
					if (subtype == "/Widget")
					{
						currentAnnotation = _fields.FindWidget(currentAnnotationDictionary);
					}

					if (currentAnnotation == null)
					{
						currentAnnotation = PdfAnnotation.CreateAnnotation(currentAnnotationDictionary);
					}

					_annotations.Add(currentAnnotation);	
					// Cleared for every annotation added from the page array.
					currentAnnotationDictionary.IsModified = false;
				}
			}									
		}

		/// <summary>
		/// Replaces each widget whose field dictionary can be found with the first widget of the
		/// field built from it, and adds that field to the page fields. The annotation count is
		/// unchanged, so indexing by i stays valid.
		/// </summary>
		internal void LoadFields()
		{
			for (int i=0; i< _annotations.Count; i++)
			{
				string subtype = _annotations[i].AttachOutline.GetEntryAsString("/Subtype", "");

				if (subtype == "/Widget")
				{
					PdfCosDictionary fieldDictionary = FormFieldHelper.CopyWithInheritedEntries(_annotations[i].AttachOutline);
					if (fieldDictionary != null)
					{
						var kid = FormFieldHelper.CreateField(fieldDictionary, true);
						_annotations[i] = kid.Widgets[0];
						_fields.Add(kid);
					}
				}
			}
		}

		/// <summary>
		/// Draws the appearance of each visible or hidden-but-printable widget into one
		/// /FormFieldsLayer stream, removes every widget from the annotations, and clears the
		/// fields.
		/// </summary>
		internal void FlattenFields()
		{
			PdfCosStream formFieldsLayerContents = null;
			bool appendContentsStreamToContainer = true;

			if (ContentStreamContainer != null)
			{
			    PdfCosArray pageContents = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
				// A page loaded without graphics keeps a single Contents stream (or its reference)
				// as the file had it; it becomes the first entry of an array set as Contents, so
				// the layer can follow it.
				if (pageContents == null)
				{
					pageContents = new PdfCosArray();
					PdfCosObject singleContents = ContentStreamContainer[PdfNames.Contents];
					if (singleContents != null)
					{
						pageContents.Add(singleContents);
					}
					ContentStreamContainer[PdfNames.Contents] = pageContents;
				}
					
				for (int i = 0; i < pageContents.Length; i++)
				{
					PdfCosStream pageContentsStream = pageContents[i] as PdfCosStream;
					// A stream that already carries this marker is reused, so a second call adds
					// no new layer stream.
					if (pageContentsStream != null && pageContentsStream.GetEntryAsString("/XFPdf:Type", "")  == "/FormFieldsLayer")
					{
						formFieldsLayerContents = pageContentsStream;
						appendContentsStreamToContainer = false;
					}
				}

				if (formFieldsLayerContents == null)
				{
					formFieldsLayerContents = new PdfCosStream();
					formFieldsLayerContents["/XFPdf:Type"] = new PdfCosName("/FormFieldsLayer");
					formFieldsLayerContents.InternalStream = new PdfBlockStream();
				}

				bool anyFieldVisible = false;

				int j = 0;
                
				// The index advances only when nothing was removed, because Remove shifts the next
				// annotation into position j.
				while (j < _annotations.Count)
				{
					PdfFieldWidget fieldWidget = _annotations[j] as PdfFieldWidget;
					if (fieldWidget != null)
					{
						if (fieldWidget.Visibility == PdfFieldWidgetVisibility.Visible || fieldWidget.Visibility == PdfFieldWidgetVisibility.HiddenButPrintable)
						{
							fieldWidget.DrawAppearanceInto(formFieldsLayerContents.InternalStream);
							anyFieldVisible = true;
						}

						_annotations.Remove(fieldWidget);
					}
					else
					{
						j++;
					}
				}
                
				_fields.Clear();

				if (anyFieldVisible)
				{
					// A new layer stream is added to Contents only if at least one widget was
					// drawn into it.
					if (appendContentsStreamToContainer)
					{
						pageContents.Add(formFieldsLayerContents);
					}
				}
			}
		}

		internal void ReloadAnnotations()
		{
			LoadAnnotations();
		}

		internal void PrepareForSave()
		{
			EmbedFontSubsets();
		}

		internal void EmbedFontSubsets()
		{
			PdfCosDictionary resources = this.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources != null )
			{
				PdfPageHelper.EmbedFontSubsets(resources);
			}

			if (_annotations != null)
			{
				for (int i = 0; i < _annotations.Count; i++)
				{
					_annotations[i].ProcessAllAppearanceResources();
				}
			}
		}

		internal override void RegisterConfig()
		{
			PdfOperatorWriter.WriteRestoreState(_graphics.ContentStream.InternalStream);
		}

		internal override void WritePrologue()
		{
			PdfOperatorWriter.WriteSaveState(_graphics.ContentStream.InternalStream);
			// The CropBox is used when present, otherwise the MediaBox, and the page rotation is
			// passed along with its corners.
			PdfStandardRectangle rotateCropBox = _cropBox != null ? _cropBox : _mediaBox;
			PdfOperatorWriter.WriteYFlipTransform(_graphics.ContentStream.InternalStream, rotateCropBox.LLX, rotateCropBox.LLY, rotateCropBox.URX, rotateCropBox.URY, this.Rotation);
		}

		private void RemoveImageXObjects(PdfCosDictionary resources)
		{
			PdfCosDictionary xobjectsDict = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xobjectsDict != null)
			{
				string[] names = xobjectsDict.Keys;
				
				foreach (string name in names)
				{
					PdfCosStream xobject = xobjectsDict[name] as PdfCosStream;

					if (xobject != null)
					{
						string xObjectType = xobject.GetKeyValueAsString(PdfNames.Subtype, "");	
		
						if (xObjectType == "/Image")
						{
							xobjectsDict[name] = null;
						}

						PdfCosDictionary xResourcesDictionary = xobject[PdfNames.Resources] as PdfCosDictionary;

						if (xResourcesDictionary != null)
						{
							RemoveImageXObjects(xResourcesDictionary);	
						}
					}
				}
			}
		}

		#endregion

		#region Public methods & properties

		/// <summary>
		/// Gets underlying dictionary associated with the page.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.contentStreamContainer;
			}
		}
		
		/// <summary>
		/// Gets document where page is included.
		/// </summary>
		public PdfFixedDocument Document
		{
			get
			{
				return _document;
			}
			internal set
			{
				_document = value;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfAnnotationCollection"/> that contains annotations of the page.
		/// </summary>
		/// <seealso cref="PdfAnnotation"/>
		public PdfAnnotationCollection Annotations
		{
			get
			{
				return _annotations;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfFieldCollection"/> that contains form fields of the page.
		/// </summary>
		public PdfFieldCollection Fields
		{
			get
			{
				return _fields;
			}
		}
        
		/// <summary>
		/// Gets or sets a <see cref="PdfPageGraphics"/> class that provides various graphics operations, 
		/// for example, drawing of lines of text and shapes.
		/// </summary>
		public PdfPageGraphics Graphics
		{
			get
			{
				return _graphics;
			}
			internal set
			{
				// The setter only acts when the background graphics are current and null is
				// assigned. It then switches to the foreground graphics and drops the background
				// graphics, so SetGraphicsPosition does nothing afterwards. Any other assignment
				// is ignored.
				if (_graphics == _backgroundGraphics && value == null)
				{
					_graphics = _contentGraphics;
					_backgroundGraphics = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PdfStandardRectangle"/> object representing MediaBox of the PDF page.
		/// </summary>
		public PdfStandardRectangle MediaBox
		{
			get
			{
				return _mediaBox;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");
				}
						
				// A reference comparison. Assigning the same instance after changing its fields in
				// place does not rewrite the dictionary entry.
				if (_mediaBox != value)
				{
					_mediaBox = value;
					this.ContentStreamContainer[PdfNames.MediaBox] = _mediaBox.UpdateProject;
				}

				// Graphics follow the MediaBox only while there is no CropBox, since the CropBox
				// takes precedence when both exist.
				if (_cropBox == null)
				{
					if (_backgroundGraphics != null)
					{
						_backgroundGraphics.WritePrologue(_mediaBox);
					}

					if (_contentGraphics != null)
					{
						_contentGraphics.WritePrologue(_mediaBox);
					}	
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PdfStandardRectangle"/> object representing CropBox of the PDF page.
		/// </summary>
		public PdfStandardRectangle CropBox
		{
			get
			{
				return _cropBox;
			}
			set
			{
				if (value == null)
				{
                    // Null removes the /CropBox entry, and the graphics then fall back to the
                    // MediaBox.
                    this.ContentStreamContainer.RemoveEntry("/CropBox");
					_cropBox = value;
				}
				else if (_cropBox != value)
				{
					_cropBox = value;
					this.ContentStreamContainer[PdfNames.CropBox] = _cropBox.UpdateProject;
				}

				// Graphics are refreshed on every assignment, even when the same instance is
				// assigned again.
				if (_backgroundGraphics != null)
				{
					_backgroundGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);
				}

				if (_contentGraphics != null)
				{
					_contentGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PdfStandardRectangle"/> object representing ArtBox of the PDF page.
		/// </summary>
		public PdfStandardRectangle ArtBox
		{
			get
			{
				return _artBox;
			}
			set
			{
				// Null removes the entry from the page dictionary. The other optional boxes below
				// behave the same way.
				if (value == null)
				{
                    this.ContentStreamContainer.RemoveEntry("/ArtBox");
					_artBox = value;
					return;
				}

					
				if (_artBox != value)
				{
					_artBox = value;
					this.ContentStreamContainer[PdfNames.ArtBox] = _artBox.UpdateProject;
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PdfStandardRectangle"/> object representing TrimBox of the PDF page.
		/// </summary>
		public PdfStandardRectangle TrimBox
		{
			get
			{
				return _trimBox;
			}
			set
			{
				if (value == null)
				{
                    this.ContentStreamContainer.RemoveEntry("/TrimBox");
					_trimBox = value;
					return;
				}

					
				if (_trimBox != value)
				{
					_trimBox = value;
					this.ContentStreamContainer[PdfNames.TrimBox] = _trimBox.UpdateProject;
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PdfStandardRectangle"/> object representing BleedBox of the PDF page.
		/// </summary>
		public PdfStandardRectangle BleedBox
		{
			get
			{
				return _bleedBox;
			}
			set
			{
				if (value == null)
				{
                    this.ContentStreamContainer.RemoveEntry("/BleedBox");
					_bleedBox = value;
					return;
				}

					
				if (_bleedBox != value)
				{
					_bleedBox = value;
					this.ContentStreamContainer[PdfNames.BleedBox] = _bleedBox.UpdateProject;
				}
			}
		}

		/// <summary>
		/// Gets or sets width of the PDF page.
		/// </summary>
		public double Width
		{
			get
			{
				// Rotation is already in the range 0 to 359 and, when set through this class, a
				// multiple of 90. Any value other than 0 or 180 reports the height of the box.
				int rotation = Math.Abs( this.Rotation );

				PdfStandardRectangle rotateCropBox = this.CropBox;

				if (rotateCropBox == null)
				{
					rotateCropBox = this.MediaBox;
				}

				switch (rotation)
				{
					case 0:
					case 180:

						return rotateCropBox.Width;
				}

				return rotateCropBox.Height;
			}
			// The sizes are swapped for 90 and 270 degrees. On a page rotated by 90 degrees,
			// setting Width to 500 sets the Height of the box to 500. The MediaBox is changed in
			// place, and the CropBox is then assigned, which also creates a CropBox if there was
			// none.
			set
			{
				// Zero and negative sizes are rejected.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}

				int rotation = Math.Abs( this.Rotation );

				bool rotated = rotation == 90 || rotation == 270;

				PdfStandardRectangle rotateCropBox = this.CropBox;

				if (rotateCropBox == null)
				{
					// A copy, so that changing it does not also change the MediaBox through a
					// shared instance.
					rotateCropBox = new PdfStandardRectangle(_mediaBox.LLX, _mediaBox.LLY, _mediaBox.URX, _mediaBox.URY);
				}

				if (rotated)
				{
					rotateCropBox.Height = value;
					_mediaBox.Height = value;
				}
				else
				{
					rotateCropBox.Width = value;
					_mediaBox.Width = value;
				}

				// Assigning the CropBox is what updates the graphics. The change made to the
				// MediaBox in place does not rewrite the /MediaBox dictionary entry.
				this.CropBox = rotateCropBox;
			}
		}

		/// <summary>
		/// Gets or sets height of the PDF page.
		/// </summary>
		public double Height
		{
			get
			{
				int rotation = Math.Abs( this.Rotation );

				PdfStandardRectangle rotateCropBox = this.CropBox;

				if (rotateCropBox == null)
				{
					rotateCropBox = this.MediaBox;
				}

				switch (rotation)
				{
					case 0:
					case 180:

						return rotateCropBox.Height;
				}

				return rotateCropBox.Width;
			}
			// Same as Width, with the two axes swapped.
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}

				int rotation = Math.Abs( this.Rotation );

				bool rotated = rotation == 90 || rotation == 270;

				PdfStandardRectangle rotateCropBox = this.CropBox;

				if (rotateCropBox == null)
				{
					rotateCropBox = new PdfStandardRectangle(_mediaBox.LLX, _mediaBox.LLY, _mediaBox.URX, _mediaBox.URY);
				}

				if (rotated)
				{
					rotateCropBox.Width = value;
					_mediaBox.Width = value;
				}
				else
				{
					rotateCropBox.Height = value;
					_mediaBox.Height = value;
				}

				this.CropBox = rotateCropBox;
			}
		}

		/// <summary>
		/// Gets or sets clockwise rotation of the page in degrees. Default value is 0.
		/// </summary>
		/// <remarks>
		/// Valid rotation values are 0, 90, 180, 270 degrees.
		/// </remarks>
		public int Rotation
		{
			get
			{
				// /Rotate may hold any multiple of 90, including negative ones, and is normalized
				// into the range 0 to 359. For example, -90 becomes 270 and 450 becomes 90.
				int rotation = this.ContentStreamContainer.GetEntryAsInt("/Rotate", 0);

				while (rotation < 0)
				{
					rotation += 360;
				}

				while (rotation >= 360)
				{
					rotation -= 360;
				}

				return rotation;
			}
			set
			{
				// Only 0, 90, 180 and 270 are accepted, and a negative value such as -90 throws.
				// Setting the current value changes nothing.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:

						if (this.Rotation != value)
						{
							this.ContentStreamContainer["/Rotate"] = new PdfCosNumber(value);

							// The graphics are refreshed because the effective page orientation
							// has changed.
							if (_backgroundGraphics != null)
							{
								_backgroundGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);
							}

							if (_contentGraphics != null)
							{
								_contentGraphics.WritePrologue(_cropBox != null ? _cropBox : _mediaBox);
							}
						}

						return;
				}

				throw new ArgumentOutOfRangeException("Rotation");
			}
		}

		/// <summary>
		/// Gets and sets viewports of the page.
		/// </summary>
		public PdfViewportCollection Viewports
		{
			get
			{
				return _viewports;
			}
			set
			{
				// Null removes /VP from the page dictionary.
				_viewports = value;

				if (_viewports != null)
				{
					this.CosDictionary[PdfNames.VP] = _viewports.CosArray;
				}
                else
				{
					this.CosDictionary[PdfNames.VP] = null;
				}
			}
		}

		/// <summary>
		/// Optional content groups of the page content.
		/// Setter is only intended for internal purposes.
		/// </summary>
		public PdfOptionalContentGroupCollection OptionalContentGroups
		{
			get
			{
				return _optionalContentGroups;
			}
			internal set
			{
				_optionalContentGroups = value;
			}
		}

		/// <summary>
		/// Sets graphics position of the <see cref="Graphics"/> object relative to the existing page content.
		/// </summary>
		public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
		{
			// Only pages opened with graphics state enabled have background graphics. On new
			// pages, and after the background graphics have been dropped, this call has no effect.
			if (_backgroundGraphics != null)
			{
				_graphics = (graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent) ? _contentGraphics : _backgroundGraphics;
			}
		}

		/// <summary>
		/// Saves changes made to the page, such as added/modified annotations, added/modified form fields.
		/// </summary>
		/// <remarks>
		/// Is only intended to be used in save procedure, for example by <see cref="PdfFixedDocument"/> class.
		/// </remarks>
		public void Save()
		{
			// Save requires the page to belong to a document and the save to have been started
			// first.
			if (_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before it can be saved.");
			}

			if (_document.BeginSaveContext == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");
			}

			// Save assigns object numbers to everything reachable from the page dictionary.
			// Numbering starts at the writer's counter, and each call returns the next free
			// number. With a counter of 10 and three objects, they get 10, 11 and 12 and the
			// counter ends at 13.
			Dictionary<IIndirectObject, bool> pageObjectsCollection = _document.ListGroup.Catalog.CollectPageObjects(contentStreamContainer);


			long objectNumber = _document.BeginSaveContext.NextObjectNumber;

			foreach (KeyValuePair<IIndirectObject, bool> pageObject in pageObjectsCollection)
			{
				objectNumber = pageObject.Key.AssignObjectNumber(_document.BeginSaveContext, objectNumber);
			}

			// Receives the highest number just assigned, 12 in the example above, and is called
			// before any object is written.
			_document.BeginSaveContext.ResizeOffsets(objectNumber - 1);

			PdfCosName objectType = null;
			PdfCosDictionaryContainer objectContainer = null;

			foreach (KeyValuePair<IIndirectObject, bool> pageObject in pageObjectsCollection)
			{
				objectContainer = pageObject.Key as PdfCosDictionaryContainer;
				if (objectContainer != null)
				{
					objectType = objectContainer[PdfNames.Type] as PdfCosName;
					// Font and font descriptor dictionaries are numbered along with the rest but
					// are not written here.
					if (objectType != null && (objectType.Value == "/FontDescriptor" || objectType.Value == "/Font"))
					{
						continue;
					}
				}
				pageObject.Key.Write(_document.BeginSaveContext, pageObject.Key.Number);
			}

			// Must be stored only after all writes, so that the next page continues numbering from
			// here without reusing a number.
			_document.BeginSaveContext.NextObjectNumber = objectNumber;

			// After saving, the page no longer holds annotations, fields or graphics. Any later
			// use of Annotations, Fields or Graphics on this instance sees null or a drawing
			// target that is no longer listed in the contents.
			this._annotations = null;
			this._fields = null;
			this._backgroundGraphics = null;
			this._contentGraphics = null;

			PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosObject pageParent = contentStreamContainer[PdfNames.Parent];
			// The page dictionary is reduced to Parent, Resources and Type, which are read before
			// the call and put back after it.
			contentStreamContainer.ClearItems();
			contentStreamContainer[PdfNames.Parent] = pageParent;
			contentStreamContainer[PdfNames.Resources] = resources;
			contentStreamContainer[PdfNames.Type] = PdfNames.Page;
			// Removes image XObjects from the resources, and recursively from the resources of
			// nested XObjects, once the page has been written.
			if (resources != null)
			{
				this.RemoveImageXObjects(resources);
			}
		}

		/// <summary>
		/// Saves changes made to the images within the page.
		/// </summary>
		/// <remarks>
		/// Is only intended to be used in save procedure, for example by <see cref="PdfFixedDocument"/> class.
		/// </remarks>
		public void SaveImages()
		{
			if (_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");
			}

			if (_document.BeginSaveContext == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
			}

			List<IIndirectObject> pageImages = new List<IIndirectObject>();

			PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				PdfCosDictionary xobjectsDict = resources[PdfNames.XObject] as PdfCosDictionary;
			
				if (xobjectsDict != null)
				{
					string[] names = xobjectsDict.Keys;

					foreach (string name in names)
					{
						PdfCosStream xobject = xobjectsDict[name] as PdfCosStream;

						if (xobject != null)
						{
							Dictionary<IIndirectObject, bool> objectCollection = _document.ListGroup.Catalog.CollectPageObjects(xobject);

							foreach (KeyValuePair<IIndirectObject, bool> pageObject in objectCollection)
							{
								pageImages.Add(pageObject.Key);
							}
						}
					}
				}
			}

			// Uses the same numbering pattern as Save, but only for objects reachable from the
			// XObjects in the page resources.
			long objectNumber = _document.BeginSaveContext.NextObjectNumber;

			for (int i = 0; i < pageImages.Count; i++)
			{
				objectNumber = pageImages[i].AssignObjectNumber(_document.BeginSaveContext, objectNumber);
			}

			_document.BeginSaveContext.ResizeOffsets(objectNumber - 1);

			for (int i = 0; i < pageImages.Count; i++)
			{
				pageImages[i].Write(_document.BeginSaveContext, pageImages[i].Number);
			}

			_document.BeginSaveContext.NextObjectNumber = objectNumber;

			for (int i = 0; i < pageImages.Count; i++)
			{
				PdfCosStream image = pageImages[i] as PdfCosStream;

				if (image != null)
				{
					// The stream data of each image is released once it has been written.
					image.InternalStream = null;
				}
			}
		}

		/// <summary>
		/// Saves changes made to the page content within the page.
		/// </summary>
		/// <remarks>
		/// Is only intended to be used in save procedure, for example by <see cref="PdfFixedDocument"/> class.
		/// </remarks>
		public void SaveGraphics()
		{
			if (_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");
			}

			if (_document.BeginSaveContext == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
			}

			long objectNumber = _document.BeginSaveContext.NextObjectNumber;

			PdfCosArray pageContents = contentStreamContainer[PdfNames.Contents] as PdfCosArray;
			// A page loaded without graphics keeps a single Contents stream as the file had it,
			// and that stream is taken as the only entry.
			if (pageContents == null)
			{
				pageContents = new PdfCosArray();
				PdfCosStream singleContentsStream = contentStreamContainer[PdfNames.Contents] as PdfCosStream;
				if (singleContentsStream != null)
				{
					pageContents.Add(singleContentsStream);
				}
			}

			// Only content streams that carry a Filter entry are numbered and written here. The
			// others are left to Save.
			for (int i = 0; i < pageContents.Length; i++)
			{
				PdfCosStream pageContentsStream = pageContents[i] as PdfCosStream;
				if (pageContentsStream != null && pageContentsStream[PdfNames.Filter] != null)
				{
					objectNumber = pageContentsStream.AssignNumber(_document.BeginSaveContext, objectNumber);
				}
			}

			_document.BeginSaveContext.ResizeOffsets(objectNumber - 1);

			for (int i = 0; i < pageContents.Length; i++)
			{
				PdfCosStream pageContentsStream = pageContents[i] as PdfCosStream;
				if (pageContentsStream != null && pageContentsStream[PdfNames.Filter] != null)
				{
					pageContentsStream.WriteTo(_document.BeginSaveContext, pageContentsStream.ObjectNumber);
					// The data of each written stream is released after the write.
					pageContentsStream.InternalStream = null;
				}
			}

			_document.BeginSaveContext.NextObjectNumber = objectNumber;
		}

		/// <summary>
		/// Converts point from a visual coordinate system to a standard coordinate system of the page.
		/// </summary>
		/// <param name="point">Visual point.</param>
		/// <remarks>
		/// <para>The visual coordinate system has its origin in the top-left corner of the page's CropBox rectangle.</para>
		/// <para>The standard coordinate system has its origin in the lower-left corner of the page's CropBox rectangle.</para>
		/// </remarks>
		/// <returns>Returns instance of the PdfPoint that is equal to a point passed into a method, 
		/// except the coordinates are converted to the standard coordinate system.</returns>
		/// <seealso cref="ConvertStandardPointToVisualPoint"/>
		public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
		{
			return PdfPageHelper.ToPagePoint(point, this);
		}

		/// <summary>
		/// Converts point from a standard coordinate system to a visual coordinate system of the page.
		/// </summary>
		/// <param name="point">Standard point.</param>
		/// <remarks>
		/// <para>The visual coordinate system has its origin in the top-left corner of the page's CropBox rectangle.</para>
		/// <para>The standard coordinate system has its origin in the lower-left corner of the page's CropBox rectangle.</para>
		/// </remarks>
		/// <returns>Returns instance of the PdfPoint that is equal to a point passed into a method, 
		/// except the coordinates are converted to the visual coordinate system.</returns>
		/// <seealso cref="ConvertVisualPointToStandardPoint"/>
		public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
		{
			return PdfPageHelper.ToVisualPoint(point, this);
		}

		/// <summary>
		/// Converts rectangle from a visual coordinate system to a standard coordinate system of the page.
		/// </summary>
		/// <param name="visualRectangle">The visual rectangle.</param>
		/// <remarks>
		/// <para>The visual coordinate system has its origin in the top-left corner of the page's CropBox rectangle.</para>
		/// <para>The standard coordinate system has its origin in the lower-left corner of the page's CropBox rectangle.</para>
		/// </remarks>
		/// <returns>Returns instance of the PdfStandardRectangle that is equal to a rectangle passed into a method, 
		/// except the coordinates are converted to the standard coordinate system.</returns>
		/// <seealso cref="ConvertStandardRectangleToVisualRectangle"/>
		public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
		{
			// Visual Y grows downward and standard Y grows upward, so the corners swap roles. Min
			// and max restore the lower-left and upper-right order. For a Letter page without
			// rotation, the visual rectangle at (0, 0) of size 100 by 50 becomes the standard
			// rectangle from (0, 742) to (100, 792).
			PdfPoint topLeft = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));
			PdfPoint bottomRight = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));

			PdfStandardRectangle standardRectangle = new PdfStandardRectangle(
				Math.Min(topLeft.X, bottomRight.X),
				Math.Min(topLeft.Y, bottomRight.Y),
				Math.Max(topLeft.X, bottomRight.X),
				Math.Max(topLeft.Y, bottomRight.Y));

			return standardRectangle;
		}

		/// <summary>
		/// Converts rectangle from a standard coordinate system to a visual coordinate system of the page.
		/// </summary>
		/// <param name="standardRectangle">The standard rectangle.</param>
		/// <remarks>
		/// <para>The visual coordinate system has its origin in the top-left corner of the page's CropBox rectangle.</para>
		/// <para>The standard coordinate system has its origin in the lower-left corner of the page's CropBox rectangle.</para>
		/// </remarks>
		/// <returns>Returns instance of the PdfVisualRectangle that is equal to a rectangle passed into a method, 
		/// except the coordinates are converted to the visual coordinate system.</returns>
		/// <seealso cref="ConvertVisualRectangleToStandardRectangle"/>
		public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
		{
			PdfPoint topLeft = ConvertStandardPointToVisualPoint(standardRectangle.LL);
			PdfPoint bottomRight = ConvertStandardPointToVisualPoint(standardRectangle.UR);

			// The width and height are taken as absolute differences, so they are non-negative
			// whatever the rotation.
			PdfVisualRectangle visualRectangle = new PdfVisualRectangle(
				Math.Min(topLeft.X, bottomRight.X),
				Math.Min(topLeft.Y, bottomRight.Y),
				Math.Abs(bottomRight.X - topLeft.X),
				Math.Abs(bottomRight.Y - topLeft.Y));

			return visualRectangle;
		}
		#endregion
	}
}
