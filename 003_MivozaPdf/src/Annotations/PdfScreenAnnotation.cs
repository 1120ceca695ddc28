/*
 * Exposes a screen annotation's media rendition action and placeholder image as properties. A new
 * instance builds a chain of rendition, media clip, file specification, embedded file dictionary
 * and stream, then stores the action under /A. A loaded instance reads /A and /MK /I instead, so
 * the rendition action can be null; the media getters then return defaults and the setters drop
 * the value after checking it. Setting Placeholder writes or removes /MK /I and calls
 * RefreshAppearance, which either draws the placeholder over the annotation size or only updates
 * the rotation matrix of an existing custom appearance.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents annotation that defines a media clip and an associated playback environment.
    /// </summary>
    public class PdfScreenAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Null when a loaded dictionary has no /A dictionary, so every media property checks it
        /// before walking the nested rendition objects.
        /// </summary>
        private PdfRenditionAction renditionAction;
        private PdfFormXObject placeholder;

        /// <summary>
        /// Initializes a new instance of PdfScreenAnnotation.
        /// </summary>
        public PdfScreenAnnotation()
		{
			this.AttachOutline[PdfNames.Subtype] = PdfNames.Screen;
			this.annotationType = PdfAnnotationType.Screen;
			// Each nested object is created here so the chains used by MoviePayload, MimeType and
			// MovieFile can be followed without null checks; the action dictionary is attached
			// under /A only after the chain is complete.
			this.renditionAction = new PdfRenditionAction();
			this.renditionAction.Annotation = this;
			this.renditionAction.Rendition = new MediaRendition();
			this.renditionAction.Rendition.MediaClip = new MediaClipData();
			this.renditionAction.Rendition.MediaClip.Data = new PdfFileSpecification();
			this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor = new PdfEmbeddedFileDictionary();
			this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor.InsertServer = new PdfEmbeddedFileStream();
			this.AttachOutline[PdfNames.A] = this.renditionAction.CosAction;
		}

	    internal PdfScreenAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
		{
			this.annotationType = PdfAnnotationType.Screen;
			var cosdt = cosDictionary[PdfNames.A] as PdfCosDictionary;
			if (cosdt != null)
			{
				this.renditionAction = new PdfRenditionAction(cosdt);
				this.renditionAction.Annotation = this;
			}
			var cosdt2 = cosDictionary[PdfNames.MK] as PdfCosDictionary;
			if (cosdt2 != null)
			{
				var stm = cosdt2[PdfNames.I] as PdfCosStream;
				if (stm != null)
				{
					this.placeholder = new PdfFormXObject(stm);
				}
			}
			// If the base already holds an appearance, it is marked non-standard, so
			// RefreshAppearance only rewrites its matrix instead of redrawing it from the
			// placeholder.
			if (this.appearance != null)
			{
				this.isStandardAppearance = false;
			}
		}

		/// <summary>
		/// Gets or sets a text string containing a short descriptive title for the annotation.
		/// </summary>
		public string Title
		{
			get
			{
			    return this.AttachOutline.GetEntryAsString("/T", "");
			}
			set
			{
				if(value != null)
				{
					this.AttachOutline[PdfNames.T] = new PdfCosString(value);
				}
				else
				{
					this.AttachOutline[PdfNames.T] = null;
				}
			}
		}

		/// <summary>
		/// Gets or set actual movie file to play.
		/// </summary>
		public byte[] MoviePayload
		{
			get
			{
				byte[] payload = null;
				if (this.renditionAction != null)
				{
					payload = this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor.InsertServer.ToggleControl;
				}
				return payload;
			}
			set
			{
				// Null is rejected even when there is no rendition action; in that case a non-null
				// value is silently ignored.
				if (value == null)
				{
					throw new System.ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
				}
				if (this.renditionAction != null)
				{
					this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor.InsertServer.ToggleControl = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a mimetype describing the type of movie to play.
		/// </summary>
		public string MimeType
		{
			get
			{
				string mimeType = null;
				if (this.renditionAction != null)
				{
					mimeType = this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor.InsertServer.InsertServer;
				}
				return mimeType;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new System.ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}
				if (this.renditionAction != null)
				{
					// The MIME type is stored in two places, on the media clip and on the embedded
					// file stream, so both stay in step.
					this.renditionAction.Rendition.MediaClip.ContentType = value;
					this.renditionAction.Rendition.MediaClip.Data.ReplaceEditor.InsertServer.InsertServer = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a form XObject defining the visual appearance.
		/// </summary>
		public PdfFormXObject Placeholder
		{
			get { return this.placeholder; }
			set
			{
				// Assigning the same instance again does nothing and triggers no redraw.
				if (!ReferenceEquals(this.placeholder, value))
				{
					this.placeholder = value;
					if (this.placeholder != null)
					{
						var cosdt = this.AttachOutline[PdfNames.MK] as PdfCosDictionary;
						if (cosdt == null)
						{
							cosdt = new PdfCosDictionary();
							AttachOutline[PdfNames.MK] = cosdt;
						}
						cosdt[PdfNames.I] = this.placeholder.ContentStreamContainer;
					}
					else
					{
						var cosdt = this.AttachOutline[PdfNames.MK] as PdfCosDictionary;
						if (cosdt != null)
						{
							cosdt[PdfNames.I] = null;
							// Removing /I can leave /MK empty, and an empty /MK is then dropped
							// from the annotation.
							if (cosdt.Count == 0)
							{
								AttachOutline[PdfNames.MK] = null;
							}
						}
					}
					// Any placeholder change, including setting null, switches back to the
					// generated appearance, so a loaded custom appearance is replaced on this
					// refresh.
					this.isStandardAppearance = true;
					this.RefreshAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to Show or not movie player user interface if valid (not present in PDF 1.4).
		/// </summary>
		public bool ShowMoviePlayerUserInterface
		{
			get
			{
				bool showControls = false;
				if (this.renditionAction != null)
				{
					showControls = this.renditionAction.Rendition.ShowControls;
				}
				return showControls;
			}
			set
			{
				if (this.renditionAction != null)
				{
					this.renditionAction.Rendition.ShowControls = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum duration a movie should be played back; value -1 indicate that the movie should be played until the playback operation is terminated. Recommended minimum value is 5 seconds.
		/// </summary>
		public double Duration
		{
			get
			{
				// Returns -1 when there is no rendition action, the same value documented as "play
				// until stopped".
				double duration = -1;
				if (this.renditionAction != null)
				{
					duration = this.renditionAction.Rendition.Duration;
				}
				return duration;
			}
			set
			{
				if (this.renditionAction != null)
				{
					this.renditionAction.Rendition.Duration = value;
				}
			}
		}

	    internal override void RefreshAppearance()
		{
			if(this.isStandardAppearance)
			{
				if (this.placeholder != null)
				{
					// Size comes from StandardRectangle, then from VisualRectangle; with neither
					// set, the appearance is 0 by 0.
					double width = 0;
					double height = 0;
					if(this.StandardRectangle != null)
					{
						width = this.StandardRectangle.Width;
						height = this.StandardRectangle.Height;
					}
					else if(this.VisualRectangle != null)
					{
						 width = this.VisualRectangle.Width;
						 height = this.VisualRectangle.Height;
					}
					var appearance = new PdfAnnotationAppearance(width, height);
					// The placeholder is stretched to fill the whole appearance; for example, a
					// 100 by 50 rectangle draws it at 0,0 scaled to 100 by 50, whatever its own
					// size.
					appearance.Graphics.DrawFormXObject(this.placeholder, 0, 0, appearance.Width, appearance.Height);
					this.NormalAppearance = appearance;
				}
				else
				{
					// Without a placeholder, the generated normal appearance is cleared.
					this.NormalAppearance = null;
				}
			}
			else
			{
				// The custom appearance is left as drawn, and only its /Matrix is replaced to
				// follow the current rotation.
				var matrix = this.GetRotationMatrix();
				this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			}
		}

        public string MovieFile
        {
            get
            {
                // Returns an empty string rather than null when there is no rendition action,
                // unlike MoviePayload and MimeType.
                var fileName = "";
                if (this.renditionAction != null)
                {
                    fileName = this.renditionAction.Rendition.MediaClip.Data.InsertServer;
                }
                return fileName;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
                }
                if (this.renditionAction != null)
                {
                    // The same file name is also used as the rendition name and the media clip
                    // name.
                    var fileName = value;
                    this.renditionAction.Rendition.MediaClip.Data.InsertServer = fileName;
                    this.renditionAction.Rendition.Name = fileName;
                    this.renditionAction.Rendition.MediaClip.Name = fileName;
                }
            }
        }
    }
}
