/*
 * Edits one statement as a single card. The card is built from a template of fixed text fragments
 * and typed input fields. The user fills the fields by typing, picking from lists, dropping
 * resources or using a Ctrl+R popup. Each committed change reassembles the statement text, parses
 * it, and flags the field at the first error. A template must be built in order: clearData, then
 * addTitle, addText, addData and addStmt in statement order, then endInitialization.
 * endInitialization adds the one data row that getCode, setCode and the drag handlers read.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Card.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using QuickBuilder.Util;

namespace QuickBuilder.QS
{
    public class StepGrid : GridControl
    {
		/// <summary>
		/// Marker that getCode emits in place of each hidden stmt field. It is a plain object, so
		/// callers can recognise it only by reference.
		/// </summary>
		public static object STMT = new Object();
		/// <summary>
		/// Text that stands for a stmt field when the statement is assembled for parsing and
		/// display. Its 4 characters count in the offsets from getCodeAndInfo.
		/// </summary>
		public static string STMT_AS_TEXT = "{ } ";

        /// <summary>
        /// Counter that numbers every added field (data0, stmt1, ...). clearData does not reset it,
        /// so field names keep growing across templates and never repeat within one grid.
        /// </summary>
        private int row = 0;
        public CardView cardview;
        /// <summary>
        /// Backing table with one string column per field. After endInitialization it holds exactly
        /// one row with the field values.
        /// </summary>
        private readonly DataTable cells;
        /// <summary>
        /// First and last fields added, hidden stmt fields included. Null means the template has no
        /// fields yet.
        /// </summary>
        GridColumn firstFocus = null, lastFocus = null;
        /// <summary>
        /// Statement template in order: String entries are fixed text and GridColumn entries are
        /// fields. It stays null until clearData, so adding before that throws.
        /// </summary>
        System.Collections.ArrayList code = null;
		/// <summary>
		/// Index 0 is the icon shown after a clean parse and index 1 the icon shown when there are
		/// errors.
		/// </summary>
		private ImageList SGIL;
		private System.ComponentModel.IContainer components;
		private GridView gview;
        /// <summary>
        /// When set, the statement ends with a bare newline instead of ';' plus newline. clearData
        /// turns it off again.
        /// </summary>
        private bool nosemi;
		/// <summary>
		/// Header color that every field is reset to at each updateCodeTB, before a faulty field
		/// turns yellow. It replaces the LightGray or Linen set when the field was added.
		/// </summary>
		public Color defaultColor;

        public StepGrid()
        {
            // Runs first so the designer's GridView exists before cardview replaces it as MainView
            // below.
            InitializeComponent();
            cells = new DataTable("Cells");
            Dock = DockStyle.Fill;

            cardview = new CardView(this);
            cardview.OptionsBehavior.AutoHorzWidth = true;
            cardview.OptionsView.ShowCardCaption = true;
            cardview.OptionsView.ShowCardExpandButton = false;
            cardview.OptionsView.ShowQuickCustomizeButton = false;
            cardview.OptionsView.ShowLines = false;
            cardview.OptionsView.ShowHorzScrollBar = false;
            // One card column and one card row, so the single data row fills the control as a
            // vertical form of fields.
            cardview.MaximumCardColumns = 1;
            cardview.MaximumCardRows = 1;
            cardview.OptionsBehavior.UseTabKey = true;

            MainView = cardview;
            DataSource = cells;

            // Focus changes feed the help line, and every committed cell edit reruns the syntax
            // check.
            cardview.FocusedColumnChanged += new FocusedColumnChangedEventHandler(cardview_FocusedColumnChanged);
            cardview.CellValueChanged += new CellValueChangedEventHandler(cardview_CellValueChanged);

            AllowDrop = true;
            DragOver += new DragEventHandler(StepGrid_DragOver);
            DragDrop += new DragEventHandler(StepGrid_DragDrop);

			defaultColor = System.Drawing.Color.WhiteSmoke;
        }

        /// <summary>
        /// Shows the focused field's caption and the help passed to addData. Stmt fields get no
        /// tooltip, so only the caption and colon show for them.
        /// </summary>
        private static void cardview_FocusedColumnChanged(Object sender, FocusedColumnChangedEventArgs e)
        {
            if (e.FocusedColumn == null)
            {
                QBMain.MainForm.stepEditor.helpText.Text = "";
                return;
            }
            QBMain.MainForm.stepEditor.helpText.Text = e.FocusedColumn.Caption + ": " + e.FocusedColumn.ToolTip;
        }

        void cardview_CellValueChanged(Object sender, CellValueChangedEventArgs e)
        {
            updateCodeTB();
        }

        /// <summary>
        /// The title becomes the card caption. Its first letter is raised to upper case for the
        /// help line, so an empty title throws IndexOutOfRangeException.
        /// </summary>
        public void addTitle(String title, String help)
        {
            cardview.CardCaptionFormat = title;
            cardview.Appearance.CardCaption.Font = new System.Drawing.Font("Arial", 10, FontStyle.Bold);
            cardview.Appearance.CardCaption.TextOptions.HAlignment = HorzAlignment.Near;
            cardview.Appearance.CardCaption.TextOptions.Trimming = Trimming.EllipsisCharacter;
            QBMain.MainForm.stepEditor.stepHelpText.Text = title[0].ToString().ToUpper() + title.Substring(1) + " -- " + help;
        }
        
        public void addText(String text)
        {
            code.Add(text);
        }

        /// <summary>
        /// Appends a visible input field in three places: a grid column for editing, a matching
        /// string column in the table, and the column itself in the code list so its value is
        /// spliced in at this position. The type string picks the editor and is kept in Tag for
        /// error messages.
        /// </summary>
        public void addData(String text, String type, String help)
        {
            String prefix = "data";
            String field = prefix + (row++);
            GridColumn column = cardview.Columns.AddField(field);
            column.Caption = text;
            // Columns.Count already includes the new column, so it goes after every existing one.
            column.VisibleIndex = cardview.Columns.Count;
            column.AppearanceHeader.Font = new System.Drawing.Font("Arial", 8, FontStyle.Regular);
            column.AppearanceHeader.BackColor = Color.LightGray;
            column.ColumnEdit = newEditorByType(type);
            column.Tag = type;
            column.ToolTip = help;
			if (firstFocus == null)
			{
				firstFocus = column;
			}
            lastFocus = column;

            DataColumn c = new DataColumn(field, typeof(String));
            c.Caption = text;
            c.ReadOnly = false;
            cells.Columns.Add(c);
            code.Add(column);
        }

        /// <summary>
        /// Like addData, but the field is hidden and uses a plain text editor. Its 'stmt' name
        /// prefix is what getCode and getCodeAndInfo test to emit a placeholder instead of its
        /// value.
        /// </summary>
        public void addStmt(String text)
        {
            String prefix = "stmt";
            String field = prefix + (row++);
            GridColumn column = cardview.Columns.AddField(field);
            column.Caption = text;
            column.VisibleIndex = cardview.Columns.Count;
            column.AppearanceHeader.Font = new System.Drawing.Font("Arial", 8, FontStyle.Regular);
            column.AppearanceHeader.BackColor = Color.Linen;
			column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
            column.ColumnEdit = newEditorByType("stmt");
            column.Tag = "stmt";
            column.Visible = false;
			if (firstFocus == null)
			{
				firstFocus = column;
			}
            lastFocus = column;

            DataColumn c = new DataColumn(field, typeof(String));
            c.Caption = text;
            c.ReadOnly = false;
            cells.Columns.Add(c);
            code.Add(column);
        }

        public void beginInitialization()
        {
        }

        /// <summary>
        /// Called after all fields are added. It adds the only row, with an empty string per
        /// column, which every later read and write addresses as Rows[0].
        /// </summary>
        public void endInitialization()
        {
            String[] values = new String[cells.Columns.Count];
            for (int i = 0; i < values.Length; i++) values[i] = "";
            cells.Rows.Add(values);
        }

        public void setNoSemi()
        {
            nosemi = true;
        }

        /// <summary>
        /// Picks the cell editor by type. Stmt fields get a plain text box. Variables and digital
        /// outputs get a list that takes drops. Events, tasks, functions, steps and constants get a
        /// list without drops. Any other type gets a free-text box that takes drops and offers the
        /// Ctrl+R picker.
        /// </summary>
        private static RepositoryItem newEditorByType(String type)
        {
            switch (type)
            {
                case "stmt":
                    return new RepositoryItemTextEdit();
                case "assignable variable":
                case "digital output":
					String[] ids1 = getIDs(type);
                    DragDropCombo combo1 = new DragDropCombo(true);
					combo1.Items.AddRange(ids1);
					return combo1;
                case "event":
                case "task":
                case "function":
                case "step":
                    String[] ids2 = getIDs(type);
                    DragDropCombo combo2 = new DragDropCombo(false);
                    combo2.Items.AddRange(ids2);
                    return combo2;
                case "boolean constant":
                case "bit constant":
                    String[] ids3 = getIDs(type);
                    DragDropCombo combo3 = new DragDropCombo(false);
                    combo3.Items.AddRange(ids3);
                    return combo3;
            }
			return new DragDropText(true);
        }

        /// <summary>
        /// Collects the choices for a list editor when the field's editor is built. Unknown types
        /// give an empty list.
        /// </summary>
        private static String[] getIDs(String type)
        {
            switch (type)
            {
                case "assignable variable":
                    return QBProject.Instance.Document.Page.ResourceManager.getNamesByType(null);
                case "digital output":
                    return QBProject.Instance.Document.Page.ResourceManager.getNamesByType(typeof(DigitalOutput));
                case "boolean constant":
                    return new String[] { "true", "false", "on", "off" };
                case "bit constant":
					System.String[] stringArray = new System.String[32];
					// Gives BIT0 through BIT31.
					for (int i = 0; i < 32; i++) stringArray[i] = "BIT" + i;
					return stringArray;
                case "event":
					System.Collections.Generic.List<String> eventList = new System.Collections.Generic.List<String>();
					foreach (TFE t in QBProject.Instance.Document.Page.TFEManager.Events)
					{
						eventList.Add(t.ID);
					}
					return eventList.ToArray();
                case "task":
					System.Collections.Generic.List<String> taskList = new System.Collections.Generic.List<String>();
					foreach (TFE t in QBProject.Instance.Document.Page.TFEManager.Tasks)
					{
						taskList.Add(t.ID);
					}
					return taskList.ToArray();
                case "function":
					System.Collections.Generic.List<String> functionList = new System.Collections.Generic.List<String>();
					foreach (TFE t in QBProject.Instance.Document.Page.TFEManager.Functions)
					{
						functionList.Add(t.ID);
					}
					return functionList.ToArray();
                case "step":
                    // Offers the IDs of steps connected to the SFC element behind the current
                    // document. A missing document, a missing visual object or a non-SFC object
                    // each give an empty list.
                    if (QBMain.MainForm.code.QS4Document == null) return new String[] { };
                    if (QBMain.MainForm.code.QS4Document.visualObject == null) return new String[] { };
                    SFCBase sfc = QBMain.MainForm.code.QS4Document.visualObject as SFCBase;
                    if (sfc == null) return new String[] { };
                    SFCBase[] ss = sfc.ConnectedSteps;
					System.Collections.Generic.List<String> stepList = new System.Collections.Generic.List<String>();
					foreach (SFCBase s in ss)
					{
						stepList.Add(s.ID);
					}
                    return stepList.ToArray();
            }
			return new String[0];
        }

        /// <summary>
        /// Resets the grid and the step editor's help, code, icon and error displays. It must run
        /// before a new template is built, since it creates the code list.
        /// </summary>
        public void clearData()
        {
            firstFocus = null;
            lastFocus = null;
            cells.Rows.Clear();
            cells.Columns.Clear();
            cardview.Columns.Clear();
            code = new System.Collections.ArrayList();
            nosemi = false;
            QBMain.MainForm.stepEditor.stepHelpText.Text = "";
            QBMain.MainForm.stepEditor.helpText.Text = "";
			QBMain.MainForm.stepEditor.codeTB.Text = "";
            QBMain.MainForm.stepEditor.eicon.Image = null;
            QBMain.MainForm.stepEditor.etext.Text = "";
        }

        /// <summary>
        /// Puts the cursor in the first field, on the single row 0, with its editor open. Does
        /// nothing for a template without fields.
        /// </summary>
        public void selectInitialCell()
        {
            if (firstFocus == null) return;
            Focus();
            // The open editor is closed first so the focus change opens a fresh editor in the new
            // cell.
            cardview.CloseEditor();
            cardview.FocusedRowHandle = 0;
            cardview.FocusedColumn = firstFocus;
            cardview.ShowEditor();
        }

        public void selectLastCell()
        {
            if (lastFocus == null) return;
            Focus();
            cardview.CloseEditor();
            cardview.FocusedRowHandle = 0;
            cardview.FocusedColumn = lastFocus;
            cardview.ShowEditor();
        }

        /// <summary>
        /// Builds the statement as a sequence: fixed text as is, STMT for each stmt field, each
        /// data field's value (or '?' when it is empty or null), then the terminator. Example: the
        /// text 'x := ' followed by a field holding '5' gives 'x := ', '5', and ';' plus newline.
        /// </summary>
        public object[] getCode()
        {
            System.Collections.ArrayList l = new System.Collections.ArrayList();
            for (int i = 0; i < code.Count; i++)
            {
                if (code[i] is String)
                {
                    l.Add(code[i]);
                    continue;
                }
                if (code[i] is GridColumn)
                {
                    GridColumn c = code[i] as GridColumn;
                    if (c.FieldName.StartsWith("stmt")) { l.Add(STMT); continue; }
                    // 'as String' yields null for a DBNull cell, which the next line turns into an
                    // empty string.
                    String val = cells.Rows[0][c.FieldName] as String;
                    if (val == null) val = "";
                    if (val.Length == 0) val = "?";
                    l.Add(val);
                }
            }
            l.Add(nosemi ? "\n" : ";\n");
            return (object[])l.ToArray(typeof(System.Object));
        }

		/// <summary>
		/// Returns three items: the parts list with GridColumn objects in place of field values,
		/// the start offset of each part in the assembled text, and that text. There is one offset
		/// per part, the terminator included, so the two lists line up. Example: 'if ', a field
		/// holding 'x', ' then', and a stmt field give offsets 0, 3, 4, 9, 13 and the text 'if x
		/// then{ } ;' plus newline.
		/// </summary>
		public object[] getCodeAndInfo()
        {
            System.Collections.ArrayList l = new System.Collections.ArrayList();
			System.Collections.ArrayList il = new System.Collections.ArrayList();
            String posLenStr = "";
			for (int i = 0; i < code.Count; i++)
			{
				// Records where this part starts, before its text is appended.
				il.Add(posLenStr.Length);
				if (code[i] is String)
				{
					l.Add(code[i]);
					posLenStr = posLenStr + (code[i] as String);
                   continue;
				}
                if (code[i] is GridColumn)
                {
                    GridColumn c = code[i] as GridColumn;
                    l.Add(c);
                    if (c.FieldName.StartsWith("stmt")) {
						posLenStr = posLenStr + STMT_AS_TEXT;
						continue;
					}
                    String val = cells.Rows[0][c.FieldName] as String;
                    if (val == null) val = "";
                    if (val.Length == 0) val = "?";
                    posLenStr = posLenStr + val;
                }
            }
		// Offset of the terminator, which is also the text length before it.
		il.Add(posLenStr.Length);
		l.Add(nosemi ? "\n" : ";\n");
		posLenStr = posLenStr + (nosemi ? "\n" : ";\n");
		object[] o = (object[])l.ToArray(typeof(System.Object));
		int[] positions = (int[])il.ToArray(typeof(int));
		return new object[] {o, positions, posLenStr};
      }
		
        /// <summary>
        /// Writes values into the fields in template order, skipping fixed text, so the p-th field
        /// takes scode[p]. Non-string entries such as STMT leave their field untouched but still
        /// use up a slot. Missing entries leave the remaining fields unchanged, and extra entries
        /// are ignored. The result is then rechecked and shown.
        /// </summary>
        public void setCode(Object[] scode)
        {
            int p = 0;
            for (int i = 0; i < code.Count; i++)
            {
                if (code[i] is String) continue;
                if (code[i] is GridColumn)
                {
                    GridColumn c = code[i] as GridColumn;
                    if (scode != null && p < scode.Length)
                    {
                        if (scode[p] is String) cells.Rows[0][c.FieldName] = scode[p] as String;
                        p++;
                    }
                }
            }
            updateCodeTB();
        }

        /// <summary>
        /// True when the focus is on the first added field. A hidden stmt field can be that field.
        /// </summary>
        public bool firstSelected()
        {
            if (firstFocus == null) return false;
            return cardview.FocusedColumn == firstFocus;
        }

        public bool lastSelected()
        {
            if (lastFocus == null) return false;
            return cardview.FocusedColumn == lastFocus;
        }

        /// <summary>
        /// Fields exist exactly when addData or addStmt has set lastFocus since the last clearData.
        /// </summary>
        public bool hasFields()
        {
            return (lastFocus != null);
        }

        /// <summary>
        /// Refreshes the step editor in order: shows the assembled text without trailing newlines,
        /// parses it, resets every header color, then shows OK or marks the field at the first
        /// error.
        /// </summary>
        public void updateCodeTB()
        {
            object[] os = getCodeAndInfo();
			object[] ss = os[0] as object[];
			int[] pos_ss = os[1] as int[];
			string s = os[2] as string;
			QBMain.MainForm.stepEditor.codeTB.Text = s.TrimEnd('\n');
            // The untrimmed text, terminator included, is what gets parsed, so error positions
            // match the offsets.
            QS4Parse parse = checkSyntax(s);
			foreach (GridColumn c in cardview.Columns)
			{
				c.AppearanceHeader.BackColor = defaultColor;
			}
            if (parse.errors.Count == 0)
            {
                QBMain.MainForm.stepEditor.eicon.Image = SGIL.Images[0];
                QBMain.MainForm.stepEditor.etext.Text = "OK";
                return;
            }
            QBMain.MainForm.stepEditor.eicon.Image = SGIL.Images[1];
			int nerr = parse.errors.Count;
            // Only the first error is located; the count of the others is added to the message.
            // With 3 errors the text ends in '(+ 2 errors)'.
            ParseError e = parse.errors[0];
			int pos = e.pos;
            // A first bound past the error position belongs to the entry after the faulty one, so
            // the index steps back by one; a field that starts at the error position is the faulty
            // entry, and at index 0 it stays put. If the entry found is
            // fixed text, nothing is marked and the error text keeps its previous value.
            for (int i = 0; i < pos_ss.Length; i++)
            {
                // Using offsets 0, 3, 4, 9, 13 where part 1 is a field: an error at 3 stops at i=1
                // and marks the field. An error at 4 stops on the text ' then' and steps back to
                // mark the field. An error at 6 stops at i=3 and steps back to the text ' then',
                // so nothing is marked.
                if (pos <= pos_ss[i])
                {
                    if (i > 0 && !(pos == pos_ss[i] && ss[i] is GridColumn)) i--;
                    if (!(ss[i] is GridColumn)) break;
                    String name = (ss[i] as GridColumn).Tag as string;
                    String caption = (ss[i] as GridColumn).Caption;
				    (ss[i] as GridColumn).AppearanceHeader.BackColor = Color.Yellow;
                    String estr = "Invalid or missing '" + name + "' in " + caption;
					if (nerr > 1) estr = estr + " (+ " + (nerr - 1) + " error" + (nerr > 2 ? "s" : "") + ")";
                    QBMain.MainForm.stepEditor.etext.Text = estr;
                    return;
                }
            }
            // Reached after a break on fixed text, and when the error lies past the last offset,
            // such as inside the terminator. The message is then emptied while the error icon
            // stays.
            QBMain.MainForm.stepEditor.etext.Text = "";
        }

        /// <summary>
        /// Wraps the text in a QS4Document named 'step' and runs parsePartial on it. The errors
        /// list of the result drives updateCodeTB.
        /// </summary>
        private static QS4Parse checkSyntax(String s)
        {
            QS4Document doc = new QS4Document("step", s);
            QS4Parse parse = QS4Parse.parsePartial(doc);
            return parse;
        }
		
		/// <summary>
		/// Only fields whose editor reports takesDrop accept a drag, and the hovered field gets the
		/// focus. Moving off every field clears the focus and refuses the drop.
		/// </summary>
		public void StepGrid_DragOver(Object sender, DragEventArgs e)
		{
			Focus();
			cardview.CloseEditor();
			CardHitInfo hi = cardview.CalcHitInfo(PointToClient(new Point(e.X, e.Y)));
			if (hi.RowHandle >= 0 && hi.Column != null)
			{
				if (hi.Column.ColumnEdit is DragDropRep && (hi.Column.ColumnEdit as DragDropRep).takesDrop())
				{
                    cardview.FocusedRowHandle = hi.RowHandle;
                    cardview.FocusedColumn = hi.Column;
                    // The value 8 in KeyState is the Ctrl key: holding it shows a copy, and on drop
                    // appends to the field rather than replacing it.
                    if ((e.KeyState & 8) > 0)
					{
						e.Effect = DragDropEffects.Copy;
					}
					else
					{
						e.Effect = DragDropEffects.Move;
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
            }
            else
            {
                cardview.FocusedRowHandle = -1;
                cardview.FocusedColumn = null;
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Writes the friendly name of a dropped resource object into the field under the pointer,
        /// appending it when Ctrl is held. Any other dragged data is refused.
        /// </summary>
        private void StepGrid_DragDrop(Object sender, DragEventArgs e)
        {
			Focus();
            cardview.CloseEditor();
            IDataObject obj = e.Data;
            CardHitInfo hi = cardview.CalcHitInfo(PointToClient(new Point(e.X, e.Y)));
            if (hi.RowHandle >= 0 && hi.Column != null) {
                cardview.FocusedRowHandle = hi.RowHandle;
                cardview.FocusedColumn = hi.Column;
                String data = getTextData(obj);
                if (data == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                if ((e.KeyState & 8) > 0)
                {
                    // With Ctrl held, a field holding 'a' and a dropped 'b' give 'ab'.
                    data = (cells.Rows[0][hi.Column.FieldName] as String) + data;
                }
                cells.Rows[0][hi.Column.FieldName] = data;
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Only a ResourceObjectNode carried under the ResourceNode type name yields text; anything
        /// else gives null.
        /// </summary>
        private static String getTextData(IDataObject obj)
        {
            Object o = obj.GetData(typeof(ResourceNode).ToString());
            if (o == null) return null;
            if (o is ResourceObjectNode)
            {
                ResourceObjectNode ron = (ResourceObjectNode)o;
                return ron.FriendlyName;
            }
            return null;
        }

		public void handlePopupClosing(PopupClosingEventArgs e, PopupInfo p)
		{
		}
		
		/// <summary>
		/// Designer setup. It loads the status icons into SGIL and makes gview the first MainView,
		/// which the constructor then replaces with cardview.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StepGrid));
			this.SGIL = new System.Windows.Forms.ImageList(this.components);
			this.gview = new DevExpress.XtraGrid.Views.Grid.GridView();
			((System.ComponentModel.ISupportInitialize)(this.gview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			//SGIL
			//
			this.SGIL.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.SGIL.ImageSize = new System.Drawing.Size(16, 16);
			this.SGIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SGIL.ImageStream")));
			this.SGIL.TransparentColor = System.Drawing.Color.Transparent;
			//
			//gview
			//
			this.gview.GridControl = this;
			this.gview.Name = "gview";
			//
			//EmbeddedNavigator
			//
			this.EmbeddedNavigator.Name = "";
			//
			//StepGrid
			//
			this.MainView = this.gview;
			this.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gview});
			((System.ComponentModel.ISupportInitialize)(this.gview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		
		/// <summary>
		/// Returns to the field and caret selection saved when the Ctrl+R popup opened. Unless the
		/// popup was aborted, it then replaces that selection with the picked text.
		/// </summary>
		public void handlePopupClosed(PopupClosedEventArgs e, PopupInfo p)
		{
			Focus();
            cardview.CloseEditor();
            cardview.FocusedRowHandle = 0;
            cardview.FocusedColumn = p.lastFocusedColumn;
            cardview.ShowEditor();
            // ac is null when no editor is active, so every use of it is guarded.
            BaseEdit ac = cardview.ActiveEditor as BaseEdit;
            if (ac != null) ac.Focus();
			if (ac != null && ac is TextEdit)
			{
                (ac as TextEdit).SelectionStart = p.caretStart;
                (ac as TextEdit).SelectionLength = p.caretLength;
                if (e.aborted) return;
                (ac as TextEdit).SelectedText = p.text;
            }
		}
	}

    /// <summary>
    /// Carries one Ctrl+R picker from opening to closing: the popup, the field and caret selection
    /// to return to, and the chosen text.
    /// </summary>
    public class PopupInfo
    {
        public Popup popup;
        public GridColumn lastFocusedColumn;
        public int caretStart, caretLength;
		public String text;
    }

    /// <summary>
    /// Free-text cell editor. Each instance keeps one PopupInfo, reused by every picker it opens.
    /// </summary>
    public class DragDropText : RepositoryItemTextEdit, DragDropRep
	{
		private readonly PopupInfo p = new PopupInfo();
        private AutoCompleteComboBox cb;
        private readonly bool canDrop;

        public DragDropText(bool canDrop)
        {
            this.canDrop = canDrop;
            KeyDown += new KeyEventHandler(DragDropText_KeyDown);
        }

        public bool takesDrop()
        {
            return canDrop;
        }

		private void DragDropText_KeyDown(Object sender, KeyEventArgs e)
		{
            // Ctrl+N in any field closes the editor, commits the step, and passes the key on to
            // the step editor's own handler.
            if (e.KeyCode == Keys.N && e.Control)
            {
                QBMain.MainForm.stepEditor.Grid.cardview.CloseEditor();
                QBMain.MainForm.stepEditor.commitButton_Click(this, null);
                QBMain.MainForm.stepEditor.StepEd_KeyDown(this, e);
                return;
            }
            if (!canDrop) return;

            // Ctrl+R, only in fields that take drops, saves the focused field and caret. It then
            // opens a popup under the editor with an autocomplete list of resource names.
            if (e.Control && e.KeyCode == Keys.R)
            {
                e.Handled = true;
                p.lastFocusedColumn = QBMain.MainForm.stepEditor.Grid.cardview.FocusedColumn;
                p.caretStart = (QBMain.MainForm.stepEditor.Grid.cardview.ActiveEditor as TextEdit).SelectionStart;
                p.caretLength = (QBMain.MainForm.stepEditor.Grid.cardview.ActiveEditor as TextEdit).SelectionLength;
                cb = new AutoCompleteComboBox(true);
                cb.Items.AddRange(QBProject.Instance.Document.Page.ResourceManager.getNamesByType(null));
                Popup.DropDownClosingEventHandler e_PopupClosing = new Popup.DropDownClosingEventHandler(this.p_DropDownClosing);
                Popup.DropDownClosedEventHandler e_PopupClosed = new Popup.DropDownClosedEventHandler(this.p_DropDownClosed);
                p.popup = new Popup(cb, sender as Control);
                p.popup.DropDownClosing += e_PopupClosing;
                p.popup.DropDownClosed += e_PopupClosed;
                p.popup.Show();
            }
		}

        /// <summary>
        /// Copies the combo text into PopupInfo so that handlePopupClosed can insert it.
        /// </summary>
        void p_DropDownClosing(Object Sender, PopupClosingEventArgs e)
        {
            p.text = cb.Text;
            QBMain.MainForm.stepEditor.Grid.handlePopupClosing(e, p);
        }

        void p_DropDownClosed(Object Sender, PopupClosedEventArgs e)
        {
            QBMain.MainForm.stepEditor.Grid.handlePopupClosed(e, p);
        }
	}

    /// <summary>
    /// List cell editor. Whether it takes drops is fixed at creation, and Ctrl+N works as in
    /// DragDropText.
    /// </summary>
    public class DragDropCombo : RepositoryItemComboBox, DragDropRep
    {
        private readonly bool canDrop;

        public DragDropCombo(bool canDrop)
        {
            this.canDrop = canDrop;
            KeyDown += new KeyEventHandler(DragDropCombo_KeyDown);
        }

        public bool takesDrop()
        {
            return canDrop;
        }
		
		private void DragDropCombo_KeyDown(Object sender, KeyEventArgs e)
		{
            if (e.KeyCode == Keys.N && e.Control)
            {
                QBMain.MainForm.stepEditor.Grid.cardview.CloseEditor();
                QBMain.MainForm.stepEditor.commitButton_Click(this, null);
                QBMain.MainForm.stepEditor.StepEd_KeyDown(this, e);
                return;
            }
		}
    }
}
