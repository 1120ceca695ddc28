/*
 * Opens or creates a PDF portfolio: a document whose catalog carries a /Collection dictionary and
 * whose embedded files are its items. Both constructors run InitDocument. It fills id with 16
 * random bytes, writes a version extension, sets the page mode to show attachments and removes
 * /Perms. It then makes sure at least one page exists and builds the item list and the collection
 * wrapper from the catalog. Display mode, startup document, sort, attribute definitions and
 * folders are read and written through that wrapper, and Save rewrites the embedded-file names
 * with folder prefixes and re-sorts them before writing.
 */
using System;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Pcl;
using ResourceEditor = Mivoza.Pdf.Pcl.PdfPortfolioDictionary;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolio : PdfDocument
    {
        /// <summary>
        /// Wraps the catalog's /Collection dictionary; InitCollection always sets it, either by
        /// loading the existing dictionary or by creating a new one.
        /// </summary>
        private ResourceEditor m_Collection;
        /// <summary>
        /// The extension last assigned through VersionExtension; it is compared by reference to
        /// skip repeated assignments.
        /// </summary>
        private PdfVersionExtension m_Extensions;
        /// <summary>
        /// Items built from the catalog's embedded files; its CosArray holds keys and file entries
        /// in pairs.
        /// </summary>
        private PdfPortfolioItemCollection m_Files;

        public PdfPortfolio()
        {
            pdfFile = new PdfFile();
            // For a new, empty file, InitDocument creates the page tree and the /Collection
            // dictionary.
            InitDocument(pdfFile);
        }

        public PdfPortfolio(Stream stream)
            : this(stream, null)
        {
        }

        public PdfPortfolio(Stream stream, string password)
        {
            // The password is passed to the file reader; the single-argument constructor passes
            // null.
            pdfFile = new PdfFile(stream, password, null);
            InitDocument(pdfFile);
        }

        public PdfVersion PdfVersion
        {
            get
            {
                // Reads the catalog's /Version name; a missing entry or a name not listed below
                // yields Unknown.
                PdfVersion version = PdfVersion.Unknown;
                string versionName = ListGroup.Catalog.GetEntryAsString("/Version", "");

                switch (versionName)
                {
                    case "/1.0":
                    {
                        version = PdfVersion.Version10;
                        break;
                    }
                    case "/1.1":
                    {
                        version = PdfVersion.Version11;
                        break;
                    }
                    case "/1.2":
                    {
                        version = PdfVersion.Version12;
                        break;
                    }
                    case "/1.3":
                    {
                        version = PdfVersion.Version13;
                        break;
                    }
                    case "/1.4":
                    {
                        version = PdfVersion.Version14;
                        break;
                    }
                    case "/1.5":
                    {
                        version = PdfVersion.Version15;
                        break;
                    }
                    case "/1.6":
                    {
                        version = PdfVersion.Version16;
                        break;
                    }
                    case "/1.7":
                    {
                        version = PdfVersion.Version17;
                        break;
                    }
                }

                return version;
            }
            set
            {
                // Unknown is rejected; any other value not matched below is written as /1.4.
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                string version = "/1.4";
                switch (value)
                {
                    case PdfVersion.Version10:
                    {
                        version = "/1.0";
                        break;
                    }
                    case PdfVersion.Version11:
                    {
                        version = "/1.1";
                        break;
                    }
                    case PdfVersion.Version12:
                    {
                        version = "/1.2";
                        break;
                    }
                    case PdfVersion.Version13:
                    {
                        version = "/1.3";
                        break;
                    }
                    case PdfVersion.Version14:
                    {
                        version = "/1.4";
                        break;
                    }
                    case PdfVersion.Version15:
                    {
                        version = "/1.5";
                        break;
                    }
                    case PdfVersion.Version16:
                    {
                        version = "/1.6";
                        break;
                    }
                    case PdfVersion.Version17:
                    {
                        version = "/1.7";
                        break;
                    }
                }

                ListGroup.Catalog[PdfNames.Version] = new PdfCosName(version);
            }
        }

        public PdfVersionExtension VersionExtension
        {
            get
            {
                return m_Extensions;
            }
            set
            {
                // Acts only when a different instance is assigned.
                if (m_Extensions != value)
                {
                    m_Extensions = value;
                    if (m_Extensions != null)
                    {
                        PdfCosDictionary cosExtensions = ListGroup.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (cosExtensions == null)
                        {
                            cosExtensions = new PdfCosDictionary();
                            ListGroup.Catalog[PdfNames.Extensions] = cosExtensions;
                        }

                        // With no existing ADBE entry, the extension's own dictionary is stored,
                        // so later changes to that object show in the catalog. Otherwise only
                        // ExtensionLevel and BaseVersion are copied into the existing dictionary.
                        PdfCosDictionary adbeDictionary = cosExtensions[PdfNames.ADBE] as PdfCosDictionary;

                        if (adbeDictionary == null)
                        {
                            cosExtensions[PdfNames.ADBE] = m_Extensions.CosDictionary;
                        }
                        else
                        {
                            adbeDictionary[PdfNames.ExtensionLevel] =
                                m_Extensions.CosDictionary[PdfNames.ExtensionLevel];

                            adbeDictionary[PdfNames.BaseVersion] =
                                m_Extensions.CosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        // Assigning null sets the ADBE entry's ExtensionLevel and BaseVersion to
                        // null and leaves the ADBE and /Extensions dictionaries in place.
                        PdfCosDictionary cosExtensions = ListGroup.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (cosExtensions != null)
                        {
                            PdfCosDictionary adbeDictionary = cosExtensions[PdfNames.ADBE] as PdfCosDictionary;

                            if (adbeDictionary != null)
                            {
                                adbeDictionary[PdfNames.ExtensionLevel] = null;
                                adbeDictionary[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        public PdfPortfolioItemCollection Items
        {
            get
            {
                return m_Files;
            }
        }

        /// <summary>
        /// This property and the four that follow pass straight through to the /Collection wrapper.
        /// </summary>
        public PdfPortfolioDisplayMode DisplayMode
        {
            get
            {
                return m_Collection.LoadPane;
            }
            set
            {
                m_Collection.LoadPane = value;
            }
        }

        public PdfPortfolioItem StartupDocument
        {
            get
            {
                return m_Collection.UncheckDisk;
            }
            set
            {
                m_Collection.UncheckDisk = value;
            }
        }

        public PdfPortfolioSortInformation SortInformation
        {
            get
            {
                return m_Collection.PrintCondition;
            }
            set
            {
                m_Collection.PrintCondition = value;
            }
        }

        public PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get
            {
                return m_Collection.BuildResource;
            }
            set
            {
                m_Collection.BuildResource = value;
            }
        }

        public PdfPortfolioFolderCollection Folders
        {
            get
            {
                return m_Collection.CleanSymbol.Folders;
            }
        }

        /// <summary>
        /// Save calls this before writing.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (m_Collection.CleanSymbol != null)
            {
                int index = 0;
                // Passes a counter starting at 0 by reference to CleanSymbol.PrintCondition.
                m_Collection.CleanSymbol.PrintCondition(ref index);
            }

            // With no items, the catalog's /Names entry is left untouched; otherwise /Names and
            // its EmbeddedFiles entry are created when missing.
            if (m_Files != null && m_Files.Count > 0)
            {
                PdfCosDictionary names = ListGroup.Catalog[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    names = new PdfCosDictionary();
                    ListGroup.Catalog[PdfNames.Names] = names;
                }

                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embeddedFiles == null)
                {
                    embeddedFiles = new PdfCosDictionaryContainer();
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                }

                // CosArray is a flat list of pairs, with the key at an even index and the file
                // entry after it, so item i/2 owns positions i and i+1. Example: with six entries,
                // i = 4 is item 2, whose file entry is at position 5.
                for (int i = 0; i < m_Files.CosArray.Length; i += 2)
                {
                    string folderPrefix = "";

                    // Items in a folder get the key '<' + the folder's LoadPane + '>' + file name,
                    // for example '<3>a.pdf' when LoadPane gives 3. This is the same form
                    // InitCollection parses back; items outside a folder use the bare file name.
                    if (m_Files[i / 2].Folder != null)
                    {
                        folderPrefix = "<" + m_Files[i / 2].Folder.LoadPane + ">";
                    }

                    PdfCosString fileIndex = new PdfCosString(folderPrefix + m_Files[i / 2].FileName);

                    // The new key is stored both on the item and in the array, so both refer to
                    // the same string.
                    m_Files[i / 2].ReplaceEditor = fileIndex;

                    m_Files.CosArray[i] = fileIndex;

                    // When this pair is the startup document's entry, compared by reference, the
                    // collection dictionary's /D entry is set to the new key so it still names the
                    // startup file.
                    if (m_Collection != null && m_Collection.UncheckDisk != null &&
                        m_Files.CosArray[i + 1] ==
                        m_Collection.UncheckDisk.OrderActivity.ToggleControl)
                    {
                        m_Collection.ReplaceEditor[PdfNames.D] = fileIndex;
                    }
                }

                // Sorting comes after the renaming, so the order reflects the prefixed keys; a
                // name tree keeps its Names array in key order.
                m_Files.SortByName();

                embeddedFiles[PdfNames.Names] = m_Files.CosArray;
            }
        }

        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            UpdateFileAttachments();
            // Passes id and the security and compression settings to the writer.
            pdfFile.WriteFile(stream, id, securityHandler, enableObjectCompression);
        }

        protected override void InitDocument(PdfFile stream)
        {
            base.InitDocument(stream);

            Random random = new Random();

            // id holds 16 bytes, each from Random.Next(256), which returns 0 to 255 and so fits a
            // byte.
            id = new byte[16];
            for (int i = 0; i < id.Length; i++)
            {
                id[i] = (byte) random.Next(256);
            }
            // Extension level 3 on base version 1.7, assigned through the property so the
            // catalog's ADBE entry is written.
            PdfVersionExtension ext = new PdfVersionExtension();
            ext.Level = 3;
            ext.PdfVersion = PdfVersion.Version17;

            VersionExtension = ext;
            // With this page mode, a viewer opens the file with the attachments panel shown;
            // /Perms is cleared.
            stream.Catalog[PdfNames.PageMode] = PdfNames.UseAttachments;
            stream.Catalog[PdfNames.Perms] = null;

            InitPages();
            InitCollection();
            // The parser is dropped only after the pages and the collection have been set up from
            // the catalog.
            pdfFile.Parser = null;
        }

        private void InitPages()
        {
            PdfCosDictionary pages = pdfFile.Catalog[PdfNames.Pages] as PdfCosDictionary;
            // A missing /Pages node is created with Type Pages.
            if (pages == null)
            {
                pages = new PdfCosDictionaryContainer();
                pages[PdfNames.Type] = PdfNames.Pages;
                pdfFile.Catalog[PdfNames.Pages] = pages;
            }

            int count = pages.GetEntryAsInt("/Count", 0);
            // With a Count of 0 or no Count, a fresh Kids array holding one blank page is set, so
            // the file always has a page. The page is 612 by 792 points, which is 8.5 by 11 inches
            // at 72 points per inch.
            if (count == 0)
            {
                pages[PdfNames.Count] = new PdfCosNumber(1);
                PdfCosArray kids = new PdfCosArray();
                pages[PdfNames.Kids] = kids;
                PdfCosDictionaryContainer page = new PdfCosDictionaryContainer();
                page[PdfNames.Type] = PdfNames.Page;
                page[PdfNames.MediaBox] = new PdfCosArray(new double[] { 0, 0, 612, 792 });
                page[PdfNames.Resources] = new PdfCosDictionary();
                page[PdfNames.Parent] = pages;
                kids.Add(page);
            }
        }

        private void InitCollection()
        {
            // The item list comes from the catalog whether or not a /Collection exists.
            m_Files = new PdfPortfolioItemCollection(pdfFile.Catalog);

            PdfCosDictionary collection = pdfFile.Catalog[PdfNames.Collection] as PdfCosDictionary;

            if (collection != null)
            {
                m_Collection = new ResourceEditor(collection);
                // /D holds the startup file's key. Each even-index key equal to it makes that item
                // the startup document, so when keys repeat the last match wins.
                string defaultFileName = m_Collection.ReplaceEditor.GetEntryAsString("/D", "");

                if (defaultFileName != "")
                {
                    for (int i = 0; i < m_Files.CosArray.Length; i += 2)
                    {
                        PdfCosString cosFileName = m_Files.CosArray[i] as PdfCosString;
                        if (cosFileName != null && cosFileName.Value == defaultFileName)
                        {
                            m_Collection.UncheckDisk = m_Files[i/2];
                        }
                    }
                }

                #region Folders

                // Folder membership is decoded from keys of the form '<n>name': the text between
                // the first '<' and the first '>' must be non-empty and parse as an integer.
                // Example: '<12>report.pdf' has '<' at 0 and '>' at 3, giving '12' and folder 12
                // through BuildResource; '<>x' and '<a>x' are skipped.
                if (m_Collection.CleanSymbol != null)
                {
                    for (int i = 0; i < m_Files.CosArray.Length; i += 2)
                    {
                        PdfCosString cosFileName = m_Files.CosArray[i] as PdfCosString;
                        if (cosFileName != null)
                        {
                            string fileNameString = cosFileName.Value;

                            int folderStartIndex = fileNameString.IndexOf("<");
                            int folderEndIndex = fileNameString.IndexOf(">");

                            if (folderStartIndex != -1 &&
                                folderEndIndex != -1 &&
                                folderStartIndex < folderEndIndex - 1)
                            {
                                string folderSubstring = fileNameString.Substring(folderStartIndex + 1, folderEndIndex - folderStartIndex - 1);

                                int folderIndex = -1;
                                if (int.TryParse(folderSubstring, NumberStyles.Integer, CultureInfo.InvariantCulture, out folderIndex))
                                {
                                    m_Files[i / 2].Folder = m_Collection.CleanSymbol.BuildResource(folderIndex);
                                }
                            }
                        }
                    }

                    return;
                }

                #endregion
            }
            else
            {
                // Without a /Collection, a new one in Details mode is created and stored in the
                // catalog.
                m_Collection = new ResourceEditor();
                m_Collection.LoadPane = PdfPortfolioDisplayMode.Details;
                pdfFile.Catalog[PdfNames.Collection] = m_Collection.ReplaceEditor;
            }
        }
    }
}
