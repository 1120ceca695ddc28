namespace Mivoza.Pdf.Pcl {
internal class BuilderToken {
  /// <summary>
  /// Predefined CID font tables. The static fields have no initializer, so each stays null
  /// until assigned elsewhere.
  /// </summary>
  internal static string[] activeContainer ;
  internal static double[][] addressCount ;
  internal static string[] lockInstance ;
  internal static string[][] node ;
  internal static string[] pathID ;
  internal static string[] previousAddress ;
  internal static int[] previousReason ;
 } }
