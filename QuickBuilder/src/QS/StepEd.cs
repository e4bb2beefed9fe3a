/*
 * Edits one parsed statement of a QS4Document through a StepGrid of captioned fields, and inserts,
 * deletes and navigates statements. loadStepByPosition checks the document and finds the statement
 * at an offset. loadStepByEditingNode reads that statement's span, ID and parameters, builds the
 * grid rows from the QS4Info XML with loadStep, and fills them with setCode. Each navigation,
 * delete or commit writes through QS4ParseResults, reparses when the document can, and reloads at
 * the returned offset. New statements are picked from two-level context menus (category, then
 * statement); doNew puts the panel in insert mode until a commit or cancel. All methods share the
 * fields editingDocument, editingNode, editingPosition/editingLength, isNew, addloc, addpos and
 * returnFocus.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using QuickBuilder.Util;
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.QS
{
    /// <summary>
    /// Docked control: the grid fills the top, and a fixed-height bottom panel holds the code box,
    /// help labels and action buttons.
    /// </summary>
    public class StepEd : UserControl
    {
        #region Declarations

        /// <summary>
        /// Each navigation handler stores its button here before it writes and moves.
        /// </summary>
        public enum buttonCodes
        {
            revert,
            next,
            prev,
            inlevel,
            outlevel
        }
        public buttonCodes buttonCode;

        #region Variables

        private QS4Document editingDocument;
        private QS4Statement editingNode;
        /// <summary>
        /// -1 means no statement is loaded; highlightStep and addAfterButton_Click test for a
        /// negative value.
        /// </summary>
        private int editingPosition = -1;
        private int editingLength = -1;
        /// <summary>
        /// The parameter array last passed to setCode; Revert puts it back in the grid. loadStep
        /// sets it to null, so a step built by doNew has nothing to revert to, and
        /// buttonCancel_Click reloads in that case instead.
        /// </summary>
        private object[] revert;
        private Panel gridPanel;
        private Panel bottom;
        private readonly StepGrid grid;
        private SensitiveButton buttonCancel;
        public TextBox codeTB;
        private SensitiveButton nextB;
        private SensitiveButton prevB;
        private SensitiveButton inB;
        private SensitiveButton outB;
        public Label helpText;
        public Label stepHelpText;
        public Label etext;
        public PictureBox eicon;
        /// <summary>
        /// True from doNew until loadStepByEditingNode runs; it switches checkButtonState and
        /// commitButton_Click into insert behaviour.
        /// </summary>
        public bool isNew;

        /// <summary>
        /// Where insertSTMT places a new statement relative to editingNode; AT places it at the
        /// offset in addpos.
        /// </summary>
        public enum addOperation { BEFORE, AFTER, AT };
        public addOperation addloc = addOperation.AT;
        public int addpos;
        /// <summary>
        /// True when an insert was started from the code editor (addAt/addBefore/addAfter) and
        /// false when started from the panel's buttons; HandleSpecialKeys uses it to send focus
        /// back to the editor rather than open another insert menu.
        /// </summary>
        public bool returnFocus;

        private SensitiveButton addBeforeButton;
        private SensitiveButton addAfterButton;
        private SensitiveButton deleteButton;
        private SensitiveButton commitButton;
        private SensitiveButton undoButton;
        private ImageList SEIL;
        private ToolTip seTips;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// The grid is created after InitializeComponent because gridPanel must exist first. Key
        /// presses from the grid view, the panel and codeTB all reach HandleSpecialKeys.
        /// </summary>
        public StepEd()
        {
            InitializeComponent();
            grid = new StepGrid();
            gridPanel.Controls.Add(grid);
            grid.MainView.KeyDown += grid_KeyDown;
            KeyDown += StepEd_KeyDown;
			codeTB.KeyDown += StepEd_KeyDown;
			GotFocus += StepEd_GotFocus;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
					components.Dispose();
			}
			base.Dispose(disposing);
		}


		#endregion

        #region Properties

        public StepGrid Grid
        {
            get { return grid; }
        }

        #endregion

        #region Load routines

        /// <summary>
        /// Each of the three guard cases clears editingDocument before disable, so disable also
        /// turns off add-after. When a document passes the guards but has no statement at pos,
        /// editingDocument stays set and add-after stays enabled.
        /// </summary>
        public void loadStepByPosition(QS4Document doc, int pos)
        {
            if (doc == null)
            {
                editingDocument = null;
                disable();
                return;
            }
            if (!doc.shouldStepEdit)
            {
                editingDocument = null;
                disable();
                return;
            }
            if (doc.QS4ParseResults == null)
            {
                editingDocument = null;
                disable();
                return;
            }
            editingDocument = doc;
            editingPosition = pos;
            // May be null for an offset outside any statement; loadStepByEditingNode then disables
            // the editor.
            editingNode = doc.QS4ParseResults.getStatementByPosition(editingPosition);
            loadStepByEditingNode();
        }

        public void loadStepByEditingNode()
        {
            isNew = false;
            if (editingNode == null)
            {
                disable();
                return;
            }
            // Position and length are re-read from the node, so pos may lie anywhere inside the
            // statement. E.g. pos 57 in a statement at 50 of length 12 gives editingPosition 50
            // and editingLength 12.
            editingPosition = editingDocument.QS4ParseResults.getStmtPosition(editingNode);
            editingLength = editingDocument.QS4ParseResults.getStmtLength(editingNode);
            int id = editingDocument.QS4ParseResults.getStatementID(editingNode);
            // Statement IDs below 100 are not opened in the grid; the panel is disabled instead.
            if (id < 100)
            {
                disable();
                return;
            }
            // loadStep must come before setCode, because loadStep clears the grid and nulls
            // revert, and setCode then fills the values and records them as revert.
            loadStep(id.ToString());
            setCode(editingDocument.QS4ParseResults.getStatementParams(editingNode));
            highlightStep();
            checkButtonState();
        }

        /// <summary>
        /// Rebuilds the grid from the QS4Info node for id. The node needs title and help
        /// attributes, and each field child needs caption, type and help, or reading .Value throws.
        /// A child named text, field or stmt adds a row; other children are skipped. An unknown id
        /// leaves an empty, enabled grid.
        /// </summary>
        public void loadStep(string id)
        {
            grid.Enabled = true;
            grid.clearData();
            grid.beginInitialization();
            XmlNode root = QS4Info.getInstance().SelectIDNode(id);
            if (root != null)
            {
                grid.addTitle(root.Attributes["title"].Value, root.Attributes["help"].Value);
                // Only a semi attribute with the exact value "false" calls setNoSemi; a missing
                // attribute leaves the default.
                if (root.Attributes["semi"] != null && root.Attributes["semi"].Value.Equals("false"))
                {
                    grid.setNoSemi();
                } 
                foreach (XmlNode n in root)
                {
                    switch (n.LocalName)
                    {
                        case "text":
                            grid.addText(n.Attributes["caption"].Value);
                            break;
                        case "field":
                            grid.addData(n.Attributes["caption"].Value, n.Attributes["type"].Value, n.Attributes["help"].Value);
                            break;
                        case "stmt":
                            grid.addStmt(n.Attributes["caption"].Value);
                            break;
                        default:
                            break;
                    }
                }
            }
            grid.endInitialization();
            revert = null;
        }

        /// <summary>
        /// Clearing first keeps at most one "stephighlight" indicator in the layer. The method
        /// returns with no highlight while the main code editor has focus or no statement is
        /// loaded.
        /// </summary>
        public void highlightStep()
        {
            clearHighlight();
            if (editingDocument == null) { return; }
            if (QBMain.MainForm.code.Focused) { return; }
            if (editingPosition < 0) { return; }
            HighlightIndicator hi = new HighlightIndicator("stephighlight", Color.Empty, Color.Gainsboro);
            // The span is added only if it ends within the document, e.g. position 90 length 20 in
            // a 100-character document adds nothing, but the view still scrolls to 90.
            if (editingPosition + editingLength <= editingDocument.Length)
            {
                editingDocument.SpanIndicatorLayers["highlight"].Add(hi, editingPosition, editingLength);
            }
            QBMain.MainForm.code.ScrollTo(editingPosition);
        }
        /// <summary>
        /// Finds the indicator by its key and removes only that one entry from the "highlight"
        /// layer.
        /// </summary>
        public void clearHighlight()
        {
            if (editingDocument == null) { return; }
            int x = editingDocument.SpanIndicatorLayers["highlight"].IndexOf("stephighlight");
            if (x >= 0)
            {
                editingDocument.SpanIndicatorLayers["highlight"].Remove(editingDocument.SpanIndicatorLayers["highlight"][x]);
            }
        }

        #endregion

		#region Designer generated code

        private System.ComponentModel.IContainer components;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepEd));
			this.gridPanel = new System.Windows.Forms.Panel();
			this.bottom = new System.Windows.Forms.Panel();
			this.undoButton = new QuickBuilder.SensitiveButton();
			this.commitButton = new QuickBuilder.SensitiveButton();
			this.deleteButton = new QuickBuilder.SensitiveButton();
			this.addAfterButton = new QuickBuilder.SensitiveButton();
			this.addBeforeButton = new QuickBuilder.SensitiveButton();
			this.etext = new System.Windows.Forms.Label();
			this.eicon = new System.Windows.Forms.PictureBox();
			this.stepHelpText = new System.Windows.Forms.Label();
			this.helpText = new System.Windows.Forms.Label();
			this.outB = new QuickBuilder.SensitiveButton();
			this.inB = new QuickBuilder.SensitiveButton();
			this.prevB = new QuickBuilder.SensitiveButton();
			this.nextB = new QuickBuilder.SensitiveButton();
			this.codeTB = new System.Windows.Forms.TextBox();
			this.buttonCancel = new QuickBuilder.SensitiveButton();
			this.SEIL = new System.Windows.Forms.ImageList(this.components);
			this.seTips = new System.Windows.Forms.ToolTip(this.components);
			this.bottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eicon)).BeginInit();
			this.SuspendLayout();
			// 
			// gridPanel
			// 
			this.gridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridPanel.Location = new System.Drawing.Point(0, 0);
			this.gridPanel.Name = "gridPanel";
			this.gridPanel.Size = new System.Drawing.Size(472, 360);
			this.gridPanel.TabIndex = 0;
			// 
			// bottom
			// 
			this.bottom.Controls.Add(this.undoButton);
			this.bottom.Controls.Add(this.commitButton);
			this.bottom.Controls.Add(this.deleteButton);
			this.bottom.Controls.Add(this.addAfterButton);
			this.bottom.Controls.Add(this.addBeforeButton);
			this.bottom.Controls.Add(this.etext);
			this.bottom.Controls.Add(this.eicon);
			this.bottom.Controls.Add(this.stepHelpText);
			this.bottom.Controls.Add(this.helpText);
			this.bottom.Controls.Add(this.outB);
			this.bottom.Controls.Add(this.inB);
			this.bottom.Controls.Add(this.prevB);
			this.bottom.Controls.Add(this.nextB);
			this.bottom.Controls.Add(this.codeTB);
			this.bottom.Controls.Add(this.buttonCancel);
			this.bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottom.Location = new System.Drawing.Point(0, 144);
			this.bottom.Name = "bottom";
			this.bottom.Size = new System.Drawing.Size(472, 216);
			this.bottom.TabIndex = 1;
			// 
			// undoButton
			// 
			this.undoButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.undoButton.Image = ((System.Drawing.Image)(resources.GetObject("undoButton.Image")));
			this.undoButton.Location = new System.Drawing.Point(368, 160);
			this.undoButton.Name = "undoButton";
			this.undoButton.Size = new System.Drawing.Size(32, 24);
			this.undoButton.TabIndex = 15;
			this.seTips.SetToolTip(this.undoButton, "Undo Changes");
			this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
			// 
			// commitButton
			// 
			this.commitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.commitButton.Location = new System.Drawing.Point(408, 160);
			this.commitButton.Name = "commitButton";
			this.commitButton.Size = new System.Drawing.Size(48, 23);
			this.commitButton.TabIndex = 14;
			this.commitButton.Text = "Insert";
			this.seTips.SetToolTip(this.commitButton, "Accept/Insert This Statement");
			this.commitButton.Click += new System.EventHandler(this.commitButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteButton.Image")));
			this.deleteButton.Location = new System.Drawing.Point(368, 184);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(32, 24);
			this.deleteButton.TabIndex = 13;
			this.seTips.SetToolTip(this.deleteButton, "Delete This Statement");
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// addAfterButton
			// 
			this.addAfterButton.Image = ((System.Drawing.Image)(resources.GetObject("addAfterButton.Image")));
			this.addAfterButton.Location = new System.Drawing.Point(88, 184);
			this.addAfterButton.Name = "addAfterButton";
			this.addAfterButton.Size = new System.Drawing.Size(32, 24);
			this.addAfterButton.TabIndex = 12;
			this.seTips.SetToolTip(this.addAfterButton, "Insert Statement Below");
			this.addAfterButton.Click += new System.EventHandler(this.addAfterButton_Click);
			// 
			// addBeforeButton
			// 
			this.addBeforeButton.Image = ((System.Drawing.Image)(resources.GetObject("addBeforeButton.Image")));
			this.addBeforeButton.Location = new System.Drawing.Point(88, 160);
			this.addBeforeButton.Name = "addBeforeButton";
			this.addBeforeButton.Size = new System.Drawing.Size(32, 24);
			this.addBeforeButton.TabIndex = 11;
			this.seTips.SetToolTip(this.addBeforeButton, "Insert Statement Above");
			this.addBeforeButton.Click += new System.EventHandler(this.addBeforeButton_Click);
			// 
			// etext
			// 
			this.etext.Location = new System.Drawing.Point(40, 136);
			this.etext.Name = "etext";
			this.etext.Size = new System.Drawing.Size(424, 16);
			this.etext.TabIndex = 10;
			// 
			// eicon
			// 
			this.eicon.Location = new System.Drawing.Point(16, 136);
			this.eicon.Name = "eicon";
			this.eicon.Size = new System.Drawing.Size(16, 16);
			this.eicon.TabIndex = 9;
			this.eicon.TabStop = false;
			// 
			// stepHelpText
			// 
			this.stepHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.stepHelpText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.stepHelpText.Location = new System.Drawing.Point(8, 48);
			this.stepHelpText.Name = "stepHelpText";
			this.stepHelpText.Size = new System.Drawing.Size(456, 48);
			this.stepHelpText.TabIndex = 8;
			// 
			// helpText
			// 
			this.helpText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.helpText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.helpText.Location = new System.Drawing.Point(8, 104);
			this.helpText.Name = "helpText";
			this.helpText.Size = new System.Drawing.Size(456, 24);
			this.helpText.TabIndex = 7;
			// 
			// outB
			// 
			this.outB.Image = ((System.Drawing.Image)(resources.GetObject("outB.Image")));
			this.outB.Location = new System.Drawing.Point(40, 184);
			this.outB.Name = "outB";
			this.outB.Size = new System.Drawing.Size(32, 24);
			this.outB.TabIndex = 3;
			this.seTips.SetToolTip(this.outB, "Move to Outer Statement");
			this.outB.Click += new System.EventHandler(this.outB_Click);
			// 
			// inB
			// 
			this.inB.Image = ((System.Drawing.Image)(resources.GetObject("inB.Image")));
			this.inB.Location = new System.Drawing.Point(40, 160);
			this.inB.Name = "inB";
			this.inB.Size = new System.Drawing.Size(32, 24);
			this.inB.TabIndex = 2;
			this.seTips.SetToolTip(this.inB, "Move to Inner Statement");
			this.inB.Click += new System.EventHandler(this.inB_Click);
			// 
			// prevB
			// 
			this.prevB.Image = ((System.Drawing.Image)(resources.GetObject("prevB.Image")));
			this.prevB.Location = new System.Drawing.Point(8, 160);
			this.prevB.Name = "prevB";
			this.prevB.Size = new System.Drawing.Size(32, 24);
			this.prevB.TabIndex = 0;
			this.seTips.SetToolTip(this.prevB, "Move to Previous Statement");
			this.prevB.Click += new System.EventHandler(this.prevB_Click);
			// 
			// nextB
			// 
			this.nextB.Image = ((System.Drawing.Image)(resources.GetObject("nextB.Image")));
			this.nextB.Location = new System.Drawing.Point(8, 184);
			this.nextB.Name = "nextB";
			this.nextB.Size = new System.Drawing.Size(32, 24);
			this.nextB.TabIndex = 1;
			this.seTips.SetToolTip(this.nextB, "Move to Next Statement");
			this.nextB.Click += new System.EventHandler(this.nextB_Click);
			// 
			// codeTB
			// 
			this.codeTB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.codeTB.BackColor = System.Drawing.Color.White;
			this.codeTB.Enabled = false;
			this.codeTB.Location = new System.Drawing.Point(8, 8);
			this.codeTB.Multiline = true;
			this.codeTB.Name = "codeTB";
			this.codeTB.ReadOnly = true;
			this.codeTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.codeTB.Size = new System.Drawing.Size(456, 32);
			this.codeTB.TabIndex = 5;
			this.codeTB.TabStop = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(408, 184);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(48, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Revert";
			this.seTips.SetToolTip(this.buttonCancel, "Revert to Previous Settings");
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// SEIL
			// 
			this.SEIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SEIL.ImageStream")));
			this.SEIL.TransparentColor = System.Drawing.Color.Transparent;
			this.SEIL.Images.SetKeyName(0, "");
			this.SEIL.Images.SetKeyName(1, "");
			this.SEIL.Images.SetKeyName(2, "");
			// 
			// StepEd
			// 
			this.Controls.Add(this.bottom);
			this.Controls.Add(this.gridPanel);
			this.Name = "StepEd";
			this.Size = new System.Drawing.Size(472, 360);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.StepEd_DragOver);
			this.bottom.ResumeLayout(false);
			this.bottom.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eicon)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
        #region Code handlers

        public object[] getCode()
        {
            return grid.getCode();
        }

        /// <summary>
        /// The same array becomes the revert point, so Revert restores exactly the values last
        /// loaded or restored.
        /// </summary>
        public void setCode(object[] code)
        {
            grid.setCode(code);
            revert = code;
        }

        /// <summary>
        /// Tab wraps around the grid: Shift+Tab on the first cell jumps to the last, and Tab on the
        /// last jumps to the first. Any other key goes on to HandleSpecialKeys.
        /// </summary>
        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Tab && e.Shift && grid.firstSelected()) { grid.selectLastCell(); e.Handled = true; return; }
            if (e.KeyCode == Keys.Tab && !e.Shift && grid.lastSelected()) { grid.selectInitialCell(); e.Handled = true; return; }
            else HandleSpecialKeys(e);
        }
        #endregion
        #region Button handlers

        /// <summary>
        /// The grid values are written back first, and the document is reparsed when it can parse
        /// itself. The step is then reloaded at the returned offset, because the old node belongs
        /// to the earlier parse. Only then does the editor move to the previous statement and
        /// reload it.
        /// </summary>
        private void prevB_Click(object sender, EventArgs e)
        {
            buttonCode = buttonCodes.prev;
            int pos = editingDocument.QS4ParseResults.replaceSTMT(editingNode, getCode());
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos);
            editingNode = editingDocument.QS4ParseResults.doMovePrev(editingNode);
            loadStepByEditingNode();
        }
        /// <summary>
        /// Same write, reparse and reload sequence as prevB_Click, then moves to the next
        /// statement.
        /// </summary>
        private void nextB_Click(object sender, EventArgs e)
        {
            buttonCode = buttonCodes.next;
            int pos = editingDocument.QS4ParseResults.replaceSTMT(editingNode, getCode());
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos); 
            editingNode = editingDocument.QS4ParseResults.doMoveNext(editingNode);
            loadStepByEditingNode();
        }
        /// <summary>
        /// Same sequence as prevB_Click, then applies doIndent to the reloaded node and shows the
        /// result.
        /// </summary>
        private void inB_Click(object sender, EventArgs e)
        {
            buttonCode = buttonCodes.inlevel;
            int pos = editingDocument.QS4ParseResults.replaceSTMT(editingNode, getCode());
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos);
            editingNode = editingDocument.QS4ParseResults.doIndent(editingNode);
            loadStepByEditingNode();
        }
        /// <summary>
        /// Same sequence as prevB_Click, then applies doOutdent to the reloaded node.
        /// </summary>
        private void outB_Click(object sender, EventArgs e)
        {
            buttonCode = buttonCodes.outlevel;
            buttonCode = buttonCodes.inlevel;
            int pos = editingDocument.QS4ParseResults.replaceSTMT(editingNode, getCode());
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos);
            editingNode = editingDocument.QS4ParseResults.doOutdent(editingNode);
            loadStepByEditingNode();
        }
        /// <summary>
        /// Resets to "no statement": position -1 and length 0. Add-after stays usable whenever a
        /// document is loaded, so a statement can still be inserted at the caret. Its image is list
        /// entry 2 when enabled and 1 when not.
        /// </summary>
        public void disable()
        {
            editingPosition = -1;
            editingLength = 0;
            editingNode = null;

            grid.clearData();
            grid.Enabled = false;
            nextB.Enabled = false;
            prevB.Enabled = false;
            inB.Enabled = false;
            outB.Enabled = false;
            
            addBeforeButton.Enabled = false;
            addBeforeButton.Image = SEIL.Images[0];
            addAfterButton.Enabled = (editingDocument != null);
            addAfterButton.Image = addAfterButton.Enabled ? SEIL.Images[2] : SEIL.Images[1];
            deleteButton.Enabled = false;

            buttonCancel.Text = "Revert";
            buttonCancel.Enabled = false;
            commitButton.Text = "Apply";
            commitButton.Enabled = false;
            
            updateUndoButton();
        }
        /// <summary>
        /// Needs editingDocument to be non-null. In insert mode only Cancel and Insert work, and
        /// both labels change; HandleSpecialKeys checks the "Insert" label to detect this mode.
        /// Otherwise each navigation button follows the parse results' can-move checks for
        /// editingNode.
        /// </summary>
        public void checkButtonState()
        {
            QS4Parse parseResults = editingDocument.QS4ParseResults;
            buttonCancel.Enabled = true;
            addBeforeButton.Image = SEIL.Images[0];
            addAfterButton.Image = SEIL.Images[1];
            updateUndoButton();
            if (isNew)
            {
                buttonCancel.Text = "Cancel";
                commitButton.Text = "Insert";
                prevB.Enabled = false;
                nextB.Enabled = false;
                inB.Enabled = false;
                outB.Enabled = false;
                addBeforeButton.Enabled = false;
                addAfterButton.Enabled = false;
                deleteButton.Enabled = false;
                commitButton.Enabled = true;
                return;
            }
            buttonCancel.Text = "Revert";
            commitButton.Text = "Apply";
            prevB.Enabled = parseResults.canMovePrev(editingNode);
            nextB.Enabled = parseResults.canMoveNext(editingNode);
            inB.Enabled = parseResults.canIndent(editingNode);
            outB.Enabled = parseResults.canOutdent(editingNode);
            addBeforeButton.Enabled = true;
            addAfterButton.Enabled = true;
            deleteButton.Enabled = true;
            commitButton.Enabled = true;
        }
        /// <summary>
        /// Mirrors the undo state of the main code editor.
        /// </summary>
        public void updateUndoButton()
        {
            undoButton.Enabled = QBMain.MainForm.code.CanUndo();
        }

        #endregion

        public void selectFirst()
        {
            grid.selectInitialCell();
        }

        /// <summary>
        /// In insert mode the draft is dropped by reloading the current node, which also clears
        /// isNew. Otherwise only the grid values go back to the revert array; the document is not
        /// touched.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (isNew)
            {
                loadStepByEditingNode();
            }
            else
            {
                setCode(revert);
            }
        }

        private void StepEd_DragOver(object sender, DragEventArgs e)
        {
        }

        public void addBeforeButton_Click(object sender, EventArgs e)
        {
            returnFocus = false;
            newStatement(addBeforeButton, addOperation.BEFORE);
        }
        /// <summary>
        /// With no loaded statement, the insert goes AT the editor's selection start instead of
        /// after a statement.
        /// </summary>
        public void addAfterButton_Click(object sender, EventArgs e)
        {
            returnFocus = false;
            if (editingPosition < 0)
            {
                addpos = QBMain.MainForm.code.SelectedView.Selection.StartOffset;
            }
            newStatement(addAfterButton, editingPosition < 0 ? addOperation.AT : addOperation.AFTER);
        }
        /// <summary>
        /// Called from the code editor: the menu opens at the caret, and focus moves to this panel
        /// so the grid can be filled.
        /// </summary>
        public void addAt(int position)
        {
            this.returnFocus = true;
            this.addpos = position;
            newStatement(QBMain.MainForm.code, addOperation.AT);
            this.Focus();
        }

        public void addBefore()
        {
            this.returnFocus = true;
            newStatement(QBMain.MainForm.code, addOperation.BEFORE);
            this.Focus();
        }

        public void addAfter()
        {
            this.returnFocus = true;
            newStatement(QBMain.MainForm.code, addOperation.AFTER);
            this.Focus();
        }

        /// <summary>
        /// deleteSTMT returns an offset, and the panel reloads whatever statement the fresh parse
        /// has there.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            int pos = editingDocument.QS4ParseResults.deleteSTMT(editingNode);
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos);
        }

        /// <summary>
        /// Builds the first-level menu of categories. Categories for which
        /// placeInOtherMenuByCategory returns true go into an "other" submenu, which is added after
        /// the direct entries. Every item carries c so mi_Click can anchor the next menu at the
        /// same place. A Button anchors the menu at its left and bottom; any other control anchors
        /// it at the caret's character bounds in the code editor.
        /// </summary>
        public void newStatement(Control c, addOperation ao)
        {
            addloc = ao;
            SmartCM buttonCM = new SmartCM(QBMain.MainForm.syntax);
            SmartPMI otherMenu = new SmartPMI("other");
            string[] categories = QS4Info.getInstance().Categories();
            List<SmartMI> otherConstructs = new List<SmartMI>();
            foreach (string category in categories)
            {
                SmartMI otherMenuItem = new SmartMI(category, null, getIconByCategory(category), c);
                otherMenuItem.ToolClick += mi_Click;
                if (placeInOtherMenuByCategory(category))
                {
                    otherConstructs.Add(otherMenuItem);
                    continue;
                }
                else
                {
                    buttonCM.Add(otherMenuItem);
                }
            }
            buttonCM.Add(otherMenu);
            foreach (SmartMI otherConstruct in otherConstructs)
            {
                otherMenu.Add(otherConstruct);
            }

            if (c is Button) { buttonCM.Show(this, c.Left, c.Bottom); }
            else
            {
                // note: Bottom does not work here.
                Rectangle r = QBMain.MainForm.code.SelectedView.GetCharacterBounds(QBMain.MainForm.code.Caret.Offset);
                buttonCM.Show(c, r.X, r.Y);
            }
        }
        /// <summary>
        /// Reads the anchor control from the clicked tool's Tag and uses its caption as the
        /// category name.
        /// </summary>
        private void mi_Click(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            Infragistics.Win.UltraWinToolbars.ToolBase tool = e.Tool;
            generateStatementsByCategory(tool.SharedProps.Tag as Control, tool.SharedProps.Caption);
        }

        /// <summary>
        /// Second-level menu listing every statement of the chosen category, all with the
        /// category's icon, anchored the same way as newStatement's menu.
        /// </summary>
        private void generateStatementsByCategory(Control c, string category)
        {
            SmartCM scm = new SmartCM(QBMain.MainForm.syntax);
            XmlNodeList nl = QS4Info.getInstance().SelectCategoryNodes(category);
            int icon = getIconByCategory(category);
            foreach (XmlNode n in nl)
            {
                SmartMI smi = buildListItem(n, icon);
                smi.ToolClick += smi_Click;
                scm.Add(smi);
            }
            if (c is Button) { scm.Show(this, c.Left, c.Bottom); }
            else
            {
                // note: Bottom does not work here.
                Rectangle r = QBMain.MainForm.code.SelectedView.GetCharacterBounds(QBMain.MainForm.code.Caret.Offset);
                scm.Show(c, r.X, r.Y);
            }
        }

        /// <summary>
        /// Maps known categories to icon indices 0 to 7; any other name gets -1.
        /// </summary>
        private static int getIconByCategory(string category)
        {
            switch (category)
            {
                case "assign": return 0;
                case "motion": return 1;
                case "flow": return 2;
                case "task": return 3;
                case "encoder": return 4;
                case "registration sensor": return 5;
                case "segmented move": return 6;
                case "CAM table": return 7;
                default: return -1;
            }
        }

        /// <summary>
        /// Only assign, motion, flow and task appear directly; every other category, known or not,
        /// goes into the "other" submenu.
        /// </summary>
        private static bool placeInOtherMenuByCategory(string category)
        {
            switch (category)
            {
                case "assign":
                case "motion":
                case "flow":
                case "task":
                    return false;
                case "encoder":
                case "registration sensor":
                case "segmented move":
                case "CAM table":
                    return true;
                default: return true;
            }
        }

        /// <summary>
        /// The tooltip joins title and help, e.g. title "Move" and help "x" give "[Move] : x". The
        /// IntelliData records the editor's selection start at the time the menu is built.
        /// </summary>
        private static SmartMI buildListItem(XmlNode n, int icon)
        {
            string text = n.Attributes["title"].Value;
            string tip = "[" + text + "] : " + n.Attributes["help"].Value;
            string id = n.Attributes["id"].Value;
            return new SmartMI(text, tip, icon, new IntelliData("STMT", id, QBMain.MainForm.code.SelectedView.Selection.StartOffset));
        }

        /// <summary>
        /// Items whose Tag is not IntelliData are ignored.
        /// </summary>
        private void smi_Click(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            Infragistics.Win.UltraWinToolbars.ToolBase tool = e.Tool;
            IntelliData id = tool.SharedProps.Tag as IntelliData;
            if (id == null) { return; }
            doNew(id.id);
        }
        /// <summary>
        /// editingNode and editingPosition are kept, because commitButton_Click passes editingNode
        /// to insertSTMT as the reference for BEFORE and AFTER.
        /// </summary>
        private void doNew(string id)
        {
            loadStep(id);
            isNew = true;
            checkButtonState();
            grid.selectInitialCell();
        }

        /// <summary>
        /// In insert mode the step is inserted, the document reparsed if possible, and the step
        /// reloaded at the returned offset. BEFORE stays there; AT also returns focus to the code
        /// editor; AFTER moves on to the next statement. Otherwise the grid values replace the
        /// current statement.
        /// </summary>
        public void commitButton_Click(object sender, EventArgs e)
        {
            int pos;
            if (isNew)
            {
                pos = editingDocument.QS4ParseResults.insertSTMT(editingNode, getCode(), addloc, addpos);
                if (editingDocument.CanSelfParse)
                    editingDocument.ParseUsingVisualObject();
                loadStepByPosition(editingDocument, pos);
                if (addloc == addOperation.BEFORE)
                {
                    return;
                }
                if (addloc == addOperation.AT)
                {
                    QBMain.MainForm.code.Focus();
                    return;
                }
                editingNode = editingDocument.QS4ParseResults.doMoveNext(editingNode);
                loadStepByEditingNode();
                return;
            }
            pos = editingDocument.QS4ParseResults.replaceSTMT(editingNode, getCode());
            if (editingDocument.CanSelfParse)
                editingDocument.ParseUsingVisualObject();
            loadStepByPosition(editingDocument, pos);
        }
        public void StepEd_KeyDown(object sender, KeyEventArgs e)
        {
            HandleSpecialKeys(e);
        }
        /// <summary>
        /// Ctrl+Arrow keys run next, previous, outdent or indent only when that button is enabled,
        /// but the key is marked handled either way. Ctrl+N (or Ctrl+Shift+N) first commits a
        /// pending insert, then either opens the add-after (add-before) menu or returns focus to
        /// the editor. Ctrl+E shows the code pane; Ctrl+Shift+E focuses the project view. Handlers
        /// are called with null event args, which they do not read.
        /// </summary>
        public void HandleSpecialKeys(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && e.Control) { if (nextB.Enabled) { nextB_Click(this, null); } e.Handled = true; return; }
            if (e.KeyCode == Keys.Up && e.Control) { if (prevB.Enabled) { prevB_Click(this, null); } e.Handled = true; return; }
            if (e.KeyCode == Keys.Left && e.Control) { if (outB.Enabled) { outB_Click(this, null); } e.Handled = true; return; }
            if (e.KeyCode == Keys.Right && e.Control) { if (inB.Enabled) { inB_Click(this, null); } e.Handled = true; return; }
            if (e.KeyCode == Keys.N && e.Control && !e.Shift)
            {
                if (editingDocument != null && commitButton.Text.Equals("Insert")) { commitButton_Click(this, null); }
                if (addAfterButton.Enabled && addloc != addOperation.AT && !returnFocus) { addAfterButton_Click(this, null); }
                if (returnFocus) { QBMain.MainForm.code.Focus(); }
                e.Handled = true;
            }
            if (e.KeyCode == Keys.N && e.Control && e.Shift)
            {
                if (editingDocument != null && commitButton.Text.Equals("Insert")) { commitButton_Click(this, null); }
                if (addAfterButton.Enabled && addloc != addOperation.AT && !returnFocus) { addBeforeButton_Click(this, null); }
                if (returnFocus) { QBMain.MainForm.code.Focus(); }
                e.Handled = true;
            }
            if (e.KeyCode == Keys.E && e.Control && !e.Shift)
            {
                e.Handled = true;
                QBMain.MainForm.udm.PaneFromKey("codePanel").Show();
                QBMain.MainForm.code.Focus();
            }
            if (e.KeyCode == Keys.E && e.Control && e.Shift)
            {
                e.Handled = true;
                QBMain.MainForm.projView.Focus();
            }
        }

        /// <summary>
        /// After the editor's undo, the step is reloaded at the editor's selection start. The focus
        /// handler is then run to refresh the edit tools and the undo button.
        /// </summary>
        private void undoButton_Click(object sender, EventArgs e)
        {
            QBMain.MainForm.code.Undo();
			loadStepByPosition(editingDocument, QBMain.MainForm.code.SelectedView.Selection.StartOffset);
			StepEd_GotFocus(this, null); // causes undo button to update
        }
		private void StepEd_GotFocus(object sender, EventArgs e)
		{
			QBMain.MainForm.updateEditTools();
			updateUndoButton();
		}

		#region Properties

		/// <summary>
		/// Both add buttons are enabled only on checkButtonState's non-insert path, so this is true
		/// just when a statement is loaded and no insert is pending.
		/// </summary>
		public bool isOnStatement()
		{
			return (addAfterButton.Enabled && addBeforeButton.Enabled);
		}

		#endregion
	}
}
