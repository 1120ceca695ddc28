using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Represents the PDF file (document). Use this class to read a PDF file and extract its pages, page content, document information, file attachments, outlines, named destinations or JavaScript fragments.
	/// </summary>
	public class PdfFile
	{
		/// <summary>
		/// Seeded from a GUID and the clock in CreateRandom; its values are passed to each
		/// SaveContext built by WriteBody and CreateObjectStreams.
		/// </summary>
		private Random randomGenerator;
		/// <summary>
		/// Start of the previous cross-reference section, as returned by LoadDocumentFeatures. A
		/// negative value means the previous section was a cross-reference stream; the magnitude is
		/// the offset that goes into /Prev.
		/// </summary>
		private long previousXRefOffset;
		private CatalogDictionary catalog;
		private PdfCosDictionaryContainer infoDictionary;
		private PdfCosDictionaryContainer encryptDictionary;
		private PdfSecurityHandler documentSecurityHandler;
		private PdfFileParser parser;

		/// <summary>
		/// Initializes a new instance of the PdfFile class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		public PdfFile(Stream stream)
			: this(stream, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfFile class based on the specified stream.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		/// <param name="password">The password to use to decrypt the document.</param>
		public PdfFile(Stream stream, string password)
		{
			this.LoadDocument(stream, password);

			// These fields are copied from the parser after loading. A failed header or trailer
			// parse therefore leaves whatever the parser holds, which may be null.
			this.catalog = this.parser.SelectEditor;
			this.infoDictionary = this.parser.TestQueue;
			this.documentSecurityHandler = this.parser.IncreaseMenuItem;
			this.randomGenerator = this.CreateRandom();
		}

		/// <summary>
		/// Builds an empty document: a catalog with version 1.4 and a page tree with /Count 0.
		/// There is no parser, so members that read this.parser cannot be used on an instance built
		/// this way.
		/// </summary>
		internal PdfFile()
		{
			PdfCosDictionaryContainer dct = new PdfCosDictionaryContainer();
			dct[PdfNames.Type] = PdfNames.Pages;
			dct[PdfNames.Count] = new PdfCosNumber(0);

			this.catalog = new CatalogDictionary();
			this.catalog[PdfNames.Type] = PdfNames.Catalog;
			this.catalog[PdfNames.Version] = new PdfCosName("/1.4");
			this.catalog[PdfNames.Pages] = dct;

			this.randomGenerator = this.CreateRandom();
		}

		internal PdfFile(Stream stream, string userPassword, PdfDocumentFeatures features)
		{
			// With no feature set, the whole document is loaded. Otherwise only the requested
			// parts are loaded, and the start of the previous xref is kept for later incremental
			// writes.
			if (features != null)
			{
				this.previousXRefOffset = this.LoadDocumentFeatures(stream, userPassword, features);
			}
			else
			{
				this.LoadFullDocument(stream, userPassword);
			}

			this.catalog = this.parser.SelectEditor;
			this.infoDictionary = this.parser.TestQueue;
			this.documentSecurityHandler = this.parser.IncreaseMenuItem;
			this.randomGenerator = this.CreateRandom();
		}

		/// <summary>
		/// Gets the encryption algorithm used to encrypt the PDF file.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		/// <param name="keySize">Key size in bits if document is encrypted with RC4 or AES, otherwise 0.</param>
		/// <returns>The PdfEncryptionAlgorithm value that contains the algorithm used to encrypt the PDF file.</returns>
		public static PdfEncryptionAlgorithm GetPdfFileEncryptionAlgorithm(Stream stream, out int keySize)
		{
			PdfEncryptionAlgorithm result = PdfEncryptionAlgorithm.None;
			keySize = 0;
			// The position is saved and restored so the caller's stream is left where it was. This
			// lets the static probes below run before the same stream is opened as a document.
			long position = stream.Position;
			PdfFileParser fileParser = new PdfFileParser(stream);

			// If the first attempt fails, PrintSymbol is tried from the original stream position.
			bool success = fileParser.UncheckWindow();
			if (!success)
			{
				success = fileParser.PrintSymbol(position);
			}

			if (success)
			{
				// The empty password with type 0 only makes the parser set up the security
				// handler. The result is not used; only the handler's type is inspected.
				fileParser.UnregisterDevice(string.Empty, 0);
			}

			stream.Position = position;

			if (fileParser.IncreaseMenuItem != null)
			{
				// A NoSecurityHandler means no encryption, so it maps to None rather than
				// Unknown.
				if (fileParser.IncreaseMenuItem is NoSecurityHandler)
				{
					result = PdfEncryptionAlgorithm.None;
				}
				else if (fileParser.IncreaseMenuItem is PdfRc4SecurityHandler)
				{
					result = PdfEncryptionAlgorithm.RC4;
					keySize = (fileParser.IncreaseMenuItem as PdfRc4SecurityHandler).KeySize;
				}
				else if (fileParser.IncreaseMenuItem is PdfAesSecurityHandler)
				{
					result = PdfEncryptionAlgorithm.AES;
					keySize = (fileParser.IncreaseMenuItem as PdfAesSecurityHandler).KeySize;
				}
				else
				{
					// unknown
					result = PdfEncryptionAlgorithm.Unknown;
				}
			}

			return result;
		}

		/// <summary>
		/// Determines if the PDF file is encrypted.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		public static bool IsPdfFileEncrypted(Stream stream)
		{
			int keySize = 0;
			// Any algorithm other than None counts as encrypted, including Unknown.
			return (PdfFile.GetPdfFileEncryptionAlgorithm(stream, out keySize) == PdfEncryptionAlgorithm.None) ? false : true;
		}

		/// <summary>
		/// Determines if the PDF file is encrypted with a user password.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		/// <param name="password">The password to use to test.</param>
		public static bool IsPdfFileUserPassword(Stream stream, string password)
		{
			return PdfFile.TestPassword(stream, password, 1);
		}

		/// <summary>
		/// Determines if the PDF file is encrypted with a owner password.
		/// </summary>
		/// <param name="stream">The stream from which to read the PDF document.</param>
		/// <param name="password">The password to use to test.</param>
		public static bool IsPdfFileOwnerPassword(Stream stream, string password)
		{
			return PdfFile.TestPassword(stream, password, 2);
		}

		/// <summary>
		/// passwordType 1 tests the user password and 2 tests the owner password. The result is
		/// false when the file cannot be parsed at all.
		/// </summary>
		private static bool TestPassword(Stream stream, string password, int passwordType)
		{
			bool result = false;
			long position = stream.Position;
			PdfFileParser context = new PdfFileParser(stream);

			bool success = context.UncheckWindow();
			if (!success)
			{
				success = context.PrintSymbol(position);
			}

			if (success)
			{
				result = context.UnregisterDevice(password, passwordType);
			}

			stream.Position = position;
			return result;
		}

		/// <summary>
		/// Gets a total number of COS objects in the PDF file.
		/// </summary>
		public int GetCosObjectCount()
		{
			return this.parser.UpdateToolbar.Length;
		}

		/// <summary>
		/// Gets a specified COS object from the PDF document.
		/// </summary>
		/// <param name="objectNumber">An object number.</param>
		/// <returns>A PdfCosObject.</returns>
		public PdfCosObject GetCosObjectByNumber(uint objectNumber)
		{
			PdfCosObject result = null;
			// Numbers outside the object table, and free slots, return null instead of throwing.
			if (objectNumber < this.parser.UpdateToolbar.Length)
			{
				XrefEntry item = this.parser.UpdateToolbar[objectNumber];
				if (item != null)
				{
					// Each object is parsed once and cached on its table entry, so later calls
					// return the same instance. Changes made to it are seen by every caller.
					if (item.UncheckDisk != null)
					{
						result = item.UncheckDisk;
					}
					else
					{
						IndirectReference objectKey = new IndirectReference((int)objectNumber, 0);
						// Generation 0 is assumed for every object looked up by number.
						result = this.parser.DisconnectRegistry(objectKey, this.documentSecurityHandler);
						item.UncheckDisk = result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Extracts a document information as PdfDocumentInformation instance.
		/// </summary>
		public PdfDocumentInformation ExtractDocumentInformation()
		{
			PdfDocumentInformation result = null;
			if (this.infoDictionary != null)
			{
				result = new PdfDocumentInformation(this.infoDictionary);
			}

			return result;
		}

		/// <summary>
		/// Extract the page content from the page that has the specified page number.
		/// </summary>
		/// <param name="pageNumber">The page number to extract the content from.</param>
		public PdfPageContent ExtractPageContent(int pageNumber)
		{
			return this.ExtractPageContent(pageNumber, null);
		}

		/// <summary>
		/// Extract the page content from the page that has the specified page number.
		/// </summary>
		/// <param name="pageNumber">The page number to extract the content from.</param>
		/// <param name="clipRectangle">A rectangle that defines the content extraction area.</param>
		public PdfPageContent ExtractPageContent(int pageNumber, PdfVisualRectangle clipRectangle)
		{
			PdfCosDictionary pageDictionary = this.parser.ClearPartition(pageNumber);

			if (clipRectangle != null)
			{
				// CropBox takes precedence and MediaBox is the fallback. If a page has neither,
				// boxArray is null and the element reads below throw.
				PdfCosArray boxArray = pageDictionary[PdfNames.CropBox] as PdfCosArray;
				if (boxArray == null)
				{
					boxArray = pageDictionary[PdfNames.MediaBox] as PdfCosArray;
				}

				double llx, lly, urx, ury;
				llx = boxArray.GetElementAsNumber(0);
				lly = boxArray.GetElementAsNumber(1);
				urx = boxArray.GetElementAsNumber(2);
				ury = boxArray.GetElementAsNumber(3);

				// The clip rectangle is in visual (rotated) page coordinates. Both corners are
				// mapped back through the page box and /Rotate before they replace the crop box.
				int pageRotation = pageDictionary.GetEntryAsInt(PdfNames.Rotate, 0);
				PdfPoint leftTop = PdfPageHelper.ToPagePoint(new PdfPoint(clipRectangle.Left, clipRectangle.Top),
					llx, lly, urx, ury, pageRotation);

				PdfPoint rightBottom = PdfPageHelper.ToPagePoint(new PdfPoint(clipRectangle.Left + clipRectangle.Width,
					clipRectangle.Top + clipRectangle.Height), llx, lly, urx, ury, pageRotation);

				PdfStandardRectangle clipRect = new PdfStandardRectangle(leftTop.X, leftTop.Y,
					rightBottom.X, rightBottom.Y);

				// This overwrites /CropBox on the parsed page dictionary, which may be cached by
				// the parser.
				pageDictionary[PdfNames.CropBox] = clipRect.UpdateProject;
			}
			PdfPageContent result = new PdfPageContent(pageDictionary);
			return result;
		}

		/// <summary>
		/// Extracts a list of the optional content group names included in the Resources entry of specific page.
		/// </summary>
		/// <param name="pageNumber">The page number to extract the optional content groups from.</param>
		/// <returns>The array of strings that contains the optional content group names.</returns>
		public string[] ExtractPageOptionalContentGroupNames(int pageNumber)
		{
			// Only /Properties entries whose /Type is /OCG are reported; other marked-content
			// properties are skipped.
			PdfCosDictionary pageDictionary = this.parser.OrderCommand(pageNumber, true, false);
			List<string> result = new List<string>();
			PdfCosDictionary resourceDictionary = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
			if (resourceDictionary != null)
			{
				PdfCosDictionary propertiesDictionary = resourceDictionary[PdfNames.Properties] as PdfCosDictionary;
				if (propertiesDictionary != null)
				{
					string[] keys = propertiesDictionary.Keys;
					foreach (string key in keys)
					{
						PdfCosDictionary dictionary = propertiesDictionary[key] as PdfCosDictionary;
						if (dictionary != null)
						{
							string keyType = dictionary.GetKeyValueAsString(PdfNames.Type, "");
							if (keyType == "/OCG")
							{
								string name = dictionary.GetKeyValueAsString(PdfNames.Name, "");
								result.Add(name);
							}
						}
					}
				}
			}

			// Null is returned when no groups are found, not an empty array. Callers must check
			// for null.
			if (result.Count > 0)
			{
				return result.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Extracts a specific optional content group from the specific page.
		/// </summary>
		/// <param name="pageNumber">The page number to extract the optional content group from.</param>
		/// <param name="ocgName">The name of the optional content group to extract.</param>
		/// <remarks>
		/// The ExtractPageContent method can be used to extract all content from the page including all optional content groups.
		/// The ExtractPage method can be used to extract the full page and then optional content group(s) should be removed from the page content manually.
		/// </remarks>
		/// <returns>The PdfPageOptionalContent instance or null if the page doesn't contain the specified optional content group.</returns>
		public PdfPageOptionalContent ExtractPageOptionalContentGroup(int pageNumber, string ocgName)
		{
			PdfPageOptionalContent result = null;
			PdfCosDictionary vPageDictionary = this.parser.ClearPartition(pageNumber);
			// /Contents may be one stream or an array of streams. A single stream is wrapped so
			// that both forms go through the same loop.
			PdfCosArray contentsArray = vPageDictionary[PdfNames.Contents] as PdfCosArray;
			if (contentsArray == null)
			{
				PdfCosStream cosStream = vPageDictionary[PdfNames.Contents] as PdfCosStream;
				if (cosStream != null)
				{
					contentsArray = new PdfCosArray();
					contentsArray.Add(cosStream);
				}
			}

			if (contentsArray != null)
			{
				OptionalContentExtractor contentTokenizer = new OptionalContentExtractor();
				contentTokenizer.GroupName = ocgName;
				contentTokenizer.Context = vPageDictionary;

				for (int i = 0; i < contentsArray.Length; i++)
				{
					PdfCosStream cosStream = contentsArray[i] as PdfCosStream;
					if (cosStream != null)
					{
						// Decoding advances the stream's raw position. It is restored so that
						// later reads of the same cached stream start from the same place.
						long position = cosStream.InternalStream.Position;
						contentTokenizer.ParseContent(cosStream.DecodedStream, false, false);
						cosStream.InternalStream.Position = position;
					}
				}

				// Must run after all content streams have been fed in, so that state left open in
				// one stream can be closed across stream boundaries.
				contentTokenizer.HandleEndParsing();

				// A page that never uses the named group produces no output, and the method
				// returns null.
				if (contentTokenizer.Content.Length > 0)
				{
					contentTokenizer.Content.Position = 0;
					PdfCosStream contentStream = new PdfCosStream();
					contentStream.InternalStream = StreamFilters.FlateCompress(contentTokenizer.Content);
					contentStream[PdfNames.Filter] = PdfNames.FlateDecode;

					PdfCosDictionary pageDictionary = new PdfCosDictionary();
					pageDictionary[PdfNames.Contents] = contentStream;
					pageDictionary[PdfNames.Resources] = contentTokenizer.Resources;

					// Only the boxes and rotation are copied over. Resources come from the
					// tokenizer, so they cover just what the extracted group uses.
					pageDictionary[PdfNames.MediaBox] = vPageDictionary[PdfNames.MediaBox];
					pageDictionary[PdfNames.CropBox] = vPageDictionary[PdfNames.CropBox];
					pageDictionary[PdfNames.Rotate] = vPageDictionary[PdfNames.Rotate];

					result = new PdfPageOptionalContent(pageDictionary);
				}
			}

			return result;
		}

		/// <summary>
		/// Extracts pages content and returns an array of the content.
		/// </summary>
		/// <param name="fromPage">The page number to start extract the content from.</param>
		/// <param name="toPage">The page number to end the content extraction (inclusively).</param>
		public PdfPageContent[] ExtractPageContent(int fromPage, int toPage)
		{
			List<PdfPageContent> list = new List<PdfPageContent>();
			// Both ends are inclusive. If fromPage is greater than toPage, the result is an empty
			// array.
			for (int i = fromPage; i <= toPage; i++)
			{
				PdfPageContent content = this.ExtractPageContent(i);
				list.Add(content);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Extracts the page from a PDF document as PdfPage instance.
		/// </summary>
		/// <param name="pageNumber">The page number to extract.</param>
		/// <returns>PdfPage</returns>
		public PdfPage ExtractPage(int pageNumber)
		{
			return this.LoadPage(pageNumber, false);
		}

		/// <summary>
		/// Extracts the page meta information from a PDF document as PdfPageInfo instance.
		/// </summary>
		/// <param name="pageNumber">The page number.</param>
		/// <returns>PdfPageInfo</returns>
		/// <remarks>Call this method to extract page meta information such as MediaBox, CropBox, Rotation etc.</remarks>
		public PdfPageInfo ExtractPageInfo(int pageNumber)
		{
			PdfCosDictionary dictionary = this.parser.OrderCommand(pageNumber, false, false);
			PdfPageInfo result = new PdfPageInfo(dictionary);
			return result;
		}

		internal PdfPage LoadPage(int pageNumber, bool initializeAcroForm)
		{
			// initializeAcroForm is false on the public ExtractPage path.
			PdfCosDictionary pageDictionary = this.parser.OrderCommand(pageNumber, true, initializeAcroForm);

			PdfPage result = new PdfPage(pageDictionary as PdfCosDictionaryContainer, true, true, true);
			result.LoadAnnotations();
			this.ResolveLinkDestinations(result);
			result.LoadFields();

			result.LoadOptionalContentGroups(this.parser.GenerateGroup);

			return result;
		}

		/// <summary>
		/// Turns link destinations that point at a page object into page-number destinations. This
		/// keeps them valid once the page is detached from this file. A page reference that cannot
		/// be resolved (negative index) is left as a direct destination.
		/// </summary>
		private void ResolveLinkDestinations(PdfPage pge)
		{
			for (int i = 0; i < pge.Annotations.Count; i++)
			{
				if (pge.Annotations[i].Type == PdfAnnotationType.Link)
				{
					PdfLinkAnnotation link = pge.Annotations[i] as PdfLinkAnnotation;

					PdfPageDirectDestination dest = link.Destination as PdfPageDirectDestination;
					if (dest != null)
					{
						// Element 0 of a destination array is the target page. Only an indirect
						// reference can be mapped to an index here.
						IndirectReference objectKey = dest.ReplaceEditor[0] as IndirectReference;
						if (objectKey != null)
						{
							int destPageIdx = this.parser.ConnectNode(objectKey.Number);
							if (destPageIdx >= 0)
							{
								dest.ReplaceEditor[0] = new PdfCosNumber(destPageIdx);
								PdfPageNumberDestination pageNumberDest = new PdfPageNumberDestination(dest.ReplaceEditor);
								link.Destination = pageNumberDest;
								dest = null;
							}
						}
					}
					else
					{
						// Links without a direct /Dest may carry the destination inside a GoTo
						// action, so the same mapping is applied there.
						PdfGoToAction goToAction = link.Action as PdfGoToAction;
						if (goToAction != null)
						{
							dest = goToAction.Destination as PdfPageDirectDestination;
							if (dest != null)
							{
								IndirectReference objectKey = dest.ReplaceEditor[0] as IndirectReference;
								if (objectKey != null)
								{
									int destPageIdx = this.parser.ConnectNode(objectKey.Number);
									if (destPageIdx >= 0)
									{
										dest.ReplaceEditor[0] = new PdfCosNumber(destPageIdx);
										PdfPageNumberDestination pageNumberDest = new PdfPageNumberDestination(dest.ReplaceEditor);
										goToAction.Destination = pageNumberDest;
										dest = null;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Extracts a JavaScript fragments from the Names entry of the PDF Catalog dictionary and returns them as a PdfJavaScriptBlockCollection collection.
		/// </summary>
		public PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
		{
			// The JavaScript name tree is loaded before the collection is built from the catalog.
			// The collection only sees what this call has loaded.
			this.parser.SelectForm();

			PdfJavaScriptBlockCollection result = new PdfJavaScriptBlockCollection(this.catalog);
			return result;
		}

		/// <summary>
		/// Extracts named destinations from the PDF file.
		/// </summary>
		public PdfNamedDestinationCollection ExtractNamedDestinations()
		{
			// Defaults to slow lookup, so destinations can still be found by their string name.
			return this.ExtractNamedDestinations(false);
		}

		/// <summary>
		/// Extracts named destinations from the PDF file.
		/// </summary>
		/// <param name="enableFastLookup">The flag that enables the fast (without text compare) search (much faster, recommended). Use fast lookup option (true) if you don't need to find a named destination by the string name.</param>
		public PdfNamedDestinationCollection ExtractNamedDestinations(bool enableFastLookup)
		{
			// Loads the /Dests data into the catalog first. The collection reads from the catalog
			// and not from the parser.
			this.parser.ListAction();

			PdfNamedDestinationCollection result = new PdfNamedDestinationCollection(this.catalog, enableFastLookup);
			for (int i = 0; i < result.Count; i++)
			{
				PdfPageDirectDestination dest = result[i].Destination as PdfPageDirectDestination;
				if (dest != null)
				{
					IndirectReference objectKey = dest.ReplaceEditor[0] as IndirectReference;
					if (objectKey != null)
					{
						int destPageIdx = this.parser.ConnectNode(objectKey.Number);
						if (destPageIdx >= 0)
						{
							dest.ReplaceEditor[0] = new PdfCosNumber(destPageIdx);
							PdfPageNumberDestination pageNumberDest = new PdfPageNumberDestination(dest.ReplaceEditor);
							result[i].Destination = pageNumberDest;
							dest = null;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Extracts file attachments from the PDF file.
		/// </summary>
		public PdfDocumentFileAttachmentCollection ExtractFileAttachments()
		{
			this.parser.RegisterConfig();
			PdfDocumentFileAttachmentCollection result = new PdfDocumentFileAttachmentCollection(this.catalog);
			return result;
		}

		/// <summary>
		/// Extracts outlines from the PDF document and returns them as PdfOutlineItemCollection instance.
		/// </summary>
		public PdfOutlineItemCollection ExtractOutlines()
		{
			// A throwaway document is used only to own an outline collection. OrderActivity is
			// cleared afterwards so the returned collection is not tied to it.
			PdfFixedDocument document = new PdfFixedDocument();
			PdfCosDictionary dictionary = this.parser.FindDockingPane();
			if (dictionary != null)
			{
				PdfCosDictionary firstItemDictionary = dictionary[PdfNames.First] as PdfCosDictionary;

				this.LoadOutlineItems(firstItemDictionary, document.Outline);
			}

			PdfOutlineItemCollection result = document.Outline;
			result.OrderActivity = null;

			document = null;

			return result;
		}

		private void LoadOutlineItems(PdfCosDictionary item, PdfOutlineItemCollection items)
		{
			while (item != null)
			{
				// /Next is read before this item is wrapped and added, so the siblings are walked
				// iteratively. Only the /First children recurse, so recursion depth equals nesting
				// depth, not sibling count.
				PdfCosDictionary nextItem = item[PdfNames.Next] as PdfCosDictionary;

				PdfOutlineItem oulineItem = new PdfOutlineItem(item);
				items.Add(oulineItem);

				// Same page-reference-to-page-index mapping as for link annotations, applied to
				// outline items.
				PdfPageDirectDestination dest = oulineItem.Destination as PdfPageDirectDestination;
				if (dest != null)
				{
					IndirectReference objectKey = dest.ReplaceEditor[0] as IndirectReference;
					if (objectKey != null)
					{
						int destPageIdx = this.parser.ConnectNode(objectKey.Number);
						if (destPageIdx >= 0)
						{
							dest.ReplaceEditor[0] = new PdfCosNumber(destPageIdx);
							PdfPageNumberDestination pageNumberDest = new PdfPageNumberDestination(dest.ReplaceEditor);
							oulineItem.Destination = pageNumberDest;
							dest = null;
						}
					}
				}
				else
				{
					PdfGoToAction goToAction = oulineItem.Action as PdfGoToAction;
					if (goToAction != null)
					{
						dest = goToAction.Destination as PdfPageDirectDestination;
						if (dest != null)
						{
							IndirectReference objectKey = dest.ReplaceEditor[0] as IndirectReference;
							if (objectKey != null)
							{
								int destPageIdx = this.parser.ConnectNode(objectKey.Number);
								if (destPageIdx >= 0)
								{
									dest.ReplaceEditor[0] = new PdfCosNumber(destPageIdx);
									PdfPageNumberDestination pageNumberDest = new PdfPageNumberDestination(dest.ReplaceEditor);
									goToAction.Destination = pageNumberDest;
									dest = null;
								}
							}
						}
					}
				}

				this.LoadOutlineItems(item[PdfNames.First] as PdfCosDictionary, oulineItem.Items);

				item = nextItem;
			}
		}

		internal Mivoza.Pdf.Pcl.CatalogDictionary Catalog
		{
			get
			{
				return this.catalog;
			}
		}
		internal Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer InfoDictionary
		{
			get
			{
				return this.infoDictionary;
			}
			set
			{
				this.infoDictionary = value;
			}
		}
		internal Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer EncryptDictionary
		{
			get
			{
				return this.encryptDictionary;
			}
			set
			{
				this.encryptDictionary = value;
			}
		}

		/// <summary>
		/// Gets the security handler for the document or null if it's not defined.
		/// </summary>
		public PdfSecurityHandler SecurityHandler
		{
			get
			{
				return this.documentSecurityHandler;
			}
		}

		internal CatalogDictionary DocumentCatalog
		{
			get { return this.catalog; }
		}

		/// <summary>
		/// The document-level entries (such as /DSS) are kept in the catalog.
		/// </summary>
		internal PdfCosDictionary PdfDictionaryTrailer
		{
			get { return this.catalog; }
		}

		internal PdfCosDictionaryContainer DocumentInformation
		{
			get { return this.infoDictionary; }
			set { this.infoDictionary = value; }
		}

		internal PdfFileParser PdfXrefTable
		{
			get { return this.parser; }
		}

		internal PdfPage GetPage(int pageNumber, bool initializeAcroForm)
		{
			return this.LoadPage(pageNumber, initializeAcroForm);
		}

		internal void Save(Stream stream, byte[] fileID, PdfSecurityHandler securityHandler, bool useObjectStreams)
		{
			this.WriteFile(stream, fileID, securityHandler, useObjectStreams);
		}

		internal void SaveNoDefaultFeatures(Stream stream, byte[] fileID, PdfSecurityHandler securityHandler, long objectIdentifier)
		{
			this.WriteIncrementalUpdate(stream, fileID, securityHandler, objectIdentifier);
		}

		internal PdfDocumentSteamExtension Write(Stream output, PdfSecurityHandler securityHandler, long objectIdentifier)
		{
			return (PdfDocumentSteamExtension)this.BeginWrite(output, securityHandler, objectIdentifier);
		}

		internal void Write(SaveContext stream, byte[] fileID)
		{
			this.FinishWrite(stream, fileID);
		}

		internal PdfFileParser Parser
		{
			get
			{
				return this.parser;
			}
			set
			{
				this.parser = value;
			}
		}

		/// <summary>
		/// The number of pages in PDF document.
		/// </summary>
		public int PageCount
		{
			get
			{
				return this.parser.ReplaceDeployment;
			}
		}

		private Random CreateRandom()
		{
			// Each non-zero GUID byte multiplies the clock ticks. Zero bytes are skipped because
			// they would zero the product. Overflow wraps in an unchecked context.
			byte[] bytes = Guid.NewGuid().ToByteArray();

			long currentTicks = DateTime.Now.Ticks;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] != 0)
				{
					currentTicks *= bytes[i];
				}
			}

			// Low 32 bits; the cast drops the high half.
			int seed1 = (int)currentTicks;

			// High 32 bits, added to the low half so that both halves affect the seed.
			int seed2 = (int)((currentTicks >> 32) & 0xFFFFFFFF);
			Random result = new Random(seed1 + seed2);
			return result;
		}

		private void LoadFullDocument(Stream stream, string userPassword)
		{
			this.LoadDocument(stream, userPassword);

			// These steps load everything that LoadDocumentFeatures would otherwise load
			// selectively.
			this.parser.ExtractNetwork();
			this.parser.BuildDatabase();
			this.parser.AddIcon();
		}

		private void LoadDocument(Stream stream, string userPassword)
		{
			long position = stream.Position;
			this.parser = new PdfFileParser(stream);
			bool success = this.parser.UncheckWindow();
			if (!success)
			{
				success = this.parser.PrintSymbol(position);
			}

			if (success)
			{
				// The password must be applied before the remaining steps, because they read
				// objects that may need decrypting.
				this.parser.ReduceStub(userPassword);
				this.parser.ClearBuilder();
				this.parser.HideQueue();
				this.parser.EnableClient();
				this.parser.OpenCommand();
				this.parser.SaveActivity();
			}
		}

		private long LoadDocumentFeatures(Stream stream, string userPassword, PdfDocumentFeatures features)
		{
			long position = stream.Position;
			this.parser = new PdfFileParser(stream);

			long startXRefPosition = 0;

			bool success = this.parser.UncheckWindow();
			if (!success)
			{
				success = this.parser.PrintSymbol(position);
			}

			if (success)
			{
				// The startxref value is negated when the parser reports a cross-reference stream.
				// This packs the offset and the stream flag into one long. Example: a stream
				// section at 1200 is stored as -1200.
				startXRefPosition = this.parser.ListGroup;
				if (this.parser.ReduceDisk)
				{
					startXRefPosition = -startXRefPosition;
				}

				this.parser.ReduceStub(userPassword);
				this.parser.ClearBuilder();
				this.parser.HideQueue();

				if (features.EnablePages)
				{
					this.parser.OpenCommand();
					this.parser.ExtractNetwork();
				}

				// Each catalog key is loaded only if its feature is enabled. Keys not listed in
				// the switch are always loaded.
				string[] keys = this.parser.SelectEditor.Keys;
				foreach (string key in keys)
				{
					switch (key)
					{
						case "/Pages":
							if (features.EnablePages)
							{
								this.parser.UpdateDatabase(key);
							}
							break;

						case "/Outlines":
							if (features.EnableDocumentOutline)
							{
								this.parser.UpdateDatabase("/Outlines");
							}
							break;

						case "/AcroForm":
							if (features.EnableDocumentFormFields)
							{
								this.parser.UpdateDatabase("/AcroForm");
							}
							break;

						// /Names is never loaded whole; each enabled name tree is loaded by its
						// own name.
						case "/Names":
							if (features.EnableDocumentJavaScriptFragments)
							{
								this.parser.UpdateDatabase("/JavaScripts");
							}
							if (features.EnableDocumentFileAttachments)
							{
								this.parser.UpdateDatabase("/EmbeddedFiles");
							}
							if (features.EnableDocumentNamedDestinations)
							{
								this.parser.UpdateDatabase("/Dests");
							}
							if (features.UseStandardGlyphNames)
							{
								this.parser.UpdateDatabase("/Threads");
							}
							break;

						case "/StructTreeRoot":
							if (features.DisableDirectImage)
							{
								this.parser.UpdateDatabase("/StructTreeRoot");
							}
							break;

						default:
							this.parser.UpdateDatabase(key);
							break;
					}
				}

				if (features.EnablePages)
				{
					// Per-page loading of annotations and graphics happens only when pages are
					// enabled, because ReplaceDeployment comes from the page tree.
					for (int i = 0; i < this.parser.ReplaceDeployment; i++)
					{
						this.parser.SortStream(i, features.EnablePageAnnotations, features.EnablePageGraphics);
					}
				}

				// Set once loading has finished.
				this.parser.SelectEditor.IsModified = false;
			}

			return startXRefPosition;
		}

		/// <summary>
		/// asNewDocument selects the object-stream body with a full cross-reference stream.
		/// Otherwise a classic xref table is written.
		/// </summary>
		internal void WriteFile(Stream stream, byte[] fileID, PdfSecurityHandler securityHandler, bool asNewDocument)
		{
			this.WriteHeader(stream);
			SaveContext saveContext = this.WriteBody(stream, securityHandler, asNewDocument);
			long number = 0;
			if (!asNewDocument)
			{
				// For a new document, the 0 passed on is replaced inside WriteTrailer by the
				// position of the xref stream.
				number = this.WriteXRefTable(saveContext);
			}
			this.WriteTrailer(saveContext, number, 0L, fileID, asNewDocument);
		}

		private void WriteHeader(Stream stream)
		{
			string version = this.catalog.GetEntryAsString("/Version", "/1.4");
			// The version is stored as a PDF name, such as "/1.4". The leading slash is removed
			// before it is written in the header.
			version = version.Substring(1);
			PdfTokenWriter.WriteHeader(stream, version);
		}

		private SaveContext WriteBody(Stream stream, PdfSecurityHandler securityHandler, bool useObjectStreams)
		{
			// NoSecurityHandler stands in for "no encryption", so the writer always has a handler.
			PdfSecurityHandler nullSecurityHandler = securityHandler ?? new NoSecurityHandler();
			SaveContext result = new SaveContext(this.randomGenerator.Next(), stream, nullSecurityHandler, false);

			// Numbering starts at 1 because object 0 is the head of the free list.
			long totalObjectCount = 1;
			result.NextObjectNumber = totalObjectCount;

			if (this.infoDictionary != null)
			{
				totalObjectCount = this.infoDictionary.AssignNumber(result, totalObjectCount);
			}

			if (securityHandler != null)
			{
				this.encryptDictionary = securityHandler.CreateEncryptionDictionary();
				totalObjectCount = this.encryptDictionary.AssignNumber(result, totalObjectCount);
			}
			else
			{
				this.encryptDictionary = null;
			}

			Dictionary<IIndirectObject, bool> cosObjCollection = this.catalog.CollectReachableObjects();
			foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
			{
				totalObjectCount = kvp.Key.AssignObjectNumber(result, totalObjectCount);
			}

			// One offset slot for each assigned object number, plus slot 0.
			result.Offsets = new long[(totalObjectCount - result.NextObjectNumber) + 1];

			if (this.infoDictionary != null)
			{
				this.infoDictionary.WriteTo(result, this.infoDictionary.ObjectNumber);
			}

			if (this.encryptDictionary != null)
			{
				// The /Encrypt dictionary itself must not be encrypted. The writer's handler is
				// swapped out while it is written and then restored.
				PdfSecurityHandler origNullSecurityHandler = result.SecurityHandler;
				result.SecurityHandler = new NoSecurityHandler();

				this.encryptDictionary.WriteTo(result, this.encryptDictionary.ObjectNumber);

				result.SecurityHandler = origNullSecurityHandler;
			}

			// Without object streams, the objects are written in the same order in which they were
			// numbered.
			if (!useObjectStreams)
			{
				foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
				{
					kvp.Key.Write(result, kvp.Key.Number);
				}
			}
			else
			{
				List<IIndirectObject> tmpList = new List<IIndirectObject>();
				List<IIndirectObject> tmpStreamsList = new List<IIndirectObject>();

				foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
				{
					// Streams cannot be placed inside object streams, so they are written as plain
					// objects. Only non-stream objects are packed.
					PdfCosStream stream1 = kvp.Key as PdfCosStream;
					if (stream1 != null)
					{
						tmpStreamsList.Add(stream1);
					}
					else
					{
						tmpList.Add(kvp.Key);
					}
				}

				// Object streams are numbered after every other object; totalObjectCount advances
				// past them.
				List<PdfCosStream> objectStreams = this.CreateObjectStreams(result, tmpList, ref totalObjectCount);

				// The offset table is grown to cover the object stream numbers before those
				// streams are written.
				result.ResizeOffsets(totalObjectCount);
				result.NextObjectNumber = totalObjectCount;

				for (int i = 0; i < tmpStreamsList.Count; i++)
				{
					tmpStreamsList[i].Write(result, tmpStreamsList[i].Number);
				}

				for (int i = 0; i < objectStreams.Count; i++)
				{
					objectStreams[i].Write(result, objectStreams[i].Number);
				}
			}
			return result;
		}

		private long WriteXRefTable(SaveContext output)
		{
			long result = output.Stream.Position;

			// /Size and the table count both equal the slot count, including free entry 0.
			string output2 = string.Format(CultureInfo.InvariantCulture, "xref\r\n0 {0}\r\n", output.Offsets.Length);
			PdfTokenWriter.WriteAscii(output.Stream, output2);

			// Entry 0 is the free-list head with generation 65535. Every entry is exactly 20
			// bytes, ending in CR LF.
			PdfTokenWriter.WriteAscii(output.Stream, "0000000000 65535 f\r\n");

			for (int i = 1; i < output.Offsets.Length; i++)
			{
				string position = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", output.Offsets[i]);
				PdfTokenWriter.WriteAscii(output.Stream, position);
			}

			return result;
		}

		private void WriteTrailer(SaveContext output, long startXRefPosition, long prevOffset, byte[] fileID, bool xReferenceStream1_5)
		{
			// The first 16 bytes of fileID become a hex string; a shorter array throws. The same
			// value is used for both ID elements.
			string idString = string.Format(CultureInfo.InvariantCulture, "<{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}>", fileID[0], fileID[1], fileID[2], fileID[3], fileID[4], fileID[5], fileID[6], fileID[7], fileID[8], fileID[9], fileID[10], fileID[11], fileID[12], fileID[13], fileID[14], fileID[15]);

			PdfCosArray id = new PdfCosArray();
			id.Add(new PdfCosRawToken(idString));
			id.Add(new PdfCosRawToken(idString));

			// A classic trailer dictionary is written only for table-based output. Any negative
			// prevOffset, meaning a previous xref stream, or a full 1.5 write leads to a
			// cross-reference stream instead.
			if (prevOffset >= 0 && !xReferenceStream1_5)
			{
				PdfTokenWriter.WriteAscii(output.Stream, "trailer\r\n");

				PdfCosDictionary xReferenceStreamDict = new PdfCosDictionary();
				xReferenceStreamDict[PdfNames.Size] = new PdfCosNumber(output.Offsets.Length);
				xReferenceStreamDict[PdfNames.Root] = this.catalog;
				if (this.infoDictionary != null)
				{
					xReferenceStreamDict[PdfNames.Info] = this.infoDictionary;
				}
				if (this.encryptDictionary != null)
				{
					xReferenceStreamDict[PdfNames.Encrypt] = this.encryptDictionary;
				}
				// Prev is omitted when there is no previous section. The sign flag is removed with
				// Abs.
				if (prevOffset != 0)
				{
					xReferenceStreamDict[PdfNames.Prev] = new PdfCosNumber(System.Math.Abs(prevOffset));
				}
				xReferenceStreamDict[PdfNames.ID] = id;
				xReferenceStreamDict.WriteTo(output, 0);
			}
			else
			{
				PdfCosStream xReferenceStream = null;

				if (xReferenceStream1_5)
				{
					xReferenceStream = this.CreateFullXRefStream(output);
					if (this.encryptDictionary != null)
					{
						xReferenceStream[PdfNames.Encrypt] = this.encryptDictionary;
					}

					// The xref stream is the last object written, so its start becomes the
					// startxref value.
					startXRefPosition = output.Stream.Position;
				}
				else
				{
					xReferenceStream = this.CreateXRefStream(output);
					if (this.encryptDictionary != null)
					{
						xReferenceStream[PdfNames.Encrypt] = this.encryptDictionary;
					}
				}

				xReferenceStream[PdfNames.Root] = this.catalog;
				xReferenceStream[PdfNames.Size] = new PdfCosNumber(output.Offsets.Length);
				if (prevOffset != 0)
				{
					xReferenceStream[PdfNames.Prev] = new PdfCosNumber(System.Math.Abs(prevOffset));
				}
				xReferenceStream[PdfNames.ID] = id;

				xReferenceStream.WriteTo(output, 0);
			}

			PdfTokenWriter.WriteAscii(output.Stream, "\r\nstartxref\r\n");
			// The startxref offset is written as a number, followed by the end-of-file marker.
			PdfTokenWriter.WriteNumber(output.Stream, new double[] { startXRefPosition });
			PdfTokenWriter.WriteAscii(output.Stream, "\r\n%%EOF\r\n");
		}

		internal SaveContext BeginWrite(Stream output, PdfSecurityHandler securityHandler, long totalIndirectObejctCount)
		{
			bool writePdfHeader = true;
			// The PDF header is written only when numbering starts at 1, which means this is the
			// first part of a new file.
			if (totalIndirectObejctCount == 1)
			{
				this.WriteHeader(output);
				writePdfHeader = false;
			}

			if (securityHandler != null)
			{
				this.encryptDictionary = securityHandler.CreateEncryptionDictionary();
			}
			else
			{
				this.encryptDictionary = null;
			}

			Random random = new Random();
			PdfSecurityHandler localHandler = securityHandler ?? new NoSecurityHandler();
			SaveContext result = new PdfDocumentSteamExtension(random.Next(), output, localHandler, writePdfHeader);

			PdfCosDictionaryContainer pageTree = this.catalog[PdfNames.Pages] as PdfCosDictionaryContainer;

			// Only the page tree is numbered here. FinishWrite continues from NextObjectNumber to
			// number the rest.
			totalIndirectObejctCount = pageTree.AssignNumber(result, totalIndirectObejctCount);

			result.NextObjectNumber = totalIndirectObejctCount;

			return result;
		}

		internal void FinishWrite(SaveContext stream, byte[] fileID)
		{
			long totalObjectCount = stream.NextObjectNumber;

			if (this.infoDictionary != null)
			{
				totalObjectCount = this.infoDictionary.AssignNumber(stream, totalObjectCount);
			}

			if (this.encryptDictionary != null)
			{
				totalObjectCount = this.encryptDictionary.AssignNumber(stream, totalObjectCount);
			}

			Dictionary<IIndirectObject, bool> cosObjCollection = this.catalog.CollectReachableObjects();

			foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
			{
				totalObjectCount = kvp.Key.AssignObjectNumber(stream, totalObjectCount);
			}

			// The table is sized to the last assigned number, because totalObjectCount is one past
			// it.
			stream.ResizeOffsets(totalObjectCount - 1);

			if (this.infoDictionary != null)
			{
				this.infoDictionary.WriteTo(stream, this.infoDictionary.ObjectNumber);
			}

			if (this.encryptDictionary != null)
			{
				PdfSecurityHandler origNullSecurityHandler = stream.SecurityHandler;
				stream.SecurityHandler = new NoSecurityHandler();

				this.encryptDictionary.WriteTo(stream, this.encryptDictionary.ObjectNumber);

				stream.SecurityHandler = origNullSecurityHandler;
			}

			foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
			{
				kvp.Key.Write(stream, kvp.Key.Number);
			}

			long startXRefPosition = 0;
			// Depending on the writer's flag, either sparse subsections are written or a single
			// contiguous table.
			if (stream.IncrementalUpdate)
			{
				startXRefPosition = this.WriteXRefSubsections(stream, this.previousXRefOffset < 0);
			}
			else
			{
				startXRefPosition = this.WriteXRefTable(stream);
			}

			this.WriteTrailer(stream, startXRefPosition, this.previousXRefOffset, fileID, false);
		}

		/// <summary>
		/// Updates the file by adding the cross-reference table and a file trailer and then saving to the stream.
		/// </summary>
		/// <param name="output">The stream to write the PDF document to.</param>
		/// <param name="fileID">A fileID to be used in a trailer.</param>
		/// <param name="securityHandler">A security handler of the document. If null the document will not be encrypted after save.</param>
		/// <param name="startXRefPosition">The first object number to assign to the updated objects.</param>
		internal void WriteIncrementalUpdate(Stream output, byte[] fileID, PdfSecurityHandler securityHandler, long startXRefPosition)
		{
			// File trailer must be separated from the last section of the document's body by an EOL marker.
			output.Seek(0, SeekOrigin.End);
			// A single LF byte is enough to meet the EOL requirement.
			output.WriteByte((byte)10);

			SaveContext stream = this.WriteIncrementalBody(output, securityHandler, startXRefPosition);

			long startXRefPosition2 = this.WriteXRefSubsections(stream, this.previousXRefOffset < 0);
			this.WriteTrailer(stream, startXRefPosition2, this.previousXRefOffset, fileID, false);
		}

		private SaveContext WriteIncrementalBody(Stream output, PdfSecurityHandler securityHandler, long totalObjectCount)
		{
			Random random = new Random();
			PdfSecurityHandler localHandler = securityHandler ?? new NoSecurityHandler();
			SaveContext result = new SaveContext(random.Next(), output, localHandler, true);

			result.NextObjectNumber = totalObjectCount;

			if (this.infoDictionary != null)
			{
				totalObjectCount = this.infoDictionary.AssignNumber(result, totalObjectCount);
			}

			Dictionary<IIndirectObject, bool> cosObjCollection = this.catalog.CollectReachableObjects();

			foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
			{
				totalObjectCount = kvp.Key.AssignObjectNumber(result, totalObjectCount);
			}

			// Objects that are not renumbered keep their old numbers. Their offset slots stay 0,
			// which leaves gaps in the subsections.
			result.NextObjectNumber = totalObjectCount;
			//some pdf files may contain xref tables without mention of index 0 which is a head of free object list.
			//we should increment last index to include it.
			if (this.previousXRefOffset < 0)
			{
				totalObjectCount++;
			}

			// The array length is the next free number, so each new number has a slot. Example:
			// with numbers 40 to 44, the length is 45 (46 when the previous section was an xref
			// stream).
			result.Offsets = new long[totalObjectCount];

			if (this.infoDictionary != null)
			{
				this.infoDictionary.WriteTo(result, this.infoDictionary.ObjectNumber);
			}

			foreach (KeyValuePair<IIndirectObject, bool> kvp in cosObjCollection)
			{
				kvp.Key.Write(result, kvp.Key.Number);
			}
			return result;
		}

		private long WriteXRefSubsections(SaveContext output, bool xReferenceStream1_5)
		{
			long result = output.Stream.Position;

			// For a cross-reference stream nothing is written here. The returned position is where
			// WriteTrailer will write the stream.
			if (!xReferenceStream1_5)
			{
				PdfTokenWriter.WriteAscii(output.Stream, "xref\n");

				for (int i = 1; i < output.Offsets.Length; i++)
				{
					// search for the next chunk of used objects.
					if (output.Offsets[i] != 0)
					{
						int subCount = 0;
						for (int j = i; j < output.Offsets.Length && output.Offsets[j] != 0; j++)
						{
							subCount++;
						}

						string subSection = string.Format(CultureInfo.InvariantCulture, "{0} {1}\n", i, subCount);
						PdfTokenWriter.WriteAscii(output.Stream, subSection);
						for (int j = i; j < i + subCount; j++)
						{
							string position = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", output.Offsets[j]);
							PdfTokenWriter.WriteAscii(output.Stream, position);
						}
						// Together with the loop's i++, this also skips the zero slot that ended
						// the run.
						i += subCount;
					}
				}

				// Only the 5-byte "xref\n" was written, so there were no entries. An empty "0 0"
				// subsection keeps the table well formed.
				if ((output.Stream.Position - result) <= 5)
				{
					PdfTokenWriter.WriteAscii(output.Stream, "0 0\n");
				}
			}
			return result;
		}

		/// <summary>
		/// Fills the whole array from the low bytes upward. Higher bytes of value that do not fit
		/// are dropped. Example: 65535 into 2 bytes gives FF FF.
		/// </summary>
		private void WriteBigEndian(long value, byte[] bytes)
		{
			byte b = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				b = (byte)(value & 0xFF);
				bytes[bytes.Length - i - 1] = b;
				value >>= 8;
			}
		}

		private PdfCosStream CreateFullXRefStream(SaveContext stream)
		{
			// The field width comes from the second-to-last slot, taken as the largest offset.
			// Example: 70000 needs 3 bytes.
			long valueToCheck = stream.Offsets[stream.Offsets.Length - 2];
			int sizeOfType2Field1 = 0;
			while (valueToCheck > 0)
			{
				valueToCheck = valueToCheck >> 8;
				sizeOfType2Field1++;
			}

			byte[] bytes = new byte[sizeOfType2Field1];

			PdfBlockStream contents = new PdfBlockStream();
			// Entry 0 is the free-list head: type 0, generation 65535 and 0 in the last field.
			contents.WriteByte(0);
			this.WriteBigEndian(65535, bytes);
			contents.Write(bytes, 0, sizeOfType2Field1);
			contents.WriteByte(0);

			byte type = 0;
			byte field3 = 0;
			for (int i = 1; i < stream.Offsets.Length; i++)
			{
				type = 1;
				field3 = 0;

				long objOffset = stream.Offsets[i];
				// Negative slots are objects placed in object streams. The high part is the stream
				// number and the low byte is the index in it. Example: -1795 gives stream 7, index
				// 3.
				if (objOffset < 0)
				{
					objOffset = -objOffset;
					field3 = (byte)(objOffset & 0xFF);
					objOffset = objOffset >> 8;
					type = 2;
				}
				contents.WriteByte(type);
				this.WriteBigEndian(objOffset, bytes);
				contents.Write(bytes, 0, sizeOfType2Field1);
				contents.WriteByte(field3);
			}

			PdfCosStream result = new PdfCosStream();
			// The xref stream takes the next object number. /Size is read from Offsets
			// afterwards, so it does not count this object.
			stream.NextObjectNumber = result.AssignNumber(stream, stream.NextObjectNumber);
			result.InternalStream = StreamFilters.FlateCompress(contents);
			result[PdfNames.Filter] = PdfNames.FlateDecode;
			result[PdfNames.Type] = PdfNames.XRef;
			// W is 1, width, 1: type, offset or stream number, then generation or index.
			result[PdfNames.W] = new PdfCosArray(new double[] { 1, sizeOfType2Field1, 1 });
			PdfCosArray indexArray = new PdfCosArray();
			indexArray.Add(new PdfCosNumber(0));
			indexArray.Add(new PdfCosNumber(stream.Offsets.Length));
			result[PdfNames.Index] = indexArray;

			if (this.infoDictionary != null)
			{
				result[PdfNames.Info] = this.infoDictionary;
			}

			return result;
		}

		private PdfCosStream CreateXRefStream(SaveContext stream)
		{
			long valueToCheck = stream.Offsets[stream.Offsets.Length - 2];
			int sizeOfType2Field1 = 0;
			while (valueToCheck > 0)
			{
				valueToCheck = valueToCheck >> 8;
				sizeOfType2Field1++;
			}

			byte[] bytes = new byte[sizeOfType2Field1];

			PdfCosArray index = new PdfCosArray();

			PdfBlockStream contents = new PdfBlockStream();

			// Only written objects get entries. /Index lists each run as a start and count pair,
			// as in WriteXRefSubsections.
			for (int i = 1; i < stream.Offsets.Length; i++)
			{
				// search for the next chunk of used objects.
				if (stream.Offsets[i] != 0)
				{
					int subCount = 0;
					for (int j = i; j < stream.Offsets.Length && stream.Offsets[j] != 0; j++)
					{
						subCount++;
					}

					index.Add(new PdfCosNumber(i));
					index.Add(new PdfCosNumber(subCount));

					for (int j = i; j < i + subCount; j++)
					{
						// Every entry here is type 1 (in-file offset) with generation 0.
						contents.WriteByte(1);

						long objOffset = stream.Offsets[j];
						this.WriteBigEndian(objOffset, bytes);
						contents.Write(bytes, 0, sizeOfType2Field1);
						contents.WriteByte(0);
					}
					i += subCount;
				}
			}

			PdfCosStream result = new PdfCosStream();
			stream.NextObjectNumber = result.AssignNumber(stream, stream.NextObjectNumber);

			result.InternalStream = StreamFilters.FlateCompress(contents);
			result[PdfNames.Filter] = PdfNames.FlateDecode;
			result[PdfNames.Type] = PdfNames.XRef;
			result[PdfNames.W] = new PdfCosArray(new double[] { 1, sizeOfType2Field1, 1 });
			result[PdfNames.Index] = index;

			if (this.infoDictionary != null)
			{
				result[PdfNames.Info] = this.infoDictionary;
			}

			return result;
		}

		/// <summary>
		/// Moves objects into object streams and updates the cross reference table.
		/// Returns list of generated objects streams.
		/// </summary>
		/// <param name="stream">The writer whose cross reference table is updated.</param>
		/// <param name="cosObjs">List of objects which should be moved into object streams.</param>
		/// <param name="objStreamNumber">The object number of the next object stream.</param>
		private List<PdfCosStream> CreateObjectStreams(SaveContext stream, List<IIndirectObject> cosObjs, ref long objStreamNumber)
		{
			List<PdfCosStream> outputStreams = new List<PdfCosStream>();

			int objsInCurrentObjStm = 0;

			PdfBlockStream objStmStream = new PdfBlockStream();
			SaveContext objStmDocWritter = new SaveContext(this.randomGenerator.Next(), objStmStream, new NoSecurityHandler(), false);

			StringBuilder objAndStmOffsetsSb = new StringBuilder();

			for (int i = 0; i < cosObjs.Count; i++)
			{
				// The header of an object stream holds "number offset" pairs. The offset is
				// relative to the start of the object data, and /First gives the header's byte
				// length.
				objAndStmOffsetsSb.AppendFormat("{0} {1} ", cosObjs[i].Number, objStmStream.Position);

				PdfCosDictionaryContainer tmpDictionary = cosObjs[i] as PdfCosDictionaryContainer;
				// Every non-stream object is assumed to be a dictionary container. Any other kind
				// makes tmpDictionary null.
				tmpDictionary.WriteDictionary(objStmDocWritter, 0);

				// now save the offset where the object is going to be written (type 2)
				stream.Offsets[cosObjs[i].Number] = -((objStreamNumber << 8) + objsInCurrentObjStm);

				objsInCurrentObjStm++;

				// The index must fit the one-byte third field, so a stream is closed after 256
				// objects (indices 0 to 255) or at the last object.
				if (objsInCurrentObjStm > 255 || i == cosObjs.Count - 1)
				{
					PdfCosStream objectStream = new PdfCosStream();
					PdfBlockStream blockStream = new PdfBlockStream();
					FlateStreamCompressor stringWriter = new FlateStreamCompressor(blockStream);
					byte[] bytes = WinAnsiEncoding.Instance.Encode(objAndStmOffsetsSb.ToString());
					stringWriter.Write(new MemoryStream(bytes));
					objStmStream.Position = 0;
					stringWriter.Write(objStmStream);
					stringWriter.Finish();

					objectStream.InternalStream = blockStream;
					objectStream[PdfNames.Type] = PdfNames.ObjStm;
					objectStream[PdfNames.Filter] = PdfNames.FlateDecode;
					objectStream[PdfNames.N] = new PdfCosNumber(objsInCurrentObjStm);
					// The header is ASCII, so its character count equals its byte length.
					objectStream[PdfNames.First] = new PdfCosNumber(objAndStmOffsetsSb.Length);

					objectStream.AssignObjectNumber(objStmDocWritter, objStreamNumber);
					outputStreams.Add(objectStream);

					//reset object streams writer for next object stream
					objStmStream.SetLength(0);
					objsInCurrentObjStm = 0;
					objStreamNumber = objStreamNumber + 1;
					objAndStmOffsetsSb.Remove(0, objAndStmOffsetsSb.Length);
				}
			}
			return outputStreams;
		}
	}
}
