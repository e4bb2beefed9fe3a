using System;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using LorriRio;
using QuickBuilder;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	[Collection("publish")]
	public class OnlineTests
	{
		/// <summary>
		/// Keeps the UI thread pumping while waiting, so timers and polling in the open windows can
		/// fire: twenty 50 ms slices per second, so Wait(2) loops 40 times and Wait(2.5) loops 50.
		/// </summary>
		internal static void Wait(double seconds)
		{
			for (int i = 0; i < seconds * 20; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
		}

		/// <summary>
		/// Joins the first grid row's cell values with semicolons; the "" + concatenation turns
		/// null values into empty strings, which keeps the regex and EndsWith checks below working.
		/// </summary>
		static string Row(Form status)
		{
			return string.Join(";", QuickScopeTests.Get<DataGridView>(status, "grid").Rows[0].Cells.Cast<DataGridViewCell>().Select(c => "" + c.Value));
		}

		/// <summary>
		/// Press with axis1 (an MSB "name" started from the task's step) published, the Editor tab
		/// shown on the task and Status/Control open.
		/// </summary>
		static Form Online(out QBMain m)
		{
			m = MainWindowTests.Fresh();
			UltraTreeNode press = TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Ui.Prop(m, press, "Address", ControllerStandIn.Host);
			Ui.RightClick(m, press, "New", "Other", "M-40A (2 axis servo)");
			TranslateTests.Rename(m, press.Nodes[0].Nodes[0], "axis1");
			// The step increments count and starts axis1 with the block named FG; the block's two
			// lines are the ones the MSB monitor test expects to see.
			TranslateTests.Add<SFCStep>(m, "Step", "count = count + 1;\nstart axis1 name FG;\n");
			m.projView.Selection.Clear();
			TranslateTests.Add<SFCSB>(m, "Motion Sequence Block", "move to 10;\nmove to 20;\n");
			TranslateTests.Translate(m);
			Ui.RightClick(m, press, "Publish");
			m.projView.Selection.Clear();
			UltraTabControl tabs = QuickScopeTests.Get<UltraTabControl>(m, "edit_tabControl");
			tabs.SelectedTab = tabs.Tabs[tabs.Tabs.IndexOf("Editor")];
			Ui.RightClick(m, press, "Status/Control");
			Wait(2);
			// The Status/Control form is read from the controller node's scWindow field after the
			// window has had time to connect.
			return ((ControllerResource)press).scWindow;
		}

		/// <summary>
		/// Closes Status/Control (the editor goes offline) and goes back to the Project tab.
		/// </summary>
		static void Offline(QBMain m, Form status)
		{
			status.Close();
			UltraTabControl tabs = QuickScopeTests.Get<UltraTabControl>(m, "edit_tabControl");
			tabs.SelectedTab = tabs.Tabs[tabs.Tabs.IndexOf("Project")];
		}

		[Fact]
		public void StatusControlListsTheTasksAndStopsAndRunsThem()
		{
			// Uses the project from ExplorerTests' 'Publish' setup; the row pattern accepts the
			// task position with or without the STEP(step0): prefix.
			Form status = ExplorerTests.Opened("Publish", "Status/Control").scWindow;
			Wait(2);
			Assert.Equal("Running /_system/project.gz", QuickScopeTests.Get<ToolStripItem>(status, "info").Text);
			Assert.Matches(@"^01;0x20001000;MODULE\(name\);(STEP\(step0\):)?LINE \d;RUNNING:  RUNNING$", Row(status));
			QuickScopeTests.Get<ToolStripItem>(status, "stopButton").PerformClick();
			Wait(2);
			Assert.EndsWith(";STOPPED:  STOPPED", Row(status));
			QuickScopeTests.Get<ToolStripItem>(status, "runButton").PerformClick();
			Wait(2);
			Assert.EndsWith(";RUNNING:  RUNNING", Row(status));
			status.Close();
		}

		[Fact]
		public void ABreakpointStopsTheTaskTheEditorFollowsAndClearAllClearsIt()
		{
			QBMain m;
			Form status = Online(out m);
			Assert.Equal("SUCCESS: Breakpoint set", PublishTests.Ask("set breakpoint MODULE(name):STEP(step0):LINE 2"));
			Wait(2);
			Assert.EndsWith(";L_BREAK:  L_BREAK", Row(status));
			// a double-click on the step follows the task in the editor
			DataGridView grid = QuickScopeTests.Get<DataGridView>(status, "grid");
			grid.CurrentCell = grid.Rows[0].Cells[3];
			// Raised by reflection because OnCellDoubleClick is protected; column 3 is the cell
			// holding the STEP(step0):LINE position.
			typeof(DataGridView).GetMethod("OnCellDoubleClick", Ui.Any).Invoke(grid, new object[] { new DataGridViewCellEventArgs(3, 0) });
			Assert.Equal("start axis1 name FG;", m.activeSyntaxEditor.SelectedView.SelectedText.Trim());
			UltraTabControl pane = QuickScopeTests.Get<UltraTabControl>(m, "Brkpts");
			pane.SelectedTab = pane.Tabs[pane.Tabs.IndexOf("Brkpts")];
			QuickScopeTests.Get<Button>(m, "clearAllBreakpoints").PerformClick();
			// Clear All reaches the controller as well: both the last log message and the empty
			// reply to 'get breakpoints' confirm it.
			Assert.Equal("All breakpoints cleared in controller - Press", MainWindowHost.Messages.Last());
			Assert.Equal("", PublishTests.Ask("get breakpoints"));
			Offline(m, status);
		}

		[Fact]
		public void TheMsbMonitorShowsTheAxisActiveLineAndItsFault()
		{
			QBMain m;
			Form status = Online(out m);
			QuickScopeTests.Get<ComboBox>(m, "comboBox_ActiveMSBAxis").SelectedItem = "axis1";
			// the controller runs the MSB's second line in the foreground
			BinaryConnection c = BinaryConnection.getConnection(ControllerStandIn.Host);
			c.putvector(BinaryConnection.QS4_MOTION_AXISMSB_INFO_REGISTER, BinaryConnection.VARIANT_BYTE, 0, 60, new object[] { 0 });
			c.putvector(BinaryConnection.QS4_MOTION_AXISMSB_INFO_REGISTER, BinaryConnection.VARIANT_BYTE, 0, 124, new object[] { 2 });
			// Monitoring is switched on only after the register values are in place, and Wait(2.5)
			// gives its polling time to refresh the list.
			QuickScopeTests.Get<CheckBox>(m, "enableMSBMonitoring").Checked = true;
			Wait(2.5);
			ListBox lines = QuickScopeTests.Get<ListBox>(m, "debugger_ListBox");
			Assert.Equal("[_MSBs.name, 12, 23 (line #2 FG)]: move to 20;", lines.Items.Cast<object>().Single());
			// a fault on line 1: the monitor shows it, Status/Control decodes it
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_INTEGER, 0, 74, 1);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_INTEGER, 0, 75, 5);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_INTEGER, 0, 273, 1);
			Wait(2.5);
			Assert.Equal("[_MSBs.name, 0, 11 (line #1 FAULTED)]: move to 10;", lines.Items.Cast<object>().Single());
			Assert.Equal("AFS: F", QuickScopeTests.Get<ToolStripItem>(status, "axStatus").Text);
			QuickScopeTests.Get<ToolStripItem>(status, "axStatus").PerformClick();
			Wait(2.5);
			// After the click the grid shows fault rows instead of tasks, with code 5 decoded as
			// MF_INVALIDRATE.
			Assert.Equal("1;MF_INVALIDRATE (5) - Negative or Zero 'rate' specified in MOVE", Row(status));
			QuickScopeTests.Get<CheckBox>(m, "enableMSBMonitoring").Checked = false;
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_INTEGER, 0, 74, 0);
			Offline(m, status);
		}

		[Fact]
		public void HoveringAVariableOnlineShowsItsValue()
		{
			QBMain m;
			Form status = Online(out m);
			// Register 9 is set to 42; the tooltip below must report it as count's value and
			// register.
			BinaryConnection.getConnection(ControllerStandIn.Host).put1v(9, BinaryConnection.VARIANT_INTEGER, 0, 0, 42);
			QuickBuilder.QS.EditorQB editor = m.activeSyntaxEditor;
			// Index of "= count" plus 4 lands on the 'u' of count in the step's first line; the
			// small offset moves the point inside the glyph.
			System.Drawing.Point p = editor.GetPositionFromCharIndex(editor.Text.IndexOf("= count") + 4);
			p.Offset(2, 3);
			Cursor.Position = editor.PointToScreen(p);
			// The real cursor is moved to the same screen point, and the mouse move is raised by
			// reflection because OnMouseMove is protected.
			typeof(Control).GetMethod("OnMouseMove", Ui.Any).Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0) });
			Wait(2);
			// The displayed tip is read from ToolTip's private tooltip_window control.
			Control tip = (Control)typeof(ToolTip).GetField("tooltip_window", Ui.Any).GetValue(QuickScopeTests.Get<ToolTip>(editor, "toolTip"));
			Assert.Equal("{42} - (var, int) [ReadWrite] , Register - 9 ()", tip.Text);
			Offline(m, status);
		}

		[Fact]
		public void QuickScopeAndQuickViewOpenOnTheController()
		{
			ControllerResource press = ExplorerTests.Opened("Publish", "QuickScope");
			// count is set to 42 before capturing, so all 30 captured points must read 42.
			BinaryConnection.getConnection(ControllerStandIn.Host).put1v(9, BinaryConnection.VARIANT_INTEGER, 0, 0, 42);
			QuickScope.QBQuickScope scope = Application.OpenForms.OfType<QuickScope.QBQuickScope>().Single();
			Assert.Equal("QuickScope : " + ControllerStandIn.Host, scope.Text);
			QuickScopeTests.Get<ToolStripTextBox>(scope, "textbox_PointsOverride").Text = "30";
			ComboBox channel = QuickScopeTests.Get<ComboBox>(scope, "leftcb1");
			channel.SelectedItem = channel.Items.Cast<object>().Single(i => i.ToString() == "count");
			QuickScopeTests.Call(scope, "captureButton_Click", null, EventArgs.Empty);
			QuickScopeTests.PumpUntil(() => !QuickScopeTests.Get<ToolStripItem>(scope, "stopButton").Enabled);
			Assert.All(scope.capres.data[0], v => Assert.Equal(42.0, v));
			scope.Close();

			Ui.RightClick(QBMain.MainForm, press, "QuickView");
			QuickScope.QBQuickView view = Application.OpenForms.OfType<QuickScope.QBQuickView>().Single();
			ListBox symbols = QuickScopeTests.Get<ListBox>(view, "resList");
			symbols.SelectedItems.Add(symbols.Items.Cast<Symbol>().Single(s => s.Name == "count"));
			ListView values = QuickScopeTests.Get<ListView>(view, "listView");
			// Waits until the single watched row for count shows the value 42.
			QuickScopeTests.PumpUntil(() => values.Items.Count == 1 && values.Items[0].SubItems[1].Text == "42");
			view.Close();
		}
	}
}
