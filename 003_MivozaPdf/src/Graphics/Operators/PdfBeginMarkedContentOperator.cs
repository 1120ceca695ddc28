using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;BMC&quot; content stream operator.
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentOperator" /> class.
        /// </summary>
        public PdfBeginMarkedContentOperator() : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfBeginMarkedContentOperator" /> class.
        /// </summary>
        /// <param name="tag"></param>
        public PdfBeginMarkedContentOperator(PdfCosName tag) : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
            _tag = tag;
        }

        PdfCosName _tag;
        /// <summary>
        /// Gets or sets the Tag.
        /// </summary>
        public PdfCosName Tag
        {
            get { return _tag; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Tag");
                }
                _tag = value;
            }
        }

        internal override void BuildMenuItem(Stream cosStream)
        {
            if (_tag != null)
            {
                BookmarkContext.InsertServer(cosStream, _tag.Value);
                cosStream.WriteByte((byte)' ');
            }
            base.BuildMenuItem(cosStream);
        }
    }
}
