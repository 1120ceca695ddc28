using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Performs content redaction in a PDF page.
    /// </summary>
    public class PdfContentRedactor
    {
        private PdfPage page;
        private List<PdfStandardRectangle> redactionAreas;
        private List<PdfColor> redactionColors;
        private List<PdfContentRedactType> redactionTypes;
        private bool redactionStarted;


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfContentRedactor"/> class.
        /// </summary>
        /// <param name="page">Target PDF page.</param>
        public PdfContentRedactor(PdfPage page)
        {
            this.page = page;
            redactionStarted = false;
            redactionAreas = new List<PdfStandardRectangle>();
            redactionColors = new List<PdfColor>();
            redactionTypes = new List<PdfContentRedactType>();
        }

        /// <summary>
        /// Starts new redaction session. You need to call <see cref="ApplyRedaction"/> method to finish the current redaction session and commit the changes to content streams.
        /// </summary>
        public void BeginRedaction()
        {
            redactionStarted = true;
        }

        /// <summary>
        /// Performs content redaction and ends current redaction session.
        /// </summary>
        public void ApplyRedaction()
        {
            // An empty area list is refused even inside a session, so ApplyRedaction needs at
            // least one RedactArea call after BeginRedaction.
            if (!redactionStarted || redactionAreas.Count == 0)
            {
                throw new InvalidOperationException("Redaction has not been initialized or no redaction areas have been created.");
            }
            RedactContent(redactionAreas, redactionColors, redactionTypes);
            // The lists are not cleared here; the next RedactArea call outside a session clears
            // them.
            redactionStarted = false;
        }

        /// <summary>
        /// Redacts content of specified area in PDF page.
        /// </summary>
        /// <param name="redactionArea">Rectangular area to redact.</param>
        public void RedactArea(PdfVisualRectangle redactionArea)
        {
            RedactArea(redactionArea, null);
        }

        /// <summary>
        /// Redacts content of specified area in PDF page with color mark.
        /// </summary>
        /// <param name="redactionArea">Rectangular area to redact.</param>
        /// <param name="redactionColor">Color to draw on redacted area.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor)
        {
            RedactArea(redactionArea, redactionColor, PdfContentRedactType.Text | PdfContentRedactType.Image);
        }

        /// <summary>
        /// Redacts content of specified area in PDF page with color mark and only specified type of contents.
        /// </summary>
        /// <param name="redactionArea">Rectangular area to redact.</param>
        /// <param name="redactionColor">Color to draw on redacted area.</param>
        /// <param name="contentRedactType">Redaction type of contents to erase. Can be combined with logical OR operator.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor, PdfContentRedactType contentRedactType)
        {
            // Outside a session each call redacts on its own, so areas left from an earlier single
            // call are dropped before the new one is queued.
            if (!redactionStarted)
            {
                redactionAreas.Clear();
                redactionColors.Clear();
                redactionTypes.Clear();
            }

            // The visual rectangle is converted against this page into the standard rectangle form
            // kept in the lists.
            PdfStandardRectangle rect = PdfPageHelper.ToStandardRectangle(redactionArea, page);

            // The three lists stay index-aligned: entry i of areas, colors and types describes the
            // same redaction.
            redactionAreas.Add(rect);
            redactionColors.Add(redactionColor);
            redactionTypes.Add(contentRedactType);

            // Outside a session the area is erased at once; inside one it waits for
            // ApplyRedaction.
            if (!redactionStarted)
            {
                RedactContent(redactionAreas, redactionColors, redactionTypes);
            }
        }

        /// <summary>
        /// Performs redaction of all annotations in current page.
        /// </summary>
        public void RedactAnnotations()
        {
            var areas = new List<PdfStandardRectangle>();
            var colors = new List<PdfColor>();
            var types = new List<PdfContentRedactType>();
            var annotationCollection = new List<PdfRedactionAnnotation>();

            for (int i = 0; i < page.Annotations.Count; i++)
            {
                PdfRedactionAnnotation currentAnnotation = page.Annotations[i] as PdfRedactionAnnotation;
                if (currentAnnotation != null)
                {
                    areas.Add(currentAnnotation.StandardRectangle);
                    // A null colour means no fill rectangle is painted; the annotation appearance
                    // is drawn instead, after erasing.
                    colors.Add(null);
                    types.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
                    annotationCollection.Add(currentAnnotation);
                }
            }

            // Content is erased first and appearances are drawn afterwards, so the newly drawn
            // appearances are not themselves erased.
            RedactContent(areas, colors, types);

            for (int i = 0; i < annotationCollection.Count; i++)
            {
                PdfCosStream clonedAppearanceStream = annotationCollection[i].CreateOverlayAppearance();
                PdfFormXObject appearanceForm = new PdfFormXObject(clonedAppearanceStream);
                PdfVisualRectangle visualRect = annotationCollection[i].VisualRectangle;
                page.Graphics.DrawFormXObject(appearanceForm, visualRect.Left, visualRect.Top, visualRect.Width, visualRect.Height);
            }
        }

        /// <summary>
        /// Performs redaction of specified annotation.
        /// </summary>
        /// <param name="redactionAnnotation">Redaction annotation to apply.</param>
        public void RedactAnnotation(PdfRedactionAnnotation redactionAnnotation)
        {
            if (redactionAnnotation == null)
            {
                throw new ArgumentNullException("redactionAnnotation");
            }

            // The annotation's rectangle is only meaningful in this page's coordinates, so
            // annotations from other pages are rejected.
            if (redactionAnnotation.Page != page)
            {
                throw new ArgumentException("The redaction annotation does not belong to current page.");
            }

            var areas = new List<PdfStandardRectangle>();
            areas.Add(redactionAnnotation.StandardRectangle);
            var colors = new List<PdfColor>();
            colors.Add(null);
            var types = new List<PdfContentRedactType>();
            types.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);

            RedactContent(areas, colors, types);

            PdfCosStream clonedAppearanceStream = redactionAnnotation.CreateOverlayAppearance();
            PdfFormXObject appearanceForm = new PdfFormXObject(clonedAppearanceStream);
            PdfVisualRectangle visualRect = redactionAnnotation.VisualRectangle;
            page.Graphics.DrawFormXObject(appearanceForm, visualRect.Left, visualRect.Top, visualRect.Width, visualRect.Height);
        }

        /// <summary>
        /// Only pages whose Contents entry is an array are rewritten; a single content stream falls
        /// through, and only the colour fills are drawn.
        /// </summary>
        private void RedactContent(List<PdfStandardRectangle> area, List<PdfColor> color, List<PdfContentRedactType> contentEraseType)
        {
            PdfCosArray contentsArray = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentsArray != null)
            {
                RedactionContentRewriter contentParser = new RedactionContentRewriter();
                RedactionProcessContext parserContext = new RedactionProcessContext(page.ContentStreamContainer);
                parserContext.RedactAreas.AddRange(area);
                parserContext.RedactTypes.AddRange(contentEraseType);
                contentParser.Context = parserContext;

                PdfBlockStream mergedStream = new PdfBlockStream();
                int indexCounter = 0;
                int groupStartIndex = -1;
                int mergedItemCount = 0;

                do
                {
                    // Entries that are not streams are skipped but still advance the index.
                    PdfCosStream contentStream = contentsArray[indexCounter] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // Consecutive streams with IsWrittenByGraphics unset are gathered into one
                        // buffer, so content split across streams is parsed as a whole.
                        if (!contentStream.IsWrittenByGraphics)
                        {
                            if (groupStartIndex == -1)
                            {
                                groupStartIndex = indexCounter;
                            }

                            contentStream.DecodedStream.WriteTo(mergedStream);
                            mergedItemCount++;
                        }
                        else
                        {
                            // A flagged stream ends any pending group; the group is parsed and
                            // replaces its members with one Flate-encoded stream.
                            if (mergedStream.Position > 0)
                            {
                                mergedStream.Position = 0;
                                contentParser.OutputStream = new PdfBlockStream();
                                contentParser.ParseContent(mergedStream, true, true);
                                contentParser.OutputStream.Position = 0;

                                // The flagged stream itself is parsed after the group is replaced.
                                PdfCosStream mergedContent = new PdfCosStream();
                                mergedContent[PdfNames.Filter] = PdfNames.FlateDecode;
                                mergedContent.InternalStream = StreamFilters.FlateCompress(contentParser.OutputStream);

                                // Removing at the same start index mergedItemCount times deletes
                                // the contiguous run; with 3 merged streams starting at 2, entries
                                // 2, 3 and 4 go and the new stream lands at 2.
                                while (mergedItemCount > 0)
                                {
                                    contentsArray.RemoveAt(groupStartIndex);
                                    mergedItemCount--;
                                }

                                contentsArray.Insert(groupStartIndex, mergedContent);
                                // After the removal and insert the array is shorter, so
                                // indexCounter is moved to the flagged stream, which now follows
                                // the inserted stream and is parsed below.
                                indexCounter = groupStartIndex + 1;
                                groupStartIndex = -1;

                                mergedStream.SetLength(0);
                            }

                            {
                                contentParser.OutputStream = new PdfBlockStream();
                                contentParser.ParseContent(contentStream.DecodedStream, true, true);
                                contentParser.OutputStream.Position = 0;

                                // The rewritten data is re-encoded only if the stream already had
                                // a filter, which keeps the original encoding choice.
                                if (contentStream[PdfNames.Filter] != null)
                                {
                                    PdfCosStream redactedStream = new PdfCosStream();
                                    redactedStream[PdfNames.Filter] = PdfNames.FlateDecode;
                                    redactedStream.InternalStream = StreamFilters.FlateCompress(contentParser.OutputStream);
                                    contentsArray.RemoveAt(indexCounter);
                                    contentsArray.Insert(indexCounter, redactedStream);
                                }
                                else
                                {
                                    contentStream.InternalStream = contentParser.OutputStream;
                                }
                            }
                        }
                    }
                    // The do-while reads entry 0 before checking the length, so an empty Contents
                    // array is not guarded.
                    indexCounter++;
                } while (indexCounter < contentsArray.Length);
            }

            PdfBrush fillBrush = new PdfBrush();
            // Fills are painted after the content rewrite, so the marks are not erased by the same
            // pass.
            for (int i = 0; i < area.Count; i++)
            {
                if (color[i] != null)
                {
                    PdfVisualRectangle markArea = PdfPageHelper.ToVisualRectangle(area[i], page);
                    fillBrush.Color = color[i];
                    page.Graphics.DrawRectangle(fillBrush, markArea.Left, markArea.Top, markArea.Width, markArea.Height);
                }
            }
        }
    }
}
