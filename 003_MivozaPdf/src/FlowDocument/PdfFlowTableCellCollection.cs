using System;
using Mivoza.Pdf.Graphics;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Implements collection of PdfFlowTableCell items.
	/// </summary>
	public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
	{
		#region Private fields

		private PdfFlowTableRow row;

		#endregion Private fields
		#region Constructors and Destructors

		/// <summary>
		/// Construct new instance.
		/// </summary>
		/// <param name="row">Active PdfFlowTableRow instance.</param>
		internal PdfFlowTableCellCollection(PdfFlowTableRow row)
			: base()
		{
			this.row = row;
		}

		#endregion Constructors and Destructors
		#region Methods

		/// <summary>
		/// Inserts the item into a specific index.
		/// </summary>
		/// <param name="index">Index of new item.</param>
		/// <param name="newItem">Item to insert.</param>
		protected override void InsertItem(int index, PdfFlowTableCell newItem)
		{
			if (newItem != null)
			{
				// Each inserted cell is pointed back at the owning row, so the row link always
				// matches the collection that holds the cell. Null items are stored without a row
				// link.
				newItem.Row = row;
			}

			base.InsertItem(index, newItem);
		}

		/// <summary>
		/// Sets item at specific index.
		/// </summary>
		/// <param name="index">Index of new item.</param>
		/// <param name="newItem">Item to set.</param>
		protected override void SetItem(int index, PdfFlowTableCell newItem)
		{
			// Unlike insertion, a null item here is dereferenced before the base call, so setting
			// null throws before the slot changes.
			newItem.Row = row;
			base.SetItem(index, newItem);
		}

		/// <summary>
		/// Removes items at specific index.
		/// </summary>
		/// <param name="index">Index for item to remove.</param>
		protected override void RemoveItem(int index)
		{
			// The row link is cleared before removal while the item can still be reached by index.
			// The replaced item in SetItem keeps its old link.
			base[index].Row = null;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Clears collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Clearing does not reset the Row of the removed cells, so they keep pointing at this
			// row.
			base.ClearItems();
		}

		#endregion Methods
	}
}
