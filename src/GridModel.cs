using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	#region GridModel

	/// <summary>
	/// The grid's data: rows, columns, cells, styles, outline tree and selection. Every change
	/// goes to the control through NotifyViews.
	/// </summary>
	internal class GridModel
	{
		internal RowCollection _rows;
		internal ColumnCollection _cols;
		internal CellStyleCollection _styles;
		internal GridTree _tree;
		internal GridDataSource _dataSource;		// set while bound
		internal SubtotalPositionEnum _subtotPos;
		internal SelectionHandler _sel;
		internal C1FlexGridBase _view;				// the control showing this model
		bool _redraw = true;

		internal GridModel(C1FlexGridBase view)
		{
			_view = view;
			_styles = new CellStyleCollection(this);
			_rows = new RowCollection(this, 50, 1, 18);
			_cols = new ColumnCollection(this, 10, 1, 75);
			_tree = new GridTree(this);
			_sel = new SelectionHandler(this);
		}

		#region Properties

		internal SubtotalPositionEnum SubtotalPosition
		{
			get { return _subtotPos; }
			set
			{
				if (_subtotPos == value)
					return;
				_subtotPos = value;
				_rows.SetDirty();
				NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}

		// false suspends painting; true again repaints
		internal bool Redraw
		{
			get { return _redraw; }
			set
			{
				if (_redraw == value)
					return;
				_redraw = value;
				if (value)
					NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}

		#endregion

		#region Cell data

		// the data source's row and column behind a cell, or false for an unbound cell
		bool GetBoundCell(int row, int col, out int dataRow, out int dataCol)
		{
			dataRow = dataCol = -1;
			if (_dataSource == null)
				return false;
			dataCol = _cols[col].DataIndex;
			if (dataCol > -1)
				dataRow = _rows[row].DataIndex;
			return dataRow > -1;
		}

		internal object GetData(int row, int col)
		{
			int dr, dc;
			if (GetBoundCell(row, col, out dr, out dc))
				return _dataSource.GetValue(dr, dc);
			ArrayList list = _rows[row]._cellData;
			int index = _cols[col]._dataIndex;
			return list != null && index < list.Count ? list[index] : null;
		}

		internal bool SetData(int row, int col, object value)
		{
			return SetData(row, col, value, true);
		}

		internal bool SetData(int row, int col, object value, bool coerce)
		{
			// convert to the column's type; a value that does not convert is refused
			if (coerce && !Coerce(ref value, _cols[col].DataType))
				return false;

			int dr, dc;
			if (GetBoundCell(row, col, out dr, out dc))
				_dataSource.SetValue(dr, dc, value);
			else
			{
				Row r = _rows[row];
				if (r._cellData == null)
					r._cellData = new ArrayList();
				SetSlot(r._cellData, _cols[col]._dataIndex, value);
			}
			NotifyViews(GridChangedTypeEnum.RepaintGrid, row, col);
			return true;
		}

		// store a value in a per-row list, growing it as needed
		static void SetSlot(ArrayList list, int index, object value)
		{
			while (list.Count <= index)
				list.Add(null);
			list[index] = value;
		}

		// convert a value to a type; false if it cannot be done
		static bool Coerce(ref object value, Type type)
		{
			if (type == null || value == null || type.IsInstanceOfType(value))
				return true;
			string s = value as string;
			if (value == DBNull.Value || (s != null && s.Length == 0))
			{
				value = null;
				return true;
			}
			try
			{
				if (type.IsEnum)
					value = s != null ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
				else
				{
					TypeConverter tc = TypeDescriptor.GetConverter(type);
					value = tc.CanConvertFrom(value.GetType())
						? tc.ConvertFrom(null, CultureInfo.CurrentCulture, value)
						: Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		// the text shown in a cell: data map, then format
		internal string GetDataDisplay(int row, int col)
		{
			object value = GetData(row, col);
			if (value == null || value == DBNull.Value)
				return "";
			Column c = _cols[col];
			IDictionary map = c._dataMap != null ? c._dataMap : _rows[row]._dataMap;
			if (map != null && map.Contains(value))
				value = map[value];
			string fmt = c._formatStr != null ? c._formatStr : _rows[row]._formatStr;
			if (fmt != null)
			{
				try
				{
					return String.Format(fmt, value);
				}
				catch (FormatException) {}
			}
			return value == null ? "" : value.ToString();
		}

		// the check, image, style and user data of a cell
		internal CellInfo GetCellInfo(int row, int col, bool create)
		{
			Row r = _rows[row];
			int index = _cols[col]._dataIndex;
			ArrayList list = r._cellInfo;
			if (list != null && index < list.Count && list[index] != null)
				return (CellInfo)list[index];
			if (!create)
				return null;
			if (list == null)
				list = r._cellInfo = new ArrayList();
			CellInfo ci = new CellInfo();
			SetSlot(list, index, ci);
			return ci;
		}

		internal void ClearCell(int row, int col, ClearFlags flags)
		{
			if ((flags & ClearFlags.Content) != 0)
			{
				SetData(row, col, null, false);
				CellInfo ci = GetCellInfo(row, col, false);
				if (ci != null)
				{
					ci._check = CheckEnum.None;
					ci._image = null;
				}
			}
			CellInfo info = GetCellInfo(row, col, false);
			if (info != null)
			{
				if ((flags & ClearFlags.Style) != 0)
					info._style = null;
				if ((flags & ClearFlags.UserData) != 0)
					info._userData = null;
			}
			NotifyViews(GridChangedTypeEnum.RepaintGrid, row, col);
		}

		internal bool IsCellFixed(int row, int col)
		{
			return row < _rows.Fixed || col < _cols.Fixed;
		}

		// a bool cell (or an empty cell of a bool column) is shown as a check box
		internal bool ShowValueAsCheck(int row, int col)
		{
			if (IsCellFixed(row, col))
				return false;
			object value = GetData(row, col);
			return value is bool || ((value == null || value == DBNull.Value) && _cols[col].DataType == typeof(bool));
		}

		internal void SetCellCheck(int row, int col, CheckEnum check)
		{
			GetCellInfo(row, col, true)._check = check;
			NotifyViews(GridChangedTypeEnum.RepaintGrid, row, col);
		}

		// the most specific style of a cell: its own, its row's or column's, else a built-in one
		internal Style GetStyleDisplay(int row, int col)
		{
			CellInfo ci = GetCellInfo(row, col, false);
			if (ci != null && ci._style != null)
				return ci._style;
			bool fix = IsCellFixed(row, col);
			Style builtin = _styles[fix ? CellStyleEnum.Fixed : CellStyleEnum.Normal]._style;
			Row r = _rows[row];
			Column c = _cols[col];
			Style s = fix
				? (r._styleFixed != null ? r._styleFixed : c._styleFixed)
				: (r._style != null ? r._style : c._style);
			if (s == null)
				return builtin;

			// what the style does not set comes from the built-in style of the cells it shows in
			s._parent = builtin;
			return s;
		}

		#endregion

		#region Selection and layout

		internal bool IsCellSelected(int row, int col)
		{
			return _sel.Contains(row, col) || _rows[row].Selected || _cols[col].Selected;
		}

		internal bool IsCellCursor(int row, int col)
		{
			return row == _sel._row && col == _sel._col;
		}

		// the cell in unscrolled grid coordinates
		internal Rectangle GetCellRect(int row, int col)
		{
			Row r = _rows[row];
			Column c = _cols[col];
			return new Rectangle(c.Left, r.Top, c.WidthDisplay, r.HeightDisplay);
		}

		#endregion

		#region Notifications and binding

		internal void NotifyViews(GridChangedTypeEnum action)
		{
			Notify(new GridChangedEventArgs(action));
		}
		internal void NotifyViews(GridChangedTypeEnum action, int row, int col)
		{
			Notify(new GridChangedEventArgs(action, row, col));
		}
		internal void NotifyViews(GridChangedTypeEnum action, int r1, int c1, int r2, int c2)
		{
			Notify(new GridChangedEventArgs(action, r1, c1, r2, c2));
		}
		void Notify(GridChangedEventArgs e)
		{
			if (_view != null)
				_view.OnGridChanged(e);
		}

		internal bool IsDataBound()
		{
			return _dataSource != null;
		}

		internal void AssertNotBound()
		{
			if (IsDataBound())
				throw new InvalidOperationException("Operation not supported when the grid is bound to a data source.");
		}

		#endregion
	}

	#endregion

	#region SelectionHandler

	// the current selection: the cursor cell (_row, _col) and the extended end (_rowSel, _colSel)
	internal class SelectionHandler
	{
		GridModel _grid;
		internal int _row, _col, _rowSel, _colSel;

		internal SelectionHandler(GridModel grid)
		{
			_grid = grid;
			_row = _col = _rowSel = _colSel = -1;
		}

		internal CellRange GetRange()
		{
			return new CellRange(_grid, _row, _col, _rowSel, _colSel);
		}

		internal void Select(int row, int col, int rowSel, int colSel)
		{
			_row = row;
			_col = col;
			_rowSel = rowSel;
			_colSel = colSel;
		}

		internal bool Contains(int row, int col)
		{
			if (_row < 0 || _col < 0)
				return false;
			return row >= Math.Min(_row, _rowSel) && row <= Math.Max(_row, _rowSel) &&
				col >= Math.Min(_col, _colSel) && col <= Math.Max(_col, _colSel);
		}
	}

	#endregion

	#region GridTree

	/// <summary>
	/// The grid's outline tree: which column shows it and how nodes are found.
	/// </summary>
	public class GridTree
	{
		// indentation of one outline level, in pixels
		internal const int Indent = 16;

		GridModel _grid;
		int _column;
		internal bool _cancel;		// set by a BeforeCollapse handler

		internal GridTree(GridModel grid)
		{
			_grid = grid;
		}

		/// <summary>
		/// Gets or sets the column that shows the outline tree (and holds node data and images).
		/// </summary>
		public int Column
		{
			get { return _column; }
			set
			{
				if (_column == value)
					return;
				_column = value;
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		// make a row a node, or a node a plain row
		internal void SetIsNode(Row row, bool isNode)
		{
			row.SetFlags(RowColFlags.IsNode, isNode);
			row.SetDirty();
			_grid.NotifyViews(GridChangedTypeEnum.GridChanged);
		}

		// a node row's node, or the node a data row sits under
		internal Node GetNode(Row row)
		{
			if (row.IsNode)
				return new Node(row);
			RowCollection rows = _grid._rows;
			int index = row.Index;
			if (index < 0)
				return null;
			int step = _grid._subtotPos == SubtotalPositionEnum.AboveData ? -1 : 1;
			for (int i = index + step; i >= rows.Fixed && i < rows.Count; i += step)
			{
				if (rows[i].IsNode)
					return new Node(rows[i]);
			}
			return null;
		}

		// indent space in the tree column (0 in others)
		internal int TreeWidth(int col)
		{
			if (col != _column)
				return 0;
			RowCollection rows = _grid._rows;
			rows.Update();
			return rows._maxNodeLevel < 0 ? 0 : (rows._maxNodeLevel - rows._minNodeLevel + 1) * Indent;
		}

		// indent of a row in the tree column: a node by its level, a data row one level deeper
		// than its node, so that it lines up with the node's text
		internal int GetIndent(int row)
		{
			RowCollection rows = _grid._rows;
			if (row < rows.Fixed)
				return 0;
			Node nd = rows[row].Node;
			if (nd == null)
				return 0;
			int level = nd.Level - rows._minNodeLevel + (nd.Row.Index == row ? 0 : 1);
			return Math.Max(level, 0) * Indent;
		}
	}

	#endregion

	#region GridRowComparer

	// compares two rows by their values in a range of columns
	internal class GridRowComparer : IComparer
	{
		GridModel _grid;
		SortFlags _order;
		int _col1, _col2;

		internal GridRowComparer(GridModel grid, SortFlags order, int col1, int col2)
		{
			_grid = grid;
			_order = order;
			_col1 = Math.Min(col1, col2);
			_col2 = Math.Max(col1, col2);
		}

		public int Compare(object x, object y)
		{
			int r1 = ((Row)x).Index;
			int r2 = ((Row)y).Index;
			for (int c = _col1; c <= _col2; c++)
			{
				int cmp = CompareValues(_grid.GetData(r1, c), _grid.GetData(r2, c));
				if (cmp != 0)
					return _order == SortFlags.Descending ? -cmp : cmp;
			}

			// equal rows keep their order
			return r1.CompareTo(r2);
		}

		// empty values first, then by the values' own order, else by their text
		static int CompareValues(object a, object b)
		{
			bool emptyA = a == null || a == DBNull.Value;
			bool emptyB = b == null || b == DBNull.Value;
			if (emptyA || emptyB)
				return emptyA == emptyB ? 0 : (emptyA ? -1 : 1);
			if (a.GetType() == b.GetType() && a is IComparable)
				return ((IComparable)a).CompareTo(b);
			return String.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
		}
	}

	#endregion
}
