using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class EditingTests
	{
		// the editor's place (a single-line text box keeps its font's height under Mono)
		static void At(Rectangle rc, Control ed)
		{
			Assert.Equal(rc.Location, ed.Location);
			Assert.Equal(rc.Width, ed.Width);
		}

		// editing: a typed key opens a TextBox on the cell with that key, Enter commits, Escape cancels
		[Fact]
		public void TypeEnterEscape()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.SetData(2, 2, "old");
				Assert.True(g.StartEditing(2, 2, 'x', false));
				TextBox tb = Assert.IsType<TextBox>(g.Editor);
				Assert.Equal("x", tb.Text);
				At(g.GetCellRectEditor(2, 2), tb);
				GridForm.Key(tb, Keys.Enter);
				Assert.Null(g.Editor);
				Assert.Equal("x", g.GetData(2, 2));
				Assert.True(g.StartEditing(2, 2, '\0', true));
				Assert.Equal("x", g.Editor.Text);
				g.Editor.Text = "y";
				GridForm.Key(g.Editor, Keys.Escape);
				Assert.Null(g.Editor);
				Assert.Equal("x", g.GetData(2, 2));
			}
		}

		// editing: refused on fixed cells, where AllowEditing is false, and without a key unless forced
		[Fact]
		public void StartEditingRefused()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Rows[4].AllowEditing = false;
				g.Cols[3].AllowEditing = false;
				Assert.False(g.StartEditing(0, 2, 'x', true));
				Assert.False(g.StartEditing(2, 0, 'x', true));
				Assert.False(g.StartEditing(4, 2, 'x', true));
				Assert.False(g.StartEditing(2, 3, 'x', true));
				Assert.False(g.StartEditing(2, 2, '\0', false));
				Assert.Null(g.Editor);
			}
		}

		// editing: ComboList and DataMap get a ComboBox (a DataMap stores the chosen key), EditMask a MaskedTextBox
		[Fact]
		public void ListAndMaskEditors()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.Cols[2].ComboList = "a|b|c";
				g.StartEditing(1, 2, '\0', true);
				ComboBox cb = Assert.IsType<ComboBox>(g.Editor);
				Assert.Equal(3, cb.Items.Count);
				cb.Text = "b";
				g.FinishEditing(false);
				Assert.Equal("b", g.GetData(1, 2));

				Hashtable map = new Hashtable();
				map[1] = "one";
				map[2] = "two";
				g.Cols[3].DataMap = map;
				g.SetData(1, 3, 2);
				g.StartEditing(1, 3, '\0', true);
				cb = Assert.IsType<ComboBox>(g.Editor);
				Assert.Equal("two", cb.SelectedItem);
				cb.SelectedItem = "one";
				g.FinishEditing(false);
				Assert.Equal(1, g.GetData(1, 3));
				g.StartEditing(1, 3, 't', false);
				Assert.Equal("two", ((ComboBox)g.Editor).SelectedItem);
				g.FinishEditing(true);
				Assert.Equal("one", g.GetDataDisplay(1, 3));

				g.Cols[4].EditMask = "00-00";
				g.StartEditing(1, 4, '\0', true);
				Assert.IsType<MaskedTextBox>(g.Editor);
				g.FinishEditing(true);
				Assert.Null(g.Editor);
			}
		}

		// editing: on a merged cell the editor covers the range from its anchor and the value goes to the whole range
		[Fact]
		public void EditMergedRange()
		{
			using (GridForm f = new GridForm())
			{
				C1.Win.C1FlexGrid.C1FlexGrid g = f.Grid;
				g.AllowMerging = AllowMergingEnum.Free;
				g.Cols[2].AllowMerging = true;
				for (int r = 3; r <= 5; r++)
					g.SetData(r, 2, "m");
				Assert.True(g.StartEditing(5, 2, '\0', true));
				Assert.Equal(3, g.SelHandler.GetRange().r1);
				Rectangle rc = g.GetCellRectEditor(5, 2);
				Assert.Equal(g.Rows[3].Top, rc.Y);
				Assert.Equal(54, rc.Height);
				At(rc, g.Editor);
				g.Editor.Text = "z";
				GridForm.Key(g.Editor, Keys.Enter);
				for (int r = 3; r <= 5; r++)
					Assert.Equal("z", g.GetData(r, 2));
			}
		}
	}
}
