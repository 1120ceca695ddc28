/*
 * Lays out flow content onto pages that are created on demand inside a private PdfFixedDocument,
 * and exposes that document's settings through forwarding properties. AddContent drives the work:
 * it opens a page when none exists, asks the content to lay itself out from currentY within the
 * margins, draws the part that fits, advances currentY and, on overflow, closes the page and
 * inserts the next one. CreateNewPage raises PageCreated and draws the footer and header through
 * AddContent, while CloseCurrenPageContent raises PageCompleted and compresses the page. Headings
 * are recorded as they arrive, so GenerateTableOfContents must run after all content and before
 * Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents flow document, a document with auto-generated pages. You can add content to it and content will be added to the pages automatically.
    /// </summary>
    public class PdfFlowDocument : PdfDocument
    {
        #region Private fields

        /// <summary>
        /// Stores fixed document.
        /// </summary>
        private PdfFixedDocument workingDocument;

        /// <summary>
        /// Stores document defaults.
        /// </summary>
        private PdfFlowDocumentDefaults documentDefaults;

        /// <summary>
        /// Stores current page defaults.
        /// </summary>
        private PdfFlowPageDefaults pageDefaults;

        /// <summary>
        /// Current page.
        /// </summary>
        private PdfPage currentPage;

        /// <summary>
        /// Set to true, if page's graphics is current.
        /// </summary>
        private bool currentPageGraphicsIsCurrent;

        /// <summary>
        /// Current Y coordinate for content drawing.
        /// </summary>
        private double currentY;

        /// <summary>
        /// Headings content.
        /// </summary>
        private List<PdfFlowHeadingContent> headings;

        /// <summary>
        /// Stores PageCreated event handler.
        /// </summary>
        private event EventHandler<PdfFlowPageCreatedEventArgs> pageCreated;

        /// <summary>
        /// Stores PageCompleted event handler.
        /// </summary>
        private event EventHandler<PdfFlowPageEventArgs> pageCompleted;

        /// <summary>
        /// Stores BeforeContentDraw event handler.
        /// </summary>
        private event EventHandler<PdfFlowContentDrawEventArgs> beforeContentDraw;

        /// <summary>
        /// Stores AfterContentDraw event handler.
        /// </summary>
        private event EventHandler<PdfFlowContentDrawEventArgs> afterContentDraw;

        /// <summary>
        /// Stores flow page header footer collection.
        /// </summary>
        private PdfFlowDocumentHeadersFooters headersFooters;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates PdfFlowDocument class.
        /// </summary>
        public PdfFlowDocument()
            : this(new PdfFlowDocumentDefaults())
        {
            
        }

        /// <summary>
        /// Instantiates PdfFlowDocument class.
        /// </summary>
        /// <param name="documentDefaults">Document defaults.</param>
        public PdfFlowDocument(PdfFlowDocumentDefaults documentDefaults)
        {	
			// Rejects a null defaults object, because every page's size and margins are taken from
			// it later.
			if (documentDefaults == null)
			{
				throw new ArgumentNullException("documentDefaults cannot be null");
			}

            // Kept for the document's lifetime; CreateNewPage reads documentDefaults.PageDefaults
            // again for every page it creates.
            this.documentDefaults = documentDefaults;

            // All pages, named destinations and outline items end up in this fixed document; the
            // flow document only positions content on it.
            workingDocument = new PdfFixedDocument();

            // Working page defaults read by the width and height helpers; CreateNewPage replaces
            // them with a new instance built from the document defaults for each page.
            pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);

            // Every heading passed to AddContent, in insertion order; parent lookup, numbering,
            // the outline and the contents page all read this list.
            headings = new List<PdfFlowHeadingContent>();

            headersFooters = new PdfFlowDocumentHeadersFooters();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets current page available content width.
        /// </summary>
        private double CurrentPageAvailableWidth
        {
            get
            {
                // Content width between the left and right margins, e.g. page width 612 with
                // margins 50 and 50 gives 512. It reads currentPage, so a page must exist.
                return currentPage.Width - pageDefaults.Margins.Left - pageDefaults.Margins.Right;
            }
        }

        /// <summary>
        /// Gets current page available content height.
        /// </summary>
        private double CurrentPageAvailableHeight
        {
            get
            {
                // Height left from currentY down to the bottom margin, e.g. 792 - 100 - 50 = 642;
                // it shrinks as AddContent advances currentY and turns negative once currentY
                // passes the margin.
                return currentPage.Height - currentY - pageDefaults.Margins.Bottom;
            }
        }

        /// <summary>
        /// Creates new page and adds it to fixed document.
        /// </summary>
        /// <param name="pagePosition">Page position in document, where new page should be added.</param>
        private void CreateNewPage(int pagePosition)
        {
            // Each page gets a new page-defaults instance built from the document defaults, and
            // that instance is the one handed to PageCreated handlers.
            pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);

            currentPage = new PdfPage();
            // Inserted at the given index rather than appended, so overflow pages land directly
            // after the current page and contents pages can sit in the middle of the document.
            workingDocument.Pages.Insert(pagePosition, currentPage);
            currentPage.Width = pageDefaults.Width;
            currentPage.Height = pageDefaults.Height;
            currentPage.Rotation = pageDefaults.Rotation;

            if (pageCreated != null)
            {
                // Size and rotation are captured before the handlers run; afterwards each value
                // the handlers left unchanged on the page is taken from pageDefaults. A handler
                // can therefore change the page directly, which wins, or change the defaults
                // passed in the event args.
                double tempCurrentPageWidth = currentPage.Width;
                double tempCurrentPageHeight = currentPage.Height;
                int tempCurrentPageRotation = currentPage.Rotation;

                PdfFlowPageCreatedEventArgs e = new PdfFlowPageCreatedEventArgs(currentPage, pageDefaults);

                pageCreated(this, e);

                if (tempCurrentPageWidth == currentPage.Width) currentPage.Width = pageDefaults.Width;
                if (tempCurrentPageHeight == currentPage.Height) currentPage.Height = pageDefaults.Height;
                if (tempCurrentPageRotation == currentPage.Rotation) currentPage.Rotation = pageDefaults.Rotation;
            }

            // Set after the event, so a top margin changed by a handler applies; the header drawn
            // next may move it further down.
            currentY = pageDefaults.Margins.Top;

            // False means the page is open; CloseCurrentPage, StartNewPage and Save only close a
            // page while this flag is false.
            currentPageGraphicsIsCurrent = false;

            // Needs currentPage, currentY and pageDefaults already set for this page, because the
            // footer and header are drawn on it through AddContent.
            UpdateHeaderFooters(currentPage);
        }

        /// <summary>
        /// Closes current page.
        /// </summary>
        private void CloseCurrenPageContent()
        {
            // No page has been created yet, so there is nothing to close.
            if (currentPage == null)
            {
                return;
            }

            // Marked closed before the event runs, so later calls from CloseCurrentPage,
            // StartNewPage or Save skip this page.
            currentPageGraphicsIsCurrent = true;

            if (pageCompleted != null)
            {
                PdfFlowPageEventArgs e = new PdfFlowPageEventArgs(currentPage);

                pageCompleted(this, e);
            }

            // Runs after the PageCompleted handlers have had the page.
            currentPage.Graphics.Compress();
        }

        /// <summary>
        /// Draws the footer first and then the header on a newly created page, leaving currentY
        /// where the body content starts.
        /// </summary>
        private void UpdateHeaderFooters(PdfPage pdfPage)
        {
            bool isMainPage = (workingDocument.Pages.IndexOf(pdfPage) == 0);
            // Index 0 selects the first-page variants and odd indexes the even-page ones, because
            // index 1 is page number 2; e.g. index 3, page 4, uses the even-page header and
            // footer.
            bool isEvenPage = (workingDocument.Pages.IndexOf(pdfPage) % 2) == 1;

            PdfFlowDocumentFooter curretFooter = headersFooters.GetDocumentFooter(isMainPage, isEvenPage);
            if (curretFooter != null)
            {
                // The page's bottom margin is swapped for the footer's own margin while the footer
                // is drawn, so its available height reaches down to it; the original is restored
                // afterwards.
                double footerMargin = pageDefaults.Margins.Bottom;
                pageDefaults.Margins.Bottom = curretFooter.BottomMargin;

                double footerHeight = 0d;
                for (int i = 0; i < curretFooter.Content.Count; i++)
                {
                    // Footer height is the sum of every item's height at the body width; it is
                    // measured before drawing so the footer can be anchored to the bottom.
                    footerHeight += curretFooter.Content[i].GetContentHeight(CurrentPageAvailableWidth);
                }

                // Places the footer so it ends just above its bottom margin with 0.2 of slack:
                // page height 792, footer margin 20 and footer height 30 give currentY = 741.8.
                currentY = pdfPage.Height - curretFooter.BottomMargin - footerHeight - 0.2d;

                for (int i = 0; i < curretFooter.Content.Count; i++)
                {
                    // Drawn through AddContent, so the draw events fire for footer items as well,
                    // and each item's layout is reset before it is drawn again on the next page.
                    AddContent(curretFooter.Content[i]);
                }

                pageDefaults.Margins.Bottom = footerMargin;

                // Footer drawing moved currentY, so it is reset before the header and the body
                // start from the top.
                currentY = pageDefaults.Margins.Top;
            }

            PdfFlowDocumentHeader currentHeader = headersFooters.GetDocumentHeader(isMainPage, isEvenPage);
            if (currentHeader != null)
            {
                // The header starts at its own top margin, independent of the page's top margin.
                currentY = currentHeader.TopMargin;

                for (int i = 0; i < currentHeader.Content.Count; i++)
                {
                    AddContent(currentHeader.Content[i]);
                }

                // A header ending above the page's top margin still leaves the body at the margin;
                // a taller header pushes the body down, e.g. a header ending at 90 with top margin
                // 72 leaves currentY at 90.
                if (currentY < pageDefaults.Margins.Top)
                {
                    currentY = pageDefaults.Margins.Top;
                }
            }
        }

        /// <summary>
        /// Computes the heading's hierarchical number, one entry per level, and inserts a numbering
        /// block before its text. AddContent has already appended this heading, so the backward
        /// search starts at the entry before it.
        /// </summary>
        private void GenerateHeadingPageNumber(PdfFlowHeadingContent headingContent)
        {
            int tempHeadingIndex = 0;

            bool equalLevelBookmarkFound = false;
            bool highLevelBookmarkFound = false;

            // Walks back to the nearest earlier heading that either has the same level and is
            // auto-numbered, or has a smaller level; same-level headings without auto-numbering
            // are passed over.
            for (tempHeadingIndex = headings.Count - 2; tempHeadingIndex >= 0; tempHeadingIndex--)
            {
                if (headings[tempHeadingIndex].Level == headingContent.Level &&
                    headings[tempHeadingIndex].AutoNumber)
                {
                    equalLevelBookmarkFound = true;
                    break;
                }
                else if (headings[tempHeadingIndex].Level < headingContent.Level)
                {
                    highLevelBookmarkFound = true;
                    break;
                }
            }

            // One slot per level, so a level 3 heading gets an array of length 3.
            headingContent.NumberingLevels = new int[headingContent.Level];

            if (highLevelBookmarkFound || equalLevelBookmarkFound)
            {
                // Starts from the found heading's numbers: a same-level match fills every slot, a
                // smaller-level match only its shorter prefix.
                Array.Copy(headings[tempHeadingIndex].NumberingLevels, headingContent.NumberingLevels, headings[tempHeadingIndex].NumberingLevels.Length);

                if (highLevelBookmarkFound)
                {
                    // Below a parent the remaining levels restart at 1: a parent numbered [2]
                    // followed by a level 3 heading yields [2, 1, 1].
                    for (tempHeadingIndex = headings[tempHeadingIndex].NumberingLevels.Length; tempHeadingIndex < headingContent.NumberingLevels.Length; tempHeadingIndex++)
                    {
                        headingContent.NumberingLevels[tempHeadingIndex] = 1;
                    }
                }
                else
                {
                    // A sibling continues the sequence in the last slot: [2, 3] becomes [2, 4].
                    headingContent.NumberingLevels[headingContent.Level - 1]++;
                }
            }
            else
            {
                // With no earlier sibling or parent every level starts at 1, e.g. [1, 1] for a
                // first heading at level 2.
                for (tempHeadingIndex = 0; tempHeadingIndex < headingContent.NumberingLevels.Length; tempHeadingIndex++)
                {
                    headingContent.NumberingLevels[tempHeadingIndex] = 1;
                }
            }

            // The new block is built from the first block of the first paragraph, which the code
            // takes as a PdfFormattedTextBlock; its text becomes NumberingSeparator plus a space,
            // and it is inserted ahead of the heading text.
            PdfFormattedTextBlock numderingBlock = new PdfFormattedTextBlock(headingContent.Content.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);
            numderingBlock.Text = headingContent.NumberingSeparator + " ";
            headingContent.Content.Paragraphs[0].Blocks.Insert(0, numderingBlock);
        }

        /// <summary>
        /// Adds one outline item per heading within the level limit, each pointing at the named
        /// destination AddContent registered for it; a limit of 0 includes every level.
        /// </summary>
        private void UpdateDocumentOutline(PdfFlowDocumentTOCSettings tocSettings)
        {
            //add bookmarks
            Dictionary<PdfFlowHeadingContent, PdfOutlineItem> outlineBookmarks = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();

            PdfOutlineItemCollection currentOutlineItems = null;

            for (int i = 0; i < headings.Count; i++)
            {
                if (headings[i].Level <= tocSettings.MaxHeadingLevelForDocumentOutline ||
                    tocSettings.MaxHeadingLevelForDocumentOutline == 0)
                {
                    // Reset to the root on each pass so a top-level heading is not added under the
                    // previous heading's item.
                    currentOutlineItems = workingDocument.Outline;
                    PdfOutlineItem outlineItem = new PdfOutlineItem();
                    outlineItem.Title = headings[i].ToString();

                    PdfNamedDestination outlineItemDestination = new PdfNamedDestination();
                    outlineItemDestination.Name = headings[i].HeadingDestinationName;
                    outlineItem.Destination = outlineItemDestination;

                    if (headings[i].ParentHeading != null)
                    {
                        // A parent always comes earlier in headings and has a smaller level, so
                        // whenever a child passes the level limit its parent passed it too and is
                        // already in the dictionary.
                        PdfOutlineItem parentItem = outlineBookmarks[headings[i].ParentHeading];
                        currentOutlineItems = parentItem.Items;
                    }

                    // Appends to the existing outline, so every call adds another set of items.
                    currentOutlineItems.Add(outlineItem);

                    outlineBookmarks[headings[i]] = outlineItem;
                }
            }

            // The map only links headings to items within this call.
            outlineBookmarks.Clear();
        }

        /// <summary>
        /// Builds the contents pages in two passes. The first lays the entries out on temporary
        /// pages at the end of the document only to count how many pages they fill, then removes
        /// them; the second inserts the real pages at the requested position, with links and with
        /// page numbers shifted by that count.
        /// </summary>
        private void UpdateContentsPage(PdfFlowDocumentTOCSettings tocSettings)
        {
            // Saved because CreateNewPage and AddContent below overwrite currentPage,
            // pageDefaults, currentY and the open flag.
            PdfPage oldCurrentPage = currentPage;
            PdfFlowPageDefaults oldPageDefaults = pageDefaults;
            double oldCurrentY = this.currentY;
            bool oldCurrentContentIsCurrent = currentPageGraphicsIsCurrent;

            if (headings.Count > 0)
            {
                int tempCurrentPagePosition = workingDocument.Pages.Count;
                // Temporary pages still raise PageCreated and PageCompleted and receive headers
                // and footers, like real pages.
                CreateNewPage(workingDocument.Pages.Count);

                PdfFormattedContent headingTocContent = new PdfFormattedContent();

                for (int i = 0; i < headings.Count; i++)
                {
                    if (headings[i].Level <= tocSettings.MaxHeadingLevelForContentsPage ||
                        tocSettings.MaxHeadingLevelForContentsPage == 0)
                    {
                        PdfFormattedTextBlock tocHeadingTextBlock = new PdfFormattedTextBlock(headings[i].Content.ToString(), tocSettings.ContentsTextFont);
                        tocHeadingTextBlock.TextColor = tocSettings.ContentsTextColor;

                        // Provisional one-based numbers used only for measuring; the entries are
                        // rebuilt in the second pass.
                        String headingPageNumberString = (workingDocument.Pages.IndexOf(headings[i].CurrentPage) + 1).ToString();

                        // An entry in ContentsPageNumbers replaces the computed number with custom
                        // text for that heading's page.
                        if (tocSettings.ContentsPageNumbers != null && tocSettings.ContentsPageNumbers.ContainsKey(headings[i].CurrentPage))
                        {
                            headingPageNumberString = tocSettings.ContentsPageNumbers[headings[i].CurrentPage];
                        }

                        PdfFormattedTabBlock tocPageNumberBlock = new PdfFormattedTabBlock(headingPageNumberString, tocSettings.ContentsTextFont);
                        tocPageNumberBlock.TextColor = tocSettings.ContentsTextColor;
                        tocPageNumberBlock.Filler = tocSettings.ContentsEntryFiller;

                        PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
                        paragraph.Blocks.Add(tocHeadingTextBlock);
                        paragraph.Blocks.Add(tocPageNumberBlock);
						// Each level below the first adds one ContentsHeadingIndent, e.g. an
						// indent of 20 puts a level 3 entry at 40.
						paragraph.LeftIndentation = (headings[i].Level - 1) * tocSettings.ContentsHeadingIndent;
                        paragraph.SpacingAfter = 3d;

                        headingTocContent.Paragraphs.Add(paragraph);
                    }

                }

                if (tocSettings.ContentsTitle != null)
                {
                    AddContent(tocSettings.ContentsTitle);
                }

                PdfFlowTextContent headingTocTextContent = new PdfFlowTextContent(headingTocContent);
                AddContent(headingTocTextContent);

                CloseCurrenPageContent();

                int newPageIndex = workingDocument.Pages.Count;
                // Pages the contents filled in the first pass; the second pass shifts later page
                // numbers by this count on the assumption that it fills the same number of pages.
                int pagesAmountForToc = newPageIndex - tempCurrentPagePosition;

                // Removes every temporary page, returning the document to its earlier page count.
                while (tempCurrentPagePosition < workingDocument.Pages.Count)
                {
                    workingDocument.Pages.RemoveAt(tempCurrentPagePosition);
                }

                int contentsPagePosition = tocSettings.ContentsPagePosition;

                // A negative or too large position puts the contents at the end, the same place a
                // position equal to the page count gives.
                if (tocSettings.ContentsPagePosition < 0 || tocSettings.ContentsPagePosition >= workingDocument.Pages.Count)
                {
                    contentsPagePosition = workingDocument.Pages.Count;
                }

                // Only the first contents page is inserted here; further ones come from
                // AddContent's overflow, which inserts each after the current page, so they stay
                // together.
                CreateNewPage(contentsPagePosition);
                headingTocContent = new PdfFormattedContent();

                for (int i = 0; i < headings.Count; i++)
                {
                    if (headings[i].Level <= tocSettings.MaxHeadingLevelForContentsPage ||
                        tocSettings.MaxHeadingLevelForContentsPage == 0)
                    {
                        //add contents of headings
                        PdfNamedDestination destinationEntry = new PdfNamedDestination();
                        destinationEntry.Name = headings[i].HeadingDestinationName;

                        // The entry text and its page number carry the same action, so clicking
                        // either jumps to the heading's named destination.
                        PdfGoToAction action = new PdfGoToAction();
                        action.Destination = destinationEntry;

                        PdfFormattedTextBlock tocHeadingTextBlock = new PdfFormattedTextBlock(headings[i].Content.ToString(), tocSettings.ContentsTextFont);
                        tocHeadingTextBlock.TextColor = tocSettings.ContentsTextColor;
                        tocHeadingTextBlock.Action = action;

                        // Index after the first contents page was inserted. Example: 5 pages and
                        // contents filling 2 pages at position 1; a heading on old index 3 is now
                        // at 4, and 4 + 2 = 6 is its final page number, while a heading on index 0
                        // gets 1.
                        int headingPageNumerPosition = workingDocument.Pages.IndexOf(headings[i].CurrentPage);

                        if (headingPageNumerPosition > contentsPagePosition)
                        {
                            headingPageNumerPosition += pagesAmountForToc;
                        }
                        else
                        {
                            headingPageNumerPosition++;
                        }

                        String headingPageNumberString = headingPageNumerPosition.ToString();

                        if (tocSettings.ContentsPageNumbers != null && tocSettings.ContentsPageNumbers.ContainsKey(headings[i].CurrentPage))
                        {
                            headingPageNumberString = tocSettings.ContentsPageNumbers[headings[i].CurrentPage];
                        }

                        PdfFormattedTabBlock tocPageNumberBlock = new PdfFormattedTabBlock(headingPageNumberString, tocSettings.ContentsTextFont);
                        tocPageNumberBlock.TextColor = tocSettings.ContentsTextColor;
						tocPageNumberBlock.Filler = tocSettings.ContentsEntryFiller;
                        tocPageNumberBlock.Action = action;

                        PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
                        paragraph.Blocks.Add(tocHeadingTextBlock);
                        paragraph.Blocks.Add(tocPageNumberBlock);
						paragraph.LeftIndentation = (headings[i].Level - 1) * tocSettings.ContentsHeadingIndent;
                        paragraph.SpacingAfter = 3d;

                        headingTocContent.Paragraphs.Add(paragraph);
                    }
                }

                if (tocSettings.ContentsTitle != null)
                {
                    // Title and entries go through AddContent again, this time on the newly
                    // inserted page.
                    AddContent(tocSettings.ContentsTitle);
                }

                headingTocTextContent = new PdfFlowTextContent(headingTocContent);
                this.AddContent(headingTocTextContent);

                CloseCurrenPageContent();
            }

            // Restores the page that was current before, so content added after the table of
            // contents keeps flowing there rather than onto the contents pages.
            currentPage = oldCurrentPage;
            pageDefaults = oldPageDefaults;
            this.currentY = oldCurrentY;
            currentPageGraphicsIsCurrent = oldCurrentContentIsCurrent;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Occurs when new page is created, in this event you can set current page size and rotation.
        /// </summary>
        public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
        {
            // Lock-free subscription: combine the handler with the current delegate, publish it
            // with CompareExchange, and retry if another thread changed the field between the read
            // and the swap.
            add
            {
                EventHandler<PdfFlowPageCreatedEventArgs> initialValue = this.pageCreated;
                EventHandler<PdfFlowPageCreatedEventArgs> newValue;
                EventHandler<PdfFlowPageCreatedEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowPageCreatedEventArgs>)System.Delegate.Combine(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(ref this.pageCreated, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the list unchanged.
            remove
            {
                EventHandler<PdfFlowPageCreatedEventArgs> initialValue = this.pageCreated;
                EventHandler<PdfFlowPageCreatedEventArgs> newValue;
                EventHandler<PdfFlowPageCreatedEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowPageCreatedEventArgs>)System.Delegate.Remove(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(ref this.pageCreated, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
        }


        /// <summary>
        /// Occurs when new page is completed and start new page is called.
        /// </summary>
        public event EventHandler<PdfFlowPageEventArgs> PageCompleted
        {
            // Same pattern as PageCreated; these handlers run from CloseCurrenPageContent, before
            // the page graphics are compressed.
            add
            {
                EventHandler<PdfFlowPageEventArgs> initialValue = this.pageCompleted;
                EventHandler<PdfFlowPageEventArgs> newValue;
                EventHandler<PdfFlowPageEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowPageEventArgs>)System.Delegate.Combine(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(ref this.pageCompleted, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
            remove
            {
                EventHandler<PdfFlowPageEventArgs> initialValue = this.pageCompleted;
                EventHandler<PdfFlowPageEventArgs> newValue;
                EventHandler<PdfFlowPageEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowPageEventArgs>)System.Delegate.Remove(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(ref this.pageCompleted, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
        }


        /// <summary>
        /// Occurs before content is draw to the page.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
        {
            // Same pattern; handlers receive the page, the content and new rectangles built from
            // the bounds Layout computed, before Draw runs.
            add
            {
                EventHandler<PdfFlowContentDrawEventArgs> initialValue = this.beforeContentDraw;
                EventHandler<PdfFlowContentDrawEventArgs> newValue;
                EventHandler<PdfFlowContentDrawEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowContentDrawEventArgs>)System.Delegate.Combine(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref this.beforeContentDraw, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
            remove
            {
                EventHandler<PdfFlowContentDrawEventArgs> initialValue = this.beforeContentDraw;
                EventHandler<PdfFlowContentDrawEventArgs> newValue;
                EventHandler<PdfFlowContentDrawEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowContentDrawEventArgs>)System.Delegate.Remove(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref this.beforeContentDraw, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
        }


        /// <summary>
        /// Occurs after content is draw to the page.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
        {
            // Same pattern; handlers run after each drawn segment with the rectangle objects Draw
            // used, before currentY advances.
            add
            {
                EventHandler<PdfFlowContentDrawEventArgs> initialValue = this.afterContentDraw;
                EventHandler<PdfFlowContentDrawEventArgs> newValue;
                EventHandler<PdfFlowContentDrawEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowContentDrawEventArgs>)System.Delegate.Combine(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref this.afterContentDraw, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
            remove
            {
                EventHandler<PdfFlowContentDrawEventArgs> initialValue = this.afterContentDraw;
                EventHandler<PdfFlowContentDrawEventArgs> newValue;
                EventHandler<PdfFlowContentDrawEventArgs> comparedValue;
                do
                {
                    comparedValue = initialValue;
                    newValue = (EventHandler<PdfFlowContentDrawEventArgs>)System.Delegate.Remove(comparedValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref this.afterContentDraw, newValue, comparedValue);
                } while (initialValue != comparedValue);
            }
        }

        /// <inheritdoc/>
        public PdfVersion PdfVersion
        {
            // Forwards to the working fixed document, as do the properties below it down to
            // PageLayout, so these values live in the document that Save writes.
            get { return workingDocument.PdfVersion; }
            set { workingDocument.PdfVersion = value; }
        }

        /// <inheritdoc/>
        public PdfVersionExtension VersionExtension
        {
            get { return workingDocument.VersionExtension; }
            set { workingDocument.VersionExtension = value; }
        }

        /// <inheritdoc/>
        public PdfOutlineItemCollection Outline
        {
            // The same collection that GenerateTableOfContents fills with heading items.
            get { return workingDocument.Outline; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get { return workingDocument.JavaScriptBlocks; }
        }

        /// <inheritdoc/>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get { return workingDocument.FileAttachments; }
        }

        /// <inheritdoc/>
        public PdfOutputIntentCollection OutputIntents
        {
            get { return workingDocument.OutputIntents; }
            set { workingDocument.OutputIntents = value; }
        }

        /// <inheritdoc/>
        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get { return workingDocument.PageLabelingRanges; }
        }

        /// <inheritdoc/>
        public PdfXmpMetadata XmpMetadata
        {
            get { return workingDocument.XmpMetadata; }
            set { workingDocument.XmpMetadata = value; }
        }

        /// <inheritdoc/>
        public PdfAction OpenAction
        {
            get { return workingDocument.OpenAction; }
            set { workingDocument.OpenAction = value; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptAction BeforeCloseAction
        {
            get { return workingDocument.BeforeCloseAction; }
            set { workingDocument.BeforeCloseAction = value; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptAction BeforeSaveAction
        {
            get { return workingDocument.BeforeSaveAction; }
            set { workingDocument.BeforeSaveAction = value; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptAction AfterSaveAction
        {
            get { return workingDocument.AfterSaveAction; }
            set { workingDocument.AfterSaveAction = value; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptAction BeforePrintAction
        {
            get { return workingDocument.BeforePrintAction; }
            set { workingDocument.BeforePrintAction = value; }
        }

        /// <inheritdoc/>
        public PdfJavaScriptAction AfterPrintAction
        {
            get { return workingDocument.AfterPrintAction; }
            set { workingDocument.AfterPrintAction = value; }
        }

        /// <inheritdoc/>
        public PdfDocumentInformation DocumentInformation
        {
            get { return workingDocument.DocumentInformation; }
            set { workingDocument.DocumentInformation = value; }
        }

        /// <inheritdoc/>
        public PdfViewerPreferences ViewerPreferences
        {
            get { return workingDocument.ViewerPreferences; }
            set { workingDocument.ViewerPreferences = value; }
        }

        /// <inheritdoc/>
        public PdfDisplayMode DisplayMode
        {
            get { return workingDocument.DisplayMode; }
            set { workingDocument.DisplayMode = value; }
        }

        /// <inheritdoc/>
        public PdfPageLayout PageLayout
        {
            get { return workingDocument.PageLayout; }
            set { workingDocument.PageLayout = value; }
        }

        /// <summary>
        /// Gets header footer collection, allows to set document headers and footers.
        /// </summary>
        public PdfFlowDocumentHeadersFooters HeadersFooters
        {
            // Header and footer choices are read when each page is created, so changes affect only
            // pages created afterwards.
            get { return headersFooters; }
        }
		
        /// <summary>
        /// Gets usable content area.
        /// </summary>
        /// <returns>Usable content area.</returns>
        public PdfSize GetAvailableSpace()
        {
            // Needs a current page, so it is meaningful after content has been added or a page
            // started and before CloseCurrentPage; the height is measured from currentY.
            return new PdfSize(CurrentPageAvailableWidth, CurrentPageAvailableHeight);
        }

        /// <summary>
        /// Adds content to document.
        /// </summary>
        /// <param name="flowContent">Flow content.</param>
        public void AddContent(PdfFlowContent flowContent)
        {
            if (flowContent == null)
            {
                throw new ArgumentNullException("flowContent");
            }

            if (currentPage == null)
            {
                // Pages are created lazily: the first call, or the first after CloseCurrentPage,
                // appends a page at the end.
                CreateNewPage(workingDocument.Pages.Count);
            }


            PdfFlowHeadingContent headingContent = (flowContent as PdfFlowHeadingContent);
            if (headingContent != null)
            {
                // The parent is the nearest earlier heading with a smaller level; e.g. after
                // headings of levels 1, 2 and 3, a new level 2 heading gets the level 1 one.
                for (int i = headings.Count - 1; i >= 0; i--)
                {
                    if (headings[i].Level < headingContent.Level)
                    {
                        headingContent.ParentHeading = headings[i];
                        break;
                    }
                }

                headings.Add(headingContent);
                // Names are "HC" plus the one-based count, unique because the list only grows; the
                // outline and contents page link through them.
                headingContent.HeadingDestinationName = "HC" + headings.Count;

                if (headingContent.AutoNumber)
                {
                    GenerateHeadingPageNumber(headingContent);
                }

                //modify flow content class instance
                flowContent = new PdfFlowHeadingContent(headingContent);
            }

            bool destinationIsSetUp = false;
            bool headingParagraphNumberingIsSetUp = false;
			
            int availableWidthResult = 0;
            double tempContentHeight = 0;

            // Filled by Layout and Draw; indexes 0, 1 and 2 reach the draw events as the bounds,
            // inner bounds and outer bounds.
            PdfVisualRectangle[] contentBounds = new PdfVisualRectangle[3] 
                                                                                    { 
                                                                                        new PdfVisualRectangle(), 
                                                                                        new PdfVisualRectangle(),
                                                                                        new PdfVisualRectangle()
                                                                                    };

            // Clears earlier layout state so the content starts from its beginning, as when a
            // footer item is drawn again on each page.
            flowContent.ResetLayout();

            do
            {
                // The result drives the loop: 1 draws and finishes, 0 draws the part that fits and
                // continues on a new page, -1 draws nothing and moves to a new page;
                // tempContentHeight receives the height used on this page.
                availableWidthResult = flowContent.Layout(pageDefaults.Margins.Left, currentY, CurrentPageAvailableWidth, CurrentPageAvailableHeight, contentBounds, ref tempContentHeight);

                if (availableWidthResult == 0 || availableWidthResult == 1)
                {
                    // Registered once, at the top of the first drawn segment, not on pages the
                    // content continues onto.
                    if (!destinationIsSetUp && flowContent.DestinationName != null && flowContent.DestinationName.Trim() != "")
                    {
                        destinationIsSetUp = true;

                        PdfPageDirectDestination directDestination = new PdfPageDirectDestination();
                        directDestination.Page = currentPage;
                        // XYZ destination with left 0 and top at the content's start; in PDF a
                        // zoom of 0 keeps the viewer's current zoom.
                        directDestination.ZoomMode = PdfDestinationZoomMode.XYZ;
                        directDestination.Left = 0;
                        directDestination.Top = currentY;
                        directDestination.Zoom = 0;

                        PdfNamedDestination namedDestination = new PdfNamedDestination();
                        namedDestination.Name = flowContent.DestinationName;
                        namedDestination.Destination = directDestination;

                        workingDocument.NamedDestinations.Add(namedDestination);
                    }

                    if (!headingParagraphNumberingIsSetUp && headingContent != null)
                    {
                        headingParagraphNumberingIsSetUp = true;

                        // Records the page where the heading starts; the contents page derives its
                        // number from this.
                        headingContent.CurrentPage = currentPage;

                        PdfPageDirectDestination directDestination = new PdfPageDirectDestination();
                        directDestination.Page = currentPage;
                        directDestination.ZoomMode = PdfDestinationZoomMode.XYZ;
                        directDestination.Left = 0;
                        directDestination.Top = currentY;
                        directDestination.Zoom = 0;

                        PdfNamedDestination namedDestination = new PdfNamedDestination();
                        namedDestination.Name = headingContent.HeadingDestinationName;
                        namedDestination.Destination = directDestination;

                        workingDocument.NamedDestinations.Add(namedDestination);
                    }

                    PdfFlowContentDrawEventArgs beforedrawargs = null;

                    if (beforeContentDraw != null)
                    {
                        beforedrawargs = new PdfFlowContentDrawEventArgs(currentPage, flowContent);
                        beforedrawargs.ContentBounds = new PdfVisualRectangle(contentBounds[0]);
                        beforedrawargs.ContentInnerBounds = new PdfVisualRectangle(contentBounds[1]);
                        beforedrawargs.ContentOuterBounds = new PdfVisualRectangle(contentBounds[2]);
                        beforeContentDraw(this, beforedrawargs);
                    }

                    // Draw gets the same origin and available size Layout used, since currentY
                    // only changes after drawing.
                    flowContent.Draw(currentPage.Graphics, pageDefaults.Margins.Left, currentY, CurrentPageAvailableWidth, CurrentPageAvailableHeight, contentBounds);

                    if (afterContentDraw != null)
                    {
                        PdfFlowContentDrawEventArgs afterdrawargs = new PdfFlowContentDrawEventArgs(currentPage, flowContent);
                        afterdrawargs.ContentBounds = contentBounds[0];
                        afterdrawargs.ContentInnerBounds = contentBounds[1];
                        afterdrawargs.ContentOuterBounds = contentBounds[2];
                        afterContentDraw(this, afterdrawargs);
                    }

                    // E.g. currentY 100 and a segment height of 40 start the next content at 140.
                    currentY = currentY + tempContentHeight;
                }

                if (availableWidthResult == -1 || availableWidthResult == 0)
                {
                    CloseCurrenPageContent();
                    // The next page goes right after the current one, not at the end, which keeps
                    // continuation pages in order when the current page is not the last, as with
                    // contents pages inserted mid-document.
                    CreateNewPage(workingDocument.Pages.IndexOf(currentPage) + 1);
                }

            } while (availableWidthResult != 1);
        }

        /// <summary>
        /// Closes current page.
        /// </summary>
        public void CloseCurrentPage()
        {
            // Closes only an open page, so a second call raises PageCompleted no more; clearing
            // currentPage makes the next AddContent append a new page.
            if (!currentPageGraphicsIsCurrent)
            {
                CloseCurrenPageContent();
            }

            currentPage = null;
        }

        /// <summary>
        /// Closes current and starts new page.
        /// </summary>
        public void StartNewPage()
        {
            if (!currentPageGraphicsIsCurrent)
            {
                CloseCurrenPageContent();
            }

            // Unlike overflow inside AddContent, this page is appended at the end of the document.
            CreateNewPage(workingDocument.Pages.Count);
        }

        /// <summary>
        /// Returns fixed document.
        /// </summary>
        /// <returns>Fixed document.</returns>
        public PdfFixedDocument GetFixedDocument()
        {
            // Returns the live working document, so pages and settings added afterwards appear in
            // it too.
            return workingDocument;
        }

        /// <summary>
        /// Generates table of contents.
        /// </summary>
        public void GenerateTableOfContents()
        {
            GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
        }

        /// <summary>
        /// Generates table of contents.
        /// </summary>
        /// <param name="tocSettings">Table of contents settings.</param>
        public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
        {
            if (tocSettings == null)
            {
                throw new ArgumentNullException("tocSettings");
            }

            // Only headings added so far are included, so call this after all content; each call
            // adds further outline items and contents pages.
            if (tocSettings.GenerateDocumentOutline)
            {
                UpdateDocumentOutline(tocSettings);
            }

            if (tocSettings.GenerateContentsPage)
            {
                UpdateContentsPage(tocSettings);
            }
        }

        /// <inheritdoc/>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // An open last page is closed first, raising PageCompleted and compressing its
            // graphics before the fixed document is written.
            if (!currentPageGraphicsIsCurrent)
            {
                CloseCurrenPageContent();
            }

            workingDocument.Save(stream, securityHandler, enableObjectCompression);
        }

        #endregion
    }
}
