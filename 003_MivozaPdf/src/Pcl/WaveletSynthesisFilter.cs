namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Base of the JPEG 2000 wavelet lifting filters: the irreversible 9/7 filter (WaveletSynthesisFilter9x7)
	/// and the reversible 5/3 filter (WaveletSynthesisFilter5x3).
	/// </summary>
	internal abstract class WaveletSynthesisFilter
	{
		// filter type ids
		protected const int FloatLiftFilter = 0;
		protected const int IntLiftFilter = 1;

		internal abstract int AnalysisLowNegSupport { get; }

		internal abstract int AnalysisLowPosSupport { get; }

		internal abstract int AnalysisHighNegSupport { get; }

		internal abstract int AnalysisHighPosSupport { get; }

		internal abstract int SynthesisLowNegSupport { get; }

		internal abstract int SynthesisLowPosSupport { get; }

		internal abstract int SynthesisHighNegSupport { get; }

		internal abstract int SynthesisHighPosSupport { get; }

		/// <summary>
		/// The filter type id (FloatLiftFilter or IntLiftFilter).
		/// </summary>
		internal abstract int ImplementationType { get; }

		internal abstract bool IsReversible { get; }

		internal abstract int DataType { get; }

		internal abstract void SynthesizeLowPass(object lowSignal, int lowOffset, int lowLength, int lowStep, object highSignal, int highOffset, int highLength, int highStep, object outSignal, int outOffset, int outStep);

		internal abstract void SynthesizeHighPass(object lowSignal, int lowOffset, int lowLength, int lowStep, object highSignal, int highOffset, int highLength, int highStep, object outSignal, int outOffset, int outStep);

		internal abstract bool IsSameAsFullTransform(int tailOverlap, int headOverlap, int inputLength);
	}
}
