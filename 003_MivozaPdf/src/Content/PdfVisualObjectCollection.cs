using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  ///   Представляет коллекцию графических объектов в документе.
  /// </summary>
  public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
  {
    /// <summary>
    /// Wraps the given list without copying it, so later changes to that list show through this
    /// read-only view.
    /// </summary>
    internal PdfVisualObjectCollection(IList<PdfVisualObject> list)
      : base(list)
    {
    }
  }
}
