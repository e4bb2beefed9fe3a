using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using Xunit;

namespace Tests
{
	public class MainWindowTests
	{
		internal static readonly Lazy<QBMain> Window = new Lazy<QBMain>(() =>
		{
			// the Support package (and Visual Studio's C tools) as the build leaves them beside the tests
			string here = Path.GetDirectoryName(typeof(MainWindowTests).Assembly.Location) + "/";
			Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + QBMain.registrySupportLocation, "InstallLocation", here + "Support/");
			Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\14.0\Setup\VC", "ProductDir", here + "VC/");
			return MainWindowHost.Open();
		});

		/// <summary>
		/// The window with a new, empty project, as File > New Project leaves it.
		/// </summary>
		internal static QBMain Fresh()
		{
			QBMain m = Window.Value;
			MainWindowHost.Answers.Clear();
			MainWindowHost.Dialogs.Clear();
			QBProject.Instance = QBProject.NewInstance();
			typeof(QBMain).GetMethod("postOpen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m, new object[] { null });
			return m;
		}

		/// <summary>
		/// Adds a CTL-3 controller with a 16-input module through the resource tree's New menus.
		/// </summary>
		internal static UltraTreeNode AddController(QBMain m)
		{
			Ui.RightClick(m, QBProject.Instance.Controllers, "New", "CTL-3 (programmable controller)");
			UltraTreeNode ctl = QBProject.Instance.Controllers.Nodes[QBProject.Instance.Controllers.Nodes.Count - 1];
			Ui.RightClick(m, ctl, "New", "Digital Input", "M-16DI (16 DI)");
			return ctl;
		}

		[Fact]
		public void MainWindowOpensWithItsPanesTreesAndCatalogue()
		{
			QBMain m = Fresh();
			Assert.True(m.Visible);
			Assert.Equal("QuickBuilder - Untitled.qbp", m.Text);
			foreach (string pane in new[] { "projTree", "resPanel", "props", "codePanel", "overPanel", "library" })
				Assert.NotNull(m.udm.PaneFromKey(pane));
			Assert.Equal("QuickBuilder[Project Pages,Unassigned Project Pages[Scratchpad,Networkpad],Documentation,Debug]", Ui.Tree(m.projTree.Nodes[0]));
			Assert.Equal("Resources[Controllers,Unassigned]", Ui.Tree(m.resTree.Nodes[0]));
			Assert.Equal(new[] { 18, 48, 3 }, new[] { GlobalData.restbl.Count, GlobalData.QMvartbl.Rows.Count, GlobalData.QCvartbl.Rows.Count });
		}

		[Fact]
		public void NewMenusAddControllersAndModulesFromTheCatalogue()
		{
			QBMain m = Fresh();
			Assert.Equal(new[] { "CTL-3 (programmable controller)", "CTL-7 (restricted module menu)", "PC-RT (PC realtime 7.0 target)" },
				((ToolStripMenuItem)Ui.RightClick(m, QBProject.Instance.Controllers)[0]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			UltraTreeNode ctl = AddController(m);
			Assert.Equal("CTL-3[M-16DI[" + string.Join(",", Enumerable.Range(1, 16).Select(n => "? (DIN " + n + ")")) + "],Undefined,Variables,NVariables,CAMs,PLSs,Segmented Moves,PIDs,XVars,Unassigned]", Ui.Tree(ctl));
			Assert.Equal("Project Pages[CTL-3[page 1]]", Ui.Tree(QBProject.Instance.Pages));
			Assert.Equal(new[] { "Analog Input", "Analog Output", "Digital Input", "Digital Output", "Other" },
				((ToolStripMenuItem)Ui.RightClick(m, ctl)[0]).DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.DropDownItems.Count > 0).Select(i => i.Text));
		}

		static string Run(string program, string arguments)
		{
			Process p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output.Trim();
		}

		[Fact]
		public void ProgramStartEndsAtTheLicensingError()
		{
			string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			ProcessStartInfo start = new ProcessStartInfo("mono", "QBApp.exe") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(typeof(MainWindowTests).Assembly.Location) };
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			start.EnvironmentVariables["XDG_DATA_HOME"] = data;
			using (Process qb = Process.Start(start))
			{
				// its own error box, titled QuickBuilder, is all the start shows; OK ends the program
				string box = Run("timeout", "60 xdotool search --sync --onlyvisible --name ^QuickBuilder$");
				Assert.NotEmpty(box);
				Run("xdotool", "key --window " + box.Split('\n')[0] + " Return");
				Assert.True(qb.WaitForExit(30000));
				Assert.Equal(0, qb.ExitCode);
			}
			string log = File.ReadAllText(Path.Combine(data, "QuickBuilder.log"));
			Assert.Contains("Starting QuickBuilder.", log);
			Assert.DoesNotContain("Initializing QBMain form", log);
			Directory.Delete(data, true);
		}
	}
}
