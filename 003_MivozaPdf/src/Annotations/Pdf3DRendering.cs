/*
 * Wraps a 3D render-mode dictionary. The public constructor builds a new dictionary with default
 * type, mode, opacity and crease entries, while the internal constructor wraps an existing
 * dictionary. Every property reads and writes entries of that one dictionary directly and caches
 * nothing, so code holding the same dictionary sees each change at once. Colors are stored as
 * four-element arrays: a color-space name followed by three components in the range 0 to 1.
 * Opacity and crease values are clamped before they are stored.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D rendering mode dictionary.
    /// </summary>
    public class Pdf3DRendering
    {
        /// <summary>
        /// Holds dictionary for this instance.
        /// </summary>
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Initializes a new instance of Pdf3DRendering class.
        /// </summary>
        public Pdf3DRendering()
        {
            // The defaults written here match the fallbacks used by the getters (Solid, 0.5 and
            // 45). A fresh instance therefore reports the same values whether or not these entries
            // are present.
            activeDictionary = new PdfCosDictionaryContainer();

            activeDictionary[PdfNames.Type] = PdfNames._3DRenderMode;
            // The Subtype name is built by prefixing "/" to the enum member name, so Solid becomes
            // "/Solid", and is then resolved through GetMatchingName. The Mode setter uses the
            // same scheme.
            activeDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/" + Pdf3DRenderingMode.Solid.ToString());
            activeDictionary[PdfNames.O] = new PdfCosNumber(0.5);
            activeDictionary[PdfNames.CV] = new PdfCosNumber(45);
        }

        /// <summary>
        /// Internal constructor, for updating document objects from file.
        /// </summary>
        /// <param name="activeDictionary">Active dictionary for this instance.</param>
        internal Pdf3DRendering(PdfCosDictionary activeDictionary)
        {
            // The given dictionary is wrapped as is, without copying or checking. Any entries it
            // lacks read back as the getters' defaults.
            this.activeDictionary = activeDictionary;
        }

        /// <summary>
        /// Gets active dictionary for this instance.
        /// </summary>
        internal PdfCosDictionary ActiveDictionary
        {
            get { return activeDictionary; }
            // Replacing the dictionary redirects every property to the new one. Nothing from the
            // previous dictionary is carried over.
            set { activeDictionary = value; }
        }

        /// <summary>
        /// Gets or sets auxiliary color for 3D surface drawing.
        /// For mode Transparent color which will be blended with background image behind it.
        /// For mode TransparentWireframe color which will be blended with background image behind it.
        /// For mode TransparentBoundingBox color which will be blended with background image behind it.
        /// For mode Wireframe color which will be used to paint 3D surface lines.
        /// For mode Vertices color which will be used to paint 3D surface vertices.
        /// </summary>
        public PdfRgbColor AuxiliaryColor
        {
            get
            {
                PdfRgbColor returnValue = null;

                // The entry is expected as [colorspace r g b], so index 0 holds the color-space
                // name and is skipped when the components are read.
                PdfCosArray arr = activeDictionary[PdfNames.AC] as PdfCosArray;
                // An entry that is not an array, or an array of any length other than 4, gives
                // null rather than an exception.
                if (arr != null && arr.Length == 4)
                {
                    // Each component is scaled from 0..1 to 0..255, and 0.5 is added so that the
                    // byte cast rounds instead of truncating. For example, 0.5 * 255 = 127.5, plus
                    // 0.5 gives 128.0, which yields 128.
                    byte r = (byte)(arr.GetElementAsNumber(1) * 255 + 0.5);
                    byte g = (byte)(arr.GetElementAsNumber(2) * 255 + 0.5);
                    byte b = (byte)(arr.GetElementAsNumber(3) * 255 + 0.5);
                    returnValue = new PdfRgbColor(r, g, b);
                }

                return returnValue;
            }
            set
            {
                if (value != null)
                {
                    // A fresh array is built each time with DeviceRGB first, matching the layout
                    // the getter expects. R = 128 is stored as about 0.50196, which the getter
                    // rounds back to 128.
                    PdfCosArray colorArray = new PdfCosArray();
                    colorArray.Add(PdfNames.DeviceRGB);
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));

                    activeDictionary[PdfNames.AC] = colorArray;
                }
                else
                {
                    // Assigning null here means the getter no longer finds an array under AC and
                    // so returns null.
                    activeDictionary[PdfNames.AC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets face color for 3D surface drawing.
        /// </summary>
        public PdfRgbColor FaceColor
        {
            get
            {
                PdfRgbColor returnValue = null;

                // Uses the same four-element layout and rounding as AuxiliaryColor, but under the
                // FC key.
                PdfCosArray arr = activeDictionary[PdfNames.FC] as PdfCosArray;
                if (arr != null && arr.Length == 4)
                {
                    byte r = (byte)(arr.GetElementAsNumber(1) * 255 + 0.5);
                    byte g = (byte)(arr.GetElementAsNumber(2) * 255 + 0.5);
                    byte b = (byte)(arr.GetElementAsNumber(3) * 255 + 0.5);
                    returnValue = new PdfRgbColor(r, g, b);
                }

                return returnValue;
            }
            set
            {
                if (value != null)
                {
                    PdfCosArray colorArray = new PdfCosArray();
                    colorArray.Add(PdfNames.DeviceRGB);
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));

                    activeDictionary[PdfNames.FC] = colorArray;
                }
                else
                {
                    activeDictionary[PdfNames.FC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D rendering mode.
        /// </summary>
        public Pdf3DRenderingMode Mode
        {
            get
            {
                Pdf3DRenderingMode returnValue = Pdf3DRenderingMode.Solid;
                // A missing Subtype entry reads as Solid's name, so the default applies without a
                // separate check.
                string subtypeText = activeDictionary.GetEntryAsString(PdfNames.Subtype.Name, PdfNames.Solid.Name);

                // The chain compares the name against each known mode in turn. A name that matches
                // none of them leaves the initial Solid in place, so unrecognized modes read back
                // as Solid.
                if (subtypeText == PdfNames.Solid.Name)
                {
                    returnValue = Pdf3DRenderingMode.Solid;
                }
                else if (subtypeText == PdfNames.SolidWireframe.Name)
                {
                    returnValue = Pdf3DRenderingMode.SolidWireframe;
                }
                else if (subtypeText == PdfNames.Transparent.Name)
                {
                    returnValue = Pdf3DRenderingMode.Transparent;
                }
                else if (subtypeText == PdfNames.TransparentWireframe.Name)
                {
                    returnValue = Pdf3DRenderingMode.TransparentWireframe;
                }
                else if (subtypeText == PdfNames.BoundingBox.Name)
                {
                    returnValue = Pdf3DRenderingMode.BoundingBox;
                }
                else if (subtypeText == PdfNames.TransparentBoundingBox.Name)
                {
                    returnValue = Pdf3DRenderingMode.TransparentBoundingBox;
                }
                else if (subtypeText == PdfNames.TransparentBoundingBoxOutline.Name)
                {
                    returnValue = Pdf3DRenderingMode.TransparentBoundingBoxOutline;
                }
                else if (subtypeText == PdfNames.Wireframe.Name)
                {
                    returnValue = Pdf3DRenderingMode.Wireframe;
                }
                else if (subtypeText == PdfNames.ShadedWireframe.Name)
                {
                    returnValue = Pdf3DRenderingMode.ShadedWireframe;
                }
                else if (subtypeText == PdfNames.HiddenWireframe.Name)
                {
                    returnValue = Pdf3DRenderingMode.HiddenWireframe;
                }
                else if (subtypeText == PdfNames.Vertices.Name)
                {
                    returnValue = Pdf3DRenderingMode.Vertices;
                }
                else if (subtypeText == PdfNames.ShadedVertices.Name)
                {
                    returnValue = Pdf3DRenderingMode.ShadedVertices;
                }
                else if (subtypeText == PdfNames.Illustration.Name)
                {
                    returnValue = Pdf3DRenderingMode.Illustration;
                }
                else if (subtypeText == PdfNames.SolidOutline.Name)
                {
                    returnValue = Pdf3DRenderingMode.SolidOutline;
                }
                else if (subtypeText == PdfNames.ShadedIllustration.Name)
                {
                    returnValue = Pdf3DRenderingMode.ShadedIllustration;
                }

                return returnValue;
            }
            set
            {
                // Writes the enum name with a "/" prefix, as the constructor does. Reading it back
                // depends on the resolved name's Name matching one of the comparisons in the
                // getter.
                activeDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets opacity of 3D objects.
        /// </summary>
        public double Opacity
        {
            // A missing O entry reads as 0.5, the same value the public constructor writes.
            get { return activeDictionary.GetEntryAsNumber(PdfNames.O.Name, 0.5); }
            set
            {
                // The value is clamped to the range 0 to 1 before storing, so 1.3 is stored as 1
                // and -0.2 as 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }

                activeDictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets crease value in degrees.
        /// </summary>
        public double CreaseValue
        {
            // A missing CV entry reads as 45, the same value the public constructor writes.
            get { return activeDictionary.GetEntryAsNumber(PdfNames.CV.Name, 45); }
            set
            {
                // The value is clamped to the range 0 to 360 degrees, so 400 is stored as 360 and
                // -10 as 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 360)
                {
                    value = 360;
                }

                activeDictionary[PdfNames.CV] = new PdfCosNumber(value);
            }
        }
    }
}
