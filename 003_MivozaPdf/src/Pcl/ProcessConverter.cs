/*
 * Holds five integers and three four-slot arrays, all starting at zero or false.
 */
using System;
namespace Mivoza.Pdf.Pcl
{
	internal class ProcessConverter
	{
		internal int node;
		internal int previousReason;
		internal int lockInstance;
		internal int addressCount;
		internal int firstData;

		/// <summary>
		/// Boolean is the same type as bool and resolves through the using System directive.
		/// </summary>
		internal bool[] activeContainer = new Boolean[4];
		internal int[] pathID = new int[4];
		internal int[] previousAddress = new int[4];
	}
}
