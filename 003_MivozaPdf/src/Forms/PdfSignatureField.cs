/*
 * Represents a signature form field and keeps its wrapper objects in step with its dictionary. The
 * public constructor makes a new dictionary that is both the field and its widget annotation. The
 * internal one wraps a loaded dictionary and turns its /Lock and /V entries into a lock action and
 * a digital signature. Setting Signature writes /V and rebuilds the first widget's appearance
 * through CreateAppearance, while setting LockFieldAction only writes /Lock.
 */
namespace Mivoza.Pdf.Forms
{
    using System;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    using Mivoza.Pdf.DigitalSignatures;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Pcl;

    public class PdfSignatureField : PdfField
    {
        /// <summary>
        /// Cached wrapper of the /V dictionary, null while the field is unsigned.
        /// </summary>
        private PdfDigitalSignature _signature;
        /// <summary>
        /// Cached wrapper of the /Lock dictionary, null when there is none.
        /// </summary>
        private PdfSignatureLockFieldAction _lockFieldAction;

        public PdfSignatureField(string name)
            : base(name)
        {
            InitializeExtension(name);

            Type = PdfFieldType.Signature;
            // Field keys (/FT, /T) and annotation keys (/Type, /Subtype, /Rect, /F) share one
            // dictionary, so the field acts as its own widget.
            Core[PdfNames.FT] = PdfNames.Sig;
            Core[PdfNames.T] = new PdfCosString(name);

            Core[PdfNames.Type] = PdfNames.Annot;
            Core[PdfNames.Subtype] = PdfNames.Widget;
            Core[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            Core[PdfNames.F] = new PdfCosNumber(4);

            PdfCosDictionary borderDictionary = new PdfCosDictionary();
            // Border style /S (solid) with a width of 1.
            borderDictionary[PdfNames.S] = PdfNames.S;
            borderDictionary[PdfNames.W] = new PdfCosNumber(1);

            Core[PdfNames.BS] = borderDictionary;

            MergeResource = FormFieldHelper.SplitQualifiedName(Core);
            AttachWidgets();
        }

        internal PdfSignatureField(string fieldName, PdfCosDictionary core, bool createWidget)
            : base(fieldName)
        {
            Type = PdfFieldType.Signature;
            Core = core;

            // A /Lock entry that is not a dictionary is ignored and leaves LockFieldAction null;
            // the same holds for /V below.
            PdfCosDictionary fieldLock = Core[PdfNames.Lock] as PdfCosDictionary;
            if (fieldLock != null)
            {
                _lockFieldAction = new PdfSignatureLockFieldAction(fieldLock);
            }

            if (createWidget)
            {
                MergeResource = FormFieldHelper.SplitQualifiedName(Core);
            }

            PdfCosDictionary signature = Core[PdfNames.V] as PdfCosDictionary;
            if (signature != null)
            {
                _signature = new PdfDigitalSignature(signature);
            }

            AttachWidgets();
        }

        public PdfDigitalSignature Signature
        {
            get
            {
                return _signature;
            }
            set
            {
                _signature = value;

                // A null value removes /V and leaves the field unsigned; the appearance is
                // refreshed in either case.
                if (_signature == null)
                {
                    Core[PdfNames.V] = null;
                }
                else
                {
                    Core[PdfNames.V] = _signature.Core;
                }

                CreateAppearance();
            }
        }

        public PdfSignatureLockFieldAction LockFieldAction
        {
            get
            {
                return _lockFieldAction;
            }
            set
            {
                _lockFieldAction = value;

                // Unlike Signature, this setter leaves the widget appearance untouched.
                if (_lockFieldAction == null)
                {
                    Core[PdfNames.Lock] = null;
                }
                else
                {
                    Core[PdfNames.Lock] = _lockFieldAction.Core;
                }
            }
        }

        protected internal override void CreateAppearance()
        {
            // Only the first widget is used, so the field needs at least one, and it must be a
            // PdfSignatureWidget for the calls below to reach it.
            PdfSignatureWidget signatureWidget = Widgets[0] as PdfSignatureWidget;

            if (_signature == null)
            {
                // Without a signature the normal appearance is removed rather than redrawn.
                signatureWidget.NormalAppearance = null;
                return;
            }

            signatureWidget.RefreshAppearance();
        }
    }
}
