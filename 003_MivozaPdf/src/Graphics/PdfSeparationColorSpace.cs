/*
 * Models a Separation color space, where one tint value is mapped by a tint transform function
 * into an alternate color space. It is built either from an existing COS array (colorant name at
 * index 1, alternate space at 2, function dictionary at 3) or as a new array with a CMYK
 * alternate. The property setters write back into that array so the object and its serialized form
 * stay in step. RGB conversion runs the function and then the alternate space, and caches the
 * resulting bytes per tint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Separation color space
    /// </summary>
    public class PdfSeparationColorSpace : PdfColorSpace
    {
        PdfFunction _tintTransform;
        PdfColorSpace _alternateColorSpace;
        /// <summary>
        /// Keyed by the exact double tint value, so 0.5 and 0.5000001 are separate entries; nothing
        /// in this class removes entries.
        /// </summary>
        Dictionary<double, byte[]> _rgbCache;

        internal PdfSeparationColorSpace(PdfCosArray cosObject)
            : base(cosObject)
        {
            PdfCosObject cosObj = _cosArray.GetElement(2);

            _alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosObj);
            // If element 3 is not a dictionary, _tintTransform stays null.
            PdfCosDictionary funcDict = _cosArray[3] as PdfCosDictionary;

            if (funcDict != null)
            {
                _tintTransform = PdfFunction.CreateFromCosFunction(funcDict);
            }

            type = PdfColorSpaceType.Separation;

            // Separation colors must be set with the SCN/scn operators; SC/sc do not accept
            // Separation spaces.
            strokeOperator = "SCN";
            fillOperator = "scn";

            _rgbCache = new Dictionary<double, byte[]>();
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfSeparationColorSpace"/> class.
        /// </summary>
        public PdfSeparationColorSpace()
            : base(new PdfCosArray())
        {
            // Elements must be added in this order, because Colorant, AlternateColorSpace and
            // TintTransform address indexes 1, 2 and 3 directly.
            _cosArray.Add(PdfNames.Separation);
            _cosArray.Add(PdfNames.All);
            _alternateColorSpace = new PdfCmykColorSpace();
            _cosArray.Add(_alternateColorSpace.CosColorSpace);
            _tintTransform = new PdfPostScriptFunction();
            _tintTransform.Domain = new double[2] { 0d, 1d };
            // The Domain has one input pair and the Range has four output pairs, matching CMYK's
            // four components; "{dup dup dup}" turns tint t into t t t t, so tint 0.4 becomes CMYK
            // 0.4 0.4 0.4 0.4.
            _tintTransform.Range = new double[8] { 0d, 1d, 0d, 1d, 0d, 1d, 0d, 1d };
            (_tintTransform as PdfPostScriptFunction).PostScript = PdfStringConverter.Convert("{dup dup dup}");
            _cosArray.Add(_tintTransform.CosDictionary);

            type = PdfColorSpaceType.Separation;

            strokeOperator = "SCN";
            fillOperator = "scn";

            _rgbCache = new Dictionary<double, byte[]>();
        }

        internal PdfCosArray _cosArray
        {
            get
            {
                // Null when the underlying color space object is not an array.
                return CosColorSpace as PdfCosArray;
            }
        }

        /// <summary>
        /// Gets or sets color tint transform function.
        /// </summary>
        public PdfFunction TintTransform
        {
            get
            {
                return _tintTransform;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }

                _tintTransform = value;
                // Replaces element 3 so the written array uses the new function.
                _cosArray[3] = _tintTransform.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets colorant name.
        /// </summary>
        public string Colorant
        {
            get
            {
                // Drops the leading slash of the stored name before decoding; the setter adds it
                // back after encoding, so "Gold" is stored as "/Gold".
                string str = _cosArray.GetElementAsString(1).Substring(1);
                return PdfNameEncoder.Decode(str);
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
                }

                _cosArray[1] = new PdfCosName("/" + PdfNameEncoder.Encode(value));
            }
        }

        /// <summary>
        /// Gets or sets alternate color space.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return _alternateColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }

                _alternateColorSpace = value;
                _cosArray[2] = _alternateColorSpace.CosColorSpace;
            }
        }

        /// <summary>
        /// Gets number of components for color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 1; // tint value
            }
        }

        internal override PdfColorSpaceType EffectiveType
        {
            get
            {
                // Reports the alternate's type, so a Separation space with a CMYK alternate counts
                // as CMYK.
                return _alternateColorSpace.EffectiveType;
            }
        }

        /// <summary>
        /// Converts color values to RGB color values
        /// </summary>
        /// <param name="color">Color values</param>
        /// <param name="colorOffset">Color values offset</param>
        /// <param name="rgb">RGB color array</param>
        /// <param name="rgbOffset">RGB array offset where color values will be written</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {            
            // The lookup uses color[colorOffset], the tint, as its key. A repeated tint copies the stored
            // bytes and skips the function call.
            if (_rgbCache.ContainsKey(color[colorOffset]))
            {
                byte[] val = _rgbCache[color[colorOffset]];
                rgb[rgbOffset] = val[0];
                rgb[rgbOffset + 1] = val[1];
                rgb[rgbOffset + 2] = val[2];
            }
            else
            {
                byte[] rgbCachItem = new byte[3];
                // On a miss, the alternate space writes straight into rgb at rgbOffset, and those
                // three bytes are then copied into a new array, so later writes to the caller's
                // buffer cannot change the cached entry.
                double[] alternateColor = _tintTransform.Calculate(new double[] { color[colorOffset] });
                _alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);
                rgbCachItem[0] = rgb[rgbOffset];
                rgbCachItem[1] = rgb[rgbOffset + 1];
                rgbCachItem[2] = rgb[rgbOffset + 2];
                _rgbCache[color[colorOffset]] = rgbCachItem;
            }
        }

        internal override void GetColorComponents(double[] sourceColor, int sourceOffset, double[] destinationColor, int destinationOffset)
        {
            // Writes alternate-space components rather than the tint, so the destination needs
            // room for the alternate's component count from destinationOffset.
            double[] clrVal = _tintTransform.Calculate(new double[] { sourceColor[sourceOffset] });
            _alternateColorSpace.GetColorComponents(clrVal, 0, destinationColor, destinationOffset);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            PdfSeparationColor color = new PdfSeparationColor(this);
            // Only the first component is read; a null or empty array throws.
            color.Tint = (components[0]);
            return color;
        }
    }
}
