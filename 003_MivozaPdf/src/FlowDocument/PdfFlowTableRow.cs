namespace Mivoza.Pdf.FlowDocument
{
	using System;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents row of cells in the table.
	/// </summary>
	public class PdfFlowTableRow
	{
		#region private members

		PdfFlowTableContent m_parent;

		PdfFlowTableCellCollection m_cells;

		PdfBrush m_background;

		double m_minHeight;

		bool m_canSplit;

		#endregion

		/// <summary>
		/// Creates a new instance of the PdfFlowTableRow class.
		/// </summary>
		public PdfFlowTableRow()
		{
			m_cells = new PdfFlowTableCellCollection(this);
			m_canSplit = true;
		}

		/// <summary>
		/// Creates a new instance of the PdfFlowTableRow class.
		/// </summary>
		/// <param name="cellContents">Values to fill this row with.</param>
		public PdfFlowTableRow(params object[] cellContents)
			: this()
		{
			// Null values are skipped, so later values shift left. Every other value becomes a
			// string cell through ToString.
			if (cellContents != null)
			{
				for (int i = 0; i < cellContents.Length; i++)
				{
					if (cellContents[i] != null)
					{
						m_cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
					}
				}
			}
		}

		#region internal

		/// <summary>
		/// True when any non-null cell is flexible. Null cells are ignored.
		/// </summary>
		internal bool IsRowFlexible
		{
			get
			{
				bool isRowFlexible = false;

				for (int i = 0; i < m_cells.Count; i++)
				{
					if (m_cells[i] != null)
					{
						isRowFlexible = isRowFlexible || m_cells[i].IsFlexible;
					}
				}

				return isRowFlexible;
			}
		}

		#endregion

		/// <summary>
		/// Gets the PdfFlowTableContent object that this row belongs to.
		/// </summary>
		public PdfFlowTableContent Table
		{
			get { return m_parent; }
			internal set { m_parent = value; }
		}

		/// <summary>
		/// Gets cells of this row.
		/// </summary>
		public PdfFlowTableCellCollection Cells
		{
			get { return m_cells; }
		}

		/// <summary>
		/// Gets or sets background of this row.
		/// </summary>
		public PdfBrush Background
		{
			get { return m_background; }
			set { m_background = value; }
		}

		/// <summary>
		/// Gets or sets minimum height in points (1/72 inch) of this row.
		/// </summary>
		public double MinHeight
		{
			// Returns the row's own value when it is above 0, otherwise the table's MinRowHeight,
			// otherwise 0.
			get
			{
				if (m_minHeight > 0)
				{
					return m_minHeight;
				}
				else if (m_parent != null)
				{
					return m_parent.MinRowHeight;
				}

				return m_minHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MinHeight");
				}

				m_minHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets if this row should be split if it can't fit on one page in its entirety.
		/// </summary>
		public bool EnableRowSplit
		{
			get { return m_canSplit; }
			set { m_canSplit = value; }
		}

		/// <summary>
		/// The clone is not attached to any table. Null cells are kept so column positions stay the
		/// same.
		/// </summary>
		internal virtual PdfFlowTableRow CloneRow()
		{
			PdfFlowTableRow row = new PdfFlowTableRow();
			row.EnableRowSplit = m_canSplit;
			// Copies the stored field rather than the inherited value, so the clone still falls
			// back to its table's default.
			row.MinHeight = m_minHeight;
			row.Background = m_background;

			for (int i = 0; i < m_cells.Count; i++)
			{
				if (m_cells[i] != null)
				{
					row.Cells.Add(m_cells[i].CloneCell());
				}
				else
				{
					row.Cells.Add(null);
				}
			}

			return row;
		}
	}
}
