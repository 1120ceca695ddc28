using System;
using Mivoza.Pdf.Core.Cos;


using Mivoza.Pdf.Core;


namespace Mivoza.Pdf.Annotations
{
  /// <summary>
  /// Encapsulates the definition of rich media settings.
  /// </summary>
  public class PdfRichMediaSettings
  {
    PdfCosDictionary _container;
    PdfRichMediaActivation _activation;
    PdfRichMediaDeactivation _deactivation;

    /// <summary>
    /// Initializes a new instance of the PdfRichMediaSettings class.
    /// </summary>
    public PdfRichMediaSettings()
    {
      _container = new PdfCosDictionaryContainer();
      _container[PdfNames.Type] = PdfNames.RichMediaSettings;
      // Activation and deactivation are assigned through their setters so their dictionaries are
      // linked into the container.
      MediaActivation = new PdfRichMediaActivation(); 
      MediaDeactivation = new PdfRichMediaDeactivation();
    }

    internal PdfRichMediaSettings(PdfCosDictionary container)
    {
      _container = container;

      // Existing sub-dictionaries are wrapped as they are; missing ones are created and written
      // back, so a loaded settings object always has both.
      PdfCosDictionary dictionary = _container[PdfNames.Activation] as PdfCosDictionary;
      if (dictionary != null)
      {
        _activation = new PdfRichMediaActivation(dictionary);
      }
      else
      {
        MediaActivation = new PdfRichMediaActivation();
      }

      dictionary = _container[PdfNames.Deactivation] as PdfCosDictionary;
      if (dictionary != null)
      {
        _deactivation = new PdfRichMediaDeactivation(dictionary);
      }
      else
      {
        MediaDeactivation = new PdfRichMediaDeactivation();
      }
    }

    internal PdfCosDictionary CosDictionary
    {
      get { return _container; }
      set { _container = value; }
    }

    /// <summary>
    /// Gets or sets the definition of settings associated with the activation of content.
    /// </summary>
    public PdfRichMediaActivation MediaActivation
    {
      get { return _activation; }
      internal set
      {
        _activation = value;
        // A null value stores null under Activation, which clears the entry.
        _container[PdfNames.Activation] = (_activation?.CosDictionary);
      }
    }

    /// <summary>
    /// Gets or sets the definition of settings associated with the deactivation of content.
    /// </summary>
    public PdfRichMediaDeactivation MediaDeactivation
    {
      get { return _deactivation; }
      internal set
      {
        _deactivation = value;
        _container[PdfNames.Deactivation] = (_deactivation?.CosDictionary);
      }
    }

  }
}// namespace Mivoza.Pdf.Annotations
