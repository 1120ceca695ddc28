namespace Mivoza.Pdf
{
    /// <summary>
    /// Document features.
    /// </summary>
    public class PdfDocumentFeatures
    {
        /// <summary>
        /// Initializes a new instance of the PdfDocumentFeatures class.
        /// </summary>
        public PdfDocumentFeatures()
        {
            // These two are already false from their field initializers and every unlisted bool
            // defaults to false, so pages are the only feature this constructor turns on.
            m_useStandardGlyphNames = false;
            m_disableDirectImage = false;
            m_pagesEnabled = true;
        }

        /// <summary>
        /// Sets every switch, including the two internal ones, to the same value, so passing true
        /// turns on scripts and attachments as well as DisableBitmap and CleanSymbol; passing false
        /// also turns pages off, unlike the public constructor.
        /// </summary>
        internal PdfDocumentFeatures(bool allFeatures)
        {
            m_documentFileAttachmentsEnabled = allFeatures;
            m_documentFormFieldsEnabled = allFeatures;
            m_documentJavaScriptFragmentsEnabled = allFeatures;
            m_documentNamedDestinationsEnabled = allFeatures;
            m_documentOutlineEnabled = allFeatures;
            // DisableBitmap follows allFeatures here, so the "all features" instance also disables
            // direct image handling rather than leaving it at its public default of false.
            m_disableDirectImage = allFeatures;
            m_useStandardGlyphNames = allFeatures;
            m_pageAnnotationsEnabled = allFeatures;
            m_pageGraphicsEnabled = allFeatures;
            m_pagesEnabled = allFeatures;
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document pages are enabled. Default value is true.
        /// </summary>
        public bool EnablePages
        {
            get { return m_pagesEnabled; }
            set { m_pagesEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the page graphics is enabled.
        /// </summary>
        public bool EnablePageGraphics
        {
            get { return m_pageGraphicsEnabled; }
            set { m_pageGraphicsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the page annotations are enabled.
        /// </summary>
        public bool EnablePageAnnotations
        {
            get { return m_pageAnnotationsEnabled; }
            set { m_pageAnnotationsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document outline is enabled.
        /// </summary>
        public bool EnableDocumentOutline
        {
            get { return m_documentOutlineEnabled; }
            set { m_documentOutlineEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document form fields are enabled.
        /// </summary>
        public bool EnableDocumentFormFields
        {
            get { return m_documentFormFieldsEnabled; }
            set { m_documentFormFieldsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document JavaScript fragments are enabled. Default value is false.
        /// </summary>
        public bool EnableDocumentJavaScriptFragments
        {
            get { return m_documentJavaScriptFragmentsEnabled; }
            set { m_documentJavaScriptFragmentsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document file attachments are enabled.
        /// </summary>
        public bool EnableDocumentFileAttachments
        {
            get { return m_documentFileAttachmentsEnabled; }
            set { m_documentFileAttachmentsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document named destinations are enabled.
        /// </summary>
        public bool EnableDocumentNamedDestinations
        {
            get { return m_documentNamedDestinationsEnabled; }
            set { m_documentNamedDestinationsEnabled = value; }
        }

        /// <summary>
        /// Internal name for m_useStandardGlyphNames; it is not reachable from outside the
        /// assembly, and the constructors differ on its value.
        /// </summary>
        internal bool UseStandardGlyphNames
        {
            get { return m_useStandardGlyphNames; }
            set { m_useStandardGlyphNames = value; }
        }

        /// <summary>
        /// Internal name for m_disableDirectImage; true when built with allFeatures and false from
        /// the public constructor.
        /// </summary>
        internal bool DisableDirectImage
        {
            get { return m_disableDirectImage; }
            set { m_disableDirectImage = value; }
        }

        // Document features
        bool m_pagesEnabled;
        bool m_pageGraphicsEnabled;
        bool m_pageAnnotationsEnabled;
        bool m_documentOutlineEnabled;
        bool m_documentFormFieldsEnabled;
        bool m_documentJavaScriptFragmentsEnabled;
        bool m_documentFileAttachmentsEnabled;
        bool m_documentNamedDestinationsEnabled;
        /// <summary>
        /// The initializers run before either constructor body, so the values assigned in the
        /// constructors always win.
        /// </summary>
        bool m_useStandardGlyphNames = false;
        bool m_disableDirectImage = false;
    }
}
