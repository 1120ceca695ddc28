using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents viewer preferences information.
    /// </summary>
    public class PdfViewerPreferences
    {
        /// <summary>
        /// Each getter returns the shown default when its entry is missing, so reading never adds
        /// keys.
        /// </summary>
        private PdfCosDictionary dictionary;

        /// <summary>
        /// Creates instance of PdfViewerPreferences.
        /// </summary>
        public PdfViewerPreferences()
            : this(new PdfCosDictionary())
        {
        }

        internal PdfViewerPreferences(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Gets value of internal PdfCosDictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the viewer should hide the toolbar.
        /// </summary>
        public bool HideToolbar
        {
            get
            {
                return dictionary.GetEntryAsBool("/HideToolbar", false);
            }
            set
            {
                dictionary[PdfNames.HideToolbar] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the viewer should hide the menu bar.
        /// </summary>
        public bool HideMenubar
        {
            get
            {
                return dictionary.GetEntryAsBool("/HideMenubar", false);
            }
            set
            {
                dictionary[PdfNames.HideMenubar] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the viewer should hide user interface elements.
        /// </summary>
        public bool HideWindowUI
        {
            get
            {
                return dictionary.GetEntryAsBool("/HideWindowUI", false);
            }
            set
            {
                dictionary[PdfNames.HideWindowUI] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the viewer should resize the window to fit the page size.
        /// </summary>
        public bool FitWindow
        {
            get
            {
                return dictionary.GetEntryAsBool("/FitWindow", false);
            }
            set
            {
                dictionary[PdfNames.FitWindow] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the viewer should position its window in the center of the screen.
        /// </summary>
        public bool CenterWindow
        {
            get
            {
                return dictionary.GetEntryAsBool("/CenterWindow", false);
            }
            set
            {
                dictionary[PdfNames.CenterWindow] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether window's title bar should display the documents title.
        /// </summary>
        public bool DisplayDocumentTitle
        {
            get
            {
                return dictionary.GetEntryAsBool("/DisplayDocTitle", false);
            }
            set
            {
                dictionary[PdfNames.DisplayDocTitle] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying how the viewer should display the document on exiting full-screen mode.
        /// </summary>
        public PdfDisplayMode NonFullScreenPageMode
        {
            get
            {
                var value = PdfDisplayMode.UseNone;
                // An unrecognised name falls back to UseNone, the same as a missing entry.
                string pageLayout = dictionary.GetEntryAsString("/NonFullScreenPageMode", "/UseNone");
                if (pageLayout == "/UseNone")
                {
                    value = PdfDisplayMode.UseNone;
                }
                else if (pageLayout == "/UseOutlines")
                {
                    value = PdfDisplayMode.UseOutlines;
                }
                else if (pageLayout == "/UseThumbs")
                {
                    value = PdfDisplayMode.UseThumbs;
                }
                else if (pageLayout == "/FullScreen")
                {
                    value = PdfDisplayMode.FullScreen;
                }
                else if (pageLayout == "/UseOC")
                {
                    value = PdfDisplayMode.UseOC;
                }
                else if (pageLayout == "/UseAttachments")
                {
                    value = PdfDisplayMode.UseAttachments;
                }
                return value;
            }
            set
            {
                // Writes only on a change, so setting UseNone on a dictionary with no entry leaves
                // it absent. The stored name is "/" plus the enum member name, so member names
                // must match the PDF names exactly.
                if (this.NonFullScreenPageMode != value)
                {
                    dictionary[PdfNames.NonFullScreenPageMode] =
                        new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets print scaling option that should be selected when print dialog is displayed.
        /// </summary>
        public PdfPrintScaling PrintScaling
        {
            get
            {
                var value = PdfPrintScaling.AppDefault;
                // Any name other than /None reads back as AppDefault.
                string printScaling = dictionary.GetEntryAsString("/PrintScaling", "/AppDefault");
                if (printScaling == "/AppDefault")
                {
                    value = PdfPrintScaling.AppDefault;
                }
                else if (printScaling == "/None")
                {
                    value = PdfPrintScaling.None;
                }

                return value;
            }
            set
            {
                // Writes only on a change, and relies on the enum member names matching the PDF
                // names just as NonFullScreenPageMode does.
                if (this.PrintScaling != value)
                {
                    dictionary[PdfNames.PrintScaling] =
                        new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        ///  Gets or sets the paper handling option that should be used when printing the file from the print dialog.
        /// </summary>
        public PdfDuplexPrinting DuplexPrinting
        {
            get
            {
                var value = PdfDuplexPrinting.None;
                // Treats a missing entry as /None, which is not a valid Duplex name in the file.
                string duplex = dictionary.GetEntryAsString("/Duplex", "/None");
                if (duplex == "/None")
                {
                    value = PdfDuplexPrinting.None;
                }
                else if (duplex == "/Simplex")
                {
                    value = PdfDuplexPrinting.Simplex;
                }
                else if (duplex == "/DuplexFlipLongEdge")
                {
                    value = PdfDuplexPrinting.DuplexFlipLongEdge;
                }
                else if (duplex == "/DuplexFlipShortEdge")
                {
                    value = PdfDuplexPrinting.DuplexFlipShortEdge;
                }

                return value;
            }
            set
            {
                if (this.DuplexPrinting != value)
                {
                    // None is stored by removing the key and never as a "/None" name.
                    if (value == PdfDuplexPrinting.None)
                    {
                        dictionary[PdfNames.Duplex] = null;
                        return;
                    }

                    dictionary[PdfNames.Duplex] = new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        ///  Gets or sets flag specifying whether the paper source tray should be chosen when PDF page size is being selected.
        /// </summary>
        public bool PickTrayByPdfSize
        {
            get
            {
                return dictionary.GetEntryAsBool("/PickTrayByPDFSize", false);
            }
            set
            {
                dictionary[PdfNames.PickTrayByPDFSize] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        ///  Gets or sets page ranges that should be selected by default when print dialog is displayed.
        /// </summary>
        public int[] PrintPageRange
        {
            get
            {
                int[] pageRange = null;

                // Gives null when the entry is missing or is not an array.
                var array = dictionary[PdfNames.PrintPageRange] as PdfCosArray;
                if (array != null)
                {
                    pageRange = array.ConnectNode();
                }

                return pageRange;
            }
            set
            {
                if (value == null)
                {
                    dictionary[PdfNames.PrintPageRange] = null;
                    return;
                }

                // Entries are first/last page pairs, so {1, 3, 5, 5} selects pages 1 to 3 and page
                // 5. An odd length is rejected.
                if (value.Length % 2 == 1)
                {
                    throw new System.ArgumentException("PrintPageRange array must have an even number of elements.");
                }

                // Only the count is checked, so the page values and their order are stored as they
                // are given.
                dictionary[PdfNames.PrintPageRange] = new PdfCosArray(value);
            }
        }

        /// <summary>
        ///  Gets or sets default number of copies that should be set when print dialog is displayed.
        /// </summary>
        public int NumberOfCopies
        {
            get
            {
                // A missing entry reads as 1 copy.
                return dictionary.GetEntryAsInt("/NumCopies", 1);
            }
            set
            {
                // No range check is done here, so 0 or a negative value is written as it is given.
                dictionary[PdfNames.NumCopies] = new PdfCosNumber(value);
            }
        }
    }
}
