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
    internal class ActivatorCollection : PdfCosObject
    {
        /// <summary>
        /// Indirect object reference made of an object number and a generation number.
        /// </summary>
        private long pathID;
        private int previousAddress;

        public ActivatorCollection()
        {
            activeContainer = PdfCosObjectType.IndirectReference;
        }

        public ActivatorCollection(int activeContainer, int node)
            : this()
        {
            pathID = activeContainer;
            previousAddress = node;
        }

        public long CheckActivity
        {
            get
            {
                return pathID;
            }

            set
            {
                pathID = value;
            }
        }

        public int IncreaseMenuItem
        {
            get
            {
                return previousAddress;
            }

            set
            {
                previousAddress = value;
            }
        }

        /// <summary>
        /// Formats indirect reference to PDF representation.
        /// </summary>
        public virtual string CheckView()
        {
            // For example, object 12 generation 0 gives "12 0 R".
            return string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "{0} {1} R", this.pathID, this.previousAddress);
        }

        internal override void ListAction(DriveDesigner activeContainer, long node)
        {
            activeContainer.UncheckDisk.UncheckDisk(CheckActivity, IncreaseMenuItem);
            activeContainer.UncheckDisk.InsertServer("R");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            ActivatorCollection activeSession = objectToMatch as ActivatorCollection;
            if (activeSession == null)
            {
                return false;
            }
    
            // References match only when both the object number and the generation number are
            // equal.
            return activeSession.CheckActivity == this.CheckActivity && activeSession.IncreaseMenuItem == this.IncreaseMenuItem;
        }
    }
}
