// Stand-in for the Infragistics dock manager (Infragistics.Win.UltraWinDock), built on panels and
// splitters: each pane's control sits in a DockableWindow inside a WindowDockingArea docked to one
// side of the form, as the designer places them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinDock
{
	public enum DockedLocation { Floating, DockedLeft, DockedRight, DockedTop, DockedBottom }
	public enum ChildPaneStyle { Default, HorizontalSplit, VerticalSplit, TabGroup }
	public enum DragWindowStyle { Default, LayeredWindowWithIndicators }
	public enum WindowStyle { Default, Office2007 }

	public class PaneSettings
	{
		public Appearance Appearance, TabAppearance;
	}

	public abstract class DockablePaneBase
	{
		public string Key;
		public Size Size, FlyoutSize, MinimumSize;
		public Rectangle OriginalControlBounds;
		public readonly PaneSettings Settings = new PaneSettings();
	}

	/// <summary>
	/// Panes kept together. The layout the designer records here is also the one its windows
	/// show, so it is only kept.
	/// </summary>
	public class DockableGroupPane : DockablePaneBase
	{
		public readonly List<DockablePaneBase> Panes = new List<DockablePaneBase>();
		public ChildPaneStyle ChildPaneStyle;
		public Guid DockedBefore;
		public int SelectedTabIndex;

		public DockableGroupPane()
		{
		}

		public DockableGroupPane(Guid id, Guid floatingParentId, int floatingIndex, Guid dockedParentId, int dockedIndex)
		{
		}
	}

	public class DockAreaPane : DockableGroupPane
	{
		public Point FloatingLocation;

		public DockAreaPane(DockedLocation location, Guid id)
		{
		}
	}

	/// <summary>
	/// A pane showing one control. Closed, it is hidden; unpinned, its window hides and a tab for
	/// it waits in the unpinned tab area on its side, a click on which shows or hides the window.
	/// </summary>
	public class DockableControlPane : DockablePaneBase
	{
		public Control Control;
		internal UltraDockManager manager;
		private string text;
		private bool closed, unpinned, flyout;
		private ToolStripButton tab;

		public DockableControlPane(Guid id, Guid floatingParentId, int floatingIndex, Guid dockedParentId, int dockedIndex)
		{
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Update();
			}
		}

		public bool Pinned
		{
			get { return !unpinned; }
		}

		internal bool Closed
		{
			get { return closed; }
		}

		internal DockableWindow Window
		{
			get { return Control == null ? null : Control.Parent as DockableWindow; }
		}

		public void Close()
		{
			closed = true;
			Update();
		}

		public void Show()
		{
			closed = false;
			Update();
		}

		public void Activate()
		{
			closed = false;
			flyout = true;
			Update();
			Control.Focus();
		}

		public void Pin()
		{
			unpinned = false;
			Update();
		}

		public void Unpin()
		{
			unpinned = true;
			flyout = false;
			Update();
		}

		internal void Set(bool closed, bool pinned)
		{
			this.closed = closed;
			unpinned = !pinned;
			flyout = false;
			Update();
		}

		/// <summary>
		/// Shows the state on the window, its area and the tab.
		/// </summary>
		internal void Update()
		{
			DockableWindow w = Window;
			if (w == null)
				return;
			w.Text = text;
			w.shown = !closed && (!unpinned || flyout);
			w.Visible = w.shown;
			WindowDockingArea a = w.Parent as WindowDockingArea;
			if (a == null || manager == null)
				return;
			a.Show(a.Controls.OfType<DockableWindow>().Any(x => x.shown));
			UnpinnedTabArea t = manager.tabAreas.Find(x => x.Dock == a.Dock);
			if (t == null)
				return;
			if (tab == null)
			{
				tab = new ToolStripButton();
				tab.Click += delegate
				{
					flyout = !flyout;
					Update();
				};
			}
			tab.Text = text;
			if (unpinned && !closed && !t.Items.Contains(tab))
				t.Items.Add(tab);
			else if ((!unpinned || closed) && t.Items.Contains(tab))
				t.Items.Remove(tab);
			t.Visible = t.Items.Count > 0;
		}
	}

	/// <summary>
	/// Holds one pane's control under a caption with the pane's text.
	/// </summary>
	public class DockableWindow : Panel
	{
		internal bool shown = true;
		public UltraDockManager Owner;

		public DockableWindow()
		{
			Padding = new Padding(0, 16, 0, 0);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, 0, 0, Width, 16);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Point(2, 2), SystemColors.ActiveCaptionText);
		}
	}

	/// <summary>
	/// One side of the form holding dockable windows side by side, with a splitter towards the
	/// middle.
	/// </summary>
	public class WindowDockingArea : Panel
	{
		private Splitter splitter;
		public UltraDockManager Owner;

		internal void Show(bool visible)
		{
			Visible = visible;
			if (splitter != null)
				splitter.Visible = visible;
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent == null || splitter != null || Dock == DockStyle.Fill || Dock == DockStyle.None)
				return;
			splitter = new Splitter { Dock = Dock };
			Parent.Controls.Add(splitter);
			Parent.Controls.SetChildIndex(splitter, Parent.Controls.GetChildIndex(this));
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			List<DockableWindow> shown = Controls.OfType<DockableWindow>().Where(x => x.shown).ToList();
			bool across = Dock == DockStyle.Top || Dock == DockStyle.Bottom;
			for (int i = 0; i < shown.Count; i++)
			{
				if (across)
					shown[i].SetBounds(Width * i / shown.Count, 0, Width / shown.Count, Height);
				else
					shown[i].SetBounds(0, Height * i / shown.Count, Width, Height / shown.Count);
			}
		}
	}

	/// <summary>
	/// The strip on one side of the form where the tabs of unpinned panes wait.
	/// </summary>
	public class UnpinnedTabArea : ToolStrip
	{
		private UltraDockManager owner;

		public UnpinnedTabArea()
		{
			Visible = false;
		}

		public UltraDockManager Owner
		{
			get { return owner; }
			set
			{
				owner = value;
				owner.tabAreas.Add(this);
			}
		}
	}

	/// <summary>
	/// Where unpinned panes would slide out; here an unpinned pane's window shows in its own area
	/// instead, so this stays hidden.
	/// </summary>
	public class AutoHideControl : Control
	{
		public UltraDockManager Owner;

		public AutoHideControl()
		{
			Visible = false;
		}
	}

	/// <summary>
	/// Finds panes by key, shows, closes and pins them, and saves and restores that state with the
	/// sizes of the areas as bytes.
	/// </summary>
	public class UltraDockManager : Component, ISupportInitialize
	{
		internal readonly List<UnpinnedTabArea> tabAreas = new List<UnpinnedTabArea>();
		public readonly List<DockAreaPane> DockAreas = new List<DockAreaPane>();
		public Control HostControl;
		public DragWindowStyle DragWindowStyle;
		public WindowStyle WindowStyle;

		public UltraDockManager(IContainer container)
		{
			container.Add(this);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			foreach (DockableControlPane p in ControlPanes(DockAreas))
			{
				p.manager = this;
				p.Update();
			}
		}

		private static IEnumerable<DockableControlPane> ControlPanes(IEnumerable<DockablePaneBase> panes)
		{
			foreach (DockablePaneBase p in panes)
			{
				if (p is DockableGroupPane)
					foreach (DockableControlPane c in ControlPanes(((DockableGroupPane)p).Panes))
						yield return c;
				else
					yield return (DockableControlPane)p;
			}
		}

		public DockableControlPane PaneFromKey(string key)
		{
			return ControlPanes(DockAreas).FirstOrDefault(p => p.Key == key);
		}

		public void SaveAsBinary(Stream stream)
		{
			BinaryWriter w = new BinaryWriter(stream);
			List<DockableControlPane> panes = ControlPanes(DockAreas).ToList();
			w.Write(panes.Count);
			foreach (DockableControlPane p in panes)
			{
				Control a = p.Window == null ? null : p.Window.Parent;
				w.Write(p.Key);
				w.Write(p.Closed);
				w.Write(p.Pinned);
				w.Write(a == null ? 0 : a.Width);
				w.Write(a == null ? 0 : a.Height);
			}
			w.Flush();
		}

		/// <summary>
		/// Restores the panes' states at once and the areas' sizes once the form shows, after it
		/// has scaled its controls, since the sizes were saved scaled.
		/// </summary>
		public void LoadFromBinary(Stream stream)
		{
			BinaryReader r = new BinaryReader(stream);
			Form form = HostControl as Form;
			for (int n = r.ReadInt32(); n > 0; n--)
			{
				DockableControlPane p = PaneFromKey(r.ReadString());
				bool closed = r.ReadBoolean(), pinned = r.ReadBoolean();
				Size size = new Size(r.ReadInt32(), r.ReadInt32());
				if (p == null)
					continue;
				if (p.Window != null && p.Window.Parent is WindowDockingArea && size.Width > 0)
				{
					Control area = p.Window.Parent;
					if (form == null || form.Visible)
						area.Size = size;
					else
						form.Shown += delegate { area.Size = size; };
				}
				p.Set(closed, pinned);
			}
		}
	}
}
