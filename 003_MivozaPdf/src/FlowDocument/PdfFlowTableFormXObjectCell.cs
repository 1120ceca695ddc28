/*
 * Places a PdfFormXObject inside a table cell at a size worked out from the requested width and
 * height, the form's own aspect ratio and the width the cell is given. GetCellHeight works out the
 * border half-widths, calls RefreshSizes to fit the content size into the available width, and
 * caches the resulting height for each canvas width. RenderCell then draws the background, the
 * borders and the form at the cached content size. SplitCell never divides the form: it moves the
 * whole form into either the first or the second piece and leaves the other piece empty.
 */
namespace Mivoza.Pdf.FlowDocument
{
	using System;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents PdfFormXObject flow table cell.
	/// </summary>
	public class PdfFlowTableFormXObjectCell : PdfFlowTableCell
	{
		#region private

		/// <summary>
		/// Drawn size of the form, computed by RefreshSizes from the requested dimensions. It
		/// starts as an empty PdfSize and keeps its last value whenever nothing can be computed.
		/// </summary>
		PdfSize m_contentSize;

		/// <summary>
		/// Requested height and width in points, set through FormXObjectHeight and
		/// FormXObjectWidth. A value of 0 means RefreshSizes derives that dimension.
		/// </summary>
		double m_contentSizeHeight;

		double m_contentSizeWidth;

		PdfFormXObject m_content;

		/// <summary>
		/// Canvas width for which m_contentSize was last computed, so a repeated call with the same
		/// width does no work. It starts at 0, so a first call with width 0 computes nothing.
		/// </summary>
		double lastAvailableWidth;

		#endregion

		/// <summary>
		/// Creates a new instance of the PdfFlowTableFormXObjectCell class.
		/// </summary>
		public PdfFlowTableFormXObjectCell()
			: this((PdfFormXObject)null)
		{
		}

		/// <summary>
		/// Creates a new instance of the PdfFlowTableFormXObjectCell class.
		/// </summary>
		/// <param name="content">PdfFormXObject to display.</param>
		public PdfFlowTableFormXObjectCell(PdfFormXObject content)
		{
			m_content = content;
			m_contentSize = new PdfSize();
		}

		/// <summary>
		/// Creates a new instance of the PdfFlowTableFormXObjectCell class.
		/// </summary>
		/// <param name="source">PdfFlowTableCell object to copy.</param>
		public PdfFlowTableFormXObjectCell(PdfFlowTableFormXObjectCell source)
		{
			// The copy shares the same form instance and the requested sizes. The computed
			// m_contentSize is reset below and lastAvailableWidth is not copied, so the copy
			// recomputes its size during its own layout.
			m_content = source.m_content;
			m_contentSizeHeight = source.m_contentSizeHeight;
			m_contentSizeWidth = source.m_contentSizeWidth;

			Background = source.Background;

			// Margins are copied into a new object, so SplitCell can zero a piece's top or bottom
			// margin without changing the source cell.
			InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			// When the source has no borders, the copy keeps whatever Borders the base class
			// starts with.
			if (source.Borders != null)
			{
				Borders = new PdfFlowContentBorders(source.Borders);
				CheckHasBorders = source.CheckHasBorders;
			}

			HorizontalAlign = source.HorizontalAlign;
			CheckHasHAlign = false;
			VerticalAlign = source.VerticalAlign;
			CheckHasVAlign = false;

			m_contentSize = new PdfSize();

			ColSpan = source.ColSpan;
			RowSpan = source.RowSpan;
		}

		#region internal

		/// <summary>
		/// PdfFlowTableRow.IsRowFlexible ORs this value over its cells, so this cell never makes
		/// its row flexible on its own.
		/// </summary>
		internal override bool IsFlexible
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Gets or sets PdfFormXObject to display in this table cell.
		/// </summary>
		public PdfFormXObject Content
		{
			get { return m_content; }
			set { m_content = value; }
		}

		/// <summary>
		/// Gets or sets width in points (1/72 inch) to display PdfFormXObject in this table cell.  
		/// If value is 0, the cell content width is filled automatically.
		/// </summary>
		public double FormXObjectWidth
		{
			get { return m_contentSizeWidth; }
			set
			{
				// Negative values throw; 0 is allowed and selects automatic width.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("FormXObjectWidth");
				}

				m_contentSizeWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets height in points (1/72 inch) to display PdfFormXObject in this table cell.  
		/// If value is 0, the cell content height is calculated automatically depending on the content aspect ratio.
		/// </summary>
		public double FormXObjectHeight
		{
			get { return m_contentSizeHeight; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("FormXObjectHeight");
				}

				m_contentSizeHeight = value;
			}
		}

