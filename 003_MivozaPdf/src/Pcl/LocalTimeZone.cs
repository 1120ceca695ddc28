using System;

namespace Mivoza.Pdf.Pcl
{
    internal static class LocalTimeZone
    {
        /// <summary>
        /// Offset of the local time zone from UTC at the given date.
        /// </summary>
        internal static TimeSpan GetUtcOffset(DateTime date)
        {
            return TimeZoneInfo.Local.GetUtcOffset(date);
        }
    }
}
