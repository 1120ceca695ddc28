using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Carries two flags set by callers; the dictionary is handed to the base context unchanged.
	/// </summary>
	internal class PathStream : ProcessContext
	{
		private bool reduceStub; private bool unregisterDevice;

		internal PathStream(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		internal bool ReduceStub { get { return reduceStub; } set { reduceStub = value; } }

		internal bool UnregisterDevice { get { return unregisterDevice; } set { unregisterDevice = value; } }
	}
}