		/// <summary>
		/// Fits the form into the width left after both inner margins and the two border
		/// half-widths, which arrive as horizontalSpace and verticalSpace. Example: canvasWidth
		/// 200, margins 5 and 5 and half-widths 0.5 and 0.5 give a limit of 189. A 400 by 200 form
		/// (ratio 2) with no requested size becomes 189 by 94.5. With a width of 100 it becomes 100
		/// by 50. With a height of 120 it first becomes 240 by 120 and is then clamped to 189 by
		/// 94.5.
		/// </summary>
		void RefreshSizes(double canvasWidth, double horizontalSpace, double verticalSpace)
		{
			if (canvasWidth != lastAvailableWidth)
			{
				lastAvailableWidth = canvasWidth;

				double limit = canvasWidth - InnerMargins.Left - InnerMargins.Right - horizontalSpace - verticalSpace;

				// When both dimensions are requested, the aspect ratio is not used: the width is
				// clamped to the limit and the height is kept as given.
				if (m_contentSizeWidth > 0 && m_contentSizeHeight > 0)
				{
					m_contentSize = new PdfSize(m_contentSizeWidth > limit ? limit : m_contentSizeWidth, m_contentSizeHeight);
				}
				else if (m_content != null)
				{
					// The ratio is the form's width over its height. If there is no form and not
					// both sizes were requested, no branch runs and m_contentSize keeps its
					// previous value.
					double aspectRatio = ((double)m_content.Width) / ((double)m_content.Height);

					if (m_contentSizeWidth > 0)
					{
						m_contentSize = new PdfSize(m_contentSizeWidth > limit ? limit : m_contentSizeWidth, 0);

						m_contentSize.Height = m_contentSize.Width / aspectRatio;
					}
					else if (m_contentSizeHeight > 0)
					{
						m_contentSize = new PdfSize(m_contentSizeHeight * aspectRatio, m_contentSizeHeight);

						if (m_contentSize.Width > limit)
						{
							m_contentSize.Width = limit;
							m_contentSize.Height = m_contentSize.Width / aspectRatio;
						}
					}
					else
					{
						// With neither dimension requested, the form fills the whole available
						// width and its height follows from the ratio.
						m_contentSize = new PdfSize(limit, limit / aspectRatio);
					}
				}
			}
		}

		/// <summary>
		/// Copies table cell.
		/// </summary>
		/// <returns>Copy of a table cell.</returns>
		internal override PdfFlowTableCell CloneCell()
		{
			return new PdfFlowTableFormXObjectCell(this);
		}

		/// <summary>
		/// Gives a cell with the same formatting and requested sizes but no form, built through the
		/// copy constructor.
		/// </summary>
		internal override PdfFlowTableCell CloneCellStyle()
		{
			PdfFlowTableFormXObjectCell cell = this.CloneCell() as PdfFlowTableFormXObjectCell;

			cell.m_content = null;

			return cell;
		}

		/// <summary>
		/// Recomputes only when canvasWidth differs from the cached widthForCellHeight; otherwise
		/// it returns cellHeight unchanged. The height is the content height plus the top and
		/// bottom inner margins plus half of the top and bottom border widths. For example, 94.5 +
		/// 5 + 5 + 0.5 + 0.5 gives 105.5.
		/// </summary>
		internal override double GetCellHeight(double canvasWidth)
		{
			if (widthForCellHeight != canvasWidth)
			{
				widthForCellHeight = canvasWidth;

				cellHeight = 0;

				PdfPen borderLeftPen = GetBorderLeft();
				double borderLeftHalfWidth = borderLeftPen != null ? borderLeftPen.Width / 2 : 0;

				PdfPen borderTopPen = GetBorderTop();
				double borderTopHalfWidth = borderTopPen != null ? borderTopPen.Width / 2 : 0;

				PdfPen borderRightPen = GetBorderRight();
				double borderRightHalfWidth = borderRightPen != null ? borderRightPen.Width / 2 : 0;

				PdfPen borderBottomPen = GetBorderBottom();
				double borderBottomHalfWidth = borderBottomPen != null ? borderBottomPen.Width / 2 : 0;

				// Only the left and right half-widths narrow the content; the top and bottom ones
				// are added to the height instead.
				RefreshSizes(canvasWidth, borderLeftHalfWidth, borderRightHalfWidth);

				cellHeight = m_contentSize.Height + InnerMargins.Top + InnerMargins.Bottom + borderTopHalfWidth + borderBottomHalfWidth;
			}

			return cellHeight;
		}

