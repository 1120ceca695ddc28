using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads binary values from a stream; subclasses fix the byte order.
    /// </summary>
    internal abstract class ActionSettings
    {
        protected Stream activeContainer;

        internal ActionSettings(Stream activeContainer)
        {
            this.activeContainer = activeContainer;
        }

        /// <summary>
        /// The underlying stream.
        /// </summary>
        internal Stream UncheckDisk
        {
            get { return activeContainer; }
        }

        internal abstract short InsertServer();

        internal abstract ushort OrderActivity();

        internal abstract int ReplaceEditor();

        internal abstract uint LoadPane();

        /// <summary>
        /// Reads one byte.
        /// </summary>
        internal int ToggleControl()
        {
            return activeContainer.ReadByte();
        }

        /// <summary>
        /// Reads the given number of bytes.
        /// </summary>
        internal byte[] PrintCondition(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = activeContainer.Read(data, read, count - read);
                if (n <= 0)
                    break;
                read += n;
            }
            return data;
        }
    }
}
