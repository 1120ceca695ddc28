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
