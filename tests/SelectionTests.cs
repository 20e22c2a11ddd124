using System;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class SelectionTests
	{
		// selection: Select makes the cell the cursor and scrolls it into view
		[Fact]
		public void SelectScrollsIntoView()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Select(40, 9);
				Assert.Equal("40,9 40,9", GridForm.Sel(g));
				Assert.True(g.TopRow <= 40 && 40 <= g.BottomRow);
				Assert.True(g.LeftCol <= 9 && 9 <= g.RightCol);
				g.Select(1, 1);
				Assert.Equal(1, g.TopRow);
				Assert.Equal(1, g.LeftCol);
			}
		}

		// selection: MoveSelection steps one cell, skips hidden items, stays out of the fixed area,
		// wraps with CellNext/CellPrev, and moves the far end when extending
		[Fact]
		public void MoveSelectionSteps()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Select(1, 1);
				g.MoveSelection(MoveCursorEnum.CellUp, false);
				g.MoveSelection(MoveCursorEnum.CellLeft, false);
				Assert.Equal("1,1 1,1", GridForm.Sel(g));
				g.Rows[3].Visible = false;
				g.Cols[3].Visible = false;
				g.Select(2, 2);
				g.MoveSelection(MoveCursorEnum.CellDown, false);
				g.MoveSelection(MoveCursorEnum.CellRight, false);
				Assert.Equal("4,4 4,4", GridForm.Sel(g));
				g.Select(2, 9);
				g.MoveSelection(MoveCursorEnum.CellNext, false);
				Assert.Equal("4,1 4,1", GridForm.Sel(g));
				g.MoveSelection(MoveCursorEnum.CellPrev, false);
				Assert.Equal("2,9 2,9", GridForm.Sel(g));
				g.Select(5, 5);
				g.MoveSelection(MoveCursorEnum.CellDown, true);
				g.MoveSelection(MoveCursorEnum.CellRight, true);
				Assert.Equal("5,5 6,6", GridForm.Sel(g));
				g.MoveSelection(MoveCursorEnum.CellUp, false);
				Assert.Equal("4,5 4,5", GridForm.Sel(g));
			}
		}

		// selection: with merging on, one move steps over a whole merged range
		[Fact]
		public void MoveSelectionOverMergedRange()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.AllowMerging = AllowMergingEnum.Free;
				g.Cols[2].AllowMerging = true;
				for (int r = 3; r <= 5; r++)
					g.SetData(r, 2, "m");
				g.Select(2, 2);
				g.MoveSelection(MoveCursorEnum.CellDown, false);
				Assert.Equal("3,2 3,2", GridForm.Sel(g));
				g.MoveSelection(MoveCursorEnum.CellDown, false);
				Assert.Equal("6,2 6,2", GridForm.Sel(g));
				g.MoveSelection(MoveCursorEnum.CellUp, false);
				g.MoveSelection(MoveCursorEnum.CellUp, false);
				Assert.Equal("2,2 2,2", GridForm.Sel(g));
			}
		}
	}
}
