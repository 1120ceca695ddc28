/*
 * Represents a PDF document that is either created empty or parsed from a stream, and exposes the
 * catalog's pages, outline, form, name trees, actions, optional content and viewer settings as
 * typed collections and properties. Construction parses the file, then InitDocument loads each
 * part in a fixed order gated by PdfDocumentFeatures, linking outline items, links and named
 * destinations to the loaded page objects. Most property setters write straight into the catalog
 * dictionary. Collections are written back to their name trees and catalog entries only during
 * Save or EndSave. InsertFile merges another file's pages, outline, JavaScript, attachments and
 * optional content order, shifting page-number destinations by the insertion offset. Saving runs
 * in one Save call or is split across BeginSave and EndSave, which share the stream context
 * returned by the first write.
 */
using System;
using System.IO;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Catalog state is cached in the private fields below, and setters keep those fields and the
	/// catalog dictionary in step, so a maintainer adding a catalog entry should update both sides
	/// together.
	/// </summary>
	public class PdfFixedDocument : PdfDocument
	{

		/// <summary>
		/// Starts from a new PdfFile with no source stream. No documentFeatures are stored, so
		/// InitDocument loads with default features and Save later takes the full pdfFile.Save
		/// path.
		/// </summary>
		public PdfFixedDocument()
			: base()
		{
			// pdfFile is the base-class field that every catalog property and save method reads
			// through, so it must be assigned before InitDocument runs.
			pdfFile = new PdfFile();
			InitDocument(pdfFile);
		}


		/// <summary>
		/// Convenience overloads funnel into the four-argument constructor with null for the
		/// password and/or the feature set.
		/// </summary>
		public PdfFixedDocument(Stream stream)
			: this(stream, null, null)
		{
		}

		public PdfFixedDocument(Stream stream, PdfDocumentFeatures documentFeatures)
			: this(stream, null, documentFeatures)
		{
		}

		public PdfFixedDocument(Stream stream, string password)
			: this(stream, password, null)
		{
		}

		/// <summary>
		/// The feature set is both passed to the parser and kept on the document, because a
		/// non-null set changes how InitDocument numbers objects and which writer Save uses.
		/// </summary>
		public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
			: base()
		{
			pdfFile = new PdfFile(stream, password, documentFeatures);
			// This must run before InitDocument, which reads this.documentFeatures to choose what
			// to load; swapping the two lines would load every document with the default feature
			// set.
			this.documentFeatures = documentFeatures;
			InitDocument(pdfFile);
		}


		/// <summary>
		/// Appends by inserting at the current page count and outline count, so the new pages
		/// follow the last page and the new outline items follow the last top-level item.
		/// </summary>
		public void AppendFile(Stream stream)
		{
			this.InsertFile(this.Pages.Count, this.Outline.Count, stream);
		}

		/// <summary>
		/// Parses a second file and merges its pages, outline, named-destination targets,
		/// JavaScript blocks, file attachments and optional content display order into this
		/// document. pageIndex is where the first new page lands and is the offset added to every
		/// page-number destination from that file. The other file's named destinations are used
		/// only to resolve its links and outline items; they are not added to this document's
		/// NamedDestinations.
		/// </summary>
		public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
		{

			// The stream is opened without a password or feature set, so the inserted file is read
			// with the parser's defaults.
			PdfFile appendedFile = new PdfFile(stream);
			PdfPage page = null;
			for (int i = 0; i < appendedFile.PageCount; i++)
			{
				// Pages are inserted in order at consecutive positions. Example: inserting a
				// 3-page file at pageIndex 5 places its pages at 5, 6 and 7 and shifts the
				// existing pages from 5 onward up by three.
				page = appendedFile.GetPage(i, true);
				this.Pages.Insert(pageIndex + i, page);
			}

			PdfOutlineItemCollection outlines = appendedFile.ExtractOutlines();
			// Page-number destinations count pages within the inserted file, so each is shifted by
			// pageIndex before links and outlines use it. Example: page 2 of the inserted file
			// with pageIndex 5 becomes page 7 of this document.
			PdfNamedDestinationCollection namedDestinations = appendedFile.ExtractNamedDestinations(true);
			for (int i = 0; i < namedDestinations.Count; i++)
			{
				PdfPageNumberDestination pageNumberDestination = namedDestinations[i].Destination as PdfPageNumberDestination;
				if (pageNumberDestination != null)
				{
					pageNumberDestination.PageNumber = pageNumberDestination.PageNumber + pageIndex;
				}
			}

			// Both calls run after the pages are inserted, because they look up this.Pages at
			// pageIndex plus each destination's page number and need the new pages already in
			// place.
			this.EnableLinkAnnotations(pageIndex, appendedFile.PageCount, namedDestinations);
			this.MapOutlinesToCurrentDocumentPages(pageIndex, outlines, namedDestinations);
			// Top-level outline items keep their order and start at outlineIndex; their children
			// travel with them.
			for (int i = 0; i < outlines.Count; i++)
			{
				this.Outline.Insert(i + outlineIndex, outlines[i]);
			}

			PdfJavaScriptBlockCollection javaScriptFragments = appendedFile.ExtractJavaScriptFragments();
			int index = 0;
			// A block whose name clashes with an existing one is renamed before it is added. Each
			// retry appends another suffix to the already-changed name: a clash on init gives
			// init_0; if that also exists, init_0_1; then init_0_1_2, and so on until the name is
			// free.
			for (int i = 0; i < javaScriptFragments.Count; i++)
			{
				// index restarts at zero for each block, so suffix numbering is independent per
				// incoming block.
				index = 0;
				if (this.JavaScriptBlocks[javaScriptFragments[i].Name] != null)
				{
					javaScriptFragments[i].Name = javaScriptFragments[i].Name + "_" + index.ToString();
					while (this.JavaScriptBlocks[javaScriptFragments[i].Name] != null)
					{
						index++;
						javaScriptFragments[i].Name = javaScriptFragments[i].Name + "_" + index.ToString();
					}
				}
				this.JavaScriptBlocks.Add(javaScriptFragments[i]);
			}

			PdfDocumentFileAttachmentCollection fileAttachments = appendedFile.ExtractFileAttachments();
			// Attachments get the same clash renaming as JavaScript blocks, applied to the name's
			// Value string.
			for (int i = 0; i < fileAttachments.Count; i++)
			{
				index = 0;
				if (this.FileAttachments[fileAttachments[i].Name.Value] != null)
				{
					fileAttachments[i].Name.Value = fileAttachments[i].Name.Value + "_" + index.ToString();
					while (this.FileAttachments[fileAttachments[i].Name.Value] != null)
					{
						index++;
						fileAttachments[i].Name.Value = fileAttachments[i].Name.Value + "_" + index.ToString();
					}
				}
				this.FileAttachments.Add(fileAttachments[i]);
			}


			// Optional content order is merged only when this document already has optional
			// content properties. An inserted file's /Order is otherwise ignored.
			if (this.optionalContentProperties != null)
			{
				// merge OCG
				if (appendedFile.PdfXrefTable.OCProperties != null)
				{
					PdfCosDictionary d = appendedFile.PdfXrefTable.OCProperties[PdfNames.D] as PdfCosDictionary;
					if (d != null)
					{
						PdfCosArray order = d[PdfNames.Order] as PdfCosArray;
						if (order != null)
						{
							// The dummy root collects the rebuilt top-level nodes; they are then
							// moved into this document's display tree, after its existing nodes
							// and in their original order.
							PdfOptionalContentDisplayTreeNode dummyNode = new PdfOptionalContentDisplayTreeNode("dummy");
							// References in the inserted /Order are matched against the groups of
							// this document's optional content properties, by each group's
							// original object number, not against the inserted file's own group
							// list.
							ReconstructOCGHierarchy(dummyNode, order);
							for (int i = 0; i < dummyNode.Nodes.Count; i++)
							{
								this.optionalContentProperties.DisplayTree.Nodes.Add(dummyNode.Nodes[i]);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// documentFeatures stays null for the default load; when set, InitDocument takes
		/// objectIdentifier from the xref entry count and Save uses SaveNoDefaultFeatures.
		/// </summary>
		PdfDocumentFeatures documentFeatures = null;
		/// <summary>
		/// Holds the context returned by the BeginSave write. EndSave reads it to finish the same
		/// output stream, so EndSave depends on an earlier BeginSave.
		/// </summary>
		PdfDocumentSteamExtension encryptInitialStream = null;
		/// <summary>
		/// Passed to the writers: 1 by default, or the parsed file's xref entry count when a
		/// feature set was supplied.
		/// </summary>
		long objectIdentifier = 0;
		/// <summary>
		/// Snapshot of the parsed object for each xref entry, indexed by object number, taken at
		/// the end of InitDocument and read by the two GetCosObject methods.
		/// </summary>
		PdfCosObject[] cosObjects = null;

		/// <summary>
		/// Rebuilds display tree nodes from an optional content /Order array. An object reference
		/// becomes a node for each group whose original object number matches; a string becomes a
		/// label node; a nested array becomes the children of the most recently added node.
		/// Example: [ref 12, [ref 13], (Layers), [ref 14]] gives group 12 with child 13, then label
		/// Layers with child 14. References with no matching group add nothing.
		/// </summary>
		private void ReconstructOCGHierarchy(PdfOptionalContentDisplayTreeNode parentNode, PdfCosArray order)
		{
			PdfOptionalContentDisplayTreeNode currentContainer = parentNode;
			for (int i = 0; i < order.Length; i++)
			{
				PdfCosObjectReference reference = order[i] as PdfCosObjectReference;
				if (reference != null)
				{
					for (int j = 0; j < this.optionalContentProperties.OptionalContentGroups.Count; j++)
					{
						// Matching runs over every group, so two groups with the same original
						// object number each produce a node, and the last one becomes the
						// container for a following nested array.
						if ((this.optionalContentProperties.OptionalContentGroups[j].Container as PdfCosDictionaryContainer).OriginalObjectNumber == reference.ObjectNumber)
						{
							currentContainer = new PdfOptionalContentDisplayTreeNode(this.optionalContentProperties.OptionalContentGroups[j]);
							parentNode.Nodes.Add(currentContainer);
						}
					}
				}
				else
				{
					PdfCosString text = order[i] as PdfCosString;
					if (text != null)
					{
						currentContainer = new PdfOptionalContentDisplayTreeNode(text.Value);
						parentNode.Nodes.Add(currentContainer);
					}
					else
					{
						PdfCosArray childArray = order[i] as PdfCosArray;
						if (childArray != null)
						{
							// A nested array attaches to the last node added at this level. If no
							// node has been added yet, it attaches to parentNode itself.
							ReconstructOCGHierarchy(currentContainer, childArray);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewires link annotations on the pageCount inserted pages starting at pageIndex. A named
		/// destination is replaced by the matching entry from the inserted file's collection, whose
		/// page numbers were already shifted. A page-number destination is turned into a direct
		/// destination bound to the page object at pageIndex plus its page number.
		/// </summary>
		private void EnableLinkAnnotations(int pageIndex, int pageCount, PdfNamedDestinationCollection namedDestinations)
		{
			for (int i = 0; i < pageCount; i++)
			{
				PdfAnnotationCollection annotations = this.Pages[i + pageIndex].Annotations;
				for (int j = 0; j < annotations.Count; j++)
				{
					PdfLinkAnnotation linkAnnotation = annotations[j] as PdfLinkAnnotation;
					if (linkAnnotation != null)
					{
						// A link carries either a /Dest destination or an action; the GoTo action
						// branch is only reached when Destination is null.
						if (linkAnnotation.Destination != null)
						{
							if (linkAnnotation.Destination.Type == PdfDestinationType.NamedDestination)
							{
								// A name absent from the inserted file's collection leaves the
								// link's named destination as it was.
								PdfNamedDestination namedDestination = namedDestinations[((PdfNamedDestination)linkAnnotation.Destination).Name];
								if (namedDestination != null)
								{
									linkAnnotation.Destination = namedDestination.Destination;
								}
							}
							else if (linkAnnotation.Destination.Type == PdfDestinationType.PageNumberDestination)
							{
								PdfPageNumberDestination pageNumberDestination = linkAnnotation.Destination as PdfPageNumberDestination;


								// The destination's array items are copied into a new array so
								// that the direct destination does not share the page-number
								// destination's array.
								PdfCosArray array = new PdfCosArray();
								for (int k = 0; k < pageNumberDestination.WrappedObject.Length; k++)
								{
									array.Add(pageNumberDestination.WrappedObject[k]);
								}

								PdfPageDirectDestination pageDirectDestination = null;
								// Out-of-range targets leave the link with a null destination.
								// Example: pageIndex 5, page number 6 and 10 pages in total gives
								// 11, which is not below 10, so no page is bound.
								if (pageIndex + pageNumberDestination.PageNumber < this.Pages.Count)
								{
									pageDirectDestination = new PdfPageDirectDestination(array);
									pageDirectDestination.Page = this.Pages[pageIndex + pageNumberDestination.PageNumber];
								}

								linkAnnotation.Destination = pageDirectDestination;
							}
						}
						else
						{
							PdfGoToAction goToAction = linkAnnotation.Action as PdfGoToAction;
							if (goToAction != null)
							{
								if (goToAction.Destination != null)
								{
									if (goToAction.Destination.Type == PdfDestinationType.NamedDestination)
									{
										PdfNamedDestination namedDestination = namedDestinations[((PdfNamedDestination)goToAction.Destination).Name];
										if (namedDestination != null)
										{
											goToAction.Destination = namedDestination.Destination;
										}
									}
									else if (goToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
									{
										PdfPageNumberDestination pageNumberDestination = goToAction.Destination as PdfPageNumberDestination;


										// Same conversion as for a direct /Dest above, applied to
										// the destination of a GoTo action.
										PdfCosArray array = new PdfCosArray();
										for (int k = 0; k < pageNumberDestination.WrappedObject.Length; k++)
										{
											array.Add(pageNumberDestination.WrappedObject[k]);
										}


										PdfPageDirectDestination pageDirectDestination = null;
										if (pageIndex + pageNumberDestination.PageNumber < this.Pages.Count)
										{
											pageDirectDestination = new PdfPageDirectDestination(array);
											pageDirectDestination.Page = this.Pages[pageIndex + pageNumberDestination.PageNumber];
										}
										goToAction.Destination = pageDirectDestination;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the same destination rewiring as EnableLinkAnnotations to outline items and
		/// their GoTo actions, then recurses into each item's children with the same pageIndex, so
		/// nested items at any depth are shifted too.
		/// </summary>
		private void MapOutlinesToCurrentDocumentPages(int pageIndex, PdfOutlineItemCollection outlines, PdfNamedDestinationCollection namedDestinations)
		{
			for (int i = 0; i < outlines.Count; i++)
			{
				if (outlines[i].Destination != null)
				{
					if (outlines[i].Destination.Type == PdfDestinationType.NamedDestination)
					{
						PdfNamedDestination namedDestination = namedDestinations[((PdfNamedDestination)outlines[i].Destination).Name];
						if (namedDestination != null)
						{
							outlines[i].Destination = namedDestination.Destination;
						}
					}
					else if (outlines[i].Destination.Type == PdfDestinationType.PageNumberDestination)
					{
						PdfPageNumberDestination pageNumberDestination = outlines[i].Destination as PdfPageNumberDestination;


						PdfCosArray array = new PdfCosArray();
						for (int j = 0; j < pageNumberDestination.WrappedObject.Length; j++)
						{
							array.Add(pageNumberDestination.WrappedObject[j]);
						}

						// Unlike the link path, there is no range comparison before the page
						// lookup, so the shifted page number must name a page that exists in
						// this.Pages.
						PdfPageDirectDestination pageDirectDestination = new PdfPageDirectDestination(array);
						pageDirectDestination.Page = this.Pages[pageIndex + pageNumberDestination.PageNumber];

						outlines[i].Destination = pageDirectDestination;
					}
				}
				else
				{
					PdfGoToAction goToAction = outlines[i].Action as PdfGoToAction;
					if (goToAction != null)
					{
						if (goToAction.Destination != null)
						{
							if (goToAction.Destination.Type == PdfDestinationType.NamedDestination)
							{
								PdfNamedDestination namedDestination = namedDestinations[((PdfNamedDestination)goToAction.Destination).Name];
								if (namedDestination != null)
								{
									goToAction.Destination = namedDestination.Destination;
								}
							}
							else if (goToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
							{
								PdfPageNumberDestination pageNumberDestination = goToAction.Destination as PdfPageNumberDestination;


								PdfCosArray array = new PdfCosArray();
								for (int j = 0; j < pageNumberDestination.WrappedObject.Length; j++)
								{
									array.Add(pageNumberDestination.WrappedObject[j]);
								}

								PdfPageDirectDestination pageDirectDestination = new PdfPageDirectDestination(array);
								pageDirectDestination.Page = this.Pages[pageIndex + pageNumberDestination.PageNumber];
								goToAction.Destination = pageDirectDestination;
							}
						}
					}
				}

				// Recursion depth follows the outline's nesting depth.
				if (outlines[i].Items.Count > 0)
				{
					MapOutlinesToCurrentDocumentPages(pageIndex, outlines[i].Items, namedDestinations);
				}
			}
		}

		/// <summary>
		/// Gives internal code access to the context stored by BeginSave.
		/// </summary>
		internal PdfDocumentSteamExtension BeginSaveContext
		{
			get { return this.encryptInitialStream; }
		}

		/// <summary>
		/// Gets or sets pdf version for this document.
		/// </summary>
		///
		public PdfVersion PdfVersion
		{
			// Reads the catalog's /Version name. A missing entry reads as the empty string, and
			// any name outside /1.0 to /1.7 yields Unknown.
			get
			{
				PdfVersion version = PdfVersion.Unknown;

				string versionName = this.File.DocumentCatalog.TryGetPropertyNameValue("/Version", "");
				switch (versionName)
				{
				case "/1.0":
					version = PdfVersion.Version10;
					break;
				case "/1.1":
					version = PdfVersion.Version11;
					break;
				case "/1.2":
					version = PdfVersion.Version12;
					break;
				case "/1.3":
					version = PdfVersion.Version13;
					break;
				case "/1.4":
					version = PdfVersion.Version14;
					break;
				case "/1.5":
					version = PdfVersion.Version15;
					break;
				case "/1.6":
					version = PdfVersion.Version16;
					break;
				case "/1.7":
					version = PdfVersion.Version17;
					break;
				}
				return version;
			}
			// Unknown is rejected because it has no name to write. Any other enum value not listed
			// below keeps the /1.4 default name.
			set
			{
				if (value == PdfVersion.Unknown)
				{
					throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
				}
				string versionName = "/1.4";
				switch (value)
				{
				case PdfVersion.Version10:
					versionName = "/1.0";
					break;
				case PdfVersion.Version11:
					versionName = "/1.1";
					break;
				case PdfVersion.Version12:
					versionName = "/1.2";
					break;
				case PdfVersion.Version13:
					versionName = "/1.3";
					break;
				case PdfVersion.Version14:
					versionName = "/1.4";
					break;
				case PdfVersion.Version15:
					versionName = "/1.5";
					break;
				case PdfVersion.Version16:
					versionName = "/1.6";
					break;
				case PdfVersion.Version17:
					versionName = "/1.7";
					break;
				}
				// Only the catalog /Version entry is written; the getter reads back the same
				// entry.
				this.File.DocumentCatalog[PdfNames.Version] = new PdfCosName(versionName);
			}
		}


		PdfVersionExtension versionExtension = null;
		/// <summary>
		/// Gets or sets extension for this document.
		/// </summary>
		///
		public PdfVersionExtension VersionExtension
		{
			get
			{
				return this.versionExtension;
			}
			// An equal value is ignored. A new extension is written into the catalog /Extensions
			// dictionary, which is created on demand, under the extension's developer ID. If an
			// entry already exists there, only its /ExtensionLevel and /BaseVersion are
			// overwritten, so other keys in it remain.
			set
			{
				if (this.versionExtension != value)
				{
					this.versionExtension = value;
					if (this.versionExtension != null)
					{
						PdfCosDictionary pdfExtensions = this.File.DocumentCatalog[PdfNames.Extensions] as PdfCosDictionary;
						if (pdfExtensions == null)
						{
							pdfExtensions = new PdfCosDictionary();
							this.File.DocumentCatalog[PdfNames.Extensions] = pdfExtensions;
						}
						PdfCosDictionary extension = pdfExtensions[this.versionExtension.ExtensionDeveloperID] as PdfCosDictionary;
						if (extension == null)
						{
							pdfExtensions[this.versionExtension.ExtensionDeveloperID] = this.versionExtension.ExtensionDictionary;
						}
						else
						{
							extension[PdfNames.ExtensionLevel] = this.versionExtension.ExtensionDictionary[PdfNames.ExtensionLevel];
							extension[PdfNames.BaseVersion] = this.versionExtension.ExtensionDictionary[PdfNames.BaseVersion];
						}
					}
					else
					{
						// Setting null clears only /ExtensionLevel and /BaseVersion of the /ADBE
						// entry; the /Extensions and /ADBE dictionaries themselves stay in the
						// catalog.
						PdfCosDictionary pdfExtensions = this.File.DocumentCatalog[PdfNames.Extensions] as PdfCosDictionary;
						if (pdfExtensions != null)
						{
							PdfCosDictionary extension = pdfExtensions[PdfNames.ADBE] as PdfCosDictionary;
							if (extension != null)
							{
								extension[PdfNames.ExtensionLevel] = null;
								extension[PdfNames.BaseVersion] = null;
							}
						}
					}
				}
			}
		}



		// Document catalog entries
		PdfPageCollection pages = null;
		PdfOutlineItemCollection outlines = null;
		PdfForm forms = null;
		PdfNamedDestinationCollection namedDestinations = null;
		PdfJavaScriptBlockCollection javaScriptBlocks = null;
		PdfDocumentFileAttachmentCollection fileAttachments = null;
		PdfOutputIntentCollection outputIntents = null;
		PdfPageLabelingRangeCollection pageLabelingRanges = null;
		/// <summary>
		/// Stays null when the catalog has no /OCProperties; InsertFile then skips merging optional
		/// content order.
		/// </summary>
		PdfOptionalContentProperties optionalContentProperties = null;
		PdfXmpMetadata metadata = null;
		PdfAction openAction = null;
		PdfJavaScriptAction beforeCloseAction = null;
		PdfJavaScriptAction beforeSaveAction = null;
		PdfJavaScriptAction afterSaveAction = null;
		PdfJavaScriptAction beforePrintAction = null;
		PdfJavaScriptAction afterPrintAction = null;

		/// <summary>
		/// Gets a <see cref="PdfPageCollection" />, containing pages, for this document.
		/// </summary>
		///
		public PdfPageCollection Pages
		{
			get
			{
				return this.pages;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfOutlineItemCollection" />, containing document outlines, for this document.
		/// </summary>
		///
		public PdfOutlineItemCollection Outline
		{
			get
			{
				return this.outlines;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfForm" />, containing form fields, for this document.
		/// </summary>
		///
		public PdfForm Form
		{
			get
			{
				return this.forms;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfNamedDestinationCollection" />, containing document named destinations, for this document.
		/// </summary>
		///
		public PdfNamedDestinationCollection NamedDestinations
		{
			get
			{
				return this.namedDestinations;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfJavaScriptBlockCollection" />, containing document javascript fragments, for this document.
		/// </summary>
		///
		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get
			{
				return this.javaScriptBlocks;
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfDocumentFileAttachmentCollection" />, containing document embedded files, for this document.
		/// </summary>
		///
		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get
			{
				return this.fileAttachments;
			}
		}


		/// <summary>
		/// Gets or sets a <see cref="PdfOutputIntentCollection" />, containing document output intents, for this document.
		/// </summary>
		///
		public PdfOutputIntentCollection OutputIntents
		{
			get
			{
				return this.outputIntents;
			}
			// Setting a collection places its container in the catalog /OutputIntents entry; null
			// clears that entry.
			set
			{
				this.outputIntents = value;
				if (this.outputIntents != null)
				{
					this.pdfFile.DocumentCatalog[PdfNames.OutputIntents] = this.outputIntents.Container;
				}
				else
				{
					this.pdfFile.DocumentCatalog[PdfNames.OutputIntents] = null;
				}
			}
		}

		/// <summary>
		/// Gets a <see cref="PdfPageLabelingRangeCollection" />, containing page labeling ranges, for this document.
		/// </summary>
		///
		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get
			{
				return this.pageLabelingRanges;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfOptionalContentProperties" />, containing Optional Content Properies, for this document.
		/// </summary>
		///
		public PdfOptionalContentProperties OptionalContentProperties
		{
			get
			{
				return this.optionalContentProperties;
			}
			// Like OutputIntents, the property and the catalog /OCProperties entry are kept in
			// step. WriteOptionalContentProperties later rebuilds the configuration inside this
			// container at save time.
			set
			{
				this.optionalContentProperties = value;
				if (this.optionalContentProperties != null)
				{
					this.pdfFile.DocumentCatalog[PdfNames.OCProperties] = this.optionalContentProperties.Container;
				}
				else
				{
					this.pdfFile.DocumentCatalog[PdfNames.OCProperties] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfXmpMetadata" />, xml metadata stream, for this document.
		/// </summary>
		///
		public PdfXmpMetadata XmpMetadata
		{
			get
			{
				return this.metadata;
			}
			// The metadata stream object itself is stored under /Metadata; UpdateXmpMetadata
			// refreshes its content from DocumentInformation when saving.
			set
			{
				this.metadata = value;
				if (this.metadata != null)
				{
					this.pdfFile.DocumentCatalog[PdfNames.Metadata] = this.metadata.WrappedObject;
				}
				else
				{
					this.pdfFile.DocumentCatalog[PdfNames.Metadata] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets a <see cref="PdfAction" />, an action that shoul be performed when document is opened.
		/// </summary>
		///
		public PdfAction OpenAction
		{
			get
			{
				return this.openAction;
			}
			// The action's COS dictionary goes directly into /OpenAction; null clears the entry.
			set
			{
				this.openAction = value;
				if (this.openAction != null)
				{
					this.File.DocumentCatalog[PdfNames.OpenAction] = this.openAction.CosAction;
				}
				else
				{
					this.File.DocumentCatalog[PdfNames.OpenAction] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfJavaScriptAction" />, an action that shoul be performed
		/// before the document is closed.
		/// </summary>
		///
		public PdfJavaScriptAction BeforeCloseAction
		{
			get
			{
				return this.beforeCloseAction;
			}
			// Each of these five setters stores the action and writes it under its own key in the
			// catalog /AA dictionary through MergeAdditionalActions.
			set
			{
				this.beforeCloseAction = value;
				this.MergeAdditionalActions(PdfNames.WC, this.beforeCloseAction);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfJavaScriptAction" />, an action that shoul be performed
		/// before the document is saved.
		/// </summary>
		///
		public PdfJavaScriptAction BeforeSaveAction
		{
			get
			{
				return this.beforeSaveAction;
			}
			set
			{
				this.beforeSaveAction = value;
				this.MergeAdditionalActions(PdfNames.WS, this.beforeSaveAction);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfJavaScriptAction" />, an action that shoul be performed
		/// after the document is saved.
		/// </summary>
		///
		public PdfJavaScriptAction AfterSaveAction
		{
			get
			{
				return this.afterSaveAction;
			}
			set
			{
				this.afterSaveAction = value;
				this.MergeAdditionalActions(PdfNames.DS, this.afterSaveAction);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfJavaScriptAction" />, an action that shoul be performed
		/// before the document is printed.
		/// </summary>
		///
		public PdfJavaScriptAction BeforePrintAction
		{
			get
			{
				return this.beforePrintAction;
			}
			set
			{
				this.beforePrintAction = value;
				this.MergeAdditionalActions(PdfNames.WP, this.beforePrintAction);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfJavaScriptAction" />, an action that shoul be performed
		/// after the document is printed.
		/// </summary>
		///
		public PdfJavaScriptAction AfterPrintAction
		{
			get
			{
				return this.afterPrintAction;
			}
			set
			{
				this.afterPrintAction = value;
				this.MergeAdditionalActions(PdfNames.DP, this.afterPrintAction);
			}
		}


		PdfDocumentInformation documentInformation = null;
		PdfViewerPreferences viewerPreferences = null;

		/// <summary>
		/// Gets or sets a <see cref="PdfDocumentInformation" />, containing document info dictionary, for this document.
		/// </summary>
		///
		public PdfDocumentInformation DocumentInformation
		{
			get
			{
				return this.documentInformation;
			}
			set
			{
				// Clearing the info dictionary also clears the catalog /Metadata entry, while the
				// metadata field keeps its value, so XmpMetadata still returns the object after
				// this.
				if (this.documentInformation != value)
				{
					this.documentInformation = value;
					if (this.documentInformation != null)
					{
						this.File.DocumentInformation = this.documentInformation.Container;
					}
					else
					{
						this.File.DocumentInformation = null;

						this.File.DocumentCatalog[PdfNames.Metadata] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="PdfViewerPreferences" />, containing viewer preferences, for this document.
		/// </summary>
		///
		public PdfViewerPreferences ViewerPreferences
		{
			get
			{
				return this.viewerPreferences;
			}
			// Equal values are ignored. Otherwise the preferences dictionary is placed in, or
			// removed from, the catalog /ViewerPreferences entry.
			set
			{
				if (this.viewerPreferences != value)
				{
					this.viewerPreferences = value;
					if (this.viewerPreferences != null)
					{
						this.File.DocumentCatalog[PdfNames.ViewerPreferences] = this.viewerPreferences.CosDictionary;
					}
					else
					{
						this.File.DocumentCatalog[PdfNames.ViewerPreferences] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a  <see cref="PdfDisplayMode" />, defining the page mode, for this document.
		/// </summary>
		///
		public PdfDisplayMode DisplayMode
		{
			// A missing /PageMode reads as /UseNone, and any name not listed below also maps to
			// UseNone.
			get
			{
				PdfDisplayMode pageMode = PdfDisplayMode.UseNone;

				string mode = this.File.DocumentCatalog.TryGetPropertyNameValue("/PageMode", "/UseNone");

				if (mode == "/UseNone")
				{
					pageMode = PdfDisplayMode.UseNone;
				}
				else if (mode == "/UseOutlines")
				{
					pageMode = PdfDisplayMode.UseOutlines;
				}
				else if (mode == "/UseThumbs")
				{
					pageMode = PdfDisplayMode.UseThumbs;
				}
				else if (mode == "/FullScreen")
				{
					pageMode = PdfDisplayMode.FullScreen;
				}
				else if (mode == "/UseOC")
				{
					pageMode = PdfDisplayMode.UseOC;
				}
				else if (mode == "/UseAttachments")
				{
					pageMode = PdfDisplayMode.UseAttachments;
				}
				return pageMode;
			}
			// The enum name with a leading slash is written as the PDF name, so the enum member
			// names must match the PDF names. Because an absent entry reads as UseNone, setting
			// UseNone on a file without /PageMode writes nothing.
			set
			{
				if (this.DisplayMode != value)
				{
					this.File.DocumentCatalog[PdfNames.PageMode] = new PdfCosName("/" + value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets a  <see cref="PdfPageLayout" />, defines the page layout to be used when document is opened, for this document.
		/// </summary>
		///
		public PdfPageLayout PageLayout
		{
			// Same pattern as DisplayMode: a missing /PageLayout reads as /SinglePage, and unknown
			// names map to SinglePage.
			get
			{
				PdfPageLayout pageLout = PdfPageLayout.SinglePage;

				string layout = this.File.DocumentCatalog.TryGetPropertyNameValue("/PageLayout", "/SinglePage");

				if (layout == "/SinglePage")
				{
					pageLout = PdfPageLayout.SinglePage;
				}
				else if (layout == "/OneColumn")
				{
					pageLout = PdfPageLayout.OneColumn;
				}
				else if (layout == "/TwoColumnLeft")
				{
					pageLout = PdfPageLayout.TwoColumnLeft;
				}
				else if (layout == "/TwoColumnRight")
				{
					pageLout = PdfPageLayout.TwoColumnRight;
				}
				else if (layout == "/TwoPageLeft")
				{
					pageLout = PdfPageLayout.TwoPageLeft;
				}
				else if (layout == "/TwoPageRight")
				{
					pageLout = PdfPageLayout.TwoPageRight;
				}
				return pageLout;
			}
			// Writes the enum name as the /PageLayout name, and only when it differs from the
			// current reading.
			set
			{
				if (this.PageLayout != value)
				{
					this.File.DocumentCatalog[PdfNames.PageLayout] = new PdfCosName("/" + value.ToString());
				}
			}
		}



		/// <summary>
		/// Writes or clears one entry of the catalog /AA dictionary. A non-null action creates /AA
		/// if needed and stores the action's COS dictionary under the given key. Null clears that
		/// key, and if /AA then reports no entries, /AA itself is cleared from the catalog.
		/// </summary>
		private void MergeAdditionalActions(PdfCosName action, PdfAction value)
		{
			if (value != null)
			{
				PdfCosDictionary additionalActions = this.File.DocumentCatalog[PdfNames.AA] as PdfCosDictionary;
				if (additionalActions == null)
				{
					additionalActions = new PdfCosDictionary();
					this.File.DocumentCatalog[PdfNames.AA] = additionalActions;
				}
				additionalActions[action] = value.CosAction;
			}
			else
			{
				PdfCosDictionary additionalActions = this.File.DocumentCatalog[PdfNames.AA] as PdfCosDictionary;
				if (additionalActions != null)
				{
					additionalActions[action] = null;
					if (additionalActions.Count == 0)
					{
						this.File.DocumentCatalog[PdfNames.AA] = null;
					}
				}
			}
		}

		/// <summary>
		/// Lets each page run its own save preparation; does nothing when pages were not loaded.
		/// </summary>
		internal void PreparePages()
		{
			if (this.pages != null)
			{
				for (int i = 0; i < this.Pages.Count; i++)
				{
					this.Pages[i].PrepareForSave();
				}
			}
		}

		/// <summary>
		/// Before writing, every top-level field drops its /Parent entry, and all field-level /DR
		/// resource dictionaries are merged into the form's /DR. Example: a form /DR with font F1
		/// and a field /DR with font F2 give a form /DR holding both. If neither the form nor any
		/// field has /DR, null is assigned to the form's /DR.
		/// </summary>
		private void PrepareFormFields()
		{
			if (this.Form != null)
			{
				PdfCosDictionary newResourceDictionary = this.Form.WrappedObject[PdfNames.DR] as PdfCosDictionary;
				if (this.Form != null)
				{
					PdfCosArray fieldsArray = this.Form.WrappedObject[PdfNames.Fields] as PdfCosArray;
					if (fieldsArray != null)
					{
						for (int i = 0; i < fieldsArray.Length; i++)
						{
							PdfCosDictionary d = fieldsArray[i] as PdfCosDictionary;
							if (d != null)
							{
								// Assigning the entry can change the dictionary's DisableIndirect
								// flag, so the flag is saved before and restored after.
								bool disableIndirect = d.DisableIndirect;
								d[PdfNames.Parent] = null;
								d.DisableIndirect = disableIndirect;

								PdfCosDictionary localNewResourceDictionary = d[PdfNames.DR] as PdfCosDictionary;
								if (localNewResourceDictionary != null)
								{
									newResourceDictionary = PdfCommon.MergeDictionaries(newResourceDictionary, localNewResourceDictionary);
								}
							}
						}
					}

					this.Form.WrappedObject[PdfNames.DR] = newResourceDictionary;
				}
			}
		}

		/// <summary>
		/// Writes the JavaScript collection into the catalog /Names tree under /JavaScript,
		/// creating both dictionaries when missing. An empty or unloaded collection writes nothing
		/// and leaves any existing tree as it is.
		/// </summary>
		private void WriteJavaScriptBlocks()
		{
			if (this.javaScriptBlocks != null)
			{
				if (this.javaScriptBlocks.Count > 0)
				{
					PdfCosDictionary names = this.pdfFile.DocumentCatalog[PdfNames.Names] as PdfCosDictionary;
					if (names == null)
					{
						names = new PdfCosDictionary();
						this.pdfFile.DocumentCatalog[PdfNames.Names] = names;
					}

					PdfCosDictionary javaScript = names[PdfNames.JavaScript] as PdfCosDictionary;
					if (javaScript == null)
					{
						javaScript = new PdfCosDictionaryContainer();
						names[PdfNames.JavaScript] = javaScript;
					}
					// The collection prepares its own array before that array is stored as the
					// tree's /Names entry.
					this.javaScriptBlocks.PrepareForSave();
					javaScript[PdfNames.Names] = this.javaScriptBlocks.WrappedObject;
				}
			}
		}

		/// <summary>
		/// Same pattern as WriteJavaScriptBlocks for the /Dests tree.
		/// </summary>
		private void WriteNamedDestinations()
		{
			if (this.namedDestinations != null)
			{
				if (this.namedDestinations.Count > 0)
				{
					PdfCosDictionary names = this.pdfFile.DocumentCatalog[PdfNames.Names] as PdfCosDictionary;
					if (names == null)
					{
						names = new PdfCosDictionary();
						this.pdfFile.DocumentCatalog[PdfNames.Names] = names;
					}

					PdfCosDictionary dests = names[PdfNames.Dests] as PdfCosDictionary;
					if (dests == null)
					{
						dests = new PdfCosDictionaryContainer();
						names[PdfNames.Dests] = dests;
					}
					this.namedDestinations.PrepareForSave();
					dests[PdfNames.Names] = this.namedDestinations.WrappedObject;
					// The tree is written as a single flat /Names array, so any /Kids entry is
					// cleared alongside it.
					dests[PdfNames.Kids] = null;
				}
			}
		}

		/// <summary>
		/// Same pattern for the /EmbeddedFiles tree. It is also an override that base-class code
		/// can call.
		/// </summary>
		protected override void UpdateFileAttachments()
		{
			if (this.fileAttachments != null)
			{
				if (this.fileAttachments.Count > 0)
				{
					PdfCosDictionary names = this.File.DocumentCatalog[PdfNames.Names] as PdfCosDictionary;
					if (names == null)
					{
						names = new PdfCosDictionary();
						this.File.DocumentCatalog[PdfNames.Names] = names;
					}

					PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
					if (embeddedFiles == null)
					{
						embeddedFiles = new PdfCosDictionaryContainer();
						names[PdfNames.EmbeddedFiles] = embeddedFiles;
					}

					this.fileAttachments.PrepareForSave();
					embeddedFiles[PdfNames.Names] = this.fileAttachments.WrappedObject;
				}
			}
		}

		/// <summary>
		/// Removes the placeholder outline root that LoadOutlines created, if the document still has no
		/// outline items. The marker key is removed in every case, so it never appears in the saved
		/// file.
		/// </summary>
		private void RemovePlaceholderOutlines()
		{
			PdfCosDictionary outlines = pdfFile.DocumentCatalog[PdfNames.Outlines] as PdfCosDictionary;
			if (outlines != null)
			{
				if (outlines["/Source:MIVOZA.Pdf"] != null)
				{
					// The catalog's DisableIndirect flag is saved and restored around the changes,
					// as in the other catalog writes.
					bool disableIndirect = pdfFile.DocumentCatalog.DisableIndirect;

					if (this.Outline.Count == 0)
					{
						pdfFile.DocumentCatalog[PdfNames.Outlines] = null;
					}

					outlines["/Source:MIVOZA.Pdf"] = null;
					pdfFile.DocumentCatalog.DisableIndirect = disableIndirect;
				}
			}
		}

		/// <summary>
		/// Clears /PageLabels when the collection has no ranges. The collection is never null here
		/// because InitDocument always runs LoadPageLabels.
		/// </summary>
		private void RemoveEmptyPageLabels()
		{
			if (this.pageLabelingRanges.Count == 0)
			{
				bool disableIndirect = pdfFile.DocumentCatalog.DisableIndirect;
				this.File.DocumentCatalog[PdfNames.PageLabels] = null;
				pdfFile.DocumentCatalog.DisableIndirect = disableIndirect;
			}
		}

		/// <summary>
		/// XMP content is refreshed from the info dictionary only when both exist; otherwise the
		/// metadata stream is left as it is.
		/// </summary>
		private void UpdateXmpMetadata()
		{
			if (this.metadata != null && this.documentInformation != null)
			{
				metadata.InitFromDocumentInformation(this.documentInformation);
			}
		}

		/// <summary>
		/// Rebuilds the default configuration (/D) of /OCProperties from the current groups. The
		/// ON, OFF and locked lists are refilled; the /Order array is regenerated from the display
		/// tree; and a /AS usage array is built for groups whose view, print or export state
		/// differs from the one that follows visibility. Without any groups, /OCProperties is
		/// cleared from the catalog.
		/// </summary>
		private void WriteOptionalContentProperties()
		{
			bool disableIndirect = pdfFile.DocumentCatalog.DisableIndirect;

			if (this.optionalContentProperties != null && this.optionalContentProperties.OptionalContentGroups.Count > 0)
			{
				PdfCosArray viewArray = new PdfCosArray();
				PdfCosArray printArray = new PdfCosArray();
				PdfCosArray exportArray = new PdfCosArray();

				// The lists are refilled from the current states, so a loaded or earlier saved
				// configuration keeps no group whose state has since changed.
				this.optionalContentProperties.OnOptionalContentGroups.Clear();
				this.optionalContentProperties.OffOptionalContentGroups.Clear();
				this.optionalContentProperties.LockedOptionalContentGroups.Clear();

				for (int i = 0; i < this.optionalContentProperties.OptionalContentGroups.Count; i++)
				{
					// Every group lands in exactly one of the ON and OFF lists: only an Off
					// default goes to OFF, all other states go to ON.
					if (this.optionalContentProperties.OptionalContentGroups[i].DefaultState == PdfOptionalContentGroupDefaultState.Off)
					{
						this.optionalContentProperties.OffOptionalContentGroups.Add(this.optionalContentProperties.OptionalContentGroups[i]);
					}
					else
					{
						this.optionalContentProperties.OnOptionalContentGroups.Add(this.optionalContentProperties.OptionalContentGroups[i]);
					}

					if (this.optionalContentProperties.OptionalContentGroups[i].Locked == true)
					{
						this.optionalContentProperties.LockedOptionalContentGroups.Add(this.optionalContentProperties.OptionalContentGroups[i]);
					}

					// Example: with three groups where only the second has a PrintState other than
					// PrintWhenVisible, printArray holds that one group, and /AS receives a single
					// Print entry listing it.
					if (this.optionalContentProperties.OptionalContentGroups[i].VisibilityState != PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
					{
						viewArray.Add(this.optionalContentProperties.OptionalContentGroups[i].Container);
					}

					if (this.optionalContentProperties.OptionalContentGroups[i].PrintState != PdfOptionalContentGroupPrintState.PrintWhenVisible)
					{
						printArray.Add(this.optionalContentProperties.OptionalContentGroups[i].Container);
					}

					if (this.optionalContentProperties.OptionalContentGroups[i].ExportState != PdfOptionalContentGroupExportState.ExportWhenVisible)
					{
						exportArray.Add(this.optionalContentProperties.OptionalContentGroups[i].Container);
					}
				}

				// /D is expected to be present in the container; the order and usage arrays are
				// written into it.
				PdfCosDictionary d = this.optionalContentProperties.Container[PdfNames.D] as PdfCosDictionary;
				d[PdfNames.Order] = this.optionalContentProperties.DisplayTree.Nodes.ToCosArray();

				PdfCosArray applicationArray = null;

				// /AS is assigned only when at least one of the three arrays is non-empty; an
				// entry is then added for each non-empty category, in view, print, export order.
				if (viewArray.Length > 0 || printArray.Length > 0 || exportArray.Length > 0)
				{
					applicationArray = new PdfCosArray();
					d[PdfNames.AS] = applicationArray;
				}

				if (viewArray.Length > 0)
				{
					PdfCosArray categories1 = new PdfCosArray();
					categories1.Add(PdfNames.View);

					PdfCosDictionary application1 = new PdfCosDictionary();
					application1[PdfNames.Event] = PdfNames.View;
					application1[PdfNames.OCGs] = viewArray;
					application1[PdfNames.Category] = categories1;

					applicationArray.Add(application1);
				}

				if (printArray.Length > 0)
				{
					PdfCosArray categories1 = new PdfCosArray();
					categories1.Add(PdfNames.Print);

					PdfCosDictionary application1 = new PdfCosDictionary();
					application1[PdfNames.Event] = PdfNames.Print;
					application1[PdfNames.OCGs] = printArray;
					application1[PdfNames.Category] = categories1;

					applicationArray.Add(application1);
				}

				if (exportArray.Length > 0)
				{
					PdfCosArray categories1 = new PdfCosArray();
					categories1.Add(PdfNames.Export);

					PdfCosDictionary application1 = new PdfCosDictionary();
					application1[PdfNames.Event] = PdfNames.Export;
					application1[PdfNames.OCGs] = exportArray;
					application1[PdfNames.Category] = categories1;

					applicationArray.Add(application1);
				}
			}
			else
			{
				pdfFile.DocumentCatalog[PdfNames.OCProperties] = null;
				pdfFile.DocumentCatalog.DisableIndirect = disableIndirect;
			}
		}

		/// <summary>
		/// Prepares every catalog part in order, then writes the file. Form fields, placeholder
		/// outlines and page labels come first; then the JavaScript, destination and attachment
		/// name trees, optional content and XMP; then the pages. The security handler receives the
		/// document id and is initialized before the write starts.
		/// </summary>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			this.PrepareFormFields();
			this.RemovePlaceholderOutlines();
			this.RemoveEmptyPageLabels();
			WriteJavaScriptBlocks();
			WriteNamedDestinations();
			this.UpdateFileAttachments();
			WriteOptionalContentProperties();
			this.UpdateXmpMetadata();
			this.PreparePages();
			this.BuildMenuItem();

			if (securityHandler != null)
			{
				securityHandler.ObjectIdentifier = id;
				securityHandler.Initialize();
			}

			// With no feature set the full writer runs with the compression flag. With a feature
			// set, SaveNoDefaultFeatures runs with objectIdentifier and does not receive the
			// compression flag.
			if (this.documentFeatures == null)
			{
				pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
			}
			else
			{
				pdfFile.SaveNoDefaultFeatures(stream, id, securityHandler, objectIdentifier);
			}
			SaveTemplate(stream);
		}

		/// <include file='PdfFixedDocument.xml' path='PdfFixedDocument/BeginSave[@name="stream"]'/>
		public void BeginSave(Stream stream)
		{
			this.BeginSave(stream, null);
		}

		/// <include file='PdfFixedDocument.xml' path='PdfFixedDocument/BeginSave[@name="stream_securityHandler"]'/>
		public void BeginSave(Stream stream, PdfSecurityHandler securityHandler)
		{
			// As in Save, the security handler gets the document id and is initialized before
			// anything is written.
			if (securityHandler != null)
			{
				securityHandler.ObjectIdentifier = this.id;
				securityHandler.Initialize();
			}

			// The returned context is kept for EndSave, which writes the rest to the same output.
			this.encryptInitialStream = pdfFile.Write(stream, securityHandler, objectIdentifier);
		}

		/// <include file='PdfFixedDocument.xml' path='PdfFixedDocument/EndSave/*' />
		public void EndSave()
		{
			// Runs the same preparation sequence as Save, then finishes the write using the
			// context from BeginSave, which must have been called first on this document.
			PrepareFormFields();
			this.RemovePlaceholderOutlines();
			this.RemoveEmptyPageLabels();
			WriteJavaScriptBlocks();
			WriteNamedDestinations();
			this.UpdateFileAttachments();
			WriteOptionalContentProperties();
			this.UpdateXmpMetadata();
			this.PreparePages();
			this.BuildMenuItem();

			this.pdfFile.Write(this.encryptInitialStream, id);
			SaveTemplate(this.encryptInitialStream.OutputStream);
		}

		/// <include file='PdfFixedDocument.xml' path='PdfFixedDocument/GetCosObjectCount/*' />
		public int GetCosObjectCount()
		{
			// Returns the size of the object snapshot, or zero when the file had no xref table to
			// copy from.
			int count = 0;
			if (this.cosObjects != null)
			{
				count = this.cosObjects.Length;
			}
			return count;
		}

		/// <include file='PdfFixedDocument.xml' path='PdfFixedDocument/GetCosObjectByNumber/*' />
		public PdfCosObject GetCosObjectByNumber(uint objectNumber)
		{
			// Object numbers at or beyond the snapshot length return null, as do numbers whose
			// xref entry was null when the document was loaded.
			PdfCosObject cosObject = null;
			if (objectNumber < this.cosObjects.Length)
			{
				cosObject = this.cosObjects[objectNumber];
			}
			return cosObject;
		}


		/// <summary>
		/// Loads every document-level part from the parsed file. Pages are created first because
		/// outlines, form fields, link resolution and named destinations all look up this.Pages.
		/// Feature flags decide which parts load; page labels, actions, output intents, optional
		/// content, properties and the security store always load. The method finishes by setting
		/// the object identifier and taking a snapshot of the parsed objects.
		/// </summary>
		protected override void InitDocument(PdfFile file)
		{
			base.InitDocument(file);

			// init security handler
			this.securityHandler = file.SecurityHandler;

			// Without a stored feature set, a new PdfDocumentFeatures(true) decides what loads,
			// while documentFeatures itself stays null so the save path still uses pdfFile.Save.
			PdfDocumentFeatures features = this.documentFeatures;
			if (features == null)
			{
				features = new PdfDocumentFeatures(true);
			}

			// The catalog /Perms entry is cleared on every load.
			file.DocumentCatalog[PdfNames.Perms] = null;

			if (features.EnablePages)
			{
				// Graphics, annotations and form fields on pages are also gated by the feature
				// set, which is why form loading and link resolution below also require
				// EnablePages.
				this.pages = new PdfPageCollection(this, features.EnablePageGraphics, features.EnablePageAnnotations, features.EnableDocumentFormFields);
			}


			LoadVersionExtension();

			if (features.EnableDocumentOutline)
			{
				LoadOutlines();
			}

			if (features.EnablePages && features.EnableDocumentFormFields)
			{
				LoadForm(file.DocumentCatalog);
			}

			if (features.EnablePages && features.EnablePageAnnotations)
			{
				ResolveLinkDestinations();
			}

			if (features.EnableDocumentFileAttachments)
			{
				LoadFileAttachments();
			}

			if (features.EnableDocumentNamedDestinations)
			{
				LoadNamedDestinations();
			}

			if (features.EnableDocumentJavaScriptFragments)
			{
				LoadJavaScriptBlocks();
			}

			// Unlike the parts above, these loaders run for every feature set; LoadOptionalContent
			// checks for missing pages itself.
			LoadPageLabels();
			LoadActions();
			LoadOutputIntents();
			LoadOptionalContent();
			LoadDocumentProperties();

			// A /DSS dictionary in the catalog is wrapped as the document security store.
			PdfCosDictionary docSecurityStore = pdfFile.DocumentCatalog[PdfNames.DSS] as PdfCosDictionary;
			if (docSecurityStore != null)
			{
				this.documentSecurityStore = new PdfDocumentSecurityStore(docSecurityStore);
			}


			// objIdentifier
			this.pdfFile.DocumentCatalog.DisableIndirect = false;
			this.objectIdentifier = 1;


			// init cos objects list
			if (this.documentFeatures != null)
			{
				// With an explicit feature set, the identifier starts at the parsed file's xref
				// entry count rather than at 1; Save and BeginSave pass it to the writer.
				this.objectIdentifier = this.pdfFile.PdfXrefTable.XrefEntryCount;
			}


			if (this.pdfFile.PdfXrefTable != null)
			{
				// The snapshot has one slot per xref entry; entries without an xref record stay
				// null.
				this.cosObjects = new PdfCosObject[this.pdfFile.PdfXrefTable.XrefEntries.Length];
				for (int i = 0; i < this.cosObjects.Length; i++)
				{
					if (this.pdfFile.PdfXrefTable.XrefEntries[i] != null)
					{
						this.cosObjects[i] = this.pdfFile.PdfXrefTable.XrefEntries[i].ParsedObject;
					}
				}
			}
		}


		/// <summary>
		/// Only an /ADBE entry under /Extensions is read into VersionExtension; extensions under
		/// other keys are not loaded.
		/// </summary>
		private void LoadVersionExtension()
		{
			PdfCosDictionary extensions = this.File.DocumentCatalog[PdfNames.Extensions] as PdfCosDictionary;
			if (extensions != null)
			{
				PdfCosDictionary adbe = extensions[PdfNames.ADBE] as PdfCosDictionary;
				if (adbe != null)
				{
					this.versionExtension = new PdfVersionExtension(adbe);
				}
			}
		}

		/// <summary>
		/// Reloads each page's annotations and binds page destinations of link annotations to this
		/// document's page objects. The destination array's first item is the page dictionary,
		/// found in Pages by IndexOf. Unmatched page dictionaries leave the destination unbound.
		/// </summary>
		private void ResolveLinkDestinations()
		{
			for (int i = 0; i < this.pages.Count; i++)
			{
				this.pages[i].ReloadAnnotations();

				PdfAnnotationCollection annotations = this.pages[i].Annotations;
				for (int j = 0; j < annotations.Count; j++)
				{
					PdfLinkAnnotation linkAnnotation = annotations[j] as PdfLinkAnnotation;
					if (linkAnnotation != null)
					{
						PdfGoToAction goToAction = linkAnnotation.Action as PdfGoToAction;
						// GoTo actions with a non-named destination are handled here. Any other
						// link, including a GoTo to a named destination, falls to the else branch,
						// where only a direct /Dest is rebound.
						if (goToAction != null && goToAction.Destination != null && goToAction.Destination.Type != PdfDestinationType.NamedDestination)
						{
							// renew page object for page destination
							PdfCosDictionary c = goToAction.Destination.WrappedObject[0] as PdfCosDictionary;
							if (c != null)
							{
								int index = this.Pages.IndexOf(c);
								if (index != -1)
								{
									if (index < this.Pages.Count)
									{
										((PdfPageDirectDestination)goToAction.Destination).Page = this.Pages[index];
									}
								}
							}
						}
						else
						{
							PdfPageDirectDestination pageDestination = linkAnnotation.Destination as PdfPageDirectDestination;
							if (pageDestination != null)
							{
								PdfCosDictionary c = pageDestination.WrappedObject[0] as PdfCosDictionary;
								if (c != null)
								{
									int index = this.Pages.IndexOf(c);
									if (index != -1)
									{
										if (index < this.Pages.Count)
										{
											pageDestination.Page = this.Pages[index];
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the outline collection from the catalog. A file without outlines gets an empty
		/// root with a marker key, which RemovePlaceholderOutlines uses before writing to tell this
		/// placeholder apart from a real root.
		/// </summary>
		private void LoadOutlines()
		{
			// The collection is always created, even when the file has no outline, so Outline is
			// non-null whenever outline loading is enabled.
			this.outlines = new PdfOutlineItemCollection(null);
			this.outlines.Document = this;

			PdfCosDictionary pdfOutlines = this.File.DocumentCatalog[PdfNames.Outlines] as PdfCosDictionary;
			if (pdfOutlines != null)
			{
				PdfCosDictionary firstDictionary = pdfOutlines[PdfNames.First] as PdfCosDictionary;
				LoadOutlines(firstDictionary, this.outlines);
				pdfOutlines.DisableIndirect = false;
			}
			else
			{
				// The placeholder root has type /Outlines, a count of zero and the marker key.
				// RemovePlaceholderOutlines drops it at save time if nothing was added.
				pdfOutlines = new PdfCosDictionaryContainer();
				pdfOutlines[PdfNames.Type] = PdfNames.Outlines;
				pdfOutlines[PdfNames.Count] = new PdfCosNumber(0);

				pdfOutlines["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);

				pdfOutlines.DisableIndirect = false;
				this.File.DocumentCatalog[PdfNames.Outlines] = pdfOutlines;
			}
		}

		/// <summary>
		/// Walks a sibling chain through /Next, adding one item per dictionary to parentItems and
		/// recursing through /First into each item's children. LoadOperation is set on the
		/// collection for the duration of the walk and cleared at the end. A direct page
		/// destination on an item, or on its GoTo action, is bound to the page whose
		/// ContentStreamContainer is the same object reference.
		/// </summary>
		private void LoadOutlines(PdfCosDictionary currentOutline, PdfOutlineItemCollection parentItems)
		{
			parentItems.LoadOperation = true;
			while (currentOutline != null)
			{
				// /Next is read before the item is created and its children are loaded, so the
				// walk moves on through the saved reference.
				PdfCosDictionary nextOutline = currentOutline[PdfNames.Next] as PdfCosDictionary;

				PdfOutlineItem outlineItem = new PdfOutlineItem(currentOutline);
				parentItems.Add(outlineItem);
				if (parentItems.ParentItem != null)
				{
					parentItems.ParentItem.WrappedObject.DisableIndirect = false;
				}

				PdfPageDirectDestination pageDestination = outlineItem.Destination as PdfPageDirectDestination;
				if (pageDestination != null)
				{
					PdfCosDictionary pageCosObject = pageDestination.WrappedObject[0] as PdfCosDictionary;
					if (pageCosObject != null)
					{
						for (int i = 0; i < this.Pages.Count; i++)
						{
							if (pageCosObject == this.Pages[i].ContentStreamContainer)
							{
								pageDestination.Page = this.Pages[i];
								break;
							}
						}
					}
				}
				else
				{
					PdfGoToAction goToAction = outlineItem.Action as PdfGoToAction;
					if (goToAction != null)
					{
						pageDestination = goToAction.Destination as PdfPageDirectDestination;
						if (pageDestination != null)
						{
							PdfCosDictionary pageCosObject = pageDestination.WrappedObject[0] as PdfCosDictionary;
							if (pageCosObject != null)
							{
								for (int i = 0; i < this.Pages.Count; i++)
								{
									if (pageCosObject == this.Pages[i].ContentStreamContainer)
									{
										pageDestination.Page = this.Pages[i];
										break;
									}
								}
							}
						}
					}
				}

				// childs
				PdfCosDictionary firstChild = currentOutline[PdfNames.First] as PdfCosDictionary;
				LoadOutlines(firstChild, outlineItem.Items);

				currentOutline = nextOutline;
				outlineItem.WrappedObject.DisableIndirect = false;
			}
			parentItems.LoadOperation = false;
		}

		/// <summary>
		/// The form wraps the catalog and connects its fields to the loaded pages, which is why
		/// InitDocument loads it after the pages.
		/// </summary>
		private void LoadForm(PdfCosDictionary documentCatalog)
		{
			this.forms = new PdfForm(this, documentCatalog);
			this.forms.EstablishConnection();
		}

		/// <summary>
		/// /OpenAction becomes whatever action type CreateAction produces. The five /AA entries are
		/// cast to PdfJavaScriptAction, so an entry of another action type leaves its property
		/// null.
		/// </summary>
		private void LoadActions()
		{
			PdfCosDictionary openAction = this.File.DocumentCatalog[PdfNames.OpenAction] as PdfCosDictionary;
			if (openAction != null)
			{
				this.openAction = PdfAction.CreateAction(openAction);
			}

			PdfCosDictionary additionalActions = this.File.DocumentCatalog[PdfNames.AA] as PdfCosDictionary;
			if (additionalActions != null)
			{
				PdfCosDictionary wc = additionalActions[PdfNames.WC] as PdfCosDictionary;
				if (wc != null)
				{
					this.beforeCloseAction = PdfAction.CreateAction(wc) as PdfJavaScriptAction;
				}

				PdfCosDictionary ws = additionalActions[PdfNames.WS] as PdfCosDictionary;
				if (ws != null)
				{
					this.beforeSaveAction = PdfAction.CreateAction(ws) as PdfJavaScriptAction;
				}

				PdfCosDictionary ds = additionalActions[PdfNames.DS] as PdfCosDictionary;
				if (ds != null)
				{
					this.afterSaveAction = PdfAction.CreateAction(ds) as PdfJavaScriptAction;
				}

				PdfCosDictionary wp = additionalActions[PdfNames.WP] as PdfCosDictionary;
				if (wp != null)
				{
					this.beforePrintAction = PdfAction.CreateAction(wp) as PdfJavaScriptAction;
				}

				PdfCosDictionary dp = additionalActions[PdfNames.DP] as PdfCosDictionary;
				if (dp != null)
				{
					this.afterPrintAction = PdfAction.CreateAction(dp) as PdfJavaScriptAction;
				}
			}
		}

		/// <summary>
		/// Wraps the info dictionary, /ViewerPreferences and a /Metadata stream when present;
		/// absent entries leave their properties null.
		/// </summary>
		private void LoadDocumentProperties()
		{
			if (this.File.DocumentInformation != null)
			{
				this.documentInformation = new PdfDocumentInformation(this.File.DocumentInformation);
			}

			PdfCosDictionary viewerPrefs = this.File.DocumentCatalog[PdfNames.ViewerPreferences] as PdfCosDictionary;
			if (viewerPrefs != null)
			{
				this.viewerPreferences = new PdfViewerPreferences(viewerPrefs);
			}

			PdfCosStream metadata = this.File.DocumentCatalog[PdfNames.Metadata] as PdfCosStream;
			if (metadata != null)
			{
				this.metadata = new PdfXmpMetadata(metadata);
			}
		}

		private void LoadJavaScriptBlocks()
		{
			this.javaScriptBlocks = new PdfJavaScriptBlockCollection(this.pdfFile.DocumentCatalog);
		}

		private void LoadNamedDestinations()
		{
			// After loading, each direct page destination is rebound to the loaded page object.
			// The page's position in the xref table's page object list is used as its index into
			// this.Pages.
			this.namedDestinations = new PdfNamedDestinationCollection(pdfFile.DocumentCatalog, false);

			for (int i = 0; i < this.namedDestinations.Count; i++)
			{
				PdfPageDirectDestination pageDestination = this.namedDestinations[i].Destination as PdfPageDirectDestination;
				if (pageDestination != null)
				{
					PdfCosDictionaryContainer c = pageDestination.WrappedObject[0] as PdfCosDictionaryContainer;
					if (c != null)
					{
						// renew page object for named page destination
						int pageIndex = pdfFile.PdfXrefTable.PageObjects.IndexOf(c.CosDictionary);

						if (pageIndex >= 0)
						{
							pageDestination.Page = this.Pages[pageIndex];
						}
					}
				}
			}
		}

		private void LoadFileAttachments()
		{
			// The catalog /AF entry is replaced by a new empty array before the attachment
			// collection is built from the catalog.
			pdfFile.DocumentCatalog["/AF"] = new PdfCosArray();
			fileAttachments = new PdfDocumentFileAttachmentCollection(pdfFile.DocumentCatalog);
		}

		private void LoadOutputIntents()
		{
			PdfCosArray outputIntentsArray = this.File.DocumentCatalog[PdfNames.OutputIntents] as PdfCosArray;
			if (outputIntentsArray != null)
			{
				outputIntents = new PdfOutputIntentCollection(outputIntentsArray);
			}
		}

		/// <summary>
		/// Groups are wrapped from /OCProperties, and each page's /Properties resources are then
		/// linked to the document's group objects.
		/// </summary>
		private void LoadOptionalContent()
		{
			PdfCosDictionary ocProperties = this.pdfFile.DocumentCatalog[PdfNames.OCProperties] as PdfCosDictionary;
			if (ocProperties != null)
			{
				optionalContentProperties = new PdfOptionalContentProperties(ocProperties);

				// For each page, the groups listed under its /Properties resources are linked to
				// the document-level group objects. Entries that are not /OCG, or that match no
				// group, are skipped. A document loaded without pages has none to link.
				for (int i = 0; this.pages != null && i < this.Pages.Count; i++)
				{
					PdfCosDictionary resources = this.Pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
					if (resources != null)
					{
						PdfCosDictionary propertiesDictionary = resources[PdfNames.Properties] as PdfCosDictionary;
						if (propertiesDictionary != null)
						{
							// The page group collection accepts additions only while AllowInsert
							// is set, so it is opened just for this loading loop and closed
							// afterward.
							this.Pages[i].OptionalContentGroups.AllowInsert = true;

							string[] keys = propertiesDictionary.Keys;
							foreach (string key in keys)
							{
								PdfCosDictionary d = propertiesDictionary[key] as PdfCosDictionary;
								if (d != null)
								{
									string cosType = d.GetKeyValueAsString(PdfNames.Type, "");
									if (cosType == "/OCG")
									{
										// The lookup goes by COS object, so only dictionaries that
										// are the document's own group objects produce a link.
										PdfOptionalContentGroup ocg1 = this.optionalContentProperties.OptionalContentGroups.GetOptionalContentGroupForCosObject(d);
										if (ocg1 != null)
										{
											this.Pages[i].OptionalContentGroups.Add(ocg1);
										}
									}
								}
							}

							this.Pages[i].OptionalContentGroups.AllowInsert = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Always constructs the collection, even when the catalog has no /PageLabels, which
		/// RemoveEmptyPageLabels relies on at save time.
		/// </summary>
		private void LoadPageLabels()
		{
			pageLabelingRanges = new PdfPageLabelingRangeCollection(pdfFile.DocumentCatalog);
		}

		private void BuildMenuItem()
		{
		}

		private void SaveTemplate(Stream stream)
		{
		}
	}
}
