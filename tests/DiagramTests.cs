using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Northwoods.Go;
using QuickBuilder;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// SFC diagram editing on a controller's page: the block tools and the Ctrl+M menu, links
	/// drawn from port to port, transition labels edited in place, the Edit menu, groups, pages
	/// and the library pane.
	/// </summary>
	public class DiagramTests
	{
		/// <summary>
		/// The page's blocks and links, with each link's transition and each group's members.
		/// </summary>
		static string Diagram(IGoCollection objects)
		{
			// Objects are sorted ordinally so that the string does not depend on document order; a
			// type name loses its first three characters ("SFCStep" becomes "Step"); a link is
			// shown as from>to[condition]; objects of any other kind are dropped.
			return string.Join(",", objects.Cast<GoObject>().Select(o =>
				o is SFCLink ? (((SFCLink)o).FromNode as IVObject)?.ID + ">" + (((SFCLink)o).ToNode as IVObject)?.ID + "[" + ((SFCLink)o).getTransitionCondition() + "]" :
				o is SFCGroup ? "group(" + Diagram((IGoCollection)o) + ")" :
				o is IVObject ? o.GetType().Name.Substring(3) + ":" + ((IVObject)o).ID : null).Where(s => s != null).OrderBy(s => s, StringComparer.Ordinal));
		}

		internal static Point At(QBView v, GoObject o)
		{
			// This is the centre of the object in view coordinates, the point used for clicks and
			// drags.
			Rectangle r = v.ConvertDocToView(o.Bounds);
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>
		/// Double-clicks a text in the diagram and types into its in-place editor.
		/// </summary>
		internal static void EditText(QBView v, GoObject text, string value)
		{
			Ui.Mouse(v, MouseButtons.Left, At(v, text), 2);
			// The double-click must open exactly one in-place editor; Enter commits its text.
			TextBox editor = v.Controls.OfType<TextBox>().Single();
			editor.Text = value;
			typeof(Control).GetMethod("OnKeyDown", Ui.Any).Invoke(editor, new object[] { new KeyEventArgs(Keys.Enter) });
			Application.DoEvents();
		}

		static T Added<T>(QBMain m, string tool) where T : GoObject
		{
			Ui.Toolbar(m, tool);
			// The tool leaves the block it adds selected, and that is the block returned.
			return (T)m.projView.Selection.Primary;
		}

		[Fact]
		public void DiagramIsDrawnEditedAndComesBackFromTheFile()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			QBView v = m.projView;
			foreach (string tool in new[] { "Task (Start)", "Step", "Step", "Decision", "Goto" })
				Ui.Toolbar(m, tool);
			SFCDecision decision = v.Document.Cast<GoObject>().OfType<SFCDecision>().Single();
			// With nothing selected the new step is added unlinked, and its only link is the one
			// dragged from the decision.
			v.Selection.Clear();
			SFCStep free = Added<SFCStep>(m, "Step");
			free.Position = new PointF(decision.Bounds.Right + 100, decision.Bounds.Bottom + 40);
			// Both ports must be on screen, because the drag uses view points.
			v.ScrollRectangleToVisible(RectangleF.Union(decision.Bounds, free.Bounds));
			Ui.Drag(v, At(v, decision.myRightSidePort()), At(v, free.myTopPort()));
			SFCBase step1 = v.Document.Cast<GoObject>().OfType<SFCStep>().Single(s => s.ID == "step1");
			SFCLink link = v.Document.Cast<GoObject>().OfType<SFCLink>().Single(l => l.FromNode == (IGoNode)step1);
			v.ScrollRectangleToVisible(link.Bounds);
			EditText(v, link.FromLabel, "delay > 5");
			Assert.Equal("Decision:step2,Goto:destination,Module:name,Step:step0,Step:step1,Step:step3,name>step0[],step0>step1[],step1>step2[delay > 5],step2>destination[],step2>step3[]", Diagram(v.Document));

			// Edit menu: copy, paste, undo, redo, cut, then group what is left
			v.Focus();
			v.Selection.Select(free);
			Ui.Menu(m, "Edit", "Copy");
			Func<int> steps = () => v.Document.Cast<GoObject>().OfType<SFCStep>().Count();
			Ui.Menu(m, "Edit", "Paste");
			Assert.Equal(4, steps());
			Ui.Menu(m, "Edit", "Undo");
			Assert.Equal(3, steps());
			Ui.Menu(m, "Edit", "Redo");
			Assert.Equal(4, steps());
			// The pasted copy keeps the copied step's ID, so the copy is found by ID while
			// excluding the original.
			v.Selection.Select(v.Document.Cast<GoObject>().OfType<SFCStep>().Single(s => s != free && s.ID == free.ID));
			Ui.Menu(m, "Edit", "Cut");
			Assert.Equal(3, steps());
			v.SelectAll();
			Ui.Menu(m, "Edit", "Group");
			string drawn = Diagram(v.Document);
			Assert.StartsWith("group(Decision:step2,", drawn);

			Reloaded(m);
			// The saved and reopened file must give the same string, groups and transitions
			// included.
			Assert.Equal(drawn, Diagram(m.projView.Document));
		}

		/// <summary>
		/// Saves the project as a new file, starts a new one and opens the file again from the
		/// recent projects.
		/// </summary>
		internal static void Reloaded(QBMain m)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qbp");
			// Each queued answer serves the next prompt in order: first the Save As file name,
			// then "No" for the prompt of New Project.
			MainWindowHost.Answers.Enqueue(file);
			Ui.Menu(m, "File", "Save Project As...");
			MainWindowHost.Answers.Enqueue("No");
			Ui.Menu(m, "File", "New Project");
			Ui.Menu(m, "File", "Recent Projects", file);
		}

		[Fact]
		public void CtrlMMenuAddsEveryKindOfBlock()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			foreach (string block in QBMain.SFCNames)
			{
				m.projView.Selection.Clear();
				// the menu's item for the block, as Ctrl+M on the diagram lists them
				typeof(QBView).GetMethod("new_context_menu_click", Ui.Any).Invoke(m.projView, new object[] { new MenuItem(block), EventArgs.Empty });
			}
			// Distinct is used because a block may add more than one object of the same type.
			Assert.Equal("Begin,CSB,CStep,Comment,Decision,Do,Done,Event,Function,Goto,MSB,Module,Step",
				string.Join(",", m.projView.Document.Cast<GoObject>().Select(o => o.GetType().Name.Substring(3)).Distinct().OrderBy(n => n, StringComparer.Ordinal)));
		}

		[Fact]
		public void LibraryItemsAreAddedDroppedOnAPageAndDeleted()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			foreach (string tool in new[] { "Task (Start)", "Step", "Step" })
				Ui.Toolbar(m, tool);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qbl");
			MainWindowHost.Answers.Enqueue(file);
			Ui.All(m.library).OfType<Button>().Single(b => b.Text == "New...").PerformClick();
			m.projView.Focus();
			m.projView.SelectAll();
			// The naming dialog opens during Add, so its handler is queued before the click.
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				Ui.All(f).OfType<TextBox>().First().Text = "Dreischritt";
				Ui.All(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			});
			Ui.All(m.library).OfType<Button>().Single(b => b.Text == "Add").PerformClick();
			ListView items = Ui.All(m.library).OfType<ListView>().Single();
			Assert.Equal("Dreischritt", items.Items.Cast<ListViewItem>().Single().Text);
			// Adding an item writes the library file at once.
			Assert.Contains("Dreischritt", File.ReadAllText(file));

			Ui.RightClick(m, QBProject.Instance.Pages.Nodes[0], "New page");
			m.changePage(QBProject.Instance.Pages.Nodes[0].Nodes[1]);
			items.Items[0].Selected = true;
			Ui.Drop(m.projView, new DataObject(items.SelectedItems), m.projView.PointToScreen(new Point(100, 100)));
			// The item dropped on the new page brings back the three blocks and their links, with
			// empty transitions.
			Assert.Equal("Module:name,Step:step0,Step:step1,name>step0[],step0>step1[]", Diagram(m.projView.Document));

			Ui.All(m.library).OfType<Button>().Single(b => b.Text == "Delete").PerformClick();
			Assert.Empty(items.Items);
			Assert.DoesNotContain("Dreischritt", File.ReadAllText(file));
		}

		[Fact]
		public void PagesGroupsAndTransitionsKeepWhatTheyShould()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			QBView v = m.projView;
			UltraTreeNode controller = QBProject.Instance.Pages.Nodes[0];
			// The controller's only page cannot be deleted.
			Assert.False(Ui.RightClick(m, controller.Nodes[0]).Cast<ToolStripItem>().Single(i => i.Text == "Delete page").Enabled);
			Ui.RightClick(m, controller, "New page");
			UltraTreeNode page = controller.Nodes[1];
			Ui.RightClick(m, page, "Rename");
			Ui.Type(page, "Bandsteuerung");
			controller.Nodes[0].Selected = true;
			page.Selected = true;
			Assert.Equal("Overview [Bandsteuerung]", m.udm.PaneFromKey("overPanel").Text);
			Assert.Same(((QuickBuilder.Project.SFCPageNode)page).getDocument(), m.projView.Document);

			// a transition moved onto a Done block keeps its text when a new one is refused
			SFCStep step = Added<SFCStep>(m, "Step");
			SFCStep next = Added<SFCStep>(m, "Step");
			SFCLink link = v.Document.Cast<GoObject>().OfType<SFCLink>().Single();
			v.ScrollRectangleToVisible(link.Bounds);
			EditText(v, link.FromLabel, "Taster = 1");
			v.Selection.Clear();
			SFCDone done = Added<SFCDone>(m, "Done");
			done.Position = new PointF(next.Position.X + 150, next.Position.Y);
			v.ScrollRectangleToVisible(RectangleF.Union(next.Bounds, done.Bounds));
			v.Selection.Select(link);
			// With the link selected, dragging its end from next's top port moves the link onto
			// the Done block.
			Ui.Drag(v, At(v, next.myTopPort()), At(v, done.myTopPort()));
			Assert.Same(done, link.ToNode);
			EditText(v, link.FromLabel, "Taster = 2");
			Assert.Equal("Taster = 1", link.getTransitionCondition());

			// a group collapses and expands again from its handle
			v.Focus();
			v.SelectAll();
			Ui.Menu(m, "Edit", "Group");
			SFCGroup group = (SFCGroup)v.Selection.Primary;
			// The first click on the handle collapses the group and the second expands it.
			Ui.Mouse(v, MouseButtons.Left, At(v, group.Handle));
			Assert.False(group.IsExpanded);
			Ui.Mouse(v, MouseButtons.Left, At(v, group.Handle));
			Assert.True(group.IsExpanded);

			// "Yes" confirms the deletion; afterwards only page 1 is left, and it becomes the
			// current page.
			MainWindowHost.Answers.Enqueue("Yes");
			Ui.RightClick(m, page, "Delete page");
			Assert.Equal("CTL-3[page 1]", Ui.Tree(controller));
			Assert.Equal("page 1", QBProject.Instance.PageName);
		}
	}
}
