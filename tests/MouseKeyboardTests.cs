using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class MouseKeyboardTests
	{
		static void Down(GridForm f, Point pt)
		{
			f.Call("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
		}

		static void Move(GridForm f, Point pt)
		{
			f.Call("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0));
		}

		static void Up(GridForm f, Point pt)
		{
			f.Call("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
		}

		static void Click(GridForm f, Point pt)
		{
			Down(f, pt);
			Up(f, pt);
		}

		static void Drag(GridForm f, Point from, Point to)
		{
			Down(f, from);
			Move(f, to);
			Up(f, to);
		}

		// the middle of a cell on the screen
		static Point Mid(GridForm f, int row, int col)
		{
			Rectangle rc = f.Grid.GetCellRectDisplay(row, col, false, false);
			return new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
		}

		static Point Mid(Rectangle rc)
		{
			return new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
		}

		// hold Shift down as Mono's X11 keyboard state, which Control.ModifierKeys reads
		static void Shift(bool down)
		{
			Type t = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			object kb = t.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			byte[] state = (byte[])kb.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(kb);
			state[(int)Keys.ShiftKey] = (byte)(down ? 0x80 : 0);
		}

		static bool IsInputKey(Control c, Keys key)
		{
			return (bool)typeof(Control).GetMethod("IsInputKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { key });
		}

		[Fact]
		// HitTest names each part of the grid at a point inside it, scrolled or not
		public void HitTestNamesEachPart()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Cols[2].DataType = typeof(bool);
				g.Rows[3].IsNode = true;
				Column c = g.Cols[1];
				Row r = g.Rows[2];
				Rectangle btn = g.GetNodeButtonRect(3, 0, g.GetCellRectDisplay(3, 0, false, false));
				Assert.Equal(HitTestTypeEnum.Cell, g.HitTest(Mid(f, 2, 1).X, Mid(f, 2, 1).Y).Type);
				Assert.Equal(HitTestTypeEnum.ColumnHeader, g.HitTest(c.Left + 5, 5).Type);
				Assert.Equal(HitTestTypeEnum.RowHeader, g.HitTest(5, r.Top + 5).Type);
				Assert.Equal(HitTestTypeEnum.ColumnResize, g.HitTest(c.Right - 2, 5).Type);
				Assert.Equal(HitTestTypeEnum.RowResize, g.HitTest(5, r.Bottom - 2).Type);
				Assert.Equal(HitTestTypeEnum.Checkbox, g.HitTest(Mid(g.GetCheckRect(2, 2)).X, Mid(g.GetCheckRect(2, 2)).Y).Type);
				Assert.Equal(HitTestTypeEnum.OutlineTree, g.HitTest(Mid(btn).X, Mid(btn).Y).Type);
				HitTestInfo hit = g.HitTest(Mid(f, 4, 3).X, Mid(f, 4, 3).Y);
				Assert.Equal(4, hit.Row);
				Assert.Equal(3, hit.Column);

				// no resize edge where resizing is off; scrolled cells under their screen place
				c.AllowResizing = false;
				Assert.Equal(HitTestTypeEnum.ColumnHeader, g.HitTest(c.Right - 2, 5).Type);
				g.ScrollPosition = new Point(-100, -36);
				hit = g.HitTest(130, 20);
				Assert.Equal(HitTestTypeEnum.Cell, hit.Type);
				Assert.Equal(3, hit.Row);
				Assert.Equal(3, hit.Column);
				Assert.Equal(HitTestTypeEnum.RowHeader, g.HitTest(5, 5).Type);
				g.Cols.Count = 3;
				g.Rows.Count = 3;
				Assert.Equal(HitTestTypeEnum.None, g.HitTest(400, 300).Type);
			}
		}

		[Fact]
		// a click selects a cell, Shift+click and dragging extend the selection
		public void ClickSelectsAndExtends()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Click(f, Mid(f, 2, 2));
				Assert.Equal("2,2 2,2", GridForm.Sel(g));
				Shift(true);
				Click(f, Mid(f, 4, 3));
				Shift(false);
				Assert.Equal("2,2 4,3", GridForm.Sel(g));
				Drag(f, Mid(f, 1, 1), Mid(f, 3, 2));
				Assert.Equal("1,1 3,2", GridForm.Sel(g));
			}
		}

		[Fact]
		// arrow keys and Tab move the cursor, Shift+arrow extends, a merged range is one step
		public void KeysMoveTheCursor()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Assert.True(IsInputKey(g, Keys.Down));
				Assert.True(IsInputKey(g, Keys.Tab | Keys.Shift));
				g.AllowMerging = AllowMergingEnum.Free;
				g.Rows[1].AllowMerging = true;
				g.SetData(1, 2, "x");
				g.SetData(1, 3, "x");
				g.Select(1, 1);
				GridForm.Key(g, Keys.Right);
				GridForm.Key(g, Keys.Right);
				Assert.Equal("1,4 1,4", GridForm.Sel(g));
				GridForm.Key(g, Keys.Down);
				GridForm.Key(g, Keys.Left);
				GridForm.Key(g, Keys.Up);
				Assert.Equal("1,3 1,3", GridForm.Sel(g));
				GridForm.Key(g, Keys.Down | Keys.Shift);
				Assert.Equal("1,3 2,3", GridForm.Sel(g));

				// Tab wraps to the next row, Shift+Tab back
				g.Select(1, 9);
				GridForm.Key(g, Keys.Tab);
				Assert.Equal("2,1 2,1", GridForm.Sel(g));
				GridForm.Key(g, Keys.Tab | Keys.Shift);
				Assert.Equal("1,9 1,9", GridForm.Sel(g));
			}
		}

		[Fact]
		// a typed character opens the editor, Enter stores it over a merged range; F2 and double click edit the text; a click toggles a check box
		public void KeysAndClicksEdit()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.AllowMerging = AllowMergingEnum.Free;
				g.Rows[1].AllowMerging = true;
				g.SetData(1, 1, "a");
				g.SetData(1, 2, "a");
				g.Select(1, 2);
				f.Call("OnKeyPress", new KeyPressEventArgs('z'));
				Assert.Equal("z", g.Editor.Text);
				GridForm.Key(g.Editor, Keys.Enter);
				Assert.Null(g.Editor);
				Assert.Equal("z", g.GetData(1, 1));
				Assert.Equal("z", g.GetData(1, 2));

				g.SetData(2, 1, "hello");
				g.Select(2, 1);
				GridForm.Key(g, Keys.F2);
				Assert.Equal("hello", g.Editor.Text);
				GridForm.Key(g.Editor, Keys.Escape);
				g.SetData(3, 1, "abc");
				Click(f, Mid(f, 3, 1));
				Assert.Null(g.Editor);
				f.Call("OnDoubleClick", EventArgs.Empty);
				Assert.Equal("abc", g.Editor.Text);
				GridForm.Key(g.Editor, Keys.Escape);

				g.Cols[4].DataType = typeof(bool);
				Point cb = Mid(g.GetCheckRect(2, 4));
				Click(f, cb);
				Assert.Equal(true, g.GetData(2, 4));
				Click(f, cb);
				Assert.Equal(false, g.GetData(2, 4));
			}
		}

		[Fact]
		// a click on a node's +/- box collapses it, the next expands it
		public void ClickTogglesNode()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Rows[3].IsNode = true;
				Point btn = Mid(g.GetNodeButtonRect(3, 0, g.GetCellRectDisplay(3, 0, false, false)));
				Click(f, btn);
				Assert.True(g.Rows[3].Node.Collapsed);
				Assert.False(g.Rows[4].Visible);
				Click(f, btn);
				Assert.False(g.Rows[3].Node.Collapsed);
				Assert.True(g.Rows[4].Visible);
			}
		}

		static string Values(C1.Win.C1FlexGrid.C1FlexGrid g, int col)
		{
			string s = "";
			for (int r = g.Rows.Fixed; r < g.Rows.Count; r++)
				s += g.GetData(r, col);
			return s;
		}

		[Fact]
		// a header click sorts ascending, the next descending; AllowSorting false leaves the rows
		public void HeaderClickSorts()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Rows.Count = 5;
				g.Cols[1].DataType = typeof(int);
				int[] n = { 3, 1, 4, 2 };
				for (int i = 0; i < 4; i++)
				{
					g.SetData(i + 1, 1, n[i]);
					g.SetData(i + 1, 2, "cadb"[i].ToString());
				}
				Click(f, Mid(f, 0, 1));
				Assert.Equal("1234", Values(g, 1));
				Assert.Equal("abcd", Values(g, 2));
				Assert.Equal(SortFlags.Ascending, g.Cols[1].Sort);
				Click(f, Mid(f, 0, 1));
				Assert.Equal("4321", Values(g, 1));
				g.Cols[2].AllowSorting = false;
				Click(f, Mid(f, 0, 2));
				Assert.Equal("dcba", Values(g, 2));
			}
		}

		[Fact]
		// a header click on a bound grid sorts the table's rows too
		public void HeaderClickSortsBoundTable()
		{
			using (GridForm f = new GridForm())
			{
				DataTable t = new DataTable();
				t.Columns.Add("n", typeof(int));
				t.Columns.Add("s", typeof(string));
				t.Rows.Add(3, "c");
				t.Rows.Add(1, "a");
				t.Rows.Add(2, "b");
				f.Grid.DataSource = t;
				Click(f, Mid(f, 0, 1));
				Assert.Equal("123", Values(f.Grid, 1));
				Assert.Equal("abc", Values(f.Grid, 2));
				Assert.Equal("a", t.Rows[0]["s"]);
				Assert.Equal("c", t.Rows[2]["s"]);
			}
		}

		[Fact]
		// dragging a column's right edge (a row's bottom edge) resizes it; AllowResizing false refuses
		public void EdgeDragResizes()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Column c = g.Cols[2];
				Drag(f, new Point(c.Right - 2, 9), new Point(c.Right + 28, 9));
				Assert.Equal(75 + 28, c.Width);
				Row r = g.Rows[2];
				Drag(f, new Point(9, r.Bottom - 1), new Point(9, r.Bottom + 10));
				Assert.Equal(28, r.Height);

				Column d = g.Cols[4];
				d.AllowResizing = false;
				Drag(f, new Point(d.Right - 2, 9), new Point(d.Right + 28, 9));
				Assert.Equal(-1, d.Width);
			}
		}

		[Fact]
		// dragging a column or row header drops it where released; AllowDragging false refuses, and a drag does not sort
		public void HeaderDragMoves()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Column c = g.Cols[1];
				Drag(f, Mid(f, 0, 1), Mid(f, 0, 3));
				Assert.Equal(3, c.Index);
				Row r = g.Rows[5];
				Drag(f, Mid(f, 5, 0), Mid(f, 2, 0));
				Assert.Equal(2, r.Index);

				Column d = g.Cols[2];
				d.AllowDragging = false;
				Drag(f, Mid(f, 0, 2), Mid(f, 0, 5));
				Assert.Equal(2, d.Index);
				Assert.Equal(SortFlags.None, d.Sort);
			}
		}
	}
}
