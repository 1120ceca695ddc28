using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет текст, встроенный в документ.
  /// </summary>
  public class PdfTextVisualObject : PdfVisualObject
  {
    private PdfTextFragment _textFragment;
    private PdfTextRenderingMode _renderingMode;
    private double _characterSpacing;
    private double _wordSpacing;
    private double _horizontalScaling;
    private double _textLeading;
    private double _textRise;
    /// <summary>
    /// Matrix in effect when the fragment was read; the spacing, scaling, leading and rise values
    /// above belong to the same moment.
    /// </summary>
    private PdfMatrix _textMatrix;

    private string _fontDictionaryID;
    private PdfCosDictionary _fontDictionary;

    /// <summary>
    /// The fragment is kept as passed and may be null; ToString handles that case.
    /// </summary>
    internal PdfTextVisualObject(PdfTextFragment text)
    {
      _textFragment = text;
      type = PdfVisualObjectType.Text;
    }

    /// <summary>
    ///   Возвращает фрагмент текста.
    /// </summary>
    public PdfTextFragment TextFragment
    {
      get { return _textFragment; }
    }

    /// <summary>
    ///   Возвращает режим отображения текста.
    /// </summary>
    public PdfTextRenderingMode RenderingMode
    {
      get { return _renderingMode; }
      internal set { _renderingMode = value; }
    }

    /// <summary>
    ///   Возвращает интервал между символами.
    /// </summary>
    public double CharacterSpacing
    {
      get { return _characterSpacing; }
      internal set { _characterSpacing = value; }
    }

    /// <summary>
    ///   Возвращает интервал между словами.
    /// </summary>
    public double WordSpacing
    {
      get { return _wordSpacing; }
      internal set { _wordSpacing = value; }
    }

    /// <summary>
    ///   Возвращает горизонтальное масштабирование текста.
    /// </summary>
    public double HorizontalScaling
    {
      get { return _horizontalScaling; }
      internal set { _horizontalScaling = value; }
    }

    /// <summary>
    ///   Возвращает межстрочный интервал.
    /// </summary>
    public double TextLeading
    {
      get { return _textLeading; }
      internal set { _textLeading = value; }
    }

    /// <summary>
    ///   Возвращает поднятие или смещение текста, обычно для верхних и нижних индексов.
    /// </summary>
    public double TextRise
    {
      get { return _textRise; }
      internal set { _textRise = value; }
    }
    
    /// <summary>
    ///   Возвращает матрицу текста.
    /// </summary>
    public PdfMatrix TextMatrix
    {
      get { return _textMatrix; }
      internal set { _textMatrix = value; }
    }

    /// <summary>
    /// Internal and settable from outside the property, unlike the public properties, so the reader
    /// can fill it after the object is built.
    /// </summary>
    internal string FontDictionaryID
    {
      get { return _fontDictionaryID; }
      set { _fontDictionaryID = value; }
    }

    /// <summary>
    /// Holds a dictionary paired with the value in FontDictionaryID; both start out null.
    /// </summary>
    internal PdfCosDictionary FontDictionary
    {
      get { return _fontDictionary; }
      set { _fontDictionary = value; }
    }
    
    /// <summary>
    ///   Выводит значение данного объекта в текстовом виде.
    /// </summary>
    /// <returns>Значение данного объекта в текстовом виде.</returns>
    public override string ToString()
    {
      // A missing fragment yields an empty string rather than null, so callers can concatenate
      // results.
      if (_textFragment == null)
        return "";
      else return _textFragment.ToString();
    }
  }
}
