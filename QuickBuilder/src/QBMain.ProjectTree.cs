/*
 * Handles the project tree side of the main form: right-click context menus, clicks and
 * double-clicks, drag-and-drop of files, hover tooltips, and the resource-menu commands that
 * create, move or exchange resource nodes. Menu items carry their target node in SharedProps.Tag,
 * and projTree_Context_Click dispatches on the item caption, so captions built in
 * projTree_MouseDown must match its case labels exactly. Changing the selected page goes through
 * changePage, which updates QBProject.Instance and then refreshes the overview and code panes.
 * onlineDebugger and offlineDebugger switch the form between online and offline state through
 * onlineControllerResource, debugConnection and debuggerEnabled.
 */
namespace QuickBuilder
{
    using Infragistics.Win.UltraWinTree;
    using Infragistics.Win.UltraWinToolbars;
    using QuickBuilder.Project;
    using QuickBuilder.ProjectResources;
    using static QuickBuilder.QS.QS4Translate;
    using QuickBuilder.Util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public partial class QBMain : Form
    {
        /// <summary>
        /// Holds a mapping list at form level; GetECATSlaveMapList builds and returns its own local
        /// list and does not assign this property.
        /// </summary>
        private List<ECATMap> eMap { get; set; }

        #region

        /// <summary>
        /// Lets the user pick the slave mapping file and parses it into ECATMap entries; cancelling
        /// the dialog or picking a wrongly named file returns an empty list, never null.
        /// </summary>
        private List<ECATMap> GetECATSlaveMapList()
        {
            // This local hides the eMap property for the rest of the method.
            List<ECATMap> eMap = new List<ECATMap>();

            OpenFileDialog input = new OpenFileDialog();

            input.Title = "Select ECAT Slave Mapping file";
            input.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // With AutoUpgradeEnabled set to false, the older style of file dialog is shown.
            input.AutoUpgradeEnabled = false;
            input.DefaultExt = ".txt";
            input.FileName = "QB_ECAT_Slave.txt";
            input.Filter = "ECAT Slave Map (*.txt)|*.txt";
            input.FilterIndex = 1;
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so later relative paths are not affected by where the user browsed.
            input.RestoreDirectory = true;

            if (input.ShowDialog() == DialogResult.OK)
            {
                // The check is a suffix match on the full path, so any path ending in
                // QB_ECAT_Slave.txt is accepted, including names such as Old_QB_ECAT_Slave.txt.
                if (input.FileName.EndsWith("QB_ECAT_Slave.txt"))
                {
                    string[] lines = System.IO.File.ReadAllLines(input.FileName);
                    foreach (string s in lines)
                    {
                        // Fields are split on commas without trimming, so spaces around a value
                        // stay in the stored strings.
                        string[] subs = s.Split(',');
                        // A line needs at least six fields; blank or short lines are skipped and
                        // fields after the sixth are ignored. For example,
                        // "Speed,Mem,R100,INT,R,3" yields RegName Speed, Storage Mem, AssignedReg
                        // R100, DataType INT, ReadorWrite R, Index 3.
                        if (subs.Length < 6)
                        {
                            continue;
                        }
                        eMap.Add(new ECATMap()
                        {
                            RegName = subs[0],
                            Storage = subs[1],
                            AssignedReg = subs[2],
                            DataType = subs[3],
                            ReadorWrite = subs[4],
                            Index = subs[5]
                        });
                    }

                    // Pumps pending window messages after the read so the form can repaint once
                    // the dialog has closed.
                    Application.DoEvents();
                }
                else
                {
                    MessageBox.Show(this, "Bad file name selection, it must be \'" + "QB_ECAT_Slave.txt" + "\'.", "ECAT Slave Mapping", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            return eMap;
        }



        /// <summary>
        /// Builds a small modal text-entry form; input seeds the text box and receives its final
        /// text whatever button closed the dialog, so callers must check the returned DialogResult
        /// before using it.
        /// </summary>
        private static DialogResult ShowInputDialog(string title, ref string input)
        {
            // The client area is 400 by 70; the text box is 390 wide at x = 5, OK sits at x = 400
            // - 160 = 240 and Cancel at x = 320, both at y = 39.
            Size size = new Size(400, 70);
            Form inputBox = new Form();

            inputBox.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            inputBox.ClientSize = size;
            inputBox.Text = title;
            inputBox.StartPosition = FormStartPosition.CenterParent;


            TextBox textBox = new TextBox();
            textBox.Size = new Size(size.Width - 10, 23);
            textBox.Location = new Point(5, 5);
            textBox.Text = input;
            inputBox.Controls.Add(textBox);

            Button okButton = new Button();
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.Text = "&OK";
            okButton.Location = new Point(size.Width - 80 - 80, 39);
            inputBox.Controls.Add(okButton);

            Button cancelButton = new Button();
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.Text = "&Cancel";
            cancelButton.Location = new Point(size.Width - 80, 39);
            inputBox.Controls.Add(cancelButton);

            // AcceptButton and CancelButton let Enter and Escape close the form with OK or Cancel,
            // because each button has its DialogResult set.
            inputBox.AcceptButton = okButton;
            inputBox.CancelButton = cancelButton;

            DialogResult result = inputBox.ShowDialog();
            input = textBox.Text;
            return result;
        }

        /// <summary>
        /// Switches the form into online debugging for controller c and returns true; it returns
        /// false and changes nothing when c is null, its project fails verification, or another
        /// controller is already online.
        /// </summary>
        public bool onlineDebugger(ControllerResource c)
        {
            if (c == null)
            {
                return false;
            }
            if (!c.VerifyProject(false, true))
            {
                return false;
            }
            // Only one controller can be online at a time, and this guard keeps an existing
            // session from being replaced.
            if (this.onlineControllerResource != null)
            {
                return false;
            }

            // A new session starts with debugging disabled and no connection; the connection is
            // created elsewhere.
            this.onlineControllerResource = c;
            this.debuggerEnabled = false;
            this.debugConnection = null;
            this.Brkpts.SelectedTab = this.Brkpts.Tabs[this.Brkpts.Tabs.IndexOf("Debugger")];
            this.Brkpts.ActiveTab = this.Brkpts.Tabs[this.Brkpts.Tabs.IndexOf("Debugger")];
            this.textBox_IP.Text = c.Address;
            // The address comes from the controller resource and is read-only while online.
            this.textBox_IP.Enabled = false;

            //Add our QS Names to the combo box
            try
            {
                this.comboBox_ActiveMSBAxis.Items.Clear();
                // Fills the axis selector with the friendly name of each entry in Translator.ipos,
                // in dictionary order. Any exception is swallowed, so the list may be empty or
                // only partly filled.
                foreach (var i in Translator.ipos)
                {
                    IPO v = i.Value;
                    this.comboBox_ActiveMSBAxis.Items.Add(v.FriendlyName);
                }
            }
            catch (Exception )
            {
            }

            // The yellow tab background marks the edited page as online; offlineDebugger restores
            // it from BackColor2.
            this.edit_tabControl.ActiveTab.ActiveAppearance.BackColor = System.Drawing.Color.Yellow;
            return true;
        }

        /// <summary>
        /// Undoes onlineDebugger: it closes any open debug connection, clears the online state and
        /// project verification, and returns the bottom pane to the Output tab.
        /// </summary>
        public void offlineDebugger()
        {
            // The connection is shut down before the field is cleared; nulling it first would lose
            // the reference and leave the connection running.
            if (this.debugConnection != null)
            {
                this.debugConnection.handleShutdown();
            }
            this.edit_tabControl.ActiveTab.ActiveAppearance.BackColor = this.edit_tabControl.ActiveTab.ActiveAppearance.BackColor2;
            this.enableMSBMonitoring.Checked = false;
            this.projectVerified = false;
            this.onlineControllerResource = null;
            this.debuggerEnabled = false;
            this.debugConnection = null;
            this.Brkpts.Focus();
            this.Brkpts.SelectedTab = this.Brkpts.Tabs[this.Brkpts.Tabs.IndexOf("Output")];
            this.Brkpts.ActiveTab = this.Brkpts.Tabs[this.Brkpts.Tabs.IndexOf("Output")];
            this.textBox_IP.Text = "";
        }
    #endregion

        /// <summary>
        /// Carries out a move, define-and-move, logical move or exchange chosen from a menu. The
        /// tool's Tag is an object array whose first element names the operation and whose next two
        /// elements are its operands. The project is marked edited even when the operation name
        /// matches no branch.
        /// </summary>
        private void handle_AssignMoveExchange(object sender, ToolClickEventArgs e)
        {
            this.edited(true);
            object[] objArray1 = (object[])e.Tool.SharedProps.Tag;
            string text1 = (string)objArray1[0];

            if (text1 == "define/move")
            {
                ResourceObjectNode node1 = (ResourceObjectNode)objArray1[1];
                ResourceObjectNode node2 = (ResourceObjectNode)objArray1[2];
                ResourceObjectNode node3 = QuickBuilder.ProjectResources.ResourceObjectNode.objDefineAndMove(node1, node2);
                this.BringIntoView(node3);

                return;
            }
            if (text1 == "move")
            {
                ResourceObjectNode fromnode = (ResourceObjectNode)objArray1[1];
                ResourceObjectNode tonode = (ResourceObjectNode)objArray1[2];
                ResourceObjectNode.objMoveAndReplace(fromnode, tonode);
                return;
            }
            // Moves a resource node to the folder that the target controller chooses for it. Its
            // proxy is removed before the node is detached and added again after it is
            // re-inserted, so the views follow the node's new place.
            if (text1 == "movelogical")
            {
                ResourceNode node11 = (ResourceNode)objArray1[1];
                ControllerResource csr = (ControllerResource)objArray1[2];
                ViewManager.delProxyNode(node11);
                node11.Parent.Nodes.Remove(node11);
                QuickBuilder.ProjectResources.Folder folder = csr.findInsertFolder((ResourceObjectNode)node11);
                folder.Nodes.Add(node11);
                ViewManager.addProxyNode(node11);
                node11.Selected = true;
                this.BringIntoView(node11);
                return;
            }
            // After the exchange the view scrolls to the first operand only.
            if (text1 == "exchange")
            {
                ResourceObjectNode onode = (ResourceObjectNode)objArray1[1];
                ResourceObjectNode onode2 = (ResourceObjectNode)objArray1[2];
                ResourceObjectNode.objExchange(onode, onode2);
                this.BringIntoView(onode);
            }
        }

        /// <summary>
        /// Switches pages only when exactly one node is selected and it is a diagram node; with
        /// several nodes selected, or a folder or document node, nothing happens.
        /// </summary>
        private void projTree_AfterSelect(object sender, SelectEventArgs e)
        {
            UltraTree tree = this.projTree;
            SelectedNodesCollection nodes = tree.SelectedNodes;
            if (nodes.Count == 1)
            {
                UltraTreeNode node = nodes[0];
                if (node is IGoDocumentNode)
                {
                    this.changePage(node);
                }
            }
        }

        /// <summary>
        /// Expects a page node whose parent is a project node; the casts throw for any other node.
        /// initView runs before SelectedPage and SelectedController are set, and the overview title
        /// and code window are then refreshed from the new selection.
        /// </summary>
        public void changePage(UltraTreeNode node)
        {
            (node as IGoDocumentNode).initView(QBProject.Instance);
            QBProject.Instance.SelectedPage = (SFCPageNode)node;
            QBProject.Instance.SelectedController = (ProjectNode)node.Parent;
            this.updateOverviewPane();
            this.updateCodeWindow();
        }

        public void updateOverviewPane()
        {
            // The pane title shows the current page name, for example "Overview [page 1]".
            this.udm.PaneFromKey("overPanel").Text = "Overview [" + QBProject.Instance.PageName + "]";
        }

        /// <summary>
        /// On a right click, the node under the pointer is selected first so menu actions apply to
        /// it, then a one-off context menu is built for its kind. Branches are tested in order:
        /// controllers, the document folder, the watch folder, pages under a controller, documents,
        /// then debug windows. Each item carries the node as its tag for projTree_Context_Click.
        /// </summary>
        private void projTree_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                UltraTreeNode node = this.projTree.GetNodeFromPoint(new Point (e.X , e.Y ));
                if (node != null)
                {
                    node.Selected = true;
                    if (node is ControllerNode)
                    {
                        //smart context menus
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("New page", "add a new page", 4, node);
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        cm.Add(mi);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                    else if (node.Equals(QBProject.Instance.DocPages))
                    {
                        //smart context menus
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("New document", "add a new document", 12, node);
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        cm.Add(mi);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                    else if (node.Equals(QBProject.Instance.DebugPages))
                    {
                        //smart context menus
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("New watch page", "add a new watch page", 20, node);
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        cm.Add(mi);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                    else if (node is SFCPageNode && node.Parent is ControllerNode)
                    {
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("Rename", "edit the page name", 16, node);
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        // A controller keeps at least one page.
                        SmartMI mi2 = new SmartMI("Delete page", "delete the page and its diagram", 17, node);
                        // Because of this check, a page can only be deleted while it has a
                        // sibling, so the delete handler can always fall back to
                        // controller.Nodes[0].
                        mi2.SharedProps.Enabled = node.Parent.Nodes.Count > 1;
                        mi2.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        cm.Add(mi);
                        cm.Add(mi2);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                    else if (node is DocumentNode)
                    {
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("Rename", "edit the document name", 16, node);
                        mi.SharedProps.Enabled = (node as DocumentNode).CanRename;
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        // The caption becomes "Delete document", "Delete report" or "Delete file
                        // reference" depending on DocumentTypeName, and only those three exact
                        // strings have a case in projTree_Context_Click.
                        SmartMI mi2 = new SmartMI("Delete " + (node as DocumentNode).DocumentTypeName, "delete a document, report or file reference", 17, node);
                        mi2.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        // The caption shows the action that toggling will perform; it is rebuilt
                        // from the Download flag each time the menu opens.
                        SmartMI mi3 = new SmartMI((node as DocumentNode).Download ? "Set as not 'Downloadable'" : "Set as 'Downloadable'", "whether to download to the controller as part of the project", 18, node);
                        mi3.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        mi3.SharedProps.Enabled = (node as DocumentNode).CanDownload;
                        cm.Add(mi);
                        cm.Add(mi2);
                        cm.Add(new SmartSMI());
                        cm.Add(mi3);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                    else if (node is DebugNode)
                    {
                        SmartCM cm = new SmartCM(this.projIL);
                        SmartMI mi = new SmartMI("Rename", "edit the debug window name", 16, node);
                        mi.SharedProps.Enabled = (node as DebugNode).CanRename;
                        mi.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        // The delete handler only matches "Delete watch", so this caption reaches
                        // it only when DebugTypeName is "watch".
                        SmartMI mi2 = new SmartMI("Delete " + (node as DebugNode).DebugTypeName, "delete the debug window", 17, node);
                        mi2.ToolClick += new ToolClickEventHandler(this.projTree_Context_Click);
                        cm.Add(mi);
                        cm.Add(mi2);
                        cm.Show(this.projTree, e.X, e.Y);
                    }
                }
            }
        }

        /// <summary>
        /// A left click selects the node under the pointer; resource nodes also get their own click
        /// handling.
        /// </summary>
        private void projTree_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UltraTreeNode node = this.projTree.GetNodeFromPoint(new Point (e.X , e.Y ));
                if (node != null)
                {
                    node.Selected = true;
                    if (node is SFCResourceNode)
                    {
                        (node as SFCResourceNode).handleClick();
                    }
                }
            }
        }

        /// <summary>
        /// A double-click opens documents and debug windows in their editors; other node kinds
        /// ignore it.
        /// </summary>
        private void projTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UltraTreeNode node = this.projTree.GetNodeFromPoint(new Point (e.X , e.Y ));
                if (node != null)
                {
                    if (node is DocumentNode)
                    {
                        (node as DocumentNode).Open();
                    }
                    else if (node is DebugNode)
                    {
                        (node as DebugNode).Open();
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches context-menu commands by caption, with the target node taken from the tool's
        /// Tag. The project is marked edited before dispatch, so renames and cancelled deletions
        /// also set the edited state.
        /// </summary>
        private void projTree_Context_Click(object sender, ToolClickEventArgs e)
        {
            this.edited(true);
            object obj2 = e.Tool.SharedProps.Caption;
            if (obj2 != null)
            {
                switch (obj2.ToString())
                {
                    case "New page":
                        ControllerNode tag1 = (ControllerNode)e.Tool.SharedProps.Tag;
                        // The page key is made unique within this controller, for example "page "
                        // plus a suffix that no existing child uses.
                        SFCPageNode node2 = new SFCPageNode(NodeUtils.generateUniqueByKey("page ", tag1));
                        tag1.Nodes.Add(node2);
                        node2.Selected = true;
                        node2.BringIntoView();
                        return;

                    case "New document":
                        // New documents and watch pages get names unique by text within their
                        // folder and open right away.
                        DocumentNode node3 = new DocumentNode(NodeUtils.generateUniqueByText("doc ", QBProject.Instance.DocPages), DocumentNode.DocumentTypeEnum.doc);
                        QBProject.Instance.DocPages.Nodes.Add(node3);
                        node3.Open();
                        return;

                    case "New watch page":
                        DebugNode node4 = new DebugNode(NodeUtils.generateUniqueByText("watch ", QBProject.Instance.DebugPages), DebugNode.DebugTypeEnum.watch);
                        QBProject.Instance.DebugPages.Nodes.Add(node4);
                        node4.Open();
                        return;

                    case "Rename":
                        {
                            ProjectNode tag = (ProjectNode)e.Tool.SharedProps.Tag;
                            // Renaming is done in place through the tree's label editing.
                            tag.BeginEdit();
                            return;
                        }
                    case "Delete document":
                    case "Delete report":
                    case "Delete file reference":
                        {
                            DocumentNode tag = (DocumentNode)e.Tool.SharedProps.Tag;
                            // Deletion asks for confirmation; the node is removed from the tree
                            // before it is disposed.
                            DialogResult yesNo = getYesNo("Are you sure you want to delete this " + tag.DocumentTypeName + "?");
                            if (yesNo == DialogResult.Yes)
                            {
                                QBProject.Instance.DocPages.Nodes.Remove(tag);
                                tag.dispose();
                            }
                            return;
                        }
                    case "Delete watch":
                        {
                            DebugNode tag = (DebugNode)e.Tool.SharedProps.Tag;
                            DialogResult yesNo = getYesNo("Are you sure you want to delete '" + tag.Text + "' ?");
                            if (yesNo == DialogResult.Yes)
                            {
                                QBProject.Instance.DebugPages.Nodes.Remove(tag);
                                tag.dispose();
                            }
                            return;
                        }
                    case "Delete page":
                        {
                            SFCPageNode tag = (SFCPageNode)e.Tool.SharedProps.Tag;
                            DialogResult yesNo = getYesNo("Are you sure you want to delete '" + tag.Text + "' ?");
                            if (yesNo == DialogResult.Yes)
                            {
                                UltraTreeNode controller = tag.Parent;
                                // The page's editor tabs are closed before the node leaves the
                                // tree. If the deleted page was the selected one, selection moves
                                // to the first remaining page of the same controller, which the
                                // menu's enable rule guarantees exists.
                                removeTabs(tag);
                                controller.Nodes.Remove(tag);
                                if (QBProject.Instance.SelectedPage == tag)
                                    changePage(controller.Nodes[0]);
                                tag.dispose();
                            }
                            return;
                        }
                    case "Set as not 'Downloadable'":
                    case "Set as 'Downloadable'":
                        {
                            DocumentNode tag = (DocumentNode)e.Tool.SharedProps.Tag;
                            // Flips the download flag; the menu caption follows the new value the
                            // next time the menu opens.
                            tag.Download = !tag.Download;
                            break;
                        }
                    default:
                        return;
                }
            }
        } 


        /// <summary>
        /// Does nothing; the drop effect is decided for each pointer position in projTree_DragOver.
        /// </summary>
        private void projTree_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void projTree_DragOver(object sender, DragEventArgs e)
        {
            // Drag coordinates are in screen space and must be converted to tree client
            // coordinates, unlike mouse event coordinates. A copy is allowed only for a file drop
            // onto the document folder node.
            UltraTreeNode nodeFromPoint = this.projTree.GetNodeFromPoint(this.projTree.PointToClient(new Point(e.X, e.Y)));
            if (((nodeFromPoint != null) && nodeFromPoint.Equals(QBProject.Instance.DocPages)) && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Adds each dropped file path to the document folder as a link document named by its path;
        /// drops anywhere else do nothing.
        /// </summary>
        private void projTree_DragDrop(object sender, DragEventArgs e)
        {
            UltraTreeNode nodeFromPoint = this.projTree.GetNodeFromPoint(this.projTree.PointToClient(new Point(e.X, e.Y)));
            if (((nodeFromPoint != null) && nodeFromPoint.Equals(QBProject.Instance.DocPages)) && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (data.Length > 0)
                {
                    string[] strArray = data;
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        string fn = strArray[i];
                        DocumentNode node2 = new DocumentNode(fn, DocumentNode.DocumentTypeEnum.link);
                        QBProject.Instance.DocPages.Nodes.Add(node2);
                    }
                }
                // The effect is reset to None after the nodes are added, so the drag source is not
                // told that a copy happened.
                e.Effect = DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        // Purpose : Changes the projTree.ToolTip 
        private void projTree_MouseMove(object sender, MouseEventArgs e)
        {
            UltraTreeNode node = this.projTree.GetNodeFromPoint(new Point (e.X , e.Y ));
            // projTTNode remembers the last hovered node, so the tooltip is only reset when the
            // pointer moves onto a different node or off all nodes.
            if (node != this.projTTNode)
            {
                this.projTTNode = node;
                if (node == null)
                {
                    this.projTip.Active = false;
                }
                else
                {
                    //smart tip b/c of possible null
                    if (node is ProjectNode)
                    {
                        string s = (node as ProjectNode).ToolTipText;
                        // Only project nodes with non-null tooltip text show a tip; any other node
                        // turns the tip off.
                        if (s != null)
                        {
                            this.projTip.SetToolTip(this.projTree, s);
                            this.projTip.Active = true;
                            return;
                        }
                    }
                    this.projTip.Active = false;
                }
            }
        }


        private void restm_BeforeToolActivate(object sender, CancelableToolEventArgs e)
        {
        }

        private void restm_AfterToolDeactivate(object sender, ToolEventArgs e)
        {
        }

        /// <summary>
        /// Handles the resource menu: view switches, "New/" tools and "/List" items. Both creation
        /// paths read an object array tag whose first element is the target, either the
        /// unassigned-resources folder or a controller, and whose second element is the resource
        /// Type to create.
        /// </summary>
        private void restm_ToolClick(object sender, ToolClickEventArgs e)
        {
            string key = e.Tool.Key;
            if ((key == "By Connection") || (key == "By Type"))
            {
                this.changeView(e.Tool.Key);
                return;
            }
            if (e.Tool.Key.StartsWith("New/"))
            {
                this.edited(true);
                // For "New/" keys the tag is read from the toolbar's registered tool of that key,
                // not from the clicked instance.
                object[] tag = (object[])this.restm.Tools[e.Tool.Key].Tag;
                if (tag[0].Equals(QBProject.Instance.UnassignedResources))
                {
                    // Resources created as unassigned go straight into that folder and get a proxy
                    // node before renaming starts.
                    ResourceObjectNode node2 = ResourceObject.NewResourceObjectNodeByType((Type)tag[1]);
                    QBProject.Instance.UnassignedResources.Nodes.Add(node2);
                    ViewManager.addProxyNode(node2);
                    this.BeginEdit(node2);
                }
                else
                {
                    ResourceObjectNode node3 = ResourceObject.NewResourceObjectNodeByType((Type)tag[1]);
                    // For a controller, the folder is chosen by the controller from the new node;
                    // if none is returned, the node is never added to the tree and no edit begins.
                    QuickBuilder.ProjectResources.Folder folder = ((ControllerResource)tag[0]).findInsertFolder(node3);
                    if (folder != null)
                    {
                        folder.Nodes.Add(node3);
                        ViewManager.addProxyNode(node3);
                        this.BeginEdit(node3);
                    }
                }
            }
            // A key starting with "New/" cannot also start with "/List", so at most one of these
            // two blocks runs for a click.
            if (e.Tool.Key.StartsWith("/List"))
            {
                this.edited(true);
                // List items carry their own tag, with the same target and type layout as the
                // "New/" tools.
                object[] tag = (object[])e.ListToolItem.Tag;
                if (tag[0].Equals(QBProject.Instance.UnassignedResources))
                {
                    ResourceObjectNode node4 = ResourceObject.NewResourceObjectNodeByType((Type)tag[1]);
                    QBProject.Instance.UnassignedResources.Nodes.Add(node4);
                    ViewManager.addProxyNode(node4);
                    this.BeginEdit(node4);
                }
                else
                {
                    ResourceObjectNode node5 = ResourceObject.NewResourceObjectNodeByType((Type)tag[1]);
                    QuickBuilder.ProjectResources.Folder folder2 = ((ControllerResource)tag[0]).findInsertFolder(node5);
                    if (folder2 != null)
                    {
                        folder2.Nodes.Add(node5);
                        ViewManager.addProxyNode(node5);
                        this.BeginEdit(node5);
                    }
                }
            }
        }
    }
}
