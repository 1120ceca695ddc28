using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines 3D lighting style.
	/// </summary>
	public enum Pdf3DLightingStyle
	{
		/// <summary>
		/// Use per-artboard lights.
		/// </summary>
		Artwork = 0,
		/// <summary>
		/// No lighting. Colors are emission only.
		/// </summary>
		None = 1,
		/// <summary>
		/// Hemispheric lighting (sky is bright, ground is dim).
		/// </summary>
		White = 2,
		/// <summary>
		/// Bright directional light.
		/// </summary>
		Day = 3,
		/// <summary>
		/// Dim directional light.
		/// </summary>
		Night = 4,
		/// <summary>
		/// Strong overhead lighting.
		/// </summary>
		Hard = 5,
		/// <summary>
		/// Raking white light.
		/// </summary>
		Primary = 6,
		/// <summary>
		/// Blue light.
		/// </summary>
		Blue = 7,
		/// <summary>
		/// Red light.
		/// </summary>
		Red = 8,
		/// <summary>
		/// Grayscale cube lighting.
		/// </summary>
		Cube = 9,
		/// <summary>
		/// CAD light.
		/// </summary>
		CAD = 10,
		/// <summary>
		/// Light at the user's point of view.
		/// </summary>
		Headlamp = 11,
	}
	/// <summary>
	/// Defines 3D camera projection clipping style.
	/// </summary>
	public enum Pdf3DProjectionClippingStyle
	{
		/// <summary>
		/// Clipping planes are specified explicitly.
		/// </summary>
		ExplicitNearFar = 0,
		/// <summary>
		/// Clipping planes computed automatically to fit the 3D content (not saved and not used directly by the renderer).
		/// </summary>
		AutomaticNearFar = 1,
	}
	/// <summary>
	/// Defines 3D camera projection orthographic scale strategy.
	/// </summary>
	public enum Pdf3DProjectionOrthoScaleStrategy
	{
		/// <summary>
		/// Orthographic scale matches the horizontal dimension (width).
		/// </summary>
		Width = 0,
		/// <summary>
		/// Orthographic scale matches the vertical dimension (height).
		/// </summary>
		Height = 1,
		/// <summary>
		/// Orthographic scale matches the smaller value of width and height.
		/// </summary>
		Min = 2,
		/// <summary>
		/// Orthographic scale matches the larger value of width and height.
		/// </summary>
		Max = 3,
		/// <summary>
		/// Orthographic scale matches the provided absolute size.
		/// </summary>
		Absolute = 4,
	}
	/// <summary>
	/// Defines 3D camera projection type.
	/// </summary>
	public enum Pdf3DProjectionType
	{
		/// <summary>
		/// Parallel orthographic projection.
		/// All lines of sight run parallel to the line of sight of the camera.
		/// </summary>
		Orthographic = 0,
		/// <summary>
		/// Perspective slideshow projection. (x,y or z axis direction determines 
		/// projection line of sight degree)
		/// </summary>
		Perspective = 1,
	}
	/// <summary>
	/// Defines 3D model rendering mode.
	/// </summary>
	public enum Pdf3DRenderingMode
	{
		/// <summary>
		/// Render the solid object with the textures and materials which have been specified for them.
		/// </summary>
		Solid = 0,
		/// <summary>
		/// Render the solid object with its textures and materials in addition to the lines that make up its triangle mesh.
		/// </summary>
		SolidWireframe = 1,
		/// <summary>
		/// Make all materials transparent except the primary material, 
		/// and render the textures associated with all of the materials, 
		/// taking the Opacity material property into account.
		/// </summary>
		Transparent = 2,
		/// <summary>
		/// Make all materials transparent except for the primary material,
		/// and render the textures associated with that material as well as the lines that make up the triangle mesh.
		/// </summary>
		TransparentWireframe = 3,
		/// <summary>
		/// Determine and render the bounding box of the 3D artwork.
		/// </summary>
		BoundingBox = 4,
		/// <summary>
		/// Make all materials transparent except for the primary material,
		/// and render the textures associated with that material as well as the bounding boxes of axis aligned sub-meshes .
		/// </summary>
		TransparentBoundingBox = 5,
		/// <summary>
		/// Make all materials transparent except for the primary material,
		/// and render the textures associated with that material as well as the outline of the bounding boxes of axis aligned sub-meshes.
		/// </summary>
		TransparentBoundingBoxOutline = 6,
		/// <summary>
		/// Only renders the lines of the triangle mesh making up the artwork.
		/// </summary>
		Wireframe = 7,
		/// <summary>
		/// Render the solid object with the textures and materials which have been specified for them, 
		/// with depth information, 
		/// and with the lines that make up all of its triangle meshes.
		/// </summary>
		ShadedWireframe = 8,
		/// <summary>
		/// Render the secondary material of solid object, with the lines that make up all of its triangle meshes.
		/// </summary>
		HiddenWireframe = 9,
		/// <summary>
		/// Draw the vertices of triangles.
		/// </summary>
		Vertices = 10,
		/// <summary>
		/// Render the 3D artwork with vertices, wireframe, etc.
		/// </summary>
		ShadedVertices = 11,
		/// <summary>
		/// Not defined, drawing uses first "none-null" node found, starting from Default then Primary node.
		/// </summary>
		Illustration = 12,
		/// <summary>
		/// Renders all nodes with solid rendering mode,
		/// and renders illustration with wireframe rendering mode.
		/// </summary>
		SolidOutline = 13,
		/// <summary>
		/// Renders all nodes with shaded rendering mode,
		/// and renders illustration with wireframe rendering mode.
		/// </summary>
		ShadedIllustration = 14,
	}
	/// <summary>
	/// Defines PDF annotation type.
	/// </summary>
	public enum PdfAnnotationType
	{
		/// <summary>
		/// Annotation is unknown to Mivoza.Pdf.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Represents a text annotation, i.e. a 'sticky note'.
		/// </summary>
		Text = 1,
		/// <summary>
		/// Represents a free text annotation.
		/// </summary>
		FreeText = 2,
		/// <summary>
		/// Represents a rubber stamp annotation.
		/// </summary>
		RubberStamp = 3,
		/// <summary>
		/// Represents a file attachment annotation.
		/// </summary>
		FileAttachment = 4,
		/// <summary>
		/// Represents a square (rectangle) annotation.
		/// </summary>
		Square = 5,
		/// <summary>
		/// Represents a circle annotation.
		/// </summary>
		Circle = 6,
		/// <summary>
		/// Represents a line annotation.
		/// </summary>
		Line = 7,
		/// <summary>
		/// Represents a link annotation.
		/// </summary>
		Link = 8,
		/// <summary>
		/// Represents an ink annotation. 
		/// </summary>
		Ink = 9,
		/// <summary>
		/// Represents a text markup annotation.
		/// </summary>
		TextMarkup = 10,
		/// <summary>
		/// Represents an annotation that denotes an interactive form field.
		/// </summary>
		Widget = 11,
		/// <summary>
		/// Represents a 3D interactive annotation.
		/// </summary>
		_3D = 12,
		/// <summary>
		/// Represents a screen annotation which specifies an area on the page intended for multimedia presentation.
		/// </summary>
		Screen = 13,
		/// <summary>
		/// Represents a screen annotation which specifies an area on the page intended for rich media presentation.
		/// </summary>
		RichMedia = 14,
		/// <summary>
		/// Represents a polyline annotation.
		/// </summary>
		Polyline = 15,
		/// <summary>
		/// Represents a polygon annotation.
		/// </summary>
		Polygon = 16,
		/// <summary>
		/// Represents a sound annotation.
		/// </summary>
		Sound = 17,
		/// <summary>
		/// Represents a redaction annotation.
		/// </summary>
		Redaction = 18,
	}
	/// <summary>
	/// Defines line annotation end symbol type.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		/// <summary>
		/// Circle end symbol.
		/// </summary>
		Circle = 0,
		/// <summary>
		/// Open arrow end symbol.
		/// </summary>
		OpenArrow = 1,
		/// <summary>
		/// Closed arrow end symbol.
		/// </summary>
		ClosedArrow = 2,
		/// <summary>
		/// No end symbol is specified.
		/// </summary>
		None = 3
	}
	/// <summary>
	/// Defines link (form) annotation highlight style when mouse cursor clicks on annotation.
	/// </summary>
	public enum PdfLinkAnnotationHighlightStyle
	{
		/// <summary>
		/// No highlighting.
		/// </summary>
		None = 0,
		/// <summary>
		/// Invert the content of the annotation rectangle.
		/// </summary>
		Invert = 1,
		/// <summary>
		/// Invert the annotation's border.
		/// </summary>
		Outline = 2,
		/// <summary>
		/// Display the annotation as if it were being pushed below the surface of the page.
		/// </summary>
		Push = 3
	}
	/// <summary>
	/// Defines condition of the activation of the rich media annotation.
	/// </summary>
	public enum PdfRichMediaActivationCondition
	{
		/// <summary>
		/// The rich media content is to be activated when it is explicitly instructed to do so through user interface actions.
		/// </summary>
		ExplicitActivation = 0,
		/// <summary>
		/// The rich media content is to be activated when the page in which it is presented is opened.
		/// </summary>
		PageOpen = 1,
		/// <summary>
		/// The rich media content is to be activated when the page in which it is presented is opened 
		/// and whenever the annotation rectangle is made visible.
		/// </summary>
		PageVisible = 2
	}
	/// <summary>
	/// Defines condition of the deactivation of the rich media annotation.
	/// </summary>
	public enum PdfRichMediaDeactivationCondition
	{
		/// <summary>
		/// The rich media content is to be deactivated when it is explicitly instructed to do so through user interface actions.
		/// </summary>
		ExplicitDeactivation = 0,
		/// <summary>
		/// The rich media content is to be deactivated when the page in which it is presented closes.
		/// </summary>
		PageClose = 1,
		/// <summary>
		/// The rich media content is to be deactivated when the page 
		/// in which it is presented closes and whenever the annotation rectangle becomes invisible.
		/// </summary>
		PageInvisible = 2
	}
	/// <summary>
	/// Defines type of media content presented in rich media content.
	/// </summary>
	public enum PdfRichMediaType
	{
		/// <summary>
		/// 3D media.
		/// </summary>
		ThreeD,
		/// <summary>
		/// Flash animation.
		/// </summary>
		Flash,
		/// <summary>
		/// Sound.
		/// </summary>
		Sound,
		/// <summary>
		/// Video.
		/// </summary>
		Video,
		/// <summary>
		/// 3rd party media content.
		/// </summary>
		Unknown
	}
	/// <summary>
	/// Defines sund annotation sound data encoding.
	/// </summary>
	public enum PdfSoundAnnotationDataEncoding
	{
		/// <summary>
		/// Unsigned raw audio samples.
		/// </summary>
		Raw = 0,
		/// <summary>
		/// Signed raw audio samples.
		/// </summary>
		Signed = 1,
		/// <summary>
		/// µ-law-encoded audio samples.
		/// </summary>
		MuLaw = 2,
		/// <summary>
		/// A-law-encoded audio samples 
		/// </summary>
		ALaw = 3
	}
	/// <summary>
	/// Defines text annotation state.
	/// </summary>
	public enum PdfTextAnnotationState
	{
		/// <summary>
		/// No state.
		/// </summary>
		NoState = 0,
		/// <summary>
		/// Marked.
		/// </summary>
		Marked = 1,
		/// <summary>
		/// Unmarked.
		/// </summary>
		Unmarked = 2,
		/// <summary>
		/// Accepted.
		/// </summary>
		Accepted = 3,
		/// <summary>
		/// Rejected.
		/// </summary>
		Rejected = 4,
		/// <summary>
		/// Cancelled.
		/// </summary>
		Cancelled = 5,
		/// <summary>
		/// Completed.
		/// </summary>
		Completed = 6,
		/// <summary>
		/// No state.
		/// </summary>
		None = 7
	}
	/// <summary>
	/// Defines text markup annotation type.
	/// </summary>
	public enum PdfTextMarkupAnnotationType
	{
		/// <summary>
		/// Represents Highlight markup annotation.
		/// </summary>
		Highlight = 0,

		/// <summary>
		/// Represents Underline markup annotation.
		/// </summary>
		Underline = 1,

		/// <summary>
		/// Represents Squiggly markup annotation.
		/// </summary>
		Squiggly = 2,

		/// <summary>
		/// Represents StrikeOut markup annotation.
		/// </summary>
		StrikeOut = 3
	}
}
namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines type of path item.
	/// </summary>
	public enum PdfPathItemType
	{
		/// <summary>
		/// Represents MoveTo command - move to the specified point and start new subpath.
		/// </summary>
		MoveTo = 0,
		/// <summary>
		/// Represents LineTo command - add new line from curent location to the specified point.
		/// </summary>
		LineTo = 1,
		/// <summary>
		/// Represents Rectangle command - add new rectangle to the current path.
		/// </summary>
		Rectangle = 2,
		/// <summary>
		/// Represents CCurveTo command - add new curved segment to the current path.
		/// </summary>
		CCurveTo = 3,
		/// <summary>
		/// Represents VCurveTo command - add new curved segment to the current path. 
		/// The point (x3, y3) is used as the current point, 
		/// and the current point is used as the first control point.
		/// </summary>
		VCurveTo = 4,
		/// <summary>
		/// Represents YCurveTo command - add new curved segment to the current path. 
		/// The point (x3, y3) is used as both the second control point and the final endpoint of the curve.
		/// </summary>
		YCurveTo = 5,
		/// <summary>
		/// Represents CloseSubpath command - add new line from curent location to the beggining of the current active subpath.
		/// </summary>
		CloseSubpath = 6
	}

	/// <summary>
	/// Defines options for text searching in page content stream.
	/// </summary>
	[Flags]
	public enum PdfTextSearchOptions
	{
		/// <summary>
		/// Search is case insensitive.
		/// </summary>
		CaseInsensitiveSearch = 0x00,
		/// <summary>
		/// Search is case sensitive.
		/// </summary>
		CaseSensitiveSearch = 0x01,
		/// <summary>
		/// Whole word search.
		/// </summary>
		WholeWordSearch = 0x02,
		/// <summary>
		/// Search is Regular expression.
		/// </summary>
		RegExSearch = 0x04,
		/// <summary>
		/// Search will ignore new line spaces.
		/// </summary>
		IgnoreNewLineSpace = 0x08
	}

	/// <summary>
	/// Defines PDF visual image format.
	/// </summary>
	public enum PdfVisualImageFormat
	{
		/// <summary>
		/// No specific image format, raw bitmap data.
		/// </summary>
		Raw = 0,
		/// <summary>
		/// JPEG (JFIF) image format.
		/// </summary>
		Jpeg = 1,
		/// <summary>
		/// JPEG-2000 image format.
		/// </summary>
		Jpeg2000 = 2,
	}
	/// <summary>
	/// Defines PDF visual image file save format.
	/// </summary>
	public enum PdfVisualImageSaveFormat
	{
		/// <summary>
		/// Save image as it is, JPEG images will be saved as JPEG and JPEG-2000 images will be saved as JPEG-2000.
		/// </summary>
		Native = 0,
		/// <summary>
		/// Save image as raw pixels.
		/// </summary>
		Raw = 1,
		/// <summary>
		/// Save image to TIFF file format, JPEG and JPEG-2000 are decoded into pixel data.
		/// TIFF image format supports compression of pixel data, 
		/// if your PDF document contain JBIG2 encoded images - you can use TIFF format to store data in compressed format.
		/// </summary>
		Tiff = 2,
		/// <summary>
		/// Save image to PNG file format, JPEG and JPEG-2000 are decoded into pixel data.
		/// PNG image format supports pixel data compression for any color depth.
		/// </summary>
		Png = 3,
	}
	/// <summary>
	/// Defines basic PDF visual object type.
	/// </summary>
	public enum PdfVisualObjectType
	{
		/// <summary>
		/// Visual objestct is path.
		/// </summary>
		Path = 0,
		/// <summary>
		/// Visual object is text.
		/// </summary>
		Text = 1,
		/// <summary>
		/// Visual object is image.
		/// </summary>
		Image = 2,
		/// <summary>
		/// Visual object is Forem XObject.
		/// </summary>
		FormXObject = 3,
		/// <summary>
		/// Visual object is shading.
		/// </summary> 
		Shading = 4
	}
}
namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Defines type of PdfCosObject.
	/// </summary>
	public enum PdfCosObjectType
	{
		/// <summary>
		/// PdfCosObject is indirect reference to actual PdfCosObject.
		/// </summary>
		IndirectReference = 0,
		/// <summary>
		/// PdfCosObject is one of container objects (dictionary, array or stream).
		/// </summary>
		CosContainer = 1,
		/// <summary>
		/// PdfCosObject is one of normal objects (number, string, name or bool).
		/// </summary>
		Cos = 2,
		/// <summary>
		/// PdfCosObject is dictionary.
		/// </summary>
		Dictionary = 3,
		/// <summary>
		/// PdfCosObject is array.
		/// </summary>
		Array = 4,
		/// <summary>
		/// PdfCosObject is number.
		/// </summary>
		Number = 5,
		/// <summary>
		/// PdfCosObject is string.
		/// </summary>
		String = 6,
		/// <summary>
		/// PdfCosObject is name.
		/// </summary>
		Name = 7,
		/// <summary>
		/// PdfCosObject is boolean.
		/// </summary>
		Bool = 8,
		/// <summary>
		/// PdfCosObject is stream.
		/// </summary>
		Stream = 9,
		/// <summary>
		/// PdfCosObject is null.
		/// </summary>
		Null = 10,
	}
}
namespace Mivoza.Pdf.Core.Encodings
{
	/// <summary>
	/// Defines font text encoding mode.
	/// </summary>
	public enum PdfFontEncoding
	{
		/// <summary>
		/// No encoding selected.
		/// </summary>
		None = 0,
		/// <summary>
		/// Microsoft Symbol encoding.
		/// </summary>
		MicrosoftSymbol = 1,
		/// <summary>
		/// UNICODE encoding.
		/// </summary>
		Unicode = 2,
		/// <summary>
		/// Japan code page CP-932.
		/// </summary>
		ShiftJis = 3,
		/// <summary>
		/// Simplified Chinese code page CP-936
		/// </summary>
		GB2312 = 4,
		/// <summary>
		/// Traditional Chinese code page CP-950
		/// </summary>
		Big5 = 5,
		/// <summary>
		/// Korea code page CP-949
		/// </summary>
		Wansung = 6,
		/// <summary>
		/// Korea code page CP-1361
		/// </summary>
		Johab = 7,
		/// <summary>
		/// Adobe standard encoding(default font encoding).
		/// </summary>
		AdobeStandard = 8,
		/// <summary>
		/// Adobe expert encoding.
		/// </summary>
		AdobeExpert = 9,
		/// <summary>
		/// Custom font encoding based on 'cmap' table of font.
		/// </summary>
		AdobeCustom = 10,
		/// <summary>
		/// Adobe latin-1 encoding.
		/// </summary>
		AdobeLatin1 = 11,
		/// <summary>
		/// Adobe latin-2 encoding.
		/// </summary>
		AdobeLatin2 = 12,
		/// <summary>
		/// Macintosh Roman encoding - code page CP - 10000
		/// </summary>
		MacRoman = 13
	}
}
namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Defines PDF encryption algorithm type.
	/// </summary>
	public enum PdfEncryptionAlgorithm
	{
		/// <summary>
		/// No encryption used.
		/// </summary>
		None = 0,
		/// <summary>
		/// RC4 encryption used.
		/// </summary>
		RC4 = 1,
		/// <summary>
		/// Advanced Encryption Standard encryption used.
		/// </summary>
		AES = 2,
		/// <summary>
		/// unknown.
		/// </summary>
		Unknown = 3
	}
}
namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// Defines XML node type.
	/// </summary>
	internal enum XmlNodeType
	{
		/// <summary>
		/// Specifies that node is element.
		/// </summary>
		Element = 0,
		/// <summary>
		/// Specifies that node is text node.
		/// </summary>
		Text = 1,
	}
}
namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Specifies PdfDestination type.
	/// </summary>
	public enum PdfDestinationType
	{
		/// <summary>
		/// Destination is PdfPageDestination class.
		/// </summary>
		PageDestination = 0,

		/// <summary>
		/// Destination is PdfPageNumberDestination class.
		/// </summary>
		PageNumberDestination = 1,

		/// <summary>
		/// Destination is PdfNamedDestination class.
		/// </summary>
		NamedDestination = 2,
	}

	/// <summary>
	/// Defines destination zoom mode.
	/// </summary>
	public enum PdfDestinationZoomMode
	{
		/// <summary>
		/// Zoom to a specified location on the page corner position.
		/// </summary>
		XYZ = 0,

		/// <summary>
		/// Fit the page inside the target window.
		/// </summary>
		Fit = 1,

		/// <summary>
		/// Fit the width of the page inside the target window.
		/// </summary>
		FitH = 2,

		/// <summary>
		/// Fit the height of the page inside the target window.
		/// </summary>
		FitV = 3,

		/// <summary>
		/// Fit the specified rectangle to the target window.
		/// </summary>
		FitR = 4,

		/// <summary>
		/// Fit the page's bounding box to the target window.
		/// </summary>
		FitB = 5,

		/// <summary>
		/// Fit the width of the page's bounding box to the height of the target window.
		/// </summary>
		FitBH = 6,

		/// <summary>
		/// Fit the height of the page's bounding box to the width of the target window.
		/// </summary>
		FitBV = 7,
	}
}
namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Defines type of check mark.
	/// </summary>
	public enum PdfCheckStyle
	{
		/// <summary>
		/// No special check mark, visual appearance is not specified.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Specifies a check (✓)
		/// </summary>
		Check = 1,
		/// <summary>
		/// Specifies a circle (●)
		/// </summary>
		Circle = 2,
		/// <summary>
		/// Specifies a cross (✘)
		/// </summary>
		Cross = 3,
		/// <summary>
		/// Specifies a diamond (♦)
		/// </summary>
		Diamond = 4,
		/// <summary>
		/// Specifies a square (■)
		/// </summary>
		Square = 5,
		/// <summary>
		/// Specifies a star (★)
		/// </summary>
		Star = 6
	}
	/// <summary>
	/// Defines type of the field.
	/// </summary>
	public enum PdfFieldType
	{
		/// <summary>
		/// Field represents a text box.
		/// </summary>
		TextBox = 0,
		Text = TextBox,
		/// <summary>
		/// Field represents push button.
		/// </summary>
		PushButton = 1,
		/// <summary>
		/// Field represents a check box.
		/// </summary>
		CheckBox = 2,
		/// <summary>
		/// Field represents a radio button.
		/// </summary>
		RadioButton = 3,
		/// <summary>
		/// Field represents combobox.
		/// </summary>
		ComboBox = 4,
		/// <summary>
		/// Field represents a listbox.
		/// </summary>
		ListBox = 5,
		/// <summary>
		/// Field represents a signature.
		/// </summary>
		Signature = 6,
		/// <summary>
		/// Field is unknown to PDFLib.
		/// </summary>
		Unknown = 7
	}
	/// <summary>
	/// Defines widget visibility for widget annotation type.
	/// </summary>
	public enum PdfFieldWidgetVisibility
	{
		/// <summary>
		/// Default. Widget annotation is visible and printable.
		/// </summary>
		Visible = 0x0004,
		/// <summary>
		/// Widget is hidden and not printable.
		/// </summary>
		Hidden = 0x0006,
		/// <summary>
		/// Widget is visible but not printable. RESERVED!
		/// </summary>
		VisibleNonPrintable = 0x0000,
		/// <summary>
		/// Widget is hidden but printable.
		/// </summary>
		HiddenPrintable = 0x0024,
		HiddenButPrintable = HiddenPrintable,
	}
	/// <summary>
	/// Defines type of field data format.
	/// </summary>
	public enum PdfFormDataFormat
	{
		/// <summary>
		/// Forms data format.
		/// </summary>
		FDF = 0,
		/// <summary>
		/// XML forms data format.
		/// </summary>
		XFDF = 1,
		/// <summary>
		/// XML forms data format.
		/// </summary>
		XML = 2,
	}
	/// <summary>
	/// Defines highlight mode for form push button.
	/// </summary>
	public enum PdfPushButtonHighlightMode
	{
		/// <summary>
		/// No highlighting.
		/// </summary>
		None = 0,
		/// <summary>
		/// Invert the contents of the annotation rectangle.
		/// </summary>
		Invert = 1,
		/// <summary>
		/// Invert the annotation border.
		/// </summary>
		Outline = 2,
		/// <summary>
		/// Display the annotation as being pushed below the surface of the page.
		/// </summary>
		Push = 3,
	}
	/// <summary>
	/// Defines icon and button layout for form push button.
	/// </summary>
	public enum PdfPushButtonIconLayout
	{
		/// <summary>
		/// No icon specified.
		/// </summary>
		NoIcon = 0,
		/// <summary>
		/// Button has no text label, icon fills the entire button.
		/// </summary>
		IconOnly = 1,
		/// <summary>
		/// Icon appears above the text.
		/// </summary>
		IconTop = 2,
		/// <summary>
		/// Icon appears below the text
		/// </summary>
		IconBottom = 3,
		/// <summary>
		/// Icon appears to left of the text.
		/// </summary>
		IconLeft = 4,
		/// <summary>
		/// Icon appears to right of the text
		/// </summary>
		IconRight = 5,
		/// <summary>
		/// Text overlays the icon.
		/// </summary>
		IconOverlay = 6,
	}
	/// <summary>
	/// Defines signature lock state.
	/// </summary>
	public enum PdfSignatureLockType
	{
		/// <summary>
		/// All signature fields are locked.
		/// </summary>
		All = 0,
		/// <summary>
		/// Fields contained within the field dictionary are locked.
		/// </summary>
		Include = 1,
		/// <summary>
		/// Fields contained within the field dictionary are not locked, and all others are locked.
		/// </summary>
		Exclude = 2
	}
}
namespace Mivoza.Pdf.Graphics
{

