using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D stream object.
    /// </summary>
    public class Pdf3DStream
    {
        /// <summary>
        /// Holds dictionary for this instance.
        /// </summary>
        private PdfCosDictionary activeDictionary;

        /// <summary>
        /// Holds the value for OnInstantiate property.
        /// </summary>
        private PdfJavaScriptBlock onInstantiate;

        /// <summary>
        /// Holds the value for Views property.
        /// </summary>
        private Pdf3DViewCollection views;

        /// <summary>
        /// Holds the value for DefaultView property.
        /// </summary>
        private Pdf3DView defaultView;

        /// <summary>
        /// Holds the value for Animation property.
        /// </summary>
        private Pdf3DAnimation animation;

        /// <summary>
        /// Initializes a new instance of Pdf3DStream class.
        /// </summary>
        public Pdf3DStream()
        {
            // A stream object is created here because Content casts the container to PdfCosStream.
            activeDictionary = new PdfCosStream();

            activeDictionary[PdfNames.Type] = PdfNames._3D;
            activeDictionary[PdfNames.Subtype] = PdfNames.U3D;
            PdfCosArray arr = new PdfCosArray();
            // The VA array is put into the dictionary before the collection wraps it, so views
            // added later go straight into the stored array.
            activeDictionary[PdfNames.VA] = arr;
            views = new Pdf3DViewCollection(arr);
        }

        /// <summary>
        /// Internal constructor, for updating document objects from file.
        /// </summary>
        /// <param name="activeDictionary">Active dictionary for this instance.</param>
        internal Pdf3DStream(PdfCosDictionary activeDictionary)
        {
            this.activeDictionary = activeDictionary;

            // Files without a VA array get an empty one, so Views is never null.
            PdfCosArray arr = activeDictionary[PdfNames.VA] as PdfCosArray;
            if (arr == null)
            {
                arr = new PdfCosArray();
                activeDictionary[PdfNames.VA] = arr;
            }
            views = new Pdf3DViewCollection(arr);

            // Only the animation is rebuilt from the file. OnInstantiate and DefaultView stay null
            // here even if their keys exist.
            PdfCosDictionary dict = activeDictionary[PdfNames.AN] as PdfCosDictionary;
            if (dict != null)
            {
                animation = new Pdf3DAnimation(dict);
            }
        }

        /// <summary>
        /// Gets active dictionary for this instance.
        /// </summary>
        internal PdfCosDictionary ActiveDictionary
        {
            get { return activeDictionary; }
            set { activeDictionary = value; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return activeDictionary; }
        }

        /// <summary>
        /// Gets or sets 3D stream content data.
        /// </summary>
        public byte[] Content
        {
            // The getter assumes the container is a stream and returns its decoded bytes.
            get { return (((activeDictionary as PdfCosStream).DecodedStream as PdfBlockStream).ToByteArray()); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Content", "Content canot be null.");

                (activeDictionary as PdfCosStream).InternalStream = StreamFilters.FlateCompress(new MemoryStream(value));
                activeDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
            }
        }

        /// <summary>
        /// Gets or sets the JavaScript action to be executed when the 3D artwork is activated.
        /// </summary>
        public PdfJavaScriptBlock OnInstantiate
        {
            get { return onInstantiate; }
            set
            {
                onInstantiate = value;
                if (onInstantiate != null)
                {
                    // The stored entry is the JS value taken from the action's dictionary, not the
                    // action itself.
                    PdfCosDictionary dict = onInstantiate.CosDictionary[PdfNames.JS] as PdfCosDictionary;
                    activeDictionary[PdfNames.OnInstantiate] = dict;
                }
                else
                {
                    activeDictionary[PdfNames.OnInstantiate] = null;
                }
            }
        }

        /// <summary>
        /// Gets the collection of stored views for this instance.
        /// View collection is an array contained in "VA" key.
        /// </summary>
        public Pdf3DViewCollection Views
        {
            get { return views; }
        }

        /// <summary>
        /// Gets or sets the default view to use when activating this 3D stream.
        /// </summary>
        public Pdf3DView DefaultView
        {
            get { return defaultView; }
            set
            {
                defaultView = value;
                if (defaultView != null)
                {
                    // DV holds either the view dictionary, an index or a name. The DefaultView,
                    // DefaultViewIndex and DefaultViewName setters all overwrite the same key.
                    activeDictionary[PdfNames.DV] = defaultView.ActiveDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.DV] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets default view index in view collection.
        /// </summary>
        public int DefaultViewIndex
        {
            // Returns -1 when DV is absent or does not hold a number.
            get { return activeDictionary.GetEntryAsInt(PdfNames.DV.Name, -1); }
            set { activeDictionary[PdfNames.DV] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets default view name.
        /// </summary>
        public string DefaultViewName
        {
            // Returns null when DV is absent or does not hold a string.
            get { return activeDictionary.GetEntryAsString(PdfNames.DV.Name, null); }
            set
            {
                if (value != null)
                {
                    activeDictionary[PdfNames.DV] = new PdfCosString(value);
                }
                else
                {
                    activeDictionary[PdfNames.DV] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Pdf3DAnimation dictionary that defines stream animation.
        /// </summary>
        public Pdf3DAnimation Animation
        {
            get { return animation; }
            set
            {
                animation = value;
                if (animation != null)
                {
                    activeDictionary[PdfNames.AN] = animation.CosDictionary;
                }
                else
                {
                    activeDictionary[PdfNames.AN] = null;
                }
            }
        }
    }
}
