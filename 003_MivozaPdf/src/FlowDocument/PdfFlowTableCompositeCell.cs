/*
 * Holds a table cell made of an ordered list of flow content items, which it measures, splits
 * across a page break and draws. GetCellHeight stacks the item heights inside the cell's margins
 * and caches the total per width. SplitCell adds up item heights until one overflows, asks that
 * item to split, and builds two cells from style clones. RenderCell draws the background and
 * border, then lays out and draws each item in turn. In all three, every border that is present
 * takes half its pen width from the content area.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represent cell in table, which can contains multiple inner elements of different PdfFlowElement type.
	/// </summary>
	public class PdfFlowTableCompositeCell : PdfFlowTableCell
	{
		#region private fields

		/// <summary>
		/// Item order is the vertical stacking order used by measuring, splitting and rendering.
		/// </summary>
		private PdfFlowContentCollection contentCollection;

		#endregion
		#region ctor

		/// <summary>
		/// Construct new instance.
		/// </summary>
		public PdfFlowTableCompositeCell()
		{
			this.contentCollection = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Construct new instance from source.
		/// </summary>
		/// <param name="source">Source cell.</param>
		public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source) : this()
		{
			this.Background = source.Background;
			// A new margins object is built from the source so that SplitCell can zero one side of
			// a part.
			this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			// Borders and their flag are copied only when the source has borders; otherwise the
			// clone keeps what the base constructor set.
			if (source.Borders != null)
			{
				this.Borders = new PdfFlowContentBorders(source.Borders);
				this.CheckHasBorders = source.CheckHasBorders;
			}

			this.HorizontalAlign = source.HorizontalAlign;
			this.CheckHasHAlign = false;
			this.VerticalAlign = source.VerticalAlign;
			this.CheckHasVAlign = false;
			this.ColSpan = source.ColSpan;
			this.RowSpan = source.RowSpan;

			// Items are added by index, so the clone keeps the source's order.
			for (int i = 0; i < source.contentCollection.Count; i++)
			{
				this.contentCollection.Add(source.contentCollection[i]);
			}
		}

		#endregion
		#region properties

		/// <summary>
		/// Get collection of flow content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get { return contentCollection; }
		}

		#endregion
		#region methods

		internal override PdfFlowTableCell CloneCell()
		{
			return new PdfFlowTableCompositeCell(this);
		}

		internal override PdfFlowTableCell CloneCellStyle()
		{
            // A full clone with its content cleared keeps margins, borders, alignment and spans
            // but holds no items.
            var result = CloneCell() as PdfFlowTableCompositeCell;
			result.contentCollection.Clear();

			return result;
		}

		internal override double GetCellHeight(double width)
		{
			// The height is recomputed only when the width differs from the last one measured;
			// calling twice with 100 returns the cached value the second time without laying
			// anything out again.
			if (widthForCellHeight != width)
			{
				widthForCellHeight = width;
				cellHeight = 0.0;

				PdfPen borderTop = this.GetBorderTop();
				double borderTopCorrection = borderTop != null ? borderTop.Width / 2.0 : 0.0;

				PdfPen borderLeft = this.GetBorderRight();
				double borderLeftCorrection = borderLeft != null ? borderLeft.Width / 2.0 : 0.0;

				PdfPen borderBottom = this.GetBorderBottom();
				double borderBottomCorrection = borderBottom != null ? borderBottom.Width / 2.0 : 0.0;

				PdfPen borderRight = this.GetBorderLeft();
				double borderRightCorrection = borderRight != null ? borderRight.Width / 2.0 : 0.0;

				// With margins 4 top and 4 bottom and 1pt top and bottom borders, this starts at
				// 9. Each item is then measured at the inner width: a width of 100 with side
				// margins 5 and 5 and 1pt side borders gives 89.
				cellHeight = this.InnerMargins.Top + this.InnerMargins.Bottom + borderTopCorrection + borderBottomCorrection;
				double offsetX = width - this.InnerMargins.Left - this.InnerMargins.Right - borderRightCorrection - borderLeftCorrection;

				for (int i = 0; i < this.contentCollection.Count; i++)
				{
					this.contentCollection[i].ResetLayout();
					cellHeight += this.contentCollection[i].GetContentHeight(offsetX);
				}
			}

			return cellHeight;
		}

		internal override PdfFlowTableCell[] SplitCell(double width, double availableHeight)
		{
			PdfFlowTableCompositeCell part1 = null;
			PdfFlowTableCompositeCell part2 = this;

			PdfPen borderTop = this.GetBorderTop();
			double borderTopCorrection = borderTop != null ? borderTop.Width / 2.0 : 0.0;

			PdfPen borderBottom = this.GetBorderBottom();
			double borderBottomCorrection = borderBottom != null ? borderBottom.Width / 2.0 : 0.0;

			PdfPen borderRight = this.GetBorderLeft();
			double borderRightCorrection = borderRight != null ? borderRight.Width / 2.0 : 0.0;

			PdfPen borderLeft = this.GetBorderRight();
			double borderLeftCorrection = borderLeft != null ? borderLeft.Width / 2.0 : 0.0;

			double offsetX = width - this.InnerMargins.Left - this.InnerMargins.Right - borderRightCorrection - borderLeftCorrection;
			// The bottom margin is not subtracted here; the first part of a split gets its bottom
			// margin set to zero instead.
			double offsetY = availableHeight - this.InnerMargins.Top - borderTopCorrection - borderBottomCorrection;

			double pageOffset = 0.0;
			double height = 0;

			int fitContentIndex = 0;

			// After the loop, fitContentIndex is the first item that overflows, or Count if every
			// item fits, and pageOffset is the height of the items that fit. With offsetY 50 and
			// items of height 20, 20 and 20, it stops at index 2 with pageOffset 40.
			for (fitContentIndex = 0; fitContentIndex < this.contentCollection.Count; fitContentIndex++)
			{
				height = this.contentCollection[fitContentIndex].GetContentHeight(offsetX);

				if (pageOffset + height > offsetY)
				{
					break;
				}

				pageOffset += height;
			}

			// With no room at all, the first part is an empty style clone marked HadMerge, and the
			// whole cell carries over as the remainder.
			if (offsetY < 0.0)
			{
				part1 = (PdfFlowTableCompositeCell)CloneCellStyle();
				part1.HadMerge = true; //empty
				part2 = this; //return same cell as it remainder
			}
			else if (fitContentIndex < this.contentCollection.Count)
			{
				// The overflowing item is split into the height left (10 in the example above);
				// either returned piece can be null.
				PdfFlowContent[] splittedCell = this.contentCollection[fitContentIndex].Split(offsetX, offsetY - pageOffset);

				// If no part of the first item fits, the result is the same as having no room.
				if (splittedCell[0] == null && fitContentIndex == 0)
				{
					part1 = (PdfFlowTableCompositeCell)CloneCellStyle();
					part1.HadMerge = true; //empty
					part2 = this;
				}
				else
				{
					// The joined edges lose their margins: part1 has no bottom margin and part2
					// has no top margin.
					part1 = (PdfFlowTableCompositeCell)CloneCellStyle();
					part1.InnerMargins.Bottom = 0.0;

					part2 = (PdfFlowTableCompositeCell)CloneCellStyle();
					part2.InnerMargins.Top = 0.0;

					for (int i = 0; i < fitContentIndex; i++)
					{
						part1.Content.Add(this.contentCollection[i]);
					}

					if (splittedCell[0] != null)
					{
						part1.Content.Add(splittedCell[0]);
					}

					if (splittedCell[1] != null)
					{
						part2.Content.Add(splittedCell[1]);
					}

					for (int i = fitContentIndex + 1; i < this.contentCollection.Count; i++)
					{
						part2.Content.Add(this.contentCollection[i]);
					}
				}
			}
			else
			{
				// When every item fits, part1 is a full copy and part2 is an empty style clone.
				part1 = (PdfFlowTableCompositeCell)CloneCell();
				part1.InnerMargins.Bottom = 0.0;

				part2 = (PdfFlowTableCompositeCell)CloneCellStyle();
			}

			// The array always has two entries: the part for the current space, then the
			// remainder.
			return new PdfFlowTableCell[]{ part1, part2 };
		}

		internal override void RenderCell(PdfGraphics graphics, int colId, double x, double y, double width, double height)
		{
			this.DrawBackground(graphics, colId, x, y, width, height);


			PdfPen borderTop = this.GetBorderTop();
			double borderTopCorrection = borderTop != null ? borderTop.Width / 2.0 : 0.0;

			PdfPen borderLeft = this.GetBorderRight();
			double borderLeftCorrection = borderLeft != null ? borderLeft.Width / 2.0 : 0.0;

			PdfPen borderBottom = this.GetBorderBottom();
			double bottomVorrection = borderBottom != null ? borderBottom.Width / 2.0 : 0.0;

			PdfPen borderRight = this.GetBorderLeft();
			double borderRightCorrection = borderRight != null ? borderRight.Width / 2.0 : 0.0;

			double offsetX = width - this.InnerMargins.Left - this.InnerMargins.Right - borderRightCorrection - borderLeftCorrection;
			// Unlike SplitCell, both the top and bottom margins are subtracted here.
			double offsetY = height - this.InnerMargins.Top - this.InnerMargins.Bottom - borderTopCorrection - bottomVorrection;

			this.DrawBorder(graphics, borderTop, borderLeft, borderBottom, borderRight, x, y, width, height);

			double cellX = x + this.InnerMargins.Left + borderRightCorrection;
			double cellY = y + this.InnerMargins.Top + borderTopCorrection;

			// Near keeps the top position. With height 100 and a measured height of 40, Center
			// gives y + 30 + top margin + top border half, and Far gives y + 60 plus the same
			// terms.
			switch (this.VerticalAlign)
			{
				case PdfGraphicAlign.Center:

					cellY = y + (height - this.GetCellHeight(width)) / 2.0 + this.InnerMargins.Top + borderTopCorrection;

					break;

				case PdfGraphicAlign.Far:

					cellY = y + height - this.GetCellHeight(width) + this.InnerMargins.Top + borderTopCorrection;

					break;
			}

			double pageOffset = 0.0;

			// The same three rectangles are passed to Layout and Draw for every item; Layout fills
			// them in, and rectangles[2].Width is read as the width of the item.
			var rectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(x, y, 0.0, 0.0), new PdfVisualRectangle(), new PdfVisualRectangle() };

			for (int i = 0; i < this.contentCollection.Count; i++)
			{
				// X is reset for each item because the alignment step below may have moved it for
				// the previous item.
				cellX = x + this.InnerMargins.Left + borderRightCorrection;

				this.contentCollection[i].ResetLayout();
				this.contentCollection[i].Layout(cellX, cellY, offsetX, offsetY, rectangles, ref pageOffset);

				// Only items whose own alignment is Far are moved by the cell's HorizontalAlign.
				// With a width of 100 and rectangles[2].Width of 60, Center gives x + 20 and Far
				// gives x + 40.
				if (this.contentCollection[i].GetHorizontalAlign() == PdfGraphicAlign.Far)
				{
					switch (this.HorizontalAlign)
					{
						case PdfGraphicAlign.Center:
							cellX = x + (width - rectangles[2].Width) / 2.0;
							break;

						case PdfGraphicAlign.Far:
							cellX = x + width - rectangles[2].Width;
							break;
					}
					rectangles[0].Left = cellX + this.contentCollection[i].OuterMargins.Left;
					rectangles[1].Left = cellX + this.contentCollection[i].OuterMargins.Left + this.contentCollection[i].InnerMargins.Left;
					rectangles[2].Left = cellX;
				}
				
				this.contentCollection[i].Draw(graphics, cellX, cellY, offsetX, offsetY, rectangles);

				// pageOffset is set by Layout through ref and moves the next item down by
				// the height just laid out.
				cellY += pageOffset;
			}
		}

		#endregion

	}
}