	/// <summary>
	/// Defines size of data matrix barcode.
	/// </summary>
	public enum DataMatrixBarcodeSize
	{
		/// <summary>
		/// Size is determined automatically.
		/// </summary>
		Auto = -1,
		/// <summary>
		/// Square symbol sizes take the values 0 to 23, in ascending order of size. Auto is the
		/// only negative member.
		/// </summary>
		Rows10Columns10 = 0,
		Rows12Columns12 = 1,
		Rows14Columns14 = 2,
		Rows16Columns16 = 3,
		Rows18Columns18 = 4,
		Rows20Columns20 = 5,
		Rows22Columns22 = 6,
		Rows24Columns24 = 7,
		Rows26Columns26 = 8,
		Rows32Columns32 = 9,
		Rows36Columns36 = 10,
		Rows40Columns40 = 11,
		Rows44Columns44 = 12,
		Rows48Columns48 = 13,
		Rows52Columns52 = 14,
		Rows64Columns64 = 15,
		Rows72Columns72 = 16,
		Rows80Columns80 = 17,
		Rows88Columns88 = 18,
		Rows96Columns96 = 19,
		Rows104Columns104 = 20,
		Rows120Columns120 = 21,
		Rows132Columns132 = 22,
		Rows144Columns144 = 23,
		/// <summary>
		/// Rectangular sizes start at 24. The name gives rows before columns, so this one is 8 rows
		/// by 18 columns.
		/// </summary>
		Rows8Columns18 = 24,
		Rows8Columns32 = 25,
		Rows12Columns26 = 26,
		Rows12Columns36 = 27,
		Rows16Columns36 = 28,
		/// <summary>
		/// This is the last member, so valid non-Auto values run from 0 to 29 with no gaps.
		/// </summary>
		Rows16Columns48 = 29,
	}

