/*
 * Wraps a PDF dictionary that describes a 3D view background and exposes its fill color and extend
 * flag as typed properties. The public constructor fills a new dictionary with its fixed Subtype,
 * Type and colour space names, a false EA flag and a white color of [1 1 1]. The internal
 * constructor adopts an existing dictionary as is. Every property reads and writes straight
 * through the current dictionary, so replacing it via CosDictionary redirects all later reads and
 * writes.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Encapsulates the notion of a background.
    /// </summary>
    public class Pdf3DBackground
    {
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public Pdf3DBackground()
        {
            this.activeDictionary = new PdfCosDictionaryContainer();
            this.activeDictionary[PdfNames.Subtype] = PdfNames.SC;
            this.activeDictionary[PdfNames.Type] = PdfNames._3DBG;
            this.activeDictionary[PdfNames.CS] = PdfNames.DeviceRGB;
            this.activeDictionary[PdfNames.EA] = new PdfCosBoolean(false);
            // Components are in the 0 to 1 range, so 1, 1, 1 is read back by Color as 255, 255,
            // 255.
            PdfCosArray colorArray = new PdfCosArray(new double[] { 1, 1, 1 });
            this.activeDictionary[PdfNames.C] = colorArray;
        }

        internal Pdf3DBackground(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
        }

        /// <summary>
        /// Property reads and writes go through whatever dictionary this holds, so setting it
        /// leaves the previous dictionary untouched by later changes.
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
        /// Gets or sets the color to use for the background.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor result = null;
                PdfCosArray colorArray = this.activeDictionary[PdfNames.C] as PdfCosArray;
                // Only a three-element C array yields a color; a missing entry or an array of any
                // other length returns null.
                if (colorArray != null && colorArray.Length == 3)
                {
                    // Adding 0.5 before the byte cast rounds to nearest: a component of 0.5 gives
                    // 127.5 + 0.5 = 128.
                    byte r = (byte)((colorArray.GetElementAsNumber(0) * 255) + 0.5);
                    byte g = (byte)((colorArray.GetElementAsNumber(1) * 255) + 0.5);
                    byte b = (byte)((colorArray.GetElementAsNumber(2) * 255) + 0.5);
                    result = new PdfRgbColor(r, g, b);
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    PdfCosArray colorArray = new PdfCosArray();
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.activeDictionary[PdfNames.C] = colorArray;
                }
                else
                {
                    this.activeDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the background applies to the entire annotation.
        /// </summary>
        public bool Extend
        {
            get
            {
                return this.activeDictionary.GetEntryAsBool("/EA", false);
            }
            set
            {
                this.activeDictionary[PdfNames.EA] = new PdfCosBoolean(value);
            }
        }
    }
}
