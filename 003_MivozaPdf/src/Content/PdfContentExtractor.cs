/*
 * Reads the decoded streams in the page's Contents array and runs a different content parser over
 * them to build visual objects, images, an optional content group as a standalone page dictionary,
 * text fragments, plain text, words and text search results. The text paths go through
 * LoadTextFragments, which joins all streams into one buffer, parses it once and converts glyph
 * corners into visual page coordinates. ExtractText and SearchText then join fragments into one
 * string, inserting breaks or spaces based on the gaps between neighbouring fragments, and
 * SearchText maps each match back to glyph ranges. ExtractWords is a regular expression search
 * over SearchText, filtered by bounds afterwards. The page and its single encoding collection are
 * shared by every call, and values written into a caller-supplied extraction context stay there
 * after the call. When the Contents entry is not an array, the methods that read it return an
 * empty collection, an empty string or null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Transforms;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Extracts visual objects, text fragments from the content of the page.
    /// </summary>
    public class PdfContentExtractor
    {
        /// <summary>
        /// Page whose container dictionary supplies the Contents array, resources, boxes and
        /// rotation for every extraction.
        /// </summary>
        private PdfPage _page;
        /// <summary>
        /// Created once per extractor and handed to each text and visual parse context, so every
        /// extraction from this instance uses the same collection that callers reach through
        /// Encodings.
        /// </summary>
        private PdfEncodingCollection _encodings;
        /// <summary>
        /// Fraction of a fragment's transformed font size that the vertical offset between
        /// neighbouring fragments must exceed to count as a new line; at size 10 the threshold is 3
        /// units.
        /// </summary>
        private double _newLineFactor = 0.3;
        /// <summary>
        /// Fraction of the transformed font size that the horizontal gap between a fragment and the
        /// previous one must exceed to count as a word break; at size 10 that is 1.28 units.
        /// </summary>
        private double _wordSpaceFactor = 0.128;

        /// <summary>
        /// Initializes document content extractor.
        /// </summary>
        /// <param name="page">Page to extract content from to.</param>
        public PdfContentExtractor(PdfPage page)
        {
            _page = page;
            _encodings = new PdfEncodingCollection(); 
        }

        /// <summary>
        /// Gets encodings collection.
        /// </summary>
        public PdfEncodingCollection Encodings
        {
            get { return _encodings; }
        }

        /// <summary>
        /// Runs the base content parser over each stream of the Contents array in order, one stream
        /// at a time, and signals the end of input once after the last one; the parser is then
        /// dropped, so nothing is returned or stored.
        /// </summary>
        internal void ParseContentStreams()
        {
            PdfCosArray contentArray = _page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                PdfContentParser parser = new PdfContentParser();
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        parser.ParseContent(contentStream.DecodedStream, false, false);
                    }
                }
                parser.HandleEndParsing();
            }
        }

        // visual extraction related methods

        /// <summary>
        /// Extracts visual objects.
        /// </summary>
        /// <param name="includeImageData">Determines whether to include image data or not.</param>
        /// <returns>The collection of visual objects.</returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
        {
            // Graphic containers are discarded by default.
            return this.ExtractVisualObjects(includeImageData, false);
        }

        /// <summary>
        /// Extracts visual objects.
        /// </summary>
        /// <param name="includeImageData">Determines whether to include image data or not.</param>
        /// <param name="keepGraphicContainers">Determines whether to discard non vissible graphic containers or keep them.
        /// Specify true to keep. Specify false to discard. Saving changes of document with kept graphic containers might increase output document size (edit mode).
        /// </param>
        /// <returns>The collection of visual objects.</returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
        {
            // A fresh context per call, so no settings carry over from earlier calls.
            return this.ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts visual objects.
        /// </summary>
        /// <param name="includeImageData">Determines whether to include image data or not.</param>
        /// <param name="keepGraphicContainers">Determines whether to discard non vissible graphic containers or keep them.
        /// Specify true to keep. Specify false to discard. Saving changes of document with kept graphic containers might increase output document size (edit mode).
        /// </param>
        /// <param name="context">Context of repeatable extraction.</param>
        /// <returns>The collection of visual objects.</returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
        {
            // A null context is rejected up front because its process context is filled in below.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // Returned empty when the Contents entry is not an array.
            PdfVisualObjectCollection visualObjectCollection = new PdfVisualObjectCollection(new List<PdfVisualObject>());
            PdfCosArray contentArray = _page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                // first of all combine all content strings into one pdf stream and parse it
                // for efficient string combining
                VisualObjectParser visualObjectsLoader = new VisualObjectParser();
                // The parser receives the caller's VisualObjectProcessContext itself, filled with
                // the page resources, the shared encodings and both flags; these values remain in
                // the context after the call.
                context.VisualObjectProcessContext.Resources = _page.ContentStreamContainer;
                context.VisualObjectProcessContext.Encodings = _encodings;
                context.VisualObjectProcessContext.IncludeImageData = includeImageData;
                context.VisualObjectProcessContext.KeepGraphicContainers = keepGraphicContainers;
                visualObjectsLoader.Context = context.VisualObjectProcessContext;

                PdfBlockStream combinedStream = new PdfBlockStream(); 
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // Reading DecodedStream may move the raw stream's position, so the
                        // position is saved here and restored after the copy, leaving the stream
                        // object positioned as it was before extraction.
                        long streamPosition = contentStream.InternalStream.Position;
                        contentStream.DecodedStream.WriteTo(combinedStream);
                        contentStream.InternalStream.Position = streamPosition;
                        // A newline after each stream keeps the last token of one stream apart
                        // from the first token of the next, since a content array may split page
                        // content at any token boundary.
                        combinedStream.WriteByte((byte)'\n');
                    }
                }
                // Rewound so the parser reads the combined buffer from its first byte rather than
                // from the end left by the writes.
                combinedStream.Position = 0;
                // The whole page is parsed in one call with both flags true; unlike the per-stream
                // parses elsewhere in this class, no separate HandleEndParsing call follows.
                visualObjectsLoader.ParseContent(combinedStream, true, true);
                // Coordinates are converted in place on the parser's own list, which the returned
                // collection then wraps.
                this.TransformToPageCoordinates(visualObjectsLoader.VisualObjects);
                visualObjectCollection = new PdfVisualObjectCollection(visualObjectsLoader.VisualObjects);     
            }
            return visualObjectCollection;
        }

        /// <summary>
        /// Converts every stored point of each visual object from content coordinates to visual
        /// page coordinates using the page's settings, recursing into form XObjects so nested
        /// objects get the same conversion; points are replaced inside their existing arrays.
        /// </summary>
        private void TransformToPageCoordinates(IList<PdfVisualObject> visualObjects)
        {
            for (int i = 0; i < visualObjects.Count; i++)
            {
                // Only image, form XObject, text and path objects are handled; objects of any
                // other type keep their coordinates.
                if (visualObjects[i].Type == PdfVisualObjectType.Image)
                {
                    PdfImageVisualObject imageVisualObject = visualObjects[i] as PdfImageVisualObject;
                    for (int j = 0; j < imageVisualObject.Image.ImageCorners.Length; j++)
                    {
                        imageVisualObject.Image.ImageCorners[j] = PdfPageHelper.ToVisualPoint(imageVisualObject.Image.ImageCorners[j], this._page);
                    }
                }
                else if (visualObjects[i].Type == PdfVisualObjectType.FormXObject)
                {
                    PdfFormXObjectVisualObject formXObjectVisualObject = visualObjects[i] as PdfFormXObjectVisualObject;
                    for (int j = 0; j < formXObjectVisualObject.FormXObjectCorners.Length; j++)
                    {
                        formXObjectVisualObject.FormXObjectCorners[j] = PdfPageHelper.ToVisualPoint(formXObjectVisualObject.FormXObjectCorners[j], this._page);
                    }
                    // Nested objects of the form are converted through this same method, to any
                    // depth.
                    this.TransformToPageCoordinates(formXObjectVisualObject.VisualObjects);
                }
                else if (visualObjects[i].Type == PdfVisualObjectType.Text)
                {
                    PdfTextVisualObject textVisualObject = visualObjects[i] as PdfTextVisualObject;
                    PdfTextFragment textFragment = textVisualObject.TextFragment;
                    for (int j = 0; j < textFragment.Glyphs.Count; j++)
                    {
                        PdfTextGlyph textGlyph = textFragment.Glyphs[j];
                        for (int k = 0; k < textGlyph.GlyphCorners.Length; k++)
                        {
                            textGlyph.GlyphCorners[k] = PdfPageHelper.ToVisualPoint(textGlyph.GlyphCorners[k], this._page);
                        }

                    }
                    // The fragment box is rebuilt from the converted glyphs: corners 0 and 3 come
                    // from the first glyph and corners 1 and 2 from the last, so the box spans the
                    // whole run. A fragment without glyphs keeps its corners unconverted.
                    if (textFragment.Glyphs.Count > 0)
                    {
                        textFragment.FragmentCorners[0] = textFragment.Glyphs[0].GlyphCorners[0];
                        textFragment.FragmentCorners[1] = textFragment.Glyphs[textFragment.Glyphs.Count - 1].GlyphCorners[1];
                        textFragment.FragmentCorners[2] = textFragment.Glyphs[textFragment.Glyphs.Count - 1].GlyphCorners[2];
                        textFragment.FragmentCorners[3] = textFragment.Glyphs[0].GlyphCorners[3];
                    }
                }
                else if (visualObjects[i].Type == PdfVisualObjectType.Path)
                {
                    PdfPathVisualObject pathVisualObject = visualObjects[i] as PdfPathVisualObject;
                    for (int j = 0; j < pathVisualObject.PathItems.Count; j++)
                    {
                        if (pathVisualObject.PathItems[j].Points != null)
                        {
                            for (int k = 0; k < pathVisualObject.PathItems[j].Points.Length; k++)
                            {
                                pathVisualObject.PathItems[j].Points[k] = PdfPageHelper.ToVisualPoint(pathVisualObject.PathItems[j].Points[k], this._page);
                            }
                        }
                        // After conversion the two rectangle points need not be lower-left and
                        // upper-right anymore; taking the per-axis minimum and maximum restores
                        // that order, e.g. (100,50) and (20,80) become (20,50) and (100,80).
                        if (pathVisualObject.PathItems[j].Type == PdfPathItemType.Rectangle)
                        {
                            PdfPoint point1 = new PdfPoint(Math.Min(pathVisualObject.PathItems[j].Points[0].X, pathVisualObject.PathItems[j].Points[1].X), Math.Min(pathVisualObject.PathItems[j].Points[0].Y, pathVisualObject.PathItems[j].Points[1].Y));
                            PdfPoint point2 = new PdfPoint(Math.Max(pathVisualObject.PathItems[j].Points[0].X, pathVisualObject.PathItems[j].Points[1].X), Math.Max(pathVisualObject.PathItems[j].Points[0].Y, pathVisualObject.PathItems[j].Points[1].Y));
                            pathVisualObject.PathItems[j].Points[0] = point1;
                            pathVisualObject.PathItems[j].Points[1] = point2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts images with all associated data, like image itself, image corners, image color space, image size, image bits per color, image location, rotation, clipping bounds, transform matrix, id etc.
        /// </summary>
        /// <param name="includeImageData">Determines whether to include image data or not.</param>
        /// <returns>The collection of images.</returns>
        public PdfVisualImageCollection ExtractImages(bool includeImageData)
        {
            PdfVisualImageCollection imageCollection = new PdfVisualImageCollection(new List<PdfVisualImage>());
            PdfCosArray contentArray = _page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                // Streams are parsed one at a time with no separator between them, and image
                // corners are converted only after the end of input has been signalled.
                ImageExtractionParser imagesLoader = new ImageExtractionParser();
                imagesLoader.IncludeImageData = includeImageData;
                // The image parser gets the page dictionary as its context rather than an
                // extraction context, so the shared encodings are not passed to it.
                imagesLoader.Context = _page.ContentStreamContainer;
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // Position saved and restored around the read, as in the other extraction
                        // methods.
                        long streamPosition = contentStream.InternalStream.Position;
                        imagesLoader.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = streamPosition;
                    }
                }
                imagesLoader.HandleEndParsing();
                for (int i = 0; i < imagesLoader.Images.Count; i++)
                {
                    // Corners are converted in place on the parser's own images, which the
                    // returned collection then wraps.
                    for (int j = 0; j < imagesLoader.Images[i].ImageCorners.Length; j++)
                    {
                        imagesLoader.Images[i].ImageCorners[j] = PdfPageHelper.ToVisualPoint(imagesLoader.Images[i].ImageCorners[j], _page);
                    }
                }
                imageCollection = new PdfVisualImageCollection(imagesLoader.Images);
            }
            return imageCollection;
        }

        /// <summary>
        /// Extracts page optional content group (OCG).
        /// </summary>
        /// <param name="ocgName">OCG name from the DOCUMENT PAGE to extract.</param>
        /// <returns>Optional content group specific for the page.</returns>
        public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
        {
            // Stays null when Contents is not an array or when the extractor collected no content
            // for the named group.
            PdfPageOptionalContent ocg = null;
            PdfCosArray contentArray = _page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                OptionalContentExtractor ocgLoader = new OptionalContentExtractor();
                // The group name the extractor looks for; the extractor's Content and Resources
                // are read after parsing.
                ocgLoader.GroupName = ocgName;
                ocgLoader.Context = _page.ContentStreamContainer;
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        long streamPosition = contentStream.InternalStream.Position;
                        ocgLoader.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = streamPosition;
                    }
                }
                ocgLoader.HandleEndParsing();
                // An empty Content stream means nothing was collected, and null is returned.
                if (ocgLoader.Content.Length > 0)
                {
                    // The collected content becomes a Flate-compressed stream whose Filter entry
                    // names FlateDecode so readers decompress it; the stream is rewound first so
                    // all collected bytes go to compression.
                    ocgLoader.Content.Position = 0;
                    PdfCosStream contentStream = new PdfCosStream();
                    contentStream.InternalStream = StreamFilters.FlateCompress(ocgLoader.Content);
                    contentStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    PdfCosDictionary pageDictionary = new PdfCosDictionary();
                    pageDictionary[PdfNames.Contents] = contentStream;
                    pageDictionary[PdfNames.Resources] = ocgLoader.Resources;
                    // Box and rotation entries are copied from the page so the standalone page
                    // dictionary keeps the original geometry.
                    pageDictionary[PdfNames.MediaBox] = _page.ContentStreamContainer[PdfNames.MediaBox];
                    pageDictionary[PdfNames.CropBox] = _page.ContentStreamContainer[PdfNames.CropBox];
                    pageDictionary[PdfNames.Rotate] = _page.ContentStreamContainer[PdfNames.Rotate];
                    ocg = new PdfPageOptionalContent(pageDictionary);
                }
            }
            return ocg;
        }

        // text extraction related methods

        /// <summary>
        /// Extracts text fragments from the page.
        /// </summary>
        /// <returns>The collection of text fragments.</returns>
        public PdfTextFragmentCollection ExtractTextFragments()
        {
            // A fresh context per call.
            return ExtractTextFragments(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts text fragments from the page.
        /// </summary>
        /// <param name="context">Context of repeatable extraction.</param>
        /// <returns>The collection of text fragments.</returns>
        public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // The colored parser is used here, while ExtractText uses the base TextFragmentParser;
            // both share the loading logic below.
            return LoadTextFragments<ColoredTextFragmentParser>(context);
        }

        /// <summary>
        /// Joins all decoded streams into one buffer, parses it once with a new T bound to the
        /// context's process context, then converts glyph corners to visual page coordinates using
        /// the crop box, or the media box when no crop box is set, and the page rotation. When the
        /// options carry visual bounds, fragments left without glyphs are dropped. The result is
        /// empty when Contents is not an array.
        /// </summary>
        private PdfTextFragmentCollection LoadTextFragments<T>(PdfContentExtractionContext context) where T : TextFragmentParser, new()
        {
            PdfTextFragmentCollection textFragments = new PdfTextFragmentCollection(new List<PdfTextFragment>());
            PdfCosArray contentArray = _page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                // Visual bounds are converted to standard page coordinates and written into the
                // caller's options object for the parser, because glyph corners are still
                // unconverted while parsing; the converted value stays there after the call.
                if (context.ProcessContext.ExtractionOptions != null && context.ProcessContext.ExtractionOptions.VisualExtractionBounds != null)
                {
                    context.ProcessContext.ExtractionOptions.StandardExtractionBounds =
                        PdfPageHelper.ToStandardRectangle(context.ProcessContext.ExtractionOptions.VisualExtractionBounds, this._page);
                }
                T textLoader = new T();
                // Resources and encodings are set on the caller's process context on every call.
                context.ProcessContext.Resources = _page.ContentStreamContainer; 
                context.ProcessContext.Encodings = _encodings;
                textLoader.Context = context.ProcessContext;

                // first of all combine all content strings into one pdf stream and parse it
                // for efficient string combining
                PdfBlockStream combinedStream = new PdfBlockStream();
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream contentStream = contentArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        long streamPosition = contentStream.InternalStream.Position;
                        contentStream.DecodedStream.WriteTo(combinedStream);
                        contentStream.InternalStream.Position = streamPosition;
                        // Same newline separator between streams as in ExtractVisualObjects.
                        combinedStream.WriteByte((byte)'\n');
                    }
                }
                combinedStream.Position = 0;
                textLoader.ParseContent(combinedStream, true, true);
                // Fragments without glyphs are dropped only when bounds are set, walking from the
                // end so RemoveAt does not shift fragments not yet visited; without bounds, empty
                // fragments stay in the result.
                if (context.ProcessContext.ExtractionOptions != null && context.ProcessContext.ExtractionOptions.VisualExtractionBounds != null)
                {
                    // remove empty text fragments
                    for (int i = textLoader.TextFragments.Count - 1; i >= 0; i--)
                    {
                        if (textLoader.TextFragments[i].Glyphs.Count == 0)
                        {
                            textLoader.TextFragments.RemoveAt(i);
                        }
                    }
                }
                textFragments = new PdfTextFragmentCollection(textLoader.TextFragments);
                // apply transform to calculated bounds
                PdfStandardRectangle pageRectangle = _page.CropBox;
                // The crop box takes precedence and the media box is the fallback; the box edges
                // and rotation are read once and reused for every glyph.
                if (pageRectangle == null)
                {
                    pageRectangle = _page.MediaBox;
                }
                int rotation = _page.Rotation;
                double left = pageRectangle.LLX;
                double bottom = pageRectangle.LLY;
                double right = pageRectangle.URX;
                double top = pageRectangle.URY;
                for (int i = 0; i < textFragments.Count; i++)
                {
                    PdfTextFragment textFragment = textFragments[i];
                    for (int j = 0; j < textFragment.Glyphs.Count; j++)
                    {
                        PdfTextGlyph textGlyph = textFragment.Glyphs[j];
                        for (int k = 0; k < textGlyph.GlyphCorners.Length; k++)
                        {
                            PdfPageHelper.ToVisualPoint(textGlyph.GlyphCorners[k], left, bottom, right, top, rotation);
                        }

                    }
                    // Fragment corners are recomputed from the converted glyph corners.
                    textFragment.UpdateFragmentCorners();
                }
            }
            return textFragments;
        }

        /// <summary>
        /// Extracts text from the page.
        /// </summary>
        /// <returns>Extracted text from the page.</returns>
        public string ExtractText()
        {
            // A fresh context per call.
            return ExtractText(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts text from the page.
        /// </summary>
        /// <param name="context">Context of repeatable extraction.</param>
        /// <returns>Extracted text from the page.</returns>
        public string ExtractText(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // Fragments are joined in parse order. A vertical offset between neighbours' first
            // corners above 0.3 of the current fragment's transformed font size inserts CR/LF;
            // otherwise a horizontal gap from the previous fragment's corner 2 to this one's
            // corner 0 above 0.128 of that size inserts one space. At size 12 a Y offset of 4
            // breaks the line, while a Y offset of 2 with an X gap of 2 adds a space.
            StringBuilder text = new StringBuilder();
            // Uses the base parser, not the colored one that ExtractTextFragments uses.
            PdfTextFragmentCollection textFragments = LoadTextFragments<TextFragmentParser>(context);
            for (int i = 0; i < textFragments.Count; i++)
            {
                if (i > 0)
                {
                    // add CR/LF if y of fragments is different
                    if (Math.Abs(textFragments[i - 1].FragmentCorners[0].Y - textFragments[i].FragmentCorners[0].Y) > textFragments[i].TransformedFontSize * _newLineFactor)
                    {
                        text.Append("\r\n");
                    }
                    // word break
                    else if (Math.Abs(textFragments[i].FragmentCorners[0].X - textFragments[i - 1].FragmentCorners[2].X) > textFragments[i].TransformedFontSize * _wordSpaceFactor)
                    {
                        // No space is added when the fragment already starts with one; an empty
                        // fragment still gets one.
                        if (textFragments[i].Text.Length == 0 || textFragments[i].Text[0] != ' ')
                        {
                            text.Append(" ");
                        }
                    }
                }
                text.Append(textFragments[i].Text);
            }
            return text.ToString();
        }

        /// <summary>
        /// Extracts words from the page.
        /// </summary>
        /// <returns>The collection of words.</returns>
        /// <remarks>Words are extracted as a whole using whitespace as the word separator.</remarks>
        public PdfTextWordCollection ExtractWords()
        {
            // A fresh context per call.
            return ExtractWords(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts words from the page.
        /// </summary>
        /// <param name="context">Context of repeatable extraction.</param>
        /// <returns>The collection of words.</returns>
        /// <remarks>Words are extracted as a whole using whitespace as the word separator.</remarks>
        public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
 
            // The caller's TextExtractionOptions is cleared during the search and restored right
            // after it; the bounds test below reads it back and applies it to whole words.
            PdfTextExtractionOptions textExtractionOptions = context.TextExtractionOptions;
            context.TextExtractionOptions = null;
            // The pattern takes runs of non-whitespace that start and end on a word boundary, so
            // punctuation at either end is trimmed: "(hello)," yields "hello", "a-b" stays whole,
            // and a run of punctuation alone such as "--" yields nothing. Each word keeps the
            // fragments of its search result.
            PdfTextSearchResultCollection searchResultCollection = SearchText(@"(\b[^\s]+\b)", PdfTextSearchOptions.RegExSearch, context);
            context.TextExtractionOptions = textExtractionOptions;

            List<PdfTextWord> words = new List<PdfTextWord>();
            for (int i = 0; i < searchResultCollection.Count; i++)
            {
                PdfTextWord textWord = new PdfTextWord(searchResultCollection[i].Text);
                textWord.TextFragments = searchResultCollection[i].TextFragments;
                words.Add(textWord);
            }

            // handle bounds
            if (context.TextExtractionOptions != null && context.TextExtractionOptions.VisualExtractionBounds != null)
            {
                // Words are checked from the end so RemoveAt does not shift words not yet visited.
                // With IncludePartialMatches the corner scan stops at the first corner inside the
                // rectangle and a word is kept if any corner is inside; otherwise a word is kept
                // only when exactly four of its corners are inside.
                PdfVisualRectangle rect = context.TextExtractionOptions.VisualExtractionBounds;
                int visualCount, j;
                for (int i = words.Count - 1; i >= 0; i--)
                {
                    visualCount = 0;
                    for (j = 0; j < words[i].WordCorners.Length; j++)
                    {
                        if (rect.IsPointInRectangle(words[i].WordCorners[j]))
                        {
                            visualCount++;
                            if (context.TextExtractionOptions.IncludePartialMatches)
                            {
                                break;
                            }
                        }
                    }
                    if (visualCount <= 0 || !context.TextExtractionOptions.IncludePartialMatches)
                    {
                        if (visualCount != 4)
                        {
                            words.RemoveAt(i);
                        }
                    }
                }                
            }
            return new PdfTextWordCollection(words);
        }

        /// <summary>
        /// Extracts page content stream operators.
        /// </summary>
        /// <returns>Page content stream operators.</returns>
        public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
        {
            // Runs the page transformer with a transform that collects operators and returns them;
            // this path does not read the Contents array directly.
            CollectOperatorsTransform pageOutput = new CollectOperatorsTransform();
            PdfPageTransformer pageTransformer = new PdfPageTransformer(_page);
            pageTransformer.ApplyTransform(pageOutput);
            return pageOutput.Operators;
        }

        /// <summary>
        /// Searches text fragments for the text using default search options - case insensitive.
        /// </summary>
        /// <param name="text">Text to search for.</param>
        /// <returns>The collection of search results.</returns>
        public PdfTextSearchResultCollection SearchText(string text)
        {
            // Plain case-insensitive search with a fresh context.
            return SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
        }

        /// <summary>
        /// Searches text fragments for the text.
        /// </summary>
        /// <param name="text">Text to search for.</param>
        /// <param name="searchOptions">Search options.</param>
        /// <returns>The collection of search results.</returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
        {
            return SearchText(text, searchOptions, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Searches text fragments for the text.
        /// </summary>
        /// <param name="text">Text to search for.</param>
        /// <param name="searchOptions">Search options.</param>
        /// <param name="context">Context of repeatable extraction.</param>
        /// <returns>The collection of search results.</returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            List<PdfTextSearchResult> foundTexts = new List<PdfTextSearchResult>();
            // Builds the same joined text as ExtractText, except that a line break becomes one
            // space, or nothing when IgnoreNewLineSpace is set, so matches can run across lines.
            StringBuilder pageText = new StringBuilder();   // combine all fragment in one string

            PdfTextFragmentCollection textFragments = ExtractTextFragments(context);
            // One slot per fragment holds its start offset in pageText; the extra last slot
            // receives a large sentinel so the fragment lookup below always stops.
            int[] fragmentPositions = new int[textFragments.Count + 1]; // fragment positions in complete text
            int i = 0;
            // get fragment positions in complete text
            for (i = 0; i < textFragments.Count; i++)
            {
                if (i > 0)
                {
                    // add CR/LF if y of fragments is different
                    if (Math.Abs(textFragments[i - 1].FragmentCorners[0].Y - textFragments[i].FragmentCorners[0].Y) > textFragments[i].TransformedFontSize * _newLineFactor)
                    {
                        if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) != PdfTextSearchOptions.IgnoreNewLineSpace)
                        {
                            pageText.Append(" ");
                        }
                    }

                    // add whitespace if words are separarted (but combined in same fragment)
                    else if (Math.Abs(textFragments[i].FragmentCorners[0].X - textFragments[i - 1].FragmentCorners[2].X) > textFragments[i].TransformedFontSize * _wordSpaceFactor)
                    {
                        if (textFragments[i].Text.Length == 0 || textFragments[i].Text[0] != ' ')
                        {
                            pageText.Append(" ");
                        }
                    }
                }
                // Recorded after any inserted space, so the offset points at the fragment's own
                // first character.
                fragmentPositions[i] = pageText.Length;
                pageText.Append(textFragments[i].Text);
            }

            fragmentPositions[i] = 999999999;   // leave some space for last fragment
            string textToSearch = pageText.ToString();
            List<string> foundStrings = new List<string>();
            List<int> ptr = new List<int>();
            // Fills foundStrings and ptr in parallel with each matched text and its start offset
            // in textToSearch.
            FindMatches(textToSearch, text, searchOptions, foundStrings, ptr); // find all inctances of search text
            int position = 0;
            int j, k, startPos, numOfChars, totalGlyphs;
            StringBuilder glyphsString;
            string condition;
            string textToSearchLow = "";
            for (j = 0; j < foundStrings.Count; j++)
            {
                position = ptr[j];
                text = foundStrings[j];
                // Lowercased so that glyph texts, also lowercased, can be located in it whatever
                // the case options are.
                textToSearchLow = text.ToLower();
                // Steps past every fragment that starts at or before the match: with offsets 0, 6,
                // 12 and a match at 8, the scan stops at i = 2, so the match begins in fragment 1
                // at character 2.
                for (i = 0; position >= fragmentPositions[i]; i++) ;    // find first fragment
                int firstFragment = i - 1;
                int firstCharPos = position - fragmentPositions[firstFragment];
                int startGlyph = 0;
                // When glyph count and text length differ, glyphs do not map one-to-one to
                // characters, so the character offset becomes a glyph index by adding glyph texts
                // until their length equals it: with glyphs "fi" and "x" and offset 2, the loop
                // stops at glyph 1. Otherwise the offset is used as the glyph index directly.
                if (textFragments[firstFragment].Glyphs.Count != textFragments[firstFragment].Text.Length && firstCharPos > 0)   // have multi byte encoding
                {
                    glyphsString = new StringBuilder();
                    totalGlyphs = textFragments[firstFragment].Glyphs.Count;
                    for (startGlyph = 0; startGlyph < totalGlyphs; startGlyph++)    // find start glyph
                    {
                        if (firstCharPos == glyphsString.Length)
                        {
                            break;
                        }
                        glyphsString.Append(textFragments[firstFragment].Glyphs[startGlyph].Text);
                    }
                }
                else
                {
                    startGlyph = firstCharPos;
                }
                startPos = startGlyph;
                PdfTextFragment textFragment;
                List<PdfTextFragment> fragments = new List<PdfTextFragment>();
                // combine glyphs to create found string
                for (k = 0; k < text.Length; )
                {
                    // k marks how far into the match the glyphs have reached: each glyph's
                    // lowercased text is found in the match from k, and k moves past it, which
                    // also skips spaces inserted between fragments. For "ab cd" over fragments
                    // "ab" and "cd", glyphs a and b bring k to 2, c is found at 3 so k becomes 4,
                    // and d ends the loop at 5.
                    condition = textFragments[firstFragment].Glyphs[startGlyph].Text.ToLower();
                    k = textToSearchLow.IndexOf(condition, k) + condition.Length;
                    startGlyph++;
                    // check if we need to switch to the new text fragment
                    if (startGlyph >= textFragments[firstFragment].Glyphs.Count)
                    {
                        // When the current fragment runs out of glyphs, the glyphs consumed in it
                        // are cut out as a sub-fragment, and matching continues at glyph 0 of the
                        // next fragment.
                        textFragment = textFragments[firstFragment].SubFragment(startPos, startGlyph - startPos);
                        fragments.Add(textFragment);
                        firstFragment++;
                        startPos = 0;
                        startGlyph = 0;
                    }
                }

                // add remaining glyphs
                if (startPos != startGlyph)
                {
                    // Glyphs consumed in the last fragment, such as "cd" in the example above, are
                    // added here; nothing is added when the match ended exactly at a fragment's
                    // end.
                    textFragment = textFragments[firstFragment].SubFragment(startPos, startGlyph - startPos);
                    fragments.Add(textFragment);
                }

                // For regex searches the result text is the matched value; for plain searches it
                // is the search text, lowercased when the search is case-insensitive.
                PdfTextSearchResult searchResult = new PdfTextSearchResult(text);
                searchResult.TextFragments = new PdfTextFragmentCollection(fragments);
                foundTexts.Add(searchResult);
            }
            return new PdfTextSearchResultCollection(foundTexts);
        }

        /// <summary>
        /// Fills matches and positions in parallel with each hit's text and start offset. A RegEx
        /// search runs the pattern as given, case-sensitive unless the pattern carries its own
        /// inline options, and returns before the case and whole-word options are checked.
        /// </summary>
        private void FindMatches(string pageText, string searchText, PdfTextSearchOptions searchOptions, List<string> matches, List<int> positions)
        {
            int matchIndex, startPos;
            if ((searchOptions & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
            {
                Regex segRegex = new Regex(searchText, RegexOptions.None);
                MatchCollection matchCollection = segRegex.Matches(pageText);

                for (matchIndex = 0; matchIndex < matchCollection.Count; matchIndex++)
                {
                    matches.Add(matchCollection[matchIndex].Value);
                    positions.Add(matchCollection[matchIndex].Index);
                }
                return;
            }

            // Unless CaseSensitiveSearch is set, both strings are lowercased, so offsets refer to
            // the lowercased page text and reported hits carry the lowercased search text.
            if ((searchOptions & PdfTextSearchOptions.CaseSensitiveSearch) != PdfTextSearchOptions.CaseSensitiveSearch)
            {
                pageText = pageText.ToLower();
                searchText = searchText.ToLower();
            }

            if (searchText.Length == 0)
            {
                return;
            }
            startPos = pageText.IndexOf(searchText);
            bool match = true;
            // Each search resumes after the end of the previous hit, so overlapping hits are never
            // reported. An empty search text yields no matches.
            for (; startPos != -1; startPos = pageText.IndexOf(searchText, startPos + searchText.Length))
            {
                match = true;

                // check for whole word
                if ((searchOptions & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch)
                {
                    // A whole-word hit needs no letter or digit immediately before or after it;
                    // the start and end of the text count as boundaries. Searching "cat" in
                    // "concat cat" rejects the hit at 3, preceded by "n", and accepts the one at
                    // 7.
                    if (startPos > 0)
                    {
                        match = match && !Char.IsLetterOrDigit(pageText[startPos - 1]);
                    }
                    if (startPos + searchText.Length < pageText.Length)
                    {
                        match = match && !Char.IsLetterOrDigit(pageText[startPos + searchText.Length]);
                    }
                }

                if (match)
                {
                    matches.Add(searchText);
                    positions.Add(startPos);
                }
            }
        }
    }
}
