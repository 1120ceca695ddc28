/*
 * Shows a PdfImage inside a table cell, sized from the requested ImageWidth and ImageHeight, the
 * image's aspect ratio and the width the cell receives. GetCellHeight collects the border
 * half-widths, lets RefreshSizes fit the image to the width left inside the margins and borders,
 * and caches the height for each canvas width. SplitCell keeps the image whole, placing it in one
 * of two pieces and leaving the other as an empty, merged continuation. RenderCell draws the
 * background and borders, then draws the image at the size last computed, placed by the cell's
 * horizontal and vertical alignment.
 */
namespace Mivoza.Pdf.FlowDocument
{
	using System;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents image table cell.
	/// </summary>
	public class PdfFlowTableImageCell : PdfFlowTableCell
	{
		#region private

		/// <summary>
		/// Size at which the image is drawn, produced by RefreshSizes and left unchanged when no
		/// branch there applies.
		/// </summary>
		PdfSize m_contentSize;

		/// <summary>
		/// Requested height and width in points; 0 means the dimension is derived from the image's
		/// aspect ratio.
		/// </summary>
		double m_contentSizeHeight;

		double m_contentSizeWidth;

		PdfImage m_content;

		/// <summary>
		/// Canvas width behind the current m_contentSize. RefreshSizes returns immediately when it
		/// is called again with this same width.
		/// </summary>
		double lastAvailableWidth;

		#endregion

		/// <summary>
		/// Creates a new instance of the PdfFlowTableImageCell class.
		/// </summary>
		public PdfFlowTableImageCell()
			: this((PdfImage)null)
		{
		}

		/// <summary>
		/// Creates a new instance of the PdfFlowTableImageCell class.
		/// </summary>
		/// <param name="content">PdfImage to display.</param>
		public PdfFlowTableImageCell(PdfImage content)
		{
			m_content = content;
			m_contentSize = new PdfSize();
		}

		/// <summary>
		/// Creates a new instance of the PdfFlowTableImageCell class.
		/// </summary>
		/// <param name="source">PdfFlowTableCell object to copy.</param>
		public PdfFlowTableImageCell(PdfFlowTableImageCell source)
		{
			// ImageWidth returns m_contentSizeWidth, so this copies the same field as the height
			// line below. The image instance itself is shared, not duplicated.
			m_content = source.m_content;
			m_contentSizeWidth = source.ImageWidth;
			m_contentSizeHeight = source.m_contentSizeHeight;

			Background = source.Background;

			// A separate margins object lets SplitCell zero one margin on a piece while leaving
			// the source cell untouched.
			InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			// Borders are replaced only when the source has some; otherwise the base class's own
			// value stays.
			if (source.Borders != null)
			{
				Borders = new PdfFlowContentBorders(source.Borders);
				CheckHasBorders = source.CheckHasBorders;
			}

			HorizontalAlign = source.HorizontalAlign;
			CheckHasHAlign = false;
			VerticalAlign = source.VerticalAlign;
			CheckHasVAlign = false;

			// The computed size is carried over, but lastAvailableWidth is not, so the copy's next
			// RefreshSizes with a non-zero width recomputes the size anyway.
			m_contentSize = new PdfSize(source.m_contentSize.Width, source.m_contentSize.Height);

			ColSpan = source.ColSpan;
			RowSpan = source.RowSpan;
		}

		#region internal

		/// <summary>
		/// PdfFlowTableRow.IsRowFlexible ORs this over the row's cells, so an image cell never
		/// makes its row flexible.
		/// </summary>
		internal override bool IsFlexible
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Gets or sets the image to display in this table cell.
		/// </summary>
		public PdfImage Content
		{
			get { return m_content; }
			set { m_content = value; }
		}

		/// <summary>
		/// Gets or sets width in points (1/72 inch) to display image in this table cell.  
		/// If value is 0, the cell content width is filled automatically.
		/// </summary>
		public double ImageWidth
		{
			get { return m_contentSizeWidth; }
			set
			{
				// A negative value throws; 0 selects automatic width.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("ImageWidth");
				}

				m_contentSizeWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets height in points (1/72 inch) to display image in this table cell.  
		/// If value is 0, the cell content height is calculated automatically depending on the content aspect ratio.
		/// </summary>
		public double ImageHeight
		{
			get { return m_contentSizeHeight; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("ImageHeight");
				}

				m_contentSizeHeight = value;
			}
		}

