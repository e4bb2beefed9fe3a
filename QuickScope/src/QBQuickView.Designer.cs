namespace QuickScope
{
    partial class QBQuickView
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBQuickView));
            this.status = new System.Windows.Forms.StatusStrip();
            this.count = new System.Windows.Forms.ToolStripStatusLabel();
            this.updateTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.stopMotionButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.resList = new System.Windows.Forms.ListBox();
            this.editStrip = new System.Windows.Forms.ToolStrip();
            this.editTB = new System.Windows.Forms.ToolStripTextBox();
            this.changeButton = new System.Windows.Forms.ToolStripButton();
            this.listView = new System.Windows.Forms.ListView();
            this.resource = new System.Windows.Forms.ColumnHeader();
            this.value = new System.Windows.Forms.ColumnHeader();
            this.ttm = new System.Windows.Forms.ToolTip(this.components);
            this.status.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.editStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // status
            // 
            this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.count,
            this.updateTime,
            this.stopMotionButton});
            this.status.Location = new System.Drawing.Point(0, 389);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(447, 22);
            this.status.TabIndex = 0;
            this.status.Text = "status";
            // 
            // count
            // 
            this.count.AutoSize = false;
            this.count.Name = "count";
            this.count.Size = new System.Drawing.Size(75, 17);
            this.count.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // updateTime
            // 
            this.updateTime.Name = "updateTime";
            this.updateTime.Size = new System.Drawing.Size(337, 17);
            this.updateTime.Spring = true;
            this.updateTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // stopMotionButton
            // 
            this.stopMotionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.stopMotionButton.Image = ((System.Drawing.Image)(resources.GetObject("stopMotionButton.Image")));
            this.stopMotionButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stopMotionButton.Name = "stopMotionButton";
            this.stopMotionButton.ShowDropDownArrow = false;
            this.stopMotionButton.Size = new System.Drawing.Size(20, 20);
            this.stopMotionButton.Text = "stop motion";
            this.stopMotionButton.ToolTipText = "stop motion";
            this.stopMotionButton.Click += new System.EventHandler(this.stopMotionButton_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.resList);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.editStrip);
            this.splitContainer.Panel2.Controls.Add(this.listView);
            this.splitContainer.Size = new System.Drawing.Size(447, 389);
            this.splitContainer.SplitterDistance = 121;
            this.splitContainer.TabIndex = 1;
            // 
            // resList
            // 
            this.resList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resList.FormattingEnabled = true;
            this.resList.IntegralHeight = false;
            this.resList.Location = new System.Drawing.Point(0, 0);
            this.resList.Name = "resList";
            this.resList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.resList.Size = new System.Drawing.Size(121, 389);
            this.resList.Sorted = true;
            this.resList.TabIndex = 0;
            // 
            // editStrip
            // 
            this.editStrip.CanOverflow = false;
            this.editStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.editStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editTB,
            this.changeButton});
            this.editStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.editStrip.Location = new System.Drawing.Point(0, 0);
            this.editStrip.Name = "editStrip";
            this.editStrip.Padding = new System.Windows.Forms.Padding(0);
            this.editStrip.Size = new System.Drawing.Size(322, 25);
            this.editStrip.TabIndex = 1;
            this.editStrip.Text = "toolStrip1";
            // 
            // editTB
            // 
            this.editTB.AutoSize = false;
            this.editTB.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.editTB.Enabled = false;
            this.editTB.Name = "editTB";
            this.editTB.Size = new System.Drawing.Size(128, 25);
            this.editTB.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.editTB.ToolTipText = "new value";
            this.editTB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editTB_KeyPress);
            this.editTB.KeyUp += new System.Windows.Forms.KeyEventHandler(this.editTB_KeyUp);
            // 
            // changeButton
            // 
            this.changeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.changeButton.Enabled = false;
            this.changeButton.Image = ((System.Drawing.Image)(resources.GetObject("changeButton.Image")));
            this.changeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.changeButton.Name = "changeButton";
            this.changeButton.Size = new System.Drawing.Size(23, 22);
            this.changeButton.Text = "change value";
            this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.resource,
            this.value});
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 26);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.listView.Size = new System.Drawing.Size(322, 363);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            // 
            // resource
            // 
            this.resource.Text = "resource";
            this.resource.Width = 105;
            // 
            // value
            // 
            this.value.Text = "value";
            this.value.Width = 165;
            // 
            // QBQuickView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(447, 411);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.status);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(320, 240);
            this.Name = "QBQuickView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QuickView";
            this.Load += new System.EventHandler(this.QBQuickView_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QBQuickView_FormClosing);
            this.Resize += new System.EventHandler(this.QBQuickView_Resize);
            this.ResizeEnd += new System.EventHandler(this.QBQuickView_ResizeEnd);
            this.status.ResumeLayout(false);
            this.status.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.editStrip.ResumeLayout(false);
            this.editStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip status;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ColumnHeader resource;
        private System.Windows.Forms.ColumnHeader value;
        private System.Windows.Forms.ToolStrip editStrip;
        private System.Windows.Forms.ToolStripTextBox editTB;
        private System.Windows.Forms.ToolStripButton changeButton;
        internal System.Windows.Forms.ListView listView;
        internal System.Windows.Forms.ListBox resList;
        internal System.Windows.Forms.ToolStripStatusLabel count;
        internal System.Windows.Forms.ToolStripStatusLabel updateTime;
        private System.Windows.Forms.ToolStripDropDownButton stopMotionButton;
        private System.Windows.Forms.ToolTip ttm;

    }
}
