/*
 * Keeps a list of portfolio items in step with a flat array of alternating name and
 * file-specification entries, built from the catalog's embedded-files name tree. The constructor
 * flattens that tree by walking Names arrays and recursing into Kids, then turns each pair into an
 * item. The overridden insert, set, remove and clear methods copy each list change into the array,
 * so the item at index n owns array slots 2n and 2n+1. CosArray exposes that array, and SortByName
 * reorders items through the indexer so the array follows the same order.
 */
namespace Mivoza.Pdf.Portfolios
{
	using System;
	using System.Collections.ObjectModel;
	using Mivoza.Pdf;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Represents a collection of PdfPortfolioItem instances.
	/// </summary>
	public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
	{
		#region Private and Internal Fields

		/// <summary>
		/// Alternating entries: item n's name sits at slot 2n and its dictionary at slot 2n+1.
		/// </summary>
		private PdfCosArray namesArray;

		#endregion

		#region Constructors and Destructor

		internal PdfPortfolioItemCollection(PdfCosDictionary catalog)
		{
			PdfCosDictionary nameTreeRoot = catalog[PdfNames.Names] as PdfCosDictionary;
			if (nameTreeRoot != null)
			{
				PdfCosDictionary embeddedFilesTreeRoot = nameTreeRoot[PdfNames.EmbeddedFiles] as PdfCosDictionary;
				if (embeddedFilesTreeRoot != null)
				{
					this.namesArray = FlattenNameTree(embeddedFilesTreeRoot);
				}
			}
			// Reached when the catalog has no Names dictionary or no EmbeddedFiles entry, so the
			// collection starts empty with an empty array.
			if (this.namesArray == null)
			{
				this.namesArray = new PdfCosArray();
			}
			for (int i = 0; i < this.namesArray.Length; i+=2)
			{
				PdfCosDictionary fileSpecDict = this.namesArray[i + 1] as PdfCosDictionary;
				PdfPortfolioItem item = new PdfPortfolioItem(fileSpecDict);
				item.ReplaceEditor = this.namesArray[i] as PdfCosString;
				// Calls the base insert directly so the array built from the tree is not written a
				// second time; for example, array slots 4 and 5 become item 2.
				base.InsertItem(i / 2, item);
			}
		}

		#endregion

		#region Internal Properties

		internal PdfCosArray CosArray
		{
			get
			{
				return namesArray;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gathers the name tree's pairs depth first into one new array, leaving the tree itself
		/// unchanged.
		/// </summary>
		private PdfCosArray FlattenNameTree(PdfCosDictionary treeRoot)
		{
			PdfCosArray list = new PdfCosArray();
			CollectNameTreeEntries(list, treeRoot);
			return list;
		}

		private void CollectNameTreeEntries(PdfCosArray entries, PdfCosDictionary node)
		{
			// Pairs whose value is not a dictionary are skipped whole, so name and value are
			// dropped together and the output keeps an even length.
			PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
			if (names != null)
			{
				for (int i = 0; i < names.Length; i+=2)
				{
					PdfCosString name = names[i] as PdfCosString;
					PdfCosDictionary spec = names[i + 1] as PdfCosDictionary;
					if (spec != null)
					{
						entries.Add(name);
						entries.Add(spec);
					}
				}
			}
			// Kids are visited after this node's own names, in array order.
			PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
			if (kids != null)
			{
				for (int i = 0; i < kids.Length; i++)
				{
					PdfCosDictionary kid = kids[i] as PdfCosDictionary;
					CollectNameTreeEntries(entries, kid);
				}
			}
		}

		#endregion

		#region Protected Methods

		protected override void InsertItem(int index, PdfPortfolioItem newItem)
		{
			// An item already in the list is ignored without an error.
			if(IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);

				// An empty name is built from the current tick count plus the count after
				// insertion, e.g. ticks 638000000000000000 with three items gives
				// 6380000000000000003.
				if (string.IsNullOrEmpty(newItem.ReplaceEditor.Value))
				{
					newItem.ReplaceEditor.Value = DateTime.Now.Ticks.ToString() + Count.ToString();
				}

				// Inserting at 2n and then 2n+1 shifts later pairs by two, keeping the pair
				// layout.
				namesArray.Insert(index * 2, newItem.ReplaceEditor);
				namesArray.Insert(index * 2 + 1, newItem.OrderActivity.ToggleControl);
			}
		}

		protected override void SetItem(int index, PdfPortfolioItem newItem)
		{
			base.SetItem(index, newItem);
			namesArray[index * 2] = newItem.ReplaceEditor;
			namesArray[index * 2 + 1] = newItem.OrderActivity.ToggleControl;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			// The value slot is removed first, because removing slot 2n first would move the value
			// into 2n and the second removal would take the next item's name.
			namesArray.RemoveAt(index * 2 + 1);
			namesArray.RemoveAt(index * 2);
		}

		protected override void ClearItems()
		{
			namesArray.Clear();
			base.ClearItems();
		}

		#endregion

		#region Internal Methods

		internal void SortByName()
		{
			// Each name is round-tripped through WinAnsiEncoding first, so the comparison runs on
			// the text as that encoding keeps it.
			Pcl.WinAnsiEncoding encoding = Pcl.WinAnsiEncoding.Instance;
			for (int i = 0; i < Count; i++)
			{
				this[i].ReplaceEditor.Value = encoding.Decode(encoding.Encode(this[i].ReplaceEditor.Value));
			}

			// sort items using bubble sort
			bool sortDone = false;
			while (!sortDone)
			{
				sortDone = true;
				for (int i = 0; i < Count - 1; i++)
				{
					// Ordinal comparison orders by UTF-16 code units, so "B" sorts before "a".
					if (string.CompareOrdinal(this[i].ReplaceEditor.Value, this[i + 1].ReplaceEditor.Value) > 0)
					{
						// swap values
						PdfPortfolioItem item = this[i];
						// Swaps go through the indexer and so through SetItem, which moves the
						// matching array pairs as well.
						this[i] = this[i + 1];
						this[i + 1] = item;
						sortDone = false;
					}
				}
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets PdfPortfolioItem with specified name.
		/// </summary>
		public PdfPortfolioItem this[string name]
		{
			get
			{
				PdfPortfolioItem item = null;
				for (int i = 0; i < Count; i++)
				{
					// Returns the first item whose name is exactly equal, or null when none
					// matches.
					if (this[i].ReplaceEditor.Value == name)
					{
						item = this[i];
						break;
					}
				}
				return item;
			}
		} 

		#endregion
	}
}
