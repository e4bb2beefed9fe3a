/*
 * Checks that projects survive saving and reopening, and that failed file operations leave the
 * session as it was. Dump renders everything a saved project holds into one string, so a project
 * can be compared before and after a round trip. Recent reads the toolbar's recent-project list,
 * and NewFolder gives each test an empty temporary folder. Dialogs are answered by queuing replies
 * in MainWindowHost.Answers before the menu command that shows them, and reports are read back
 * from MainWindowHost.Messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Microsoft.Win32;
using QuickBuilder;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The project files job: File > New, Open, Save, Save As, Recent Projects and Exit, with the
	/// program's own dialogs answered.
	/// </summary>
	public class ProjectFilesTests
	{
		/// <summary>
		/// What a saved project must give back: both trees, the pages' objects with their code,
		/// descriptions, controller settings, documents, watch lists, the step dictionary and notes.
		/// </summary>
		static string Dump(QBMain m)
		{
			QBProject p = QBProject.Instance;
			// Both trees come first, then one line per object on each page with its type, plus ID
			// and code for IVObject items, so a lost or reordered object changes the string.
			string r = Ui.Tree(m.resTree.Nodes[0]) + "\n" + Ui.Tree(m.projTree.Nodes[0]) + "\n";
			foreach (SFCPageNode page in Ui.Nodes(p.Pages).OfType<SFCPageNode>())
				foreach (Northwoods.Go.GoObject o in page.Document)
					r += page.Text + ": " + o.GetType().Name + (o is IVObject ? " " + ((IVObject)o).ID + " " + ((IVObject)o).Code.Text : "") + "\n";
			// Only nodes with a non-empty description are listed, so untouched nodes add no lines.
			foreach (ResourceNode n in Ui.Nodes(p.Controllers).OfType<ResourceNode>().Where(n => n.Description != ""))
				r += n.Text + ": " + n.Description + "\n";
			foreach (ControllerResource c in Ui.Nodes(p.Controllers).OfType<ControllerResource>())
				r += c.Text + " at " + c.Address + "\n";
			foreach (UltraTreeNode n in p.DocPages.Nodes.Cast<UltraTreeNode>().Concat(p.DebugPages.Nodes.Cast<UltraTreeNode>()))
				r += n.Text + ": " + n.GetType().GetField("data", Ui.Any).GetValue(n) + "\n";
			r += string.Join(",", p.QS2StepDictionary.Select(kv => kv.Key + "=" + kv.Value)) + "\n";
			foreach (System.Data.DataRow row in p.Notes.Rows)
				r += "note " + row["User"] + " " + row["Notes"] + "\n";
			return r;
		}

		static string[] Recent(QBMain m)
		{
			return ((Infragistics.Win.UltraWinToolbars.ListTool)m.utm.Tools["Project List"]).ListToolItems.Select(i => i.Text).ToArray();
		}

		static string NewFolder()
		{
			// A GUID-named folder keeps tests from seeing each other's files.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void ProjectSavedAsComesBackWholeFromTheRecentList()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode ctl = MainWindowTests.AddController(m);
			Ui.Prop(m, ctl, "Address", "127.0.0.1");
			UltraTreeNode din = ctl.Nodes[0].Nodes[0];
			Ui.RightClick(m, din, "Rename");
			Ui.Type(din, "Band1");
			// Non-ASCII text in the description, code comment, note and document checks that the
			// encoding survives the round trip.
			Ui.Prop(m, din, "description", "Förderband µ°");
			Ui.Toolbar(m, "Step");
			m.code.Focus();
			m.code.SelectedText = "if Band1 then\n  goto 1 // Förderband µ°\nend if\n";
			Ui.Toolbar(m, "Step");
			Ui.Toolbar(m, "Notes");
			Form notes = Application.OpenForms.OfType<QBNotes>().Single();
			Ui.All(notes).OfType<TextBox>().Single().Text = "Ölstand prüfen";
			Ui.All(notes).OfType<Button>().Single(b => b.Text == "Add").PerformClick();
			notes.Close();
			Ui.RightClick(m, QBProject.Instance.DocPages, "New document");
			Form doc = Application.OpenForms.OfType<QBTextEd>().Single();
			Ui.All(doc).OfType<TXTextControl.TextControl>().Single().SelectedText = "Wartung: Öl wechseln";
			// Answers the dialog that closing the edited document raises.
			MainWindowHost.Answers.Enqueue("Yes");
			doc.Close();
			Ui.Menu(m, "New", "Object", "PID", "in CTL-3");
			UltraTreeNode pid = Ui.Nodes(ctl).OfType<PID>().Single();
			Ui.Type(pid, "Regler1");
			Ui.RightClick(m, QBProject.Instance.DebugPages, "New watch page");
			Form watch = Application.OpenForms.OfType<DebugWatchWindow>().Single();
			Control grid = Ui.All(watch).Single(c => c.Name == "grid");
			// Dropping the PID node on the watch grid adds it to the watch page; the node itself
			// is passed as the IDataObject, and OnDragDrop is protected, hence the reflection
			// call.
			typeof(Control).GetMethod("OnDragDrop", Ui.Any).Invoke(grid, new object[] { new DragEventArgs((IDataObject)pid, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
			watch.Close();
			QBProject.Instance.QS2StepDictionary[1] = "page 1.Step 1 (Step)";
			// The dump is taken before saving so that the reopened project can be compared with it
			// string for string.
			string built = Dump(m);
			Assert.Contains("Band1 (DIN 1): Förderband µ°", built);
			Assert.Contains("watch 1: " + ((ResourceNode)pid).Guid, built);

			string file = Path.Combine(NewFolder(), "Förderlinie.qbp");
			MainWindowHost.Answers.Enqueue(file);
			Ui.Menu(m, "File", "Save Project As...");
			// The title still ends in * right after Save As; it loses the mark only after Save
			// Project below.
			Assert.Equal("QuickBuilder - " + file + "*", m.Text);
			// Declines saving when New Project asks.
			MainWindowHost.Answers.Enqueue("No");
			Ui.Menu(m, "File", "New Project");
			Assert.Equal("QuickBuilder - Untitled.qbp", m.Text);
			Assert.Equal(file, Recent(m)[0]);
			Ui.Menu(m, "File", "Recent Projects", file);
			Assert.Equal("QuickBuilder - " + file, m.Text);
			Assert.Equal(built, Dump(m));

			Ui.Prop(m, QBProject.Instance.Controllers.Nodes[0], "Address", "127.0.0.2");
			Assert.Equal("QuickBuilder - " + file + "*", m.Text);
			Ui.Menu(m, "File", "Save Project");
			Assert.Equal("QuickBuilder - " + file, m.Text);
			// The saved file holds the controller address as an Address element.
			Assert.Contains("<Address>127.0.0.2</Address>", File.ReadAllText(file));
		}

		[Fact]
		public void FailedSavesAndOpensAreReportedAndChangeNothing()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			string file = Path.Combine(NewFolder(), "line1.qbp");
			MainWindowHost.Answers.Enqueue(file);
			Ui.Menu(m, "File", "Save Project As...");
			Ui.Menu(m, "File", "Save Project");
			string saved = File.ReadAllText(file);

			// a folder nobody may write to
			MainWindowHost.Messages.Clear();
			Ui.Prop(m, QBProject.Instance.Controllers.Nodes[0], "Address", "127.0.0.2");
			MainWindowHost.Answers.Enqueue("/sys/line2.qbp");
			Ui.Menu(m, "File", "Save Project As...");
			// Exactly one message reports the failure, while the title, the recent list and the
			// existing file are left unchanged.
			Assert.StartsWith("Couldn't save '/sys/line2.qbp'", MainWindowHost.Messages.Single());
			Assert.Equal("QuickBuilder - " + file + "*", m.Text);
			Assert.DoesNotContain("/sys/line2.qbp", Recent(m));
			Assert.Equal(saved, File.ReadAllText(file));

			// not a project, and a project with an element the reader doesn't know
			string other = Path.Combine(Path.GetDirectoryName(file), "other.qbp");
			// Two bad inputs: plain text, and a saved project with an unknown element inserted
			// before OTHER_V101; both must fail to open.
			foreach (string text in new[] { "hello", saved.Replace("<OTHER_V101>", "<OTHER_V102 /><OTHER_V101>") })
			{
				File.WriteAllText(other, text);
				MainWindowHost.Messages.Clear();
				// No is queued only when there are unsaved edits, so that the queue matches the
				// prompts Open then raises.
				if (QBProject.Instance.edited)
					MainWindowHost.Answers.Enqueue("No");
				MainWindowHost.Answers.Enqueue(other);
				Ui.Menu(m, "File", "Open Project");
				Assert.StartsWith("Error during Save/Load:", MainWindowHost.Messages.Single(s => s.StartsWith("Error")));
				// After a failed open the window shows an untitled project, not the one loaded
				// before.
				Assert.Equal("QuickBuilder - Untitled.qbp", m.Text);
				Assert.DoesNotContain(other, Recent(m));
			}
		}

		[Fact]
		public void OpeningWorksOutEveryControllersCrc()
		{
			QBMain m = MainWindowTests.Fresh();
			MainWindowTests.AddController(m);
			MainWindowTests.AddController(m);
			Ui.Prop(m, QBProject.Instance.Controllers.Nodes[0], "name", "Press");
			Ui.Prop(m, QBProject.Instance.Controllers.Nodes[1], "name", "Oven");
			string dir = NewFolder(), file = Path.Combine(dir, "line1.qbp");
			MainWindowHost.Answers.Enqueue(file);
			Ui.Menu(m, "File", "Save Project As...");
			var crcs = new Dictionary<string, long>();
			foreach (string name in new[] { "Press", "Oven" })
			{
				// The files go in a folder named after the project file, with one subfolder per
				// controller name.
				Directory.CreateDirectory(Path.Combine(dir, "line1", name));
				File.WriteAllText(Path.Combine(dir, "line1", name, "qs2.dso"), "dso of " + name);
				File.WriteAllText(Path.Combine(dir, "line1", name, "qs4.cex"), "cex of " + name);
				// optimised with debug: the program's CRC is the .cex file's
				crcs[name] = LorsaLia.CRC32.CRC(File.OpenRead(Path.Combine(dir, "line1", name, "qs4.cex")));
			}
			MainWindowHost.Answers.Enqueue("No");
			Ui.Menu(m, "File", "Recent Projects", file);
			// After reopening, each controller's CRC must equal the one computed for its name.
			foreach (ControllerResource c in QBProject.Instance.Controllers.Nodes)
				Assert.Equal(crcs[c.FriendlyName], c.CRC);
			// the files are closed again
			Directory.Delete(Path.Combine(dir, "line1"), true);
		}

		static ToolStripComboBox Search(QBMain m)
		{
			// The search box is the only ToolStripComboBox in the toolstrips around the code
			// editor.
			return Ui.All(m.code.Parent.Parent).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripComboBox>()).Single();
		}

		[Fact]
		public void ExitAnsweredNoKeepsTheWindowSettings()
		{
			// The shared main form is kept and put back at the end, because this test opens and
			// closes a window of its own.
			QBMain shared = QBMain.MainForm;
			QBMain m = MainWindowHost.Open();
			// the user drags the splitter of the right-hand panes
			Ui.All(m).OfType<Infragistics.Win.UltraWinDock.WindowDockingArea>().Single(a => a.Dock == DockStyle.Right).Width = 350;
			// and searches the code
			string searched = Guid.NewGuid().ToString();
			Search(m).Text = searched;
			// Pressing Return in the search box records the text in its history, which the
			// reopened window must show first.
			typeof(ToolStripComboBox).GetMethod("OnKeyDown", Ui.Any).Invoke(Search(m), new object[] { new KeyEventArgs(Keys.Return) });
			string file = Path.Combine(NewFolder(), "line1.qbp");
			MainWindowHost.Answers.Enqueue(file);
			Ui.Menu(m, "File", "Save Project As...");
			MainWindowHost.Answers.Enqueue("No");
			// Exit answered No hides the window and stores the last project in the registry, along
			// with the pane width and search history read back below.
			Ui.Menu(m, "File", "Exit");
			Assert.False(m.Visible);
			Assert.Equal(file, Registry.CurrentUser.OpenSubKey(QBMain.registryLocation).GetValue("LastProject"));
			m = MainWindowHost.Open();
			Assert.Equal(350, Ui.All(m).OfType<Infragistics.Win.UltraWinDock.WindowDockingArea>().Single(a => a.Dock == DockStyle.Right).Width);
			Search(m).DroppedDown = true;
			Assert.Equal(searched, Search(m).Items[0]);
			Search(m).DroppedDown = false;
			m.Close();
			QBMain.MainForm = shared;
		}
	}
}
