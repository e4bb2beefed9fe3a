// Stand-in for the Infragistics toolbars and menus (Infragistics.Win.UltraWinToolbars), built on
// the framework's ToolStrip, MenuStrip, ContextMenuStrip and ToolStripPanel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum DockedPosition { Left, Right, Top, Bottom, Floating }
	public enum ToolbarStyle { Default, OfficeXP, Office2003, Office2007 }
	public enum RuntimeCustomizationOptions { Default, None }
	public enum GrabHandleStyle { Default, None }
	public enum ToolDisplayStyle { Default, ImageAndText, ImageOnlyOnToolbars, TextOnlyInMenus }
	public enum DropDownArrowStyle { Default, None, Standard, Segmented }

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
	public delegate void ToolEventHandler(object sender, ToolEventArgs e);
	public delegate void CancelableToolEventHandler(object sender, CancelableToolEventArgs e);
	public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);
	public delegate void ToolDropdownEventHandler(object sender, ToolDropdownEventArgs e);
	public delegate void ToolKeyEventHandler(object sender, ToolKeyEventArgs e);

	public class ToolEventArgs : EventArgs
	{
		public ToolBase Tool;

		public ToolEventArgs(ToolBase tool)
		{
			Tool = tool;
		}
	}

	public class CancelableToolEventArgs : ToolEventArgs
	{
		public CancelableToolEventArgs(ToolBase tool) : base(tool)
		{
		}
	}

	public class BeforeToolDropdownEventArgs : ToolEventArgs
	{
		public BeforeToolDropdownEventArgs(ToolBase tool) : base(tool)
		{
		}
	}

	public class ToolDropdownEventArgs : ToolEventArgs
	{
		public ToolDropdownEventArgs(ToolBase tool) : base(tool)
		{
		}
	}

	/// <summary>
	/// A click on a tool; ListToolItem is the item clicked when the tool is a ListTool.
	/// </summary>
	public class ToolClickEventArgs : ToolEventArgs
	{
		public ListToolItem ListToolItem;

		public ToolClickEventArgs(ToolBase tool, ListToolItem item) : base(tool)
		{
			ListToolItem = item;
		}
	}

	public class ToolKeyEventArgs : KeyEventArgs
	{
		public ToolBase Tool;

		public ToolKeyEventArgs(ToolBase tool, Keys keyData) : base(keyData)
		{
			Tool = tool;
		}
	}

	public class AppearancesSmall
	{
		public Appearance Appearance = new Appearance();
		public Appearance AppearanceOnToolbar = new Appearance();
	}

	/// <summary>
	/// The settings all instances of one tool key share; setting one updates the items shown.
	/// </summary>
	public class SharedProps
	{
		private readonly List<ToolStripItem> items = new List<ToolStripItem>();
		private string caption = "", toolTipText;
		private bool enabled = true;
		public object Tag;
		public int Width;
		public ToolDisplayStyle DisplayStyle;
		public Shortcut Shortcut;
		public readonly AppearancesSmall AppearancesSmall = new AppearancesSmall();

		public SharedProps()
		{
			AppearancesSmall.Appearance.changed = AppearancesSmall.AppearanceOnToolbar.changed = Apply;
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; Apply(); }
		}

		public string ToolTipText
		{
			get { return toolTipText; }
			set { toolTipText = value; Apply(); }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; Apply(); }
		}

		internal void Show(ToolStripItem item)
		{
			items.Add(item);
			Apply(item);
		}

		private void Apply()
		{
			items.RemoveAll(i => i.IsDisposed || i.Owner == null);
			foreach (ToolStripItem i in items)
				Apply(i);
		}

		/// <summary>
		/// On a toolbar a tool with an image shows only its image, unless it asks for both; a
		/// main menu bar shows both.
		/// </summary>
		private void Apply(ToolStripItem i)
		{
			bool menu = i.Owner is ToolStripDropDown;
			Appearance a = !menu && AppearancesSmall.AppearanceOnToolbar.Image != null ? AppearancesSmall.AppearanceOnToolbar : AppearancesSmall.Appearance;
			i.Image = a.GetImage(i.Owner.ImageList);
			if (!(i is ToolStripControlHost))
				i.Text = caption;
			i.ToolTipText = toolTipText;
			i.Enabled = enabled;
			if (!menu && !(i.Owner is MenuStrip) && i.Image != null && DisplayStyle != ToolDisplayStyle.ImageAndText)
				i.DisplayStyle = ToolStripItemDisplayStyle.Image;
			else if (menu && DisplayStyle == ToolDisplayStyle.TextOnlyInMenus)
				i.DisplayStyle = ToolStripItemDisplayStyle.Text;
			if (i is ToolStripMenuItem)
				((ToolStripMenuItem)i).ShortcutKeys = (Keys)Shortcut;
			if (Width > 0 && i is ToolStripControlHost)
				i.Width = Width;
		}
	}

	public class InstanceProps
	{
		public bool IsFirstInGroup;
	}

	/// <summary>
	/// A tool. Tools of one manager with the same key are instances of one tool: the one in the
	/// manager's Tools holds the SharedProps and the contents, the others only place it.
	/// </summary>
	public abstract class ToolBase
	{
		public readonly string Key;
		public object Tag;
		public readonly SharedProps SharedPropsInternal = new SharedProps();
		public readonly InstanceProps InstanceProps = new InstanceProps();
		public UltraToolbarsManager ToolbarsManager;
		public event ToolClickEventHandler ToolClick;

		protected ToolBase(string key)
		{
			Key = key;
		}

		public SharedProps SharedProps
		{
			get { return Root(ToolbarsManager).SharedPropsInternal; }
		}

		internal ToolBase Root(UltraToolbarsManager m)
		{
			return m != null && m.Tools.Exists(Key) ? m.Tools[Key] : this;
		}

		internal void OnClick(ToolClickEventArgs e)
		{
			if (ToolClick != null)
				ToolClick(this, e);
		}

		/// <summary>
		/// Adds the items that show this tool to a menu, or to a toolbar when bar is true.
		/// </summary>
		internal virtual void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			ToolStripItem i = bar ? new ToolStripButton() : (ToolStripItem)new ToolStripMenuItem();
			i.Click += delegate { m.Click(this, null); };
			Add(m, items, i);
		}

		internal void Add(UltraToolbarsManager m, ToolStripItemCollection items, ToolStripItem i)
		{
			items.Add(i);
			i.MouseEnter += delegate { m.Activate(this, true); };
			i.MouseLeave += delegate { m.Activate(this, false); };
			SharedPropsInternal.Show(i);
		}
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key) : base(key)
		{
		}
	}

	/// <summary>
	/// A button that keeps a checked state; a click toggles it.
	/// </summary>
	public class StateButtonTool : ButtonTool
	{
		public bool Checked;

		public StateButtonTool(string key) : base(key)
		{
		}

		internal override void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			ToolStripItem i = bar ? new ToolStripButton { Checked = Checked } : (ToolStripItem)new ToolStripMenuItem { Checked = Checked };
			i.Click += delegate
			{
				Checked = !Checked;
				m.Click(this, null);
			};
			Add(m, items, i);
		}
	}

	/// <summary>
	/// A menu of tools. Each time it opens, BeforeToolDropdown runs and the menu is built again
	/// from Tools.
	/// </summary>
	public class PopupMenuTool : ToolBase
	{
		public readonly ToolsCollection Tools;
		public DropDownArrowStyle DropDownArrowStyle;

		public PopupMenuTool(string key) : base(key)
		{
			Tools = new ToolsCollection(null, this);
		}

		internal override void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			ToolStripDropDownItem i = bar ? new ToolStripDropDownButton() : (ToolStripDropDownItem)new ToolStripMenuItem();
			i.DropDown.ImageList = m.ImageListSmall;
			m.Fill(i.DropDownItems, Tools, false);
			i.DropDownOpening += delegate
			{
				m.Dropdown(this, true);
				i.DropDownItems.Clear();
				m.Fill(i.DropDownItems, Tools, false);
			};
			i.DropDownClosed += delegate { m.Dropdown(this, false); };
			Add(m, items, i);
		}
	}

	public class ListToolItem
	{
		public string Key;
		private string text;
		public object Tag;
		public object Value;
		public string DescriptionOnMenu;
		public readonly Appearance Appearance = new Appearance();

		public ListToolItem()
		{
		}

		public ListToolItem(string key)
		{
			Key = key;
		}

		/// <summary>
		/// The text shown; the key until set.
		/// </summary>
		public string Text
		{
			get { return text ?? Key; }
			set { text = value; }
		}
	}

	public class ListToolItemsCollection : List<ListToolItem>
	{
		public ListToolItem Add(string key)
		{
			ListToolItem item = new ListToolItem(key);
			Add(item);
			return item;
		}
	}

	/// <summary>
	/// A list of items shown in place of the tool, one menu item each; a click reports the tool
	/// and the item.
	/// </summary>
	public class ListTool : ToolBase
	{
		public readonly ListToolItemsCollection ListToolItems = new ListToolItemsCollection();
		public bool DisplayCheckmark = true;

		public ListTool(string key) : base(key)
		{
		}

		public ListToolItemsCollection ListToolItemsInternal
		{
			get { return ListToolItems; }
		}

		internal override void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			foreach (ListToolItem item in ListToolItems)
			{
				ListToolItem li = item;
				ToolStripItem i = bar ? new ToolStripButton() : (ToolStripItem)new ToolStripMenuItem();
				items.Add(i);
				i.Text = li.Text;
				i.Image = li.Appearance.GetImage(m.ImageListSmall);
				i.Click += delegate { m.Click(this, li); };
			}
		}
	}

	/// <summary>
	/// A combo box whose list is ValueList and whose Value is its text. Typing or picking an entry
	/// raises ToolValueChanged; setting Value does not.
	/// </summary>
	public class ComboBoxTool : ToolBase
	{
		private readonly List<ToolStripComboBox> boxes = new List<ToolStripComboBox>();
		private object value;
		private bool quiet;
		public ValueList ValueList = new ValueList();
		public DropDownStyle DropDownStyle;
		public bool AutoComplete;

		public ComboBoxTool(string key) : base(key)
		{
		}

		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				quiet = true;
				foreach (ToolStripComboBox c in boxes)
					c.Text = Convert.ToString(value);
				quiet = false;
			}
		}

		internal override void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			ToolStripComboBox c = new ToolStripComboBox();
			c.DropDownStyle = DropDownStyle == DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			c.DropDown += delegate
			{
				quiet = true;
				c.Items.Clear();
				foreach (ValueListItem item in ValueList.ValueListItems)
					c.Items.Add(item.DisplayText);
				c.Text = Convert.ToString(value);
				quiet = false;
			};
			c.TextUpdate += delegate { Changed(m, c.Text); };
			c.SelectedIndexChanged += delegate
			{
				if (c.SelectedIndex >= 0)
					Changed(m, Convert.ToString(c.SelectedItem));
			};
			c.KeyDown += delegate(object s, KeyEventArgs e)
			{
				value = c.Text;
				ToolKeyEventArgs k = new ToolKeyEventArgs(this, e.KeyData);
				m.KeyDown(k);
				e.Handled = e.SuppressKeyPress = k.Handled;
			};
			boxes.Add(c);
			Add(m, items, c);
			Value = value;
		}

		private void Changed(UltraToolbarsManager m, string text)
		{
			if (quiet)
				return;
			value = text;
			m.ValueChanged(this);
		}
	}

	/// <summary>
	/// A combo box that lists the installed font families.
	/// </summary>
	public class FontListTool : ComboBoxTool
	{
		public FontListTool(string key) : base(key)
		{
			foreach (FontFamily f in FontFamily.Families)
				ValueList.ValueListItems.Add(new ValueListItem(f.Name, f.Name));
		}
	}

	/// <summary>
	/// A button that asks for a colour; a colour picked becomes SelectedColor and raises
	/// ToolValueChanged.
	/// </summary>
	public class PopupColorPickerTool : ToolBase
	{
		public Color SelectedColor;

		public PopupColorPickerTool(string key) : base(key)
		{
		}

		internal override void Show(UltraToolbarsManager m, ToolStripItemCollection items, bool bar)
		{
			ToolStripItem i = bar ? new ToolStripButton() : (ToolStripItem)new ToolStripMenuItem();
			i.Click += delegate
			{
				using (ColorDialog d = new ColorDialog { Color = SelectedColor })
				{
					if (d.ShowDialog() != DialogResult.OK)
						return;
					SelectedColor = d.Color;
				}
				m.ValueChanged(this);
			};
			Add(m, items, i);
		}
	}

	/// <summary>
	/// Tools by position or key: a manager's own tools, a popup menu's or a toolbar's.
	/// </summary>
	public class ToolsCollection : IEnumerable
	{
		private readonly List<ToolBase> list = new List<ToolBase>();
		private readonly UltraToolbarsManager manager;
		private readonly ToolBase owner;

		internal ToolsCollection(UltraToolbarsManager manager, ToolBase owner)
		{
			this.manager = manager;
			this.owner = owner;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public ToolBase this[int index]
		{
			get { return list[index]; }
		}

		public ToolBase this[string key]
		{
			get { return list[IndexOf(key)]; }
		}

		public int IndexOf(string key)
		{
			return list.FindIndex(t => t.Key == key);
		}

		public bool Exists(string key)
		{
			return IndexOf(key) >= 0;
		}

		public void Add(ToolBase tool)
		{
			list.Add(tool);
			if (manager != null)
				tool.ToolbarsManager = manager;
			else if (tool.ToolbarsManager == null && owner != null)
				tool.ToolbarsManager = owner.ToolbarsManager;
		}

		public void AddRange(ToolBase[] tools)
		{
			foreach (ToolBase t in tools)
				Add(t);
		}

		/// <summary>
		/// Places the manager's tool with this key at index.
		/// </summary>
		public void InsertTool(int index, string key)
		{
			list.Insert(index, owner.ToolbarsManager.Tools[key]);
		}

		public void Remove(ToolBase tool)
		{
			list.Remove(tool);
		}

		public void Clear()
		{
			list.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class ToolbarSettings
	{
		public DefaultableBoolean AllowCustomize, AllowDockBottom, AllowDockLeft, AllowDockRight, AllowDockTop, AllowFloating, AllowHiding;
		public GrabHandleStyle GrabHandleStyle;
	}

	/// <summary>
	/// A toolbar; it is shown in the manager's dock area at its row, in column order.
	/// </summary>
	public class UltraToolbar
	{
		public readonly string Key;
		public string Text;
		public int DockedColumn, DockedRow;
		public bool IsMainMenuBar;
		public Size FloatingSize;
		public readonly ToolsCollection NonInheritedTools = new ToolsCollection(null, null);
		public readonly ToolbarSettings Settings = new ToolbarSettings();

		public UltraToolbar(string key)
		{
			Key = key;
		}
	}

	/// <summary>
	/// The strip along one side of a container where the manager's toolbars sit.
	/// </summary>
	public class UltraToolbarsDockArea : Panel
	{
		private UltraToolbarsManager manager;

		public DockedPosition DockedPosition
		{
			set { Dock = new[] { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom, DockStyle.None }[(int)value]; }
		}

		public UltraToolbarsManager ToolbarsManager
		{
			get { return manager; }
			set
			{
				manager = value;
				manager.areas.Add(this);
			}
		}
	}

	/// <summary>
	/// Owns the tools and toolbars of a container. EndInit puts the toolbars into the top dock
	/// area; a click on a tool raises ToolClick here and on the tool.
	/// </summary>
	public class UltraToolbarsManager : Component, ISupportInitialize
	{
		internal readonly List<UltraToolbarsDockArea> areas = new List<UltraToolbarsDockArea>();
		public readonly ToolsCollection Tools;
		public readonly List<UltraToolbar> Toolbars = new List<UltraToolbar>();
		public ImageList ImageListSmall;
		public Control DockWithinContainer;
		public Type DockWithinContainerBaseType;
		public ToolbarStyle Style;
		public DefaultableBoolean AlwaysShowMenusExpanded;
		public int DesignerFlags, ShowFullMenusDelay;
		public RuntimeCustomizationOptions RuntimeCustomizationOptions;
		public event ToolClickEventHandler ToolClick;
		public event ToolEventHandler ToolValueChanged;
		public event ToolKeyEventHandler ToolKeyDown;
		public event BeforeToolDropdownEventHandler BeforeToolDropdown;
		public event ToolDropdownEventHandler AfterToolCloseup;
		public event CancelableToolEventHandler BeforeToolActivate;
		public event ToolEventHandler AfterToolDeactivate;

		public UltraToolbarsManager()
		{
			Tools = new ToolsCollection(this, null);
		}

		public UltraToolbarsManager(IContainer container) : this()
		{
			container.Add(this);
		}

		public void BeginInit()
		{
		}

		/// <summary>
		/// Shows the toolbars in the top dock area, one strip a row, toolbars of one row side by
		/// side in column order.
		/// </summary>
		public void EndInit()
		{
			UltraToolbarsDockArea top = areas.Find(a => a.Dock == DockStyle.Top);
			if (top == null)
				return;
			List<UltraToolbar> bars = new List<UltraToolbar>(Toolbars);
			bars.Sort((x, y) => x.DockedRow != y.DockedRow ? x.DockedRow - y.DockedRow : x.DockedColumn - y.DockedColumn);
			ToolStrip s = null;
			for (int i = 0; i < bars.Count; i++)
			{
				UltraToolbar t = bars[i];
				if (i > 0 && !t.IsMainMenuBar && !(s is MenuStrip) && t.DockedRow == bars[i - 1].DockedRow)
					s.Items.Add(new ToolStripSeparator());
				else
				{
					s = t.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
					s.ImageList = ImageListSmall;
					s.Dock = DockStyle.Top;
					if (t.Settings.GrabHandleStyle == GrabHandleStyle.None)
						s.GripStyle = ToolStripGripStyle.Hidden;
					top.Controls.Add(s);
					s.BringToFront();
				}
				Fill(s.Items, t.NonInheritedTools, !t.IsMainMenuBar);
			}
			top.Height = 0;
			foreach (Control c in top.Controls)
				top.Height += c.Height;
		}

		/// <summary>
		/// Opens the popup menu tool with this key at the mouse.
		/// </summary>
		public void ShowPopup(string key, Control control)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ImageList = ImageListSmall;
			Fill(menu.Items, ((PopupMenuTool)Tools[key]).Tools, false);
			menu.Show(Control.MousePosition);
		}

		internal void Fill(ToolStripItemCollection items, ToolsCollection tools, bool bar)
		{
			foreach (ToolBase t in tools)
			{
				if (t.InstanceProps.IsFirstInGroup && items.Count > 0)
					items.Add(new ToolStripSeparator());
				t.Root(this).Show(this, items, bar);
			}
		}

		internal void Click(ToolBase tool, ListToolItem item)
		{
			ToolClickEventArgs e = new ToolClickEventArgs(tool, item);
			if (ToolClick != null)
				ToolClick(this, e);
			tool.OnClick(e);
		}

		internal void ValueChanged(ToolBase tool)
		{
			if (ToolValueChanged != null)
				ToolValueChanged(this, new ToolEventArgs(tool));
		}

		internal void KeyDown(ToolKeyEventArgs e)
		{
			if (ToolKeyDown != null)
				ToolKeyDown(this, e);
		}

		internal void Dropdown(ToolBase tool, bool opening)
		{
			if (opening && BeforeToolDropdown != null)
				BeforeToolDropdown(this, new BeforeToolDropdownEventArgs(tool));
			if (!opening && AfterToolCloseup != null)
				AfterToolCloseup(this, new ToolDropdownEventArgs(tool));
		}

		internal void Activate(ToolBase tool, bool active)
		{
			if (active && BeforeToolActivate != null)
				BeforeToolActivate(this, new CancelableToolEventArgs(tool));
			if (!active && AfterToolDeactivate != null)
				AfterToolDeactivate(this, new ToolEventArgs(tool));
		}
	}
}
