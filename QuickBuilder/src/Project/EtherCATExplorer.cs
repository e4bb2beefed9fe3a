/*
 * Opens a Telnet session (port 23) to a controller, runs text commands about its EtherCAT modules
 * and slaves, and shows the replies as a tree, a property grid, a read-only log box and a status
 * line. Every command is a WorkItem subclass whose Perform logs in, sends one command and writes
 * the cleaned reply or an ERROR text into a shared string field of the form. The calling method
 * clears that field, queues the item on a fresh WorkQueue, waits with WaitAll and then reads the
 * field. createTree parses the discovery text line by line into module, slave and object nodes,
 * and fetches each module's user options and each register list over Telnet while it parses.
 * Selecting a module node sets activeBoardNumber and activeSlotNumber, which the button handlers
 * check and the command items put into their commands.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Shell32;
using Infragistics.Win.UltraWinTree;
using CTCThreadLib.Threading;
using LorsaLia.Controls;
using ActiproSoftware.SyntaxEditor;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.Threading;
using System.Security.Cryptography;
using System.Reflection;
using QuickBuilder.ProjectResources;
using System.Drawing.Design;

namespace QuickBuilder.Project
{
	public class EtherCATExplorer : Form
	{
		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusStrip status;
		private System.Windows.Forms.MenuStrip menu;
		private System.Windows.Forms.TableLayoutPanel mainPanel;
		/// <summary>
		/// Shows a CustomClass that tree_AfterSelect builds for each selection, not the tree node
		/// itself.
		/// </summary>
		private LorsaLia.Controls.FilteredPropertyGrid props;
		/// <summary>
		/// Its ImageList is resIL, so ImageIcons values and the raw numbers in set_subObjectIcon
		/// are indexes into resIL.
		/// </summary>
		private Infragistics.Win.UltraWinTree.UltraTree tree;
		private System.Windows.Forms.ToolStripStatusLabel statusText;
		private System.Windows.Forms.ImageList ceIL;
		/// <summary>
		/// Shared by every button tooltip and by tree_MouseMove. Setting Active to false there
		/// switches off the whole component, so button tooltips also stop until the pointer reaches
		/// a node with tooltip text.
		/// </summary>
		private System.Windows.Forms.ToolTip treeTT;
		/// <summary>
		/// setStatusText writes only to this label, and every operation reports through it.
		/// </summary>
		private System.Windows.Forms.ToolStripStatusLabel statusWindow;
		public System.Windows.Forms.ImageList resIL;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button refreshButton;
		/// <summary>
		/// No event is wired to this checkbox. getSortByName reads it only when the tree is
		/// rebuilt, so toggling it takes effect on the next refresh or configuration read.
		/// </summary>
		private DevExpress.XtraEditors.CheckEdit sortByName_CheckBox;
		private System.Windows.Forms.Button refreshMessages_button;
		private System.Windows.Forms.Button clearMessages_button;
		/// <summary>
		/// Read-only and without word wrap; messages_TextChanged resets its width to the measured
		/// width of its text.
		/// </summary>
		private System.Windows.Forms.RichTextBox messages;
		private System.Windows.Forms.Button eraseConfigButton;
		private System.Windows.Forms.Button readConfigButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button createConfigButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button restartNetworkButton;
		private System.Windows.Forms.Button license_button;
		private System.Windows.Forms.Button user_option_button;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button reboot_button;
		private System.Windows.Forms.Button FOE_Transfer_button;

		/// <summary>
		/// Disposing components also releases resIL, ceIL and treeTT, because InitializeComponent
		/// creates them inside that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a two-column, two-row table: the tree at top left, the property grid at top
		/// right, the button panels at bottom left and the log box at bottom right. The bottom row
		/// is fixed at 224 pixels and the top row takes the rest. It wires the tree's select,
		/// mouse-move and drag events, each button's Click handler and FormClosing, and loads the
		/// images from the form's resources. resIL keys are assigned by position, so the image
		/// order must stay in step with the ImageIcons values.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinTree.Override _override1 = new Infragistics.Win.UltraWinTree.Override();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EtherCATExplorer));
			this.status = new System.Windows.Forms.StatusStrip();
			this.statusText = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusWindow = new System.Windows.Forms.ToolStripStatusLabel();
			this.menu = new System.Windows.Forms.MenuStrip();
			this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.props = new LorsaLia.Controls.FilteredPropertyGrid();
			this.tree = new Infragistics.Win.UltraWinTree.UltraTree();
			this.resIL = new System.Windows.Forms.ImageList(this.components);
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.FOE_Transfer_button = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.user_option_button = new System.Windows.Forms.Button();
			this.license_button = new System.Windows.Forms.Button();
			this.createConfigButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.eraseConfigButton = new System.Windows.Forms.Button();
			this.readConfigButton = new System.Windows.Forms.Button();
			this.refreshButton = new System.Windows.Forms.Button();
			this.sortByName_CheckBox = new DevExpress.XtraEditors.CheckEdit();
			this.reboot_button = new System.Windows.Forms.Button();
			this.restartNetworkButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.refreshMessages_button = new System.Windows.Forms.Button();
			this.clearMessages_button = new System.Windows.Forms.Button();
			this.messages = new System.Windows.Forms.RichTextBox();
			this.ceIL = new System.Windows.Forms.ImageList(this.components);
			this.treeTT = new System.Windows.Forms.ToolTip(this.components);
			this.status.SuspendLayout();
			this.mainPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sortByName_CheckBox.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// status
			// 
			this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.statusText,
			this.statusWindow});
			this.status.Location = new System.Drawing.Point(0, 635);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(1087, 22);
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
			this.menu.Size = new System.Drawing.Size(1087, 24);
			this.menu.TabIndex = 2;
			this.menu.Text = "Controller Explorer Menu";
			// 
			// mainPanel
			// 
			this.mainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.mainPanel.ColumnCount = 2;
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.11197F));
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.88803F));
			this.mainPanel.Controls.Add(this.props, 1, 0);
			this.mainPanel.Controls.Add(this.tree, 0, 0);
			this.mainPanel.Controls.Add(this.splitContainer1, 0, 1);
			this.mainPanel.Controls.Add(this.messages, 1, 1);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 24);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.RowCount = 2;
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 224F));
			this.mainPanel.Size = new System.Drawing.Size(1087, 611);
			this.mainPanel.TabIndex = 3;
			// 
			// props
			// 
			this.props.BrowsableProperties = null;
			this.props.Dock = System.Windows.Forms.DockStyle.Fill;
			this.props.HiddenAttributes = null;
			this.props.HiddenProperties = null;
			this.props.Location = new System.Drawing.Point(482, 3);
			this.props.Name = "props";
			this.props.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this.props.Size = new System.Drawing.Size(602, 381);
			this.props.TabIndex = 0;
			// 
			// tree
			// 
			this.tree.AllowDrop = true;
			this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tree.HideSelection = false;
			this.tree.ImageList = this.resIL;
			this.tree.Location = new System.Drawing.Point(3, 3);
			this.tree.Name = "tree";
			_override1.Sort = Infragistics.Win.UltraWinTree.SortType.None;
			this.tree.Override = _override1;
			this.tree.Size = new System.Drawing.Size(473, 381);
			this.tree.TabIndex = 1;
			this.tree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.tree_AfterSelect);
			this.tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tree_MouseMove);
			this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
			this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
			// 
			// resIL
			// 
			this.resIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("resIL.ImageStream")));
			this.resIL.TransparentColor = System.Drawing.Color.Transparent;
			this.resIL.Images.SetKeyName(0, "");
			this.resIL.Images.SetKeyName(1, "");
			this.resIL.Images.SetKeyName(2, "");
			this.resIL.Images.SetKeyName(3, "");
			this.resIL.Images.SetKeyName(4, "");
			this.resIL.Images.SetKeyName(5, "");
			this.resIL.Images.SetKeyName(6, "");
			this.resIL.Images.SetKeyName(7, "");
			this.resIL.Images.SetKeyName(8, "");
			this.resIL.Images.SetKeyName(9, "");
			this.resIL.Images.SetKeyName(10, "");
			this.resIL.Images.SetKeyName(11, "");
			this.resIL.Images.SetKeyName(12, "5300_16.png");
			this.resIL.Images.SetKeyName(13, "5300e_16.png");
			this.resIL.Images.SetKeyName(14, "5300r_16.png");
			this.resIL.Images.SetKeyName(15, "");
			this.resIL.Images.SetKeyName(16, "");
			this.resIL.Images.SetKeyName(17, "");
			this.resIL.Images.SetKeyName(18, "");
			this.resIL.Images.SetKeyName(19, "");
			this.resIL.Images.SetKeyName(20, "");
			this.resIL.Images.SetKeyName(21, "");
			this.resIL.Images.SetKeyName(22, "");
			this.resIL.Images.SetKeyName(23, "");
			this.resIL.Images.SetKeyName(24, "");
			this.resIL.Images.SetKeyName(25, "");
			this.resIL.Images.SetKeyName(26, "");
			this.resIL.Images.SetKeyName(27, "");
			this.resIL.Images.SetKeyName(28, "");
			this.resIL.Images.SetKeyName(29, "");
			this.resIL.Images.SetKeyName(30, "");
			this.resIL.Images.SetKeyName(31, "");
			this.resIL.Images.SetKeyName(32, "");
			this.resIL.Images.SetKeyName(33, "");
			this.resIL.Images.SetKeyName(34, "");
			this.resIL.Images.SetKeyName(35, "");
			this.resIL.Images.SetKeyName(36, "");
			this.resIL.Images.SetKeyName(37, "");
			this.resIL.Images.SetKeyName(38, "");
			this.resIL.Images.SetKeyName(39, "");
			this.resIL.Images.SetKeyName(40, "");
			this.resIL.Images.SetKeyName(41, "");
			this.resIL.Images.SetKeyName(42, "");
			this.resIL.Images.SetKeyName(43, "");
			this.resIL.Images.SetKeyName(44, "");
			this.resIL.Images.SetKeyName(45, "");
			this.resIL.Images.SetKeyName(46, "");
			this.resIL.Images.SetKeyName(47, "");
			this.resIL.Images.SetKeyName(48, "document_edit.png");
			this.resIL.Images.SetKeyName(49, "data_into.png");
			this.resIL.Images.SetKeyName(50, "data_out.png");
			this.resIL.Images.SetKeyName(51, "up_down.ico");
			this.resIL.Images.SetKeyName(52, "table.png");
			this.resIL.Images.SetKeyName(53, "gear.png");
			this.resIL.Images.SetKeyName(54, "cpu_view.png");
			this.resIL.Images.SetKeyName(55, "pid_16.png");
			this.resIL.Images.SetKeyName(56, "xvar_16.png");
			this.resIL.Images.SetKeyName(57, "line-chart.png");
			this.resIL.Images.SetKeyName(58, "window_view.png");
			this.resIL.Images.SetKeyName(59, "begin.png");
			this.resIL.Images.SetKeyName(60, "comment.png");
			this.resIL.Images.SetKeyName(61, "cstep.png");
			this.resIL.Images.SetKeyName(62, "decision.png");
			this.resIL.Images.SetKeyName(63, "do.png");
			this.resIL.Images.SetKeyName(64, "done.png");
			this.resIL.Images.SetKeyName(65, "event.png");
			this.resIL.Images.SetKeyName(66, "function.png");
			this.resIL.Images.SetKeyName(67, "go2.png");
			this.resIL.Images.SetKeyName(68, "mod.png");
			this.resIL.Images.SetKeyName(69, "modstart.png");
			this.resIL.Images.SetKeyName(70, "msb.png");
			this.resIL.Images.SetKeyName(71, "step.png");
			this.resIL.Images.SetKeyName(72, "csb.png");
			this.resIL.Images.SetKeyName(73, "ipo_16.png");
			this.resIL.Images.SetKeyName(74, "document.png");
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitContainer1.Location = new System.Drawing.Point(28, 403);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.FOE_Transfer_button);
			this.splitContainer1.Panel1.Controls.Add(this.label4);
			this.splitContainer1.Panel1.Controls.Add(this.user_option_button);
			this.splitContainer1.Panel1.Controls.Add(this.license_button);
			this.splitContainer1.Panel1.Controls.Add(this.createConfigButton);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.eraseConfigButton);
			this.splitContainer1.Panel1.Controls.Add(this.readConfigButton);
			this.splitContainer1.Panel1.Controls.Add(this.refreshButton);
			this.splitContainer1.Panel1.Controls.Add(this.sortByName_CheckBox);
			this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.reboot_button);
			this.splitContainer1.Panel2.Controls.Add(this.restartNetworkButton);
			this.splitContainer1.Panel2.Controls.Add(this.label3);
			this.splitContainer1.Panel2.Controls.Add(this.refreshMessages_button);
			this.splitContainer1.Panel2.Controls.Add(this.clearMessages_button);
			this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
			this.splitContainer1.Size = new System.Drawing.Size(422, 191);
			this.splitContainer1.SplitterDistance = 246;
			this.splitContainer1.TabIndex = 4;
			// 
			// FOE_Transfer_button
			// 
			this.FOE_Transfer_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.FOE_Transfer_button.Image = ((System.Drawing.Image)(resources.GetObject("FOE_Transfer_button.Image")));
			this.FOE_Transfer_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.FOE_Transfer_button.Location = new System.Drawing.Point(125, 147);
			this.FOE_Transfer_button.Margin = new System.Windows.Forms.Padding(0);
			this.FOE_Transfer_button.Name = "FOE_Transfer_button";
			this.FOE_Transfer_button.Size = new System.Drawing.Size(114, 34);
			this.FOE_Transfer_button.TabIndex = 18;
			this.FOE_Transfer_button.Text = "FOE Transfer";
			this.FOE_Transfer_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.FOE_Transfer_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.FOE_Transfer_button, "Transfer a file for the selected slave node if FOE is supported.");
			this.FOE_Transfer_button.UseVisualStyleBackColor = true;
			this.FOE_Transfer_button.Click += new System.EventHandler(this.FOE_Transfer_button_Click);
			// 
			// label4
			// 
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.Location = new System.Drawing.Point(9, 141);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(224, 2);
			this.label4.TabIndex = 17;
			// 
			// user_option_button
			// 
			this.user_option_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.user_option_button.Image = ((System.Drawing.Image)(resources.GetObject("user_option_button.Image")));
			this.user_option_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.user_option_button.Location = new System.Drawing.Point(7, 147);
			this.user_option_button.Margin = new System.Windows.Forms.Padding(0);
			this.user_option_button.Name = "user_option_button";
			this.user_option_button.Size = new System.Drawing.Size(114, 34);
			this.user_option_button.TabIndex = 16;
			this.user_option_button.Text = "User Options";
			this.user_option_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.user_option_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.user_option_button, "Read/Update the EtherCAT Master user options.");
			this.user_option_button.UseVisualStyleBackColor = true;
			this.user_option_button.Click += new System.EventHandler(this.user_option_button_Click);
			// 
			// license_button
			// 
			this.license_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.license_button.Image = ((System.Drawing.Image)(resources.GetObject("license_button.Image")));
			this.license_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.license_button.Location = new System.Drawing.Point(125, 101);
			this.license_button.Margin = new System.Windows.Forms.Padding(0);
			this.license_button.Name = "license_button";
			this.license_button.Size = new System.Drawing.Size(114, 34);
			this.license_button.TabIndex = 15;
			this.license_button.Text = "License";
			this.license_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.license_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.license_button, "View/Update EtherCAT IO License for a specific module.");
			this.license_button.UseVisualStyleBackColor = true;
			this.license_button.Click += new System.EventHandler(this.license_button_Click);
			// 
			// createConfigButton
			// 
			this.createConfigButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.createConfigButton.Image = ((System.Drawing.Image)(resources.GetObject("createConfigButton.Image")));
			this.createConfigButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.createConfigButton.Location = new System.Drawing.Point(125, 53);
			this.createConfigButton.Margin = new System.Windows.Forms.Padding(0);
			this.createConfigButton.Name = "createConfigButton";
			this.createConfigButton.Size = new System.Drawing.Size(114, 34);
			this.createConfigButton.TabIndex = 14;
			this.createConfigButton.Text = "Create Config";
			this.createConfigButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.createConfigButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.createConfigButton, "Generate a configuration file from the online slaves and store it internal to EtherCAT module.");
			this.createConfigButton.UseVisualStyleBackColor = true;
			this.createConfigButton.Click += new System.EventHandler(this.createConfigButton_Click);
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Location = new System.Drawing.Point(10, 47);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 2);
			this.label2.TabIndex = 13;
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(10, 93);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 2);
			this.label1.TabIndex = 12;
			// 
			// eraseConfigButton
			// 
			this.eraseConfigButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.eraseConfigButton.Image = ((System.Drawing.Image)(resources.GetObject("eraseConfigButton.Image")));
			this.eraseConfigButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.eraseConfigButton.Location = new System.Drawing.Point(7, 101);
			this.eraseConfigButton.Margin = new System.Windows.Forms.Padding(0);
			this.eraseConfigButton.Name = "eraseConfigButton";
			this.eraseConfigButton.Size = new System.Drawing.Size(114, 34);
			this.eraseConfigButton.TabIndex = 11;
			this.eraseConfigButton.Text = "Erase Config";
			this.eraseConfigButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.eraseConfigButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.eraseConfigButton, "Erase the EtherCAT configuration file on a module.");
			this.eraseConfigButton.UseVisualStyleBackColor = true;
			this.eraseConfigButton.Click += new System.EventHandler(this.eraseConfigButton_Click);
			// 
			// readConfigButton
			// 
			this.readConfigButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.readConfigButton.Image = ((System.Drawing.Image)(resources.GetObject("readConfigButton.Image")));
			this.readConfigButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.readConfigButton.Location = new System.Drawing.Point(7, 53);
			this.readConfigButton.Margin = new System.Windows.Forms.Padding(0);
			this.readConfigButton.Name = "readConfigButton";
			this.readConfigButton.Size = new System.Drawing.Size(114, 34);
			this.readConfigButton.TabIndex = 10;
			this.readConfigButton.Text = "Read Configs";
			this.readConfigButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.readConfigButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.readConfigButton, "Read any stored EtherCAT configuration files from all modules and update the discovery tree.");
			this.readConfigButton.UseVisualStyleBackColor = true;
			this.readConfigButton.Click += new System.EventHandler(this.readConfigButton_Click);
			// 
			// refreshButton
			// 
			this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
			this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.refreshButton.Location = new System.Drawing.Point(7, 7);
			this.refreshButton.Margin = new System.Windows.Forms.Padding(0);
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.Size = new System.Drawing.Size(114, 34);
			this.refreshButton.TabIndex = 8;
			this.refreshButton.Text = "Refresh Slaves";
			this.refreshButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.refreshButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.refreshButton, "Refresh the discovery tree with all online slave information.");
			this.refreshButton.UseVisualStyleBackColor = true;
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// sortByName_CheckBox
			// 
			this.sortByName_CheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sortByName_CheckBox.Location = new System.Drawing.Point(130, 16);
			this.sortByName_CheckBox.Name = "sortByName_CheckBox";
			this.sortByName_CheckBox.Properties.Caption = "Sort By Name";
			this.sortByName_CheckBox.Size = new System.Drawing.Size(94, 19);
			this.sortByName_CheckBox.TabIndex = 9;
			this.treeTT.SetToolTip(this.sortByName_CheckBox, "Sort online slave discovery tree information by name.");
			// 
			// reboot_button
			// 
			this.reboot_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.reboot_button.Image = ((System.Drawing.Image)(resources.GetObject("reboot_button.Image")));
			this.reboot_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.reboot_button.Location = new System.Drawing.Point(20, 147);
			this.reboot_button.Margin = new System.Windows.Forms.Padding(0);
			this.reboot_button.Name = "reboot_button";
			this.reboot_button.Size = new System.Drawing.Size(131, 34);
			this.reboot_button.TabIndex = 15;
			this.reboot_button.Text = "Reboot Controller";
			this.reboot_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.reboot_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.reboot_button, "Reboots the controller if online, can take up to 30 seconds.");
			this.reboot_button.UseVisualStyleBackColor = true;
			this.reboot_button.Click += new System.EventHandler(this.reboot_button_Click);
			// 
			// restartNetworkButton
			// 
			this.restartNetworkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.restartNetworkButton.Image = ((System.Drawing.Image)(resources.GetObject("restartNetworkButton.Image")));
			this.restartNetworkButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.restartNetworkButton.Location = new System.Drawing.Point(20, 101);
			this.restartNetworkButton.Margin = new System.Windows.Forms.Padding(0);
			this.restartNetworkButton.Name = "restartNetworkButton";
			this.restartNetworkButton.Size = new System.Drawing.Size(131, 34);
			this.restartNetworkButton.TabIndex = 14;
			this.restartNetworkButton.Text = "Restart Network";
			this.restartNetworkButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.restartNetworkButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.restartNetworkButton, "Restarts and scans all EtherCAT slaves on network (for discovery only).");
			this.restartNetworkButton.UseVisualStyleBackColor = true;
			this.restartNetworkButton.Click += new System.EventHandler(this.restartNetworkButton_Click);
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.Location = new System.Drawing.Point(22, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(125, 2);
			this.label3.TabIndex = 13;
			// 
			// refreshMessages_button
			// 
			this.refreshMessages_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.refreshMessages_button.Image = ((System.Drawing.Image)(resources.GetObject("refreshMessages_button.Image")));
			this.refreshMessages_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.refreshMessages_button.Location = new System.Drawing.Point(20, 8);
			this.refreshMessages_button.Margin = new System.Windows.Forms.Padding(0);
			this.refreshMessages_button.Name = "refreshMessages_button";
			this.refreshMessages_button.Size = new System.Drawing.Size(131, 34);
			this.refreshMessages_button.TabIndex = 10;
			this.refreshMessages_button.Text = "Refresh Log Buffers";
			this.refreshMessages_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.refreshMessages_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.refreshMessages_button, "Refresh message log display window for all modules.");
			this.refreshMessages_button.UseVisualStyleBackColor = true;
			this.refreshMessages_button.Click += new System.EventHandler(this.refreshMessages_Click);
			// 
			// clearMessages_button
			// 
			this.clearMessages_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.clearMessages_button.Image = global::QuickBuilder.Properties.Resources.qs4error_error;
			this.clearMessages_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.clearMessages_button.Location = new System.Drawing.Point(20, 53);
			this.clearMessages_button.Margin = new System.Windows.Forms.Padding(0);
			this.clearMessages_button.Name = "clearMessages_button";
			this.clearMessages_button.Size = new System.Drawing.Size(131, 34);
			this.clearMessages_button.TabIndex = 11;
			this.clearMessages_button.Text = "Clear Log Buffer";
			this.clearMessages_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.clearMessages_button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.treeTT.SetToolTip(this.clearMessages_button, "Clear message log buffer on a module.");
			this.clearMessages_button.UseVisualStyleBackColor = true;
			this.clearMessages_button.Click += new System.EventHandler(this.clearMessages_button_Click);
			// 
			// messages
			// 
			this.messages.BackColor = System.Drawing.Color.White;
			this.messages.Location = new System.Drawing.Point(482, 390);
			this.messages.Name = "messages";
			this.messages.ReadOnly = true;
			this.messages.Size = new System.Drawing.Size(602, 204);
			this.messages.TabIndex = 5;
			this.messages.Text = "";
			this.treeTT.SetToolTip(this.messages, "EtherCAT Master log buffer messages");
			this.messages.WordWrap = false;
			this.messages.TextChanged += new System.EventHandler(this.messages_TextChanged);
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
			// treeTT
			// 
			this.treeTT.AutoPopDelay = 8000;
			this.treeTT.InitialDelay = 500;
			this.treeTT.IsBalloon = true;
			this.treeTT.ReshowDelay = 100;
			// 
			// EtherCATExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1087, 657);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.status);
			this.Controls.Add(this.menu);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menu;
			this.Name = "EtherCATExplorer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EtherCATExplorer";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EtherCATExplorer_FormClosing);
			this.status.ResumeLayout(false);
			this.status.PerformLayout();
			this.mainPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sortByName_CheckBox.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// -1 in any of these means nothing is chosen. activeBoardNumber and activeSlotNumber come
		/// from the selected module node. While parsing, createTree overwrites activeModuleNumber
		/// and activeSlotNumber, and restores only activeSlotNumber afterwards. activeSlaveNumber
		/// and activeRegAccess feed only the register-list command.
		/// </summary>
		public int activeBoardNumber = -1, activeModuleNumber = -1, activeSlotNumber = -1, activeSlaveNumber = -1;
		/// <summary>
		/// Appended as the last word of the register-list command; createTree sets it to rreg or
		/// wreg before each call.
		/// </summary>
		public string activeRegAccess = "";

		private System.Collections.ArrayList devices = new System.Collections.ArrayList();		// will have APP:VM

		/// <summary>
		/// Shared result buffer for most command items. Callers clear it, queue an item, and read
		/// it after WaitAll. It holds either the cleaned reply or an ERROR text, so the command
		/// that ran last decides what createTree, the log box or the status bar sees.
		/// </summary>
		public string EtherCATDiscovery = "";
		/// <summary>
		/// Written by EcGetUserOptions. On success it is emptied after the values have been copied
		/// into the option fields; on failure it keeps the error text.
		/// </summary>
		public string EtherCATOptions = "";
		/// <summary>
		/// Written by EcUpdateTelnetRegisters and split by createTree into register folder and
		/// value nodes.
		/// </summary>
		public string EtherCATRegisters = "";
		private int slave = 1;
		private string regAccessType = "readall";
		public string updateValue = "";
		/// <summary>
		/// Outcome text set by the command items; they copy it into the buffer field that their
		/// caller reads.
		/// </summary>
		private string update_Response = "";

		/// <summary>
		/// Indexes into resIL. DIN 0x15 is 21, DOUT 0x16 is 22, AIN 0x17 is 23, AOUT 0x18 is 24 and
		/// UNKNOWN 0x21 is 33, the same numbers set_subObjectIcon and createTree pass directly.
		/// </summary>
		public enum ImageIcons
		{
			FOLDER = 1,
			X = 6,
			CTC_CONTROLLER = 0x0C,
			CONTROLLER = 0x0E,				// generic controller
			DIN = 0x15,
			DOUT = 0x16,
			AIN = 0x17,
			AOUT = 0x18,
			SCAN = 0x1A,
            MOTOR = 0x1B,
			UNKNOWN = 0x21,
			CHECK = 0x2F,
		    TABLE = 0x34,
		    GEAR = 0x35,
		    CPU = 0x36,
		    PID = 0x37,
		    DOC = 0x4A,
		}

        public class objectEntries
        {
            private System.Collections.ArrayList objectProperties = new System.Collections.ArrayList();
        }

		/// <summary>
		/// One 'key: value' line from a slave or object section. It is kept in that node's
		/// properties list and becomes one read-only property-grid row when the node is selected;
		/// desc holds the key and item holds the value.
		/// </summary>
		public class slaveEntry
		{
			public string deviceName, slaveName;
			public int deviceInstance, slaveInstance;
			public string category, desc, item;
			public slaveEntry()
			{
				this.category = "";
				this.desc = "";
				this.item = "";
				this.deviceInstance = -1;
				this.slaveInstance = -1;
				this.deviceName = "";
				this.slaveName = "";
			}
		}

		#region "Commands"
		/// <summary>
		/// Runs the summary discovery command. A reply containing ERROR: leaves EtherCATDiscovery
		/// empty, so createTree finds no '*** ' marker and leaves only the root. A failed
		/// connection or an exception puts an ERROR text there instead, which set then shows in the
		/// status bar.
		/// </summary>
		private class EcUpdateTelnetInfo : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetInfo(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
                try
                {
                    // Port 23 is the Telnet port; the timeout comes from the controller resource.
                    st = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        // Login sequence shared by all items: wait for the login prompt, send the
                        // user name, send the password, then wait for the shell prompt. This item
                        // alone passes the bad-login prompt as well, through
                        // WaitForText_DeviceCheck.
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText_DeviceCheck(ce.Controller.telnetPrompt(), ce.Controller.telnetBadPrompt());

                        // Clearing the log right before the command leaves only the command echo
                        // and its reply in SessionLog, without the login exchange.
                        st.ClearSessionLog();
                        st.SendAndWait("get ethercat info summary", ce.Controller.telnetPrompt());
                        if (st.SessionLog.Contains("ERROR: "))
                        {
                            ce.EtherCATDiscovery = "";
                        }
                        else
                        {
                            ce.EtherCATDiscovery = st.SessionLog;
                        }
                        st.Disconnect();
                        return;
                    }

                    ce.update_Response = "ERROR:  No connection.";
                    ce.EtherCATDiscovery = ce.update_Response;
                    return;
                }
                catch (Exception ex)
                {
                    // Unlike the other items, this one keeps the exception message in the reported
                    // text.
                    ce.update_Response = "ERROR:  " + ex.Message + ".";
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                    {
                        st.Disconnect();
                    }
                    return;
                }
			}
		}

		/// <summary>
		/// Same flow as EcUpdateTelnetInfo, using the stored-configuration command instead.
		/// </summary>
		private class EcUpdateTelnetReadConfig : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetReadConfig(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
                    st = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
					if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
						st.WaitForText(ce.Controller.telnetPrompt());

						st.ClearSessionLog();
						st.SendAndWait("get ethercat expected info", ce.Controller.telnetPrompt());
						if (st.SessionLog.Contains("ERROR: "))
						{
							ce.EtherCATDiscovery = "";
						}
						else
						{
							ce.EtherCATDiscovery = st.SessionLog;
						}
						st.Disconnect();
						return;
					}

					// On this path, and in the catch below, only update_Response is set.
					// EtherCATDiscovery keeps the empty value readConfig gave it, so the rebuilt
					// tree shows no modules.
					ce.update_Response = "ERROR:  No connection.";
					return;
				}
				catch(Exception ex)
				{
					// Every exception, whatever its cause, is reported with the same fixed text;
					// the other items below do the same.
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

        /// <summary>
        /// Fetches the log buffer text that refreshMessages puts into the log box.
        /// </summary>
        private class EcUpdateTelnetMessages : WorkItem
        {
            private EtherCATExplorer ce;

            public EcUpdateTelnetMessages(EtherCATExplorer ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                QuickBuilder.Util.ScriptingTelnet st = null;
                try
                {
                    st = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        st.SendAndWait("get ethercat messages", ce.Controller.telnetPrompt());

                        ce.EtherCATDiscovery = st.SessionLog;
                        // Cuts everything up to the last echo of the command. 'get ethercat
                        // messages' is 21 characters, so adding 23 also skips the two characters
                        // that follow it.
                        if (ce.EtherCATDiscovery.Contains("get ethercat messages"))
                        {
                                ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("get ethercat messages") + 23);               
                        }
                        // Drops the last 12 characters whenever the prompt occurs anywhere in the
                        // remaining text, not only at its end.
                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                        {
                                ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);
                        }

                        st.Disconnect();
                        return;
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ce.update_Response = "ERROR:  TIMEDOUT on connection.";
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                    {
                        st.Disconnect();
                    }
                    return;
                }
            }
        }

		/// <summary>
		/// Fetches the register list of one slave. The slot, slave number and access word come from
		/// activeSlotNumber, activeSlaveNumber and activeRegAccess, which createTree sets just
		/// before it calls registerList.
		/// </summary>
		private class EcUpdateTelnetRegisters : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetRegisters(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
                    st = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
				    if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
						st.WaitForText(ce.Controller.telnetPrompt());
                        
						st.ClearSessionLog();
                        // With slot 2, slave 5 and rreg, the command is 'get ethercat slave reg
                        // list 2 5 rreg'.
                        string command = "get ethercat slave reg list " + ce.activeSlotNumber + " " + ce.activeSlaveNumber + " " + ce.activeRegAccess;
						st.SendAndWait(command, ce.Controller.telnetPrompt());

						ce.EtherCATRegisters = st.SessionLog;
						// Keeps the text from 23 characters after the start of the last command
						// echo, then trims 12 characters from the end when the prompt appears.
						if (ce.EtherCATRegisters.Contains(command))
							ce.EtherCATRegisters = ce.EtherCATRegisters.Substring(ce.EtherCATRegisters.LastIndexOf(command) + 23);
						if (ce.EtherCATRegisters.Contains(ce.Controller.telnetPrompt()))
							ce.EtherCATRegisters = ce.EtherCATRegisters.Substring(0, ce.EtherCATRegisters.Length - 12);
						st.Disconnect();
						return;
					}
					
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATRegisters = ce.update_Response;
					return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATRegisters = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Erases the stored configuration file of the module in activeSlotNumber, using a fixed
		/// timeout value of 60000 instead of the controller's Telnet timeout. EtherCATDiscovery
		/// ends up with the text from the first ERROR: onward, or from the last SUCCESS onward, or
		/// the whole log if neither appears. eraseConfig then shows that text in the status bar.
		/// </summary>
		private class EcUpdateTelnetEraseConfig : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetEraseConfig(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
					st = new Util.ScriptingTelnet(ce.Controller.Address, 23, 60000);
					if (st.Connect())
					{
                        st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

						st.ClearSessionLog();
						st.SendAndWait("erase ethercat config file slot " + ce.activeSlotNumber, ce.Controller.telnetPrompt());
						// save the output to see what was transferred
						if (st.SessionLog.Contains("ERROR: "))
						{
							ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
						}
						else
						{
							ce.EtherCATDiscovery = st.SessionLog;
							if (ce.EtherCATDiscovery.Contains("SUCCESS:"))
							{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("SUCCESS"));
							}
						}
						// Removes the final 16 characters when the prompt occurs anywhere in the
						// kept text. The restart, reboot, create and clear items apply the same
						// trim.
						if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
						{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 16);
						}						
						st.Disconnect();
						return;
					}
						
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Handles the reply exactly as EcUpdateTelnetEraseConfig does, for the network-restart
		/// command on activeSlotNumber, but uses the controller's own timeout.
		/// </summary>
		private class EcUpdateTelnetRestartNetwork : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetRestartNetwork(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
                    st = new Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());
                        
						st.ClearSessionLog();
						st.SendAndWait("restart ethercat network slot " + ce.activeSlotNumber, ce.Controller.telnetPrompt());
						// save the output to see what was transferred
						if (st.SessionLog.Contains("ERROR: "))
						{
							ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
						}
						else
						{
							ce.EtherCATDiscovery = st.SessionLog;
							if (ce.EtherCATDiscovery.Contains("SUCCESS:"))
							{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("SUCCESS"));
							}
						}
						if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
						{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 16);
						}						
                        st.Disconnect();
                        return;
                    }
				
                    ce.update_Response = "ERROR:  No connection.";
                    ce.EtherCATDiscovery = ce.update_Response;
                    return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Serves both rebootNetwork and restartingController. The command it sends depends on
		/// isPC, which set derives from the controller's compiler type.
		/// </summary>
		private class EcUpdateTelnetRebootNetwork : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetRebootNetwork(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
                    st = new Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
					if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
						st.WaitForText(ce.Controller.telnetPrompt());
                        
						st.ClearSessionLog();
                        // A PC realtime controller gets 'set restart' and the item waits for the
                        // prompt. Any other controller gets 'reset', and the item waits for the
                        // reboot reply text instead of the prompt.
                        if (ce.isPC)
                        {
                            st.SendAndWait("set restart", ce.Controller.telnetPrompt());
                            if (st.SessionLog.Contains("ERROR: "))
                            {
                                ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
                            }
                            else
                            {
                                // On success a fixed SUCCESS text replaces the session log, so
                                // only an ERROR text can still contain the prompt for the trim
                                // below.
                                ce.update_Response = "SUCCESS:  Controller program restarted...";
                                ce.EtherCATDiscovery = ce.update_Response;
                            }
                        }
                        else
                        {
                            st.SendAndWait("reset", "Rebooting controller via Monitor");
                            if (st.SessionLog.Contains("ERROR: "))
                            {
                                ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
                            }
                            else
                            {
                                ce.update_Response = "SUCCESS:  Controller rebooting, may take up to 30 seconds...";
                                ce.EtherCATDiscovery = ce.update_Response;
                            }
                        }
                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                        {
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 16);
                        }
						st.Disconnect();
						return;
					}
	
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Same reply handling and fixed 60000 timeout as EcUpdateTelnetEraseConfig, for the
		/// generate command. createConfigButton_Click first asks for confirmation, with a warning
		/// that the existing file will be erased.
		/// </summary>
		private class EcUpdateTelnetCreateConfig : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetCreateConfig(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
					st = new Util.ScriptingTelnet(ce.Controller.Address, 23, 60000);
					if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

						st.ClearSessionLog();
						st.SendAndWait("generate ethercat config file slot " + ce.activeSlotNumber, ce.Controller.telnetPrompt());
						// save the output to see what was transferred
						if (st.SessionLog.Contains("ERROR: "))
						{
							ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
						}
						else
						{
							ce.EtherCATDiscovery = st.SessionLog;
							if (ce.EtherCATDiscovery.Contains("SUCCESS:"))
							{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("SUCCESS"));
							}
						}
						if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
						{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 16);
						}						
						st.Disconnect();
						return;
					}
						
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// On success EtherCATDiscovery becomes empty, so clearMessages blanks the status bar; only
		/// error text is shown.
		/// </summary>
		private class EcUpdateTelnetClearMessages : WorkItem
		{
			private EtherCATExplorer ce;

			public EcUpdateTelnetClearMessages(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				QuickBuilder.Util.ScriptingTelnet st = null;
				try
				{
                    st = new Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
					if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

						st.ClearSessionLog();
						st.SendAndWait("clear ethercat messages slot " + ce.activeSlotNumber, ce.Controller.telnetPrompt());
						if (st.SessionLog.Contains("ERROR: "))
						{
							ce.EtherCATDiscovery = st.SessionLog.Substring(st.SessionLog.IndexOf("ERROR: "));
						}
						else
						{
							// An empty string here is what makes the status bar go blank after a
							// successful clear.
							ce.EtherCATDiscovery = "";
						}
						if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
						{
								ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 16);
						}						
						st.Disconnect();
						return;
					}
						
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					return;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  TIMEDOUT on connection.";
					ce.EtherCATDiscovery = ce.update_Response;
					if (st != null)
					{
						st.Disconnect();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Reads one module's user options into pdo_cycle_time through init_retries. createTree
		/// runs it for every module header, so the virtual_drives and end_or_beg values it reads
		/// decide whether, and where, virtual axis nodes are added. On any failure the option
		/// fields keep their earlier values and EtherCATOptions holds an ERROR text.
		/// </summary>
		private class EcGetUserOptions : WorkItem	// read the master user options
		{
			private EtherCATExplorer ce;
			private QuickBuilder.Util.ScriptingTelnet st;

			public EcGetUserOptions(EtherCATExplorer ce)
			{
				this.ce = ce;
			}

			public override void Perform()
			{
				try
				{
                    st = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
					if (st.Connect())
					{
						st.WaitForText("Login:  ");
						st.SendAndWait("admin", "Password:  ");
						st.SendText(ce.Controller.Password);
						st.WaitForText(ce.Controller.telnetPrompt());

						st.ClearSessionLog();
                        string command = "get ethercat user options slot " + ce.activeSlotNumber;
                        // The offset skips the echoed command plus two characters. 'get ethercat
                        // user options slot ' is 31 characters long. Slot 3 makes the command 32
                        // characters, so the offset is 34; slot 12 makes it 33, so the offset is
                        // 35.
                        int offset = 0;
                        if (ce.activeSlotNumber >= 10)
                        {
                            offset = 35;
                        }
                        else
                        {
                            offset = 34;
                        }
						st.SendAndWait(command, ce.Controller.telnetPrompt());
						// save the output to see what was transferred
						ce.EtherCATOptions = st.SessionLog;
						if (ce.EtherCATOptions.Contains(command))
							ce.EtherCATOptions = ce.EtherCATOptions.Substring(ce.EtherCATOptions.LastIndexOf(command) + offset);
						if (ce.EtherCATOptions.Contains(ce.Controller.telnetPrompt()))
							ce.EtherCATOptions = ce.EtherCATOptions.Substring(0, ce.EtherCATOptions.Length - 12);

                        // 'SUCCESS:  User Options = ' is 25 characters, matching the index + 25
                        // below that starts the text at the first value.
                        int index = ce.EtherCATOptions.LastIndexOf("SUCCESS:  User Options = ");
                        if (index == -1)
                        {
                            // When the success marker is missing, an 'ERROR: Invalid' reply is
                            // reported as outdated firmware and anything else as a generic
                            // failure. Both paths return without touching the option fields.
                            index = ce.EtherCATOptions.LastIndexOf("ERROR: Invalid");
                            if (index >= 0)
                            {
                                ce.update_Response = "ERROR:  Firmware needs updating, invalid command.";
                                ce.EtherCATOptions = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  MAC Address command request failed.";
                                ce.EtherCATOptions = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                        }

						ce.EtherCATOptions = ce.EtherCATOptions.Substring(index + 25);
						// Values are separated by ', ', and splitting on both the comma and the
						// space leaves an empty string between each pair. For example, '1000, 3,
						// 2' becomes '1000', '', '3', '', '2'. That is why only the even indexes 0
						// to 12 are read, giving seven values.
						char[] delimiter = new char[] { ' ', ',', '\n', '\r'};
						string[] values = ce.EtherCATOptions.Split(delimiter);
						// A reply with fewer than 13 pieces, or an empty piece at an even index,
						// throws on the indexing or in StringToInt. It then lands in the catch,
						// which reports bad parameters; fields assigned before the failure keep
						// their new values.
						try
						{
							ce.pdo_cycle_time = EtherCATExplorer.StringToInt(values[0].ToCharArray());
							ce.worst_case_pdo_timeout = EtherCATExplorer.StringToInt(values[2].ToCharArray());
							ce.pdo_retries = EtherCATExplorer.StringToInt(values[4].ToCharArray());
							ce.virtual_drives = EtherCATExplorer.StringToInt(values[6].ToCharArray());
							ce.end_or_beg = EtherCATExplorer.StringToInt(values[8].ToCharArray());
							ce.wait_forever = EtherCATExplorer.StringToInt(values[10].ToCharArray());
							ce.init_retries = EtherCATExplorer.StringToInt(values[12].ToCharArray());
							ce.EtherCATOptions = "";
							ce.update_Response = "User Options refreshed.";
							st.Disconnect();
						}
						catch(Exception ex)
						{
							ce.update_Response = "ERROR:  Bad option parameters read.";
							ce.EtherCATOptions = ce.update_Response;
							st.Disconnect();
						}
						return;
					}
					
					ce.update_Response = "ERROR:  No connection.";
					ce.EtherCATOptions = ce.update_Response;
				}
				catch(Exception ex)
				{
					ce.update_Response = "ERROR:  " + ex.Message;
					ce.EtherCATOptions = ce.update_Response;
					st.Disconnect();
				}
			}
		}
		#endregion

		/// <summary>
		/// Assigned through Controller in set. Its address, password, prompts and timeout drive
		/// every Telnet item, and it opens the license, user-option and file-transfer windows.
		/// </summary>
		private QuickBuilder.ProjectResources.ControllerResource controller;
		private object selectedTreeObject;
		/// <summary>
		/// Replaced by a new queue for each operation, and FormClosing refuses to close while it
		/// still holds items. createTree queues onto whatever queue is current, so a caller must
		/// create one before the tree is built.
		/// </summary>
		private CTCThreadLib.Threading.WorkQueue work;
        /// <summary>
        /// True only for a PC_Realtime controller. It switches the reboot button to a program
        /// restart and changes the command that EcUpdateTelnetRebootNetwork sends.
        /// </summary>
        private bool isPC = false;
		public EtherCATRootNode root;
		/// <summary>
		/// Set to false when tree building fails; the drag handlers return early while it is false.
		/// </summary>
		private bool connected;
		/// <summary>
		/// These seven fields are filled by EcGetUserOptions from the user-options reply;
		/// createTree reads only virtual_drives and end_or_beg.
		/// </summary>
		private int pdo_cycle_time;
		private int worst_case_pdo_timeout;
		private int pdo_retries;
		private int virtual_drives;
		private int end_or_beg;
		private int wait_forever;
		private int init_retries;
		/// <summary>
		/// Rebuilt on every selection and handed to the property grid.
		/// </summary>
		private CustomClass myProperties;

		#region Explorer methods
		/// <summary>
		/// Only builds the controls. set must be called before anything else, because it creates
		/// root, work and the controller link that the rest of the form relies on.
		/// </summary>
		public EtherCATExplorer()
		{
			InitializeComponent();
			messages.Text = "";
		}

		public QuickBuilder.ProjectResources.ControllerResource Controller
		{
			get
			{
				return this.controller;
			}
			set
			{
				this.controller = value;
			}
		}

		/// <summary>
		/// Initialises the window for one controller and runs the first discovery synchronously on
		/// the calling thread. root must be in the tree before refreshAndSelectNode and createTree
		/// run, since they select it and clear and refill its children. Afterwards the status bar
		/// shows the discovery text only if that text starts with ERROR:; otherwise the status is
		/// cleared, replacing any message refreshAll left.
		/// </summary>
		public void set(QuickBuilder.ProjectResources.ControllerResource _controller)
		{
			this.Controller = _controller;
			this.root = new EtherCATRootNode(this.Controller, this);
			tree.Nodes.Add(this.root);

			updateTitle(Controller);
			setStatusText("Updating...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetInfo(this));
			work.WaitAll();

			root.updateIcon();
			refreshAndSelectNode(root);
            refreshAll(true);
			if (EtherCATDiscovery.StartsWith("ERROR:"))
			{
				setStatusText(EtherCATDiscovery);
			}
			else
			{
				setStatusText("");
			}

            // isPC is decided only after the first discovery, so it affects only later reboot
            // requests.
            if (Controller.Compiler == QuickBuilder.ProjectResources.ControllerResource.compilerTypes.PC_Realtime)
            {
                isPC = true;
                reboot_button.Text = "Restart Controller";
                treeTT.SetToolTip(reboot_button, "Restart the Incentive application program and motion MSB's (set restart).");
            }
		}
		#endregion

		/// <summary>
		/// Rebuilds the tree from the stored configuration files rather than the live network.
		/// virtualOption is false, so no virtual axis nodes are added.
		/// </summary>
		private void readConfig()
		{
			if (this.root == null)
				return;

			setStatusText("Updating Configuration Tree...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetReadConfig(this));
			work.WaitAll();

			this.root.updateIcon();
			refreshAndSelectNode(root);
			refreshAll(false);
			setStatusText("");
		}

		private void refreshDiscovery()
		{
			if (this.root == null)
				return;

			setStatusText("Updating Slave Discovery Tree...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetInfo(this));
			work.WaitAll();

			this.root.updateIcon();
			refreshAndSelectNode(root);
            // Unlike readConfig, this clears the status bar only when refreshAll succeeds, so a
            // failure message stays visible.
            if (refreshAll(true))
            {
                setStatusText("");
            }
        }

        /// <summary>
        /// Places the cleaned log text, or an ERROR text, in the log box, which then resizes itself
        /// through messages_TextChanged.
        /// </summary>
        private void refreshMessages()
        {
            if (this.root == null)
                return;

            setStatusText("Updating Messages...");

            work = new CTCThreadLib.Threading.WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateTelnetMessages(this));
            work.WaitAll();

            this.messages.Text = EtherCATDiscovery;
            this.messages.Refresh();
            setStatusText("");
        }


		private void clearMessages()
		{
			if (this.root == null)
				return;

			setStatusText("Clearing Messages...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetClearMessages(this));
			work.WaitAll();

            setStatusText(EtherCATDiscovery);
		}

		/// <summary>
		/// The status line names the board and slot from the current selection, while the command
		/// itself uses only the slot.
		/// </summary>
		private void eraseConfig()
		{
			if (this.root == null)
				return;

			setStatusText("Erasing Configuration File in Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber + "...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetEraseConfig(this));
			work.WaitAll();

            setStatusText(EtherCATDiscovery);

		}

		/// <summary>
		/// createTree calls this for every REGR and REGW line, so each such line costs a separate
		/// Telnet login. It also replaces work with a new queue, which any later module header in
		/// the same parse then uses.
		/// </summary>
		private void registerList()
		{
			if (this.root == null)
				return;

			// activeModuleNumber here comes from the most recent module header parsed by
			// createTree, not from the tree selection.
			setStatusText("Getting slave register list in Module #" + this.activeModuleNumber + ", Slot " + this.activeSlotNumber + ", Slave " + this.activeSlaveNumber);

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATRegisters = "";
			work.Add(new EcUpdateTelnetRegisters(this));
			work.WaitAll();

			setStatusText("");
		}

		private void createConfig()
		{
			if (this.root == null)
				return;

			setStatusText("Creating Configuration File for Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber + "...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetCreateConfig(this));
			work.WaitAll();

            setStatusText(EtherCATDiscovery);

		}

		private void restartNetwork()
		{
			if (this.root == null)
				return;

			setStatusText("Restarting EtherCAT network in Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber + "...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetRestartNetwork(this));
			work.WaitAll();

            setStatusText(EtherCATDiscovery);

		}

		private void rebootNetwork()
		{
			if (this.root == null)
				return;

			setStatusText("Rebooting controller" + this.Controller.Text + "...");

			work = new CTCThreadLib.Threading.WorkQueue();
			EtherCATDiscovery = "";
			work.Add(new EcUpdateTelnetRebootNetwork(this));
			work.WaitAll();

			setStatusText(EtherCATDiscovery);
 		}

        /// <summary>
        /// Uses the same work item as rebootNetwork. That item picks the restart command by itself,
        /// because isPC is true whenever this path runs.
        /// </summary>
        private void restartingController()
        {
            if (this.root == null)
                return;

            setStatusText("Restarting Incentive controller program" + this.Controller.Text + "...");

            work = new CTCThreadLib.Threading.WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateTelnetRebootNetwork(this));
            work.WaitAll();

            setStatusText(EtherCATDiscovery);
        }

		#region UI stuff
		/// <summary>
		/// Like the other UI helpers here, it calls itself again through Invoke when reached from a
		/// non-UI thread, because controls may only be touched on the thread that created them.
		/// </summary>
		public void updateTitle(QuickBuilder.ProjectResources.ControllerResource cnode)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { updateTitle(cnode); }));
				return;
			}
			this.Text = "EtherCAT Explorer: '" + cnode.FriendlyName + "'";
		}

		private void setStatusText(string text)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { setStatusText(text); }));
				return;
			}

			statusWindow.Text = text;
		}

		private void enableUI(bool enable)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { enableUI(enable); }));
				return;
			}

			tree.Enabled = enable;
			refreshButton.Enabled = enable;
		}

		/// <summary>
		/// Off the UI thread, Invoke runs the read synchronously, and the captured result variable
		/// carries the value back before it is returned.
		/// </summary>
		private bool getSortByName()
		{
			if (this.InvokeRequired)
			{
				bool result = true;
				this.Invoke(new MethodInvoker(delegate { result = getSortByName(); }));
				return result;
			}

			if (sortByName_CheckBox.Checked)
				return true;
			else
				return false;
		}
		#endregion

		private void selectNode(UltraTreeNode node)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { selectNode(node); }));
				return;
			}

			node.Selected = true;
		}

		/// <summary>
		/// reselect then rebuilds the property grid from the current selection, whether or not the
		/// selection changed.
		/// </summary>
		private void refreshAndSelectNode(UltraTreeNode node)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { refreshAndSelectNode(node); }));
				return;
			}

			node.Selected = true;
			reselect();
		}

		private void updateProjects()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { updateProjects(); }));
				return;
			}
			updateProjects(this.root);
		}

		private void updateProjects(UltraTreeNode node)
		{
		}

		public void changeStartupProject(QBProjectNode node, bool isStartup)
		{
		}

		public void refreshFolder(FolderNode folder)
		{
		}

		/// <summary>
		/// Closing is refused while the current queue still holds items. Otherwise the controller's
		/// ecWindow reference to this window is cleared.
		/// </summary>
		private void EtherCATExplorer_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (work.Count > 0)
			{
				e.Cancel = true;
				return;
			}
			this.Controller.ecWindow = null;
		}

        /// <summary>
        /// Rebuilds the tree from EtherCATDiscovery and returns true. Any exception from the parse
        /// or its nested Telnet calls instead clears the module nodes, clears connected, shows a
        /// fixed message and returns false. The UI is disabled during the build and re-enabled on
        /// both paths.
        /// </summary>
        private bool refreshAll(bool virtualOption)
        {
            enableUI(false);
            try
            {
                bool result = true;
                createTree(EtherCATDiscovery, getSortByName(), virtualOption, this);
                tree.Enabled = true;
                enableUI(true);

                root.Expanded = true;
                tree.ExpandAll();
                // After ExpandAll, the node visible right after root is its first module, and that
                // becomes the selection; an empty tree selects root instead.
                if (root.Nodes.Count > 0)
                {
                    selectNode(root.NextVisibleNode);
                }
                else
                {
                    selectNode(root);
                }
                return result;
            }
            catch (Exception x)
            {
                // The partially built tree is discarded, so a parse error never leaves half a tree
                // on screen.
                connected = false;
                setStatusText("Unable to display EtherCAT discovery information.");
                root.Nodes.Clear();
            }

            tree.Enabled = true;
            enableUI(true);
            return false;
        }

        /// <summary>
        /// Chooses an object node's icon from its label: AnaIn, AnaOut, DigIn or DigOut give 23,
        /// 24, 21 or 22, the ImageIcons AIN, AOUT, DIN and DOUT. Anything else gets 33, which is
        /// UNKNOWN. The first matching fragment wins, and the icon is applied at once through
        /// updateIcon.
        /// </summary>
        private void set_subObjectIcon(string subobjectName, ref EtherCATDeviceObjectNode subdeviceObject)
        {
            if (subobjectName.Contains("AnaIn"))
            {
                subdeviceObject.imageIndex = 23;
            }
            else if (subobjectName.Contains("AnaOut"))
            {
                subdeviceObject.imageIndex = 24;
            }
            else if (subobjectName.Contains("DigIn"))
            {
                subdeviceObject.imageIndex = 21;
            }
            else if (subobjectName.Contains("DigOut"))
            {
                subdeviceObject.imageIndex = 22;
            }
            else
            {
                subdeviceObject.imageIndex = 33;
            }

            subdeviceObject.updateIcon();
        }

		/// <summary>
		/// Parses discovery text into a three-level tree: modules under root, slaves under modules,
		/// and objects, I/O lines and register folders under slaves. A slave or object node is
		/// attached only when the parse moves past it, at the next header or at the end of the
		/// text. It is attached only if at least one 'key: value' line was stored for it, so its
		/// label can include every line of its section.
		/// </summary>
		public void createTree(string text, bool sortByName, bool virtualOption, EtherCATExplorer ce)
		{
			bool isDevice = false;
            bool isSubDevice = false;
            bool isObject = false;
			string alias = "";
            string axes = "";
            EtherCATDeviceNode device_node = null;
            EtherCATDeviceObjectNode subdevice_node = null;
            EtherCATDeviceObjectNode subdevice_object_node = null;
            string device_name = "";
            string group = "";
            bool gettingName_optionType = false;
			string optionText = "";
			string subDeviceText = "";
			string subDevice2Text = "";
			string subDeviceObject2Text = "";
			int device_instance = -1;
			int subdevice_instance = -1;
			int subdevice_object_instance = -1;
			int virtualModeAxisCount = 0;
			// Saved because module headers overwrite activeSlotNumber during the parse. It is
			// restored at the end, so the user's module selection survives a refresh.
			int boardActive = this.activeSlotNumber;


			// Clearing first means a reply without '*** ', such as an emptied ERROR reply, leaves
			// only the root.
			ce.root.Nodes.Clear();
			int index;

			string str = ce.EtherCATDiscovery;
			// Everything before the first '*** ', including the command echo, is skipped.
			index = str.IndexOf("*** ");
            if (index < 0)
            {
                return;
            }
			str = str.Substring(index);

			while (true)
			{
				if (str.Length == 0)
					break;

				// Lines are taken up to each CR LF; a final fragment without one is never parsed.
				index = str.IndexOf("\r\n");
				if (index < 0)
				{
					break;
				}

				string newline = str.Substring(0, index);
				// Only leading spaces are removed, so indented lines still match the header tests
				// below.
				newline = newline.TrimStart(' ');

                // A new module header first closes the previous module. The pending slave and its
                // pending object are labelled and attached there, so they land under the old
                // module node.
                int position = newline.IndexOf("*** Module ");
                if (position >= 0)
                {
                    // save the last one
                    if (subdevice_node != null)
                    {
                        if (subdevice_node.properties.Count > 0)
                        {
                            if (sortByName)
                            {
                                subdevice_node.Text = subDevice2Text + ", Slave " + subdevice_instance + subDeviceText + axes;
                            }
                            else
                            {
                                subdevice_node.Text = "Slave " + subdevice_instance + subDeviceText + axes + ", " + subDevice2Text;
                            }
                            subDevice2Text = "";
                            device_node.Nodes.Add(subdevice_node);
                        }
                        if (subdevice_object_node != null && subdevice_object_node.properties.Count > 0)
                        {
                            if (sortByName)
                            {
                                subdevice_object_node.Text = subDeviceObject2Text + ", Slave " + subdevice_object_instance;
                            }
                            else
                            {
                                subdevice_object_node.Text = "Slave " + subdevice_object_instance + ", " + subDeviceObject2Text;
                            }
                            set_subObjectIcon(subDeviceObject2Text, ref subdevice_object_node);
                            subDeviceObject2Text = "";
                            subdevice_node.Nodes.Add(subdevice_object_node);
                            subdevice_object_node = null;
                        }
                        subdevice_node = null;
                    }
                    // With end_or_beg set to 1, virtual axis nodes are appended after the previous
                    // module's real slaves, numbered from one past the highest Axis # seen. With
                    // axes up to 4 and virtual_drives 2, they read Axis5 and Axis6. This must run
                    // before the new module's options are fetched, because that fetch overwrites
                    // virtual_drives and end_or_beg.
                    if (device_node != null && ce.end_or_beg == 1)
                    {
                        if (virtualOption)
                        {
                            int startAxis = 0;
                            if (ce.end_or_beg == 1)
                            {
                                startAxis = virtualModeAxisCount;
                            }
                            if (ce.virtual_drives != 0)
                            {
                                for (int i = startAxis; i != startAxis + ce.virtual_drives; i++) // virtual drives
                                {
                                    subdevice_node = new EtherCATDeviceObjectNode("", ce, "");
                                    if (sortByName)
                                    {
                                        subdevice_node.Text = "CTC, Servo Drive, VIRTUAL, Virtual [Axis" + (i + 1) + "]";
                                    }
                                    else
                                    {
                                        subdevice_node.Text = "Virtual [Axis" + (i + 1) + "], CTC, Servo Drive, VIRTUAL";
                                    }
                                    device_node.Nodes.Add(subdevice_node);
                                }
                            }
                        }
                    }

                    virtualModeAxisCount = 0;
                    // starting a device
                    int sPos = newline.IndexOf("Slot ") + 5;
                    // Takes one character after 'Module #' and two after 'Slot '. With 'Module #1,
                    // Slot 03' the module is 1 and '03' gives slot 3; 'Slot 3,' gives '3,', where
                    // StringToInt stops at the comma, also giving 3.
                    int m = newline.IndexOf("Module #") + 8;
                    string boardNumbe = newline.Substring(m, 1);
                    string slotNumber = newline.Substring(sPos, 2);
                    int sn = StringToInt(slotNumber.ToCharArray());
                    int bn = StringToInt(boardNumbe.ToCharArray());

                    // The slot goes into activeSlotNumber because EcGetUserOptions, and later
                    // registerList, build their commands from it.
                    this.activeModuleNumber = bn;
					this.activeSlotNumber = sn;
					EtherCATOptions = "";
                    // virtual_drives is zeroed before the fetch, so a failed options read adds no
                    // virtual nodes. end_or_beg is not reset and keeps the last value that was
                    // read successfully.
                    virtual_drives = 0;
					work.Add(new EcGetUserOptions(this));
					work.WaitAll();

                    // The module node is not added to root yet; the next plain line completes its
                    // label and adds it.
                    device_node = new EtherCATDeviceNode("", ce, "");
					if (sortByName)
					{
						device_node.Nodes.Override.Sort = SortType.Ascending;
					}
    
					isDevice = true;
				    isSubDevice = false;
				    isObject = false;
				    // The header, with its asterisks and outer spaces trimmed, starts the label.
				    // tree_AfterSelect later reads the module and slot numbers back from this
				    // label.
				    device_name = newline.TrimStart('*').TrimEnd('*').Trim();
					subDevice2Text = "";
                    gettingName_optionType = true;

					try
					{
						str = str.Substring(index + 2);
					}
					catch(Exception ex)
					{
						break;
					}

                    // With end_or_beg set to 0, virtual axes come first. startAxis stays 0 here
                    // because end_or_beg is 0, so they are numbered Axis 1 up to virtual_drives,
                    // ahead of any real slave of this module.
                    if (ce.end_or_beg == 0)
                    {
                        if (virtualOption)
                        {
                            int startAxis = 0;
                            if (ce.end_or_beg == 1)
                            {
                                startAxis = virtualModeAxisCount;
                            }
                            if (ce.virtual_drives != 0)
                            {
                                for (int i = startAxis; i != startAxis + ce.virtual_drives; i++) // virtual drives
                                {
                                    subdevice_node = new EtherCATDeviceObjectNode("", ce, "");
                                    if (sortByName)
                                    {
                                        subdevice_node.Text = "CTC, Servo Drive, VIRTUAL, Virtual [Axis "+ (i+1) + "]";
                                    }
                                    else
                                    {
                                        subdevice_node.Text = "Virtual [Axis " + (i + 1) + "], CTC, Servo Drive, VIRTUAL";
                                    }
                                    device_node.Nodes.Add(subdevice_node);
                                }
                            }
                        }
                    }
				}
				else
				{
				    // '*Slave: ' must be tested before 'Slave: ', which also matches it. The
				    // starred form opens an object section under the current slave.
				    int p = newline.IndexOf("*Slave: ");
				    if (p >= 0) // slave object
				    {
                        // Closes the previous object section of the same slave before the new one
                        // begins.
                        if (subdevice_object_node != null && subdevice_object_node.properties.Count > 0)
                        {
                            if (sortByName)
                            {
                                subdevice_object_node.Text = subDeviceObject2Text + ", Slave " + subdevice_object_instance;
                            }
                            else
                            {
                                subdevice_object_node.Text = "Slave " + subdevice_object_instance + ", " + subDeviceObject2Text;
                            }
                            set_subObjectIcon(subDeviceObject2Text, ref subdevice_object_node);
                            subDeviceObject2Text = "";
                            subdevice_node.Nodes.Add(subdevice_object_node);
                        }
                        subdevice_object_node = new EtherCATDeviceObjectNode("", ce, "");
						isDevice = false;
					    isSubDevice = false;
					    isObject = true;
						optionText = "";
						group = "";
					    alias = "";
					    // The instance is the last space-separated word with trailing ')' removed,
					    // so a line ending in ' 7)' gives 7; unparsable text gives -1.
					    int ddddd = newline.LastIndexOf(' ');
					    string dddd = newline.Substring(ddddd+1);
                        dddd = dddd.TrimEnd(')');
                        try
                        {
                            subdevice_object_instance = int.Parse(dddd);
                        }
                        catch(Exception ex)
                        {
                            subdevice_object_instance = -1;
                        }
                        subDeviceObject2Text = "";
        
				        try
				        {
                            str = str.Substring(index + 2);
				        }
				        catch(Exception ex)
				        {
					        break;
				        }
				        continue;
				    }

				    // A plain 'Slave: ' line starts a new slave. The pending object is attached to
				    // the old slave, and the old slave is then labelled, given an icon from its
				    // name text and attached to the module.
				    p = newline.IndexOf("Slave: ");
				    if (p >= 0) // slave device
				    {
					    // save the last one
					    if (subdevice_object_node != null)
					    {
						    if (subdevice_object_node.properties.Count > 0)
						    {
							    if (sortByName)
							    {
								    subdevice_object_node.Text = subDeviceObject2Text + ", Slave " + subdevice_object_instance;
							    }
							    else
							    {
                                    subdevice_object_node.Text = "Slave " + subdevice_object_instance + ", " + subDeviceObject2Text;
							    }
                                set_subObjectIcon(subDeviceObject2Text, ref subdevice_object_node);
							    subDeviceObject2Text = "";
                                if (subdevice_node != null)
                                {
                                    subdevice_node.Nodes.Add(subdevice_object_node);
                                    subdevice_node.updateIcon();
                                }
						    }
						    subdevice_object_node = null;
					    }

					    // A slave with no stored properties is dropped here and never appears in
					    // the tree.
					    if (subdevice_node != null && subdevice_node.properties.Count > 0)
					    {
						    // With sort by name the name text leads, as in 'Maker, Group, Name,
						    // Slave 3 [Alias 2] [Axis 1]'. Otherwise the label is 'Slave 3 [Alias
						    // 2] [Axis 1], Maker, Group, Name'. FOE_Transfer_button_Click relies
						    // on the 'Slave ' prefix of the second form.
						    if (sortByName)
						    {
							    subdevice_node.Text = subDevice2Text + ", Slave " + subdevice_instance + subDeviceText + axes;
						    }
						    else
                            {
                                subdevice_node.Text = "Slave " + subdevice_instance + subDeviceText + axes + ", " + subDevice2Text;
						    }
                            // The icon follows fragments of the accumulated name text, and the
                            // first match wins. A slave matching none keeps its earlier icon:
                            // MOTOR by default, or the one chosen from a Grp line.
                            if (subDevice2Text.Contains("EK1100"))
                            {
                                subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                                subdevice_node.updateIcon();
                            }
                            else if (subDevice2Text.Contains("Gateways"))
                            {
                                subdevice_node.imageIndex = (int)ImageIcons.TABLE;
                                subdevice_node.updateIcon();
                            }
                            else if (subDevice2Text.Contains("Image") || subDevice2Text.Contains("SystemBk"))
                            {
                                subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                                subdevice_node.updateIcon();
                            }
                            else if (subDevice2Text.Contains("Image") || subDevice2Text.Contains("CommCoupler"))
                            {
                                subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                                subdevice_node.updateIcon();
                            }
						    subDevice2Text = "";
                            device_node.Nodes.Add(subdevice_node);
					    }
                        // The new slave node collects properties until the next header. Alias and
                        // axis text are reset so they do not carry over from the previous slave.
                        subdevice_node = new EtherCATDeviceObjectNode("", ce, "");
					    isDevice = false;
					    isSubDevice = true;
					    isObject = false;
					    optionText = "";
					    group = "";
					    alias = "";
					    subDeviceText = "";
					    axes = "";
					    int ddddd = newline.LastIndexOf(' ');
					    string dddd = newline.Substring(ddddd+1);
                        dddd = dddd.TrimEnd(')');
                        try
                        {
                            subdevice_instance = int.Parse(dddd);
                        }
                        catch(Exception ex)
                        {
                            subdevice_instance = -1;
                        }
                        subDevice2Text = "";
				        try
				        {
                            str = str.Substring(index + 2);
				        }
				        catch(Exception ex)
				        {
					        break;
				        }
				        continue;
				    }

				    // The first plain line after a module header is appended to the module label,
				    // and the node is then added to root. Later plain lines at module level are
				    // ignored.
				    if (isDevice)
				    {
					    if (gettingName_optionType)
					    {
						    gettingName_optionType = false;
						    device_name = device_name + ", " + newline;
						    device_node.Text = device_name;
						    ce.root.Nodes.Add(device_node);
					    }
				    }
				    else if (isSubDevice || isObject)
				    {
						// Splits 'key: value' at the first ': '. For 'Manuf: Maker X', IndexOf
						// returns 5 and pp becomes 6, so desc is 'Manuf' and item starts at index
						// 7, giving 'Maker X'. Lines without ': ' store nothing.
						int pp = newline.IndexOf(": ");
						if (pp >= 0)
						{
							pp++;
							slaveEntry initializer = new slaveEntry();
							initializer.deviceName = device_name;
							initializer.deviceInstance = device_instance;
							// slaveInstance is always the current slave's number, even for lines
							// inside an object section.
							initializer.slaveInstance = subdevice_instance;
							initializer.category = "Object";
							initializer.desc = (string) newline.Substring(0, pp - 1);
							initializer.desc = initializer.desc.TrimStart(' ');
							initializer.item = (string) newline.Substring(pp + 1);

							// A Manuf line replaces the label text, while Group, Grp and Name
							// lines append to it. The label is therefore built in the order these
							// lines arrive, and any Group text gathered before Manuf is lost when
							// Manuf arrives.
							if (initializer.desc.StartsWith("Manuf"))
							{
								optionText = initializer.item;
								if (isSubDevice)
								{
									subDevice2Text = optionText;
								}
								else
								{
									subDeviceObject2Text = optionText;
								}
							}
							else if (initializer.desc.StartsWith("Group"))
							{
								group = initializer.item;
								if (isSubDevice)
								{
									subDevice2Text = subDevice2Text + ", " + group;
								}
								else
								{
									subDeviceObject2Text = subDeviceObject2Text + ", " + group;
								}
							}
							else if (initializer.desc.StartsWith("Grp"))
							{
								group = initializer.item;
								if (isSubDevice)
								{
									subDevice2Text = subDevice2Text + ", " + group;
								}
								else
								{
									subDeviceObject2Text = subDeviceObject2Text + ", " + group;
                                }
                                // For a Grp line the slave's icon is also chosen from the exact
                                // group name. This always targets the current slave, even inside
                                // an object section.
                                if (group.Equals("Gateways"))
                                {
                                    subdevice_node.imageIndex = (int)ImageIcons.TABLE;
                                    subdevice_node.updateIcon();
                                }
                                else if (group.Equals("Image") || group.Equals("SystemBk"))
                                {
                                    subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                                    subdevice_node.updateIcon();
                                }
                                else if (group.Equals("Image") || group.Equals("CommCoupler"))
                                {
                                    subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                                    subdevice_node.updateIcon();
                                }
                            }
							else if (initializer.desc.StartsWith("Name"))
							{
								alias = initializer.item;
								if (isSubDevice)
								{
									subDevice2Text = subDevice2Text + ", " + alias;
								}
								else
								{
									subDeviceObject2Text = subDeviceObject2Text + ", " + alias;
								}
							}
							else if (initializer.desc.StartsWith("Station Alias"))
							{
								int aliasValue = 0;
								try
								{
									aliasValue = int.Parse(initializer.item);
								}
								catch(Exception ex)
								{
									aliasValue = 0;
								}
								// An alias from 1 to 16 is shown as ' [Alias n]', a value above 16
								// is flagged as ignored, and zero, negative or unparsable values
								// show nothing.
								if (aliasValue > 0)
								{
                                    if (aliasValue > 16)
                                    {
                                        subDeviceText = " [*Alias Ignored " + initializer.item + "*]";
                                    }
                                    else
                                    {
                                        subDeviceText = " [Alias " + initializer.item + "]";
                                    }
								}
								else
								{
									subDeviceText = "";
								}
							}
							else if (initializer.desc.StartsWith("Axis #"))
							{
								// Each positive Axis # adds ' [Axis n]', joined by commas, so 1
								// then 2 gives ' [Axis 1], [Axis 2]'. A zero or unparsable value
								// discards every axis gathered so far. The largest axis is kept in
								// virtualModeAxisCount for numbering virtual axes placed after the
								// real ones.
								int axis = 0;
								try
								{
									axis = int.Parse(initializer.item);
								}
								catch(Exception ex)
								{
									axis = 0;
								}
								if (axis > 0)
								{
									if (axes.Length > 0)
									{
										axes += ",";
									}
									axes = axes + " [Axis " + initializer.item + "]";
								}
								else
								{
									axes = "";
								}
								if (axis > virtualModeAxisCount)
								{
									virtualModeAxisCount = axis;
								}
							}
							else if (initializer.desc.StartsWith("AIN"))
							{
								// I/O nodes always go under the current slave. The constructor
								// runs updateIcon before it stores the image, so imageIndex is set
								// and updateIcon is called again here to show it.
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "AIN    " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.AIN;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}
							else if (initializer.desc.StartsWith("DIN"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "DIN    " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.DIN;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}   
							else if (initializer.desc.StartsWith("REGR"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "REGR   " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.SCAN;
								io_node.Expanded = false;
                                io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
								// For REGR, this slave's readable register list is fetched over
								// Telnet immediately, using the slot from the module header and
								// this slave's instance.
								ce.activeRegAccess = "rreg";
								ce.activeSlaveNumber = subdevice_instance;
								registerList();

                                // Splitting on ', ', CR LF and ': ' yields a flat list of tokens.
                                // INTEGERS, FLOATS and DOUBLES each open a new folder under the
                                // REGR node, and every other non-empty token becomes a leaf in the
                                // newest folder. Tokens before the first folder name are dropped,
                                // so an ERROR text produces no folders.
                                string[] delim = new string[] { ", ", "\r\n", ": " };
                                string[] values = ce.EtherCATRegisters.Split(delim, StringSplitOptions.None);
    							EtherCATDeviceObjectNode regs_node = null;
                                foreach (string valu in values)
                                {
                                    if (valu.Equals("INTEGERS"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (valu.Equals("FLOATS"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (valu.Equals("DOUBLES"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (regs_node != null)
                                    {
                                        if (valu.Length > 0)
                                        {
											EtherCATDeviceObjectNode value_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
											value_node.imageIndex = (int)ImageIcons.DOC; 
											value_node.updateIcon();
											regs_node.Nodes.Add(value_node);
                                        }
                                    }
                                }
                            }   
							else if (initializer.desc.StartsWith("REGW"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "REGW   " + initializer.item, 23);
                                io_node.imageIndex = (int)ImageIcons.SCAN;
								io_node.Expanded = false;
                                io_node.updateIcon();
                                subdevice_node.Nodes.Add(io_node);
								// For REGW the same steps run with the writable register list; its
								// value leaves are built with image 6 before the DOC icon is
								// applied.
								ce.activeRegAccess = "wreg";
								ce.activeSlaveNumber = subdevice_instance;
								registerList();

                                string[] delim = new string[] { ", ", "\r\n", ": " };
                                string[] values = ce.EtherCATRegisters.Split(delim, StringSplitOptions.None);
    							EtherCATDeviceObjectNode regs_node = null;
                                foreach (string valu in values)
                                {
                                    if (valu.Equals("INTEGERS"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (valu.Equals("FLOATS"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (valu.Equals("DOUBLES"))
                                    {
                                        regs_node = new EtherCATDeviceObjectNode("", ce, valu, 23);
                                        regs_node.imageIndex = (int)ImageIcons.FOLDER;
                                        regs_node.Expanded = false;
                                        regs_node.updateIcon();
                                        io_node.Nodes.Add(regs_node);
                                    }
                                    else if (regs_node != null)
                                    {
                                        if (valu.Length > 0)
                                        {
											EtherCATDeviceObjectNode value_node = new EtherCATDeviceObjectNode("", ce, valu, 6);
											value_node.imageIndex = (int)ImageIcons.DOC; 
											value_node.updateIcon();
											regs_node.Nodes.Add(value_node);
                                        }
                                    }
                                }
                            }   
							else if (initializer.desc.StartsWith("DOUT"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "DOUT " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.DOUT;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}
							else if (initializer.desc.StartsWith("AOUT"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "AOUT " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.AOUT;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}
							else if (initializer.desc.StartsWith("TC"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "TC    " + initializer.item, 23);
								io_node.imageIndex = (int)ImageIcons.PID;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}
							else if (initializer.desc.StartsWith("RFID"))
							{
								EtherCATDeviceObjectNode io_node = new EtherCATDeviceObjectNode("", ce, "RFID    " + initializer.item, 23);
                                io_node.imageIndex = (int)ImageIcons.SCAN;
								io_node.updateIcon();
								subdevice_node.Nodes.Add(io_node);
							}
							// slaveName records the name text as built so far, so lines that come
							// before Manuf store an empty or partial name.
							initializer.slaveName = subDevice2Text;
							// The entry goes to the object node while an object section is open,
							// and to the slave otherwise.
							if (isSubDevice)
							{
								subdevice_node.properties.Add(initializer);
							}
							else
							{
								subdevice_object_node.properties.Add(initializer);
							}
						}
					}
					// Advances past the line and its CR LF. A Substring failure ends the loop the
					// same way as running out of line breaks.
					try
					{
						str = str.Substring(index + 2);
					}
					catch(Exception ex)
					{
						break;
					}
					continue;
				}   
			}  

			// save the last one
			if (!isDevice)
			{
				// After the last line, the pending object and slave are attached. This whole block
				// is skipped when the text ends with a module header and its name line, so such a
				// module gets no virtual axes placed at the end.
				if (subdevice_object_node != null && subdevice_object_node.properties.Count > 0)
				{
					if (sortByName)
					{
						subdevice_object_node.Text = subDeviceObject2Text + ", Slave " + subdevice_object_instance;
					}
					else
					{
						subdevice_object_node.Text = "Slave " + subdevice_object_instance + ", " + subDeviceObject2Text;
					}
                    set_subObjectIcon(subDeviceObject2Text, ref subdevice_object_node);
					subDeviceObject2Text = "";
                    if (subdevice_node != null)
                    {
                        subdevice_node.Nodes.Add(subdevice_object_node);
                    }
				}

				if (subdevice_node != null && subdevice_node.properties.Count > 0)
				{
					if (sortByName)
					{
						subdevice_node.Text = subDevice2Text + ", Slave " + subdevice_instance + subDeviceText + axes;
					}
					else
					{
						subdevice_node.Text = "Slave " + subdevice_instance + subDeviceText + axes + ", " + subDevice2Text;
					}
                    if (subDevice2Text.Contains("EK1100"))
                    {
                        subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                    }
                    else if (subDevice2Text.Contains("Gateways"))
                    {
                        subdevice_node.imageIndex = (int)ImageIcons.TABLE;
                    }
                    else if (subDevice2Text.Contains("Image") || subDevice2Text.Contains("SystemBk"))
                    {
                        subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                    }
                    else if (subDevice2Text.Contains("Image") || subDevice2Text.Contains("CommCoupler"))
                    {
                        subdevice_node.imageIndex = (int)ImageIcons.CONTROLLER;
                    }
                    subdevice_node.updateIcon();
					subDevice2Text = "";
                    device_node.Nodes.Add(subdevice_node);   
				}
        
				if (device_node != null && ce.end_or_beg == 1)
				{
					if (virtualOption)
					{
						int startAxis = 0;
						if (ce.end_or_beg == 1)
						{
							startAxis = virtualModeAxisCount;
						}
						if (ce.virtual_drives != 0)
						{
							for (int i = startAxis; i != startAxis + ce.virtual_drives; i++) // virtual drives
							{
								subdevice_node = new EtherCATDeviceObjectNode("", ce, "");
								if (sortByName)
								{
									subdevice_node.Text = "CTC, Servo Drive, VIRTUAL, Virtual [Axis " + (i + 1) + "]";
								}
								else
								{
									subdevice_node.Text = "Virtual [Axis " + (i + 1) + "], CTC, Servo Drive, VIRTUAL";
								}
								device_node.Nodes.Add(subdevice_node);
							}
						}
					}
				}
			}
			// Restores the slot that was selected before the parse; activeModuleNumber keeps the
			// last header's value.
			this.activeSlotNumber = boardActive;

			return;
		}

        /// <summary>
        /// Converts a leading integer, allowing one leading '-', skipping spaces anywhere and
        /// stopping at the first other non-digit. So '12' gives 12, '-5' gives -5, '1 2' gives 12
        /// and '3,' gives 3. The i &gt; 0 test only avoids multiplying the initial zero. An empty
        /// array throws on ch[0], and nothing checks for overflow.
        /// </summary>
        private static int StringToInt(char[] ch)
        {
            int size = ch.Length;
            int i = 0, result = 0, digit = 0;
            bool neg_flag = false;
            int start = 0;

            if(ch[0] == '-')
            {
                neg_flag = true;
                start = 1;
            }

            for (i = start; i < size; i++)
		    {
			    if(ch[i] == ' ')
			    {
				    continue;
			    }
			
			    if(ch[i] < '0' || ch[i] > '9')
			    {
				    break;    
			    }
			
			    digit = ch[i] - '0';
			    if(i > 0)
			    {
				    result *= 10;
			    }
			    result += digit;
		    }

		    if(neg_flag)
		    {
			    result = -1 * result;
		    }

		    return result;
        }

		/// <summary>
		/// Calls the selection handler directly with the current selection, so the property grid
		/// and active module numbers are rebuilt even when the selection did not change.
		/// </summary>
		private void reselect()
		{
			tree_AfterSelect(this, new SelectEventArgs(tree.SelectedNodes));
		}

		#region Child classes
		/// <summary>
		/// Base of every node in this tree. It keeps the form so that subclasses can marshal icon
		/// updates to its UI thread, and a null ToolTipText tells tree_MouseMove to hide the
		/// tooltip.
		/// </summary>
		public class ECNode : UltraTreeNode
		{
			internal EtherCATExplorer ce;
			public ECNode(string key, EtherCATExplorer ce) : base(key)
			{
				this.ce = ce;
			}

			public virtual string ToolTipText
			{
				get
				{
					return null;
				}
			}
			/// <summary>
			/// Converts bytes to kibibytes by shifting right 10 bits, so 2048 gives 2 and 1500
			/// gives 1. Any size from 1 to 1023 also gives 1, so a non-empty size never shows 0;
			/// zero or a negative size gives 0.
			/// </summary>
			internal static long toK(long bytes)
			{
				if (bytes <= 0)
					return 0;
				if ((bytes >> 10) != 0)
					return bytes >> 10;
				return 1;
			}

			public interface ICopyableNode
			{
				bool isOpenable();
			
				void doCopy(string path, bool open);
			}

			public interface IDeletableNode
			{
				bool canDelete();

				void doDelete();
			}
		}

		/// <summary>
		/// Uses the key '/' and always shows the CTC_CONTROLLER icon.
		/// </summary>
		public class EtherCATRootNode : ECNode
		{
			private QuickBuilder.ProjectResources.ControllerResource controller;

			public EtherCATRootNode(QuickBuilder.ProjectResources.ControllerResource controller, EtherCATExplorer ce)
				: base("/", ce)
			{
				this.updateIcon();
				this.Nodes.Override.Sort = SortType.None;
				this.controller = controller;
			}

			public void updateIcon()
			{
				if (this.ce.InvokeRequired)
				{
					this.ce.Invoke(new MethodInvoker(delegate { updateIcon(); }));
					return;
				}

				this.Override.NodeAppearance.Image = ImageIcons.CTC_CONTROLLER;
			}

			[Category("General"), Description("The controller name"), ReadOnly(true), Viewable(true)]
			public string name
			{
				get
				{
					return controller.FriendlyName;
				}
			}

			[Category("Publish"), Description("The host address of the controller"), ReadOnly(true), Viewable(true)]
			public string address
			{
				get
				{
					return controller.Address;
				}
			}

			/// <summary>
			/// Only a getter is overridden, so the label always reads the controller's friendly
			/// name, whatever is assigned.
			/// </summary>
			public override string Text
			{
				get
				{
					return controller.FriendlyName;
				}
			}

			public override string ToolTipText
			{
				get
				{
					return "'" + this.name + "' at address: " + this.address;
				}
			}
		}


		/// <summary>
		/// A module node. Its Text reads and writes nodeName, which createTree fills from the
		/// header and the following line; the icon is always FOLDER.
		/// </summary>
		public class EtherCATDeviceNode : ECNode
		{
			private string nodeName;
			public System.Collections.ArrayList properties = new System.Collections.ArrayList();
			public EtherCATDeviceNode(string path, EtherCATExplorer ce, string nodeName)
				: base(path, ce)
			{
				this.updateIcon();
				this.Nodes.Override.Sort = SortType.None;
                this.nodeName = nodeName;
			}

			public void updateIcon()
			{
				if (this.ce.InvokeRequired)
				{
					this.ce.Invoke(new MethodInvoker(delegate { updateIcon(); }));
					return;
				}

				this.Override.NodeAppearance.Image = ImageIcons.FOLDER;
			}

			public override string Text
			{
				get
				{
					return this.nodeName;
				}
				set
				{
					this.nodeName = value;
				}
			}
			public override string ToolTipText
			{
				get
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Used for slaves, objects, I/O lines, register folders, register values and virtual axes.
		/// imageIndex defaults to MOTOR and takes effect only when updateIcon runs; both
		/// constructors call updateIcon before any later change to imageIndex.
		/// </summary>
		public class EtherCATDeviceObjectNode : ECNode
		{
			private string nodeName;
			public System.Collections.ArrayList properties = new System.Collections.ArrayList();
			public int imageIndex = (int) ImageIcons.MOTOR;
			public EtherCATDeviceObjectNode(string path, EtherCATExplorer ce, string nodeName)
				: base(path, ce)
			{
				this.updateIcon();
				this.Nodes.Override.Sort = SortType.None;
                this.nodeName = nodeName;
			}
			public EtherCATDeviceObjectNode(string path, EtherCATExplorer ce, string nodeName, int image)
				: base(path, ce)
			{
				this.updateIcon();
				this.Nodes.Override.Sort = SortType.None;
                this.nodeName = nodeName;
				imageIndex = image;
			}

			public void updateIcon()
			{
				if (this.ce.InvokeRequired)
				{
					this.ce.Invoke(new MethodInvoker(delegate { updateIcon(); }));
					return;
				}

				this.Override.NodeAppearance.Image = imageIndex;
			}

			public override string Text
			{
				get
				{
					return this.nodeName;
				}
				set
				{
					this.nodeName = value;
				}
			}
			public override string ToolTipText
			{
				get
				{
					return "";
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Rebuilds the property grid for a single selected node and sets the active module
		/// numbers. A multiple or empty selection leaves the grid and the numbers unchanged.
		/// </summary>
		private void tree_AfterSelect(object sender, SelectEventArgs e)
		{
            setStatusText("");

			if (e.NewSelections.Count == 1)
			{
                string desc, item;

				if (e.NewSelections[0] is EtherCATRootNode)
				{
					myProperties = new CustomClass();
					myProperties.Clear();
					EtherCATRootNode node = (EtherCATRootNode) e.NewSelections[0];
					selectedTreeObject = node;
					CustomProperty custp;
					custp = new CustomProperty("General", "Controller", node.name, true, true);
					myProperties.Add(custp);
					custp = new CustomProperty("Publish", "IP Address", node.address, true, true);
					myProperties.Add(custp);
					props.SelectedObject = myProperties;
					((PropertyGrid)props).SelectedObject = myProperties;
					props.Select();
					props.Refresh();
				}
				else if (e.NewSelections[0] is EtherCATDeviceNode)
				{
					myProperties = new CustomClass();
					myProperties.Clear();
					EtherCATDeviceNode node = (EtherCATDeviceNode) e.NewSelections[0];
					selectedTreeObject = node;
                    // Reads the numbers back from the module label. For 'Module #1, Slot 03, ...',
                    // the board is the text between '#' and the first comma, which is 1. The slot
                    // is the text from five characters after 'Slot' up to the next comma, '03',
                    // which converts to 3.
                    if (node.Text.StartsWith("Module #"))
                    {
                        string moduleN = node.Text.Substring(node.Text.IndexOf('#')+1);
                        moduleN = moduleN.Substring(0, moduleN.IndexOf(','));
                        activeBoardNumber = Convert.ToInt32(moduleN);

                        string slotN = node.Text.Substring(node.Text.IndexOf("Slot")+5);
                        slotN = slotN.Substring(0, slotN.IndexOf(','));
                        activeSlotNumber = Convert.ToInt32(slotN);
                    }
                    else
                    {
                        activeBoardNumber = -1;
                        activeSlotNumber = -1;
                    }

                    foreach (slaveEntry device in node.properties)
                    {
						CustomProperty custp;
						desc = device.desc;
						item = device.item;
						custp = new CustomProperty(device.category, desc, item, true, true);
						myProperties.Add(custp);
					}

					props.SelectedObject = myProperties;
					((PropertyGrid)props).SelectedObject = myProperties;
					props.Select();
					props.Refresh();
				}
				else if (e.NewSelections[0] is EtherCATDeviceObjectNode)
				{
					myProperties = new CustomClass();
					myProperties.Clear();
					EtherCATDeviceObjectNode node = (EtherCATDeviceObjectNode) e.NewSelections[0];
					selectedTreeObject = node;

                    // Selecting any slave, object or I/O node clears the active module, so the
                    // module buttons ask for a module again.
                    activeBoardNumber = -1;
                    activeSlotNumber = -1;

                    foreach (slaveEntry device in node.properties)
                    {
						CustomProperty custp;
						desc = device.desc;
						item = device.item;
						custp = new CustomProperty(device.category, desc, item, true, true);
						myProperties.Add(custp);
					}

					props.SelectedObject = myProperties;
					((PropertyGrid)props).SelectedObject = myProperties;
					props.Select();
					props.Refresh();
				}
			}
		}
		#endregion

		/// <summary>
		/// The last node the pointer was over. Tooltips are updated only when this changes, so
		/// moving within one node does not reset treeTT.
		/// </summary>
		UltraTreeNode projTTNode = null;
		private void tree_MouseMove(object sender, MouseEventArgs e)
		{
			// The local shadows the field, so this.projTTNode still holds the previous node for
			// the comparison below.
			UltraTreeNode projTTNode = tree.GetNodeFromPoint(new Point(e.X, e.Y));
			if (projTTNode != this.projTTNode)
			{
				this.projTTNode = projTTNode;
				if (projTTNode == null)
				{
					treeTT.Active = false;
					return;
				}

				ECNode c = projTTNode as ECNode;
				if (c != null)
				{
					string text = c.ToolTipText;
					if (text != null)
					{
						treeTT.SetToolTip(tree, text);
						treeTT.Active = true;
						return;
					}
				}
				treeTT.Active = false;
			}
		}

		public Folder2 GetShell32NameSpaceFolder(object folder)
		{
			Type shellAppType = Type.GetTypeFromProgID("Shell.Application");
			Object shell = Activator.CreateInstance(shellAppType);
			return (Folder2)shellAppType.InvokeMember("NameSpace",
				System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { folder });
		}

		private void tree_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (!connected)
				return;

			bool formatPresent = e.Data.GetDataPresent(DataFormats.FileDrop);// file(s) being dragged
			if (!formatPresent)
				return;

			string[] filenames = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (filenames == null)
				return;
			foreach (string filename in filenames)
			{
			}
			FolderNode node = tree.GetNodeFromPoint(tree.PointToClient(new Point(e.X, e.Y))) as FolderNode;
			if (node == null)
				return;

			e.Effect = DragDropEffects.Copy;
			node.Selected = true;
		}

		private void tree_DragDrop(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (!connected)
				return;

			bool formatPresent = e.Data.GetDataPresent(DataFormats.FileDrop);// file(s) being dragged
			if (!formatPresent)
				return;

			FolderNode node = tree.GetNodeFromPoint(tree.PointToClient(new Point(e.X, e.Y))) as FolderNode;
			if (node == null)
				return;

			string[] filenames = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (filenames == null)
				return;
			foreach (string filename in filenames)
			{
			}
		}

		private void update_MouseHover(object sender, EventArgs e)
        {
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.refreshDiscovery();
        }

        private void refreshMessages_Click(object sender, EventArgs e)
        {
            this.refreshMessages();
        }

        /// <summary>
        /// The guard fires only when both numbers are -1. tree_AfterSelect always sets them
        /// together, so it means no module node is selected; the create, erase and restart handlers
        /// use the same test.
        /// </summary>
        private void clearMessages_button_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("Please select a module before operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
            }
            else
            {
                DialogResult result = MessageBox.Show("Are you sure you want to clear all the EtherCAT Message logs?", "Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.clearMessages();
                    return;
                }
            }
			return;
        }

        private void messages_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            RichTextBox rtb = (RichTextBox)sender;
            rtb.Width = e.NewRectangle.Width;
        }

        private void messages_TextChanged(object sender, EventArgs e)
        {
            RichTextBox rtb = sender as RichTextBox;
            if (rtb == null)
                return;

            SizeF size;
            using (Graphics gfx = this.CreateGraphics())
            {
                size = gfx.MeasureString(rtb.Text, rtb.Font);
            }
            rtb.Width = (int)Math.Round(size.Width, 0);
        }

        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void readConfigButton_Click(object sender, EventArgs e)
        {
            this.readConfig();
        }

        private void createConfigButton_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("Please select a module before operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
            }
            else
            {
                DialogResult result = MessageBox.Show("Are you sure you want to create the EtherCAT Configuration file?\r\nExisting will be erased!", "Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.createConfig();
                    return;
                }
            }
			return;
        }

        private void eraseConfigButton_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("Please select a module before operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
            }
            else
            {
                DialogResult result = MessageBox.Show("Are you sure you want to erase the EtherCAT Configuration file?", "Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.eraseConfig();
                    return;
                }
            }
			return;
        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void restartNetworkButton_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("Please select a module before operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
            }
            else
            {
                DialogResult result = MessageBox.Show("Are you sure you want to restart the EtherCAT network?\r\nThis rescans all slaves and adjust IO count on module but not controller, use for discovery only and then reset controller.\r\nSuggest loading a 'do nothing' program until IO stable unless a configuration file exists.", "Module #" + this.activeBoardNumber + ", Slot " + this.activeSlotNumber, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.restartNetwork();
                    return;
                }
            }
			return;
        }

        /// <summary>
        /// Unlike the other module buttons, a missing selection here only warns. The license window
        /// still opens, with -1 for board and slot.
        /// </summary>
        private void license_button_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("WARNING:  No module is selected.  License screen will open but is not valid.  Please select a module before license operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
            }
            controller.openEtherCATLicense(this.activeBoardNumber, this.activeSlotNumber);
		}

        private void user_option_button_Click(object sender, EventArgs e)
        {
            if (this.activeSlotNumber == -1 && this.activeBoardNumber == -1)
            {
                MessageBox.Show("Please select a module before operation can be attempted.", "Module Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
            }
            else
            {
                controller.openUserOptions(this.activeBoardNumber, this.activeSlotNumber);
                return;
            }
		}

        /// <summary>
        /// No module selection is needed because the whole controller is addressed. On a PC
        /// realtime controller the dialog asks about restarting the program and
        /// restartingController runs; otherwise a hard-reset warning comes before rebootNetwork.
        /// </summary>
        private void reboot_button_Click(object sender, EventArgs e)
        {
            if (isPC)
            {
                DialogResult result = MessageBox.Show("Are you sure you want to restart the controller program?\r\n", "Controller " + Controller.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.restartingController();
                    return;
                }
                else if (result == DialogResult.No)
                {
                    return;
                }
            }
            else
            {
                DialogResult result = MessageBox.Show("Are you sure you want to reboot the controller?\r\nThis is a hard reset and can take up to 30 seconds before back online.", "Controller " + Controller.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.rebootNetwork();
                    return;
                }
            }
        }

        /// <summary>
        /// Works like StringToInt but does not skip spaces: it stops at the first non-digit after
        /// an optional '-'. So '3, Maker' gives 3 and '-12x' gives -12. An empty string throws on
        /// array[0].
        /// </summary>
        public static int atoi(string str)
        {
            int sign = 1, final_result = 0, count = 0, k = 0, i = 0, str_len = str.Length;
            char[] array = str.ToCharArray();
            /* Checking for negative string */
            if ('-' == array[0])
            {
                sign = -1;
                k = 1;
            }

            for (i = k; i < str_len; i++)
            {
                if (array[i] < '0' || array[i] > '9')
                    break;

                count = (array[i] - '0');
                final_result = (final_result * 10) + count;
            }
            return final_result * sign;
        }

        /// <summary>
        /// Accepts only an active node whose label starts with 'Slave ', which is the unsorted
        /// label form, so with Sort By Name checked, slave nodes are refused. The slave number is
        /// read after 'Slave ', and the module number eight characters into the parent label, after
        /// 'Module #'. A parse failure or a missing parent ends in the catch.
        /// </summary>
        private void FOE_Transfer_button_Click(object sender, EventArgs e)
        {
            if (this.root == null || this.tree == null)
                return;

            if (tree.ActiveNode != null && tree.ActiveNode.Text.StartsWith("Slave "))
            {
                int slave = 0;
                try
                {
                    slave = atoi(tree.ActiveNode.Text.Substring(6));
                    int module = atoi(tree.ActiveNode.Parent.Text.Substring(8));

                    // A label such as 'Slave x' gives 0 from atoi and is rejected here.
                    if (slave > 0)
                    {
                        // open the ftp transfer window
                        controller.openControllerExplorer(true, slave, module);
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Invalid slave device selected (" + slave + ".", "FOE Slave Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Invalid slave device selected.", "Slave Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else
            {
                MessageBox.Show("Slave must be selected for FOE.", "FOE Slave Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }
	}
}
