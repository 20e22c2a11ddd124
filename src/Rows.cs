using System;
using System.ComponentModel;
using System.Collections;
using C1.Util.Localization;

namespace C1.Win.C1FlexGrid
{
	#region Row

	/// <summary>
	/// Represents a Row of the grid.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Rows"/> collection contains a set
	/// of Row objects.
	/// </para>
	/// </remarks>
	public class Row : RowCol
	{
		// creates a row with the given parent collection
		internal Row(RowCollection coll)
		{
			_coll = coll;
		}

		#region Public Properties

		internal ArrayList _cellData;
		internal ArrayList _cellInfo;
		internal short _nodeLevel;
		internal int _index;
		/// <summary>
		/// Gets the coordinate of the top edge of the row.
		/// </summary>
		public int Top
		{
			get
			{
				return Beg;
			}
		}

		/// <summary>
		/// Gets the coordinate of the bottom edge of the row.
		/// </summary>
		public int Bottom
		{
			get
			{
				return End;
			}
		}

		/// <summary>
		/// Gets or sets the height this row (-1 means use default height).
		/// </summary>
		public int Height
		{
			get { return Size; }
			set { Size = value; }
		}
		/// <summary>
		/// Gets or sets the height for this row elements (-1 means use default height).
		/// </summary>
		public int HeightDisplay
		{
			get { return SizeDisplay; }
			set { SizeDisplay = value; }
		}
		/// <summary>
		/// Gets the position of the row within its parent collection.
		/// </summary>
		public override int Index
		{
			// Update recomputes _index for every row only when the collection is dirty, so reading
			// Index after an insert or move never returns a stale position.
			get { _coll.Update(); return _index; }
		}

		/// <summary>
		/// Gets the position of the row within its parent collection and throws
		/// an exception if the row does not belong to a grid.
		/// </summary>
		public virtual int SafeIndex
		{
			// Index is -1 when the row is not in a grid; any negative index throws here instead of
			// reaching the cell accessors.
			get{ int n = Index; if (n < 0) throw new Exception("Row does not belong to grid."); return n; }
		}

		/// <summary>
        /// Gets the index of the element in its parent's DataSource.
		/// </summary>
		public int DataIndex
		{
			// _dataIndex is derived in RowCollection.Update: node rows and rows inside the fixed
			// area get -1, and the other rows count up from 0.
			get { _coll.Update(); return _dataIndex; }
		}

		/// <summary>
		/// Gets or sets the caption for this row (text in first fixed cell).
		/// </summary>
		[Browsable(false)]
		public string Caption
		{
			get
			{
				GridModel grid = _coll._grid;
				if (grid != null && grid._cols._fixed > 0)
					return grid.GetDataDisplay(SafeIndex, 0);
				else
					return "";
			}
			set
			{
				GridModel grid = _coll._grid;
				if (grid != null && grid._cols._fixed > 0)
					grid.SetData(SafeIndex, 0, value, false);
			}
		}

