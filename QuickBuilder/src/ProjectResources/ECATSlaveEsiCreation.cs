using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.LookAndFeel;

//--- Sequence of events:
//--- -- Browse for the mapping file (QB_ECAT_Slave.txt) in the project's translated folder.
//--- -- When the slave mapping file is read in, the following actions occur:
//--- -- -- The registers are entered into the data grid.
//--- -- -- The start and end ModuleIdents, as found in the file, are placed in the text boxes.
//--- -- By clicking the "Add to ESI" button, the matching QB_ECAT_Slave.xml is appended to CTC5300.tmp.
//--- -- The "Create EtherCAT ESI File" button will create the new file: CTC5300_QB.xml
//--- -- from the embedded CTC5300_working.xml header and CTC5300.tmp.
//--- -- The same directory will save a "CTC5300_MapList.txt" file, so that the list can be reloaded.

namespace QuickBuilder.ProjectResources
{
    //--- This form builds the EtherCAT ESI file: CTC5300_QB.xml that is required in the
    //--- EtherCAT Master directory, so that 5300 Slaves can be recognized by the master.
    //--- The order of operation is:
    //--- 1) Browse the QB_ECAT_Slave.txt file.
    //--- 2) Add it to the ESI file if its ModuleIdents are unique.
    //--- 3) Load additional QB_ECAT_Slave.txt files by browsing again.
    //--- 4) Once all the QB_ECAT_Slave.txt files are added, create the CTC5300_QB.xml.
    public class ECATSlaveEsiCreation : Form
    {
        class ECATMap
        {
            public string RegName { get; set; }
            public string Storage { get; set; }
            public string AssignedReg { get; set; }
            public string DataType { get; set; }
            public string ReadOrWrite { get; set; }
            public string Index { get; set; }
        }

        private IContainer components;
        private Panel panel1;
        private GridControl ECATViewgrid;
        private GridView defaultView;
        private Button button_Browse;
        private Button button_Add;
        private TextBox textBox_Start;
        private Label label1;
        private TextBox textBox_FullPath;
        private Label label5;
        private Label label6;
        private Button button_Finalize;
        private Label label9;
        private Label label2;
        private TextBox textBox_End;
        private Label label3;
        private Label label4;
        private ColumnHeader columnHeader1;
        private ListView listView_ModuleIdents;
        private Label label7;
        private Label label8;
        private Button button_Load;
        private Button button_Save;

        /// Structure Mapping the Controller Resource Editor Values
        ControllerResource c;  // the current controller resource editor.

        /// List of classes for each save register.
        List<ECATMap> eMap { get; set; }

        ArrayList myList = new ArrayList();

        /// Starting ModuleIdents from each added QB_ECAT_Slave.txt file
        ArrayList moduleIdentsStart = new ArrayList();

        /// Ending ModuleIdents from each added QB_ECAT_Slave.txt file
        ArrayList moduleIdentsEnd = new ArrayList();

        /// Full path to project directory
        string xmlPath = "";

        /// Full path to translated directory
        string xlatBaseName = "";

        //--- Count the total number of files added by user. (I.e., QB_ECAT_Slave.txt files)
        int numFiles; 

        //--- Hold the values for the start and end ModuleIdent
        int moduleIdent_Start;
        int moduleIdent_End;

        //--- This is the constructor of the class. Work out the project and translated
        //--- directories and initialize the form.

        /// ECATSlaveEsiCreation up form.
        ///
        public ECATSlaveEsiCreation(ControllerResource c)
        {
            this.c = c;

            //--- Example: Fullpath includes project: /desktop/projects/subproject
            xmlPath = QBProject.Instance.ProjectName.Substring(0, QBProject.Instance.ProjectName.Length - 4); //remove .qbp from folder

            FileInfo fi = new FileInfo(QBProject.Instance.ProjectName);

            DirectoryInfo d = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length));

