using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl {
internal class StandardFontNames {
  /// <summary>
  /// The 14 standard font names as /BaseFont reads them, with the leading slash.
  /// </summary>
  internal static string[] baseFonts = Array.ConvertAll(PdfStandardFont.baseFonts, name => "/" + name);
 } }