	/// <summary>
	/// Defines encoding of data matrix barcode.
	/// </summary>
	public enum DataMatrixEncoding
	{
		/// <summary>
		/// Encoding is determeneted automatically (is default).
		/// </summary>
		Auto = 0,
		/// <summary>
		/// ASCII encoding.
		/// </summary>
		ASCII = 1,
		/// <summary>
		/// Base 256 encoding.
		/// </summary>
		Base256 = 2,
		/// <summary>
		/// Numeric encoding.
		/// </summary>
		Numeric = 3,
	}

	/// <summary>
	/// Defines data compaction mode for PDF417 barcode.
	/// </summary>
	public enum Pdf417DataCompactionMode
	{
		/// <summary>
		/// Code page latin supported, data compaction is used (default).
		/// </summary>
		Text = 0,
		/// <summary>
		/// Numeric only, data compaction is used.
		/// </summary>
		Numeric = 1,
		/// <summary>
		/// Byte data compaction.
		/// </summary>
		Byte = 2,
	}

	/// <summary>
	/// Defines error correction level of PDF 417 barcode.
	/// </summary>
	public enum Pdf417ErrorCorrectionLevel
	{
		/// <summary>
		/// Error correction level 0 (2 ECC).
		/// </summary>
		Level0 = 0,
		/// <summary>
		/// Error correction level 1 (4 ECC).
		/// </summary>
		Level1 = 1,
		/// <summary>
		/// Error correction level 2 (8 ECC).
		/// </summary>
		Level2 = 2,
		/// <summary>
		/// Error correction level 3 (16 ECC).
		/// </summary>
		Level3 = 3,
		/// <summary>
		/// Error correction level 4 (32 ECC).
		/// </summary>
		Level4 = 4,
		/// <summary>
		/// Error correction level 5 (64 ECC).
		/// </summary>
		Level5 = 5,
		/// <summary>
		/// Error correction level 6 (128 ECC).
		/// </summary>
		Level6 = 6,
		/// <summary>
		/// Error correction level 7 (256 ECC).
		/// </summary>
		Level7 = 7,
		/// <summary>
		/// Error correction level 8 (512 ECC).
		/// </summary>
		Level8 = 8,
	}

