using System;
using System.Drawing;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class OutlineTests
	{
		// a grid with only its fixed row and the tree in column 1
		static GridForm Empty()
		{
			GridForm f = new GridForm();
			f.Grid.Rows.Count = 1;
			f.Grid.Tree.Column = 1;
			return f;
		}

		// appends a node
		static Node Add(C1.Win.C1FlexGrid.C1FlexGrid g, int level, string data)
		{
			Node n = g.Rows.InsertNode(g.Rows.Count, level);
			n.Data = data;
			return n;
		}

		// the rows as "-" per level and the tree column's value
		static string Tree(C1.Win.C1FlexGrid.C1FlexGrid g)
		{
			string s = "";
			for (int r = 1; r < g.Rows.Count; r++)
				s += (g.Rows[r].IsNode ? new string('-', g.Rows[r].Node.Level) : "") + g.GetData(r, 1) + " ";
			return s.Trim();
		}

		// outline: AddNode puts the new node where each NodeTypeEnum position says
		[Fact]
		public void AddNodeAtEachPosition()
		{
			using (GridForm f = Empty())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Node b = Add(g, 0, "B");
				b.AddNode(NodeTypeEnum.FirstChild, "b2");
				b.AddNode(NodeTypeEnum.FirstChild, "b1");
				b.AddNode(NodeTypeEnum.LastChild, "b3");
				b.AddNode(NodeTypeEnum.PreviousSibling, "A");
				Node d = b.AddNode(NodeTypeEnum.NextSibling, "D");
				b.AddNode(NodeTypeEnum.NextSibling, "C");
				d.AddNode(NodeTypeEnum.PreviousSibling, "Cz");
				b.AddNode(NodeTypeEnum.FirstSibling, "0");
				b.AddNode(NodeTypeEnum.LastSibling, "E");
				Assert.Equal("0 A B -b1 -b2 -b3 C Cz D E", Tree(g));
				Assert.Throws<ArgumentException>(() => b.AddNode(NodeTypeEnum.Parent, "x"));

				// under a collapsed node a new child is hidden, a new sibling is not
				b.Collapsed = true;
				Assert.False(b.AddNode(NodeTypeEnum.LastChild, "b4").Row.Visible);
				Assert.True(b.AddNode(NodeTypeEnum.NextSibling, "Bz").Row.Visible);
			}
		}

		// outline: Collapsed hides and shows the children, a collapsed child keeps its own hidden;
		// BeforeCollapse can cancel, AfterCollapse follows; both subtotal positions
		[Theory]
		[InlineData(SubtotalPositionEnum.AboveData)]
		[InlineData(SubtotalPositionEnum.BelowData)]
		public void CollapseHidesChildren(SubtotalPositionEnum pos)
		{
			using (GridForm f = Empty())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.SubtotalPosition = pos;
				bool above = pos == SubtotalPositionEnum.AboveData;
				// P over C (with data row x) and D; above: P C x D, below: x C D P
				g.Rows.Count = 2;
				Node p = g.Rows.InsertNode(above ? 1 : 2, above ? 0 : 1);
				Node c = g.Rows.InsertNode(above ? 2 : 3, 1);
				Node d = g.Rows.InsertNode(4, above ? 1 : 0);
				if (!above) { Node t = p; p = d; d = c; c = t; }
				Row x = g.Rows[above ? 3 : 1];
				Assert.Equal(c.Row, x.Node.Row);
				Assert.Equal(p.Row, c.GetNode(NodeTypeEnum.Parent).Row);
				Assert.Equal(2, p.Children);

				int after = 0;
				bool cancel = true;
				g.BeforeCollapse += delegate(object s, RowColEventArgs e) { e.Cancel = cancel; };
				g.AfterCollapse += delegate(object s, RowColEventArgs e) { after++; };
				p.Collapsed = true;
				Assert.False(p.Collapsed);
				Assert.Equal(0, after);
				cancel = false;
				c.Collapsed = true;
				p.Collapsed = true;
				Assert.Equal(2, after);
				Assert.False(c.Row.Visible || d.Row.Visible || x.Visible);
				p.Collapsed = false;
				Assert.True(c.Row.Visible && d.Row.Visible);
				Assert.False(x.Visible);
				c.Expanded = true;
				Assert.True(x.Visible);

				// GetCellRange and RemoveNode take the node with its descendants, on either side
				CellRange rg = c.GetCellRange();
				Assert.Equal(above ? "2-3" : "1-2", rg.r1 + "-" + rg.r2);
				c.RemoveNode();
				Assert.Equal(3, g.Rows.Count);
				Assert.Equal(above ? 1 : 2, p.Row.Index);
			}
		}

		// outline: GetNode navigation, Move in every direction and its refusals, RemoveNode
		[Fact]
		public void NavigateMoveRemove()
		{
			using (GridForm f = Empty())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				// levels from 1: the root is found by the lowest level
				Node a = Add(g, 1, "A");
				Node a1 = Add(g, 2, "a1");
				Node a11 = Add(g, 3, "a11");
				Node a2 = Add(g, 2, "a2");
				Node a3 = Add(g, 2, "a3");
				Node b = Add(g, 1, "B");
				Assert.Equal(a.Row, a2.GetNode(NodeTypeEnum.Parent).Row);
				Assert.Equal(a.Row, a11.GetNode(NodeTypeEnum.Root).Row);
				Assert.Null(a.GetNode(NodeTypeEnum.Parent));
				Assert.Equal(a1.Row, a.GetNode(NodeTypeEnum.FirstChild).Row);
				Assert.Equal(a3.Row, a.GetNode(NodeTypeEnum.LastChild).Row);
				Assert.Equal(a1.Row, a2.GetNode(NodeTypeEnum.PreviousSibling).Row);
				Assert.Equal(a3.Row, a2.GetNode(NodeTypeEnum.NextSibling).Row);
				Assert.Equal(a1.Row, a3.GetNode(NodeTypeEnum.FirstSibling).Row);
				Assert.Equal(a3.Row, a1.GetNode(NodeTypeEnum.LastSibling).Row);
				Assert.Equal(b.Row, a.GetNode(NodeTypeEnum.NextSibling).Row);
				Assert.Null(a3.GetNode(NodeTypeEnum.NextSibling));
				Assert.Null(a1.GetNode(NodeTypeEnum.FirstSibling));

				Assert.True(a2.Move(NodeMoveEnum.Up));
				Assert.Equal("-A --a2 --a1 ---a11 --a3 -B", Tree(g));
				Assert.True(a2.Move(NodeMoveEnum.Down));
				Assert.True(a1.Move(NodeMoveEnum.Last));
				Assert.Equal("-A --a2 --a3 --a1 ---a11 -B", Tree(g));
				Assert.True(a1.Move(NodeMoveEnum.First));
				Assert.True(a3.Move(NodeMoveEnum.In));
				Assert.Equal("-A --a1 ---a11 --a2 ---a3 -B", Tree(g));
				Assert.True(a3.Move(NodeMoveEnum.Out));
				Assert.False(a1.Move(NodeMoveEnum.Up));
				Assert.False(a1.Move(NodeMoveEnum.In));
				Assert.False(a.Move(NodeMoveEnum.Out));
				Assert.False(a1.Move(NodeMoveEnum.ChildOf, a1));
				Assert.False(a11.Move(NodeMoveEnum.ChildOf, a1));
				Assert.False(a.Move(NodeMoveEnum.ChildOf, a11));
				Assert.False(a.Move(NodeMoveEnum.ChildOf, a3));
				Assert.Throws<ArgumentException>(() => a.Move(NodeMoveEnum.ChildOf, null));
				Assert.True(a3.Move(NodeMoveEnum.ChildOf, a2));
				Assert.True(a1.Move(NodeMoveEnum.ChildOf, b));
				Assert.Equal("-A --a2 ---a3 -B --a1 ---a11", Tree(g));
				Assert.True(b.Move(NodeMoveEnum.ChildOf, a3));
				Assert.Equal("-A --a2 ---a3 ----B -----a1 ------a11", Tree(g));
				a3.RemoveNode();
				Assert.Equal("-A --a2", Tree(g));
			}
		}

		// outline: Sort reorders the children by their values, each with its own children
		[Fact]
		public void SortChildren()
		{
			using (GridForm f = Empty())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Node p = Add(g, 0, "P");
				Add(g, 1, "c");
				Add(g, 2, "c1");
				Add(g, 1, "a");
				Add(g, 2, "a2");
				Add(g, 2, "a1");
				Add(g, 1, "b");
				p.Sort(SortFlags.Ascending);
				Assert.Equal("P -a --a2 --a1 -b -c --c1", Tree(g));
				p.Sort(SortFlags.Descending);
				Assert.Equal("P -c --c1 -b -a --a2 --a1", Tree(g));
			}
		}

		// outline: EnsureVisible expands the parents and scrolls; Select moves the grid's selection
		[Fact]
		public void EnsureVisibleAndSelect()
		{
			using (GridForm f = Empty())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Node a = Add(g, 0, "A");
				Node b = Add(g, 1, "b");
				g.Rows.Count = 45;
				Node deep = Add(g, 2, "deep");
				a.Collapsed = true;
				b.Collapsed = true;
				deep.EnsureVisible();
				Assert.False(a.Collapsed || b.Collapsed);
				Assert.True(g.TopRow <= 45 && 45 <= g.BottomRow);
				g.ScrollPosition = Point.Empty;
				a.Collapsed = true;
				deep.Select();
				Assert.True(g.TopRow <= 45 && 45 <= g.BottomRow);
				CellRange sel = g.SelHandler.GetRange();
				Assert.Equal(45, sel.r1);
				Assert.Equal(1, sel.c1);
			}
		}
	}
}
