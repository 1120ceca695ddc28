using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Specifies the name, opacity, visibility and transformation of a node of the 3D artwork.
    /// </summary>
    public class Pdf3DNode
    {
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public Pdf3DNode()
        {
            this.activeDictionary = new PdfCosDictionaryContainer();
            // The setter clamps to 0..1, so 100.0 is stored as 1, which means fully opaque.
            this.Opacity = 100.0;
        }

        internal Pdf3DNode(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.activeDictionary;
            }
            set
            {
                this.activeDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the node.
        /// </summary>
        public string Name
        {
            get
            {
                return this.activeDictionary.GetEntryAsString("/N", null);
            }
            set
            {
                // An empty string is rejected as well as null, and both raise
                // ArgumentNullException.
                if (String.IsNullOrEmpty(value)) { throw new ArgumentNullException("Name", "Name cannot be null or empty."); }
                this.activeDictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the rendering of the node and its descendants.
        /// </summary>
        public double Opacity
        {
            get
            {
                // When the entry is absent the node is fully opaque.
                return this.activeDictionary.GetEntryAsNumber("/O", 1);
            }
            set
            {
                if (value < 0) { value = 0; }
                if (value > 1) { value = 1; }
                this.activeDictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the node.
        /// </summary>
        public bool Visible
        {
            get
            {
                // When the entry is absent the node is visible.
                return this.activeDictionary.GetEntryAsBool("/V", true);
            }
            set
            {
                this.activeDictionary[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the optional value of the node transformation matrix.
        /// </summary>
        public double[] Matrix
        {
            get
            {
                double[] result = null;
                PdfCosArray matrixArray = this.activeDictionary[PdfNames.M] as PdfCosArray;
                if (matrixArray != null)
                {
                    result = matrixArray.LoadIcon();
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    // Exactly twelve numbers are required; the getter returns whatever array is
                    // stored, without checking its length.
                    if (value.Length != 12) { throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements."); }
                    PdfCosArray matrixArray = new PdfCosArray(value);
                    this.activeDictionary[PdfNames.M] = matrixArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.M] = null;
                }
            }
        }
    }
}