	/// <summary>
	/// Defines the size of the PDF417 micro barcode.
	/// </summary>
	public enum Pdf417MicroBarcodeSize
	{
		/// <summary>
		/// Size is determined automatically.
		/// </summary>
		Auto = -1,

		/// <summary>
		/// Size is 11 columns, 1 rows.
		/// </summary>
		Rows11Columns1 = 0,

		/// <summary>
		/// Size is 14 columns, 1 rows.
		/// </summary>
		Rows14Columns1 = 1,

		/// <summary>
		/// Size is 17 columns, 1 rows.
		/// </summary>
		Rows17Columns1 = 2,

		/// <summary>
		/// Size is 20 columns, 1 rows.
		/// </summary>
		Rows20Columns1 = 3,

		/// <summary>
		/// Size is 24 columns, 1 rows.
		/// </summary>
		Rows24Columns1 = 4,

		/// <summary>
		/// Size is 28 columns, 1 rows.
		/// </summary>
		Rows28Columns1 = 5,

		/// <summary>
		/// Size is 8 columns, 2 rows.
		/// </summary>
		Rows8Columns2 = 6,

		/// <summary>
		/// Size is 11 columns, 2 rows.
		/// </summary>
		Rows11Columns2 = 7,

		/// <summary>
		/// Size is 14 columns, 2 rows.
		/// </summary>
		Rows14Columns2 = 8,

		/// <summary>
		/// Size is 17 columns, 2 rows.
		/// </summary>
		Rows17Columns2 = 9,

		/// <summary>
		/// Size is 20 columns, 2 rows.
		/// </summary>
		Rows20Columns2 = 10,

		/// <summary>
		/// Size is 23 columns, 2 rows.
		/// </summary>
		Rows23Columns2 = 11,

		/// <summary>
		/// Size is 26 columns, 2 rows.
		/// </summary>
		Rows26Columns2 = 12,

		/// <summary>
		/// Size is 6 columns, 3 rows.
		/// </summary>
		Rows6Columns3 = 13,

		/// <summary>
		/// Size is 8 columns, 3 rows.
		/// </summary>
		Rows8Columns3 = 14,

		/// <summary>
		/// Size is 10 columns, 3 rows.
		/// </summary>
		Rows10Columns3 = 15,

		/// <summary>
		/// Size is 12 columns, 3 rows.
		/// </summary>
		Rows12Columns3 = 16,

		/// <summary>
		/// Size is 15 columns, 3 rows.
		/// </summary>
		Rows15Columns3 = 17,

		/// <summary>
		/// Size is 20 columns, 3 rows.
		/// </summary>
		Rows20Columns3 = 18,

		/// <summary>
		/// Size is 26 columns, 3 rows.
		/// </summary>
		Rows26Columns3 = 19,

		/// <summary>
		/// Size is 32 columns, 3 rows.
		/// </summary>
		Rows32Columns3 = 20,

		/// <summary>
		/// Size is 38 columns, 3 rows.
		/// </summary>
		Rows38Columns3 = 21,

		/// <summary>
		/// Size is 44 columns, 3 rows.
		/// </summary>
		Rows44Columns3 = 22,

		/// <summary>
		/// Size is 4 columns, 4 rows.
		/// </summary>
		Rows4Columns4 = 23,

		/// <summary>
		/// Size is 6 columns, 4 rows.
		/// </summary>
		Rows6Columns4 = 24,

		/// <summary>
		/// Size is 8 columns, 4 rows.
		/// </summary>
		Rows8Columns4 = 25,

		/// <summary>
		/// Size is 10 columns, 4 rows.
		/// </summary>
		Rows10Columns4 = 26,

		/// <summary>
		/// Size is 12 columns, 4 rows.
		/// </summary>
		Rows12Columns4 = 27,

		/// <summary>
		/// Size is 15 columns, 4 rows.
		/// </summary>
		Rows15Columns4 = 28,

		/// <summary>
		/// Size is 20 columns, 4 rows.
		/// </summary>
		Rows20Columns4 = 29,

		/// <summary>
		/// Size is 26 columns, 4 rows.
		/// </summary>
		Rows26Columns4 = 30,

		/// <summary>
		/// Size is 32 columns, 4 rows.
		/// </summary>
		Rows32Columns4 = 31,

		/// <summary>
		/// Size is 38 columns, 4 rows.
		/// </summary>
		Rows38Columns4 = 32,

		/// <summary>
		/// Size is 44 columns, 4 rows.
		/// </summary>
		Rows44Columns4 = 33,
	}
	/// <summary>
	/// Defines barcode text position.
	/// </summary>
	public enum PdfBarcodeTextPosition
	{
		/// <summary>
		/// Text not is displayed.
		/// </summary>
		None = 0,

		/// <summary>
		/// Text is displayed above the barcode graphics surface.
		/// </summary>
		Top = 1,

		/// <summary>
		/// Embedded text is displayed above the barcode graphics surface.
		/// </summary>
		TopEmbedded = 2,

		/// <summary>
		/// Text is displayed below the barcode graphics surface.
		/// </summary>
		Bottom = 3,

		/// <summary>
		/// Embedded text is displayed below the barcode graphics surface.
		/// </summary>
		BottomEmbedded = 4,
	}
	/// <summary>
	/// Defines PDF blend mode.
	/// </summary>
	public enum PdfBlendMode
	{
		/// <summary>
		/// Blend mode is not set, no blending.
		/// </summary>
		None = 0,

		#region SEPERABLE BLEND MODES

		/// <summary>
		/// Normal blend mode.
		/// </summary>
		Normal = 1,

		/// <summary>
		/// Multiply blend mode.
		/// </summary>
		Multiply = 2,

		/// <summary>
		/// Screen blend mode.
		/// </summary>
		Screen = 3,

		/// <summary>
		/// Overlay blend mode.
		/// </summary>
		Overlay = 4,

		/// <summary>
		/// Darken blend mode.
		/// </summary>
		Darken = 5,

		/// <summary>
		/// Lighten blend mode.
		/// </summary>
		Lighten = 6,

		/// <summary>
		/// ColorDodge blend mode.
		/// </summary>
		ColorDodge = 7,

		/// <summary>
		/// ColorBurn blend mode.
		/// </summary>
		ColorBurn = 8,

		/// <summary>
		/// HardLight blend mode.
		/// </summary>
		HardLight = 9,

		/// <summary>
		/// SoftLight blend mode.
		/// </summary>
		SoftLight = 10,

		/// <summary>
		/// Difference blend mode.
		/// </summary>
		Difference = 11,

		/// <summary>
		/// Exclusion blend mode.
		/// </summary>
		Exclusion = 12,

		#endregion

		#region NON-SEPERABLE BLEND MODES   

		/// <summary>
		/// Hue blend mode.
		/// </summary>
		Hue = 13,

		/// <summary>
		/// Saturation blend mode.
		/// </summary>
		Saturation = 14,

		/// <summary>
		/// Color blend mode.
		/// </summary>
		Color = 15,

		/// <summary>
		/// Luminosity blend mode.
		/// </summary>
		Luminosity = 16,

		#endregion
	}

	/// <summary>
	/// Defines PDF color space type.
	/// </summary>
	public enum PdfColorSpaceType
	{
		/// <summary>
		/// Unkown color type.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Represents the RGB color space.
		/// </summary>
		Rgb = 1,
		/// <summary>
		/// Represents the CMYK color space.
		/// </summary>
		Cmyk = 2,
		/// <summary>
		/// Represents the Gray color space.
		/// </summary>
		Gray = 3,
		/// <summary>
		/// Represents the CalGray color space.
		/// </summary>
		CalGray = 4,
		/// <summary>
		/// Represents the CalRgb color space.
		/// </summary>
		CalRgb = 5,
		/// <summary>
		/// Represents the Lab color space.
		/// </summary>
		Lab = 6,
		/// <summary>
		/// Represents the ICCBased color space.
		/// </summary>
		IccBased = 7,
		/// <summary>
		/// Represents the Indexed color space.
		/// </summary>
		Indexed = 8,
		/// <summary>
		/// Represents the Separation color space.
		/// </summary>
		Separation = 9,
		/// <summary>
		/// Represents the DeviceN color space.
		/// </summary>
		DeviceN = 10,
		/// <summary>
		/// Represents the Pattern color space.
		/// </summary>
		Pattern = 11
	}
	/// <summary>
	/// Defines fill mode type.
	/// </summary>
	public enum PdfFillMode
	{
		/// <summary>
		/// Non zero winding shape fill mode. (default)
		/// </summary>
		NonZeroWinding = 2,
		/// <summary>
		/// Even odd shape fill mode.
		/// </summary>
		EvenOdd = 1,
		Winding = NonZeroWinding
	}
	/// <summary>
	/// Defines how a clipping path is set up.
	/// </summary>
	public enum PdfClipMode
	{
		/// <summary>
		/// The clip starts a new path.
		/// </summary>
		NewPath = 0
	}
	/// <summary>
	/// Defines visual object flip direction.
	/// </summary>
	[Flags]
	public enum PdfFlipDirection
	{
		/// <summary>
		/// No flip.
		/// </summary>
		NoFlip = 0,
		/// <summary>
		/// Vertical flip.
		/// </summary>
		VerticalFlip = 1,
		/// <summary>
		/// Horizontal flip.
		/// </summary>
		HorizontalFlip = 2,
	}
	/// <summary>
	/// Defines graphic object align.
	/// </summary>
	public enum PdfGraphicAlign
	{
		/// <summary>
		/// Align near.
		/// For horizontal align - align to left.
		/// For vertical align - align to top.
		/// </summary>
		Near = 0,
		/// <summary>
		/// Align center.
		/// </summary>
		Center = 1,
		/// <summary>
		/// Align far.
		/// For horizontal align - align to right.
		/// For vertical align - align to bottom.
		/// </summary>
		Far = 2,
		/// <summary>Same as Near.</summary>
		Left = Near, Top = Near,
		/// <summary>Same as Center.</summary>
		Middle = Center,
		/// <summary>Same as Far.</summary>
		Right = Far, Bottom = Far
	}
	/// <summary>
	/// Defines hatch brush style.
	/// </summary>
	public enum PdfHatchBrushStyle
	{
		/// <summary>
		/// Backward diagonal style.
		/// </summary>
		BackwardDiagonal = 0,
		/// <summary>
		/// Forward diagonal style.
		/// </summary>
		ForwardDiagonal = 1,
		/// <summary>
		/// Horizontal style.
		/// </summary>
		Horizontal = 2,
		/// <summary>
		/// Vertical style.
		/// </summary>
		Vertical = 3,
		/// <summary>
		/// Cross style.
		/// </summary>
		Cross = 4,
		/// <summary>
		/// Diagonal cross style.
		/// </summary>
		DiagonalCross = 5,
		/// <summary>
		/// CheckerBoard style.
		/// </summary>
		CheckerBoard = 6,
		/// <summary>
		/// Large diamond style.
		/// </summary>
		LargeDiamond = 7,
		/// <summary>
		/// Small diamond style.
		/// </summary>
		SmallDiamond = 8,
		/// <summary>
		/// Large disc style.
		/// </summary>
		LargeDisc = 9,
		/// <summary>
		/// Small disc style.
		/// </summary>
		SmallDisc = 10,
		/// <summary>
		/// Large circle style.
		/// </summary>
		LargeCircle = 11,
		/// <summary>
		/// Small circle style.
		/// </summary>
		SmallCircle = 12
	}
	/// <summary>
	/// Defines line cap type.
	/// </summary>
	public enum PdfLineCap
	{
		/// <summary>
		/// Flat line cap.
		/// </summary>
		Flat = 0,
		/// <summary>
		/// Round line cap.
		/// </summary>
		Round = 1,
		/// <summary>
		/// Square line cap.
		/// </summary>
		Square = 2
	}
	/// <summary>
	/// Defines line join type.
	/// </summary>
	public enum PdfLineJoin
	{
		/// <summary>
		/// Miter line join.
		/// </summary>
		Miter = 0,
		/// <summary>
		/// Round line join.
		/// </summary>
		Round = 1,
		/// <summary>
		/// Bevel line join.
		/// </summary>
		Bevel = 2
	}
	/// <summary>
	/// Defines PDF page graphics position on existing page.
	/// </summary>
	public enum PdfPageGraphicsPosition
	{
		/// <summary>
		/// Page graphics are placed under existing page content.
		/// </summary>
		UnderExistingPageContent = 0,
		/// <summary>
		/// Page graphics are placed over existing page content.
		/// </summary>
		OverExistingPageContent = 1
	}

