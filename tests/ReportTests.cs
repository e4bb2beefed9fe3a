/*
 * Opens the report window from the File menu, from the notes window or from a saved project
 * document, waits for its background worker to finish building pages, and reads the preview's
 * outline as "section[children]" text. The main test also checks that each Resource XREF page
 * image fits the printable height. It then prints through the preview toolbar, waits for a
 * complete PDF to appear in ~/PDF, saves the report with the project and reopens it after a
 * reload. Another test flips two print configuration flags in the configuration dialog, and the
 * outline then gains Notes and loses Code.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1Preview;
using QuickBuilder;
using QuickBuilder.Project;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Print Preview, its Print (the default printer is cups-pdf's "PDF", which writes to
	/// ~/PDF), the report saved as a project document, and the notes' Print.
	/// </summary>
	public class ReportTests
	{
		static C1PrintPreviewControl Preview(Form report)
		{
			return QuickScopeTests.Get<C1PrintPreviewControl>(report, "preview");
		}

		static string Outline(Form report)
		{
			// Each top-level node becomes its text followed by its children's texts in brackets,
			// such as "Reports[Resource XREF]"; a node with no children gives "Notes[]".
			return string.Join(",", Preview(report).PreviewOutlineView.Nodes.Cast<TreeNode>().Select(n => n.Text + "[" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + "]"));
		}

		/// <summary>
		/// The report window once its pages are made.
		/// </summary>
		static Form Shown()
		{
			OnlineTests.Wait(0.5);
			Form report = Application.OpenForms.OfType<QBReport>().Single();
			// Polls up to 100 times at 0.1 s, so for about ten seconds, while the worker named bw
			// is still busy.
			for (int i = 0; i < 100 && QuickScopeTests.Get<System.ComponentModel.BackgroundWorker>(report, "bw").IsBusy; i++)
				OnlineTests.Wait(0.1);
			return report;
		}

		[Fact]
		public void ThePreviewHoldsTheProjectPrintsAndIsSavedAsADocument()
		{
			QBMain m = MainWindowTests.Fresh();
			TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			TranslateTests.Add<SFCStep>(m, "Step", "count = count + 1;\n");
			Ui.Menu(m, "File", "Print / Print Preview");
			Form report = Shown();
			// notes are left out, as the configuration says
			Assert.Equal("Code[CTL-3 [Press]],SFC[CTL-3 [Press]],Reports[Resource XREF]", Outline(report));
			// the Resource XREF pages fit the body that the paper's margins, header (0.45in) and footer (0.25in) leave
			System.Drawing.Printing.PageSettings page = QBProject.Instance.PageSettings;
			// PaperSize and Margins are in hundredths of an inch, so the page's height (its width
			// when landscape), less both margins, divided by 100 and less 0.7 in for header plus
			// footer, gives the body in inches; for example, (1100 - 100 - 100) / 100 - 0.7 = 8.3.
			float body = ((page.Landscape ? page.PaperSize.Width : page.PaperSize.Height) - page.Margins.Top - page.Margins.Bottom) / 100f - 0.7f;
			C1.C1Preview.OutlineNode xref = ((C1.C1Preview.C1PrintDocument)Preview(report).PreviewPane.Document).Outlines.Single(o => o.Text == "Reports").Children.Single();
			// Image heights are in pixels at 96 per inch, so each page image must measure between
			// one inch and the body height.
			Assert.All(xref.Children, p => Assert.InRange(((C1.C1Preview.RenderImage)p.Location).Image.Height / 96f, 1, body));
			string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			// Counting the PDFs already present lets the check below recognise only a newly
			// written file.
			int printed = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs).Length : 0;
			MainWindowHost.Answers.Enqueue("Print");
			Preview(report).ToolBars.File.Print.PerformClick();
			// Yields the newest file's text once the folder holds more files than before, and an
			// empty string otherwise.
			Func<string> pdf = () => Directory.Exists(pdfs) && Directory.GetFiles(pdfs).Length > printed ? File.ReadAllText(Directory.GetFiles(pdfs).OrderBy(File.GetLastWriteTimeUtc).Last()) : "";
			// Waits up to 200 × 0.1 s for that file to end with %%EOF, the PDF trailer, so the
			// file is checked only once fully written.
			for (int i = 0; i < 200 && !pdf().TrimEnd().EndsWith("%%EOF"); i++)
				OnlineTests.Wait(0.1);
			Assert.StartsWith("%PDF", pdf());
			QuickScopeTests.Get<ToolStripItem>(report, "saveAsPD").PerformClick();
			report.Close();

			// saved with the project and opened from the documentation tree after a reload
			DiagramTests.Reloaded(m);
			Assert.Equal("Report 1", QBProject.Instance.DocPages.Nodes[0].Text);
			((DocumentNode)QBProject.Instance.DocPages.Nodes[0]).Open();
			report = Shown();
			Assert.Equal("Code[CTL-3 [Press]],SFC[CTL-3 [Press]],Reports[Resource XREF]", Outline(report));
			report.Close();
		}

		[Fact]
		public void TheNotesPrintShowsTheNotes()
		{
			QBMain m = MainWindowTests.Fresh();
			Ui.Toolbar(m, "Notes");
			Form notes = Application.OpenForms.OfType<QBNotes>().Single();
			QuickScopeTests.Get<TextBox>(notes, "notesTB").Text = "Belt tension checked";
			QuickScopeTests.Get<Button>(notes, "addButton").PerformClick();
			QuickScopeTests.Get<Button>(notes, "printButton").PerformClick();
			Form report = Shown();
			Assert.StartsWith("Notes[]", Outline(report));
			report.Close();
			notes.Close();
		}

		[Fact]
		public void ThePrintConfigurationDecidesTheSections()
		{
			QBMain m = MainWindowTests.Fresh();
			TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				ListView list = QuickScopeTests.Get<ListView>(f, "lview");
				PropertyGrid grid = QuickScopeTests.Get<PropertyGrid>(f, "pgrid");
				// The report configuration's entry is selected, and the flags below are read and
				// set on the grid's selected object.
				list.Items.Cast<ListViewItem>().Single(i => i.Tag is QuickBuilder.Configuration.ReportConfiguration).Selected = true;
				foreach (string flag in new[] { "Code", "PrintNotes" })
				{
					System.ComponentModel.PropertyDescriptor p = System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)[flag];
					// Each flag is inverted rather than set, so Code goes off and PrintNotes on
					// from their defaults, as the outline below shows.
					p.SetValue(grid.SelectedObject, !(bool)p.GetValue(grid.SelectedObject));
				}
				f.Close();
			});
			Ui.Menu(m, "File", "Print Configuration");
			Ui.Menu(m, "File", "Print / Print Preview");
			Form report = Shown();
			Assert.Equal("SFC[CTL-3 [Press]],Notes[],Reports[Resource XREF]", Outline(report));
			report.Close();
		}
	}
}
