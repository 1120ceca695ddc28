using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a CalGray color.
    /// </summary>
    public class PdfCalGrayColor : PdfColor
    {
        #region Members

        private double _gray;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCalGrayColor class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ColorSpace is nulls.</exception>
        /// <param name="colorSpace">The <see cref="ColorSpace">ColorSpace</see> of the Color.</param>
        public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace)
            : base(colorSpace)
        { }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the Gray value.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Gray is less than 0 or greater than 1.</exception>
        public double Gray
        {
            get
            {
                return _gray;
            }
            set
            {
                // Values outside the closed range 0 to 1 are rejected; the value is not clamped.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");

                _gray = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCalGrayColor color = obj as PdfCalGrayColor;
            if (color == null)
                return false;

            // Colors equal only when they share an equal space as well as an equal gray level.
            if (!ColorSpace.Equals(color.ColorSpace))
                return false;

            return color.Gray == this.Gray;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes only the gray level; equal colors have equal gray, so the Equals contract
            // still holds.
            return _gray.GetHashCode();
        }

        /// <summary>
        /// Creats a copy of the PdfCalGrayColor.
        /// </summary>
        public override PdfColor Copy()
        {
            // The copy shares the same space instance; only the gray level is duplicated.
            PdfCalGrayColor color = new PdfCalGrayColor(this.ColorSpace as PdfCalGrayColorSpace);
            color.Gray = this.Gray;
            return color;
        }

        #endregion Public Methods

        #region Internals Methods

        internal override int ToCosArray(double[] cosArray, int index)
        {
            cosArray[index] = _gray;
            // Returns the number of slots written, one for a single gray component.
            return 1;
        }

        #endregion Internal Methods
    }
}
