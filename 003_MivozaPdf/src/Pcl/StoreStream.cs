using Mivoza.Pdf.Graphics.FormattedContent;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    internal class StoreStream : PdfFormattedBlock
    {
        /// <summary>
        /// The list is created once in the constructor and returned by reference, so callers fill
        /// it in place and it is never null.
        /// </summary>
        private List<PdfFormattedTextBlock> dataInstance;

        internal StoreStream()
        {
            dataInstance = new List<PdfFormattedTextBlock>();
        }

        internal List<PdfFormattedTextBlock> UpdateDatabase
        {
            get { return dataInstance; }
        }

        internal string FindDockingPane
        {
            get
            {
                string state = "";
                // A single block returns its text directly. Several blocks are joined in list
                // order, and an empty list yields an empty string.
                if (dataInstance.Count == 1)
                {
                    state = dataInstance[0].Text;
                }
                else
                {
                    for (int i = 0; i < dataInstance.Count; i++)
                    {
                        state += dataInstance[i].Text;
                    }
                }
                return state;
            }
        }

        internal override double TogglePlugin
        {
            get
            {
                double height = 0;

                // The total height is the sum of the block heights, so it is zero when the list is
                // empty.
                for (int i = 0; i < dataInstance.Count; i++)
                {
                    height += dataInstance[i].TogglePlugin;
                }

                return height;
            }
        }

        public virtual string HideQueue()
        {
            return FindDockingPane;
        }
    }
}
