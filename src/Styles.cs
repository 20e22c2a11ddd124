using System;
using System.Drawing;
using C1.Util.Localization;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// How a cell is drawn: alignment, font and colours. A style made for a row, column or cell
	/// takes what it does not set from its parent, the built-in Normal or Fixed style.
	/// </summary>
	internal class Style
	{
		// space between the cell border and its content
		internal const int Margin = 2;

		internal CellStyleCollection _coll;		// owner, told of changes
		internal Style _parent;					// where unset values come from
		TextAlignEnum _textAlign;
		ImageAlignEnum _imageAlign;
		bool _hasTextAlign, _hasImageAlign;
		Color _backColor, _foreColor;			// set on the built-in styles only

		// a built-in style
		internal Style(CellStyleCollection coll, Color back, Color fore)
		{
			_coll = coll;
			_backColor = back;
			_foreColor = fore;
			_textAlign = TextAlignEnum.GeneralCenter;
			_imageAlign = ImageAlignEnum.LeftCenter;
			_hasTextAlign = _hasImageAlign = true;
		}
		// a style that inherits from a built-in one
		internal Style(CellStyleCollection coll, Style parent)
		{
			_coll = coll;
			_parent = parent;
		}

		internal TextAlignEnum TextAlign
		{
			get { return _hasTextAlign || _parent == null ? _textAlign : _parent.TextAlign; }
			set
			{
				_textAlign = value;
				_hasTextAlign = true;
				_coll.Changed();
			}
		}
		internal ImageAlignEnum ImageAlign
		{
			get { return _hasImageAlign || _parent == null ? _imageAlign : _parent.ImageAlign; }
			set
			{
				_imageAlign = value;
				_hasImageAlign = true;
				_coll.Changed();
			}
		}
		internal Color BackColor
		{
			get { return _parent != null ? _parent.BackColor : _backColor; }
		}
		internal Color ForeColor
		{
			get { return _parent != null ? _parent.ForeColor : _foreColor; }
		}
		internal Font Font
		{
			get { return _coll._font != null ? _coll._font : System.Windows.Forms.Control.DefaultFont; }
		}

		// width the content needs on one line (with the margins and the grid line)
		internal int GetWidth(Graphics g, string text, Image img)
		{
			int w = 2 * Margin + 1;
			if (text != null && text.Length > 0)
				w += (int)Math.Ceiling(g.MeasureString(text, Font).Width);
			if (img != null)
				w += img.Width + Margin;
			return w;
		}

		// height the content needs with its text wrapped at the given width
		internal int GetHeight(Graphics g, int width, string text, Image img)
		{
			int tw = width - 2 * Margin - 1;
			if (img != null)
				tw -= img.Width + Margin;
			int h = Font.Height;
			if (text != null && text.Length > 0)
				h = Math.Max(h, (int)Math.Ceiling(g.MeasureString(text, Font, Math.Max(tw, 1)).Height));
			if (img != null && img.Height > h)
				h = img.Height;
			return h + 2 * Margin + 1;
		}
	}
}

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a style used to draw cells of a row, column or the whole grid.
	/// </summary>
	public class CellStyle
	{
		internal Style _style;

		internal CellStyle(Style style)
		{
			_style = style;
		}

		/// <summary>
		/// Gets or sets the alignment of text in the cells.
		/// </summary>
		[C1Description("Style.TextAlign", "Gets or sets the alignment of text in the cells.")]
		public TextAlignEnum TextAlign
		{
			get { return _style.TextAlign; }
			set { _style.TextAlign = value; }
		}

		/// <summary>
		/// Gets or sets the alignment of images in the cells.
		/// </summary>
		[C1Description("Style.ImageAlign", "Gets or sets the alignment of images in the cells.")]
		public ImageAlignEnum ImageAlign
		{
			get { return _style.ImageAlign; }
			set { _style.ImageAlign = value; }
		}
	}

	// the grid's styles: the built-in ones and those made for rows, columns and cells
	internal class CellStyleCollection
	{
		internal GridModel _grid;
		internal Font _font;		// the control's font
		Style _normal, _fixed;

		internal CellStyleCollection(GridModel grid)
		{
			_grid = grid;
			_normal = new Style(this, SystemColors.Window, SystemColors.WindowText);
			_fixed = new Style(this, SystemColors.Control, SystemColors.ControlText);
		}

		// a built-in style
		internal CellStyle this[CellStyleEnum se]
		{
			get { return new CellStyle(se == CellStyleEnum.Fixed ? _fixed : _normal); }
		}

		// a new style for a row, column or cell
		internal Style AddInternal()
		{
			return new Style(this, _normal);
		}

		// a style changed: repaint
		internal void Changed()
		{
			_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
		}
	}
}
