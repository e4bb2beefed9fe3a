/*
 * Builds a project with one controller variable used in two steps, a transition and a decision,
 * then drives the Global Find dialog through its combo box, match-case box and Find button and
 * reads the result grid back as text. The first test also double-clicks a result to jump to its
 * object, then renames the variable from the resource tree and checks every case-matching use.
 * Find leaves the dialog open, so each test closes it itself.
 */
using System;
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
	/// Global Find over the project, and renaming, which replaces through the same find results.
	/// </summary>
	public class FindTests
	{
		/// <summary>
		/// Opens Global Find from the code pane, searches and returns the result rows as
		/// "type page step".
		/// </summary>
		static string[] Find(QBMain m, string text, bool matchCase)
		{
			Ui.Menu(m.code.Parent.Parent, "Global Find");
			Form find = Application.OpenForms.OfType<QBFind>().Single();
			ComboBox what = Ui.All(find).OfType<ComboBox>().Single(c => c.Name == "findWhatCB");
			what.Text = text;
			// as typing the text raises it
			typeof(ComboBox).GetMethod("OnTextUpdate", Ui.Any).Invoke(what, new object[] { EventArgs.Empty });
			Ui.All(find).OfType<CheckBox>().Single(c => c.Name == "matchCaseCB").Checked = matchCase;
			Ui.All(find).OfType<Button>().Single(b => b.Name == "findB").PerformClick();
			// Each row becomes its first three cells joined by spaces; the resource row has empty
			// page and step cells, hence "Resource" followed by two spaces.
			return Rows(find).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value + " " + r.Cells[2].Value).ToArray();
		}

		static DataGridView Rows(Form find)
		{
			return Ui.All(find).OfType<Infragistics.Win.UltraWinGrid.UltraGrid>().Single();
		}

		/// <summary>
		/// Two steps using Count, a transition with it twice and a decision testing it.
		/// </summary>
		static SFCBase[] Project(QBMain m, out UltraTreeNode count)
		{
			MainWindowTests.AddController(m);
			count = Ui.Nodes(QBProject.Instance.Controllers).OfType<QuickBuilder.ProjectResources.Variable>().FirstOrDefault();
			Ui.Menu(m, "New", "Variable", "in CTL-3");
			// The newly made variable is taken as the selected resource node, which Ui.Type then
			// names.
			count = m.resTree.SelectedNodes[0];
			Ui.Type(count, "Count");
			Ui.Toolbar(m, "Task (Start)");
			SFCBase first = Step(m, "Count = Count + 1;\n");
			SFCBase second = Step(m, "Count = 0; // count reset\n");
			first.RawBottomDestinationCondition = "Count > 5 and Count < 9";
			Ui.Toolbar(m, "Decision");
			SFCDecision decision = (SFCDecision)m.projView.Selection.Primary;
			decision.condition.Text = "Count == 3";
			return new SFCBase[] { first, second, decision };
		}

		static SFCBase Step(QBMain m, string code)
		{
			Ui.Toolbar(m, "Step");
			m.code.Focus();
			Ui.Keys(m.code, code);
			return (SFCBase)m.projView.Selection.Primary;
		}

		[Fact]
		public void FindListsEveryHitAndARenameReplacesExactlyThem()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode count;
			SFCBase[] objects = Project(m, out count);
			// Count appears twice in step0's code, twice in its transition and once in the
			// decision; without match case step1 also gives two rows, because the comment's
			// lowercase count matches too.
			Assert.Equal(new[] { "Resource  ", "Code page 1 step0", "Code page 1 step0", "Transition page 1 step0", "Transition page 1 step0", "Code page 1 step1", "Code page 1 step1", "Condition page 1 step2" }, Find(m, "Count", false));

			// a double-click on the transition row shows its step
			Form find = Application.OpenForms.OfType<QBFind>().Single();
			DataGridView rows = Rows(find);
			// Moving to the scratch page first means the page-name check below proves that the
			// double-click went back to page 1.
			m.changePage(QBProject.Instance.ScratchPage);
			// Column 0, row 3 is the first Transition row (after the resource row and two Code
			// rows), and that transition belongs to the first step.
			typeof(DataGridView).GetMethod("OnCellDoubleClick", Ui.Any).Invoke(rows, new object[] { new DataGridViewCellEventArgs(0, 3) });
			Assert.Equal("page 1", QBProject.Instance.PageName);
			Assert.Same(objects[0], m.projView.Selection.Primary);
			find.Close();

			Ui.RightClick(m, count, "Rename");
			Ui.Type(count, "Zaehler");
			// The comment's lowercase count is kept, so the rename replaces only the hits that
			// match the variable's case.
			Assert.Equal("Zaehler = Zaehler + 1;\n|Zaehler = 0; // count reset\n|Zaehler > 5 and Zaehler < 9|Zaehler == 3",
				objects[0].Code.Text + "|" + objects[1].Code.Text + "|" + objects[0].RawBottomDestinationCondition + "|" + ((SFCDecision)objects[2]).condition.Text);
		}

		[Fact]
		public void MatchCaseKeepsToTheCaseTyped()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode count;
			Project(m, out count);
			// With match case on, only the lowercase word in step1's comment matches.
			Assert.Equal(new[] { "Code page 1 step1" }, Find(m, "count", true));
			Application.OpenForms.OfType<QBFind>().Single().Close();
		}
	}
}
