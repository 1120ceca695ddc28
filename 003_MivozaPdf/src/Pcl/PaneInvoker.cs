namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Represents null PDF object.
    /// </summary>
    internal class PaneInvoker : PdfCosObject
    {
        /// <summary>
        /// Any object may be attached here; it does not affect what gets written, which is always
        /// "null".
        /// </summary>
        private object outputToken;

        internal PaneInvoker()
        {
        }

        internal PaneInvoker(object activeContainer)
        {
            outputToken = activeContainer;
        }

        internal object QuoteDeployment
        {
            get
            {
                return outputToken;
            }

            set
            {
                outputToken = value;
            }
        }

        /// <summary>
        /// Gets a string representation of the null PDF object. Return "null".
        /// </summary>
        public virtual string CheckView()
        {
            return "null";
        }

        internal override void ListAction(DriveDesigner activeContainer, long node)
        {
            activeContainer.UncheckDisk.InsertServer("null");
        }
    }
}
