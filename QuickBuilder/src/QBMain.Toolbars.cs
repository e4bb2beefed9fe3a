/*
 * Event handlers for the resource and main toolbar managers, plus a builder for a code window
 * panel. When the resource "New" menu drops down, it rebuilds the Object submenu and the
 * per-folder lists from the current project, so menu entries always reflect the present
 * controllers. A click on a "Project List" entry opens that project: it saves first if needed and
 * updates the recent-files list, while any other tool key is passed to utm_process. getCodeWindow
 * assembles an editor, a tab strip and four toolbar dock areas in a new panel, places it in
 * dockableWindow7 and returns it.
 */
using Northwoods.Go;
using ActiproSoftware.SyntaxEditor;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinStatusBar;
using QuickBuilder.ProjectResources;
using QuickBuilder.Util;
using System;

namespace QuickBuilder
{
	public partial class QBMain : System.Windows.Forms.Form
	{
		#region GUI Events

		private void restm_BeforeToolDropdown(object sender, Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventArgs e)
		{
			// Only the "New" tool gets special handling here; any other key leaves the dropdown
			// unchanged.
			switch(e.Tool.Key)
			{
				case "New":
				{
					// Clear and create new menu for application resource creation
					PopupMenuTool ObjectParentTool = (PopupMenuTool)restm.Tools["Object"];
					// The submenu is emptied and refilled on every dropdown, so it never keeps
					// entries from an earlier opening.
					ObjectParentTool.Tools.Clear();
						
					// New Object
					for(int i=0;i<ResourceObject.ObjectsNames.Length;i++)
					{
						// Tools with these keys stay registered in restm from the previous
						// dropdown and must be removed before re-adding, so that the same keys can
						// be added again.
						if(restm.Tools.Exists(ResourceObject.ObjectsNames[i]))
							restm.Tools.Remove(restm.Tools[ResourceObject.ObjectsNames[i]]);
						if(restm.Tools.Exists("/List"+ResourceObject.ObjectsNames[i]))
							restm.Tools.Remove(restm.Tools["/List"+ResourceObject.ObjectsNames[i]]);

						// Create a popup with its list for each object type
						ResourceObjectNode cn1 = Activator.CreateInstance(ResourceObject.ObjectsTypes[i]) as ResourceObjectNode;
						// ObjectsNames[i] and ObjectsTypes[i] are read with the same index, so the
						// two arrays must list their entries in the same order.
						PopupMenuTool tempTool2 = new PopupMenuTool(ResourceObject.ObjectsNames[i]);
						tempTool2.SharedProps.Caption = ResourceObject.ObjectsNames[i];
						// A throwaway instance of the object type is created only to read its icon
						// index for the popup image.
						tempTool2.SharedProps.AppearancesSmall.Appearance.Image = cn1.IconIndex;
						restm.Tools.Add(tempTool2);
						ListTool tempListTool2 = new ListTool("/List"+ResourceObject.ObjectsNames[i]);
						restm.Tools.Add(tempListTool2);
						(restm.Tools[ResourceObject.ObjectsNames[i]] as PopupMenuTool).Tools.Add(restm.Tools["/List"+ResourceObject.ObjectsNames[i]]);
						ObjectParentTool.Tools.Add(restm.Tools[ResourceObject.ObjectsNames[i]]);
					}

					// Folder lists are only refreshed if a tool with that "/List" key already
					// exists; folder names with no such tool are skipped.
					for(int i=0;i<ResourceObject.FolderNames.Length;i++)
					{
						if(restm.Tools.Exists("/List"+ResourceObject.FolderNames[i]))
						{
							ListTool tempListTool = (ListTool)restm.Tools["/List"+ResourceObject.FolderNames[i]];
							tempListTool.DisplayCheckmark = false;
							tempListTool.ListToolItems.Clear();

							// Populate assignable folders first
							for(int j=0;j<QBProject.Instance.Controllers.Nodes.Count;j++)
							{
								// Create a list and a popup in each assignable folder
                                if (QBProject.Instance.Controllers.Nodes[j] is ControllerResource && (QBProject.Instance.Controllers.Nodes[j] as ControllerResource).isProgrammable)
								{
                                    // The node index j ends the key, so two controllers with the
                                    // same text still give distinct keys. For example, with
                                    // FolderNames[i] "A" and a controller titled "C1" at index 3,
                                    // the key is "New/A/C1/3".
                                    string key = "New/" + ResourceObject.FolderNames[i] + "/" + QBProject.Instance.Controllers.Nodes[j].Text + "/" + j;
									ListToolItem newItem = tempListTool.ListToolItems.Add(key);
									newItem.Text = "in "+QBProject.Instance.Controllers.Nodes[j].Text;

									// Add folder icon
                                    int img1 = (int)QBProject.Instance.Controllers.Nodes[j].Override.NodeAppearance.Image;
									newItem.Appearance.Image = resTree.ImageList.Images[img1];
									// The Tag carries the target node and the folder type for this
									// entry, giving whatever handles the item both pieces without
									// parsing the key.
									newItem.Tag = new object[]{ QBProject.Instance.Controllers.Nodes[j],ResourceObject.FolderTypes[i]};
								}
							}
							// Add Unassigned for Machine/Devices
                            string key1 = "New/" + ResourceObject.FolderNames[i] + "/Unassigned/0";
							ListToolItem newItem1 = tempListTool.ListToolItems.Add(key1);
							newItem1.Text = "in Scratchpad as Unassigned";
							newItem1.Appearance.Image = resTree.ImageList.Images[2];

							// Unassigned entries point to the project's UnassignedResources node
							// instead of a controller.
							newItem1.Tag = new object[]{QBProject.Instance.UnassignedResources,ResourceObject.FolderTypes[i]};
						}
					}
				}
					break;
			}
		}

