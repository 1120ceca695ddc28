using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D view dictionary.
    /// </summary>
    public class Pdf3DView
    {
        /// <summary>
        /// Holds dictionary for this instance.
        /// </summary>
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Holds the value for Projection property.
        /// </summary>
        private Pdf3DProjection projection;

        /// <summary>
        /// Holds the value for Background property.
        /// </summary>
        private Pdf3DBackground background;

        /// <summary>
        /// Holds the value for RenderMode property.
        /// </summary>
        private Pdf3DRendering renderMode;

        /// <summary>
        /// Holds the value for LightingScheme property.
        /// </summary>
        private Pdf3DLightingScheme lightingScheme;

        /// <summary>
        /// Holds the value for CrossSections property.
        /// </summary>
        private Pdf3DCrossSectionCollection crossSections;

        /// <summary>
        /// Holds the value for Nodes property.
        /// </summary>
        private Pdf3DNodeCollection nodes;

        /// <summary>
        /// Initializes a new instance of Pdf3DView class.
        /// </summary>
        public Pdf3DView()
        {
            activeDictionary = new PdfCosDictionaryContainer();

            activeDictionary[PdfNames.Type] = PdfNames._3DView;
            // Both collections are bound to this view's own dictionary, so changes to them are
            // written into it directly.
            crossSections = new Pdf3DCrossSectionCollection(activeDictionary);
            nodes = new Pdf3DNodeCollection(activeDictionary);
        }

        /// <summary>
        /// Internal constructor, for updating document objects from file.
        /// </summary>
        /// <param name="activeDictionary">Active dictionary for this instance.</param>
        internal Pdf3DView(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;
            crossSections = new Pdf3DCrossSectionCollection(activeDictionary);
            nodes = new Pdf3DNodeCollection(activeDictionary);

            // Sub-objects are built only for keys that hold dictionaries. Missing or mistyped
            // entries leave the properties null.
            PdfCosDictionary dict1 = activeDictionary[PdfNames.P] as PdfCosDictionary;
            if (dict1 != null)
            {
                projection = new Pdf3DProjection(dict1);
            }

            PdfCosDictionary dict2 = activeDictionary[PdfNames.BG] as PdfCosDictionary;
            if (dict2 != null)
            {
                background = new Pdf3DBackground(dict2);
            }

            PdfCosDictionary dict3 = activeDictionary[PdfNames.RM] as PdfCosDictionary;
            if (dict3 != null)
            {
                renderMode = new Pdf3DRendering(dict3);
            }

            PdfCosDictionary dict4 = activeDictionary[PdfNames.LS] as PdfCosDictionary;
            if (dict4 != null)
            {
                lightingScheme = new Pdf3DLightingScheme(dict4);
            }
        }

        /// <summary>
        /// Gets active dictionary for this instance.
        /// </summary>
        internal PdfCosDictionary ActiveDictionary
        {
            get { return activeDictionary; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return activeDictionary; }
        }

        /// <summary>
        /// Gets or sets the name of this 3D view.
        /// </summary>
        public string ExternalName
        {
            get { return activeDictionary.GetEntryAsString(PdfNames.XN.Name, null); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Empty names are rejected, so an existing name cannot be removed through this
                    // setter.
                    throw new ArgumentNullException("ExternalName", "ExternalName cannot be null or empty.");
                }
                activeDictionary[PdfNames.XN] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the internal name or identifier of the view specified.
        /// </summary>
        public string InternalName
        {
            get { return activeDictionary.GetEntryAsString(PdfNames.IN.Name, null); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("InternalName", "InternalName cannot be null or empty.");
                }
                activeDictionary[PdfNames.IN] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets transformation matrix from camera space to the world space, specified as an aray.
        /// </summary>
        public double[] CameraToWorldMatrix
        {
            get
            {
                double[] returnValue = null;
                PdfCosArray arr = activeDictionary[PdfNames.C2W] as PdfCosArray;
                if (arr != null)
                {
                    // The getter returns the stored array converted to doubles, with no check on
                    // its length.
                    returnValue = arr.LoadIcon();
                }

                return returnValue;
            }
            set
            {
                if (value != null)
                {
                    // The matrix must have exactly 12 numbers, laid out as a 3x4 transform.
                    if (value.Length != 12)
                    {
                        throw new ArgumentOutOfRangeException("CameraToWorldMatrix", "CameraToWorldMatrix array must have 12 elements.");
                    }

                    PdfCosArray arr = new PdfCosArray(value);
                    activeDictionary[PdfNames.C2W] = arr;
                    // MS is set to M so the matrix form applies, and clearing the matrix also
                    // clears MS.
                    activeDictionary[PdfNames.MS] = PdfNames.M;
                }
                else
                {
                    activeDictionary[PdfNames.C2W] = null;
                    activeDictionary[PdfNames.MS] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to a 3D view node in the U3D content tree, within a U3D file specified.
        /// </summary>
        public string U3DPath
        {
            get { return activeDictionary.GetEntryAsString(PdfNames.U3DPath.Name, null); }
            set
            {
                // A null or empty path removes both U3DPath and MS instead of throwing, unlike the
                // name setters.
                if (string.IsNullOrEmpty(value))
                {
                    activeDictionary[PdfNames.U3DPath] = null;
                    activeDictionary[PdfNames.MS] = null;
                    return;
                }
                activeDictionary[PdfNames.U3DPath] = new PdfCosString(value);
                // MS set to U3D selects the path form, replacing an M value left by
                // CameraToWorldMatrix.
                activeDictionary[PdfNames.MS] = PdfNames.U3D;
            }
        }

        /// <summary>
        /// Gets or sets the center of orbit.
        /// If the viewer supports interactive navigation and/or camera animation, it shall define this point in the model's
        /// coordinate space as a point it shall orbit around.
        /// </summary>
        public double CenterOfOrbit
        {
            // A missing CO entry reads as 0.
            get { return activeDictionary.GetEntryAsNumber(PdfNames.CO.Name, 0); }
            set { activeDictionary[PdfNames.CO] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets projection type and settings.
        /// </summary>
        public Pdf3DProjection Projection
        {
            get { return projection; }
            set
            {
                projection = value;
                if (projection != null)
                {
                    activeDictionary[PdfNames.P] = projection.CosDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.P] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D background type and settings.
        /// </summary>
        public Pdf3DBackground Background
        {
            get { return background; }
            set
            {
                background = value;
                if (background != null)
                {
                    activeDictionary[PdfNames.BG] = background.CosDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.BG] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets render mode for views rendering.
        /// </summary>
        public Pdf3DRendering RenderMode
        {
            get { return renderMode; }
            set
            {
                renderMode = value;
                if (renderMode != null)
                {
                    // The view shares the rendering's dictionary, so later changes to that
                    // Pdf3DRendering show up in this view.
                    activeDictionary[PdfNames.RM] = renderMode.ActiveDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.RM] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets light type and settings.
        /// </summary>
        public Pdf3DLightingScheme LightingScheme
        {
            get { return lightingScheme; }
            set
            {
                lightingScheme = value;
                if (lightingScheme != null)
                {
                    activeDictionary[PdfNames.LS] = lightingScheme.CosDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.LS] = null;
                }
            }
        }

        /// <summary>
        /// Gets collection of 3D cross-sections belonging to this instance.
        /// </summary>
        public Pdf3DCrossSectionCollection CrossSections
        {
            get { return crossSections; }
        }

        /// <summary>
        /// Gets collection of 3D nodes belonging to this instance.
        /// </summary>
        public Pdf3DNodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Gets or sets flag specifying whether the viewer should fall back to display any nodes that are currently disabled.
        /// </summary>
        public bool ResetNodes
        {
            // A missing NR entry reads as false.
            get { return activeDictionary.GetEntryAsBool(PdfNames.NR.Name, false); }
            set { activeDictionary[PdfNames.NR] = new PdfCosBoolean(value); }
        }
    }
}
