using System;

namespace Mivoza.Pdf.Pcl
{
    internal static class ImagingHelpers
    {
        /// <summary>
        /// value * scale / 255, rounded; both are 1-byte quantities (scale may be negative).
        /// </summary>
        internal static int MultiplyWithScale1Byte(int value, int scale)
        {
            return (int)Math.Round(value * scale / 255.0);
        }
    }
}
