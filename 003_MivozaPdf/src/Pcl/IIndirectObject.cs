/*
 * Implementers expose a settable long object number and write themselves, given an untyped save
 * context and an object number.
 */
namespace Mivoza.Pdf.Pcl
{
    internal interface IIndirectObject
    {
        long Number { set; get; }

        long AssignObjectNumber(object saveContext, long objectNumber);

        void Write(object saveContext, long objectNumber);
    }
}
