/*
 * Attribute kinds: NoType -2 and Unknown -1 precede the 0-based types, so default is String.
 */
namespace Mivoza.Pdf.Portfolios
{
    public enum PdfPortfolioAttributeDefinitionType
    {
        NoType = -2,
        Unknown = -1,
        String = 0,
        Date = 1,
        Number = 2,
        FileName = 3,
        Description = 4,
        ModDate = 5,
        CreationDate = 6,
        Size = 7
    }
}
