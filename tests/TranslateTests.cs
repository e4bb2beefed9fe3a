/*
 * Builds projects through the main window and checks the Translate command: each controller's
 * output folder, its qs4.c, project.sym and gzip archive, and the messages left in QS4ErrorDS.
 * Controller, Add and Translate form the common path: Controller adds a controller with a variable
 * and selects the newest page before adding a start task, Add places an SFC element and optionally
 * types its code, and Translate saves into a fresh temp folder and runs the translator. Translated
 * chains them for the connection tests. Those tests check how publishing, a watch page and the
 * explorers report a controller that does not answer, and a publish that succeeds once a separate
 * Controller process is running.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using Xceed.FileSystem;
using Xceed.GZip;
using Xunit;

namespace Tests
{
	public class TranslateTests
	{
		internal static void Rename(QBMain m, UltraTreeNode node, string name)
		{
			// Opens the node's label editing from its context menu and types the new name into it.
			Ui.RightClick(m, node, "Rename");
			Ui.Type(node, name);
		}

		internal static T Add<T>(QBMain m, string tool, string code = null) where T : SFCBase
		{
			Ui.Toolbar(m, tool);
			// The element the tool just created is the primary selection; the cast throws if the
			// tool made another type than T.
			T added = (T)m.projView.Selection.Primary;
			// Elements such as a Decision or Done are added with code left null, and then nothing
			// is typed.
			if (code != null)
			{
				m.code.Focus();
				Ui.Keys(m.code, code);
			}
			return added;
		}

		/// <summary>
		/// A controller of that kind and name with a variable and a start task.
		/// </summary>
		internal static UltraTreeNode Controller(QBMain m, string kind, string name, string variable)
		{
			Ui.RightClick(m, QBProject.Instance.Controllers, "New", kind);
			// The new controller is taken as the last node under Controllers.
			UltraTreeNode ctl = QBProject.Instance.Controllers.Nodes[QBProject.Instance.Controllers.Nodes.Count - 1];
			Ui.Prop(m, ctl, "name", name);
			Ui.Menu(m, "New", "Variable", "in " + name);
			Ui.Type(m.resTree.SelectedNodes[0], variable);
			// Clicks the first node under the last page in the project tree, so the start task
			// tool that follows has that page selected.
			UltraTreeNode page = QBProject.Instance.Pages.Nodes[QBProject.Instance.Pages.Nodes.Count - 1].Nodes[0];
			page.EnsureVisible();
			Ui.Mouse(m.projTree, System.Windows.Forms.MouseButtons.Left, new Point(page.Bounds.X + 2, page.Bounds.Y + 2), 1);
			Ui.Toolbar(m, "Task (Start)");
			return ctl;
		}

		/// <summary>
		/// Saves the project as line1.qbp in a new folder, translates it and returns the folder.
		/// </summary>
		internal static string Translate(QBMain m)
		{
			// A new GUID-named folder under the temp path keeps each run's output apart from
			// earlier ones.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			// The file name is queued before the menu is used, so MainWindowHost can answer the
			// Save As prompt with it.
			MainWindowHost.Answers.Enqueue(Path.Combine(dir, "line1.qbp"));
			Ui.Menu(m, "File", "Save Project As...");
			Ui.Toolbar(m, "Translate");
			// The output folder is named after the project file without its extension: line1.qbp
			// gives dir/line1.
			return Path.Combine(dir, "line1");
		}

		/// <summary>
		/// A translated project: controller Press at the stand-in's address, a start task and a step.
		/// </summary>
		internal static string Translated(QBMain m, out UltraTreeNode press)
		{
			press = Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			// The Address is set to ControllerStandIn.Host, the host that the connection tests
			// expect to reach or fail to reach.
			Ui.Prop(m, press, "Address", ControllerStandIn.Host);
			Add<SFCStep>(m, "Step", "count = count + 1;\n");
			return Translate(m);
		}

		static string[] Archive(string file)
		{
			// Returns the archived file names in the order the archive lists them; callers compare
			// that order exactly.
			return new GZipArchive(new DiskFile(file)).GetFiles(false).Select(f => f.Name).ToArray();
		}

		[Fact]
		public void TranslateWritesTheProgramsCodeSymbolsAndArchiveOfEachController()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Ui.RightClick(m, press, "New", "Digital Input", "M-16DI (16 DI)");
			Ui.RightClick(m, press, "New", "Other", "M-40A (2 axis servo)");
			// press.Nodes[0] and Nodes[1] are the modules just added; renaming their first
			// children to start and axis1 gives the names that the decision condition and the
			// motion code use.
			Rename(m, press.Nodes[0].Nodes[0], "start");
			Rename(m, press.Nodes[1].Nodes[0], "axis1");
			Add<SFCStep>(m, "Step", "count = count + 1;\n");
			SFCDecision decision = Add<SFCDecision>(m, "Decision");
			m.projView.ScrollRectangleToVisible(decision.Bounds);
			DiagramTests.EditText(m.projView, decision.condition, "count > 5 && start");
			Add<SFCStep>(m, "Step", "start axis1 name FG;\n");
			Add<SFCDone>(m, "Done");
			m.projView.Selection.Clear();
			SFCDone done = Add<SFCDone>(m, "Done");
			// The second Done is added with nothing selected, placed right of and below the
			// decision, then linked by a drag from the decision's right port to its top port.
			done.Position = new PointF(decision.Bounds.Right + 100, decision.Bounds.Bottom + 40);
			m.projView.ScrollRectangleToVisible(RectangleF.Union(decision.Bounds, done.Bounds));
			Ui.Drag(m.projView, DiagramTests.At(m.projView, decision.myRightSidePort()), DiagramTests.At(m.projView, done.myTopPort()));
			m.projView.Selection.Clear();
			Add<SFCSB>(m, "Motion Sequence Block", "move to 10;\n");
			// A second controller of another kind with its own variable, so the translator has to
			// write two folders.
			Controller(m, "PC-RT (PC realtime 7.0 target)", "Cell", "parts");
			Add<SFCStep>(m, "Step", "parts = parts + 2;\n");

			string dir = Translate(m);
			// ErrorCount is 0 while Errors still holds the archive size lines, so the list carries
			// messages that are not errors too.
			Assert.Equal(0, QS4ErrorDS.Instance.ErrorCount);
			Assert.Contains("Press archive size: ", CodeTests.Errors());
			Assert.Contains("Cell archive size: ", CodeTests.Errors());
			Assert.Contains("count = count + 1", File.ReadAllText(dir + "/Press/qs4.c"));
			Assert.Contains("parts = parts + 2", File.ReadAllText(dir + "/Cell/qs4.c"));
			Assert.StartsWith("count ", File.ReadAllText(dir + "/Press/project.sym"));
			// Press's archive must hold exactly these four files; Cell's is checked only over its
			// first four entries.
			Assert.Equal(new[] { "MANIFEST", "V0.000", "_version.ver", "qs4.cex" }, Archive(dir + "/Press/project.gz"));
			Assert.Equal(new[] { "MANIFEST", "V0.000", "_version.ver", "qs4RSL.rsl" }, Archive(dir + "/Cell/project.gz").Take(4));
		}

		[Fact]
		public void TranslatorErrorsAreListedAndLeaveNoArchive()
		{
			QBMain m = MainWindowTests.Fresh();
			Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Add<SFCStep>(m, "Step", "count = 1;\n");
			m.projView.Selection.Clear();
			// A second start task on the same controller, renamed "cycle" through its private
			// stepname text; among the messages only error 2001 is expected.
			SFCModule second = Add<SFCModule>(m, "Task (Start)");
			DiagramTests.EditText(m.projView, (Northwoods.Go.GoText)typeof(SFCBase).GetField("stepname", Ui.Any).GetValue(second), "cycle");
			string dir = Translate(m);
			Assert.Equal(new[] { 2001 }, Enumerable.Range(0, QS4ErrorDS.Instance.Count).Select(i => QS4ErrorDS.Instance[i]).Where(e => e.Severity == QS4ErrorType.error).Select(e => e.ErrorNo));
			Assert.False(File.Exists(dir + "/Press/project.gz"));

			m = MainWindowTests.Fresh();
			Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Add<SFCStep>(m, "Step", "count = 1;\n");
			// A Goto given no destination, which the translator reports against the step and then
			// writes no archive.
			Add<SFCGoto>(m, "Goto");
			dir = Translate(m);
			Assert.StartsWith("Cannot find Destination: destination @ [page 1].name.step0 | ", CodeTests.Errors());
			Assert.False(File.Exists(dir + "/Press/project.gz"));

			// two objects of a controller that share a name (both unnamed)
			m = MainWindowTests.Fresh();
			Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			// Two PID objects left unnamed share a name, which the translator rejects as a
			// duplicate.
			Ui.Menu(m, "New", "Object", "PID", "in Press");
			Ui.Menu(m, "New", "Object", "PID", "in Press");
			Add<SFCStep>(m, "Step", "count = 1;\n");
			Translate(m);
			Assert.StartsWith("Unknown name:  Invalid/Duplicate Axis/IPM name", CodeTests.Errors());

			// a project without controllers translates nothing
			m = MainWindowTests.Fresh();
			// With no controllers, translation reports no errors and writes nothing to check.
			Translate(m);
			Assert.StartsWith("Translation Time (NO ERRORS)", CodeTests.Errors());
		}

		[Fact]
		public void SystemVariablesAreNoResourcesButAnUnknownNameStopsTheTranslation()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode sysv = Controller(m, "CTL-3 (programmable controller)", "Sysv", "level");
			// $REGISTERS and $DINPUTS are not listed as resources: the controller's Undefined
			// group stays empty and only level is under Variables.
			Add<SFCStep>(m, "Step", "level = $REGISTERS[126];\n$DINPUTS[3] = 1;\n");
			string dir = Translate(m);
			Assert.StartsWith("Sysv[Undefined,Variables[level]", Ui.Tree(sysv));
			Assert.Contains("Translation Time (NO ERRORS)", CodeTests.Errors());
			// The $DINPUTS assignment becomes an _IW call in qs4.c, preceded by the statement as a
			// C comment.
			Assert.Contains("/* $DINPUTS[3]=1 */ _IW(task,-3,", File.ReadAllText(dir + "/Sysv/qs4.c"));

			Add<SFCStep>(m, "Step", "lvl = 1;\n");
			// An undeclared name shows up under Undefined as soon as it is typed, and the next
			// translation's first entry is error 2010.
			Assert.StartsWith("Sysv[Undefined[lvl],", Ui.Tree(sysv));
			Ui.Toolbar(m, "Translate");
			Assert.Equal(2010, QS4ErrorDS.Instance[0].ErrorNo);
		}

		[Fact]
		public void LegacyTranslationCompilesTheStepProgram()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Add<SFCStep>(m, "Step", "count = count + 1;\n");
			// With Optimization set to none, the translator also writes qs2.txt, whose listing
			// names the step, and qs2.dso joins the archive.
			Ui.Prop(m, press, "Optimization", ControllerResource.optimizeTypes.none);
			string dir = Translate(m);
			Assert.Equal(0, QS4ErrorDS.Instance.ErrorCount);
			Assert.Contains("[0004]\tname_step0", File.ReadAllText(dir + "/Press/qs2.txt"));
			Assert.Equal(new[] { "MANIFEST", "V0.000", "_version.ver", "qs2.dso", "qs4.cex" }, Archive(dir + "/Press/project.gz"));
		}

		[Fact]
		public void PublishReportsAStoppedControllerAndAsksNothingOfOneWithoutEtherCat()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press;
			Translated(m, out press);
			Ui.Toolbar(m, "Publish and Run All");
			// Nothing answers at the address yet, so the first publish reports that the firmware
			// version could not be read.
			Assert.Equal("Controller 'Press' : Couldn't determine Firmware version via telnet (offline?) @ Project", CodeTests.Errors());

			// Runs the Controller assembly under mono with an empty --ethercat value and a fresh
			// temp root, with its output redirected.
			System.Diagnostics.Process device = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
				"\"" + typeof(Controller.Controller).Assembly.Location + "\" --ethercat \"\" --root \"" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "\"")
				{ UseShellExecute = false, RedirectStandardOutput = true });
			try
			{
				// Reading one line waits until the process has printed something before the second
				// publish is tried.
				device.StandardOutput.ReadLine();
				MainWindowHost.Messages.Clear();
				Ui.Toolbar(m, "Publish and Run All");
				// The messages were cleared first, so an empty queue shows that the second publish
				// asked the user nothing.
				Assert.Empty(MainWindowHost.Messages);
				Assert.EndsWith("SUCCESS ['Press']:  Project downloaded and started @ Project", CodeTests.Errors());
			}
			finally
			{
				// The process is killed in finally so it does not outlive a failing assertion.
				device.Kill();
			}
		}

		[Fact]
		public void AWatchPageShowsAControllerThatDoesNotAnswer()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press;
			Translated(m, out press);
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			System.Windows.Forms.Form watch = System.Windows.Forms.Application.OpenForms.OfType<QuickBuilder.Project.DebugWatchWindow>().Single();
			// Drops the controller's count node onto the watch grid, then waits before the value
			// column is read.
			WatchTests.Drop(Ui.All(watch).Single(x => x.Name == "grid"), Ui.Nodes(press).First(n => n.Text == "count"));
			OnlineTests.Wait(4);
			Assert.Equal("<unknown/offline>", Ui.All(watch).OfType<System.Windows.Forms.DataGridView>().First().Rows[0].Cells[3].Value);
			watch.Close();
		}

		[Fact]
		public void ExplorersReportAControllerThatDoesNotAnswer()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press;
			Translated(m, out press);
			ControllerResource c = (ControllerResource)press;
			Ui.RightClick(m, press, "Controller Explorer");
			ExplorerTests.Settle(c.ceWindow);
			// The explorer settles with a status saying it cannot connect, and Refresh stays
			// enabled.
			Assert.Equal("Unable to connect to controller: Refresh connection to reconnect", QuickScopeTests.Get<System.Windows.Forms.ToolStripItem>(c.ceWindow, "statusText").Text);
			Assert.True(QuickScopeTests.Get<System.Windows.Forms.ToolStripItem>(c.ceWindow, "refreshButton").Enabled);
			Ui.RightClick(m, press, "BACnet Explorer");
			Ui.RightClick(m, press, "EtherCAT Explorer");
			// Opens the license and user options windows too, so all four of the windows compared
			// below exist and each shows "No connection".
			c.openEtherCATLicense(1, 1);
			c.openUserOptions(1, 1);
			Assert.Equal(new[] { "ERROR:  No connection.", "ERROR:  No connection.", "ERROR:  No connection.", "ERROR:  No connection." }, new[] {
				QuickScopeTests.Get<System.Windows.Forms.ToolStripItem>(c.beWindow, "statusWindow").Text, QuickScopeTests.Get<System.Windows.Forms.ToolStripItem>(c.ecWindow, "statusWindow").Text,
				QuickScopeTests.Get<System.Windows.Forms.Control>(c.lcWindow, "Status_textBox").Text, QuickScopeTests.Get<System.Windows.Forms.Control>(c.userWindow, "Status_textBox").Text });
		}
	}
}
