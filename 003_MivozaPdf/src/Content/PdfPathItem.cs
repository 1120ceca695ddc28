/*
 * Models one path-building command as a kind plus its anchor points, and a read-only collection of
 * such commands. Points is assigned after the type-only constructor runs, or deep-copied by the
 * copy constructor. The command can be rendered two ways: as a readable description, or as PDF
 * content-stream operator text. Both renderings use the invariant culture and the "0.######"
 * format, so numbers get a dot separator and at most six fraction digits, with trailing zeros
 * dropped (2.50 prints as 2.5).
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет команду изменения пути в графическом объекте типа векторная графика.
  /// </summary>
  public class PdfPathItem
  {
    private PdfPathItemType _type;
    /// <summary>
    /// Stays null until set. For Rectangle, index 0 is one corner and index 1 the opposite corner,
    /// and the size is derived from their difference. CloseSubpath formatting never reads this
    /// array.
    /// </summary>
    private PdfPoint[] _points;

    internal PdfPathItem(PdfPathItemType type)
    {
      _type = type;
    }

    /// <summary>
    /// Builds new PdfPoint instances for every point, so later edits to one item's points do not
    /// show in the other item. A source with null Points leaves the copy's points null.
    /// </summary>
    internal PdfPathItem(PdfPathItem pathItem)
    {
      _type = pathItem.Type;
      if (pathItem.Points != null)
      {
        _points = new PdfPoint[pathItem.Points.Length];
        for (int i = 0; i < _points.Length; i++)
        {
          _points[i] = new PdfPoint(pathItem.Points[i].X, pathItem.Points[i].Y);
        }
      }
    }

    /// <summary>
    ///   Возвращает тип команды.
    /// </summary>
    public PdfPathItemType Type
    {
      get { return _type; }
    }

    /// <summary>
    ///   Возвращает список координат опорных точек.
    /// </summary>
    public PdfPoint[] Points
    {
      get { return _points; }
      internal set { _points = value; }
    }

    /// <summary>
    ///   Выводит значение данного объекта в текстовом виде.
    /// </summary>
    /// <returns>Значение данного объекта в текстовом виде.</returns>
    public override string ToString()
    {
      string text = null;
      // Each case reads only as many points as its command uses: one for MoveTo and LineTo, two
      // for Rectangle, VCurveTo and YCurveTo, and three for CCurveTo. A shorter array throws
      // IndexOutOfRangeException, and a type with no case returns null.
      switch (_type)
      {
        case PdfPathItemType.MoveTo:
          text = string.Format(CultureInfo.InvariantCulture, "Move to X: {0:0.######} Y: {1:0.######}", _points[0].X, _points[0].Y);
          break;
        case PdfPathItemType.LineTo:
          text = string.Format(CultureInfo.InvariantCulture, "Line to X: {0:0.######} Y: {1:0.######}", _points[0].X, _points[0].Y);
          break;
        case PdfPathItemType.Rectangle:
          // Example: corners (10,20) and (40,70) produce "W: 30 H: 50"; if the second corner lies
          // left of or below the first, the size comes out negative.
          text = string.Format(CultureInfo.InvariantCulture, "Rectangle to X: {0:0.######} Y: {1:0.######} W: {2:0.######} H: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X - _points[0].X, _points[1].Y - _points[0].Y);
          break;
        case PdfPathItemType.CCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X2: {2:0.######} Y2: {3:0.######} X3: {4:0.######} Y3: {5:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y, _points[2].X, _points[2].Y);
          break;
        case PdfPathItemType.VCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "Curve to X2: {0:0.######} Y2: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
          break;
        case PdfPathItemType.YCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
          break;
        case PdfPathItemType.CloseSubpath:
          text = "Close subpath";
          break;
      }
      return text;
    }

    /// <summary>
    /// Writes operands followed by the PDF path operator m, l, re, c, v, y or h. For example,
    /// MoveTo at (1.5, 2.0) yields "1.5 2 m".
    /// </summary>
    internal string ToOperatorString()
    {
      string text = null;
      switch (_type)
      {
        case PdfPathItemType.MoveTo:
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} m", _points[0].X, _points[0].Y);
          break;
        case PdfPathItemType.LineTo:
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} l", _points[0].X, _points[0].Y);
          break;
        case PdfPathItemType.Rectangle:
          // The re operator takes x, y, width and height, so the opposite corner is turned into a
          // size, just as in ToString.
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} re", _points[0].X, _points[0].Y, _points[1].X - _points[0].X, _points[1].Y - _points[0].Y);
          break;
        case PdfPathItemType.CCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y, _points[2].X, _points[2].Y);
          break;
        case PdfPathItemType.VCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} v", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
          break;
        case PdfPathItemType.YCurveTo:
          text = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} y", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
          break;
        case PdfPathItemType.CloseSubpath:
          text = "h";
          break;
      }
      return text;
    }
  }
  
  /// <summary>
  ///   Представляет коллекцию команд изменения пути в графическом объекте типа векторная графика.
  /// </summary>
  public class PdfPathItemCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfPathItem>
  {
    /// <summary>
    /// ReadOnlyCollection wraps the given list rather than copying it, so later changes to that
    /// list show through this collection.
    /// </summary>
    internal PdfPathItemCollection(System.Collections.Generic.IList<PdfPathItem> list)
      : base(list)
    {
    }
  }
}
