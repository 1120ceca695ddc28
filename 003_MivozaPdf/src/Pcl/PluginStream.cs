namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One field record of imported form data: field name, value and the field flags to apply
    /// (/Ff, /SetFf, /ClrFf). long.MaxValue marks a flag entry that was not supplied.
    /// </summary>
    internal class PluginStream
    {
        internal PluginStream()
        {
            DisableBitmap = long.MaxValue;
            TogglePlugin = long.MaxValue;
            HideWindow = long.MaxValue;
        }

        /// <summary>
        /// Fully qualified field name.
        /// </summary>
        internal string BuildResource { get; set; }

        /// <summary>
        /// Field value.
        /// </summary>
        internal string CleanSymbol { get; set; }

        internal long DisableBitmap { get; set; }

        internal long TogglePlugin { get; set; }

        internal long HideWindow { get; set; }
    }
}
