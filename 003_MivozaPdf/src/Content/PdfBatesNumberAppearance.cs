using System;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Content
{
  /// <summary>
  /// Represents the bates number visual appearance.
  /// </summary>
  public class PdfBatesNumberAppearance
  {
    PdfFont _font;
    PdfBrush _brush;
    PdfPoint _point;
    PdfStringHorizontalAlign _horizontalAlign;
    PdfStringVerticalAlign _verticalAlign;

    /// <summary>
    /// Initializes a new instance of the PdfBatesNumberAppearance class.
    /// </summary>
    public PdfBatesNumberAppearance()
    {
      // Defaults are 8-point Helvetica and a default RGB brush at the origin. Both alignments
      // start at their enum defaults.
      _font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
      _brush = new PdfBrush(new PdfRgbColor());
      _point = new PdfPoint(0, 0);
    }

    /// <summary>
    /// Gets or sets the font.
    /// </summary>
    public PdfFont Font
    {
      get { return _font; }
      set 
      {
        // Font, Brush and Location reject null, so WriteBatesNumber can use them without checking.
        if (value == null)
        {
          throw new ArgumentNullException("Font");
        }

        _font = value; 
      }
    }

    /// <summary>
    /// Gets or sets the brush.
    /// </summary>
    public PdfBrush Brush
    {
      get { return _brush; }
      set 
      {
        if (value == null)
        {
          throw new ArgumentNullException("Brush");
        }

        _brush = value; 
      }
    }

    /// <summary>
    /// Gets or sets the location.
    /// </summary>
    public PdfPoint Location
    {
      get { return _point; }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("Location");
        }

        _point = value; 
      }
    }

    /// <summary>
    /// Gets or sets the horizontal align.
    /// </summary>
    public PdfStringHorizontalAlign HorizontalAlign
    {
      get { return _horizontalAlign; }
      set { _horizontalAlign = value; }
    }

    /// <summary>
    /// Gets or sets the vertical align.
    /// </summary>
    public PdfStringVerticalAlign VerticalAlign
    {
      get { return _verticalAlign; }
      set { _verticalAlign = value; }
    }
  }
}
