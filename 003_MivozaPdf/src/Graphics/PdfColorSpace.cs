using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the colors space the define the available <see cref="PdfColor">Colors</see>.
    /// </summary>
    public class PdfColorSpace
    {
        #region members

        private PdfCosObject _cosColorSpaceObject;
        private string resourceName;

        #endregion members

        #region Fields

        /// <summary>
        /// Cached buffer.
        /// </summary>
        protected byte[] workBuffer;

        /// <summary>
        /// Name of color space..
        /// </summary>
        protected string name;

        /// <summary>
        /// Type of Color Space.
        /// </summary>
        protected PdfColorSpaceType type;

        /// <summary>
        ///  Operator used to draw strokes using this color space.
        /// </summary>
        protected string strokeOperator;

        /// <summary>
        /// Operator used to fiil paths using this color space.
        /// </summary>
        protected string fillOperator;

        #endregion Fields

        #region Constructors

        internal PdfColorSpace(PdfCosObject cosColorSpace)
        {
            _cosColorSpaceObject = cosColorSpace;

            this.type = PdfColorSpaceType.Unknown;
            // A random GUID suffix gives each space a resource name that will not collide with
            // others on the same page.
            this.name = "/CS_" + Guid.NewGuid().ToString("N").ToUpper();
            // The defaults SC/sc are the generic PDF operators for setting a color; subclasses can
            // replace them.
            this.strokeOperator = "SC";
            this.fillOperator = "sc";
            // Eight bytes is enough for the three RGB bytes that ToRgbColor reads.
            this.workBuffer = new byte[8];
        }

        #endregion Constructors

        #region Properties

        internal string StrokeOperator
        {
            get { return this.strokeOperator; }
        }

        internal string FillOperator
        {
            get { return this.fillOperator; }
        }

        internal PdfCosObject CosColorSpace
        {
            get { return _cosColorSpaceObject; }
            set { _cosColorSpaceObject = value; }
        }

        /// <summary>
        /// Gets the Cos colorspace object.
        /// </summary>
        public PdfCosObject CosObject
        {
            get { return _cosColorSpaceObject; }
        }

        internal virtual string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets the Type of Color Space.
        /// </summary>
        public PdfColorSpaceType Type
        {
            get { return type; }

        }

        /// <summary>
        /// Gets the Number of Color Components.
        /// </summary>
        public virtual int ColorComponentCount
        {
            get
            {
                // The base class reports one component; spaces with more must override this, or
                // Value arrays will be too short.
                return 1;
            }
        }

        internal PdfCosObject CosColorSpaceObject
        {
            get { return _cosColorSpaceObject; }
        }

        internal virtual string ColorspaceName
        {
            get { return _cosColorSpaceObject is PdfCosName ? ((PdfCosName)_cosColorSpaceObject).Value : null; }
        }

        /// <summary>
        /// Name used for this space in a content stream: the resource name given by a parser, or
        /// else the device family name (/DeviceRGB, ...).
        /// </summary>
        internal string ContentStreamName
        {
            get { return resourceName != null ? resourceName : ColorspaceName; }
            set { resourceName = value; }
        }

        internal string ResourceName { get { return ContentStreamName; } }
        internal string ContentStreamResourceName { get { return ContentStreamName; } }

        internal PdfColorSpaceType ColorSpaceType
        {
            get { return EffectiveType; }
        }

        internal PdfColorSpaceType FamilyType
        {
            get { return EffectiveType; }
        }

        internal virtual PdfColorSpaceType EffectiveType
        {
            get
            {
                return PdfColorSpaceType.Gray;
            }
        }

        #endregion Properties

        #region Internal Methods

        /// <summary>
        /// Converts the Specified Color to an equivalent Rgb.
        /// </summary>
        /// <param name="color">An array of color component values specifying a color.</param>
        /// <param name="colorOffset">An integer value specifying the starting index of the color value in the color array.</param>
        /// <param name="rgb">An array of Rgb component values.</param>
        /// <param name="rgbOffset">An integer value specifying the starting index of the Rgb value in the rgb array.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Init()
        {
        }

        internal virtual PdfRgbColor ToRgbColor(double[] colorValues)
        {
            // The buffer is shared, so calls on the same instance at the same time would overwrite
            // each other's results.
            ConvertToRgb(colorValues, 0, workBuffer, 0);
            PdfRgbColor rgbColor = new PdfRgbColor(workBuffer[0], workBuffer[1], workBuffer[2]);
            return rgbColor;
        }

        internal virtual PdfColor CreateColor(double[] colorValues)
        {
            return null;
        }

        internal PdfColor MakeColor(double[] colorValues)
        {
            return CreateColor(colorValues);
        }

        internal PdfColor ApplyColor(double[] colorValues)
        {
            return CreateColor(colorValues);
        }

        /// <summary>
        /// Converts color values of this space to the components of its device family (<see cref="EffectiveType"/>).
        /// </summary>
        internal virtual void GetColorComponents(double[] color, int colorOffset, double[] colorComponents, int offset)
        {
            Array.Copy(color, colorOffset, colorComponents, offset, ColorComponentCount);
        }

        internal void ToDeviceColor(double[] color, int colorOffset, double[] colorComponents, int offset)
        {
            GetColorComponents(color, colorOffset, colorComponents, offset);
        }

        internal void ToFamilyComponents(double[] color, int colorOffset, double[] colorComponents, int offset)
        {
            GetColorComponents(color, colorOffset, colorComponents, offset);
        }

        #endregion Internal Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
        {
            // Stays null for unknown names, empty arrays or other object types, so callers must
            // handle a null result.
            PdfColorSpace result = null;
            PdfCosName name = cosColorSpace as PdfCosName;
            if (name != null)
            {
                // Short names such as /RGB, /CMYK and /G are accepted only as plain names; the
                // array form checks only full family names.
                if (name.Value == "/DeviceRGB" || name.Value == "/RGB")
                {
                    result = new PdfRgbColorSpace();
                }
                else if (name.Value == "/DeviceCMYK" || name.Value == "/CMYK")
                {
                    result = new PdfCmykColorSpace();
                }
                else if (name.Value == "/DeviceGray" || name.Value == "/G")
                {
                    result = new PdfGrayColorSpace();
                }
            }
            else
            {
                PdfCosArray cosArray = cosColorSpace as PdfCosArray;
                if (cosArray != null && cosArray.Length > 0)
                {
                    string cosColorFamily = cosArray.GetElementAsString(0);

                    if (cosColorFamily == "/DeviceRGB")
                    {
                        result = new PdfRgbColorSpace();
                    }
                    else if (cosColorFamily == "/DeviceCMYK")
                    {
                        result = new PdfCmykColorSpace();
                    }
                    else if (cosColorFamily == "/DeviceGray")
                    {
                        result = new PdfGrayColorSpace();
                    }
                    else if (cosColorFamily == "/ICCBased")
                    {
                        result = new PdfIccColorSpace(cosArray);
                    }

                    else if (cosColorFamily == "/Indexed" || cosColorFamily == "/I")
                    {
                        // /I is accepted as a short form of /Indexed in the array form.
                        result = new PdfIndexedColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/Separation")
                    {
                        result = new PdfSeparationColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/Lab")
                    {
                        result = new PdfLabColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/CalGray")
                    {
                        result = new PdfCalGrayColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/CalRGB")
                    {
                        result = new PdfCalRgbColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/DeviceN")
                    {
                        result = new PdfDeviceNColorSpace(cosArray);
                    }
                    else if (cosColorFamily == "/Pattern")
                    {
                        // The pattern space is built without its array, so any underlying color
                        // space in the array is not used.
                        result = new PdfPatternColorSpace(null);
                    }
                    else
                    {
                        // Unknown families still produce a generic one-component Gray-type space
                        // that keeps the array, instead of returning null.
                        result = new PdfColorSpace(cosArray);
                    }
                }
            }

            return result;
        }
    }
}
