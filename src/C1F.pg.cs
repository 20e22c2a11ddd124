namespace C1.Win.C1FlexGrid {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using C1.Util.Localization;

	// helper class to keep track of the double row/column selection
	internal class Marquee {
		Rectangle _rc;	// area currently marked
		Control _ctl;	// control drawing the marquee
		static Brush _br = SystemBrushes.ControlText; // brush used to draw marquee

		// the marquee draws on ctl
		internal Marquee(Control ctl) {
			_ctl = ctl;
		}

		// initialize
		internal void Reset() {
			// An empty rectangle erases the current marquee without drawing a new one.
			Update(Rectangle.Empty);
		}

		// update invalidates old selection, paints new one
		internal void Update(Rectangle rc) {

			// nothing to update
			if (_rc.Equals(rc))
				return;

			// clear old
			if (_rc.Width > 0 && _rc.Height > 0) {
				_ctl.Invalidate(_rc);
				// Repaints the old area now, so a pending paint cannot later erase the new marquee
				// where the two overlap.
				_ctl.Update();
			}

			// draw new
			if (rc.Width > 0 && rc.Height > 0) {
				// Drawn straight on the control's surface rather than during painting, so any
				// later repaint of that area erases it; _rc remembers it for the next Update.
				using (Graphics g = _ctl.CreateGraphics()) {
					g.FillRectangle(_br, rc);
				}
			}

			// remember new marquee position
			_rc = rc;
		}
	}

	/// <summary>Represents information about the grid after calling the 
    /// <see cref="C1FlexGridBase.HitTest"/> method.</summary>
	/// <remarks>
	/// <para>Exposes the following read-only properties:</para>
	/// <list type="table">
	///		<listheader><term width="20%">Property</term>
	///			<description>Description.</description></listheader>
	///		<item><term><see cref="X"/></term>
	///			<description>X-coordinate of the mouse pointer relative to the upper-left corner of the grid. </description></item>
	///		<item><term><see cref="Y"/></term>
	///			<description>Y-coordinate of the mouse pointer relative to the upper-left corner of the grid.</description></item>
	///		<item><term><see cref="Type"/></term>
	///			<description>Value indicating what component of the grid is at the coordinates provided.</description></item>
	///		<item><term><see cref="Row"/></term>
	///			<description>Index of the row at the coordinates provided.</description></item>
	///		<item><term><see cref="Column"/></term>
	///			<description>Index of the column at the coordinates provided.</description></item>
	///	</list>
	/// </remarks>
	public struct HitTestInfo {
		/// <summary>Create a new instance of the HitTestInfo struct.</summary>
		internal HitTestInfo(int x, int y, int row, int col, HitTestTypeEnum type) {
			// Any negative index becomes -1, meaning no row or column at the point.
			Row = row < 0 ? -1 : row;
			Column = col < 0 ? -1 : col;
			X = x;
			Y = y;
			Type = type;
		}

		/// <summary>Index of the row at the coordinates provided.</summary>
		public readonly int Row;

		/// <summary>Index of the column at the coordinates provided.</summary>
		public readonly int Column;

		/// <summary>X-coordinate of the mouse pointer relative to the upper-left corner of the grid.</summary>
		public readonly int X;

		/// <summary>Y-coordinate of the mouse pointer relative to the upper-left corner of the grid.</summary>
		public readonly int Y;

		/// <summary>Type of location at the coordinates provided.</summary>
		public readonly HitTestTypeEnum Type;
	}

	/// <summary>Represents a node in a tree created by the <see cref="C1FlexGridBase.Tree"/> property.</summary>
	public class Node {

		Row _row;	// row that represents this node

		/// <summary>Create a new instance of the Node class.</summary>
		internal Node(Row row) {
			// Only rows flagged as nodes can be wrapped; every Node member relies on this.
			if (!row.IsNode)
				throw new ArgumentException("Source Row is not a node");
			_row = row;
		}

		/// <summary>Gets or sets the indentation level of a node.</summary>
		public int Level {
			get {
				return _row._nodeLevel;
			}
			set {
				// Level is compared and stored as a short, so values outside that range wrap.
				if (_row._nodeLevel == (short)value)
					return;
				_row._nodeLevel = (short)value;
				// A level change alters node spans, so the collection is marked dirty before the
				// repaint.
				_row._coll.SetDirty();
				_row._coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets whether child nodes are hidden or visible.</summary>
		public bool Collapsed {
			get {
				return (_row._flags & RowColFlags.Collapsed) != 0;
			}
			set {
				if (Collapsed == value)
					return;

				int rowIndex = _row.SafeIndex;
				GridModel g = _row._coll._grid;
				g.NotifyViews(GridChangedTypeEnum.BeforeCollapse, rowIndex, -1);
				// A BeforeCollapse handler can cancel through the tree's cancel flag. Nothing has
				// changed yet, so returning leaves the state untouched and AfterCollapse is not
				// raised.
				if (g._tree._cancel)
					return;
				Point span = GetRowSpan();

				// set "collapsed" flag
				if (span.X < 0) { // node not set yet
					if (Collapsed) {
						_row.SetFlags(RowColFlags.Collapsed, false);
						g.NotifyViews(GridChangedTypeEnum.RepaintGrid);
					}
					return;
				} else
					_row.SetFlags(RowColFlags.Collapsed, value);

				// loop through children, set their "hidden" flag
				RowCollection rows = _row._coll._grid._rows;
				if (g.SubtotalPosition == SubtotalPositionEnum.AboveData) {
					for (int i = span.X; i <= span.Y; i++) {
						Row c = rows[i];
						c.SetFlags(RowColFlags.Hidden, value);
						// When expanding, a child node that is itself collapsed keeps its own
						// descendants hidden. Its row is shown, then i jumps to the end of its
						// span so the loop resumes after its subtree.
						if (!value && // expanding node...
							c.IsNode && // child node...
							(c._flags & RowColFlags.Collapsed) != 0) { // collapsed
							Point spanChild = c.Node.GetRowSpan();
							if (spanChild.Y >= 0)
								i = spanChild.Y;
						}
					}
				} else {
					// Same walk in reverse, since here descendants sit above the node; jumping to
					// spanChild.X skips a collapsed child's subtree.
					for (int i = span.Y; i >= span.X; i--) {
						Row c = rows[i];
						c.SetFlags(RowColFlags.Hidden, value);
						if (!value && // expanding node...
							c.IsNode && // child node...
							(c._flags & RowColFlags.Collapsed) != 0) { // collapsed
							Point spanChild = c.Node.GetRowSpan();
							if (spanChild.X >= 0)
								i = spanChild.X;
						}
					}
				}

				rows.SetDirty();
				g.NotifyViews(GridChangedTypeEnum.AfterCollapse, rowIndex, -1);
			}
		}

		
		/// <summary>Gets or sets whether child nodes are hidden or visible.</summary>
		public bool Expanded {
			get {
				return !Collapsed;
			}
			set {
				Collapsed = !value;
			}
		}

		/// <summary>Gets the number of child nodes of this node.</summary>
		public int Children {
			get	{
				Point rg = GetRowSpan();
				if (rg.X < 0 || rg.Y < 0)
					return 0;
				int count = 0;
				// Counts only direct children; deeper nodes and plain data rows in the span are
				// skipped.
				int level = _row._nodeLevel + 1;
				GridModel g = _row._coll._grid;
				for (int i = rg.X; i <= rg.Y; i++) {
					if (g._rows[i].IsNode && g._rows[i]._nodeLevel == level)
						count++;
				}
				return count;
			}
		}

		/// <summary>Gets or sets the image associated with the node.</summary>
		public Image Image {
			get {
				GridModel g = _row._coll._grid;
				int rowIndex = _row.SafeIndex;
				// Image and Data use the cell in the tree column of this node's row.
				int colIndex = g._tree.Column;
				CellRange cr = new CellRange(g, rowIndex, colIndex);
				return cr.Image;
			}
			set {
				GridModel g = _row._coll._grid;
				int rowIndex = _row.SafeIndex;
				int colIndex = g._tree.Column;
				CellRange cr = new CellRange(g, rowIndex, colIndex);
				cr.Image = value;
			}
		}

		/// <summary>Gets or sets the node key.</summary>
		/// <remarks>
		/// Typically the key associated with a node is a unique identifier 
		/// provided by the data source.
		/// </remarks>
		public object Key {
			get {
				return _row._userData;
			}
			set {
				// Key uses the row's _userData field, the same value as Row.UserData.
				_row._userData = value;
			}
		}

		/// <summary>Gets or sets the data associated with the node.</summary>
		public object Data {
			get {
				GridModel g = _row._coll._grid;
				int rowIndex = _row.SafeIndex;
				int colIndex = g._tree.Column;
				return g.GetData(rowIndex, colIndex);
			}
			set {
				GridModel g = _row._coll._grid;
				int rowIndex = _row.SafeIndex;
				int colIndex = g._tree.Column;
				g.SetData(rowIndex, colIndex, value);
			}
		}

		/// <summary>Gets the row object that represents the node.</summary>
		public Row Row {
			get {
				return _row;
			}
		}

		/// <summary>Gets the range of cells that are children of this node.</summary>
		public CellRange GetCellRange() {

            GridModel g     = _row._coll._grid;
			Point     range = GetRowSpan();
            // The range covers the node's own row and its descendants, below it with subtotals
            // above the data and above it otherwise, across all columns.
            if (range.X < 0 || range.X > _row.SafeIndex)
                range.X = _row.SafeIndex;
            if (range.Y < _row.SafeIndex)
                range.Y = _row.SafeIndex;

            CellRange rg = new CellRange(g, range.X, 0, range.Y, g._cols.Count - 1);
			return rg;
		}

		/// <summary>Returns a <see cref="Node"/> object that represents another node in the tree structure.</summary>
		/// <remarks>
		/// Use this method to navigate to nodes related to another node. You can navigate to
		/// sibling nodes, child nodes, parent nodes, and the root node.
		/// </remarks>
		public Node GetNode(NodeTypeEnum Position)
		{
			GridModel g = _row._coll._grid;
			int row = GetNodeRow(Position);
			return row < 0 ? null : new Node(g._rows[row]);
		}
		
		/// <summary>Adds a new node in this row or in an existing node.</summary>
		/// <param name="Position"><see cref="NodeTypeEnum"/> value indicating the node's position relative to this node.</param>
		/// <param name="Data">Data for node cell.</param>
		/// <param name="Key">Value used to identify node (can be retrieved later).</param>
		/// <param name="Img">Image displayed in node cell.</param>
        /// <remarks>
        /// <para>This method is useful when working with hierarchical data such as parent-child relational data.</para>
        /// </remarks>
		public Node AddNode(NodeTypeEnum Position, object Data, object Key, Image Img)
		{
			if (Position == NodeTypeEnum.Root || Position == NodeTypeEnum.Parent)
				throw new ArgumentException("Cannot add Parent/Root nodes");
			GridModel g = _row._coll._grid;
			int level = _row._nodeLevel;
			if (Position == NodeTypeEnum.LastChild || Position == NodeTypeEnum.FirstChild)
				level++;

			// figure out where to put the new node
			bool include = false;
			int row = GetNodeRow(Position);
			switch (Position) {
				case NodeTypeEnum.FirstChild:
					if (row < 0)
						include = true;
					break;
				case NodeTypeEnum.LastChild:
					include = true;
					break;
				case NodeTypeEnum.LastSibling:
					include = true;
					break;
				case NodeTypeEnum.PreviousSibling:
					if (row >= 0)
						include = true;
					break;
				case NodeTypeEnum.NextSibling:
					if (row < 0)
						include = true;
					break;
			}
			if (row < 0) {
				row = _row.SafeIndex;
			}
			if (row < 0)
				throw new ArgumentException("Cannot find location for new node.");
			if (include) {
				Point rg = g._rows[row].Node.GetRowSpan();
				row = rg.Y > -1 ? rg.Y + 1 : row + 1;
			}

			// add the new node row at its level
			Node nd = g._rows.InsertNode(row, level);
			nd.Data = Data;
			if (Img != null)
				nd.Image = Img;
			if (Key != null)
				nd.Key = Key;
			// A node inserted right after a hidden row starts collapsed.
			if (row > 0 && !g._rows[row - 1].Visible)
				nd.Collapsed = true;
			return nd;
		}

		/// <summary>Adds a new node in this row or in an existing node.</summary>
		/// <param name="Position"><see cref="NodeTypeEnum"/> value indicating the node's position relative to this node.</param>
		/// <param name="Data">Data for node cell.</param>
		/// <remarks>
        /// <para>This method is useful when working with hierarchical data such as parent-child relational data.</para>
		/// </remarks>
		public Node AddNode(NodeTypeEnum Position, object Data)
		{
			return AddNode(Position, Data, null, null);
		}

		/// <summary>Deletes the node and all its children.</summary>
		public void RemoveNode()
		{
			// the rows of GetCellRange: the node's row and its descendants, on either side
			CellRange rg = GetCellRange();
			Point r = new Point(rg.r1, rg.r2);

			GridModel g = _row._coll._grid;
			bool redraw = g.Redraw;
			// Drawing is suspended during the removals and restored to its prior value, not forced
			// on.
			g.Redraw = false;
			for (int i = r.X; i <= r.Y; i++) {
				// Always removes at r.X, because each removal shifts the following rows up; the
				// loop just counts r.Y - r.X + 1 removals. Example: a node at row 5 with
				// descendants 6..8 removes row 5 four times.
				g._rows.RemoveInternal(r.X, false);
			}
			g.Redraw = redraw;
		}

		/// <summary>Moves this node (and all its children) in the tree structure.</summary>
		/// <param name="MoveTo"><see cref="NodeMoveEnum"/> value indicating where the node should be moved.</param>
		/// <returns>Returns true if the move succeed, false otherwise.</returns>
		/// <remarks>
		/// Use the <b>Level</b> and <b>Position</b> properties to insert the node as a
		/// child of another node.
		/// </remarks>
        public bool Move(NodeMoveEnum MoveTo)
        {
            return Move(MoveTo, null);
        }

        /// <summary>Moves this node (and all its children) in the tree structure.</summary>
        /// <param name="MoveTo"><see cref="NodeMoveEnum"/> value indicating where the node should be moved.</param>
        /// <param name="TargetNode">Target node when using <b>MoveTo = NodeMoveEnum.ChildOf</b>.</param>
        /// <returns>Returns true if the move succeed, false otherwise.</returns>
        /// <remarks>
        /// Use the <b>Level</b> and <b>Position</b> properties to insert the node as a
        /// child of another node.
        /// </remarks>
        public bool Move(NodeMoveEnum MoveTo, Node TargetNode)
        {
            RowCollection rows = _row._coll._grid._rows;
            switch (MoveTo)
            {
                case NodeMoveEnum.In:
                    {
                        // get destination
                        int destRow = GetNodeRow(NodeTypeEnum.PreviousSibling);
                        // The previous sibling becomes the new parent, so a node without one
                        // cannot move in.
                        if (destRow < 0) return false; // already at top
                        Point rg = GetRowSpan();
                        destRow = rg.X;

                        // move children one level in
                        for (; destRow <= rg.Y && rg.Y > -1; destRow++)
                        {
                            if (rows[destRow].IsNode)
                            {
                                // Descendant levels change directly; only the final Level change
                                // goes through the setter that marks the rows dirty and repaints.
                                // The rg.Y guard skips the loop when there are no descendants.
                                rows[destRow]._nodeLevel++;
                            }
                        }
                        this.Level++;

                    }
                    break;

                case NodeMoveEnum.Out:
                    {
                        // get destination
                        int destRow = GetNodeRow(NodeTypeEnum.Parent);
                        // A node without a parent cannot move out.
                        if (destRow < 0) return false; // already at top
                        Point rg = GetRowSpan();
                        destRow = rg.X;

                        // move children one level out
                        for (; destRow <= rg.Y && rg.Y > -1; destRow++)
                        {
                            if (rows[destRow].IsNode)
                            {
                                rows[destRow]._nodeLevel--;
                            }
                        }
                        this.Level--;
                    }
                    break;

                case NodeMoveEnum.Up:
                case NodeMoveEnum.First:
                    {
                        // find destination
                        int destRow = MoveTo == NodeMoveEnum.Up
                            ? GetNodeRow(NodeTypeEnum.PreviousSibling)
                            : GetNodeRow(NodeTypeEnum.FirstSibling);
                        if (destRow < 0) return false; // already at top

                        // get rows to move
                        Point rg = GetRowSpan();
                        // The move covers this node's row through its last descendant; a node with
                        // none moves alone.
                        rg.X = _row.SafeIndex;
                        if (rg.Y < 0)
                            rg.Y = rg.X;
                        int count = rg.Y - rg.X + 1;

                        // move
                        rows.MoveRange(rg.X, count, destRow);
                        break;
                    }
                case NodeMoveEnum.Down:
                case NodeMoveEnum.Last:
                    {
                        // find destination
                        int destRow = MoveTo == NodeMoveEnum.Down
                            ? GetNodeRow(NodeTypeEnum.NextSibling)
                            : GetNodeRow(NodeTypeEnum.LastSibling);
                        // For the last sibling, LastSibling returns its own row, so Last moves the
                        // rows onto their own position and still returns true.
                        if (destRow < 0) return false; // already at bottom
                            Point rg = rows[destRow].Node.GetRowSpan();
                        // The destination is just past the target sibling's whole subtree, so this
                        // node lands after it rather than splitting it.
                        destRow = rg.Y < 0 ? destRow + 1 : rg.Y + 1;

                        // get rows to move
                        rg = GetRowSpan();
                        rg.X = _row.SafeIndex;
                        if (rg.Y < 0)
                            rg.Y = rg.X;
                        int count = rg.Y - rg.X + 1;

                        // update destRow
                        destRow -= count;

                        // move rows
                        rows.MoveRange(rg.X, count, destRow);
                        break;
                    }
                case NodeMoveEnum.ChildOf:
                    {
                    if (TargetNode == null)
                        throw new ArgumentException("Need target node argument for this type of move.");

                    // don't drop this node or this parent to itself
                    if (TargetNode._row == this._row)
                        return false;

                    // don't drop this node on it's parent (too easy to do accidentally)
                    Node parent = GetNode(NodeTypeEnum.Parent);
                    if (parent != null && TargetNode._row == parent._row)
                        return false;
                    // src.Position, src + child nodes
                    Point srcrows = GetRowSpan();
                    srcrows.X = _row.SafeIndex;
                    if (srcrows.Y < 0)
                        srcrows.Y = srcrows.X;

                    // get dest.Position (after target node)
                    int dest = TargetNode._row.SafeIndex + 1;

                    // don't drop this node on it's children (the target row is dest - 1)
                    if (dest > srcrows.X && dest <= srcrows.Y + 1)
                        return false;

                    // get new levels for the moved rows
                    short levelAdj = (short)((TargetNode.Level + 1) - Level);
                    for (int i = srcrows.X; i <= srcrows.Y; i++) 
                        if (rows[i].IsNode)
                            rows[i]._nodeLevel += levelAdj;
                    
                    // do the dirty deed
                    int count = srcrows.Y - srcrows.X + 1;
                    if (srcrows.X < dest) // moving dest forward, so subtract rows moved
                        dest -= count;
                    rows.MoveRange(srcrows.X, count, dest);
                    break;
                    }
            }
            return true;
        }

		/// <summary>Expands all the nodes above this one in the tree then makes sure this node is visible (same as Expand All + ShowCell).</summary>
		/// <remarks>Use this method to scroll the grid to a node that is deeply nested in the structure.</remarks>
        public void EnsureVisible()
		{
			// expand all parent nodes
			Node p; for (p = GetNode(NodeTypeEnum.Parent); p != null; p = p.GetNode(NodeTypeEnum.Parent))
				if (p.Collapsed)
					p.Collapsed = false;

			// scroll to this node
			GridModel g = _row._coll._grid;
			int rowIndex = _row.SafeIndex;
			int colIndex = g._tree.Column;
			// Ancestors are expanded first, because a row under a collapsed ancestor is hidden.
			g.NotifyViews(GridChangedTypeEnum.EnsureVisible, rowIndex, colIndex);
		}

		/// <summary>Ensures this node is visible, then selects it.</summary>
        public void Select()
        {
			// make sure we can get to this row
			EnsureVisible();

			// select this row
			GridModel g = _row._coll._grid;
			int rowIndex = _row.SafeIndex;
			int colIndex = g._tree.Column;
			g.NotifyViews(GridChangedTypeEnum.Select, rowIndex, colIndex);
		}

		/// <summary>Sorts this node and all its children.</summary>
		/// <param name="order"><see cref="SortFlags"/> value indicating sort order (ascending/descending).</param>
		/// <param name="col1">First column to sort (used for multi-column sorting).</param>
		/// <param name="col2">Last column to sort (used for multi-column sorting).</param>
		public void Sort(SortFlags order, int col1, int col2) {
			// Only the direct children are reordered; each keeps its own children in their current
			// order. A node without child nodes is left as is.
			Node n = GetNode(NodeTypeEnum.FirstChild);
			if (n != null) 
				SortSiblings(n, order, col1, col2);
		}

		/// <summary>Sorts this node and all its children.</summary>
		/// <param name="order"><see cref="SortFlags"/> value indicating sort order.</param>
		public void Sort(SortFlags order) {
			GridModel g = _row._coll._grid;
			int col = g._tree.Column;
			Sort(order, col, col);
		}

        internal Point GetRowSpan()
        {
            return GetRowSpan(_row._coll._grid, _row.SafeIndex);

        }
		/// <summary>
		/// Returns the rows holding this node's descendants as (first, last), or (-1, -1) when the
		/// row is not a node or has nothing under it. With subtotals above the data the descendants
		/// follow the node; otherwise they precede it, and the scan stops at rows.Fixed. The span
		/// ends before the next node whose level is not deeper. Example, above data: a node at row
		/// 3 level 1, rows 4 and 5 plain data, and row 6 a node at level 1 gives (4, 5).
		/// </summary>
		internal static Point GetRowSpan(GridModel g, int index) {
			Point rg = new Point(-1, -1);
			RowCollection rows = g._rows;

			// sanity
			if (!rows[index].IsNode)
				return rg;

			// iterate over descendants
			if (g._subtotPos == SubtotalPositionEnum.AboveData) {

				// root node
				if (index >= rows.Count - 1)
					return rg;

				int level = rows[index]._nodeLevel;
				if (rows[index + 1].IsNode && rows[index + 1]._nodeLevel <= level)
					return rg;

				rg.X = rg.Y = index + 1;
				for (int i = rg.X; i < rows.Count; i++) {
					if (rows[i].IsNode && rows[i]._nodeLevel <= level)
						return rg;
					rg.Y = i;
				}
			} else {

				// root node
				if (index <= rows.Fixed)
					return rg;

				int level = rows[index]._nodeLevel;
				if (rows[index - 1].IsNode && rows[index - 1]._nodeLevel <= level)
					return rg;

				rg.X = rg.Y = index - 1;
				for (int i = rg.X; i >= rows.Fixed; i--) {
					if (rows[i].IsNode && rows[i]._nodeLevel <= level)
						return rg;
					rg.X = i;
				}
			}

			// done
			return rg;
		}

		#region ** internal

		/// <summary>
		/// With root set, returns the nearest ancestor whose level equals the collection's minimum
		/// node level; otherwise the nearest node with a lower level. Scans up when subtotals are
		/// above data, down otherwise, and gives -1 when none exists.
		/// </summary>
		internal int GetParentRow(bool root) {
			GridModel g = _row._coll._grid;
			RowCollection rows = g._rows;
			int level = _row._nodeLevel;
			if (g.SubtotalPosition == SubtotalPositionEnum.AboveData) {
				for (int i = _row.SafeIndex - 1; i >= 0; i--) {
					if (rows[i].IsNode) {
						int nextLevel = rows[i]._nodeLevel;
						if (nextLevel < level) {
							if (!root) return i;
							if (nextLevel == rows._minNodeLevel)
								return i;
						}
					}
				}
			} else {
				for (int i = _row.SafeIndex + 1; i < rows.Count; i++) {
					if (rows[i].IsNode) {
						int nextLevel = rows[i]._nodeLevel;
						if (nextLevel < level) {
							if (!root) return i;
							if (nextLevel == rows._minNodeLevel)
								return i;
						}
					}
				}
			}

			// not found
			return -1;
		}
		/// <summary>
		/// Every node in the span is deeper than this node, so level &lt;= this level + 1 matches
		/// only direct children. Returns -1 when child is past the last one.
		/// </summary>
		internal int GetChildRow(int child) {
			RowCollection rows = _row._coll._grid._rows;
			int level = _row._nodeLevel + 1;
			Point rg = this.GetRowSpan();
			if (rg.X < 0)
				return -1;
			for (int i = rg.X; i <= rg.Y; i++) {
				if (rows[i].IsNode) {
					int nextLevel = rows[i]._nodeLevel;
					if (nextLevel <= level) {
						if (child == 0) return i;
						child--;
					}
				}
			}

			// not found
			return -1;
		}
		/// <summary>
		/// Looks for a node at the same level, stopping at any shallower node, which ends the
		/// parent's children. Next and Previous return the nearest match or -1; First and Last
		/// return the furthest match before that stop. LastSibling starts at this row, so the last
		/// sibling gets its own index, while FirstSibling starts above it and gives -1 for the
		/// first sibling. These scans run the same direction whatever the subtotal position.
		/// </summary>
		internal int GetSiblingRow(NodeTypeEnum Position) {
			RowCollection rows = _row._coll._grid._rows;
			int level = _row._nodeLevel;
			int n = _row.SafeIndex;

			// initialize candidate last/first sibling indices
			int siblingRow = -1;
			int i;

			switch (Position) {
				case NodeTypeEnum.NextSibling:
					for (i = n + 1; i < rows.Count; i++) {
						if (rows[i].IsNode) {
							int nextLevel = rows[i]._nodeLevel;
							if (nextLevel <= level) {
								if (nextLevel < level) {
									return -1;
								}
								return i;
							}
						}
					}
					break;

				case NodeTypeEnum.PreviousSibling:
					for (i = n - 1; i >= 0; i--) {
						if (rows[i].IsNode) {
							int nextLevel = rows[i]._nodeLevel;
							if (nextLevel <= level) {
								if (nextLevel < level) {
									return -1;
								}
								return i;
							}
						}
					}
					break;

				case NodeTypeEnum.FirstSibling:
					for (i = n - 1; i >= 0; i--) {
						if (rows[i].IsNode) {
							int nextLevel = rows[i]._nodeLevel;
							if (nextLevel <= level) {
								if (nextLevel < level) {
									return siblingRow;
								}
								siblingRow = i;
							}}
					}
					return siblingRow;

				case NodeTypeEnum.LastSibling:
					for (i = n; i < rows.Count; i++) {
						if (rows[i].IsNode) {
							int nextLevel = rows[i]._nodeLevel;
							if (nextLevel <= level) {
								if (nextLevel < level) {
									return siblingRow;
								}
								siblingRow = i;
							}
						}
					}
					return siblingRow;
			}

			// not found
			return -1;
		}
		internal int GetNodeRow(NodeTypeEnum Position) {
			int row = -1;

			switch (Position) {
				case NodeTypeEnum.Root:
					row = GetParentRow(true);
					break;
				case NodeTypeEnum.Parent:
					row = GetParentRow(false);
					break;
				case NodeTypeEnum.FirstChild:
					row = GetChildRow(0);
					break;
				case NodeTypeEnum.LastChild:
					// For a node without children this asks for child -1, which GetChildRow never
					// matches, so the result is -1.
					row = GetChildRow(Children - 1);
					break;
				case NodeTypeEnum.FirstSibling:
					row = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.LastSibling:
					row = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.NextSibling:
					row = GetSiblingRow(Position);
					break;
				case NodeTypeEnum.PreviousSibling:
					row = GetSiblingRow(Position);
					break;
			}

			return row;
		}
		internal static void SortSiblings(Node nd, SortFlags order, int col1, int col2) {

			// prepare
			GridModel g = nd.Row._coll._grid;
			g.AssertNotBound();
			System.Collections.ArrayList sorted = new System.Collections.ArrayList();
			// Collects the start node and every sibling after it; Sort passes the first child, so
			// this gathers all direct children.
			for ( ; nd != null; nd = nd.GetNode(NodeTypeEnum.NextSibling))
				sorted.Add(nd.Row);

			// sort
			GridRowComparer c = new GridRowComparer(g, order, col1, col2);
			sorted.Sort(c);

			// move nodes (backwards)
			for (int i = sorted.Count - 1; i >= 0 ; i--) {
				nd = ((Row)sorted[i]).Node;
				nd.Move(NodeMoveEnum.First);
			}
		}

		#endregion
	}

	/// <summary>Base class for rows and columns.</summary>
	/// <remarks>
	/// <para>Rows and columns expose the following properties:</para>
	/// <list type="table">
	///		<listheader><term width="20%">Property</term>
	///			<description>Description.</description></listheader>
	///		<item><term><see cref="Visible"/></term>
	///			<description>Determines whether the row or column is displayed.</description></item>
	///		<item><term><see cref="Selected"/></term>
	///			<description>Determines whether the row or column is selected.</description></item>
	///		<item><term><see cref="AllowDragging"/></term>
	///			<description>Determines whether the row or column can be dragged.</description></item>
	///		<item><term><see cref="AllowResizing"/></term>
	///			<description>Determines whether the row or column can be resized with the mouse.</description></item>
	///		<item><term><see cref="AllowMerging"/></term>
	///			<description>Determines whether cells in the row or column can be merged.</description></item>
	///		<item><term><see cref="AllowEditing"/></term>
	///			<description>Determines whether cells in the row or column can be edited.</description></item>
	///		<item><term><see cref="TextAlign"/></term>
	///			<description>Gets or sets the text alignment in cells.</description></item>
	///		<item><term><see cref="Format"/></term>
	///			<description>Gets or sets the formatting string used to display cell values.</description></item>
	///		<item><term><see cref="DataType"/></term>
	///			<description>Gets or sets the data type of values in the row or column.</description></item>
	///		<item><term><see cref="Style"/></term>
	///			<description>Gets or sets the style used to format cells in the column.</description></item>
	///	</list>
	/// </remarks>
	public abstract class RowCol {

		internal const string QUOTE = "\"", DOUBLEQUOTE = "\"\"";

		// ** object model
		internal int _size;
		internal int _offset;					// offset calculated by RowColCollection
		internal int _dataIndex;				// index in the data (or -1 if not bound)
		internal RowColFlags _flags;			// used for hidden, no resize, etc
		internal RowColCollection _coll;		// parent collection
		internal Type _dataType;				// types are stored in columns
		internal Util.Styles.Style _style;				// the column style
		internal Util.Styles.Style _styleFixed;			// the column fixed style
		internal string _format;				// currency, scientific, etc
		internal string _formatStr;				// cached "{0:" + _format "}"
		internal string _editMask;				// used when editing cells
		internal string _comboList;				// list of items displayed when editing
		internal System.Collections.IDictionary _imageMap;		// string-to-image mapping for columns
		internal System.Collections.IDictionary _dataMap;		// string-to-string mapping for columns
		internal object _userData;				// custom data associated with the row or column

		// ctor
		protected RowCol() {
			// -1 means no explicit size; SizeDisplay then uses the collection's default.
			_size = -1;
		}

		// properties

		/// <summary>Gets or sets a value indicating whether a <see cref="Row"/> or <see cref="Column"/> is displayed.</summary>
		[C1Category("Layout")]
		[C1Description("Visible", "Gets or sets whether a Row or Column is visible.")]
		[DefaultValue(true)]
		public virtual bool Visible {
			get {
				return (_flags & RowColFlags.Hidden) == 0;
			}
			set {
				if (Visible == value)
					return;
				SetFlags(RowColFlags.Hidden, !value);
				SetDirty();
				// Visibility changes the layout, hence GridChanged rather than a plain repaint.
				_coll.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}

		/// <summary>Gets or sets a value indicating whether a <see cref="Row"/> or <see cref="Column"/> is selected.</summary>
		[Browsable(false)]
		public virtual bool Selected {
			get {
				return (_flags & RowColFlags.Selected) != 0;
			}
			set {
				if (Selected == value)
					return;
				SetFlags(RowColFlags.Selected, value);
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets a custom value associated with a row or column.</summary>
		[Browsable(false)]
		public virtual object UserData {
			get {
				return _userData;
			}
			set {
				_userData = value;
			}
		}

		/// <summary>Gets or sets a value indicating whether a <see cref="Row"/> or <see cref="Column"/> can be dragged.</summary>
		[C1Description("Col.AllowDragging", "Gets or sets whether a Row or Column can be dragged with the mouse to a new position.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public virtual bool AllowDragging {
			get {
				return (_flags & RowColFlags.NoDrag) == 0;
			}
			set {
				if (AllowDragging == value)
					return;
				// Drag, resize and edit permissions only affect interaction, so no repaint is
				// requested.
				SetFlags(RowColFlags.NoDrag, !value);
			}
		}

		/// <summary>Gets or sets a value indicating whether a Row or Column can be resized.</summary>
		[C1Description("Col.AllowResizing", "Gets or sets whether a Row or Column can be resized with the mouse.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public virtual bool AllowResizing {
			get {
				return (_flags & RowColFlags.NoResize) == 0;
			}
			set {
				if (AllowResizing == value)
					return;
				SetFlags(RowColFlags.NoResize, !value);
			}
		}

		/// <summary>Gets or sets a value indicating whether cells in a Row or Column can be merged.</summary>
		[C1Description("Col.AllowMerging", "Gets or sets whether cells in a Row or Column can be merged with adjacent cells.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public virtual bool AllowMerging {
			get {
				return (_flags & RowColFlags.Merge) != 0;
			}
			set {
				if (AllowMerging == value)
					return;
				SetFlags(RowColFlags.Merge, value);
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets a value indicating whether cells in a Row or Column can be edited.</summary>
		[C1Description("Col.AllowEditing", "Gets or sets whether cells in a Row or Column can be edited.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public virtual bool AllowEditing {
			get {
				return (_flags & RowColFlags.NoEdit) == 0;
			}
			set {
				if (AllowEditing == value)
					return;
				SetFlags(RowColFlags.NoEdit, !value);
			}
		}

		/// <summary>Gets or sets the data type for a row or column.</summary>
		public virtual Type DataType {
			get {
				return _dataType;
			}
			set {
				// object counts as no data type, so both store null.
				if (value == typeof(object))
					value = null;
				// The alignment and format defaults below apply only when the type actually
				// changes, and they replace whatever alignment was set before.
				if (_dataType == value)
					return;
				_dataType = value;

				// initialize data type-dependent properties
				if (value == typeof(bool) ||
					value == typeof(System.Drawing.Image)) {
					// Writes through StyleNew, so the row or column gets its own style if it had
					// none.
					ImageAlign = ImageAlignEnum.CenterCenter;
				} else if (value == typeof(string)) {
					TextAlign = TextAlignEnum.LeftCenter;
				} else if (value == typeof(DateTime)) {
					TextAlign = TextAlignEnum.LeftCenter;
					Format = "d";
				} else if (value != null && (value.IsAssignableFrom(typeof(int)) || (value.IsPrimitive && value != typeof(char)) || value == typeof(decimal))) {
					TextAlign = TextAlignEnum.RightCenter;
				}

				// no format for non-date columns
				// (formats are shared with detail columns, that's why
				// we don't clear the format of dates when assigning
				// other data types: we want to keep the setting)
				if (Format == "d" && value != typeof(DateTime))
					Format = null;

				// refresh display
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

        /// <summary>Gets or sets the formatting string used to display values in a Row or Column (same as cell.style.format).</summary>
        [C1Description("Format", "Gets or sets the format used to display values in a Row or Column.")]
        [Category("Appearance")]
        public string Format {
            get { return _format; }
            set
            {
                if (_format == value)
                    return;

                _format = value;
                _formatStr = null; // update next time we need it

                if (_format != null && _format.Length > 0)
                {
                    // A value already in composite form, such as "{0:N2}", is cached as it is; a
                    // bare format such as "c" is wrapped to "{0:c}". Null or empty leaves the
                    // cache null.
                    bool str = _format.StartsWith("{") && _format.EndsWith("}") && _format.IndexOf(':') > -1;
                    _formatStr = str ? _format : "{0:" + _format + "}";
                }

                _coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
            }
        }

		/// <summary>Gets or sets the edit mask to be used when editing entries in a Row or Column.</summary>
		/// <remarks>
        /// The edit mask can be a format string (for example {0:c}) or a pipe-delimited list of 
        /// strings (for example {abc|123|def}).
		/// </remarks>
		[C1Description("Col.EditMask", "Gets or sets the edit mask to be used when editing entries in a Row or Column.")]
		[Category("Behavior")]
		public string EditMask {
			get {
				return _editMask;
			}
			set {
				if (_editMask == value)
					return;
				_editMask = value;
			}
		}

		/// <summary>Determines the position of the row or column in the collection of rows or columns.</summary>
		[Browsable(false)]
		public virtual int Index {
			get {
				// IndexOf searches the collection's items, so the cost grows with the item count.
				return _coll._items.IndexOf(this);
			}
		}

		/// <summary>Gets or sets the style applied to a row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle Style {
			get {
				// Each call returns a new CellStyle around this item's style.
				return _style == null ? null : new CellStyle(_style);
			}
			set {
				Util.Styles.Style st = value == null ? null : value._style;
				// Compares the underlying styles, so assigning a wrapper of the same style does
				// not repaint.
				if (st == _style)
					return;
				_style = st;
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>Gets a <see cref="CellStyle"/> object that can be used to change the appearance of a row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle StyleNew {
			get {
				// Creates this item's own style on first use, so merely reading this property
				// allocates one.
				if (_style == null && _coll != null)
					_style = _coll.AddStyle();
				if (_style != null)
					return new CellStyle(_style);
				else
					return null;
			}
		}
		/// <summary>Gets the style that applies to the row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle StyleDisplay {
			get {
				Util.Styles.Style st = _style;
				// Falls back to the collection's Normal style when none is set.
				if (st == null && _coll != null)
					st = _coll.GetStyle(CellStyleEnum.Normal);
				if (st != null)
					return new CellStyle(st);
				else
					return null;
			}
		}

		/// <summary>Gets or sets the style applied to fixed cells in a row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle StyleFixed {
			get {
				return (_styleFixed == null) ? null : new CellStyle(_styleFixed);
			}
			set {
				// Same underlying-style comparison as Style, with null on both sides treated as
				// equal.
				if ((_styleFixed == null && value == null) || (value != null && _styleFixed == value._style))
					return;
				_styleFixed = (value == null) ? null : value._style;
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>Gets a <see cref="CellStyle"/> object that can be used to change the appearance of fixed cells in a row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle StyleFixedNew {
			get {
				if (_styleFixed == null && _coll != null) 
					_styleFixed = _coll.AddStyle();
				if (_styleFixed != null)
					return new CellStyle(_styleFixed);
				else
					return null;
			}
		}
		/// <summary>Gets the style that applies to the fixed cells in the row or column.</summary>
		[Browsable(false)]
		public virtual CellStyle StyleFixedDisplay {
			get {
				Util.Styles.Style st = _styleFixed;
				if (st == null && _coll != null)
					st = _coll.GetStyle(CellStyleEnum.Fixed);
				if (st != null)
					return new CellStyle(st);
				else
					return null;
			}
		}


		/// <summary>Gets or sets the alignment for text in a Row or Column.</summary>
		[DefaultValue(TextAlignEnum.GeneralCenter)]
		[Category("Appearance")]
		[C1Description("Col.TextAlign", "Gets or sets the alignment for text in a Row or Column.")]
		public TextAlignEnum TextAlign {
			get {
				// Reads the effective alignment, which may come from the Normal style; setting
				// writes to this item's own style, creating it if needed.
				return StyleDisplay.TextAlign;
			}
			set {
				StyleNew.TextAlign = value;
			}
		}
		/// <summary>Gets or sets the alignment for text in fixed cells in a <see cref="Row"/> or <see cref="Column"/>.</summary>
		[DefaultValue(TextAlignEnum.GeneralCenter)]
		[Category("Appearance")]
		[C1Description("Col.TextAlignFixed", "Gets or sets the alignment for text in fixed cells in a Row or Column.")]
		public TextAlignEnum TextAlignFixed {
			get {
				return StyleFixedDisplay.TextAlign;
			}
			set {
				StyleFixedNew.TextAlign = value;
			}
		}
		/// <summary>Gets or sets the alignment for images in a Row or Column.</summary>
		[DefaultValue(ImageAlignEnum.LeftCenter)]
		[C1Description("Col.ImageAlign", "Gets or sets the alignment for images in a Row or Column.")]
		[Category("Appearance")]
		public ImageAlignEnum ImageAlign {
			get {
				return StyleDisplay.ImageAlign;
			}
			set {
				StyleNew.ImageAlign = value;
			}
		}

		/// <summary>Gets or sets the dictionary used to map cell values to images in a Row or Column.</summary>
		[Browsable(false)]
		public System.Collections.IDictionary ImageMap {
			get {
				return _imageMap;
			}
			set {
				if (_imageMap == value)
					return;
				_imageMap = value;
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets a value indicating whether a cell will display an image and its ToString value.</summary>
		[Browsable(false)]
		public bool ImageAndText {
			get {
				return (_flags & RowColFlags.ImageAndText) != 0;
			}
			set {
				if (ImageAndText == value)
					return;
				SetFlags(RowColFlags.ImageAndText, value);
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets the dictionary used to map cell values to display values in a Row or Column.</summary>
		[Browsable(false)]
        public System.Collections.IDictionary DataMap
        {
			get {
				return _dataMap;
			}
			set {
				if (_dataMap == value)
					return;
				_dataMap = value;
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Gets or sets the items that appear in the drop-down list shown when a cell in a <see cref="Row"/> or <see cref="Column" /> is being edited.</summary>
		[C1Description("Col.ComboList", "Gets or sets a pipe-delimited list of items used in the list editor for a Row or Column.")]
		[Category("Behavior")]
		public string ComboList {
			get {
				return _comboList;
			}
			set {
				if (_comboList == value) return;
				_comboList = value;
				_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>Clears the contents, style, and/or user data associated with the row or column.</summary>
		[Browsable(false)]
		public virtual void Clear(ClearFlags clear) {
			// user data
			if ((clear & ClearFlags.UserData) != 0) {
				_userData = null;
			}

			// contents
			if ((clear & ClearFlags.Content) != 0) {
				_dataType = null;
				_comboList = _editMask = null;
				_imageMap = _dataMap = null;
			}

			// style
			if ((clear & ClearFlags.Style) != 0) {
				_format = _formatStr = null;
				_style = _styleFixed = null;
			}

			// flags, etc
			_flags = 0;
			_size = -1;
			SetDirty();
		}

		// internals
		internal int Size {
			get {
				return _size;
			}
			set {
				if (this._size == value)
					return;
				_size = value;
				// A size change shifts the offsets of the following items, so the collection goes
				// dirty before the layout notification.
				SetDirty();
				_coll.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}
		/// <summary>
		/// Hidden rows and columns take no space. Otherwise the explicit or default size is clamped
		/// to the collection's minimum and, when the maximum is positive, to that maximum. Example:
		/// default 20, min 5, max 100: a size of -1 shows as 20, 2 as 5, and 250 as 100; with max
		/// 0, 250 stays 250.
		/// </summary>
		internal int SizeDisplay {
			get {
				if (!Visible)
					return 0;
				if (_coll == null) {
					// Without a collection only the explicit size counts, and -1 becomes 0.
					System.Diagnostics.Debug.WriteLine("Col: _coll", "RowCol", GetHashCode().ToString());
					return Math.Max(0, _size);
				}

				int size = _size < 0 ? _coll._defaultSize : _size;
				if (size < _coll._minSize)
					size = _coll._minSize;
				if (_coll._maxSize > 0 && size > _coll._maxSize)
					size = _coll._maxSize;

				return size;
			}
			set {
				// Assigning a display size also makes the item visible.
				Visible = true;
				Size = value;
			}
		}
		internal int Beg {
			get {
				if (_coll == null) {
					System.Diagnostics.Debug.WriteLine("Col: _coll", "RowCol", GetHashCode().ToString());
					return 0;
				}
				// Offsets are computed lazily; a dirty collection recomputes them before one is
				// read.
				if (_coll._dirty)
					_coll.Update();
				return _offset;
			}
		}
		internal int End {
			get {
				// Uses SizeDisplay, so a hidden item has End equal to Beg.
				return Beg + SizeDisplay;
			}
		}
		internal void SetFlags(RowColFlags flags, bool flagsOn) {
			if (flagsOn) _flags |= flags;
			else _flags &= ~flags;
		}
		internal bool ChangeFlags(RowColFlags flags, bool flagsOn) {
			RowColFlags old = _flags;
			if (flagsOn) _flags |= flags;
			else _flags &= ~flags;
			// Reports whether any bit changed, which SetFlags does not.
			return (_flags != old);
		}
		internal void SetDirty() {
			if (_coll != null)
				_coll.SetDirty();
		}
	}
}
