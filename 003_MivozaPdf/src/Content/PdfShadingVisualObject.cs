using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет встроенный в документ векторный градиентный объект.
  /// </summary>
  public class PdfShadingVisualObject : PdfVisualObject
  {
    private string _shadingID;
    private PdfShading _shading;
    
    internal PdfShadingVisualObject()
    {
      // The type tag is fixed at construction, as in the other visual objects.
      type = PdfVisualObjectType.Shading;
    }

    /// <summary>
    ///   Возвращает идентификатор ресурса градиентного объекта.
    /// </summary>
    public string ShadingID
    {
      // Resource name under which the gradient is registered; it can be null if the reader has not
      // set it.
      get { return _shadingID; }
      internal set { _shadingID = value; }
    }
    
    /// <summary>
    ///   Возвращает параметры градиента.
    /// </summary>
    public PdfShading Shading
    {
      get { return _shading; }
      internal set { _shading = value; }
    }
  }
}
