using System;
using System.Collections;
using System.Drawing;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class CellDataTests
	{
		// job: values are coerced to Column.DataType; a value that does not convert is refused
		[Fact]
		public void SetDataCoercesToTheColumnTypeAndRefusesWhatDoesNotConvert()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Cols[1].DataType = typeof(int);
				Assert.True(g.SetData(1, 1, "12"));
				Assert.Equal(12, g.GetData(1, 1));
				Assert.False(g.SetData(1, 1, "twelve"));
				Assert.Equal(12, g.GetData(1, 1));
				Assert.False(g.SetData(2, 1, "x"));
				Assert.Null(g.GetData(2, 1));

				// without coercion the value is stored as it is; an empty string empties a typed cell
				Assert.True(g.SetData(2, 1, "x", false));
				Assert.Equal("x", g.GetData(2, 1));
				Assert.True(g.SetData(1, 1, ""));
				Assert.Null(g.GetData(1, 1));
				Assert.Equal("", g.GetDataDisplay(1, 1));
			}
		}

		// job: Format and DataMap give the text shown (the map first, then the format)
		[Fact]
		public void DisplayTextGoesThroughDataMapThenFormat()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.SetData(1, 1, 1234.5);
				g.Cols[1].Format = "N2";
				Assert.Equal(String.Format("{0:N2}", 1234.5), g.GetDataDisplay(1, 1));
				g.Cols[1].Format = "{0:c}";
				Assert.Equal(String.Format("{0:c}", 1234.5), g.GetDataDisplay(1, 1));

				Hashtable map = new Hashtable();
				map[1] = 2.5;
				g.Cols[2].DataMap = map;
				g.Cols[2].Format = "N1";
				g.SetData(1, 2, 1);
				g.SetData(2, 2, 7);
				Assert.Equal(String.Format("{0:N1}", 2.5), g.GetDataDisplay(1, 2));
				Assert.Equal(String.Format("{0:N1}", 7), g.GetDataDisplay(2, 2));
			}
		}

		// job: a bool cell shows as a check box; SetCellCheck stores the bool there, the check elsewhere
		[Fact]
		public void BoolCellsShowAsChecksAndSetCellCheckStoresTheState()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Image img;
				CheckEnum chk;
				g.Cols[1].DataType = typeof(bool);
				Assert.Equal("", g.GetDataDisplay(1, 1, out img, out chk));
				Assert.Equal(CheckEnum.Unchecked, chk);
				Assert.True(g.SetData(1, 1, "true"));
				g.GetDataDisplay(1, 1, out img, out chk);
				Assert.Equal(CheckEnum.Checked, chk);
				Assert.False(g.SetData(1, 1, "maybe"));
				g.SetCellCheck(1, 1, CheckEnum.TSGrayed);
				Assert.Equal(false, g.GetData(1, 1));
				g.SetCellCheck(1, 1, CheckEnum.TSChecked);
				Assert.Equal(true, g.GetData(1, 1));

				// a header cell of a bool column is no check box
				g.GetDataDisplay(0, 1, out img, out chk);
				Assert.Equal(CheckEnum.None, chk);

				// in a text cell the check is kept beside the value
				g.SetData(1, 2, "abc");
				g.SetCellCheck(1, 2, CheckEnum.TSGrayed);
				Assert.Equal("abc", g.GetDataDisplay(1, 2, out img, out chk));
				Assert.Equal(CheckEnum.TSGrayed, chk);
				Assert.Equal("abc", g.GetData(1, 2));
			}
		}

		// job: images from the cell, the node, an image value and the column's ImageMap
		[Fact]
		public void ImagesComeFromCellNodeValueAndImageMap()
		{
			using (GridForm f = new GridForm())
			using (Bitmap a = new Bitmap(8, 8))
			using (Bitmap b = new Bitmap(8, 8))
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Image img;
				CheckEnum chk;
				g.SetData(1, 1, "text");
				CellRange rg = g.GetMergedRange(1, 1);
				rg.Image = a;
				Assert.Equal("text", g.GetDataDisplay(1, 1, out img, out chk));
				Assert.Same(a, img);

				Node nd = g.Rows.InsertNode(3, 0);
				nd.Image = b;
				Assert.Same(b, nd.Image);
				g.GetDataDisplay(3, g.Tree.Column, out img, out chk);
				Assert.Same(b, img);

				g.SetData(4, 2, a);
				Assert.Equal("", g.GetDataDisplay(4, 2, out img, out chk));
				Assert.Same(a, img);

				Hashtable map = new Hashtable();
				map[1] = b;
				g.Cols[3].ImageMap = map;
				g.SetData(4, 3, 1);
				g.SetData(5, 3, 2);
				Assert.Equal("", g.GetDataDisplay(4, 3, out img, out chk));
				Assert.Same(b, img);
				Assert.Equal("2", g.GetDataDisplay(5, 3, out img, out chk));
				Assert.Null(img);
				g.Cols[3].ImageAndText = true;
				Assert.Equal("1", g.GetDataDisplay(4, 3, out img, out chk));
				Assert.Same(b, img);
			}
		}

		// job: Row.Clear / Column.Clear empty the cells for Content, and keep them for other flags
		[Fact]
		public void ClearRemovesContentOnlyWithTheContentFlag()
		{
			using (GridForm f = new GridForm())
			using (Bitmap a = new Bitmap(8, 8))
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				Image img;
				CheckEnum chk;
				g.SetData(1, 1, "a");
				g.SetData(1, 2, "b");
				g.SetCellCheck(1, 2, CheckEnum.Checked);
				CellRange rg = g.GetMergedRange(1, 2);
				rg.Image = a;
				g.SetData(2, 1, "c");
				g.Rows[1].UserData = "u";

				g.Rows[1].Clear(ClearFlags.Style | ClearFlags.UserData);
				Assert.Null(g.Rows[1].UserData);
				Assert.Equal("a", g.GetData(1, 1));

				g.Rows[1].Clear(ClearFlags.Content);
				Assert.Null(g.GetData(1, 1));
				Assert.Equal("", g.GetDataDisplay(1, 2, out img, out chk));
				Assert.Null(img);
				Assert.Equal(CheckEnum.None, chk);
				Assert.Equal("c", g.GetData(2, 1));

				g.Cols[1].DataType = typeof(int);
				g.SetData(3, 1, 5);
				g.Cols[1].Clear(ClearFlags.All);
				Assert.Null(g.GetData(2, 1));
				Assert.Null(g.GetData(3, 1));
				Assert.Null(g.Cols[1].DataType);
			}
		}
	}
}
