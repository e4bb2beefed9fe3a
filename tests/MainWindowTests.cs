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
		static string Tree(UltraTreeNode n)
		{
			return n.Text + (n.Nodes.Count == 0 ? "" : "[" + string.Join(",", n.Nodes.Cast<UltraTreeNode>().Select(Tree)) + "]");
		}

		/// <summary>
		/// The context menus shown, from Mono's list of tool strips.
		/// </summary>
		static IEnumerable<ContextMenuStrip> ShownMenus()
		{
			var strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return strips.Select(w => w.Target).OfType<ContextMenuStrip>().Where(c => c.Visible);
		}

		[Fact]
		public void MainWindowOpensWithItsTreesCatalogueAndNewMenu()
		{
			QBMain m = MainWindowHost.Open();
			try
			{
				Assert.True(m.Visible);
				Assert.Equal("QuickBuilder - Untitled.qbp", m.Text);
				foreach (string pane in new[] { "projTree", "resPanel", "props", "codePanel", "overPanel", "library" })
					Assert.NotNull(m.udm.PaneFromKey(pane));
				Assert.Equal("QuickBuilder[Project Pages,Unassigned Project Pages[Scratchpad,Networkpad],Documentation,Debug]", Tree(m.projTree.Nodes[0]));
				Assert.Equal("Resources[Controllers,Unassigned]", Tree(m.resTree.Nodes[0]));
				Assert.Equal(new[] { 18, 48, 3 }, new[] { GlobalData.restbl.Count, GlobalData.QMvartbl.Rows.Count, GlobalData.QCvartbl.Rows.Count });

				// a right click on Controllers opens "New" with the catalogue's top-level controllers
				System.Drawing.Rectangle at = QBProject.Instance.Controllers.Bounds;
				typeof(QBMain).GetMethod("resTree_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(m, new object[] { m.resTree, new MouseEventArgs(MouseButtons.Right, 1, at.X + 2, at.Y + 2, 0) });
				Application.DoEvents();
				ToolStripMenuItem newMenu = ShownMenus().SelectMany(c => c.Items.OfType<ToolStripMenuItem>()).Single(i => i.Text == "New");
				Assert.Equal(new[] { "CTL-3 (programmable controller)", "CTL-7 (restricted module menu)", "PC-RT (PC realtime 7.0 target)" },
					newMenu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			}
			finally
			{
				m.Dispose();
			}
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
