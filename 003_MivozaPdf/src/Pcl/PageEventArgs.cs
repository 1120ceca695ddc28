/*
 * Groups four arrays allocated up front, three of 17 slots and one of 256, each starting zeroed.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class PageEventArgs
	{
		internal int[] activeContainer = new int[17];
		internal short[] node = new short[17];
		internal short[] pathID = new short[17];
		internal int[] previousAddress = new int[256];
	}
}
