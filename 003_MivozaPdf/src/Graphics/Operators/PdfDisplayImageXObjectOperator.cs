using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;Do&quot; content stream operator.
    /// </summary>
    public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDisplayImageXObjectOperator" /> class.
        /// </summary>
        public PdfDisplayImageXObjectOperator() : base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfDisplayImageXObjectOperator" /> class.
        /// </summary>
        /// <param name="imageID"></param>
        public PdfDisplayImageXObjectOperator(PdfCosName imageID) : this(imageID, null)
        {
        }

        /// <summary>
        /// The image stream may be null, as it is when the public one-argument constructor is used.
        /// </summary>
        internal PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageXObject) : base(PdfContentStreamOperatorType.DisplayXObject)
        {
            _imageID = imageID;
            _imageXObject = imageXObject;
        }

        PdfVisualImage _image;
        PdfCosName _imageID;
        /// <summary>
        /// Gets or sets the image ID.
        /// </summary>
        public PdfCosName ImageID
        {
            get { return _imageID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ImageID");
                }
                _imageID = value;
            }
        }

        /// <summary>
        /// Gets image.
        /// </summary>
        public PdfVisualImage Image
        {
            get
            {
                if (_image == null)
                {
                    // Decoded on first access and cached; later changes to ImageID do not
                    // re-decode.
                    _image = PdfImageDecoder.PublishFunction(_imageXObject, false);
                }
                return _image;
            }
        }

        PdfCosStream _imageXObject;

        internal override void Write(Stream cosStream)
        {
            // Without an image ID nothing is written, so the operator drops out of the stream
            // silently.
            if (_imageID != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _imageID.Value);
                cosStream.WriteByte((byte)' ');
                base.Write(cosStream);
            }
        }
    }
}
