using System;
using Mivoza.Pdf.Core.Cos;


using Mivoza.Pdf.Core;


namespace Mivoza.Pdf.Annotations
{
  /// <summary>
  /// Encapsulates the contents of rich media PDF annotations.
  /// </summary>
  public class PdfRichMediaContent
  {
    PdfCosDictionary _container;
    PdfRichMediaConfigurationCollection _configurations;
    PdfRichMediaAssetCollection _assets;

    /// <summary>
    /// Initializes a new instance of the PdfRichMediaContent class.
    /// </summary>
    public PdfRichMediaContent()
    {
      _container = new PdfCosDictionaryContainer();
      _container[PdfNames.Type] = PdfNames.RichMediaContent;

      // This goes through the setter so the new asset dictionary is also stored under the Assets
      // key.
      Assets = new PdfRichMediaAssetCollection();
      _configurations = new PdfRichMediaConfigurationCollection(this, _assets);
    }

    internal PdfRichMediaContent(PdfCosDictionary container)
    {
      _container = container;

      // An existing Assets dictionary is wrapped in place; without one, a new collection is
      // created and linked into the container.
      PdfCosDictionary assets = _container[PdfNames.Assets] as PdfCosDictionary;
      if (assets != null)
      {
        _assets = new PdfRichMediaAssetCollection(assets);
      }
      else
      {
        Assets = new PdfRichMediaAssetCollection();
      }
      // Configurations share this asset collection, so instances can resolve their asset
      // references against it.
      _configurations = new PdfRichMediaConfigurationCollection(this, _assets);
    }

    internal PdfCosDictionary CosDictionary
    {
      get { return _container; }
      set { _container = value; }
    }

    /// <summary>
    /// Gets the collection of rich media (otherwise known as dissemination) configurations.
    /// </summary>
    public PdfRichMediaConfigurationCollection Configurations
    {
      get { return _configurations; }
    }

    /// <summary>
    /// Gets or sets the collection of rich media assets.
    /// </summary>
    public PdfRichMediaAssetCollection Assets
    {
      get 
      { 
        return _assets; 
      }
      internal set
      {
        _assets = value;
        if (_assets != null)
        {
          _container[PdfNames.Assets] = _assets.CosDictionary;          
        }
        else
        {
          _container[PdfNames.Assets] = null;
        }                
      }
    }
  }
}// namespace Mivoza.Pdf.Annotations
