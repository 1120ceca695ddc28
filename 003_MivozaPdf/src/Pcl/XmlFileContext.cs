namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Hash algorithm used by the revision 5 and 6 password checks.
	/// </summary>
	internal abstract class XmlFileContext
	{
		internal byte[] ToggleEmulator(byte[] data)
		{
			return this.ToggleEmulator(data, 0, data.Length);
		}

		internal abstract byte[] ToggleEmulator(byte[] data, int offset, int count);
	}
}
