/*
 * Shows the current project's notes in a grid grouped by creation-date range, newest first, with
 * each note's text as a preview line under its user and time. On load the grid is bound to the
 * project's Notes table. Add appends a row to that same table and marks the main form as edited.
 * Print opens the notes report. The window's bounds are saved to static fields when it closes and
 * restored on the next load, so every instance of this window shares one remembered position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;

using DevExpress.LookAndFeel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace QuickBuilder
{
    public class QBNotes : Form
    {
        private IContainer components = null;
        private GridControl grid;
        private GridView gridView;
        private TableLayoutPanel mainPanel;
        private TableLayoutPanel lowerPanel;
        private TextBox notesTB;
        private TableLayoutPanel buttonPanel;
        private Button addButton;
        private GridColumn UserColumn;
        private GridColumn CreatedColumn;
        private GridColumn NotesColumn;
        private Button printButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QBNotes));
            this.grid = new GridControl();
            this.gridView = new GridView();
            this.UserColumn = new GridColumn();
            this.CreatedColumn = new GridColumn();
            this.NotesColumn = new GridColumn();
            this.mainPanel = new TableLayoutPanel();
            this.lowerPanel = new TableLayoutPanel();
            this.notesTB = new TextBox();
            this.buttonPanel = new TableLayoutPanel();
            this.addButton = new Button();
            this.printButton = new Button();
            ((ISupportInitialize)(this.grid)).BeginInit();
            ((ISupportInitialize)(this.gridView)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.lowerPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Dock = DockStyle.Fill;
            this.grid.EmbeddedNavigator.Name = "";
            this.grid.Location = new Point(3, 3);
            this.grid.LookAndFeel.Style = LookAndFeelStyle.Office2003;
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.Size = new Size(389, 328);
            this.grid.TabIndex = 0;
            this.grid.ViewCollection.AddRange(new BaseView[] { this.gridView });
            // 
            // gridView
            // 
            this.gridView.Appearance.GroupRow.BackColor = Color.Silver;
            this.gridView.Appearance.GroupRow.BackColor2 = Color.White;
            this.gridView.Appearance.GroupRow.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.gridView.Appearance.GroupRow.Options.UseBackColor = true;
            this.gridView.Appearance.GroupRow.Options.UseFont = true;
            this.gridView.Appearance.Preview.BackColor = Color.WhiteSmoke;
            this.gridView.Appearance.Preview.Options.UseBackColor = true;
            this.gridView.BorderStyle = BorderStyles.Office2003;
            this.gridView.Columns.AddRange(new GridColumn[] {
                this.UserColumn,
                this.CreatedColumn,
                this.NotesColumn});
            this.gridView.GridControl = this.grid;
            this.gridView.GroupCount = 1;
            this.gridView.GroupFormat = "[#image]{1} {2}";
            this.gridView.GroupSummary.AddRange(new GridSummaryItem[] {
                new GridGroupSummaryItem(SummaryItemType.Count, "Created", null, "({0} items)")});
            this.gridView.Name = "gridView";
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowColumnResizing = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsView.AutoCalcPreviewLineCount = true;
            this.gridView.OptionsView.GroupDrawMode = GroupDrawMode.Office2003;
            this.gridView.OptionsView.ShowColumnHeaders = false;
            this.gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.gridView.OptionsView.ShowGroupedColumns = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.OptionsView.ShowPreview = true;
            this.gridView.PaintStyleName = "Office2003";
            this.gridView.PreviewFieldName = "Notes";
            this.gridView.SortInfo.AddRange(new GridColumnSortInfo[] {
                new GridColumnSortInfo(this.CreatedColumn, ColumnSortOrder.Descending)});
            this.gridView.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(this.gridView_CustomDrawGroupRow);
            // 
            // UserColumn
            // 
            this.UserColumn.Caption = "User";
            this.UserColumn.FieldName = "User";
            this.UserColumn.Name = "UserColumn";
            this.UserColumn.OptionsColumn.AllowFocus = false;
            this.UserColumn.OptionsColumn.ReadOnly = true;
            this.UserColumn.Visible = true;
            this.UserColumn.VisibleIndex = 0;
            this.UserColumn.Width = 444;
            // 
            // CreatedColumn
            // 
            this.CreatedColumn.Caption = "Created";
            this.CreatedColumn.DisplayFormat.FormatString = "g";
            this.CreatedColumn.DisplayFormat.FormatType = FormatType.DateTime;
            this.CreatedColumn.FieldName = "Created";
            this.CreatedColumn.GroupInterval = ColumnGroupInterval.DateRange;
            this.CreatedColumn.MinWidth = 24;
            this.CreatedColumn.Name = "CreatedColumn";
            this.CreatedColumn.OptionsColumn.AllowFocus = false;
            this.CreatedColumn.OptionsColumn.FixedWidth = true;
            this.CreatedColumn.OptionsColumn.ReadOnly = true;
            this.CreatedColumn.Visible = true;
            this.CreatedColumn.VisibleIndex = 1;
            this.CreatedColumn.Width = 128;
            // 
            // NotesColumn
            // 
            this.NotesColumn.Caption = "Notes";
            this.NotesColumn.FieldName = "Notes";
            this.NotesColumn.Name = "NotesColumn";
            this.NotesColumn.OptionsColumn.ReadOnly = true;
            // 
            // mainPanel
            // 
            this.mainPanel.ColumnCount = 1;
            this.mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.mainPanel.Controls.Add(this.grid, 0, 0);
            this.mainPanel.Controls.Add(this.lowerPanel, 0, 1);
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.RowCount = 2;
            this.mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.mainPanel.Size = new Size(395, 430);
            this.mainPanel.TabIndex = 1;
            // 
            // lowerPanel
            // 
            this.lowerPanel.ColumnCount = 2;
            this.lowerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.lowerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 64F));
            this.lowerPanel.Controls.Add(this.notesTB, 0, 0);
            this.lowerPanel.Controls.Add(this.buttonPanel, 1, 0);
            this.lowerPanel.Dock = DockStyle.Fill;
            this.lowerPanel.Location = new Point(3, 337);
            this.lowerPanel.Name = "lowerPanel";
            this.lowerPanel.RowCount = 1;
            this.lowerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.lowerPanel.Size = new Size(389, 90);
            this.lowerPanel.TabIndex = 1;
            // 
            // notesTB
            // 
            this.notesTB.Dock = DockStyle.Fill;
            this.notesTB.Location = new Point(3, 3);
            this.notesTB.Multiline = true;
            this.notesTB.Name = "notesTB";
            this.notesTB.ScrollBars = ScrollBars.Vertical;
            this.notesTB.Size = new Size(319, 84);
            this.notesTB.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.ColumnCount = 1;
            this.buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.buttonPanel.Controls.Add(this.addButton, 0, 1);
            this.buttonPanel.Controls.Add(this.printButton, 0, 2);
            this.buttonPanel.Dock = DockStyle.Fill;
            this.buttonPanel.Location = new Point(328, 3);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.RowCount = 3;
            this.buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.buttonPanel.Size = new Size(58, 84);
            this.buttonPanel.TabIndex = 1;
            // 
            // addButton
            // 
            this.addButton.Dock = DockStyle.Fill;
            this.addButton.Location = new Point(3, 31);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(52, 22);
            this.addButton.TabIndex = 0;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // printButton
            // 
            this.printButton.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.printButton.Location = new Point(3, 59);
            this.printButton.Name = "printButton";
            this.printButton.Size = new Size(52, 22);
            this.printButton.TabIndex = 1;
            this.printButton.Text = "Print";
            this.printButton.UseVisualStyleBackColor = true;
            this.printButton.Click += new EventHandler(this.printButton_Click);
            // 
            // QBNotes
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(395, 430);
            this.Controls.Add(this.mainPanel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "QBNotes";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Project Notes";
            this.Shown += new EventHandler(this.QBNotes_Shown);
            this.FormClosing += new FormClosingEventHandler(this.QBNotes_FormClosing);
            this.Load += new EventHandler(this.QBNotes_Load);
            ((ISupportInitialize)(this.grid)).EndInit();
            ((ISupportInitialize)(this.gridView)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.lowerPanel.ResumeLayout(false);
            this.lowerPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public QBNotes()
        {
            InitializeComponent();
        }

        private void QBNotes_Load(object sender, EventArgs e)
        {
            setDataTable(QBProject.Instance.Notes);
            // Group rows have negative handles, so this expands the first two date groups, which
            // are the newest because Created sorts descending.
            gridView.SetRowExpanded(-1, true);
            gridView.SetRowExpanded(-2, true);
            // Bounds are only restored after a window of this type has closed once in this
            // process.
            if (savedPosition)
                Bounds = bounds;
        }

        public void setDataTable(DataTable table)
        {
            grid.DataSource = table;
            gridView.SetRowExpanded(-1, true);
            gridView.SetRowExpanded(-2, true);
        }

        private void gridView_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            // fix the grammar when there is one item
            GridGroupRowInfo row = e.Info as GridGroupRowInfo;
            // The draw event's info may not be a group-row info object, and then there is nothing
            // to relabel.
            if (row == null) return;
            row.GroupText = row.GroupText.Replace("1 items", "1 item");
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            string notes = notesTB.Text.Trim();
            // Blank or whitespace-only input adds nothing and leaves the text box unchanged.
            if (notes.Length == 0) return;
            string user = WindowsIdentity.GetCurrent().Name.ToString();
            // Values follow the table's column order of user, creation time and text. The grid is
            // bound to this same table, so the new row shows without rebinding.
            QBProject.Instance.Notes.Rows.Add(new object[] { user, DateTime.Now, notes });
            notesTB.Text = "";
            QBMain.MainForm.edited(true);
            gridView.SetRowExpanded(-1, true);
        }

        private void printButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            printButton.Enabled = false;
            QBReport reportWin = new QBReport(false);
            reportWin.ShowSingleReport("$NOTES");
            while (!reportWin.Visible) Application.DoEvents();
            this.Cursor = Cursors.Default;
            printButton.Enabled = true;
        }

        private void QBNotes_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Static fields keep the position after this form is disposed.
            savedPosition = true;
            bounds = Bounds;
        }

        private void QBNotes_Shown(object sender, EventArgs e)
        {
        }

        private static bool savedPosition = false;
        private static Rectangle bounds;
    }
}
