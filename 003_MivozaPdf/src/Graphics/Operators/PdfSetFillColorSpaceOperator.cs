using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{

    /// <summary>
    /// Represents the &quot;cs&quot; content stream operator.
    /// </summary>
    public class PdfSetFillColorSpaceOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorSpaceOperator" /> class.
        /// </summary>
        public PdfSetFillColorSpaceOperator() : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetFillColorSpaceOperator" /> class.
        /// </summary>
        /// <param name="colorSpaceID"></param>
        public PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID) : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
            _colorSpaceID = colorSpaceID;
        }

        /// <summary>
        /// Given both values, the space is stored without setting the dirty flag, so it is not
        /// written to the resources.
        /// </summary>
        internal PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace) : this(colorSpaceID)
        {
            _colorSpace = colorSpace;
        }

        PdfCosName _colorSpaceID;
        /// <summary>
        /// Gets or sets the color space ID.
        /// </summary>
        public PdfCosName ColorSpaceID
        {
            get { return _colorSpaceID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorSpaceID");
                }
                _colorSpaceID = value;
            }
        }

        bool _isDirty;
        PdfColorSpace _colorSpace;
        /// <summary>
        /// Gets or sets the color space.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get { return _colorSpace; }
            set
            {
                // Marked dirty only when a different object is assigned; re-assigning the same
                // instance leaves the flag unchanged.
                _isDirty |= (object)value != (object)_colorSpace;
                _colorSpace = value;
            }
        }

        internal override void Write(Stream cosStream)
        {
            // Without an ID nothing is written and the resources are left untouched.
            if (_colorSpaceID != null)
            {
                PdfTokenWriter.WriteAscii(cosStream, _colorSpaceID.Value);
                cosStream.WriteByte((byte)' ');
                base.Write(cosStream);
                // The resource update runs after the operator bytes are written and needs Context;
                // the dirty flag is never reset here, so each later write repeats the update.
                if (_isDirty && _colorSpace != null && Context != null)
                {
                    //update color space in resource dictionary
                    //color space resource may be created in the resource dictionary here
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources == null)
                    {
                        // Missing Resources and ColorSpace dictionaries are created, so writing
                        // can change the container.
                        resources = new PdfCosDictionary();
                        Context.ContentStreamContainer[PdfNames.Resources] = resources;
                    }
                    PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                    if (colorSpaces == null)
                    {
                        colorSpaces = new PdfCosDictionary();
                        resources[PdfNames.ColorSpace] = colorSpaces;
                    }
                    // Any existing entry under the same ID is overwritten.
                    colorSpaces[_colorSpaceID] = _colorSpace.CosColorSpaceObject;
                }
            }
        }
    }
}
