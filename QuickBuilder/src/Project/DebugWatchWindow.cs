/*
 * Shows a watch list of project resources in a master/detail grid. Resources come in by drag and
 * drop or from a saved string; each gets a row in watchTable and, for IPO and IQS4Object nodes,
 * child property rows in propsTable. debugData, keyed by resource GUID, is the shared state
 * linking each node to its row, its chosen property groups and any open binary dialog.
 * addResourceNode and deleteRow change it under a lock on this window. Text typed into the
 * NewValue column is written back to the node. When the window closes, the Data and Settings
 * strings are handed to the owning debug node.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Threading;

using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using DevExpress.XtraGrid;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using QuickBuilder.ProjectResources;
using QuickBuilder.Util;

using ActiproSoftware.SyntaxEditor;

using CTCThreadLib;

namespace QuickBuilder.Project
{
    public partial class DebugWatchWindow : Form, IDebugWindow
    {
        /// <summary>
        /// Bookkeeping for one watched resource, stored in debugData: the node, its row in
        /// watchTable, the binary dialog while Read/Write Binary is open, and aux, the selected
        /// property group names. aux starts as an empty array rather than null, so callers test
        /// Length with no null check.
        /// </summary>
        public class DebugDataInfo
        {
            public ResourceObjectNode node = null;
            public DebugWatch.ResourceTableRow row = null;
            public DebugBoolean binaryDialog = null;
            public string[] aux = new string[0];

            public DebugDataInfo()
            {
            }
        }

        public object debugVal;
        /// <summary>
        /// The owner node, set only by the DebugNode constructor. When it is null, Save persists
        /// nothing and FormClosed has no back reference to clear.
        /// </summary>
        private DebugNode debugNode;
        private UpdaterThread updater;
        private RepositoryItemButtonEdit gridButton;
        private RepositoryItemMemoEdit gridML;
        private DevExpress.XtraGrid.Views.Grid.GridView subView;

        /// <summary>
        /// A typed dataset whose ResourceTable and PropertyTable the constructor pulls out by name.
        /// The detail level created in the constructor refers to the relation between them by its
        /// name.
        /// </summary>
        DataSet watchData = new DebugWatch();

        public DebugWatchWindow()
        {
            // InitializeComponent creates grid, so it must run before InitializeRepository, which
            // adds editors to grid.RepositoryItems.
            InitializeComponent();

            InitializeRepository();

            watchTable = (DebugWatch.ResourceTableDataTable)watchData.Tables["ResourceTable"];
            propsTable = (DebugWatch.PropertyTableDataTable)watchData.Tables["PropertyTable"];

            // The data source is bound before PopulateColumns, so the main view's columns are
            // generated from watchTable's schema. The Resource, Controller, Type and GUID lookups
            // below depend on that.
            grid.DataSource = watchTable;

            // Redraws a row whenever it changes in watchTable, including changes made from another
            // thread. See watchTable_RowChanged.
            watchTable.RowChanged += new DataRowChangeEventHandler(watchTable_RowChanged);

            gridview.PopulateColumns();

            // Only Value and NewValue remain editable at the top level, and gridview_ShowingEditor
            // decides what happens for Value. GUID is hidden but stays a field, so handlers can
            // still read watchTable[index].GUID.
            gridview.Columns["Resource"].OptionsColumn.AllowEdit = false;
            gridview.Columns["Controller"].OptionsColumn.AllowEdit = false;
            gridview.Columns["Type"].OptionsColumn.AllowEdit = false;
            gridview.Columns["GUID"].Visible = false;
            gridview.OptionsDetail.SmartDetailExpand = true;

            // subView shows the property rows of an expanded resource. Its columns are added
            // explicitly from getGridColumns instead of being populated.
            subView = new DevExpress.XtraGrid.Views.Grid.GridView(grid);
            subView.OptionsView.ShowGroupPanel = false;

            // The level name has to match the dataset relation. The grid uses it to find the child
            // PropertyTable rows of a resource row and show them in subView.
            GridLevelNode level = new GridLevelNode(grid.LevelTree, "ResourceTable_PropertyTable", subView);


            grid.LevelTree.Nodes.Add(level);

            subView.Columns.AddRange(getGridColumns());

            subView.ShowingEditor += new CancelEventHandler(subView_ShowingEditor);
            subView.HiddenEditor += new EventHandler(subView_HiddenEditor);
            subView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(subView_CellValueChanged);

            // The map is created before the updater is built over this window.
            debugData = new Dictionary<string, DebugDataInfo>();

            updater = new UpdaterThread(new DebugDataUpdater(this));

        }

        /// <summary>
        /// Runs the default constructor first, then records the owner and sets the title to the
        /// owner's text followed by " (watch)".
        /// </summary>
        public DebugWatchWindow(DebugNode parent)
            : this()
        {
            debugNode = parent;

            updateTitle(parent.Text);
        }


        /// <summary>
        /// Builds the six columns of the property detail view. GUID and ReadOnly are bound but
        /// hidden. Name, Value and Type cannot be edited. NewValue, at visible index 2, is the only
        /// editable column, and subView_ShowingEditor also blocks it on read-only property rows.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn[] getGridColumns()
        {
            DevExpress.XtraGrid.Columns.GridColumn gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn1.Caption = "GUID";
            gridColumn1.Name = "GUID";
            gridColumn1.FieldName = "GUID";
            gridColumn1.Visible = false;

            DevExpress.XtraGrid.Columns.GridColumn gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn5.Caption = "ReadOnly";
            gridColumn5.Name = "ReadOnly";
            gridColumn5.FieldName = "ReadOnly";
            gridColumn5.Visible = false;

            DevExpress.XtraGrid.Columns.GridColumn gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn2.Caption = "Name";
            gridColumn2.Name = "Name";
            gridColumn2.FieldName = "Name";
            gridColumn2.Visible = true;
            gridColumn2.VisibleIndex = 0;
            gridColumn2.OptionsColumn.AllowEdit = false;

            DevExpress.XtraGrid.Columns.GridColumn gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn3.Caption = "Value";
            gridColumn3.Name = "Value";
            gridColumn3.FieldName = "Value";
            gridColumn3.Visible = true;
            gridColumn3.VisibleIndex = 1;
            gridColumn3.OptionsColumn.AllowEdit = false;

            DevExpress.XtraGrid.Columns.GridColumn gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn6.Caption = "NewValue";
            gridColumn6.Name = "NewValue";
            gridColumn6.FieldName = "NewValue";
            gridColumn6.Visible = true;
            gridColumn6.VisibleIndex = 2;

            DevExpress.XtraGrid.Columns.GridColumn gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn4.Caption = "Type";
            gridColumn4.Name = "Type";
            gridColumn4.FieldName = "Type";
            gridColumn4.Visible = true;
            gridColumn4.VisibleIndex = 3;
            gridColumn4.OptionsColumn.AllowEdit = false;

            return new DevExpress.XtraGrid.Columns.GridColumn[] { gridColumn1, gridColumn5, gridColumn2, gridColumn3, gridColumn6, gridColumn4 };
        }


        /// <summary>
        /// An already visible window is only brought to the front, so a second Show is never
        /// issued. Otherwise it is shown owned by the main form.
        /// </summary>
        public void ShowWindow()
        {
            if (this.Visible == true)
            {
                this.Activate();
                return;
            }

            this.Show(QBMain.MainForm);
        }


        /// <summary>
        /// Creates two repository editors. The ellipsis button, with its text box hidden, is given
        /// to Value cells of non-scalar resources by gridview_CustomRowCellEdit; clicking it opens
        /// the vector/table view. The second is an auto-height memo editor. Both must be registered
        /// in grid.RepositoryItems to be usable.
        /// </summary>
        private void InitializeRepository()
        {
            gridButton = new RepositoryItemButtonEdit();
            gridButton.Buttons[0].Kind = ButtonPredefines.Ellipsis;
            gridButton.Buttons[0].Image = QBMain.MainForm.resIL.Images[52];
            gridButton.ButtonClick += new ButtonPressedEventHandler(gridButton_ButtonClick);
            gridButton.TextEditStyle = TextEditStyles.HideTextEditor;

            gridML = new RepositoryItemMemoEdit();
            gridML.AutoHeight = true;

            grid.RepositoryItems.AddRange(new RepositoryItem[] {
            gridButton,
            gridML});
        }

        /// <summary>
        /// Filled in by the constructor from watchData. watchTable holds one row per resource;
        /// propsTable holds property rows, each linked to its resource row through the first
        /// argument of AddPropertyTableRow.
        /// </summary>
        public DebugWatch.ResourceTableDataTable watchTable = null;
        public DebugWatch.PropertyTableDataTable propsTable = null;

        /// <summary>
        /// Keyed by resource GUID. This is the record of what is watched. grid_DragOver and
        /// addResourceNode check ContainsKey so a resource is listed at most once, and deleteRow
        /// removes the entry together with its rows.
        /// </summary>
        public Dictionary<string, DebugDataInfo> debugData = null;

        /// <summary>
        /// Skips the refresh while the main view has an open editor. A change raised off the UI
        /// thread is posted with BeginInvoke, so the grid is touched only on its own thread. The
        /// row's position in watchTable is passed as the row handle.
        /// </summary>
        void watchTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (gridview.IsEditing)
                return;

            if (this.InvokeRequired)
            {
                MethodInvoker method = delegate
                {
                    gridview.RefreshRow(watchTable.Rows.IndexOf(e.Row));
                };
                this.BeginInvoke(method);
                return;
            }

            gridview.RefreshRow(watchTable.Rows.IndexOf(e.Row));
        }

        /// <summary>
        /// Stamps the current time on the status label. A call from another thread is posted to the
        /// UI thread and writes an "Updated: " prefix with the long time format. A call on the UI
        /// thread writes only the short time.
        /// </summary>
        public void updateLastUpdate()
        {
            if (this.InvokeRequired)
            {
                MethodInvoker method = delegate
                {
                    lastUpdate.Text = "Updated: " + DateTime.Now.ToLongTimeString();
                };
                this.BeginInvoke(method);
                return;
            }

            lastUpdate.Text = DateTime.Now.ToShortTimeString();
        }


        /// <summary>
        /// Serializes the watch list. Each entry is a GUID followed by its aux groups, joined with
        /// ';', and entries are joined with ','. For example, GUID A with groups G1 and G2, plus
        /// GUID B with none, gives "A;G1;G2,B". Only the trailing comma is trimmed, so an empty map
        /// yields an empty string. Entries appear in dictionary enumeration order.
        /// </summary>
        public string Data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, DebugDataInfo> kvp in debugData)
                {
                    string val = kvp.Key;

                    if (kvp.Value.aux.Length > 0)
                    {
                        foreach (string s in kvp.Value.aux)
                        {
                            val = val + ";" + s;
                        }
                    }

                    sb.Append(val + ",");
                }

                return sb.ToString(0, (sb.Length > 0 ? sb.Length - 1 : 0));
            }

            // Reverses the getter. Each comma-separated entry is cut at its first ';': "A;G1;G2"
            // gives GUID A with groups {G1, G2}. An entry with no ';' passes a null aux, so an IPO
            // resource shows the property chooser. Entries are added to any already present; GUIDs
            // that are unknown or already watched are dropped by addResourceNode.
            set
            {
                if (value == null)
                    return;

                string[] list = value.Split(',');

                foreach (String val in list)
                {
                    String[] sublist = null;
                    string v = val;
                    if (v.Contains(";"))
                    {
                        string extra = v.Substring(v.IndexOf(';') + 1);
                        v = v.Substring(0, v.IndexOf(';'));

                        sublist = extra.Split(';');
                    }

                    addResourceNode(QBProject.Instance.ResourceRoot.findByGuidInCollection(v) as ResourceObjectNode, sublist, false);
                }
            }
        }

        /// <summary>
        /// The main view's layout is saved to a memory stream and stored as Base64 through Persist.
        /// The setter ignores null or empty input. A layout that fails to restore is swallowed,
        /// leaving the current layout in place.
        /// </summary>
        public string Settings
        {
            get
            {
                MemoryStream settingsStream = new MemoryStream();
                gridview.SaveLayoutToStream(settingsStream);

                return Persist.toBase64(settingsStream.ToArray());
            }

            set
            {
                if (value == null)
                    return;

                if (value.Length == 0)
                    return;

                MemoryStream settingsStream = new MemoryStream((byte[])Persist.fromBase64(value));
                settingsStream.Seek(0, SeekOrigin.Begin);

                try
                {
                    gridview.RestoreLayoutFromStream(settingsStream);
                }
                catch(Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Hands the watch list and layout to the owner so they are kept with the project. Without
        /// an owner nothing is saved.
        /// </summary>
        private void Save()
        {
            if (debugNode != null)
            {
                debugNode.Save(Data, Settings);
            }
        }

        public void updateTitle(string title)
        {
            this.Text = title + " (watch)";
        }

        /// <summary>
        /// Saves first, while debugData still lists every watched resource. Then it stops the
        /// updater and unsubscribes from each node. Nodes outlive this window and would otherwise
        /// keep calling r_ResourceNodeEvent on it.
        /// </summary>
        private void DebugWatchWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            Save();
            updater.stop();

            foreach (KeyValuePair<string, DebugDataInfo> kvp in debugData)
            {
                kvp.Value.node.ResourceNodeEvent -= new ResourceNode.ResourceNodeEventHandler(r_ResourceNodeEvent);
            }
        }

        /// <summary>
        /// Clears the owner's reference to this window before disposing it, so the owner does not
        /// hold on to a disposed form.
        /// </summary>
        private void DebugWatchWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            if(debugNode != null)
                debugNode.debugWindow = null;
            Dispose();
        }

        /// <summary>
        /// Allows a copy drop only for a ResourceObjectNode carried under the ResourceNode
        /// type-name format, and only if its GUID is not already watched. IPO nodes are accepted
        /// without an assignment. Any other node needs an Assignment or must be an IQS4Object. This
        /// is the same filter addResourceNode applies.
        /// </summary>
        private void grid_DragOver(object sender, DragEventArgs e)
        {
            object o = e.Data.GetData(typeof(ResourceNode).ToString());

            if (o == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (o is ResourceObjectNode)
            {
                ResourceObjectNode resource = o as ResourceObjectNode;

                if (resource is IPO)
                {
                    if (debugData.ContainsKey(resource.Guid))
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }

                    e.Effect = DragDropEffects.Copy;
                    return;
                }

                if (debugData.ContainsKey(resource.Guid) ||
                    ((resource.Assignment == null) & !(resource is IQS4Object)))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }


                e.Effect = DragDropEffects.Copy;
                return;
            }

            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Passes no saved groups, so a dropped IPO resource always opens the property chooser. The
        /// project is marked edited because the saved Data string has changed.
        /// </summary>
        private void grid_DragDrop(object sender, DragEventArgs e)
        {
            addResourceNode(e.Data.GetData(typeof(ResourceNode).ToString()) as ResourceObjectNode, null, false);

            QBMain.MainForm.edited(true);
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Adds one resource unless it is null, already watched, or has no Assignment while being
        /// neither IQS4Object nor IPO. The Type column shows the assignment's TypeAndStorage if
        /// there is one; otherwise the class name for IPO, or "QS4Object (ClassName)". forceChooser
        /// reopens the IPO group dialog even when groups are already saved.
        /// </summary>
        private void addResourceNode(ResourceObjectNode node, string[] aux, bool forceChooser)
        {
            if (node == null)
                return;

            if (debugData.ContainsKey(node.Guid))
                return;

            if ((node.Assignment == null) & !(node is IQS4Object) & !(node is IPO))
                return;

            // Monitor locks are re-entrant for the same thread. Callers that already hold this
            // lock, such as r_ResourceNodeEvent and the Choose Axis/IPM menu, can therefore call
            // here.
            Monitor.Enter(this);
            try
            {
                debugData[node.Guid] = new DebugDataInfo();
                debugData[node.Guid].node = node;
                if (aux != null)
                    debugData[node.Guid].aux = aux;

                // Resource Table
                string type;
                if(node.Assignment == null)
                {
                    if(node is IPO)
                    {
                        type = node.GetType().Name;
                    }
                    else
                    {
                        type = "QS4Object (" + node.GetType().Name + ")";
                    }
                }
                else
                {
                    type = node.Assignment.TypeAndStorage;
                }

                // Value and NewValue are left null here. The returned row is kept so later edits
                // and deleteRow can reach it.
                debugData[node.Guid].row = watchTable.AddResourceTableRow(node.FriendlyName, node.ControllerName, node.Guid, null, null, type);
             
                // Property table
                if(node is IPO)
                {
                    // Every group known for the type starts unchecked, and groups found in aux are
                    // checked. The chooser appears only when no groups were saved or forceChooser
                    // is set. A restored entry with aux {G1} therefore skips the dialog and builds
                    // rows for G1 only.
                    string[] gronameList = GlobalData.getGroupsForType(node.GetType());

                    Dictionary<string, bool> grouplist = new Dictionary<string, bool>();

                    foreach (string s in gronameList)
                    {
                        grouplist[s] = false;
                    }

                    if (debugData[node.Guid].aux.Length > 0)
                    {
                        foreach (string s in debugData[node.Guid].aux)
                        {
                            if (grouplist.ContainsKey(s))
                            {
                                grouplist[s] = true;
                            }
                        }
                    }

                    AxisIPMPropertyChooser chooser = new AxisIPMPropertyChooser();

                    DialogResult dr = DialogResult.OK;
                    if (debugData[node.Guid].aux.Length == 0 || forceChooser)
                        dr = chooser.Initialize(grouplist);

                    // Without forceChooser, a cancelled dialog adds no property rows and leaves
                    // aux unchanged. With forceChooser, rows are built from grouplist whatever the
                    // dialog returned.
                    if (dr == DialogResult.OK || forceChooser)
                    {
                        List<string> newgroups = new List<string>();

                        DataRow[] rowlist = GlobalData.getRowsForType(node.GetType());

                        foreach (KeyValuePair<string, bool> kvp in grouplist)
                        {
                            if (kvp.Value == true)
                            {
                                newgroups.Add(kvp.Key);

                                foreach (DataRow dro in rowlist)
                                {
                                    if (dro["group"] != null)
                                        if (((string)dro["group"]).Equals(kvp.Key))
                                        {
                                            // Adds one property row for each metadata row in the
                                            // selected group. Its name is vname, its type "ipo",
                                            // its object index IPONumber OR'd with IPOType, and
                                            // its offset vnum. It is read-only unless vacc
                                            // contains "write".
                                            propsTable.AddPropertyTableRow(debugData[node.Guid].row, (string)dro["vname"], null, null, "ipo", ((node as IPO).IPONumber | (node as IPO).IPOType), Convert.ToInt32(dro["vnum"]), !((string)dro["vacc"]).Contains("write"));
                                        }
                                }
                            }
                        }

                        // aux is rewritten to only the checked groups that exist for the type.
                        // Saved group names unknown to the type drop out of the next Data string.
                        debugData[node.Guid].aux = newgroups.ToArray();
                    }

                }

                // One row per visible property, all on the node's QS2RegisterOverride register.
                // dataIndex counts hidden properties too, so a property's offset is its position
                // in QS4Properties. With p0, hidden p1 and p2, rows get offsets 0 and 2. A
                // property with no fixed type takes the type from typeForFlexProperty.
                if(node is IQS4Object)
                {
                    int reg = node.QS2RegisterOverride;
                    int dataIndex = -1;
                    foreach(QS4Property p in (node as IQS4Object).QS4Properties)
                    {
                        dataIndex++;

                        if (p.HasAttribute(WatchWindowControl.Hide))
                            continue;

                        ResourceObjectNode.oType? propType = p.type;
                        if (!propType.HasValue)
                            propType = (node as IQS4Object).typeForFlexProperty(p.name);
                        propsTable.AddPropertyTableRow(debugData[node.Guid].row, p.name, null, null, propType.ToString(), reg, dataIndex, p.isReadOnly);
                    }

                    // For XVars, have a "value"-like property to show the value of the XVar
                    if(node is XVar)
                    {
                        // The extra XVar row uses the flex type of "value", offset 0, and the
                        // node's own read-only flag.
                        ResourceObjectNode.oType? valueType = (node as IQS4Object).typeForFlexProperty("value");
                        propsTable.AddPropertyTableRow(debugData[node.Guid].row, "value", null, null, valueType.ToString(), reg, 0, (node as IQS4Object).isReadOnly());
                    }
                }

                // The subscription is added only after the rows exist. deleteRow removes it again.
                node.ResourceNodeEvent += new ResourceNode.ResourceNodeEventHandler(r_ResourceNodeEvent);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A node being deleted loses its rows. updateFNCalled rebuilds the node's rows with its
        /// current groups and no dialog, so the shown name, controller and type are refreshed.
        /// Collection changes are ignored.
        /// </summary>
        void r_ResourceNodeEvent(object source, ResourceNodeEventArgs eventArgs)
        {
            switch (eventArgs.Reason)
            {
                case ResourceNodeEventArgs.ResourceNodeEventReasonEnum.resourceNodeDeleting:
                    ResourceObjectNode deletinNode = source as ResourceObjectNode;
                    if (deletinNode == null)
                        return;

                    DebugDataInfo deletingData = debugData[deletinNode.Guid];
                    if (deletingData == null)
                        return;

                    Monitor.Enter(this);
                    try
                    {
                        deleteRow(deletinNode.Guid);
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }

                    break;
                case ResourceNodeEventArgs.ResourceNodeEventReasonEnum.updateFNCalled:
                    ResourceObjectNode updatedNode = source as ResourceObjectNode;
                    if(updatedNode == null)
                        return;

                    DebugDataInfo ddi = debugData[updatedNode.Guid];
                    if (ddi == null)
                        return;

                    Monitor.Enter(this);
                    try
                    {
                        deleteRow(updatedNode.Guid);
                        addResourceNode(updatedNode, ddi.aux, false);
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }

                    break;
                case ResourceNodeEventArgs.ResourceNodeEventReasonEnum.nodeCollectionChanged:
                    break;
            }
        }

        /// <summary>
        /// Only NewValue edits on a resource row are acted on. The row handle is mapped to a
        /// watchTable index before the GUID is read. Empty text is ignored, so clearing the cell
        /// writes nothing. Anything else is assigned to the node's Value.
        /// </summary>
        private void gridview_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName.Equals("NewValue"))
            {
                int index = gridview.ViewRowHandleToDataSourceIndex(e.RowHandle);
                if (index < 0)
                    return;

                string guid = watchTable[index].GUID;

                if (e.Value.ToString().Length == 0)
                    return;


                DebugDataInfo ddi = null;
                if (debugData.TryGetValue(guid, out ddi))
                {
                    ddi.node.Value = e.Value;
                }
            }
        }

        /// <summary>
        /// The Value column is never edited directly. For no assignment or scalar storage the
        /// editor stays cancelled. Table and vector storage open a NonScalarDebugView instead. Only
        /// other storage kinds get the in-cell editor back. Other columns are not affected.
        /// </summary>
        private void gridview_ShowingEditor(object sender, CancelEventArgs e)
        {
            if (gridview.FocusedColumn.FieldName.Equals("Value"))
            {
                e.Cancel = true;

                if(gridview.FocusedRowHandle < 0)
                {
                    return;
                }

                int index = gridview.ViewRowHandleToDataSourceIndex(gridview.FocusedRowHandle);
                if (index < 0)
                    return;

                string guid = watchTable[index].GUID;
                DebugDataInfo ddi = null;
                if (debugData.TryGetValue(guid, out ddi))
                {
                    if (ddi.node.Assignment == null)
                        return;

                    if (ddi.node.Assignment.storage == ResourceObjectNode.oArray.scalar)
                        return;

                    if (ddi.node.Assignment.storage == ResourceObjectNode.oArray.table || ddi.node.Assignment.storage == ResourceObjectNode.oArray.vector)
                    {
                        NonScalarDebugView nsdbg = new NonScalarDebugView();
                        nsdbg.Show(QBMain.MainForm);
                        nsdbg.Visible = true;
                        nsdbg.setDataSource(ddi.node);
                        return;
                    }

                    e.Cancel = false;
                }
            }
        }

        /// <summary>
        /// Opens the NewValue editor empty. Because gridview_CellValueChanged ignores empty text,
        /// closing it untouched writes nothing to the resource.
        /// </summary>
        private void gridview_ShownEditor(object sender, EventArgs e)
        {
            if (gridview.FocusedColumn.FieldName.Equals("NewValue"))
            {
                if (gridview.FocusedRowHandle < 0)
                {
                    return;
                }

                int index = gridview.ViewRowHandleToDataSourceIndex(gridview.FocusedRowHandle);
                if (index < 0)
                    return;

                string guid = watchTable[index].GUID;
                DebugDataInfo ddi = null;
                if (debugData.TryGetValue(guid, out ddi))
                {
                    gridview.ActiveEditor.EditValue = "";
                }
            }
        }
        
        /// <summary>
        /// Posts the edited row to watchTable as soon as the editor closes, rather than when focus
        /// leaves the row.
        /// </summary>
        private void gridview_HiddenEditor(object sender, EventArgs e)
        {
            gridview.UpdateCurrentRow();
        }

        /// <summary>
        /// The view is taken from sender, not subView, because sender is the view actually showing
        /// this resource's rows. Its DataView holds only those property rows, so the converted
        /// index addresses the view, not propsTable. The value is written with the ObjIndex,
        /// ObjOffset and Type stored when the row was built, for example the register and property
        /// position of a QS4 property.
        /// </summary>
        private void subView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gv = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (gv == null)
                return;

            if (gv.DataSource == null)
                return;

            System.Data.DataView view = gv.DataSource as System.Data.DataView;
            if (view == null)
                return;

            if (e.Column.FieldName.Equals("NewValue"))
            {
                int index = gv.ViewRowHandleToDataSourceIndex(e.RowHandle);
                if (index < 0)
                    return;

                DebugWatch.PropertyTableRow row = (view[index].Row as DebugWatch.PropertyTableRow);

                string guid = row.GUID;
                if (e.Value.ToString().Length == 0)
                    return;

                DebugDataInfo ddi = null;
                if (debugData.TryGetValue(guid, out ddi))
                {
                    ddi.node.setQS4PropertyValue(row.ObjIndex, row.ObjOffset, row.Type, e.Value);
                }
            }
        }

        /// <summary>
        /// Blocks the NewValue editor on property rows flagged ReadOnly. For QS4 properties that
        /// flag comes from isReadOnly; for IPO properties it is set when vacc lacks "write".
        /// </summary>
        private void subView_ShowingEditor(object sender, CancelEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gv = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (gv == null)
                return;

            if (gv.FocusedRowHandle < 0)
            {
                return;
            }

            System.Data.DataView view = gv.DataSource as System.Data.DataView;

            if (gv.FocusedColumn.FieldName.Equals("NewValue"))
            {
                int index = gv.ViewRowHandleToDataSourceIndex(gv.FocusedRowHandle);
                if (index < 0)
                    return;

                DebugWatch.PropertyTableRow row = (view[index].Row as DebugWatch.PropertyTableRow);

                if (row.ReadOnly)
                {
                    e.Cancel = true;
                }

            }
        }

        /// <summary>
        /// Commits the property row as soon as its editor closes, using the view that raised the
        /// event.
        /// </summary>
        private void subView_HiddenEditor(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gv = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (gv == null)
                return;
            gv.UpdateCurrentRow();
        }


        /// <summary>
        /// Opens the vector/table view for any resource with non-scalar storage. Unlike
        /// gridview_ShowingEditor, this does not check for table or vector specifically.
        /// </summary>
        private void gridButton_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (gridview.FocusedColumn.FieldName.Equals("Value"))
            {
                if (gridview.FocusedRowHandle < 0)
                {
                    return;
                }

                int index = gridview.ViewRowHandleToDataSourceIndex(gridview.FocusedRowHandle);
                if (index < 0)
                    return;

                string guid = watchTable[index].GUID;
                DebugDataInfo ddi = null;
                if (debugData.TryGetValue(guid, out ddi))
                {
                    if (ddi.node.Assignment == null)
                        return;
                    if (ddi.node.Assignment.storage == ResourceObjectNode.oArray.scalar)
                        return;

                    NonScalarDebugView nsdbg = new NonScalarDebugView();
                    nsdbg.Show(QBMain.MainForm);
                    nsdbg.setDataSource(ddi.node);

                }
            }
        }

        /// <summary>
        /// Only Value cells of resources with non-scalar storage get the ellipsis button; every
        /// other cell keeps its default editor. If the GUID cannot be read, the default editor is
        /// left in place.
        /// </summary>
        private void gridview_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            if (e.RowHandle < 0)
                return;

            switch (e.Column.FieldName)
            {
                case "Value":
                    string guid;
                    int index = gridview.ViewRowHandleToDataSourceIndex(e.RowHandle);

                    if (index < 0)
                        return;

                    try
                    {
                        guid = watchTable[index].GUID;
                    }
                    catch (Exception ex)
                    {
                        return;
                    }

                    DebugDataInfo ddi = null;
                    if (debugData.TryGetValue(guid, out ddi))
                    {
                        if (ddi.node.Assignment == null)
                            return;

                        if (ddi.node.Assignment.storage == ResourceObjectNode.oArray.scalar)
                            return;

                        e.RepositoryItem = gridButton;
                    }

                    break;
            }
        }

        /// <summary>
        /// On column menus, one item is given a new caption. A row menu is built only for a click
        /// on the row outside its cells, such as the row indicator. That row is focused first so
        /// later actions refer to it.
        /// </summary>
        private void gridview_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e)
        {
            if (e.MenuType == DevExpress.XtraGrid.Views.Grid.GridMenuType.Column)
            {
                DevExpress.Utils.Menu.DXSubMenuItem mi = e.Menu as DevExpress.Utils.Menu.DXSubMenuItem;

                if (mi.Items == null)
                    return;

                foreach(DevExpress.Utils.Menu.DXMenuItem mii in (IEnumerable)(mi.Items))
                {
                    if (mii.Caption.Equals("Runtime Column Customization"))
                    {
                        mii.Caption = "Column Chooser (Column Customization)";
                    }
                }

                return;
            }

            if (e.MenuType == DevExpress.XtraGrid.Views.Grid.GridMenuType.Row)
            {

                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitinfo = gridview.CalcHitInfo(e.Point);

                if (hitinfo.InRow && (!hitinfo.InRowCell))
                {
                    int index;
                    string guid;
                    if (hitinfo.RowHandle < 0)
                        return;

                    gridview.FocusedRowHandle = hitinfo.RowHandle;
                    index = gridview.ViewRowHandleToDataSourceIndex(hitinfo.RowHandle);
                    if (index < 0)
                        return;

                    guid = watchTable[index].GUID;

                    SmartCM scm = new SmartCM(QBMain.MainForm.resIL);

                    // A resource not found in debugData, or one with no assignment, counts as
                    // scalar, non-IPO and non-raw, which disables CSV and Axis/IPM below.
                    // rawResource means the assignment type is int.
                    bool scalarResource = true;
                    bool ipoResource = false;
                    bool rawResource = false;

                    DebugDataInfo ddi = null;
                    if (debugData.TryGetValue(guid, out ddi))
                    {
                        ipoResource = (ddi.node is IPO);

                        if (ddi.node.Assignment != null)
                        {
                            scalarResource = (ddi.node.Assignment.storage == ResourceObjectNode.oArray.scalar);
                            rawResource = ddi.node.Assignment.type == ResourceObjectNode.oType.@int;
                        }
                    }

                    // There are eight slots. Non-raw resources fill the first six; int resources
                    // also get a separator and Read/Write Binary. Unfilled slots stay null and are
                    // skipped.
                    ToolBase[] menuItems = new ToolBase[8];

                    // Delete / Add Row(s)
                    if (!rawResource)
                    {
                        menuItems[0] = new SmartMI("Delete", 6);
                        menuItems[1] = new SmartSMI();

                        menuItems[2] = new SmartMI("Load from CSV", 49);
                        menuItems[3] = new SmartMI("Save to CSV", 50);
                        menuItems[4] = new SmartSMI();
                        menuItems[5] = new SmartMI("Choose Axis/IPM Properties", 27);
                    }
                    else
                    {
                        menuItems[0] = new SmartMI("Delete", 6);
                        menuItems[1] = new SmartSMI();
                        menuItems[2] = new SmartMI("Load from CSV", 49);
                        menuItems[3] = new SmartMI("Save to CSV", 50);
                        menuItems[4] = new SmartSMI();
                        menuItems[5] = new SmartMI("Choose Axis/IPM Properties", 27);
                        menuItems[6] = new SmartSMI();
                        menuItems[7] = new SmartMI("Read/Write Binary", 7);
                    }

                    foreach (ToolBase t in menuItems)
                    {
                        if (t == null)
                            continue;
                        scm.Add(t);

                        t.ToolClick += new ToolClickEventHandler(row_ToolClick);
                        // The GUID goes in each item's Tag because row_ToolClick relies on it to
                        // find the resource.
                        t.SharedProps.Tag = guid;

                        // The enabling rules match on caption text, so renaming a caption changes
                        // which rule applies. CSV items are disabled for scalar resources, and
                        // Axis/IPM items are enabled only for IPO nodes.
                        if (t.SharedProps.Caption.Contains("CSV"))
                        {
                            if (scalarResource)
                            {
                                t.SharedProps.Enabled = false;
                            }
                        }

                        if (t.SharedProps.Caption.Contains("Axis") || t.SharedProps.Caption.Contains("IPM"))
                        {
                            t.SharedProps.Enabled = ipoResource;
                        }
                    }

                    scm.Show(grid, e.Point.X, e.Point.Y);
                }
            }
        }

        /// <summary>
        /// Binary dialog state. ddi_Binary is the resource being edited, and both masks are reset
        /// to zero each time the dialog opens. The dialog is given this window as monWindow.
        /// </summary>
        public DebugDataInfo ddi_Binary = null;
        public int clearMask = 0;
        public int setMask = 0;

        /// <summary>
        /// ORs bit into the current integer value. With value 5 and bit 2 the result is 7. It sets
        /// the row's NewValue, accepts the row change, then assigns the node. Returns false when
        /// the value reads as one of the two offline markers or when any step throws, such as a
        /// value that is not an Int32.
        /// </summary>
        public bool setBinaryMask(int bit)
        {
            try
            {
                // The get method will return a non integer if the 
                // value is "<offline/timeout>" or "<unknown/offline>"
                string vals = "" + ddi_Binary.node.Value;
                if (vals.Equals("<offline/timeout>"))
                    return false;
                if (vals.Equals("<unknown/offline>"))
                    return false;


                ddi_Binary.row.NewValue = "" + (Int32)((Int32)ddi_Binary.node.Value | bit);
                ddi_Binary.row.AcceptChanges();
                ddi_Binary.node.Value = (Int32)((Int32)ddi_Binary.node.Value | bit);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears bit in the current value the same way: 7 with bit 2 gives 7 &amp; ~2 = 5. The
        /// return rules match setBinaryMask.
        /// </summary>
        public bool clearBinaryMask(int bit)
        {
            try
            {
                // The get method will return a non integer if the 
                // value is "<offline/timeout>" or "<unknown/offline>"
                string vals = "" + ddi_Binary.node.Value;
                if (vals.Equals("<offline/timeout>"))
                    return false;
                if (vals.Equals("<unknown/offline>"))
                    return false;

                ddi_Binary.row.NewValue = "" + (Int32)((Int32)ddi_Binary.node.Value & ~bit);
                ddi_Binary.row.AcceptChanges();
                ddi_Binary.node.Value = (Int32)((Int32)ddi_Binary.node.Value & ~bit);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        private void row_ToolClick(object sender, ToolClickEventArgs e)
        {
            // depending on the tool selected, a different action will be made
            // the GUID is expected to be in the "Tag"
            // of the shared props for the object that received the click
            switch (e.Tool.SharedProps.Caption)
            {
                case "Delete":
                    string guidd = (e.Tool.SharedProps.Tag as string);
                    deleteRow(guidd);
                    QBMain.MainForm.edited(true);
                    break;
                // Rebuilds the resource with forceChooser set. The dialog therefore reopens even
                // though groups are saved, with the current groups already checked.
                case "Choose Axis/IPM Properties":
                    string guidc = (e.Tool.SharedProps.Tag as string);
                    DebugDataInfo ddic = debugData[guidc];
                    if (ddic == null)
                        return;

                    Monitor.Enter(this);
                    try
                    {
                        deleteRow(guidc);
                        addResourceNode(ddic.node, ddic.aux, true);
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }

                    QBMain.MainForm.edited(true);
                    break;
                case "Save to CSV":
                case "Load from CSV":
                    // The vector or table as the vector view reads it: a line for each row, its
                    // values separated by commas; a loaded file is written back row by row.
                    try
                    {
                        DebugDataInfo dcsv;
                        if (!debugData.TryGetValue(e.Tool.SharedProps.Tag as string, out dcsv) || dcsv.node.Assignment == null)
                            return;
                        FileDialog fd = e.Tool.SharedProps.Caption.StartsWith("Save") ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
                        fd.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                        if (fd.ShowDialog(this) != DialogResult.OK)
                            return;
                        if (fd is SaveFileDialog)
                        {
                            // Each element is appended, with ',' between columns and '\n' after
                            // each row. A 2x2 array {{1,2},{3,4}} is written as "1,2\n3,4\n". On
                            // load, line i is split on ',' and sent with putvector as row i
                            // starting at column 0. Any failure is reported with the item's
                            // caption.
                            object[,] a = (object[,])dcsv.node.getValueWithProgress(null);
                            StringBuilder csv = new StringBuilder();
                            for (int i = 0; i < a.GetLength(0); i++)
                                for (int j = 0; j < a.GetLength(1); j++)
                                    csv.Append(a[i, j]).Append(j + 1 < a.GetLength(1) ? "," : "\n");
                            File.WriteAllText(fd.FileName, csv.ToString());
                        }
                        else
                        {
                            string[] lines = File.ReadAllLines(fd.FileName);
                            for (int i = 0; i < lines.Length; i++)
                                dcsv.node.RootController.Connection.putvector(dcsv.node.Assignment.QS2RegNum, dcsv.node.Assignment.BinaryConnectionVariantType, i, 0, lines[i].Split(','));
                        }
                    }
                    catch (Exception ex)
                    {
                        QBMain.Error("'" + e.Tool.SharedProps.Caption + "' failed: " + ex.Message);
                    }
                    break;
                // The dialog starts from the row's Value for a scalar resource and from 0
                // otherwise. ddi_Binary and the masks are set before the modal dialog opens.
                // binaryDialog is set only while it is shown. Exceptions are swallowed.
                case "Read/Write Binary":
                    try
                    {
                        int currentVal = 0;
                        string guid = (e.Tool.SharedProps.Tag as string);
                        DebugDataInfo di = null;
                        if (debugData.TryGetValue(guid, out di))
                        {
                            if (di.node.Assignment == null)
                                return;

                            if (di.node.Assignment.storage == ResourceObjectNode.oArray.scalar)
                            {
                                currentVal = Convert.ToInt32(di.row.Value);
                            }
                        }

                        ddi_Binary = di;
                        clearMask = 0;
                        setMask = 0;

                        DebugBoolean dbg = new DebugBoolean(di.node.FriendlyName, currentVal);
                        dbg.monWindow = this;

                        di.binaryDialog = dbg;

                        dbg.ShowDialog(this.ParentForm);
                       
                        di.binaryDialog = null;

                        dbg.Dispose();
                    }
                    catch (Exception ex)
                    {
                    }
                    
                    break;
            }

        }

        /// <summary>
        /// Does nothing for an unwatched GUID. Otherwise it collapses the focused master row and
        /// unsubscribes from the node. Property rows are removed before their parent resource row,
        /// and the map entry is removed last. Callers may already hold the lock, which is
        /// re-entrant.
        /// </summary>
        internal void deleteRow(string guid)
        {
            Monitor.Enter(this);
            try
            {
                if (debugData.ContainsKey(guid))
                {
                    // Collapse row of current row
                    gridview.CollapseMasterRow(gridview.FocusedRowHandle);

                    // Delete row
                    DebugWatch.ResourceTableRow dr = debugData[guid].row;

                    // Remove event
                    ResourceObjectNode node = debugData[guid].node;
                    node.ResourceNodeEvent -= new ResourceNode.ResourceNodeEventHandler(r_ResourceNodeEvent);

                    if ((node is IQS4Object) | (node is IPO))
                    {
                        // Delete any property views for this value
                        DataRow[] rows = propsTable.Select("GUID='" + guid.Replace("'", "''") + "'");
                        foreach (DataRow dr2 in rows)
                        {
                            propsTable.RemovePropertyTableRow(dr2 as DebugWatch.PropertyTableRow);
                        }
                    }

                    watchTable.RemoveResourceTableRow(dr);

                    debugData.Remove(node.Guid);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
            
        }

        /// <summary>
        /// Copies scalar resources as tab-separated text with a header line. GUID and NewValue are
        /// left out. Values of string type and all other columns are quoted; other values are not.
        /// The trailing tab is removed from each line. Resources with no assignment or non-scalar
        /// storage are skipped.
        /// </summary>
        private void copyButton_Click(object sender, EventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder();

            Monitor.Enter(this);
            try
            {
                // Headers
                foreach (DataColumn dc in watchTable.Columns)
                {
                    if (dc.Caption.Equals("GUID"))
                        continue;
                    if (dc.Caption.Equals("NewValue"))
                        continue;

                    strBuilder.Append("\"" + dc.Caption + "\"" + "\t");
                }

                strBuilder.Remove(strBuilder.Length - 1, 1);
                strBuilder.Append(Environment.NewLine);
                // Body

                foreach (DebugWatch.ResourceTableRow dr in watchTable)
                {
                    string guid = dr.GUID;
                    DebugDataInfo ddi = null;
                    if (!debugData.TryGetValue(guid, out ddi))
                        continue;

                    if(ddi.node.Assignment == null)
                        continue;

                    // for now, only export scalar resources, 
                    // no good way to export other types.
                    if (ddi.node.Assignment.storage != ResourceObjectNode.oArray.scalar)
                        continue;

                    StringBuilder rowBuilder = new StringBuilder();
                    foreach (DataColumn dc in watchTable.Columns)
                    {
                        if (dc.Caption.Equals("GUID"))
                            continue;
                        if (dc.Caption.Equals("NewValue"))
                            continue;

                        if (dc.Caption.Equals("Value"))
                        {
                            if (ddi.node.Assignment.type == ResourceObjectNode.oType.@string)
                                rowBuilder.Append("\"" + dr[dc.ColumnName] + "\"" + "\t");
                            else
                                rowBuilder.Append(dr[dc.ColumnName] + "\t");
                        }
                        else
                            rowBuilder.Append("\"" + dr[dc.ColumnName] + "\"" + "\t");
                    }

                    if (rowBuilder.Length > 0)
                    {
                        rowBuilder.Remove(rowBuilder.Length - 1, 1);

                        strBuilder.Append(rowBuilder + Environment.NewLine);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }

            // Placed on the clipboard as plain text only after the lock is released.
            Clipboard.SetData(DataFormats.Text, strBuilder.ToString());
        }

        private void gridview_DragObjectStart(object sender, DevExpress.XtraGrid.Views.Base.DragObjectStartEventArgs e)
        {
        }

        private void gridview_DragObjectDrop(object sender, DevExpress.XtraGrid.Views.Base.DragObjectDropEventArgs e)
        {
        }


        #region IDebugWindow Members

        /// <summary>
        /// Explicit IDebugWindow members forward to the form's own Visible and Close.
        /// </summary>
        bool IDebugWindow.Visible { get { return this.Visible; } set { this.Visible = value; } }
        void IDebugWindow.Close()
        {
            this.Close();
        }
        #endregion
    }
}
