using System;
using System.Drawing;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class RowColTests
	{
		// the values of the scrollable cells in a row (cols) or a column (rows), "." for empty
		static string Line(C1.Win.C1FlexGrid.C1FlexGrid g, bool rows, int at)
		{
			string s = "";
			int n = rows ? g.Rows.Count : g.Cols.Count;
			for (int i = 1; i < n; i++)
			{
				object v = rows ? g.GetData(i, at) : g.GetData(at, i);
				s += v == null ? "." : v.ToString();
			}
			return s;
		}

		// rows and columns: Count, Add, Insert(Range), Remove(Range), Move(Range) carry the data along
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void EditCollectionsMoveData(bool rows)
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				RowColCollection coll = rows ? (RowColCollection)g.Rows : g.Cols;
				for (int i = 1; i <= 5; i++)
					g.SetData(rows ? i : 1, rows ? 1 : i, ((char)('a' + i - 1)).ToString());
				if (rows)
				{
					g.Rows.Count = 6;
					g.Rows.Add();
					g.Rows.Insert(2);
					g.Rows.InsertRange(1, 2);
					Assert.Equal("..a.bcde.", Line(g, true, 1));
					g.Rows.RemoveRange(1, 2);
					g.Rows.Remove(2);
					g.Rows.Move(1, 4);
					Assert.Equal("bcdae.", Line(g, true, 1));
					g.Rows.MoveRange(1, 2, 3);
				}
				else
				{
					// column range events name the column in c1, as Insert and Remove do
					string seen = "";
					g.GridChanged += delegate(object sender, GridChangedEventArgs e)
					{
						if (e.GridChangedType == GridChangedTypeEnum.ColAdded || e.GridChangedType == GridChangedTypeEnum.ColRemoved)
							seen = e.r1 + "," + e.c1;
					};
					g.Cols.Count = 6;
					g.Cols.Add();
					g.Cols.Insert(2);
					g.Cols.InsertRange(1, 2);
					Assert.Equal("-1,1", seen);
					Assert.Equal("..a.bcde.", Line(g, false, 1));
					g.Cols.RemoveRange(1, 2);
					Assert.Equal("-1,1", seen);
					g.Cols.Remove(2);
					g.Cols.Move(1, 4);
					Assert.Equal("bcdae.", Line(g, false, 1));
					g.Cols.MoveRange(1, 2, 3);
				}
				Assert.Equal(7, coll.Count);
				Assert.Equal("dabce.", Line(g, rows, 1));
			}
		}

		// after Cols.RemoveRange, a column inserted afterwards shows no other column's values
		[Fact]
		public void InsertAfterRemoveRangeIsEmpty()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				for (int c = 1; c < 10; c++)
					g.SetData(1, c, c);
				g.Cols.RemoveRange(2, 3);
				g.Cols.Insert(3);
				Assert.Equal("15.6789", Line(g, false, 1));
			}
		}

		// fixed and frozen rows and columns stay put while the rest scrolls; selected rows and columns highlight
		[Fact]
		public void FrozenStayWhileScrolling()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Rows.Frozen = 2;
				g.Cols.Frozen = 1;
				g.Rows[2].Selected = true;
				g.Rows[10].Selected = true;
				g.Cols[6].Selected = true;
				Assert.Equal(2, g.Rows.Selected.Count);
				g.ScrollPosition = new Point(-150, -90);
				Assert.Equal(new Point(-150, -90), g.ScrollPosition);
				Assert.Equal(8, g.TopRow);
				Assert.Equal(4, g.LeftCol);
				int hi = SystemColors.Highlight.ToArgb(), fix = SystemColors.Control.ToArgb();
				Bitmap bmp = f.Paint();
				Assert.Equal(fix, bmp.GetPixel(260, 9).ToArgb());		// fixed row 0
				Assert.Equal(fix, bmp.GetPixel(37, 99).ToArgb());		// fixed column 0
				Assert.Equal(hi, bmp.GetPixel(110, 45).ToArgb());		// frozen row 2, frozen column 1
				Assert.Equal(hi, bmp.GetPixel(260, 45).ToArgb());
				Assert.Equal(hi, bmp.GetPixel(260, 99).ToArgb());		// row 10 scrolled up by 90
				Assert.Equal(hi, bmp.GetPixel(340, 81).ToArgb());		// column 6 scrolled left by 150
				Assert.NotEqual(hi, bmp.GetPixel(260, 81).ToArgb());
			}
		}

		// sizes: Width/Height, DefaultSize, MinSize/MaxSize clamp; hidden rows and columns take no space
		[Fact]
		public void SizesAndHidden()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Cols[2].Width = 100;
				Assert.Equal(250, g.Cols[3].Left);
				g.Rows.DefaultSize = 20;
				Assert.Equal(60, g.Rows[3].Top);
				g.Rows.MaxSize = 25;
				g.Rows.MinSize = 10;
				g.Rows[1].Height = 40;
				g.Rows[2].Height = 2;
				Assert.Equal(25, g.Rows[1].HeightDisplay);
				Assert.Equal(10, g.Rows[2].HeightDisplay);
				Assert.Equal(55, g.Rows[3].Top);
				g.Rows[3].Visible = false;
				g.Cols[3].Visible = false;
				Assert.Equal(g.Rows[3].Top, g.Rows[4].Top);
				Assert.Equal(g.Cols[3].Left, g.Cols[4].Left);
				Assert.Equal(0, g.Rows[3].HeightDisplay);
			}
		}

		// column name indexer, Caption, DataType's alignment and format
		[Fact]
		public void NamesCaptionsAndTypes()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Cols[2].Name = "Price";
				Assert.Same(g.Cols[2], g.Cols["price"]);
				Assert.Null(g.Cols["none"]);
				g.Cols[2].Caption = "Cost";
				g.Rows[3].Caption = "r3";
				Assert.Equal("Cost", g.GetData(0, 2));
				Assert.Equal("r3", g.Rows[3].Caption);
				g.Cols[2].DataType = typeof(int);
				g.Cols[3].DataType = typeof(string);
				g.Cols[4].DataType = typeof(DateTime);
				Assert.Equal(TextAlignEnum.RightCenter, g.Cols[2].TextAlign);
				Assert.Equal(TextAlignEnum.LeftCenter, g.Cols[3].TextAlign);
				Assert.True(g.SetData(1, 2, "12"));
				Assert.False(g.SetData(2, 2, "x"));
				Assert.Equal(12, g.GetData(1, 2));
				DateTime d = new DateTime(2020, 5, 6, 13, 0, 0);
				g.SetData(1, 4, d);
				Assert.Equal(d.ToString("d"), g.GetDataDisplay(1, 4));
				g.Cols[4].DataType = typeof(int);
				Assert.Null(g.Cols[4].Format);
				g.Rows.Fixed = 0;
				Assert.Equal("", g.Cols[2].Caption);
				// a row's caption lives in the fixed column, with or without fixed rows
				Assert.Equal("r3", g.Rows[3].Caption);
				g.Rows.Fixed = 1;
				g.Cols.Fixed = 0;
				g.Rows[3].Caption = "x";
				Assert.Equal("r3", g.GetData(3, 0));
			}
		}
	}
}
