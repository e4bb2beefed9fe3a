/*
 * Handles mouse input on the resource tree. A left press stores its point in resTreeMDP, so
 * resTree_MouseDown must run before resTree_MouseMove can use it. Moving past the drag threshold
 * then drags the active resource object, and resTree_QueryContinueDrag cancels that drag once the
 * pointer reaches the form's edges. A right press selects the node under the pointer and builds a
 * context menu for that node's kind. Menu items carry their target in SharedProps.Tag, and their
 * clicks go to resource_menu, resNew or gridmi_Click. Resource objects, including those behind
 * proxy nodes, get their menu from handleContextMenuForResObj.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorsaLia;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.ProjectResources;
using QuickBuilder.Util;
using C1.C1Report;
using Action = System.Action;
using CTApplicationLogging;


namespace QuickBuilder
{
    public partial class QBMain: Form
    {
        /// <summary>
        /// Starts a drag once the pointer, with the left button held, leaves a rectangle of DragSize
        /// centred on the press point: with a 4x4 drag size and a press at (100,50) it spans
        /// (98,48) to (102,52).
        /// </summary>
        private void resTree_MouseMove(object sender, MouseEventArgs e)
        {
            // Only left-button moves can start a drag. resTreeMDP holds the client-coordinate
            // point stored by the last left press in resTree_MouseDown.
            if (e.Button == MouseButtons.Left)
            {
                Point pt2 = new Point(e.X, e.Y);
                Rectangle rect = new Rectangle(resTreeMDP, SystemInformation.DragSize);
                rect.X -= SystemInformation.DragSize.Width / 2;
                rect.Y -= SystemInformation.DragSize.Height / 2;

                if (!rect.Contains(pt2))
                {
                    // The test uses the press point, not the current point, so pressing on empty
                    // space and dragging onto a node starts nothing. The dragged object is
                    // ActiveNode, not the node at the press point, and only ResourceObjectNode
                    // instances are dragged.
                    if (resTree.GetNodeFromPoint(resTreeMDP) != null)
                    {
                        if (resTree.ActiveNode is ResourceObjectNode)
                            resTree.DoDragDrop(resTree.ActiveNode as ResourceObjectNode, DragDropEffects.All);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels an ongoing drag once the pointer sits on or outside the form's desktop bounds.
        /// The pointer is first shifted by the working area's origin. For example, with the working
        /// area at (0,0) and a form spanning Left 200 to Right 800, X = 200 cancels because the
        /// test is inclusive, while X = 201 lets the drag continue.
        /// </summary>
        private void resTree_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            UltraTree t = sender as UltraTree;
            // If the sender is not an UltraTree, e.Action is left untouched and the drag goes on.
            if (t != null)
            {
                Form f = t.FindForm();
                // A tree not hosted on a form cannot be bounds-checked, so the drag is left as it
                // is.
                if (f == null)
                    return;

                Point desktop = SystemInformation.WorkingArea.Location;
                if (Control.MousePosition.X - desktop.X <= f.DesktopBounds.Left ||
                    Control.MousePosition.X - desktop.X >= f.DesktopBounds.Right ||
                    Control.MousePosition.Y - desktop.Y <= f.DesktopBounds.Top ||
                    Control.MousePosition.Y - desktop.Y >= f.DesktopBounds.Bottom)
                    e.Action = DragAction.Cancel;
            }
        }

        private void resTree_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Stores the press point for resTree_MouseMove and returns, so none of the
                // right-button menu code runs for a left press.
                resTreeMDP = new Point(e.X, e.Y);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                // Clicking empty tree space shows no menu.
                UltraTreeNode n = resTree.GetNodeFromPoint(new Point(e.X, e.Y));
                if (n == null)
                    return;

                // The node is selected before any menu is built, so the clicked node is
                // highlighted even for the root and for empty folders that then get no menu.
                n.Selected = true;
                // The resource root never gets a context menu.
                if (n == QBProject.Instance.ResourceRoot)
                    return;

                if (n == QBProject.Instance.Controllers)
                {
                    // Picks top-level rows (parent 0) with a type above 2 as choices for a new
                    // controller, sorted by resource and then descr. Each becomes a "New" entry
                    // captioned like "X (Y)" for resource X and description Y.
                    string filter = "([parent] = 0)";
                    filter += " and (type > 2)";

                    DS_ResTbl.restblRow[] ds = GlobalData.getRowsbyFilter(filter, "[resource] asc, [descr] asc");
                    SmartCM cm = new SmartCM(resIL);
                    SmartPMI pmi = new SmartPMI("New", 41);
                    cm.Add(pmi);
                    foreach (DS_ResTbl.restblRow row in ds)
                    {
                        string txt = row.resource + " (" + row.descr + ")";
                        // Each entry carries a fresh ControllerResource built from the row id.
                        // resNew receives it together with the Controllers node as its intended
                        // parent.
                        ControllerResource cr = new ControllerResource(row.id);
                        // Rows of type 6 preset the compiler to PC_Realtime7_0 and turn
                        // StoreSourceProject on before the node is offered.
                        if (row.type == 6) //realtime7.0
                        {
                            cr.Compiler = ControllerResource.compilerTypes.PC_Realtime7_0;
                            cr.StoreSourceProject = true;   //Realtime7_0 store source as default
                        }
                        resnodeMI mi = new resnodeMI(txt, cr, QBProject.Instance.Controllers);
                        mi.ToolClick += resNew;
                        pmi.Add(mi);
                    }

                    cm.Show(resTree, e.X, e.Y);
                    return;
                }

                if (n == QBProject.Instance.UnassignedResources)
                {
                    // An empty unassigned folder shows no menu at all; the handler just returns.
                    if (n.HasNodes)
                    {
                        SmartCM cm = new SmartCM(resIL);
                        ToolBase[] mis = new ToolBase[] { new SmartMI("Delete Unreferenced", 6) };

                        foreach (ToolBase mi in mis)
                        {
                            mi.ToolClick += resource_menu;
                            // The folder node itself goes in the Tag, so the "Delete Unreferenced"
                            // click in resource_menu knows which folder to act on.
                            mi.SharedProps.Tag = n;
                            mi.SharedProps.Enabled = true;
                        }
                        cm.AddRange(mis);
                        cm.Show(resTree, e.X, e.Y);
                    }
                    return;
                }

                // Folders are recognised by their ToString text, so renaming one of these nodes
                // would drop it from this branch. As above, an empty folder gets no menu.
                if (n is UnassignedFolder || n.ToString().Equals("Variables") || n.ToString().Equals("NVariables") ||
                    n.ToString().Equals("XVars") || n.ToString().Equals("PIDs"))
                {
                    if (n.HasNodes)
                    {
                        SmartCM cm = new SmartCM(resIL);
                        ToolBase[] mis = new ToolBase[] { new SmartMI("Delete Unreferenced", 6) };

                        foreach (ToolBase mi in mis)
                        {
                            mi.ToolClick += resource_menu;
                            mi.SharedProps.Tag = n;
                            mi.SharedProps.Enabled = true;
                        }
                        cm.AddRange(mis);
                        cm.Show(resTree, e.X, e.Y);
                    }
                    return;
                }

                if (n is ControllerResource)
                {
                    ControllerResource cr = n as ControllerResource;
                    // Candidate children are rows whose parent or altparent equals this
                    // controller's type number, sorted by resource and then descr.
                    string filter = "[parent] = " + cr.type + " or [altparent] = " + cr.type;
                    DS_ResTbl.restblRow[] ds = GlobalData.getRowsbyFilter(filter, "[resource] asc, [descr] asc");
                    SmartCM cm = new SmartCM(resIL);
                    SmartPMI pmi = new SmartPMI("New", 41);
                    SmartPMI aipmi = new SmartPMI("Analog Input", 20);
                    SmartPMI aopmi = new SmartPMI("Analog Output", 20);
                    SmartPMI dipmi = new SmartPMI("Digital Input", 20);
                    SmartPMI dopmi = new SmartPMI("Digital Output", 20);
                    SmartPMI oopmi = new SmartPMI("Other", 20);
                    oopmi.SharedProps.Enabled = false;
                    bool ptr = false;

                    cm.Add(pmi);
                    // A maxslots of 0 means no limit. Otherwise nothing is offered once the slots
                    // are full; for example, maxslots 4 with 4 child controllers leaves "New"
                    // empty, and it is then disabled further down.
                    if (cr.Controllers.Count < cr.maxslots || cr.maxslots == 0)
                    {
                        foreach (DS_ResTbl.restblRow row in ds)
                        {
                            string txt = row.resource + " (" + row.descr + ")";
                            // Row types above 100 are modules and are offered only when
                            // CanAddModule is true. Types at or below 100 are controllers and need
                            // CanAddController. Rows that fail their test are skipped.
                            if (row.type > 100)//module, not a standalone controller
                            {
                                if (cr.CanAddModule)
                                {
                                    //All modules are valid choices
                                }
                                else    //Not any type of module allowed to be added
                                {
                                    continue;   //Next module off the list
                                }
                            }
                            else if (!cr.CanAddController)  //Standalone controller, but not allowed to add controllers right now
                            {
                                continue;   //Next controller off the list
                            }
                            string rc = txt;
                            ResourceNode rn;
                            if (row.type <= 100)
                                rn = new ControllerResource(row.id);
                            else
                                rn = new ModuleResource(row.id);
                            // The menu item holds a new, unattached node of the matching class,
                            // with this controller as the parent passed to resNew.
                            resnodeMI mi = new resnodeMI(rc, rn, cr);
                            mi.ToolClick += resNew;

                            if (row.type > 100) 
                            {                             
                                // The category submenus are attached on the first module row only,
                                // so a controller with no module rows shows no category submenus.
                                // Controllers of type 7 get only "Other".
                                if (!ptr)  //first time pointer to module nodes
                                {
                                    ptr = true;
                                    if (cr.type == 7)
                                        pmi.Add(oopmi);
                                    else
                                    {
                                        pmi.Add(aipmi);
                                        pmi.Add(aopmi);
                                        pmi.Add(dipmi);
                                        pmi.Add(dopmi);
                                        pmi.Add(oopmi);
                                    }
                                        
                                }
                                // Sorting is by substring of the caption. A caption containing
                                // both "AI" and "DO" is added to two submenus, and nocat counts
                                // how many matched.
                                int nocat = 0;
                                if (mi.SharedProps.Caption.Contains("AI"))
                                {
                                    ++nocat;
                                    aipmi.Add(mi);
                                }
                                if (mi.SharedProps.Caption.Contains("AO"))
                                {
                                    ++nocat;
                                    aopmi.Add(mi);
                                }
                                if (mi.SharedProps.Caption.Contains("DI"))
                                {
                                    ++nocat;
                                    dipmi.Add(mi);
                                }
                                if (mi.SharedProps.Caption.Contains("DO"))
                                {
                                    ++nocat;
                                    dopmi.Add(mi);
                                }

                                // A module with no matching code goes under "Other", which starts
                                // disabled and is enabled only here.
                                if (nocat == 0)
                                {
                                    oopmi.Add(mi);
                                    oopmi.SharedProps.Enabled = true;
                                }
                            }
                            else {
                                pmi.Add(mi);
                            }
                        }
                    }
                    // Leaves an empty "New" submenu visible but disabled, rather than hiding it.
                    if (pmi.Count == 0)
                        pmi.Enabled = false;

                    // The grid view is not offered for expansion controllers.
                    if (!cr.isExpansion)
                    {
                        SmartMI smi = new SmartMI("Open resource grid view", 46);
                        smi.ToolClick += gridmi_Click;
                        smi.SharedProps.Tag = cr;
                        cm.Add(smi);
                    }

                    cm.Add(new SmartSMI());
                    SmartMI moveup = new SmartMI("Move Up", 4);
                    moveup.ToolClick += resource_menu;
                    moveup.SharedProps.Tag = n;
                    moveup.SharedProps.Enabled = cr.CanMoveUp;
                    cm.Add(moveup);

                    SmartMI movedown = new SmartMI("Move Down", 5);
                    movedown.ToolClick += resource_menu;
                    movedown.SharedProps.Tag = n;
                    movedown.SharedProps.Enabled = cr.CanMoveDown;
                    cm.Add(movedown);
                    cm.Add(new SmartSMI());

                    SmartMI publishmi = new SmartMI("Publish", 51);
                    publishmi.ToolClick += resource_menu;
                    publishmi.SharedProps.Tag = n;
                    // Publish needs both a non-empty Address and the main toolbar's "Publish and
                    // Run All" tool being enabled. The online tools below need only a non-empty
                    // Address.
                    if (cr.Address == null || cr.Address.Length == 0 || !utm.Tools["Publish and Run All"].SharedProps.Enabled)
                        publishmi.SharedProps.Enabled = false;
                    cm.Add(publishmi);

                    SmartMI verifymi = new SmartMI("Verify Project", 54);
                    verifymi.ToolClick += resource_menu;
                    verifymi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        verifymi.SharedProps.Enabled = false;
                    cm.Add(verifymi);

                    SmartMI telnetmi = new SmartMI("Telnet", 51);
                    telnetmi.ToolClick += resource_menu;
                    telnetmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        telnetmi.SharedProps.Enabled = false;
                    cm.Add(telnetmi);

                    SmartMI statusmi = new SmartMI("Status/Control", 53);
                    statusmi.ToolClick += resource_menu;
                    statusmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        statusmi.SharedProps.Enabled = false;
                    cm.Add(statusmi);

                    SmartMI ctxplrmi = new SmartMI("Controller Explorer", 54);
                    ctxplrmi.ToolClick += resource_menu;
                    ctxplrmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        ctxplrmi.SharedProps.Enabled = false;
                    cm.Add(ctxplrmi);

                    SmartMI bacexplrmi = new SmartMI("BACnet Explorer", 54);
                    bacexplrmi.ToolClick += resource_menu;
                    bacexplrmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        bacexplrmi.SharedProps.Enabled = false;
                    cm.Add(bacexplrmi);

                    SmartMI ecatplrmi = new SmartMI("EtherCAT Explorer", 54);
                    ecatplrmi.ToolClick += resource_menu;
                    ecatplrmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        ecatplrmi.SharedProps.Enabled = false;
                    cm.Add(ecatplrmi);

                    // Only one of the two editor items appears. With no online controller the
                    // Online item is shown, gated by Address; once onlineControllerResource is
                    // set, the Offline item is shown instead, enabled whatever this controller's
                    // address.
                    if (onlineControllerResource == null) //no existing online ctrlr
                    {
                        SmartMI editorOnlinemi = new SmartMI("Editor - Online", 58);
                        editorOnlinemi.ToolClick += resource_menu;
                        editorOnlinemi.SharedProps.Tag = n;
                        if (cr.Address == null || cr.Address.Length == 0)
                            editorOnlinemi.SharedProps.Enabled = false;
                        cm.Add(editorOnlinemi);
                    }
                    else
                    {
                        SmartMI editorOfflinemi = new SmartMI("Editor - Offline", 58);
                        editorOfflinemi.ToolClick += resource_menu;
                        editorOfflinemi.SharedProps.Tag = n;
                        editorOfflinemi.SharedProps.Enabled = true; //this is always enabled... when there's an online ctrlr
                        cm.Add(editorOfflinemi);
                    }

                    SmartMI scopemi = new SmartMI("QuickScope", 57);
                    scopemi.ToolClick += resource_menu;
                    scopemi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        scopemi.SharedProps.Enabled = false;
                    cm.Add(scopemi);

                    SmartMI viewmi = new SmartMI("QuickView", 58);
                    viewmi.ToolClick += resource_menu;
                    viewmi.SharedProps.Tag = n;
                    if (cr.Address == null || cr.Address.Length == 0)
                        viewmi.SharedProps.Enabled = false;
                    cm.Add(viewmi);

                    cm.Add(new SmartSMI());
                    
                    // The items from here to "Delete" are added with no enabling test in this
                    // handler.
                    SmartMI deletemi = new SmartMI("Delete Unreferenced", 6);
                    deletemi.ToolClick += resource_menu;
                    deletemi.SharedProps.Tag = n;
                    cm.Add(deletemi);
                    
                    SmartMI deselectmi = new SmartMI("De-Select ECAT Slave Resource References", 6);
                    deselectmi.ToolClick += resource_menu;
                    deselectmi.SharedProps.Tag = n;
                    cm.Add(deselectmi);

                    SmartMI ecatslavemappingutil = new SmartMI("ECAT Slave Mapping Utility", 54);
                    ecatslavemappingutil.ToolClick += resource_menu;
                    ecatslavemappingutil.SharedProps.Tag = n;
                    cm.Add(ecatslavemappingutil);

                    cm.Add(new SmartSMI());
                    
                    SmartMI ecatesixmltool = new SmartMI("ECAT Slave ESI Creation", 54);
                    ecatesixmltool.ToolClick += resource_menu;
                    ecatesixmltool.SharedProps.Tag = n;
                    cm.Add(ecatesixmltool);

                    cm.Add(new SmartSMI());

                    SmartMI remmi = new SmartMI("Delete", 6);
                    remmi.ToolClick += resource_menu;
                    remmi.SharedProps.Tag = n;
                    cm.Add(remmi);
                    
                    cm.Show(resTree, e.X, e.Y);
                    
                    return;
                }

                if (n is ModuleResource)
                {
                    ModuleResource mr = n as ModuleResource;
                    SmartCM cm = new SmartCM(resIL);
                    // Slot order matters, because the enabling below indexes the array: 0 is Move
                    // Up, 1 is Move Down and 2 is Unassign.
                    ToolBase[] mis = new ToolBase[] { new SmartMI("Move Up", 4), new SmartMI("Move Down", 5), new SmartMI("Unassign", 40), new SmartSMI(), new SmartMI("Delete", 6) };

                    foreach (ToolBase mi in mis)
                    {
                        mi.ToolClick += resource_menu;
                        mi.SharedProps.Tag = n;
                    }
                    // Move Up is disabled for the first module and Move Down for the last. For
                    // example, with getCount() 3 and getIndex() 2, only Move Down is disabled.
                    // Unassign is disabled when getAssignedCount() is 0.
                    if (mr.getIndex() == 0)
                        mis[0].SharedProps.Enabled = false;
                    if (mr.getIndex() == mr.getCount() - 1)
                        mis[1].SharedProps.Enabled = false;
                    if (mr.getAssignedCount() == 0)
                        mis[2].SharedProps.Enabled = false;

                    cm.AddRange(mis);
                    cm.Show(resTree, e.X, e.Y);
                    return;
                }

                if (n is ProxyResouceNode)
                {
                    // A proxy is swapped for the node it wraps, so the menu and its Tags act on
                    // the underlying resource object.
                    n = (n as ProxyResouceNode).node;
                }

                if (n is ResourceObjectNode)
                {
                    // Renaming is always allowed when the menu is opened from the resource tree.
                    handleContextMenuForResObj(n as ResourceObjectNode, resTree, new Point(e.X, e.Y), true);
                }
            }
        }
        /// <summary>
        /// Builds and shows the menu for one resource object at point e on control c. Slots 3 and 4
        /// start as null placeholders that are filled later with "Assign To" and "Exchange With",
        /// or with "Define" in slot 4 for undefined resources. Null slots are skipped when the menu
        /// is filled, and every enabling rule indexes this array by position.
        /// </summary>
        public void handleContextMenuForResObj(ResourceObjectNode r, Control c, Point e,bool allowRename)
        {   

            SmartCM cm = new SmartCM(resIL);
            ToolBase[] mis = new ToolBase[] { new SmartMI("Move Up", 4), new SmartMI("Move Down", 5), new SmartMI("Unassign", 40), null, null, new SmartSMI(), new SmartMI("Rename", 48), new SmartMI("Delete", 6) };

            foreach (ToolBase mi in mis)
            {
                if (mi != null)
                {
                    mi.ToolClick += resource_menu;
                    mi.SharedProps.Tag = r;
                }
            }

            // Position counts only siblings of the same type. A lone object of its type has index
            // 0 and count 1, so both Move Up and Move Down are disabled.
            if (r.IndexInParentCollectionByType == 0)
                mis[0].SharedProps.Enabled = false;
            if (r.IndexInParentCollectionByType == r.ParentCountOfThisType - 1)
                mis[1].SharedProps.Enabled = false;
            // Unassign needs a named resource.
            if (!r.IsNamed)
                mis[2].SharedProps.Enabled = false;
            // Objects inside the unassigned area can be neither moved nor unassigned.
            if (r.IsInUnassigned)
            {
                mis[0].SharedProps.Enabled = false;
                mis[1].SharedProps.Enabled = false;
                mis[2].SharedProps.Enabled = false;
            }
            // A resource that still has references cannot be deleted from this menu.
            if (r.HasReferences)
                mis[7].SharedProps.Enabled = false;

            // Logical resources never get Move or Unassign.
            if (r is ILogical)
            {
                mis[0].SharedProps.Enabled = false;
                mis[1].SharedProps.Enabled = false;
                mis[2].SharedProps.Enabled = false;

                if (r is UndefinedResource)
                {
                    // Undefined resources get a "Define" submenu, registered through
                    // cm.AddToManager before its entries are added.
                    mis[4] = new SmartPMI("Define", 42);
                    mis[4].SharedProps.Enabled = true;

                    cm.AddToManager(mis[4]);

                    foreach (Type t in ResourceObject.ResourceTypes)
                    {
                        // A throwaway node is created per resource type only to read its ILogical
                        // kind, TypeName and IconIndex.
                        ResourceObjectNode rn = ResourceObject.NewResourceObjectNodeByType(t);

                        if (rn is ILogical)
                        {
                            SmartMI mi = new SmartMI("as " + rn.TypeName, rn.IconIndex);
                            mi.ToolClick += resource_menu;
                            // The Tag is a {resource, type} pair instead of a node, so
                            // resource_menu receives both the resource to define and the type
                            // chosen.
                            mi.SharedProps.Tag = new object[] { r, t };
                            (mis[4] as SmartPMI).Add(mi);
                        }
                        else
                        {
                            // Directly under the unassigned folder, each physical type is a plain
                            // "as ..." entry. Elsewhere it is an "Assign To" submenu built by
                            // createObjectMenu under the resource's root controller, disabled when
                            // it has no entries.
                            if (r.Parent == QBProject.Instance.UnassignedResources)
                            {
                                SmartMI assignTo = new SmartMI("as " + rn.TypeName, rn.IconIndex);
                                assignTo.ToolClick += resource_menu;
                                assignTo.SharedProps.Tag = new object[] { r, t };
                                (mis[4] as SmartPMI).Add(assignTo);

                            }
                            else
                            {
                                SmartPMI pmi = createObjectMenu(cm, "as " + rn.TypeName + ", Assign To", "define/move", r, true, false, r.RootController, t);
                                pmi.SharedProps.AppearancesSmall.Appearance.Image = rn.IconIndex;
                                if (pmi.Count == 0)
                                    pmi.Enabled = false;
                                (mis[4] as SmartPMI).Add(pmi);
                            }
                        }
                    }
                }
            }
            else
            {
                // For physical resources, Delete stays enabled only when the object is in the
                // unassigned area and has no references.
                if (mis[7].SharedProps.Enabled && !r.IsInUnassigned)
                {
                    mis[7].SharedProps.Enabled = false;
                }

                // "Assign To" is enabled only for objects in the unassigned area and only when
                // createObjectMenu found at least one target.
                mis[3] = createObjectMenu(cm, "Assign To", "move", r, true, false, r.RootController, null);
                mis[3].SharedProps.Enabled = r.IsInUnassigned && (mis[3] as SmartPMI).Tools.Count > 0;
                mis[3].SharedProps.AppearancesSmall.Appearance.Image = 7;

                // "Exchange With" is enabled when IsUnassigned is false and there is at least one
                // candidate.
                mis[4] = createObjectMenu(cm, "Exchange With", "exchange", r, false, r.IsInUnassigned, r.RootController, null);
                mis[4].SharedProps.Enabled = !r.IsUnassigned && (mis[4] as SmartPMI).Tools.Count > 0;
                mis[4].SharedProps.AppearancesSmall.Appearance.Image = 8;

                // Direct children of the unassigned resources folder lose both submenus, whatever
                // the two lines above decided.
                if (r.Parent == QBProject.Instance.UnassignedResources)
                {   // Handle resource in unassigned resources folder, disable assign to and exchange with
                    mis[3].SharedProps.Enabled = false;
                    mis[4].SharedProps.Enabled = false;
                }
            }
            // The caller's allowRename flag alone decides whether Rename is enabled.
            mis[6].SharedProps.Enabled = allowRename;
            foreach (ToolBase mi in mis)
            {
                if (mi != null)
                {
                    cm.Add(mi);
                }
            }
            {
                // Non-stepper axes get a "Tune" entry after a separator at the end of the menu.
                if (r is Axis && !(r as Axis).isStepper())
                {
                    SmartMI mi = new SmartMI("Tune", 27);
                    mi.ToolClick += resource_menu;
                    mi.SharedProps.Tag = r;
                    cm.Add(new SmartSMI());
                    cm.Add(mi);
                }

                // These I/O and axis types never offer Move Up or Move Down. The flags are set
                // after the items are added to cm but before the menu is shown.
                if (r is AnalogInput || r is AnalogOutput || r is DigitalInput || r is DigitalOutput || r is Axis || r is ECAT_Axis)
                {
                    mis[0].SharedProps.Enabled = false;
                    mis[1].SharedProps.Enabled = false;
                }

                cm.Show(c, e.X, e.Y);
            }
        }
    }
}
