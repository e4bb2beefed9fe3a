/*
 * Runs the commands picked from the project tree's context menu, reading the clicked tool's
 * caption to choose the command and its tag to find the target node. Captions starting with "as "
 * change a resource into another type. Every other caption is matched exactly in a switch, and
 * captions it doesn't list are ignored. Commands that edit the tree first take the debugger
 * offline and, if the Editor tab is showing, switch to the Project tab. They then reorder, move or
 * delete nodes, refresh logical names or numbering on the controller involved, and mark the
 * project edited with edited(true). Controller tools need a ControllerResource tag, and most of
 * them also need a non-empty Address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

using QuickBuilder.ProjectResources;
using QuickBuilder.Util;

namespace QuickBuilder
{
	public partial class QBMain: System.Windows.Forms.Form {
		/// <summary>
		/// The caption chooses the command, and the tag carries the target node, except for
		/// coercion, where the tag is an object array. Nothing is returned, and each command
		/// finishes its own refresh and edited marking.
		/// </summary>
		private void resource_menu(object sender, ToolClickEventArgs e) {
			string caption = e.Tool.SharedProps.Caption;
			object tag = e.Tool.SharedProps.Tag;

			// Coercion of a resource into another resource type, the tag holds the node and the target type.
			if (caption.StartsWith("as ")) {
				// For "as " captions the tag must be an object[] holding the node at index 0 and
				// the target Type at index 1, or the cast throws InvalidCastException.
				object[] coerceInfo = (object[])tag;
				ResourceObjectNode oldNode = coerceInfo[0] as ResourceObjectNode;
				Type newType = coerceInfo[1] as Type;
				ResourceObjectNode newNode = ResourceObjectNode.coerce(oldNode, newType);
				// When coerce returns null, the handler returns before edited is called, so the
				// project is not marked changed and the tree is left as it was.
				if (newNode == null) {
					return;
				}
				edited(true);
				// The root controller and the parent folder are read while oldNode is still in the
				// tree, because the removal below detaches it from its parent.
				ControllerResource rootController = oldNode.RootController;
				ResourceNode oldFolder = oldNode.Parent as ResourceNode;
				if (oldFolder != null) {
					oldFolder.Nodes.Remove(oldNode);
				}
				// Without a root controller, the new node goes back into the folder the old node
				// came from. Otherwise the controller chooses the folder for the new type. If no
				// folder results, the new node is not placed anywhere.
				ResourceNode newFolder = (rootController == null) ? oldFolder : rootController.getFolderForNewlyDefined(newNode);
				if (newFolder != null) {
					newFolder.Nodes.Add(newNode);
					ViewManager.addProxyNode(newNode);
					BringIntoView(newNode);
				}
				return;
			}

			switch (caption) {
				case "Move Up": {
					offlineDebugger();
					// Only the Editor tab is swapped for the Project tab, and any other selected
					// tab stays as it is.
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					// The controller and module branches each return once they have run, so a
					// matching tag is handled by one branch only.
					if (tag is ControllerResource) {
						ControllerResource controller = (ControllerResource)tag;
						ResourceNode parent = (ResourceNode)controller.Parent;
						int index = controller.Index;
						parent.Nodes.Remove(controller);
						// Remove runs before Insert. For example, a node at index 2 is removed and
						// put back at 1, which swaps it with the sibling above it. The parent is
						// then cast to ControllerResource so that its children's logical names are
						// refreshed.
						parent.Nodes.Insert(index - 1, controller);
						((ControllerResource)parent).updateLogicalNames(false, (object)null);
						edited(true);
						return;
					}
					if (tag is ModuleResource) {
						ModuleResource module = (ModuleResource)tag;
						ResourceNode parent = (ResourceNode)module.Parent;
						int index = module.Index;
						parent.Nodes.Remove(module);
						parent.Nodes.Insert(index - 1, module);
						// A module asks its parent to refresh logical names, passing true, whereas
						// moved controllers refresh their parent with false.
						module.updateParentLogicalNames(true, null);
						edited(true);
						return;
					}
					if (tag is ResourceObjectNode) {
						ResourceObjectNode resObj = (ResourceObjectNode)tag;
						ResourceNode parent = (ResourceNode)resObj.Parent;
						int index = resObj.Index;
						parent.Nodes.Remove(resObj);
						parent.Nodes.Insert(index - 1, resObj);
						// The moved node itself is passed, and the call renumbers the collection
						// it sits in.
						ResourceObjectNode.renumberParentCollection((ResourceNode)resObj);
						edited(true);
					}
					break;
				}
				case "Move Down": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					if (tag is ControllerResource) {
						ControllerResource controller = (ControllerResource)tag;
						ResourceNode parent = (ResourceNode)controller.Parent;
						int index = controller.Index;
						parent.Nodes.Remove(controller);
						// Because removing the node shifts later siblings down, index + 1 lands
						// after the next sibling. For example, a node at 2 is removed, the old
						// node 3 becomes 2, and inserting at 3 puts the moved node after it.
						parent.Nodes.Insert(index + 1, controller);
						((ControllerResource)parent).updateLogicalNames(false, (object)null);
						edited(true);
						return;
					}
					if (tag is ModuleResource) {
						ModuleResource module = (ModuleResource)tag;
						ResourceNode parent = (ResourceNode)module.Parent;
						int index = module.Index;
						parent.Nodes.Remove(module);
						parent.Nodes.Insert(index + 1, module);
						module.updateParentLogicalNames(true, null);
						edited(true);
						return;
					}
					if (tag is ResourceObjectNode) {
						ResourceObjectNode resObj = (ResourceObjectNode)tag;
						ResourceNode parent = (ResourceNode)resObj.Parent;
						int index = resObj.Index;
						parent.Nodes.Remove(resObj);
						parent.Nodes.Insert(index + 1, resObj);
						ResourceObjectNode.renumberParentCollection((ResourceNode)resObj);
						edited(true);
					}
					break;
				}
				case "Unassign": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					if (tag is ModuleResource) {
						ModuleResource module = (ModuleResource)tag;
						// Unassigning a module needs its root controller, whose unassigned folder
						// receives the module. With no root controller the command does nothing.
						ControllerResource rootController = module.getRootController();
						if (rootController == null) {
							return;
						}
						module.handleUnassign(rootController.unassigned, false);
						edited(true);
					}
					if (tag is ResourceObjectNode) {
						edited(true);
						ResourceObjectNode.objUnassign((ResourceObjectNode)tag);
						edited(true);
					}
					break;
				}
				case "Rename": {
					// The project is marked edited before renaming starts. The label is reset to
					// FriendlyName so that editing begins from the friendly name rather than the
					// displayed text.
					edited(true);
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					ResourceNode renamed = tag as ResourceNode;
					renamed.Text = renamed.FriendlyName;
					renamed.BeginEdit();
					break;
				}
				case "Publish": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					ControllerResource controller = tag as ControllerResource;
					if (controller == null) {
						return;
					}
					// The controller is identified to PublishAndRun by its ToString text. The
					// status line is then cleared, and DoEvents processes pending window messages
					// before the handler returns.
					QBProject.Instance.PublishAndRun(controller.ToString());
					MainForm.setStatusMessage("");
					Application.DoEvents();
					break;
				}
				case "ECAT Slave Mapping Utility": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null) {
						return;
					}
					// the utilities keep their files in the project's folder
					if (QBProject.Instance.ProjectName == null) {
						Error("The EtherCAT slave utilities need a saved project.\nPlease save the project and try again.");
						return;
					}
					// The mapping view is shown modelessly, so the handler returns at once while
					// the window stays open. The ESI creation case below works the same way.
					ECATSlaveMapView mapView = new ECATSlaveMapView(controller);
					mapView.Show();
					break;
				}
				case "ECAT Slave ESI Creation": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null) {
						return;
					}
					// the utilities keep their files in the project's folder
					if (QBProject.Instance.ProjectName == null) {
						Error("The EtherCAT slave utilities need a saved project.\nPlease save the project and try again.");
						return;
					}
					ECATSlaveEsiCreation esiCreation = new ECATSlaveEsiCreation(controller);
					esiCreation.Show();
					break;
				}
				case "De-Select ECAT Slave Resource References": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					// The confirmation comes before the tag and Address checks, so a confirmed
					// request does nothing for a non-controller tag or a controller with no
					// address.
					if (getYesNo("Are you sure you want to de-select all EtherCAT Slave resource references?\n(Note: this action can not be undone)") == DialogResult.No) {
						return;
					}
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					controller.RemoveEtherCAT_Slave_References();
					break;
				}
				case "Delete Unreferenced": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					// The dialog is pre-filled with "*" and returns the user's text through ref.
					// "*" selects every unreferenced symbol. Any other text is compared to
					// FriendlyName with StartsWith, which is case-sensitive, so "Tmp" matches
					// "TmpSpeed" but not "tmpSpeed".
					string prefix = "*";
					DialogResult answer = ShowInputDialog("Unreferenced Deletion: Enter '*' for all or start of Symbol name", ref prefix);
					if (answer == DialogResult.Cancel) {
						return;
					}
					if (prefix.Equals("*")) {
						answer = getYesNo("Are you sure you want to delete all unreferenced symbols?\n(Note: this action can not be undone)");
					} else {
						answer = getYesNo("Are you sure you want to delete unreferenced symbols starting with '" + prefix + "'?\n(Note: this action can not be undone)");
					}
					if (answer == DialogResult.No) {
						return;
					}

					// This keeps the root controller of the most recently deleted symbol. Only
					// that controller has its logical names refreshed at the end, and if nothing
					// is deleted it stays null and no refresh runs.
					ControllerResource lastController = null;
					// An UnassignedFolder tag is tested first, and it deletes from that folder's
					// own collection. Folder tags named "Variables", "XVars", "NVariables" or
					// "PIDs" instead scan the whole project's ResourceRoot collection and filter
					// by type.
					if (tag is UnassignedFolder) {
						foreach (ResourceObjectNode resObj in (tag as UnassignedFolder).ResObjCollection) {
							if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
								lastController = resObj.RootController;
								ResourceObjectNode.objDelete(resObj, true);
							}
						}
					} else if ((tag as ResourceNode).Text.Equals("Variables")) {
						foreach (ResourceObjectNode resObj in QBProject.Instance.ResourceRoot.ResObjCollection) {
							if (resObj is Variable) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
							}
						}
					} else if ((tag as ResourceNode).Text.Equals("XVars")) {
						foreach (ResourceObjectNode resObj in QBProject.Instance.ResourceRoot.ResObjCollection) {
							if (resObj is XVar) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
							}
						}
					} else if ((tag as ResourceNode).Text.Equals("NVariables")) {
						foreach (ResourceObjectNode resObj in QBProject.Instance.ResourceRoot.ResObjCollection) {
							if (resObj is NVVariable) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
							}
						}
					} else if ((tag as ResourceNode).Text.Equals("PIDs")) {
						foreach (ResourceObjectNode resObj in QBProject.Instance.ResourceRoot.ResObjCollection) {
							if (resObj is PID) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
							}
						}
					} else if (tag is ControllerResource) {
						foreach (ResourceObjectNode resObj in QBProject.Instance.ResourceRoot.ResObjCollection) {
							// A controller tag sweeps the whole ResourceRoot collection, not only
							// this controller's symbols. It covers variables, NVVariables, XVars,
							// PIDs, undefined resources and anything in an unassigned folder.
							if (resObj is Variable || resObj is NVVariable || resObj is XVar || resObj is PID || resObj.IsInUnassigned || resObj is UndefinedResource) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
							}
						}
					} else {
						// Names are refreshed inside the loop, and this branch returns before the
						// shared refresh below.
						if ((tag as ResourceNode).Text.Equals("Unassigned")) {
							// Only a node whose text is "Unassigned" deletes anything here, and it
							// uses the project-level UnassignedResources. edited is called for
							// every item visited, so a non-empty folder marks the project edited
							// even when nothing matches. Any other tag returns without changes.
							foreach (ResourceObjectNode resObj in QBProject.Instance.UnassignedResources.ResObjCollection) {
								if (!resObj.HasReferences && (prefix.Equals("*") || resObj.FriendlyName.StartsWith(prefix))) {
									lastController = resObj.RootController;
									ResourceObjectNode.objDelete(resObj, true);
								}
								edited(true);
								if (lastController != null) {
									lastController.updateLogicalNames(false, (object)null);
								}
							}
						}
						return;
					}
					// This is the shared ending for the typed folder branches and the controller
					// branch.
					edited(true);
					if (lastController != null) {
						lastController.updateLogicalNames(false, (object)null);
					}
					break;
				}
				case "Delete": {
					offlineDebugger();
					if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor")) {
						edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
					}
					if (tag is ControllerResource) {
						ControllerResource controller = (ControllerResource)tag;
						// The parent controller is captured before handleDelete runs. Its logical
						// names are refreshed whether or not the user confirmed the deletion.
						ControllerResource parentController = controller.Parent as ControllerResource;
						if (getYesNo("Are you sure you want to delete: '" + controller.Text + "' ?\n(Note: this action can not be undone)") == DialogResult.Yes) {
							controller.handleDelete();
							edited(true);
						}
						if (parentController == null) {
							return;
						}
						parentController.updateLogicalNames(false, (object)null);
					}
					if (tag is ModuleResource) {
						ModuleResource module = (ModuleResource)tag;
						// Module deletion needs a root controller before the user is even asked.
						// The controller is selected first, the module is deleted with the
						// controller's unassigned folder passed along, and then the controller's
						// names are rebuilt with true.
						ControllerResource rootController = module.getRootController();
						if (rootController == null) {
							return;
						}
						if (getYesNo("Are you sure you want to delete: '" + module.Text + "' ?\n(Note: this action can not be undone)") == DialogResult.No) {
							return;
						}
						handleSelect(rootController);
						module.handleDelete(true, rootController.unassigned);
						rootController.updateLogicalNames(true, (object)null);
						// When the root controller is nested under another controller, that
						// parent's base logical names are refreshed as well.
						if (rootController.Parent is ControllerResource) {
							(rootController.Parent as ControllerResource).updateBaseLogicalNames();
						}
						edited(true);
					}
					if (tag is ResourceObjectNode) {
						// A resource object is deleted without confirmation. Its root controller
						// is read beforehand so its logical names can be refreshed after the node
						// is gone.
						ResourceObjectNode resObj = (ResourceObjectNode)tag;
						ControllerResource rootController = resObj.RootController;
						ResourceObjectNode.objDelete(resObj, true);
						edited(true);
						if (rootController == null) {
							return;
						}
						rootController.updateLogicalNames(false, (object)null);
					}
					break;
				}
				case "Verify Project": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					// Verify Project calls VerifyProject with (true, false). Status/Control,
					// QuickScope and QuickView call it with (false, true) and open their window
					// only when it returns true.
					controller.VerifyProject(true, false);
					break;
				}
				case "Telnet": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					Process telnet = new Process();
					try {
						telnet.EnableRaisingEvents = false;
						telnet.StartInfo.FileName = "telnet";
						// Any quotes are stripped from the address, which is then wrapped in
						// quotes so telnet receives it as a single argument.
						telnet.StartInfo.Arguments = "\"" + controller.Address.Replace("\"", "") + "\"";
						// Start returns false when no new process was started, which is reported
						// as an error. Launch failures arrive as exceptions, and on a 64-bit OS
						// they are shown as information with a hint instead of as an error.
						if (!telnet.Start()) {
							Error("Could not start telnet, check if installed.");
						}
					} catch (Exception ex) {
						if (WinInfo.Is64BitOperatingSystem()) {
							Info("Windows x64 does not have a 32 bit version of telnet installed, copy one from x32 installation to C:\\Windows\\SysWOW64 or use command prompt and enter 'telnet ipaddress'\nError: " + ex.ToString());
						} else {
							Error("Could not start telnet, check if installed:\n" + ex.ToString());
						}
					}
					break;
				}
				case "Status/Control": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					if (!controller.VerifyProject(false, true)) {
						return;
					}
					controller.openStatusAndConfigure();
					break;
				}
				case "Controller Explorer": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					controller.openControllerExplorer(false, 0, 0);
					break;
				}
				case "EtherCAT Explorer": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					controller.openEtherCATExplorer();
					break;
				}
				case "BACnet Explorer": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					controller.openBACnetExplorer();
					break;
				}
				case "QuickScope": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					if (!controller.VerifyProject(false, true)) {
						return;
					}
					// The scope window is owned by this form through Show(this) and opens on the
					// controller's address.
					new QuickScope.QBQuickScope() { initialController = controller.Address }.Show(this);
					break;
				}
				case "QuickView": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					if (!controller.VerifyProject(false, true)) {
						return;
					}
					// QuickView also takes its refresh interval from the controller's
					// Timeout_DEBUG_WINDOW setting.
					new QuickScope.QBQuickView() { initialController = controller.Address, timerInterval = controller.Timeout_DEBUG_WINDOW }.Show(this);
					break;
				}
				case "View Symbol/Reg Assignments": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null) {
						return;
					}
					// Three separate error messages, numbered (1) to (3), tell apart a null symbol
					// name, an empty symbol name and a missing file.
					if (controller.SYMName == null) {
						Error("No symbol file exists, must successfully translate first (1).");
						return;
					}
					if (controller.SYMName.Length == 0) {
						Error("No symbol file exists, must successfully translate first (2).");
						return;
					}
					string projectName = QBProject.Instance.ProjectName;
					if (projectName == null || projectName.Length <= 0) {
						return;
					}
					FileInfo projectFile = new FileInfo(projectName);
					// The project file name without its extension names the output folder. For
					// example, C:\P\Plant.qbp gives Plant, so the symbol file is looked for in
					// C:\P\Plant\<controller FriendlyName>\. CreateSubdirectory creates folders
					// that are missing and accepts ones that already exist.
					string projectBase = projectFile.Name.Substring(0, projectFile.Name.Length - projectFile.Extension.Length);
					DirectoryInfo outputDir = projectFile.Directory.CreateSubdirectory(projectBase);
					if (outputDir == null) {
						return;
					}
					outputDir = projectFile.Directory.CreateSubdirectory(projectBase + Path.DirectorySeparatorChar + controller.FriendlyName);
					if (outputDir == null) {
						return;
					}
					string outputPath = outputDir.FullName + Path.DirectorySeparatorChar;
					if (File.Exists(outputPath + "\\" + controller.SYMName)) {
						// The viewer is owned by MainForm and opens outputPath joined with
						// SYMName.
						QBTextEd symbolView = new QBTextEd(outputPath + controller.SYMName, "Symbol to Register Assignments: " + controller.SYMName, true);
						symbolView.Show(MainForm);
						return;
					}
					Error("No symbol file exists, must successfully translate first (3).");
					break;
				}
				case "Editor - Online": {
					ControllerResource controller = tag as ControllerResource;
					if (controller == null || String.IsNullOrEmpty(controller.Address)) {
						return;
					}
					// Online editing needs a controller with an address, while offline editing
					// only needs the tag to be a controller.
					onlineDebugger(controller);
					break;
				}
				case "Editor - Offline": {
					if (tag is ControllerResource) {
						offlineDebugger();
					}
					break;
				}
				case "Tune": {
					// Tune only acts on an Axis node, which opens its own tuning window.
					if (tag is Axis) {
						(tag as Axis).openTuningWindow();
					}
					break;
				}
				// Captions not listed above are ignored.
				default:
					return;
			}
		}
	}
}
