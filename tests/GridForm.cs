using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

// one form at a time: WinForms under Mono is not for parallel threads
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1FlexGrid.Tests
{
	// a shown form hosting a grid, as a program that uses the control has it
	internal class GridForm : IDisposable
	{
		public Form Form;
		public C1.Win.C1FlexGrid.C1FlexGrid Grid;

		public GridForm()
		{
			Form = new Form();
			Form.ClientSize = new Size(600, 400);
			Grid = new C1.Win.C1FlexGrid.C1FlexGrid();
			Grid.Dock = DockStyle.Fill;
			Form.Controls.Add(Grid);
			Form.Show();
			Application.DoEvents();
		}

		// what the grid paints, as a picture of its client area
		public Bitmap Paint()
		{
			Bitmap bmp = new Bitmap(Grid.ClientSize.Width, Grid.ClientSize.Height);
			using (Graphics g = Graphics.FromImage(bmp))
				Call("OnPaint", new PaintEventArgs(g, new Rectangle(Point.Empty, bmp.Size)));
			return bmp;
		}

		// call a protected On... method of the grid, as Windows Forms does on an event
		public void Call(string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null,
				new Type[] { e.GetType() }, null).Invoke(Grid, new object[] { e });
			Application.DoEvents();
		}

		// a key pressed in a control (the grid or its editor)
		public static void Key(Control c, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(c, new object[] { new KeyEventArgs(key) });
			Application.DoEvents();
		}

		// the selection as "row,col row,col" (cursor, far end)
		public static string Sel(C1.Win.C1FlexGrid.C1FlexGrid g)
		{
			CellRange rg = g.SelHandler.GetRange();
			return rg.r1 + "," + rg.c1 + " " + rg.r2 + "," + rg.c2;
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