		private void restm_AfterToolCloseup(object sender,Infragistics.Win.UltraWinToolbars.ToolDropdownEventArgs e)
		{

		}
		/// <summary>
		/// Tool clicks are split two ways: the recent-project list is handled inline, and every
		/// other tool key goes to utm_process.
		/// </summary>
		private void utm_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			if(e.Tool.Key.Equals("Project List"))
			{
				// The list item's text is used directly as the file path to open.
				string fileName = e.ListToolItem.Text;
                
                offlineDebugger();
                
                // If the Editor tab is showing, the view moves to the Project tab before the old
                // project is replaced.
                if (this.edit_tabControl.SelectedTab.Index == this.edit_tabControl.Tabs.IndexOf("Editor"))
                    this.edit_tabControl.SelectedTab = this.edit_tabControl.Tabs[this.edit_tabControl.Tabs.IndexOf("Project")];

				// prevent edit/compile while project saving
				setCursor(true);

				// If the project has been edited, prompt user
				if(QBProject.Instance.edited)
				{
					// Cancel aborts the open. Yes aborts too if the save fails, and No continues
					// without saving.
					DialogResult dr = getYesNoCancel("Save project before continuing?");
					if(dr==DialogResult.Cancel)
					{
						// The busy cursor set above is cleared on every return path, including
						// both early exits.
						setCursor(false);
						return;
					}
					if(dr==DialogResult.Yes && !doSave(false))
					{
						setCursor(false);
						return;
					}
				}

				// Open a new project file
                if (doOpen(fileName))
                {
                    // to clear out the document footprint of the old document.
                    syntaxEditor1.Document = null;
                    // Both editors are detached from their documents, and syntaxEditor1 becomes
                    // the active one again, so no editor still shows content from the previous
                    // project.
                    syntaxEditor2.Document = null;

                    textBox_syntaxEditor1_Title.Text = "";
                    textBox_syntaxEditor2_Title.Text = "";
                    activeSyntaxEditor = syntaxEditor1;
                    // The file is recorded in the recent list only after a successful open.
                    mruManager.Add(fileName);
                    updateTitleBar();
                    updateEditTools();
                }
                else
                {
                    // A file that fails to open is dropped from the recent list.
                    mruManager.Remove(fileName);
                }
                setCursor(false);
				return;
			}
			utm_process(e.Tool.Key);
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the Code Window panel with its editor, source tabs and 
        /// toolbar dock areas.
        /// </summary>
        /// <param name="name">Window name</param>
        /// <returns>Code Panel</returns>
        public Panel getCodeWindow(string name)
        {
            #region constructor
            Panel codePanel = new Panel();
            QuickBuilder.QS.Editor code = new QuickBuilder.QS.Editor();
            Infragistics.Win.UltraWinTabControl.UltraTabStripControl sourceTabs = new Infragistics.Win.UltraWinTabControl.UltraTabStripControl();
            Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage sharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            // The manager is registered with the form's components container, which owns it from
            // then on.
            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager codeUTM = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();


            // 
            // _codePanel_Toolbars_Dock_Area_Right
            // 
            _codePanel_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            // All three configured dock areas share the same back color and control-text fore
            // color.
            _codePanel_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            _codePanel_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            _codePanel_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            // The right area is zero pixels wide until a toolbar docks there. Likewise, the bottom
            // area below is zero pixels tall.
            _codePanel_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(317, 26);
            _codePanel_Toolbars_Dock_Area_Right.Name = "_codePanel_Toolbars_Dock_Area_Right";
            _codePanel_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 274);
            // Each configured dock area is bound to the form's codeUTM field. The left area is
            // added to the panel without any of these settings.
            _codePanel_Toolbars_Dock_Area_Right.ToolbarsManager = this.codeUTM;
            // 
            // _codePanel_Toolbars_Dock_Area_Top
            // 
            _codePanel_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            _codePanel_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            _codePanel_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            _codePanel_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            _codePanel_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            _codePanel_Toolbars_Dock_Area_Top.Name = "_codePanel_Toolbars_Dock_Area_Top";
            // The top area's 26-pixel height is where the tab strip starts (y 26), and the strip's
            // 23 pixels place the editor at y 49. 26 + 23 + 251 equals the panel's 300-pixel
            // height.
            _codePanel_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(317, 26);
            _codePanel_Toolbars_Dock_Area_Top.ToolbarsManager = this.codeUTM;
            // 
            // _codePanel_Toolbars_Dock_Area_Bottom
            // 
            _codePanel_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            _codePanel_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            _codePanel_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            _codePanel_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            _codePanel_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 300);
            _codePanel_Toolbars_Dock_Area_Bottom.Name = "_codePanel_Toolbars_Dock_Area_Bottom";
            _codePanel_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(317, 0);
            _codePanel_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.codeUTM;
            // 
            // codePanel
            // 