	/// <summary>
	/// Defines QR barcode character set.
	/// </summary>
	public enum PdfQrBarcodeCharacterSet
	{
		/// <summary>
		/// Code page 437 character set.
		/// </summary>
		Cp437 = 0,

		/// <summary>
		/// JIS X 0208:1997 character set.
		/// </summary>
		ShiftJIS = 1,

		/// <summary>
		/// ISO 8859-1 character set.
		/// </summary>
		ISO88591 = 2,

		/// <summary>
		/// UTF-8 character set.
		/// </summary>
		UTF8 = 3,
	}

	/// <summary>
	/// Defines QR barcode error correction level.
	/// </summary>
	public enum PdfQrBarcodeErrorCorrectionLevel
	{
		/// <summary>
		/// Approximate 7% of written data can be restored.
		/// </summary>
		L = 0,

		/// <summary>
		/// Approximate 15% of written data can be restored.
		/// </summary>
		M = 1,

		/// <summary>
		/// Approximate 25% of written data can be restored.
		/// </summary>
		Q = 2,

		/// <summary>
		/// Approximate 30% of written data can be restored.
		/// </summary>
		H = 3,
	}
	/// <summary>
	/// Defines type of standard font face.
	/// </summary>
	public enum PdfStandardFontFace
	{
		/// <summary>
		/// Standard Western font - Helvetica regular.
		/// </summary>
		Helvetica = 0,
		/// <summary>
		/// Standard Western font - Helvetica bold.
		/// </summary>
		HelveticaBold = 1,
		/// <summary>
		/// Standard Western font - Helvetica italic.
		/// </summary>
		HelveticaItalic = 2,
		/// <summary>
		/// Standard Western font - Helvetica bold italic.
		/// </summary>
		HelveticaBoldItalic = 3,
		/// <summary>
		/// Standard Western font - Times regular.
		/// </summary>
		TimesRoman = 4,
		/// <summary>
		/// Standard Western font - Times bold.
		/// </summary>
		TimesRomanBold = 5,
		/// <summary>
		/// Standard Western font - Times italic.
		/// </summary>
		TimesRomanItalic = 6,
		/// <summary>
		/// Standard Western font - Times bold italic.
		/// </summary>
		TimesRomanBoldItalic = 7,
		/// <summary>
		/// Standard Western font - Courier regular.
		/// </summary>
		Courier = 8,
		/// <summary>
		/// Standard Western font - Courier bold.
		/// </summary>
		CourierBold = 9,
		/// <summary>
		/// Standard Western font - Courier italic.
		/// </summary>
		CourierItalic = 10,
		/// <summary>
		/// Standard Western font - Courier bold italic.
		/// </summary>
		CourierBoldItalic = 11,
		/// <summary>
		/// Standard Western font - Symbol regular.
		/// </summary>
		Symbol = 12,
		/// <summary>
		/// Standard Western font - ZapfDigbats regular.
		/// </summary>
		ZapfDingbats = 13,

		/// <summary>
		/// Standard CJK font - HeiseiKakuGo-W5 regular.
		/// </summary>
		HeiseiKakuGothicW5 = 100,
		/// <summary>
		/// Standard CJK font - HeiseiKakuGo-W5 bold.
		/// </summary>
		HeiseiKakuGothicW5Bold = 101,
		/// <summary>
		/// Standard CJK font - HeiseiKakuGo-W5 italic.
		/// </summary>
		HeiseiKakuGothicW5Italic = 102,
		/// <summary>
		/// Standard CJK font - HeiseiKakuGo-W5 bold-italic.
		/// </summary>
		HeiseiKakuGothicW5BoldItalic = 103,
		/// <summary>
		/// Standard CJK font - HeiseiMin-W3 regular.
		/// </summary>
		HeiseiMinchoW3 = 104,
		/// <summary>
		/// Standard CJK font - HeiseiMin-W3 bold.
		/// </summary>
		HeiseiMinchoW3Bold = 105,
		/// <summary>
		/// Standard CJK font - HeiseiMin-W3 Italic.
		/// </summary>
		HeiseiMinchoW3Italic = 106,
		/// <summary>
		/// Standard CJK font - HeiseiMin-W3 bold-italic.
		/// </summary>
		HeiseiMinchoW3BoldItalic = 107,

		/// <summary>
		/// Standard CJK font - KozMinProVI-Regular regular.
		/// </summary>
		KozMinProVIRegular = 108,
		/// <summary>
		/// Standard CJK font - KozMinProVI-Regular  bold.
		/// </summary>
		KozMinProVIRegularBold = 109,
		/// <summary>
		/// Standard CJK font - KozMinProVI-Regular  italic.
		/// </summary>
		KozMinProVIRegularItalic = 110,
		/// <summary>
		/// Standard CJK font - KozMinProVI-Regular  bold-italic.
		/// </summary>
		KozMinProVIRegularBoldItalic = 111,

		/// <summary>
		/// Standard CJK font - HYGothic-Medium regular.
		/// </summary>
		HanyangSystemsGothicMedium = 112,
		/// <summary>
		/// Standard CJK font - HYGothic-Medium bold.
		/// </summary>
		HanyangSystemsGothicMediumBold = 113,
		/// <summary>
		/// Standard CJK font - HYGothic-Medium italic.
		/// </summary>
		HanyangSystemsGothicMediumItalic = 114,
		/// <summary>
		/// Standard CJK font - HYGothic-Medium bold-italic.
		/// </summary>
		HanyangSystemsGothicMediumBoldItalic = 115,

		/// <summary>
		/// Standard CJK font - HYSMyeongJo-Medium  regular.
		/// </summary>
		HanyangSystemsShinMyeongJoMedium = 116,
		/// <summary>
		/// Standard CJK font - HYSMyeongJo-Medium  bold.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumBold = 117,
		/// <summary>
		/// Standard CJK font - HYSMyeongJo-Medium  italic.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumItalic = 118,
		/// <summary>
		/// Standard CJK font - HYSMyeongJo-Medium  bold-italic.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumBoldItalic = 119,

		/// <summary>
		/// Standard CJK font - Heisei-Hei-Medium  regular.
		/// </summary>
		MonotypeHeiMedium = 120,
		/// <summary>
		/// Standard CJK font - Heisei-Hei-Medium  bold.
		/// </summary>
		MonotypeHeiMediumBold = 121,
		/// <summary>
		/// Standard CJK font - Heisei-Hei-Medium  italic.
		/// </summary>
		MonotypeHeiMediumItalic = 122,
		/// <summary>
		/// Standard CJK font - Heisei-Hei-Medium  bold-italic.
		/// </summary>
		MonotypeHeiMediumBoldItalic = 123,

		/// <summary>
		/// Standard CJK font - Sung-Light  regular.
		/// </summary>
		MonotypeSungLight = 124,
		/// <summary>
		/// Standard CJK font - Sung-Light  bold.
		/// </summary>
		MonotypeSungLightBold = 125,
		/// <summary>
		/// Standard CJK font - Sung-Light  italic.
		/// </summary>
		MonotypeSungLightItalic = 126,
		/// <summary>
		/// Standard CJK font - Sung-Light  bold-italic.
		/// </summary>
		MonotypeSungLightBoldItalic = 127,

		/// <summary>
		/// Standard CJK font - Song-Light  regular.
		/// </summary>
		SinoTypeSongLight = 128,
		/// <summary>
		/// Standard CJK font - Song-Light  bold.
		/// </summary>
		SinoTypeSongLightBold = 129,
		/// <summary>
		/// Standard CJK font - Song-Light  italic.
		/// </summary>
		SinoTypeSongLightItalic = 130,
		/// <summary>
		/// Standard CJK font - Song-Light  bold-italic.
		/// </summary>
		SinoTypeSongLightBoldItalic = 131,
	}
	/// <summary>
	/// Defines PDF string horizontal align.
	/// </summary>
	public enum PdfStringHorizontalAlign
	{
		/// <summary>
		/// Align string to left.
		/// </summary>
		Left = 0,

