using System;

namespace C1.Win.C1FlexGrid
{
	/// <summary>Specifies how cells are merged.</summary>
	public enum AllowMergingEnum
	{
		/// <summary>No merging.</summary>
		None,
		/// <summary>Merge wherever the row and column flags allow.</summary>
		Free,
		/// <summary>Merge across rows only within the span merged in the row above.</summary>
		RestrictRows,
		/// <summary>Merge down columns only within the span merged in the column to the left.</summary>
		RestrictCols,
		/// <summary>Both restrictions.</summary>
		RestrictAll,
		/// <summary>Merge fixed cells only.</summary>
		FixedOnly,
		/// <summary>Long text spills into empty cells on its right.</summary>
		Spill,
		/// <summary>Node rows spill into empty cells on their right.</summary>
		Nodes,
	}

	/// <summary>Check box states of a cell.</summary>
	public enum CheckEnum
	{
		/// <summary>No check box.</summary>
		None,
		/// <summary>Checked.</summary>
		Checked,
		/// <summary>Unchecked.</summary>
		Unchecked,
		/// <summary>Three-state checked.</summary>
		TSChecked,
		/// <summary>Three-state unchecked.</summary>
		TSUnchecked,
		/// <summary>Three-state grayed.</summary>
		TSGrayed,
	}

	/// <summary>What a clear operation removes.</summary>
	[Flags]
	public enum ClearFlags
	{
		/// <summary>Cell contents.</summary>
		Content = 1,
		/// <summary>Styles and formats.</summary>
		Style = 2,
		/// <summary>User data.</summary>
		UserData = 4,
		/// <summary>Everything.</summary>
		All = Content | Style | UserData,
	}

	// flags kept by each row and column
	[Flags]
	internal enum RowColFlags
	{
		Hidden = 1,
		Selected = 2,
		IsNode = 4,
		Collapsed = 8,
		NoSort = 16,
		NoDrag = 32,
		NoResize = 64,
		NoEdit = 128,
		Merge = 256,
		ImageAndText = 512,
	}

	/// <summary>The kind of change reported by the GridChanged event.</summary>
	public enum GridChangedTypeEnum
	{
		/// <summary>Cells need repainting.</summary>
		RepaintGrid,
		/// <summary>Sizes or visibility changed.</summary>
		GridChanged,
		/// <summary>Fixed or frozen counts changed.</summary>
		LayoutChanged,
		/// <summary>Rows were added.</summary>
		RowAdded,
		/// <summary>Rows were removed.</summary>
		RowRemoved,
		/// <summary>Rows were moved.</summary>
		RowMoved,
		/// <summary>A row's selection changed.</summary>
		RowSelected,
		/// <summary>Columns were added.</summary>
		ColAdded,
		/// <summary>Columns were removed.</summary>
		ColRemoved,
		/// <summary>Columns were moved.</summary>
		ColMoved,
		/// <summary>A column's selection changed.</summary>
		ColSelected,
		/// <summary>A node is about to collapse or expand.</summary>
		BeforeCollapse,
		/// <summary>A node collapsed or expanded.</summary>
		AfterCollapse,
		/// <summary>A cell should be scrolled into view.</summary>
		EnsureVisible,
		/// <summary>A cell should be selected.</summary>
		Select,
	}

	/// <summary>Sort order.</summary>
	public enum SortFlags
	{
		/// <summary>Not sorted.</summary>
		None,
		/// <summary>Ascending.</summary>
		Ascending,
		/// <summary>Descending.</summary>
		Descending,
	}

	/// <summary>Position of a node relative to another.</summary>
	public enum NodeTypeEnum
	{
		/// <summary>The root node.</summary>
		Root,
		/// <summary>The parent node.</summary>
		Parent,
		/// <summary>The first child.</summary>
		FirstChild,
		/// <summary>The last child.</summary>
		LastChild,
		/// <summary>The first sibling.</summary>
		FirstSibling,
		/// <summary>The last sibling.</summary>
		LastSibling,
		/// <summary>The next sibling.</summary>
		NextSibling,
		/// <summary>The previous sibling.</summary>
		PreviousSibling,
	}

	/// <summary>Where a node moves.</summary>
	public enum NodeMoveEnum
	{
		/// <summary>One level in.</summary>
		In,
		/// <summary>One level out.</summary>
		Out,
		/// <summary>Above the previous sibling.</summary>
		Up,
		/// <summary>Below the next sibling.</summary>
		Down,
		/// <summary>To the first sibling position.</summary>
		First,
		/// <summary>To the last sibling position.</summary>
		Last,
		/// <summary>Child of a target node.</summary>
		ChildOf,
	}

