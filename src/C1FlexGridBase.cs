using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;
using C1.Util.Localization;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents the method that handles the <see cref="C1FlexGridBase.GridChanged"/> event.
	/// </summary>
	public delegate void GridChangedEventHandler(object sender, GridChangedEventArgs e);

	/// <summary>
	/// Represents the method that handles the BeforeCollapse and AfterCollapse events.
	/// </summary>
	public delegate void RowColEventHandler(object sender, RowColEventArgs e);

	/// <summary>
	/// Arguments of the BeforeCollapse and AfterCollapse events.
	/// </summary>
	public class RowColEventArgs : EventArgs
	{
		/// <summary>The row of the node.</summary>
		public readonly int Row;
		/// <summary>The column, or -1.</summary>
		public readonly int Col;
		/// <summary>Set to true in BeforeCollapse to keep the node as it is.</summary>
		public bool Cancel;

		internal RowColEventArgs(int row, int col)
		{
			Row = row;
			Col = col;
		}
	}

	/// <summary>
	/// The grid control: paints the model's cells, scrolls, keeps the selection and edits cells.
	/// </summary>
	public class C1FlexGridBase : Control
	{
		// size of a check box
		const int CheckSize = 13;

		internal GridModel _grid;
		HScrollBar _hbar;
		VScrollBar _vbar;
		Point _scrollPos;				// negative when scrolled
		HighLightEnum _highLight;
		FocusRectEnum _focusRect;
		Control _editor;				// the open editor, or null
		int _editRow, _editCol;
		ArrayList _editKeys;			// data map keys of a list editor's items

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1FlexGridBase"/> class.
		/// </summary>
		public C1FlexGridBase()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_highLight = HighLightEnum.Always;
			_focusRect = FocusRectEnum.Light;
			_grid = new GridModel(this);
			_grid._styles._font = Font;

			_hbar = new HScrollBar();
			_vbar = new VScrollBar();
			_hbar.Visible = _vbar.Visible = false;
			_hbar.Scroll += new ScrollEventHandler(OnScrollBar);
			_vbar.Scroll += new ScrollEventHandler(OnScrollBar);
			Controls.Add(_hbar);
			Controls.Add(_vbar);

			_grid._sel.Select(Rows.Fixed, Cols.Fixed, Rows.Fixed, Cols.Fixed);
		}

		#endregion

		#region Object model

		/// <summary>
		/// Gets the grid's rows.
		/// </summary>
		[C1Description("Rows", "Gets the collection of rows.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RowCollection Rows
		{
			get { return _grid._rows; }
		}

		/// <summary>
		/// Gets the grid's columns, or sets their layout from a collection made with the public
		/// <see cref="ColumnCollection"/> constructors.
		/// </summary>
		[C1Description("Cols", "Gets the collection of columns.")]
		[TypeConverter(typeof(ColumnCollectionConverter))]
		public ColumnCollection Cols
		{
			get { return _grid._cols; }
			set
			{
				ColumnCollection cols = _grid._cols;
				cols.Count = value.Count;
				cols.Fixed = value.Fixed;
				cols.Frozen = value.Frozen;
				cols.MinSize = value.MinSize;
				cols.MaxSize = value.MaxSize;
				cols.DefaultSize = value.DefaultSize;
				// the column definitions are parsed on the grid's own columns
				cols.ParseString(value._colDef);
			}
		}

		/// <summary>
		/// Gets the outline tree settings.
		/// </summary>
		[C1Description("Tree", "Gets the outline tree settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridTree Tree
		{
			get { return _grid._tree; }
		}

		/// <summary>
		/// Gets or sets whether node rows come above or below their data.
		/// </summary>
		[C1Description("SubtotalPosition", "Gets or sets whether node rows come above or below their data.")]
		[DefaultValue(SubtotalPositionEnum.AboveData)]
		public SubtotalPositionEnum SubtotalPosition
		{
			get { return _grid.SubtotalPosition; }
			set { _grid.SubtotalPosition = value; }
		}

		/// <summary>
		/// Gets or sets when selected cells are highlighted.
		/// </summary>
		[C1Description("HighLight", "Gets or sets when selected cells are highlighted.")]
		[DefaultValue(HighLightEnum.Always)]
		public HighLightEnum HighLight
		{
			get { return _highLight; }
			set { _highLight = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the focus rectangle drawn on the cursor cell.
		/// </summary>
		[C1Description("FocusRect", "Gets or sets the focus rectangle drawn on the cursor cell.")]
		[DefaultValue(FocusRectEnum.Light)]
		public FocusRectEnum FocusRect
		{
			get { return _focusRect; }
			set { _focusRect = value; Invalidate(); }
		}

		/// <summary>
		/// Gets the open cell editor, or null.
		/// </summary>
		[Browsable(false)]
		public Control Editor
		{
			get { return _editor; }
		}

		/// <summary>
		/// Gets or sets whether the grid paints itself (false while making many changes).
		/// </summary>
		[Browsable(false)]
		public bool Redraw
		{
			get { return _grid.Redraw; }
			set { _grid.Redraw = value; }
		}

		/// <summary>
		/// Occurs when the grid's contents or layout change.
		/// </summary>
		public event GridChangedEventHandler GridChanged;

		/// <summary>
		/// Occurs before a node collapses or expands; set Cancel to keep it as it is.
		/// </summary>
		public event RowColEventHandler BeforeCollapse;

		/// <summary>
		/// Occurs after a node collapsed or expanded.
		/// </summary>
		public event RowColEventHandler AfterCollapse;

		#endregion

		#region Data

		/// <summary>
		/// Gets the value of a cell.
		/// </summary>
		public object GetData(int row, int col)
		{
			return _grid.GetData(row, col);
		}

		/// <summary>
		/// Gets the text a cell shows.
		/// </summary>
		public string GetDataDisplay(int row, int col)
		{
			return _grid.GetDataDisplay(row, col);
		}

		/// <summary>
		/// Gets the text, image and check box a cell shows.
		/// </summary>
		public string GetDataDisplay(int row, int col, out Image img, out CheckEnum chk)
		{
			img = null;
			chk = CheckEnum.None;
			object value = _grid.GetData(row, col);

			// a bool is shown as a check box
			if (_grid.ShowValueAsCheck(row, col))
			{
				chk = value is bool && (bool)value ? CheckEnum.Checked : CheckEnum.Unchecked;
				return "";
			}

			CellInfo ci = _grid.GetCellInfo(row, col, false);
			if (ci != null)
			{
				img = ci._image;
				chk = ci._check;
			}
			if (value is Image)
			{
				img = (Image)value;
				return "";
			}
			string s = _grid.GetDataDisplay(row, col);

			// image map: the image instead of the text, or beside it
			Column c = Cols[col];
			Row r = Rows[row];
			IDictionary map = c._imageMap != null ? c._imageMap : r._imageMap;
			if (map != null && value != null && map.Contains(value))
			{
				img = map[value] as Image;
				if (!c.ImageAndText && !r.ImageAndText)
					s = "";
			}
			return s;
		}

		// the style a cell is drawn with
		internal Style GetStyleDisplay(int row, int col)
		{
			return _grid.GetStyleDisplay(row, col);
		}

		/// <summary>
		/// Sets the value of a cell, converted to the column's data type.
		/// </summary>
		/// <returns>False if the value does not convert (nothing is stored).</returns>
		public bool SetData(int row, int col, object data)
		{
			return SetData(row, col, data, true);
		}

		/// <summary>
		/// Sets the value of a cell.
		/// </summary>
		/// <returns>False if the value does not convert (nothing is stored).</returns>
		public virtual bool SetData(int row, int col, object data, bool coerce)
		{
			return _grid.SetData(row, col, data, coerce);
		}

		/// <summary>
		/// Sets the value of every cell of a range.
		/// </summary>
		/// <returns>False if the value did not convert for some cell.</returns>
		public bool SetData(CellRange rg, object data, bool coerce)
		{
			rg.Normalize();
			bool ok = true;
			for (int r = rg.r1; r <= rg.r2; r++)
			{
				for (int c = rg.c1; c <= rg.c2; c++)
				{
					if (!_grid.SetData(r, c, data, coerce))
						ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Sets the check box of a cell (a bool cell gets the value true for the checked states).
		/// </summary>
		public virtual void SetCellCheck(int row, int col, CheckEnum check)
		{
			if (_grid.ShowValueAsCheck(row, col))
				SetData(row, col, check == CheckEnum.Checked || check == CheckEnum.TSChecked);
			else
				_grid.SetCellCheck(row, col, check);
		}

		/// <summary>
		/// Gets or sets the DataTable the grid shows (null unbinds).
		/// </summary>
		[C1Description("DataSource", "Gets or sets the DataTable the grid shows.")]
		[DefaultValue(null)]
		public DataTable DataSource
		{
			get { return _grid._dataSource == null ? null : _grid._dataSource.Table; }
			set
			{
				FinishEditing(true);
				if (_grid._dataSource != null)
				{
					_grid._dataSource.Close();
					_grid._dataSource = null;
					Rows.SetCount(Rows.Fixed, false);
				}
				if (value != null)
				{
					// a column per table column, a row per table row
					GridDataSource ds = new GridDataSource(_grid, value);
					Cols.Count = Cols.Fixed + value.Columns.Count;
					for (int i = 0; i < value.Columns.Count; i++)
					{
						Column c = Cols[Cols.Fixed + i];
						c.Name = value.Columns[i].ColumnName;
						c.DataType = value.Columns[i].DataType;
						c.Caption = value.Columns[i].ColumnName;
					}
					Rows.SetCount(Rows.Fixed, false);
					Rows.SetCount(Rows.Fixed + ds.Count, false);
					_grid._dataSource = ds;
				}
				_grid.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}

		#endregion

		#region Notifications

		// the model changed: repaint, lay out, raise events
		internal void OnGridChanged(GridChangedEventArgs e)
		{
			switch (e.GridChangedType)
			{
				case GridChangedTypeEnum.RepaintGrid:
				case GridChangedTypeEnum.RowSelected:
				case GridChangedTypeEnum.ColSelected:
					if (e.r1 > -1 && e.c1 > -1)
						Invalidate(new CellRange(_grid, e.r1, e.c1, e.r2 < 0 ? e.r1 : e.r2, e.c2 < 0 ? e.c1 : e.c2));
					else
						Invalidate();
					break;
				case GridChangedTypeEnum.BeforeCollapse:
					_grid._tree._cancel = false;
					if (BeforeCollapse != null)
					{
						RowColEventArgs a = new RowColEventArgs(e.r1, e.c1);
						BeforeCollapse(this, a);
						_grid._tree._cancel = a.Cancel;
					}
					break;
				case GridChangedTypeEnum.AfterCollapse:
					UpdateLayout();
					if (AfterCollapse != null)
						AfterCollapse(this, new RowColEventArgs(e.r1, e.c1));
					break;
				case GridChangedTypeEnum.EnsureVisible:
					ShowCell(e.r1, e.c1);
					break;
				case GridChangedTypeEnum.Select:
					Select(e.r1, e.c1);
					break;
				default:
					UpdateLayout();
					break;
			}
			if (GridChanged != null)
				GridChanged(this, e);
		}

		// the rows or columns changed: keep the selection inside, size the scroll bars, repaint
		void UpdateLayout()
		{
			SelectionHandler sel = _grid._sel;
			sel.Select(ClampIndex(Rows, sel._row), ClampIndex(Cols, sel._col),
				ClampIndex(Rows, sel._rowSel), ClampIndex(Cols, sel._colSel));
			if (!_grid.Redraw)
				return;
			UpdateScrollBars();
			if (_editor != null)
				_editor.Bounds = GetCellRectEditor(_editRow, _editCol);
			Invalidate();
		}

		// an index inside the scrollable part of a collection, or -1 if there is none
		static int ClampIndex(RowColCollection coll, int index)
		{
			if (coll.Fixed >= coll.Count)
				return -1;
			return Math.Max(coll.Fixed, Math.Min(index, coll.Count - 1));
		}

		/// <summary>
		/// Invalidates the area of a range of cells.
		/// </summary>
		public virtual void Invalidate(CellRange rg)
		{
			rg.Normalize();
			if (rg.r1 < 0 || rg.c1 < 0 || rg.r2 >= Rows.Count || rg.c2 >= Cols.Count)
			{
				Invalidate();
				return;
			}
			Rectangle rc = Rectangle.Union(GetCellRectDisplay(rg.r1, rg.c1, false, false),
				GetCellRectDisplay(rg.r2, rg.c2, false, false));
			Invalidate(rc);
		}

		#endregion

		#region Geometry and scrolling

		/// <summary>
		/// Gets or sets the scroll position (negative when scrolled, like AutoScrollPosition).
		/// </summary>
		[Browsable(false)]
		public Point ScrollPosition
		{
			get { return _scrollPos; }
			set
			{
				Size max = GetScrollMax();
				Point pt = new Point(-Math.Max(0, Math.Min(-value.X, max.Width)),
					-Math.Max(0, Math.Min(-value.Y, max.Height)));
				if (pt == _scrollPos)
					return;
				_scrollPos = pt;
				if (_hbar.Visible) _hbar.Value = -pt.X;
				if (_vbar.Visible) _vbar.Value = -pt.Y;
				if (_editor != null)
					_editor.Bounds = GetCellRectEditor(_editRow, _editCol);
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the first scrollable row in view (-1 when none).
		/// </summary>
		[Browsable(false)]
		public int TopRow
		{
			get { return FirstInView(Rows, -_scrollPos.Y); }
		}

		/// <summary>
		/// Gets the last scrollable row in view (-1 when none).
		/// </summary>
		[Browsable(false)]
		public int BottomRow
		{
			get { return LastInView(Rows, TopRow, -_scrollPos.Y + GetViewSize().Height); }
		}

		/// <summary>
		/// Gets the first scrollable column in view (-1 when none).
		/// </summary>
		[Browsable(false)]
		public int LeftCol
		{
			get { return FirstInView(Cols, -_scrollPos.X); }
		}

		/// <summary>
		/// Gets the last scrollable column in view (-1 when none).
		/// </summary>
		[Browsable(false)]
		public int RightCol
		{
			get { return LastInView(Cols, LeftCol, -_scrollPos.X + GetViewSize().Width); }
		}

		// end of the fixed and frozen items
		static int FrozenExtent(RowColCollection coll)
		{
			int n = Math.Min(coll.Fixed + coll.Frozen, coll.Count);
			return n == 0 ? 0 : coll[n - 1].End;
		}

		// end of all items
		static int Extent(RowColCollection coll)
		{
			return coll.Count == 0 ? 0 : coll[coll.Count - 1].End;
		}

		// first scrollable item that shows below the frozen ones at the given scroll offset
		static int FirstInView(RowColCollection coll, int offset)
		{
			int pos = FrozenExtent(coll) + offset;
			for (int i = coll.Fixed + coll.Frozen; i < coll.Count; i++)
			{
				if (coll[i].SizeDisplay > 0 && coll[i].End > pos)
					return i;
			}
			return -1;
		}

		// last scrollable item that starts before the end of the view
		static int LastInView(RowColCollection coll, int first, int end)
		{
			if (first < 0)
				return -1;
			int last = first;
			for (int i = first + 1; i < coll.Count && coll[i].Beg < end; i++)
			{
				if (coll[i].SizeDisplay > 0)
					last = i;
			}
			return last;
		}

		// the client area less the scroll bars
		Size GetViewSize()
		{
			Size sz = ClientSize;
			if (_vbar.Visible) sz.Width -= _vbar.Width;
			if (_hbar.Visible) sz.Height -= _hbar.Height;
			return sz;
		}

		// how far the content can scroll
		Size GetScrollMax()
		{
			Size view = GetViewSize();
			return new Size(Math.Max(0, Extent(Cols) - view.Width), Math.Max(0, Extent(Rows) - view.Height));
		}

		// show the scroll bars the content needs
		void UpdateScrollBars()
		{
			Size client = ClientSize;
			int w = Extent(Cols), h = Extent(Rows);
			bool needH = w > client.Width;
			bool needV = h > client.Height - (needH ? SystemInformation.HorizontalScrollBarHeight : 0);
			needH = w > client.Width - (needV ? SystemInformation.VerticalScrollBarWidth : 0);
			_vbar.Visible = needV;
			_hbar.Visible = needH;
			Size view = GetViewSize();
			if (needV)
			{
				_vbar.SetBounds(client.Width - _vbar.Width, 0, _vbar.Width, view.Height);
				SetBar(_vbar, h - FrozenExtent(Rows), view.Height - FrozenExtent(Rows));
			}
			if (needH)
			{
				_hbar.SetBounds(0, client.Height - _hbar.Height, view.Width, _hbar.Height);
				SetBar(_hbar, w - FrozenExtent(Cols), view.Width - FrozenExtent(Cols));
			}

			// keep the position inside the new range
			Point pt = _scrollPos;
			_scrollPos = Point.Empty;
			ScrollPosition = pt;
		}

		// range of a scroll bar over the scrollable content
		static void SetBar(ScrollBar bar, int content, int view)
		{
			bar.Minimum = 0;
			bar.Maximum = Math.Max(content - 1, 0);
			bar.LargeChange = Math.Max(view, 1);
			bar.SmallChange = 16;
		}

		void OnScrollBar(object sender, ScrollEventArgs e)
		{
			if (sender == _vbar)
				ScrollPosition = new Point(_scrollPos.X, -e.NewValue);
			else
				ScrollPosition = new Point(-e.NewValue, _scrollPos.Y);
		}

		/// <summary>
		/// Scrolls the grid so that a cell is in view.
		/// </summary>
		internal void ShowCell(int row, int col)
		{
			if (row < 0 || col < 0 || row >= Rows.Count || col >= Cols.Count)
				return;
			Size view = GetViewSize();
			Point pt = _scrollPos;
			if (row >= Rows.Fixed + Rows.Frozen)
				pt.Y = ScrollInto(pt.Y, Rows[row].Beg, Rows[row].End, FrozenExtent(Rows), view.Height);
			if (col >= Cols.Fixed + Cols.Frozen)
				pt.X = ScrollInto(pt.X, Cols[col].Beg, Cols[col].End, FrozenExtent(Cols), view.Width);
			ScrollPosition = pt;
		}

		// scroll position that shows the span beg..end between frozen and view
		static int ScrollInto(int scroll, int beg, int end, int frozen, int view)
		{
			if (end + scroll > view)
				scroll = view - end;
			if (beg + scroll < frozen)
				scroll = frozen - beg;
			return scroll;
		}

		// the cell on the screen; clipping keeps a scrollable cell out of the frozen area
		internal virtual Rectangle GetCellRectDisplay(int row, int col, bool clipHorz, bool clipVert)
		{
			if (row < 0 || col < 0 || row >= Rows.Count || col >= Cols.Count)
				return Rectangle.Empty;
			Rectangle rc = _grid.GetCellRect(row, col);
			if (row >= Rows.Fixed + Rows.Frozen)
			{
				rc.Y += _scrollPos.Y;
				int top = FrozenExtent(Rows);
				if (clipVert && rc.Y < top)
				{
					rc.Height = Math.Max(0, rc.Bottom - top);
					rc.Y = top;
				}
			}
			if (col >= Cols.Fixed + Cols.Frozen)
			{
				rc.X += _scrollPos.X;
				int left = FrozenExtent(Cols);
				if (clipHorz && rc.X < left)
				{
					rc.Width = Math.Max(0, rc.Right - left);
					rc.X = left;
				}
			}
			return rc;
		}

		// where the editor of a cell goes
		internal virtual Rectangle GetCellRectEditor(int row, int col)
		{
			return GetCellRectDisplay(row, col, true, true);
		}

		#endregion

		#region Painting

		/// <summary>
		/// Paints the fixed and frozen rows, then the scrollable rows in view.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!_grid.Redraw)
				return;
			using (Brush br = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(br, e.ClipRectangle);
			int rowTop = Math.Min(Rows.Fixed + Rows.Frozen, Rows.Count);
			for (int r = 0; r < rowTop; r++)
				DrawRow(e, r);
			ExcludeClip(e.Graphics, new Rectangle(0, 0, ClientSize.Width, FrozenExtent(Rows)));
			int top = TopRow;
			if (top > -1)
			{
				int bottom = BottomRow;
				for (int r = top; r <= bottom; r++)
					DrawRow(e, r);
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// Paints one row: its fixed and frozen cells, then its scrollable cells in view.
		/// </summary>
		protected virtual void DrawRow(PaintEventArgs e, int row)
		{
			if (Cols.Count == 0 || Rows[row].HeightDisplay == 0)
				return;
			int c;
			int colLeft = Math.Min(Cols.Fixed + Cols.Frozen, Cols.Count);
			for (c = 0; c < colLeft; c = DrawCell(e, row, c) + 1) ;

			// keep scrolled cells off the frozen columns
			if (colLeft > 0)
			{
				Rectangle rc = GetCellRectDisplay(row, 0, false, false);
				rc.Width = FrozenExtent(Cols);
				ExcludeClip(e.Graphics, rc);
			}
			if (LeftCol > -1 && RightCol > -1)
			{
				for (c = LeftCol; c <= RightCol; c = DrawCell(e, row, c) + 1) ;
			}
		}

		/// <summary>
		/// Paints one cell and returns the last column it painted.
		/// </summary>
		protected virtual int DrawCell(PaintEventArgs e, int row, int col)
		{
			Rectangle r = GetCellRectDisplay(row, col, false, false);
			if (r.Width <= 0 || r.Height <= 0 || !r.IntersectsWith(e.ClipRectangle))
				return col;
			Image img;
			CheckEnum chk;
			string s = GetDataDisplay(row, col, out img, out chk);
			DrawCell(e.Graphics, row, col, GetStyleDisplay(row, col), r, s, img, chk);
			return col;
		}

		// paint a cell's content in a rectangle (the merged range's for a merged cell)
		internal void DrawCell(Graphics g, int row, int col, Style s, Rectangle r, string text, Image img, CheckEnum chk)
		{
			bool fix = _grid.IsCellFixed(row, col);
			bool hi = IsCellHighlighted(row, col);
			using (Brush br = new SolidBrush(hi ? SystemColors.Highlight : s.BackColor))
				g.FillRectangle(br, r);
			Color line = fix ? SystemColors.ControlDark : SystemColors.ControlLight;
			using (Pen pen = new Pen(line))
			{
				g.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
				g.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
			}

			// outline button
			Rectangle rc = GetContentRect(row, col, r);
			Rectangle btn = GetNodeButtonRect(row, col, r);
			if (!btn.IsEmpty)
			{
				g.FillRectangle(SystemBrushes.Window, btn);
				g.DrawRectangle(SystemPens.ControlDark, btn);
				int my = btn.Top + btn.Height / 2;
				g.DrawLine(SystemPens.ControlText, btn.Left + 2, my, btn.Right - 2, my);
				if (Rows[row].Node.Collapsed)
				{
					int mx = btn.Left + btn.Width / 2;
					g.DrawLine(SystemPens.ControlText, mx, btn.Top + 2, mx, btn.Bottom - 2);
				}
			}

			// check box
			if (chk != CheckEnum.None)
			{
				Rectangle cb = AlignRect(rc, new Size(CheckSize, CheckSize), (int)s.ImageAlign);
				g.FillRectangle(chk == CheckEnum.TSGrayed ? SystemBrushes.Control : SystemBrushes.Window, cb);
				g.DrawRectangle(SystemPens.ControlDarkDark, cb);
				if (chk == CheckEnum.Checked || chk == CheckEnum.TSChecked || chk == CheckEnum.TSGrayed)
				{
					g.DrawLine(SystemPens.ControlText, cb.Left + 3, cb.Top + 6, cb.Left + 5, cb.Top + 9);
					g.DrawLine(SystemPens.ControlText, cb.Left + 5, cb.Top + 9, cb.Left + 10, cb.Top + 3);
				}
				ShrinkPast(ref rc, cb);
			}

			// image
			if (img != null)
			{
				Rectangle ir = AlignRect(rc, img.Size, (int)s.ImageAlign);
				g.DrawImage(img, ir);
				if (text.Length > 0)
					ShrinkPast(ref rc, ir);
			}

			// text
			if (text.Length > 0)
			{
				int align = (int)s.TextAlign;
				int horz = align / 3;
				if (horz == 3)
				{
					// general: numbers right, everything else left
					object value = GetData(row, col);
					horz = value != null && value.GetType().IsPrimitive && !(value is bool) || value is decimal ? 2 : 0;
				}
				using (StringFormat sf = new StringFormat())
				using (Brush br = new SolidBrush(hi ? SystemColors.HighlightText : s.ForeColor))
				{
					sf.Alignment = (StringAlignment)horz;
					sf.LineAlignment = (StringAlignment)(align % 3);
					g.DrawString(text, s.Font, br, rc, sf);
				}
			}

			// focus rectangle on the cursor cell
			if (_focusRect != FocusRectEnum.None && Focused && _editor == null && IsCellCursor(row, col))
				ControlPaint.DrawFocusRectangle(g, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1));
		}

		// a box of the given size placed in a rectangle by an alignment (left/center/right x top/center/bottom)
		static Rectangle AlignRect(Rectangle rc, Size sz, int align)
		{
			int horz = align / 3, vert = align % 3;
			int x = rc.X + (rc.Width - sz.Width) * horz / 2;
			int y = rc.Y + (rc.Height - sz.Height) * vert / 2;
			return new Rectangle(x, y, sz.Width, sz.Height);
		}

		// take the space of a box at the left or right of a rectangle away from it
		static void ShrinkPast(ref Rectangle rc, Rectangle box)
		{
			if (box.X == rc.X)
			{
				int w = box.Width + Style.Margin;
				rc.X += w;
				rc.Width -= w;
			}
			else if (box.Right == rc.Right)
				rc.Width -= box.Width + Style.Margin;
		}

		// the area a cell's content goes in: inside the grid lines and margins, past the tree indent
		Rectangle GetContentRect(int row, int col, Rectangle r)
		{
			Rectangle rc = new Rectangle(r.X + Style.Margin, r.Y + Style.Margin, r.Width - 1 - 2 * Style.Margin, r.Height - 1 - 2 * Style.Margin);
			if (col == Tree.Column && row >= Rows.Fixed)
			{
				int indent = _grid._tree.GetIndent(row);
				if (Rows[row].IsNode)
					indent += GridTree.Indent;
				rc.X += indent;
				rc.Width -= indent;
			}
			return rc;
		}

		// the +/- button of a node with children in the tree column, else empty
		internal Rectangle GetNodeButtonRect(int row, int col, Rectangle r)
		{
			if (col != Tree.Column || row < Rows.Fixed || !Rows[row].IsNode)
				return Rectangle.Empty;
			if (CheckNodeChildren(row, col, Rows[row]._nodeLevel) == 0)
				return Rectangle.Empty;
			int x = r.X + Style.Margin + _grid._tree.GetIndent(row) + (GridTree.Indent - 9) / 2;
			int y = r.Y + (r.Height - 9) / 2;
			return new Rectangle(x, y, 8, 8);
		}

		// the check box of a cell on the screen, else empty
		internal Rectangle GetCheckRect(int row, int col)
		{
			Image img;
			CheckEnum chk;
			GetDataDisplay(row, col, out img, out chk);
			if (chk == CheckEnum.None)
				return Rectangle.Empty;
			Rectangle rc = GetContentRect(row, col, GetCellRectDisplay(row, col, false, false));
			return AlignRect(rc, new Size(CheckSize, CheckSize), (int)GetStyleDisplay(row, col).ImageAlign);
		}

		/// <summary>
		/// Removes a rectangle from the area being painted.
		/// </summary>
		internal void ExcludeClip(Graphics g, Rectangle rc)
		{
			g.ExcludeClip(rc);
		}

		// the number of rows under the node in a row (0 for none)
		internal virtual int CheckNodeChildren(int row, int col, int level)
		{
			Point span = Node.GetRowSpan(_grid, row);
			return span.X < 0 ? 0 : span.Y - span.X + 1;
		}

		/// <summary>
		/// Repaints the grid when it gets the focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <summary>
		/// Repaints the grid when it loses the focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		/// <summary>
		/// Sizes the scroll bars to the new client area.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (_vbar != null)
				UpdateLayout();
		}

		/// <summary>
		/// Gives the cells the new font.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			_grid._styles._font = Font;
			Invalidate();
		}

		#endregion

		#region Selection

		// the current selection
		internal SelectionHandler SelHandler
		{
			get { return _grid._sel; }
		}

		/// <summary>
		/// Makes a cell the cursor cell and scrolls it into view.
		/// </summary>
		public void Select(int row, int col)
		{
			FinishEditing(false);
			_grid._sel.Select(row, col, row, col);
			ShowCell(row, col);
			Invalidate();
		}

		// whether a cell is the cursor cell
		internal virtual bool IsCellCursor(int row, int col)
		{
			return _grid.IsCellCursor(row, col);
		}

		// whether a cell is painted as selected
		internal virtual bool IsCellHighlighted(int row, int col)
		{
			if (_highLight == HighLightEnum.Never)
				return false;
			if (_highLight == HighLightEnum.WithFocus && !Focused)
				return false;
			if (_grid.IsCellFixed(row, col))
				return false;
			if (IsCellCursor(row, col) && ((_focusRect != FocusRectEnum.None && Focused) || _editor != null))
				return false;
			return _grid.IsCellSelected(row, col);
		}

		// move the cursor (or, extending, the far end of the selection) one step
		internal virtual void MoveSelection(MoveCursorEnum move, bool extend)
		{
			CellRange sel = SelHandler.GetRange();
			MoveSelection(move, extend, extend ? sel.r2 : sel.r1, extend ? sel.c2 : sel.c1);
		}

		// one step from row, col: past hidden items, never into the fixed area
		internal void MoveSelection(MoveCursorEnum move, bool extend, int row, int col)
		{
			int r = row, c = col;
			switch (move)
			{
				case MoveCursorEnum.CellUp:
					r = NextItem(Rows, row, -1);
					break;
				case MoveCursorEnum.CellDown:
					r = NextItem(Rows, row, 1);
					break;
				case MoveCursorEnum.CellLeft:
					c = NextItem(Cols, col, -1);
					break;
				case MoveCursorEnum.CellRight:
					c = NextItem(Cols, col, 1);
					break;
				case MoveCursorEnum.CellNext:
				case MoveCursorEnum.CellPrev:
					int step = move == MoveCursorEnum.CellNext ? 1 : -1;
					c = NextItem(Cols, col, step);
					if (c == col)
					{
						// wrap to the next (previous) row
						r = NextItem(Rows, row, step);
						if (r != row)
							c = NextItem(Cols, step > 0 ? Cols.Fixed - 1 : Cols.Count, step);
					}
					break;
			}
			if (r < 0 || c < 0)
				return;
			FinishEditing(false);
			SelectionHandler sel = _grid._sel;
			if (extend)
				sel.Select(sel._row, sel._col, r, c);
			else
				sel.Select(r, c, r, c);
			ShowCell(r, c);
			Invalidate();
		}

		// the next visible scrollable item in a direction, or index itself when there is none
		static int NextItem(RowColCollection coll, int index, int step)
		{
			for (int i = index + step; i >= coll.Fixed && i < coll.Count; i += step)
			{
				if (coll[i].SizeDisplay > 0)
					return i;
			}
			return index;
		}

		#endregion

		#region Editing

		// whether a cell may be edited
		bool CanEdit(int row, int col)
		{
			return row >= 0 && col >= 0 && !_grid.IsCellFixed(row, col) &&
				Rows[row].AllowEditing && Cols[col].AllowEditing;
		}

		// open the editor on a cell: with a typed key, or (force) with the cell's value
		internal virtual bool StartEditing(int row, int col, char key, bool force)
		{
			if (!CanEdit(row, col) || (key == '\0' && !force))
				return false;
			FinishEditing(false);
			_grid._sel.Select(row, col, row, col);
			ShowCell(row, col);

			Column column = Cols[col];
			object value = GetData(row, col);
			string text = key != '\0' ? key.ToString() : (value == null ? "" : value.ToString());
			Control ed;
			_editKeys = null;
			if (column.DataMap != null)
			{
				// a list of the map's entries; the chosen entry's key is stored
				ComboBox cb = new ComboBox();
				cb.DropDownStyle = ComboBoxStyle.DropDownList;
				_editKeys = new ArrayList();
				foreach (DictionaryEntry de in column.DataMap)
				{
					_editKeys.Add(de.Key);
					int i = cb.Items.Add(de.Value == null ? "" : de.Value.ToString());
					if (key != '\0' ? cb.SelectedIndex < 0 && cb.Items[i].ToString().StartsWith(text) : de.Key.Equals(value))
						cb.SelectedIndex = i;
				}
				ed = cb;
			}
			else if (column.ComboList != null && column.ComboList.Length > 0)
			{
				ComboBox cb = new ComboBox();
				cb.Items.AddRange(column.ComboList.Split('|'));
				cb.Text = text;
				ed = cb;
			}
			else if (column.EditMask != null && column.EditMask.Length > 0)
			{
				MaskedTextBox mb = new MaskedTextBox(column.EditMask);
				mb.Text = text;
				ed = mb;
			}
			else
			{
				TextBox tb = new TextBox();
				tb.BorderStyle = BorderStyle.None;
				tb.Text = text;
				tb.SelectionStart = text.Length;
				ed = tb;
			}
			ed.Bounds = GetCellRectEditor(row, col);
			ed.KeyDown += new KeyEventHandler(OnEditorKeyDown);
			ed.Leave += new EventHandler(OnEditorLeave);
			_editRow = row;
			_editCol = col;
			_editor = ed;
			Controls.Add(ed);
			ed.Focus();
			Invalidate();
			return true;
		}

		// a press on a check box toggles it; a double click opens the editor
		internal virtual bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
		{
			if (!CanEdit(row, col))
				return false;
			Rectangle cb = GetCheckRect(row, col);
			if (cb.Contains(ptMouse))
			{
				Image img;
				CheckEnum chk;
				GetDataDisplay(row, col, out img, out chk);
				switch (chk)
				{
					case CheckEnum.Checked: chk = CheckEnum.Unchecked; break;
					case CheckEnum.Unchecked: chk = CheckEnum.Checked; break;
					case CheckEnum.TSChecked: chk = CheckEnum.TSUnchecked; break;
					case CheckEnum.TSUnchecked: chk = CheckEnum.TSGrayed; break;
					default: chk = CheckEnum.TSChecked; break;
				}
				SetCellCheck(row, col, chk);
				return true;
			}
			return dblClick && StartEditing(row, col, '\0', true);
		}

		// close the editor; unless cancelled, its value goes to the cell (a merged range gets it whole)
		internal void FinishEditing(bool cancel)
		{
			Control ed = _editor;
			if (ed == null)
				return;
			_editor = null;
			if (!cancel)
			{
				object value = ed.Text;
				if (_editKeys != null)
				{
					int i = ((ComboBox)ed).SelectedIndex;
					value = i < 0 ? null : _editKeys[i];
				}
				if (value != null)
					SetData(_editRow, _editCol, value);
			}
			bool focus = ed.ContainsFocus;
			ed.Leave -= new EventHandler(OnEditorLeave);
			Controls.Remove(ed);
			ed.Dispose();
			if (focus)
				Focus();
			Invalidate();
		}

		void OnEditorKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				FinishEditing(e.KeyCode == Keys.Escape);
				e.Handled = true;
			}
		}

		void OnEditorLeave(object sender, EventArgs e)
		{
			FinishEditing(false);
		}

		#endregion

		#region AutoSize

		/// <summary>
		/// Sizes every column to its widest content.
		/// </summary>
		public void AutoSizeCols()
		{
			AutoSizeCols(0, 0, Rows.Count - 1, Cols.Count - 1, 0, AutoSizeFlags.None);
		}

		/// <summary>
		/// Sizes columns col1..col2 to their widest content in rows row1..row2.
		/// </summary>
		public void AutoSizeCols(int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
		{
			using (Graphics g = CreateGraphics())
				AutoSizeCols(g, row1, col1, row2, col2, extra, flags);
		}

		/// <summary>
		/// Sizes every row to its tallest content.
		/// </summary>
		public void AutoSizeRows()
		{
			AutoSizeRows(0, 0, Rows.Count - 1, Cols.Count - 1, 0, AutoSizeFlags.None);
		}

		/// <summary>
		/// Sizes rows row1..row2 to their tallest content in columns col1..col2.
		/// </summary>
		public void AutoSizeRows(int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
		{
			using (Graphics g = CreateGraphics())
				AutoSizeRows(g, row1, col1, row2, col2, extra, flags);
		}

		internal virtual void AutoSizeCols(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
		{
			bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
			int common = -1;
			for (int c = col1; c <= col2; c++)
			{
				if (skipHidden && Cols[c].WidthDisplay == 0)
					continue;
				int max = -1;
				int treew = _grid._tree.TreeWidth(c);
				for (int r = row1; r <= row2; r++)
				{
					if (skipHidden && Rows[r].HeightDisplay == 0)
						continue;
					Image img;
					CheckEnum chk;
					string s = GetDataDisplay(r, c, out img, out chk);
					if (img != null || s.Length > 0)
						max = Math.Max(max, GetStyleDisplay(r, c).GetWidth(g, s, img) + treew);
				}
				if ((flags & AutoSizeFlags.SameSize) != 0)
					common = Math.Max(common, max);
				else if (max > -1)
					Cols[c].Width = max + extra;
			}
			if (common > -1)
			{
				for (int c = col1; c <= col2; c++)
					Cols[c].Width = common + extra;
			}
		}

		internal virtual void AutoSizeRows(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
		{
			bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
			int common = -1;
			for (int r = row1; r <= row2; r++)
			{
				if (skipHidden && Rows[r].HeightDisplay == 0)
					continue;
				int max = -1;
				for (int c = col1; c <= col2; c++)
				{
					if (skipHidden && Cols[c].WidthDisplay == 0)
						continue;
					Image img;
					CheckEnum chk;
					string s = GetDataDisplay(r, c, out img, out chk);
					if (img != null || s.Length > 0)
						max = Math.Max(max, GetStyleDisplay(r, c).GetHeight(g, Cols[c].WidthDisplay, s, img));
				}
				if ((flags & AutoSizeFlags.SameSize) != 0)
					common = Math.Max(common, max);
				else if (max > -1)
					Rows[r].Height = max + extra <= Rows.DefaultSize ? -1 : max + extra;
			}
			if (common > -1)
			{
				for (int r = row1; r <= row2; r++)
					Rows[r].Height = common + extra <= Rows.DefaultSize ? -1 : common + extra;
			}
		}

		#endregion

		#region Mouse and keyboard

		// width of the band at a header cell's right or bottom border that resizes it
		const int ResizeEdge = 4;

		// what the held mouse button is doing
		enum MouseAction { None, Select, Resize, Drag, Header }

		MouseAction _mouseAction;
		RowColCollection _mouseColl;	// the rows or the columns resized, dragged or pressed
		int _mouseIndex;				// the row or column in it
		Point _mouseStart;				// where the button went down
		Marquee _marquee;				// shows where a dragged row or column lands

		/// <summary>
		/// Gets the part of the grid at a point of the client area.
		/// </summary>
		public HitTestInfo HitTest(int x, int y)
		{
			int row = ItemAt(Rows, y), col = ItemAt(Cols, x);
			HitTestTypeEnum type = HitTestTypeEnum.None;
			if (row > -1 && col > -1)
			{
				if (row < Rows.Fixed && x >= BegDisplay(Cols, col) + Cols[col].SizeDisplay - ResizeEdge && Cols[col].AllowResizing)
					type = HitTestTypeEnum.ColumnResize;
				else if (col < Cols.Fixed && y >= BegDisplay(Rows, row) + Rows[row].SizeDisplay - ResizeEdge && Rows[row].AllowResizing)
					type = HitTestTypeEnum.RowResize;
				else if (GetNodeButtonRect(row, col, GetCellRectDisplay(row, col, false, false)).Contains(x, y))
					type = HitTestTypeEnum.OutlineTree;	// the tree column may be a fixed one
				else if (col < Cols.Fixed)
					type = HitTestTypeEnum.RowHeader;
				else if (row < Rows.Fixed)
					type = HitTestTypeEnum.ColumnHeader;
				else if (GetCheckRect(row, col).Contains(x, y))
					type = HitTestTypeEnum.Checkbox;
				else
					type = HitTestTypeEnum.Cell;
			}
			return new HitTestInfo(x, y, row, col, type);
		}

		// the item at a position on the screen: fixed and frozen items stay put, the others scroll
		int ItemAt(RowColCollection coll, int pos)
		{
			int scroll = coll == Rows ? _scrollPos.Y : _scrollPos.X;
			return coll.GetItemAt(pos < FrozenExtent(coll) ? pos : pos - scroll);
		}

		// the start of an item on the screen
		int BegDisplay(RowColCollection coll, int index)
		{
			int scroll = coll == Rows ? _scrollPos.Y : _scrollPos.X;
			return coll[index].Beg + (index < coll.Fixed + coll.Frozen ? 0 : scroll);
		}

		/// <summary>
		/// Selects a cell, toggles a check box or a node, or starts a resize, a drag or a header press.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			FinishEditing(false);
			HitTestInfo hit = HitTest(e.X, e.Y);
			bool rows = hit.Type == HitTestTypeEnum.RowResize || hit.Type == HitTestTypeEnum.RowHeader;
			_mouseColl = rows ? (RowColCollection)Rows : Cols;
			_mouseIndex = rows ? hit.Row : hit.Column;
			_mouseStart = new Point(e.X, e.Y);
			_mouseAction = MouseAction.None;
			switch (hit.Type)
			{
				case HitTestTypeEnum.ColumnResize:
				case HitTestTypeEnum.RowResize:
					_mouseAction = MouseAction.Resize;
					break;
				case HitTestTypeEnum.ColumnHeader:
				case HitTestTypeEnum.RowHeader:
					_mouseAction = MouseAction.Header;
					break;
				case HitTestTypeEnum.OutlineTree:
					Node nd = Rows[hit.Row].Node;
					nd.Collapsed = !nd.Collapsed;
					break;
				case HitTestTypeEnum.Cell:
				case HitTestTypeEnum.Checkbox:
					// Shift extends the selection from the cursor
					_mouseAction = MouseAction.Select;
					SelectionHandler sel = _grid._sel;
					if ((ModifierKeys & Keys.Shift) != 0)
						sel.Select(sel._row, sel._col, hit.Row, hit.Column);
					else
						sel.Select(hit.Row, hit.Column, hit.Row, hit.Column);
					Invalidate();
					StartEditing(hit.Row, hit.Column, _mouseStart, false);
					break;
			}
		}

		/// <summary>
		/// Extends the selection, resizes, or drags a row or column while the button is held.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int pos = _mouseColl == Rows ? e.Y : e.X;
			switch (_mouseAction)
			{
				case MouseAction.Select:
					HitTestInfo hit = HitTest(e.X, e.Y);
					if (hit.Row >= Rows.Fixed && hit.Column >= Cols.Fixed)
					{
						SelectionHandler sel = _grid._sel;
						sel.Select(sel._row, sel._col, hit.Row, hit.Column);
						Invalidate();
					}
					break;
				case MouseAction.Resize:
					// the edge follows the mouse
					_mouseColl[_mouseIndex].Size = Math.Max(0, pos - BegDisplay(_mouseColl, _mouseIndex));
					break;
				case MouseAction.Header:
					// a press that moves becomes a drag, if the row or column may be dragged
					int start = _mouseColl == Rows ? _mouseStart.Y : _mouseStart.X;
					if (Math.Abs(pos - start) < SystemInformation.DragSize.Width)
						break;
					_mouseAction = MouseAction.None;
					if (_mouseIndex < _mouseColl.Fixed || !_mouseColl[_mouseIndex].AllowDragging)
						break;
					_mouseAction = MouseAction.Drag;
					if (_marquee == null)
						_marquee = new Marquee(this);
					goto case MouseAction.Drag;
				case MouseAction.Drag:
					// a bar at the edge where the row or column lands
					int to = DropIndex(pos);
					int edge = BegDisplay(_mouseColl, to) + (to > _mouseIndex ? _mouseColl[to].SizeDisplay : 0);
					_marquee.Update(_mouseColl == Rows ? new Rectangle(0, edge - 1, ClientSize.Width, 3) :
						new Rectangle(edge - 1, 0, 3, ClientSize.Height));
					break;
			}
		}

		/// <summary>
		/// Drops a dragged row or column, or sorts by a column header pressed without dragging.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			MouseAction action = _mouseAction;
			_mouseAction = MouseAction.None;
			if (action == MouseAction.Drag)
			{
				_marquee.Reset();
				int to = DropIndex(_mouseColl == Rows ? e.Y : e.X);
				if (to != _mouseIndex)
					_mouseColl.Move(_mouseIndex, to);
			}
			else if (action == MouseAction.Header && _mouseColl == Cols && Cols[_mouseIndex].AllowSorting)
				SortRows(_mouseIndex);
		}

		// where a dragged row or column lands: in the place of the one under the mouse
		int DropIndex(int pos)
		{
			int i = ItemAt(_mouseColl, pos);
			if (i == -100)
				i = _mouseColl.Count - 1;
			return Math.Max(i, _mouseColl.Fixed);
		}

		// sort the scrollable rows by a column, ascending first, then the other way
		void SortRows(int col)
		{
			Column c = Cols[col];
			c.Sort = c.Sort == SortFlags.Ascending ? SortFlags.Descending : SortFlags.Ascending;
			ArrayList list = new ArrayList();
			for (int r = Rows.Fixed; r < Rows.Count; r++)
				list.Add(Rows[r]);
			list.Sort(new GridRowComparer(_grid, c.Sort, col, col));

			// move each row to its place, so that a bound grid reorders its table too
			for (int i = 0; i < list.Count; i++)
			{
				int r = ((Row)list[i]).Index;
				if (r != Rows.Fixed + i)
					Rows.Move(r, Rows.Fixed + i);
			}
		}

		/// <summary>
		/// Opens the editor on the cell double-clicked (a check box toggles).
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			HitTestInfo hit = HitTest(_mouseStart.X, _mouseStart.Y);
			if (hit.Type == HitTestTypeEnum.Cell || hit.Type == HitTestTypeEnum.Checkbox)
				StartEditing(hit.Row, hit.Column, _mouseStart, true);
		}

		/// <summary>
		/// Takes the arrow keys and Tab for moving the cursor.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & ~Keys.Shift)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Tab:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Moves the cursor with the arrow keys and Tab (Shift extends, or goes back with Tab); F2 edits.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			switch (e.KeyCode)
			{
				case Keys.Up:
					MoveSelection(MoveCursorEnum.CellUp, e.Shift);
					break;
				case Keys.Down:
					MoveSelection(MoveCursorEnum.CellDown, e.Shift);
					break;
				case Keys.Left:
					MoveSelection(MoveCursorEnum.CellLeft, e.Shift);
					break;
				case Keys.Right:
					MoveSelection(MoveCursorEnum.CellRight, e.Shift);
					break;
				case Keys.Tab:
					MoveSelection(e.Shift ? MoveCursorEnum.CellPrev : MoveCursorEnum.CellNext, false);
					break;
				case Keys.F2:
					CellRange sel = SelHandler.GetRange();
					StartEditing(sel.r1, sel.c1, '\0', true);
					break;
				default:
					return;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Opens the editor on the cursor cell with the character typed.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || char.IsControl(e.KeyChar))
				return;
			CellRange sel = SelHandler.GetRange();
			e.Handled = StartEditing(sel.r1, sel.c1, e.KeyChar, false);
		}

		#endregion
	}
}
