/*
 * Represents a PDF indirect reference: an object number plus a generation number. ToPdfString
 * builds the text form, and WriteTo writes both numbers followed by R to the save stream. Two
 * references match logically only when both numbers agree.
 */
namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core;
    using System.Globalization;
    using System.Security;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Represents indirect object reference.
    /// </summary>
    internal class IndirectReference : PdfCosObject
    {
        private long number;
        private int generation;

        public IndirectReference()
        {
            objectType = PdfCosObjectType.IndirectReference;
        }

        /// <summary>
        /// The int object number is widened into the long field, while the Number setter accepts
        /// the full long range.
        /// </summary>
        public IndirectReference(int objectNumber, int generationNumber)
            : this()
        {
            number = objectNumber;
            generation = generationNumber;
        }

        public long Number
        {
            get
            {
                return number;
            }

            set
            {
                number = value;
            }
        }

        public int Generation
        {
            get
            {
                return generation;
            }

            set
            {
                generation = value;
            }
        }

        /// <summary>
        /// Formats indirect reference to PDF representation.
        /// </summary>
        public virtual string ToPdfString()
        {
            // For example, number 12 and generation 0 give "12 0 R".
            return string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "{0} {1} R", this.number, this.generation);
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteInteger(Number, Generation);
            saveContext.Stream.WriteAscii("R");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            IndirectReference reference = objectToMatch as IndirectReference;
            if (reference == null)
            {
                return false;
            }
    
            // Both fields must agree, so 5 0 R and 5 1 R do not match.
            return reference.Number == this.Number && reference.Generation == this.Generation;
        }
    }
}
