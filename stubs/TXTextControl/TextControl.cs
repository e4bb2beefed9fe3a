// Stand-in for TX Text Control (TXTextControl): a rich text editor on RichTextBox that loads and
// saves RTF, with an inch ruler and a status bar showing the caret's line and column. Font sizes
// are in twips (1/20 point), page sizes and margins in 1/100 inch. The format, find and replace
// dialogs edit their settings in a property grid. A mixed selection is told by RichTextBox's
// SelectionFont, so colours and alignment always count as common. RichTextBox has no justified
// paragraphs: Justify aligns left. ViewMode is kept only; the text flows in the window.
//
// Tables: a table is a run of paragraphs that hold tabs. Each paragraph is a row, tabs part its
// cells, and the tab stops of its paragraphs give the column widths. Changing a table's rows or
// columns rewrites it as plain text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// TextControl wraps RichTextBox. Selection and ParagraphFormat read and set its selection
	/// properties. TableCollection builds a new Table from the text around the caret on every
	/// GetItem call. Row and column edits change that Table's Grid and Widths, and Write and Tabs
	/// put them back into the text and the tab stops.
	/// </summary>
	public enum FontUnderlineStyle
	{
		None, Single
	}

	public enum HorizontalAlignment
	{
		Left, Right, Center, Justify
	}

	public enum StringStreamType
	{
		RichTextFormat, PlainText
	}

	public enum StreamType
	{
		RichTextFormat, PlainAnsiText
	}

	public enum TableAddPosition
	{
		Before, After
	}

	public enum EditMode
	{
		Edit, ReadOnly
	}

	public enum ViewMode
	{
		PageView, FloatingText
	}

	public enum BorderStyle
	{
		None, FixedSingle, Fixed3D
	}

	/// <summary>
	/// A caret place: a line from 1 and a column from 0; the page is not used.
	/// </summary>
	public class InputPosition
	{
		public InputPosition(int page, int line, int column)
		{
			Page = page;
			Line = line;
			Column = column;
		}

		public int Page { get; }
		public int Line { get; }
		public int Column { get; }
	}

	public class PageMargins
	{
		public float Left { get; set; } = 100;
		public float Right { get; set; } = 100;
		public float Top { get; set; } = 100;
		public float Bottom { get; set; } = 100;
	}

	/// <summary>
	/// Deriving from RichTextBox brings in RichTextBox members such as Rtf, SelectionFont and
	/// LoadFile. The library's TextControl is its own control and has no such members; it loads and
	/// saves only through its Load and Save methods.
	/// </summary>
	public class TextControl : RichTextBox
	{
		private StatusBar statusBar;

		public TextControl()
		{
			Selection = new Selection(this);
			Tables = new TableCollection(this);
			TextChanged += (s, e) => Changed?.Invoke(this, e);
			SelectionChanged += (s, e) =>
			{
				InputPositionChanged?.Invoke(this, e);
				ShowPosition();
			};
		}

		public event EventHandler Changed;
		public event EventHandler InputPositionChanged;

		public Selection Selection { get; }
		public TableCollection Tables { get; }
		public RulerBar RulerBar { get; set; }
		public ViewMode ViewMode { get; set; }
		public Size PageSize { get; set; } = new Size(850, 1100);
		public PageMargins PageMargins { get; } = new PageMargins();

		public StatusBar StatusBar
		{
			get
			{
				return statusBar;
			}
			set
			{
				statusBar = value;
				ShowPosition();
			}
		}

		public EditMode EditMode
		{
			get
			{
				return ReadOnly ? EditMode.ReadOnly : EditMode.Edit;
			}
			set
			{
				ReadOnly = value == EditMode.ReadOnly;
			}
		}

		public new BorderStyle BorderStyle
		{
			get
			{
				return (BorderStyle)base.BorderStyle;
			}
			set
			{
				base.BorderStyle = (System.Windows.Forms.BorderStyle)value;
			}
		}

		public new ScrollBars ScrollBars
		{
			get
			{
				return (ScrollBars)base.ScrollBars;
			}
			set
			{
				base.ScrollBars = (RichTextBoxScrollBars)value;
			}
		}

		/// <summary>
		/// In percent.
		/// </summary>
		public new int ZoomFactor
		{
			get
			{
				return (int)Math.Round(base.ZoomFactor * 100);
			}
			set
			{
				base.ZoomFactor = value / 100f;
			}
		}

		public bool CanCopy
		{
			get
			{
				return SelectionLength > 0;
			}
		}

		public new bool CanPaste
		{
			get
			{
				return base.CanPaste(DataFormats.GetFormat(DataFormats.Rtf)) || base.CanPaste(DataFormats.GetFormat(DataFormats.Text));
			}
		}

		public InputPosition InputPosition
		{
			get
			{
				int line = GetLineFromCharIndex(SelectionStart);
				return new InputPosition(1, line + 1, SelectionStart - GetFirstCharIndexFromLine(line));
			}
			set
			{
				int start = GetFirstCharIndexFromLine(Math.Max(0, value.Line - 1));
				Select(start < 0 ? TextLength : Math.Min(TextLength, start + value.Column), 0);
				ScrollToCaret();
			}
		}

		public void Load(string data, StringStreamType type)
		{
			if (type == StringStreamType.RichTextFormat)
			{
				Rtf = data;
			}
			else
			{
				Text = data;
			}
		}

		public void Load(string fileName, StreamType type)
		{
			if (type == StreamType.RichTextFormat)
			{
				LoadFile(fileName, RichTextBoxStreamType.RichText);
			}
			else
			{
				Text = File.ReadAllText(fileName, Encoding.Default);
			}
		}

		public void Save(out string data, StringStreamType type)
		{
			data = type == StringStreamType.RichTextFormat ? Rtf : Text;
		}

		public void ParagraphFormatDialog()
		{
			ParagraphSettings p = new ParagraphSettings();
			p.Alignment = Selection.ParagraphFormat.Alignment;
			p.LeftIndent = SelectionIndent;
			p.RightIndent = SelectionRightIndent;
			p.HangingIndent = SelectionHangingIndent;
			if (Edit("Paragraph", p))
			{
				Selection.ParagraphFormat.Alignment = p.Alignment;
				SelectionIndent = p.LeftIndent;
				SelectionRightIndent = p.RightIndent;
				SelectionHangingIndent = p.HangingIndent;
			}
		}

		public void ListFormatDialog()
		{
			ListSettings l = new ListSettings();
			l.Bulleted = SelectionBullet;
			l.BulletIndent = BulletIndent;
			if (Edit("Bullets", l))
			{
				SelectionBullet = l.Bulleted;
				BulletIndent = l.BulletIndent;
			}
		}

		public void TableFormatDialog()
		{
			Table table = Tables.GetItem();
			if (table == null)
			{
				return;
			}
			TableColumn column = table.Columns.GetItem();
			ColumnSettings c = new ColumnSettings();
			c.ColumnWidth = column.Width;
			if (Edit("Table", c))
			{
				column.Width = c.ColumnWidth;
			}
		}

		public void Find()
		{
			if (!Edit("Find", search))
			{
				return;
			}
			if (search.Text.Length > 0 && Find(search.Text, SelectionStart + SelectionLength, search.Options) < 0)
			{
				MessageBox.Show(this, "\"" + search.Text + "\" was not found.", "Find");
			}
		}

		/// <summary>
		/// After one dialog, every match from the start of the text is replaced at once and only
		/// the count is shown. The library's replace dialog instead lets the user step through
		/// matches and replace them one at a time or all together.
		/// </summary>
		public void Replace()
		{
			if (!Edit("Replace", search) || search.Text.Length == 0)
			{
				return;
			}
			int count = 0;
			for (int at = Find(search.Text, 0, search.Options); at >= 0; at = at + search.ReplaceWith.Length < TextLength ? Find(search.Text, at + search.ReplaceWith.Length, search.Options) : -1)
			{
				SelectedText = search.ReplaceWith;
				count++;
			}
			MessageBox.Show(this, count + " replaced.", "Replace");
		}

		private readonly SearchSettings search = new SearchSettings();

		private bool Edit(string title, object settings)
		{
			using (Form f = new Form())
			{
				PropertyGrid grid = new PropertyGrid();
				grid.Dock = DockStyle.Fill;
				grid.ToolbarVisible = false;
				grid.HelpVisible = false;
				grid.SelectedObject = settings;
				Button ok = new Button();
				ok.Text = "OK";
				ok.Dock = DockStyle.Bottom;
				ok.DialogResult = DialogResult.OK;
				f.Text = title;
				f.ClientSize = new Size(320, 180);
				f.StartPosition = FormStartPosition.CenterParent;
				f.AcceptButton = ok;
				f.Controls.Add(grid);
				f.Controls.Add(ok);
				return f.ShowDialog(this) == DialogResult.OK;
			}
		}

		private void ShowPosition()
		{
			if (statusBar != null)
			{
				InputPosition p = InputPosition;
				statusBar.Text = "Line " + p.Line + ", Column " + (p.Column + 1);
			}
		}

		private class ParagraphSettings
		{
			public HorizontalAlignment Alignment { get; set; }
			public int LeftIndent { get; set; }
			public int RightIndent { get; set; }
			public int HangingIndent { get; set; }
		}

		private class ListSettings
		{
			public bool Bulleted { get; set; }
			public int BulletIndent { get; set; }
		}

		private class ColumnSettings
		{
			public int ColumnWidth { get; set; }
		}

		private class SearchSettings
		{
			public string Text { get; set; } = "";
			public string ReplaceWith { get; set; } = "";
			public bool MatchCase { get; set; }

			internal RichTextBoxFinds Options
			{
				get
				{
					return MatchCase ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None;
				}
			}
		}
	}

	public class Selection
	{
		public enum Attribute
		{
			FontName, FontSize, Bold, Italic, Underline, ForeColor, TextBackColor
		}

		private readonly TextControl tc;

		internal Selection(TextControl tc)
		{
			this.tc = tc;
			ParagraphFormat = new ParagraphFormat(tc);
		}

		public ParagraphFormat ParagraphFormat { get; }

		private Font Font
		{
			get
			{
				return tc.SelectionFont ?? tc.Font;
			}
		}

		public bool Bold
		{
			get
			{
				return Font.Bold;
			}
			set
			{
				SetStyle(FontStyle.Bold, value);
			}
		}

		public bool Italic
		{
			get
			{
				return Font.Italic;
			}
			set
			{
				SetStyle(FontStyle.Italic, value);
			}
		}

		public bool Strikeout
		{
			get
			{
				return Font.Strikeout;
			}
			set
			{
				SetStyle(FontStyle.Strikeout, value);
			}
		}

		public FontUnderlineStyle Underline
		{
			get
			{
				return Font.Underline ? FontUnderlineStyle.Single : FontUnderlineStyle.None;
			}
			set
			{
				SetStyle(FontStyle.Underline, value != FontUnderlineStyle.None);
			}
		}

		public int FontSize
		{
			get
			{
				return (int)Math.Round(Font.SizeInPoints * 20);
			}
			set
			{
				tc.SelectionFont = new Font(Font.FontFamily, value / 20f, Font.Style);
			}
		}

		public string FontName
		{
			get
			{
				return Font.Name;
			}
			set
			{
				tc.SelectionFont = new Font(value, Font.SizeInPoints, Font.Style);
			}
		}

		public Color ForeColor
		{
			get
			{
				return tc.SelectionColor;
			}
			set
			{
				tc.SelectionColor = value;
			}
		}

		public Color TextBackColor
		{
			get
			{
				return tc.SelectionBackColor;
			}
			set
			{
				tc.SelectionBackColor = value;
			}
		}

		public bool IsCommonValueSelected(Attribute attribute)
		{
			return attribute == Attribute.ForeColor || attribute == Attribute.TextBackColor || tc.SelectionFont != null;
		}

		public bool IsCommonValueSelected(ParagraphFormat.Attribute attribute)
		{
			return true;
		}

		private void SetStyle(FontStyle style, bool on)
		{
			tc.SelectionFont = new Font(Font, on ? Font.Style | style : Font.Style & ~style);
		}
	}

	public class ParagraphFormat
	{
		public enum Attribute
		{
			Alignment
		}

		private readonly TextControl tc;

		internal ParagraphFormat(TextControl tc)
		{
			this.tc = tc;
		}

		/// <summary>
		/// Left, Right and Center have the numbers of the Windows Forms alignments.
		/// </summary>
		public HorizontalAlignment Alignment
		{
			get
			{
				return (HorizontalAlignment)tc.SelectionAlignment;
			}
			set
			{
				tc.SelectionAlignment = (System.Windows.Forms.HorizontalAlignment)(value == HorizontalAlignment.Justify ? HorizontalAlignment.Left : value);
			}
		}
	}

	public class TableCollection
	{
		private readonly TextControl tc;

		internal TableCollection(TextControl tc)
		{
			this.tc = tc;
		}

		public bool CanAdd
		{
			get
			{
				return !tc.ReadOnly && GetItem() == null;
			}
		}

		/// <summary>
		/// The table at the caret, or null.
		/// </summary>
		public Table GetItem()
		{
			Table t = new Table(tc);
			return t.Grid.Count > 0 ? t : null;
		}

		/// <summary>
		/// Puts a table of empty cells on lines of its own at the caret.
		/// </summary>
		public void Add(int rows, int columns)
		{
			int at = tc.SelectionStart;
			string text = tc.Text;
			string before = at > 0 && text[at - 1] != '\n' ? "\n" : "";
			string after = at < text.Length && text[at] != '\n' ? "\n" : "";
			tc.Select(at, 0);
			tc.SelectedText = before + string.Join("\n", Enumerable.Repeat(new string('\t', columns - 1), rows)) + after;
			tc.Select(at + before.Length, 0);
			Table table = GetItem();
			for (int i = 0; i < columns; i++)
			{
				table.Widths[i] = (int)((tc.PageSize.Width - tc.PageMargins.Left - tc.PageMargins.Right) * 14.4f / columns);
			}
			table.Tabs();
		}

		public void Remove()
		{
			Table t = GetItem();
			if (t != null)
			{
				tc.Select(t.Start, t.End - t.Start + (t.End < tc.TextLength ? 1 : 0));
				tc.SelectedText = "";
			}
		}
	}

	public class Table
	{
		internal readonly TextControl Tc;
		internal readonly int Start;
		internal int End;
		internal readonly List<List<string>> Grid = new List<List<string>>();
		internal readonly List<int> Widths = new List<int>();
		internal readonly int Row, Col;

		internal Table(TextControl tc)
		{
			Tc = tc;
			string t = tc.Text;
			int at = Math.Min(tc.SelectionStart, t.Length);
			Start = at == 0 ? 0 : t.LastIndexOf('\n', at - 1) + 1;
			End = t.IndexOf('\n', at) < 0 ? t.Length : t.IndexOf('\n', at);
			if (t.IndexOf('\t', Start, End - Start) < 0)
			{
				return;
			}
			while (Start > 0)
			{
				int s = Start == 1 ? 0 : t.LastIndexOf('\n', Start - 2) + 1;
				if (t.IndexOf('\t', s, Start - 1 - s) < 0)
				{
					break;
				}
				Start = s;
			}
			while (End < t.Length)
			{
				int e = t.IndexOf('\n', End + 1) < 0 ? t.Length : t.IndexOf('\n', End + 1);
				if (t.IndexOf('\t', End + 1, e - End - 1) < 0)
				{
					break;
				}
				End = e;
			}
			Grid = t.Substring(Start, End - Start).Split('\n').Select(l => l.Split('\t').ToList()).ToList();
			Row = t.Substring(Start, at - Start).Count(c => c == '\n');
			int line = at == 0 ? 0 : t.LastIndexOf('\n', at - 1) + 1;
			Col = t.Substring(line, at - line).Count(c => c == '\t');
			tc.Select(Start, 0);
			int[] tabs = tc.SelectionTabs;
			tc.Select(at, 0);
			int columns = Grid.Max(r => r.Count);
			int fallback = (int)((tc.PageSize.Width - tc.PageMargins.Left - tc.PageMargins.Right) * 14.4f / columns);
			for (int i = 0; i < columns; i++)
			{
				Widths.Add(i < tabs.Length ? (tabs[i] - (i > 0 ? tabs[i - 1] : 0)) * 15 : fallback);
			}
		}

		public TableColumnCollection Columns
		{
			get
			{
				return new TableColumnCollection(this);
			}
		}

		public TableRowCollection Rows
		{
			get
			{
				return new TableRowCollection(this);
			}
		}

		public TableCellCollection Cells
		{
			get
			{
				return new TableCellCollection(this);
			}
		}

		public void Select()
		{
			Tc.Select(Start, End - Start);
		}

		/// <summary>
		/// Where row r starts, and its cell c when c is given.
		/// </summary>
		internal int Offset(int r, int c)
		{
			return Start + Grid.Take(r).Sum(l => l.Sum(x => x.Length) + l.Count) + Grid[r].Take(c).Sum(x => x.Length + 1);
		}

		internal void Write()
		{
			string text = string.Join("\n", Grid.Select(r => string.Join("\t", r)));
			Tc.Select(Start, End - Start);
			Tc.SelectedText = text;
			End = Start + text.Length;
			Tabs();
		}

		internal void Tabs()
		{
			int x = 0;
			Tc.Select(Start, End - Start);
			Tc.SelectionTabs = Widths.Take(Widths.Count - 1).Select(w => x += w / 15).ToArray();
			Tc.Select(Offset(Math.Min(Row, Grid.Count - 1), 0), 0);
		}
	}

	/// <summary>
	/// Columns are numbered from 1.
	/// </summary>
	public class TableColumnCollection
	{
		private readonly Table table;

		internal TableColumnCollection(Table table)
		{
			this.table = table;
		}

		public int Count
		{
			get
			{
				return table.Widths.Count;
			}
		}

		public bool CanAdd
		{
			get
			{
				return true;
			}
		}

		public bool CanRemove
		{
			get
			{
				return Count > 1;
			}
		}

		public TableColumn GetItem()
		{
			return new TableColumn(table, table.Col + 1);
		}

		public TableColumn GetItem(int number)
		{
			return new TableColumn(table, number);
		}

		public void Add(TableAddPosition position)
		{
			int c = table.Col + (position == TableAddPosition.After ? 1 : 0);
			foreach (List<string> r in table.Grid)
			{
				r.Insert(Math.Min(c, r.Count), "");
			}
			table.Widths.Insert(c, table.Widths[Math.Min(table.Col, Count - 1)]);
			table.Write();
		}

		public void Remove()
		{
			foreach (List<string> r in table.Grid.Where(r => table.Col < r.Count))
			{
				r.RemoveAt(table.Col);
			}
			table.Widths.RemoveAt(Math.Min(table.Col, Count - 1));
			table.Write();
		}
	}

	public class TableColumn
	{
		private readonly Table table;
		private readonly int number;

		internal TableColumn(Table table, int number)
		{
			this.table = table;
			this.number = number;
		}

		/// <summary>
		/// In twips.
		/// </summary>
		public int Width
		{
			get
			{
				return table.Widths[number - 1];
			}
			set
			{
				table.Widths[number - 1] = value;
				table.Tabs();
			}
		}
	}

	public class TableRowCollection
	{
		private readonly Table table;

		internal TableRowCollection(Table table)
		{
			this.table = table;
		}

		public bool CanAdd
		{
			get
			{
				return true;
			}
		}

		public bool CanRemove
		{
			get
			{
				return table.Grid.Count > 1;
			}
		}

		public TableRow GetItem()
		{
			return new TableRow(table, table.Row);
		}

		public void Add(TableAddPosition position, int count)
		{
			for (int i = 0; i < count; i++)
			{
				table.Grid.Insert(table.Row + (position == TableAddPosition.After ? 1 : 0), Enumerable.Repeat("", table.Widths.Count).ToList());
			}
			table.Write();
		}

		public void Remove()
		{
			table.Grid.RemoveAt(table.Row);
			table.Write();
		}
	}

	public class TableRow
	{
		private readonly Table table;
		private readonly int row;

		internal TableRow(Table table, int row)
		{
			this.table = table;
			this.row = row;
		}

		public void Select()
		{
			table.Tc.Select(table.Offset(row, 0), string.Join("\t", table.Grid[row]).Length);
		}
	}

	public class TableCellCollection
	{
		private readonly Table table;

		internal TableCellCollection(Table table)
		{
			this.table = table;
		}

		public TableCell GetItem()
		{
			return new TableCell(table);
		}
	}

	public class TableCell
	{
		private readonly Table table;

		internal TableCell(Table table)
		{
			this.table = table;
		}

		public void Select()
		{
			table.Tc.Select(table.Offset(table.Row, table.Col), table.Grid[table.Row][table.Col].Length);
		}
	}

	/// <summary>
	/// A ruler in inches and eighths.
	/// </summary>
	public class RulerBar : Control
	{
		public RulerBar()
		{
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		/// <summary>
		/// This ruler only paints tick marks: long ones each inch, with its number, mid ones each
		/// half inch, short ones each eighth. The library's ruler bar also shows the paragraph's
		/// indents and tab stops and lets the user drag them.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			float step = e.Graphics.DpiX / 8;
			for (int i = 1; i * step < Width; i++)
			{
				float x = i * step;
				int h = i % 8 == 0 ? Height / 2 : i % 4 == 0 ? Height / 3 : Height / 6;
				e.Graphics.DrawLine(SystemPens.ControlDark, x, Height - h, x, Height);
				if (i % 8 == 0)
				{
					e.Graphics.DrawString((i / 8).ToString(), Font, SystemBrushes.ControlText, x + 1, 0);
				}
			}
		}
	}

	/// <summary>
	/// Shows the caret's line and column of the text control it is given to.
	/// </summary>
	public class StatusBar : Label
	{
		public StatusBar()
		{
			TextAlign = ContentAlignment.MiddleLeft;
		}
	}
}
