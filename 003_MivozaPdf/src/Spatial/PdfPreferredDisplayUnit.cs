namespace Mivoza.Pdf.Spatial
{
    /// <summary>Specifies the preferred unit type of measure for geospatial distance and area values.</summary>
    public enum PdfPreferredDisplayUnit
    {
        /// <summary>Measure distance in meter unit.</summary>
        Metre = 1,

        /// <summary>Measure distance in kilometer unit.</summary>
        Kilometre = 2,

        /// <summary>Measure distance in foot unit.</summary>
        Foot = 3,

        /// <summary>Measure distance in US foot (survey) unit.</summary>
        USFoot = 4,

        /// <summary>Measure distance in mile unit.</summary>
        Mile = 5,

        /// <summary>Measure distance in nautical mile unit.</summary>
        NauticalMile = 6,

        /// <summary>Measure area in square metre unit.</summary>
        SquareMetre = 101,

        /// <summary>Measure area in hectare unit.</summary>
        Hectare = 102,

        /// <summary>Measure area in square kilometre unit.</summary>
        SquareKilometre = 103,

        /// <summary>Measure area in square US foot (survey) unit.</summary>
        SquareUSFoot = 104,

        /// <summary>Measure area in acre unit.</summary>
        Acre = 105,

        /// <summary>Measure area in square mile unit.</summary>
        SquareMile = 106,

        /// <summary>Measure angle in degree unit.</summary>
        Degree = 201,

        /// <summary>Measure angle in grad unit.</summary>
        Grad = 202
    }
}
