/*
 * Checks a fixed-layout PDF document's object graph against PDF/A rules and, when no rule is
 * broken, marks its XMP metadata as PDF/A and writes it to a stream. Save creates a fresh
 * formatter and runs the catalog checks. Each check adds a PdfAException to a shared list instead
 * of throwing, so one run can report many violations together through a single
 * PdfAAggregateException. The catalog checks first record which output intent profiles exist, and
 * the page, annotation and resource checks then read those two flags, so that detection must come
 * before them. Resource checks recurse through XObjects and tiling patterns, and an in-progress
 * stack compared by reference stops cyclic resource dictionaries.
 */
namespace Mivoza.Pdf.Standards
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Mivoza.Pdf;
	using Mivoza.Pdf.Pcl;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Validates a document against the PDF/A requirements and saves it in PDF/A format.
	/// </summary>
	public class PdfAFormatter
	{
		/// <summary>
		/// Bit masks for the annotation /F entry, tested with bitwise AND in ValidateAnnotation;
		/// the values 1, 2, 4, 8 and 16 are the first five flag bits. Example: /F 28 sets Print,
		/// NoZoom and NoRotate and leaves Invisible and Hidden clear.
		/// </summary>
		private const int AnnotationFlagInvisible = 1;
		private const int AnnotationFlagHidden = 2;
		private const int AnnotationFlagPrint = 4;
		private const int AnnotationFlagNoZoom = 8;
		private const int AnnotationFlagNoRotate = 16;

		/// <summary>
		/// Collects violations from every check of one run; Save throws them together when the list
		/// is non-empty and otherwise writes the document.
		/// </summary>
		private List<PdfAException> _exceptionList;
		/// <summary>
		/// Set by DetectOutputProfiles when a GTS_PDFA1 output intent carries a three-component ICC
		/// profile. It is read by the page content, annotation color, color space and shading
		/// checks, so it must be set before ValidatePages runs.
		/// </summary>
		private bool _hasRgbOutputProfile;
		/// <summary>
		/// Companion flag for a four-component profile; both flags can be true when the catalog
		/// holds several output intents.
		/// </summary>
		private bool _hasCmykOutputProfile;
		/// <summary>
		/// Stack of resource dictionaries currently being validated. ValidateResources pushes on
		/// entry and pops on exit, so the stack holds only the chain from the page down to the
		/// current nesting level.
		/// </summary>
		private List<object> _resourcesInProgress;

		/// <summary>
		/// Not public: Save builds a new instance per call, so the list starts empty and the
		/// profile flags start false, and neither carries over between documents.
		/// </summary>
		PdfAFormatter()
		{
			_exceptionList = new List<PdfAException>();
			_resourcesInProgress = new List<object>();
		}

		/*--- Publishing  ---*/

		/// <summary>
		/// Save PdfDocument with PDF/A format.
		/// </summary>
		/// <param name="document">PdfDocument.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="format">PDF/A format to be saved.</param>
		/// <exception cref="PdfAAggregateException">The document does not meet one or more requirements of the PDF/A standard.</exception>
		public static void Save(PdfFixedDocument document, Stream stream, PdfAFormat format)
		{
			// Name used in error messages; a format not listed in the switch keeps the generic
			// "PDF/A".
			string part = "PDF/A";

			switch (format)
			{
				case PdfAFormat.PdfA1b:
					{
						part = "PDF/A-1";
						break;
					}
				case PdfAFormat.PdfA2b:
				case PdfAFormat.PdfA2a:
				case PdfAFormat.PdfA2u:
					{
						part = "PDF/A-2";
						break;
					}
				case PdfAFormat.PdfA3a:
				case PdfAFormat.PdfA3b:
				case PdfAFormat.PdfA3u:
					{
						part = "PDF/A-3";
						break;
					}
			}

			PdfAFormatter formatter = new PdfAFormatter();
			document.PreparePages();
			// Validation only records violations; nothing in the document is changed before the
			// count is checked.
			formatter.ValidateCatalog(document.CosDictionary, format, part);

			// Throwing here means the XMP fields below are never set and nothing is written to the
			// stream when any violation was found.
			if (formatter._exceptionList.Count > 0)
			{
				throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", formatter._exceptionList);
			}

			// Reached only for a document with no recorded violation.
			document.XmpMetadata.IsPdfA = true;

			// Writes the part number and conformance letter; for example, PdfA2u gives part "2"
			// and conformance "U". A format without a case here leaves both as they were.
			switch (format)
			{
				case PdfAFormat.PdfA1b:
					{
						document.XmpMetadata.PdfAPart = "1";
						document.XmpMetadata.PdfAConformance = "B";
						break;
					}
				case PdfAFormat.PdfA2a:
					{
						document.XmpMetadata.PdfAPart = "2";
						document.XmpMetadata.PdfAConformance = "A";
						break;
					}
				case PdfAFormat.PdfA2b:
					{
						document.XmpMetadata.PdfAPart = "2";
						document.XmpMetadata.PdfAConformance = "B";
						break;
					}
				case PdfAFormat.PdfA2u:
					{
						document.XmpMetadata.PdfAPart = "2";
						document.XmpMetadata.PdfAConformance = "U";
						break;
					}
				case PdfAFormat.PdfA3a:
					{
						document.XmpMetadata.PdfAPart = "3";
						document.XmpMetadata.PdfAConformance = "A";
						break;
					}
				case PdfAFormat.PdfA3b:
					{
						document.XmpMetadata.PdfAPart = "3";
						document.XmpMetadata.PdfAConformance = "B";
						break;
					}
				case PdfAFormat.PdfA3u:
					{
						document.XmpMetadata.PdfAPart = "3";
						document.XmpMetadata.PdfAConformance = "U";
						break;
					}
			}

			// Saving happens after the metadata changes, so the written XMP carries the PDF/A
			// identification.
			document.Save(stream);
		}

		/*--- Publishing internal  ---*/

		/*
		 * Validates the document catalog and its pages, adding every violation to the list of exceptions.
		 */
		private void ValidateCatalog(PdfCosDictionary catalog, PdfAFormat format, string partName)
		{
			// Attachments and optional content are rejected only for PDF/A-1b; every other format
			// skips both checks.
			if (format == PdfAFormat.PdfA1b)
			{
				ValidateAttachments(catalog, partName);
			}

			if (format == PdfAFormat.PdfA1b)
			{
				ValidateOptionalContent(catalog, partName);
			}

			ValidateDocumentActions(catalog, partName);
			ValidateMetadata(catalog, partName);
			ValidateAcroForm(catalog, partName);
			// Must run before ValidatePages. The page, annotation, color space and shading checks
			// read the two profile flags it sets, and would see both as false if it were called
			// later.
			DetectOutputProfiles(catalog);
			ValidatePages(catalog, format, partName);
		}

		/*
		 * Document attachments are not allowed.
		 */
		private void ValidateAttachments(PdfCosDictionary catalog, string partName)
		{
			PdfCosDictionary names;
			PdfCosDictionary embeddedFiles;

			// Only an /EmbeddedFiles entry that is a dictionary inside a dictionary-valued /Names
			// counts. A missing /Names, or an entry of another type, adds no error.
			names = catalog[PdfNames.Names] as PdfCosDictionary;

			if (names != null)
			{
				embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;

				if (embeddedFiles != null)
				{
					_exceptionList.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed, "Document: File attachments are not allowed in a " + partName + " document."));
				}
			}
		}

		/*
		 * Optional content is not allowed.
		 */
		private void ValidateOptionalContent(PdfCosDictionary catalog, string partName)
		{
			PdfCosDictionary optionalContent;

			// The presence of an /OCProperties dictionary is the violation by itself; its content
			// is not examined.
			optionalContent = catalog[PdfNames.OCProperties] as PdfCosDictionary;

			if (optionalContent != null)
			{
				_exceptionList.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed, "Document: Optional content is not allowed in a " + partName + " document."));
			}
		}

		/*
		 * Document additional actions and forbidden open action types are not allowed.
		 */
		private void ValidateDocumentActions(PdfCosDictionary catalog, string partName)
		{
			PdfCosDictionary additionalActions;
			PdfCosDictionary openAction;
			string type;

			// Any /AA dictionary on the catalog is a violation, whatever actions it holds.
			additionalActions = catalog[PdfNames.AA] as PdfCosDictionary;

			if (additionalActions != null)
			{
				_exceptionList.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed, "Document: Document additional actions are not allowed in a " + partName + " document."));
			}

			// Only a dictionary-valued /OpenAction is checked; an open action in any other form is
			// not examined.
			openAction = catalog[PdfNames.OpenAction] as PdfCosDictionary;

			if (openAction != null)
			{
				// A missing /S yields an empty string, which IsForbiddenAction does not reject, so
				// an open action without a type passes.
				type = openAction.GetEntryAsString("/S", "");

				if (IsForbiddenAction(type))
				{
					_exceptionList.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed, "Document: The type of the document's open action is not allowed in a " + partName + " document."));
				}
			}
		}

		/*
		 * Metadata is mandatory.
		 */
		private void ValidateMetadata(PdfCosDictionary catalog, string partName)
		{
			PdfCosStream metadata;

			// The entry must be a stream; a /Metadata entry of any other type is reported the same
			// as a missing one.
			metadata = catalog[PdfNames.Metadata] as PdfCosStream;

			if (metadata == null)
			{
				_exceptionList.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing, "Document: Document metadata is mandatory in a " + partName + " document."));
			}
		}

		/*
		 * AcroForm's NeedAppearances key must be false.
		 */
		private void ValidateAcroForm(PdfCosDictionary catalog, string partName)
		{
			PdfCosDictionary acroForm;
			bool needAppearances;

			acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;

			if (acroForm != null)
			{
				// A missing /NeedAppearances defaults to false, so only an explicit true is
				// reported.
				needAppearances = acroForm.GetEntryAsBool("/NeedAppearances", false);

				if (needAppearances)
				{
					_exceptionList.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed, "Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a " + partName + " document."));
				}
			}
		}

		/*
		 * Detects RGB and CMYK ICC profiles in the /DestOutputProfile entries of the GTS_PDFA1 output intents.
		 */
		private void DetectOutputProfiles(PdfCosDictionary catalog)
		{
			PdfCosArray outputIntents;
			PdfCosDictionary outputIntent;
			string type;
			PdfCosStream profile;
			int componentCount;

			// Only the /OutputIntents array is scanned. Entries that are not dictionaries, have
			// another /S subtype, or lack a stream-valued /DestOutputProfile are ignored.
			outputIntents = catalog[PdfNames.OutputIntents] as PdfCosArray;

			if (outputIntents != null)
			{
				for (int i = 0; i < outputIntents.Length; i += 1)
				{
					outputIntent = outputIntents[i] as PdfCosDictionary;

					if (outputIntent != null)
					{
						type = outputIntent.GetEntryAsString("/S", "");

						if (type == "/GTS_PDFA1")
						{
							profile = outputIntent[PdfNames.DestOutputProfile] as PdfCosStream;

							if (profile != null)
							{
								// /N is the number of color components of the ICC profile. A value
								// of 3 sets the RGB flag and 4 sets the CMYK flag. Any other
								// count, such as 1, or a missing /N read as 0, sets neither.
								componentCount = profile.GetEntryAsInt("/N", 0);

								if (componentCount == 3)
								{
									_hasRgbOutputProfile = true;
								}

								if (componentCount == 4)
								{
									_hasCmykOutputProfile = true;
								}
							}
						}
					}
				}
			}
		}

		/*
		 * Validates the document pages.
		 */
		private void ValidatePages(PdfCosDictionary catalog, PdfAFormat format, string partName)
		{
			PdfCosDictionary pagesNode;
			int pageIndex;
			PdfCosArray pages;
			PdfCosDictionary page;

			// Only the direct /Kids of the catalog's /Pages node are visited, and each dictionary
			// kid is passed to ValidatePage as a page.
			pagesNode = catalog[PdfNames.Pages] as PdfCosDictionary;

			if (pagesNode != null)
			{
				// The index advances for every slot, including entries that are not dictionaries,
				// so messages use the position in /Kids. For example, kids of page,
				// non-dictionary, page are reported as pages 0 and 2.
				pageIndex = 0;
				pages = pagesNode[PdfNames.Kids] as PdfCosArray;

				if (pages != null)
				{
					for (int i = 0; i < pages.Length; i += 1)
					{
						page = pages[i] as PdfCosDictionary;

						if (page != null)
						{
							ValidatePage(page, pageIndex, format, partName);
						}

						pageIndex += 1;
					}
				}
			}
		}

		/*
		 * Validates a page: its annotations, content and resources.
		 */
		private void ValidatePage(PdfCosDictionary page, int pageIndex, PdfAFormat format, string partName)
		{
			// Annotations are checked before content and resources; the order only affects the
			// order of entries in the exception list.
			ValidateAnnotations(page, pageIndex, format, partName);
			ValidatePageContent(page, pageIndex, partName);

			PdfCosDictionary resources;

			// A page without its own /Resources dictionary passes null, which ValidateResources
			// treats as nothing to check.
			resources = page[PdfNames.Resources] as PdfCosDictionary;
			ValidateResources(resources, "Page " + pageIndex, format, partName);
		}

		/*
		 * Validates the colors used by the page content against the output profiles.
		 */
		private void ValidatePageContent(PdfCosDictionary page, int pageIndex, string partName)
		{
			PdfCosArray contents;
			bool usesRgb;
			bool usesCmyk;
			bool usesGray;

			PdfCosStream stream;
			long position;

			// /Contents may be an array of streams or a single stream. A single stream is wrapped
			// in a fresh array so one loop handles both cases, and a missing entry gives an empty
			// array and no scan.
			contents = page[PdfNames.Contents] as PdfCosArray;

			if (contents == null)
			{
				contents = new PdfCosArray();

				stream = page[PdfNames.Contents] as PdfCosStream;

				if (stream != null)
				{
					contents.Add(stream);
				}
			}

			usesRgb = false;
			usesCmyk = false;
			usesGray = false;

			ColorSpaceUsageScanner parser;

			parser = new ColorSpaceUsageScanner();
			parser.Context = page;

			for (int i = 0; i < contents.Length; i += 1)
			{
				stream = contents[i] as PdfCosStream;

				if (stream != null)
				{
					// The raw stream's position is saved and restored around the scan, so whatever
					// position decoding and parsing leave behind does not affect later reads of
					// the same stream.
					position = stream.InternalStream.Position;
					parser.ParseContent(stream.DecodedStream, false, false);
					stream.InternalStream.Position = position;
				}

				// The flags are OR-ed after each stream, so a color use found in any content
				// stream marks the whole page.
				usesRgb = usesRgb || parser.UsesRgb;
				usesCmyk = usesCmyk || parser.UsesCmyk;
				usesGray = usesGray || parser.UsesGray;
			}

			// Called once after all streams of the page have been parsed, not once per stream.
			parser.HandleEndParsing();

			// Only the absence of both profiles is reported here; for example, RGB content with
			// just a CMYK profile passes this check. Matching each color model to its own profile
			// happens in the color space and shading checks.
			if (usesRgb || usesCmyk)
			{
				if (!_hasRgbOutputProfile && !_hasCmykOutputProfile)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, "Page " + pageIndex + ": RGB and/or CMYK colors cannot be used if the document does not include an output profile."));
				}
			}
		}

		/*
		 * Validates the page annotations.
		 */
		private void ValidateAnnotations(PdfCosDictionary page, int pageIndex, PdfAFormat format, string partName)
		{
			PdfCosArray annotations;
			PdfCosDictionary annotation;
			string type;

			// A missing /Annots gives null and the page's annotations are skipped; otherwise each
			// entry is used as an annotation dictionary.
			annotations = page.GetEntryAsArray("/Annots", null);

			if (annotations != null)
			{
				for (int i = 0; i < annotations.Length; i += 1)
				{
					annotation = annotations[i] as PdfCosDictionary;
					type = annotation.GetEntryAsString("/Subtype", "");

					// Widgets get the general annotation checks and then the widget checks, so one
					// widget can add errors from both.
					ValidateAnnotation(annotation, pageIndex, i, format, partName);

					if (type == "/Widget")
					{
						ValidateWidget(annotation, pageIndex, i, format, partName);
					}
				}
			}
		}

		/*
		 * Validates annotation type, actions, flags, colors and appearances.
		 */
		private void ValidateAnnotation(PdfCosDictionary annotation, int pageIndex, int annotationIndex, PdfAFormat format, string partName)
		{
			string type;
			bool isAllowedType;

			type = annotation.GetEntryAsString("/Subtype", "");

			// Sixteen subtypes are accepted. Anything else, including a missing /Subtype read as
			// an empty string, is reported with the subtype quoted in the message.
			isAllowedType = type == "/Text" || type == "/Link" || type == "/FreeText" || type == "/Line" || type == "/Square" || type == "/Circle" || type == "/Highlight" || type == "/Underline" ||
				type == "/Squiggly" || type == "/StrikeOut" || type == "/Stamp" || type == "/Ink" || type == "/Popup" || type == "/Widget" || type == "/PrinterMark" || type == "/TrapNet";

			if (!isAllowedType)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.AnnotationTypeIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation type \"" + type + "\" is not allowed in a " +
					partName + " document."));
			}

			PdfCosDictionary additionalActions;

			// Any /AA dictionary on the annotation itself is reported; ValidateWidget covers /AA
			// on a widget's parent fields.
			additionalActions = annotation[PdfNames.AA] as PdfCosDictionary;

			if (additionalActions != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed, ""));
			}

			PdfCosDictionary action;
			string actionType;

			action = annotation[PdfNames.A] as PdfCosDictionary;

			// Actions are allowed unless their /S is one of the types IsForbiddenAction lists.
			if (action != null)
			{
				actionType = action.GetEntryAsString("/S", "");

				if (IsForbiddenAction(actionType))
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation action type \"" + actionType + "\" is not allowed in a " +
						partName + " document."));
				}
			}

			// The /CA opacity rule applies only to PDF/A-1b; a missing /CA reads as 1 and passes.
			if (format == PdfAFormat.PdfA1b)
			{
				double opacity;

				opacity = annotation.GetEntryAsNumber("/CA", 1);

				if (opacity < 1)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationOpacityCannotBeLessThanOne, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation opacity cannot be less than 1 in a " +
						partName + " document."));
				}
			}

			// The /F key must exist, and the bit tests below run only when it does.
			if (annotation[PdfNames.F] == null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.AnnotationFlagsAreMandatory, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation F (Flags) key is mandatory in a " + partName +
					" document."));
			}
			else
			{
				int flags;

				// For example, /F 4 passes every bit test for a non-text annotation. A /Text
				// annotation with /F 4 gets two errors because bits 8 and 16 are clear, while /F
				// 28 satisfies all tests.
				flags = annotation.GetEntryAsInt("/F", 0);

				if ((flags & AnnotationFlagInvisible) == AnnotationFlagInvisible)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationHiddenIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Invisible annotation is not allowed in a " + partName + " document."));
				}

				if ((flags & AnnotationFlagHidden) == AnnotationFlagHidden)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationInvisibleIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation cannot be hidden in a " + partName + " document."));
				}

				if ((flags & AnnotationFlagPrint) == 0)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationPrintIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Unprintable annotation is not allowed in a " + partName + " document."));
				}

				if (type == "/Text")
				{
					if ((flags & AnnotationFlagNoZoom) == 0)
					{
						this._exceptionList.Add(new PdfAException(PdfAError.TextAnnotationNoZoomIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Text annotation with NoZoom flag set to false is not allowed in a " + partName + " document."));
					}

					if ((flags & AnnotationFlagNoRotate) == 0)
					{
						this._exceptionList.Add(new PdfAException(PdfAError.TextAnnotationNoRotateIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Text annotation with NoRotate flag set to false is not allowed in a " + partName + " document."));
					}
				}
			}

			// Only an array-valued /C is inspected, and it passes when it has three entries and
			// the document has an RGB profile. For example, [1 0 0] without an RGB profile, or a
			// four-entry color, is reported. A /C that is not an array leaves isRgbColor true and
			// adds no error.
			if (annotation[PdfNames.C] != null)
			{
				bool isRgbColor;
				PdfCosArray color;

				isRgbColor = true;
				color = annotation[PdfNames.C] as PdfCosArray;

				if (color != null)
				{
					if (color.Length != 3 || color.Length == 3 && !_hasRgbOutputProfile)
					{
						isRgbColor = false;
					}
				}

				if (!isRgbColor)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationColorMustBeRGB, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation color must be RGB and document Output Profile must be RGB in a " + partName + " document."));
				}
			}

			// The same rule as for /C, applied to the interior color /IC.
			if (annotation[PdfNames.IC] != null)
			{
				bool isRgbInteriorColor;
				PdfCosArray interiorColor;

				isRgbInteriorColor = true;
				interiorColor = annotation[PdfNames.IC] as PdfCosArray;

				if (interiorColor != null)
				{
					if (interiorColor.Length != 3 || interiorColor.Length == 3 && !_hasRgbOutputProfile)
					{
						isRgbInteriorColor = false;
					}
				}

				if (!isRgbInteriorColor)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationInteriorColorMustBeRGB, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation interior color must be RGB and document Output Profile must be RGB in a " + partName + " document."));
				}
			}

			PdfCosDictionary appearance;
			PdfCosDictionary normalAppearance;
			PdfCosStream appearanceStream;
			PdfCosDictionary resources;
			string[] lstKeys;

			appearance = annotation[PdfNames.AP] as PdfCosDictionary;

			if (appearance != null)
			{
				// Without /N, the early return skips the annotation's remaining appearance checks.
				if (appearance[PdfNames.N] == null)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMandatory, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + partName + " document."));
					return;
				}

				// An /AP with any key besides /N, such as /D or /R, has more than one entry and is
				// reported, yet the /N checks still run.
				if (appearance.Count != 1)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationRolloverAppearanceIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation down and rollover appearances are not allowed in a " + partName + " document."));
				}

				normalAppearance = appearance[PdfNames.N] as PdfCosDictionary;

				if (normalAppearance == null)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMandatory, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + partName + " document."));
					return;
				}

				// A /N that carries /BBox is taken as the appearance form itself. Otherwise /N is
				// taken as a dictionary of appearance states, and each state's value must be a
				// stream whose resources are then validated.
				if (normalAppearance[PdfNames.BBox] != null)
				{
					resources = normalAppearance[PdfNames.Resources] as PdfCosDictionary;
					ValidateResources(resources, "Page " + pageIndex + " Annotation " + annotationIndex, format, partName);
				}
				else
				{
					lstKeys = normalAppearance.Keys;

					foreach (string key in lstKeys)
					{
						appearanceStream = normalAppearance[key] as PdfCosStream;

						if (appearanceStream == null)
						{
							this._exceptionList.Add(new PdfAException(PdfAError.AnnotationRolloverAppearanceMustBeFormXObject, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance must be a form XObject in a " + partName + " document."));
						}
						else
						{
							resources = appearanceStream[PdfNames.Resources] as PdfCosDictionary;
							ValidateResources(resources, "Page " + pageIndex + " Annotation " + annotationIndex, format, partName);
						}
					}
				}
			}
		}

		/*
		 * Additional action validation for Widget annotations.
		 */
		private void ValidateWidget(PdfCosDictionary widget, int pageIndex, int annotationIndex, PdfAFormat format, string partName)
		{
			PdfCosDictionary action;
			PdfCosDictionary appearance;
			PdfCosDictionary parent;
			PdfCosDictionary additionalActions;
			List<object> visitedParents;

			// Any /A on a widget is reported, whatever its action type.
			action = widget[PdfNames.A] as PdfCosDictionary;

			if (action != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.WidgetActionIsNotAllowed, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget action is not allowed in a " + partName + " document."));
			}

			appearance = widget[PdfNames.AP] as PdfCosDictionary;

			// An /AP that is missing or has no entries is reported; what /AP holds is checked by
			// ValidateAnnotation.
			if (appearance == null || appearance.Count == 0)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.WidgetNormalAppearanceIsMandatory, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget normal appearance is mandatory in a " + partName + " document."));
			}

			parent = widget[PdfNames.Parent] as PdfCosDictionary;
			// Parent dictionaries already seen are kept by reference, so a /Parent chain that
			// loops back stops instead of running forever.
			visitedParents = new List<object>();

			while (parent != null && !ContainsReference(visitedParents, parent))
			{
				visitedParents.Add(parent);
				additionalActions = parent[PdfNames.AA] as PdfCosDictionary;

				// One error is added per ancestor field that carries /AA. For example, a widget
				// whose field and that field's parent both have /AA adds two errors.
				if (additionalActions != null)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.WidgetAdditionalActionsAreNotAllowed, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget additional actions are not allowed in a " + partName + " document."));
				}

				parent = parent[PdfNames.Parent] as PdfCosDictionary;
			}
		}

		/*
		 * Validates resource dictionary.
		 */
		private void ValidateResources(PdfCosDictionary resources, string location, PdfAFormat format, string partName)
		{
			// Pages, appearances and XObjects without resources reach here with null and are
			// accepted.
			if (resources == null)
			{
				return;
			}

			// A dictionary already on the in-progress stack means a resource graph that refers
			// back to itself, and returning stops the recursion. The same dictionary reached along
			// separate paths is not on the stack, so it is checked again and may repeat its
			// errors.
			if (ContainsReference(_resourcesInProgress, resources))
			{
				return;
			}

			_resourcesInProgress.Add(resources);

			PdfCosDictionary xobjects;
			PdfCosDictionary fonts;
			PdfCosDictionary extGStates;
			PdfCosDictionary colorSpaces;
			PdfCosDictionary patterns;
			PdfCosDictionary shadings;

			xobjects = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xobjects != null)
			{
				ValidateXObjects(xobjects, location, format, partName);
			}

			fonts = resources[PdfNames.Font] as PdfCosDictionary;

			if (fonts != null)
			{
				ValidateFonts(fonts, location, partName);
			}

			extGStates = resources[PdfNames.ExtGState] as PdfCosDictionary;

			if (extGStates != null)
			{
				ValidateExtGStates(extGStates, location, format, partName);
			}

			colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;

			if (colorSpaces != null)
			{
				ValidateColorSpaces(colorSpaces, location, partName);
			}

			patterns = resources[PdfNames.Pattern] as PdfCosDictionary;

			if (patterns != null)
			{
				ValidatePatterns(patterns, location, format, partName);
			}

			shadings = resources[PdfNames.Shading] as PdfCosDictionary;

			if (shadings != null)
			{
				ValidateShadings(shadings, location);
			}

			// Pops the entry pushed above; no return lies between the push and this pop, so the
			// stack stays in step with the recursion depth.
			_resourcesInProgress.RemoveAt(_resourcesInProgress.Count - 1);
		}

		/*
		 * Checks whether the list holds the given object instance.
		 */
		private static bool ContainsReference(List<object> items, object item)
		{
			// Compares identity, not value equality, so two distinct dictionaries with equal
			// content count as different; the scan is linear in the list length.
			foreach (object entry in items)
			{
				if (ReferenceEquals(entry, item))
				{
					return true;
				}
			}

			return false;
		}

		/*
		 * Validates XObject.
		 */
		private void ValidateXObjects(PdfCosDictionary xobjects, string location, PdfAFormat format, string partName)
		{
			string[] lstKeys;
			PdfCosStream xobject;
			string subtype;
			PdfCosDictionary resources;

			// The keys are read as an array before the loop, and each value is used as a stream
			// XObject.
			lstKeys = xobjects.Keys;

			foreach (string key in lstKeys)
			{
				xobject = xobjects[key] as PdfCosStream;

				// Soft masks and transparency groups are rejected only under PDF/A-1b. Each check
				// appends the XObject's key to the location, so messages point at the resource
				// entry.
				if (format == PdfAFormat.PdfA1b)
				{
					ValidateXObjectTransparency(xobject, location + " " + key, partName);
				}

				subtype = xobject.GetEntryAsString("/Subtype", "");

				if (subtype == "/Image")
				{
					ValidateImage(xobject, location + " " + key, partName);
				}

				if (subtype == "/Form")
				{
					ValidateForm(xobject, location + " " + key, partName);
				}

				// PostScript XObjects are reported outright; apart from transparency and
				// resources, no other checks apply to them.
				if (subtype == "/PS")
				{
					this._exceptionList.Add(new PdfAException(PdfAError.PostScriptXObjectIsNotAllowed, location + " " + key + " XObject resource: PostScript form XObject is not allowed in a " + partName + " document."));
				}

				// An XObject's own resources are validated recursively under the parent's
				// location, and the in-progress stack stops a form that reaches itself.
				resources = xobject[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					ValidateResources(resources, location, format, partName);
				}
			}
		}

		/*
		 * Validates common XObject dictionary entries.
		 */
		private void ValidateXObjectTransparency(PdfCosStream xobject, string location, string partName)
		{
			string softMask;
			PdfCosDictionary group;
			string type;

			// A missing /SMask reads as "/None" and passes; any other value read here is reported.
			softMask = xobject.GetEntryAsString("/SMask", "/None");

			if (softMask != "/None")
			{
				this._exceptionList.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed, location + " XObject Resource: XObject softmask is not allowed in a " + partName + " document."));
			}

			group = xobject[PdfNames.Group] as PdfCosDictionary;

			if (group != null)
			{
				// Only a group whose /S is /Transparency is reported; other group types pass.
				type = group.GetEntryAsString("/S", "");

				if (type == "/Transparency")
				{
					this._exceptionList.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed, location + " XObject Resource: XObject transparency group is not allowed in a " + partName + " document."));
				}
			}
		}

		/*
		 * Validates Image XObject.
		 */
		private void ValidateImage(PdfCosStream image, string location, string partName)
		{
			if (image[PdfNames.Alternates] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed, location + " XObject Resource: /Alternates key in image XObject is not allowed in a " + partName + " document."));
			}

			if (image[PdfNames.OPI] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in image XObject is not allowed in a " + partName + " document."));
			}

			bool interpolate;

			// Only an explicit true is reported; a missing /Interpolate reads as false.
			interpolate = image.GetEntryAsBool("/Interpolate", false);

			if (interpolate)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed, location + " XObject Resource: /Interpolate key in image XObject is not allowed in a " + partName + " document."));
			}

			string intent;

			// A missing /Intent defaults to /RelativeColorimetric and passes; only the four
			// standard rendering intent names are accepted.
			intent = image.GetEntryAsString("/Intent", "/RelativeColorimetric");

			if (intent != "/RelativeColorimetric" && intent != "/AbsoluteColorimetric" && intent != "/Perceptual" && intent != "/Saturation")
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed, location + " XObject Resource: /Intent key in image XObject has a value that is not allowed in a " + partName + " document."));
			}
		}

		/*
		 * Validates form XObject.
		 */
		private void ValidateForm(PdfCosStream form, string location, string partName)
		{
			// Each of the four keys is reported on presence alone, whatever its value.
			if (form[PdfNames.OPI] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed, location + " XObject Resource: /OPI key in form XObject is not allowed in a " + partName + " document."));
			}

			if (form[PdfNames.Subtype2] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed, location + " XObject Resource: /Subtype2 key in form XObject is not allowed in a " + partName + " document."));
			}

			if (form[PdfNames.PS] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed, location + " XObject Resource: /PS key in form XObject is not allowed in a " + partName + " document."));
			}

			if (form[PdfNames.Ref] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed, location + " XObject Resource: /Ref key in form XObject is not allowed in a " + partName + " document."));
			}
		}

		/*
		 * Validates font resource.
		 */
		private void ValidateFonts(PdfCosDictionary fonts, string location, string partName)
		{
			string[] lstKeys;
			PdfCosDictionary font;

			// Each key's value is validated as a font dictionary, with the key appended to the
			// location.
			lstKeys = fonts.Keys;

			foreach (string key in lstKeys)
			{
				font = fonts[key] as PdfCosDictionary;
				ValidateFont(font, location + " " + key, partName);
			}
		}

		/*
		 * Validates font resource entry.
		 */
		private void ValidateFont(PdfCosDictionary font, string location, string partName)
		{
			PdfCosDictionary descriptor;
			PdfCosArray descendantFonts;

			// Simple fonts carry /FontDescriptor directly. A font without one is followed to the
			// first entry of /DescendantFonts, and font is then replaced, so the subtype tested
			// below is the descendant's, for example /CIDFontType2.
			descriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;

			if (descriptor == null)
			{
				descendantFonts = font[PdfNames.DescendantFonts] as PdfCosArray;

				if (descendantFonts != null)
				{
					font = descendantFonts[0] as PdfCosDictionary;

					if (font != null)
					{
						descriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}

			// A font with no descriptor on either path is reported as a standard base 14 font, and
			// its embedding checks are skipped.
			if (descriptor == null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed, location + " Font Resource: Standard base 14 PDF fonts are not allowed in a " + partName + " document."));
				return;
			}

			bool hasFontFile;
			bool hasFontFile2;
			bool hasFontFile3;
			string subtype;

			// Each flag is true only when the matching descriptor entry is a stream.
			hasFontFile = (descriptor[PdfNames.FontFile] as PdfCosStream) != null;
			hasFontFile2 = (descriptor[PdfNames.FontFile2] as PdfCosStream) != null;
			hasFontFile3 = (descriptor[PdfNames.FontFile3] as PdfCosStream) != null;

			subtype = font.GetEntryAsString("/Subtype", "");

			// A Type1 font passes with either /FontFile or /FontFile3. TrueType and CIDFontType2
			// fonts need /FontFile2, and CIDFontType0 needs /FontFile3. Other subtypes with a
			// descriptor get no embedding check here.
			if (subtype == "/Type1" && !hasFontFile3 && !hasFontFile)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded, location + " Font Resource: Type1 font must be embedded in a " + partName + " document."));
			}

			if (subtype == "/TrueType" || subtype == "/CIDFontType2")
			{
				if (!hasFontFile2)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded, location + " Font Resource: TrueType font must be embedded in a " + partName + " document."));
				}
			}

			if (subtype == "/CIDFontType0" && !hasFontFile3)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded, location + " Font Resource: Type0 font must be embedded in a " + partName + " document."));
			}
		}

		/*
		 * Validates ExtGState resource entry.
		 */
		private void ValidateExtGStates(PdfCosDictionary extGStates, string location, PdfAFormat format, string partName)
		{
			string[] lstKeys;
			PdfCosDictionary extGState;

			lstKeys = extGStates.Keys;

			foreach (string key in lstKeys)
			{
				extGState = extGStates[key] as PdfCosDictionary;
				ValidateExtGState(extGState, location + " " + key, format, partName);
			}
		}

		/*
		 * Validates ExtGState resource.
		 */
		private void ValidateExtGState(PdfCosDictionary extGState, string location, PdfAFormat format, string partName)
		{
			// /TR is reported on presence, whatever its value.
			if (extGState[PdfNames.TR] != null)
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed, location + " Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a " +
					partName + " document."));
			}

			string transferFunction;

			// /TR2 passes when it is missing, since the default is "/Default", or when it is set
			// to that name.
			transferFunction = extGState.GetEntryAsString("/TR2", "/Default");

			if (transferFunction != "/Default")
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed, location + " Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a " +
					partName + " document."));
			}

			string renderingIntent;
			string value;
			double alpha;

			// A missing /RI passes as /RelativeColorimetric; any name outside the four standard
			// intents is reported with its value in the message.
			renderingIntent = extGState.GetEntryAsString("/RI", "/RelativeColorimetric");

			if (renderingIntent != "/RelativeColorimetric" && renderingIntent != "/AbsoluteColorimetric" && renderingIntent != "/Perceptual" && renderingIntent != "/Saturation")
			{
				this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentValueIsNotAllowed, location + " Extended Graphic State Resource: Rendering intent \"" + renderingIntent +
					"\" is not allowed in an extended graphic state in a " + partName + " document."));
			}

			// The transparency rules below apply only to PDF/A-1b.
			if (format == PdfAFormat.PdfA1b)
			{
				value = extGState.GetEntryAsString("/SMask", "/None");

				if (value != "/None")
				{
					this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed, location + " Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a " +
						partName + " document."));
				}

				// A missing /BM reads as /Normal; only /Normal and /Compatible pass.
				value = extGState.GetEntryAsString("/BM", "/Normal");

				if (value != "/Normal" && value != "/Compatible")
				{
					this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed, location + " Extended Graphic State Resource: Blend mode \"" + value +
						"\" is not allowed in an extended graphic state in a " + partName + " document."));
				}

				// Alpha must equal 1 exactly, so 0.5 and 1.5 are both reported; a missing entry
				// reads as 1.
				alpha = extGState.GetEntryAsNumber("/CA", 1);

				if (alpha < 1 || alpha > 1)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a " +
						partName + " document."));
				}

				// The same exact-one rule for the fill alpha /ca.
				alpha = extGState.GetEntryAsNumber("/ca", 1);

				if (alpha < 1 || alpha > 1)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, location + " Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a " +
						partName + " document."));
				}
			}
		}

		/*
		 * Validates ColorSpace resource entry.
		 */
		private void ValidateColorSpaces(PdfCosDictionary colorSpaces, string location, string partName)
		{
			bool usesRgb;
			bool usesCmyk;
			bool usesGray;

			string[] lstKeys;
			PdfCosArray colorSpace;
			PdfCosName family;
			PdfCosName separationAlternate;
			PdfCosName deviceNAlternate;

			usesRgb = false;
			usesCmyk = false;
			usesGray = false;

			// Only array-valued color spaces are inspected; name-valued entries are skipped.
			lstKeys = colorSpaces.Keys;

			foreach (string name in lstKeys)
			{
				colorSpace = colorSpaces.GetEntryAsArray(name, null);

				if (colorSpace != null)
				{
					family = colorSpace[0] as PdfCosName;

					if (family != null)
					{
						// For /Separation and /DeviceN arrays, index 2 is the alternate space; for
						// example, [/Separation /Spot /DeviceCMYK f] marks CMYK use. An alternate
						// that is not a name marks nothing.
						if (family.Value == "/Separation")
						{
							separationAlternate = colorSpace[2] as PdfCosName;

							if (separationAlternate != null)
							{
								if (separationAlternate.Value == "/DeviceRGB")
								{
									usesRgb = true;
								}

								if (separationAlternate.Value == "/DeviceCMYK")
								{
									usesCmyk = true;
								}
							}
						}

						if (family.Value == "/DeviceN")
						{
							deviceNAlternate = colorSpace[2] as PdfCosName;

							if (deviceNAlternate != null)
							{
								if (deviceNAlternate.Value == "/DeviceRGB")
								{
									usesRgb = true;
								}

								if (deviceNAlternate.Value == "/DeviceCMYK")
								{
									usesCmyk = true;
								}
							}
						}
					}
				}
			}

			// Mixing is judged per resource dictionary: one Separation with an RGB alternate and
			// another with a CMYK alternate in the same /ColorSpace dictionary produce this error.
			if (usesRgb)
			{
				if (usesCmyk)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, location + " ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a " + partName + " document."));
				}
			}

			// Gray or RGB use requires an RGB profile, and gray or CMYK use requires a CMYK
			// profile. For example, an RGB alternate with only a CMYK output profile is reported.
			if (usesGray || usesRgb)
			{
				if (!_hasRgbOutputProfile)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
				}
			}

			if (usesGray || usesCmyk)
			{
				if (!_hasCmykOutputProfile)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
				}
			}
		}

		/*
		 * Validates Pattern resource.
		 */
		private void ValidatePatterns(PdfCosDictionary patterns, string location, PdfAFormat format, string partName)
		{
			string[] lstKeys;
			PdfCosName patternName;
			PdfCosDictionary pattern;
			int patternType;
			PdfCosDictionary resources;
			PdfCosDictionary extGState;
			PdfCosDictionary shading;

			lstKeys = patterns.Keys;

			foreach (string key in lstKeys)
			{
				// The key string is turned into a name object through PdfNames to look up the
				// pattern, unlike the other resource loops, which index by string.
				patternName = PdfNames.GetMatchingName(key);
				pattern = patterns[patternName] as PdfCosDictionary;
				// /PatternType defaults to 1 when it is missing.
				patternType = pattern.GetEntryAsInt("/PatternType", 1);

				// Inside the switch, continue moves to the next pattern. The break for type 2
				// leaves the switch and falls through to the shading checks, and other types are
				// skipped.
				switch (patternType)
				{
					case 1:
						resources = pattern[PdfNames.Resources] as PdfCosDictionary;

						if (resources == null)
						{
							continue;
						}

						// Tiling patterns (type 1) carry their own resources, which are validated
						// recursively under a location naming the pattern.
						ValidateResources(resources, location + " " + key + " Pattern Resource", format, partName);
						continue;
					case 2:
						break;
					default:
						continue;
				}

				// Shading patterns (type 2) are checked for an /ExtGState and a /Shading
				// dictionary, each under the pattern's location.
				extGState = pattern[PdfNames.ExtGState] as PdfCosDictionary;

				if (extGState != null)
				{
					ValidateExtGState(extGState, location + " " + key, format, partName);
				}

				shading = pattern[PdfNames.Shading] as PdfCosDictionary;

				if (shading != null)
				{
					ValidateShading(shading, location + " " + key);
				}
			}
		}

		/*
		 * Validates Shading resource.
		 */
		private void ValidateShadings(PdfCosDictionary shadings, string location)
		{
			string[] lstKeys;
			PdfCosDictionary shading;

			lstKeys = shadings.Keys;

			foreach (string key in lstKeys)
			{
				// Each value is used as a shading dictionary, with its key appended to the
				// location.
				shading = shadings[key] as PdfCosDictionary;
				ValidateShading(shading, location + " " + key);
			}
		}

		/*
		 * Validates Shading dictionary.
		 */
		private void ValidateShading(PdfCosDictionary shading, string location)
		{
			string type;

			// Only the device names tested below trigger a check; any other value of /ColorSpace
			// adds no error.
			type = shading.GetEntryAsString("/ColorSpace", "");

			// /DeviceGray falls under both conditions, so a gray shading needs both an RGB and a
			// CMYK profile; with only an RGB profile, for example, it adds the CMYK error.
			if (type == "/DeviceGray" || type == "/DeviceRGB")
			{
				if (!_hasRgbOutputProfile)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB."));
				}
			}

			if (type == "/DeviceGray" || type == "/DeviceCMYK")
			{
				if (!_hasCmykOutputProfile)
				{
					this._exceptionList.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, location + " Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK."));
				}
			}
		}

		/*
		 * Checks whether the action type is forbidden.
		 */
		private bool IsForbiddenAction(string actionType)
		{
			// Six action types are forbidden. An empty string, as returned for a missing /S, and
			// every other type pass.
			return actionType == "/Launch" || actionType == "/Sound" || actionType == "/Movie" || actionType == "/ResetForm" || actionType == "/ImportData" || actionType == "/JavaScript";
		}
	}
}
