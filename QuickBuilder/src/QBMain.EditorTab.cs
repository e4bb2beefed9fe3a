/*
 * Switches the main window between the project graph and the code editors. SelectedTabChanging
 * loads the editor task documents the first time an editor tab is entered and refuses the switch
 * if that fails. SelectedTabChanged then rearranges the dock panes, keeping separate pin states
 * for project mode and editor mode in fields, and opens the task and line that match the graph
 * selection. Leaving the editor writes the text back and selects the step under the caret in the
 * graph. The task tree, the two syntax editors and the wizard pane all work on activeSyntaxEditor,
 * which the focus handlers keep pointing at the last focused editor.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Infragistics.Win.UltraWinTree;
using System.Drawing.Printing;
using C1.C1Report;
using CTCThreadLib;
using Northwoods.Go;
using QuickBuilder.QS;
using QuickBuilder.Properties;
using ProjectResources = QuickBuilder.ProjectResources;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace QuickBuilder
{
    public partial class QBMain: Form
    {
        /// <summary>
        /// Runs after the tab has changed; isInEditor decides the direction. Each branch first
        /// stores the pin states of the mode being left and then applies those remembered for the
        /// mode being entered, so each mode keeps its own layout across switches.
        /// </summary>
        void edit_tabControl_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            QBProject.editorTask editorTask;

            // editorName names the task whose document is opened and stepName the step inside it;
            // both stay empty when the selection maps to a whole task.
            string editorName = "";
            string stepName = "";

            // The caret line is insertionOffset, the step's line in the task document, plus
            // lineCountBase, taken from the code view; currentPosition is the column on that line
            // and stays 0 here.
            int insertionOffset = 0;
            int lineCountBase = 0;
            int currentPosition = 0;

            Infragistics.Win.UltraWinDock.DockableControlPane wizardPanel = (Infragistics.Win.UltraWinDock.DockableControlPane)udm.PaneFromKey("wizardPanel");
            Infragistics.Win.UltraWinDock.DockableControlPane taskPanel = (Infragistics.Win.UltraWinDock.DockableControlPane)udm.PaneFromKey("taskPanel");
            Infragistics.Win.UltraWinDock.DockableControlPane rsc = (Infragistics.Win.UltraWinDock.DockableControlPane)udm.PaneFromKey("resPanel");
            Infragistics.Win.UltraWinDock.DockableControlPane prop = (Infragistics.Win.UltraWinDock.DockableControlPane)udm.PaneFromKey("props");

            if (isInEditor())
            {
                if (debuggerEnabled)
                {
                    // The editor tab turns green while the debugger is on and otherwise takes its
                    // second background colour.
                    edit_tabControl.ActiveTab.ActiveAppearance.BackColor = Color.Green;
                }
                else
                {
                    edit_tabControl.ActiveTab.ActiveAppearance.BackColor = edit_tabControl.ActiveTab.ActiveAppearance.BackColor2;
                }

                udm.PaneFromKey("codePanel").Close();
                udm.PaneFromKey("stepEditor").Close();
                udm.PaneFromKey("overPanel").Close();

                udm.PaneFromKey("projTree").Show();

                udm.PaneFromKey("library").Close();


                // when in editor, retain proj panel options when leaving, for recall when return to proj editor
                proj_rscPanelPinned = rsc.Pinned;
                // These project-mode pin states are applied again when the Project tab comes back.
                proj_propPanelPinned = prop.Pinned;

                // restore the editor panel options
                if (editor_taskPanelPinned)
                {
                    // Task and wizard panes are shown before pinning, while property and resource
                    // panes are pinned before showing; each ends up visible either way.
                    taskPanel.Show();
                    taskPanel.Pin();
                }
                else
                {
                    taskPanel.Show();
                    taskPanel.Unpin();
                }

                taskPanel.Activate();

                if (editor_propPanelPinned)
                {
                    prop.Pin();
                    prop.Show();
                }
                else
                {
                    prop.Unpin();
                    prop.Show();
                }

                if (editor_rscPanelPinned)
                {
                    rsc.Pin();
                    rsc.Show();
                }
                else
                {
                    rsc.Unpin();
                    rsc.Show();
                }

                if (editor_wizardPanelPinned)
                {
                    wizardPanel.Show();
                    wizardPanel.Pin();
                }
                else
                {
                    wizardPanel.Show();
                    wizardPanel.Unpin();
                }

                // set the controller combo box, and get the online controller, if any
                Brkpts_ComboBox.Items.Clear();
                // The breakpoint combo is rebuilt from the project's controller nodes; nodes of
                // other types are skipped.
                ProjectResources.ControllerResource onlineController = null;
                for (int i = 0; i < QBProject.Instance.Controllers.Nodes.Count; i++)
                {
                    if (QBProject.Instance.Controllers.Nodes[i] is ProjectResources.ControllerResource)
                    {
                        // While the field onlineControllerResource is null, every controller with
                        // a debugger window open is selected in turn. So the last such controller
                        // in node order is the one left in onlineController and in the combo.
                        ProjectResources.ControllerResource controller = (ProjectResources.ControllerResource)(QBProject.Instance.Controllers.Nodes[i]);  
                        Brkpts_ComboBox.Items.Add(controller.FriendlyName);

                        //Select a controller that has a debugger window open
                        if (onlineControllerResource == null && controller.scWindow != null)
                        {
                            Brkpts_ComboBox.SelectedItem = controller.FriendlyName;
                            
                            //Set the active tab to "Debugger"
                            Brkpts.SelectedTab = Brkpts.Tabs[Brkpts.Tabs.IndexOf("Debugger")];

                            //Save controller as active
                            onlineController = controller;
                        }
                    }
                }

                // A controller already held in onlineControllerResource wins; only otherwise is
                // onlineDebugger called for the one found in the loop.
                if (onlineControllerResource != null)
                {
                    //Set combo box to the controller if any were online
                    Brkpts_ComboBox.SelectedItem = onlineControllerResource.FriendlyName;

                    //Set the active tab to "Debugger"
                    Brkpts.SelectedTab = Brkpts.Tabs[Brkpts.Tabs.IndexOf("Debugger")];
                }
                else if (onlineController != null)
                {
                    onlineDebugger(onlineController);
                }

                GoSelection selection = projView.Selection;

                // With no selection, several objects, or no primary object, the first task opens
                // at its top; editorName stays empty and is resolved again below.
                if (selection.Count != 1 || selection.Primary == null)
                {
                    //Edit first routine in tree if no selection
                    if (QBProject.editorTaskSet.Count == 0)
                    {
                        Error("There are no tasks to edit.\nPlease create at least one.");
                        edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];

                        return;
                    }

                    editorTask = (QBProject.editorTask)QBProject.editorTaskSet[0];

                    activeSyntaxEditor.Document = editorTask.Document;

                    activeSyntaxEditor.activeEditorTask = editorTask;
                    activeSyntaxEditor.SelectedView.GoToLine(0);

                    if (activeSyntaxEditor == syntaxEditor1)
                    {
                        textBox_syntaxEditor1_Title.Text = editorTask.Title;
                    }
                    else
                    {
                        textBox_syntaxEditor2_Title.Text = editorTask.Title;
                    }
                }
                else if (!(selection.Primary is QuickBuilder.SFC.SFCLink))
                {
                    // Links are passed over, leaving both names empty. For other objects the type
                    // picks the task: a group opens the first task, and a module, function or
                    // event is a task itself. An MSB is named with the _MSBs. prefix, and any
                    // other step belongs to its ParentTFE, with its own ID as the step.
                    IVObject ivObject = selection.Primary as IVObject;

                        if (ivObject is QuickBuilder.SFC.SFCGroup)
                        {
                            editorTask = QBProject.editorTaskSet[0] as QBProject.editorTask;

                            activeSyntaxEditor.Document = editorTask.Document;

                            activeSyntaxEditor.activeEditorTask = editorTask;
                            activeSyntaxEditor.SelectedView.GoToLine(0);

                            editorName = "";
                        }
                        else if (ivObject is QuickBuilder.SFC.SFCModule || ivObject is QuickBuilder.SFC.SFCFunction || ivObject is QuickBuilder.SFC.SFCEvent)
                        {
                            editorName = ivObject.ID;
                        }
                        else if (ivObject is QuickBuilder.SFC.SFCMSB)
                        {
                            editorName = "_MSBs." + ivObject.ID;
                        }
                        else if (ivObject != null)
                        {
                            if (ivObject.ParentTFE != null)
                            {
                                editorName = ivObject.ParentTFE.ID;
                            }
                            else
                            {
                                // _UNDEFINED marks a step with no parent and is rejected just
                                // below.
                                editorName = "_UNDEFINED";
                            }
                            stepName = ivObject.ID;
                        }
                        else
                        {
                            Error("Null object error.");
                            return;
                        }

                }

                // A detached step cannot be placed in any task, so the tab is sent back to
                // Project.
                if (editorName.Equals("_UNDEFINED"))  // the selected step has no parent
                {
                    Error("Selected step: " + stepName + ".\n\nIs not attached to anything?");
                    edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
                    return;
                }

                editorTask = QBProject.findEditor(editorName);
                if(editorTask == null)
                {
                    if(QBProject.editorTaskSet.Count == 0)
                    {
                        Error("There are no tasks to edit.\nPlease create at least one.");
                        edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
                        return;
                    }

                    editorTask = QBProject.editorTaskSet[0] as QBProject.editorTask;

                    activeSyntaxEditor.Document = editorTask.Document;

                    activeSyntaxEditor.activeEditorTask = editorTask;

                    if (activeSyntaxEditor == syntaxEditor1)
                    {
                        textBox_syntaxEditor1_Title.Text = editorTask.Title;
                    }
                    else
                    {
                        textBox_syntaxEditor2_Title.Text = editorTask.Title;
                    }
                }
                else
                {
                    if (activeSyntaxEditor == syntaxEditor1)
                    {
                        textBox_syntaxEditor1_Title.Text = editorTask.Title;
                    }
                    else
                    {
                        textBox_syntaxEditor2_Title.Text = editorTask.Title;
                    }

                    activeSyntaxEditor.Document = editorTask.Document;

                    if (!stepName.Equals(""))
                    {
                        // Steps are found through line indicators named task.step. For example,
                        // editorName Main and stepName S3 match the indicator Main.S3, whose line
                        // index becomes the base offset; without a step name the offset stays 0.
                        for (int i = 0; i != editorTask.Document.LineIndicators.Count; i++)
                        {
                            if (editorTask.Document.LineIndicators[i].Name.Equals(editorName + "." + stepName))
                            {
                                insertionOffset = editorTask.Document.LineIndicators[i].DocumentLineIndex;
                                break;
                            }
                        }
                    }

                    if (editorTask.isMSB)
                    {
                        lineCountBase = code.SelectedView.CurrentDocumentLine.Index;  //Get MSB line the cursor is sitting on.
                    }
                    else
                    {
                        lineCountBase = (code.SelectedView.CurrentDocumentLine.Index + 1);
                    }

                    currentPosition = 0;
                }

                // Each syntax editor is sized to its tab's height less the title box above it.
                int tsize = editorLeftTabControl.Height - textBox_syntaxEditor1_Title.Height;

                syntaxEditor1.Height = tsize;

                tsize = editorRightTabControl.Height - textBox_syntaxEditor2_Title.Height;

                syntaxEditor2.Height = tsize;


                insertionOffset += lineCountBase;

                activeSyntaxEditor.activeEditorTask = editorTask;

                if (insertionOffset > 15)
                {
                    activeSyntaxEditor.SelectedView.GoToLine((insertionOffset - 15), 0);  //display 15 lines above selection if any lines above (looks prettier)
                }
                else
                {
                    activeSyntaxEditor.SelectedView.GoToLine(0, 0);  //display from beginning of file
                }

                // Start and end get the same offset, leaving an empty selection, that is just the
                // caret, at the start of the target line.
                activeSyntaxEditor.SelectedView.Selection.StartOffset = activeSyntaxEditor.SelectedView.Selection.EndOffset = (activeSyntaxEditor.Document.Lines[insertionOffset].StartOffset + currentPosition);  //prime for editting (make selection)

                activeSyntaxEditor.SelectedView.ScrollToCaret();

                activeSyntaxEditor.Refresh();
                activeSyntaxEditor.Focus();

                task_ultraTree.ExpandAll(ExpandAllType.OnlyNodesWithChildren);

                task_ultraTree.Refresh();

                // The instruction text control's input position is set to the same fixed place on
                // every entry into the editor.
                TXTextControl.InputPosition ip = new TXTextControl.InputPosition(34, 1, 0);

                instruct_textControl.InputPosition = ip;

                // Marks the editor as loaded, which SelectedTabChanging checks before loading
                // again.
                editorActive = true;

                //Reset the wizard window to blank when switching an editor
                wizardWindowDisplayType("blank");

            }
            else  // return to proj editor
            {
                // what was typed in the task editors goes back into the steps
                QBProject.syncEditorToProject();

                // Same tab colouring as on entry to the editor.
                if (debuggerEnabled)
                {
                    edit_tabControl.ActiveTab.ActiveAppearance.BackColor = Color.Green;
                }
                else
                {
                    edit_tabControl.ActiveTab.ActiveAppearance.BackColor = edit_tabControl.ActiveTab.ActiveAppearance.BackColor2;
                }

                // retain editor panel options when leaving, for recall when returning to the editor
                editor_wizardPanelPinned = wizardPanel.Pinned;
                // The editor pane pin states are stored before the panes close, for the next
                // return to the editor.
                editor_taskPanelPinned = taskPanel.Pinned;
                editor_rscPanelPinned = rsc.Pinned;
                editor_propPanelPinned = prop.Pinned;

                //since we are leaving the editor, take the editor dock panes away and display the ones for project view

                //wizard panel should be closed
                udm.PaneFromKey("wizardPanel").Close();
                // The task pane closes and the code, overview, tree and library panes return; the
                // step editor pane stays closed in both modes.
                udm.PaneFromKey("taskPanel").Close();

                udm.PaneFromKey("codePanel").Show();
                udm.PaneFromKey("stepEditor").Close();
                udm.PaneFromKey("overPanel").Show();

                udm.PaneFromKey("projTree").Show();

                udm.PaneFromKey("library").Show();
            
                // set propGrid options back to the project option
                if (proj_propPanelPinned)
                {
                    // A failed Pin or Unpin is ignored, leaving that pane as it was.
                    try
                    {
                        prop.Pin();
                    }
                    //Nasty hack to get around an Infragistic DockPane bug
                    catch (Exception) { }
                }
                else
                {
                    //Nasty hack to get around an Infragistic DockPane bug
                    try
                    {
                        prop.Unpin();
                    }
                    catch (Exception) { }
                }

                if (proj_rscPanelPinned)
                {
                    try
                    {
                        rsc.Pin();
                    }
                    catch (Exception) { }
                }
                else
                {
                    //Nasty hack to get around an Infragistic DockPane bug
                    try
                    {
                        rsc.Unpin();
                    }
                    catch(Exception) { }
                }
                
                udm.PaneFromKey("projTree").Activate();

                // Cleared so that the next entry into an editor tab loads the tasks again through
                // loadEditor.
                editorActive = false;

                //Highlight the step being edited in the project graph
                int currentPos = 0;
                UltraTreeNode currentNode = null;
                // Maps the caret in the active editor back to its graph object and to an offset in
                // the code view; when nothing maps, the graph selection and code view are left
                // alone.
                GoObject ivObject = MainForm.projView.getCurrentEditorStep(ref activeSyntaxEditor, ref currentPos, ref currentNode);
                if (ivObject == null)
                    return;
                projView.Selection.Select(ivObject);


                // The code view caret is placed at that offset and scrolled into view.
                code.SelectedView.Selection.StartOffset = code.SelectedView.Selection.EndOffset = currentPos;

                code.SelectedView.ScrollToCaret();

                code.Focus();

               
            }
        }

        /// <summary>
        /// Runs before the tab changes. Entering an editor while editorActive is false loads all
        /// tasks into the task tree first, and loadEditor also reports through groupsActive whether
        /// the project uses groups.
        /// </summary>
        void edit_tabControl_SelectedTabChanging(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventArgs e)
        {
            //nothing to do if the editor is already loaded and the Project tab is still active
            if (edit_tabControl.ActiveTab.Key.Equals("Project") && editorActive) 
            {
                return;
            }

            if (isInEditor() && !editorActive)
            {
                if (!(QBProject.Instance.loadEditor(ref task_ultraTree, ref groupsActive)))
                {
                    // A failed load cancels the change and forces both the selected and the active
                    // tab back to Project.
                    e.Cancel = true;
                    edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
                    edit_tabControl.ActiveTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
                    edit_tabControl.Refresh();
                }
                else
                {
                    if (groupsActive)
                    {
                        // With groups present the tasks open for editing only, and this note says
                        // that new steps cannot be inserted.
                        Info("Step insertion is disabled.  Remove groups (ungroup) to allow insertion,\nyou may freely edit but not add steps.");
                    }
                }
            }
        }

        //Need to have a method to change the type of wizard window
        //to the desired state
        public void wizardWindowDisplayType(string type)
        {
            // The active document's parser type picks the help folder: motion documents use
            // QB_MSBRTF beside the executable, and all others use QB_QSRTF.
            String semanticParserType = activeSyntaxEditor.QS4Document.semanticParserType;
            //For performance reasons, do not reload the document & set the instruct_textControl.ReadOnly property, unless the wizardWindowType is different.
            //However, do not exit early for "blank" request, as it usually wants to change from a more speciific type (like from "do" to "blank")
            if (!type.Equals("blank") && currentWizardType.Equals(type))
            {
                return;
            }
            
            String docType = type;
            String instructionFilename;

            if( semanticParserType.Equals("motion"))
            {
                // Each listed keyword has its own help file named after it, e.g. move gives
                // move.rtf; any other word, including blank, loads blankm.rtf.
                instructionFilename = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "QB_MSBRTF" + Path.DirectorySeparatorChar;
                //decide on the doc
                switch (type)
                {
                    case "clrout":
                        break;
                    case "ctr":
                        break;
                    case "delay":
                        break;
                    case "drive":
                        break;
                    case "end":
                        break;
                    case "gear":
                        break;
                    case "generate":
                        break;
                    case "goto":
                        break;
                    case "host":
                        break;
                    case "if":
                        break;
                    case "move":
                        break;
                    case "new":
                        break;
                    case "offset":
                        break;
                    case "on":
                        break;
                    case "pulse":
                        break;
                    case "pls":
                        break;
                    case "reset":
                        break;
                    case "segmove":
                        break;
                    case "set":
                        break;
                    case "setout":
                        break;
                    case "slew":
                        break;
                    case "start":
                        break;
                    case "stop":
                        break;
                    case "table":
                        break;
                    case "wait":
                        break;
                    case "zero":
                        break;
                    default:
                        docType = "blankm";
                        break;
                }
            }
            else
            {
                // Listed keywords again map to their own file. An unknown word starting with $
                // loads reserved.rtf, and anything else, including blank, loads blanks.rtf.
                instructionFilename = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "QB_QSRTF" + Path.DirectorySeparatorChar;
                //decide on the doc
                switch (type)
                {
                    case "begin":
                        break;
                    case "bit":
                        break;
                    case "break":
                        break;
                    case "call":
                        break;
                    case "cancel":
                        break;
                    case "clrbit":
                        break;
                    case "continue":
                        break;
                    case "delay":
                        break;
                    case "disable":
                        break;
                    case "do":
                        break;
                    case "done":
                        break;
                    case "enable":
                        break;
                    case "for":
                        break;
                    case "goto":
                        break;
                    case "if":
                        break;
                    case "repeat":
                        break;
                    case "return":
                        break;
                    case "set":
                        break;
                    case "setbit":
                        break;
                    case "start":
                        break;
                    case "stop":
                        break;
                    case "store":
                        break;
                    case "when":
                        break;
                    case "while":
                        break;
                    default:
                        if (type.StartsWith("$"))
                        {
                            docType = "reserved";
                        }
                        else
                        {
                            docType = "blanks";
                        }
                        break;
                }
            }

            // The requested type, not the file name chosen, is remembered, so asking again for the
            // same keyword returns early. It is stored before Load runs, so it is kept even if the
            // load throws.
            currentWizardType = type;
            instruct_textControl.Load(instructionFilename + docType + ".rtf", TXTextControl.StreamType.RichTextFormat);
        }

        private void task_ultraTree_AfterSelect(object sender, SelectEventArgs e)
        {
        }

        /// <summary>
        /// Opens the task of the activated tree node, moves to its line, then selects the matching
        /// object in the project graph. Names come from the node's FullPath split on backslashes.
        /// </summary>
        private void task_ultraTree_AfterActivate(object sender, NodeEventArgs e)
        {
            //Get Path
            string path;
            string editorName = "";
            string stepName = "";
            int splitNdx;
            UltraTree tree = (UltraTree)sender;

            path = tree.ActiveNode.FullPath;
            
            if (tree.ActiveNode.IsRootLevelNode)
            {
                //nothing to do, root level nodes are just group nodes
                return;
            }

            // For MSB nodes, a path _MSBs\M1 gives stepName _MSBs.M1, which is the task name, and
            // an empty editorName.
            if (path.StartsWith("_MSBs\\"))
            {
                string[] path_split = path.Split('\\');
                editorName = path_split[0];

                stepName = editorName + "." + path_split[1];
                editorName = "";
            }
            else
            {
                // Otherwise the last segment is taken first. For a path G\T, T is the task and
                // editorName stays empty, so the task's leading line is wanted. For G\T\S,
                // stepName becomes the task T and editorName the step S, so the two names are
                // swapped compared with SelectedTabChanged.
                splitNdx = path.LastIndexOf('\\');
                string parentPath = path.Substring(0, splitNdx);
                stepName = path.Substring(splitNdx + 1);

                splitNdx = parentPath.LastIndexOf('\\');
                if (splitNdx < 0)
                {
                    editorName = "";
                }
                else
                {
                    editorName = stepName;
                    stepName = parentPath.Substring(splitNdx + 1);
                }
            }

            QBProject.editorTask editorTask;

            // The task is looked up by stepName, which at this point holds the task name.
            editorTask = QBProject.findEditor(stepName);

            //If value not found, there is nothing to show (e.g. a group was selected)
            if (editorTask == null)
            {
                return;
            }

            //Selection has changed, get new editor document and goto step
            //Get new document
            if (activeSyntaxEditor.activeEditorTask == editorTask && editorTask.ActiveNode == MainForm.task_ultraTree.ActiveNode)
            {
                return;
            }

            activeSyntaxEditor.Document = editorTask.Document;
            int i = 0;
            int lineCount = 0;

            //Calculate line count
            bool groupFlag = false;
            // The indicator searched for is task.step, e.g. T.S, or the bare task name when a task
            // node was activated. groupFlag records the latter case, and editorName becomes null
            // for the object lookup.
            string editorStep;

            if (!editorName.Equals(""))
            {
                editorStep = stepName + "." + editorName;
            }
            else
            {
                groupFlag = true;
                editorStep = stepName;
                editorName = null;
            }

            // lineCount is taken at each indicator with that name before the object checks, so the
            // caret goes there even when the loop moves on past it.
            for (i = 0; i != editorTask.Document.LineIndicators.Count; i++)
            {
                if (editorTask.Document.LineIndicators[i].Name.Equals(editorStep))
                {
                    lineCount = (int)editorTask.Document.LineIndicators[i].DocumentLineIndex;

                    //step is found, find step Editor node to issue a select event in the projTree
                    UltraTreeNode currentNode = null;
                    // A missing graph object ends the search with the caret line already set.
                    Northwoods.Go.GoObject goObject = QBProject.findEditorGoObject(stepName, editorName, ref editorTask, ref currentNode);
                    if (goObject == null)
                        break;

                    // For a task node only the task's own module, MSB, event or function object
                    // may be selected, and for a step node those objects are skipped. A skipped
                    // match continues the search through later indicators with the same name.
                    if (groupFlag) //only select the SFConnector group code element if selection is "leading"
                    {
                        if (!(goObject is QuickBuilder.SFC.SFCModule || goObject is QuickBuilder.SFC.SFCMSB || goObject is QuickBuilder.SFC.SFCEvent || goObject is QuickBuilder.SFC.SFCFunction))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (goObject is QuickBuilder.SFC.SFCModule || goObject is QuickBuilder.SFC.SFCMSB || goObject is QuickBuilder.SFC.SFCEvent || goObject is QuickBuilder.SFC.SFCFunction)
                        {
                            continue;
                        }
                    }

                    QuickBuilder.SFC.SFCBase step = goObject as QuickBuilder.SFC.SFCBase;
                    //Check to see if this steps page is the same page that is currently visible,
                    // if not we need to change the page
                    if (!QBProject.Instance.SelectedPage.Equals(step.Page)) //calling selectionChanged in QBProject doesn't handle this
                    {
                        // The step's page is brought up first, so that the object selected next is
                        // on screen.
                        MainForm.changePage(step.Page);
                    }

                    // Replaces the graph selection with this one object and scrolls it into view.
                    projView.Selection.Clear();
                    projView.Selection.Add(goObject);

                    projView.ScrollRectangleToVisible(goObject.Bounds);

                    break;
                }
            }

            //Set Editor Title TextBox and scroll to active line
            if (activeSyntaxEditor == syntaxEditor1)
            {
                // The title box of whichever editor is active shows the task title.
                textBox_syntaxEditor1_Title.Text = editorTask.Title;
            }
            else
            {
                textBox_syntaxEditor2_Title.Text = editorTask.Title;
            }
            activeSyntaxEditor.activeEditorTask = editorTask;

            //Clear UndoRedo from last step to prevent weird behaviors
            activeSyntaxEditor.Document.UndoRedo.Clear();

            activeSyntaxEditor.SelectedView.GoToLine(lineCount, 0);

            activeSyntaxEditor.Refresh();
            activeSyntaxEditor.Focus();

            //Reset the wizard window to blank
            wizardWindowDisplayType("blank");
        }

        /// <summary>
        /// Tracks the last focused editor; the tab switch, the tree navigation and the wizard all
        /// act on activeSyntaxEditor.
        /// </summary>
        private void syntaxEditor1_GotFocus(object sender, EventArgs e)
        {
            activeSyntaxEditor = syntaxEditor1;
        }

        private void syntaxEditor2_GotFocus(object sender, EventArgs e)
        {
            activeSyntaxEditor = syntaxEditor2;
        }

        /// <summary>
        /// A double-click selects a word, which is looked up as a wizard help topic; any exception
        /// raised by that lookup is ignored.
        /// </summary>
        private void syntaxEditor1_DoubleClick(object sender, EventArgs e)
        {
            string docType = "";
            docType = syntaxEditor1.SelectedView.SelectedText;
            try
            {
                wizardWindowDisplayType(docType);
            }
            catch (Exception) { }
        }

        private void syntaxEditor2_DoubleClick(object sender, EventArgs e)
        {
            string docType = "";
            docType = syntaxEditor2.SelectedView.SelectedText;
            try
            {
                wizardWindowDisplayType(docType);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// All three editor hover events share one handler, passing sender and arguments by
        /// reference.
        /// </summary>
        private void editor_ViewMouseHover(object sender, ActiproSoftware.SyntaxEditor.EditorViewMouseEventArgs e)
        {
            EditorViewMouseHover(ref sender, ref e);
        }

        private void syntaxEditor1_ViewMouseHover(object sender, ActiproSoftware.SyntaxEditor.EditorViewMouseEventArgs e)
        {
            EditorViewMouseHover(ref sender, ref e);
        }
        private void syntaxEditor2_ViewMouseHover(object sender, ActiproSoftware.SyntaxEditor.EditorViewMouseEventArgs e)
        {
            EditorViewMouseHover(ref sender, ref e);
        }
    }
}
