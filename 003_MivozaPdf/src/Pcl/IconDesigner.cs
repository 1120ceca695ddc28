using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads big-endian (Motorola byte order) binary values from a stream.
    /// </summary>
    internal class IconDesigner : ActionSettings
    {
        internal IconDesigner(Stream activeContainer)
            : base(activeContainer)
        {
        }

        internal override short InsertServer()
        {
            return (short)OrderActivity();
        }

        internal override ushort OrderActivity()
        {
            byte[] data = PrintCondition(2);
            return (ushort)((data[0] << 8) | data[1]);
        }

        internal override int ReplaceEditor()
        {
            byte[] data = PrintCondition(4);
            return (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
        }

        internal override uint LoadPane()
        {
            return (uint)ReplaceEditor();
        }
    }
}
