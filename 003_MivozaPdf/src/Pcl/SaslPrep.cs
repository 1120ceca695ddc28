using System.Text;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Prepares a revision 5/6 password before it is UTF-8 encoded (compatibility normalization,
	/// as in SASLprep).
	/// </summary>
	internal static class SaslPrep
	{
		internal static string Prepare(string password)
		{
			return password.Normalize(NormalizationForm.FormKC);
		}
	}
}
