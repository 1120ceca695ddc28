using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;gs&quot; general graphics state content stream operator.
    /// </summary>
    public class PdfSetGraphicsStateOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator" /> class.
        /// </summary>
        public PdfSetGraphicsStateOperator() : base(PdfContentStreamOperatorType.SetGraphicsState)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator" /> class.
        /// </summary>
        /// <param name="graphicsStateID"></param>
        public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID) : base(PdfContentStreamOperatorType.SetGraphicsState)
        {
            // The constructor accepts null, unlike the setter.
            _graphicsStateID = graphicsStateID;
        }

        PdfCosName _graphicsStateID;
        /// <summary>
        /// Gets or sets the graphics state ID.
        /// </summary>
        public PdfCosName GraphicsStateID
        {
            get { return _graphicsStateID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("GraphicsStateID");
                }
                _graphicsStateID = value;
            }
        }

        internal override void Write(Stream cosStream)
        {
            // Without a graphics state ID nothing is written, not even the operator name.
            if (_graphicsStateID != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _graphicsStateID.Value);
                cosStream.WriteByte((byte)' ');
                base.Write(cosStream);
            }
        }
    }
}
