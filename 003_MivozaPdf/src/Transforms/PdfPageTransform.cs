/*
 * Rewrites the content of a page or other content stream container by parsing its operators,
 * passing each one through the overridable TransformOperator hook, and storing the serialized
 * result as the container's new content. TransformContent drives one container, and the parser it
 * creates hands each parsed operator to ProcessOperator, which writes the output to the buffer on
 * top of transformedStreams. When an operator draws a form XObject or sets a tiling pattern,
 * ProcessOperator swaps the context, transforms that nested container with the same instance, and
 * then restores the context. Context must be set before TransformContent is called.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Represents an abstraction of page transformations.
    /// </summary>
    public class PdfPageTransform
    {
        #region Fields

        /// <summary>
        /// Content stream operators produced during parsing.
        /// </summary>
        protected List<PdfContentStreamOperator> outputOperators;

        /// <summary>
        /// Processing context.
        /// </summary>
        protected PdfContentStreamContainer context;

        /// <summary>
        /// Transformed content streams stack.
        /// </summary>
        protected Stack<PdfBlockStream> transformedStreams;

        /// <summary>
        /// Buffer used for writing content stream.
        /// </summary>
        protected byte[] workBuffer;

        /// <summary>
        /// Content stream containers currently being transformed, outermost first.
        /// </summary>
        private List<object> activeContainers;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of the PdfPageTransform class.
        /// </summary>
        public PdfPageTransform()
        {
            // One buffer per nesting level; each TransformContent call pushes its own buffer and
            // pops it, so the top always belongs to the innermost container being transformed.
            transformedStreams = new Stack<PdfBlockStream>();
            workBuffer = new byte[4096];
            // Used as a stack of raw COS objects and searched by reference, so a container reached
            // again through nesting is not transformed while it is still in progress.
            activeContainers = new List<object>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets processing context.
        /// </summary>
        public PdfContentStreamContainer Context
        {
            // The setter is also used internally to swap the context while nested containers are
            // transformed, and then to restore it.
            get { return context; }
            internal set { context = value; }
        }

        #endregion Properties

        #region Methods

        internal virtual void TransformContent()
        {
            activeContainers.Add(context.ContentStreamContainer);
            transformedStreams.Push(new PdfBlockStream());
            // A fresh list per call, so after a nested call returns, this field refers to the list
            // created by that call.
            outputOperators = new List<PdfContentStreamOperator>();
            Setup();

            // When Contents is not an array, the container itself is used as the only candidate
            // stream; entries that are not streams are skipped.
            PdfCosArray contentStreamArray = context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentStreamArray == null)
            {
                contentStreamArray = new PdfCosArray();
                contentStreamArray.Add(Context.ContentStreamContainer);
            }
            if (contentStreamArray != null)
            {
                ContentStreamOperatorParser parser = new ContentStreamOperatorParser(this);
                parser.Context = context;
                for (int i = 0; i < contentStreamArray.Length; i++)
                {
                    PdfCosStream contentStream = contentStreamArray[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        parser.ParseContent(contentStream.DecodedStream, false, false);
                    }
                }
                // Called once after all parts are parsed, not once per stream.
                parser.HandleEndParsing();
            }

            PdfBlockStream content = transformedStreams.Pop();
            PdfCosName flateDecodeName = null;
            // Only output longer than 16 bytes is compressed. For example, 10 bytes are stored raw
            // with a null Filter, and 200 bytes are Flate-compressed with Filter set to
            // FlateDecode.
            if (content.Length > 16)
            {
                content = StreamFilters.FlateCompress(content);
                flateDecodeName = PdfNames.FlateDecode;
            }

            // A container with a Contents entry gets a single new stream in place of its old
            // stream or array, and its graphics layers are rebuilt; otherwise the container is
            // itself a stream, and its data and filter are replaced in place.
            if (context.ContentStreamContainer[PdfNames.Contents] != null)
            {
                PdfCosStream stream = new PdfCosStream();
                stream[PdfNames.Filter] = flateDecodeName;
                stream.InternalStream = content;
                context.ContentStreamContainer[PdfNames.Contents] = stream;
                (context as PdfPage).InitializeGraphicsLayers();
            }
            else
            {
                (context.ContentStreamContainer as PdfCosStream).InternalStream = content;
                context.ContentStreamContainer[PdfNames.Filter] = flateDecodeName;
            }

            activeContainers.RemoveAt(activeContainers.Count - 1);
            CleanUp();
        }

        /// <summary>
        /// Compares by reference with the COS objects currently registered, so a form that draws
        /// itself, directly or through other forms or patterns, stops the recursion.
        /// </summary>
        private bool IsBeingTransformed(PdfContentStreamContainer container)
        {
            object cos = container.ContentStreamContainer;
            foreach (object item in activeContainers)
            {
                if (ReferenceEquals(item, cos))
                {
                    return true;
                }
            }
            return false;
        }

        internal void ProcessOperator(PdfContentStreamOperator parsedOperator)
        {
            parsedOperator.Context = context;

            TransformOperator(parsedOperator, outputOperators);

            PdfBlockStream stream = transformedStreams.Peek();

            for (int i = 0; i < outputOperators.Count; i++)
            {
                outputOperators[i].Write(stream);
                // Each emitted operator ends with a line feed, which keeps consecutive operators
                // separated in the output.
                stream.WriteByte((byte)0x0A);
            }

            PdfDisplayFormXObjectOperator xO = parsedOperator as PdfDisplayFormXObjectOperator;
            // A form is descended into when the transform produced any output for this operator
            // and that form is not already being transformed.
            if (xO != null && outputOperators.Count > 0 && !IsBeingTransformed(xO.FormXObject))
            {
                // Cleared so the operators already written are not reused once nested processing
                // begins.
                outputOperators.Clear();
                PdfContentStreamContainer parentContext = context;
                context = xO.FormXObject;
                TransformContent();
                context = parentContext;
            }

            PdfSetStrokeColorNOperator strokeN = parsedOperator as PdfSetStrokeColorNOperator;
            // A pattern is descended into only when the transform kept this exact operator in its
            // output and it names a pattern.
            if (strokeN != null && outputOperators.IndexOf(strokeN) != -1 && strokeN.PatternID != null)
            {
                var patternDictionary = context.GetPatternResource(strokeN.PatternID);
                // Shading patterns and other non-tiling patterns yield null here and are left
                // untouched, because only tiling patterns carry their own content.
                PdfTilingPattern pattern = PdfPattern.Load(patternDictionary) as PdfTilingPattern;
                if (pattern != null && !IsBeingTransformed(pattern.PatternContainer))
                {
                    outputOperators.Clear();
                    PdfContentStreamContainer parentContext = context;
                    context = pattern.PatternContainer;
                    TransformContent();
                    context = parentContext;
                }
            }

            PdfSetFillColorNOperator fillN = parsedOperator as PdfSetFillColorNOperator;
            if (fillN != null && outputOperators.IndexOf(fillN) != -1 && fillN.PatternID != null)
            {
                var patternDictionary = context.GetPatternResource(fillN.PatternID);
                PdfTilingPattern pattern = PdfPattern.Load(patternDictionary) as PdfTilingPattern;
                if (pattern != null && !IsBeingTransformed(pattern.PatternContainer))
                {
                    outputOperators.Clear();
                    PdfContentStreamContainer parentContext = context;
                    context = pattern.PatternContainer;
                    TransformContent();
                    context = parentContext;
                }
            }
            // Clearing after every operator keeps each call's output limited to the operator just
            // parsed.
            outputOperators.Clear();
        }

        /// <summary>
        /// Sets up transform.
        /// </summary>
        protected virtual void Setup()
        {
        }

        /// <summary>
        /// Cleans up all data created during transformation process.
        /// </summary>
        protected virtual void CleanUp()
        {
        }

        /// <summary>
        /// Transforms single operator into another operator sequence. 
        /// If transformed operator is operator other than PdfBeginImageDataOperator then all related operator 
        /// should be added to output collection, including PdfContentStreamOperatorType.PdfBeginImageOperator and PdfEndImageOperator.
        /// </summary>
        /// <param name="input">Operator to be processed.</param>
        /// <param name="output">Transform result.</param>
        protected virtual void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // The default passes every operator through unchanged, so the base class only
            // re-serializes the content; subclasses override this to rewrite operators.
            output.Add(input);
        }

        #endregion Methods
    }
}
