using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    internal class CommandConverter
    {
        public CommandConverter()
        {
        }

        internal int PublishFunction(byte[] activeContainer, int node)
        {
            byte b = (byte)(activeContainer.Length - node);

            for (; node < activeContainer.Length; node++)
            {
                activeContainer[node] = b;
            }

            return b;
        }

        internal int UpdateProject(byte[] activeContainer)
        {
            int num = activeContainer[activeContainer.Length - 1] & 0xFF;

            if (num < activeContainer.Length)
            {
                for (int i = 1; i <= num; i++)
                {
                    if (activeContainer[activeContainer.Length - i] != num)
                    {
                        num = activeContainer.Length - i;
                    }
                }
            }
            else
            {
                num = activeContainer.Length;
            }

            return num;
        }
    }
}
