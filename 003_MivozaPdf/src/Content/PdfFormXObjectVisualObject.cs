using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет встроенную в документ векторную или растровую графику, страницу документа, шаблон или группу в составе страницы или документа.
  /// </summary>
  public class PdfFormXObjectVisualObject : PdfVisualObject
  {
    private string _formXObjectID;
    private double _width;
    private double _height;
    /// <summary>
    /// Nested objects of the group; stays null until the content reader assigns it, so callers
    /// should check before iterating.
    /// </summary>
    private PdfVisualObjectCollection _visualObjects;
    /// <summary>
    /// Corners of the group's area on the page, as the content reader supplies them; the array is
    /// handed out directly, so changes by a caller are seen by every reader of this object.
    /// </summary>
    private PdfPoint[] _formXObjectCorners;
    /// <summary>
    /// Null when the group carries no transparency settings.
    /// </summary>
    private PdfGroupXObject _transparencyGroup;

    internal PdfFormXObjectVisualObject()
    {
      // The type tag is set here once; callers tell a form group apart from other visual objects
      // by this value, so it must not be changed after construction.
      type = PdfVisualObjectType.FormXObject;
    }

    /// <summary>
    ///   Возвращает идентификатор ресурса графического объекта Form XObject.
    /// </summary>
    public string FormXObjectID
    {
      get { return _formXObjectID; }
      internal set { _formXObjectID = value; }
    }
    
    /// <summary>
    ///   Возвращает ширину области графического объекта Form XObject на странице.
    /// </summary>
    public double Width
    {
      get { return _width; }
      internal set { _width = value; }
    }

    /// <summary>
    ///   Возвращает высоту области графического объекта Form XObject на странице.
    /// </summary>
    public double Height
    {
      get { return _height; }
      internal set { _height = value; }
    }

    /// <summary>
    ///   Возвращает коллекцию векторной и растровой графики на странице в графическом объекте Form XObject.
    /// </summary>
    public PdfVisualObjectCollection VisualObjects
    {
      get { return _visualObjects; }
      internal set { _visualObjects = value; }
    }

    /// <summary>
    ///   Возвращает список углов ограничивающей области графического объекта Form XObject на странице.
    /// </summary>
    public PdfPoint[] FormXObjectCorners
    {
      get { return _formXObjectCorners; }
      internal set { _formXObjectCorners = value; }
    }
    
    /// <summary>
    ///   Возвращает параметры прозрачности и цветовое пространство графического объекта Form XObject.
    /// </summary>
    public PdfGroupXObject TransparencyGroup
    {
      get { return _transparencyGroup; }
      internal set { _transparencyGroup = value; }
    }
  }
}