		/// <summary>
		/// Clears specific area of the grid.
		/// </summary>
		/// <param name="clear"/>
		[Browsable(false)]
		public override void Clear(ClearFlags clear)
		{
			base.Clear (clear);

			// clear whole row content
			if ((clear & ClearFlags.Content) != 0)
			{
				GridModel grid = _coll._grid;
				int r = Index;
				for (int c = 0; c < grid._cols.Count; c++)
					grid.ClearCell(r, c, ClearFlags.Content);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this row is a node.
		/// </summary>
		public bool IsNode
		{
			get { return (_flags & RowColFlags.IsNode) != 0; }
			set
			{
				if (IsNode == value)
					return;

				GridModel grid = _coll._grid;
				grid.AssertNotBound();

				// expand on IsNode=false
				if (!value)
					this.Node.Collapsed = false;

				// do the job
				grid._tree.SetIsNode(this, value);
			}
		}

		/// <summary>
		/// Provides access to the Node properties of the row.
		/// </summary>
		public Node Node
		{
			get { return _coll._grid._tree.GetNode(this); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this row is selected.
		/// </summary>
		[Browsable(false)]
		public override bool Selected
		{
			get { return (_flags & RowColFlags.Selected) != 0; }
			set 
			{
				if (Selected != value)
				{
					SetFlags(RowColFlags.Selected, value);
					// The notification is sent only when the flag actually changes, so assigning
					// the same value repaints nothing.
					_coll.NotifyViews(GridChangedTypeEnum.RowSelected, Index, -1); 
				}
			}
		}

		#endregion


	}
	#endregion

	#region Column
	/// <summary>
	/// Represents a Column of the Grid.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Cols"/> collection contains a set of Column objects.
	/// </para>
	/// </remarks>
	public class Column : RowCol
	{
		internal string _name;
		internal SortFlags _sort;

		// create a column with the given parent and index
		internal Column(ColumnCollection coll, int index)
		{
			_coll = coll;
			_dataIndex = index;
		}

		#region Properties

		/// <summary>
		/// Gets the coordinate of the left edge of the column.
		/// </summary>
		[Browsable(false)]
		public int Left
		{
			get
			{
				return Beg;
			}
		}

		/// <summary>
		/// Gets the coordinate of the right edge of the column.
		/// </summary>
		[Browsable(false)]
		public int Right
		{
			get
			{
				return End;
			}
		}

		/// <summary>
		/// Gets or sets the width for this column (-1 means use default width).
		/// </summary>
		[C1Description("Width", "Gets or sets the width for this column (-1 means use default width)."), DefaultValue(-1), C1Category("Layout")]
		public int Width
		{
			get	{ return Size; }
			set { Size = value;	}
		}
		/// <summary>
		/// Gets or sets the width for this column's elements (-1 means use default width).
		/// </summary>
		[Browsable(false)]
		public int WidthDisplay
		{
			get	{ return SizeDisplay; }
			set { SizeDisplay = value;	}
		}
		/// <summary>
		/// Gets the position of the column within its parent collection.
		/// </summary>
		[Browsable(false)]
		public virtual int SafeIndex
		{
			get{ int n = this.Index; if (n < 0) throw new Exception("Column does not belong to grid."); return n; }
		}

		/// <summary>
		/// Gets the index of the element in its parent's DataSource.
		/// </summary>
		[Browsable(false)]
		public int DataIndex
		{
			get 
			{ 
				GridModel grid = _coll._grid;
				if (grid != null && grid.IsDataBound())
					return grid._dataSource.ColumnIndex(_name);
				else
				{
					// When unbound, the data index is the position minus the fixed count, so fixed
					// columns report -1.
					int data = this.Index - _coll._fixed;
					return data >= 0 ? data : -1;
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this column can be sorted by clicking on the header.
		/// </summary>
		[Category("Behavior"), DefaultValue(true), C1Description("Col.AllowSorting", "Gets or sets whether this column can be sorted by clicking on the column header.")]
		public bool AllowSorting
		{
			get { return (_flags & RowColFlags.NoSort) == 0; }
			set 
			{
				if (AllowSorting != value)
					SetFlags(RowColFlags.NoSort, !value);
			}
		}

		/// <summary>
		/// Gets or sets the name for a column (can be used as an indexer).
		/// </summary>
		[C1Category("Layout"), C1Description("Col.Name", "Gets or sets the name for this column (can be used as an indexer)."), MergableProperty(false)]
		public string Name
		{
			get { if (_name==null) return ""; else return _name; }
			set { _name = value; _coll.NotifyViews(GridChangedTypeEnum.RepaintGrid); }
		}

		/// <summary>
		/// Gets or sets the sort order for column.
		/// </summary>
		[Browsable(false)]
		public SortFlags Sort
		{
			get	{ return _sort; }
			set { _sort = value; }
		}

		/// <summary>
		/// Gets column's parent collection index.
		/// </summary>
		[Browsable(false)]
		public override int Index
		{
			// Column indexes are looked up in the column's own collection, with or without a grid.
			get { return _coll._items.IndexOf(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this column is selected.
		/// </summary>
		[Browsable(false)]
		public override bool Selected
		{
			get { return (_flags & RowColFlags.Selected) != 0; }
			set 
			{
				if (Selected != value)
				{
					SetFlags(RowColFlags.Selected, value);
					_coll.NotifyViews(GridChangedTypeEnum.ColSelected, -1, Index); 
				}
			}
		}

		/// <summary>
		/// Gets or sets the caption for this row or column (text in first fixed cell).
		/// </summary>
		[C1Description("Caption", "Gets or sets the caption for a Row or Column (text at first fixed cell)."), C1Category("Layout")]
		public string Caption
		{
			get
			{
				GridModel grid = _coll._grid;
				if (grid != null && grid._rows._fixed > 0)
					return grid.GetDataDisplay(0, SafeIndex);
				else
					return "";
			}
			set
			{
				GridModel grid = _coll._grid;
				if (grid != null && grid._rows._fixed > 0)
					grid.SetData(0, SafeIndex, value, false);
			}
		}

		/// <summary>
		/// Clears specific area of the grid.
		/// </summary>
		/// <param name="clear"/>
		[Browsable(false)]
		public override void Clear(ClearFlags clear)
		{
			base.Clear (clear);

			// clear whole column content
			if ((clear & ClearFlags.Content) != 0 && _coll._grid != null)
			{
				GridModel grid = _coll._grid;
				int c = Index;
				for (int r = 0; r < grid._rows.Count; r++)
					grid.ClearCell(r, c, ClearFlags.Content);
			}
		}
		#endregion

		#region Column String Persistance

		internal string BuildString(bool includeDefault)
		{
			string col = "";
			System.Reflection.PropertyInfo[] pis = this.GetType().GetProperties();
			foreach (System.Reflection.PropertyInfo pi in pis)
			{
				if (IsBrowsable(pi))
				{
					object value = pi.GetValue(this, null);
					if (value != null)
						if (includeDefault || !IsDefaultValue(pi, value))
						{
							if (value is string)
							{
								string sv = (string)value;
								// Empty strings are never written, so reading back leaves those
								// properties unchanged.
								if (sv.Length == 0)
									continue;

								// Tabs are replaced because the collection string uses a tab to
								// end each column entry.
								sv = sv.Replace('\t', ' ');
								// Quotes inside the value are escaped so that the colons and
								// semicolons inside it are skipped by IndexOfUnquoted when the
								// text is read back.
								value = "\"" + sv.Replace("\"", DOUBLEQUOTE) + "\"";
							}
							col += String.Format("{0}:{1};", pi.Name, C1.Win.C1FlexGrid.Util.Types.ToString(value));
						}
				}
			}

			return col;
		}
		internal bool ParseString(string str)
		{
			System.Reflection.PropertyInfo[] pis = this.GetType().GetProperties();
			foreach (System.Reflection.PropertyInfo pi in pis)
			{
				if (IsBrowsable(pi))
				{
					string propVal = GetColumnProperty(str, pi.Name);
					if (propVal != null)
					{
						try
						{
							object val = C1.Win.C1FlexGrid.Util.Types.FromString(propVal, pi.PropertyType);
							pi.SetValue(this, val, null);
						}
						catch {}
					}
				}
			}
			return true;
		}
		// return true is property is publuc and should be persisted
		internal bool IsBrowsable(System.Reflection.PropertyInfo pi)
		{
			// read-write public properties only
			if (!pi.CanRead || !pi.CanWrite)
				return false;

			// Browsable attribute?
			object[] ai = pi.GetCustomAttributes(typeof(BrowsableAttribute), true);
			// Properties with no Browsable attribute are persisted; only an explicit
			// Browsable(false) keeps a property out.
			if (ai.Length == 0)
				return true;

			// should we persist this property?
			BrowsableAttribute ba = (BrowsableAttribute)ai[0];
			return ba.Browsable;
		}
		// return true if the property has its default value
		internal bool IsDefaultValue(System.Reflection.PropertyInfo pi, object value)
		{
			if (value == null)
				return true;

			// DefaultValue attribute?
			object[] ai = pi.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), true);
			if (ai.Length == 0)
				return false;

			// should we persist this property?
			DefaultValueAttribute ba = (DefaultValueAttribute)ai[0];
			// Properties with no DefaultValue attribute always count as non-default and are always
			// written.
			return value.Equals(ba.Value);
		}
		internal string GetColumnProperty(string str, string name)
		{
			// This matches the name anywhere outside quotes, so a name that ends another
			// property's name, such as Width inside WidthDisplay, can match that longer entry if
			// it comes first.
			int i = IndexOfUnquoted(str, name+":");
			if (i < 0)
				return null;
			// i now points at the colon; the value starts after it and ends at the next unquoted
			// semicolon.
			i += name.Length;

			int end = IndexOfUnquoted(str, ";", i);
			if (end < 0)
				return null;

			str = str.Substring(i+1, end-i-1);

			// remove quotes if any and escaped double quotes
			if (str.Length > 1 && str.StartsWith("\"") && str.EndsWith("\""))
			{
				str = str.Substring(1, str.Length-2);
				str = str.Replace(DOUBLEQUOTE, "\"");
			}
			return str;
		}
		internal static int IndexOfUnquoted(string str, string strFind)
		{
			return IndexOfUnquoted(str, strFind, 0);
		}
		internal static int IndexOfUnquoted(string str, string strFind, int start)
		{
			int pos = str.IndexOf(strFind, start);
			while (pos > -1)
			{
				bool quoted = false;
				// The quote state is rebuilt by counting quote characters from the start of the
				// string for each candidate match.
				for (int i = 0; i < pos; i++)
				{
					if (str[i] == '\"')
						quoted = !quoted;
				}
				if (!quoted)
					break;

				pos = str.IndexOf(strFind, pos+1);
			}
			return pos;
		}
		#endregion
	}
	#endregion

	#region RowCollection
	/// <summary>
	/// RowCollection base class.
	/// </summary>
	public abstract class RowColCollection : IEnumerable
	{
		#region Collection Members

		internal ArrayList _items;		// array of rows/columns
		internal int _fixed;			// number of fixed rows/cols inside grid
		internal int _frozen;			// number of scrolling rows/cols inside grid that don't scroll
		internal bool _dirty;			// true after insertion/deletion
		internal int _defaultSize;	// default size
		internal int _minSize;		// minimum row/col size (overrides actual properties)
		internal int _maxSize;
		internal int _lastVisible;
		internal GridModel _grid;
		#endregion

		#region IEnumerable Members
		// IEnumerable interface:  used in embedded for-each loops
		public System.Collections.IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
		#endregion

		#region Public Collection Properties

		internal RowCol this[int index]
		{
			get { return (RowCol)_items[index]; }
		}

		/// <summary>
		/// Gets or sets the number of rows currently defined in the grid.
		/// </summary>
		public virtual int Count
		{
			get { return _items.Count; }
			set { throw new System.ApplicationException("Cannot set in base class."); }
		}

		/// <summary>
		/// Gets or sets the number of fixed row/columns in the grid.
		/// </summary>
		/// <remarks>
		/// <P>Fixed rows and columns are usually used to display header information.</P>
		/// </remarks>
		[C1Description("Fixed", "Gets or sets the number of fixed elements in the collection."), DefaultValue(1), C1Category("Layout")]
		public virtual int Fixed
		{
			get	{ return _fixed; }
			set 
			{
				if (_fixed != value)
				{
					_fixed = value;
					this.SetDirty();
					this.NotifyViews(GridChangedTypeEnum.LayoutChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of frozen rows/columns within the grid.
		/// </summary>
		/// <remarks>
		/// <P>Frozen rows and columns are scrollable rows and columns that don't scroll.</P>
		/// </remarks>
		[C1Description("Frozen", "Gets or sets the number of frozen elements in the collection."), DefaultValue(0), C1Category("Layout")]
		public virtual int Frozen
		{
			get	{ return _frozen; }
			set 
			{
				if (_frozen != value)
				{
					_frozen = value;
					this.SetDirty();
					this.NotifyViews(GridChangedTypeEnum.LayoutChanged);
				}
			}
		}
		#endregion

		#region Move, remove

		/// <summary>
		/// Moves an element in the collection to a different position.
		/// </summary>
		public virtual void Move(int indexOld, int indexNew)
		{
			if (indexNew == indexOld)
				return;

			RowCol rc = this[indexOld];
			_items.RemoveAt(indexOld);
			_items.Insert(indexNew, rc);
			this.SetDirty();
		}
		/// <summary>
		/// Moves a group of elements in the collection to a different position.
		/// </summary>
		public virtual void MoveRange(int index, int count, int indexNew)
		{
			// be forgiving if no hurt done
			if (index == indexNew || count < 1)
				return;

			// sanity checks
		  if (index + count > _items.Count)
			  throw new System.ArgumentException("Bad arguments in MoveRange command (index+count > list size)");
		  // The upper bound is Count - count because the target index is applied after the range
		  // is removed; for example, moving 3 items in a list of 10 allows a target from 0 to 7.
		  if (indexNew < 0 || indexNew > _items.Count - count)
					throw new System.ArgumentException("Bad arguments in MoveRange command (indexNew is out of range)");

			// build a list out of the rows being moved
			ArrayList rcList = new ArrayList(count);
			for (int i = 0; i < count; i++)
				rcList.Add(_items[index + i]);

			// remove the old rows
			_items.RemoveRange(index, count);

			// insert the rows in the new position
			_items.InsertRange(indexNew, rcList);
			this.SetDirty();
		}
		/// <summary>
		/// Determines whether an element is in the collection.
		/// </summary>
		public bool Contains(RowCol item)
		{
			return _items.Contains(item);
		}
		#endregion

		#region Size properties

		/// <summary>
		/// Gets or sets the minimum size of a rows/columns in the grid.
		/// </summary>
		/// <remarks>
		/// <P>Use to set limits to the height or width for the grid's rows and columns.
		/// MinSize overrides settings for individual rows/columns.</P>
		/// </remarks>
		[C1Description("MinSize", "Gets or sets the minimum size for element in the collection."), DefaultValue(0), C1Category("Layout")]
		public int MinSize
		{
			get { return _minSize; }
			set
			{
				if (_minSize != value)
				{
					_minSize = value;
					this.SetDirty();
					this.NotifyViews(GridChangedTypeEnum.GridChanged);
				}
			}
		}

		/// <summary>
		/// Maximum size of a rows/columns in the grid.
		/// </summary>
		/// <remarks>
		/// <P>Use to set limits to the height or width for the grid's rows and columns.
		/// MaxSize overrides settings for individual rows/columns.</P>
		/// </remarks>
		[C1Description("MaxSize", "Gets or sets the maximum size for element in the collection."), DefaultValue(0), C1Category("Layout")]
		public int MaxSize
		{
			get		{ return _maxSize; }
			set
			{
				if (_maxSize != value)
				{
					_maxSize = value;
					this.SetDirty();
					this.NotifyViews(GridChangedTypeEnum.GridChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the default size of rows/columns in the grid.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DefaultSize
		{
			get		
			{
				return _defaultSize; 
			}
			set	
			{ 
				if (_defaultSize != value)
				{
					if (value < 0)	value = 0;
					_defaultSize = value; 
					this.SetDirty();
					this.NotifyViews(GridChangedTypeEnum.GridChanged);
				}
			}
		}
		#endregion

		#region Inner Workings

		// fast binary search to find collection item that intersects given screen position
		internal int GetItemAt(int pos)
		{
			int low=0;
			int nItems = _items.Count;
			int item;
			RowCol rowcol;

			// empty grid?
			if (pos < 0 || nItems == 0)
				return -1;

			// is position after the end of all the content?
			rowcol = this[nItems-1];
			// -100 is returned when the position lies past the end of all items, which keeps it
			// apart from the -1 returned for a negative position or an empty collection.
			if (pos > rowcol.End)
				return -100;
			if (pos >= rowcol.Beg)
				return nItems-1;

			// fast binary search
			while (nItems > low) // not found condition
			{
				// Binary search over item start offsets; it relies on Beg growing with the index,
				// which holds once Update has run. low is the low bound and nItems the high
				// bound.
				item = (low + nItems) / 2;
				rowcol = this[item];
				int beg = rowcol.Beg;
				if (beg > pos)
					nItems = item;
				else
					low = item;
				// The loop stops as soon as the probed item covers the position; otherwise it runs
				// until the bounds meet, leaving the last item whose start is at or before the
				// position.
				if (beg <= pos && (beg + rowcol.SizeDisplay) > pos)
					break;
			}
			return low >= _items.Count ? -1 : low;
		}

		// update all rows in a collection (run when row heights change)
		internal virtual void Update()
		{
			// nothing dirty?
			if (!_dirty)
				return;

			// update offsets
			int offset = 0;
			RowCol lastVis = null;
			foreach (RowCol rc in _items)
			{
				// Hidden items take the current offset but add nothing to it, so a hidden item
				// shares its start with the next visible one.
				rc._offset = offset;
				if ((rc._flags & RowColFlags.Hidden) == 0)
				{
					offset += rc.SizeDisplay;
					lastVis = rc;
				}
			}
			// _lastVisible is -1 when the collection is empty or every item is hidden.
			_lastVisible = lastVis == null ? -1 : lastVis.Index;

			// took care of business
			_dirty = false;
		}

		// marks row collection as dirty, so it's flushed before its next use
		internal void SetDirty()
		{
			// These clamps keep the fixed count within 0..Count and the frozen count within
			// 0..(Count - fixed); for example, with 5 items and 3 fixed, a frozen value of 4
			// becomes 2.
			if (_fixed < 0)			_fixed = 0;
			if (_fixed > _items.Count)	_fixed = _items.Count;
			if (_frozen < 0)			_frozen = 0;
			if (_frozen > _items.Count - _fixed)	_frozen = _items.Count - _fixed;
			// Only the flag is set here; offsets and indexes are rebuilt lazily by Update the next
			// time they are read.
			_dirty = true;
		}
		// helper function for automatically flushed access to the property
		internal int GetLastVisible()
		{
			if (_dirty)
				this.Update();
			return _lastVisible;
		}

		// returns true if index is in the top or left fixed area
		internal bool IsFixed(int index) { return index < _fixed; }
		/// <summary>
		/// The frozen test covers the fixed area as well, so index 0 counts as frozen whenever
		/// there is at least one fixed item.
		/// </summary>
		internal bool IsFrozen(int index) { return index < _fixed + _frozen; }

		// create a new style
		internal C1.Win.C1FlexGrid.Util.Styles.Style AddStyle()
		{
			return _grid._styles.AddInternal();
		}
		// get a built-in style
		internal C1.Win.C1FlexGrid.Util.Styles.Style GetStyle(CellStyleEnum se)
		{
			return _grid._styles[se]._style;
		}
		// notify views that the grid changed
		internal void NotifyViews(GridChangedTypeEnum action, int r1, int c1, int r2, int c2)
		{	
			if (_grid != null)
				_grid.NotifyViews(action, r1, c1, r2, c2);
		}
		// notify views that the grid changed
		internal void NotifyViews(GridChangedTypeEnum action, int row, int col)
		{
			NotifyViews(action, row, col, row, col);
		}
		// notify views that the grid changed
		internal void NotifyViews(GridChangedTypeEnum action)
		{
			NotifyViews(action, -1, -1, -1, -1);
		}
		#endregion
	}

	/// <summary>
	/// Collection of Rows.
	/// </summary>
	/// <remarks>
	/// <para>Use the <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Cols"/> and 
	/// <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Rows"/> properties to add and remove 
	/// columns and rows.
	/// </para>
	/// </remarks>
	public class RowCollection : RowColCollection
	{
		#region Count, Insert, Remove
		internal RowCollection(GridModel grid, int nItems, int nFixed, int defaultSize)
		{
			_grid = grid;
			_fixed = nFixed;
			_frozen = 0;
			_defaultSize = defaultSize;

			_items = new ArrayList(nItems);
			for (int i = 0; i < nItems; i++)
				_items.Add(new Row(this));

			this.SetDirty();
		}
		/// <summary>
		/// Provides access to the rows within the collection by index.
		/// </summary>
		public new Row this[int index]
		{
			get { return (Row)_items[index]; }
		}

		/// <summary>
		/// Gets or sets the number of rows currently defined in the grid.
		/// </summary>
		[C1Category("Layout"), C1Description("Row.Count", "Gets or sets the number of rows in the grid."), DefaultValue(50)]
		public override int Count
		{
			get { return _items.Count; }
			set
			{
				if (_items.Count == value)
					return;
				_grid.AssertNotBound();

				SetCount(value);
			}
		}
		internal void SetCount(int value)
		{
			SetCount(value, true);
		}
		internal void SetCount(int value, bool notify)
		{
			int oldval = _items.Count;
			if (value > oldval)
			{
				if (_items.Capacity < value)
					_items.Capacity = value;

				for (int i = oldval; i < value; i++)
					_items.Add(new Row(this));
					
				this.SetDirty();
				if (notify) this.NotifyViews(GridChangedTypeEnum.RowAdded); 
			}
			else if (value < oldval)
			{
				_items.RemoveRange(value, oldval - value);
				this.SetDirty();				
				if (notify) this.NotifyViews(GridChangedTypeEnum.RowRemoved); 
			}
		}
		/// <summary>
		/// Gets or sets the number of fixed rows at the top of the grid.
		/// </summary>
		public override int Fixed
		{
			get	{ return _fixed; }
			set 
			{
				// When bound, the fixed count cannot be assigned directly, because data rows must
				// stay aligned with the data source, so unbound rows are inserted or removed one
				// at a time at the fixed boundary.
				if (_grid.IsDataBound())
				{
					// add fixed rows if needed
					while (value > _fixed) { _fixed++; InsertInternal(_fixed-1, false, false); }

					// undo fixed rows if needed
					while (value < _fixed) { _fixed--; RemoveInternal(_fixed, false); }
				}
				else
					base.Fixed = value;
			}
		}
		/// <summary>
		/// Adds a new row at the end of the row collection.
		/// </summary>
		public Row Add()
		{
			return InsertInternal(_items.Count, true, false);
		}
		/// <summary>
		/// Inserts a row at the specified position.
		/// </summary>
		public Row Insert(int index)
		{
			return InsertInternal(index, true, false);
		}
		/// <summary>
		/// Inserts a row at the specified position and converts it to a node.
		/// </summary>
		/// <returns> Node object.</returns>
		public Node InsertNode(int index, int level)
		{
			Row row = InsertInternal(index, false, true);
			// The Level setter marks the rows dirty, so their node level range is recomputed.
			Node node = row.Node;
			node.Level = level;
			// InsertInternal hid the row by the data row rule; a node is hidden only under a
			// collapsed or hidden parent node.
			Node parent = node.GetNode(NodeTypeEnum.Parent);
			row.Visible = parent == null || (!parent.Collapsed && parent.Row.Visible);
			return node;
		}
		internal Row InsertInternal(int index, bool useDataSource, bool isNode)
		{
			// When bound, the new item is created through the data source; its row appears in the
			// collection as a result of that insert, at the first data row from index on.
			if (useDataSource && _grid.IsDataBound())
			{
				// insert row in data source, before the data rows from index on (nodes hold no data)
				int data = index - _fixed;
				for (int i = _fixed; i < index; i++)
					if (this[i].IsNode) data--;
				return this[_grid._dataSource.InsertAt(data)];
			}
			else
			{
				// insert a new row
				Row row = new Row(this);
				_items.Insert(index, row);
				this.SetDirty();

				// hide new row if outline parent is collapsed
				bool fSetDirty = false;
				// A new row is hidden if any ancestor in the outline is collapsed or not visible,
				// so inserting under a collapsed node does not reveal it.
				for (Node node = row.Node; node != null; node = node.GetNode(NodeTypeEnum.Parent))
				{
					if (!node.Row.Visible || node.Collapsed)
					{
						row._flags |= RowColFlags.Hidden;
						fSetDirty = true;
						break;
					}
				}

				// convert to a node
				if (isNode)
				{
					row._flags |= RowColFlags.IsNode;
					fSetDirty = true;
				}

				// set outline rows dirty
				if (fSetDirty)
					this.SetDirty();

				// notify grid of new row
				this.NotifyViews(GridChangedTypeEnum.RowAdded, index, -1);

				// return the new row
				return this[index];
			}
		}
		/// <summary>
		/// Inserts a group of rows at the given position.
		/// </summary>
		public void InsertRange(int index, int count)
		{
			_grid.AssertNotBound();

			// insert new rows
			for (int i = 0; i < count; i++)
				_items.Insert(index, new Row(this));

			// notify grid of new row
			this.SetDirty();
			// A single notification is sent with the first index so the views refresh once after
			// all rows are present.
			this.NotifyViews(GridChangedTypeEnum.RowAdded, index, -1);	// must notify after all the rows have been added
		}

		/// <summary>
		/// Removes the specified row from the collection
		/// </summary>
		public Row Remove(int index)
		{
			return RemoveInternal(index, true);
		}
		internal Row RemoveInternal(int index, bool useDataSource)
		{
			// get row to remove
			Row row = this[index];

			// automatically un-collapse levels that are being removed
			if (row.IsNode)
				row.Node.Collapsed = false;

			// Rows with a data index are removed through the data source. Fixed rows and node rows
			// have data index -1, so they are removed from the grid list directly.
			if (useDataSource && _grid.IsDataBound() && row.DataIndex > -1)
			{
				// remove row in data source
				_grid._dataSource.RemoveAt(row.DataIndex);
				return row;
			}
			else
			{
				// do it
				_items.RemoveAt(index);
				this.SetDirty();

				// notify grid of removed row
				this.NotifyViews(GridChangedTypeEnum.RowRemoved, index, -1);

				return row;
			}
		}
		/// <summary>
		/// Removes a group of rows from the collection.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			_grid.AssertNotBound();
			for (int i = 0; i < count; i++)
				_items.RemoveAt(index);
			this.SetDirty();						// must notify after all the rows have been removed
			this.NotifyViews(GridChangedTypeEnum.RowRemoved, index, -1);	
		}
		#endregion

		#region Move
		/// <summary>
		/// Moves a row to a different position.
		/// </summary>
		public override void Move(int indexOld, int indexNew)
		{
			MoveInternal(indexOld, indexNew, true);
		}

		internal void MoveInternal(int indexOld, int indexNew, bool useDataSource)
		{
			// try to move inside data base
			if (useDataSource && _grid.IsDataBound())
			{
				// get rows to be moved
				int dataOld = this[indexOld].DataIndex;
				// Both the source and target rows are looked up before the move, so each index
				// must be valid in the current row list.
				int dataNew = this[indexNew].DataIndex;

				// both rows from data bound area?
				if (dataOld > -1 && dataNew > -1)
				{
					// move in data base
					_grid._dataSource.Move(dataOld, dataNew);
					this.NotifyViews(GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1);
					return;
				}

				// can't move a data row to a fixed space
				if (dataOld > -1 || dataNew > -1)
					throw new ArgumentException("Invalid position for data row.");
			}

			// do the job
			base.Move(indexOld, indexNew);
			this.NotifyViews(GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1);
		}

		/// <summary>
		/// Moves a range of rows to a different position.
		/// </summary>
		public override void MoveRange(int index, int count, int indexNew)
		{
			_grid.AssertNotBound();
			base.MoveRange(index, count, indexNew);
			this.NotifyViews(GridChangedTypeEnum.RowMoved, index, -1, indexNew, -1);
		}
		#endregion

		#region Selected
		/// <summary>
		/// Gets a RowCollection with only the selected rows from this collection.
		/// </summary>
		[C1Description("Selected", "Gets the collection of selected rows."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public RowCollection Selected
		{
			get 
			{
				// get all the selected rows
				ArrayList rows = new ArrayList();
				foreach (Row ri in _items)
				{
					if (ri.Selected)
						rows.Add(ri);
				}

				// create a new collection
				RowCollection newcol = new RowCollection(_grid, 0, 0, this._defaultSize);
				// The selection collection shares the row objects, and the constructor's SetDirty
				// ran on an empty list, so the fixed and frozen counts there are 0.
				newcol._items = rows;
				return newcol; 
			}
		}
		#endregion

		#region Inner Workings
		// update all rows in a collection (run after insert or delete or row resize)
		internal override void Update()
		{
			// nothing dirty?
			if (!_dirty)
				return;

			// reset node level range
			_maxNodeLevel = -1;
			// The level range starts inverted (max -1, min int.MaxValue) so the first node row
			// sets both; with no node rows it stays inverted.
			_minNodeLevel = int.MaxValue;

			// update Index, Offset and NodeLevel
			int offset = 0;
			int i = 0;
			// dataIndex starts at minus the fixed count, so with 2 fixed rows the first two
			// non-node rows get -1 and the third gets 0. Node rows do not advance the counter, so
			// data rows keep consecutive data indexes around group headers.
			int dataIndex = - _fixed;
			_lastVisible = -1;
			foreach (Row r in _items)
			{
				r._index = i++;
				r._offset = offset;
				// Unlike the base Update, hidden rows are not skipped here; every row advances the
				// offset by its display size.
				offset += r.SizeDisplay;
				if ((r._flags & RowColFlags.Hidden) == 0)
					_lastVisible = r._index;

				// keep track of node levels
				if ((r._flags & RowColFlags.IsNode) != 0)
				{
					// Node rows are outline headers with no data source item behind them, so they
					// never get a data index.
					r._dataIndex = -1;
					if (_maxNodeLevel < r._nodeLevel)
						_maxNodeLevel = r._nodeLevel;
					if (_minNodeLevel > r._nodeLevel)
						_minNodeLevel = r._nodeLevel;
				}
				else
				{
					r._dataIndex = dataIndex < 0 ? -1 : dataIndex;
					dataIndex++;
				}
			}

			// took care of business
			_dirty = false;
		}

		internal int _maxNodeLevel;
		internal int _minNodeLevel;
		#endregion
	}
	#endregion

	#region ColumnCollection
	/// <summary>
	/// Collection of Columns.
	/// </summary>
	/// <remarks>
	/// <para>Use the <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Cols"/> and 
	/// <see cref="C1.Win.C1FlexGrid.C1FlexGridBase.Rows"/> properties to add and remove 
	/// columns and rows.
	/// </para>
	/// </remarks>
	public class ColumnCollection : RowColCollection
	{
		#region Count, Insert, Remove
		internal string _colDef;
		// used to create collections
		internal ColumnCollection(GridModel grid, int nItems, int nFixed, int defaultSize)
		{
			_grid = grid;
			_fixed = nFixed;
			this._defaultSize = defaultSize;
			this._lastVisible = -1;

			_items = new ArrayList(nItems);
			for (int i = 0; i < nItems; i++)
				_items.Add(new Column(this, i));

			this.SetDirty();
		}

		/// <summary>
		/// Accesses a column by index.
		/// </summary>
		public new Column this[int index]
		{
			get { return (Column)_items[index]; }
		}

		/// <summary>
		/// Accesses a column by name.
		/// </summary>
		public Column this[string name]
		{
			get	
			{ 
				foreach (Column c in _items)
				{
					if (string.Compare(name, c.Name, true) == 0)
						return c;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the number of columns currently defined in the grid.
		/// </summary>
		[C1Category("Layout"), C1Description("Col.Count", "Gets or sets the number of columns in the grid."), DefaultValue(10)]
		public override int Count
		{
			get { return _items.Count; }
			set
			{
				if (value < 0)
					throw new ArgumentException("Number of Columns must be positive");

				// # columns is increased
				int oldval = _items.Count;
				if (value > oldval)
				{
					for (int i = oldval; i < value; i++)
						_items.Add(new Column(this, i));
						
					SetDirty();
					NotifyViews(GridChangedTypeEnum.ColAdded);
				}

				// drop columns (cleanup references to deleted columns)
				if (value < oldval)
				{
					// Columns are removed from the end one at a time through RemoveAt, so every
					// row's cell lists shrink with them.
					for (;value < oldval;oldval--)
						this.RemoveAt(oldval-1);

					SetDirty();
					NotifyViews(GridChangedTypeEnum.ColRemoved);
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of left fixed columns in the grid.
		/// </summary>
		public override int Fixed
		{
			get	{ return _fixed; }
			set 
			{ 
				if (_grid.IsDataBound())
				{
					// add fixed columns if needed
					while (value > _fixed) { _fixed++; Insert(_fixed-1); }

					// undo fixed columns if needed
					while (value < _fixed) { _fixed--; Remove(_fixed); }
				}
				else
					base.Fixed = value;
			}
		}

		/// <summary>
		/// Adds a new column at the end of the column collection.
		/// </summary>
		public Column Add()
		{
			return Insert(this.Count);
		}
		/// <summary>
		/// Inserts a column at the specified position.
		/// </summary>
		public Column Insert(int index)
		{
			// The new column's data index is the current count, so it points past every existing
			// slot in the per-row cell data.
			_items.Insert(index, new Column(this, this.Count));
			this.SetDirty();
			this.NotifyViews(GridChangedTypeEnum.ColAdded, -1, index);
			return this[index];
		}
		/// <summary>
		/// Inserts a group of columns at the given position.
		/// </summary>
		public void InsertRange(int index, int count)
		{
			for (int i = 0; i < count; i++)
				_items.Insert(index, new Column(this, this.Count));
			this.SetDirty();
			this.NotifyViews(GridChangedTypeEnum.ColAdded, -1, index);
		}

		/// <summary>
		/// Removes the specified column from the collection
		/// </summary>
		public Column Remove(int index)
		{
			Column col = this[index];

			RemoveAt(index);
			this.SetDirty();
			this.NotifyViews(GridChangedTypeEnum.ColRemoved, -1, index);

			return col;
		}
		/// <summary>
		/// Removes a group of columns from the collection.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			for (int i = 0; i < count; i++)
				RemoveAt(index);
			this.SetDirty();
			this.NotifyViews(GridChangedTypeEnum.ColRemoved, -1, index);
		}
		#endregion

		#region Move, Selected
		/// <summary>
		/// Moves a column to a different position.
		/// </summary>
		public override void Move(int indexOld, int indexNew)
		{
			base.Move(indexOld, indexNew);
			this.NotifyViews(GridChangedTypeEnum.ColMoved, -1, indexOld, -1, indexNew);
		}
		/// <summary>
		/// Moves a range of columns to a different position.
		/// </summary>
		public override void MoveRange(int index, int count, int indexNew)
		{
			base.MoveRange(index, count, indexNew);
			this.NotifyViews(GridChangedTypeEnum.ColMoved, -1, index, -1, indexNew);
		}

		/// <summary>
		/// Gets a ColumnCollection with only the selected columns from this collection.
		/// </summary>
		[Browsable(false)]
		public ColumnCollection Selected
		{
			get 
			{
				// get all the selected columns
				ArrayList cols = new ArrayList();
				foreach (Column c in _items)
				{
					if (c.Selected)
						cols.Add(c);
				}

				// create a new collection
				ColumnCollection newcol = new ColumnCollection(_grid, 0, 0, this._defaultSize);
				newcol._items = cols;
				return newcol; 
			}
		}
		#endregion

		#region Inner Workings

		// remove all references to column when it's getting deleted
		internal void RemoveAt(int index)
		{
			// The cell data and info lists in each row are indexed by the column's data index, not
			// by its position, so that slot is removed from every row.
			int dataIndex = this[index]._dataIndex;

			// cleanup references to deleted columns
			if (_grid != null)
			{
				// remove the column's cell data and info from every row
				foreach (Row row in _grid._rows)
				{
					ArrayList data = row._cellData;
					if (data != null && data.Count > dataIndex)
						data.RemoveAt(dataIndex);

					data = row._cellInfo;
					if (data != null && data.Count > dataIndex)
						data.RemoveAt(dataIndex);
				}
			}

			// fix DataIndex of columns in this collection
			foreach (Column c in _items)
			{
				// Columns after the removed slot shift down by one so their data indexes still
				// match the shortened per-row lists.
				if (c._dataIndex > dataIndex)
					c._dataIndex--;
			}
			
			_items.RemoveAt(index);
		}
		// used to create collections
		public ColumnCollection(int nItems, int nFixed, int szMin, int szMax, int szDefault, string colDefs)
		{
			_grid = null;
			_fixed = nFixed;
			this._frozen = 0;
			this._minSize = szMin;
			this._maxSize = szMax;
			this._defaultSize = szDefault;
			this._lastVisible = -1;

			_items = new ArrayList(nItems);
			for (int i = 0; i < nItems; i++)
				_items.Add(new Column(this, i));

			this._colDef = colDefs;
			this.SetDirty();
		}

		// used to create collections
		public ColumnCollection(int nItems, int nFixed, int nFrozen, int szMin, int szMax, int szDefault, string colDefs)
		{
			_grid = null;
			_fixed = nFixed;
			this._frozen = nFrozen;
			this._minSize = szMin;
			this._maxSize = szMax;
			this._defaultSize = szDefault;
			this._lastVisible = -1;

			_items = new ArrayList(nItems);
			for (int i = 0; i < nItems; i++)
				_items.Add(new Column(this, i));

			this._colDef = colDefs;
			this.SetDirty();
		}
		#endregion

		#region Column Collection String Persistance
		internal string BuildString(bool includeDefault)
		{
			string str = "";
			
			for (int i = 0; i < this.Count; i++)
			{
				string col = this[i].BuildString(includeDefault);
				if (col != null && col.Length != 0)
					str += i + "{" + col + "}\t";
			}
			return str;
		}
		internal bool ParseString(string str)
		{
			while (true)
			{
				// Each entry has the form index{props} followed by a tab; the text before the
				// brace is parsed as the column index. Entries whose index fails to parse or falls
				// out of range are skipped.
				int ib = str.IndexOf('{');
				int ie = Column.IndexOfUnquoted(str, "}");
				if (ib < 0 || ie < 0)
					break;

				int i = -1;
				try
				{
					i = int.Parse(str.Substring(0, ib).Trim());
				}
				catch{}
				if (i >= 0 && i < this.Count)
				{
					string col = str.Substring(ib+1, ie-ib-1).Trim();
					this[i].ParseString(col);					
				}
				// Parsing continues after the entry's closing brace; braces inside a quoted
				// value, such as a Format "{0:N2}", are skipped.
				str = str.Substring(ie+1);
			}				

			// update collection
			this.SetDirty();
			return true;
		}
		#endregion
	}
	#endregion

	#region CellInfo
	/// <summary>
	/// Holds information about the contents and formatting of a cell.
	/// </summary>
	internal class CellInfo
	{
		internal C1.Win.C1FlexGrid.Util.Styles.Style _style;
		internal CheckEnum _check;
		internal System.Drawing.Image _image;
		internal object _userData;
	}
	#endregion
}