	/// <summary>Whether node rows come above or below their data.</summary>
	public enum SubtotalPositionEnum
	{
		/// <summary>Nodes above their data.</summary>
		AboveData,
		/// <summary>Nodes below their data.</summary>
		BelowData,
	}

	/// <summary>When selected cells are highlighted.</summary>
	public enum HighLightEnum
	{
		/// <summary>Never.</summary>
		Never,
		/// <summary>Always.</summary>
		Always,
		/// <summary>Only while the grid has the focus.</summary>
		WithFocus,
	}

	/// <summary>The focus rectangle drawn on the cursor cell.</summary>
	public enum FocusRectEnum
	{
		/// <summary>None.</summary>
		None,
		/// <summary>A dotted rectangle.</summary>
		Light,
	}

	/// <summary>Directions of a cursor move.</summary>
	public enum MoveCursorEnum
	{
		/// <summary>One cell up.</summary>
		CellUp,
		/// <summary>One cell down.</summary>
		CellDown,
		/// <summary>One cell left.</summary>
		CellLeft,
		/// <summary>One cell right.</summary>
		CellRight,
		/// <summary>The next cell, wrapping to the next row.</summary>
		CellNext,
		/// <summary>The previous cell, wrapping to the previous row.</summary>
		CellPrev,
	}

	/// <summary>Options of the autosize methods.</summary>
	[Flags]
	public enum AutoSizeFlags
	{
		/// <summary>No options.</summary>
		None = 0,
		/// <summary>Skip hidden rows and columns.</summary>
		IgnoreHidden = 1,
		/// <summary>Skip merged cells.</summary>
		IgnoreMerged = 2,
		/// <summary>Give all rows or columns the same size.</summary>
		SameSize = 4,
	}

	/// <summary>Text alignment in a cell (General: numbers right, everything else left).</summary>
	public enum TextAlignEnum
	{
		/// <summary>Left, top.</summary>
		LeftTop,
		/// <summary>Left, center.</summary>
		LeftCenter,
		/// <summary>Left, bottom.</summary>
		LeftBottom,
		/// <summary>Center, top.</summary>
		CenterTop,
		/// <summary>Center, center.</summary>
		CenterCenter,
		/// <summary>Center, bottom.</summary>
		CenterBottom,
		/// <summary>Right, top.</summary>
		RightTop,
		/// <summary>Right, center.</summary>
		RightCenter,
		/// <summary>Right, bottom.</summary>
		RightBottom,
		/// <summary>General, top.</summary>
		GeneralTop,
		/// <summary>General, center.</summary>
		GeneralCenter,
		/// <summary>General, bottom.</summary>
		GeneralBottom,
	}

	/// <summary>Image alignment in a cell.</summary>
	public enum ImageAlignEnum
	{
		/// <summary>Left, top.</summary>
		LeftTop,
		/// <summary>Left, center.</summary>
		LeftCenter,
		/// <summary>Left, bottom.</summary>
		LeftBottom,
		/// <summary>Center, top.</summary>
		CenterTop,
		/// <summary>Center, center.</summary>
		CenterCenter,
		/// <summary>Center, bottom.</summary>
		CenterBottom,
		/// <summary>Right, top.</summary>
		RightTop,
		/// <summary>Right, center.</summary>
		RightCenter,
		/// <summary>Right, bottom.</summary>
		RightBottom,
	}

	/// <summary>The built-in styles.</summary>
	public enum CellStyleEnum
	{
		/// <summary>Scrollable cells.</summary>
		Normal,
		/// <summary>Fixed cells.</summary>
		Fixed,
	}

	/// <summary>The parts of the grid that HitTest tells apart.</summary>
	public enum HitTestTypeEnum
	{
		/// <summary>Nothing.</summary>
		None,
		/// <summary>A scrollable cell.</summary>
		Cell,
		/// <summary>A column header.</summary>
		ColumnHeader,
		/// <summary>A row header.</summary>
		RowHeader,
		/// <summary>The resize edge of a column.</summary>
		ColumnResize,
		/// <summary>The resize edge of a row.</summary>
		RowResize,
		/// <summary>A cell's check box.</summary>
		Checkbox,
		/// <summary>A node's outline button.</summary>
		OutlineTree,
	}
}
