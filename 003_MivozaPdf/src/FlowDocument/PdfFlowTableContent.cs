/*
 * Lays out, splits and draws a grid of rows and columns of cells for flow content, with an
 * optional nested header table that shares the column array and is laid out again at the top of
 * every pass. ResetLayout copies the public rows into a working list, seeds row heights from each
 * row's MinHeight and builds a per-row byte grid of spanned slots. Layout then computes column
 * widths and row heights, fits rows from one past the last placed row, and may divide the row that
 * crosses the bottom edge. Split and GetContentHeight both call ResetLayout before Layout, and
 * Draw renders only the rows the latest Layout pass placed, so Layout must run before Draw.
 * Spanned cells are tracked in a map from cell to its anchor position and size, which GetCell,
 * ComputeRowHeights, Divide and CleanRowArrangement all read and rewrite.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Holds two row lists: m_rows as the caller builds it, and m_tableRows, a working list that
    /// Layout may grow by inserting the lower halves of divided rows.
    /// </summary>
    public class PdfFlowTableContent : PdfFlowContent
    {
        /// <summary>
        /// Shared by reference with the header table and with the tables Split creates, so changing
        /// a column here affects all of them.
        /// </summary>
        private PdfFlowTableColumn[] m_columns;
        /// <summary>
        /// Width in points per column, filled by ComputeColumnWidths on each Layout and read by
        /// ComputeRowHeights, Divide and Draw.
        /// </summary>
        private double[] m_actualColumnWidths;
        /// <summary>
        /// Height per working row, indexed like m_tableRows; InsertRowHeight keeps it aligned when
        /// a divided row adds an entry.
        /// </summary>
        private double[] m_rowNeededHeights;
        /// <summary>
        /// Rebuilt from m_rows on every ResetLayout, so rows divided in an earlier pass are dropped
        /// and laid out again whole.
        /// </summary>
        private PdfFlowTableRowCollection m_tableRows;
        /// <summary>
        /// Null in a table built as a header (includeHeader true) or by the protected constructor
        /// alone, which stops header tables from nesting without end.
        /// </summary>
        private PdfFlowTableContent m_headerTable;
        /// <summary>
        /// One byte per column for each working row: 0 is a slot with its own cell, 1 a slot
        /// covered by a span, 2 the anchor slot where a span starts.
        /// </summary>
        private List<byte[]> m_gridArrangement;
        /// <summary>
        /// Maps each spanning cell to its anchor row and column, its clipped extent and its
        /// laid-out size.
        /// </summary>
        private Dictionary<PdfFlowTableCell, CellSpan> m_cellSpanTree;
        /// <summary>
        /// Number of Layout passes that placed rows since the last reset; above zero, the pass is a
        /// continuation and top margins are left out.
        /// </summary>
        private int m_cachedDrawTime;
        /// <summary>
        /// Index of the first working row for the current pass, one past the last row placed by the
        /// previous pass.
        /// </summary>
        private int m_cachedColIndex;
        /// <summary>
        /// Counts consecutive Layout passes that placed no row; a successful pass sets it back to
        /// zero, ResetLayout does not touch it.
        /// </summary>
        private int m_cachedRowIndex;
        /// <summary>
        /// Index of the last working row placed by the latest pass, -1 after a reset; Split and
        /// Draw use it as the cut.
        /// </summary>
        private int m_cachedRowCount;
        private PdfFlowTableRowCollection m_rows;
        private PdfFlowTableCell m_defaultCell;
        /// <summary>
        /// Kept non-negative by the setter and copied to both tables Split returns.
        /// </summary>
        private double m_minRowHeight;
        private PdfPen m_border;



        protected PdfFlowTableContent()
        {
            m_rows = new PdfFlowTableRowCollection(this);
            m_cellSpanTree = new Dictionary<PdfFlowTableCell, CellSpan>();
            m_defaultCell = new PdfFlowTableStringCell();
            m_defaultCell.InnerMargins = new PdfFlowContentMargins(1);

            m_cachedDrawTime = 0;
            m_cachedRowIndex = 0;
        }



        /// <summary>
        /// Each column gets an equal relative share: with 4 columns every Width is 25, read as a
        /// percentage of the table width by ComputeColumnWidths.
        /// </summary>
        public PdfFlowTableContent(int columnCount)
            : this()
        {
            if (columnCount <= 0)
            {
                throw new ArgumentOutOfRangeException("columnCount");
            }


            m_columns = new PdfFlowTableColumn[columnCount];
            for(int i = 0; i < columnCount; i++)
            {
                m_columns[i] = new PdfFlowTableColumn();
                m_columns[i].Width = 100.0/columnCount;
                m_columns[i].WidthIsRelativeToTable = true;
            }

            m_actualColumnWidths = new double[columnCount];

            // The header table receives the same column array and, built with includeHeader true,
            // no header of its own.
            m_headerTable = new PdfFlowTableContent(m_columns, true);
        }



        public PdfFlowTableContent(PdfFlowTableColumn[] columns)
            : this(columns, false)
        {
        }



        /// <summary>
        /// The flag marks the instance as a header table; when it is false, a header table is
        /// created over the same columns.
        /// </summary>
        private PdfFlowTableContent(PdfFlowTableColumn[] columns, bool includeHeader)
            : this()
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (columns.Length <= 0)
            {
                throw new ArgumentOutOfRangeException("columns.Length");
            }

            // Every entry must be non-null; the first null one is reported in the exception by its
            // index.
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null)
                {
                    throw new ArgumentNullException("columns[" + i + "]");
                }
            }

            // The caller's array is stored, not copied, so later changes to it reach this table
            // and its header.
            m_columns = columns;
            m_actualColumnWidths = new double[columns.Length];

            if (!includeHeader)
            {
                m_headerTable = new PdfFlowTableContent(columns, true);
            }
        }



        public PdfFlowTableColumn[] Columns
        {
            get
            {
                return m_columns;
            }
            internal set
            {
                m_columns = value;
            }
        }



        internal double[] ActualColumnWidths
        {
            get
            {
                return m_actualColumnWidths;
            }
        }



        /// <summary>
        /// Rows added here go to the nested header table, which Layout places above the body rows
        /// on every pass.
        /// </summary>
        public PdfFlowTableRowCollection HeaderRows
        {
            get
            {
                return m_headerTable.Rows;
            }
        }



        /// <summary>
        /// Hides the base Rows member with the table's own collection, the source that ResetLayout
        /// copies into the working list.
        /// </summary>
        public new PdfFlowTableRowCollection Rows
        {
            get
            {
                return m_rows;
            }
        }



        public double MinRowHeight
        {
            get
            {
                return m_minRowHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MinRowHeight");
                }
                m_minRowHeight = value;
            }
        }



        public PdfFlowTableCell DefaultCell
        {
            get
            {
                return m_defaultCell;
            }
            set
            {
                m_defaultCell = value;
            }
        }

        public PdfPen Border
        {
            get
            {
                return m_border;
            }
            set
            {
                m_border = value;
            }
        }



        /// <summary>
        /// Builds a new cell of the same kind as DefaultCell with its style copied; a string
        /// template takes cellContent.ToString() when it is not null, while image and form
        /// templates replace content only when cellContent has the matching type.
        /// </summary>
        public PdfFlowTableCell CreateCell(object cellContent)
        {
            if (m_defaultCell == null)
            {
                throw new NullReferenceException("A new cell cannot be created when DefaultCell is null.");
            }


            PdfFlowTableCell cell = null;


            PdfFlowTableStringCell stringCell = m_defaultCell as PdfFlowTableStringCell;
            if (stringCell != null)
            {
                PdfFlowTableStringCell newStringCell = new PdfFlowTableStringCell();
                newStringCell.Background = stringCell.Background;
                newStringCell.Color = stringCell.Color;
                newStringCell.Content = stringCell.Content;
                newStringCell.Font = stringCell.Font;
                newStringCell.HorizontalAlign = stringCell.HorizontalAlign;
                newStringCell.CheckHasHAlign = stringCell.CheckHasHAlign;
                newStringCell.VerticalAlign = stringCell.VerticalAlign;
                newStringCell.CheckHasVAlign = stringCell.CheckHasVAlign;
                // Margins go into a new object so changing the new cell's margins leaves the
                // template's alone.
                newStringCell.InnerMargins = new PdfFlowContentMargins(stringCell.InnerMargins);
                newStringCell.Multiline = stringCell.Multiline;

                if (cellContent != null)
                {
                    newStringCell.Content = cellContent.ToString();
                }

                cell = newStringCell;
            }
            else
            {
                PdfFlowTableImageCell imageCell = m_defaultCell as PdfFlowTableImageCell;
                if (imageCell != null)
                {
                    PdfFlowTableImageCell newImageCell = new PdfFlowTableImageCell(imageCell);

                    PdfImage image = cellContent as PdfImage;
                    if (image != null)
                    {
                        newImageCell.Content = image;
                    }

                    cell = newImageCell;
                }
                else
                {
                    PdfFlowTableFormXObjectCell formXObjectCell = m_defaultCell as PdfFlowTableFormXObjectCell;
                    if (formXObjectCell != null)
                    {
                        PdfFlowTableFormXObjectCell newFormXObjectCell = new PdfFlowTableFormXObjectCell(formXObjectCell);

                        PdfFormXObject formXObject = cellContent as PdfFormXObject;
                        if (formXObject != null)
                        {
                            newFormXObjectCell.Content = formXObject;
                        }

                        cell = newFormXObjectCell;
                    }
                }
            }


            // Borders are copied field by field into a fresh object, so the new cell and the
            // template do not share one borders instance.
            if (m_defaultCell.Borders != null)
            {
                cell.Borders = new PdfFlowContentBorders();
                cell.Borders.Top = m_defaultCell.Borders.Top;
                cell.Borders.HasTop = m_defaultCell.Borders.HasTop;
                cell.Borders.Bottom = m_defaultCell.Borders.Bottom;
                cell.Borders.HasBottom = m_defaultCell.Borders.HasBottom;
                cell.Borders.Left = m_defaultCell.Borders.Left;
                cell.Borders.HasLeft = m_defaultCell.Borders.HasLeft;
                cell.Borders.Right = m_defaultCell.Borders.Right;
                cell.Borders.HasRight = m_defaultCell.Borders.HasRight;
            }

            return cell;
        }


        /// <summary>
        /// Caches by width: a repeat call with the same width returns the stored height without
        /// laying out again.
        /// </summary>
        public override double GetContentHeight(double width)
        {
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;

                double textIndent = 0;
                // Three rectangles filled by Layout: index 0 the cell area inside both margins, 1
                // the area inside the outer margins, 2 the whole outer box.
                PdfVisualRectangle[] actualBounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                ResetLayout();
                // The very large height lets rows of ordinary size all fit, so the pass runs to
                // the end and box 2 holds the full table height.
                Layout(0, 0, width, 999999999, actualBounds, ref textIndent);

                contentHeight = actualBounds[2].Height;
            }
            return contentHeight;
        }



        /// <summary>
        /// Returns a pair: [null, this] when no row fits, [this, null] when all rows fit, or two
        /// new tables cut after the last row placed.
        /// </summary>
        internal override PdfFlowContent[] Split(double width, double height)
        {
            PdfFlowContent[] returnValue = new PdfFlowContent[2];

            double textIndent = 0;
            PdfVisualRectangle[] actualBounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

            ResetLayout();

            int drawResult = Layout(0, 0, width, height, actualBounds, ref textIndent);

            if (-1 == drawResult)
            {
                returnValue[0] = null;
                returnValue[1] = this;
            }
            else if (0 == drawResult)
            {
                // The first part keeps style and top margins but drops bottom margins, since the
                // table goes on in the second part.
                PdfFlowTableContent firstPartTable = new PdfFlowTableContent(m_columns);
                firstPartTable.DefaultCell = m_defaultCell;
                firstPartTable.Background = Background;
                firstPartTable.Border = m_border;
                firstPartTable.MinRowHeight = MinRowHeight;
                if (OuterMargins != null)
                {
                    firstPartTable.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    firstPartTable.OuterMargins.Bottom = 0;
                }
                if (InnerMargins != null)
                {
                    firstPartTable.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    firstPartTable.InnerMargins.Bottom = 0;
                }

                // Rows come from the working list, so a divided row contributes its upper half
                // here and its lower half to the second part.
                for (int r = 0; r <= m_cachedRowCount; r++)
                {
                    firstPartTable.Rows.Add(m_tableRows[r].CloneRow());
                }


                // The second part drops top margins and takes every working row after the cut.
                PdfFlowTableContent remainingPartTable = new PdfFlowTableContent(m_columns);
                remainingPartTable.DefaultCell = m_defaultCell;
                remainingPartTable.Background = Background;
                remainingPartTable.Border = m_border;
                remainingPartTable.MinRowHeight = MinRowHeight;
                if (OuterMargins != null)
                {
                    remainingPartTable.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    remainingPartTable.OuterMargins.Top = 0;
                }
                if (InnerMargins != null)
                {
                    remainingPartTable.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    remainingPartTable.InnerMargins.Top = 0;
                }

                for (int r = m_cachedRowCount + 1; r < m_tableRows.Count; r++)
                {
                    remainingPartTable.Rows.Add(m_tableRows[r].CloneRow());
                }

                returnValue[0] = firstPartTable;
                returnValue[1] = remainingPartTable;
            }
            else
            {
                returnValue[0] = this;
                returnValue[1] = null;
            }
            return returnValue;
        }



        /// <summary>
        /// Starts a fresh sequence of Layout calls: clears the pass counters, seeds heights from
        /// each row's MinHeight, rebuilds the working rows and recomputes the span grid.
        /// </summary>
        internal override void ResetLayout()
        {
            // The header takes this table's background and border before its own reset.
            if (m_headerTable != null && m_headerTable.Rows.Count > 0)
            {
                m_headerTable.Background = Background;
                m_headerTable.Border = m_border;
                m_headerTable.ResetLayout();
            }

            m_cachedDrawTime = 0;
            m_cachedColIndex = 0;
            // -1 makes the next Layout start at row 0.
            m_cachedRowCount = -1;

            m_rowNeededHeights = new double[m_rows.Count];
            for (int r = 0; r < m_rowNeededHeights.Length; r++)
            {
                m_rowNeededHeights[r] = m_rows[r].MinHeight;
            }

            m_tableRows = new PdfFlowTableRowCollection(this);
            for (int r = 0; r < m_rows.Count; r++)
            {
                m_tableRows.Add(m_rows[r]);
            }

            ShowCellSpans();
        }



        /// <summary>
        /// Places rows from one past the last placed row into a box of the given height and returns
        /// -1 when none fits, 0 when rows remain and 1 when the last row is placed. Trace with no
        /// header, top margins totalling 5, height 100 and four rows of 30: the sum reaches 35, 65,
        /// 95, then row 3 would give 125, so the pass stops, m_cachedRowCount becomes 2 and the
        /// result is 0.
        /// </summary>
        internal override int Layout(double actualBoundLeft, double actualBoundTop, double actualBoundWidth, double actualBoundHeight, PdfVisualRectangle[] actualBounds, ref double actualTextIndent)
        {
            double headerTableHeight = 0;
            // Height left for body rows; the header's outer height is taken off below.
            double tempActualBoundTop = actualBoundHeight;
            if (m_headerTable != null && m_headerTable.Rows.Count > 0)
            {
                // The header is laid out afresh on every pass, so it appears at the top of each
                // continuation as well.
                m_headerTable.ResetLayout();

                m_headerTable.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                m_headerTable.OuterMargins.Bottom = 0;
                m_headerTable.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                m_headerTable.InnerMargins.Bottom = 0;
                // On a continuation pass the header also drops its top margins, because the
                // table's top margins were spent on the first pass.
                if (m_cachedDrawTime > 0)
                {
                    m_headerTable.OuterMargins.Top = 0;
                    m_headerTable.InnerMargins.Top = 0;
                }

                // This writes the header's boxes into actualBounds; after its height is read from
                // box 2, a successful body pass overwrites all three.
                m_headerTable.Layout(actualBoundLeft, actualBoundTop, actualBoundWidth, actualBoundHeight, actualBounds, ref actualTextIndent);

                tempActualBoundTop -= actualBounds[2].Height;
                headerTableHeight = actualBounds[2].Height;
            }


            // Resume one row after the last row placed by the previous pass; this is 0 after a
            // reset.
            m_cachedColIndex = m_cachedRowCount + 1;
            double rootAvailableWidth = actualBoundWidth - (OuterMargins.Left + OuterMargins.Right);
            double availableWidth = rootAvailableWidth - (InnerMargins.Left + InnerMargins.Right);
            double computedWidth = ComputeColumnWidths(availableWidth);
            // Row heights are reset and recomputed from the start row on, using the widths just
            // computed.
            ComputeRowHeights(tempActualBoundTop);

            double calculatedHeight = OuterMargins.Top + InnerMargins.Top;
            // Top margins count only on the first pass and only without a header, because the
            // header's measured height already includes them.
            if (m_cachedDrawTime > 0 || (m_headerTable != null && m_headerTable.Rows.Count > 0))
            {
                calculatedHeight = 0;
            }

            int startRowIndex = m_cachedColIndex;
            int rowIndex = 0;
            double rowHeight = 0;
            rowIndex = startRowIndex;
            for (; rowIndex < m_tableRows.Count; rowIndex++)
            {
                rowHeight = m_rowNeededHeights[rowIndex];

                // The row crosses the bottom edge: the pass ends here, after an optional divide.
                if (calculatedHeight + rowHeight > tempActualBoundTop)
                {
                    if (rowIndex == startRowIndex)
                    {
                        if (!m_tableRows[rowIndex].IsRowFlexible ||
                            !m_tableRows[rowIndex].EnableRowSplit)
                        {
                            // A start row that can neither fit nor split throws on a continuation
                            // pass or after more than two failed attempts; on earlier attempts the
                            // method goes on and returns -1.
                            if (m_cachedDrawTime > 0 || m_cachedRowIndex > 2)
                            {
                                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");
                            }
                        }
                    }



                    bool isDivided = false;
                    double remainingHeight = tempActualBoundTop - calculatedHeight;

                    // Dividing is tried only when the space left exceeds the row's MinHeight and
                    // the row allows splitting.
                    if (remainingHeight > m_tableRows[rowIndex].MinHeight &&
                        m_tableRows[rowIndex].EnableRowSplit)
                    {
                        PdfFlowTableRow[] divisions = Divide(m_tableRows[rowIndex], remainingHeight);
                        if (divisions[0] != null)
                        {
                            // On success the upper half takes all remaining space, and the grid
                            // and height arrays each gain an entry for the lower half at rowIndex
                            // + 1, keeping all three lists index-aligned.
                            m_rowNeededHeights[rowIndex] = remainingHeight;

                            CreateRowArrangement(rowIndex);
                            InsertRowHeight(rowIndex + 1, 0);


                            m_tableRows[rowIndex] = divisions[0];
                            m_tableRows.Insert(rowIndex + 1, divisions[1]);

                            // Filling to the bottom, together with the increment below, counts the
                            // upper half as placed.
                            calculatedHeight = tempActualBoundTop;
                            isDivided = true;

                            ++rowIndex;
                        }
                    }

                    // Settles every span crossing the cut after row rowIndex - 1, splitting
                    // spanned cells between the placed part and what follows.
                    CleanRowArrangement(rowIndex - 1, isDivided);
                    break;
                }
                else
                {
                    calculatedHeight += rowHeight;
                }
            }

            // The header height was already taken off the available height, so it joins the total
            // only after the fit tests.
            calculatedHeight += headerTableHeight;

            // No row was placed at all in this pass, because its first row did not fit and was not
            // divided. The failed attempt is counted, and nothing is cached as drawn.
            if (rowIndex == startRowIndex)
            {
                m_cachedRowIndex++;
                return -1;
            }

            // On the first pass boxes 0 and 1 move down past the top margins that the total
            // includes, and lose that much height.
            actualBounds[0].Left = actualBoundLeft + OuterMargins.Left + InnerMargins.Left;
            actualBounds[0].Top = actualBoundTop;
            actualBounds[0].Width = computedWidth;
            actualBounds[0].Height = calculatedHeight;
            if (m_cachedDrawTime == 0)
            {
                actualBounds[0].Top = actualBoundTop + OuterMargins.Top + InnerMargins.Top;
                actualBounds[0].Height = actualBounds[0].Height - OuterMargins.Top - InnerMargins.Top;
            }

            actualBounds[1].Left = actualBoundLeft + OuterMargins.Left;
            actualBounds[1].Top = actualBoundTop;
            actualBounds[1].Width = computedWidth + InnerMargins.Left + InnerMargins.Right;
            actualBounds[1].Height = calculatedHeight;
            if (m_cachedDrawTime == 0)
            {
                actualBounds[1].Top = actualBoundTop + OuterMargins.Top;
                actualBounds[1].Height = actualBounds[1].Height - OuterMargins.Top;
            }

            actualBounds[2].Left = actualBoundLeft;
            actualBounds[2].Top = actualBoundTop;
            actualBounds[2].Width = computedWidth + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right;
            actualBounds[2].Height = calculatedHeight;

            // The height used so far is reported back through actualTextIndent.
            actualTextIndent = calculatedHeight;
            ++m_cachedDrawTime;
            m_cachedRowIndex = 0;
            // Records the cut for Split and Draw and the start row of the next pass.
            m_cachedRowCount = rowIndex - 1;

            // With rows left, bottom margins are not added, matching the zero bottom margins Split
            // gives the first part.
            if (rowIndex < m_tableRows.Count)
            {
                return 0;
            }

            // Bottom margins are added only on the final pass, and each box is clamped so it never
            // exceeds the height given.
            actualBounds[1].Height += InnerMargins.Bottom;
            if (actualBounds[1].Height > actualBoundHeight)
            {
                actualBounds[1].Height = actualBoundHeight;
            }

            actualBounds[2].Height += InnerMargins.Bottom + OuterMargins.Bottom;
            if (actualBounds[2].Height > actualBoundHeight)
            {
                actualBounds[2].Height = actualBoundHeight;
            }
            actualTextIndent = actualBounds[2].Height;

            return 1;
        }



        /// <summary>
        /// Paints the background over box 1, then the header, then only rows m_cachedColIndex
        /// through m_cachedRowCount, the rows the last Layout placed; each slot advances x by its
        /// column width whether or not a cell is drawn there.
        /// </summary>
        internal override void Draw(PdfGraphics graphics, double boundLeft, double boundTop, double boundWidth, double boundHeight, PdfVisualRectangle[] actualBounds)
        {
            if (Background != null)
            {
                graphics.DrawRectangle(Background, actualBounds[1].Left, actualBounds[1].Top, actualBounds[1].Width, actualBounds[1].Height);
            }

            double headerTableHeight = 0;
            if (m_headerTable != null && m_headerTable.Rows.Count > 0)
            {
                m_headerTable.Draw(graphics, boundLeft, boundTop, boundWidth, boundHeight, actualBounds);
                
                // The header's height is measured again at the full bound width and its margins
                // removed, giving the offset of the first body row below box 0's top.
                headerTableHeight = m_headerTable.RecalculateContentHeight(boundWidth);

                headerTableHeight -= m_headerTable.OuterMargins.Top + m_headerTable.OuterMargins.Bottom +
                        m_headerTable.InnerMargins.Top + m_headerTable.InnerMargins.Bottom;
            }

            double y = actualBounds[0].Top + headerTableHeight;

            double rowHeight = 0;
            PdfFlowTableCell cell = null;
            int rowIndex = 0;
            int colIndex = 0;

            rowIndex = m_cachedColIndex;
            for (; rowIndex <= m_cachedRowCount; rowIndex++)
            {
                double x = actualBounds[0].Left;
                rowHeight = m_rowNeededHeights[rowIndex];
                for (colIndex = 0; colIndex < m_columns.Length; colIndex++)
                {
                    // GetCell returns null for slots a span covers other than its anchor, so a
                    // spanning cell is drawn only at its anchor, with the span's width and height.
                    cell = GetCell(rowIndex, colIndex);
                    if (cell != null)
                    {
                        double appliedWidth = m_actualColumnWidths[colIndex];
                        double appliedHeight = rowHeight;
                        if (m_cellSpanTree.ContainsKey(cell))
                        {
                            CellSpan span = m_cellSpanTree[cell];
                            appliedWidth = span.spanWidth;
                            appliedHeight = span.spanHeight;
                        }

                        cell.RenderCell(graphics, colIndex, x, y, appliedWidth, appliedHeight);
                    }
                    x += m_actualColumnWidths[colIndex];
                }
                y += rowHeight;
            }
        }



        /// <summary>
        /// Rebuilds the span grid and map from the working rows: each cell with ColSpan or RowSpan
        /// above 1 is placed at the column its list index maps to and marks its region. With three
        /// columns and row 0 holding A (ColSpan 2) and B, A lands at column 0 and the row becomes
        /// [2, 1, 0], leaving B for column 2.
        /// </summary>
        private void ShowCellSpans()
        {
            m_cellSpanTree.Clear();


            m_gridArrangement = new List<byte[]>();
            for (int r = 0; r < m_tableRows.Count; r++)
            {
                m_gridArrangement.Add(new byte[m_columns.Length]);
            }

            PdfFlowTableCell cell;
            bool isRowSpanCountExceeds = false;
            for (int r = 0; r < m_tableRows.Count; r++)
            {
                PdfFlowTableRow row = m_tableRows[r];
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    cell = row.Cells[c];
                    if (cell.ColSpan > 1 || cell.RowSpan > 1)
                    {
                        // The cell's column is the c-th slot in this row not covered by an earlier
                        // span; if there is none, the cell is not registered.
                        int actualCol = -1;
                        int actualCellCount = -1;
                        for (int i = 0; i < m_columns.Length; i++)
                        {
                            if (m_gridArrangement[r][i] != 1)
                            {
                                actualCellCount++;
                                if (actualCellCount == c)
                                {
                                    actualCol = i;
                                    break;
                                }
                            }
                        }


                        if (actualCol >= 0)
                        {

                            // Spans are clipped to the table, so a RowSpan of 5 in the
                            // second-to-last row covers two rows.
                            int rowSpanEnd = Math.Min(m_tableRows.Count, r + (int)cell.RowSpan);
                            int colSpanEnd = Math.Min(m_columns.Length, actualCol + (int)cell.ColSpan);

                            // A span clipped down to one slot is treated as a plain cell.
                            if ((rowSpanEnd - r) > 1 ||
                                (colSpanEnd - actualCol) > 1)
                            {
                                // A span is registered only if every slot it would cover is still
                                // 0.
                                for (int i = r; i < rowSpanEnd && !isRowSpanCountExceeds; i++)
                                {
                                    for (int j = actualCol; j < colSpanEnd && !isRowSpanCountExceeds; j++)
                                    {
                                        isRowSpanCountExceeds = m_gridArrangement[i][j] != 0;
                                    }
                                }


                                if (!isRowSpanCountExceeds)
                                {
                                    for (int i = r; i < rowSpanEnd; i++)
                                    {
                                        for (int j = actualCol; j < colSpanEnd; j++)
                                        {
                                            m_gridArrangement[i][j] = 1;
                                        }
                                    }
                                    // All covered slots become 1, then the anchor becomes 2.
                                    m_gridArrangement[r][actualCol] = 2;

                                    CellSpan mainSpan = new CellSpan();
                                    mainSpan.cell = cell;
                                    mainSpan.actualRow = r;
                                    mainSpan.actualCol = actualCol;
                                    mainSpan.actualRowCount = rowSpanEnd - r;
                                    mainSpan.actualColCount = colSpanEnd - actualCol;
                                    m_cellSpanTree[cell] = mainSpan;
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Fixed widths are taken as points and relative widths as percentages of the available
        /// width; columns with Width 0 then share what is left equally. With 200 available and
        /// columns fixed 50, relative 25 and relative 0, the sum is 50 + 50 = 100, the third column
        /// gets (200 - 100) / 1 = 100, and the method returns 100.
        /// </summary>
        private double ComputeColumnWidths(double availableWidth)
        {
            double totalConstantWidth = 0;
            double undefinedColumnCount = 0;
            for (int i = 0; i < m_columns.Length; i++)
            {
                if (!m_columns[i].WidthIsRelativeToTable)
                {
                    m_actualColumnWidths[i] = m_columns[i].Width;
                    totalConstantWidth += m_actualColumnWidths[i];
                }
                // Width 0 marks a column for the leftover share whether it is fixed or relative.
                if (m_columns[i].Width == 0)
                {
                    undefinedColumnCount += 1;
                }
            }


            // Fixed widths alone wider than the available space stop layout.
            if (totalConstantWidth > availableWidth)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }


            double totalComputedWidth = totalConstantWidth;
            for (int i = 0; i < m_columns.Length; i++)
            {
                if (m_columns[i].WidthIsRelativeToTable)
                {
                    m_actualColumnWidths[i] = availableWidth * m_columns[i].Width / 100;
                    totalComputedWidth += m_actualColumnWidths[i];
                }
            }
            // A slack of 0.1 points allows for rounding in percentage sums, such as three columns
            // of 100/3 each.
            if (totalComputedWidth - availableWidth > 0.1)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }


            if (undefinedColumnCount > 0)
            {
                double averageUndefinedWidth = (availableWidth - totalComputedWidth) / undefinedColumnCount;
                for (int i = 0; i < m_columns.Length; i++)
                {
                    if (m_columns[i].Width == 0)
                    {
                        m_actualColumnWidths[i] = averageUndefinedWidth;
                    }
                }
            }

            return totalComputedWidth;
        }



        /// <summary>
        /// Sets each row's height, from the pass's start row on, to the largest of its MinHeight
        /// and the heights its single-row cells need at their spanned widths; a second loop then
        /// reconciles every span with the rows it covers.
        /// </summary>
        private void ComputeRowHeights(double availableHeight)
        {
            CellSpan span = null;

            for (int r = m_cachedColIndex; r < m_tableRows.Count; r++)
            {
                m_rowNeededHeights[r] = m_tableRows[r].MinHeight;
            }

            for (int r = m_cachedColIndex; r < m_tableRows.Count; r++)
            {
                double rowHeight = m_rowNeededHeights[r];
                double cellHeight = 0;
                for (int c = 0; c < m_columns.Length; c++)
                {
                    PdfFlowTableCell cell = GetCell(r, c);
                    if (cell != null)
                    {
                        double cellWidth = 0;
                        // A cell's width is the sum of the columns it spans, clipped at the last
                        // column.
                        int colSpanEnd = Math.Min(c + (int)cell.ColSpan, m_columns.Length);
                        for (int i = c; i < colSpanEnd; i++)
                        {
                            cellWidth += m_actualColumnWidths[i];
                        }

                        cellHeight = cell.GetCellHeight(cellWidth);
                        if (m_cellSpanTree.ContainsKey(cell))
                        {
                            span = m_cellSpanTree[cell];
                            span.spanWidth = cellWidth;
                            span.spanHeight = 0;
                            // Span height starts as the sum of the covered rows' current heights;
                            // rows below this one may still hold only their MinHeight here, and
                            // the second loop corrects that.
                            int rowSpanEnd = Math.Min(r + (int)cell.RowSpan, m_tableRows.Count);
                            for (int i = r; i < rowSpanEnd; i++)
                            {
                                span.spanHeight += m_rowNeededHeights[i];
                            }
                            if (span.spanHeight < cellHeight)
                            {
                                span.spanHeight = cellHeight;
                            }
                            // A cell spanning several rows does not raise this row's height; its
                            // extra need goes to the last covered row in the loop below.
                            if (span.actualRowCount > 1)
                            {
                                cellHeight = 0;
                            }
                        }
                    }
                    if (cellHeight > rowHeight)
                    {
                        rowHeight = cellHeight;
                    }
                }
                if (rowHeight > m_rowNeededHeights[r])
                {
                    m_rowNeededHeights[r] = rowHeight;
                }
            }


            // A span over rows of 20 and 20 whose cell needs 50 adds 10 to its last row, making it
            // 30; a span needing less than its rows is stretched to their sum instead.
            foreach (KeyValuePair<PdfFlowTableCell, CellSpan> pair in m_cellSpanTree)
            {
                span = pair.Value;
                double spannedRowsHeight = 0;
                for (int r = span.actualRow; r < span.actualRow + span.actualRowCount; r++)
                {
                    spannedRowsHeight += m_rowNeededHeights[r];
                }
                if (span.spanHeight < spannedRowsHeight)
                {
                    span.spanHeight = spannedRowsHeight;
                }
                else
                {
                    m_rowNeededHeights[span.actualRow + span.actualRowCount - 1] += span.spanHeight - spannedRowsHeight;
                }
            }
        }



        /// <summary>
        /// Replaces the height array with one a slot longer, holding height at index and the later
        /// entries shifted right: [10, 20, 30] with index 1 and height 0 gives [10, 0, 20, 30].
        /// </summary>
        private void InsertRowHeight(int index, double height)
        {
            double[] expandedRowHeights = new double[m_rowNeededHeights.Length + 1];
            Array.Copy(m_rowNeededHeights, 0, expandedRowHeights, 0, index);
            Array.Copy(m_rowNeededHeights, index, expandedRowHeights, index + 1, m_rowNeededHeights.Length - index);
            expandedRowHeights[index] = height;
            m_rowNeededHeights = expandedRowHeights;
        }



        /// <summary>
        /// Duplicates the grid row of a divided row just after it, so the lower half starts with
        /// the same covered and anchor slots.
        /// </summary>
        private void CreateRowArrangement(int divideRow)
        {
            byte[] newColArr = new byte[m_columns.Length];
            Array.Copy(m_gridArrangement[divideRow], newColArr, newColArr.Length);

            m_gridArrangement.Insert(divideRow + 1, newColArr);
        }



        /// <summary>
        /// In the row after divideRow, turns the first 1 of each run of covered slots into an
        /// anchor 2, unless a 2 already began that run; a 0 starts a new run. For example [1, 1, 0,
        /// 1] becomes [2, 1, 0, 2].
        /// </summary>
        private void MarkSpanStartCells(int divideRow)
        {
            byte[] nextRowArrangement = m_gridArrangement[divideRow + 1];
            bool isSpanStart = true;
            for (int c = 0; c < nextRowArrangement.Length; c++)
            {
                if (nextRowArrangement[c] == 2)
                {
                    isSpanStart = false;
                }
                if (nextRowArrangement[c] == 1)
                {
                    if (isSpanStart)
                    {
                        nextRowArrangement[c] = 2;
                        isSpanStart = false;
                    }
                }
                if (nextRowArrangement[c] == 0)
                {
                    isSpanStart = true;
                }
            }
        }



        /// <summary>
        /// Rebuilds the span map for a cut between divideRow and the next row: spans wholly above
        /// or below are kept, a span ending exactly at an undivided cut is kept, and every other
        /// span covering divideRow is split into an upper span ending at divideRow and a lower span
        /// starting after it.
        /// </summary>
        private void CleanRowArrangement(int divideRow, bool isDivided)
        {
            Dictionary<PdfFlowTableCell, CellSpan> newCellSpanTree = new Dictionary<PdfFlowTableCell, CellSpan>();
            List<CellSpan> cellSpanList = new List<CellSpan>();
            foreach (KeyValuePair<PdfFlowTableCell, CellSpan> pair in m_cellSpanTree)
            {
                CellSpan span = pair.Value;

                if (span.actualRow <= divideRow && divideRow < span.actualRow + span.actualRowCount)
                {
                    if (divideRow == span.actualRow + span.actualRowCount - 1 &&
                        !isDivided)
                    {
                        newCellSpanTree[pair.Key] = pair.Value;
                    }
                    else
                    {
                        cellSpanList.Add(span);
                    }
                }
                else
                {
                    // Spans below the cut move down one row, because dividing inserted the lower
                    // half at divideRow + 1.
                    if (span.actualRow > divideRow)
                    {
                        if (isDivided)
                        {
                            ++span.actualRow;
                        }
                    }
                    newCellSpanTree[pair.Key] = pair.Value;
                }
            }

            // Sorting by anchor column lets the i-th split span match the i-th anchor found left
            // to right in the next row.
            cellSpanList.Sort(new CellSpanColumnComparer());

            for (int i = 0; i < cellSpanList.Count; i++)
            {
                CellSpan oldSpan = cellSpanList[i];
                if (oldSpan.actualRow <= divideRow && divideRow < oldSpan.actualRow + oldSpan.actualRowCount)
                {
                    // Height of the part that stays above the cut: the span's rows from its start
                    // through divideRow.
                    double updatedSpanHeight = 0;
                    for (int j = oldSpan.actualRow; j <= divideRow; j++)
                    {
                        updatedSpanHeight += m_rowNeededHeights[j];
                    }

                    PdfFlowTableCell[] cellDivisions = oldSpan.cell.SplitCell(oldSpan.spanWidth, updatedSpanHeight);
                    // When the cell yields no upper part, a clone made by CloneCellStyle takes the
                    // anchor so the upper span still has a cell.
                    if (cellDivisions[0] == null)
                    {
                        cellDivisions[0] = oldSpan.cell.CloneCellStyle();
                    }

                    CellSpan firstSpan = new CellSpan();
                    firstSpan.cell = cellDivisions[0];
                    firstSpan.actualCol = oldSpan.actualCol;
                    firstSpan.actualColCount = oldSpan.actualColCount;
                    firstSpan.actualRow = oldSpan.actualRow;
                    // A span over rows 3 to 6 cut at divideRow 4 gives an upper span of 2 rows;
                    // the lower span starts at row 5 with 2 rows, or 3 when the cut divided row 4,
                    // since the inserted half adds one row.
                    firstSpan.actualRowCount = divideRow - oldSpan.actualRow + 1;
                    firstSpan.spanWidth = oldSpan.spanWidth;
                    firstSpan.spanHeight = updatedSpanHeight;


                    // The cells' own ColSpan and RowSpan are set to match the stored extents.
                    firstSpan.cell.ColSpan = (uint)firstSpan.actualColCount;
                    firstSpan.cell.RowSpan = (uint)firstSpan.actualRowCount;


                    CellSpan secondSpan = new CellSpan();
                    secondSpan.cell = cellDivisions[1];
                    secondSpan.actualCol = oldSpan.actualCol;
                    secondSpan.actualColCount = oldSpan.actualColCount;
                    secondSpan.actualRow = divideRow + 1;
                    secondSpan.actualRowCount = oldSpan.actualRowCount - firstSpan.actualRowCount;
                    if (isDivided)
                    {
                        secondSpan.actualRowCount += 1;
                    }
                    secondSpan.spanWidth = oldSpan.spanWidth;
                    // The lower part keeps the height the upper part did not use.
                    secondSpan.spanHeight = oldSpan.spanHeight - updatedSpanHeight;

                    secondSpan.cell.ColSpan = (uint)secondSpan.actualColCount;
                    secondSpan.cell.RowSpan = (uint)secondSpan.actualRowCount;


                    newCellSpanTree[firstSpan.cell] = firstSpan;
                    newCellSpanTree[secondSpan.cell] = secondSpan;



                    // Once the row below has anchors, the list index for the i-th anchor is
                    // counted over its 0 and 2 slots, and the lower cell is inserted there,
                    // padding the list with nulls when it is too short.
                    MarkSpanStartCells(divideRow);
                    byte[] secondRowSpanArr = m_gridArrangement[divideRow + 1];

                    int secondRowActualCellCount = -1;

                    int secondRowSpanCount = 0;
                    for (int k = 0; k < secondRowSpanArr.Length; k++)
                    {
                        if (secondRowSpanArr[k] == 2)
                        {
                            secondRowActualCellCount++;
                            ++secondRowSpanCount;
                            if (i == secondRowSpanCount - 1)
                            {
                                while (secondRowActualCellCount > m_tableRows[divideRow + 1].Cells.Count)
                                {
                                    m_tableRows[divideRow + 1].Cells.Add(null);
                                }
                                m_tableRows[divideRow + 1].Cells.Insert(secondRowActualCellCount, secondSpan.cell);
                            }
                        }
                        if (secondRowSpanArr[k] == 0)
                        {
                            secondRowActualCellCount++;
                        }
                    }


                    // The upper cell replaces the old one in its anchor row; when that row lies
                    // above divideRow, the working list first gets a clone of the row and the swap
                    // happens in the clone.
                    if (oldSpan.actualRow == divideRow)
                    {
                        int oldCellIndexInRow = m_tableRows[divideRow].Cells.IndexOf(oldSpan.cell);
                        m_tableRows[divideRow].Cells[oldCellIndexInRow] = firstSpan.cell;
                    }
                    else
                    {
                        PdfFlowTableRow firstRow = m_tableRows[oldSpan.actualRow].CloneRow();
                        int oldCellIndexInRow = m_tableRows[oldSpan.actualRow].Cells.IndexOf(oldSpan.cell);
                        m_tableRows[oldSpan.actualRow] = firstRow;
                        firstRow.Cells[oldCellIndexInRow] = firstSpan.cell;
                    }
                }
            }
            m_cellSpanTree = newCellSpanTree;
        }



        /// <summary>
        /// Spans are checked first: a slot inside one gives its cell at the anchor and null
        /// elsewhere. Otherwise the list index is the count of uncovered slots up to colIndex, less
        /// one; with grid [2, 1, 0], column 2 counts slots 0 and 2 and returns Cells[1].
        /// </summary>
        private PdfFlowTableCell GetCell(int rowIndex, int colIndex)
        {
            // Every span is scanned on each call.
            foreach (KeyValuePair<PdfFlowTableCell, CellSpan> pair in m_cellSpanTree)
            {
                if (rowIndex >= pair.Value.actualRow && rowIndex < pair.Value.actualRow + pair.Value.actualRowCount &&
                    colIndex >= pair.Value.actualCol && colIndex < pair.Value.actualCol + pair.Value.actualColCount)
                {
                    if (rowIndex == pair.Value.actualRow && colIndex == pair.Value.actualCol)
                    {
                        return pair.Key;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            if (rowIndex >= m_tableRows.Count || colIndex >= m_columns.Length)
            {
                return null;
            }

            PdfFlowTableCell cell = null;

            int actualCellCount = -1;
            for (int i = 0; i <= colIndex; i++)
            {
                if (m_gridArrangement[rowIndex][i] != 1)
                {
                    actualCellCount++;
                }
            }

            // A row with fewer cells than slots yields null for the trailing slots.
            if (actualCellCount >= 0 && actualCellCount < m_tableRows[rowIndex].Cells.Count)
            {
                cell = m_tableRows[rowIndex].Cells[actualCellCount];
            }

            return cell;
        }



        /// <summary>
        /// Maps a cell back to its list index by walking its row's grid and counting 0 and 2 slots;
        /// the cell's Row must be in the working list. With grid [2, 1, 0], list index 1 is reached
        /// at column 2 and returned, while list index 2 is never reached and gives -1.
        /// </summary>
        internal int GetActualCellCountInRow(PdfFlowTableCell cell)
        {
            int actualCellCount = -1;

            int rowIndex = m_tableRows.IndexOf(cell.Row);
            int cellIndex = cell.Row.Cells.IndexOf(cell);

            for (int i = 0; i < m_columns.Length; i++)
            {
                if (m_gridArrangement[rowIndex][i] == 2 ||
                    m_gridArrangement[rowIndex][i] == 0)
                {
                    actualCellCount++;
                }

                if (actualCellCount == cellIndex)
                {
                    break;
                }
            }

            if (actualCellCount != cellIndex)
            {
                actualCellCount = -1;
            }

            return actualCellCount;
        }



        /// <summary>
        /// Splits a row at height into an upper and a lower row by splitting each of its
        /// non-spanned cells at its column width; spanning cells are not split here.
        /// </summary>
        internal PdfFlowTableRow[] Divide(PdfFlowTableRow row, double height)
        {
            PdfFlowTableRow firstRow = new PdfFlowTableRow();
            PdfFlowTableRow remainingRow = new PdfFlowTableRow();

            firstRow.Background = remainingRow.Background = row.Background;

            // The index is taken from the row's own table, and GetCell below reads this table's
            // grid at it, so the row must belong to this table's working list.
            int rowIndex = row.Table.m_tableRows.IndexOf(row);

            bool allCellsBordersEmpty = false;

            PdfFlowTableCell[] cellDivisions = null;
            for (int colIndex = 0; colIndex < m_columns.Length; colIndex++)
            {
                PdfFlowTableCell cell = GetCell(rowIndex, colIndex);
                if (cell != null)
                {
                    CellSpan span = null;
                    double cellWidth = m_actualColumnWidths[colIndex];
                    if (m_cellSpanTree.ContainsKey(cell))
                    {
                        span = m_cellSpanTree[cell];
                        cellWidth = span.spanWidth;
                    }

                    // The cell's index in the row's list selects the cell to split; spanning cells
                    // and null entries yield two null parts.
                    int colCount = m_tableRows[rowIndex].Cells.IndexOf(cell);

                    if (row.Cells[colCount] != null &&
                        span == null)
                    {
                        cellDivisions = row.Cells[colCount].SplitCell(cellWidth, height);
                    }
                    else
                    {
                        cellDivisions = new PdfFlowTableCell[] { null, null };
                    }



                    // The cut gets no line: the upper part loses its bottom border and the lower
                    // part its top border.
                    if (cellDivisions[0] != null && cellDivisions[0].Borders != null && cellDivisions[0].Borders.Bottom != null)
                    {
                        cellDivisions[0].Borders.Bottom = null;
                        cellDivisions[0].Borders.HasBottom = false;
                    }
                    if (cellDivisions[1] != null && cellDivisions[1].Borders != null && cellDivisions[1].Borders.Top != null)
                    {
                        cellDivisions[1].Borders.Top = null;
                        cellDivisions[1].Borders.HasTop = false;
                    }

                    // The split parts are used only when at least one first part reports
                    // HadMerge as false. Otherwise the first result is null, and the caller
                    // treats the row as not divided.
                    if (cellDivisions[0] != null)
                    {
                        allCellsBordersEmpty = allCellsBordersEmpty || !cellDivisions[0].HadMerge;
                    }

                    // A spanning cell goes whole into the upper row with no lower entry;
                    // CleanRowArrangement later inserts its lower span cell into the next row.
                    if (span != null)
                    {
                        cellDivisions[0] = span.cell;
                    }

                    firstRow.Cells.Add(cellDivisions[0]);
                    if (span == null)
                    {
                        remainingRow.Cells.Add(cellDivisions[1]);
                    }
                }
            }

            PdfFlowTableRow[] divisions = new PdfFlowTableRow[2];
            if (allCellsBordersEmpty)
            {
                divisions[0] = firstRow;
                divisions[1] = remainingRow;
            }
            else
            {
                divisions[0] = null;
                divisions[1] = row;

                // When the divide is refused, the original row is returned and each of its
                // non-null cells has Row set back to it.
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    if (row.Cells[i] != null)
                    {
                        row.Cells[i].Row = row;
                    }
                }
            }

            return divisions;
        }



        /// <summary>
        /// Mutable record of one span: anchor row and column in the working grid, clipped row and
        /// column counts, and the width and height set during row height calculation and read by
        /// Draw.
        /// </summary>
        private class CellSpan
        {
            internal PdfFlowTableCell cell;
            internal int actualRow;
            internal int actualCol;
            internal int actualRowCount;
            internal int actualColCount;
            internal double spanWidth;
            internal double spanHeight;
        }



        /// <summary>
        /// Orders spans by anchor column only; spans in the same column compare equal.
        /// </summary>
        private class CellSpanColumnComparer : IComparer<CellSpan>
        {
            public int Compare(CellSpan x, CellSpan y)
            {
                if (x.actualCol < y.actualCol)
                {
                    return -1;
                }
                else if (x.actualCol > y.actualCol)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
