/*
 * Exposes a rich media annotation's content, settings and placeholder, keeping each in step with
 * its entry in the annotation dictionary (RichMediaContent, RichMediaSettings and MK). The
 * constructor for a new annotation attaches fresh content and settings. The loading constructor
 * wraps whatever dictionaries exist and creates only the settings when they are missing.
 * FlashPayload stores data as the first asset and links it to the first instance of the first
 * configuration, and FlashFile then renames that asset. RefreshAppearance either draws the
 * placeholder as the normal appearance or, for an appearance loaded from the file, only updates
 * its matrix; setting Placeholder switches back to the generated appearance.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a rich media annotation in a PDF document (ISO-32000-2008)
    /// </summary>
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        #region Private Members
        /// <summary>
        /// Wrappers over the RichMediaSettings and RichMediaContent dictionaries; content can stay
        /// null when a loaded annotation has none.
        /// </summary>
        private PdfRichMediaSettings settings;
        private PdfRichMediaContent content;
        private PdfFormXObject placeholder;
        #endregion

        #region Public APIs

        #region Constructor

        /// <summary>
        /// Creates a new instance of the PdfRichMediaAnnotation class.
        /// </summary>
        public PdfRichMediaAnnotation()
        {
            this.AttachOutline[PdfNames.Subtype] = PdfNames.RichMedia;
            this.annotationType = PdfAnnotationType.RichMedia;

            // Both wrappers are created and their dictionaries attached at once, so the getters
            // see non-null objects on a new annotation.
            this.content = new PdfRichMediaContent();
            this.AttachOutline[PdfNames.RichMediaContent] = this.content.CosDictionary;

            this.settings = new PdfRichMediaSettings();
            this.AttachOutline[PdfNames.RichMediaSettings] = this.settings.CosDictionary;
        }

        /// <summary>
        /// Creates a new instance of the PdfRichMediaAnnotation class
        /// </summary>
        /// <param name="cosDictionary">Graph projection of the annotation</param>
        internal PdfRichMediaAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.RichMedia;

            var settingsDict = this.AttachOutline[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (settingsDict != null)
            {
                this.settings = new PdfRichMediaSettings(settingsDict);
            }
            else
            {
                // Settings are created when absent so the activation and deactivation conditions
                // have an object to read; content is not created, and stays null without a
                // RichMediaContent entry.
                this.settings = new PdfRichMediaSettings();
                this.AttachOutline[PdfNames.RichMediaSettings] = this.settings.CosDictionary;
            }

            var contentDict = this.AttachOutline[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (contentDict != null)
            {
                this.content = new PdfRichMediaContent(contentDict);
            }


            var MKDict = this.AttachOutline[PdfNames.MK] as PdfCosDictionary;

            if (MKDict != null)
            {
                var iDict = MKDict[PdfNames.I] as PdfCosStream;

                if (iDict != null)
                {
                    this.placeholder = new PdfFormXObject(iDict);
                }
            }

            // An appearance that came with the loaded dictionary is marked custom, so
            // RefreshAppearance keeps its content and only updates its matrix until Placeholder is
            // assigned.
            if ((this.appearance != null))
            {
                this.isStandardAppearance = false;
            }

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the annotation settings
        /// </summary>
        public PdfRichMediaSettings Settings
        {
            get
            {
                return this.settings;
            }
            internal set
            {
                this.settings = value;
                // The dictionary entry follows the setter, and a null value stores null for
                // RichMediaSettings.
                this.AttachOutline[PdfNames.RichMediaSettings] = this.settings != null ? this.settings.CosDictionary : null;
            }
        }

        /// <summary>
        /// Gets or sets the annotation content
        /// </summary>
        public PdfRichMediaContent RichMediaContent
        {
            get
            {
                return this.content;
            }
            internal set
            {
                this.content = value;
            }
        }

        /// <summary>
        /// Flash file content
        /// </summary>
        public byte[] FlashPayload
        {
            get
            {
                byte[] result = null;
                // Null is returned unless content exists with at least one asset whose file
                // specification has a ReplaceEditor; the bytes come from the first asset only.
                if (this.content != null && this.content.Assets != null && this.content.Assets.Count > 0 &&
                    this.content.Assets[0].FileSpecification.ReplaceEditor != null)
                {
                    result = this.content.Assets[0].FileSpecification.ReplaceEditor.InsertServer.ToggleControl;
                }

                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");
                }

                // Missing content is created and attached to the dictionary before the asset is
                // stored.
                if (this.content == null)
                {
                    this.content = new PdfRichMediaContent();
                    this.AttachOutline[PdfNames.RichMediaContent] = this.content.CosDictionary;
                }

                // The data always goes into slot 0 under the name FlashData, either as the only
                // item of a new collection or in place of the existing first asset; later assets
                // are kept.
                var asset = new PdfRichMediaAsset("FlashData", value);
                if (this.content.Assets == null ||
                    this.content.Assets.Count == 0)
                {
                    this.content.Assets = new PdfRichMediaAssetCollection();
                    this.content.Assets.Add(asset);
                }
                else
                {
                    this.content.Assets[0] = new PdfRichMediaAsset("FlashData", value);
                }

                // A configuration and instance are added only when missing, and the first
                // configuration is linked to the asset.
                if (this.content.Configurations.Count == 0)
                {
                    this.content.Configurations.Add(new PdfRichMediaConfiguration());
                }
                if (this.content.Configurations[0].Instances.Count == 0)
                {
                    this.content.Configurations[0].Instances.Add(new PdfRichMediaInstance());
                }
                this.content.Configurations[0].Instances[0].Asset = this.content.Assets[0];
            }
        }

        /// <summary>
        /// Defines when the rich media content is activated
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                // ExplicitActivation is returned when there are no settings or the settings hold
                // no MediaActivation.
                var result = PdfRichMediaActivationCondition.ExplicitActivation;

                if (this.settings != null && this.settings.MediaActivation != null)
                {
                    result = this.settings.MediaActivation.ActivationCondition;
                }

                return result;
            }
            set
            {
                // Settings are created and attached on demand, and the condition is then written
                // through MediaActivation.
                if (this.settings == null)
                {
                    this.settings = new PdfRichMediaSettings();
                    this.AttachOutline[PdfNames.RichMediaSettings] = this.settings.CosDictionary;
                }

                this.settings.MediaActivation.ActivationCondition = value;
            }
        }

        /// <summary>
        /// Defines when the rich media content is deactivated
        /// </summary>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                // ExplicitDeactivation is the fallback only when there are no settings at all.
                var result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

                if (this.settings != null)
                {
                    result = this.settings.MediaDeactivation.DeactivationCondition;
                }

                return result;
            }
            set
            {
                if (this.settings == null)
                {
                    this.settings = new PdfRichMediaSettings();
                    this.AttachOutline[PdfNames.RichMediaSettings] = this.settings.CosDictionary;
                }

                this.settings.MediaDeactivation.DeactivationCondition = value;
            }
        }

        /// <summary>
        /// Gets or sets the optional placeholder content
        /// </summary>
        public PdfFormXObject Placeholder
        {
            get
            {
                return this.placeholder;
            }
            set
            {

                // Assigning the same object again does nothing, and any change redraws.
                if (this.placeholder != value)
                {
                    this.placeholder = value;
                    if (this.placeholder != null)
                    {
                        var MKDict = this.AttachOutline[PdfNames.MK] as PdfCosDictionary;
                        if (MKDict == null)
                        {
                            MKDict = new PdfCosDictionary();
                            this.AttachOutline[PdfNames.MK] = MKDict;
                        }
                        MKDict[PdfNames.I] = this.placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        var existingMKDict = this.AttachOutline[PdfNames.MK] as PdfCosDictionary;

                        if (existingMKDict != null)
                        {
                            existingMKDict[PdfNames.I] = null;
                            if (existingMKDict.Count == 0)
                            {
                                this.AttachOutline[PdfNames.MK] = null;
                            }
                        }

                    }

                    // Any change switches to the generated appearance, replacing a custom
                    // appearance loaded from the file.
                    this.isStandardAppearance = true;

                    this.RefreshAppearance();
                }
            }
        }

        #endregion

        #region Internal Members
        internal override void RefreshAppearance()
        {
            if (this.isStandardAppearance)
            {
                if (this.placeholder != null)
                {
                    var vWidth = 0d;
                    var vHeight = 0d;

                    // The size comes from StandardRectangle, or from VisualRectangle when that is
                    // null; with neither, the appearance is 0 by 0.
                    if (this.StandardRectangle != null)
                    {
                        vWidth = this.StandardRectangle.Width;
                        vHeight = this.StandardRectangle.Height;
                    }
                    else if (this.VisualRectangle != null)
                    {
                        vWidth = this.VisualRectangle.Width;
                        vHeight = this.VisualRectangle.Height;
                    }

                    var print = new PdfAnnotationAppearance(vWidth, vHeight);
                    // The placeholder is stretched from the origin to fill the whole appearance.
                    print.Graphics.DrawFormXObject(this.placeholder, 0, 0, print.Width, print.Height);
                    this.NormalAppearance = print;
                }
                else
                {
                    // Without a placeholder, the normal appearance is cleared.
                    this.NormalAppearance = null;
                }
            }
            else
            {
                // A custom appearance keeps its content; only its matrix is refreshed from
                // GetRotationMatrix.
                var matrix = this.GetRotationMatrix();
                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }

        /// <summary>
        /// Flash file path
        /// </summary>
        public string FlashFile
        {
            get
            {
                // An empty string, not null, is returned when there is no first asset with a file
                // specification and a ReplaceEditor.
                var result = "";

                if (this.content != null && this.content.Assets != null && this.content.Assets.Count > 0 && this.content.Assets[0].FileSpecification != null
                    && this.content.Assets[0].FileSpecification.ReplaceEditor != null)
                {
                    result = this.content.Assets[0].FileSpecification.InsertServer;
                }
                return result;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");
                }

                // Content and a first asset must already exist, as FlashPayload's setter leaves
                // them; the same string becomes both the file specification's InsertServer and the
                // asset name.
                this.content.Assets[0].FileSpecification.InsertServer = value;
                this.content.Assets[0].AssetName = value;

            }
        }
        #endregion

        #endregion
    }

}
