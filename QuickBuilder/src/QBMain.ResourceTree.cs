using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Northwoods.Go;
using Northwoods.Go.Layout;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using LorsaLia;
using QuickScope;
using QuickBuilder.ProjectResources;
using QuickBuilder.Project;
using QuickBuilder.Util;

namespace QuickBuilder
{
	/// <summary>
	/// Main Form for quickbuilder application.
	/// </summary>
	/// <remarks>
	/// The form is composed of a menu and toolbars, property grid, resource tree view and project / page tab view on the left,
	/// and message views on the bottom.
	/// </remarks>
	public partial class QBMain : Form
	{
		#region Popup Menu Creation - making sure only valid objects are included and they are in good order
		//creates sub-menu items for assign, move & exchange, if the result is not empty based on the project object passed in so all items have the same base (i.e. CPU)
		private SmartPMI createObjectMenu(SmartCM mgr, string text, string cmd, ResourceNode node, bool onlyUnassigned, bool onlyAssigned, ResourceNode con, Type desiredType)
		{
			SmartPMI ret = new SmartPMI(text);
			
			//first we try to find the desired controllers -- the object's current controller(s) and/or one of the Global Objects Controllers
			//then we loop through each controller/module finding those that are:
			// -- same class of object, NOT node
			// -- in the correct assignment status

			//structure to collect ALL possible valid targets
			Hashtable h = new Hashtable();
			// Hashtables serve as sets, so an object reached twice is listed once. The layout is
			// controller -> object, or controller -> module -> object.
			ArrayList al = new ArrayList();
			ResourceNode[] nodes;
			if(text.Equals("Assign To") == true){
				nodes = ViewManager.getAllNodes( con == null ? new ResourceNode[]{ QBProject.Instance.Controllers, QBProject.Instance.UnassignedResources}:new ResourceNode[]{con}, desiredType == null? node.GetType():desiredType, 1);
			}
			else{
				nodes = ViewManager.getAllNodes( con == null ? new ResourceNode[]{ QBProject.Instance.Controllers, QBProject.Instance.UnassignedResources}:new ResourceNode[]{con}, desiredType == null? node.GetType():desiredType);
			}
			foreach(ResourceNode tnode in nodes){
				//Determine is object meets all criteria
				if( (tnode is ResourceObjectNode) && !tnode.Equals(node) && !(tnode is UndefinedResource) ) {
					ResourceObjectNode ro = (ResourceObjectNode) tnode;
					// onlyAssigned drops unassigned objects and onlyUnassigned drops assigned
					// ones. With both false, everything passes.
					if(!(ro.IsUnassigned && onlyAssigned) && !(!ro.IsUnassigned && onlyUnassigned)){
						//now collect it based on where it is
						if(ro.Parent.Equals(QBProject.Instance.UnassignedResources)){
							al.Add(ro);
						}else if( (ro.Parent is Folder) ){
							// Objects whose parent is a Folder are never offered as targets.
							continue;
						}else if( (ro.Parent is ControllerResource) ){
							if (h[ro.Parent] == null){
								Hashtable h2 = new Hashtable();
								h[ro.Parent] = h2;
								h2[ro] = ro;
							}else{
								((Hashtable)(h[ro.Parent]))[ro] = ro;
							}
						}else if( (ro.Parent is ModuleResource) ){
							// A new controller entry is seeded with an empty table for this
							// module, so the check below always finds it and adds the object
							// through the else branch.
							if ( h[ro.Parent.Parent] == null){
								Hashtable h3 = new Hashtable();
								h[ro.Parent.Parent] = h3;
								h3[ro.Parent] = new Hashtable();
							}
							if ( ((Hashtable)h[ro.Parent.Parent])[ro.Parent] == null){
								Hashtable h2 = new Hashtable();
								((Hashtable)h[ro.Parent.Parent])[ro.Parent] = h2;
								h2[ro] = ro;
							}else{
								((Hashtable)(((Hashtable)(h[ro.Parent.Parent]))[ro.Parent]))[ro] = ro;
							}
						}
					}
				}
			}

			//now we have collected all those possible, so we create our menus
			//all unassigned, or all assigned, with a single controller, or split by controller & module, doesn't matter we just build and add as appropriate
			// we sort when we do the add sorted
			//every menu also has an icon for type processing: Tool.SharedProps.AppearancesSmall.Appearance.Image = node.Override.NodeAppearance.Image;
			//every leaf needs a command name along with suffix for "New" items: Tool.SharedProps.Tag = X;
			//every leaf item needs to congifure which objects it's for: new object[]{ cmd, node, tnode }
			//every leaf needs to know which manager to invoke: Tool.ToolClick += new ToolClickEventHandler( x );
			
			foreach(ControllerResource cr in h.Keys){

				SmartPMI crmi = new SmartPMI(cr.Text);
				crmi.SharedProps.AppearancesSmall.Appearance.Image = (int)cr.Override.NodeAppearance.Image;

				// Module keys map to a nested table of their objects, while object keys map to
				// themselves, so modules are tested first and get their own submenu level.
				foreach(object o in ((Hashtable)h[cr]).Keys){
					if(o is ModuleResource){
						SmartPMI mr = new SmartPMI(((ModuleResource)o).Text);
						mr.SharedProps.AppearancesSmall.Appearance.Image = (int)((ModuleResource)o).Override.NodeAppearance.Image;
						Hashtable mmh = (Hashtable)((Hashtable)h[cr])[o];
						foreach(ResourceObjectNode item in mmh.Keys){
							SmartMI mi = new SmartMI( item.Text );
							mi.SharedProps.AppearancesSmall.Appearance.Image = (int)item.Override.NodeAppearance.Image;
							// handle_AssignMoveExchange reads this Tag as command, source node,
							// target.
							mi.SharedProps.Tag = new object[] { cmd, node, item };
							mi.ToolClick += new ToolClickEventHandler( handle_AssignMoveExchange );
							mr.AddSorted(mgr, mi);
						}
						crmi.AddSorted(mgr, mr);
					}else if(o is ResourceObjectNode){
						ResourceObjectNode item = (ResourceObjectNode) o;
						SmartMI mi = new SmartMI(item.Text);
						mi.SharedProps.AppearancesSmall.Appearance.Image = (int)item.Override.NodeAppearance.Image;
						mi.SharedProps.Tag = new object[] { cmd, node, item };
						mi.ToolClick += new ToolClickEventHandler( handle_AssignMoveExchange );
						crmi.AddSorted(mgr, mi);
					}
				}

				// With a fixed controller the controller level is dropped and its items go
				// straight into the returned menu.
				if(con == null)
					ret.AddSorted(mgr, crmi);
				else{
					foreach (ToolBase x in crmi.Tools){
						ret.AddSorted(mgr, x);
					}
				}
				
			}
			
			// The unassigned submenu appears only when at least one unassigned target was found.
			// It is added with Add, not AddSorted.
			if(al.Count > 0){
				SmartPMI inv = new SmartPMI(QBProject.Instance.UnassignedResources.Text);
				inv.SharedProps.AppearancesSmall.Appearance.Image = (int)QBProject.Instance.UnassignedResources.Override.NodeAppearance.Image;
				foreach(ResourceObjectNode item in al){
					SmartMI mi = new SmartMI(item.Text);
					mi.SharedProps.AppearancesSmall.Appearance.Image = (int)item.Override.NodeAppearance.Image;
					mi.SharedProps.Tag = new object[] { cmd, node, item };
					mi.ToolClick += new ToolClickEventHandler( handle_AssignMoveExchange );
					inv.AddSorted(mgr, mi);
				}
				ret.Add(inv);
			}

			return ret;
		}
		#endregion

