using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// LZWDecode filter (the decoder itself is StubLayout).
	/// </summary>
	internal class LzwDecodeStream : StubLayout
	{
		internal LzwDecodeStream(PdfCosDictionary parameters)
			: base(parameters)
		{
		}

		internal void Init()
		{
			this.BuildResource();
		}

		internal void Decode(Stream source, Stream result)
		{
			this.CleanSymbol(source, result);
		}
	}
}
