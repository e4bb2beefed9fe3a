/*
 * A Windows Forms window that logs into a controller over telnet, asks it for its BACnet device
 * listing, and shows the reply as a tree of devices and their objects beside a read-only property
 * grid. Discovery runs as a work item on a WorkQueue that the form waits on. The worker writes its
 * results into form fields (BACnetDiscovery, update_Response), and the form reads them only after
 * WaitAll returns. createTree parses that text into BACnetDeviceNode and BACnetDeviceObjectNode
 * children of one BACnetRootNode, each holding objectEntry records. Object nodes enable buttons
 * that read or write their present-value entry through further telnet work items, passing the
 * target entry and the reply through the same shared fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using CTCThreadLib.Threading;
using LorsaLia.Controls;
using QuickBuilder.Util;
using QuickBuilder.Manager;
using QuickBuilder.ProjectResources;




namespace QuickBuilder.Project
{
    /// <summary>
    /// Hosts the tree in the left column, the property grid in the right column and the button
    /// panel below the tree. Each node type declared inside keeps a reference to this form so node
    /// code can marshal UI work onto the form's thread.
    /// </summary>
    public class BACnetExplorer : Form
    {
        public class objectEntries
        {
            ArrayList objectProperties = new ArrayList();

            public objectEntries()
            {
            }
        }
        /// <summary>
        /// One parsed property row from the discovery reply. Grid rows are built from category,
        /// desc and item; the name, instance and type fields are what the telnet get and set
        /// commands send for this row.
        /// </summary>
        public class objectEntry
        {
            public string deviceName;
            public int deviceInstance;
            public string objectName;
            public int objectInstance;
            public int objectType;

            /// <summary>
            /// category is "Device" or "Object" depending on the block the row came from. desc is
            /// the text before the first ": " and item the text after it, or a blank for list
            /// headers and list continuation rows.
            /// </summary>
            public string category;
            public string desc;
            public string item;

            public objectEntry()
            {
                this.category = "";
                this.desc = "";
                this.item = "";
                // -1 marks an instance or type not yet parsed; createTree also stores -1 when
                // int.Parse fails.
                this.deviceInstance = -1;
                this.objectInstance = -1;
                this.deviceName = "";
                this.objectName = "";
                this.objectType = -1;
            }
        }

        #region BENode Class
        /// <summary>
        /// Base for every node in this tree. The key goes to the tree node base class, and ce lets
        /// subclasses call Invoke on the owning form.
        /// </summary>
        public class BENode : Infragistics.Win.UltraWinTree.UltraTreeNode
        {
            //
            // Subinterfaces
            //

            public interface ICopyableNode { bool isOpenable(); void doCopy(string path, bool open); }

            public interface IDeletableNode { void doDelete(); bool canDelete(); } // currently unused

            //
            // Members
            //

            internal BACnetExplorer ce = null;

            public BENode(string key, BACnetExplorer ce)
                : base(key)
            {
                this.ce = ce;
            }

            //
            // Abstracts
            //

            virtual public string ToolTipText
            {
                // Returning null makes tree_MouseMove hide the tooltip; subclasses override this
                // to supply their own text.
                get
                {
                    return null;
                }
            }

            #region Utility Methods
            /// <summary>
            /// Converts bytes to kilobytes by shifting right 10 bits, but any positive value under
            /// 1024 gives 1 rather than 0. Examples: 500 gives 1, 1536 gives 1, 2048 gives 2, and 0
            /// or a negative gives 0.
            /// </summary>
            internal static long toK(long bytes)
            {
                return bytes <= 0 ? 0 : bytes >> 10 != 0 ? bytes >> 10 : 1;
            }
            #endregion
        }
        #endregion




        #region BACnetRootNode Class
        /// <summary>
        /// Single top node of the tree, standing for the controller itself; its label and grid rows
        /// read the controller's name and address each time they are asked for.
        /// </summary>
        public class BACnetRootNode : BENode
        {
            private ControllerResource controller = null;
            /// <summary>
            /// The key "/" identifies the root. updateIcon only touches the node image, so it can
            /// run before controller is stored.
            /// </summary>
            public BACnetRootNode(ControllerResource controller, BACnetExplorer ce)
                : base("/", ce)
            {
                updateIcon();	
				// Device children are kept in ascending text order, so the sortByName choice in
				// createTree decides whether devices line up by name or by identifier.
				Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.Ascending;

                this.controller = controller;
            }

            public void updateIcon()
            {
                // Nodes may be created off the UI thread. Invoke re-runs this method on the form's
                // thread, and the early return keeps the calling thread from also touching the
                // control.
                if (ce.InvokeRequired)
                {
                    ce.Invoke((MethodInvoker)(() => updateIcon()));
                    return;
                }

                // Index into the ceIL image list filled in InitializeComponent; device nodes use 1
                // and object nodes 2.
                Override.NodeAppearance.Image = 0;
            }


            #region Properties
            [Category("General")]
            [Viewable(true)]
            [ReadOnly(true)]
            [Description("The controller name")]
            public string name
            {
                // Read by tree_AfterSelect to build the root's "Controller" grid row, and by
                // ToolTipText.
                get
                {
                    return (controller.FriendlyName);
                }
            }

            [Category("Publish")]
            [Viewable(true)]
            [ReadOnly(true)]
            [Description("The host address of the controller")]
            public string address
            {
                get
                {
                    return (controller.Address);
                }
            }
            #endregion

            #region Overridden Methods
            public override string Text
            {
                get
                {
                    // The getter only reads FriendlyName, so the root's label always follows the
                    // current controller.
                    return (controller.FriendlyName);
                    
                }
            }

            public override string ToolTipText
            {
                get
                {
					// Example: a controller named X at address Y gives "'X' at address: Y".
					return ("\'" + name + "\' at address: " + address);
                }
            }
            #endregion

        }
        #endregion




        #region BACnetDeviceNode Class
        /// <summary>
        /// A discovered device; its objects are added as child nodes, and its own rows come from
        /// the device block of the reply.
        /// </summary>
        public class BACnetDeviceNode : BENode
        {
            private string nodeName;
            /// <summary>
            /// objectEntry records for the device block in reply order. createTree adds the node to
            /// the tree only when this list is non-empty.
            /// </summary>
            public ArrayList properties = new ArrayList();
            /// <summary>
            /// createTree builds these with an empty path and name, then sets Text once the block's
            /// name and identifier are known.
            /// </summary>
            public BACnetDeviceNode(string path, BACnetExplorer ce, string nodeName)
                : base(path, ce)
            {
                updateIcon();
                Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.Ascending;
                this.nodeName = nodeName;
            }
            public void updateIcon()
            {
                if (ce.InvokeRequired)
                {
                    ce.Invoke((MethodInvoker)(() => updateIcon()));
                    return;
                }

                this.Override.NodeAppearance.Image = 1;
            }
            
            public override string Text
            {
                get
                {
                    return (nodeName);
                }
                set
                {
                    // Storing into nodeName, which the getter returns, lets createTree relabel the
                    // node after parsing its block.
                    nodeName = value;
                }
            }

            public override string ToolTipText
            {
                get
                {
                    // An empty string rather than null, so tree_MouseMove still turns the tooltip
                    // on, with no text.
                    return ("");
                }
            }
        }
        #endregion


        #region BACnetDeviceObjectNode Class
        /// <summary>
        /// A discovered object under a device. It is the only node type whose selection enables the
        /// value update and refresh buttons.
        /// </summary>
        public class BACnetDeviceObjectNode : BENode
        {
            private string nodeName;
            /// <summary>
            /// Rows of the object block. The update and refresh handlers search this list for the
            /// first "present-value" row and replace it in place.
            /// </summary>
            public ArrayList properties = new ArrayList();
            public BACnetDeviceObjectNode(string path, BACnetExplorer ce, string nodeName)
                : base(path, ce)
            {
                updateIcon();
                Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.Ascending;
                this.nodeName = nodeName;

            }
            public void updateIcon()
            {
                if (ce.InvokeRequired)
                {
                    ce.Invoke((MethodInvoker)(() => updateIcon()));
                    return;
                }

                // Object nodes use image 2 of ceIL.
                this.Override.NodeAppearance.Image = 2;
            }
            public override string Text
            {
                get
                {
                    return (nodeName);
                }
                set
                {
                    nodeName = value;
                }
            }

            public override string ToolTipText
            {
                get
                {
                    // Same as device nodes: empty, not null, so the tooltip is turned on with no
                    // text.
                    return ("");
                }
            }
        }
        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the image list and tooltip created in InitializeComponent, so
            // disposing it releases them with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.Override @override1 = new Infragistics.Win.UltraWinTree.Override();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BACnetExplorer));
            this.status = new System.Windows.Forms.StatusStrip();
            this.statusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusWindow = new System.Windows.Forms.ToolStripStatusLabel();
            this.menu = new System.Windows.Forms.MenuStrip();
            this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
            this.props = new LorsaLia.Controls.FilteredPropertyGrid();
            this.tree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.ceIL = new System.Windows.Forms.ImageList(this.components);
            this.buttonPanel = new System.Windows.Forms.TableLayoutPanel();
            this.refreshValueButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.updateValueButton = new System.Windows.Forms.Button();
            this.sortByName_CheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.treeTT = new System.Windows.Forms.ToolTip(this.components);
            this.status.SuspendLayout();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sortByName_CheckBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // status
            // 
            this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusText,
            this.statusWindow});
            this.status.Location = new System.Drawing.Point(0, 412);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(962, 22);
            this.status.TabIndex = 1;
            this.status.Text = "Status";
            // 
            // statusText
            // 
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(0, 17);
            // 
            // statusWindow
            // 
            this.statusWindow.Name = "statusWindow";
            this.statusWindow.Size = new System.Drawing.Size(0, 17);
            // 
            // menu
            // 
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(962, 24);
            this.menu.TabIndex = 2;
            this.menu.Text = "Controller Explorer Menu";
            // 
            // mainPanel
            // 
            this.mainPanel.ColumnCount = 2;
            this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35.34304F));
            this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 64.65697F));
            this.mainPanel.Controls.Add(this.props, 1, 0);
            this.mainPanel.Controls.Add(this.tree, 0, 0);
            this.mainPanel.Controls.Add(this.buttonPanel, 0, 1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 24);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.RowCount = 2;
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.mainPanel.Size = new System.Drawing.Size(962, 388);
            this.mainPanel.TabIndex = 3;
            // 
            // props
            // 
            this.props.BrowsableProperties = null;
            this.props.Dock = System.Windows.Forms.DockStyle.Fill;
            this.props.HiddenAttributes = null;
            this.props.HiddenProperties = null;
            this.props.Location = new System.Drawing.Point(343, 3);
            this.props.Name = "props";
            this.props.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.props.Size = new System.Drawing.Size(616, 332);
            this.props.TabIndex = 0;
            // 
            // tree
            // 
            this.tree.AllowDrop = true;
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.HideSelection = false;
            this.tree.ImageList = this.ceIL;
            this.tree.Location = new System.Drawing.Point(3, 3);
            this.tree.Name = "tree";
            @override1.Sort = Infragistics.Win.UltraWinTree.SortType.None;
            this.tree.Override = @override1;
            this.tree.Size = new System.Drawing.Size(334, 332);
            this.tree.TabIndex = 1;
            this.tree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.tree_AfterSelect);
            this.tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tree_MouseMove);
            this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
            this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
            // 
            // ceIL
            // 
            this.ceIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ceIL.ImageStream")));
            this.ceIL.TransparentColor = System.Drawing.Color.Transparent;
            this.ceIL.Images.SetKeyName(0, "5300_16.png");
            this.ceIL.Images.SetKeyName(1, "folder.png");
            this.ceIL.Images.SetKeyName(2, "cabinet.png");
            this.ceIL.Images.SetKeyName(3, "document_plain.png");
            this.ceIL.Images.SetKeyName(4, "documents.png");
            this.ceIL.Images.SetKeyName(5, "hammer.png");
            this.ceIL.Images.SetKeyName(6, "cabinetLock.png");
            this.ceIL.Images.SetKeyName(7, "5300_16Lock.png");
            // 
            // buttonPanel
            // 
            this.buttonPanel.ColumnCount = 3;
            this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 42.93478F));
            this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.82635F));
            this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20.35928F));
            this.buttonPanel.Controls.Add(this.refreshValueButton, 0, 1);
            this.buttonPanel.Controls.Add(this.refreshButton, 0, 1);
            this.buttonPanel.Controls.Add(this.updateValueButton, 0, 0);
            this.buttonPanel.Controls.Add(this.sortByName_CheckBox, 1, 0);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPanel.Location = new System.Drawing.Point(3, 341);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.RowCount = 2;
            this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonPanel.Size = new System.Drawing.Size(334, 44);
            this.buttonPanel.TabIndex = 2;
            // 
            // refreshValueButton
            // 
            this.refreshValueButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.refreshValueButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshValueButton.Image")));
            this.refreshValueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.refreshValueButton.Location = new System.Drawing.Point(0, 22);
            this.refreshValueButton.Margin = new System.Windows.Forms.Padding(0);
            this.refreshValueButton.MinimumSize = new System.Drawing.Size(100, 0);
            this.refreshValueButton.Name = "refreshValueButton";
            this.refreshValueButton.Size = new System.Drawing.Size(143, 22);
            this.refreshValueButton.TabIndex = 2;
            this.refreshValueButton.Text = "Refresh Present Value";
            this.refreshValueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.treeTT.SetToolTip(this.refreshValueButton, "Update Present Value property");
            this.refreshValueButton.UseVisualStyleBackColor = true;
            this.refreshValueButton.Click += new System.EventHandler(this.refreshValueButton_Click);
            // 
            // refreshButton
            // 
            this.refreshButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
            this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.refreshButton.Location = new System.Drawing.Point(143, 22);
            this.refreshButton.Margin = new System.Windows.Forms.Padding(0);
            this.refreshButton.MinimumSize = new System.Drawing.Size(100, 0);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(122, 22);
            this.refreshButton.TabIndex = 1;
            this.refreshButton.Text = "Refresh Discovery";
            this.refreshButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.treeTT.SetToolTip(this.refreshButton, "Refresh Entire Discovery Tree");
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // updateValueButton
            // 
            this.updateValueButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.updateValueButton.Image = ((System.Drawing.Image)(resources.GetObject("updateValueButton.Image")));
            this.updateValueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.updateValueButton.Location = new System.Drawing.Point(0, 0);
            this.updateValueButton.Margin = new System.Windows.Forms.Padding(0);
            this.updateValueButton.MinimumSize = new System.Drawing.Size(100, 0);
            this.updateValueButton.Name = "updateValueButton";
            this.updateValueButton.Size = new System.Drawing.Size(143, 22);
            this.updateValueButton.TabIndex = 0;
            this.updateValueButton.Text = "Update Present Value";
            this.updateValueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.treeTT.SetToolTip(this.updateValueButton, "Update Present Value property");
            this.updateValueButton.UseVisualStyleBackColor = true;
            this.updateValueButton.Click += new System.EventHandler(this.updateValueButton_Click);
            this.updateValueButton.MouseHover += new System.EventHandler(this.update_MouseHover);
            // 
            // sortByName_CheckBox
            // 
            this.sortByName_CheckBox.Location = new System.Drawing.Point(146, 3);
            this.sortByName_CheckBox.Name = "sortByName_CheckBox";
            this.sortByName_CheckBox.Properties.Caption = "Sort By Name";
            this.sortByName_CheckBox.Size = new System.Drawing.Size(116, 19);
            this.sortByName_CheckBox.TabIndex = 3;
            this.sortByName_CheckBox.ToolTip = "Sort the Discovery Refresh by Name if checked, else by BACnet type.";
            // 
            // BACnetExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(962, 434);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.status);
            this.Controls.Add(this.menu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menu;
            this.Name = "BACnetExplorer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BACnetExplorer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BACnetExplorer_FormClosing);
            this.status.ResumeLayout(false);
            this.status.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sortByName_CheckBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip status;
        private System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.TableLayoutPanel mainPanel;
        private LorsaLia.Controls.FilteredPropertyGrid props;
        private Infragistics.Win.UltraWinTree.UltraTree tree;
        private System.Windows.Forms.ToolStripStatusLabel statusText;
        private System.Windows.Forms.ImageList ceIL;
        private System.Windows.Forms.ToolTip treeTT;
        private System.Windows.Forms.TableLayoutPanel buttonPanel;
        private System.Windows.Forms.Button updateValueButton;
        private System.Windows.Forms.ToolStripStatusLabel statusWindow;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button refreshValueButton;
        private DevExpress.XtraEditors.CheckEdit sortByName_CheckBox;

        private ControllerResource controller = null;
        /// <summary>
        /// Last node shown by tree_AfterSelect; the update and refresh buttons act on this rather
        /// than re-reading the tree's selection.
        /// </summary>
        private object selectedTreeObject;

		/// <summary>
		/// Queue for the discovery worker. It is replaced on each discovery, and FormClosing checks
		/// it to refuse closing while items remain.
		/// </summary>
		private WorkQueue work;

        private ArrayList devices = new ArrayList();
		public BACnetRootNode root = null;

        /// <summary>
        /// Raw telnet session log of the device listing. BeUpdateTelnetInfo writes it and
        /// createTree parses it; it stays empty when the reply contains "ERROR: ".
        /// </summary>
        public string BACnetDiscovery = "";

        /// <summary>
        /// Gate for drag and drop; refreshAll sets it false when building the tree throws.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Entry whose present value the next worker reads or writes. The button handlers set it
        /// just before queuing the work item, and the worker builds its command from it.
        /// </summary>
        private objectEntry update_objectEntry;
        /// <summary>
        /// Text the user typed, sent in quotes at the end of the set command.
        /// </summary>
        public string updateValue = "";
        /// <summary>
        /// Reply channel from the workers. It holds a session log on success, an error message, or
        /// empty when the reply contained "ERROR: ".
        /// </summary>
        private string update_Response = "";

        /// <summary>
        /// Grid contents, rebuilt from scratch on every selection or value change.
        /// </summary>
        private CustomClass myProperties;
        /// <summary>
        /// Node currently under the mouse, so the tooltip is recomputed only when the pointer moves
        /// onto a different node.
        /// </summary>
        private Infragistics.Win.UltraWinTree.UltraTreeNode projTTNode;

        public BACnetExplorer()
        {
            InitializeComponent();
            // Both value buttons stay disabled until tree_AfterSelect sees a single object node.
            updateValueButton.Enabled = false;
            refreshValueButton.Enabled = false;
        }
		
		public ControllerResource Controller
		{
			get
			{
				return controller;
			}
			set
			{
				controller = value;
			}
		}
		/// <summary>
		/// Entry point after construction. It creates the root, runs discovery synchronously and
		/// builds the tree, so every other tree operation depends on it having run first.
		/// </summary>
		public void set(ControllerResource _controller)
		{
			Controller = _controller;

			// root is created here; createTree, refreshDiscovery and the selection code all
			// dereference it.
			this.root = new BACnetRootNode (Controller, this);
            this.tree.Nodes.Add(this.root);
			
			updateTitle(Controller);
			setStatusText("Updating...");

            work = new WorkQueue();
            // Cleared so a failed exchange leaves nothing from an earlier run. createTree then
            // finds no device marker and leaves the root empty.
            BACnetDiscovery = "";
            update_Response = "";
            work.Add(new BeUpdateTelnetInfo(this));

			// Blocks the calling thread until the telnet exchange ends, so the fields the worker
			// writes are complete before the tree is built.
			work.WaitAll();

			root.updateIcon ();
			// Selecting the root fills the grid with the controller rows before refreshAll
			// rebuilds the children.
			refreshAndSelectNode (root);
            refreshAll();
            // Collapses the tree that refreshAll has just expanded.
            root.CollapseAll();
			updateValueButton.Enabled = false;
			refreshValueButton.Enabled = false;
			// Shows the worker's message. That message stays empty after a successful discovery
			// and so clears "Updating..."; it also replaces any message refreshAll set.
			setStatusText(update_Response);
		}
		/// <summary>
		/// Same sequence as set, but it keeps the existing root. Button states are left to the
		/// reselect call made through refreshAndSelectNode.
		/// </summary>
		private void refreshDiscovery()
		{
			// There is nothing to refresh until set has created the root.
			if (root == null) return;

			setStatusText("Updating...");

            work = new WorkQueue();
            BACnetDiscovery = "";
            update_Response = "";
            work.Add(new BeUpdateTelnetInfo(this));
            
            work.WaitAll();

			root.updateIcon ();
			refreshAndSelectNode (root);
            refreshAll();
            root.CollapseAll();
			setStatusText(update_Response);
		}

		public void updateTitle (ControllerResource cnode)
		{
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)(()=>updateTitle(cnode)));
				return;
			}

			// set title
			this.Text = "BACnet Explorer: '" + cnode.FriendlyName + "'";
		}
		/// <summary>
		/// Status messages from handlers and work items all pass through here. They land in
		/// statusWindow, not statusText.
		/// </summary>
		private void setStatusText (string text)
		{
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)(()=>setStatusText(text)));
				return;
			}

            statusWindow.Text = text;
		}
		/// <summary>
		/// Disables the tree and discovery button while the tree is rebuilt, so the user cannot
		/// select nodes that are being cleared.
		/// </summary>
		private void enableUI(bool enable)
		{
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)(()=>enableUI(enable)));
				return;
			}

			tree.Enabled = enable;
			refreshButton.Enabled = enable;
		}
		/// <summary>
		/// Invoke runs the delegate synchronously on the UI thread, so result is assigned before
		/// this method returns it.
		/// </summary>
		private bool getSortByName()
		{
			if (this.InvokeRequired)
			{
                bool result = true;
				this.Invoke ((MethodInvoker)(()=>result = getSortByName ()));
				return result;
			}

            if (sortByName_CheckBox.Checked) return true;
            else return false;
		}
		private void selectNode (Infragistics.Win.UltraWinTree.UltraTreeNode node)
		{
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)(()=>selectNode(node)));
				return;
			}

			node.Selected = true;
		}
		/// <summary>
		/// reselect calls tree_AfterSelect directly with the tree's current selection, so the grid
		/// and buttons match it whether or not the selection changed.
		/// </summary>
		private void refreshAndSelectNode (Infragistics.Win.UltraWinTree.UltraTreeNode node)
		{
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)(()=>refreshAndSelectNode(node)));
				return;
			}

			node.Selected = true;

			reselect();
		}
		private void updateProjects()
		{
			if (this.InvokeRequired)
			{
				this.Invoke((MethodInvoker)(()=>updateProjects()));
				return;
			}

			updateProjects(root);
		}
		private void updateProjects(Infragistics.Win.UltraWinTree.UltraTreeNode node)
		{
		}
		public void changeStartupProject(QBProjectNode node, bool isStartup)
		{
		}
		public void refreshFolder(FolderNode folder)
		{
		}
		/// <summary>
		/// Closing is refused while the discovery queue still holds items. Otherwise the
		/// controller's beWindow link to this form is cleared.
		/// </summary>
		private void BACnetExplorer_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (work.Count > 0)
			{
				e.Cancel = true;
				return;
			}
            Controller.beWindow = null;
		}
        /// <summary>
        /// Returns true when the tree was built. Any exception from createTree clears the device
        /// nodes, reports a status message and returns false. Both paths re-enable the tree and the
        /// refresh button.
        /// </summary>
        private bool refreshAll()
		{
            enableUI(false);
            try
            {
                bool result = true;
                // The checkbox is read only here, so changing it takes effect on the next
                // discovery refresh.
                createTree(BACnetDiscovery, getSortByName(), this);

                selectNode(root);
                tree.Enabled = true;
                enableUI(true);
                root.Expanded = true;
                return result;
            }
            catch (Exception)
            {
                connected = false;
                setStatusText("Unable to display BACnet discovery information.");
                root.Nodes.Clear();
            }
            tree.Enabled = true;
            enableUI(true);
            return false;
        }

        /// <summary>
        /// Parses ce.BACnetDiscovery into device and object nodes under ce.root. It walks the text
        /// one CRLF-terminated line at a time. "{ -- New" markers open blocks, and name/value lines
        /// fill the current block's properties. Running values (names, instances, type) carry from
        /// line to line, so each entry gets whatever was parsed before it.
        /// </summary>
        public void createTree(string text, bool sortByName, BACnetExplorer ce)
		{
            bool device = false;
            bool deviceObject = false;
            bool inBlock = false;
            BACnetDeviceNode newDevice = null;
            BACnetDeviceObjectNode newObject = null;
            string objName = "";
            string deviceName = "";
            string deviceId = "";
            string objInstance = "";
            int deviceInstance = -1;
            int objectInstance = -1;
            int objectType = -1;

            // The root is cleared first, so each call replaces the whole tree rather than merging
            // into it.
            ce.root.Nodes.Clear();

            //  Skip everything before the first device reply
            string newTag = ce.BACnetDiscovery;
            // Text before the first device marker, such as the echoed command, is dropped; without
            // a marker the tree stays empty.
            int idx = newTag.IndexOf("{ -- New Device");
            if (idx < 0)
            {
                return;
            }
            newTag = newTag.Substring(idx);

            //  Parse the BACnet Reply string into its individual lines
            while (true)
            {
                if (newTag.Length == 0)
                {
                    break;
                }
                // Only text followed by \r\n is handled. A final line without a line break is not
                // parsed when the loop ends.
                int re = newTag.IndexOf("\r\n");
                if (re < 0)
                {
                    break;
                }
                string s = newTag.Substring(0, re);
                // Leading spaces are removed so indented lines match the StartsWith checks below.
                s = s.TrimStart(' ');

                // Any "{ -- New" line closes the current block. The pending object is attached to
                // its device, and on a device marker the pending device is added to the root, each
                // only if it gathered at least one property.
                idx = s.IndexOf("{ -- New");
                if (idx >= 0)
                {
                    inBlock = false;

                    //  Look to see if this is a new device or a new object
                    int idx4b = s.IndexOf("{ -- New Device");
                    if (idx4b >= 0)
                    {
                        //  New Device found
                        if (newObject != null)
                        {
                            if (newObject.properties.Count > 0)
                            {
                                // Example: name "Pump" and identifier text "5" give "Pump 5" when
                                // sorting by name and "5 Pump" otherwise. The ascending sort then
                                // orders nodes by whichever part comes first.
                                if (sortByName)
                                {
                                    newObject.Text = objName + " " + objInstance;
                                }
                                else
                                {
                                    newObject.Text = objInstance + " " + objName;
                                }
                                objName = "";
                                newDevice.Nodes.Add(newObject);
                            }
                            newObject = null;
                        }
                        if (newDevice != null && newDevice.properties.Count > 0)
                        {
                            if (sortByName)
                            {
                                newDevice.Text = deviceName + " " + deviceId;
                            }
                            else
                            {
                                newDevice.Text = deviceId + " " + deviceName;
                            }
                            deviceName = "";
                            //  Add the Device Node to the tree
                            ce.root.Nodes.Add(newDevice);
                        }

                        //  Create a new Device Node
                        newDevice = new BACnetDeviceNode("", ce, "");
                        // device and deviceObject record which kind of block later lines belong
                        // to. Names and identifier texts restart empty for the new device.
                        device = true;
                        deviceObject = false;
                        deviceName = "";
                        objInstance = "";
                        deviceId = "";
                        objName = "";
                    }
                    else
                    {
                        // The object is attached to the device most recently opened, since
                        // newDevice only changes on a device marker.
                        if (newObject != null && newObject.properties.Count > 0)
                        {
                            if (sortByName)
                            {
                                newObject.Text = objName + " " + objInstance;
                            }
                            else
                            {
                                newObject.Text = objInstance + " " + objName;
                            }
                            objName = "";
                            newDevice.Nodes.Add(newObject);
                        }
                        //  Just a new object
                        newObject = new BACnetDeviceObjectNode("", ce, "");
                        device = false;
                        deviceObject = true;
                        objInstance = "";
                        objName = "";
                    }
                }
                if (device == true)
                {
                    // Lines without ": " matter only inside a list block. There they become extra
                    // rows with a blank name and the trimmed line as value.
                    idx = s.IndexOf(": ");
                    if (idx < 0)
                    {
                        if (inBlock == true)
                        {
                            if (s.Contains("--") == true || s.Contains("(") == true)   // Should capture any lines in a multi-device block
                            {
                                objectEntry propItem = new objectEntry();
                                propItem.deviceName = deviceName;
                                propItem.deviceInstance = deviceInstance;
                                propItem.objectInstance = objectInstance;
                                propItem.category = "Device";
                                propItem.desc = " ";
                                // Trailing '}' and spaces are cut, so a block's closing brace does
                                // not appear in the value.
                                s = s.TrimEnd(new char[] { '}', ' ' });
                                propItem.item = s;
                                newDevice.properties.Add(propItem);
                            }
                            else
                            {
                                if (s.Contains("{") == false) inBlock = false;   // End of multi-device block
                            }
                        }
                    }
                    else
                    {
                        // Lines starting with "--" are skipped even if they contain ": ".
                        if (s.StartsWith("--") == false)
                        {
                            // Example: for "object-name: Pump" idx is 11, so desc is "object-name"
                            // (text before index 11) and item is "Pump" (from index 13).
                            idx = idx + 2;
                            objectEntry propItem = new objectEntry();
                            propItem.deviceInstance = deviceInstance;
                            propItem.objectInstance = objectInstance;
                            propItem.objectName = objName;
                            propItem.category = "Device";
                            propItem.desc = s.Substring(0, idx - 2);
                            propItem.item = s.Substring(idx);
                            if (propItem.desc.StartsWith("object-name"))
                            {
                                deviceName = propItem.item;
                            }
                            else if (propItem.desc.StartsWith("object-type"))
                            {
                                // Example: item "abc (7)" has '(' at 4, giving "(7)" and then "7",
                                // so objectType becomes 7. Because num_idx must exceed 0, a value
                                // starting with '(' leaves objectType unchanged.
                                int num_idx = propItem.item.IndexOf('(');
                                if (num_idx > 0)
                                {
                                    string id = propItem.item.Substring(num_idx);
                                    id = id.TrimEnd(')');
                                    id = id.TrimStart('(');
                                    try
                                    {
                                        objectType = int.Parse(id);
                                    }
                                    catch (Exception)
                                    {
                                        objectType = -1;
                                    }
                                }
                            }
                            else if (propItem.desc.StartsWith("object-identifier"))
                            {
                                // deviceId keeps the whole value text for the node label, while
                                // deviceInstance is parsed from its last space-separated token.
                                // Example: "xyz 1234)" gives "1234)" and then 1234.
                                deviceId = propItem.item;
                                s = s.TrimEnd(' ');
                                idx = s.LastIndexOf(' ');
                                string id = s.Substring(idx + 1);
                                id = id.TrimEnd(')');
                                try
                                {
                                    deviceInstance = int.Parse(id);
                                }
                                catch (Exception)
                                {
                                    deviceInstance = -1;
                                }
                            }
                            // These three properties start a multi-line list. Their own row gets a
                            // blank value, and the following lines are captured by the inBlock
                            // branch above.
                            if (propItem.desc.StartsWith("protocol-services-supported") ||
                                propItem.desc.StartsWith("protocol-object-types-supported") ||
                                propItem.desc.StartsWith("object-list"))
                            {
                                inBlock = true;
                                propItem.item = " ";
                            }
                            else
                            {
                                inBlock = false;
                            }
                            // deviceName is copied here, after the object-name check, so the
                            // object-name row and later rows carry the name. Earlier rows carry
                            // the empty value set at the device marker.
                            propItem.objectType = objectType;
                            propItem.objectName = "";
                            propItem.deviceName = deviceName;
                            newDevice.properties.Add(propItem);
                        }
                    }
                }
                else if (deviceObject == true)
                {
                    // Object blocks have no list handling; lines without ": " are ignored.
                    idx = s.IndexOf(": ");
                    if (idx >= 0)
                    {
                        if (s.StartsWith("--") == false)
                        {
                            idx = idx + 2;
                            objectEntry propItem = new objectEntry();
                            // deviceName and deviceInstance come from the enclosing device block.
                            // The get and set data commands send them to address this object.
                            propItem.deviceName = deviceName;
                            propItem.deviceInstance = deviceInstance;
                            propItem.objectInstance = objectInstance;
                            propItem.category = "Object";
                            propItem.desc = s.Substring(0, idx - 2);
                            propItem.desc = propItem.desc.TrimStart(' ');
                            propItem.item = s.Substring(idx);
                            if (propItem.desc.StartsWith("object-type"))
                            {
                                int num_idx = propItem.item.IndexOf('(');
                                if (num_idx > 0)
                                {
                                    string id = propItem.item.Substring(num_idx);
                                    id = id.TrimEnd(')');
                                    id = id.TrimStart('(');
                                    try
                                    {
                                        objectType = int.Parse(id);
                                    }
                                    catch (Exception)
                                    {
                                        objectType = -1;
                                    }
                                }
                            }
                            else if (propItem.desc.StartsWith("object-name"))
                            {
                                objName = propItem.item;
                            }
                            else if (propItem.desc.StartsWith("object-identifier"))
                            {
                                // objInstance keeps the full value for the label; objectInstance
                                // is parsed from its last token, as for devices.
                                objInstance = propItem.item;
                                s = s.TrimEnd(' ');
                                idx = s.LastIndexOf(' ');
                                string id = s.Substring(idx + 1);
                                id = id.TrimEnd(')');
                                try
                                {
                                    objectInstance = int.Parse(id);
                                }
                                catch (Exception)
                                {
                                    objectInstance = -1;
                                }
                            }
                            propItem.objectType = objectType;
                            // Each row takes objName as parsed so far. The present-value row's
                            // name, instance and type are what the telnet commands send, so they
                            // reflect the lines that came before it in the block.
                            propItem.objectName = objName;
                            newObject.properties.Add(propItem);
                        }
                    }
                }
                try
                {
                    // Moves past the handled line and its CRLF. re + 2 cannot exceed the length,
                    // since the CRLF was found.
                    newTag = newTag.Substring(re + 2);
                }
                catch (Exception)
                {
                    break;
                }
            }

            //  Add the last pending nodes to the tree
            if (device == true) 
            {
                // After the loop the pending block is flushed. If the last marker was a device,
                // only that device is added; otherwise the pending object is attached and its
                // device added.
                if (newDevice != null && newDevice.properties.Count > 0)
                {
                    if (sortByName)
                    {
                        newDevice.Text = deviceName + " " + deviceId;
                    }
                    else
                    {
                        newDevice.Text = deviceId + " " + deviceName;
                    }
                    deviceName = null;
                    ce.root.Nodes.Add(newDevice);
                    return;
                }
            }
            else
            {
                if (newObject != null && newObject.properties.Count > 0)
                {
                    if (sortByName)
                    {
                        newObject.Text = objName + " " + objInstance;
                    }
                    else
                    {
                        newObject.Text = objInstance + " " + objName;
                    }
                    objName = "";
                    newDevice.Nodes.Add(newObject);
                }
                if (newDevice != null && newDevice.properties.Count > 0)
                {
                    if (sortByName)
                    {
                        newDevice.Text = deviceName + " " + deviceId;
                    }
                    else
                    {
                        newDevice.Text = deviceId + " " + deviceName;
                    }
                    deviceName = null;
                    ce.root.Nodes.Add(newDevice);
                }
            }
        }


		/// <summary>
		/// Runs the selection handler for the tree's current selection without waiting for a tree
		/// event.
		/// </summary>
		private void reselect()
		{
			tree_AfterSelect(this, new Infragistics.Win.UltraWinTree.SelectEventArgs(tree.SelectedNodes));
		}

		#region Tree Events
		private void tree_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
		{
			setStatusText ("");

			// With no selection or several selected nodes, both value buttons are disabled and the
			// grid keeps its previous contents.
			if (e.NewSelections.Count != 1)
			{
				updateValueButton.Enabled = false;
				refreshValueButton.Enabled = false;
				return;
			}

			object New = e.NewSelections[0];
            if (New is BACnetRootNode)
			{
				// Clear Window and display Properties of Controller
				myProperties = new CustomClass();
				myProperties.Clear();

                BACnetRootNode node = (BACnetRootNode)e.NewSelections[0];
				selectedTreeObject = node;

				CustomProperty item;

				// The root shows only the controller name and address, read live from the
				// controller.
				item = new CustomProperty("General","Controller",node.name,true,true);
				myProperties.Add(item);

				item = new CustomProperty("Publish","IP Address",node.address,true,true);
				myProperties.Add(item);

				props.SelectedObject = myProperties;

                ((PropertyGrid)props).SelectedObject = myProperties;
                props.Select();
				props.Refresh();

				// disable update button when displaying controller
				updateValueButton.Enabled = false;
				refreshValueButton.Enabled = false;

			}
            else if (New is BACnetDeviceNode)
			{
                updateValueButton.Enabled = false;
                refreshValueButton.Enabled = false;

                myProperties = new CustomClass();
				myProperties.Clear();

                BACnetDeviceNode node = (BACnetDeviceNode)e.NewSelections[0];
				selectedTreeObject = node;

				CustomProperty item;

                // One grid row per objectEntry, in the order createTree stored them.
                foreach (objectEntry property in node.properties)
                {
                    item = new CustomProperty(property.category, property.desc, property.item, true, true);
                    myProperties.Add(item);
                }

				props.SelectedObject = myProperties;

                ((PropertyGrid)props).SelectedObject = myProperties;
                props.Select();
				props.Refresh();

				// disable update button when displaying a device
				updateValueButton.Enabled = false;
				refreshValueButton.Enabled = false;
			}
            else if (New is BACnetDeviceObjectNode)
			{
                myProperties = new CustomClass();
				myProperties.Clear();

                BACnetDeviceObjectNode node = (BACnetDeviceObjectNode)e.NewSelections[0];
				selectedTreeObject = node;

				CustomProperty item;

                foreach (objectEntry property in node.properties)
                {
                    item = new CustomProperty(property.category, property.desc, property.item, true, true);
                    myProperties.Add(item);
                }

				props.SelectedObject = myProperties;

                ((PropertyGrid)props).SelectedObject = myProperties;
                props.Select();
				props.Refresh();

				// Only object nodes enable the value buttons; their handlers do nothing for root
				// or device nodes.
				updateValueButton.Enabled = true;
				refreshValueButton.Enabled = true;
			}
            else
			{
				updateValueButton.Enabled = false;
				refreshValueButton.Enabled = false;
			}
		}

		private void tree_MouseMove(object sender, MouseEventArgs e)
		{
			// The node under the mouse pointer, or null over empty space.
			Infragistics.Win.UltraWinTree.UltraTreeNode node = tree.GetNodeFromPoint (new Point(e.X, e.Y));

			if (node != projTTNode)
			{
				projTTNode = node;

				if (node == null)
				{
					treeTT.Active = false;
					return;
				}

				if (node is BENode)
				{
					string tooltip = (node as BENode).ToolTipText;

					// Null hides the tooltip; any other string, including an empty one, turns it
					// on for the whole tree control.
					if (tooltip != null)
					{
						treeTT.SetToolTip(tree, tooltip);
						treeTT.Active = true;
						return;
					}
				}

				treeTT.Active = false;
			}
		}
		#endregion

		private void refreshButton_Click(object sender, EventArgs e)
		{
			refreshDiscovery();
		}

		/// <summary>
		/// Use the Windows shell to retrieve any folder by path.
		/// </summary>
		/// <param name="folder">Path of the folder to return.</param>
		/// <returns></returns>
		public Shell32.Folder2 GetShell32NameSpaceFolder(object folder)
		{
			// Creates the Shell.Application COM object from its ProgID and calls NameSpace through
			// late binding, casting the returned folder to Folder2.
			Type shellAppType = Type.GetTypeFromProgID("Shell.Application");

			object shell = Activator.CreateInstance(shellAppType);
			return (Shell32.Folder2)shellAppType.InvokeMember("NameSpace",
															   System.Reflection.
															   BindingFlags.InvokeMethod, null, shell,
															   new object[] { folder });
		}

        /// <summary>
        /// Removes CR, LF and double quotes. The value then cannot break the command onto a new
        /// telnet line or end the quoted value in the set command.
        /// </summary>
        private static string telnetSafe(string value)
        {
            if (value == null) return value;
            return value.Replace("\r", "").Replace("\n", "").Replace("\"", "");
        }

        /// <summary>
        /// Work item that fetches the device listing. It writes the log into BACnetDiscovery and
        /// any failure text into update_Response for the waiting form to read.
        /// </summary>
        private class BeUpdateTelnetInfo : CTCThreadLib.Threading.WorkItem
        {
            private BACnetExplorer ce;
            public BeUpdateTelnetInfo(BACnetExplorer ce)
            {
                this.ce = ce;
            }
            public override void Perform()
            {
                try
                {
                    // Port 23, with the timeout taken from the controller settings.
                    ScriptingTelnet st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    bool result = st.Connect();
                    if (result == true)
                    {
                        // Each step waits for exact prompt text, trailing spaces included, before
                        // sending the next reply.
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        st.SendAndWait("get bacnet devices", ce.Controller.telnetPrompt());
                        // A reply containing "ERROR: " is stored as empty, which createTree turns
                        // into an empty tree, and update_Response stays empty.
                        if (st.SessionLog.Contains("ERROR: "))
                        {
                            ce.BACnetDiscovery = "";
                        }
                        else
                        {
                            ce.BACnetDiscovery = st.SessionLog;
                        }
                        st.Disconnect();
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                    }
                }
                catch (Exception)
                {
                    // Any exception during the exchange, not only a timeout, produces this
                    // message.
                    ce.update_Response = "ERROR:  TIMEDOUT on connection.";
                }
            }
        }

        /// <summary>
        /// Work item that reads one value for update_objectEntry. On a connect failure or exception
        /// it leaves update_Response untouched, so the caller's empty value shows as a blank
        /// status.
        /// </summary>
        private class BeRefreshTelnetValue : CTCThreadLib.Threading.WorkItem
        {
            private BACnetExplorer ce;
            public BeRefreshTelnetValue(BACnetExplorer ce)
            {
                this.ce = ce;
            }
            public override void Perform()
            {
                try
                {
                    ScriptingTelnet st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    bool result = st.Connect();
                    if (result == true)
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        // Example: device "D" instance 5, object "O" instance 2, type 0 give "get
                        // bacnet data D, 5, O, 2, 0, 85".
                        string command = "get bacnet data " + telnetSafe(ce.update_objectEntry.deviceName) + ", ";
                        command += ce.update_objectEntry.deviceInstance + ", ";
                        command += telnetSafe(ce.update_objectEntry.objectName) + ", ";
                        command += ce.update_objectEntry.objectInstance + ", ";
                        command += ce.update_objectEntry.objectType + ", 85";
                        st.SendAndWait(command, ce.Controller.telnetPrompt());
                        if (st.SessionLog.Contains("ERROR: "))
                        {
                            ce.update_Response = "";
                        }
                        else
                        {
                            ce.update_Response = st.SessionLog;
                        }
                        st.Disconnect();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        private const int BIF_NEWDIALOGSTYLE = 0x0040;
        /// <summary>
        /// Work item that writes updateValue to the object in update_objectEntry. The reply goes to
        /// update_Response for updateValueButton_Click to check for "SUCCESS: ".
        /// </summary>
        private class BeUpdateTelnetValue : CTCThreadLib.Threading.WorkItem
        {
            private BACnetExplorer ce;
            public BeUpdateTelnetValue(BACnetExplorer ce)
            {
                this.ce = ce;
            }
            public override void Perform()
            {
                try
                {
                    ScriptingTelnet st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    bool result = st.Connect();
                    if (result == true)
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        string command = "set bacnet data " + telnetSafe(ce.update_objectEntry.deviceName) + ", ";
                        command += ce.update_objectEntry.deviceInstance + ", ";
                        command += telnetSafe(ce.update_objectEntry.objectName) + ", ";
                        command += ce.update_objectEntry.objectInstance + ", ";
                        // Example: typed value 12 ends the command with ", 0, 85, "12"" for type
                        // 0. Quotes in the value are stripped first, so they cannot end the quoted
                        // text early.
                        command += ce.update_objectEntry.objectType + ", 85, \"" + telnetSafe(ce.updateValue) + "\"";
                        st.SendAndWait(command, ce.Controller.telnetPrompt());
                        if (st.SessionLog.Contains("ERROR: "))
                        {
                            ce.update_Response = "";
                        }
                        else
                        {
                            ce.update_Response = st.SessionLog;
                        }
                        st.Disconnect();
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                    }
                }
                catch (Exception)
                {
                    ce.update_Response = "ERROR:  TIMEDOUT on connection.";
                }
            }
        }


        #region Drag & Drop Handling

        /// <summary>
        /// Shows a copy effect only when connected, the data is a file list, and the pointer is
        /// over a FolderNode; the target node is selected to show where the drop lands.
        /// </summary>
        private void tree_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (!connected)
                return;

            bool isFileDrop = e.Data.GetDataPresent(DataFormats.FileDrop);

            if (!isFileDrop)
                return;

            string[] sources = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (sources == null)
                return;

            foreach (string source in sources)
            {
            }

            // as yields null when the node under the pointer is not a FolderNode, and the drag is
            // then refused.
            FolderNode dest = tree.GetNodeFromPoint(tree.PointToClient(new Point(e.X, e.Y))) as FolderNode; // as opposed to (FolderNode)

            if (dest == null)
                return;

            e.Effect = DragDropEffects.Copy;
            dest.Selected = true;
        }

        /// <summary>
        /// Applies the same checks as tree_DragOver before reading the dropped file list.
        /// </summary>
        private void tree_DragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (!connected)
                return;

            bool isFileDrop = e.Data.GetDataPresent(DataFormats.FileDrop);

            if (!isFileDrop)
                return;

            FolderNode dest = tree.GetNodeFromPoint(tree.PointToClient(new Point(e.X, e.Y))) as FolderNode; // as opposed to (FolderNode)

            if (dest == null)
                return;

            string[] sources = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (sources == null)
                return;

            foreach (string source in sources)
            {
            }
        }

        #endregion

        private void update_MouseHover(object sender, EventArgs e)
        {
            if (updateValueButton.Enabled == false)
            {
            }
        }

        /// <summary>
        /// Prompts for a new present value and writes it to the device, then updates the stored
        /// entry and the grid only when the reply contains "SUCCESS: ".
        /// </summary>
        private void updateValueButton_Click(object sender, EventArgs e)
        {
            object node = selectedTreeObject;

            if (node is BACnetRootNode)
            {
                return;
            }
            else if (node is BACnetDeviceNode)
            {
                return;
            }
            else if (node is BACnetDeviceObjectNode)
            {
                setStatusText("Updating present value...");

                BACnetDeviceObjectNode objNode = (BACnetDeviceObjectNode)node;
                if (objNode.properties.Count > 0)
                {
                    int msg_idx = 0;
                    // Only the first entry whose name starts with "present-value" is handled; the
                    // loop breaks after a success.
                    foreach (objectEntry entry in objNode.properties)
                    {
                        if (entry.desc.StartsWith("present-value") == true)
                        {
                            WorkQueue work = new WorkQueue();
                            update_objectEntry = entry;
                            update_Response = "";
                            updateValue = "";

                            // A cancelled prompt clears the status and returns without contacting
                            // the controller.
                            InputBoxResult result = InputBox.Show("Enter New Present Value:", "Update BACNet Object: " + entry.objectName);
                            if (result.ReturnCode != DialogResult.OK)
                            {
                                setStatusText("");
                                return;
                            }
                            updateValue = result.Text;
                            if (updateValue.Length == 0)
                            {
                                setStatusText("No new data entered?");
                                return;
                            }
                            work.Add(new BeUpdateTelnetValue(this));
                            // Blocks the UI thread until the telnet write finishes.
                            work.WaitAll();

                            if (update_Response.Contains("SUCCESS: "))
                            {
                                // The typed text is stored as the new value; the controller is not
                                // read back.
                                entry.item = updateValue;
                            }
                            else
                            {
                                // Shows "ERROR:  No connection.", the connection error text, or an
                                // empty status when the reply contained "ERROR: ".
                                setStatusText(update_Response);
                                return;
                            }
                            // msg_idx counts the entries before this one, so RemoveAt and Insert
                            // put the same object back at its own position.
                            objNode.properties.RemoveAt(msg_idx);
                            objNode.properties.Insert(msg_idx, entry);

                            // The grid is rebuilt from the node's list so the new value appears.
                            myProperties = new CustomClass();
                            myProperties.Clear();

                            CustomProperty item;
                            foreach (objectEntry property in objNode.properties)
                            {
                                item = new CustomProperty(property.category, property.desc, property.item, true, true);
                                myProperties.Add(item);
                            }
                            props.SelectedObject = myProperties;

                            ((PropertyGrid)props).SelectedObject = myProperties;
                            props.Select();
                            props.Refresh();
                            setStatusText("Present value updated.");
                            break;
                        }
                        msg_idx++;
                    }
                }
                else
                {
                    setStatusText("No objects to refresh.");
                }
            }
        }

        /// <summary>
        /// Reads the present value from the device and copies the reply's value text into the first
        /// "present-value" entry, then rebuilds the grid.
        /// </summary>
        private void refreshValueButton_Click(object sender, EventArgs e)
        {
            object node = selectedTreeObject;

            if (node is BACnetRootNode)
            {
                return;
            }
            else if (node is BACnetDeviceNode)
            {
                return;
            }
            else if (node is BACnetDeviceObjectNode)
            {
                setStatusText("Refreshing present value...");

                BACnetDeviceObjectNode objNode = (BACnetDeviceObjectNode)node;
                if (objNode.properties.Count > 0)
                {
                    int msg_idx = 0;
                    foreach (objectEntry entry in objNode.properties)
                    {
                        if (entry.desc.StartsWith("present-value") == true)
                        {
                            WorkQueue work = new WorkQueue();
                            update_objectEntry = entry;
                            update_Response = "";
                            work.Add(new BeRefreshTelnetValue(this));
                            work.WaitAll();

                            if (update_Response.Contains("SUCCESS: "))
                            {
                                // Example: reply "...SUCCESS: 72.5\r\n..." gives idx at "SUCCESS:
                                // "; skipping 8 characters leaves " 72.5\r\n...", trimming gives
                                // "72.5\r\n...", and cutting at '\r' stores "72.5".
                                int idx = update_Response.IndexOf("SUCCESS: ");
                                update_Response = update_Response.Substring(idx + 8);
                                update_Response = update_Response.TrimStart(' ');
                                idx = update_Response.IndexOf('\r');
                                // If no '\r' follows, the handler returns with the entry unchanged
                                // and the status still reading "Refreshing present value...".
                                if (idx < 0) return;
                                update_Response = update_Response.Substring(0, idx);
                                entry.item = update_Response;
                            }
                            else
                            {
                                // With no "SUCCESS: " the status shows the reply as is, which is
                                // empty when the worker blanked it or could not connect.
                                setStatusText(update_Response);
                                return;
                            }
                            objNode.properties.RemoveAt(msg_idx);
                            objNode.properties.Insert(msg_idx, entry);

                            myProperties = new CustomClass();
                            myProperties.Clear();

                            CustomProperty item;
                            foreach (objectEntry property in objNode.properties)
                            {
                                item = new CustomProperty(property.category, property.desc, property.item, true, true);
                                myProperties.Add(item);
                            }
                            props.SelectedObject = myProperties;

                            ((PropertyGrid)props).SelectedObject = myProperties;
                            props.Select();
                            props.Refresh();
                            setStatusText("Present value refreshed.");
                            break;
                        }
                        msg_idx++;
                    }
                }
                else
                {
                    setStatusText("No objects to refresh.");
                }
            }
        }

    }
}
