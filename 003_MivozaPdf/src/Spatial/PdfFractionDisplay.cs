namespace Mivoza.Pdf.Spatial
{
    /// <summary>Specifies the fraction display type for geospatial points.</summary>
    public enum PdfFractionDisplay
    {
        /// <summary>Displays the fractional component as a decimal fraction.</summary>
        Decimal = 0,

        /// <summary>Displays the fractional component as a fraction.</summary>
        Fraction = 1,

        /// <summary>Rounds the fractional component.</summary>
        Round = 2,

        /// <summary>Truncates the fractional component.</summary>
        Truncate = 3
    }
}
