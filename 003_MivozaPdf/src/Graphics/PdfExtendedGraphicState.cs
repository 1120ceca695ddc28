using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents extended graphic state.
    /// </summary>
    public class PdfExtendedGraphicState
    {
        #region Fields

        /// <summary>
        /// Every property reads and writes straight through this dictionary, so nothing is cached
        /// on the instance and each setter updates the stored entries.
        /// </summary>
        private PdfCosDictionaryContainer dictionaryContainer;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates new PdfExtendedGraphicState instance.
        /// </summary>
        public PdfExtendedGraphicState() : this(new PdfCosDictionaryContainer())
        {
            // Only the public constructor tags the dictionary with the ExtGState type; the
            // internal one wraps an existing dictionary as it stands.
            dictionaryContainer[PdfNames.Type] = PdfNames.ExtGState;
        }

        internal PdfExtendedGraphicState(PdfCosDictionaryContainer dictionaryContainer)
        {
            this.dictionaryContainer = dictionaryContainer;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Replacing the container redirects every property to the new dictionary; nothing is
        /// copied over from the previous one.
        /// </summary>
        internal PdfCosDictionaryContainer DictionaryContainer
        {
            get { return dictionaryContainer; }
            set { dictionaryContainer = value; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the overprint flag. When <b>true</b> overprint the stroke changes, but retained only in operators: S, s, B, b.
        /// </summary>
        public bool StrokeOverprint
        {
            get { return dictionaryContainer.GetEntryAsBool("/OP", false); }
            set { dictionaryContainer[PdfNames.OP] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets the overprint flag. When <b>true</b> overprint the fill changes, but retained only in operators: f, F, B, b, sh, and in fill operators in text object.
        /// </summary>
        public bool FillOverprint
        {
            get { return dictionaryContainer.GetEntryAsBool("/op", false); }
            set { dictionaryContainer[PdfNames.op] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets the overprint mode.
        /// </summary>
        public int OverprintMode
        {
            get { return dictionaryContainer.GetEntryAsInt("/OPM", 0); }
            set { dictionaryContainer[PdfNames.OPM] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the value of blend mode.
        /// </summary>
        public PdfBlendMode BlendMode
        {
            get
            {
                PdfBlendMode blendModeValue = PdfBlendMode.None;
                // A missing /BM entry falls back to "/None", which matches no branch below, so the
                // getter returns PdfBlendMode.None.
                string blendMode = dictionaryContainer.GetEntryAsString("/BM", "/None");
                if (blendMode == "/Normal")
                {
                    blendModeValue = PdfBlendMode.Normal;
                }
                else if (blendMode == "/Multiply")
                {
                    blendModeValue = PdfBlendMode.Multiply;
                }
                else if (blendMode == "/Screen")
                {
                    blendModeValue = PdfBlendMode.Screen;
                }
                else if (blendMode == "/Overlay")
                {
                    blendModeValue = PdfBlendMode.Overlay;
                }
                else if (blendMode == "/Darken")
                {
                    blendModeValue = PdfBlendMode.Darken;
                }
                else if (blendMode == "/Lighten")
                {
                    blendModeValue = PdfBlendMode.Lighten;
                }
                else if (blendMode == "/ColorBurn")
                {
                    blendModeValue = PdfBlendMode.ColorBurn;
                }
                else if (blendMode == "/ColorDodge")
                {
                    blendModeValue = PdfBlendMode.ColorDodge;
                }
                else if (blendMode == "/HardLight")
                {
                    blendModeValue = PdfBlendMode.HardLight;
                }
                else if (blendMode == "/SoftLight")
                {
                    blendModeValue = PdfBlendMode.SoftLight;
                }
                else if (blendMode == "/Difference")
                {
                    blendModeValue = PdfBlendMode.Difference;
                }
                else if (blendMode == "/Exclusion")
                {
                    blendModeValue = PdfBlendMode.Exclusion;
                }
                else if (blendMode == "/Hue")
                {
                    blendModeValue = PdfBlendMode.Hue;
                }
                else if (blendMode == "/Saturation")
                {
                    blendModeValue = PdfBlendMode.Saturation;
                }
                else if (blendMode == "/Color")
                {
                    blendModeValue = PdfBlendMode.Color;
                }
                else if (blendMode == "/Luminosity")
                {
                    blendModeValue = PdfBlendMode.Luminosity;
                }
                // Any name not listed, including a misspelled or unknown one, also comes back as
                // PdfBlendMode.None.
                return blendModeValue;

            }
            set
            {
                // None is not written out as a name; it clears the entry, so reading it back again
                // yields None through the default.
                if (value == PdfBlendMode.None)
                {
                    dictionaryContainer[PdfNames.BM] = null;
                    return;
                }
                // The stored name is the enum member's text with a leading slash, for example
                // Multiply becomes "/Multiply", so each member name must match a name the getter
                // recognises.
                dictionaryContainer[PdfNames.BM] = new PdfCosName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the current stroke alpha constant, specifying the constant shape or constant opacity value to use for stroking operations. -1 value is equal to N/A.
        /// </summary>
        public double StrokeAlpha
        {
            get
            {
                // With no /CA entry the getter reports 1, so a cleared value reads back as 1
                // rather than -1.
                return dictionaryContainer.GetEntryAsNumber("/CA", 1);
            }
            set
            {
                // Exactly -1 removes the entry; any other value is stored after clamping, so -0.5
                // is stored as 0 and 2.5 as 1.
                if (value == -1)
                {
                    dictionaryContainer[PdfNames.CA] = null;
                    return;
                }

                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }
                
                // Only values within 0 to 1 reach the dictionary.
                dictionaryContainer[PdfNames.CA] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the current fill alpha constant, specifying the constant shape or constant opacity value to use for filling operations. -1 value is equal to N/A.
        /// </summary>
        public double FillAlpha
        {
            get
            {
                // Like StrokeAlpha, a missing /ca entry reads as 1, so -1 never comes back from
                // the getter.
                return dictionaryContainer.GetEntryAsNumber("/ca", 1);
            }
            set
            {
                // Exactly -1 clears the entry; other out-of-range values are clamped into 0 to 1,
                // for example -3 becomes 0.
                if (value == -1)
                {
                    dictionaryContainer[PdfNames.ca] = null;
                    return;
                }
                
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }

                dictionaryContainer[PdfNames.ca] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Returns the cos dictionary that is underling the current graphic state.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            // This exposes the live dictionary, so changes made through it show up in these
            // properties.
            get { return dictionaryContainer; }
        }
        #endregion
    }
}
