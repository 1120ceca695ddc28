namespace Mivoza.Pdf.Pcl {
internal class AssistantDictionary {
  /// <summary>
  /// Standard font name table. The static field has no initializer, so it stays null until
  /// assigned elsewhere.
  /// </summary>
  internal static string[] activeContainer ;
 } }
