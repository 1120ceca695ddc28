/*
 * Declares static character and string array fields of a partial class, shared by every instance
 * and left null by this code, plus an empty public constructor.
 */
namespace Mivoza.Pdf.Pcl {
internal partial class OutlineSet {
  /// <summary>
  /// This jagged array and each of its inner arrays must be allocated before any element is
  /// indexed.
  /// </summary>
  internal static char[][] activeContainer ;
  internal static char[] node ;
  internal static char[] pathID ;
  internal static string[] previousAddress ;
  internal static char[] previousReason ;
  internal static string[] lockInstance ;
  internal static char[] addressCount ;
  internal static char[] firstData ;
  internal static char[][] fontList ;
  internal static char[][] dataInstance ;
  internal static char[][] keywordsID ;
  internal static char[][] categoryList ;
  internal static char[][] firstLock ;
  internal static char[][] optionsCount ;
  internal static char[][] urlDisposed ;
  internal static char[][] idToken ;
  internal static char[][] nodeAvailable ;
  internal static char[][] currentData ;
  /// <summary>
  /// Does no work, so building an instance leaves the static fields unchanged.
  /// </summary>
  public OutlineSet () {
  }
 } }