            codePanel.Controls.Add(code);
            // The editor was added before the tab strip and dock areas. WinForms lays out docked
            // controls from the last added to the first, so the Fill editor gets only the space
            // left after the Top tab strip and toolbar areas.
            codePanel.Controls.Add(sourceTabs);
            codePanel.Controls.Add(_codePanel_Toolbars_Dock_Area_Left);
            codePanel.Controls.Add(_codePanel_Toolbars_Dock_Area_Right);
            codePanel.Controls.Add(_codePanel_Toolbars_Dock_Area_Top);
            codePanel.Controls.Add(_codePanel_Toolbars_Dock_Area_Bottom);
            // Fill docking makes the panel follow its container's size, so the fixed location and
            // size below are starting values only.
            codePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            codePanel.Location = new System.Drawing.Point(0, 18);
            codePanel.Name = name;
            codePanel.Size = new System.Drawing.Size(317, 300);
            codePanel.TabIndex = 0;
            // 
            // code
            // 
            code.BracketHighlightingVisible = true;
            code.Dock = System.Windows.Forms.DockStyle.Fill;
            // The editor is created with script editing turned off, bracket highlighting on and
            // the line-number margin shown.
            code.EditingScript = false;
            code.LineNumberMarginVisible = true;
            code.Location = new System.Drawing.Point(0, 49);
            code.Name = "code";
            code.Size = new System.Drawing.Size(317, 251);
            code.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            code.TabIndex = 0;
            // 
            // sourceTabs
            //
            sourceTabs.AllowTabMoving = true;
            // The shared controls page is what the Infragistics tab strip uses to host controls
            // common to all of its tabs.
            sourceTabs.Controls.Add(sharedControlsPage1);
            sourceTabs.Dock = System.Windows.Forms.DockStyle.Top;
            sourceTabs.Location = new System.Drawing.Point(0, 26);
            sourceTabs.Name = "sourceTabs";
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.BackColor = System.Drawing.Color.Yellow;
            // The selected source tab is drawn with a yellow background.
            sourceTabs.SelectedTabAppearance = appearance1;
            sourceTabs.Size = new System.Drawing.Size(317, 23);
            sourceTabs.TabIndex = 5;
            sourceTabs.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio;
            // Every code window built here routes its tab strip's mouse-down and selection-change
            // events to the same two form handlers.
            sourceTabs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sourceTabs_MouseDown);
            sourceTabs.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.sourceTabs_SelectedTabChanged);
            // 
            // dockableWindow7
            // 
            this.dockableWindow7.Controls.Add(codePanel);
            #endregion constructor

            // The panel is already parented to dockableWindow7 when returned, so each call adds
            // another panel there.
            return codePanel;
        }
        #endregion
    }
}
