using System;
using System.Globalization;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a rectangle in standard PDF coordinates.
    /// </summary>
    public class PdfStandardRectangle
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of PdfStandardRectangle class.
        /// </summary>
        /// <remarks>
        /// Default coordinates are (0, 0, 0, 0) or (bottom left corner and top right corner).
        /// </remarks>
        public PdfStandardRectangle()
        {
            // An empty rectangle: all four coordinates are zero, which IsEmpty reports as true.
            m_cosArray = new PdfCosArray(new double[] { 0, 0, 0, 0 });
        }

        /// <summary>
        /// Initializes a new instance of PdfStandardRectangle class.
        /// </summary>
        /// <param name="llx">Bottom left corner X coordinate.</param>
        /// <param name="lly">Bottom left corner Y coordinate.</param>
        /// <param name="urx">Top right corner X coordinate.</param>
        /// <param name="ury">Top right corner Y coordinate</param>
        public PdfStandardRectangle(double llx, double lly, double urx, double ury)
            : this(new double[] { llx, lly, urx, ury })
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfStandardRectangle class.
        /// </summary>
        /// <param name="ll">Bottom left corner.</param>
        /// <param name="ur">Top right corner.</param>
        public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
            : this()
        {
            // The corners are stored as given. Unlike the array constructors, nothing is
            // reordered.
            LL = ll;
            UR = ur;
        }

        internal PdfStandardRectangle(PdfCosArray array)
        {
            // The corners are normalized so that [0] <= [2] and [1] <= [3]. The elements of the
            // passed array itself are swapped. Example: [10 0 0 5] becomes [0 0 10 5].
            double[] values = array.LoadIcon();

            if (values[0] > values[2])
            {
                PdfCosObject tmp = array[0];
                array[0] = array[2];
                array[2] = tmp;
            }
            if (values[1] > values[3])
            {
                PdfCosObject tmp = array[1];
                array[1] = array[3];
                array[3] = tmp;
            }

            m_cosArray = array;
        }

        internal PdfStandardRectangle(double[] values)
        {
            // The same normalization is done in place on the caller's array, which then becomes
            // the backing store.
            if (values[0] > values[2])
            {
                double tmp = values[0];
                values[0] = values[2];
                values[2] = tmp;
            }
            if (values[1] > values[3])
            {
                double tmp = values[1];
                values[1] = values[3];
                values[3] = tmp;
            }

            m_cosArray = new PdfCosArray(values);
        }

        #endregion Constructors

        #region Propeties

        internal PdfCosArray UpdateProject
        {
            get { return CosArray; }
            set { CosArray = value; }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return m_cosArray;
            }

            set
            {
                m_cosArray = value;
            }
        }

        /// <summary>
        /// Gets bottom left corner X coordinate.
        /// </summary>
        public double LLX
        {
            get
            {
                return m_cosArray.GetElementAsNumber(0);
            }
            internal set
            {
                // The coordinate setters do not reorder, so a value past the opposite corner makes
                // Width or Height negative.
                m_cosArray[0] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets bottom left corner Y coordinate.
        /// </summary>
        public double LLY
        {
            get
            {
                return m_cosArray.GetElementAsNumber(1);
            }
            internal set
            {
                m_cosArray[1] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets bottom left corner.
        /// </summary>
        public PdfPoint LL
        {
            get
            {
                return new PdfPoint(m_cosArray.GetElementAsNumber(0), m_cosArray.GetElementAsNumber(1));
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("LL");

                m_cosArray[0] = new PdfCosNumber(value.X);
                m_cosArray[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets top right corner X coordinate.
        /// </summary>
        public double URX
        {
            get
            {
                return m_cosArray.GetElementAsNumber(2);
            }
            internal set
            {
                m_cosArray[2] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets top right corner Y coordinate.
        /// </summary>
        public double URY
        {
            get
            {
                return m_cosArray.GetElementAsNumber(3);
            }
            internal set
            {
                m_cosArray[3] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets top right corner.
        /// </summary>
        public PdfPoint UR
        {
            get
            {
                return new PdfPoint(m_cosArray.GetElementAsNumber(2), m_cosArray.GetElementAsNumber(3));
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("UR");

                m_cosArray[2] = new PdfCosNumber(value.X);
                m_cosArray[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets rectangle width measured along the rectangle horizontal axis.
        /// </summary>
        public double Width
        {
            get
            {
                return URX - LLX;
            }

            internal set
            {
                // Only a negative width throws. LLX stays fixed and URX moves: LLX = 10 with width
                // 5 gives URX = 15.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");

                URX = LLX + value;
            }
        }

        /// <summary>
        /// Gets rectangle height measured along the rectangle vertical axis.
        /// </summary>
        public double Height
        {
            get
            {
                return URY - LLY;
            }

            internal set
            {
                // Only a negative height throws. LLY stays fixed and URY moves.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");

                URY = LLY + value;
            }
        }

        #endregion Propeties

        #region Methods

        /// <summary>
        /// Converts this rectangle to human-readable string.
        /// </summary>
        /// <returns>A string that represents this rectangle.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
        }

        /// <summary>
        /// Determines whether the specified point is contained within this rectangle structure.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>true if the point is contianed within this PdfRectangle structure; otherwise false.</returns>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
                throw new ArgumentNullException("point");

            return IsPointInRectangle(point.X, point.Y);
        }

        /// <summary>
        /// Determines whether the specified point is contained within this rectangle structure.
        /// </summary>
        /// <param name="x">X position to test.</param>
        /// <param name="y">Y position to test.</param>
        /// <returns>true if the point is contianed within this PdfRectangle structure; otherwise false.</returns>
        public bool IsPointInRectangle(double x, double y)
        {
            // The edges are inclusive, so points on the border count as inside.
            return x >= LLX && x <= URX && y >= LLY && y <= URY;
        }

        internal double[] ToDoubleArray()
        {
            return m_cosArray.LoadIcon();
        }

        internal bool IsEmpty
        {
            get
            {
                // Only a null array or all four coordinates at zero counts as empty. A zero-area
                // rectangle elsewhere does not.
                return (m_cosArray == null || (LLX == 0 && LLY == 0 && URX == 0 && URY == 0));
            }
        }

        internal PdfPoint[] ClipPolygon(PdfPoint[] source)
        {
            // Only the lower-left and upper-right corners are passed to the conversion.
            PdfPoint[] corners = new PdfPoint[]
            {
                new PdfPoint(LLX, LLY),
                new PdfPoint(URX, URY)
            };

            return PdfOperatorWriter.ClipPolygon(corners, source);
        }

        #endregion Methods

        #region Fields

        private PdfCosArray m_cosArray;

        #endregion Fields
    }
}
