/*
 * Drives the main window's resource tree through the Ui helpers, each test starting from
 * MainWindowTests.Fresh plus the controller AddController adds, which the New menus offer as "in
 * CTL-3". Dialogs and message boxes opened by an action are answered ahead of time, with handlers
 * queued on MainWindowHost.Dialogs and replies on MainWindowHost.Answers, so each entry must be
 * queued before the click that opens its dialog. Results are checked through Ui.Tree, which
 * flattens a node into Text[child,child] form, so the expected strings encode both the tree's
 * shape and its child order.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The resource tree job: its right-click menus, the New and View tools of the Resources pane,
	/// the property grid and the resource grid view.
	/// </summary>
	public class ResourceTreeTests
	{
		/// <summary>
		/// Single throws when no child, or more than one, has this text, so a missing or duplicated
		/// node fails the test here rather than at a later assertion.
		/// </summary>
		static UltraTreeNode Child(UltraTreeNode n, string text)
		{
			return n.Nodes.Cast<UltraTreeNode>().Single(c => c.Text == text);
		}

		/// <summary>
		/// Adds an object from the New tool and names it in place.
		/// </summary>
		static UltraTreeNode NewObject(QBMain m, string name, params string[] path)
		{
			// Relies on the New tool leaving the added object as the tree's only or first selected
			// node, with its in-place editor open, so the name typed lands on that node.
			Ui.Menu(m, path);
			UltraTreeNode n = m.resTree.SelectedNodes[0];
			Ui.Type(n, name);
			return n;
		}

		/// <summary>
		/// Queues a handler for the next dialog: it fills the first text box found in the form and
		/// clicks the button captioned "&amp;OK".
		/// </summary>
		static void Answer(string text)
		{
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				Ui.All(f).OfType<TextBox>().First().Text = text;
				Ui.All(f).OfType<Button>().Single(b => b.Text == "&OK").PerformClick();
			});
		}

		[Fact]
		public void RenamedObjectsAreRenamedInTheCodeAndUnreferencedOnesDeleted()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode ctl = MainWindowTests.AddController(m);
			UltraTreeNode pid = NewObject(m, "Regler", "New", "Object", "PID", "in CTL-3");
			UltraTreeNode count = NewObject(m, "Zaehler", "New", "Variable", "in CTL-3");
			NewObject(m, "tmp1", "New", "Variable", "in CTL-3");
			NewObject(m, "tmp2", "New", "NVariable", "in CTL-3");
			Ui.Toolbar(m, "Step");
			SFCBase step = (SFCBase)m.projView.Selection.Primary;
			m.code.Focus();
			Ui.Keys(m.code, "Zaehler = Zaehler + 1;\n");
			Ui.Toolbar(m, "Step");
			// The condition is set on the first step's property directly, so renaming has three
			// kinds of use to rewrite: step code, bottom condition and decision condition.
			step.RawBottomDestinationCondition = "Zaehler > 5";
			// The first step is selected again before the Decision tool, so the decision is added
			// with that step selected.
			m.projView.Selection.Select(step);
			Ui.Toolbar(m, "Decision");
			SFCDecision decision = (SFCDecision)m.projView.Selection.Primary;
			decision.condition.Text = "Zaehler == 3";

			// Renaming Zaehler to Count must rewrite every use, which the three assertions check
			// one by one.
			Ui.RightClick(m, count, "Rename");
			Ui.Type(count, "Count");
			Assert.Equal("Count = Count + 1;\n", step.Code.Text);
			Assert.Equal("Count > 5", step.RawBottomDestinationCondition);
			Assert.Equal("Count == 3", decision.condition.Text);

			// Delete Unreferenced first asks for a name pattern, answered "tmp", then for
			// confirmation, answered "Yes"; expected: tmp1 goes, while Count (used in code), tmp2
			// and Regler stay.
			Answer("tmp");
			MainWindowHost.Answers.Enqueue("Yes");
			Ui.RightClick(m, Child(ctl, "Variables"), "Delete Unreferenced");
			Assert.Equal("Variables[Count],NVariables[tmp2],PIDs[Regler]", string.Join(",", new[] { "Variables", "NVariables", "PIDs" }.Select(f => Ui.Tree(Child(ctl, f)))));
			// Count is referenced, so its Delete item is disabled, while the unreferenced PID
			// Regler can still be deleted and leaves PIDs empty.
			Assert.False(Ui.RightClick(m, count).Cast<ToolStripItem>().Single(i => i.Text == "Delete").Enabled);
			Ui.RightClick(m, pid, "Delete");
			Assert.Equal("PIDs", Ui.Tree(Child(ctl, "PIDs")));
		}

		[Fact]
		public void ObjectsAreExchangedDefinedUnassignedAndAssigned()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode ctl = MainWindowTests.AddController(m);
			// The controller's first child is the M-16DI module; its first two points are renamed
			// Taster and Schalter.
			UltraTreeNode module = ctl.Nodes[0];
			foreach (int i in new[] { 0, 1 })
			{
				Ui.RightClick(m, module.Nodes[i], "Rename");
				Ui.Type(module.Nodes[i], i == 0 ? "Taster" : "Schalter");
			}
			// Exchanging Taster (DIN 1) with Schalter (DIN 2) swaps their points; unnamed points
			// show as "?".
			Ui.RightClick(m, module.Nodes[0], "Exchange With", "M-16DI", "Schalter (DIN 2)");
			Assert.StartsWith("M-16DI[Schalter (DIN 1),Taster (DIN 2),? (DIN 3)", Ui.Tree(module));

			Ui.Toolbar(m, "Step");
			m.code.Focus();
			Ui.Keys(m.code, "Foo = 1;\n");
			// Assigning to an unknown name in step code lists it under Undefined; defining it as a
			// variable moves it to Variables and empties Undefined.
			UltraTreeNode foo = Child(Child(ctl, "Undefined"), "Foo");
			Ui.RightClick(m, foo, "Define", "as Variable");
			Assert.Equal("Undefined,Variables[Foo]", Ui.Tree(Child(ctl, "Undefined")) + "," + Ui.Tree(Child(ctl, "Variables")));

			// After the exchange, the second node is Taster, and unassigning it leaves DIN 2 as
			// "?".
			Ui.RightClick(m, module.Nodes[1], "Unassign");
			UltraTreeNode taster = Child(ctl, "Unassigned").Nodes[0];
			Assert.Equal("Taster", taster.Text);
			Assert.StartsWith("M-16DI[Schalter (DIN 1),? (DIN 2)", Ui.Tree(module));
			Ui.RightClick(m, taster, "Assign To", "M-16DI", "? (DIN 5)");
			Assert.StartsWith("M-16DI[Schalter (DIN 1),? (DIN 2),? (DIN 3),? (DIN 4),Taster (DIN 5)", Ui.Tree(module));
			Assert.Equal("Unassigned", Ui.Tree(Child(ctl, "Unassigned")));

			// the resource grid view: its row menu, and a row dropped on another exchanges them
			Ui.RightClick(m, ctl, "Open resource grid view");
			Form view = Application.OpenForms.OfType<ResourceGridView>().Single();
			DataGridView rows = Ui.All(view).OfType<DataGridView>().Single();
			// Column 2 holds the object's name and locates Taster's row.
			int row = rows.Rows.Cast<DataGridViewRow>().Single(r => "Taster".Equals(r.Cells[2].Value)).Index;
			// Column -1 is the row header; its rectangle gives a point inside it for the right
			// click.
			System.Drawing.Rectangle header = rows.GetCellDisplayRectangle(-1, row, false);
			Ui.Mouse(rows, MouseButtons.Right, new System.Drawing.Point(header.X + 5, header.Y + 5));
			// The row menu is looked up among the visible context menus in Ui.Strips and must list
			// "Exchange With".
			Assert.Contains("Exchange With", Ui.Strips.Select(w => w.Target).OfType<ContextMenuStrip>().Single(c => c.Visible).Items.Cast<ToolStripItem>().Select(i => i.Text));
			DevExpress.XtraGrid.GridControl grid = Ui.All(view).OfType<DevExpress.XtraGrid.GridControl>().Single();
			System.Drawing.Rectangle cell = rows.GetCellDisplayRectangle(2, row, false);
			// Drops the first item of the grid control's data source on Taster's name cell;
			// expected: Taster and Schalter trade DIN 1 and DIN 5.
			Ui.Drop(grid, new DataObject(((IList)grid.DataSource)[0]), rows.PointToScreen(new System.Drawing.Point(cell.X + 5, cell.Y + 5)));
			Assert.StartsWith("M-16DI[Taster (DIN 1),? (DIN 2),? (DIN 3),? (DIN 4),Schalter (DIN 5)", Ui.Tree(module));
			view.Close();
		}

		[Fact]
		public void NetworkModuleTakesItsPointsFromItsDialogAndModulesMove()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode ctl = MainWindowTests.AddController(m);
			// Answers the point-count dialog with 120 digital and 2 analog inputs before the New
			// item opens it.
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				Ui.All(f).Single(c => c.Name == "DIN_textbox").Text = "120";
				Ui.All(f).Single(c => c.Name == "AIN_textbox").Text = "2";
				Ui.All(f).OfType<Button>().Single(b => b.Text == "Okay").PerformClick();
			});
			Ui.RightClick(m, ctl, "New", "Other", "M3-41A (EtherCAT network)");
			UltraTreeNode network = Child(ctl, "M3-41A");
			string[] points = network.Nodes.Cast<UltraTreeNode>().Select(n => n.Text).ToArray();
			// The network's points start after the 16 inputs of M-16DI, so 120 of them run from
			// DIN 17 to DIN 136 (17 + 120 - 1).
			Assert.Equal(new[] { 120, 2 }, new[] { points.Count(p => p.Contains("DIN")), points.Count(p => p.Contains("AIN")) });
			Assert.Contains("? (DIN 17)", points);
			Assert.Contains("? (DIN 136)", points);

			// After Move Up the network comes first, and its numbering restarts at DIN 1.
			Ui.RightClick(m, network, "Move Up");
			Assert.Equal("M3-41A,M-16DI", ctl.Nodes[0].Text + "," + ctl.Nodes[1].Text);
			Assert.Contains("? (DIN 1)", network.Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
		}

		[Fact]
		public void ObjectsAreDraggedFromTheTree()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			UltraTreeNode pid = NewObject(m, "Regler", "New", "Object", "PID", "in CTL-3");
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			Form watch = Application.OpenForms.OfType<QuickBuilder.Project.DebugWatchWindow>().Single();
			Control grid = Ui.All(watch).Single(c => c.Name == "grid");
			// debugData is the watch window's private dictionary of watched items, read by
			// reflection to learn when the drop arrived.
			IDictionary watched = (IDictionary)watch.GetType().GetField("debugData", Ui.Any).GetValue(watch);
			// EnsureVisible and DoEvents bring the node's Bounds up to date before they become
			// screen coordinates for the drag.
			pid.EnsureVisible();
			Application.DoEvents();
			// A real mouse drag onto the middle of the watch grid, polled until an item is watched
			// or five seconds pass; exactly one must arrive.
			Ui.Drag(m.resTree.PointToScreen(new System.Drawing.Point(pid.Bounds.X + 10, pid.Bounds.Y + 5)), grid.PointToScreen(new System.Drawing.Point(grid.Width / 2, grid.Height / 2)), () => watched.Count > 0);
			Assert.Equal(1, watched.Count);
			watch.Close();
		}

		[Fact]
		public void ViewsShowTheResourcesByTypeAndByConnection()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			NewObject(m, "Regler", "New", "Object", "PID", "in CTL-3");
			Ui.Menu(m.resTree.Parent, "View", "By Type");
			// By Type groups resources under their type; the 16 Digital Input nodes are the inputs
			// of the M-16DI module.
			Assert.Equal("PID[Regler]", Ui.Tree(Child(m.resTree.Nodes[0], "PID")));
			Assert.Equal(16, Child(m.resTree.Nodes[0], "Digital Input").Nodes.Count);
			Ui.Menu(m.resTree.Parent, "View", "By Connection");
			// Replace collapses the whole Controllers subtree to its name, so only the top level
			// is compared.
			Assert.Equal("Resources[Controllers,Unassigned]", Ui.Tree(m.resTree.Nodes[0]).Replace(Ui.Tree(QBProject.Instance.Controllers), "Controllers"));
		}

		[Fact]
		public void UsedObjectsAndEtherCatVariableTypesAreKept()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			// names used on the scratch pad stay when its unreferenced objects are deleted
			m.changePage(QBProject.Instance.ScratchPage);
			Ui.Toolbar(m, "Step");
			m.code.Focus();
			Ui.Keys(m.code, "Bar = 1;\n");
			// The pattern "*" takes every unassigned object, then "Yes" confirms.
			Answer("*");
			MainWindowHost.Answers.Enqueue("Yes");
			Ui.RightClick(m, QBProject.Instance.UnassignedResources, "Delete Unreferenced");
			Assert.Equal("Unassigned[Bar]", Ui.Tree(QBProject.Instance.UnassignedResources));

			// a variable mapped to an EtherCAT slave keeps a numeric type
			UltraTreeNode v = NewObject(m, "Istwert", "New", "Variable", "in CTL-3");
			// Once mapped to an EtherCAT slave, a string type is refused and the variable becomes
			// int, whereas float64 is kept as set.
			Ui.Prop(m, v, "EtherCAT_Slave", ResourceObjectNode.EtherCAT_SlaveEnum.Read);
			Ui.Prop(m, v, "type", ResourceObjectNode.oType.@string);
			Assert.Equal(ResourceObjectNode.oType.@int, ((Variable)v).ObjectType);
			Ui.Prop(m, v, "type", ResourceObjectNode.oType.float64);
			Assert.Equal(ResourceObjectNode.oType.float64, ((Variable)v).ObjectType);
		}
	}
}
