using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;
using C1.Util.Localization;

namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// Represents a <see cref="C1FlexGrid"/> control, a highly customizable grid that provides 
    /// Excel-like outline, aggregation, and styling features.
    /// </summary>
    public class C1FlexGrid : C1FlexGridBase
    {
        private AllowMergingEnum _allowMerging;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGrid"/> class.
        /// </summary>
        public C1FlexGrid() :
            base()
        {
            _allowMerging = AllowMergingEnum.None;
        }

        #endregion

        #region Object Model

        /// <summary>
        /// Gets or sets which cells (if any) should be merged.
        /// </summary>
        [Category("Behavior"), C1Description("AllowMerging", @"Determines whether cells with the same contents should be visually merged.")]
        [DefaultValue(AllowMergingEnum.None)]
        [Browsable(true)]
        public AllowMergingEnum AllowMerging
        {
            get
            {
                return _allowMerging;
            }

            set
            {
                if (_allowMerging == value) return;
                _allowMerging = value;

                // invalidate all cells (clipping issues if there are spilling cells)
                Invalidate();
            }
        }

        #endregion

        #region Programmatic Interface

        /// <summary>
        /// Gets the <see cref="CellRange"/> that is merged into a single visible cell at the given row and column.
        /// </summary>
        /// <remarks>
        /// If the requested cell at the given row and column is not merged, the method returns a range with a
        /// single cell, indicating that the cell is not merged.
        /// </remarks>
        /// <param name="row">Row of one of the cells in the merged range.</param>
        /// <param name="col">Column of one of the cells in the merged range.</param>
        /// <param name="clip">Indicates whether to clip range to scrollable area.</param>
        /// <returns>Returns the <see cref="CellRange"/> that is merged at the given row and column.</returns>
        [C1Description("GetMergedRange", @"Returns the merged range that contains a given cell.")]
        public virtual CellRange GetMergedRange(int row, int col, bool clip)
        {
            // default: nothing interesting (just one cell)
            CellRange rg = new CellRange(_grid, row, col);

            // a cell that takes no part in merging (merging off, a plain row in Nodes mode) stands alone
            if (!MergeCell(row, col))
                return rg;

            // restricted merging without view depth?
            if (!MergeCol(col) && !MergeRow(row))
                return rg;

            // spilling cells?
            if (AllowMerging == AllowMergingEnum.Spill)
                return GetSpillRange(row, col, true);
            // Nodes mode spills like Spill mode, except it does not measure text. The run of empty
            // cells to the right is followed as far as it goes.
            if (AllowMerging == AllowMergingEnum.Nodes)
                return GetSpillRange(row, col, false);

            // consider only fixed cells?
            if (AllowMerging == AllowMergingEnum.FixedOnly && !_grid.IsCellFixed(row, col))
                return rg;

            // try merging with adjacent cells
            object data = GetData(row, col);
            // Empty anchors never merge, so a run of blank cells stays as separate cells.
            if (IsEmpty(data))
                return rg;

            // don't merge rows if requested
            if (MergeCol(col) && !Rows[rg.r1].IsNode)
            {
                // extend focus up
                int row1 = Rows.Fixed;
                // Rows above the fixed count merge only among the fixed rows; the rg.r1 > 0 test
                // keeps the index for Rows[rg.r1 - 1] from going negative.
                while (rg.r1 < row1 && rg.r1 > 0 && !Rows[rg.r1 - 1].IsNode && MergeCell(rg.r1 - 1, col, data))
                    rg.r1--;

                // extend focus down
                while (rg.r2 < row1 - 1 && !Rows[rg.r2 + 1].IsNode && MergeCell(rg.r2 + 1, col, data))
                    rg.r2++;

                // frozen rows don't extend to non-frozen rows
                int row2 = row1 + Rows.Frozen;
                // Frozen rows merge only with other frozen rows. With 1 fixed and 2 frozen rows,
                // row1 = 1 and row2 = 3, so rows 1 and 2 can join each other but never row 3.
                while (rg.r1 < row2 && rg.r1 > row1 && !Rows[rg.r1 - 1].IsNode && MergeCell(rg.r1 - 1, col, data))
                    rg.r1--;
                while (rg.r2 < row2 - 1 && !Rows[rg.r2 + 1].IsNode && MergeCell(rg.r2 + 1, col, data))
                    rg.r2++;

                // determine whether cells should be clipped to scrollable area
                int topRow = row2;
                // Without clipping, a merge runs from the first scrollable row to the last row of
                // the grid.
                int bottomRow = Rows.Count - 1;
                if (clip)
                {
                    // With clipping, the start of the scan moves to the first visible row. The
                    // merged range then stops at the top of the view and is drawn as one cell
                    // there.
                    if (topRow < this.TopRow) topRow = this.TopRow;
                    if (bottomRow < this.BottomRow) bottomRow = this.BottomRow;
                }

                // extend focus up
                while (rg.r1 > topRow && !Rows[rg.r1 - 1].IsNode && MergeCell(rg.r1 - 1, col, data))
                    rg.r1--;

                // extend focus down
                while (rg.r2 >= topRow && rg.r2 < bottomRow && !Rows[rg.r2 + 1].IsNode && MergeCell(rg.r2 + 1, col, data))
                    rg.r2++;

                // let's not mix groups
                if (rg.r2 > rg.r1 && col > Cols.Fixed && RestrictCols())
                {
                    // Restricted merging: a merge down this column may not run past the range
                    // already merged in the column to its left. This recursion walks left until it
                    // reaches Cols.Fixed or a column that does not merge.
                    CellRange rg2 = GetMergedRange(row, col - 1, clip);
                    if (rg.r1 < rg2.r1) rg.r1 = rg2.r1;
                    if (rg.r2 > rg2.r2) rg.r2 = rg2.r2;
                }
            }

            // merge columns if requested
            if (rg.r1 == rg.r2 && MergeRow(row))
            {
                // extend focus left
                int col1 = Cols.Fixed;
                // Columns merge across the same bands as rows do: fixed with fixed, frozen with
                // frozen, then scrollable. The c1 > 0 test keeps the index for column c1 - 1 from
                // going negative.
                while (rg.c1 < col1 && rg.c1 > 0 && MergeCell(row, rg.c1 - 1, data))
                    rg.c1--;

                // extend focus right
                while (rg.c2 < col1 - 1 && MergeCell(row, rg.c2 + 1, data))
                    rg.c2++;

                // frozen cols don't extend to non-frozen cols
                int col2 = col1 + Cols.Frozen;
                // Frozen columns never merge with scrollable ones. For example, Cols.Fixed = 1 and
                // Cols.Frozen = 1 give col2 = 2, so column 1 joins no column after it.
                while (rg.c1 < col2 && rg.c1 > col1 && MergeCell(row, rg.c1 - 1, data))
                    rg.c1--;
                while (rg.c2 < col2 - 1 && MergeCell(row, rg.c2 + 1, data))
                    rg.c2++;

                // determine whether cells should be clipped to scrollable area
                int leftCol = col2;
                int rightCol = Cols.Count - 1;
                if (clip)
                {
                    if (leftCol < LeftCol) leftCol = LeftCol;
                    if (rightCol < RightCol) rightCol = RightCol;
                }

                // extend focus left
                while (rg.c1 > leftCol && MergeCell(row, rg.c1 - 1, data))
                    rg.c1--;

                // extend focus right
                while (rg.c2 >= leftCol && rg.c2 < rightCol && MergeCell(row, rg.c2 + 1, data))
                    rg.c2++;

                // let's not mix groups
                if (rg.c2 > rg.c1 && row > Rows.Fixed && RestrictRows())
                {
                    // Restricted merging: a merge across this row is cut down to the span already
                    // merged in the row above it.
                    CellRange rg2 = GetMergedRange(row - 1, col, clip);
                    if (rg.c1 < rg2.c1) rg.c1 = rg2.c1;
                    if (rg.c2 > rg2.c2) rg.c2 = rg2.c2;
                }
            }

            // done
            return rg;
        }
        /// <summary>
        /// Gets the <see cref="CellRange"/> that is merged into a single visible cell at the given row and column.
        /// </summary>
        /// <param name="row">Row of one of the cells in the merged range.</param>
        /// <param name="col">Column of one of the cells in the merged range.</param>
        /// <returns>Returns the <see cref="CellRange"/> that is merged at the given row and column.</returns>
        public CellRange GetMergedRange(int row, int col)
        {
            return GetMergedRange(row, col, false);
        }

        // extend focus for spilled cells
        // ** if measure is true, the range is extended to the right, in order to accommodate
        //    the actual text in the string, and the data is evaluated to calculate the spill width, 
        //    otherwise all cells up to the column span are checked all the way to the right
        // ** still, there may be an issue when a long spill range is in the middle of a string: while one item
        //    causes the data to split to the previous columns, the others will be blocked and not spill to next
        protected CellRange GetSpillRange(int row, int col, bool measure)
        {
            CellRange range = new CellRange(_grid, row, col);
            object data = GetData(row, col);
            ColumnCollection cols = Cols;

            // An empty cell belongs to the spill range of the nearest non-empty cell on its left,
            // as long as that cell's range reaches this column. Each empty cell adds one level of
            // recursion, so a long run of empty cells goes deep.
            if (IsEmpty(data))
            {
                // leftmost column can never spill
                if (col == 0 || col == cols.Fixed)
                    return range;

                // extend to left
                CellRange left = GetSpillRange(row, col - 1, measure);
                // The cell on the left may spill, but not far enough to cover this column. In that
                // case this cell stands alone.
                if (!left.ContainsCol(col))
                    return range;
                return left;
            }
            else
            {
                // anchor must not be empty, and right cell must be empty
                int max = (col < cols.Fixed) ? cols.Fixed - 1 : cols.Count - 1;
                if (max <= col) return range;

                object v = GetData(row, col + 1);
                // Spilling needs the next cell to be empty. Otherwise the text is clipped to its
                // own cell.
                if (!IsEmpty(v))
                    return range;

                // determine spill width and extend to right
                int tw = int.MaxValue;
                if (measure)
                {                        
                    using (Graphics g = CreateGraphics())
                    {
                        string s = GetDataDisplay(row, col);
                        Style sd = _grid.GetStyleDisplay(row, col);
                        tw = sd.GetWidth(g, s, null);
                    }
                }
                int w = cols[col].WidthDisplay;
                // Columns are added until their total width covers the text width. For example,
                // text 150 wide starting in a 100-wide column, with 80-wide neighbours, gives w =
                // 100 and then 180, so the range spans two columns.
                while (w < tw && range.c2 < max)
                {
                    v = GetData(row, range.c2 + 1);
                    if (!IsEmpty(v))
                        return range;
                    range.c2++;
                    w += cols[range.c2].WidthDisplay;
                }
                return range;
            }
        }

        #endregion

        #region Overrides

        //--------------------------------------
        // overrides
        //--------------------------------------

        /// <summary>
        /// Sets the contents of a cell.
        /// </summary>
        /// <param name="row">Row index of the cell.</param>
        /// <param name="col">Column index of the cell.</param>
        /// <param name="data">Content of the cell.</param>
        /// <param name="coerce">Indicates whether the method should change the data type to match
        /// the current <see cref="RowCol.DataType"/>.</param>
        /// <returns>Returns true if the operation succeeded.</returns>
        public override bool SetData(int row, int col, object data, bool coerce)
        {
            // normal merging
            if (!MergeCell(row, col))
            {
                return base.SetData(row, col, data, coerce);
            }

            // spilling (including UOM)
            CellRange rg = GetMergedRange(row, col, false);
            switch (_allowMerging)
            {
                case AllowMergingEnum.Spill:
                case AllowMergingEnum.Nodes:
                    // In spill modes only the given cell gets the value. Without this, the value
                    // would be copied into the other cells of the spill range.
                    Invalidate(rg); // the spill may shrink: repaint all it covers now
                    rg = new CellRange(_grid, row, col);
                    break;
            }
            // In equal-value merging the value is written to every cell of the range, so the cells
            // stay equal and keep merging.
            return base.SetData(rg, data, coerce);
        }

        /// <summary>
        /// Sets the check value of a cell.
        /// </summary>
        /// <param name="row">Row index of the cell.</param>
        /// <param name="col">Column index of the cell.</param>
        /// <param name="check"><see cref="CheckEnum"/> value to assign to the cell.</param>
        public override void SetCellCheck(int row, int col, CheckEnum check)
        {
            // normal merging
            if (!MergeCell(row, col))
            {
                base.SetCellCheck(row, col, check);
                return;
            }

            // set the value as check if appropriate
            if (_grid.ShowValueAsCheck(row, col))
            {
                // Only the two checked states give true. Any other state, including the grayed
                // one, is stored as false.
                bool b = check == CheckEnum.Checked || check == CheckEnum.TSChecked;
                SetData(row, col, b);
                return;
            }

            // get the range and apply
            CellRange rg = GetMergedRange(row, col, false);
            switch (_allowMerging)
            {
                case AllowMergingEnum.Spill:
                case AllowMergingEnum.Nodes:
                    rg = new CellRange(_grid, row, col);
                    break;
            }
            // In equal-value merging the check state is set on every cell of the range, so the
            // joined cells show the same state; in spill modes only the given cell gets it.
            for (row = rg.r1; row <= rg.r2; row++)
            {
                for (col = rg.c1; col <= rg.c2; col++)
                {
                    _grid.SetCellCheck(row, col, check);
                }
            }
        }

        /// <summary>
        /// Invalidates a given cell area.
        /// </summary>
        /// <param name="rg"><see cref="CellRange"/> to invalidate.</param>
        public override void Invalidate(CellRange rg)
        {
            // normalize range
            if (this.AllowMerging == AllowMergingEnum.None || rg.c1 < 0 || rg.r1 < 0)
            {
                base.Invalidate(rg);
                return;
            }
            // The range is normalized after the check for negative indices, so a reversed range is
            // still tested as given.
            rg.Normalize();

            // do a preliminary check on the range cells
            // to see if any of them might affect others
            bool invalidate = false;
            // Only the edge cells are tested. If any of them belongs to a wider merge, a change to
            // it redraws cells outside the range.
            for (int r = rg.r1; r <= rg.r2 && !invalidate; r++)
            {
                // merged ranges that need to be updated?
                if (!GetMergedRange(r, rg.c1, true).IsSingleCell)
                    invalidate = true;
                if (rg.c1 != rg.c2 && !invalidate)
                    if (!GetMergedRange(r, rg.c2, true).IsSingleCell)
                        invalidate = true;
            }
            for (int c = rg.c1 + 1; c <= rg.c2 - 1 && !invalidate; c++)
            {
                // merged ranges that need to be updated?
                if (!GetMergedRange(rg.r1, c, true).IsSingleCell)
                    invalidate = true;
                if (rg.r1 != rg.r2 && !invalidate)
                    if (!GetMergedRange(rg.r2, c, true).IsSingleCell)
                        invalidate = true;
            }

            // invalidate: it may not be worth it to do a precise invalidation in that case?
            if (invalidate)
            {
                // The whole control is redrawn rather than working out the full extent of each
                // merge.
                base.Invalidate();
                return;
            }

            // otherwise, ok to call inherited
            base.Invalidate(rg);
        }

        // support for desplay of merged cells
        internal override Rectangle GetCellRectDisplay(int row, int col, bool clipHorz, bool clipVert)
        {
            if (row < 0 || col < 0)
                return base.GetCellRectDisplay(row, col, clipHorz, clipVert);

            // normal merging
            if (!MergeCell(row, col))
                return base.GetCellRectDisplay(row, col, clipHorz, clipVert);

            // spilling (including used UOM)
            CellRange rg = GetMergedRange(row, col, true);
            if (rg.IsSingleCell)
                return base.GetCellRectDisplay(row, col, clipHorz, clipVert);

            // merge rectangles
            Rectangle r1 = base.GetCellRectDisplay(rg.r1, rg.c1, clipHorz, clipVert);
            Rectangle r2 = base.GetCellRectDisplay(rg.r2, rg.c2, clipHorz, clipVert);
            return Rectangle.Union(r1, r2);
        }
        internal override Rectangle GetCellRectEditor(int row, int col)
        {
            // normal merging
            if (MergeCell(row, col))
            {
                CellRange rg = GetMergedRange(row, col, true);
                // The editor sits over the whole merged range and is placed from its top-left
                // cell.
                row = rg.r1;
                col = rg.c1;
            }
            return base.GetCellRectEditor(row, col);
        }
        internal override bool StartEditing(int row, int col, char key, bool force)
        {
            // normal merging
            if (MergeCell(row, col))
            {
                // Editing always starts at the anchor cell, so the edit applies to the value the
                // range displays.
                CellRange rg = GetMergedRange(row, col, false);
                row = rg.r1;
                col = rg.c1;
            }
            return base.StartEditing(row, col, key, force);
        }
        internal override bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
        {
            // normal merging
            if (MergeCell(row, col))
            {
                CellRange rg = GetMergedRange(row, col, false);
                row = rg.r1;
                col = rg.c1;
            }
            return base.StartEditing(row, col, ptMouse, dblClick);
        }
        internal override bool IsCellCursor(int row, int col)
        {
            // normal merging
            if (!MergeCell(row, col))
                return base.IsCellCursor(row, col);

            // consider entire range
            bool h, c;
            // The cursor counts as being in the merged cell if it sits on any cell of the range.
            ScanRange(row, col, out h, out c);
            return c;
        }
        // count the children of a node
        internal override int CheckNodeChildren(int row, int col, int level)
        {
            // normal merging
            if (!MergeCell(row, col))
                return base.CheckNodeChildren(row, col, level);

            // go from last row in range
            CellRange rg = GetMergedRange(row, col, false);
            // This row value is not used. Counting always starts from the last row of the range.
            row = SubtotalPosition == SubtotalPositionEnum.AboveData ? rg.r2 : rg.r1;

            // count children from last row
            return base.CheckNodeChildren(rg.r2, col, level);
        }
        /// <summary>
        /// Gets a value which indicates whether a cell is highlighted.
        /// </summary>
        /// <param name="row">Row index of the cell to examine.</param>
        /// <param name="col">Column index of the cell to examine.</param>
        /// <returns>Whether the cell is highlighted or not.</returns>
        internal override bool IsCellHighlighted(int row, int col)
        {
            // normal merging
            if (!MergeCell(row, col))
                return base.IsCellHighlighted(row, col);

            // not highlighted?
            if (HighLight == HighLightEnum.Never)
                return false;
            if (HighLight == HighLightEnum.WithFocus && !Focused)
                return false;

            // fixed cell is never highlighted
            if (_grid.IsCellFixed(row, col))
                return false;

            // consider entire range
            bool h, c;
            // The cell is highlighted if any cell of the range is selected. The cursor cell is not
            // highlighted while a focus rectangle or an editor shows it.
            ScanRange(row, col, out h, out c);
            if (c)
            {
                if (FocusRect != FocusRectEnum.None && Focused)
                    return false;
                if (Editor != null)
                    return false;
            }
            return h;
        }

        override protected void DrawRow(PaintEventArgs e, int row)
        {
            // bail if no columns or no height
            if (Cols.Count == 0 || Rows[row].HeightDisplay == 0)
                return;

            // no column merging: just draw row
            if (!MergeRow(row))
            {
                base.DrawRow(e, row);
                return;
            }

            // draw fixed columns
            Rectangle row_rc = _grid.GetCellRect(row, 0);
            int rowTop = Rows.Fixed + Rows.Frozen;
            if (row >= rowTop)  // row is not frozen
                row_rc.Y += ScrollPosition.Y;
            int c;
            int colLeft = Cols.Fixed + Cols.Frozen;
            // DrawCell returns the last column it drew, so the loop steps past each merged range
            // in one move.
            for (c = 0; c < colLeft; c = DrawCell(e, row, c) + 1) ;

            // draw frozen columns
            if (colLeft > 0 && colLeft < Cols.Count)
            {
                row_rc = _grid.GetCellRect(row, 0);             // get dimensions of entire row
                if (row >= rowTop)  // row is not frozen
                    row_rc.Y += ScrollPosition.Y;
                // The width is clipped to the left edge of the first scrollable column. This keeps
                // scrolled cells from painting over the fixed and frozen columns.
                row_rc.Width = Cols[colLeft].Left;       // clip frozen columns
                ExcludeClip(e.Graphics, row_rc);            // exclude frozen columns from refresh
            }

            // draw columns
            if (LeftCol > -1 && RightCol > -1)
            {
                // Drawing starts at LeftCol, so a merge that begins off screen to the left is
                // still drawn, from its visible part.
                for (c = LeftCol; c <= RightCol; c = DrawCell(e, row, c) + 1) ;
            }
        }

        protected override int DrawCell(PaintEventArgs e, int row, int col)
        {
            // normal merging
            if (!MergeCell(row, col))
            {
                return base.DrawCell(e, row, col);
            }

            // get merged cell range
            CellRange rg = GetMergedRange(row, col, true);
            if (rg.IsSingleCell)
            {
                return base.DrawCell(e, row, col);
            }
            else
            {
                // skip if not in first row
                if (row > rg.r1)
                {
                    // A merge that starts above the view is drawn from the first visible row.
                    // Later rows, and fixed rows after row 0, skip it because it is already drawn.
                    if (row > TopRow || (row > 0 && row < Rows.Fixed))
                        return rg.c2;
                }

                // skip if not in first column
                if (col > rg.c1)
                {
                    // The same rule applies across columns. The first visible column, or column 0
                    // in the fixed area, draws the merged cell, and the others skip it.
                    if (col > LeftCol || (col > 0 && col < Cols.Fixed))
                        return rg.c2;
                }

                // get display rectangle for entire range
                Rectangle rReal = base.GetCellRectDisplay(rg.r1, rg.c1, true, true);
                Rectangle rBot = base.GetCellRectDisplay(rg.r2, rg.c2, true, true);
                Rectangle r = Rectangle.Union(rReal, rBot);

                // don't draw if it's off the right side
                Rectangle rClient = ClientRectangle;
                // Returning rg.c2 lets the caller's loop move past the merged range even when
                // nothing is drawn.
                if (r.Left > rClient.Right) return rg.c2;

                // don't draw cells that are not in the clip rectangle
                if (!r.IntersectsWith(e.ClipRectangle) || r.IsEmpty) return rg.c2;

                // get values
                row = rg.r1;
                col = rg.c1;
                Image img;
                CheckEnum chk;
                // Text, image and check state come from the anchor cell, even when the draw was
                // triggered from another cell of the range.
                string s = GetDataDisplay(row, col, out img, out chk);

                // get style
                Style s1 = GetStyleDisplay(row, col);

                // draw cell text
                DrawCell(e.Graphics, row, col, s1, r, s, img, chk);

                // all done, return last column
                return rg.c2;
            }
        }

        /// <summary>
        /// Moves the selection (and scrolls if necessary).
        /// </summary>
        /// <param name="move"><see cref="MoveCursorEnum"/> value indicating the requested direction.</param>
        /// <param name="extend">Indicates whether the grid is in multiple selection mode.</param>
        internal override void MoveSelection(MoveCursorEnum move, bool extend)
        {
            // normal handling ok?
            if (AllowMerging == AllowMergingEnum.None)
            {
                base.MoveSelection(move, extend);
                return;
            }

            // get current selection
            CellRange sel = SelHandler.GetRange();
            // When extending the selection, the move starts from its moving end, not from its
            // anchor.
            int row = extend ? sel.r2 : sel.r1;
            int col = extend ? sel.c2 : sel.c1;

            // get merged range for current selection
            // ** these are required to better handle spill ranges
            // ** because those spill to the left, and normal ranges 
            //    actually expand, BUT ONLY IF THEY EXCEED THE RANGE
            sel = GetMergedRange(row, col, false);

            // moving into merged cell
            switch (move)
            {
                case MoveCursorEnum.CellUp:
                    // The move starts from the edge of the merged range facing the direction of
                    // travel. That way one step leaves the whole merged cell instead of landing
                    // inside it again.
                    row = sel.r1;
                    break;
                case MoveCursorEnum.CellDown:
                    row = sel.r2;
                    break;
                case MoveCursorEnum.CellPrev:
                case MoveCursorEnum.CellLeft:
                    col = sel.c1;
                    break;
                case MoveCursorEnum.CellRight:
                case MoveCursorEnum.CellNext:
                    col = sel.c2;
                    break;
            }

            // do the move normally
            MoveSelection(move, extend, row, col);
        }

        // support for autosize with merged cells
        internal override void AutoSizeCols(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            // normal merging
            if (AllowMerging == AllowMergingEnum.None)
            {
                base.AutoSizeCols(g, row1, col1, row2, col2, extra, flags);
                return;
            }

            // get flags
            bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool skipMerged = (flags & AutoSizeFlags.IgnoreMerged) != 0;
            bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;

            // autosize
            int w, c1;
            int common = -1;
            for (c1 = col1; c1 <= col2; c1++)
            {
                if (!skipHidden || Cols[c1].WidthDisplay != 0)
                {
                    // Tree indentation is added to each cell's width in this column.
                    int treew = _grid._tree.TreeWidth(c1);
                    for (int r = row1; r <= row2; r++)
                    {
                        if (!skipHidden || Rows[r].HeightDisplay != 0)
                        {
                            Image d;
                            CheckEnum chk;
                            string s = GetDataDisplay(r, c1, out d, out chk);
                            if (d != null || s.Length > 0)
                            {
                                Style sd = GetStyleDisplay(r, c1);
                                w = sd.GetWidth(g, s, d) + treew;

                                // divide content by merged range 
                                // (so it has the same size as the non-merged cells)
                                if (MergeCell(r, c1))
                                {
                                    CellRange rg = GetMergedRange(r, c1, false);

                                    // skip merged cell if requested
                                    if (skipMerged && !rg.IsSingleCell) continue;

                                    // divide by range
                                    w /= rg.c2 - rg.c1 + 1;
                                }

                                // keep the maximum
                                if (w > common) common = w;
                            }
                        }
                    }

                    // autosize column if not making all the same size
                    if (!sameSize && common > -1)
                    {
                        // common is reset so each column gets its own size. With SameSize it
                        // builds up over all columns instead.
                        Cols[c1].Width = common + extra;
                        common = -1;
                    }
                }
            }

            // size all columns to the same value if requested
            if (sameSize && common > -1)
            {
                for (c1 = col1; c1 <= col2; c1++)
                    Cols[c1].Width = common + extra;
            }
        }
        internal override void AutoSizeRows(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            // normal merging
            if (AllowMerging == AllowMergingEnum.None)
            {
                base.AutoSizeRows(g, row1, col1, row2, col2, extra, flags);
                return;
            }

            // get flags
            bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool skipMerged = (flags & AutoSizeFlags.IgnoreMerged) != 0;
            bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;

            // autosize
            int h;
            int common = -1;
            for (int r = row1; r <= row2; r++)
            {
                if (!skipHidden || Rows[r].HeightDisplay != 0)
                {
                    for (int c = col1; c <= col2; c++)
                    {
                        if (!skipHidden || Cols[c].WidthDisplay != 0)
                        {
                            Image d;
                            CheckEnum chk;
                            string s = GetDataDisplay(r, c, out d, out chk);
                            if (d != null || s.Length > 0)
                            {
                                Style sd = GetStyleDisplay(r, c);
                                // Height is measured at the display width, which is the full
                                // merged width for merged cells, so wrapped text is measured at
                                // that width.
                                Rectangle rc = GetCellRectDisplay(r, c, false, false);
                                h = sd.GetHeight(g, rc.Width, s, d);

                                // divide content by merged range 
                                // (so it has the same size as the non-merged cells)
                                if (MergeCell(r, c))
                                {
                                    CellRange rg = GetMergedRange(r, c, false);

                                    // skip merged cell if requested
                                    if (skipMerged && !rg.IsSingleCell) continue;

                                    // divide by range
                                    h /= rg.r2 - rg.r1 + 1;
                                }

                                // keep the maximum
                                if (h > common) common = h;
                            }
                        }
                    }

                    // autosize row if not making all the same size
                    if (!sameSize && common > -1)
                    {
                        int height = common + extra;
                        if (height <= Rows.DefaultSize)
                        {
                            // A height at or below the default is stored as -1, so the row goes
                            // back to the default size.
                            height = -1;
                        }
                        Rows[r].Height = height;
                        common = -1;
                    }
                }
            }

            // size all rows to the same value if requested
            if (sameSize && common > -1)
            {
                int height = common + extra;
                if (height <= Rows.DefaultSize)
                {
                    height = -1;
                }
                for (int r = row1; r <= row2; r++)
                    Rows[r].Height = height;
            }
        }

        #endregion

        #region Utilities

        //--------------------------------------
        // internal utilities
        //--------------------------------------
        private bool MergeCol(int col)
        {
            // Spill and Nodes modes never merge down columns.
            switch (_allowMerging)
            {
                // no columns with spilling cells
                case AllowMergingEnum.Spill:
                case AllowMergingEnum.Nodes:
                    return false;
            }

            // do the columns allow merging at all?
            if (!Cols[col].AllowMerging)
            {
                return false;
            }

            // can't merge columns without merging outer rows
            if (col > Cols.Fixed && RestrictCols() && !MergeCol(col - 1))
            {
                return false;
            }
            return true;
        }
        private bool MergeRow(int row)
        {
            // all rows can have spilling cells
            if (_allowMerging == AllowMergingEnum.Spill)
                return true;

            // all rows marked as nodes can have spilling cells
            if (_allowMerging == AllowMergingEnum.Nodes && Rows[row].IsNode)
                return true;

            // do the rows allow merging at all?
            if (!Rows[row].AllowMerging)
            {
                return false;
            }

            // can't merge rows without merging outer columns
            if (row > Rows.Fixed && RestrictRows() && !MergeRow(row - 1))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// data must not be null. Callers only pass anchor values that have already passed IsEmpty.
        /// </summary>
        private bool MergeCell(int row, int col, object data)
        {
            // get cell data for comparison
            object o = GetData(row, col);

            // empty cells never merge
            if (IsEmpty(o))
            {
                return false;
            }

            // ensure types are identical before trying to compare
            if (data.GetType() != o.GetType())
            {
                return false;
            }

            // watch out for uncomparables
            if (data is IComparable)
            {
                // When the type supports it, CompareTo decides equality. Otherwise Equals is used.
                return ((IComparable)data).CompareTo(o) == 0;
            }

            // just do a standard equality
            return data.Equals(o);
        }
        private bool MergeCell(int row, int col)
        {
            // normal merging
            switch (_allowMerging)
            {
                // In Spill mode every cell takes part, and in Nodes mode only cells in node rows
                // do. Other modes follow the row and column flags.
                case AllowMergingEnum.None:
                    return false;
                case AllowMergingEnum.Spill:
                    return true;
                case AllowMergingEnum.Nodes:
                    return Rows[row].IsNode;
            }

            // check individual properties
            return Rows[row].AllowMerging || Cols[col].AllowMerging;
        }
        private bool RestrictRows()
        {
            return _allowMerging == AllowMergingEnum.RestrictAll || _allowMerging == AllowMergingEnum.RestrictRows;
        }
        private bool RestrictCols()
        {
            return _allowMerging == AllowMergingEnum.RestrictAll || _allowMerging == AllowMergingEnum.RestrictCols;
        }
        // test status of entire range (is selected, is cursor)
        private void ScanRange(int row, int col, out bool highlight, out bool cursor)
        {
            highlight = false;
            cursor = false;
            CellRange rg = GetMergedRange(row, col, false);
            for (row = rg.r1; row <= rg.r2; row++)
            {
                for (col = rg.c1; col <= rg.c2; col++)
                {
                    if (_grid.IsCellSelected(row, col))
                        highlight = true;
                    if (_grid.IsCellCursor(row, col))
                        cursor = true;
                    // This break only leaves the inner loop. The outer loop keeps scanning the
                    // remaining rows.
                    if (highlight && cursor)
                        break;
                }
            }
        }
        // checks for something that counts as merge-able empty
        // * null\empty object
        // * empty string
        private bool IsEmpty(Object o)
        {
            // Null, DBNull and the empty string count as empty. Whitespace and zero do not.
            if (o == null || o == System.DBNull.Value)
            {
                return true;
            }
            if (o is string && ((string)o).Length == 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Arguments supplied to the handler for the <see cref="C1FlexGridBase.GridChanged"/> event.
    /// </summary>
    public class GridChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Indicates the type of operation that caused the change in the grid contents.
        /// </summary>
        public readonly GridChangedTypeEnum GridChangedType;
        /// <summary>
        /// The first modified row.
        /// </summary>
        public readonly int r1;
        /// <summary>
        /// The first modified column.
        /// </summary>
        public readonly int c1;
        /// <summary>
        /// The last modified row.
        /// </summary>
        public readonly int r2;
        /// <summary>
        /// The last modified column.
        /// </summary>
        public readonly int c2;

        /// <summary>
        /// Initializes a new instance of <see cref="GridChangedEventArgs"/>.
        /// </summary>
        /// <param name="c"><see cref="GridChangedTypeEnum"/> value indicating the reason for the change in the grid contents.</param>
        internal GridChangedEventArgs(GridChangedTypeEnum c)
        {
            // A value of -1 in every coordinate means no particular cells are affected.
            r1 = r2 = c1 = c2 = -1;
            GridChangedType = c;
        }
        /// <summary>
        /// Initializes a new instance of <see cref="GridChangedEventArgs"/>.
        /// </summary>
        /// <param name="c"><see cref="GridChangedTypeEnum"/> value indicating the reason for the change in the grid contents.</param>
        /// <param name="row1">Top row affected by the change.</param>
        /// <param name="col1">Left column affected by the change.</param>
        /// <param name="row2">Bottom row affected by the change.</param>
        /// <param name="col2">Right column affected by the change.</param>
        internal GridChangedEventArgs(GridChangedTypeEnum c, int row1, int col1, int row2, int col2)
        {
            r1 = row1;
            c1 = col1;
            r2 = row2;
            c2 = col2;
            GridChangedType = c;
        }
        /// <summary>
        /// Initializes a new instance of <see cref="GridChangedEventArgs"/>.
        /// </summary>
        /// <param name="c"><see cref="GridChangedTypeEnum"/> value indicating the reason for the change in the grid contents.</param>
        /// <param name="row">Row affected by the change.</param>
        /// <param name="col">Column affected by the change.</param>
        internal GridChangedEventArgs(GridChangedTypeEnum c, int row, int col)
        {
            r1 = row;
            c1 = col;
            // In the single-cell form, r2 and c2 are -1. The cell is given by r1 and c1 alone.
            r2 = c2 = -1;
            GridChangedType = c;
        }
    }
}
