namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Hash algorithm used by the revision 5 and 6 password checks.
	/// </summary>
	internal abstract class PasswordHashAlgorithm
	{
		internal byte[] ComputeHash(byte[] data)
		{
			return this.ComputeHash(data, 0, data.Length);
		}

		internal abstract byte[] ComputeHash(byte[] data, int offset, int count);
	}
}
