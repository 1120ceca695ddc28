namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет встроенное в документ растровое изображение.
  /// </summary>
  public class PdfImageVisualObject : PdfVisualObject
  {
    private PdfVisualImage _visualImage;

    internal PdfImageVisualObject(PdfVisualImage visualImage)
    {
      _visualImage = visualImage;
      // The image is held as given and never replaced, so one image object may be shared between
      // several visual objects.
      type = PdfVisualObjectType.Image;
    }

    /// <summary>
    ///   Возвращает растровое изображение.
    /// </summary>
    public PdfVisualImage Image
    {
      get { return _visualImage; }
    }
  }
}
