/*
 * Helper members of the main form: the find box and its capped search history, message box
 * wrappers, registry save and restore of the dock layout, search history, last project and
 * libraries, and single-instance owned tool windows. Status bar updates can be called from worker
 * threads. The two code editor panes can be swapped, and monitor diagnostic positions written as a
 * task plus "STEP(..):LINE .." text are turned into editor line numbers through bookmark offsets.
 * restoreSettings snapshots the dock layout into originalLayout before loading anything, and
 * initializeLayout replays that snapshot, so restoreSettings must run first.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Northwoods.Go;
using System.Threading;

namespace QuickBuilder {
    public partial class QBMain : Form {

        /// <summary>
        /// Find in code window
        /// </summary>
        private void codeUTM_ToolKeyDown(object sender, Infragistics.Win.UltraWinToolbars.ToolKeyEventArgs e) {
            // Only the Return key is acted on; every other key falls through untouched. The combo
            // box's current text is searched from offset 0 and then recorded in the history list.
            switch (e.KeyCode) {
                case Keys.Return:
                    // Marking the key handled keeps the toolbar from also processing this Return
                    // press.
                    e.Handled = true;
                    Infragistics.Win.UltraWinToolbars.ComboBoxTool cbox = (Infragistics.Win.UltraWinToolbars.ComboBoxTool)e.Tool;
                    QBMain.MainForm.code.Find((string)cbox.Value, true, 0);
                    manageFindSelections((string)cbox.Value);
                    break;
            }
        }

        // add new search text to the find combo box
        public void manageFindSelections(string text) {
            // A text already in the list is only selected, and its position stays the same. A new
            // text is inserted at the top and selected.
            Infragistics.Win.UltraWinToolbars.ComboBoxTool box = (Infragistics.Win.UltraWinToolbars.ComboBoxTool)codeUTM.Tools["Search"];
            Infragistics.Win.ValueList valueList = box.ValueList;
            foreach (Infragistics.Win.ValueListItem item in valueList.ValueListItems) {
                // Equals is an exact, case-sensitive comparison, so "Foo" and "foo" become two
                // separate history entries.
                if (item.DisplayText.Equals(text)) {
                    valueList.SelectedIndex = valueList.ValueListItems.IndexOf(item);
                    return;
                }
            }
            // The trim runs before the insert, so the list peaks at 21 items: with 20 items
            // nothing is removed and the insert makes 21; with 21 the oldest (last) item is
            // removed and the insert brings it back to 21.
            if (valueList.ValueListItems.Count > 20) {
                valueList.ValueListItems.RemoveAt(valueList.ValueListItems.Count - 1);
            }
            valueList.ValueListItems.Insert(0, text, text);
            valueList.SelectedIndex = 0;
        }

        #region Utility Functions

        /// <summary>
        /// Each dialog wrapper resets the cursor to the default first, so a wait cursor left by
        /// setCursor does not show over the dialog, and each one owns the box to a form. This
        /// overload, unlike the others, does not activate MainForm first.
        /// </summary>
        public static DialogResult getYesNoCancel(string message) {
            Cursor.Current = Cursors.Default;
            return MessageBox.Show(MainForm, message, "QuickBuilder", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static DialogResult getYesNo(string message) {
            MainForm.Activate();
            Cursor.Current = Cursors.Default;
            return MessageBox.Show(MainForm, message, "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        /// <summary>
        /// The Form overloads parent and activate the given form rather than MainForm, so the
        /// dialog appears over a secondary window.
        /// </summary>
        public static DialogResult getYesNoCancel(Form form, string message) {
            form.Activate();
            Cursor.Current = Cursors.Default;
            return MessageBox.Show(form, message, "QuickBuilder", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static DialogResult getYesNo(Form form, string message) {
            form.Activate();
            Cursor.Current = Cursors.Default;
            return MessageBox.Show(form, message, "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public static void Info(string message) {
            MainForm.Activate();
            Cursor.Current = Cursors.Default;
            MessageBox.Show(MainForm, message, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Called from a worker thread, BeginInvoke queues the dialog on the UI thread and returns
        /// at once without waiting for it to be dismissed. On the UI thread the call blocks until
        /// the user presses OK.
        /// </summary>
        public void priorityInfo(string message) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(() => { QBMain.Info(message); }));
                return;
            }

            QBMain.Info(message);
        }

        public static void Info(Form form, string message) {
            form.Activate();
            Cursor.Current = Cursors.Default;
            MessageBox.Show(form, message, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Error(string message) {
            MainForm.Activate();
            Cursor.Current = Cursors.Default;
            MessageBox.Show(MainForm, message, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Error(Form form, string message) {
            form.Activate();
            Cursor.Current = Cursors.Default;
            MessageBox.Show(form, message, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Set the cursor during time-consuming operations.
        /// </summary>
        /// <param name="wait">pass true to start operation, and false when operation is complete</param>
        public void setCursor(bool wait) {
            // Only the form's direct child controls get the cursor. DoEvents after each one pumps
            // pending messages so the change shows at once, and that also lets other queued UI
            // events run in the middle of this loop.
            foreach (Control c in Controls) {
                c.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
                Application.DoEvents();
            }
            Cursor.Current = wait ? Cursors.WaitCursor : Cursors.Default;
            Application.DoEvents();
        }

        #endregion

        #region Save/Restore Settings

        // set the dock layout back to the way it was, return last project name saved in settings
        private string restoreSettings() {

            // make sure we can reset back to original in any case:
            udm.SaveAsBinary(originalLayout);

            // No key means settings were never saved. The method then returns null before
            // lastProject or the search history are touched, and the layout stays as designed. On
            // success the returned string is the stored Libraries value, while the project name
            // goes into lastProject.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(registryLocation);
            if (key == null) {
                return null;
            }
            // A missing DockVersion value reads as the default shown. Any stored version other
            // than the current DockVersion makes the saved layout be ignored and the original
            // layout reloaded, so layouts from a different dock structure are never applied.
            string dockVersion = key.GetValue("DockVersion", "1.1.100") as string;   // default 1.1.100 <== no DockVersion key
            if (dockVersion.Equals(DockVersion)) {
                byte[] ba = key.GetValue("DockManager") as byte[];
                if (ba != null) {
                    // The registry bytes are copied into a stream and rewound to position 0 so
                    // LoadFromBinary reads from the first byte.
                    MemoryStream stream = new MemoryStream();
                    stream.Write(ba, 0, ba.Length);
                    stream.Position = 0;
                    try {
                        udm.LoadFromBinary(stream);
                    }
                    catch (Exception) {
                        // the saved layout could not be loaded, fall back to the original layout
                        try {
                            // A failed fallback is swallowed as well, so startup goes on with
                            // whatever layout the dock manager holds.
                            initializeLayout();
                        }
                        catch (Exception) { }
                    }
                }
            }
            else {
                try {
                    initializeLayout();
                }
                catch (Exception) { }
            }
            // lastProject becomes null when no LastProject value exists.
            this.lastProject = key.GetValue("LastProject") as string;
            Infragistics.Win.ValueList searchHistory = null;
            try {
                // Any failure, such as a missing value or unreadable data, leaves searchHistory
                // null and the combo keeps its current list.
                searchHistory = Persist.fromBase64(key.GetValue("SearchHistory") as string) as Infragistics.Win.ValueList;
            }
            catch (Exception) { }
            if (searchHistory != null) {
                Infragistics.Win.UltraWinToolbars.ComboBoxTool box = (Infragistics.Win.UltraWinToolbars.ComboBoxTool)codeUTM.Tools["Search"];
                box.ValueList = searchHistory;
            }
            log.Info("Restored settings.");
            // A missing Libraries value gives null.
            return key.GetValue("Libraries") as string;
        }

        // save user settings
        private void saveSettings() {
            // CreateSubKey opens the key or creates it. The value names written here match the
            // ones restoreSettings reads.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(registryLocation);
            if (key == null) {
                return;
            }
            // The layout is stamped with the current DockVersion so a later restore can refuse it
            // if that version changes.
            key.SetValue("DockVersion", QBMain.DockVersion);
            MemoryStream stream = new MemoryStream();
            udm.SaveAsBinary(stream);
            key.SetValue("DockManager", stream.ToArray());
            // With no project name an empty string is stored, so LastProject is always present
            // after a save.
            key.SetValue("LastProject", QBProject.Instance.ProjectName != null ? QBProject.Instance.ProjectName : "");
            Infragistics.Win.UltraWinToolbars.ComboBoxTool box = (Infragistics.Win.UltraWinToolbars.ComboBoxTool)codeUTM.Tools["Search"];
            // The whole ValueList object is serialized as base64 text. restoreSettings reverses
            // this and replaces the combo's list with the result.
            key.SetValue("SearchHistory", Persist.toBase64(box.ValueList));
            key.SetValue("Libraries", library.Libraries);
            log.Info("Saved settings.");
        }

        #endregion

        #region Layout Code

        // use the original layout to set up the dock manager:
        private void initializeLayout() {
            // The snapshot stream is left at its end after SaveAsBinary or an earlier load;
            // without the rewind, LoadFromBinary would start reading at the end. originalLayout
            // must already hold the snapshot taken in restoreSettings.
            originalLayout.Position = 0;
            udm.LoadFromBinary(originalLayout);
        }
        #endregion

        #region MemoPad Code

        // open a Memo Pad window, if there's one not already open
        public void openNotesWindow() {
            // Only forms owned by this form are searched, and the first QBNotes found is reused:
            // re-shown if hidden and then focused. A new one is shown with MainForm as owner so
            // later calls find it among the owned forms.
            foreach (Form form in OwnedForms) {
                if (form is QBNotes) {
                    if (!form.Visible) {
                        form.Show(MainForm);
                    }
                    form.Focus();
                    return;
                }
            }
            QBNotes notes = new QBNotes();
            notes.Show(MainForm);
        }
        #endregion

        #region QS4 Code for "Global Error Reporting" feature
        // open the QS4 Error Window, if there's one not already open:
        public void openQS4ErrorWindow() {
            // Same single-instance pattern as the notes window, applied to the QS4 error window.
            foreach (Form form in OwnedForms) {
                if (form is QS.QS4ErrorWindow) {
                    if (!form.Visible) {
                        form.Show(MainForm);
                    }
                    form.Focus();
                    return;
                }
            }
            new QS.QS4ErrorWindow().Show(MainForm);
        }

        /// <summary>
        /// close the QS4 Error window
        /// </summary>
        public void closeQS4ErrorWindow() {
            // Only the first owned error window is looked at. A hidden one is left open, and a
            // visible one is closed.
            foreach (Form form in OwnedForms) {
                if (form is QS.QS4ErrorWindow) {
                    if (!form.Visible) {
                        break;
                    }
                    form.Close();
                    // have to do this for it to work. don't know why the form doesn't close if we don't allow a "spin cycle"
                    Application.DoEvents();
                    break;
                }
            }
        }
        #endregion

        #region State/Config Side Effects
        /// <summary>
        /// close the Status and Configure window
        /// </summary>
        public void closeStatusAndConfigure() {
            // Only a visible StatusAndConfigure window is closed, and the sleep blocks the UI
            // thread for a full second after the close.
            foreach (Form form in OwnedForms) {
                if ((form is QuickBuilder.Project.StatusAndConfigure) && form.Visible) {
                    form.Close();
                    // have to do this for it to work. don't know why the form doesn't close if we don't allow a "spin cycle"
                    // I found processing more than a single event is necessary, so I'm adding a sleep time
                    Application.DoEvents();
                    Thread.Sleep(1000);     // 1 second seems to be sufficient
                    break;
                }
            }
        }
        #endregion

        #region Select/Expand All
        /// <summary>
        /// Expands the controller nodes and their children, and also each grandchild whose text
        /// starts with "R3-". ProjectRoot is selected after ResourceRoot, so it ends up selected
        /// and fully expanded while ResourceRoot is scrolled into view; the code window is
        /// refreshed last.
        /// </summary>
        public void resetSelectionsAndExpand() {
            QBProject.Instance.ResourceRoot.Selected = true;
            QuickBuilder.ProjectResources.ResourceNode devices = QBProject.Instance.Controllers;
            devices.Expanded = true;
            foreach (Infragistics.Win.UltraWinTree.UltraTreeNode node in devices.Nodes) {
                node.Expanded = true;
                foreach (Infragistics.Win.UltraWinTree.UltraTreeNode sub in node.Nodes) {
                    if (sub.Text.StartsWith("R3-")) {
                        sub.Expanded = true;
                    }
                }
            }
            QBProject.Instance.ProjectRoot.Selected = true;
            QBProject.Instance.ProjectRoot.ExpandAll();
            BringIntoView(QBProject.Instance.ResourceRoot);
            updateCodeWindow();
        }
        #endregion

        #region Exception Handling
        /// <summary>
        /// Logging and the dialog each sit in their own catch-all, so a logging failure still lets
        /// the message show and nothing is thrown back to the caller. The box has no owner form.
        /// </summary>
        public static void ShowException(Exception e) {
            try {
                log.Error("Error during Save/Load, possibly need QuickBuilder update...", e);
            }
            catch { }

            try {
                Cursor.Current = Cursors.Default;
                MessageBox.Show("Error during Save/Load:\n" + e.Message, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch { }
        }
        #endregion

        // making it thread safe, so the ethernet tagbrowser can set the status message
        public void setStatusMessage(string message) {
            // Invoke is synchronous: a worker thread waits while the call re-runs itself on the UI
            // thread. An empty message hides the panel, and a null message throws on Length.
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.setStatusMessage(message); }));
                return;
            }

            status.Panels["ProgressText"].Visible = (message.Length > 0);
            status.Panels["ProgressText"].Text = message;
        }

        public void setStatusProgress(int value) {
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.setStatusProgress(value); }));
                return;
            }

            // Zero or a negative value hides the progress bar, while the value is still written.
            status.Panels["ProgressBar"].Visible = (value > 0);
            status.Panels["ProgressBar"].ProgressBarInfo.Value = value;
        }

        #region Monitor / Code sync utilities

        /// <summary>
        /// tab control on the right side of the code editor panes
        /// </summary>
        private void editorRightTabControl_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e) {
            // Full and Help run the same swap and differ only in splitter width: Full leaves the
            // right pane 30 pixels wide, Help splits in half. The swap happens only when the right
            // pane (syntaxEditor2) is active; it then trades documents, selections and titles
            // between the panes so the right pane's document moves to syntaxEditor1, which becomes
            // active.
            switch (editorRightTabControl.ActiveTab.Key)
            {
                // full view, move the document of the right side pane into the main code editor
                case "Full":
                    {
                        editorContainer.SplitterDistance = editorContainer.Width - 30;
                        // The left pane's document, title and selection are saved in locals first,
                        // because the next lines overwrite them with the right pane's state.
                        QuickBuilder.QS.QS4Document   document = null;
                        string title = "";
                        int offset2 = 0, endOffset2 = 0;
                        if (activeSyntaxEditor != syntaxEditor1) {
                            document = syntaxEditor1.QS4Document;
                            title = textBox_syntaxEditor1_Title.Text;
                            offset2 = syntaxEditor1.SelectedView.Selection.StartOffset;
                            endOffset2 = syntaxEditor1.SelectedView.Selection.EndOffset;
                            activeSyntaxEditor = syntaxEditor1;
                            activeSyntaxEditor.Document = syntaxEditor2.Document;
                            activeSyntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor2.SelectedView.Selection.StartOffset;
                            activeSyntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor2.SelectedView.Selection.EndOffset;
                            activeSyntaxEditor.SelectedView.ScrollToCaret();
                            textBox_syntaxEditor1_Title.Text = textBox_syntaxEditor2_Title.Text;

                            // The right pane then takes the saved left-pane document and
                            // selection, which completes the two-way exchange.
                            syntaxEditor2.Document = document;
                            syntaxEditor2.SelectedView.Selection.StartOffset = offset2;
                            syntaxEditor2.SelectedView.Selection.EndOffset = endOffset2;
                            textBox_syntaxEditor2_Title.Text = title;
                            activeSyntaxEditor.Focus();
                        }
                    }
                        break;

                // view split, make the right side pane active

                case "Split":
                    {
                        // Split only halves the panes and activates the right one; no documents
                        // move.
                        editorContainer.SplitterDistance = editorContainer.Width / 2;
                        activeSyntaxEditor = syntaxEditor2;
                        activeSyntaxEditor.Focus();
                    }
                    break;

                // view split, put main code editor in the left side pane

                case "Help":
                    {
                        editorContainer.SplitterDistance = editorContainer.Width / 2;
                        QuickBuilder.QS.QS4Document document = null;
                        string title = "";
                        int offset2 = 0,endOffset2 = 0;
                        if (activeSyntaxEditor != syntaxEditor1) {
                            document =  syntaxEditor1.QS4Document;
                            title = textBox_syntaxEditor1_Title.Text;
                            offset2 = syntaxEditor1.SelectedView.Selection.StartOffset;
                            endOffset2 =  syntaxEditor1.SelectedView.Selection.EndOffset;
                            activeSyntaxEditor = syntaxEditor1;
                            activeSyntaxEditor.Document = syntaxEditor2.Document;
                            activeSyntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor2.SelectedView.Selection.StartOffset;
                            activeSyntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor2.SelectedView.Selection.EndOffset;
                            activeSyntaxEditor.SelectedView.ScrollToCaret();
                            textBox_syntaxEditor1_Title.Text = textBox_syntaxEditor2_Title.Text;

                            syntaxEditor2.Document = document;
                            syntaxEditor2.SelectedView.Selection.StartOffset = offset2;
                            syntaxEditor2.SelectedView.Selection.EndOffset = endOffset2;
                            textBox_syntaxEditor2_Title.Text = title;

                            activeSyntaxEditor.Focus();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// change monitor diagnostic line numbers to final code line numbers
        /// </summary>
        /// <param name="task">"MODULE(a)", "FUNCTION(b)", or "EVENT(c)"</param>
        /// <param name="step">"STEP(opt_s):...</param>
        public string adjustMonitorLineNumber(string task, string step) {
            string origStep = step;
            string result;
            int colon;
            string line;

            // parse out module/function/event
            if (task.StartsWith("MODULE")) {
                task = task.Substring(7, task.Length - 8);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon - 1);
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else if (task.StartsWith("FUNCTION")) {
                // Same parsing as the MODULE branch, with the 9-character "FUNCTION(" prefix.
                task = task.Substring(9, task.Length - 10);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon - 1);
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else if (task.StartsWith("EVENT")) {
                // Same parsing again, with the 6-character "EVENT(" prefix.
                task = task.Substring(6, task.Length - 7);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon - 1);
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else
                return origStep;



            //and look up line in the code and DocumentLine
            if ( isInEditor())
            {
                QBProject.editorTask editorTask = null;
                Infragistics.Win.UltraWinTree.UltraTreeNode EventNode = null;
                // Finds the diagram object for the task and step and fills editorTask. If nothing
                // is found, the rebuilt text keeps the monitor's own number with no editor line
                // added.
                GoObject node = QBProject.findEditorGoObject(task, step, ref editorTask, ref EventNode);
                if (node == null)
                {
                    result += line;
                }
                else {
                    string key = task;
                    if (step.Length > 0) key += "." + step;
                    // The bookmark key is "Main.3" for a step and "Main" without one. A negative
                    // offset means no bookmark, and the step text is returned as it came in.
                    int offset = QBProject.getBookmarkOffset(ref editorTask, key);
                    if (offset < 0) {
                        result = origStep;
                    }
                    else {
                        var docLine = editorTask.Document.Lines[int.Parse(line) + offset];
                        if (docLine.Text.StartsWith("// !!STEP TRANSITION"))
                            offset++;
                        else if (offset == 0 && docLine.Text.Length == 0)
                            offset--;
                        if (step.Length > 0)
                            result = "STEP(" + step + "):LINE " + line + Project.StatusAndConfigure.stepLineSeparator +
                                     (int.Parse(line) + offset + 1).ToString();
                        else
                            result = "LINE " + line + Project.StatusAndConfigure.stepLineSeparator +
                                     (int.Parse(line) + offset + 1).ToString();
                    }
                }
            }
            else {
                // Outside the Editor tab no lookup is done and the step text returns unchanged.
                result = origStep;
            }
            return result;
        }



        // return true if something highlighted, false if not

        // you can double-click on a monitor window line and go to line 1 in the corresponding event, 
        // (or if it's one line off - go to the actual diagnostic step ...)

        public bool makeMonitorWindowSelectionCurrent(string task, string step, ref ActiproSoftware.SyntaxEditor.DocumentLine activeLine) {

            // Parses task and step the same way as adjustMonitorLineNumber, then selects the
            // matching line in the active editor instead of building text. An unknown task prefix,
            // a missing diagram object, a missing bookmark, or not being on the Editor tab all
            // return false and leave activeLine as it was.
            string origStep = step;
            string result;
            int colon;
            string line;

            // parse out module/function/event
            if (task.StartsWith("MODULE")) {
                task = task.Substring(7, task.Length - 8);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon -1 );
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else if (task.StartsWith("FUNCTION")) {
                task = task.Substring(9, task.Length - 10);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon - 1);
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else if (task.StartsWith("EVENT")) {
                task = task.Substring(6, task.Length - 7);
                colon = step.IndexOf(':');
                if (step.StartsWith("STEP")) {
                    line = step.Substring(colon + 1, step.Length - colon - 1);
                    line = line.Substring(5, line.Length - 5);
                    step = step.Substring(5, step.IndexOf(')') - 5);
                    result = "STEP(" + step + "):LINE ";
                }
                else {
                    line = step.Substring(5, step.Length - 5);
                    result = "LINE ";
                    step = "";
                }
            }
            else
                return false;
        
             //and look up line in the code and DocumentLine
            if ( isInEditor())
            {
                QBProject.editorTask editorTask = null;
                Infragistics.Win.UltraWinTree.UltraTreeNode EventNode = null;
                GoObject node = QBProject.findEditorGoObject(task, step, ref editorTask, ref EventNode);
                if (node == null)
                {
                    result += line;
                }
                else {
                    string key = task;
                    if (step.Length > 0) key += "." + step;
                    int offset = QBProject.getBookmarkOffset(ref editorTask, key);
                    if (offset < 0)
                        return false;
                    int delta2 = 0;
                    // Text already converted by adjustMonitorLineNumber looks like "12" +
                    // separator + "53"; only the part before the separator, 12, is used as the
                    // monitor line. IndexOf greater than 0 needs at least one character before the
                    // separator.
                    if (line.IndexOf(Project.StatusAndConfigure.stepLineSeparator) > 0) {
                        string first = line.Substring(0, line.IndexOf(Project.StatusAndConfigure.stepLineSeparator));
                        delta2 = int.Parse(first);
                    }
                    else {
                        delta2 = int.Parse(line);
                    }
                    // Applies the same marker and blank-line correction as
                    // adjustMonitorLineNumber, but moves to the neighbouring document line itself
                    // rather than changing the offset.
                    activeLine = editorTask.Document.Lines[delta2 + offset];
                    if (activeLine.Text.StartsWith("// !!STEP TRANSITION"))
                        activeLine = editorTask.Document.Lines[delta2 + offset+ 1];
                    else if (offset == 0 && activeLine.Text.Length == 0)
                        activeLine = editorTask.Document.Lines[delta2 + offset - 1];

                    // The task's document replaces whatever the active pane showed. The whole line
                    // is then selected and scrolled into view.
                    activeSyntaxEditor.Document = editorTask.Document;
                    activeSyntaxEditor.SelectedView.Selection.StartOffset = activeLine.StartOffset;
                    activeSyntaxEditor.SelectedView.Selection.EndOffset = activeLine.EndOffset;
                    activeSyntaxEditor.SelectedView.ScrollToCaret();
                    // True only when a diagram object and its bookmark were found. Every other path returns false and
                    // leaves activeLine unchanged.
                    return true;
                }
            }
            else {
                result = origStep;
            }
            return false;
        }
        #endregion
        #region State/Config Side Effects
        /// <summary>
        /// Gives the selected breakpoint controller's text, or an empty string when nothing is
        /// selected.
        /// </summary>
        public string Brkpt_ActiveController() {
            return  (Brkpts_ComboBox.SelectedItem != null)? Brkpts_ComboBox.SelectedItem.ToString() : ""; 
        }
        /// <summary>
        /// A name not in the combo list is ignored with no change. Otherwise it is selected and the
        /// Debugger tab, looked up by key, is brought to the front.
        /// </summary>
        public void setStatusAndControlController(string node) {
            if (Brkpts_ComboBox.Items.Contains(node) == false)
                return;
            Brkpts_ComboBox.SelectedItem = node;
            Brkpts.SelectedTab = Brkpts.Tabs[Brkpts.Tabs.IndexOf("Debugger")];
        }
        #endregion
        /// <summary>
        /// True only while the edit tab control's active tab has the key "Editor"; the monitor line
        /// lookups above depend on this.
        /// </summary>
        public bool isInEditor() {
            return (((edit_tabControl.ActiveTab.Key == "Editor")) ? true : false);
        }
    }
}
