/*
 * Keeps a page's annotation list and the page dictionary's Annots array in step, so item i of the
 * collection matches entry i of the array. Each Collection<T> override changes both sides, sets
 * the annotation's Page, and points its P entry back at the page dictionary. MoveAnnotation calls
 * the base insert and remove directly, so only the order changes.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfAnnotationCollection : Collection<PdfAnnotation> 
	{
		PdfPage page;

		internal PdfAnnotationCollection(PdfPage page)
		{
			this.page = page;
		}

		protected override void InsertItem(int index, PdfAnnotation newItem)
		{
			// An annotation already in the list is ignored rather than added twice, and the Annots
			// array is created on the first insert.
			if (this.IndexOf(newItem) == -1)
			{
				PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
				if (annots == null)
				{
					annots = new PdfCosArray();
					page.ContentStreamContainer[PdfNames.Annots] = annots;
				}
				base.InsertItem(index, newItem);
				newItem.Page = page;

				// The dictionary goes in at the same index as the list item; if the array already
				// holds it, it stays where it is.
				if (annots.IndexOf(newItem.AttachOutline) == -1)
				{
					annots.Insert(index, newItem.AttachOutline);
					newItem.AttachOutline[PdfNames.P] = page.ContentStreamContainer;
				}
			}
		}

		protected override void SetItem(int index, PdfAnnotation newItem)
		{
			// The replaced annotation loses its Page link before the new one takes its slot in
			// both the list and Annots.
			PdfAnnotation current = base.Items[index];
			current.Page = null;
			base.SetItem(index, newItem);
			newItem.Page = page;
			PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (annots == null)
			{
				annots = new PdfCosArray();
				page.ContentStreamContainer[PdfNames.Annots] = annots;
			}
			annots[index] = newItem.AttachOutline;
			newItem.AttachOutline[PdfNames.P] = page.ContentStreamContainer;
		}

		protected override void RemoveItem(int index)
		{
			PdfAnnotation current = base.Items[index];
			current.Page = null;
			base.RemoveItem(index);
			PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			annots.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			for (int i = this.Count - 1; i >= 0; i--)
			{
				this[i].AttachOutline[PdfNames.P] = null;
			}
			// The whole Annots entry is dropped rather than emptied.
			page.ContentStreamContainer[PdfNames.Annots] = null;
			base.ClearItems();
		}

		public bool MoveAnnotation(PdfAnnotation annotation, int step)
		{
			int index = this.IndexOf(annotation);
			// Rejects an unknown annotation, a zero step and moves past either end; e.g. with
			// Count 4, index 1 and step 2 lands at 3, while step 3 is refused.
			if (index == -1 || step == 0 || ((index + step < 0) && (step < 0)) || ((index + step >= this.Count) && step > 0))
			{
				return false;
			}
			base.RemoveItem(index);
			base.InsertItem(index + step, annotation);
			PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			PdfCosObject obj = annots[index];
			annots.RemoveAt(index);
			annots.Insert(index + step, obj);
			return true;
		}
	}
}
