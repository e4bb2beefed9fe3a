/*
 * Hosts a rich-text editor form for one project document, or a read-only viewer for a file on
 * disk. Toolbar clicks and Ctrl-key shortcuts both pass through processTool, which applies
 * formatting, clipboard and table commands to the text control's selection. Each caret move calls
 * updateToolbar, which mirrors the selection back onto the toolbar and enables only the tools that
 * apply. Edits are tracked only after Data has been assigned once, and they reach the project node
 * through Save, either from the toolbar or from the prompt shown when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TXTextControl;
using HorizontalAlignment = TXTextControl.HorizontalAlignment;

namespace QuickBuilder
{
	public partial class QBTextEd : Form
	{
		/// <summary>
		/// Typed handles to shared toolbar tools, looked up by key in the constructor so the
		/// handlers can read and write their values.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.ComboBoxTool fontTool;
		private Infragistics.Win.UltraWinToolbars.ComboBoxTool fontSizeTool;
		private Infragistics.Win.UltraWinToolbars.ComboBoxTool zoomTool;
		private Infragistics.Win.UltraWinToolbars.PopupColorPickerTool fore;
		private Infragistics.Win.UltraWinToolbars.PopupColorPickerTool back;

		private QuickBuilder.Project.DocumentNode documentNode;
		private bool edited = false;
		/// <summary>
		/// Starts true, so change events before the first Data assignment never mark the document
		/// edited; only the Data setter clears it.
		/// </summary>
		private bool ignoreEdits = true;
		private bool reader = false;
		private string readerFileName = "";
		private bool isAnsi = false;

		public QBTextEd()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			// Lookups by key must match the tool keys given in the designer, or the indexer will
			// not find the tool.
			this.fontTool = (Infragistics.Win.UltraWinToolbars.ComboBoxTool) this.utm.Tools["Font"];
			this.fontSizeTool = (Infragistics.Win.UltraWinToolbars.ComboBoxTool) this.utm.Tools["Font Size"];
			this.zoomTool = (Infragistics.Win.UltraWinToolbars.ComboBoxTool) this.utm.Tools["Zoom"];
			this.fore = (Infragistics.Win.UltraWinToolbars.PopupColorPickerTool) this.utm.Tools["Foreground Color"];
			this.back = (Infragistics.Win.UltraWinToolbars.PopupColorPickerTool) this.utm.Tools["Background Color"];
			// Connecting the ruler and status bar to the text control before updateToolbar lets
			// the first toolbar refresh see a fully wired control.
			this.tc.RulerBar = this.rbar;
			this.tc.StatusBar = this.sbar;
			updateToolbar();
		}

		public QBTextEd(QuickBuilder.Project.DocumentNode page) : this ()
		{
			this.documentNode = page;
			updateTitle();
		}

		public QBTextEd(string filename, string title) : this()
		{
			// Reader mode makes Save, close prompts, change tracking and node closing all return
			// early, and disables the two file tools.
			this.reader = true;
			this.readerFileName = filename;
			this.Text = title;
			this.utm.Tools["Save"].SharedProps.Enabled = false;
			this.utm.Tools["Discard Changes"].SharedProps.Enabled = false;
		}

		public QBTextEd(string filename, string title, bool ansi) : this()
		{
			this.isAnsi = ansi;
			this.reader = true;
			this.readerFileName = filename;
			this.Text = title;
			this.utm.Tools["Save"].SharedProps.Enabled = false;
			this.utm.Tools["Discard Changes"].SharedProps.Enabled = false;
		}

		#region Event Handlers

		private void utm_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			processTool(e.Tool.Key);
		}

		private void processTool(string key)
		{
			switch (key)
			{
				case "Bold":
					// Toggles whatever the selection reports, so a mixed selection becomes all
					// bold or all plain depending on the value the control returns.
					this.tc.Selection.Bold = !this.tc.Selection.Bold;
					break;
				case "Italic":
					this.tc.Selection.Italic = !this.tc.Selection.Italic;
					break;
				case "Underline":
					// Any underline style other than Single, such as None or another style, is
					// replaced by Single; only Single toggles back to None.
					if (this.tc.Selection.Underline == FontUnderlineStyle.Single)
						this.tc.Selection.Underline = FontUnderlineStyle.None;
					else
						this.tc.Selection.Underline = FontUnderlineStyle.Single;
					break;
				case "Normal":
					// Clears character styling only; font name, size and colours are left as they
					// are.
					this.tc.Selection.Bold = false;
					this.tc.Selection.Italic = false;
					this.tc.Selection.Underline = FontUnderlineStyle.None;
					this.tc.Selection.Strikeout = false;
					break;
				case "Left":
					this.tc.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Left;
					break;
				case "Right":
					this.tc.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Right;
					break;
				case "Center":
					this.tc.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Center;
					break;
				case "Justify":
					this.tc.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Justify;
					break;
				case "Paragraph Format":
					this.tc.ParagraphFormatDialog();
					break;
				case "Bullets Numbering":
					this.tc.ListFormatDialog();
					break;
				case "Cut":
					this.tc.Cut();
					break;
				case "Copy":
					this.tc.Copy();
					break;
				case "Paste":
					this.tc.Paste();
					break;
				case "Undo":
					this.tc.Undo();
					break;
				case "Redo":
					this.tc.Redo();
					break;
				case "Find":
					this.tc.Find();
					break;
				case "Replace":
					this.tc.Replace();
					break;
				case "Insert Table":
					this.tc.Tables.Add(3, 2);
					break;
				case "Table Properties":
					this.tc.TableFormatDialog();
					break;
				case "Insert Column Left":
					// Shrinks the existing columns first so the table, plus one more column as
					// wide as the current one, fits the page width.
					modifyTableWidth();
					// GetItem() returns the table at the input position; updateToolbar disables
					// these table tools when it is null.
					this.tc.Tables.GetItem().Columns.Add(TableAddPosition.Before);
					break;
				case "Insert Column Right":
					modifyTableWidth();
					this.tc.Tables.GetItem().Columns.Add(TableAddPosition.After);
					break;
				case "Insert Row Above":
					this.tc.Tables.GetItem().Rows.Add(TableAddPosition.Before, 1);
					break;
				case "Insert Row Below":
					this.tc.Tables.GetItem().Rows.Add(TableAddPosition.After, 1);
					break;
				case "Delete Table":
					this.tc.Tables.Remove();
					break;
				case "Delete Column":
					this.tc.Tables.GetItem().Columns.Remove();
					break;
				case "Delete Row":
					this.tc.Tables.GetItem().Rows.Remove();
					break;
				case "Select Table":
					this.tc.Tables.GetItem().Select();
					break;
				case "Select Row":
					this.tc.Tables.GetItem().Rows.GetItem().Select();
					break;
				case "Select Cell":
					this.tc.Tables.GetItem().Cells.GetItem().Select();
					break;
				case "Save":
					Save();
					break;
				case "Discard Changes":
					if (this.edited)
					{
						DialogResult dr = QBMain.getYesNo(this, "Are you sure you want to discard changes\nand close this document?");
						if (dr == DialogResult.No) return;
					}
					// Clearing the flag first makes QSTextEd_FormClosing allow the close without
					// asking to save.
					this.edited = false; //Don't want to prompt for save clicking on 'x'
					this.Close();
					break;
			}
			
		}

		private void utm_ToolValueChanged(object sender, Infragistics.Win.UltraWinToolbars.ToolEventArgs e)
		{
			switch (e.Tool.Key)
			{
				case "Font Size":
					try
					{
						// The combo holds point sizes while FontSize is set in twentieths of a
						// point, so "12" becomes 240. An empty value fails int.Parse with
						// FormatException, and a null value fails with ArgumentNullException,
						// caught as ArgumentException; in both cases the size is left unchanged.
						this.tc.Selection.FontSize = 20 * int.Parse((string)this.fontSizeTool.Value);
					}
					catch (ArgumentException){}
					catch (FormatException){}
					break;
				case "Font":
					if (this.fontTool.Value == null) return;
					if (((string)this.fontTool.Value).Length == 0) return;
					this.tc.Selection.FontName = (string)this.fontTool.Value;
					break;
				case "Zoom":
					if (zoomTool.Value == null) return;
					if (((string)zoomTool.Value).Length == 0) return;
					try
					{
						// "150%" gives IndexOf 3, Substring "150", zoom 150. Text without "%"
						// makes Substring(0, -1) throw ArgumentOutOfRangeException, which is
						// caught, so "120" typed alone is ignored.
						string sVal = (string) this.zoomTool.Value;
						int index = sVal.IndexOf("%");
						this.tc.ZoomFactor = int.Parse(sVal.Substring(0, index));
					}
					catch (ArgumentException){}
					catch (FormatException){}
					break;
				case "Foreground Color":
					// An empty colour, which updateToolbar writes when the selection has mixed
					// colours, is not applied to the text.
					if (this.fore.SelectedColor == Color.Empty) return;
					this.tc.Selection.ForeColor = this.fore.SelectedColor;
					break;
				case "Background Color":
					if (this.back.SelectedColor == Color.Empty) return;
					this.tc.Selection.TextBackColor = this.back.SelectedColor;
					break;
			}
		}

		private void tc_InputPositionChanged(object sender, EventArgs e)
		{
			updateToolbar();
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Reads the selection and reflects it on the toolbar; it is called on every input position
		/// change and after keyboard formatting.
		/// </summary>
		private void updateToolbar()
		{
			if (this.tc.Selection == null) 
				return;

			this.utm.Tools["Cut"].SharedProps.Enabled =  tc.CanCopy;
			this.utm.Tools["Copy"].SharedProps.Enabled = tc.CanCopy;
			this.utm.Tools["Paste"].SharedProps.Enabled = tc.CanPaste;
			this.utm.Tools["Undo"].SharedProps.Enabled = tc.CanUndo;
			this.utm.Tools["Redo"].SharedProps.Enabled = tc.CanRedo;

			if (this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.FontSize))
			{
				// Integer division truncates: 240 shows "12", while 230 shows "11". A selection
				// with mixed sizes shows an empty box.
				this.fontSizeTool.Value = Convert.ToString(this.tc.Selection.FontSize / 20);
			}
			else
			{
				this.fontSizeTool.Value = "";
			}

			if (this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.FontName))
			{
				this.fontTool.Value = this.tc.Selection.FontName;
			}
			else
			{
				this.fontTool.Value = "";
			}

			this.zoomTool.Value = this.tc.ZoomFactor + "%";
			// Each tool's Tag holds an even index into the image list, and adding 1 picks the
			// highlighted image that follows it. Bold has tag 0, so it shows image 1 only when the
			// whole selection is bold, and image 0 otherwise.
			this.utm.Tools["Bold"].SharedProps.AppearancesSmall.Appearance.Image =  
				(int)this.utm.Tools["Bold"].Tag +
				((this.tc.Selection.Bold) & this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.Bold) ? 1 : 0);
			this.utm.Tools["Italic"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Italic"].Tag +
				((this.tc.Selection.Italic) & this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.Italic) ? 1 : 0);
			this.utm.Tools["Underline"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Underline"].Tag +
				((this.tc.Selection.Underline == FontUnderlineStyle.Single) & this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.Underline) ? 1 : 0);
			this.utm.Tools["Left"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Left"].Tag +
				((this.tc.Selection.ParagraphFormat.Alignment == HorizontalAlignment.Left) & this.tc.Selection.IsCommonValueSelected(TXTextControl.ParagraphFormat.Attribute.Alignment) ? 1 : 0);
			this.utm.Tools["Right"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Right"].Tag +
				((this.tc.Selection.ParagraphFormat.Alignment == HorizontalAlignment.Right) & this.tc.Selection.IsCommonValueSelected(TXTextControl.ParagraphFormat.Attribute.Alignment) ? 1 : 0);
			this.utm.Tools["Center"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Center"].Tag +
				((this.tc.Selection.ParagraphFormat.Alignment == HorizontalAlignment.Center) & this.tc.Selection.IsCommonValueSelected(TXTextControl.ParagraphFormat.Attribute.Alignment) ? 1 : 0);
			this.utm.Tools["Justify"].SharedProps.AppearancesSmall.Appearance.Image =
				(int)this.utm.Tools["Justify"].Tag +
				((this.tc.Selection.ParagraphFormat.Alignment == HorizontalAlignment.Justify) & this.tc.Selection.IsCommonValueSelected(TXTextControl.ParagraphFormat.Attribute.Alignment) ? 1 : 0);
			if (this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.ForeColor))
			{
				this.fore.SelectedColor = this.tc.Selection.ForeColor;
			}
			else
			{
				this.fore.SelectedColor = Color.Empty;
			}
			if (this.tc.Selection.IsCommonValueSelected(TXTextControl.Selection.Attribute.TextBackColor))
			{
				this.back.SelectedColor = this.tc.Selection.TextBackColor;
			}
			else
			{
				this.back.SelectedColor = Color.Empty;
			}

			// With no table at the input position, every tool that needs one is disabled, which is
			// what keeps the GetItem() calls in processTool from receiving null.
			this.utm.Tools["Insert Table"].SharedProps.Enabled = this.tc.Tables.CanAdd;
			TXTextControl.Table table = this.tc.Tables.GetItem();
			this.utm.Tools["Table Properties"].SharedProps.Enabled = (table != null);
			if (table == null)
			{
				this.utm.Tools["Insert Column Left"].SharedProps.Enabled = false;
				this.utm.Tools["Insert Column Right"].SharedProps.Enabled = false;
				this.utm.Tools["Insert Row Above"].SharedProps.Enabled = false;
				this.utm.Tools["Insert Row Below"].SharedProps.Enabled = false;
				this.utm.Tools["Delete Table"].SharedProps.Enabled = false;
				this.utm.Tools["Delete Column"].SharedProps.Enabled = false;
				this.utm.Tools["Delete Row"].SharedProps.Enabled = false;
				this.utm.Tools["Select Table"].SharedProps.Enabled = false;
				this.utm.Tools["Select Row"].SharedProps.Enabled = false;
				this.utm.Tools["Select Cell"].SharedProps.Enabled = false;
			}
			else
			{
				this.utm.Tools["Insert Column Left"].SharedProps.Enabled = table.Columns.CanAdd;
				this.utm.Tools["Insert Column Right"].SharedProps.Enabled = table.Columns.CanAdd;
				this.utm.Tools["Insert Row Above"].SharedProps.Enabled = table.Rows.CanAdd;
				this.utm.Tools["Insert Row Below"].SharedProps.Enabled = table.Rows.CanAdd;
				// Delete Table follows the column removal check rather than a separate table
				// check.
				this.utm.Tools["Delete Table"].SharedProps.Enabled = table.Columns.CanRemove;
				this.utm.Tools["Delete Column"].SharedProps.Enabled = table.Columns.CanRemove;
				this.utm.Tools["Delete Row"].SharedProps.Enabled = table.Rows.CanRemove;
				this.utm.Tools["Select Table"].SharedProps.Enabled = true;
				this.utm.Tools["Select Row"].SharedProps.Enabled = (table.Rows.GetItem() != null);
				this.utm.Tools["Select Cell"].SharedProps.Enabled = (table.Cells.GetItem() != null);
			}
		}

		private void modifyTableWidth()
		{
			TXTextControl.Table table = this.tc.Tables.GetItem();
			TXTextControl.TableColumn columnref = table.Columns.GetItem();
			// Usable page width is the page width minus the left and right margins; it is
			// multiplied by 14.4 before being compared with the column widths.
			float pageSize = this.tc.PageSize.Width - (this.tc.PageMargins.Left + this.tc.PageMargins.Right);
			float tableWidth = 0;
			
			// Columns are indexed from 1 through Count. The current column's width is added once
			// more to stand for the column about to be inserted.
			for (int i = 1 ; i <= table.Columns.Count ; i++ )
			{
				tableWidth += table.Columns.GetItem(i).Width;
			}
			tableWidth += columnref.Width;

			if ( tableWidth < (pageSize * 14.4f) )
			{
				return;
			} 
			// Example: usable width 600 gives a limit of 8640; columns totalling 8000 plus a
			// 2000-wide current column give 10000, so the factor is 0.864. A 4000-wide column
			// becomes (int)3456 - 1 = 3455, and any result of zero or below is raised to 1.
			float scalingFactor = (pageSize * 14.4f) / tableWidth;

			for (int i = 1 ; i <= table.Columns.Count; i++ )
			{
				int newWidth = (int) (scalingFactor * table.Columns.GetItem(i).Width) - 1;
				if ( newWidth <= 0)
				{
					newWidth = 1;
				}
				table.Columns.GetItem(i).Width = newWidth;
			}
		}

		private void tc_KeyPress(object sender, KeyPressEventArgs e)
		{

		}

		private void tc_KeyDown(object sender, KeyEventArgs e)
		{
			// Only plain Ctrl combinations are handled, so Ctrl+Shift and Ctrl+Alt keys still
			// reach the text control.
			if (e.Control && !(e.Alt) && !(e.Shift))
			{
				switch (e.KeyCode)
				{
					case Keys.A:
						tc.SelectAll();
						e.Handled = true;
						break;
					case Keys.B:
						// Formatting shortcuts run the same path as the toolbar buttons, then
						// refresh the toolbar at once so the button highlights match the new
						// state; Handled stops the control from also acting on the key.
						this.processTool("Bold");
						this.updateToolbar();
						e.Handled = true;
						break;
					case Keys.I:
						this.processTool("Italic");
						this.updateToolbar();
						e.Handled = true;
						break;
					case Keys.U:
						this.processTool("Underline");
						this.updateToolbar();
						e.Handled = true;
						break;
				}
			}
		}

		#endregion

		public string Data
		{
			get
			{
				string data;
				// Serialises the whole document to an RTF string on every read.
				this.tc.Save(out data, StringStreamType.RichTextFormat);
				return data;
			}
			set
			{
				// Loading raises change events, so tracking is suspended until the load ends. An
				// empty string resets the control instead of parsing RTF.
				ignoreEdits = true;
				if (value.Length == 0)
				{
					this.tc.ResetText();
				}
				else
				{
					this.tc.Load(value, StringStreamType.RichTextFormat);
				}
				this.updateTitle();
				ignoreEdits = false;
			}
		}

		private void Save()
		{
			if (reader) return;
			// Clearing the flag before updateTitle removes the trailing "*". The node receives the
			// RTF and the main form is marked edited, because the project itself has now changed.
			this.edited = false;
			this.updateTitle();
			if (this.documentNode != null)
			{
				this.documentNode.Save(this.Data);
				QBMain.MainForm.edited(true);
			}
		}

		public void updateTitle()
		{
			// Needs documentNode to be set; an unsaved edit appends "*".
			this.Text =  "Document Editor - " + documentNode.Text + (edited ? "*" : "");
		}

		private void QSTextEd_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (reader) return;
			if (!this.edited)
			{
				e.Cancel = false;
				return;
			}
			// Cancel keeps the form open, Yes saves and then closes, and No closes without saving.
			DialogResult res = QBMain.getYesNoCancel(this, "Save changes to document?");
			if (res == DialogResult.Cancel)
			{
				e.Cancel = true;
				return;
			} 
			if (res == DialogResult.Yes)
			{
				Save();
			}
		}

		private void QSTextEd_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (reader) return;
			if (this.documentNode == null) return;
			// Closes the project node and then disposes the form; readers and forms without a node
			// skip both steps.
			this.documentNode.Close();
			this.Dispose();
		}

		private void tc_Changed(object sender, EventArgs e)
		{
			if (reader) return;
			// Only the first change after a load or save does any work; later changes return here
			// until edited is cleared again.
			if (this.edited || ignoreEdits) return;
			this.edited = true;
			QBMain.MainForm.edited(true);
			updateTitle();
		}

		private void QBTextEd_Load(object sender, EventArgs e)
		{
			if (reader)
			{
				this.tc.EditMode = TXTextControl.EditMode.ReadOnly;
				if (isAnsi)
				{
					// ANSI files load as plain text in an 8-point Courier New font; other files
					// load as RTF. Both are read-only.
					this.tc.Font = new System.Drawing.Font("Courier New", 8);
					this.tc.Load(this.readerFileName, StreamType.PlainAnsiText);
				}
				else
				{
					this.tc.Load(this.readerFileName, StreamType.RichTextFormat);
				}
			}
		}
	}
}
