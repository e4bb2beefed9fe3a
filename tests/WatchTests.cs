/*
 * Tests the watch, tuning and bit editor windows against a controller reached at
 * ControllerStandIn.Host: each test adds controller Press with one variable, points it at that
 * host and, where code is needed, translates and publishes a step. Values are then written and
 * read directly through BinaryConnection, so what a window shows can be compared with what the
 * controller holds and edits made in a window can be checked on the controller. OnlineTests.Wait
 * gives the windows' periodic refresh time to pick up changes. The tests share the "publish" xUnit
 * collection, so they never run in parallel with one another.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LorriRio;
using QuickBuilder;
using QuickBuilder.Project;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	[Collection("publish")]
	public class WatchTests
	{
		static string Rows(DataGridView grid)
		{
			// Rows are separated by " | " and cells by ";", and a null cell becomes an empty
			// string, which is why expected fragments hold empty cells between semicolons.
			return string.Join(" | ", grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => "" + c.Value))));
		}

		/// <summary>
		/// The detail rows as name=value (the GUID and ReadOnly columns come first, hidden).
		/// </summary>
		static string Values(DataGridView detail)
		{
			// Cells 2 and 3 hold each row's name and value.
			return string.Join(",", detail.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value + "=" + r.Cells[3].Value));
		}

		/// <summary>
		/// Types a value into a cell as a user does: the cell's editor, then Enter.
		/// </summary>
		static void Edit(DataGridView grid, int row, string column, string value)
		{
			// The column is found by header text; Single throws if it is missing.
			grid.CurrentCell = grid.Rows[row].Cells[grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == column).Index];
			grid.BeginEdit(true);
			grid.EditingControl.Text = value;
			grid.EndEdit();
			Application.DoEvents();
		}

		/// <summary>
		/// Controller Press at the stand-in's address with a variable.
		/// </summary>
		static UltraTreeNode Press(QBMain m, string variable)
		{
			UltraTreeNode press = TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", variable);
			Ui.Prop(m, press, "Address", ControllerStandIn.Host);
			return press;
		}

		/// <summary>
		/// A step with that code, translated and published to Press.
		/// </summary>
		static void Publish(QBMain m, UltraTreeNode press, string code)
		{
			TranslateTests.Add<SFCStep>(m, "Step", code);
			TranslateTests.Translate(m);
			Ui.RightClick(m, press, "Publish");
		}

		/// <summary>
		/// The node itself is passed as the IDataObject, which throws InvalidCastException unless
		/// its runtime type implements that interface; DragOver is skipped.
		/// </summary>
		internal static void Drop(Control grid, UltraTreeNode node)
		{
			typeof(Control).GetMethod("OnDragDrop", Ui.Any).Invoke(grid, new object[] { new DragEventArgs((IDataObject)node, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
		}

		[Fact]
		public void AWatchPageShowsAndWritesVariablesAndAxisProperties()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Press(m, "count");
			Ui.RightClick(m, press, "New", "Other", "M-40A (2 axis servo)");
			TranslateTests.Rename(m, press.Nodes[0].Nodes[0], "axis1");
			Publish(m, press, "count = count + 1;\n");
			BinaryConnection c = BinaryConnection.getConnection(ControllerStandIn.Host);
			// The 42 written here must show later in count's row.
			c.put1v(9, BinaryConnection.VARIANT_INTEGER, 0, 0, 42);
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			Form watch = Application.OpenForms.OfType<DebugWatchWindow>().Single();
			Control grid = Ui.All(watch).Single(x => x.Name == "grid");
			Drop(grid, Ui.Nodes(press).First(n => n.Text == "count"));
			// an axis asks which property groups to show
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				QuickScopeTests.Get<ListBox>(f, "hidelist").SelectedItem = "position";
				QuickScopeTests.Get<Button>(f, "showButton").PerformClick();
				QuickScopeTests.Get<Button>(f, "okButton").PerformClick();
			});
			Drop(grid, Ui.Nodes(press).First(n => n.Text.StartsWith("axis1")));
			OnlineTests.Wait(2);
			DataGridView[] views = Ui.All(watch).OfType<DataGridView>().ToArray();
			Assert.StartsWith("count;Press;", Rows(views[0]));
			Assert.Contains(";42;;int scalar", Rows(views[0]));
			// The edit writes to the controller at once, so the value reads back before the
			// refresh, and only then appears in the row.
			Edit(views[0], 0, "NewValue", "7");
			Assert.Equal(7, c.get1vWithError(9, BinaryConnection.VARIANT_INTEGER, 0, 0));
			OnlineTests.Wait(1.5);
			Assert.Contains(";7;", Rows(views[0]));
			// The last toolbar item carries the time of the latest refresh.
			Assert.Matches(@"^Updated: \d\d:\d\d:\d\d$", Ui.All(watch).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Last().Text);
			// the axis's rows show under it; a writable one is written
			views[0].CurrentCell = views[0].Rows[1].Cells[0];
			OnlineTests.Wait(1);
			Assert.Equal("inposw=0,tpos=0,fpos=0,sfpos=0,perr=0", Values(views[1]));
			Edit(views[1], 0, "NewValue", "3");
			// The inposw row is written to the axis's variable space as a double and read back as
			// 3.0.
			Assert.Equal(3.0, c.get1vWithError(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_DOUBLE, 0, 27));
			OnlineTests.Wait(1.5);
			Assert.StartsWith("inposw=3,", Values(views[1]));
			watch.Close();
		}

		[Fact]
		public void TuningWritesTheGainsOfTheBandwidthToTheAxisAndCommitsThem()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Press(m, "count");
			Ui.RightClick(m, press, "New", "Other", "M-40A (2 axis servo)");
			QuickBuilder.ProjectResources.Axis axis = (QuickBuilder.ProjectResources.Axis)press.Nodes[0].Nodes[0];
			BinaryConnection c = BinaryConnection.getConnection(ControllerStandIn.Host);
			// Looks up the variable number for a name through GlobalData.getRowForVname and reads
			// that axis variable as a double.
			Func<string, object> onAxis = name => c.get1vWithError(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_DOUBLE, 0, Convert.ToInt32(GlobalData.getRowForVname(name)["vnum"]));
			Ui.RightClick(m, axis, "Tune");
			Form tune = Application.OpenForms.OfType<ServoTune>().Single();
			TrackBar bandwidth = QuickScopeTests.Get<TrackBar>(tune, "trackBW");
			// Sets the track bar two thirds of the way along its range, e.g. 200 for a range of 0
			// to 300.
			bandwidth.Value = (bandwidth.Minimum + 2 * bandwidth.Maximum) / 3;
			OnlineTests.Wait(1);
			// kv and ki follow the bandwidth, and the updater puts them on the axis
			string[] shown = QuickScopeTests.Get<TextBox>(tune, "info").Lines;
			// The gains shown, formatted with five decimals, must equal those read from the axis.
			Assert.Equal(shown[0], "kv = " + ((double)onAxis("kv")).ToString("####0.00000"));
			Assert.Equal(shown[1], "ki = " + ((double)onAxis("ki")).ToString("####0.00000"));
			Assert.Equal("Updated at:", QuickScopeTests.Get<TextBox>(tune, "status").Lines[0]);
			QuickScopeTests.Get<Button>(tune, "btnCommit").PerformClick();
			// Commit must leave the axis's nonvolatile variable at 1.
			Assert.Equal(1.0, onAxis("nonvolatile"));
			tune.Close();
		}

		/// <summary>
		/// Right-clicks the row's header and clicks the item of the menu it shows.
		/// </summary>
		static void RowMenu(DataGridView grid, int row, string item)
		{
			System.Drawing.Rectangle r = grid.GetCellDisplayRectangle(-1, row, false);
			// Only a right-button mouse-up is sent, at a point inside the row header, and the menu
			// that opens is looked up among the visible context menus.
			typeof(Control).GetMethod("OnMouseUp", Ui.Any).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, r.X + 3, r.Y + 3, 0) });
			Application.DoEvents();
			Ui.Click(Ui.Strips.Select(w => w.Target).OfType<ContextMenuStrip>().Single(c => c.Visible).Items, item);
		}

		[Fact]
		public void AVectorIsSavedToCsvAndLoadedBack()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Press(m, "recipe");
			UltraTreeNode recipe = Ui.Nodes(press).First(n => n.Text == "recipe");
			Ui.Prop(m, recipe, "storage", QuickBuilder.ProjectResources.ResourceObjectNode.oArray.vector);
			Publish(m, press, "recipe[1] = 5;\n");
			int register = ((QuickBuilder.ProjectResources.ResourceObjectNode)recipe).Assignment.QS2RegNum;
			BinaryConnection c = BinaryConnection.getConnection(ControllerStandIn.Host);
			for (int i = 0; i < 3; i++)
				c.putvector(register, BinaryConnection.VARIANT_INTEGER, i, 0, new object[] { 10 * (i + 1) });
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			Form watch = Application.OpenForms.OfType<DebugWatchWindow>().Single();
			Drop(Ui.All(watch).Single(x => x.Name == "grid"), recipe);
			DataGridView rows = Ui.All(watch).OfType<DataGridView>().First();
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".csv");
			// The queued answer supplies the file name to the file dialog that the menu item
			// opens.
			MainWindowHost.Answers.Enqueue(file);
			RowMenu(rows, 0, "Save to CSV");
			Assert.Equal(new[] { "10", "20", "30" }, System.IO.File.ReadAllLines(file));
			System.IO.File.WriteAllLines(file, new[] { "7", "8", "9" });
			MainWindowHost.Answers.Enqueue(file);
			RowMenu(rows, 0, "Load from CSV");
			// Loading writes each line back to the controller as an integer at its index.
			Assert.Equal(new object[] { 7, 8, 9 }, Enumerable.Range(0, 3).Select(i => c.get1vWithError(register, BinaryConnection.VARIANT_INTEGER, i, 0)));
			watch.Close();
		}

		[Fact]
		public void TheBitEditorSetsAndClearsBitsOfAVariable()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Press(m, "flags");
			Publish(m, press, "flags = 1;\n");
			UltraTreeNode flags = Ui.Nodes(press).First(n => n.Text == "flags");
			int register = ((QuickBuilder.ProjectResources.ResourceObjectNode)flags).Assignment.QS2RegNum;
			BinaryConnection c = BinaryConnection.getConnection(ControllerStandIn.Host);
			// 5 is binary 101.
			c.put1v(register, BinaryConnection.VARIANT_INTEGER, 0, 0, 5);
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			Form watch = Application.OpenForms.OfType<DebugWatchWindow>().Single();
			Drop(Ui.All(watch).Single(x => x.Name == "grid"), flags);
			OnlineTests.Wait(1.5);
			string[] shown = null;
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				QuickScopeTests.Get<RadioButton>(f, "rb_set1").PerformClick();
				QuickScopeTests.Get<RadioButton>(f, "rb_clear0").PerformClick();
				shown = new[] { "text_Decimal", "text_Hex", "text_Binary" }.Select(b => QuickScopeTests.Get<TextBox>(f, b).Text)
					.Concat(new[] { "" + c.get1vWithError(register, BinaryConnection.VARIANT_INTEGER, 0, 0) }).ToArray();
				// a change on the controller reaches the open editor
				c.put1v(register, BinaryConnection.VARIANT_INTEGER, 0, 0, 12);
				OnlineTests.Wait(2);
				shown = shown.Concat(new[] { QuickScopeTests.Get<TextBox>(f, "text_Decimal").Text }).ToArray();
				f.Close();
			});
			RowMenu(Ui.All(watch).OfType<DataGridView>().First(), 0, "Read/Write Binary");
			// The 6 shown everywhere matches setting bit 1 (5 | 2 = 7) and then clearing bit 0 (7
			// & ~1 = 6); the last entry is the 12 written while the editor stayed open.
			Assert.Equal(new[] { "6", "00000006", "00000000000000000000000000000110", "6", "12" }, shown);
			watch.Close();
		}
	}
}
