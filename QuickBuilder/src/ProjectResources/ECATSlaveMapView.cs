/*
 * Loads a comma-separated ECAT slave map chosen by the user, shows its rows in a grid, and turns
 * each row into a constant XVar whose name is built from a user header, the register name and the
 * read/write field. Browse fills eMap and enables Import only when at least one row was read.
 * Import deletes unreferenced constants carrying the header, then updates or creates one constant
 * per row, and lists referenced constants the new map no longer supplies. The third button deletes
 * those listed names, and Import enables it only when that list is not empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using QuickBuilder.ProjectResources;
using System.Linq;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.ProjectResources
{
    public class ECATSlaveMapView : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraGrid.GridControl ECATViewgrid;
        private DevExpress.XtraGrid.Views.Grid.GridView defaultView;
        private System.Windows.Forms.Button button_Browse;
        private System.Windows.Forms.Button button_Import;
        private System.Windows.Forms.TextBox textBox_RegHeader;
        private System.Windows.Forms.TextBox textBox_FullPath;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ListView listView_Slave;
        private System.Windows.Forms.Button button_Undefined;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Rows of the last browsed map. It is null until Browse runs, which is why Import stays
        /// disabled until Browse has read at least one row.
        /// </summary>
        List <ECATMap> eMap { get; set; }

        /// <summary>
        /// One parsed line of the map file, holding its first six comma fields in order; only
        /// RegName, ReadOrWrite and Index are used to build constants.
        /// </summary>
        class ECATMap
        {
            public string RegName { get; set; }
            public string Storage { get; set; }
            public string AssignedReg { get; set; }
            public string DataType { get; set; }
            public string ReadOrWrite { get; set; }
            public string Index { get; set; }
        }

        /// <summary>
        /// Names of constants that match the header and are still referenced, but that no row of
        /// the current import has supplied again; cleared at the start of each import.
        /// </summary>
        ArrayList myList = new ArrayList();

        /// <summary>
        /// Controller whose FriendlyName names the map folder, and whose folder for new definitions
        /// receives the created constants.
        /// </summary>
        private ControllerResource c;
        private int numFiles;
        /// <summary>
        /// Folder where the browse dialog starts, ending with a separator; it stays empty if either
        /// CreateSubdirectory call returns null.
        /// </summary>
        private string xlatBaseName = "";

        public ECATSlaveMapView(ControllerResource c)
        {
            this.c = c;
            
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(QBProject.Instance.ProjectName);
            // The extension is stripped from the project file name, so a project "Line.qbp" gives
            // a folder "Line" beside it, and then a subfolder named after the controller inside
            // that; CreateSubdirectory returns an existing folder rather than failing.
            DirectoryInfo di = fileInfo.Directory.CreateSubdirectory(fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length));
            if (di != null)
            {
                di = fileInfo.Directory.CreateSubdirectory(fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length) + System.IO.Path.DirectorySeparatorChar + c.FriendlyName);
                if (di != null)
                {
                    xlatBaseName = di.FullName + System.IO.Path.DirectorySeparatorChar;
                }
            }
            
            InitializeComponent();
            listView_Slave.View = View.Details;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Import and Delete start disabled: Browse enables Import, and Import enables Delete.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.ECATViewgrid = new DevExpress.XtraGrid.GridControl();
            this.defaultView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.button_Browse = new System.Windows.Forms.Button();
            this.button_Import = new System.Windows.Forms.Button();
            this.textBox_RegHeader = new System.Windows.Forms.TextBox();
            this.textBox_FullPath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.listView_Slave = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.button_Undefined = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ECATViewgrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultView)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ECATViewgrid);
            this.panel1.Location = new System.Drawing.Point(21, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(646, 374);
            this.panel1.TabIndex = 2;
            // 
            // ECATViewgrid
            // 
            this.ECATViewgrid.AllowDrop = true;
            this.ECATViewgrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ECATViewgrid.Location = new System.Drawing.Point(0, 0);
            this.ECATViewgrid.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.ECATViewgrid.LookAndFeel.UseDefaultLookAndFeel = false;
            this.ECATViewgrid.MainView = this.defaultView;
            this.ECATViewgrid.Name = "ECATViewgrid";
            this.ECATViewgrid.Size = new System.Drawing.Size(646, 374);
            this.ECATViewgrid.TabIndex = 1;
            this.ECATViewgrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.defaultView});
            // 
            // defaultView
            // 
            this.defaultView.Appearance.EvenRow.BackColor = System.Drawing.Color.WhiteSmoke;
            this.defaultView.Appearance.EvenRow.Options.UseBackColor = true;
            this.defaultView.Appearance.OddRow.BackColor = System.Drawing.Color.Gainsboro;
            this.defaultView.Appearance.OddRow.Options.UseBackColor = true;
            this.defaultView.GridControl = this.ECATViewgrid;
            this.defaultView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.None, "", ((DevExpress.XtraGrid.Columns.GridColumn)(null)), "")});
            this.defaultView.Name = "defaultView";
            this.defaultView.OptionsView.EnableAppearanceEvenRow = true;
            this.defaultView.OptionsView.EnableAppearanceOddRow = true;
            this.defaultView.OptionsView.GroupDrawMode = DevExpress.XtraGrid.Views.Grid.GroupDrawMode.Office2003;
            this.defaultView.OptionsView.ShowFooter = true;
            // 
            // button_Browse
            // 
            this.button_Browse.Location = new System.Drawing.Point(21, 437);
            this.button_Browse.Name = "button_Browse";
            this.button_Browse.Size = new System.Drawing.Size(87, 37);
            this.button_Browse.TabIndex = 3;
            this.button_Browse.Text = "Browse";
            this.button_Browse.UseVisualStyleBackColor = true;
            this.button_Browse.Click += new System.EventHandler(this.button_Browse_Click);
            // 
            // button_Import
            // 
            this.button_Import.Enabled = false;
            this.button_Import.Location = new System.Drawing.Point(143, 437);
            this.button_Import.Name = "button_Import";
            this.button_Import.Size = new System.Drawing.Size(87, 37);
            this.button_Import.TabIndex = 4;
            this.button_Import.Text = "Import Map";
            this.button_Import.UseVisualStyleBackColor = true;
            this.button_Import.Click += new System.EventHandler(this.button_Import_Click);
            // 
            // textBox_RegHeader
            // 
            this.textBox_RegHeader.Location = new System.Drawing.Point(263, 453);
            this.textBox_RegHeader.Name = "textBox_RegHeader";
            this.textBox_RegHeader.Size = new System.Drawing.Size(160, 20);
            this.textBox_RegHeader.TabIndex = 5;
            // 
            // textBox_FullPath
            // 
            this.textBox_FullPath.Location = new System.Drawing.Point(21, 401);
            this.textBox_FullPath.Name = "textBox_FullPath";
            this.textBox_FullPath.ReadOnly = true;
            this.textBox_FullPath.Size = new System.Drawing.Size(646, 20);
            this.textBox_FullPath.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.Red;
            this.label5.Location = new System.Drawing.Point(3, 481);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(133, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Select an ECAT Slave";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.Red;
            this.label6.Location = new System.Drawing.Point(13, 495);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(105, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Mapping file first.";
            // 
            // listView_Slave
            // 
            this.listView_Slave.AllowColumnReorder = true;
            this.listView_Slave.CheckBoxes = true;
            this.listView_Slave.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView_Slave.GridLines = true;
            this.listView_Slave.Location = new System.Drawing.Point(266, 553);
            this.listView_Slave.Name = "listView_Slave";
            this.listView_Slave.Size = new System.Drawing.Size(238, 136);
            this.listView_Slave.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView_Slave.TabIndex = 13;
            this.listView_Slave.UseCompatibleStateImageBehavior = false;
            this.listView_Slave.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Slave Constants Used - No Longer Available";
            this.columnHeader1.Width = 250;
            // 
            // button_Undefined
            // 
            this.button_Undefined.Enabled = false;
            this.button_Undefined.Location = new System.Drawing.Point(532, 599);
            this.button_Undefined.Name = "button_Undefined";
            this.button_Undefined.Size = new System.Drawing.Size(87, 62);
            this.button_Undefined.TabIndex = 16;
            this.button_Undefined.Text = "Delete Unavailable Constants";
            this.button_Undefined.UseVisualStyleBackColor = true;
            this.button_Undefined.Click += new System.EventHandler(this.button_Undefined_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(265, 524);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(199, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "________________________________";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 599);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(225, 13);
            this.label8.TabIndex = 15;
            this.label8.Text = "by your program that are not defined are listed.";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 583);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(240, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "After import any Slave Register names referenced";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(263, 497);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(356, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "2.  All existing XVars constants starting with the header will be deleted first.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(263, 480);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(241, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "1.  An underscore will automatically be appended.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(430, 460);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(161, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "_ + RegName + _ + read or write";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(260, 437);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Slave register header for Import:";
            // 
            // ECATSlaveMapView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(689, 703);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button_Undefined);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.listView_Slave);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_FullPath);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_RegHeader);
            this.Controls.Add(this.button_Import);
            this.Controls.Add(this.button_Browse);
            this.Controls.Add(this.panel1);
            this.Name = "ECATSlaveMapView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ECAT Slave Register Mapping for 36840 (read) and 36841 (write) variants (EtherCAT Master)";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ECATViewgrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        /// <summary>
        /// Shows an open dialog in xlatBaseName filtered to QB_ECAT_Slave.txt and parses the file;
        /// a cancelled dialog or a rejected name returns an empty list, so the caller disables
        /// Import.
        /// </summary>
        private List<ECATMap> Get_eMap()
        {
            List<ECATMap> L = new List<ECATMap>();
            
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Title = "Select ECAT Slave Mapping file";
            openFileDialog1.InitialDirectory = xlatBaseName;
            openFileDialog1.DefaultExt = ".txt";
            openFileDialog1.FileName = "QB_ECAT_Slave.txt";
            openFileDialog1.Filter = "ECAT Slave Map (QB_ECAT_Slave.txt)|QB_ECAT_Slave.txt";
            openFileDialog1.AutoUpgradeEnabled = false;
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            // Cleared first so a cancelled or rejected selection leaves it empty, which Import
            // then refuses.
            textBox_FullPath.Text = "";

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the end of the path is checked, so any file name ending in
                // QB_ECAT_Slave.txt is accepted.
                if (openFileDialog1.FileName.EndsWith("QB_ECAT_Slave.txt"))
                {
                    textBox_FullPath.Text = openFileDialog1.FileName;
                    var lines = System.IO.File.ReadAllLines(openFileDialog1.FileName);
                    foreach (string x in lines)
                    {
                        string[] arr = x.Split(',');
                        // For example "Pos,a,b,int,read,12" splits into six fields and becomes one
                        // row; lines with fewer than six fields, such as blank lines, are skipped,
                        // and fields past the sixth are ignored.
                        if (arr.Count() >= 6)
                        {
                            L.Add(new ECATMap()
                            {
                                RegName = arr[0],
                                Storage = arr[1],
                                AssignedReg = arr[2],
                                DataType = arr[3],
                                ReadOrWrite = arr[4],
                                Index = arr[5]
                            });
                        }
                    }
                    Application.DoEvents();
                }
                else
                {
                    MessageBox.Show(this, "Bad file name selection, it must be 'QB_ECAT_Slave.txt'.", "ECAT Slave Mapping", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            return L;
        }

        private void button_Import_Click(object sender, EventArgs e)
        {
            listView_Slave.Items.Clear();
            myList.Clear();

            if (textBox_FullPath.Text.Length == 0)
            {
                MessageBox.Show("Prior to importing you must use the 'Browse' button and select a slave mapping file.");
                return;
            }
            if (textBox_RegHeader.Text.Length == 0)
            {
                MessageBox.Show("When importing index values to XVar's from a Slave you must define a unique header name!");
                return;
            }

            DialogResult dr = MessageBox.Show(this, "Are you sure you want to import all ECAT Slave Mappings with header: '" + textBox_RegHeader.Text + "' as constant XVARs?", "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == System.Windows.Forms.DialogResult.No) return;
            // Checked after the confirmation, so an empty map still asks the question first.
            if (eMap.Count == 0)
            {
                MessageBox.Show("There are no ECAT Slave registers to import.");
                return;
            }

            // Start with a fresh proxy node, just in case it got suspended because the
            //   feature doesn't work in v3.9.
            ResourceObjectNode ron = ResourceObject.NewResourceObjectNodeByType(typeof(XVar));
            // The placeholder constant is added to and removed from the controller's folder,
            // deleted, and taken out of the resource collection, so nothing of it stays in the
            // project.
            ron.FriendlyName = "__FILLER_TELBEZO_VAR";
            ron.Access_As = accessTypes.constant;
            c.getFolderForNewlyDefined(ron).Nodes.Add(ron);
            c.getFolderForNewlyDefined(ron).Nodes.Remove(ron);
            ResourceObjectNode.objDelete(ron, true);
            QBProject.Instance.ResourceRoot.ResObjCollection.Remove(ron);

            // Deletions are collected and done after the scan, so the collection is not changed
            // while it is being enumerated.
            ArrayList delroots = new ArrayList();
            Application.DoEvents();
            ArrayList undefines = new ArrayList();
            foreach (ResourceObjectNode x in QBProject.Instance.ResourceRoot.ResObjCollection)
            {
                if (x is XVar)
                { 
                   // Matches the name shape that import creates, e.g. header "S1" matches
                   // "S1_Pos_read". Unreferenced matches are deleted; referenced ones are kept and
                   // remembered in myList until a map row supplies the same name again.
                   if (x.Access_As == accessTypes.constant && x.FriendlyName.StartsWith(textBox_RegHeader.Text + "_") && (x.FriendlyName.EndsWith("_read") || x.FriendlyName.EndsWith("_write")))
                   {
                       if (!x.HasReferences) delroots.Add(x);
                       else myList.Add(x.FriendlyName);
                   }
                }
                else if (x is UndefinedResource)
                {
                    // Undefined names of this shape are kept so that a new constant of the same
                    // name can take over their references.
                    if (x.FriendlyName.StartsWith(textBox_RegHeader.Text + "_"))
                    {
                        if (x.FriendlyName.EndsWith("_read") || x.FriendlyName.EndsWith("_write"))
                        {
                            undefines.Add(x);
                        }
                    }
                }
            }
            foreach (ResourceObjectNode x in delroots)
            {
                ResourceObjectNode.objDelete(x, true);
            }
            delroots.Clear();

            Application.DoEvents();
           
            string friendlyName;
            foreach (ECATMap x in eMap)
            {
                // For example, header "S1", RegName " Pos " and ReadOrWrite "read" give
                // "S1_Pos_read"; the header itself is used untrimmed.
                friendlyName = textBox_RegHeader.Text + "_" + x.RegName.Trim() + "_" + x.ReadOrWrite.Trim();
                // Only referenced constants survived the deletion above, so a match here is one of
                // those kept names.
                foreach (ResourceObjectNode y in QBProject.Instance.ResourceRoot.ResObjCollection)
                {
                    if (y is XVar)
                    {
                        if (y.Access_As == accessTypes.constant && y.FriendlyName == friendlyName)
                        {
                            try
                            {
                                // Updates the existing constant in place, so its references are
                                // kept. If Index is not an integer, the value is left unchanged,
                                // and no new constant is created below.
                                y.XValue = Convert.ToInt32(x.Index);
                            }
                            catch (Exception)
                            {
                                myList.Remove(y.FriendlyName);
                                friendlyName = "";
                                break;
                            }
                            // Emptying friendlyName marks the row as handled, so the block below
                            // does not create a second constant with the same name.
                            myList.Remove(y.FriendlyName);
                            friendlyName = "";
                            break;
                        }
                    }
                }
                if (friendlyName.Length > 0) // Add a new constant XVAR
                {
                    ron = ResourceObject.NewResourceObjectNodeByType(typeof(XVar));
                    ron.FriendlyName = friendlyName;
                    ron.Access_As = accessTypes.constant;
                    // An Index of "12" becomes an XValue of 12.
                    ron.XValue = Convert.ToInt32(x.Index);
                    if (undefines.Count > 0)
                    {
                        foreach (ResourceObjectNode y in undefines)
                        {
                            if (y.FriendlyName.Equals(friendlyName))
                            {
                                if (y is UndefinedResource)
                                {
                                    // The new constant takes over the references of the undefined
                                    // resource with the same name before that resource is deleted,
                                    // so code that used the name now points at the constant.
                                    ron.References = y.References;
                                    ResourceObjectNode.objDelete(y, true);
                                    undefines.Remove(ron.FriendlyName);
                                }
                            }
                        }
                    }
                    // The new constant goes into the controller's folder, gets a proxy node and is
                    // scrolled into view in the main form.
                    c.getFolderForNewlyDefined(ron).Nodes.Add(ron);
                    ViewManager.addProxyNode(ron);
                    QBMain.MainForm.BringIntoView(ron);
                }
            }

            // Each name left here is a referenced constant with the header that no row of the new
            // map supplied; it is listed pre-checked for deletion.
            if (myList.Count > 0)
            {
                ListViewItem li;
                foreach (string friendlyName2 in myList)
                {
                    li = listView_Slave.Items.Add(friendlyName2);
                    li.Checked = true;
                }
                listView_Slave.Refresh();
                button_Undefined.Enabled = true;
                MessageBox.Show("Import complete but there are some constants used in your program that are no longer available.  You should delete them and then update your program.", "Warning");

            }
            else
            {
                button_Undefined.Enabled = false;
                MessageBox.Show("Import complete, check the XVar project folder.");
            }
        }

        /// <summary>
        /// Parses the file the same way as Get_eMap, but its dialog starts in the user's Personal
        /// folder, shows every .txt file, and does not fill textBox_FullPath.
        /// </summary>
        private List<ECATMap> GetECATSlaveMapList()
        {
            var L = new List<ECATMap>();

            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Title = "Select ECAT Slave Mapping file";
            openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            openFileDialog1.AutoUpgradeEnabled = false;
            openFileDialog1.DefaultExt = ".txt";
            openFileDialog1.FileName = "QB_ECAT_Slave.txt";
            openFileDialog1.Filter = "ECAT Slave Map (*.txt)|*.txt";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (openFileDialog1.FileName.EndsWith("QB_ECAT_Slave.txt"))
                {
                    var lines = System.IO.File.ReadAllLines(openFileDialog1.FileName);
                    foreach (string x in lines)
                    {
                        var arr = x.Split(',');
                        if (arr.Count() < 6) continue;
                        L.Add(new ECATMap()
                        {
                            RegName = arr[0],
                            Storage = arr[1],
                            AssignedReg = arr[2],
                            DataType = arr[3],
                            ReadOrWrite = arr[4],
                            Index = arr[5]
                        });
                    }
                    Application.DoEvents();
                }
                else
                {
                    MessageBox.Show(this, "Bad file name selection, it must be 'QB_ECAT_Slave.txt'.", "ECAT Slave Mapping", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            return L;
        }

        private void button_Browse_Click(object sender, EventArgs e)
        {
            // Each Browse replaces the map and the grid contents. Delete is disabled in both
            // branches because the listed names belong to the previous import.
            eMap = Get_eMap();
            ECATViewgrid.DataSource = eMap;
            if (eMap.Count > 0)
            {
                button_Import.Enabled = true;
                button_Undefined.Enabled = false;
            }
            else
            {
                button_Import.Enabled = false;
                button_Undefined.Enabled = false;
            }
            textBox_RegHeader.Focus();
        }

        /// <summary>
        /// Deletes every constant XVar whose name matches a checked row and removes that row;
        /// unchecked rows, and names not found as constants, stay listed.
        /// </summary>
        private void button_Undefined_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listView_Slave.CheckedItems)
            {
                foreach (ResourceObjectNode x in QBProject.Instance.ResourceRoot.ResObjCollection)
                {
                    if (x is XVar)
                    {
                        if (x.Access_As == accessTypes.constant && li.Text == x.FriendlyName)
                        {
                            ResourceObjectNode.objDelete(x, true);
                            listView_Slave.Items.Remove(li);
                        }
                    }
                }
            }
            listView_Slave.Refresh();
        }
    }
}
