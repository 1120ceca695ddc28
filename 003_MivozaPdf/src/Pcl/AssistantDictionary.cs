using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl {
internal class AssistantDictionary {
  /// <summary>
  /// The 14 standard font names as /BaseFont reads them, with the leading slash.
  /// </summary>
  internal static string[] activeContainer = Array.ConvertAll(PdfStandardFont.baseFonts, name => "/" + name);
 } }
