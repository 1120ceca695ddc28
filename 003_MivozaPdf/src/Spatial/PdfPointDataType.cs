namespace Mivoza.Pdf.Spatial
{
    /// <summary>Specifies the type of geospatial point data.</summary>
    public enum PdfPointDataType
    {
        /// <summary>Geodata type as angle from equator along meridian through greenwich in degrees.</summary>
        Latitude = 0,

        /// <summary>Geodata type as angle from meridian through greenwich along equator in degrees.</summary>
        Longitude = 1,

        /// <summary>Geodata type as distance with respect to sea level in meters.</summary>
        Altitude = 2
    }
}
