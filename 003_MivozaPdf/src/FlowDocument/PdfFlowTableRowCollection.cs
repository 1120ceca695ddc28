/*
 * Holds a table's rows and keeps each row's Table back-reference in step with membership: rows
 * placed by insert or replace get the owning table, and removed rows get null. Add creates an
 * empty row. AddRowWithCells builds a row whose cells are chosen by the runtime type of each
 * supplied value, routing matching types through the table's DefaultCell and CreateCell.
 */
namespace Mivoza.Pdf.FlowDocument
{
	using System.Collections.ObjectModel;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents collection of table rows in the PdfFlowTableContent.
	/// </summary>
	public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
	{
		#region private members

		PdfFlowTableContent m_parent;

		#endregion

		internal PdfFlowTableRowCollection(PdfFlowTableContent parent)
		{
			m_parent = parent;
		}

		protected override void InsertItem(int index, PdfFlowTableRow newItem)
		{
			newItem.Table = m_parent;

			base.InsertItem(index, newItem);
		}

		protected override void SetItem(int index, PdfFlowTableRow newItem)
		{
			newItem.Table = m_parent;

			base.SetItem(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			// Table is cleared while the row can still be reached at index, before the base class
			// removes it.
			this[index].Table = null;
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
		}

		/// <summary>
		/// Adds new row in the table.
		/// </summary>
		/// <returns>New row in the table.</returns>
		public PdfFlowTableRow Add()
		{
			PdfFlowTableRow row = new PdfFlowTableRow();
			row.Table = m_parent;
			// base.Add goes through InsertItem, which assigns Table again.
			base.Add(row);

			return row;
		}

		/// <summary>
		/// Adds new row in the table with specified cells contents.
		/// </summary>
		/// <param name="cellContents">Objects to fill row cells with.</param>
		/// <returns>New row in the table.</returns>
		public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
		{
			// Example: with a string default cell, the values "a", null and an image give
			// CreateCell("a"), an empty string cell and a new PdfFlowTableImageCell.
			PdfFlowTableRow row = this.Add();

			if (cellContents != null)
			{
				bool isStringDefStyle = m_parent.DefaultCell is PdfFlowTableStringCell;
				bool isImageDefStyle = m_parent.DefaultCell is PdfFlowTableImageCell;
				bool isFormDefStyle = m_parent.DefaultCell is PdfFlowTableFormXObjectCell;

				for (int i = 0; i < cellContents.Length; i++)
				{
					if (cellContents[i] == null)
					{
						// Unlike the PdfFlowTableRow constructor, which skips nulls, this keeps a
						// null as an empty string cell so that later values keep their column
						// positions.
						row.Cells.Add(new PdfFlowTableStringCell());
					}
					else if (cellContents[i] is PdfImage)
					{
						if (isImageDefStyle)
						{
							row.Cells.Add(m_parent.CreateCell(cellContents[i]));
						}
						else
						{
							row.Cells.Add(new PdfFlowTableImageCell(cellContents[i] as PdfImage));
						}
					}
					else if (cellContents[i] is PdfFormXObject)
					{
						if (isFormDefStyle)
						{
							row.Cells.Add(m_parent.CreateCell(cellContents[i]));
						}
						else
						{
							row.Cells.Add(new PdfFlowTableFormXObjectCell(cellContents[i] as PdfFormXObject));
						}
					}
					else if (cellContents[i] is PdfFlowTableCell)
					{
						// A ready-made cell is added as it is, because it is matched before the
						// general PdfFlowContent case that would wrap it in a composite cell.
						row.Cells.Add(cellContents[i] as PdfFlowTableCell);
					}
					else if (cellContents[i] is PdfFlowContent)
					{
						PdfFlowTableCompositeCell compositeCell = new PdfFlowTableCompositeCell();
						compositeCell.Content.Add(cellContents[i] as PdfFlowContent);

						row.Cells.Add(compositeCell);
					}
					else if (isStringDefStyle)
					{
						row.Cells.Add(m_parent.CreateCell(cellContents[i]));
					}
					else
					{
						// Any other value with a non-string default cell becomes a plain string
						// cell built from its ToString text.
						row.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
					}
				}
			}

			return row;
		}
	}
}
