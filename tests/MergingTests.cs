using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class MergingTests
	{
		// the range as "r1,c1-r2,c2"
		static string Range(C1.Win.C1FlexGrid.C1FlexGrid g, int row, int col)
		{
			CellRange rg = g.GetMergedRange(row, col);
			return rg.r1 + "," + rg.c1 + "-" + rg.r2 + "," + rg.c2;
		}

		// cols 1, 2 merge: rows 4-6 hold a a b and x x x; rows 1, 2 merge: cols 4-6 hold p p q and y y y
		static void FillBlocks(C1.Win.C1FlexGrid.C1FlexGrid g)
		{
			string[] v = { "a", "a", "b" };
			for (int i = 0; i < 3; i++)
			{
				g.SetData(4 + i, 1, v[i]);
				g.SetData(4 + i, 2, "x");
				g.SetData(1, 4 + i, v[i] == "a" ? "p" : "q");
				g.SetData(2, 4 + i, "y");
			}
			g.Cols[1].AllowMerging = g.Cols[2].AllowMerging = true;
			g.Rows[1].AllowMerging = g.Rows[2].AllowMerging = true;
		}

		// job: equal neighbours merge as the mode allows (Free, RestrictCols, RestrictRows, RestrictAll)
		[Fact]
		public void EachModeMergesEqualNeighboursAsItAllows()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				FillBlocks(g);
				Assert.Equal("5,2-5,2", Range(g, 5, 2));

				g.AllowMerging = AllowMergingEnum.Free;
				Assert.Equal("4,1-5,1", Range(g, 5, 1));
				Assert.Equal("4,2-6,2", Range(g, 5, 2));
				Assert.Equal("2,4-2,6", Range(g, 2, 5));

				// a merge down a column stops where the column on its left changes
				g.AllowMerging = AllowMergingEnum.RestrictCols;
				Assert.Equal("4,2-5,2", Range(g, 4, 2));
				Assert.Equal("6,2-6,2", Range(g, 6, 2));
				Assert.Equal("2,4-2,6", Range(g, 2, 5));

				// a merge across a row stops where the row above it changes
				g.AllowMerging = AllowMergingEnum.RestrictRows;
				Assert.Equal("4,2-6,2", Range(g, 5, 2));
				Assert.Equal("2,4-2,5", Range(g, 2, 4));
				Assert.Equal("2,6-2,6", Range(g, 2, 6));

				g.AllowMerging = AllowMergingEnum.RestrictAll;
				Assert.Equal("4,2-5,2", Range(g, 4, 2));
				Assert.Equal("2,4-2,5", Range(g, 2, 5));

				// a column that does not merge stops the restricted columns on its right
				g.Cols[1].AllowMerging = false;
				Assert.Equal("5,2-5,2", Range(g, 5, 2));
			}
		}

		// job: empty cells never merge, frozen rows merge only among themselves, FixedOnly keeps to fixed cells
		[Fact]
		public void EmptyFrozenAndFixedCellsMergeOnlyWhereAllowed()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.AllowMerging = AllowMergingEnum.Free;
				g.Cols[1].AllowMerging = true;
				Assert.Equal("10,1-10,1", Range(g, 10, 1));
				g.SetData(11, 1, "");
				g.SetData(12, 1, "");
				Assert.Equal("11,1-11,1", Range(g, 11, 1));

				for (int r = 1; r <= 4; r++)
					g.SetData(r, 1, 7);
				g.Rows.Frozen = 2;
				Assert.Equal("1,1-2,1", Range(g, 1, 1));
				Assert.Equal("3,1-4,1", Range(g, 4, 1));
				g.Rows.Frozen = 0;
				Assert.Equal("1,1-4,1", Range(g, 3, 1));

				g.Rows[0].AllowMerging = true;
				g.SetData(0, 1, "H");
				g.SetData(0, 2, "H");
				g.AllowMerging = AllowMergingEnum.FixedOnly;
				Assert.Equal("0,1-0,2", Range(g, 0, 1));
				Assert.Equal("2,1-2,1", Range(g, 2, 1));
			}
		}

		// job: Spill measures the text and spills it into empty cells on its right; Nodes spills node rows
		[Fact]
		public void SpillAndNodesExtendIntoEmptyCellsOnTheRight()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				string text = "a long text that needs more than three columns";
				g.Cols[1].Width = g.Cols[2].Width = g.Cols[3].Width = 40;
				g.Cols[4].Width = 400;
				g.SetData(1, 1, text);
				g.SetData(2, 1, "short");
				g.SetData(2, 5, "x");
				g.SetData(3, 1, text);
				g.SetData(3, 3, "stop");
				g.SetData(4, 1, "b");
				g.SetData(4, 2, "b");
				g.AllowMerging = AllowMergingEnum.Spill;
				Assert.Equal("1,1-1,4", Range(g, 1, 1));
				Assert.Equal("1,1-1,4", Range(g, 1, 3));
				Assert.Equal("1,5-1,5", Range(g, 1, 5));
				Assert.Equal("2,1-2,1", Range(g, 2, 1));
				Assert.Equal("3,1-3,2", Range(g, 3, 2));
				Assert.Equal("4,1-4,1", Range(g, 4, 1));

				// a fixed cell does not spill into the scrollable cells
				g.SetData(5, 0, text);
				Assert.Equal("5,0-5,0", Range(g, 5, 0));

				// Nodes: node rows spill as far as the empty cells go, other rows do not
				g.AllowMerging = AllowMergingEnum.Nodes;
				g.Rows[2].IsNode = true;
				Assert.Equal("2,1-2,4", Range(g, 2, 2));
				Assert.Equal("2,5-2,9", Range(g, 2, 5));
				g.Rows[1].AllowMerging = true;
				Assert.Equal("1,1-1,1", Range(g, 1, 1));
			}
		}

		// job: SetData and SetCellCheck on a merged cell fill the whole range (only the given cell when spilling)
		[Fact]
		public void SetDataAndSetCellCheckFillTheMergedRange()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Image img;
				CheckEnum chk;
				FillBlocks(g);
				g.AllowMerging = AllowMergingEnum.Free;
				Assert.True(g.SetData(6, 2, "z"));
				for (int r = 4; r <= 6; r++)
					Assert.Equal("z", g.GetData(r, 2));
				g.SetCellCheck(4, 2, CheckEnum.Checked);
				for (int r = 4; r <= 6; r++)
				{
					g.GetDataDisplay(r, 2, out img, out chk);
					Assert.Equal(CheckEnum.Checked, chk);
				}

				// a merged bool range takes the bool in every cell
				g.Cols[2].DataType = typeof(bool);
				g.SetData(4, 2, true);
				Assert.Equal(true, g.GetData(6, 2));
				g.SetCellCheck(5, 2, CheckEnum.Unchecked);
				Assert.Equal(false, g.GetData(4, 2));
				Assert.Equal(false, g.GetData(6, 2));

				g.AllowMerging = AllowMergingEnum.Spill;
				g.SetData(8, 3, "a long text that needs more than two columns");
				Assert.False(g.GetMergedRange(8, 3).IsSingleCell);
				g.SetCellCheck(8, 3, CheckEnum.Checked);
				g.GetDataDisplay(8, 4, out img, out chk);
				Assert.Equal(CheckEnum.None, chk);
				g.SetData(8, 3, "x");
				Assert.Equal("x", g.GetData(8, 3));
				Assert.Null(g.GetData(8, 4));

				// a value on a cell the spill covers goes to that cell, not the anchor
				string text = "a rather long piece of text";
				g.Cols[5].Width = g.Cols[6].Width = 40;
				g.SetData(9, 5, text);
				Assert.Equal("9,5-9,7", Range(g, 9, 6));
				// the cells the spill covered are repainted as it shrinks
				Application.DoEvents();
				Rectangle painted = Rectangle.Empty;
				g.Paint += delegate(object sender, PaintEventArgs e) { painted = Rectangle.Union(painted, e.ClipRectangle); };
				g.SetData(9, 6, "mid");
				Application.DoEvents();
				Assert.True(painted.Contains(g.Cols[7].Left + 2, g.Rows[9].Top + 2));
				Assert.Equal(text, g.GetData(9, 5));
				Assert.Equal("mid", g.GetData(9, 6));

				// Nodes: a total and a check in a node row leave the node's label alone
				g.AllowMerging = AllowMergingEnum.Nodes;
				g.Tree.Column = 5;
				Node nd = g.Rows.InsertNode(10, 0);
				nd.Data = "Group";
				g.SetData(10, 8, 250);
				g.SetCellCheck(10, 6, CheckEnum.Checked);
				Assert.Equal("Group", g.GetData(10, 5));
				Assert.Equal(250, g.GetData(10, 8));
				Assert.Equal("10,5-10,7", Range(g, 10, 5));
				g.GetDataDisplay(10, 6, out img, out chk);
				Assert.Equal(CheckEnum.Checked, chk);
				g.GetDataDisplay(10, 5, out img, out chk);
				Assert.Equal(CheckEnum.None, chk);
			}
		}

		// job: a merged range paints as one cell, with no grid line between its cells
		[Fact]
		public void MergedRangePaintsWithoutInnerGridLines()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.HighLight = HighLightEnum.Never;
				FillBlocks(g);
				g.AllowMerging = AllowMergingEnum.Free;
				int line = SystemColors.ControlLight.ToArgb();

				// the line under row 4 in column 3 (not merged) and columns 1, 2 (merged)
				int y = g.Rows[4].Bottom - 1;
				Bitmap bmp = f.Paint();
				Assert.Equal(line, bmp.GetPixel(g.Cols[3].Right - 3, y).ToArgb());
				Assert.NotEqual(line, bmp.GetPixel(g.Cols[1].Right - 3, y).ToArgb());
				Assert.NotEqual(line, bmp.GetPixel(g.Cols[2].Right - 3, y).ToArgb());

				// the line right of column 4 in row 2 (merged) and row 3 (not merged)
				int x = g.Cols[4].Right - 1;
				Assert.NotEqual(line, bmp.GetPixel(x, g.Rows[2].Top + 2).ToArgb());
				Assert.Equal(line, bmp.GetPixel(x, g.Rows[3].Top + 2).ToArgb());

				g.AllowMerging = AllowMergingEnum.None;
				bmp = f.Paint();
				Assert.Equal(line, bmp.GetPixel(g.Cols[1].Right - 3, y).ToArgb());
			}
		}
	}
}