		/// <summary>
		/// Splits table cell.
		/// </summary>
		/// <param name="canvasWidth">Available width to post cell.</param>
		/// <param name="availableHeight">Available height to post cell.</param>
		/// <returns>Split table cell.</returns>
		internal override PdfFlowTableCell[] SplitCell(double canvasWidth, double availableHeight)
		{
			PdfFlowTableFormXObjectCell firstCell = null;
			PdfFlowTableFormXObjectCell secondCell = this;

			double height = GetCellHeight(canvasWidth);

			// If the cell is strictly shorter than availableHeight, the form stays in the first
			// piece and the second piece is an empty continuation marked HadMerge. Otherwise,
			// including an exact fit, the first piece is the empty continuation and the form moves
			// whole to the second piece.
			if (height < availableHeight)
			{
				firstCell = new PdfFlowTableFormXObjectCell(this);
				// The pieces join without a gap: the first piece loses its bottom margin and the
				// second loses its top margin.
				firstCell.InnerMargins.Bottom = 0;
				firstCell.ColSpan = this.ColSpan;
				firstCell.RowSpan = this.RowSpan;

				secondCell = new PdfFlowTableFormXObjectCell(this);
				secondCell.m_content = null;
				secondCell.InnerMargins.Top = 0;
				secondCell.ColSpan = this.ColSpan;
				secondCell.RowSpan = this.RowSpan;
				secondCell.HadMerge = true;
			}
			else
			{ 
				firstCell = new PdfFlowTableFormXObjectCell(this);
				firstCell.m_content = null;
				firstCell.InnerMargins.Bottom = 0;
				firstCell.ColSpan = this.ColSpan;
				firstCell.RowSpan = this.RowSpan;
				firstCell.HadMerge = true;

				secondCell = new PdfFlowTableFormXObjectCell(this);
				secondCell.InnerMargins.Top = 0;
				secondCell.ColSpan = this.ColSpan;
				secondCell.RowSpan = this.RowSpan;
			}

			return new PdfFlowTableCell[2] { firstCell, secondCell };
		}
		
		internal override void RenderCell(PdfGraphics graphics, int visualRow, double x, double y, double canvasWidth, double canvasHeight)
		{
			// Background and borders are drawn even without a form, so the empty pieces from
			// SplitCell still show the cell frame.
			DrawBackground(graphics, visualRow, x, y, canvasWidth, canvasHeight);

			PdfPen borderLeftPen = GetBorderLeft();
			double borderLeftHalfWidth = borderLeftPen != null ? borderLeftPen.Width / 2 : 0;

			PdfPen borderTopPen = GetBorderTop();
			double borderTopHalfWidth = borderTopPen != null ? borderTopPen.Width / 2 : 0;

			PdfPen borderRightPen = GetBorderRight();
			double borderRightHalfWidth = borderRightPen != null ? borderRightPen.Width / 2 : 0;

			PdfPen borderBottomPen = GetBorderBottom();
			double borderBottomHalfWidth = borderBottomPen != null ? borderBottomPen.Width / 2 : 0;

			DrawBorder(graphics, borderTopPen, borderRightPen, borderBottomPen, borderLeftPen, x, y, canvasWidth, canvasHeight);

			if (m_content == null)
			{
				return;
			}

			// Near alignment keeps this origin, which sits inside the left and top margins and
			// border half-widths.
			double cX = x + InnerMargins.Left + borderLeftHalfWidth;
			double cY = y + InnerMargins.Top + borderTopHalfWidth;

			PdfGraphicAlign alignH = GetCellHorizontalAlign(visualRow);

			switch (alignH)
			{
				case PdfGraphicAlign.Center:
					// Center uses the whole canvas and ignores margins and borders. For example, x
					// 10, canvasWidth 200 and a content width of 189 give a cX of 15.5.
					cX = x + canvasWidth / 2 - m_contentSize.Width / 2;
					break;
				case PdfGraphicAlign.Far:
					// Far lines up the form's right edge with the right margin and the right
					// border's half-width.
					cX = x + canvasWidth - InnerMargins.Right - borderRightHalfWidth - m_contentSize.Width;
					break;
				case PdfGraphicAlign.Near:
					break;
			}

			PdfGraphicAlign alignV = GetCellVerticalAlign(visualRow);

			switch (alignV)
			{
				case PdfGraphicAlign.Center:
					cY = y + canvasHeight / 2 - m_contentSize.Height / 2;
					break;
				case PdfGraphicAlign.Far:
					cY = y + canvasHeight - InnerMargins.Bottom - borderBottomHalfWidth - m_contentSize.Height;
					break;
				case PdfGraphicAlign.Near:
					break;
			}

			// Draws at m_contentSize as last computed through GetCellHeight; nothing in this
			// method recomputes it.
			graphics.DrawFormXObject(m_content, cX, cY, m_contentSize.Width, m_contentSize.Height);
		}
	}
}
