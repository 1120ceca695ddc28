using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Specifies a projection scheme.
    /// </summary>
    public class Pdf3DProjection
    {
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public Pdf3DProjection()
        {
            this.activeDictionary = new PdfCosDictionaryContainer();
            // The defaults are a perspective projection with automatic near and far clipping and a
            // 90-degree field of view.
            this.activeDictionary[PdfNames.Subtype] = new PdfCosString("/P");
            this.activeDictionary[PdfNames.CS] = new PdfCosString("/ANF");
            this.activeDictionary[PdfNames.FOV] = new PdfCosNumber(90);
        }

        internal Pdf3DProjection(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.activeDictionary;
            }
        }

        /// <summary>
        /// Gets or sets the projection type.
        /// </summary>
        public Pdf3DProjectionType Type
        {
            get
            {
                Pdf3DProjectionType result = Pdf3DProjectionType.Perspective;
                // When the entry is absent the projection reads as Orthographic, although a new
                // instance stores "/P"; any value other than "/O" means Perspective.
                string value = this.activeDictionary.GetEntryAsString("/Subtype", "/O");
                if (value == "/O") { result = Pdf3DProjectionType.Orthographic; }

                return result;
            }
            set
            {
                string name = value == Pdf3DProjectionType.Orthographic ? "/O" : "/P";
                this.activeDictionary[PdfNames.Subtype] = new PdfCosString(name);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the near and far clipping planes lie at approximately the near and far distances specified.
        /// </summary>
        public Pdf3DProjectionClippingStyle ClippingStyle
        {
            get
            {
                Pdf3DProjectionClippingStyle result = Pdf3DProjectionClippingStyle.AutomaticNearFar;
                string value = this.activeDictionary.GetEntryAsString("/CS", "/ANF");
                // Any stored value other than "/ANF" counts as explicit, so an unexpected name
                // reads as ExplicitNearFar.
                if (value != "/ANF") { result = Pdf3DProjectionClippingStyle.ExplicitNearFar; }

                return result;
            }
            set
            {
                string name = value == Pdf3DProjectionClippingStyle.AutomaticNearFar ? "/ANF" : "/XNF";
                this.activeDictionary[PdfNames.CS] = new PdfCosString(name);
            }
        }

        /// <summary>
        /// Gets or sets the distance of the far clipping plane from the camera, in scene coordinate space units, when <see cref="ClippingStyle"/> is <see cref="Pdf3DProjectionClippingStyle.ExplicitNearFar"/>.
        /// </summary>
        public double FarClippingDistance
        {
            get
            {
                return this.activeDictionary.GetEntryAsNumber("/F", 0);
            }
            set
            {
                this.activeDictionary[PdfNames.F] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the distance of the near clipping plane from the camera, in scene coordinate space units, when <see cref="ClippingStyle"/> is <see cref="Pdf3DProjectionClippingStyle.ExplicitNearFar"/>.
        /// </summary>
        public double NearClippingDistance
        {
            get
            {
                return this.activeDictionary.GetEntryAsNumber("/N", 0);
            }
            set
            {
                this.activeDictionary[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the field of view for perspective projections.
        /// </summary>
        public double FieldOfView
        {
            get
            {
                // When the entry is absent this reads as 0, not the 90 that the constructor
                // writes.
                return this.activeDictionary.GetEntryAsNumber("/FOV", 0);
            }
            set
            {
                // Clamped to the range 0 to 180; for example 200 is stored as 180.
                if (value > 180) { value = 180; }
                if (value < 0) { value = 0; }
                this.activeDictionary[PdfNames.FOV] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the a scaling factor that affects the camera's apparent zoom when <see cref="Type"/> is <see cref="Pdf3DProjectionType.Orthographic"/> or <see cref="Pdf3DProjectionType.Perspective"/>.
        /// </summary>
        public double Scaling
        {
            get
            {
                // The current Type decides which entry is read or written, so set Type before
                // setting Scaling; changing Type later leaves the value under the old entry.
                if (this.Type == Pdf3DProjectionType.Orthographic)
                {
                    return this.activeDictionary.GetEntryAsNumber("/OS", 0);
                }

                return this.activeDictionary.GetEntryAsNumber("/PS", 0);
            }
            set
            {
                // Negative values are clamped to 0.
                if (value < 0) { value = 0; }
                if (this.Type == Pdf3DProjectionType.Orthographic)
                {
                    this.activeDictionary[PdfNames.OS] = new PdfCosNumber(value);
                }
                else
                {
                    this.activeDictionary[PdfNames.PS] = new PdfCosNumber(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the strategy for scale selection when <see cref="Type"/> is <see cref="Pdf3DProjectionType.Orthographic"/>
        /// </summary>
        public Pdf3DProjectionOrthoScaleStrategy OrthoScaleStrategy
        {
            get
            {
                Pdf3DProjectionOrthoScaleStrategy result = Pdf3DProjectionOrthoScaleStrategy.Absolute;
                // A missing entry, or any unrecognised name including "/Absolute", reads as
                // Absolute.
                string value = this.activeDictionary.GetEntryAsString("/OB", "");
                switch (value)
                {
                    case "/W":
                        result = Pdf3DProjectionOrthoScaleStrategy.Width;
                        break;
                    case "/H":
                        result = Pdf3DProjectionOrthoScaleStrategy.Height;
                        break;
                    case "/Min":
                        result = Pdf3DProjectionOrthoScaleStrategy.Min;
                        break;
                    case "/Max":
                        result = Pdf3DProjectionOrthoScaleStrategy.Max;
                        break;
                    default:
                        break;
                }
                return result;
            }
            set
            {
                // Absolute, and any unmatched enum value, is stored explicitly as "/Absolute"
                // rather than by removing the entry.
                string strategyName = "/Absolute";
                switch (value)
                {
                    case Pdf3DProjectionOrthoScaleStrategy.Width:
                        strategyName = "/W";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Height:
                        strategyName = "/H";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Min:
                        strategyName = "/Min";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Max:
                        strategyName = "/Max";
                        break;
                    default:
                        break;
                }

                this.activeDictionary[PdfNames.OB] = PdfNames.GetMatchingName(strategyName);
            }
        }
    }
}
