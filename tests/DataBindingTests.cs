using System;
using System.Collections;
using System.Data;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class DataBindingTests
	{
		// Name a, b, c; Qty 3, empty, 1; rows accepted, so a deleted row stays in the table
		static DataTable Table()
		{
			DataTable t = new DataTable();
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Qty", typeof(int));
			t.Rows.Add("a", 3);
			t.Rows.Add("b", DBNull.Value);
			t.Rows.Add("c", 1);
			t.AcceptChanges();
			return t;
		}

		// the names of the table's live rows, in table order
		static string Names(DataTable t)
		{
			string s = "";
			foreach (DataRow dr in t.Rows)
			{
				if (dr.RowState != DataRowState.Deleted)
					s += dr["Name"];
			}
			return s;
		}

		// bind a table: its columns and rows show, DBNull shows empty, editing a cell writes the table
		[Fact]
		public void BindShowsTableAndEditingWritesIt()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				Assert.Same(t, g.DataSource);
				Assert.Equal(3, g.Cols.Count);
				Assert.Equal(4, g.Rows.Count);
				Assert.Equal("Qty", g.Cols[2].Name);
				Assert.Equal("Qty", g.Cols[2].Caption);
				Assert.Equal(typeof(int), g.Cols[2].DataType);
				Assert.Equal("c", g.GetDataDisplay(3, 1));
				Assert.Equal("", g.GetDataDisplay(2, 2));
				f.Paint().Dispose();

				Assert.True(g.StartEditing(2, 2, '7', false));
				g.FinishEditing(false);
				Assert.Equal(7, t.Rows[1]["Qty"]);
				Assert.False(g.SetData(1, 2, "x"));
				Assert.Equal(3, t.Rows[0]["Qty"]);
				Assert.True(g.SetData(1, 2, null));
				Assert.Equal(DBNull.Value, t.Rows[0]["Qty"]);
			}
		}

		// Rows.Add, Insert, Remove and Move change the table; a data row cannot move into the fixed rows
		[Fact]
		public void RowOperationsChangeTheTable()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				Row r = g.Rows.Add();
				Assert.Same(g.Rows[4], r);
				g.SetData(4, 1, "d");
				g.Rows.Insert(1);
				g.SetData(1, 1, "z");
				Assert.Equal("zabcd", Names(t));
				g.Rows.Remove(2);
				Assert.Equal("zbcd", Names(t));

				r = g.Rows[1];
				g.Rows.Move(1, 3);
				Assert.Equal("bczd", Names(t));
				Assert.Same(r, g.Rows[3]);
				Assert.Equal("z", g.GetData(3, 1));
				g.Rows.Move(4, 1);
				Assert.Equal("dbcz", Names(t));
				Assert.Equal(5, g.Rows.Count);

				Assert.Throws<ArgumentException>(() => g.Rows.Move(1, 0));
				Assert.Throws<ArgumentException>(() => g.Rows.Move(0, 1));
				Assert.Equal("dbcz", Names(t));
			}
		}

		// Rows.Fixed and Cols.Fixed changed while bound keep the data aligned
		[Fact]
		public void FixedChangesKeepDataAligned()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				g.Rows.Fixed = 2;
				g.Cols.Fixed = 2;
				Assert.Equal(5, g.Rows.Count);
				Assert.Equal(4, g.Cols.Count);
				Assert.Equal(-1, g.Rows[1].DataIndex);
				Assert.Equal("a", g.GetData(2, 2));
				Assert.Equal(3, g.GetData(2, 3));
				Assert.Equal("Qty", g.Cols[3].Caption);
				g.Rows.Add();
				g.SetData(5, 2, "d");
				Assert.Equal("abcd", Names(t));

				g.Rows.Fixed = 0;
				g.Cols.Fixed = 0;
				Assert.Equal(4, g.Rows.Count);
				Assert.Equal(2, g.Cols.Count);
				Assert.Equal(0, g.Rows[0].DataIndex);
				Assert.Equal("a", g.GetData(0, 0));
				Assert.Equal("d", g.GetData(3, 0));
			}
		}

		// Column.DataIndex follows the column's name; Row.DataIndex counts data rows only
		[Fact]
		public void DataIndexesFollowNamesAndDataRows()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				Assert.Equal(-1, g.Cols[0].DataIndex);
				g.Cols[2].Name = "Name";
				Assert.Equal(0, g.Cols[2].DataIndex);
				Assert.Equal("b", g.GetData(2, 2));
				g.Cols[2].Name = "Other";
				Assert.Equal(-1, g.Cols[2].DataIndex);
				Assert.True(g.SetData(2, 2, "5"));
				Assert.Equal(5, g.GetData(2, 2));
				Assert.Equal(DBNull.Value, t.Rows[1]["Qty"]);

				g.Rows.InsertNode(2, 0);
				Assert.Equal(-1, g.Rows[2].DataIndex);
				Assert.Equal(1, g.Rows[3].DataIndex);
				Assert.Equal("b", g.GetData(3, 1));
				Assert.Equal("abc", Names(t));
				// a row inserted below the node goes in the table before the data row at that index
				Row r = g.Rows.Insert(4);
				Assert.Same(r, g.Rows[4]);
				Assert.Equal(DBNull.Value, t.Rows[2]["Name"]);
				Assert.Equal("c", g.GetData(5, 1));
			}
		}

		// the AssertNotBound refusals throw while bound and not once unbound
		[Fact]
		public void BoundGridRefusesRangeAndTreeChanges()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = Table();
				Node n = g.Rows.InsertNode(1, 0);
				g.Rows.InsertNode(2, 1);
				Action[] ops = {
					() => g.Rows.Count = 9,
					() => g.Rows.InsertRange(5, 1),
					() => g.Rows.RemoveRange(5, 1),
					() => g.Rows.MoveRange(4, 1, 5),
					() => g.Rows[5].IsNode = true,
					() => n.Sort(SortFlags.Ascending) };
				foreach (Action op in ops)
					Assert.Throws<InvalidOperationException>(op);

				g.DataSource = null;
				Assert.Equal(1, g.Rows.Count);
				n = g.Rows.InsertNode(1, 0);
				g.Rows.InsertNode(2, 1);
				foreach (Action op in ops)
					op();
				Assert.Equal(9, g.Rows.Count);
				Assert.True(g.Rows[5].IsNode);
			}
		}

		// rows added to, deleted from, restored to or cleared from the table elsewhere show in the grid, until it is unbound
		[Fact]
		public void TableChangesElsewhereShowInGrid()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				t.Rows.Add("d", 4);
				Assert.Equal(5, g.Rows.Count);
				Assert.Equal("d", g.GetData(4, 1));

				t.Rows[0].Delete();
				Assert.Equal(4, g.Rows.Count);
				Assert.Equal("b", g.GetData(1, 1));
				DataRow dr = t.NewRow();
				dr["Name"] = "z";
				t.Rows.InsertAt(dr, 2);
				Assert.Equal("bzcd", Names(t));
				Assert.Equal("z", g.GetData(2, 1));
				Assert.Equal("c", g.GetData(3, 1));
				f.Paint().Dispose();
				t.RejectChanges();
				Assert.Equal(4, g.Rows.Count);
				Assert.Equal("a", g.GetData(1, 1));
				Assert.Equal("c", g.GetData(3, 1));
				t.Clear();
				Assert.Equal(1, g.Rows.Count);
				f.Paint().Dispose();

				g.DataSource = null;
				t.Rows.Add("e", 5);
				Assert.Equal(1, g.Rows.Count);
			}
		}

		// sorting through Rows.Move, the path a header click takes, reorders the table rows
		[Fact]
		public void SortByMovingRowsReordersTable()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = Table();
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.DataSource = t;
				ArrayList rows = new ArrayList();
				for (int r = 1; r < g.Rows.Count; r++)
					rows.Add(g.Rows[r]);
				rows.Sort(new GridRowComparer(g._grid, SortFlags.Descending, 2, 2));
				for (int i = 0; i < rows.Count; i++)
					g.Rows.Move(((Row)rows[i]).Index, 1 + i);
				Assert.Equal("acb", Names(t));
				Assert.Equal(1, g.GetData(2, 2));
				Assert.Same(rows[2], g.Rows[3]);
			}
		}
	}
}
