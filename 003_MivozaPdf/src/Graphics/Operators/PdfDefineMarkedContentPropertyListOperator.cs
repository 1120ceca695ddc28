using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;DP&quot; content stream operator.
    /// </summary>
    public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDefineMarkedContentPropertyListOperator" /> class.
        /// </summary>
        public PdfDefineMarkedContentPropertyListOperator() : base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDefineMarkedContentPropertyListOperator" /> class.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="properties"></param>
        public PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties) :
            base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
            _tag = tag;
            _properties = properties;
        }

        /// <summary>
        ///   Initializes an operator of the given type with a tag and a property list (the base of &quot;BDC&quot;).
        /// </summary>
        protected PdfDefineMarkedContentPropertyListOperator(PdfContentStreamOperatorType type, PdfCosName tag, PdfCosObject properties) :
            base(type)
        {
            _tag = tag;
            _properties = properties;
        }

        PdfCosName _tag;
        /// <summary>
        /// Gets or sets the tag.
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

        PdfCosObject _properties;
        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public PdfCosObject Properties
        {
            get { return _properties; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Properties");
                }
                // Only a name (a reference into the resource dictionary) or an inline dictionary
                // is accepted; any other COS type is refused here, though the constructor does not
                // check it.
                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                {
                    throw new ArgumentOutOfRangeException("Properties",
                        "Properties must be either a COS name or a COS dictionary.");
                }
                _properties = value;
            }
        }

        internal override void Write(Stream cosStream)
        {
            // Operands go out as tag, then properties, then the operator name; each operand is
            // followed by one space.
            if (_tag != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _tag.Value);
                cosStream.WriteByte((byte)' ');
            }

            if (_properties != null)
            {
                // A fresh serializer is built for each write and writes the properties object
                // straight into the same stream.
                SaveContext ser = new SaveContext(0, cosStream, new NoSecurityHandler(), false);
                _properties.WriteTo(ser, 0);
                cosStream.WriteByte((byte)' ');
            }
            base.Write(cosStream);
        }
    }
}
