using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a range of cells, from (r1, c1) to (r2, c2).
	/// </summary>
	public struct CellRange
	{
		internal GridModel _grid;

		/// <summary>First row of the range.</summary>
		public int r1;
		/// <summary>First column of the range.</summary>
		public int c1;
		/// <summary>Last row of the range.</summary>
		public int r2;
		/// <summary>Last column of the range.</summary>
		public int c2;

		// a single cell
		internal CellRange(GridModel g, int row, int col) : this(g, row, col, row, col)
		{
		}
		// a block of cells
		internal CellRange(GridModel g, int r1, int c1, int r2, int c2)
		{
			_grid = g;
			this.r1 = r1;
			this.c1 = c1;
			this.r2 = r2;
			this.c2 = c2;
		}

		/// <summary>
		/// Gets whether the range holds a single cell.
		/// </summary>
		public bool IsSingleCell
		{
			get { return r1 == r2 && c1 == c2; }
		}

		/// <summary>
		/// Gets whether the range spans the given column.
		/// </summary>
		public bool ContainsCol(int col)
		{
			return col >= Math.Min(c1, c2) && col <= Math.Max(c1, c2);
		}

		/// <summary>
		/// Orders the range so that r1 &lt;= r2 and c1 &lt;= c2.
		/// </summary>
		public void Normalize()
		{
			if (r1 > r2) { int t = r1; r1 = r2; r2 = t; }
			if (c1 > c2) { int t = c1; c1 = c2; c2 = t; }
		}

		/// <summary>
		/// Gets or sets the image of the range's top-left cell.
		/// </summary>
		public Image Image
		{
			get
			{
				CellInfo ci = _grid.GetCellInfo(r1, c1, false);
				return ci == null ? null : ci._image;
			}
			set
			{
				_grid.GetCellInfo(r1, c1, true)._image = value;
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid, r1, c1);
			}
		}
	}
}
