/*
 * Wraps a PDF boolean value, which is written and printed as the keyword true or false. Two shared
 * instances are exposed through True and False; they are created with the static fields and
 * rebuilt on access if a field is null. The public constructors still allow separate instances,
 * and these match the shared ones by value through IsLogicalMatch.
 */
using System;
using System.Diagnostics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosBoolean : PdfCosObject
    {
        private bool booleanValue;

        public PdfCosBoolean()
        {
            this.objectType = PdfCosObjectType.Bool;
        }

        public PdfCosBoolean(bool value)
            : this()
        {
            this.booleanValue = value;
        }

        private static PdfCosBoolean trueInstance = new PdfCosBoolean(true);
        
        private static PdfCosBoolean falseInstance = new PdfCosBoolean(false);

        /// <summary>
        /// Returns the same object on every call while the field holds it, so reference comparison
        /// works only for values obtained through this property.
        /// </summary>
        public static PdfCosBoolean True
        {
            get
            {
                if (trueInstance == null)
                {
                    trueInstance = new PdfCosBoolean(true);
                }

                return trueInstance;
            }
        }

        public static PdfCosBoolean False
        {
            get
            {
                if (falseInstance == null)
                {
                    falseInstance = new PdfCosBoolean(false);
                }

                return falseInstance;
            }
        }

        public bool Value
        {
            [DebuggerStepThrough()]
            get
            {
                return booleanValue;
            }
            [DebuggerStepThrough()]
            set
            {
                booleanValue = value;
            }
        }

        public override string ToString()
        {
            if (booleanValue == false)
            {
                return "false";
            }

            return "true";
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteAscii(booleanValue ? "true" : "false");
        }

        /// <summary>
        /// Compares values only, so new PdfCosBoolean(true) matches True even though they are
        /// different objects; any non-boolean gives false.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosBoolean boolean = objectToMatch as PdfCosBoolean;
            if (boolean == null)
            {
                return false;
            }

            return boolean.Value == this.Value;
        }

        /// <summary>
        /// Returns a new instance even when cloning the shared True or False, so the clone is not
        /// reference-equal to them.
        /// </summary>
        internal override PdfCosObject Clone()
        {
            return new PdfCosBoolean(this.booleanValue);
        }
    }
}
