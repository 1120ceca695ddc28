using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Represents a collection of PdfFunctions's elements. User don't need to instantiate this class.
	/// </summary>
	public class PdfFunctionCollection : Collection<PdfFunction>
	{
		private PdfCosArray cosArray;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFunctionCollection"/> class.
		/// </summary>
		/// <param name="cosArray">The cos function array.</param>
		internal PdfFunctionCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			// List positions can drift from array indices when an element is skipped, since items
			// are appended in order.
			for (int i = 0; i < cosArray.Length; ++i)
			{
				PdfCosDictionaryContainer element = cosArray[i] as PdfCosDictionaryContainer;

				// Element can be CosReference since function is only object may not have indirect object number.
				if (element == null)
				{
					// Entries that are not direct dictionaries are resolved as indirect references
					// and copied into a container.
					PdfCosDictionary dictionary = cosArray.GetElement(i) as PdfCosDictionary;
					if (dictionary != null)
					{
						element = dictionary.ToContainer();
					}
				}

				if (element != null)
				{
					PdfFunction function = PdfFunction.CreateFromCosFunction(element);
					// base.InsertItem is called directly so that loading does not write back into
					// the array it is reading.
					base.InsertItem(this.Count, function);
				}
			}
		}

		/// <summary>
		/// Inserts an element into the functions at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The object to insert.</param>
		protected override void InsertItem(int index, PdfFunction newItem)
		{
			base.InsertItem(index, newItem);

			// Adding a function whose dictionary is already in the array does not insert it a
			// second time.
			if (this.cosArray.IndexOf(newItem.CosDictionary) == -1)
			{
				this.cosArray.Insert(index, newItem.CosDictionary);
			}
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="newItem">The object to insert.</param>
		protected override void SetItem(int index, PdfFunction newItem)
		{
			base.SetItem(index, newItem);
			this.cosArray[index] = newItem.CosDictionary;
		}

		/// <summary>
		/// Removes the element at the specified index of the function collection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			PdfFunction removedItem = this[index];
			base.RemoveItem(index);
			// Remove matches by the dictionary rather than by index, so the first matching entry
			// in the array is the one taken out.
			this.cosArray.Remove(removedItem.CosDictionary);
		}

		/// <summary>
		/// Removes all elements from the function collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			this.cosArray.Clear();
		}
	}
}
