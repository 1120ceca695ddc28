using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color defined in a color space.
    /// </summary>
    public abstract partial class PdfColor
    {
        #region Members

        private PdfColorSpace _colorSpace;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Initializes a new instata of the PdfColor class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><see cref="ColorSpace">ColorSpace</see> is null.</exception>
        /// <param name="colorSpace">The <see cref="ColorSpace">ColorSpace</see> of the Color.</param>
        public PdfColor(PdfColorSpace colorSpace)
        {
            // Every color needs a space, because Value and ToRgbColor use it for sizing and
            // conversion.
            if (colorSpace == null)
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null.");

            _colorSpace = colorSpace;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The <see cref="ColorSpace">ColorSpace</see> of the Color.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return _colorSpace;
            }
        }

        internal double[] Value
        {
            get
            {
                // The array is sized by the space's component count, and ToCosArray must fill
                // exactly that many slots.
                double[] result = new double[_colorSpace.ColorComponentCount];
                ToCosArray(result, 0);
                return result;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            // Kept at the reference hash; subclasses override it together with Equals.
            return base.GetHashCode();
        }

        #endregion Public Methods

        #region Internal Methods

        internal bool TryParseCosArray(double[] colorValues)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Creates a copy of the color.
        /// </summary>
        public abstract PdfColor Copy();

        /// <summary>
        /// Writes the color components at offset and returns how many were written.
        /// </summary>
        internal abstract int ToCosArray(double[] values, int offset);

        internal int GetComponents(double[] values, int offset)
        {
            return ToCosArray(values, offset);
        }

        internal double[] ComponentArray
        {
            get { return Value; }
        }

        // Other names used by annotation and form code for the same two members.
        internal double[] Components { get { return Value; } }
        internal double[] ComponentValues { get { return Value; } }
        internal double[] ColorComponents { get { return Value; } }
        internal int CopyComponents(double[] values, int offset) { return ToCosArray(values, offset); }
        internal int WriteBuffer(double[] values, int offset) { return ToCosArray(values, offset); }
        internal int FillComponents(double[] values, int offset) { return ToCosArray(values, offset); }
        internal int WriteToContext(double[] values, int offset) { return ToCosArray(values, offset); }

        /// <summary>
        /// True when values holds exactly the components of this color.
        /// </summary>
        internal bool HasSameComponents(double[] values)
        {
            if (values == null)
            {
                return false;
            }
            double[] own = Value;
            if (own.Length != values.Length)
            {
                return false;
            }
            for (int i = 0; i < own.Length; i++)
            {
                if (own[i] != values[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts the PdfColor to an equivalent RGB Color.
        /// </summary>
        public virtual PdfRgbColor ToRgbColor()
        {
            // Conversion goes through the space, so the result depends on how that space
            // implements ConvertToRgb.
            return _colorSpace.ToRgbColor(Value);
        }

        #endregion Internal Methods
    }
}
