namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Holds one block's data bytes together with its error-correction bytes.
	/// </summary>
	internal sealed class ConnectionInfo
	{
		private LineInvoker dataBytes;

		private LineInvoker errorCorrectionBytes;

		internal ConnectionInfo(LineInvoker dataBytes, LineInvoker errorCorrectionBytes)
		{
			this.dataBytes = dataBytes;
			this.errorCorrectionBytes = errorCorrectionBytes;
		}

		internal LineInvoker ToggleControl()
		{
			return dataBytes;
		}

		internal LineInvoker InsertServer()
		{
			return errorCorrectionBytes;
		}
	}
}
