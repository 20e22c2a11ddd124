using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace Example
{
	// a form hosting the grid: a header row, merged data and a small outline
	class Program
	{
		[STAThread]
		static void Main()
		{
			Form form = new Form();
			form.Text = "C1FlexGrid example";
			form.ClientSize = new Size(520, 360);

			C1FlexGrid grid = new C1FlexGrid();
			grid.Dock = DockStyle.Fill;
			grid.Rows.Count = 1;
			grid.Cols.Count = 4;
			grid.Cols[0].Width = 20;
			grid.Cols[1].Caption = "Region";
			grid.Cols[2].Caption = "Product";
			grid.Cols[3].Caption = "Sales";
			grid.Cols[3].DataType = typeof(int);
			grid.Cols[3].Format = "N0";

			// equal values merge down the flagged columns
			grid.AllowMerging = AllowMergingEnum.Free;
			grid.Cols[1].AllowMerging = true;
			grid.Tree.Column = 1;
			string[,] data = {
				{ "North", "Apples", "120" }, { "North", "Pears", "80" },
				{ "South", "Apples", "95" }, { "South", "Plums", "40" } };
			for (int i = 0; i < data.GetLength(0); i++)
			{
				Row row = grid.Rows.Add();
				for (int c = 0; c < 3; c++)
					grid.SetData(row.Index, c + 1, data[i, c]);
			}

			// an outline: a node with children, one of them collapsed
			Node all = grid.Rows.InsertNode(grid.Rows.Count, 0);
			all.Data = "All regions";
			Node east = all.AddNode(NodeTypeEnum.LastChild, "East");
			east.AddNode(NodeTypeEnum.LastChild, "Cherries");
			Node west = all.AddNode(NodeTypeEnum.LastChild, "West");
			west.AddNode(NodeTypeEnum.LastChild, "Grapes");
			west.Collapsed = true;
			grid.AutoSizeCols();

			form.Controls.Add(grid);
			Application.Run(form);
		}
	}
}
