using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;

namespace Tests
{
	/// <summary>
	/// What a user does in the main window: menus, toolbars, context menus, in-place edits and the
	/// property grid.
	/// </summary>
	static class Ui
	{
		internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static IEnumerable<Control> All(Control c)
		{
			return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		internal static IEnumerable<UltraTreeNode> Nodes(UltraTreeNode n)
		{
			return new[] { n }.Concat(n.Nodes.Cast<UltraTreeNode>().SelectMany(Nodes));
		}

		internal static string Tree(UltraTreeNode n)
		{
			return n.Text + (n.Nodes.Count == 0 ? "" : "[" + string.Join(",", n.Nodes.Cast<UltraTreeNode>().Select(Tree)) + "]");
		}

		/// <summary>
		/// Clicks an item along its path of captions, opening each menu on the way.
		/// </summary>
		internal static void Click(ToolStripItemCollection items, params string[] path)
		{
			for (int i = 0; ; i++)
			{
				ToolStripItem item = items.Cast<ToolStripItem>().Single(t => t.Text == path[i]);
				if (i == path.Length - 1)
				{
					item.PerformClick();
					Application.DoEvents();
					return;
				}
				((ToolStripDropDownItem)item).ShowDropDown();
				Application.DoEvents();
				items = ((ToolStripDropDownItem)item).DropDownItems;
			}
		}

		/// <summary>
		/// Clicks a menu item; the path starts at an item of the window's main menu or, failing
		/// that, of one of its toolbars.
		/// </summary>
		internal static void Menu(Control window, params string[] path)
		{
			Click(All(window).OfType<ToolStrip>().Where(s => s.Items.Cast<ToolStripItem>().Any(i => i.Text == path[0]))
				.OrderBy(s => s.Items[0].Text == "File" ? 0 : 1).First().Items, path);
		}

		/// <summary>
		/// Clicks the button with this caption on one of the main window's toolbars.
		/// </summary>
		internal static void Toolbar(QBMain m, string caption)
		{
			All(m).OfType<ToolStrip>().Where(t => !(t is MenuStrip)).SelectMany(t => t.Items.OfType<ToolStripButton>()).First(b => b.Text == caption).PerformClick();
			Application.DoEvents();
		}

		internal static List<WeakReference> Strips
		{
			get { return (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		/// <summary>
		/// Right-clicks a node of the resource or project tree and returns the items of the menu
		/// it shows (found in Mono's list of tool strips).
		/// </summary>
		internal static ToolStripItemCollection RightClick(QBMain m, UltraTreeNode node)
		{
			foreach (ContextMenuStrip shown in Strips.Select(w => w.Target).OfType<ContextMenuStrip>().Where(c => c.Visible).ToList())
				shown.Close();
			UltraTree tree = (UltraTree)node.TreeView;
			node.EnsureVisible();
			Application.DoEvents();
			typeof(QBMain).GetMethod(tree == m.resTree ? "resTree_MouseDown" : "projTree_MouseDown", Any)
				.Invoke(m, new object[] { tree, new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0) });
			Application.DoEvents();
			return Strips.Select(w => w.Target).OfType<ContextMenuStrip>().Single(c => c.Visible).Items;
		}

		internal static void RightClick(QBMain m, UltraTreeNode node, params string[] path)
		{
			Click(RightClick(m, node), path);
		}

		/// <summary>
		/// Types a name into the node's open in-place editor and ends the edit.
		/// </summary>
		internal static void Type(UltraTreeNode node, string text)
		{
			All(node.TreeView).OfType<TextBox>().First().Text = text;
			node.EndEdit(false);
			Application.DoEvents();
		}

		/// <summary>
		/// Types text into a control as the keyboard does, a character message at a time; "\n"
		/// is the Return key.
		/// </summary>
		internal static void Keys(Control c, string text)
		{
			Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
			Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
			MethodInfo send = xplat.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
			foreach (char ch in text)
			{
				if (ch == '\n')
					send.Invoke(null, new object[] { c.Handle, Enum.ToObject(msg, 0x0100), (IntPtr)13, IntPtr.Zero });
				send.Invoke(null, new object[] { c.Handle, Enum.ToObject(msg, 0x0102), (IntPtr)(ch == '\n' ? 13 : ch), IntPtr.Zero });
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Presses and releases a mouse button at a point of a control.
		/// </summary>
		internal static void Mouse(Control c, MouseButtons button, System.Drawing.Point p, int clicks = 1)
		{
			MouseEventArgs e = new MouseEventArgs(button, clicks, p.X, p.Y, 0);
			typeof(Control).GetMethod("OnMouseDown", Any).Invoke(c, new object[] { e });
			typeof(Control).GetMethod("OnMouseUp", Any).Invoke(c, new object[] { e });
			Application.DoEvents();
		}

		/// <summary>
		/// Presses the left button at one point of a control, moves to another and releases it.
		/// </summary>
		internal static void Drag(Control c, System.Drawing.Point from, System.Drawing.Point to)
		{
			typeof(Control).GetMethod("OnMouseDown", Any).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0) });
			for (int i = 1; i <= 4; i++)
				typeof(Control).GetMethod("OnMouseMove", Any).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 0, from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4, 0) });
			typeof(Control).GetMethod("OnMouseUp", Any).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0) });
			Application.DoEvents();
		}

		/// <summary>
		/// Drags with the real mouse (xdotool) from one point of the screen to another, the events
		/// handled until done says so or five seconds pass.
		/// </summary>
		internal static void Drag(System.Drawing.Point from, System.Drawing.Point to, Func<bool> done)
		{
			System.Diagnostics.Process.Start("xdotool", string.Format("mousemove {0} {1} mousedown 1 sleep 0.3 mousemove {2} {3} sleep 0.3 mousemove {4} {5} sleep 0.3 mousemove {6} {5} sleep 0.3 mouseup 1",
				from.X, from.Y, from.X + 20, from.Y, to.X - 5, to.Y, to.X));
			for (DateTime end = DateTime.Now.AddSeconds(5); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(20))
				Application.DoEvents();
		}

		/// <summary>
		/// Drops data on a control at a point of the screen, as a drag ending there does.
		/// </summary>
		internal static void Drop(Control c, IDataObject data, System.Drawing.Point p)
		{
			DragEventArgs e = new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
			typeof(Control).GetMethod("OnDragOver", Any).Invoke(c, new object[] { e });
			if (e.Effect != DragDropEffects.None)
				typeof(Control).GetMethod("OnDragDrop", Any).Invoke(c, new object[] { e });
			Application.DoEvents();
		}

		/// <summary>
		/// Selects a resource node and sets one of its properties as the property grid does.
		/// </summary>
		internal static void Prop(QBMain m, UltraTreeNode node, string name, object value)
		{
			node.Selected = true;
			Application.DoEvents();
			object shown = ((PropertyGrid)typeof(QBMain).GetField("props", Any).GetValue(m)).SelectedObject;
			System.ComponentModel.TypeDescriptor.GetProperties(shown)[name].SetValue(shown, value);
			Application.DoEvents();
		}
	}
}
