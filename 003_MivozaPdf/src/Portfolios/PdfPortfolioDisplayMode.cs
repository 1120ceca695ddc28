/*
 * Display modes; Details is 0, so it is also the default value.
 */
namespace Mivoza.Pdf.Portfolios
{
    public enum PdfPortfolioDisplayMode
    {
        Details = 0,
        Tile = 1,
        Hidden = 2
    }
}
