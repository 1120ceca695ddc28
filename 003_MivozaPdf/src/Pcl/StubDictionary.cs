namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Base of the JPEG 2000 wavelet lifting filters: the irreversible 9/7 filter (WaveletSynthesisFilter9x7)
	/// and the reversible 5/3 filter (WaveletSynthesisFilter5x3).
	/// </summary>
	internal abstract class StubDictionary
	{
		// filter type ids
		protected const int node = 0;
		protected const int pathID = 1;

		internal abstract int CleanSymbol { get; }

		internal abstract int DisableBitmap { get; }

		internal abstract int ClearBuilder { get; }

		internal abstract int BuildResource { get; }

		internal abstract int HideQueue { get; }

		internal abstract int ExtractNetwork { get; }

		internal abstract int ReduceStub { get; }

		internal abstract int UnregisterDevice { get; }

		/// <summary>
		/// The filter type id (node or pathID).
		/// </summary>
		internal abstract int HideWindow { get; }

		internal abstract bool TogglePlugin { get; }

		internal abstract int EnableClient { get; }

		internal abstract void AllocateXmlFile(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k);

		internal abstract void ToggleEmulator(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k);

		internal abstract bool OpenCommand(int height, int width, int filterNo);
	}
}
