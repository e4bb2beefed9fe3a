/*
 * Shows a two-dimensional array value of a resource node as a read-only grid with numbered rows
 * and columns. setDataSource stores the node, sets the window title and starts a load, and the
 * refresh button starts further loads. Each load runs on its own BackgroundWorker. The worker
 * clears the grid, fetches the value while the node drives the toolbar progress bar, then fills
 * columns and rows, passing every control change to the UI thread. When the load finishes, the
 * info label shows the time and refresh is enabled again.
 */
namespace QuickBuilder.Project
{
    using QuickBuilder.ProjectResources;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class NonScalarDebugView : Form
    {
        private ResourceObjectNode _node;
        private BackgroundWorker _worker;
        private IContainer components;
        private DataGridView grid;
        private System.Windows.Forms.ToolStrip tools;
        private ToolStripButton refreshButton;
        private ToolStripLabel info;
        private ToolStripProgressBar pbar;

        public NonScalarDebugView()
        {
            this.InitializeComponent();
        }
        public void setDataSource(ResourceObjectNode node)
        {
            _node = node;

            this.Text = "Vector/Table View of '" + node.FullName + "'";

            this.doClick();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            doClick();
        }

        private void doClick()
        {
            // We cannot pass the value across as the old one may be select
            // by the user while we are updating.
            refreshButton.Enabled = false;
            // A new worker is made for each load, and the handlers are attached only to it. The
            // button stays disabled until that worker's RunWorkerCompleted handler runs.
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            _worker.RunWorkerAsync();
        }

        private void worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after every load, including failed ones, because DoWork catches its own
            // exceptions.
            info.Text = "Updated at " + DateTime.Now.ToLongTimeString() + ".";
            refreshButton.Enabled = true;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker thread must not touch the controls directly. Invoke blocks until the
                // UI thread has cleared the grid, so old rows never mix with new ones.
                this.Invoke((MethodInvoker)delegate
                    {
                        info.Text = "Updating...please wait.";
                        grid.Rows.Clear();
                        grid.Columns.Clear();
                    });

                // Any value that is not an Array, including null, becomes null here and goes to
                // the else branch.
                Array valueArray = _node.getValueWithProgress(pbar.ProgressBar) as Array;

                pbar.ProgressBar.Invoke((MethodInvoker)delegate
                {
                    pbar.Value = 0;
                });

                MethodInvoker inv = null;
                if (valueArray != null)
                {
                    // The bounds give counts for zero-based arrays: a 3 by 4 array gives rows 3
                    // and cols 4, so columns 0 to 3 and rows 0 to 2 are added. A one-dimensional
                    // array makes GetUpperBound(1) throw, and the catch leaves the grid empty.
                    int rows = valueArray.GetUpperBound(0) + 1;
                    int cols = valueArray.GetUpperBound(1) + 1;

                    for (int i = 0; i < cols; i++)
                    {
                        // The delegate captures i, but Invoke runs it before the loop moves on, so
                        // each column is named after its own index. Sorting is turned off so the
                        // rows keep the array's order.
                        inv = delegate
                        {
                            int col = grid.Columns.Add(i.ToString(), i.ToString());
                            grid.Columns[col].FillWeight = 1.0f;
                            grid.Columns[grid.Columns.Count - 1].SortMode = DataGridViewColumnSortMode.NotSortable;
                        };
                        this.Invoke(inv);
                    }

                    for (int row = 0; row < rows; row++)
                    {
                        // A new array is made for each row and filled on the worker thread, so
                        // each invoked delegate adds its own row's values.
                        object[] vals = new object[cols];

                        for (int col = 0; col < cols; col++)
                        {
                            vals[col] = valueArray.GetValue(row, col);
                        }
                        inv = delegate
                        {
                            grid.Rows.Add(vals);

                            // The row header shows the zero-based index of the row just added.
                            grid.Rows[grid.Rows.Count - 1].HeaderCell.Value = (grid.Rows.Count - 1).ToString();
                        };
                        this.Invoke(inv);
                    }

                }
                else
                {
                    // Reached when the fetched value was not an array.
                    inv = delegate
                            {
                                info.Text = "Update failed or vector/table has no value.";
                            };
                    inv();
                }
            }
            catch 
            {
            }
        }

        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NonScalarDebugView));
            this.grid = new System.Windows.Forms.DataGridView();
            this.tools = new System.Windows.Forms.ToolStrip();
            this.refreshButton = new System.Windows.Forms.ToolStripButton();
            this.info = new System.Windows.Forms.ToolStripLabel();
            this.pbar = new System.Windows.Forms.ToolStripProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.tools.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowHeadersWidth = 64;
            this.grid.Size = new System.Drawing.Size(581, 518);
            this.grid.TabIndex = 0;
            this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
            // 
            // tools
            // 
            this.tools.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshButton,
            this.pbar,
            this.info});
            this.tools.Location = new System.Drawing.Point(0, 518);
            this.tools.Name = "tools";
            this.tools.Size = new System.Drawing.Size(581, 25);
            this.tools.TabIndex = 2;
            this.tools.Text = "toolStrip1";
            // 
            // refreshButton
            // 
            this.refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
            this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(23, 22);
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // info
            // 
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(0, 22);
            // 
            // pbar
            // 
            this.pbar.Name = "pbar";
            this.pbar.Size = new System.Drawing.Size(100, 22);
            // 
            // NonScalarDebugView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(581, 543);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.tools);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "NonScalarDebugView";
            this.Text = "NonScalarDebugView";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.tools.ResumeLayout(false);
            this.tools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
