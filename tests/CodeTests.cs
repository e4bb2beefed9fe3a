/*
 * Drives the main window through the Ui helpers to check code editing: typing into a step's code
 * pane, the error list kept in QS4ErrorDS, the step editor, member completion, the search box and
 * the Editor tab. Each test starts from MainWindowTests.Fresh and builds a controller with a start
 * task and one step through Step. It then types with Ui.Keys and asserts on the step's Code text,
 * caret offsets and the error list as Errors renders it. Protected and private members such as
 * OnKeyDown and fields of QBMain are reached by reflection with Ui.Any as the binding flags.
 * Errors is shared with TranslateTests, which reads translator messages from the same list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Code editing: the code pane with its squiggles, completion and search, the error window,
	/// the step editor and the Editor tab.
	/// </summary>
	public class CodeTests
	{
		/// <summary>
		/// Renders every entry of QS4ErrorDS, of any severity, as "message @ component" in list
		/// order, joined by " | ". An empty list gives "", which tests compare against to show that
		/// nothing is listed.
		/// </summary>
		internal static string Errors()
		{
			return string.Join(" | ", Enumerable.Range(0, QS4ErrorDS.Instance.Count).Select(i => QS4ErrorDS.Instance[i]).Select(e => e.Message + " @ " + e.Component));
		}

		/// <summary>
		/// A controller with a task and one step, the step selected and the code pane focused.
		/// </summary>
		static SFCBase Step(QBMain m)
		{
			MainWindowTests.AddController(m);
			Ui.Toolbar(m, "Task (Start)");
			Ui.Toolbar(m, "Step");
			m.code.Focus();
			// The step just added by the toolbar is the primary selection, so the cast returns it,
			// and text typed into m.code afterwards lands in that step's Code.
			return (SFCBase)m.projView.Selection.Primary;
		}

		static void Key(Control c, Keys key)
		{
			// Calls the protected OnKeyDown directly, so the key goes through the control's own
			// handling without a real keyboard. DoEvents then runs queued UI work, such as a
			// member list opening or closing, before the caller checks the result.
			typeof(Control).GetMethod("OnKeyDown", Ui.Any).Invoke(c, new object[] { new KeyEventArgs(key) });
			Application.DoEvents();
		}

		/// <summary>
		/// The items of the member list the editor shows, or nothing while it shows none.
		/// </summary>
		static string Completion(Editor e)
		{
			// A visible ListBox among the editor's child controls is taken as the popup being
			// shown. Only then are the member list's items joined with commas, so items left in
			// MemberList while no popup is visible read as "".
			return Ui.All(e).OfType<ListBox>().Any(b => b.Visible) ? string.Join(",", e.IntelliPrompt.MemberList.Select(i => i.Text)) : "";
		}

		[Fact]
		public void TypedErrorIsListedLeadsBackToTheCodeAndGoesWhenMended()
		{
			QBMain m = MainWindowTests.Fresh();
			SFCBase step = Step(m);
			Ui.Toolbar(m, "Errors and Warnings");
			Form window = Application.OpenForms.OfType<QS4ErrorWindow>().Single();
			m.code.Focus();
			// Only the second line, "b = ;", lacks a value, so exactly one error is expected, and
			// it names the page, the task and step0.
			Ui.Keys(m.code, "a = 1;\nb = ;\nc = 3;\n");
			Assert.Equal("Invalid 'Variable, Constant or Function' @ [page 1].name.step0", Errors());

			// Leaving for the scratch page first means the double-click on the error row has to
			// switch back to page 1 and reselect the step.
			m.changePage(QBProject.Instance.ScratchPage);
			DataGridView rows = Ui.All(window).OfType<DataGridView>().Single();
			System.Drawing.Rectangle cell = rows.GetCellDisplayRectangle(2, 0, false);
			// Double-clicks (count 2) three pixels inside the third cell of the first row.
			Ui.Mouse(rows, MouseButtons.Left, new System.Drawing.Point(cell.X + 3, cell.Y + 3), 2);
			Assert.Equal("page 1", QBProject.Instance.PageName);
			Assert.Same(step, m.projView.Selection.Primary);
			// 11 is right after "b = ": "a = 1;\n" is 7 characters and "b = " adds 4, which is
			// where the missing value belongs.
			Assert.Equal(11, m.code.SelectionStart);

			// Typing "2" at that caret completes the statement; the list then empties and the grid
			// drops its row, so the window follows the list.
			Ui.Keys(m.code, "2");
			Assert.Equal("a = 1;\nb = 2;\nc = 3;\n", step.Code.Text);
			Assert.Equal("", Errors());
			Assert.Equal(0, rows.Rows.Count);
			// Closing the window removes it from Application.OpenForms, where another test's
			// Single lookup of QS4ErrorWindow would otherwise also find it.
			window.Close();
		}

		[Fact]
		public void ErrorsAreWordedAndUnderlinedWhereTheyAre()
		{
			QBMain m = MainWindowTests.Fresh();
			SFCBase step = Step(m);
			Ui.Keys(m.code, "a = 1;\nb = 2;\nc = = 3;\n");
			QS4Document doc = (QS4Document)m.code.Document;
			// Errors are drawn as span indicators in the layer named "errors"; a single one is
			// expected for the single faulty line.
			ActiproSoftware.SyntaxEditor.SpanIndicator squiggle = doc.SpanIndicatorLayers["errors"].Cast<ActiproSoftware.SyntaxEditor.SpanIndicator>().Single();
			// Line index 2 is the third line, "c = = 3;", and the squiggle starts on one of its
			// '=' characters.
			Assert.Equal(2, doc.Lines.IndexOf(squiggle.TextRange.StartOffset));
			Assert.Equal("=", doc.GetText(ActiproSoftware.SyntaxEditor.LineTerminator.Newline).Substring(squiggle.TextRange.StartOffset, 1));

			m.projView.Selection.Clear();
			Ui.Toolbar(m, "Motion Sequence Block");
			m.code.Focus();
			Ui.Keys(m.code, "move axis1 to ;\n");
			m.projView.Selection.Clear();
			// With nothing selected, the private context-menu handler of the project view is
			// invoked with a menu item whose text is "CSB", and the code pane is then given text
			// with a missing value.
			typeof(QBView).GetMethod("new_context_menu_click", Ui.Any).Invoke(m.projView, new object[] { new MenuItem("CSB"), EventArgs.Empty });
			m.code.Focus();
			Ui.Keys(m.code, "x = ;\n");
			// Three messages in order: the step's, then the statement "move axis1 to ;" and the
			// line "x = ;", both attributed to the task "[page 1].name" rather than to a step.
			Assert.Equal("Invalid 'Variable, Constant or Function' @ [page 1].name.step0 | invalid Statement @ [page 1].name | Invalid or missing 'Variable or Constant' @ [page 1].name", Errors());
		}

		[Fact]
		public void StepEditorShowsTheStatementAtTheCaretAndReplacesIt()
		{
			QBMain m = MainWindowTests.Fresh();
			SFCBase step = Step(m);
			// The variable Count is made now so it can be dragged into the step editor later.
			Ui.Menu(m, "New", "Variable", "in CTL-3");
			UltraTreeNode count = m.resTree.SelectedNodes[0];
			Ui.Type(count, "Count");
			m.projView.Selection.Select(step);
			m.code.Focus();
			Ui.Keys(m.code, "a = 1;\nb = 2;\n");
			Ui.Menu(m, "View", "Step Editor");
			// Offset 8 is inside "b = 2;", since the second line starts at 7; both the selection
			// and a click at that character are made before the step editor is read.
			m.code.Select(8, 0);
			Ui.Mouse(m.code, MouseButtons.Left, m.code.GetPositionFromCharIndex(8));
			Control editor = m.stepEditor;
			Func<string, Control> named = name => Ui.All(editor).Single(c => c.Name == name);
			Assert.Equal("b = 2;", named("codeTB").Text);
			// The value field has no name, so it is found as the empty-named TextBox holding "2".
			TextBox value = Ui.All(editor).OfType<TextBox>().Single(t => t.Name == "" && t.Text == "2");
			value.Focus();
			value.Text = "5";
			// Focus moves to the commit button before the click, taking it out of the value field
			// first as a user's click would.
			named("commitButton").Focus();
			((Button)named("commitButton")).PerformClick();
			Assert.Equal("a = 1;\nb = 5;\n", step.Code.Text);

			// a variable dragged from the resource tree into the value field
			m.code.Select(8, 0);
			Ui.Mouse(m.code, MouseButtons.Left, m.code.GetPositionFromCharIndex(8));
			value = Ui.All(editor).OfType<TextBox>().Single(t => t.Name == "" && t.Text == "5");
			// The Count tree node is passed as the drag data and dropped on the StepGrid five
			// pixels inside the value field, so its name replaces 5.
			Ui.Drop(Ui.All(editor).OfType<StepGrid>().Single(), (IDataObject)count, value.PointToScreen(new System.Drawing.Point(5, 5)));
			named("commitButton").Focus();
			((Button)named("commitButton")).PerformClick();
			Assert.Equal("a = 1;\nb = Count;\n", step.Code.Text);

			// the step editor's Undo shows the statement as the code reads again, and Apply replaces it
			((Button)named("undoButton")).PerformClick();
			Assert.Equal("a = 1;\nb = 5;\n", step.Code.Text);
			Assert.Equal("b = 5;", named("codeTB").Text);
			value = Ui.All(editor).OfType<TextBox>().Single(t => t.Name == "" && t.Text == "5");
			value.Focus();
			value.Text = "7";
			named("commitButton").Focus();
			((Button)named("commitButton")).PerformClick();
			Assert.Equal("a = 1;\nb = 7;\n", step.Code.Text);

			// Delete takes the statement with its semicolon and the blank after it
			m.code.Focus();
			m.code.SelectAll();
			Ui.Keys(m.code, "if (b > 1) then { x = 1; y = 2; }\n");
			// Offset 19 is inside "x = 1;": "if (b > 1) then { " is 18 characters, so 19 falls
			// right after the x.
			m.code.Select(19, 0);
			Ui.Mouse(m.code, MouseButtons.Left, m.code.GetPositionFromCharIndex(19));
			Assert.Equal("x = 1;", named("codeTB").Text);
			((Button)named("deleteButton")).PerformClick();
			Assert.Equal("if (b > 1) then { y = 2; }\n", step.Code.Text);
		}

		[Fact]
		public void CompletionListsWhatFollowsTheDot()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode controller = MainWindowTests.AddController(m);
			// Adds a two-axis servo module to the controller; its first axis is renamed axis1 so
			// that "axis1." has members to offer.
			Ui.RightClick(m, controller, "New", "Other", "M-40A (2 axis servo)");
			UltraTreeNode axis = Ui.Nodes(controller).OfType<QuickBuilder.ProjectResources.Axis>().First();
			Ui.RightClick(m, axis, "Rename");
			Ui.Type(axis, "axis1");
			Ui.Toolbar(m, "Task (Start)");
			Ui.Toolbar(m, "Step");
			m.code.Focus();
			Ui.Keys(m.code, "axis1.");
			// After "axis1." the list first offers a single group, "Property-Motion"; Return
			// accepts it and the list becomes the property names checked next.
			Assert.Equal("Property-Motion", Completion(m.code));
			Key(m.code, Keys.Return);
			Assert.Equal("diagnostic,gearing,master,position,setup,slave,status,targetgen,torque,tuning,velocity", Completion(m.code));
			Key(m.code, Keys.Escape);
			// On a new line "?." lists statements, which are checked only by their first entries.
			Ui.Keys(m.code, "\n?.");
			Assert.StartsWith("begin task.,break;,call func.,", Completion(m.code));
			Key(m.code, Keys.Escape);
		}

		[Fact]
		public void SearchBoxFindsAndFindNextGoesOn()
		{
			QBMain m = MainWindowTests.Fresh();
			Step(m);
			Ui.Keys(m.code, "a = 3;\nb = 3;\n");
			// The search box is the only ToolStripComboBox on the tool strips under the code
			// pane's grandparent.
			ToolStripComboBox search = Ui.All(m.code.Parent.Parent).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripComboBox>()).Single();
			search.Text = "= 3";
			typeof(ToolStripComboBox).GetMethod("OnKeyDown", Ui.Any).Invoke(search, new object[] { new KeyEventArgs(Keys.Return) });
			// The first "= 3" starts at offset 2 of "a = 3;" and is 3 characters long.
			Assert.Equal(new[] { 2, 3 }, new[] { m.code.SelectionStart, m.code.SelectionLength });
			Ui.Menu(m.code.Parent.Parent, "Find Next");
			// Find Next goes on to the second line: 7 characters for "a = 3;\n" plus 2 gives 9.
			Assert.Equal(9, m.code.SelectionStart);
		}

		[Fact]
		public void EditorTabShowsTheTasksExplainsCommandsAndWritesBack()
		{
			QBMain m = MainWindowTests.Fresh();
			SFCBase step = Step(m);
			Ui.Keys(m.code, "a = 1;\n");
			Infragistics.Win.UltraWinTabControl.UltraTabControl tabs = Ui.All(m).OfType<Infragistics.Win.UltraWinTabControl.UltraTabControl>().Single(t => t.Name == "edit_tabControl");
			// Switching to the Editor tab fills task_ultraTree with the tasks and the private
			// syntaxEditor1 with a task's text.
			tabs.SelectedTab = tabs.Tabs[tabs.Tabs.IndexOf("Editor")];
			Assert.Equal("_Tasks[name[step0]]", Ui.Tree(m.task_ultraTree.Nodes[0]));
			EditorQB task = (EditorQB)typeof(QBMain).GetField("syntaxEditor1", Ui.Any).GetValue(m);
			// The task text marks the step with a "// !!name.step0:" comment line ahead of its
			// code.
			Assert.Contains("// !!name.step0:", task.Text);
			task.Focus();
			// The caret goes to the end of "a = 1;" (its offset plus 6), where a new line starting
			// "delay" is typed; the instruction pane then explains that command.
			task.Select(task.Text.IndexOf("a = 1;") + 6, 0);
			Ui.Keys(task, "\ndelay");
			Assert.StartsWith("delay\ndelay <#> ms;\nDelay desired milliseconds", ((Control)typeof(QBMain).GetField("instruct_textControl", Ui.Any).GetValue(m)).Text);
			Ui.Keys(task, " 5 ms;");
			// back on the Project tab the step has what was typed, and the caret is on its line
			task.Select(task.Text.IndexOf("a = 1;") + 2, 0);
			tabs.SelectedTab = tabs.Tabs[tabs.Tabs.IndexOf("Project")];
			Assert.Equal("a = 1;\ndelay 5 ms;\n", step.Code.Text);
			Assert.Equal(0, m.code.SelectionStart);
		}
	}
}
