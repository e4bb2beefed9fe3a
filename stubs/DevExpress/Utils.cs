// Stand-in for the DevExpress Utils, LookAndFeel and Data parts: appearances, menu items, mouse
// arguments and the enums the grids and editors take; plain holders of settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum HorzAlignment
	{
		Default, Near, Center, Far
	}

	public enum VertAlignment
	{
		Default, Top, Center, Bottom
	}

	public enum Trimming
	{
		Default, None, Character, Word, EllipsisCharacter, EllipsisWord
	}

	public enum FormatType
	{
		None, Numeric, DateTime, Custom
	}

	/// <summary>
	/// Colours and font of one part of a view. Changed tells the view that shows it.
	/// </summary>
	public class AppearanceObject
	{
		private Color backColor = Color.Empty;
		private Color foreColor = Color.Empty;
		private Font font = Control.DefaultFont;
		internal Action Changed;

		public Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
				Changed?.Invoke();
			}
		}

		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				foreColor = value;
				Changed?.Invoke();
			}
		}

		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				Changed?.Invoke();
			}
		}

		/// <summary>
		/// The second colour of a gradient; the views fill with BackColor only.
		/// </summary>
		public Color BackColor2 { get; set; }
		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();

		public Brush GetForeBrush(GraphicsCache cache)
		{
			return new SolidBrush(foreColor.IsEmpty ? SystemColors.WindowText : foreColor);
		}
	}

	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseFont { get; set; }
	}

	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public Trimming Trimming { get; set; }
	}

	/// <summary>
	/// The surface a custom draw handler paints on.
	/// </summary>
	public class GraphicsCache
	{
		public GraphicsCache(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; }
	}

	public class FormatInfo
	{
		public string FormatString { get; set; } = "";
		public FormatType FormatType { get; set; }
	}

	/// <summary>
	/// Mouse arguments a handler can mark as handled.
	/// </summary>
	public class DXMouseEventArgs : MouseEventArgs
	{
		public DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta)
		{
		}

		public bool Handled { get; set; }

		public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e)
		{
			return e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
		}
	}
}

namespace DevExpress.Utils.Menu
{
	public class DXMenuItem
	{
		public string Caption { get; set; } = "";
	}

	public class DXSubMenuItem : DXMenuItem
	{
		public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();
	}
}

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle
	{
		Flat, UltraFlat, Style3D, Office2003
	}

	/// <summary>
	/// The paint style a grid asks for; the stand-in's grids draw in the system style.
	/// </summary>
	public class UserLookAndFeel
	{
		public LookAndFeelStyle Style { get; set; }
		public bool UseDefaultLookAndFeel { get; set; } = true;
		public bool UseWindowsXPTheme { get; set; }
	}
}

namespace DevExpress.Data
{
	public enum SummaryItemType
	{
		Sum, Min, Max, Count, Average, Custom, None
	}

	public enum ColumnSortOrder
	{
		None, Ascending, Descending
	}

	public class CurrencyDataController
	{
		/// <summary>
		/// The stand-in's grids never check threads: changes that arrive from another thread are
		/// passed to the grid's own thread (see GridControl), so this only records the setting.
		/// </summary>
		public static bool DisableThreadingProblemsDetection;
	}
}
