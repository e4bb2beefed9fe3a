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
		/// Clicks a menu item; the path starts at an item of the window's main menu or of one of
		/// its toolbars.
		/// </summary>
		internal static void Menu(Control window, params string[] path)
		{
			Click(All(window).OfType<ToolStrip>().Single(s => s.Items.Cast<ToolStripItem>().Any(i => i.Text == path[0])).Items, path);
		}

		/// <summary>
		/// Clicks the button with this caption on one of the main window's toolbars.
		/// </summary>
		internal static void Toolbar(QBMain m, string caption)
		{
			All(m).OfType<ToolStrip>().Where(t => !(t is MenuStrip)).SelectMany(t => t.Items.OfType<ToolStripButton>()).First(b => b.Text == caption).PerformClick();
			Application.DoEvents();
		}

		static List<WeakReference> Strips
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