		/// <summary>
		/// The limit is canvasWidth minus both inner margins and the two border half-widths passed
		/// in. Example: canvasWidth 150, margins 4 and 4 and half-widths 1 and 1 give a limit of
		/// 140. A 200 by 100 image (ratio 2) with nothing requested becomes 140 by 70. With
		/// ImageWidth 60 it becomes 60 by 30. With ImageHeight 90 it would be 180 by 90, so it is
		/// clamped to 140 by 70.
		/// </summary>
		void RefreshSizes(double canvasWidth, double horizontalSpace, double verticalSpace)
		{
			if (canvasWidth != lastAvailableWidth)
			{
				lastAvailableWidth = canvasWidth;

				double limit = canvasWidth - InnerMargins.Left - InnerMargins.Right - horizontalSpace - verticalSpace;

				// When both sizes are given, only the width is clamped to the limit; the height is
				// not rescaled to keep the ratio.
				if (m_contentSizeWidth > 0 && m_contentSizeHeight > 0)
				{
					m_contentSize = new PdfSize(m_contentSizeWidth > limit ? limit : m_contentSizeWidth, m_contentSizeHeight);
				}
				else if (m_content != null)
				{
					// The ratio is the image's width divided by its height. Without an image, and
					// without both sizes requested, nothing is recomputed.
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
						// With no size requested, the image takes the full limit as its width.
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
			return new PdfFlowTableImageCell(this);
		}

		/// <summary>
		/// Yields a copy with the same style and sizes but without the image.
		/// </summary>
		internal override PdfFlowTableCell CloneCellStyle()
		{
			PdfFlowTableImageCell cell = this.CloneCell() as PdfFlowTableImageCell;

			cell.m_content = null;

			return cell;
		}

		/// <summary>
		/// The height is cached against widthForCellHeight and is recomputed only for a new canvas
		/// width. It equals the image height plus the top and bottom margins plus the top and
		/// bottom border half-widths. For example, 70 + 4 + 4 + 1 + 1 gives 80.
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

				// The left and right half-widths reduce the width available to the image; the top
				// and bottom half-widths go into the height below.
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
			PdfFlowTableImageCell firstCell = null;
			PdfFlowTableImageCell secondCell = this;

			double height = GetCellHeight(canvasWidth);

			// A strictly smaller height keeps the image in the first piece and makes the second
			// piece an empty HadMerge continuation. An exact fit or a larger height leaves the
			// first piece empty and moves the whole image to the second piece.
			if (height < availableHeight)
			{
				firstCell = new PdfFlowTableImageCell(this);
				// The first piece drops its bottom margin and the second drops its top margin, so
				// the two pieces meet without extra space.
				firstCell.InnerMargins.Bottom = 0;
				firstCell.ColSpan = this.ColSpan;
				firstCell.RowSpan = this.RowSpan;

				secondCell = new PdfFlowTableImageCell(this);
				secondCell.m_content = null;
				secondCell.InnerMargins.Top = 0;
				secondCell.ColSpan = this.ColSpan;
				secondCell.RowSpan = this.RowSpan;
				secondCell.HadMerge = true;
			}
			else
			{ 
				firstCell = new PdfFlowTableImageCell(this);
				firstCell.m_content = null;
				firstCell.InnerMargins.Bottom = 0;
				firstCell.ColSpan = this.ColSpan;
				firstCell.RowSpan = this.RowSpan;
				firstCell.HadMerge = true;

				secondCell = new PdfFlowTableImageCell(this);
				secondCell.InnerMargins.Top = 0;
				secondCell.ColSpan = this.ColSpan;
				secondCell.RowSpan = this.RowSpan;
			}

			return new PdfFlowTableCell[2] { firstCell, secondCell };
		}
		
		internal override void RenderCell(PdfGraphics graphics, int visualRow, double x, double y, double canvasWidth, double canvasHeight)
		{
			// The frame is drawn before the null check, so an empty split piece still shows its
			// background and borders.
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

			// This is the Near position, offset by the left and top margins and border
			// half-widths.
			double cX = x + InnerMargins.Left + borderLeftHalfWidth;
			double cY = y + InnerMargins.Top + borderTopHalfWidth;

			PdfGraphicAlign alignH = GetCellHorizontalAlign(visualRow);

			switch (alignH)
			{
				case PdfGraphicAlign.Center:
					// Centering is measured over the whole canvas, without margins or borders. For
					// example, x 0, canvasWidth 150 and a width of 140 give a cX of 5.
					cX = x + canvasWidth / 2 - m_contentSize.Width / 2;
					break;
				case PdfGraphicAlign.Far:
					// Far places the image's right edge at the right margin and the right border's
					// half-width.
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

			// Uses m_contentSize as left by the last GetCellHeight call; this method does not
			// refresh it.
			graphics.DrawImage(m_content, cX, cY, m_contentSize.Width, m_contentSize.Height);
		}
	}
}
