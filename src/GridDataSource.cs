using System;
using System.Collections;
using System.Data;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Joins the grid to a DataTable: bound cells read and write the table's rows, and the
	/// grid's data rows follow the table's rows, whoever adds or removes them.
	/// </summary>
	internal class GridDataSource
	{
		GridModel _grid;
		DataTable _table;
		ArrayList _list;		// the table's live rows, in grid order
		bool _moving;			// true while Move rebuilds a row itself

		internal GridDataSource(GridModel grid, DataTable table)
		{
			_grid = grid;
			_table = table;
			_list = new ArrayList();
			foreach (DataRow dr in table.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
					_list.Add(dr);
			}
			_table.RowChanged += new DataRowChangeEventHandler(OnRowChanged);
			_table.RowDeleted += new DataRowChangeEventHandler(OnRowDeleted);
			_table.TableCleared += new DataTableClearEventHandler(OnTableCleared);
		}

		internal DataTable Table
		{
			get { return _table; }
		}

		// number of data rows
		internal int Count
		{
			get { return _list.Count; }
		}

		// stop following the table
		internal void Close()
		{
			_table.RowChanged -= new DataRowChangeEventHandler(OnRowChanged);
			_table.RowDeleted -= new DataRowChangeEventHandler(OnRowDeleted);
			_table.TableCleared -= new DataTableClearEventHandler(OnTableCleared);
		}

		#region Values

		internal object GetValue(int row, int col)
		{
			return row < _list.Count ? ((DataRow)_list[row])[col] : null;
		}

		internal void SetValue(int row, int col, object value)
		{
			((DataRow)_list[row])[col] = value == null ? DBNull.Value : value;
		}

		internal int ColumnIndex(string name)
		{
			return name == null ? -1 : _table.Columns.IndexOf(name);
		}

		#endregion

		#region Insert, remove, move

		// insert a new table row at data row index; returns the grid row that shows it
		internal int InsertAt(int index)
		{
			_table.Rows.InsertAt(_table.NewRow(), TableIndex(index));
			return GridIndex(index);
		}

		// remove table row index
		internal void RemoveAt(int index)
		{
			_table.Rows.Remove((DataRow)_list[index]);
		}

		// put table row from, with its values, at position to; the grid row moves along
		internal void Move(int from, int to)
		{
			int rowFrom = GridIndex(from);
			int rowTo = GridIndex(to);

			DataRow src = (DataRow)_list[from];
			object[] values = src.ItemArray;
			_moving = true;
			try
			{
				_table.Rows.Remove(src);
				_list.RemoveAt(from);
				DataRow dr = _table.NewRow();
				dr.ItemArray = values;
				_table.Rows.InsertAt(dr, TableIndex(to));
				_list.Insert(to, dr);
			}
			finally
			{
				_moving = false;
			}

			RowCollection rows = _grid._rows;
			Row row = rows[rowFrom];
			rows._items.RemoveAt(rowFrom);
			rows._items.Insert(rowTo, row);
			rows.SetDirty();
		}

		// position in the table of data row index
		int TableIndex(int index)
		{
			return index < _list.Count ? _table.Rows.IndexOf((DataRow)_list[index]) : _table.Rows.Count;
		}

		// grid row that shows data row index (the end of the grid past the last one)
		int GridIndex(int index)
		{
			RowCollection rows = _grid._rows;
			rows.Update();
			for (int i = rows.Fixed; i < rows.Count; i++)
			{
				if (rows[i]._dataIndex == index)
					return i;
			}
			return rows.Count;
		}

		#endregion

		#region Table events

		// a row added to the table (here or elsewhere) gets a grid row; a rollback takes an
		// added row out of the table or puts a deleted one back
		void OnRowChanged(object sender, DataRowChangeEventArgs e)
		{
			bool rollback = e.Action == DataRowAction.Rollback;
			if (rollback && e.Row.RowState == DataRowState.Detached)
			{
				Drop(e.Row);
				return;
			}
			if (e.Action != DataRowAction.Add && !(rollback && !_list.Contains(e.Row)))
			{
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
				return;
			}
			if (_moving)
				return;

			// count the live rows before it
			int index = 0;
			foreach (DataRow dr in _table.Rows)
			{
				if (dr == e.Row)
					break;
				if (dr.RowState != DataRowState.Deleted)
					index++;
			}
			int row = GridIndex(index);
			_list.Insert(index, e.Row);
			RowCollection rows = _grid._rows;
			rows._items.Insert(row, new Row(rows));
			rows.SetDirty();
			_grid.NotifyViews(GridChangedTypeEnum.RowAdded, row, -1);
		}

		// a row deleted from the table (here or elsewhere) loses its grid row
		void OnRowDeleted(object sender, DataRowChangeEventArgs e)
		{
			if (!_moving)
				Drop(e.Row);
		}

		// a cleared table leaves no data rows
		void OnTableCleared(object sender, DataTableClearEventArgs e)
		{
			while (_list.Count > 0)
				Drop((DataRow)_list[_list.Count - 1]);
		}

		// take a row that left the table out of the list and the grid
		void Drop(DataRow dr)
		{
			int index = _list.IndexOf(dr);
			if (index < 0)
				return;
			int row = GridIndex(index);
			_list.RemoveAt(index);
			RowCollection rows = _grid._rows;
			rows._items.RemoveAt(row);
			rows.SetDirty();
			_grid.NotifyViews(GridChangedTypeEnum.RowRemoved, row, -1);
		}

		#endregion
	}
}
