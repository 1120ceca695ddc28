/*
 * Lists PDF/A conformance problems as named codes, with distinct values 0 through 49 followed by
 * alternate names that reuse earlier values.
 */
namespace Mivoza.Pdf.Standards
{
    public enum PdfAError
    {
        /// <summary>
        /// InvalidPdfADocument is 0, so it is also default(PdfAError) and the value of any unset
        /// field of this type.
        /// </summary>
        InvalidPdfADocument = 0,
        DocumentAttachmentsAreNotAllowed = 1,
        OptionalContentIsNotAllowed = 2,
        DocumentAdditionalActionsAreNotAllowed = 3,
        DocumentOpenActionTypeIsNotAllowed = 4,
        DocumentMetadataIsMissing = 5,
        DocumentAcroFormNeedAppearancesKeyIsNotAllowed = 6,
        FieldWidgetActionIsNotAllowed = 7,
        FieldWidgetAdditionalActionsAreNotAllowed = 8,
        FieldWidgetAppearanceIsMissing = 9,
        FieldAdditionalActionsAreNotAllowed = 10,
        AnnotationTypeIsNotAllowed = 11,
        AnnotationAdditionalActionsAreNotAllowed = 12,
        AnnotationOpacityIsNotAllowed = 13,
        AnnotationFKeyIsMissing = 14,
        AnnotationIsNotVisible = 15,
        AnnotationIsHidden = 16,
        AnnotationIsNotPrintable = 17,
        TextAnnotationCanBeZoomed = 18,
        TextAnnotationCanBeRotated = 19,
        AnnotationColorIsNotRgb = 20,
        AnnotationInteriorColorIsNotRgb = 21,
        AnnotationNormalAppearanceIsMissing = 22,
        AnnotationAppearancesAreNotAllowed = 23,
        AnnotationAppearanceIsInvalid = 24,
        AnnotationActionTypeIsNotAllowed = 25,
        XObjectSoftMaskIsNotAllowed = 26,
        XObjectTransparencyGroupIsNotAllowed = 27,
        ExtendedGraphicStateSoftMaskIsNotAllowed = 28,
        ExtendedGraphicStateBlendModeIsNotAllowed = 29,
        ExtendedGraphicStateAlphaChannelIsNotAllowed = 30,
        ExtendedGraphicStateTRKeyIsNotAllowed = 31,
        ExtendedGraphicStateTR2KeyIsNotAllowed = 32,
        ExtendedGraphicStateRenderingIntentIsNotAllowed = 33,
        ImageAlternatesKeyIsNotAllowed = 34,
        ImageOPIKeyIsNotAllowed = 35,
        ImageInterpolateKeyIsNotAllowed = 36,
        ImageRenderingIntentIsNotAllowed = 37,
        XObjectOPIKeyIsNotAllowed = 38,
        XObjectSubtype2KeyIsNotAllowed = 39,
        XObjectPSKeyIsNotAllowed = 40,
        XObjectRefKeyIsNotAllowed = 41,
        PostScriptFormXObjectIsNotAllowed = 42,
        StandardPdfFontIsNotAllowed = 43,
        Type1FontIsNotEmbedded = 44,
        TrueTypeFontIsNotEmbedded = 45,
        Type0FontIsNotEmbedded = 46,
        /// <summary>
        /// Values 47 to 49 cover color: mixing RGB and CMYK, and an RGB or CMYK output profile that
        /// does not match the content.
        /// </summary>
        RgbCmykMixIsNotAllowed = 47,
        RgbOutputProfileDoesNotMatchDocumentContent = 48,
        CmykOutputProfileDoesNotMatchDocumentContent = 49,
        /// <summary>
        /// From here each member is an alias assigned an earlier member, so both names share one
        /// value. For example, AnnotationOpacityCannotBeLessThanOne and
        /// AnnotationOpacityIsNotAllowed are both 13 and compare equal. A switch cannot list both
        /// as cases, since that repeats a case label, and Enum.ToString on such a value returns one
        /// of the names with no guarantee which.
        /// </summary>
        AnnotationOpacityCannotBeLessThanOne = AnnotationOpacityIsNotAllowed,
        AnnotationFlagsAreMandatory = AnnotationFKeyIsMissing,
        AnnotationHiddenIsNotAllowed = AnnotationIsHidden,
        AnnotationInvisibleIsNotAllowed = AnnotationIsNotVisible,
        AnnotationPrintIsNotAllowed = AnnotationIsNotPrintable,
        TextAnnotationNoZoomIsNotAllowed = TextAnnotationCanBeZoomed,
        TextAnnotationNoRotateIsNotAllowed = TextAnnotationCanBeRotated,
        AnnotationColorMustBeRGB = AnnotationColorIsNotRgb,
        AnnotationInteriorColorMustBeRGB = AnnotationInteriorColorIsNotRgb,
        AnnotationNormalAppearanceIsMandatory = AnnotationNormalAppearanceIsMissing,
        AnnotationRolloverAppearanceIsNotAllowed = AnnotationAppearancesAreNotAllowed,
        AnnotationRolloverAppearanceMustBeFormXObject = AnnotationAppearanceIsInvalid,
        WidgetActionIsNotAllowed = FieldWidgetActionIsNotAllowed,
        WidgetNormalAppearanceIsMandatory = FieldWidgetAppearanceIsMissing,
        WidgetAdditionalActionsAreNotAllowed = FieldWidgetAdditionalActionsAreNotAllowed,
        PostScriptXObjectIsNotAllowed = PostScriptFormXObjectIsNotAllowed,
        /// <summary>
        /// This is the last of 17 aliases; this one equals 33. Enum.GetValues returns one entry per
        /// member, giving 67 entries for only 50 distinct codes.
        /// </summary>
        ExtendedGraphicStateRenderingIntentValueIsNotAllowed = ExtendedGraphicStateRenderingIntentIsNotAllowed
    }
}
