using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;BMC&quot; content stream operator.
    /// </summary>
    public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
    {

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDefineMarkedContentOperator" /> class.
        /// </summary>
        public PdfDefineMarkedContentOperator() : base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
        }

        /// <summary>
        ///   Initializes an operator of the given type with a tag (the base of &quot;BMC&quot;).
        /// </summary>
        protected PdfDefineMarkedContentOperator(PdfContentStreamOperatorType type, PdfCosName tag) : base(type)
        {
            _tag = tag;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDefineMarkedContentOperator" /> class.
        /// </summary>
        /// <param name="tag"></param>
        public PdfDefineMarkedContentOperator(PdfCosName tag) :
            base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
            // The constructor accepts null even though the Tag setter rejects it; a null tag is
            // then simply left out when written.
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

        internal override void Write(Stream cosStream)
        {
            // With no tag only the operator name is written, giving an operator with no operand.
            if (_tag != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _tag.Value);
                // A space separates the name operand from the operator name the base call writes
                // next.
                cosStream.WriteByte((byte)' ');
            }
            base.Write(cosStream);
        }
    }
}