            //--- Produce a subdirectory for the controller resource under the project folder.
            if (d != null)
            {
                // The translated folder is the project folder plus the resource's FriendlyName.
                // The browse dialog starts there.
                d = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length) + Path.DirectorySeparatorChar + c.FriendlyName);
                if (d != null)
                {
                    xlatBaseName = d.FullName + Path.DirectorySeparatorChar;
                }
            }

            InitializeComponent();

            listView_ModuleIdents.View = View.Details;

            //--- remove the Temporary xml files that do not get removed after processing.
            try
            {
                // Clearing the leftover temporary file means each session appends only the maps
                // added in that session. Failures such as a locked file are ignored.
                File.Delete(xmlPath + "\\CTC5300.tmp");
            }
            catch (Exception)
            {
            }
        }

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
            this.panel1 = new Panel();
            this.ECATViewgrid = new GridControl();
            this.defaultView = new GridView();
            this.button_Browse = new Button();
            this.button_Add = new Button();
            this.textBox_Start = new TextBox();
            this.label1 = new Label();
            this.textBox_FullPath = new TextBox();
            this.label5 = new Label();
            this.label6 = new Label();
            this.button_Finalize = new Button();
            this.label9 = new Label();
            this.label2 = new Label();
            this.textBox_End = new TextBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.columnHeader1 = new ColumnHeader();
            this.listView_ModuleIdents = new ListView();
            this.label7 = new Label();
            this.label8 = new Label();
            this.button_Load = new Button();
            this.button_Save = new Button();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.ECATViewgrid)).BeginInit();
            ((ISupportInitialize)(this.defaultView)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.ECATViewgrid);
            this.panel1.Location = new Point(21, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(646, 374);
            this.panel1.TabIndex = 2;
            //
            // ECATViewgrid
            //
            this.ECATViewgrid.AllowDrop = true;
            this.ECATViewgrid.Dock = DockStyle.Fill;
            this.ECATViewgrid.Location = new Point(0, 0);
            this.ECATViewgrid.LookAndFeel.Style = LookAndFeelStyle.Office2003;
            this.ECATViewgrid.LookAndFeel.UseDefaultLookAndFeel = false;
            this.ECATViewgrid.MainView = this.defaultView;
            this.ECATViewgrid.Name = "ECATViewgrid";
            this.ECATViewgrid.Size = new Size(646, 374);
            this.ECATViewgrid.TabIndex = 1;
            this.ECATViewgrid.ViewCollection.AddRange(new BaseView[] { this.defaultView });
            //
            // defaultView
            //
            this.defaultView.Appearance.EvenRow.BackColor = Color.WhiteSmoke;
            this.defaultView.Appearance.EvenRow.Options.UseBackColor = true;
            this.defaultView.Appearance.OddRow.BackColor = Color.Gainsboro;
            this.defaultView.Appearance.OddRow.Options.UseBackColor = true;
            this.defaultView.GridControl = this.ECATViewgrid;
            this.defaultView.GroupSummary.AddRange(new GridSummaryItem[] {
                new GridGroupSummaryItem(SummaryItemType.None, "", ((GridColumn)(null)), "")});
            this.defaultView.Name = "defaultView";
            this.defaultView.OptionsView.EnableAppearanceEvenRow = true;
            this.defaultView.OptionsView.EnableAppearanceOddRow = true;
            this.defaultView.OptionsView.GroupDrawMode = GroupDrawMode.Office2003;
            this.defaultView.OptionsView.ShowFooter = true;
            //
            // button_Browse
            //
            this.button_Browse.Location = new Point(24, 437);
            this.button_Browse.Name = "button_Browse";
            this.button_Browse.Size = new Size(87, 37);
            this.button_Browse.TabIndex = 3;
            this.button_Browse.Text = "Browse";
            this.button_Browse.UseVisualStyleBackColor = true;
            this.button_Browse.Click += new EventHandler(this.button_Browse_Click);
            //
            // button_Add
            //
            this.button_Add.Enabled = false;
            this.button_Add.Location = new Point(174, 437);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new Size(87, 37);
            this.button_Add.TabIndex = 4;
            this.button_Add.Text = "Add to ESI";
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new EventHandler(this.button_Add_Click);
            //
            // textBox_Start
            //
            this.textBox_Start.AccessibleRole = AccessibleRole.None;
            this.textBox_Start.Location = new Point(427, 434);
            this.textBox_Start.Name = "textBox_Start";
            this.textBox_Start.ReadOnly = true;
            this.textBox_Start.Size = new Size(57, 20);
            this.textBox_Start.TabIndex = 5;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(327, 437);
            this.label1.Name = "label1";
            this.label1.Size = new Size(94, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "ModuleIdent Start:";
            //
            // textBox_FullPath
            //
            this.textBox_FullPath.Location = new Point(21, 401);
            this.textBox_FullPath.Name = "textBox_FullPath";
            this.textBox_FullPath.ReadOnly = true;
            this.textBox_FullPath.Size = new Size(646, 20);
            this.textBox_FullPath.TabIndex = 10;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = Color.Red;
            this.label5.Location = new Point(3, 481);
            this.label5.Name = "label5";
            this.label5.Size = new Size(116, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "(1) Select an ECAT";
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = Color.Red;
            this.label6.Location = new Point(21, 495);
            this.label6.Name = "label6";
            this.label6.Size = new Size(116, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Slave Mapping file.";
            //
            // button_Finalize
            //
            this.button_Finalize.Enabled = false;
            this.button_Finalize.Location = new Point(523, 434);
            this.button_Finalize.Name = "button_Finalize";
            this.button_Finalize.Size = new Size(87, 62);
            this.button_Finalize.TabIndex = 16;
            this.button_Finalize.Text = "Create EtherCAT ESI File";
            this.button_Finalize.UseVisualStyleBackColor = true;
            this.button_Finalize.Click += new EventHandler(this.button_Finalize_Click);
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Location = new Point(242, 520);
            this.label9.Name = "label9";
            this.label9.Size = new Size(199, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "________________________________";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(327, 461);
            this.label2.Name = "label2";
            this.label2.Size = new Size(91, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "ModuleIdent End:";
            //
            // textBox_End
            //
            this.textBox_End.Location = new Point(427, 458);
            this.textBox_End.Name = "textBox_End";
            this.textBox_End.ReadOnly = true;
            this.textBox_End.Size = new Size(57, 20);
            this.textBox_End.TabIndex = 18;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = Color.Red;
            this.label3.Location = new Point(170, 495);
            this.label3.Name = "label3";
            this.label3.Size = new Size(129, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "ModuleIdents unique.";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = Color.Red;
            this.label4.Location = new Point(151, 481);
            this.label4.Name = "label4";
            this.label4.Size = new Size(119, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "(2) Add to ESI file if";
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "Mapping File - ModuleIdent range";
            this.columnHeader1.Width = 642;
            //
            // listView_ModuleIdents
            //
            this.listView_ModuleIdents.AllowColumnReorder = true;
            this.listView_ModuleIdents.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.listView_ModuleIdents.GridLines = true;
            this.listView_ModuleIdents.Location = new Point(21, 546);
            this.listView_ModuleIdents.Name = "listView_ModuleIdents";
            this.listView_ModuleIdents.Size = new Size(646, 136);
            this.listView_ModuleIdents.Sorting = SortOrder.Ascending;
            this.listView_ModuleIdents.TabIndex = 13;
            this.listView_ModuleIdents.UseCompatibleStateImageBehavior = false;
            this.listView_ModuleIdents.View = View.Details;
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = Color.Red;
            this.label7.Location = new Point(520, 499);
            this.label7.Name = "label7";
            this.label7.Size = new Size(156, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "(3) Once have all mapping";
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = Color.Red;
            this.label8.Location = new Point(540, 512);
            this.label8.Name = "label8";
            this.label8.Size = new Size(102, 13);
            this.label8.TabIndex = 23;
            this.label8.Text = "files, create ESI.";
            //
            // button_Load
            //
            this.button_Load.Location = new Point(406, 688);
            this.button_Load.Name = "button_Load";
            this.button_Load.Size = new Size(87, 37);
            this.button_Load.TabIndex = 24;
            this.button_Load.Text = "Load List";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new EventHandler(this.button_Load_Click);
            //
            // button_Save
            //
            this.button_Save.Location = new Point(174, 688);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new Size(87, 37);
            this.button_Save.TabIndex = 25;
            this.button_Save.Text = "Save List";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new EventHandler(this.button_Save_Click);
            //
            // ECATSlaveEsiCreation
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(689, 737);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.button_Load);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_End);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button_Finalize);
            this.Controls.Add(this.listView_ModuleIdents);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_FullPath);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_Start);
            this.Controls.Add(this.button_Add);
            this.Controls.Add(this.button_Browse);
            this.Controls.Add(this.panel1);
            this.Name = "ECATSlaveEsiCreation";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "5300 EtherCAT Slave Information (ESI) File Creation";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.ECATViewgrid)).EndInit();
            ((ISupportInitialize)(this.defaultView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //--- Description: Let the user pick the Slave Map file and load it.
        //--- Before loading, clear the full path and the ModuleIdent text boxes.

        /// Load QB_ECAT_Slave.txt.
        /// \note This handles the loading of the text files that are generated by QuickBuilder to create the
        /// \note registers needed for the EtherCAT ESI map file.
        ///
        List<ECATMap> Get_eMap()
        {
            //--- create a new file dialog
            OpenFileDialog openFileDialog1_MAP = new OpenFileDialog();
            openFileDialog1_MAP.Title = "Select ECAT Slave Mapping file";
            openFileDialog1_MAP.InitialDirectory = xlatBaseName;
            openFileDialog1_MAP.DefaultExt = ".txt";

            openFileDialog1_MAP.FileName = "QB_ECAT_Slave.txt";
            openFileDialog1_MAP.Filter = "ECAT Slave Map (QB_ECAT_Slave.txt)|QB_ECAT_Slave.txt";

            //--- this is needed for Windows 7, this File/Save fix causes the "preview" dialog to appear. Window XP will not see this.
            openFileDialog1_MAP.AutoUpgradeEnabled = false;
            openFileDialog1_MAP.FilterIndex = 1 ;
            openFileDialog1_MAP.RestoreDirectory = false;

            //--- Now empty the Full Path (VERY IMPORTANT so we don't add a undesirable file later.
            textBox_FullPath.Text = "";

            textBox_Start.Text = "";
            textBox_End.Text = "";
            List<ECATMap> nineM = new List<ECATMap>();
            if (openFileDialog1_MAP.ShowDialog() == DialogResult.OK)
            {
                //--- If the user read the right file, process the data into the program.
                if (openFileDialog1_MAP.FileName.EndsWith("QB_ECAT_Slave.txt"))
                {
                    nineM = loadECATMap(openFileDialog1_MAP.FileName);

                }
                else
                {
                    MessageBox.Show(this, "Bad file name selection, it must be 'QB_ECAT_Slave.txt'.",
                                    "ECAT Slave Mapping", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

            // When the dialog is cancelled or the name is wrong, an empty list is returned. When
            // the file is empty, loadECATMap returns null. Callers check for both.
            return nineM;
        }

        //--- Load an ECAT Mapping file, this file has a list of registers (6 columns) and a 
        //--- set of ModuleIdents (2 columns) that define the range of modules for the ESI file being stored.
        //--- \param file -- The complete filename and path of the ECAT module mapping file.
        //--- \retval List<ECATMap> -- A list of all EtherCAT Mapping variables, null if the file is empty.

        /// Function to load ECATMapping
        /// \param <b>file</b> - the complete filename and path of the ECAT module mapping file.
        ///
        List<ECATMap> loadECATMap(string file)
        {
            // Resetting to 0 marks that no start has been read yet for this file. The end keeps
            // its previous value until a ModuleIdent line is seen.
            moduleIdent_Start = 0;

            List<ECATMap> list1 = new List<ECATMap>();

            //--- Display the file in the text box.
            textBox_FullPath.Text = file;

            //--- Open the selected resource and verify the existence
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            // An empty or missing file returns null instead of an empty list. Callers test for null before
            // using the count.
            if (lines.Count() == 0)
            {
                MessageBox.Show(this, "Map file is missing file: " + file, "ECAT Slave ESI Creation",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            int slot;
            //--- Parse the register entries into the ECATMap
            foreach (string mapLine in lines)
            {
                string[] columns = mapLine.Split(',');
                if (columns.Count() >= 6)
                {
                    // The sixth column must parse as an integer, or Convert throws and nothing
                    // here catches it. Taking it mod 16 gives 0..15, and 0 is then mapped to 16,
                    // so the slot is always 1..16. Example: 35 gives 3, and 32 gives 16.
                    slot = Convert.ToInt32(columns[5])%16;

                    if (slot == 0)
                    {
                        slot = 16;
                    }
                    list1.Add(new ECATMap { RegName = columns[0],
                                            Storage = columns[1],
                                            AssignedReg = columns[2],
                                            DataType = columns[3],
                                            ReadOrWrite = columns[4],
                                            Index = textBox_End.Text + "-" + slot.ToString()
                    });
                }
                else if (columns.Count() == 2)
                {
                    // A start value that parses as 0 leaves moduleIdent_Start at 0, so the next
                    // two-column line is taken as the start again. Lines that fail to parse are
                    // ignored, and the previous values are kept.
                    if (moduleIdent_Start == 0) //--- the first ModuleIdent entry is the start
                    {
                        try
                        {
                            moduleIdent_Start = Convert.ToInt32(columns[1]);
                            textBox_Start.Text = columns[1];
                            //--- Set the end equal to the start just in case we only get a single list...
                            moduleIdent_End = moduleIdent_Start;
                            textBox_End.Text = columns[1];
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            moduleIdent_End = Convert.ToInt32(columns[1]);
                            textBox_End.Text = columns[1];
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // loop the message queue to make sure the table refreshes...
            Application.DoEvents();

            return list1;
        }

        //--- Description: This will append the current file to the ESI temporary file. Look at all ModuleIdent
        //--- ranges already added and make sure there is no conflict.

        /// Click "Add to ESI" .
        /// \note This routine verifies that the Module Idents are not duplicated, if not it will then check to
        /// \note see if anything is in the Slave Map. It then appends the QB_ECAT_Slave.xml to CTC5300.tmp,
        /// \note disables the 'Add to ESI' button and enables the "Create EtherCAT ESI File" button.
        ///
        private void button_Add_Click(object sender, EventArgs e)
        {
            int ix = 0;
            //--- check the ModuleIdents to make sure that no module ident entries exist in the xml loaded files...
            foreach (int midfromlist in moduleIdentsStart)
            {
                // A new range is rejected when it shares any value with an already added range,
                // meaning its start is at or below that end and its end is at or above that
                // start. Example: with 100..107 stored, 102..105 and 104..112 are both refused.
                // The two lists are indexed in step with each other, so they must always
                // be appended together.
                if ((moduleIdent_Start <= (int)moduleIdentsEnd[ix]) && (moduleIdent_End >= midfromlist))
                {
                    MessageBox.Show("Module Identification range is already in use.\nRe-translate the program with a different ModuleIdent start # (8 slots reserved).", "Error");
                    return;
                }
                ix++;
            }

            // The full path is cleared on every browse and every list load, so a stale path from
            // an earlier selection cannot be added.
            if (textBox_FullPath.Text.Length == 0)
            {
                MessageBox.Show("Prior to adding you must use the 'Browse' button and select a slave mapping file.", "Error");
                return;
            }

            if (textBox_Start.Text.Length == 0)
            {
                MessageBox.Show("When adding register entries, module identifications must be defined.", "Error");
                return;
            }

            DialogResult result1 = MessageBox.Show (this, "Add the listed Slave Registers to the ESI Map file?",
                                                "EtherCAT Slave Information (ESI)", MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question);
            if (result1 == DialogResult.No)
            {
                return;
            }

            //--- Don't allow empty grid-map.
            if (eMap.Count == 0)
            {
                MessageBox.Show("There are no ECAT Slave registers to add to the ESI file.", "Warning");
                return;
            }

            // Add is disabled after a successful append, so the same map cannot be appended twice
            // without browsing again.
            if (addXMLFile())
            {
               button_Add.Enabled = false;
            }
        }

        /// <summary>
        /// Append the module xml of the loaded map to the temporary ESI file.
        /// </summary>
        /// <remarks>Records the ModuleIdent range of the map in the list view.</remarks>
        bool addXMLFile()
        {
            //--- Verify that there is something in the eMap before continuing.
            if (eMap.Count == 0)
            {
                MessageBox.Show("There are no ECAT Slave registers to add to the ESI file.", "Warning");
                return false;
            }

            // The module xml must sit beside the map file under the same base name. Dropping the
            // last three characters swaps the extension, so "QB_ECAT_Slave.txt" becomes
            // "QB_ECAT_Slave.xml".
            string fname = textBox_FullPath.Text.Substring(0, textBox_FullPath.Text.Length - 3) + "xml";

            //--- open the Mapping list file
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fname);
                if (lines.Count() == 0)
                {
                    MessageBox.Show("Required QB_ECAT_Slave.xml file is missing and needed for adding ESI information.", "Error");
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Required QB_ECAT_Slave.xml file is missing and needed for adding ESI information.", "Error");
                return false;
            }

            // The file is opened in append mode, so every added map accumulates in CTC5300.tmp
            // until it is deleted, which happens in the constructor or when a list is loaded.
            TextWriter tw = new StreamWriter(xmlPath + "\\CTC5300.tmp", true, Encoding.ASCII, 65536);

            //--- Copy all the lines from the xml files and save them to another file
            foreach (string loadedXml in lines)
            {
                //--- Skip the "Modules" start tag.
                if (loadedXml.StartsWith("<Modules>"))
                {
                    continue;
                }

                //--- If this is the end tag, skip it and quit.
                if (loadedXml.StartsWith("</Modules>"))
                {
                    break;
                }
                tw.WriteLine(loadedXml);
            }
            tw.Close();
            //--- Remember the start and end Module-idents for this list and...
            moduleIdentsStart.Add(moduleIdent_Start);
            moduleIdentsEnd.Add(moduleIdent_End);
            // The text of this entry is exactly what saveList writes and what loadECATMapList
            // later splits on ": ". Its format has to stay in step with that parser.
            listView_ModuleIdents.Items.Add(textBox_FullPath.Text + ": ModuleIdents from " + moduleIdent_Start + " to " + moduleIdent_End);
            listView_ModuleIdents.Refresh();

            button_Finalize.Enabled = true;
            numFiles++;

            return true;
        }

        //--- Description: This will call the Map file and load the registers into the grid.

        /// Browse for QB_ECAT_Slave.txt.
        ///
        private void button_Browse_Click(object sender, EventArgs e)
        {
            //--- Get_eMap() makes the call to loadECATMap.
            eMap = Get_eMap();
            ECATViewgrid.DataSource = eMap;

            //--- When a mapping file is loaded, disable the 'finalize-ECAT button until 'add-to-ECAT' is re-enabled.
            if (eMap != null && eMap.Count > 0)
            {
                button_Add.Enabled = true;
                // Finalize stays off after a fresh browse until this map has been added or
                // skipped, which happens when Add re-enables it.
                button_Finalize.Enabled = false;
            }
            else
            {
                button_Add.Enabled = false;
                button_Finalize.Enabled = false;
            }

            // Move the focus off this button.
            textBox_Start.Focus();
        }

        //--- Description: This routine writes the ESI file from the embedded header and the added modules.

        /// "Finalize" xml file.
        ///
        private void button_Finalize_Click(object sender, EventArgs e)
        {
            //--- Open the CTC5300.tmp, complete error checking
            string[] lines;
            try
            {
                lines = File.ReadAllLines(xmlPath + "\\CTC5300.tmp");
                if (lines.Count() == 0)
                {
                    MessageBox.Show("Required file " + xmlPath + "\\CTC5300.tmp is missing and needed for adding ESI information.", "Error");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Required file " + xmlPath + "\\CTC5300.tmp is missing and needed for adding ESI information.", "Error");
                return;
            }

            //--- Open the first part of the file
            StreamReader sr;
            try 
            {
                // If the embedded resource is absent, the returned stream is null and the
                // StreamReader constructor throws, which lands in the catch below.
                Stream in1 = Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.Resources.CTC5300_working.xml");
                sr = new StreamReader(in1);
            }
            catch(Exception)
            {
                MessageBox.Show("Required file " + xmlPath + "\\CTC5300_working.xml is missing and needed for adding ESI information.", "Error");
                return;
            }

            // The output file is overwritten each time. It is built from the header, then the
            // module lines as they are, then the closing tags, so the header must end inside an
            // open <Modules> element.
            TextWriter tw = new StreamWriter(xmlPath + "\\CTC5300_QB.xml", false, Encoding.ASCII, 65536);

            //--- Copy all the lines from the header and save them to the new file
            while (!sr.EndOfStream)
            {
                string manten = sr.ReadLine();
                tw.WriteLine(manten);
            }
            sr.Close();

            //--- Now add the module lines.
            foreach (string loadedXml in lines)
            {
                tw.WriteLine(loadedXml);
            }

            //--- Insert closing entries in the xml file.
            tw.WriteLine("    </Modules>");
            tw.WriteLine("  </Descriptions>");
            tw.WriteLine("</EtherCATInfo>");
            tw.Close();

            //--- Save the map list to a file.
            saveList();

            MessageBox.Show("New CTC5300_QB.xml created in folder: " + xmlPath + ".\r\nPlace this file in your EtherCAT Master ESI description directory.", "Success");
            this.Close();
        }

        //--- Description: This will fetch a list of ECAT files used to create CTC5300_QB.xml

        /// Function to call a Load ECAT list file.
        /// 
        private void button_Load_Click(object sender, EventArgs e)
        {
            //--- create a new file dialog
            OpenFileDialog openFileDialog1_MapList = new OpenFileDialog();
            openFileDialog1_MapList.Title = "Select ECAT Slave MapList file";
            openFileDialog1_MapList.InitialDirectory = xmlPath; 
            openFileDialog1_MapList.DefaultExt = ".txt";
            openFileDialog1_MapList.FileName = "CTC5300_MapList.txt";
            openFileDialog1_MapList.Filter = "ECAT Slave MapList (CTC5300_MapList.txt)|CTC5300_MapList.txt";

            //--- this is needed for Windows 7, this File/Save fix causes the "preview" dialog to appear. Window XP will not see this.
            openFileDialog1_MapList.AutoUpgradeEnabled = false;
            openFileDialog1_MapList.FilterIndex = 1;
            openFileDialog1_MapList.RestoreDirectory = false;

            //--- Now empty the Full Path (VERY IMPORTANT so we don't add a undesirable file later.
            textBox_FullPath.Text = "";
            textBox_Start.Text = "";
            textBox_End.Text = "";
            if (openFileDialog1_MapList.ShowDialog() == DialogResult.OK)
            {
                if (openFileDialog1_MapList.FileName.EndsWith("CTC5300_MapList.txt"))
                {
                    loadECATMapList(openFileDialog1_MapList.FileName);
                }
                else
                {
                    MessageBox.Show(this, "Bad file name selection, it must be 'CTC5300_MapList.txt'.",
                                    "ECAT Slave MapList", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        //--- Description: This will load the listed ECAT files and add them again for the ESI xml creation.
        /// Load ECAT mapping list copies.
        /// \param <b> file </b> Is the ECAT list to load.
        ///
        void loadECATMapList(string file)
        {
            //--- delete the original tmp file...
            try
            {
                // A loaded list rebuilds CTC5300.tmp from scratch, so the old content and the
                // recorded ranges are dropped first.
                File.Delete(xmlPath + "\\CTC5300.tmp");
            }
            catch (Exception)
            {
            }

            //--- Clear the files...
            listView_ModuleIdents.Items.Clear();
            listView_ModuleIdents.Refresh();
            numFiles = 0;
            moduleIdentsStart.Clear();
            moduleIdentsEnd.Clear();
            button_Add.Enabled = false;
            button_Finalize.Enabled = false;

            //--- Add in the files from the MapList...
            string[] lines = File.ReadAllLines(file);
            if (lines.Count() == 0)
            {
                MessageBox.Show("The CTC5300_MapList.txt file is missing from this project?");
                return;
            }
            foreach (string mapLine in lines)
            {
                //--- First we need to get rid of the ": ModuleIdents from #### to ####" part of the text and then
                //--- call our 'loadECATMap' and then 'addXMLFile' commands...
                string theFile = mapLine.Substring(0,mapLine.IndexOf(": "));
                // Each listed map goes through the same load and append path as a manual Add,
                // including the check for its xml file. Entries whose map file is empty return
                // null and are skipped.
                eMap = loadECATMap(theFile);
                if (eMap != null)
                {
                    //--- Display IF loading was successful..
                    ECATViewgrid.DataSource = eMap;

                    if (eMap.Count > 0)
                    {
                        button_Add.Enabled = false;
                        button_Finalize.Enabled = true;
                    }
                    // loop the message queue to make sure the table refreshes...
                    Application.DoEvents();
                    //--- address the loaded file...
                    addXMLFile();
                }
            }
        }

        //--- Function to save map lists 
        //--- \retval boolean true if a file was saved

        //--- This routine will write the list view entries to the file CTC5300_MapList.txt, replacing
        //--- any previous contents. It is called when the ESI file is created and when the button
        //--- "Save List" is pressed.

        bool saveList()
        {
            if (listView_ModuleIdents.Items.Count > 0)
            {
                // Any existing list file is replaced by the current list view entries, one per
                // line.
                TextWriter tw = new StreamWriter(xmlPath + "\\CTC5300_MapList.txt", false, Encoding.ASCII, 65536);
                for (int ix = 0; ix != listView_ModuleIdents.Items.Count; ix++)
                {
                    string bol = listView_ModuleIdents.Items[ix].Text;
                    tw.WriteLine(bol);
                }
                tw.Close();
                return true;
            }
            return false;
        }

        /// Call the SaveList file.
        ///
        private void button_Save_Click(object sender, EventArgs e)
        {
            saveList();
            // The message depends on the result of this call. It returns false only when the list
            // view is empty.
            if (saveList())
            {
                MessageBox.Show("List saved to " + xmlPath + "\\CTC5300_MapList.txt");
            }
            else
            {
                MessageBox.Show("The list is empty, nothing to save...");
            }
        }
    }
}