		/// <summary>
		/// Align string to center.
		/// </summary>
		Center = 1,

		/// <summary>
		/// Align string to right.
		/// </summary>
		Right = 2,

		/// <summary>
		/// Justify string text.
		/// </summary>
		Justified = 3
	}
	/// <summary>
	/// Defines PDF string vertical align.
	/// </summary>
	public enum PdfStringVerticalAlign
	{
		/// <summary>
		/// Align string to top.
		/// </summary>
		Top = 0,

		/// <summary>
		/// Align string to middle.
		/// </summary>
		Middle = 1,

		/// <summary>
		/// Align string to bottom.
		/// </summary>
		Bottom = 2
	}
}
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
#pragma warning disable CS1591
	/// <summary>
	/// Defines predefined TrueType font tags.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public enum PdfTrueTypeTags
	{
		/// <summary>
		/// the string "ttcf".
		/// </summary>
		Ttcf = 0x74746366,
		/// <summary>
		/// the string "OTTO".
		/// </summary>
		Otto = 0x4F54544F,
		/// <summary>
		/// the string "true".
		/// </summary>
		True = 0x74727565,
		/// <summary>
		/// the string "typ1".
		/// </summary>
		Typ1 = 0x74797031,
		/// <summary>
		/// Same packing as the tags above. Four ASCII bytes form one big-endian 32-bit value, for
		/// example 'h','e','a','d' gives 0x68656164. The 'head' table is the font header.
		/// </summary>
		Head = 0x68656164,
		/// <summary>
		/// The 'maxp' table holds the maximum profile, including the glyph count.
		/// </summary>
		Maxp = 0x6d617870,
		/// <summary>
		/// The 'cmap' table maps character codes to glyph indices.
		/// </summary>
		Cmap = 0x636d6170,
		/// <summary>
		/// The 'name' table holds the font's naming strings.
		/// </summary>
		Name = 0x6e616d65,
		/// <summary>
		/// The 'post' table holds PostScript-related font information.
		/// </summary>
		Post = 0x706f7374,
		/// <summary>
		/// The 'hhea' table is the horizontal header. The metric count in hmtx depends on it.
		/// </summary>
		Hhea = 0x68686561,
		/// <summary>
		/// The 'hmtx' table holds the horizontal metrics per glyph.
		/// </summary>
		Hmtx = 0x686d7478,
		/// <summary>
		/// The tag includes a slash: 'O','S','/','2'. The '/' is 0x2F.
		/// </summary>
		Os2 = 0x4F532f32,
		/// <summary>
		/// The 'loca' table gives the offsets of each glyph's data inside 'glyf'.
		/// </summary>
		Loca = 0x6c6f6361,
		/// <summary>
		/// The 'glyf' table holds the TrueType outlines, addressed through 'loca'.
		/// </summary>
		Glyf = 0x676c7966,
		/// <summary>
		/// Tags are always four bytes, so the three-letter name is padded with a trailing space
		/// (0x20).
		/// </summary>
		Cff = 0x43464620,
	}
