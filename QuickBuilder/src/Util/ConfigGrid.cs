namespace QuickBuilder.Util
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// ConfigGrid displays a dialog used to report/configure properties.
    /// </summary>
    /// <remarks>
    /// It consists of a PropertyGrid on the right and a ListView of items on the left.
    /// </remarks>
    public class ConfigGrid:Form
    { 
        private System.ComponentModel.IContainer components = null;
        private ListView lview;
        private PropertyGrid pgrid;
    
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }     

        private void InitializeComponent() {
            this.lview = new System.Windows.Forms.ListView();
            this.pgrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // lview
            // 
            this.lview.Dock = System.Windows.Forms.DockStyle.Left;
            this.lview.Location = new System.Drawing.Point(0, 0);
            this.lview.MultiSelect = false;
            this.lview.Name = "lview";
            this.lview.ShowGroups = false;
            this.lview.Size = new System.Drawing.Size(124, 428);
            this.lview.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lview.TabIndex = 0;
            this.lview.UseCompatibleStateImageBehavior = false;
            this.lview.SelectedIndexChanged += new System.EventHandler(this.lview_SelectedIndexChanged);
            // 
            // pgrid
            // 
            this.pgrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgrid.Location = new System.Drawing.Point(124, 0);
            this.pgrid.Name = "pgrid";
            this.pgrid.Size = new System.Drawing.Size(321, 428);
            this.pgrid.TabIndex = 1;
            // 
            // ConfigGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(445, 428);
            this.Controls.Add(this.pgrid);
            this.Controls.Add(this.lview);
            this.Name = "ConfigGrid";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ConfigGrid";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="name">A string that will be used as the name/title of the dialog</param>
        public ConfigGrid( string name ) {
            InitializeComponent();
            Text = name;

            lview.View = View.List;
            // Each dialog owns its own image list, which setList appends to.
            lview.SmallImageList = new ImageList();
        }

        /// <summary>
        /// Sets the list of Grid Items in ConfigGrid
        /// </summary>
        /// <param name="plist">An array of ConfigGridItems</param>
        public void setList( ConfigGridItem[] plist ) {
            // An empty array leaves the list empty and nothing selected.
            bool selected = true;
            lview.Items.Clear();
            Image img;
            ListViewItem lvi;
            foreach( ConfigGridItem i in plist ) {
                img = i.getIconImage();
                lvi = i.getListViewItem();
                if( img != null ) {
                    // Add the image to the list, note it's image index, and use it on the lvi
                    ImageList.Images.Add( img );
                    lvi.ImageIndex = ImageList.Images.Count - 1;
                }

                // lview sorts ascending, so the item selected is the first one in plist, which
                // need not be the top row shown. Selecting it fires SelectedIndexChanged, which
                // fills the grid.
                lview.Items.Add( lvi ).Selected = selected; // Only "select" the first one
                selected = false;
            }
        }

        public ImageList ImageList { get {return lview.SmallImageList;} }

        private void lview_SelectedIndexChanged(object sender, EventArgs e) {
            if(lview.SelectedIndices.Count > 0) {
                pgrid.SelectedObject = lview.SelectedItems[0].Tag;
                // An item with a null Tag leaves the grid empty and disabled.
                pgrid.Enabled = (pgrid.SelectedObject != null);
            }
            else {
                pgrid.SelectedObject =  null;
                pgrid.Enabled = false;
            }
        }
    }
}
