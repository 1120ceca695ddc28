/*
 * Plain mutable holder of five integer fields, with no methods or checks.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class DomainToken
	{
		internal int activeContainer;
		internal int node;
		internal int pathID;
		internal int previousAddress;
		internal int previousReason;
	}
}