#pragma warning restore CS1591
}
namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Defines paragraph line spacing calculation mode.
	/// </summary>
	public enum PdfFormattedParagraphLineSpacing
	{
		/// <summary>
		/// Single line spacing mode.
		/// </summary>
		Single = 0,
		/// <summary>
		/// Exact line spacing mode.
		/// </summary>
		Exact = 1,
		/// <summary>
		/// Line spacing is specified in multiples of single line spacing.
		/// </summary>
		Multiple = 2,
		/// <summary>
		/// Line spacing is the extra space added to single line spacing.
		/// </summary>
		Leading = 3
	}
}
namespace Mivoza.Pdf.Graphics.Operators
{
#pragma warning disable CS1591
	// Defines PDF content stream operator type.
	public enum PdfContentStreamOperatorType
	{
		/// <summary>
		/// Each value packs the operator's own characters, one per byte, with the first character
		/// in the highest byte. For example, 'b' alone is 0x62, and "b*" is 0x62 &lt;&lt; 8 | 0x2A
		/// = 0x622A. Single-character operators stay below 0x100. Two-character ones start at
		/// 0x4200, and three-character ones start at 0x420000, so the three groups cannot collide.
		/// </summary>
		CloseFillNonZeroStroke = 'b',
		FillNonZeroStroke = 'B',
		/// <summary>
		/// "b*" closes, fills with the even-odd rule and strokes. It differs from
		/// CloseFillNonZeroStroke only in the trailing '*'.
		/// </summary>
		CloseFillEvenOddStroke = ('b' << 8) | '*',
		FillEvenOddStroke = ('B' << 8) | '*',
		/// <summary>
		/// Three-character operator: 'B' &lt;&lt; 16 | 'D' &lt;&lt; 8 | 'C' = 0x42 &lt;&lt; 16 |
		/// 0x44 &lt;&lt; 8 | 0x43 = 0x424443.
		/// </summary>
		BeginMarkedContentPropertyList = ('B' << 16) | ('D' << 8) | 'C',
		/// <summary>
		/// BI, ID and EI form one inline image. The bytes between ID and EI are raw image data, not
		/// operators or operands.
		/// </summary>
		BeginImage = ('B' << 8) | 'I',
		BeginMarkedContent = ('B' << 16) | ('M' << 8) | 'C',
		BeginText = ('B' << 8) | 'T',
		/// <summary>
		/// BX and EX bracket a section in which a reader ignores operators it does not recognise.
		/// The pairs may nest.
		/// </summary>
		BeginCompatibilitySection = ('B' << 8) | 'X',
		/// <summary>
		/// 'c' is 0x63, while "cm" below is 0x636D. The single-character value is never the high
		/// byte of a longer one's value.
		/// </summary>
		CCurveTo = 'c',
		ConcatenateMatrix = ('c' << 8) | 'm',
		SetFillColorSpace = ('c' << 8) | 's',
		SetStrokeColorSpace = ('C' << 8) | 'S',
		SetLineDashPattern = 'd',
		/// <summary>
		/// d0 and d1 appear only in Type 3 glyph descriptions, where the PDF standard requires one
		/// of them to be the first operator.
		/// </summary>
		SetType3GlyphWidth = ('d' << 8) | '0',
		SetType3GlyphWidthAndBoundingBox = ('d' << 8) | '1',
		DisplayXObject = ('D' << 8) | 'o',
		DefineMarkedContentPropertyList = ('D' << 8) | 'P',
		EndImage = ('E' << 8) | 'I',
		EndMarkedContent = ('E' << 16) | ('M' << 8) | 'C',
		EndText = ('E' << 8) | 'T',
		EndCompatibilitySection = ('E' << 8) | 'X',
		FillNonZero = 'f',
		/// <summary>
		/// 'F' fills with the non-zero rule just like 'f'. The standard keeps it for compatibility,
		/// and it needs its own member because the packed character differs.
		/// </summary>
		FillNonZero2 = 'F',
		/// <summary>
		/// "f*" is the even-odd fill. It is 0x66 &lt;&lt; 8 | 0x2A = 0x662A.
		/// </summary>
		FillOddEven = ('f' << 8) | '*',
		SetGrayFill = 'g',
		SetGrayStroke = 'G',
		SetGraphicsState = ('g' << 8) | 's',
		/// <summary>
		/// 'h' closes the current subpath with a straight line back to its start point.
		/// </summary>
		CloseSubpath = 'h',
		SetFlatnessTolerance = 'i',
		BeginImageData = ('I' << 8) | 'D',
		SetLineJoin = 'j',
		SetLineCap = 'J',
		SetCmykFill = 'k',
		SetCmykStroke = 'K',
		LineTo = 'l',
		MoveTo = 'm',
		SetMiterLimit = 'M',
		DefineMarkedContent = ('M' << 8) | 'P',
		/// <summary>
		/// 'n' ends the path without filling or stroking it. It is the usual way to apply a pending
		/// W or W* clip without painting.
		/// </summary>
		EndPath = 'n',
		/// <summary>
		/// Every 'q' must be matched by a 'Q' within the same content stream. The graphics-state
		/// stack they form has to balance.
		/// </summary>
		SaveGraphicsState = 'q',
		RestoreGraphicsState = 'Q',
		Rectangle = ('r' << 8) | 'e',
		SetRgbFill = ('r' << 8) | 'g',
		SetRgbStroke = ('R' << 8) | 'G',
		SetRenderingIntent = ('r' << 8) | 'i',
		CloseStroke = 's',
		Stroke = 'S',
		SetFillColor = ('s' << 8) | 'c',
		SetStrokeColor = ('S' << 8) | 'C',
		/// <summary>
		/// Three-character operator. "scn" and "SCN" differ from "sc" and "SC" by a third
		/// character, and their operands may end with a pattern name.
		/// </summary>
		SetFillColorN = ('s' << 16) | ('c' << 8) | 'n',
		SetStrokeColorN = ('S' << 16) | ('C' << 8) | 'N',
		SetShading = ('s' << 8) | 'h',
		/// <summary>
		/// "T*" moves to the start of the next line using the current leading.
		/// </summary>
		MoveStartNextTextLine = ('T' << 8) | '*',
		SetCharacterSpacing = ('T' << 8) | 'c',
		MoveTextPosition = ('T' << 8) | 'd',
		MoveTextPositionSetLeading = ('T' << 8) | 'D',
		SetTextFontAndSize = ('T' << 8) | 'f',
		ShowText = ('T' << 8) | 'j',
		/// <summary>
		/// "TJ" takes an array mixing strings with numbers. The numbers adjust the position between
		/// glyphs.
		/// </summary>
		ShowText2 = ('T' << 8) | 'J',
		SetTextLeading = ('T' << 8) | 'L',
		SetTextMatrix = ('T' << 8) | 'm',
		SetTextRendering = ('T' << 8) | 'r',
		SetTextRise = ('T' << 8) | 's',
		SetWordSpacing = ('T' << 8) | 'w',
		SetTextHorizontalScaling = ('T' << 8) | 'z',
		VCurveTo = 'v',
		SetLineWidth = 'w',
		/// <summary>
		/// 'W' changes the clipping path only after the next path-painting operator. Between the
		/// two, the current clip is unchanged.
		/// </summary>
		SetClipNonZero = 'W',
		SetClipEvenOdd = ('W' << 8) | '*',
		YCurveTo = 'y',
		/// <summary>
		/// The apostrophe operator moves to the next line and then shows a string. The value is the
		/// single character 0x27.
		/// </summary>
		ShowText3 = '\'',
		/// <summary>
		/// The quote operator sets word and character spacing, moves to the next line and shows a
		/// string. The value is the single character 0x22.
		/// </summary>
		ShowText4 = '"',
	}
#pragma warning restore CS1591
}
namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Defines default state of optional content group.
	/// </summary>
	public enum PdfOptionalContentGroupDefaultState
	{
		/// <summary>
		/// Optional content group is displayed by default.
		/// </summary>
		On = 0,
		/// <summary>
		/// Optional content group is hidden by default.
		/// </summary>
		Off = 1,
		/// <summary>
		/// Display of the optional content gropu is determined the by parent (if any) group state.
		/// If no parent is present - this state is equal to On.
		/// </summary>
		None = 2
	}

	/// <summary>
	/// Defines optional content group export action.
	/// </summary>
	public enum PdfOptionalContentGroupExportState
	{
		/// <summary>
		/// Export optional content as defined by it's current visibility state.
		/// </summary>
		ExportWhenVisible = 0,

		/// <summary>
		/// Export optional content always.
		/// </summary>
		AlwaysExport = 1,

		/// <summary>
		/// Never export optional content.
		/// </summary>
		NeverExport = 2,
	}

	/// <summary>
	/// Defines optional content group print action.
	/// </summary>
	public enum PdfOptionalContentGroupPrintState
	{
		/// <summary>
		/// Print optional content as defined by it's current visibility state.
		/// </summary>
		PrintWhenVisible = 0,

		/// <summary>
		/// Print optional content always.
		/// </summary>
		AlwaysPrint = 1,

		/// <summary>
		/// Never print optional content.
		/// </summary>
		NeverPrint = 2,
	}

	/// <summary>
	/// Defines optional content visibility mode.
	/// </summary>
	public enum PdfOptionalContentGroupVisibilityState
	{
		/// <summary>
		/// Optional content is visible only if all the visibility conditions are met.
		/// </summary>
		VisibleWhenOn = 0,

		/// <summary>
		/// Optional content is always visible regardless of visibility conditions.
		/// </summary>
		AlwaysVisible = 1,

		/// <summary>
		/// Optional content is never visible regardless of visibility conditions.
		/// </summary>
		NeverVisible = 2,
	}
}
namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Defines how a sequence of bytes, extracted from a string, is used to select one or more glyphs from the current font 
	/// and to position those glyphs to show the string.
	/// </summary>
	public enum PdfTextRenderingMode
	{
		/// <summary>
		/// Default text rendering mode. Not supported by all operations.
		/// </summary>
		Default = -1,
		/// <summary>
		/// Fill text.
		/// </summary>
		FillText = 0,
		/// <summary>Stroke text.</summary>
		StrokeText = 1,
		/// <summary>Fill and stroke text.</summary>
		FillStrokeText = 2,
		/// <summary>Do not fill and stroke text (invisible text).</summary>
		NoFillNoStrokeText = 3,
		/// <summary>Fill text and add to clipping path.</summary>
		FillAndClipText = 4,
		/// <summary>Stroke text and add to clipping path.</summary>
		StrokeAndClipText = 5,
		/// <summary>Fill, stroke text and add to clipping path.</summary>
		FillStrokeAndClipText = 6,
		/// <summary>Only add text to clipping path.</summary>
		ClipText = 7,
		Fill = FillText
	}
}
namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Delegate type. Any method with this exact parameter list (a Stream, a SaveContext and a
	/// long) and a void return can be assigned to it.
	/// </summary>
	delegate void WriteContentHandler(System.IO.Stream sourceStream, SaveContext saveContext, long objectNumber);

#pragma warning disable CS1591
	/// <summary>
	/// Static class holding only constants. Its member names also appear in the enums below, but
	/// with different values, for example previousAddress is 1 here and 0x4000 in ActivitySite. A
	/// shared name does not mean a shared value.
	/// </summary>
	internal static class ActivityInvoker
	{
		internal const int activeContainer = 15;
		internal const int node = 15;
		internal const int pathID = 0;
		internal const int previousAddress = 1;
		internal const int previousReason = 2;
		/// <summary>
		/// Three members of this class are negative: lockInstance, addressCount and firstData.
		/// </summary>
		internal const int lockInstance = -2;
		internal const int addressCount = -3;
		internal const int firstData = -5;
		/// <summary>
		/// 0x4000 is 16384, and dataInstance below is 0x400, or 1024.
		/// </summary>
		internal const int fontList = 0x4000;
		internal const int dataInstance = 0x400;
	}
	/// <summary>
	/// Each member here is a single bit. The source order does not follow bit order, for example
	/// firstData (0x1000) and fontList (0x2000) sit below previousAddress (0x4000).
	/// </summary>
	[Flags]
	enum ActivitySite
	{
		activeContainer = 0x01,
		node = 0x02,
		pathID = 0x04,
		previousAddress = 0x4000,
		previousReason = 0x8000,
		lockInstance = 0x10000,
		addressCount = 0x2000000,
		firstData = 0x1000,
		fontList = 0x2000,
		dataInstance = 0x100000,
		keywordsID = 0x400000,
		categoryList = 0x800000,
		firstLock = 0x1000000,
		optionsCount = 0x2000000,
		urlDisposed = 0x20000,
		idToken = 0x40000,
		nodeAvailable = 0x80000,
		currentData = 0x200000,
		logCollection = 0x4000000,
	}
	enum CjkStandardFontFace
	{
		HeiseiKakuGothicW5 = 0,
		HeiseiKakuGothicW5Bold = 1,
		HeiseiKakuGothicW5Italic = 2,
		HeiseiKakuGothicW5BoldItalic = 3,
		HeiseiMinchoW3 = 4,
		HeiseiMinchoW3Bold = 5,
		HeiseiMinchoW3Italic = 6,
		HeiseiMinchoW3BoldItalic = 7,
		KozMinProVIRegular = 8,
		KozMinProVIRegularBold = 9,
		KozMinProVIRegularItalic = 10,
		KozMinProVIRegularBoldItalic = 11,
		HanyangSystemsGothicMedium = 12,
		HanyangSystemsGothicMediumBold = 13,
		HanyangSystemsGothicMediumItalic = 14,
		HanyangSystemsGothicMediumBoldItalic = 15,
		HanyangSystemsShinMyeongJoMedium = 16,
		HanyangSystemsShinMyeongJoMediumBold = 17,
		HanyangSystemsShinMyeongJoMediumItalic = 18,
		HanyangSystemsShinMyeongJoMediumBoldItalic = 19,
		MonotypeHeiMedium = 20,
		MonotypeHeiMediumBold = 21,
		MonotypeHeiMediumItalic = 22,
		MonotypeHeiMediumBoldItalic = 23,
		MonotypeSungLight = 24,
		MonotypeSungLightBold = 25,
		MonotypeSungLightItalic = 26,
		MonotypeSungLightBoldItalic = 27,
		SinoTypeSongLight = 28,
		SinoTypeSongLightBold = 29,
		SinoTypeSongLightItalic = 30,
		SinoTypeSongLightBoldItalic = 31,
	}
	/// <summary>
	/// Numbering starts at 2, so default(TiffFieldType), which is 0, matches no member.
	/// </summary>
	enum TiffFieldType
	{
		Ascii = 2,
		Short = 3,
		Long = 4,
		Rational = 5,
	}
	/// <summary>
	/// With [Flags], the zero member activeContainer stands for no bits set. ToString on a zero
	/// value prints its name.
	/// </summary>
	[Flags]
	enum BookmarkType
	{
		activeContainer = 0,
		node = 0x01,
		pathID = 0x02,
		previousAddress = 0x04,
		previousReason = 0x08,
		lockInstance = 0x10,
		/// <summary>
		/// 0x1F is the union of the five single-bit members: 0x01 | 0x02 | 0x04 | 0x08 | 0x10.
		/// </summary>
		addressCount = 0x1F
	}
	interface BuilderService
	{
		int EditStream { get; }
		int SearchToolbar { get; }
		int SortDrive { get; }
		int CloseDeployment { get; }
		int UnregisterPartition { get; }
		int DetachQueue { get; }
		int ChangePlugin(int activeContainer);
		int IncreasePartition(int activeContainer);
		int LoadPciture(int activeContainer);
		int CheckMenuItem(int activeContainer);
		int DisconnectDevice(int activeContainer);
		int FormatDockingPane(int activeContainer);
		int DeployPackage(int activeContainer, int node, int pathID);
		int ViewPlugin(int activeContainer, int node, int pathID);
		int RemoveAddin(int activeContainer, int node);
		int PrintToolbox(int activeContainer, int node);
		void ViewFunction(int activeContainer, int node);
		void SortSymbol();
		ViewManager ExitDeployment(ViewManager activeContainer);
		int SplitCommand(int activeContainer, int node);
		int InsertBuilder(int activeContainer, int node);
		int ExitToolbar(int activeContainer);
		int SortCondition(int activeContainer);
		/// <summary>
		/// Overloaded with the parameterless ListStore below, which returns int. An implementation
		/// must provide both.
		/// </summary>
		ViewManager ListStore(ViewManager activeContainer);
		int ListStore();
		PackageList CloseMenuItem(int activeContainer, int node);
	}
	interface CommandScope
	{
		int FindProject { get; }
		int GenerateActivator { get; }
		int AttachOutline { get; }
		int EnableSymbol { get; }
		int ToggleDockingPane { get; }
		int CloneComponent { get; }
		int BuildMenuItem { get; }
		int SaveTemplate { get; }
		int OrderFunction { get; }
		int GenerateOptions { get; }
		int DeployNetwork { get; }
		int ReduceDatabase { get; }
		int SelectBuilder(int activeContainer);
		int ClearAssembly(int activeContainer);
		int AttachMenuItem(int activeContainer, int node);
		int FormatPartition(int activeContainer, int node);
		int DisposeBuilder(int activeContainer);
		int CloneBuilder(int activeContainer);
		int UnregisterLine(int activeContainer);
		void DisconnectPciture(int activeContainer, int node);
		void AddComponent();
		ViewManager JoinActivator(ViewManager activeContainer);
		int DisablePartition(int activeContainer);
		int CheckComponent(int activeContainer);
		/// <summary>
		/// Overloaded with the parameterless UncheckMenuItem below, which returns int. An
		/// implementation must provide both.
		/// </summary>
		ViewManager UncheckMenuItem(ViewManager activeContainer);
		int UncheckMenuItem();
		int FindAssistant(int activeContainer);
		MethodStack ViewPane(MethodStack activeContainer, int node);
		MethodStack SearchRegistry(MethodStack activeContainer, int node);
	}
	/// <summary>
	/// Extends BuilderService, so an implementation must supply that interface's members as well as
	/// these.
	/// </summary>
	interface ConditionType : BuilderService
	{
		int SaveFile { get; }
		int CleanComponent { get; }
		/// <summary>
		/// Same signature as the member inherited from BuilderService, so it hides that one. A
		/// single public method on an implementing class answers calls made through either
		/// interface. An explicit implementation would need one method for each.
		/// </summary>
		PackageList CloseMenuItem(int activeContainer, int node);
		/// <summary>
		/// Takes three ints followed by a PackageList and a MethodStack, and returns a MethodStack.
		/// NavigateBuilder below has exactly the same parameter list.
		/// </summary>
		MethodStack IncreaseComponent(int activeContainer, int node, int pathID, PackageList previousAddress, MethodStack previousReason);
		MethodStack NavigateBuilder(int activeContainer, int node, int pathID, PackageList previousAddress, MethodStack previousReason);
	}
	enum ContextInvoker
	{
		activeContainer = 0,
		node = 1,
	}
	enum ZlibMode
	{
		Compress = 0,
		Decompress = 1,
	}
	/// <summary>
	/// Holds only const members. Consts are static, so an instance of this struct carries no data,
	/// and every value is fixed at compile time.
	/// </summary>
	struct DatabaseStream
	{
		internal const int activeContainer = 1651532643;
		internal const int node = 1919251299;
		internal const int pathID = 1667523942;
		internal const int previousAddress = 1668246642;
		internal const int previousReason = 1668112752;
		internal const int lockInstance = 1785737827;
		/// <summary>
		/// Any value XORed with itself is 0, so this is 0 whatever activeContainer holds.
		/// </summary>
		internal const int addressCount = (activeContainer ^ activeContainer);
		/// <summary>
		/// (1 &lt;&lt; 4) + 1 is 16 + 1 = 17. Numerically this equals fontList | dataInstance (16 |
		/// 1), but it is written out on its own and does not track those two members.
		/// </summary>
		internal const int firstData = (1 << 4) + 1;
		/// <summary>
		/// 1 &lt;&lt; 4 is 16.
		/// </summary>
		internal const int fontList = 1 << 4;
		internal const int dataInstance = 1;
		/// <summary>
		/// addressCount is 0, so activeContainer | 0 is activeContainer, and XORing that with
		/// activeContainer gives 0. This member is 0 as long as addressCount stays 0. If
		/// addressCount changes, the result becomes its bits that are not set in activeContainer.
		/// </summary>
		internal const int keywordsID = activeContainer ^ (activeContainer | addressCount);
		internal const int categoryList = 1919251300;
		internal const int firstLock = 1718909296;
		internal const int optionsCount = 1785737760;
		internal const int urlDisposed = 1768449138;
		internal const int idToken = 7;
		/// <summary>
		/// Follows keywordsID, which currently works out to 0. A change there carries over here.
		/// </summary>
		internal const int nodeAvailable = keywordsID;
		/// <summary>
		/// Follows dataInstance, currently 1.
		/// </summary>
		internal const int currentData = dataInstance;
		internal const int logCollection = 256;
		internal const int currentVariable = 1685074537;
		internal const int outputToken = 1785737832;
		internal const int lineEnabled = 1783636000;
		internal const int versionLength = 1885564018;
		internal const int url = 1920099697;
		internal const int optionsLength = 1919251232;
		internal const int nextOptions = 1970433056;
		internal const int dataAvailable = 1970628964;
		internal const int urlLength = 1969843814;
		internal const int cancelDisposed = 1969451892;
		internal const int variableEnabled = 2020437024;
	}
	enum DockingPaneHelper
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
		lockInstance = 5,
	}
	interface DomainStack
	{
		int BuildResource { get; }
		int CleanSymbol { get; }
		Byte DisableBitmap();
		Byte TogglePlugin();
		Int16 HideWindow();
		int ReduceStub();
		int UnregisterDevice();
		Int64 ClearBuilder();
		Int64 EnableClient();
		Double HideQueue();
		Double ExtractNetwork();
		int OpenCommand(int activeContainer);
		void AllocateXmlFile(int activeContainer);
		void ToggleEmulator(int activeContainer);
		void SaveActivity(int activeContainer);
		void BuildDatabase(Int64 activeContainer);
		void UpdateDatabase(Double activeContainer);
		void FindDockingPane(Double activeContainer);
		void SelectForm();
		void RegisterConfig();
		int ListAction();
		void SortStream(int activeContainer);
		Byte OrderCommand();
		void ShowVector(Byte[] activeContainer, int node, int pathID);
		void CheckView(Byte activeContainer);
	}
	enum EmulatorQueue
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
		lockInstance = 5,
	}
	enum FileConverter
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
	}
	enum TokenKind
	{
		Integer = 0,
		Real = 1,
		Reference = 2,
		True = 3,
		False = 4,
		Trailer = 5,
		Obj = 6,
		EndObj = 7,
		Null = 8,
		Stream = 9,
		EndStream = 10,
		StartXref = 11,
		Xref = 12,
		Operator = 13,
		EndOfFile = 14,
		Invalid = 15,
		DictionaryStart = 16,
		DictionaryEnd = 17,
		ArrayStart = 18,
		ArrayEnd = 19,
		ProcedureStart = 20,
		ProcedureEnd = 21,
		Name = 22,
		String = 23,
	}
	/// <summary>
	/// Numbering starts at 254 and leaves gaps, for example 259 is followed by 262. A member's
	/// value cannot be worked out from its position, and the default value 0 matches no member.
	/// </summary>
	enum TiffFieldTag
	{
		NewSubfileType = 254,
		SubfileType = 255,
		ImageWidth = 256,
		ImageLength = 257,
		BitsPerSample = 258,
		Compression = 259,
		PhotometricInterpretation = 262,
		Threshholding = 263,
		CellWidth = 264,
		CellLength = 265,
		FillOrder = 266,
		DocumentName = 269,
		ImageDescription = 270,
		Make = 271,
		Model = 272,
		StripOffsets = 273,
		Orientation = 274,
		SamplesPerPixel = 277,
		RowsPerStrip = 278,
		StripByteCounts = 279,
		MinSampleValue = 280,
		MaxSampleValue = 281,
		XResolution = 282,
		YResolution = 283,
		PlanarConfiguration = 284,
		PageName = 285,
		XPosition = 286,
		YPosition = 287,
		FreeOffsets = 288,
		FreeByteCounts = 289,
		GrayResponseUnit = 290,
		GrayResponseCurve = 291,
		T4Options = 292,
		T6Options = 293,
		ResolutionUnit = 296,
		PageNumber = 297,
		TransferFunction = 301,
		Software = 305,
		DateTime = 306,
		Artist = 315,
		HostComputer = 316,
		Predictor = 317,
		WhitePoint = 318,
		PrimaryChromaticities = 319,
		ColorMap = 320,
		HalftoneHints = 321,
		TileWidth = 322,
		TileLength = 323,
		TileOffsets = 324,
		TileByteCounts = 325,
		InkSet = 332,
		InkNames = 333,
		NumberOfInks = 334,
		DotRange = 336,
		TargetPrinter = 337,
		ExtraSamples = 338,
		SampleFormat = 339,
		SMinSampleValue = 340,
		SMaxSampleValue = 341,
		TransferRange = 342,
		JPEGProc = 512,
		JPEGInterchangeFormat = 513,
		JPEGInterchangeFormatLength = 514,
		JPEGRestartInterval = 515,
		JPEGLosslessPredictors = 517,
		JPEGPointTransforms = 518,
		JPEGQTables = 519,
		JPEGDCTables = 520,
		JPEGACTables = 521,
		YCbCrCoefficients = 529,
		YCbCrSubSampling = 530,
		YCbCrPositioning = 531,
		ReferenceBlackWhite = 532,
		Copyright = 33432,
	}
	enum IconTable
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
	}
	enum MenuItemTree
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
	}
	enum PageSerializer
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
		lockInstance = 5,
	}
	/// <summary>
	/// The values are neither contiguous nor in ascending source order. The default value 0 matches
	/// no member.
	/// </summary>
	enum PageService
	{
		activeContainer = 0x0009,
		node = 0x000C,
		pathID = 0x1000,
		previousAddress = 0x0100,
		previousReason = 0x0101,
		lockInstance = 0x0102,
		addressCount = 0x1001,
	}
	enum ProcessList
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
	}
	enum ProjectEditor
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
	}
	enum ProjectLayout
	{
		activeContainer = 0,
		node = 1,
		pathID = 2,
		previousAddress = 3,
		previousReason = 4,
	}
	/// <summary>
	/// activeContainer is 0, meaning no bits set. The other members up to firstData are single
	/// bits.
	/// </summary>
	[Flags]
	enum QueueList
	{
		activeContainer = 0,
		node = 0x01,
		pathID = 0x02,
		previousAddress = 0x04,
		previousReason = 0x08,
		lockInstance = 0x10,
		addressCount = 0x20,
		/// <summary>
		/// 0x3F is the union of the six single-bit members, from 0x01 through 0x20.
		/// </summary>
		firstData = 0x3F
	}
}
#pragma warning restore CS1591
