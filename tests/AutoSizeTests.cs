/*
 * Fills a GridForm's grid with short, long and multi-line text, then calls AutoSizeCols and
 * AutoSizeRows and checks the sizes they give. Whole-grid calls are checked against cells that
 * hold nothing, which keep their sizes. Bounded calls take the first and last row and column, then
 * extra pixels and flags. The flag cases show how hidden rows and columns, merged ranges and
 * SameSize change the result.
 */
using System;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class AutoSizeTests
	{
		/// <summary>
		/// Wider than the 75 pixels an untouched column reads, so auto-sizing it must widen the
		/// column.
		/// </summary>
		const string Long = "a text longer than a column";
		/// <summary>
		/// Six lines, so the row that holds it must be taller than five font heights.
		/// </summary>
		const string Tall = "one\ntwo\nthree\nfour\nfive\nsix";

		// job: AutoSizeCols/AutoSizeRows fit every column and row to its content
		[Fact]
		public void AutoSizeFitsColumnsAndRowsToTheirContent()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.SetData(1, 1, Long);
				g.SetData(1, 2, "a");
				g.SetData(2, 3, Tall);
				g.AutoSizeCols();
				Assert.True(g.Cols[1].WidthDisplay > 75);
				Assert.True(g.Cols[2].WidthDisplay < 20);
				Assert.Equal(75, g.Cols[4].WidthDisplay);

				g.AutoSizeRows();
				Assert.True(g.Rows[2].HeightDisplay > 5 * g.Font.Height);
				Assert.True(g.Rows[1].HeightDisplay < 2 * g.Font.Height);
				// Row 4 holds nothing, so AutoSizeRows leaves its Height at -1.
				Assert.Equal(-1, g.Rows[4].Height);

				// the tree column adds the outline indent
				g.Rows.InsertNode(5, 0);
				g.SetData(5, 0, Long);
				g.AutoSizeCols(1, 0, 10, 0, 0, AutoSizeFlags.None);
				// The node at level 0 in the tree column adds 16 pixels to the same text's width
				// in column 1.
				Assert.Equal(g.Cols[1].WidthDisplay + 16, g.Cols[0].WidthDisplay);
			}
		}

		// job: the bounded forms take only their rows and columns, add extra and follow each flag
		[Fact]
		public void BoundedAutoSizeFollowsRangeExtraAndFlags()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.SetData(1, 1, "a");
				g.SetData(1, 2, "ab");
				g.SetData(20, 1, Long);
				g.AutoSizeCols(1, 1, 1, 1, 0, AutoSizeFlags.None);
				int w = g.Cols[1].WidthDisplay;
				// The column range is 1 to 1, so column 2 keeps 75 although it holds "ab" in row
				// 1; extra 7 is added to column 1's width.
				g.AutoSizeCols(1, 1, 10, 1, 7, AutoSizeFlags.None);
				Assert.Equal(w + 7, g.Cols[1].WidthDisplay);
				Assert.Equal(75, g.Cols[2].WidthDisplay);

				// hidden rows count unless IgnoreHidden; SameSize gives all the widest width
				g.Rows[20].Visible = false;
				g.AutoSizeCols(1, 1, 20, 1, 0, AutoSizeFlags.IgnoreHidden);
				// With IgnoreHidden, the long text in hidden row 20 is skipped, so only "a"
				// counts.
				Assert.Equal(w, g.Cols[1].WidthDisplay);
				g.AutoSizeCols(1, 1, 20, 1, 0, AutoSizeFlags.None);
				int wl = g.Cols[1].WidthDisplay;
				Assert.True(wl > w);
				// "ab" in column 2 is the widest content, and SameSize gives that width to all
				// three columns.
				g.AutoSizeCols(1, 1, 1, 3, 0, AutoSizeFlags.SameSize);
				Assert.True(g.Cols[2].WidthDisplay > w);
				Assert.Equal(g.Cols[2].WidthDisplay, g.Cols[1].WidthDisplay);
				Assert.Equal(g.Cols[2].WidthDisplay, g.Cols[3].WidthDisplay);

				// a hidden column is left as it is with IgnoreHidden
				g.SetData(1, 3, Long);
				g.Cols[3].Width = 50;
				g.Cols[3].Visible = false;
				g.AutoSizeCols(1, 1, 1, 3, 0, AutoSizeFlags.IgnoreHidden);
				Assert.Equal(50, g.Cols[3].Width);

				g.SetData(3, 1, Tall);
				g.Cols[1].Visible = false;
				// Row 3's tall text sits in hidden column 1, so with IgnoreHidden nothing is
				// measured and Height stays -1.
				g.AutoSizeRows(3, 1, 3, 2, 0, AutoSizeFlags.IgnoreHidden);
				Assert.Equal(-1, g.Rows[3].Height);
				g.Cols[1].Visible = true;
				g.AutoSizeRows(3, 1, 3, 2, 0, AutoSizeFlags.IgnoreHidden);
				int h = g.Rows[3].Height;
				Assert.True(h > 5 * g.Font.Height);
				g.AutoSizeRows(3, 1, 4, 2, 3, AutoSizeFlags.SameSize);
				Assert.Equal(h + 3, g.Rows[3].Height);
				Assert.Equal(h + 3, g.Rows[4].Height);
			}
		}

		// job: with merging a merged cell's size is divided over its range, or skipped with IgnoreMerged
		[Fact]
		public void MergedCellsShareTheirSizeOverTheRange()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.AllowMerging = AllowMergingEnum.Free;
				g.Rows[1].AllowMerging = true;
				g.SetData(1, 1, Long);
				g.SetData(1, 2, Long);
				g.SetData(3, 4, Long);
				g.AutoSizeCols(1, 1, 3, 4, 0, AutoSizeFlags.None);
				int w = g.Cols[4].WidthDisplay;
				// Row 1 merges columns 1 and 2 holding the same long text. That width is divided
				// over both columns with integer division, so a width of 151 gives 75 each.
				Assert.Equal(w / 2, g.Cols[1].WidthDisplay);
				Assert.Equal(w / 2, g.Cols[2].WidthDisplay);
				g.AutoSizeCols(1, 1, 3, 4, 0, AutoSizeFlags.SameSize);
				Assert.Equal(w, g.Cols[1].WidthDisplay);
				g.Cols[1].Width = g.Cols[2].Width = 40;
				// IgnoreMerged skips the merged cell, so the widths set to 40 stay.
				g.AutoSizeCols(1, 1, 3, 2, 0, AutoSizeFlags.IgnoreMerged);
				Assert.Equal(40, g.Cols[1].WidthDisplay);

				g.Cols[5].AllowMerging = true;
				g.SetData(5, 5, Tall);
				g.SetData(6, 5, Tall);
				g.SetData(8, 6, Tall);
				g.AutoSizeRows(5, 5, 8, 6, 0, AutoSizeFlags.None);
				int h = g.Rows[8].HeightDisplay;
				// Column 5 merges rows 5 and 6, so the six-line height measured alone in row 8 is
				// divided over them.
				Assert.Equal(h / 2, g.Rows[5].HeightDisplay);
				Assert.Equal(h / 2, g.Rows[6].HeightDisplay);
				g.Rows[5].Height = 30;
				g.AutoSizeRows(5, 5, 6, 6, 0, AutoSizeFlags.IgnoreMerged);
				Assert.Equal(30, g.Rows[5].HeightDisplay);
			}
		}
	}
}
