using System.Linq;

namespace Mivoza.Pdf.Pcl {
internal class PredefinedCjkFonts {
  /// <summary>
  /// Predefined CJK CID fonts (never embedded): eight families, each with a regular, bold, italic
  /// and bold italic face. The names are per face, all other tables per family (face / 4).
  /// </summary>
  static readonly string[] families = { "HeiseiKakuGo-W5", "HeiseiMin-W3", "KozMinProVI-Regular", "HYGoThic-Medium",
    "HYSMyeongJo-Medium", "MHei-Medium", "MSung-Light", "STSong-Light" };
  internal static string[] baseFonts = Enumerable.Range(0, 32).Select(i => "/" + families[i / 4] + new[] { "", ",Bold", ",Italic", ",BoldItalic" }[i % 4]).ToArray();
  // ItalicAngle, Ascent, Descent, Leading, CapHeight, XHeight, StemV, StemH, AvgWidth, MaxWidth, MissingWidth.
  internal static double[][] metrics = {
    new double[] { 0, 752, -221, 0, 737, 553, 114, 0, 0, 0, 0 },
    new double[] { 0, 723, -241, 0, 709, 450, 69, 0, 0, 0, 0 },
    new double[] { 0, 880, -120, 0, 742, 503, 86, 0, 0, 0, 0 },
    new double[] { 0, 752, -271, 0, 737, 553, 58, 0, 0, 0, 0 },
    new double[] { 0, 752, -271, 0, 737, 553, 58, 0, 0, 0, 0 },
    new double[] { 0, 752, -271, 0, 737, 553, 58, 0, 0, 0, 0 },
    new double[] { 0, 752, -271, 0, 737, 553, 58, 0, 0, 0, 0 },
    new double[] { 0, 752, -271, 0, 737, 599, 58, 0, 0, 0, 0 } };
  // FontBBox.
  internal static string[] fontBBoxes = { "[-92 -250 1010 922]", "[-123 -257 1001 910]", "[-437 -340 1144 1317]", "[-6 -145 1003 880]",
    "[0 -148 1001 880]", "[-45 -250 1015 887]", "[-160 -249 1015 888]", "[-25 -254 1000 880]" };
  // Registry, Ordering, Supplement, Panose (sFamilyClass, then the ten PANOSE bytes).
  internal static string[][] cidSystemInfo = {
    new[] { "Adobe", "Japan1", "2", "\x08\x01\x02\x0b\x06\0\0\0\0\0\0\0" },
    new[] { "Adobe", "Japan1", "2", "\x01\x05\x02\x02\x04\0\0\0\0\0\0\0" },
    new[] { "Adobe", "Japan1", "6", "\0\0\x02\x02\x04\0\0\0\0\0\0\0" },
    new[] { "Adobe", "Korea1", "1", "\0\0\x01\0\x06\0\0\0\0\0\0\0" },
    new[] { "Adobe", "Korea1", "1", "\0\0\0\0\x06\0\0\0\0\0\0\0" },
    new[] { "Adobe", "CNS1", "0", "\0\0\x01\0\x06\0\0\0\0\0\0\0" },
    new[] { "Adobe", "CNS1", "0", "\0\0\0\0\x04\0\0\0\0\0\0\0" },
    new[] { "Adobe", "GB1", "2", "\0\0\0\0\x04\0\0\0\0\0\0\0" } };
  // Encoding: the UCS-2 CMap of the family's character collection.
  internal static string[] encodings = { "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniKS-UCS2-H", "/UniKS-UCS2-H",
    "/UniCNS-UCS2-H", "/UniCNS-UCS2-H", "/UniGB-UCS2-H" };
  // W: the Latin CIDs 1 to 95 at the half width PdfStandardCjkFont measures them with, then the
  // collection's half-width forms; all other CIDs take the /DW of 1000.
  internal static string[] widths = { "[1 95 500 231 632 500 8718 [500 500]]", "[1 95 500 231 632 500 8718 [500 500]]",
    "[1 95 500 231 632 500 8718 [500 500] 9738 9757 250 9758 9778 333 12063 12087 500]", "[1 95 500 97 [500] 8094 8190 500]",
    "[1 95 500 97 [500] 8094 8190 500]", "[1 95 500 13648 13742 500 17603 [500]]", "[1 95 500 13648 13742 500 17603 [500]]",
    "[1 95 500 814 939 500 7716 [500] 22355 22357 500]" };
  // Flags: symbolic (4), serif (2) for the Mincho, MyeongJo, Sung and Song faces.
  internal static int[] flags = { 4, 6, 6, 4, 6, 4, 6, 6 };
 } }
