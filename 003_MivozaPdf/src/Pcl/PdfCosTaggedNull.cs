namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Represents null PDF object.
    /// </summary>
    internal class PdfCosTaggedNull : PdfCosObject
    {
        /// <summary>
        /// Any object may be attached here; it does not affect what gets written, which is always
        /// "null".
        /// </summary>
        private object tag;

        internal PdfCosTaggedNull()
        {
        }

        internal PdfCosTaggedNull(object tag)
        {
            this.tag = tag;
        }

        internal object Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Gets a string representation of the null PDF object. Return "null".
        /// </summary>
        public virtual string ToPdfString()
        {
            return "null";
        }

        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteAscii("null");
        }
    }
}
