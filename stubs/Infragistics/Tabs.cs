// Stand-in for the Infragistics tab controls (Infragistics.Win.UltraWinTabControl), built on the
// framework's TabControl: each visible UltraTab shows as its TabPage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabControl
{
	public enum ViewStyle { Default, VisualStudio, Office2007 }

	public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);
	public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);

	public class SelectedTabChangedEventArgs : EventArgs
	{
		public UltraTab Tab;

		public SelectedTabChangedEventArgs(UltraTab tab)
		{
			Tab = tab;
		}
	}

	public class SelectedTabChangingEventArgs : CancelEventArgs
	{
		public UltraTab Tab;

		public SelectedTabChangingEventArgs(UltraTab tab)
		{
			Tab = tab;
		}
	}

	public class UltraTabPageControl : TabPage
	{
	}

	/// <summary>
	/// Controls every tab would show; the tab controls here take none, so it is not shown.
	/// </summary>
	public class UltraTabSharedControlsPage : Panel
	{
	}

	/// <summary>
	/// A tab: its key, text, image and page. ActiveAppearance.BackColor colours it while selected.
	/// </summary>
	public class UltraTab
	{
		public string Key;
		private string text;
		public object Tag;
		public readonly Appearance Appearance = new Appearance();
		public readonly Appearance ActiveAppearance = new Appearance();
		public UltraTabPageControl TabPage;
		private bool visible = true;
		internal UltraTabStripControl control;

		public UltraTab()
		{
		}

		public UltraTab(bool isDefault)
		{
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				if (TabPage != null)
					TabPage.Text = value;
			}
		}

		public string ToolTipText
		{
			get { return TabPage.ToolTipText; }
			set { TabPage.ToolTipText = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (control != null)
					control.ShowTabs();
			}
		}

		public int Index
		{
			get { return control.Tabs.IndexOf(this); }
		}

		public bool Selected
		{
			get { return control != null && control.SelectedTab == this; }
			set
			{
				if (value)
					control.SelectedTab = this;
			}
		}
	}

	public class UltraTabsCollection : KeyedSubObjectsCollectionBase, IEnumerable
	{
		private readonly List<UltraTab> list = new List<UltraTab>();
		private readonly UltraTabStripControl control;

		internal UltraTabsCollection(UltraTabStripControl control)
		{
			this.control = control;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public UltraTab this[int index]
		{
			get { return list[index]; }
		}

		public override int IndexOf(string key)
		{
			return list.FindIndex(t => t.Key == key);
		}

		public int IndexOf(UltraTab tab)
		{
			return list.IndexOf(tab);
		}

		/// <summary>
		/// A new tab with its own empty page.
		/// </summary>
		public UltraTab Add(string key, string text)
		{
			UltraTab tab = new UltraTab { Key = key, TabPage = new UltraTabPageControl() };
			tab.Text = text;
			AddRange(new[] { tab });
			return tab;
		}

		public void AddRange(UltraTab[] tabs)
		{
			foreach (UltraTab t in tabs)
			{
				t.control = control;
				t.Text = t.Text;
				t.Appearance.changed = t.ActiveAppearance.changed = control.Invalidate;
				list.Add(t);
			}
			control.ShowTabs();
		}

		public void Remove(UltraTab tab)
		{
			list.Remove(tab);
			control.ShowTabs();
		}

		public void RemoveAt(int index)
		{
			Remove(list[index]);
		}

		public void Clear()
		{
			list.Clear();
			control.ShowTabs();
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	/// <summary>
	/// A row of tabs; UltraTabControl also shows the selected tab's page below it.
	/// </summary>
	public class UltraTabStripControl : TabControl, ISupportInitialize
	{
		private bool quiet;
		public readonly UltraTabsCollection Tabs;
		public Appearance SelectedTabAppearance;
		public UltraTabSharedControlsPage SharedControlsPage;
		public ViewStyle ViewStyle;
		public TabOrientation TabOrientation;
		public bool AllowTabMoving;
		public event SelectedTabChangingEventHandler SelectedTabChanging;
		public event SelectedTabChangedEventHandler SelectedTabChanged;

		public UltraTabStripControl()
		{
			Tabs = new UltraTabsCollection(this);
			DrawMode = TabDrawMode.OwnerDrawFixed;
			ShowToolTips = true;
		}

		public new UltraTab SelectedTab
		{
			get { return Tab(base.SelectedTab); }
			set { KeepFocus(() => base.SelectedTab = value == null ? null : value.TabPage); }
		}

		public UltraTab ActiveTab
		{
			get { return SelectedTab; }
			set { SelectedTab = value; }
		}

		public UltraTab TabFromPoint(Point point)
		{
			for (int i = 0; i < TabCount; i++)
				if (GetTabRect(i).Contains(point))
					return Tab(TabPages[i]);
			return null;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private UltraTab Tab(TabPage page)
		{
			foreach (UltraTab t in Tabs)
				if (t.TabPage == page)
					return t;
			return null;
		}

		/// <summary>
		/// Puts the pages of the visible tabs in, in the order of Tabs, keeping the selection.
		/// </summary>
		internal void ShowTabs()
		{
			TabPage selected = base.SelectedTab;
			quiet = true;
			KeepFocus(() =>
			{
				TabPages.Clear();
				foreach (UltraTab t in Tabs)
					if (t.Visible)
						TabPages.Add(t.TabPage);
				if (selected != null && TabPages.Contains(selected))
					base.SelectedTab = selected;
			});
			quiet = false;
		}

		/// <summary>
		/// The framework's tab control takes the focus when its pages or selection change; the
		/// control the user works in keeps it.
		/// </summary>
		private void KeepFocus(Action change)
		{
			Form form = FindForm();
			Control focused = form == null ? null : form.ActiveControl;
			change();
			if (Focused && focused != null && focused != this)
				focused.Focus();
		}

		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new Pages(this);
		}

		protected override void OnSelecting(TabControlCancelEventArgs e)
		{
			base.OnSelecting(e);
			if (quiet || SelectedTabChanging == null)
				return;
			SelectedTabChangingEventArgs a = new SelectedTabChangingEventArgs(Tab(e.TabPage));
			SelectedTabChanging(this, a);
			e.Cancel = a.Cancel;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (!quiet && SelectedTabChanged != null)
				SelectedTabChanged(this, new SelectedTabChangedEventArgs(SelectedTab));
		}

		/// <summary>
		/// Draws a tab with its image and, while selected, its active colour.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			UltraTab t = Tab(TabPages[e.Index]);
			// a page whose tab was just removed is drawn once more while the pages are cleared
			if (t == null)
				return;
			Color back = e.Index == SelectedIndex ? t.ActiveAppearance.BackColor : Color.Empty;
			if (back.IsEmpty && e.Index == SelectedIndex && SelectedTabAppearance != null)
				back = SelectedTabAppearance.BackColor;
			using (Brush b = new SolidBrush(back.IsEmpty ? SystemColors.Control : back))
				e.Graphics.FillRectangle(b, e.Bounds);
			Rectangle r = e.Bounds;
			Image image = t.Appearance.GetImage(null);
			if (image != null)
			{
				e.Graphics.DrawImage(image, r.X + 2, r.Y + (r.Height - 16) / 2, 16, 16);
				r.X += 18;
			}
			TextRenderer.DrawText(e.Graphics, t.Text, Font, r, ForeColor, TextFormatFlags.VerticalCenter);
			base.OnDrawItem(e);
		}

		/// <summary>
		/// Takes only tab pages; the shared controls page stays out.
		/// </summary>
		private class Pages : TabControl.ControlCollection
		{
			public Pages(TabControl owner) : base(owner)
			{
			}

			public override void Add(Control value)
			{
				if (value is TabPage)
					base.Add(value);
			}
		}
	}

	public class UltraTabControl : UltraTabStripControl
	{
	}
}
