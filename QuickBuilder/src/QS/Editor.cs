using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.SFC;

namespace QuickBuilder.QS
{
    /// <summary>
    /// The code pane (and, as EditorQB, the task editors). Each change the user makes is parsed;
    /// each typed key goes to IntelliHelp, which opens the member lists; when it reports a finished
    /// statement the step editor shows the statement at the caret, as it does after a click. In the code
    /// pane Ctrl+N inserts a statement below (Ctrl+Shift+N above) through the step editor, Ctrl+E
    /// goes to the step editor and Ctrl+Shift+E to the diagram.
    /// </summary>
    public class Editor : SyntaxEditor
    {
        public IntelliHelp intelliHelp;
        /// <summary>
        /// The last key pressed ("Return", "Tab", "Back", ...), read when a member list closes.
        /// </summary>
        public string lastKeyDown = "";
        public bool EditingScript;
        /// <summary>
        /// The task editor's task; null in the code pane.
        /// </summary>
        public QBProject.editorTask activeEditorTask;
        private string findText;

        public Editor()
        {
            intelliHelp = new IntelliHelp(this);
        }

        public QS4Document QS4Document
        {
            get { return Document as QS4Document; }
        }

        public bool isMSB
        {
            get
            {
                if (activeEditorTask != null)
                    return activeEditorTask.isMSB;
                return QS4Document != null && QS4Document.semanticParserType == "motion";
            }
        }

        /// <summary>
        /// Shows the statement at the caret in the step editor, after parsing the code again when
        /// parse is set.
        /// </summary>
        public void loadStepByPosition(bool parse)
        {
            QS4Document doc = QS4Document;
            if (doc == null)
                return;
            if (parse)
                Parse(doc);
            QBMain.MainForm.stepEditor.loadStepByPosition(doc, SelectedView.Selection.StartOffset);
        }

        private static void Parse(QS4Document doc)
        {
            if (doc.visualObject is SFCBase)
                doc.ParseUsingVisualObject();
            else
                doc.Parse();
        }

        /// <summary>
        /// What the user types is parsed at once: errors are underlined and the names used are
        /// handed to the page's resources.
        /// </summary>
        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            if (Focused && QS4Document != null)
                Parse(QS4Document);
        }

        /// <summary>
        /// A change made by Undo is parsed like a typed one, also when the step editor's Undo
        /// button makes it and the code pane hasn't the focus.
        /// </summary>
        public new void Undo()
        {
            base.Undo();
            if (!Focused && QS4Document != null)
                Parse(QS4Document);
        }

        /// <summary>
        /// Selects the first text from start on; with wrap the search goes on from the top.
        /// </summary>
        public void Find(string text, bool wrap, int start)
        {
            findText = text;
            if (Document == null || string.IsNullOrEmpty(text))
                return;
            FindReplaceOptions options = new FindReplaceOptions();
            options.FindText = text;
            FindReplaceResult hit = null;
            foreach (FindReplaceResult r in Document.FindReplace.FindAll(options))
            {
                if (r.StartOffset >= start)
                {
                    hit = r;
                    break;
                }
                if (wrap && hit == null)
                    hit = r;
            }
            if (hit == null)
                return;
            SelectedView.Selection.SelectRange(hit.StartOffset, hit.Length);
            SelectedView.ScrollToCaret();
        }

        public void FindNext(bool wrap)
        {
            Find(findText, wrap, SelectedView.Selection.EndOffset);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            lastKeyDown = e.KeyCode == Keys.Enter ? "Return" : e.KeyCode.ToString();
            if (e.Control && this == QBMain.MainForm.code)
                stepKeys(e);
            if (!e.Handled)
                base.OnKeyDown(e);
        }

        private void stepKeys(KeyEventArgs e)
        {
            StepEd se = QBMain.MainForm.stepEditor;
            if (e.KeyCode == Keys.N)
            {
                loadStepByPosition(false);
                if (se.isOnStatement())
                {
                    if (e.Shift)
                        se.addBefore();
                    else
                        se.addAfter();
                }
                else if (!e.Shift)
                    se.addAt(SelectedView.Selection.StartOffset);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.E && e.Shift)
            {
                QBMain.MainForm.projView.Focus();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.E)
            {
                QBMain.MainForm.udm.PaneFromKey("stepEditor").Show();
                se.Focus();
                e.Handled = true;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // The typed character joins the text only after this event, so IntelliHelp looks at
            // it once the key has been handled.
            BeginInvoke((MethodInvoker)delegate
            {
                if (QS4Document != null && intelliHelp.handleIntelliPrompt(QS4Document, activeEditorTask, isMSB))
                    loadStepByPosition(true);
            });
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            loadStepByPosition(false);
        }
    }
}
