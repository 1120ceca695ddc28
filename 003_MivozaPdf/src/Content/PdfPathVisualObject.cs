using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет встроенную в документ векторную графику, объект которой может определять фигуру, траекторию или маршрут.
  /// </summary>
  public class PdfPathVisualObject : PdfVisualObject
  {
    private PdfPathItemCollection _pathItems;
    private PdfFillMode _fillMode;
    private PdfPen _pen;
    private PdfBrush _brush;
    private bool _isClippingPath;

    /// <summary>
    /// Unlike the other visual objects, this constructor leaves the type tag unset.
    /// </summary>
    internal PdfPathVisualObject()
    {
    }

    /// <summary>
    ///   Возвращает коллекцию команд изменения пути.
    /// </summary>
    public PdfPathItemCollection PathItems
    {
      // Null until the content reader assigns it; both text outputs below iterate it without a
      // null check and throw if it is unset.
      get { return _pathItems; }
      internal set { _pathItems = value; }
    }
    
    /// <summary>
    ///   Возвращает режим закрашивания области линий векторной графики.
    /// </summary>
    public PdfFillMode FillMode
    {
      get { return _fillMode; }
      internal set { _fillMode = value; }
    }

    /// <summary>
    ///   Возвращает параметры закрашивания границ и линий векторной графики.
    /// </summary>
    public PdfPen Pen
    {
      get { return _pen; }
      internal set { _pen = value; }
    }

    /// <summary>
    ///   Возвращает параметры закрашивания области внутри границ векторной графики.
    /// </summary>
    public PdfBrush Brush
    {
      get { return _brush; }
      internal set { _brush = value; }
    }

    /// <summary>
    ///   Указывает, определяется ли контур линий векторной графики для области среза.
    /// </summary>
    public bool IsClippingPath
    {
      get { return _isClippingPath; }
      internal set { _isClippingPath = value; }
    }

    /// <summary>
    ///   Выводит значение данного объекта в текстовом виде.
    /// </summary>
    /// <returns>Значение данного объекта в текстовом виде.</returns>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      // One item per line, each ended by CR LF, including the last.
      for (int i = 0; i < _pathItems.Count; i++)
        result.Append(_pathItems[i].ToString() + "\r\n");
      return result.ToString();
    }

    /// <summary>
    /// Joins the operator form of every item into a single content fragment, one operator per line.
    /// </summary>
    internal string ToOperatorString()
    {
      StringBuilder result = new StringBuilder();
      for (int i = 0; i < _pathItems.Count; i++)
        result.Append(_pathItems[i].ToOperatorString() + "\r\n");
      return result.ToString();
    }
  }
}
