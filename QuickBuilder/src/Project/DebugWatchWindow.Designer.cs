namespace QuickBuilder.Project
{
    partial class DebugWatchWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugWatchWindow));
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.gridview = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tools = new System.Windows.Forms.ToolStrip();
            this.copyButton = new System.Windows.Forms.ToolStripButton();
            this.lastUpdate = new System.Windows.Forms.ToolStripLabel();
            this.centerPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).BeginInit();
            this.tools.SuspendLayout();
            this.centerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowDrop = true;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.grid.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grid.MainView = this.gridview;
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(577, 468);
            this.grid.TabIndex = 0;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridview});
            this.grid.DragOver += new System.Windows.Forms.DragEventHandler(this.grid_DragOver);
            this.grid.DragDrop += new System.Windows.Forms.DragEventHandler(this.grid_DragDrop);
            // 
            // gridview
            // 
            this.gridview.GridControl = this.grid;
            this.gridview.Name = "gridview";
            this.gridview.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridview_CellValueChanged);
            this.gridview.DragObjectStart += new DevExpress.XtraGrid.Views.Base.DragObjectStartEventHandler(this.gridview_DragObjectStart);
            this.gridview.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridview_CustomRowCellEdit);
            this.gridview.ShownEditor += new System.EventHandler(this.gridview_ShownEditor);
            this.gridview.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridview_ShowingEditor);
            this.gridview.HiddenEditor += new System.EventHandler(this.gridview_HiddenEditor);
            this.gridview.DragObjectDrop += new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(this.gridview_DragObjectDrop);
            this.gridview.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gridview_ShowGridMenu);
            // 
            // tools
            // 
            this.tools.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyButton,
            this.lastUpdate});
            this.tools.Location = new System.Drawing.Point(0, 468);
            this.tools.Name = "tools";
            this.tools.Size = new System.Drawing.Size(577, 25);
            this.tools.TabIndex = 1;
            this.tools.Text = "Debug Watch Window Tools";
            // 
            // copyButton
            // 
            this.copyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyButton.Image = ((System.Drawing.Image)(resources.GetObject("copyButton.Image")));
            this.copyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyButton.Name = "copyButton";
            this.copyButton.Size = new System.Drawing.Size(23, 22);
            this.copyButton.Text = "Copy to Clipboard";
            this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
            // 
            // lastUpdate
            // 
            this.lastUpdate.Name = "lastUpdate";
            this.lastUpdate.Size = new System.Drawing.Size(0, 22);
            this.lastUpdate.ToolTipText = "Last Update Time";
            // 
            // centerPanel
            // 
            this.centerPanel.Controls.Add(this.grid);
            this.centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centerPanel.Location = new System.Drawing.Point(0, 0);
            this.centerPanel.Name = "centerPanel";
            this.centerPanel.Size = new System.Drawing.Size(577, 468);
            this.centerPanel.TabIndex = 2;
            // 
            // DebugWatchWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(577, 493);
            this.Controls.Add(this.centerPanel);
            this.Controls.Add(this.tools);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DebugWatchWindow";
            this.Text = "DebugWatchWindow";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DebugWatchWindow_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebugWatchWindow_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).EndInit();
            this.tools.ResumeLayout(false);
            this.tools.PerformLayout();
            this.centerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DevExpress.XtraGrid.GridControl grid;
        public DevExpress.XtraGrid.Views.Grid.GridView gridview;
        private System.Windows.Forms.ToolStrip tools;
        private System.Windows.Forms.ToolStripButton copyButton;
        public System.Windows.Forms.ToolStripLabel lastUpdate;
        private System.Windows.Forms.Panel centerPanel;
    }
}
