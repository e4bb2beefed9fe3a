/*
 * Builds a project with a CTL-3 named Line, digital input and output modules and a two-axis servo
 * module. It then imports an old project from a temporary copy of the tests' Import folder through
 * the File menu, with the file path queued as the answer in advance. The first test checks the
 * controller's optimization, the order of the SFC object IDs, the resources bound in the
 * controller tree and each step's converted code. The second checks that the import refuses a
 * project with no controller and one that already holds a step.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// File > Import > Quickstep Project with the program, symbols and data table in tests/Import.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// A new project with a CTL-3 named Line, its I/O modules and its page selected.
		/// </summary>
		static QBMain Line()
		{
			QBMain m = MainWindowTests.Fresh();
			Ui.RightClick(m, QBProject.Instance.Controllers, "New", "CTL-3 (programmable controller)");
			UltraTreeNode line = QBProject.Instance.Controllers.Nodes[0];
			Ui.Prop(m, line, "name", "Line");
			Ui.RightClick(m, line, "New", "Digital Input", "M-16DI (16 DI)");
			Ui.RightClick(m, line, "New", "Digital Output", "M-16DO (16 DO)");
			Ui.RightClick(m, line, "New", "Other", "M-40A (2 axis servo)");
			UltraTreeNode page = QBProject.Instance.Pages.Nodes[0].Nodes[0];
			page.EnsureVisible();
			// A single left click two pixels inside the page node's top-left corner selects it in
			// the project tree.
			Ui.Mouse(m.projTree, MouseButtons.Left, new System.Drawing.Point(page.Bounds.X + 2, page.Bounds.Y + 2), 1);
			return m;
		}

		static string Import(QBMain m)
		{
			// A fresh GUID-named folder keeps each run's copied files apart from those of earlier
			// runs.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			foreach (string f in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(ImportTests).Assembly.Location), "Import")))
				File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
			// The queued path answers the file prompt that the menu item opens.
			MainWindowHost.Answers.Enqueue(Path.Combine(dir, "line.dsp"));
			Ui.Menu(m, "File", "Import", "Quickstep Project");
			// Two seconds are given for the import before its results are read.
			OnlineTests.Wait(2);
			return dir;
		}

		static string Code(QBMain m, string id)
		{
			// Carriage returns are dropped and the end is trimmed, so expectations can be written
			// with \n alone; Single throws unless exactly one object has the ID.
			return m.projView.Document.OfType<SFCBase>().Single(o => o.ID == id).Code.Text.Replace("\r", "").TrimEnd();
		}

		[Fact]
		public void AnOldProjectBecomesTasksStepsResourcesAndCode()
		{
			QBMain m = Line();
			Import(m);
			Assert.StartsWith("Quickstep Program importing completed.", MainWindowHost.Messages.Last());
			Assert.Equal(QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_Quickstep_debug, ((QuickBuilder.ProjectResources.ControllerResource)QBProject.Instance.Controllers.Nodes[0]).Optimization);
			// The expected order is the two start tasks, the monitor, and then the steps of MAIN
			// and of PACK.
			Assert.Equal(new[] { "Task_MAIN", "Task_PACK", "QS2_Monitor", "MAIN", "RUNNING", "WAITING", "PACK", "BOXED" }, m.projView.Document.OfType<SFCBase>().Select(o => o.ID));
			string tree = Ui.Tree(QBProject.Instance.Controllers);
			foreach (string bound in new[] { "start_pb (DIN 1)", "lamp (DOUT 1)", "Variables[__qb_local01,count,parts,ready,total]", "NVariables[_data_table]", "speed_k]" })
				Assert.Contains(bound, tree);
			Assert.Equal("store 5 to count;\ndo (Task_PACK);\ngoto RUNNING;", Code(m, "MAIN"));
			Assert.Equal("lamp = 1;\nstore count + 1 to total;\nturn X__1 to 500;\ntimeout ( (2*1000) ) ms goto WAITING;", Code(m, "RUNNING"));
			Assert.Equal("lamp = 0;\nif start_pb==1 goto RUNNING;", Code(m, "WAITING"));
			// a line it can't convert is marked; the data table's init stays in the start task
			// and a counter's name keeps its last letter
			Assert.Equal("scount parts up pk:1;\n// start parts up pk:1\nscount start parts up pk;\n// MUST HANDLE MANUALLY:   frobnicate the widget;\ngoto BOXED;", Code(m, "PACK"));
			Assert.StartsWith("store 0 to _data_table 0;", Code(m, "Task_MAIN"));
			// a servo: its axis, the motion library's monitor MSB started from the first task, a move
			Assert.Contains("M-40A[X__1 (axis 001)", tree);
			Assert.Contains("start X__1 QS2_Monitor FG;", Code(m, "Task_MAIN"));
		}

		[Fact]
		public void ImportNeedsANewProjectWithANamedController()
		{
			QBMain m = MainWindowTests.Fresh();
			// A fresh project has no controller, so the import stops with the message checked
			// below.
			Ui.Menu(m, "File", "Import", "Quickstep Project");
			Assert.Equal("Please add a controller with the proper IO prior to importing a Quickstep project.", MainWindowHost.Messages.Last());
			m = Line();
			// Line supplies the controller, but the added step leaves the project non-empty, and
			// the import refuses it with a request to save.
			TranslateTests.Add<SFCStep>(m, "Step");
			Ui.Menu(m, "File", "Import", "Quickstep Project");
			Assert.StartsWith("Please save existing project", MainWindowHost.Messages.Last());
		}
	}
}
