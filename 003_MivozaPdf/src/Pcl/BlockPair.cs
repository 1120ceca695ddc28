/*
 * Pairs a block's data bytes with its error-correction bytes, keeping the references it is given
 * and returning them unchanged from the two getters.
 */
namespace Mivoza.Pdf.Pcl
{
	internal sealed class BlockPair
	{
		private ByteArray dataBytes;

		private ByteArray errorCorrectionBytes;

		internal BlockPair(ByteArray dataBytes, ByteArray errorCorrectionBytes)
		{
			this.dataBytes = dataBytes;
			this.errorCorrectionBytes = errorCorrectionBytes;
		}

		internal ByteArray GetDataBytes()
		{
			return dataBytes;
		}

		internal ByteArray GetErrorCorrectionBytes()
		{
			return errorCorrectionBytes;
		}
	}
}
