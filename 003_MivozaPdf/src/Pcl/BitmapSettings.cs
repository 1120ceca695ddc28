/*
 * Two shared marker instances with no state; the private constructor keeps these the only
 * instances.
 */
namespace Mivoza.Pdf.Pcl
{
	internal sealed class BitmapSettings
	{
		internal static readonly BitmapSettings activeContainer = new BitmapSettings();

		internal static readonly BitmapSettings node = new BitmapSettings();

		private BitmapSettings()
		{
		}
	}
}
