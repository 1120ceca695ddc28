namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One field record of imported form data: field name, value and the field flags to apply
    /// (/Ff, /SetFf, /ClrFf). long.MaxValue marks a flag entry that was not supplied.
    /// </summary>
    internal class FdfField
    {
        internal FdfField()
        {
            FieldFlags = long.MaxValue;
            SetFieldFlags = long.MaxValue;
            ClearFieldFlags = long.MaxValue;
        }

        /// <summary>
        /// Fully qualified field name.
        /// </summary>
        internal string Name { get; set; }

        /// <summary>
        /// Field value.
        /// </summary>
        internal string Value { get; set; }

        internal long FieldFlags { get; set; }

        internal long SetFieldFlags { get; set; }

        internal long ClearFieldFlags { get; set; }
    }
}
