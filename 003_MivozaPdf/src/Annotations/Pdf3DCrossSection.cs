/*
 * Wraps a PDF dictionary describing one cutting plane through 3D artwork and exposes its center,
 * orientation, plane opacity, colors and intersection flag as typed properties. A new instance
 * starts with an opacity of 0.5 and a false IV flag, while the internal constructor adopts an
 * existing dictionary unchanged. Each getter reads the current dictionary and returns a default or
 * null when an entry is missing or malformed. Each setter replaces its entry outright rather than
 * editing an existing array.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Encapsulates the notion of a cross-section object which defines the plane in which to cut the 3D artwork. It also defines the look of the cross-section.
    /// </summary>
    public class Pdf3DCrossSection
    {
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public Pdf3DCrossSection()
        {
            this.activeDictionary = new PdfCosDictionaryContainer();
            this.activeDictionary[PdfNames.PO] = new PdfCosNumber(0.5);
            this.activeDictionary[PdfNames.IV] = new PdfCosBoolean(false);
        }

        internal Pdf3DCrossSection(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
        }

        /// <summary>
        /// Swapping the dictionary redirects every property to the new one; nothing is copied over
        /// from the old one.
        /// </summary>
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
        /// Gets or sets the center of rotation for defining the cross-section plane.
        /// </summary>
        public double[] CenterOfRotation
        {
            get
            {
                double[] result = null;
                // Any entry under C that is not an array makes the getter return null; unlike the
                // setter, no length check is made on read.
                PdfCosArray centerArray = this.activeDictionary[PdfNames.C] as PdfCosArray;
                if (centerArray != null)
                {
                    result = centerArray.LoadIcon();
                }

                return result;
            }
            set
            {
                // Null stores null under C instead of throwing; a non-null array of any length
                // other than three is rejected before the dictionary is touched.
                if (value != null)
                {
                    if (value.Length != 3) { throw new ArgumentOutOfRangeException("Center", "Center array must have 3 elements."); }
                    PdfCosArray centerArray = new PdfCosArray(value);
                    this.activeDictionary[PdfNames.C] = centerArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the plane defined by the cross-section.
        /// </summary>
        public object[] Orientation
        {
            get
            {
                object[] result = null;
                PdfCosArray orientationArray = this.activeDictionary[PdfNames.O] as PdfCosArray;
                if (orientationArray != null)
                {
                    result = new object[orientationArray.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        // Null slots in the stored array come back as null elements and any other
                        // slot is read as a number, so [0 null 45] returns 0, null and 45 boxed as
                        // numbers.
                        PdfCosNull nullValue = orientationArray.GetElement(i) as PdfCosNull;
                        if (nullValue != null)
                        { result[i] = null; }
                        else
                        { result[i] = orientationArray.GetElementAsNumber(i); }
                    }
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    // Exactly three elements are required; each non-null element must be a boxed
                    // double, because the unboxing cast at the Add call fails for a boxed int or
                    // float.
                    if (value.Length != 3) { throw new ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements."); }
                    PdfCosArray orientationArray = new PdfCosArray();
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Null elements are written as PDF null objects, which the getter turns
                        // back into null.
                        if (value[i] == null)
                        {
                            orientationArray.Add(new PdfCosNull());
                        }
                        else
                        {
                            orientationArray.Add(new PdfCosNumber((double)value[i]));
                        }
                    }

                    this.activeDictionary[PdfNames.O] = orientationArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.O] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the cross-section plane graphic.
        /// </summary>
        public double Opacity
        {
            get
            {
                // An absent PO entry reads as 0.5, matching the value the public constructor
                // stores.
                return this.activeDictionary.GetEntryAsNumber("/PO", 0.5);
            }
            set
            {
                // Out-of-range values are clamped rather than rejected: 1.7 is stored as 1 and
                // -0.2 as 0.
                if (value < 0) { value = 0; }
                if (value > 1) { value = 1; }
                this.activeDictionary[PdfNames.PO] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the cross-section plane graphic.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor result = null;
                PdfCosArray colorArray = this.activeDictionary[PdfNames.PC] as PdfCosArray;
                // The stored array holds a color space name followed by three components, so only
                // four-element arrays yield a color and the components are read from indexes 1 to
                // 3.
                if (colorArray != null && colorArray.Length == 4)
                {
                    // Adding 0.5 rounds to nearest: a component of 0.2 gives 51 + 0.5 = 51.5,
                    // which the cast truncates to 51.
                    byte r = (byte)((colorArray.GetElementAsNumber(1) * 255) + 0.5);
                    byte g = (byte)((colorArray.GetElementAsNumber(2) * 255) + 0.5);
                    byte b = (byte)((colorArray.GetElementAsNumber(3) * 255) + 0.5);
                    result = new PdfRgbColor(r, g, b);
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    PdfCosArray colorArray = new PdfCosArray();
                    // The name goes first so that the getter's index offset of one lines up with
                    // R, G and B; an R of 255 is stored as 1.
                    colorArray.Add(new PdfCosName("/DeviceRGB"));
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.activeDictionary[PdfNames.PC] = colorArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.PC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether to draw a border and fill insides the region defined by the plane intersect the 3D artwork.
        /// </summary>
        public bool VisibleIntersection
        {
            get
            {
                // A missing IV entry reads as false, the same value the public constructor writes.
                return this.activeDictionary.GetEntryAsBool("/IV", false);
            }
            set
            {
                this.activeDictionary[PdfNames.IV] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the color for the line to use when drawing the intersection region between the plane and the 3D artwork on the screen. 
        /// </summary>
        public PdfRgbColor IntersectionColor
        {
            get
            {
                PdfRgbColor result = null;
                PdfCosArray colorArray = this.activeDictionary[PdfNames.IC] as PdfCosArray;
                // The layout matches Color: a name followed by three components, read from indexes
                // 1 to 3 of a four-element array.
                if (colorArray != null && colorArray.Length == 4)
                {
                    byte r = (byte)((colorArray.GetElementAsNumber(1) * 255) + 0.5);
                    byte g = (byte)((colorArray.GetElementAsNumber(2) * 255) + 0.5);
                    byte b = (byte)((colorArray.GetElementAsNumber(3) * 255) + 0.5);
                    result = new PdfRgbColor(r, g, b);
                }

                return result;
            }
            set
            {
                // Null stores null under IC, so the getter then finds no array and returns null.
                if (value != null)
                {
                    PdfCosArray colorArray = new PdfCosArray();
                    colorArray.Add(new PdfCosName("/DeviceRGB"));
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.activeDictionary[PdfNames.IC] = colorArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.IC] = null;
                }
            }
        }
    }
}