		#region ToolBar Events
		private void resNew(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			edited(true);
			// Tag holds the new node first and the node it is added to second.
			ResourceNode sourceNode = (e.Tool.SharedProps.Tag as ResourceNode[])[0];
			ResourceNode targNode = (e.Tool.SharedProps.Tag as ResourceNode[])[1];

			if(targNode == QBProject.Instance.Controllers){
				targNode.Nodes.Add(sourceNode);
				((ControllerResource)sourceNode).createFolders();
				ViewManager.addProxyNodes(((ControllerResource)sourceNode));
			}
			if(targNode is ControllerResource)
			{
				ProgressWindow pw = null;
				if(sourceNode is ModuleResource)
				{
					int c = ((ModuleResource)sourceNode).getTotalIO();
					// A type 110 module with no I/O gets the network module dialog. Cancelling, or
					// leaving it with zero I/O, returns before the module is inserted into the
					// tree.
					if(c == 0 && sourceNode.type == 110){
						//its an EtherCAT module that didn't get configured, maybe they did by accident or poking around, but we have to abort.
						EtherCATModule t = new EtherCATModule((ModuleResource)sourceNode);
						t.Text = "Network Module " + sourceNode.Text;
						t.StartPosition = FormStartPosition.CenterScreen;
						if(t.ShowDialog(MainForm) == DialogResult.Cancel){
							//didn't configure the module in the alloted time
							return;
						}
						// The count is read again because the dialog can change the module's I/O.
						c = ((ModuleResource)sourceNode).getTotalIO();
						if(c == 0){
							//still not configured, abort
							return;
						}
					}
					// The module goes into the tree before createObjects builds its points under
					// the controller.
					targNode.Nodes.Insert(((ControllerResource)targNode).findInsertLocation(sourceNode), sourceNode);
					// The progress window appears only above 100 I/O points.
					if(c > 100){
						pw = new ProgressWindow("Please wait, creating module...",false,null);
						pw.StartPosition = FormStartPosition.Manual;
						Rectangle g = MainForm.projView.Parent.Bounds;
						Screen s = Screen.PrimaryScreen;
						// The window is centred on the primary screen, then raised by its own
						// height. For a 1080 high screen and a 100 high window, Top = (1080-100)/2
						// - 100 = 390.
						pw.Left = (s.Bounds.Width - pw.Width)/2;
						pw.Top = (s.Bounds.Height-pw.Height)/2 - pw.Height;
						pw.Show();
					}
					((ModuleResource)sourceNode).createObjects((ControllerResource)targNode,pw,c);
				}else{
					targNode.Nodes.Insert(((ControllerResource)targNode).findInsertLocation(sourceNode), sourceNode);
				}
				//We added something else, finish the expansion setup (multiple levels)
				ViewManager.addProxyNodes(sourceNode);
				// The progress window stays open until proxy nodes for the new node are built.
				if(pw != null){
					pw.Close();
				}
			}
			
			//if we are adding a controller that's programmable, then we add an implicit home page to that controller -- not Expansion I/O boards
			if(sourceNode is ControllerResource && !((ControllerResource)sourceNode).isExpansion && ((ControllerResource)sourceNode).isProgrammable)
			{
				ControllerNode n = new ControllerNode((ControllerResource)sourceNode);
				QBProject.Instance.Pages.Nodes.Add(n);
				// The first page name starts with "page " and is made unique against n.
				SFCPageNode p = new SFCPageNode(NodeUtils.generateUniqueByKey("page ", n));
				n.Nodes.Add(p);
				n.Selected = true;
				n.BringIntoView();
				// The page is selected after its controller node, so the page ends up shown.
				p.Selected = true;
				p.BringIntoView();
			}

			BringIntoView(sourceNode);
		}
		
