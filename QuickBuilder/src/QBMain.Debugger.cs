/*
 * Implements the main form's debugger panes: finishing a code-completion pick, jumping from
 * output, debugger and breakpoint list entries to code, live MSB monitoring of one axis, and
 * clearing controller breakpoints. The list handlers each parse entries in a fixed bracketed text
 * layout, and processMSBInfo writes its entries in the layout that debugger_ListBox_DoubleClick
 * reads back. Checking enableMSBMonitoring starts an UpdaterThread whose DebugMSBUpdater polls the
 * controller's connection, stores the result in msbinfo under lockMSBList and then runs
 * processMSBInfo on the UI thread. Clearing breakpoints sends a command through the controller's
 * Status/Control window, polls getControllerResponse until it answers, and then removes the
 * matching entries and glyphs on the editor side.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;

using CTApplicationLogging;
using LorriRio;

using QuickBuilder.QS;
using QuickBuilder.ProjectResources;

namespace QuickBuilder
{
    public partial class QBMain : Form
    {
        public static bool SELF_LICENSING = true;

        /// <summary>
        /// One logger shared by every QBMain, created when the class is first used.
        /// </summary>
        public static readonly CTApplicationLogger log = CTApplicationLogger.newCTApplicationLogger("QuickBuilder");

        // Windows Wizard SFC types

        public static string[] SFCNames =
            new string[]
            {
                "Task",
                "Function",
                "Event",
                "Step",
                "Do",
                "Begin",
                "Decision",
                "Done",
                "Goto",
                "Comment",
                "CStep",
                "MSB",
                "CSB"
            };

        /// <summary>
        /// Static, so a single lock serves every QBMain; the updater thread writes msbinfo under
        /// it, and the UI thread holds it while refilling or reading debugger_ListBox.
        /// </summary>
        static object lockMSBList = new object();

        /// <summary>
        /// Axis number polled by DebugMSBUpdater and passed to getMSBLine; it starts at 0 until the
        /// axis combo box sets it.
        /// </summary>
        private static int activeMonitoringAxis = 0;

        private static string currentWizardType = "";

        /// <summary>
        /// Runs when a member list closes in an Editor or EditorQB; any other sender is ignored. It
        /// removes the partly typed base token, places the caret after the chosen text, clears
        /// IntelliHelp's state, and re-parses so the step editor shows the statement at the caret.
        /// Setting e.Cancel to false lets the list close.
        /// </summary>
        void IntelliPromptMemberListClosed(object obj, ref CancelEventArgs e)
        {
            IntelliHelp intelliHelp;
            SyntaxEditor sEditor;

            string lastKey = "";

            if (obj is EditorQB)
            {
                sEditor = (SyntaxEditor)obj;
                intelliHelp = ((EditorQB)obj).intelliHelp;
                lastKey = ((EditorQB)obj).lastKeyDown;
                bool isMSB = ((EditorQB)obj).isMSB;
            }
            else if (obj is Editor)
            {
                sEditor = (SyntaxEditor)obj;
                intelliHelp = ((Editor)obj).intelliHelp;
                lastKey = ((Editor)obj).lastKeyDown;
                bool isMSB = ((Editor)obj).isMSB;
            }
            else return;

            // A set skipClosed swallows exactly one close: it is cleared and nothing in the
            // document changes.
            if (skipClosed)
            {
                skipClosed = false;
                return;
            }

            string extToken;

            // Command branch: the chosen item is a whole command, so its first word can pick the
            // wizard window type.
            if (intelliHelp.isCommand)
            {
                extToken = sEditor.IntelliPrompt.MemberList.SelectedItem.Text;

                string extTokenTrim = extToken;
                // The command word runs up to the first space. With no space, the text must
                // contain a ';' and loses its last character, so "stop;" gives "stop". Text with
                // neither character returns without touching the document.
                int index = extTokenTrim.IndexOf(' ');

                if (index < 0)
                {
                    index = extTokenTrim.IndexOf(';');
                    if (index < 0)
                        return;
                    extTokenTrim = extTokenTrim.Substring(0, extTokenTrim.Length - 1);
                }
                else
                {
                    extTokenTrim = extTokenTrim.Substring(0, index);
                }
                // Only task editors change the wizard display. With no base sub-command the
                // command word picks it, otherwise the trimmed sub-command does.
                if (obj is EditorQB)
                {
                    if (intelliHelp.intelli_baseSubCommand.Length == 0)
                    {
                        string sCommand = extTokenTrim;
                        MainForm.wizardWindowDisplayType(sCommand);
                    }
                    else
                    {
                        string sCommand = intelliHelp.intelli_baseSubCommand.Trim();
                        MainForm.wizardWindowDisplayType(sCommand);
                    }
                }

                // Return or Tab commits the highlighted item. Any other key that closes the list
                // uses the text IntelliHelp stored in intelli_extToken.
                if (lastKey.Equals("Return") || lastKey.Equals("Tab"))
                    extToken = sEditor.IntelliPrompt.MemberList.SelectedItem.Text;
                else
                    extToken = intelliHelp.intelli_extToken;

                // Selects the base token plus one following character, starting at its recorded
                // offset. For example, base token "mo" at offset 40 selects offsets 40 to 43 for
                // deletion.
                sEditor.SelectedView.Selection.StartOffset = intelliHelp.intelli_baseTokenStartOffset;
                sEditor.SelectedView.Selection.EndOffset = sEditor.SelectedView.Selection.StartOffset + intelliHelp.intelli_baseToken.Length + 1;
                sEditor.SelectedView.DeleteSelectedText(DocumentModificationType.Delete, DocumentModificationOptions.None);

                // The caret goes where the end of extToken falls once that text starts at the base
                // token's offset.
                sEditor.SelectedView.Selection.StartOffset = sEditor.SelectedView.Selection.EndOffset = intelliHelp.intelli_baseTokenStartOffset + extToken.Length;

                // A choice ending in "." leaves the user mid-path, so the word before the dot
                // becomes the new base token. For "get axis.", LastIndexOf(' ') is 3 and
                // Substring(4, 9 - 3 - 2) gives "axis". Its start offset is the caret minus 4
                // minus 1 for the dot. With no space, x is -1 and the whole text minus the dot is
                // taken.
                if (extToken.EndsWith("."))
                {
                    int x = extToken.LastIndexOf(' ');
                    string newToken = extToken.Substring(x + 1, extToken.Length - x - 2);
                    intelliHelp.intelli_baseToken = newToken;
                    intelliHelp.intelli_baseTokenStartOffset = sEditor.SelectedView.Selection.StartOffset - newToken.Length - 1;
                }
                // Moves the caret further right by the sub-command's length; with no sub-command
                // the caret stays put.
                sEditor.SelectedView.Selection.StartOffset = sEditor.SelectedView.Selection.EndOffset = sEditor.SelectedView.Selection.StartOffset + intelliHelp.intelli_baseSubCommand.Length;

                // State is cleared before the step reload, so the next keystroke starts a fresh
                // completion.
                intelliHelp.clearInteliState();
                e.Cancel = false;
                if (obj is EditorQB)
                    ((EditorQB)obj).loadStepByPosition(true);
                else if (obj is Editor)
                    ((Editor)obj).loadStepByPosition(true);

            }// punctuation support
            else if (intelliHelp.intelli_puncActive)
            {
                // Punctuation completions replace the base token only when intelli_eraseBase is
                // set, with the same delete-and-place steps as above. Otherwise the text is left
                // as it is and only the state is cleared.
                if (intelliHelp.intelli_eraseBase)
                {
                    if (lastKey.Equals("Return") || lastKey.Equals("Tab"))
                        extToken = sEditor.IntelliPrompt.MemberList.SelectedItem.Text;
                    else
                        extToken = intelliHelp.intelli_extToken;

                    sEditor.SelectedView.Selection.StartOffset = intelliHelp.intelli_baseTokenStartOffset;
                    sEditor.SelectedView.Selection.EndOffset = sEditor.SelectedView.Selection.StartOffset + intelliHelp.intelli_baseToken.Length + 1;
                    sEditor.SelectedView.DeleteSelectedText(DocumentModificationType.Delete, DocumentModificationOptions.None);

                    sEditor.SelectedView.Selection.StartOffset = sEditor.SelectedView.Selection.EndOffset = intelliHelp.intelli_baseTokenStartOffset + extToken.Length;
                }
                intelliHelp.clearInteliState();
                e.Cancel = false;
                if (obj is EditorQB)
                    ((EditorQB)obj).loadStepByPosition(true);
                else if (obj is Editor)
                    ((Editor)obj).loadStepByPosition(true);
            }
        }

        private void editorLeftTabControl_SizeChanged(object sender, EventArgs e)
        {
            // The editor fills its tab control below the title text box.
            int height = editorLeftTabControl.Height - textBox_syntaxEditor1_Title.Height;
            syntaxEditor1.Height = height;
        }

        private void editorRightTabControl_SizeChanged(object sender, EventArgs e)
        {
            int height = editorRightTabControl.Height - textBox_syntaxEditor2_Title.Height;
            syntaxEditor2.Height = height;
        }

        private void syntaxEditor1_MouseClick(object sender, MouseEventArgs e)
        {
            syntaxEditor1.updateTreeSelection();
        }

        private void syntaxEditor2_MouseClick(object sender, MouseEventArgs e)
        {
            syntaxEditor2.updateTreeSelection();
        }

        private void Brkpts_SizeChanged(object sender, EventArgs e)
        {
            // Integer division happens before the multiply, so a width of 301 gives 301 / 3 = 100,
            // then 200.
            brk_Panel.Width = Brkpts_Panel.Width / 3 * 2;
            brk_Panel.Refresh();
        }

        private void Debugger_SizeChanged(object sender, EventArgs e)
        {
            // The sender must be a Panel, since the cast throws otherwise. DebuggerMSB takes half
            // of that panel's width.
            DebuggerMSB.Width = ((Panel)sender).Width / 2;
            DebuggerMSB.Refresh();
        }

        /// <summary>
        /// Checking the box starts one updater, but only when the form is online, SYMName is
        /// non-empty and a translated archive exists. Each failed test unchecks the box and reports
        /// which test failed with (1) to (3). Unchecking stops the updater and resets the fault
        /// button and status label.
        /// </summary>
        private void enableMSBMonitoring_CheckChanged(object sender, EventArgs e)
        {
            if (enableMSBMonitoring.Checked)
            {
                // An existing updater means monitoring already runs, so a second check never
                // starts a second thread.
                if (updater != null)
                    return;

                if (onlineControllerResource == null)
                {
                    // Setting Checked to false raises this handler again. That inner call finds
                    // updater null and returns at once.
                    enableMSBMonitoring.Checked = false;
                    Info("Must be online with the controller before enabling MSB monitoring.");
                    return;
                }
                if (onlineControllerResource.SYMName == null)
                {
                    Error("No symbol file exists, must successfully translate first (1).");
                    enableMSBMonitoring.Checked = false;
                    return;
                }
                if (onlineControllerResource.SYMName.Length == 0)
                {
                    Error("No symbol file exists, must successfully translate first (2).");
                    enableMSBMonitoring.Checked = false;
                    return;
                }
                if (onlineControllerResource.translatedArchive == null)
                {
                    Error("No symbol file exists, must successfully translate first (3).");
                    enableMSBMonitoring.Checked = false;
                    return;
                }
                debugger_ListBox.Items.Clear();
                fault_button.BackColor = Color.Gainsboro;
                fault_button.Text = "";
                Axis_status_label.Text = "";
                // DebugMSBUpdater captures onlineControllerResource here. The controller online
                // now is the one polled until monitoring is unchecked.
                updater = new CTCThreadLib.UpdaterThread(new DebugMSBUpdater(this));
                return;
            }

            if (updater == null)
                return;

            // Nulling after stop lets a later check pass the updater test and create a new thread.
            updater.stop();
            updater = null;
            fault_button.BackColor = Color.Gainsboro;
            fault_button.Text = "";
            Axis_status_label.Text = "";
        }

        private void output_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Entries look like "[name, start, end]..." and the numbers are document offsets. Any
        /// entry that does not fit, or has a non-numeric number, is ignored. The editor is found by
        /// name, then its document is shown in the active editor with the range selected.
        /// </summary>
        private void output_ListBox_DoubleClick(object sender, EventArgs e)
        {
            if (output_ListBox.SelectedIndex < 0)
                return;

            string name;
            string item = output_ListBox.SelectedItem.ToString();
            int startOffset, endOffset;

            int index = item.IndexOf(',');
            if (index < 0)
                return;
            // Substring from 1 skips the '[', and index + 2 skips the ", " separator. "[Main, 120,
            // 135]: x" gives name "Main", start 120, end 135.
            name = item.Substring(1, index - 1);
            item = item.Substring(index + 2);

            index = item.IndexOf(',');
            if (index < 0)
                return;
            try
            {
                startOffset = Convert.ToInt32(item.Substring(0, index));
            }
            catch (Exception)
            {
                return;
            }
            item = item.Substring(index + 2);

            index = item.IndexOf(']');
            if (index < 0)
                return;
            try
            {
                endOffset = Convert.ToInt32(item.Substring(0, index));
            }
            catch (Exception)
            {
                return;
            }

            QBProject.editorTask et = QBProject.findEditor(name);
            if (et == null)
                return;

            activeSyntaxEditor.Document = et.Document;
            activeSyntaxEditor.SelectedView.Selection.StartOffset = startOffset;
            activeSyntaxEditor.SelectedView.Selection.EndOffset = endOffset;
            activeSyntaxEditor.SelectedView.ScrollToCaret();
        }

        /// <summary>
        /// Parses entries built by processMSBInfo, so the end number stops at '(' rather than ']'.
        /// For "[_MSBs.F, 200, 230 (line #4 FG)]: code" the name is "_MSBs.F", start is 200 and end
        /// is "230 ". Convert.ToInt32 accepts the trailing space.
        /// </summary>
        private void debugger_ListBox_DoubleClick(object sender, EventArgs e)
        {
            string name, item;
            int startOffset, endOffset, index;
            QBProject.editorTask et;

            lock (lockMSBList)
            {
                if (debugger_ListBox.SelectedIndex < 0)
                    return;

                item = debugger_ListBox.SelectedItem.ToString();
                index = item.IndexOf(',');
                if (index < 0)
                    return;
                name = item.Substring(1, index - 1);
                item = item.Substring(index + 2);

                index = item.IndexOf(',');
                if (index < 0)
                    return;
                try
                {
                    startOffset = Convert.ToInt32(item.Substring(0, index));
                }
                catch (Exception)
                {
                    return;
                }
                item = item.Substring(index + 2);

                index = item.IndexOf('(');
                if (index < 0)
                    return;
                try
                {
                    endOffset = Convert.ToInt32(item.Substring(0, index));
                }
                catch (Exception)
                {
                    return;
                }

                // The editor lookup also runs under the lock. The document switch below happens
                // after release, since only the list needs guarding.
                et = QBProject.findEditor(name);
                if (et == null)
                    return;
            }

            activeSyntaxEditor.Document = et.Document;
            activeSyntaxEditor.SelectedView.Selection.StartOffset = startOffset;
            activeSyntaxEditor.SelectedView.Selection.EndOffset = endOffset;
            activeSyntaxEditor.SelectedView.ScrollToCaret();
        }

        private void brk_ListBox_DoubleClick(object sender, MouseEventArgs e)
        {
            if (brk_ListBox.SelectedIndex < 0)
                return;

            string item = brk_ListBox.SelectedItem.ToString();
            // For "[Ctl] Main:12 - x", the step is the text after ':' up to one character before
            // '-', giving "12". The task runs from two characters after ']' to the ':', giving
            // "Main". An entry missing ':', ']' or '-' makes Substring throw.
            string step = item.Substring(item.IndexOf(':') + 1);
            step = step.Substring(0, step.IndexOf('-') - 1);
            string task = item.Substring(item.IndexOf(']') + 2, item.IndexOf(':') - item.IndexOf(']') - 2);

            // The DocumentLine out-value is not used here; the call only moves the monitor window
            // selection.
            MethodInvoker invoker = new MethodInvoker(() =>
            {
                DocumentLine line = null;
                MainForm.makeMonitorWindowSelectionCurrent(task, step, ref line);
            });
            Invoke(invoker);
        }

        /*
         * Update msb debugging info
         */
        public void processMSBInfo()
        {
            // Runs on the UI thread through Invoke from DebugMSBUpdater, under lockMSBList taken
            // on the UI thread, and shows the msbinfo stored by that pass.
            int aLine = 0;
            // aLine, line and file are filled by getMSBLine through ref, and their values go into
            // the list text.
            int line = 0;
            string file = null;

            /////////////////////
            Axis_fpos_textbox.Clear();
            // Concatenation with "" turns each numeric field into its display text.
            Axis_fpos_textbox.Text = "" + msbinfo.fpos;
            Axis_tpos_textbox.Clear();
            Axis_tpos_textbox.Text = "" + msbinfo.tpos;

            Axis_mpos_textbox.Clear();
            Axis_mpos_textbox.Text = "" + msbinfo.mpos;
            Axis_perr_textbox.Clear();
            Axis_perr_textbox.Text = "" + msbinfo.perr;
            Axis_vel_textBox.Clear();
            Axis_vel_textBox.Text = "" + msbinfo.vel;
            /////////////////////

            debugger_ListBox.Items.Clear();

            // A faulted axis shows one list entry, for the faulting MSB and line, and leaves the
            // status label empty. Any other state lists every running MSB instead.
            if (Convert.ToInt32(msbinfo.faulted) > 0)
            {
                fault_button.BackColor = Color.Red;
                fault_button.Text = "Faulted";

                // A null code means the line could not be mapped, so no entry is added, though the
                // button still shows the fault.
                string code = QS.QS4Translate.Translator.getMSBLine(activeMonitoringAxis, msbinfo.faultMSB, msbinfo.faultMSBLine,
                    ref file, ref aLine, ref line);

                if (code != null)
                {
                    string str1 = "[_MSBs." + file + ", " + aLine + ", " + line + " (line #" + msbinfo.faultMSBLine + " FAULTED)]: " + code;
                    debugger_ListBox.Items.Add(str1);
                }
                Axis_status_label.Text = "";
            }
            else
            {
                fault_button.BackColor = Color.Gainsboro;
                fault_button.Text = "Active";

                String stateStr = "";
                // pstate picks a fixed name: 21 gives "ECAT_PROFILE_POS_RUNNING" and -1 gives
                // "ECAT_OFFLINE". Numbers outside the cases give an empty name.
                int ps = Convert.ToInt32(msbinfo.pstate);
                switch (ps)
                {
                    case 0:  stateStr = "IDLE"; break;
                    case 1:  stateStr = "RUNNING"; break;
                    case 2:  stateStr = "COMPLETE"; break;
                    case 3:  stateStr = "STOP"; break;
                    case 4:  stateStr = "SLEWSTOP"; break;
                    case 5:  stateStr = "SLEWING"; break;
                    case 6:  stateStr = "PRESPLINE"; break;
                    case 7:  stateStr = "PRECAM"; break;
                    case 8:  stateStr = "PRECAM_REVERSE"; break;
                    case 9:  stateStr = "CONT_CAM"; break;
                    case 10: stateStr = "INSPLINE"; break;
                    case 11: stateStr = "INCAM"; break;
                    case 12: stateStr = "TABLESTOP"; break;
                    case 13: stateStr = "TRACKING"; break;
                    case 14: stateStr = "PRETRACKING"; break;
                    case 15: stateStr = "EXIT_TRACKING"; break;
                    case 16: stateStr = "ECAT_COMPLETE_PENDING"; break;

                    case 17: stateStr = "ECAT_PROFILE_POS_INIT"; break;
                    case 18: stateStr = "ECAT_PROFILE_POS_STARTING1"; break;
                    case 19: stateStr = "ECAT_PROFILE_POS_STARTING1A"; break;
                    case 20: stateStr = "ECAT_PROFILE_POS_STARTING2"; break;
                    case 21: stateStr = "ECAT_PROFILE_POS_RUNNING"; break;
                    case 22: stateStr = "ECAT_PROFILE_POS_WAIT_INPOS"; break;
                    case 23: stateStr = "ECAT_PROFILE_VEL_INIT"; break;
                    case 24: stateStr = "ECAT_PROFILE_VEL_WAIT_DELAY1"; break;
                    case 25: stateStr = "ECAT_PROFILE_VEL_WAIT_DELAY2"; break;
                    case 26: stateStr = "ECAT_PROFILE_VEL_WAIT_DELAY3"; break;
                    case 27: stateStr = "ECAT_PROFILE_VEL_WAIT"; break;
                    case 28: stateStr = "ECAT_PROFILE_TORQUE_INIT"; break;
                    case 29: stateStr = "ECAT_PROFILE_INIT_CSP"; break;
                    case 30: stateStr = "ECAT_PROFILE_INIT_INTERPOLATED"; break;
                    case 31: stateStr = "ECAT_PROFILE_WAIT_CSP1"; break;
                    case 32: stateStr = "ECAT_PROFILE_WAIT_CSP2"; break;
                    case 33: stateStr = "ECAT_MODE_WAIT_CSP"; break;
                    case 34: stateStr = "ECAT_MODE_WAIT_INTERPOLATED"; break;
                    case 35: stateStr = "ECAT_MODE_WAIT_PROFILE"; break;
                    case 36: stateStr = "ECAT_PROFILE_INIT_QSTOP"; break;
                    case 37: stateStr = "ECAT_PROFILE_WAIT_QSTOP1"; break;
                    case 38: stateStr = "ECAT_PROFILE_WAIT_QSTOP2"; break;
                    case 39: stateStr = "ECAT_PROFILE_WAIT_QSTOP"; break;
                    case 40: stateStr = "ECAT_PROFILE_AT_VEL"; break;
                    case 41: stateStr = "ECAT_PROFILE_AT_TORQUE"; break;
                    case 42: stateStr = "ECAT_HOMING_INIT"; break;
                    case 43: stateStr = "ECAT_HOMING_STARTING1"; break;
                    case 44: stateStr = "ECAT_HOMING_STARTING1A"; break;
                    case 45: stateStr = "ECAT_HOMING_STARTING2"; break;
                    case 46: stateStr = "ECAT_HOMING_RUNNING"; break;
                    case 47: stateStr = "ECAT_HOMING_WAIT_INPOS_KOLLMORGEN"; break;
                    case 48: stateStr = "ECAT_HOMING_WAIT_INPOS"; break;
                    case 49: stateStr = "ECAT_HOMING_WAIT_INPOS_IAI"; break;
                    case 50: stateStr = "ECAT_PROFILE_POS_WAIT_ABORTING"; break;
                    case 51: stateStr = "ECAT_PROFILE_VEL_STOP"; break;
                    case 52: stateStr = "ECAT_PROFILE_VEL_STOPPING"; break;
                    case 53: stateStr = "ECAT_HOMING_ABORT_START"; break;
                    case 54: stateStr = "ECAT_HOMING_ABORT_WAIT"; break;

                    case -1: stateStr = "ECAT_OFFLINE"; break;
                    case -2: stateStr = "ECAT_USER_OFFLINE"; break;
                    default: stateStr = ""; break;
                }

                String qsStr = "";
                // Codes 0, 10, 12 and 13 and any unlisted code show as an empty text.
                int qs2 = Convert.ToInt32(msbinfo.QS2_Status);
                switch (qs2)
                {
                    default: qsStr = ""; break;

                    case 0:  qsStr = ""; break; // NOT_INITIALIZED
                    case 1:  qsStr = "STOPPED_READY"; break;
                    case 2:  qsStr = "WAIT_START"; break;
                    case 3:  qsStr = "ACCELERATING"; break;
                    case 4:  qsStr = "AT_SPEED"; break;
                    case 5:  qsStr = "DECEL_TO_SPEED"; break;
                    case 6:  qsStr = "DECEL_TO_STOP"; break;
                    case 7:  qsStr = "SOFT_STOP"; break;
                    case 8:  qsStr = "REG_MOVE"; break;
                    case 9:  qsStr = "HOME"; break;
                    case 10: qsStr = ""; break; // NOT_USED1
                    case 11: qsStr = "FOLLOWING"; break;
                    case 12: qsStr = ""; break; // NOT_USED2
                    case 13: qsStr = ""; break; // COMMAND_ACCEPTED
                }

                // A running axis at speed reads "RUNNING : AT_SPEED". When both parts are empty,
                // the label reads " : ".
                Axis_status_label.Text = (stateStr + " : " + qsStr);
                Axis_status_label.Refresh();

                // Checks 32 MSB slots, so msbinfo.state and msbinfo.currentLine must each hold at
                // least 32 entries. Stopped slots are skipped. ACTIVE_FG is labeled FG and any
                // other non-stopped value BG.
                for (int i = 0; i != 32; i++)
                {
                    MSBSTATE st = (MSBSTATE)(Convert.ToInt32(msbinfo.state[i]));
                    if (st != MSBSTATE.STOPPED)
                    {
                        string bgfg = "BG";
                        if (st == MSBSTATE.ACTIVE_FG) bgfg = "FG";
                        // Resets the ref values before each lookup, so every slot starts from the
                        // same values.
                        aLine = 0;
                        line = 0;
                        file = null;
                        string code = QS.QS4Translate.Translator.getMSBLine(activeMonitoringAxis, i, msbinfo.currentLine[i], ref file, ref aLine, ref line);
                        if (code != null)
                        {
                            // This layout, with the first number ending at ',' and the second at
                            // '(', is the one debugger_ListBox_DoubleClick parses back into
                            // offsets.
                            string str1 = "[_MSBs." + file + ", " + aLine + ", " + line + " (line #" + msbinfo.currentLine[i] + " " + bgfg + ")]: " + code;
                            debugger_ListBox.Items.Add(str1);
                        }
                    }
                }
            }
            debugger_ListBox.Refresh();
        }

        private void comboBox_ActiveMSBAxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list index is assigned first and then replaced by the IPONumber of the IPO named
            // by the combo's text. The polled axis therefore follows the IPO's own number, not its
            // position in the list.
            activeMonitoringAxis = comboBox_ActiveMSBAxis.SelectedIndex;

            ProjectResources.IPO ipo;
            QS.QS4Translate.Translator.ipos.TryGetValue(comboBox_ActiveMSBAxis.Text, out ipo);
            activeMonitoringAxis = ipo.IPONumber;
        }

        private void Brkpts_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            // The console caption follows the selected breakpoint tab, when a console exists.
            if (editorConsole != null)
                editorConsole.Text = e.Tab.Text;
        }

        private void clearAllBreakpoints_Click(object sender, EventArgs e)
        {
            // A controller must be chosen. Passing null asks clearAllControllerBreakpoints to use
            // the combo selection and to report the outcome.
            if (Brkpts_ComboBox.SelectedItem == null)
            {
                Info("Breakpoints not cleared, no controller selected.");
                return;
            }
            clearAllControllerBreakpoints(null);
        }

        /// <summary>
        /// With a null node, the controller is found by FriendlyName among the project's
        /// ControllerResource nodes, and messages are shown. With a given node, success and
        /// rejection messages are not shown. The controller is told first; only then are the list
        /// entries and breakpoint glyphs removed.
        /// </summary>
        public void clearAllControllerBreakpoints(ControllerResource node)
        {
            string controllerName = "";
            bool promptResult = true;

            if (node == null)
            {
                controllerName = Brkpts_ComboBox.SelectedItem.ToString();
                if (controllerName == null)
                    return;

                int i;
                for (i = 0; i < QBProject.Instance.Controllers.Nodes.Count; i++)
                {
                    if (QBProject.Instance.Controllers.Nodes[i] is ControllerResource)
                    {
                        node = (ControllerResource)QBProject.Instance.Controllers.Nodes[i];
                        if (node.FriendlyName == controllerName)
                            break;
                    }
                }
                // i reaches Count only when no name matched, so node is never used as a
                // non-matching leftover.
                if (i == QBProject.Instance.Controllers.Nodes.Count)
                    return;
            }
            else
            {
                controllerName = node.FriendlyName;
                promptResult = false;
            }

            // Commands go through the Status/Control window, so without one nothing is sent or
            // removed.
            if (node.scWindow == null)
            {
                Info("Breakpoints not cleared, there is no connection to the controller, open a Status/Control Window.");
                return;
            }

            string prefix = "[" + node.FriendlyName + "]";
            // getControllerResponse polls until the window answers, so success is known before the
            // editor side is touched.
            node.scWindow.processBreakpoints("clear breakpoints");
            bool success = false;
            getControllerResponse(node, ref success, promptResult);

            // Outside an editor the controller is cleared, but the list entries and glyphs stay.
            if (!isInEditor())
                return;

            bool found;
            Document document = activeSyntaxEditor.Document;
            // The document and caret are saved because each jump below changes the active editor.
            // They are restored afterwards, with the selection collapsed to the old start.
            int startOffset = activeSyntaxEditor.SelectedView.Selection.StartOffset;
            int endOffset = startOffset;
            // Each pass removes the first entry with this controller's prefix and then restarts.
            // Removing from Items inside foreach would break the enumeration. The loop ends on a
            // pass that finds no match.
            do
            {
                found = false;
                foreach (object item in brk_ListBox.Items)
                {
                    if (item.ToString().StartsWith(prefix))
                    {
                        string text = item.ToString();
                        // Task and step are cut from the entry the same way as in
                        // brk_ListBox_DoubleClick.
                        string step = text.Substring(text.IndexOf(':') + 1);
                        step = step.Substring(0, step.IndexOf('-') - 1);
                        string task = text.Substring(text.IndexOf(']') + 2, text.IndexOf(':') - text.IndexOf(']') - 2);

                        DocumentLine activeLine = null;
                        MethodInvoker invoker = new MethodInvoker(() =>
                        {
                            MainForm.makeMonitorWindowSelectionCurrent(task, step, ref activeLine);
                        });
                        Invoke(invoker);

                        // makeMonitorWindowSelectionCurrent fills activeLine. Scanning from the
                        // last visible indicator, only the first Breakpoint glyph found is
                        // removed.
                        if (activeLine.SpanIndicators.Count != 0)
                        {
                            Indicator[] lineIndicators = activeLine.GetAllVisibleIndicators();
                            for (int idx = lineIndicators.Length - 1; idx >= 0; idx--)
                            {
                                Indicator indicator = lineIndicators[idx];
                                if (indicator.HasGlyph && indicator.Name.Equals("Breakpoint"))
                                {
                                    activeLine.SpanIndicators.Remove((SpanIndicator)indicator);
                                    break;
                                }
                            }
                        }
                        found = true;
                        brk_ListBox.Items.Remove(item);
                        break;
                    }
                }
            } while (found);

            activeSyntaxEditor.Document = document;
            activeSyntaxEditor.SelectedView.Selection.StartOffset = startOffset;
            activeSyntaxEditor.SelectedView.Selection.EndOffset = endOffset;
            activeSyntaxEditor.SelectedView.ScrollToCaret();
            activeSyntaxEditor.SelectedView.Focus();

            // A message appears only for a combo-driven clear that the controller answered with
            // SUCCESS.
            if (promptResult && success)
                Info("All breakpoints cleared in controller - " + controllerName);
        }

        public void setLineTrackingHandle(string handle)
        {
            lineTracking_TextBox.Text = handle;
            // Refresh paints the new handle at once, without waiting for the next paint message.
            lineTracking_TextBox.Refresh();
        }

        /// <summary>
        /// Polls breakpointRequestBusy up to 50 times, 100 ms apart, so about 5 seconds.
        /// Application.DoEvents around each sleep keeps the form answering while it waits. It
        /// returns the controller's text, or "" on timeout, a closed window or no answer, and sets
        /// success only for a reply starting with "SUCCESS".
        /// </summary>
        public string getControllerResponse(ControllerResource c, ref bool success, bool promptResult)
        {
            bool busy = true;
            string result = "";
            int count = 0;
            success = false;

            for (; count != 50 && busy; count++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
                Application.DoEvents();
                try
                {
                    lock (c.scWindow)
                    {
                        if (c.scWindow == null)
                        {
                            Info("'Status and Control Window' closed during communications with controller?");
                            return result;
                        }
                        busy = c.scWindow.breakpointRequestBusy();
                    }
                }
                catch (Exception)
                {
                    // An exception ends polling with busy still true. break skips count++, so
                    // count stays below 50 and the "No response" message follows.
                    break;
                }
            }

            // count is 50 with busy set only when all 50 polls found the request still pending.
            if (count == 50 && busy)
            {
                Info("Timed out on the controller?  Close Status/Control Window and re-open or check controller.");
                return result;
            }
            if (busy)
            {
                Info("No response from the controller?");
                return result;
            }

            lock (c.scWindow)
            {
                if (c.scWindow == null)
                {
                    Info("'Status and Control Window' closed during communications with controller?");
                    return result;
                }
                result = c.scWindow.breakpointResults();
            }

            // A rejection is reported only when promptResult is set; callers still get the text
            // back.
            if (!result.StartsWith("SUCCESS"))
            {
                if (promptResult)
                    Info("Rejected by controller: " + result);
            }
            else
            {
                success = true;
            }
            return result;
        }

        private class ECATMap
        {
            public string RegName { get; set; }
            public string Storage { get; set; }
            public string AssignedReg { get; set; }
            public string DataType { get; set; }
            public string ReadorWrite { get; set; }
            public string Index { get; set; }
        }

        private class DebugDataInfo
        {
            public string[] aux = new string[0];
        }

        /// <summary>
        /// Each work() call is one polling pass: it fetches MSBINFO for the current axis, stores
        /// it, and shows it on the UI thread. The first pass runs at once, and later passes wait
        /// about a second first. A LorriRio.DataError only skips that pass.
        /// </summary>
        internal class DebugMSBUpdater : CTCThreadLib.Updater
        {
            private ControllerResource node;
            private QBMain instance;
            private bool firstThru = true;

            public DebugMSBUpdater(QBMain instance)
            {
                this.instance = instance;
                node = instance.onlineControllerResource;
            }

            public override void work()
            {
                if (firstThru)
                {
                    firstThru = false;
                }
                else
                {
                    Random random = new Random();
                    // Next(1, 100) yields 1 to 99, so the wait is 901 to 999 ms.
                    int jitter = random.Next(1, 100);
                    Thread.Sleep(900 + jitter);
                }

                try
                {
                    // The axis is read at the start of the pass, so a combo change takes effect on
                    // the next request.
                    int axis = QBMain.activeMonitoringAxis;
                    if (!instance.enableMSBMonitoring.Checked)
                        return;

                    // A missing connection or a null MSBINFO ends the pass without touching the
                    // display.
                    BinaryConnection conn = node.Connection;
                    if (conn == null)
                        return;

                    MSBINFO info = conn.getMSBInfo(axis);
                    if (info == null)
                        return;

                    // The lock is taken again on the UI thread around processMSBInfo so that
                    // debugger_ListBox_DoubleClick never parses the list while it is refilled.
                    lock (QBMain.lockMSBList)
                    {
                        instance.msbinfo = info;
                    }
                    // Invoke blocks this thread until processMSBInfo returns on the UI thread.
                    // msbinfo is set before this call, so that run shows this pass's data.
                    instance.Invoke(new MethodInvoker(() =>
                    {
                        lock (QBMain.lockMSBList)
                        {
                            instance.processMSBInfo();
                        }
                    }));
                }
                catch (LorriRio.DataError)
                {
                }
            }
        }

        /// <summary>
        /// Values read from msbinfo.state. processMSBInfo skips STOPPED, labels ACTIVE_FG as FG,
        /// and labels any other value BG.
        /// </summary>
        private enum MSBSTATE
        {
            ACTIVE_FG = 0,
            ACTIVE_BG = 1,
            STOPPED = 2
        }

        /// <summary>
        /// The numbers and names match the pstate switch in processMSBInfo, which writes its names
        /// out itself. A new state needs a case there for its name to show.
        /// </summary>
        private enum PSTATE
        {
            IDLE = 0,
            RUNNING = 1,
            COMPLETE = 2,
            STOP = 3,
            SLEWSTOP = 4,
            SLEWING = 5,
            PRESPLINE = 6,
            PRECAM = 7,
            PRECAM_REVERSE = 8,
            CONT_CAM = 9,
            INSPLINE = 10,
            INCAM = 11,
            TABLESTOP = 12,
            TRACKING = 13,
            PRETRACKING = 14,
            EXIT_TRACKING = 15,
            ECAT_COMPLETE_PENDING = 16,
            ECAT_PROFILE_POS_INIT = 17,
            ECAT_PROFILE_POS_STARTING1 = 18,
            ECAT_PROFILE_POS_STARTING1A = 19,
            ECAT_PROFILE_POS_STARTING2 = 20,
            ECAT_PROFILE_POS_RUNNING = 21,
            ECAT_PROFILE_POS_WAIT_INPOS = 22,
            ECAT_PROFILE_VEL_INIT = 23,
            ECAT_PROFILE_VEL_WAIT_DELAY1 = 24,
            ECAT_PROFILE_VEL_WAIT_DELAY2 = 25,
            ECAT_PROFILE_VEL_WAIT_DELAY3 = 26,
            ECAT_PROFILE_VEL_WAIT = 27,
            ECAT_PROFILE_TORQUE_INIT = 28,
            ECAT_PROFILE_INIT_CSP = 29,
            ECAT_PROFILE_INIT_INTERPOLATED = 30,
            ECAT_PROFILE_WAIT_CSP1 = 31,
            ECAT_PROFILE_WAIT_CSP2 = 32,
            ECAT_MODE_WAIT_CSP = 33,
            ECAT_MODE_WAIT_INTERPOLATED = 34,
            ECAT_MODE_WAIT_PROFILE = 35,
            ECAT_PROFILE_INIT_QSTOP = 36,
            ECAT_PROFILE_WAIT_QSTOP1 = 37,
            ECAT_PROFILE_WAIT_QSTOP2 = 38,
            ECAT_PROFILE_WAIT_QSTOP = 39,
            ECAT_PROFILE_AT_VEL = 40,
            ECAT_PROFILE_AT_TORQUE = 41,
            ECAT_HOMING_INIT = 42,
            ECAT_HOMING_STARTING1 = 43,
            ECAT_HOMING_STARTING1A = 44,
            ECAT_HOMING_STARTING2 = 45,
            ECAT_HOMING_RUNNING = 46,
            ECAT_HOMING_WAIT_INPOS_KOLLMORGEN = 47,
            ECAT_HOMING_WAIT_INPOS = 48,
            ECAT_HOMING_WAIT_INPOS_IAI = 49,
            ECAT_PROFILE_POS_WAIT_ABORTING = 50,
            ECAT_PROFILE_VEL_STOP = 51,
            ECAT_PROFILE_VEL_STOPPING = 52,
            ECAT_HOMING_ABORT_START = 53,
            ECAT_HOMING_ABORT_WAIT = 54,
            ECAT_OFFLINE = -1,
            ECAT_USER_OFFLINE = -2
        }

        /// <summary>
        /// Codes as read from msbinfo.QS2_Status; processMSBInfo's own switch decides the text
        /// shown for each.
        /// </summary>
        private enum QS2STATE
        {
            NOT_INITIALIZED = 0,
            STOPPED_READY = 1,
            WAIT_START = 2,
            ACCELERATING = 3,
            AT_MAX_SPEED = 4,
            DECEL_TO_NEW_MAX_SPEED = 5,
            DECEL_TO_STOP = 6,
            SOFT_STOP = 7,
            REG_MOVE = 8,
            HOME = 9,
            NOT_USED1 = 10,
            FOLLOWING = 11,
            NOT_USED2 = 12,
            COMMAND_ACCEPTED = 13
        }
    }
}