		private void gridmi_Click(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			ControllerResource n = e.Tool.SharedProps.Tag as ControllerResource;
			if(n == null){
				return;
			}
			n.gridv.Show(QBMain.MainForm);
		}
		#endregion
		
		#region Working With Toolbar/Property Grid Events
		private void resTree_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
		{
			SelectedNodesCollection col = resTree.SelectedNodes;
			// With no selection or more than one node selected, the property grid is cleared.
			if(col.Count == 1){
				handleSelect(col[0]);
			}else{
				handleSelect(null);
			}
		}
		
		private void handleSelect(UltraTreeNode node)
		{
			// The root, controller and unassigned group nodes have no editable properties.
			if (node == null || node == QBProject.Instance.ResourceRoot || node == QBProject.Instance.Controllers || node == QBProject.Instance.UnassignedResources){
				props.SelectedObject = null;
				return;
			}
			if (node is ResourceNode){
				ResourceNode rn = (ResourceNode) node;
				// beforeSelect runs before ptbl is handed to the grid.
				rn.beforeSelect();
				props.SelectedObject = rn.ptbl;
				return;
			}
			if (node is ProxyResouceNode){
				ProxyResouceNode p = (ProxyResouceNode) node;
				// A proxy shows the properties of the node it stands for.
				props.SelectedObject = p.node.ptbl;
				return;
			}
			props.SelectedObject = null;
		}
		#endregion
		
		#region Working With Tree Events
		private void resTree_AfterLabelEdit(object sender, Infragistics.Win.UltraWinTree.NodeEventArgs e)
		{
			// The project is marked edited even when the name ends up unchanged.
			edited(true);
			//this is indicating the edit was finished and is OK (not cancelled)
			UltraTreeNode n = e.TreeNode;
			if(n is ProxyResouceNode)
			{
				// Renaming a proxy renames the object it stands for.
				ResourceObjectNode ro = (ResourceObjectNode)((ProxyResouceNode)n).node;
				afterLabelEdit(n.Text, ro);
			}else if(n is ResourceObjectNode){
				afterLabelEdit(n.Text, n as ResourceObjectNode);
			}
		}

		private void afterLabelEdit(string newname, ResourceObjectNode ro)
		{
			if(newname != ro.FriendlyName)
			{
				string s;
				if(!ro.nameOK(newname, out s)){
					Info(s);
					// A rejected name is reported and updateFN puts the friendly name back on the
					// node.
					ro.updateFN();
				}else{
					ro.FriendlyName = newname;
				}
			}else{
				ro.updateFN();
			}
			BringIntoView(ro);
		}
		#endregion
	}	
	
}
