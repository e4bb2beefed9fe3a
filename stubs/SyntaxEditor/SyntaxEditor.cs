// Stand-in for ActiproSoftware SyntaxEditor's editor control (ActiproSoftware.SyntaxEditor): a RichTextBox that
// shows and edits a Document, draws its indicators over the text and pops an IntelliPrompt member list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
	public enum SyntaxEditorSplitType { None, DualHorizontal }

	public enum SyntaxEditorHitTestTarget { None, Text }

	public delegate void EditorViewMouseEventHandler(object sender, EditorViewMouseEventArgs e);

	public delegate void ContextMenuRequestEventHandler(object sender, ContextMenuRequestEventArgs e);

	public class EditorHitTestResult
	{
		public SyntaxEditorHitTestTarget Target;
		public DocumentLine DocumentLine;
		public int TokenIndex;
		public IToken Token;
	}

	public class EditorViewMouseEventArgs : EventArgs
	{
		public EditorHitTestResult HitTestResult;
		public string ToolTipText;
	}

	public class ContextMenuRequestEventArgs : EventArgs
	{
	}

	public class EditorRenderer
	{
		public Color CurrentLineHighlightBackColor = Color.WhiteSmoke;
		public bool CurrentLineHighlightExtendsToMargins;
	}

	public class EditorCaret
	{
		private SyntaxEditor editor;

		internal EditorCaret(SyntaxEditor editor)
		{
			this.editor = editor;
		}

		public int Offset
		{
			get { return editor.SelectionStart + editor.SelectionLength; }
		}
	}

	public class ViewSelection
	{
		private SyntaxEditor editor;

		internal ViewSelection(SyntaxEditor editor)
		{
			this.editor = editor;
		}

		/// <summary>
		/// Setting one end keeps the other; an end set before the other leaves the caret there.
		/// </summary>
		public int StartOffset
		{
			get { return editor.SelectionStart; }
			set { editor.Select(value, Math.Max(0, EndOffset - value)); }
		}

		public int EndOffset
		{
			get { return editor.SelectionStart + editor.SelectionLength; }
			set
			{
				int start = editor.SelectionStart;
				editor.Select(Math.Min(start, value), Math.Abs(value - start));
			}
		}

		public void SelectRange(int offset, int length)
		{
			editor.Select(offset, length);
		}
	}

	public class EditorView
	{
		private SyntaxEditor editor;
		public readonly ViewSelection Selection;

		internal EditorView(SyntaxEditor editor)
		{
			this.editor = editor;
			Selection = new ViewSelection(editor);
		}

		public DocumentLine CurrentDocumentLine
		{
			get { return editor.Document.Lines[editor.Document.Lines.IndexOf(editor.Caret.Offset)]; }
		}

		public string SelectedText
		{
			get { return editor.SelectedText; }
		}

		public void ScrollToCaret()
		{
			editor.ScrollToCaret();
		}

		public void GoToLine(int line)
		{
			GoToLine(line, 0);
		}

		public void GoToLine(int line, int column)
		{
			DocumentLineCollection lines = editor.Document.Lines;
			editor.Select(lines[Math.Max(0, Math.Min(line, lines.Count - 1))].StartOffset + column, 0);
			editor.ScrollToCaret();
		}

		public void DeleteSelectedText(DocumentModificationType type, DocumentModificationOptions options)
		{
			ReplaceSelectedText(type, "");
		}

		/// <summary>
		/// Leaves the caret after the new text.
		/// </summary>
		public void ReplaceSelectedText(DocumentModificationType type, string text)
		{
			int start = Selection.StartOffset;
			editor.Document.ReplaceText(type, start, Selection.EndOffset - start, text);
			editor.Select(start + text.Length, 0);
		}

		/// <summary>
		/// The character's top left and line height, in the editor's client coordinates.
		/// </summary>
		public Rectangle GetCharacterBounds(int offset)
		{
			return new Rectangle(editor.GetPositionFromCharIndex(offset), new Size(0, editor.Font.Height));
		}

		public bool Focus()
		{
			return editor.Focus();
		}
	}

	public class IntelliPromptMemberListItem
	{
		public string Text;
		public int ImageIndex;
		public string Description;

		public IntelliPromptMemberListItem(string text, int imageIndex)
		{
			Text = text;
			ImageIndex = imageIndex;
		}

		public IntelliPromptMemberListItem(string text, int imageIndex, string description)
		{
			Text = text;
			ImageIndex = imageIndex;
			Description = description;
		}
	}

	/// <summary>
	/// Shown under the text from an offset to the caret, which selects the first item that starts
	/// with it; the selected item's description shows beside the list. Return, Tab or a double
	/// click puts the selected item in place of that text. Escape, a click in the editor, or an
	/// edit that leaves the caret before the offset closes the list without. Closing can be
	/// cancelled by IntelliPromptMemberListClosing; Closed tells Cancel true when nothing was put
	/// in. Abort hides the list without events.
	/// </summary>
	public class IntelliPromptMemberList : Collection<IntelliPromptMemberListItem>
	{
		private SyntaxEditor editor;
		private ListBox box;
		private int offset;
		public ImageList ImageList;

		internal IntelliPromptMemberList(SyntaxEditor editor)
		{
			this.editor = editor;
		}

		public IntelliPromptMemberListItem SelectedItem
		{
			get { return box == null ? null : (IntelliPromptMemberListItem)box.SelectedItem; }
		}

		internal bool Visible
		{
			get { return box != null && box.Visible; }
		}

		public void Show()
		{
			Show(editor.Caret.Offset, 0);
		}

		public void Show(int offset, int length)
		{
			this.offset = offset;
			if (box == null)
			{
				box = new ListBox();
				box.DrawMode = DrawMode.OwnerDrawFixed;
				box.IntegralHeight = false;
				box.Size = new Size(240, 150);
				box.DrawItem += DrawItem;
				box.DoubleClick += delegate { Close(true); };
				box.SelectedIndexChanged += delegate
				{
					if (SelectedItem != null && SelectedItem.Description != null)
						editor.toolTip.Show(Regex.Replace(SelectedItem.Description, "<[^>]*>", ""), box, box.Width + 2, 0, 4000);
				};
				editor.Controls.Add(box);
			}
			box.Items.Clear();
			foreach (IntelliPromptMemberListItem item in this)
				box.Items.Add(item);
			Point p = editor.GetPositionFromCharIndex(offset);
			box.Location = new Point(p.X, p.Y + editor.Font.Height + box.Height > editor.ClientSize.Height ? Math.Max(0, p.Y - box.Height) : p.Y + editor.Font.Height);
			box.Visible = true;
			box.BringToFront();
			Filter();
		}

		public void Abort()
		{
			if (box != null)
				box.Visible = false;
		}

		private void DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			IntelliPromptMemberListItem item = (IntelliPromptMemberListItem)box.Items[e.Index];
			if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
				e.Graphics.DrawImage(ImageList.Images[item.ImageIndex], e.Bounds.X, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
			TextRenderer.DrawText(e.Graphics, item.Text, e.Font, new Point(e.Bounds.X + e.Bounds.Height + 2, e.Bounds.Y), e.ForeColor);
		}

		/// <summary>
		/// Selects the first item starting with the text typed since Show, ignoring case.
		/// </summary>
		internal void Filter()
		{
			int caret = editor.Caret.Offset;
			if (caret < offset)
			{
				Close(false);
				return;
			}
			string typed = editor.Text.Substring(offset, caret - offset);
			for (int i = 0; i < box.Items.Count; i++)
			{
				if (((IntelliPromptMemberListItem)box.Items[i]).Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase))
				{
					box.SelectedIndex = i;
					return;
				}
			}
			if (box.SelectedIndex < 0 && box.Items.Count > 0)
				box.SelectedIndex = 0;
		}

		internal void Move(int delta)
		{
			box.SelectedIndex = Math.Max(0, Math.Min(box.Items.Count - 1, box.SelectedIndex + delta));
		}

		internal void Close(bool commit)
		{
			CancelEventArgs e = new CancelEventArgs();
			editor.OnIntelliPromptMemberListClosing(e);
			if (e.Cancel)
				return;
			box.Visible = false;
			editor.toolTip.Hide(box);
			if (commit && SelectedItem != null)
			{
				int caret = Math.Max(offset, editor.Caret.Offset);
				editor.Document.ReplaceText(DocumentModificationType.NoMerge, offset, caret - offset, SelectedItem.Text);
				editor.Select(offset + SelectedItem.Text.Length, 0);
			}
			editor.Focus();
			editor.OnIntelliPromptMemberListClosed(new CancelEventArgs(!commit));
		}
	}

	public class EditorIntelliPrompt
	{
		public readonly IntelliPromptMemberList MemberList;

		internal EditorIntelliPrompt(SyntaxEditor editor)
		{
			MemberList = new IntelliPromptMemberList(editor);
		}
	}

	/// <summary>
	/// The text box holds a copy of the document's text and both follow each other's changes.
	/// Undo and redo are the document's. Line colours, current-line highlight, span indicators
	/// (higher display priority over lower) and line indicator marks are drawn over the text.
	/// Split views, line numbers and bracket highlighting are only kept as settings.
	/// </summary>
	public class SyntaxEditor : RichTextBox
	{
		private static ImageList reflectionImageList;
		private Document document;
		private bool syncing;
		internal ToolTip toolTip = new ToolTip();
		private Timer hoverTimer = new Timer();
		public readonly EditorView SelectedView;
		public readonly EditorCaret Caret;
		public readonly EditorIntelliPrompt IntelliPrompt;
		public readonly EditorRenderer RendererResolved = new EditorRenderer();
		public SyntaxEditorSplitType SplitType;
		public bool BracketHighlightingVisible;
		public bool LineNumberMarginVisible;
		public bool CurrentLineHighlightingVisible;
		public event CancelEventHandler IntelliPromptMemberListClosing;
		public event CancelEventHandler IntelliPromptMemberListClosed;
		public event EditorViewMouseEventHandler ViewMouseHover;
		public event ContextMenuRequestEventHandler ContextMenuRequested;

		public SyntaxEditor()
		{
			AcceptsTab = true;
			DetectUrls = false;
			WordWrap = false;
			SelectedView = new EditorView(this);
			Caret = new EditorCaret(this);
			IntelliPrompt = new EditorIntelliPrompt(this);
			Document = new Document();
			hoverTimer.Interval = SystemInformation.MouseHoverTime;
			hoverTimer.Tick += MouseRested;
		}

		/// <summary>
		/// The images of the member list's reflection icons; the stand-in has none.
		/// </summary>
		public static ImageList ReflectionImageList
		{
			get
			{
				if (reflectionImageList == null)
					reflectionImageList = new ImageList();
				return reflectionImageList;
			}
		}

		public Document Document
		{
			get { return document; }
			set
			{
				if (document != null)
					document.Changed -= DocumentChanged;
				document = value;
				if (document != null)
					document.Changed += DocumentChanged;
				syncing = true;
				base.Text = document == null ? "" : document.Text;
				syncing = false;
				Select(0, 0);
				Invalidate();
			}
		}

		public new bool CanUndo()
		{
			return document != null && document.UndoRedo.CanUndo;
		}

		public new bool CanRedo()
		{
			return document != null && document.UndoRedo.CanRedo;
		}

		public bool CanCut()
		{
			return SelectionLength > 0 && !IsReadOnly(SelectionStart, SelectionLength);
		}

		public bool CanCopy()
		{
			return SelectionLength > 0;
		}

		public bool CanPaste()
		{
			return Clipboard.ContainsText() && !IsReadOnly(SelectionStart, SelectionLength);
		}

		public new void Undo()
		{
			if (CanUndo())
				document.UndoRedo.Undo();
		}

		public new void Redo()
		{
			if (CanRedo())
				document.UndoRedo.Redo();
		}

		/// <summary>
		/// Scrolls offset into view and keeps the selection.
		/// </summary>
		public void ScrollTo(int offset)
		{
			int start = SelectionStart, length = SelectionLength;
			Select(offset, 0);
			ScrollToCaret();
			Select(start, length);
		}

		internal void OnIntelliPromptMemberListClosing(CancelEventArgs e)
		{
			if (IntelliPromptMemberListClosing != null)
				IntelliPromptMemberListClosing(this, e);
		}

		internal void OnIntelliPromptMemberListClosed(CancelEventArgs e)
		{
			if (IntelliPromptMemberListClosed != null)
				IntelliPromptMemberListClosed(this, e);
		}

		/// <summary>
		/// Whether replacing length characters at offset would change text under a
		/// ReadOnlySpanIndicator; inserting at either end of one is allowed.
		/// </summary>
		private bool IsReadOnly(int offset, int length)
		{
			if (document == null)
				return false;
			foreach (SpanIndicatorLayer layer in document.SpanIndicatorLayers)
			{
				foreach (SpanIndicator si in layer)
				{
					if (si is ReadOnlySpanIndicator && (length > 0 ? offset < si.end && offset + length > si.start : offset > si.start && offset < si.end))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The common start and the lengths of the differing middles of a and b.
		/// </summary>
		private static int[] Diff(string a, string b)
		{
			int p = 0, s = 0;
			while (p < a.Length && p < b.Length && a[p] == b[p])
				p++;
			while (s < a.Length - p && s < b.Length - p && a[a.Length - 1 - s] == b[b.Length - 1 - s])
				s++;
			return new int[] { p, a.Length - p - s, b.Length - p - s };
		}

		private void DocumentChanged(object sender, EventArgs e)
		{
			string text = document.Text;
			int[] d = Diff(base.Text, text);
			if (d[1] == 0 && d[2] == 0)
				return;
			syncing = true;
			// removed, then inserted: Mono's RichTextBox throws in UpdateCaret on some one-step
			// replacements that end a line before an empty one
			Select(d[0], d[1]);
			SelectedText = "";
			SelectedText = text.Substring(d[0], d[2]);
			syncing = false;
			Invalidate();
		}

		/// <summary>
		/// Hands an edit made in the text box to the document, or takes it back when it touches
		/// read-only text. A single typed character that is a trigger of the document's language
		/// calls the language's OnSyntaxEditorTriggerActivated.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			if (document != null && !syncing)
			{
				string text = base.Text;
				int[] d = Diff(document.Text, text);
				if (IsReadOnly(d[0], d[1]))
				{
					int caret = d[0];
					DocumentChanged(null, null);
					Select(caret, 0);
					return;
				}
				document.ReplaceText(DocumentModificationType.NoMerge, d[0], d[1], text.Substring(d[0], d[2]));
				if (IntelliPrompt.MemberList.Visible)
					IntelliPrompt.MemberList.Filter();
				Trigger t;
				if (d[2] == 1 && document.language.triggers.TryGetValue(text[d[0]], out t))
					document.language.OnSyntaxEditorTriggerActivated(this, new TriggerEventArgs(t));
			}
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			base.OnSelectionChanged(e);
			Invalidate();
		}

		/// <summary>
		/// Up and Down move in an open member list, Return and Tab take its item, Escape closes it.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || !IntelliPrompt.MemberList.Visible)
				return;
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
				IntelliPrompt.MemberList.Move(e.KeyCode == Keys.Up ? -1 : 1);
			else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab || e.KeyCode == Keys.Escape)
				IntelliPrompt.MemberList.Close(e.KeyCode != Keys.Escape);
			else
				return;
			e.Handled = true;
			e.SuppressKeyPress = true;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == (Keys.Control | Keys.Z))
				Undo();
			else if (keyData == (Keys.Control | Keys.Y))
				Redo();
			else
				return base.ProcessCmdKey(ref msg, keyData);
			return true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (IntelliPrompt.MemberList.Visible)
				IntelliPrompt.MemberList.Close(false);
			if (e.Button == MouseButtons.Right && ContextMenuRequested != null)
				ContextMenuRequested(this, new ContextMenuRequestEventArgs());
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			hoverTimer.Stop();
			hoverTimer.Start();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hoverTimer.Stop();
		}

		/// <summary>
		/// Raises ViewMouseHover with what lies under the mouse each time it rests, and shows the
		/// ToolTipText a handler gives.
		/// </summary>
		private void MouseRested(object sender, EventArgs e)
		{
			hoverTimer.Stop();
			if (ViewMouseHover == null || document == null)
				return;
			Point p = PointToClient(Cursor.Position);
			EditorHitTestResult h = new EditorHitTestResult();
			int o = GetCharIndexFromPosition(p);
			h.DocumentLine = document.Lines[document.Lines.IndexOf(o)];
			h.TokenIndex = document.Tokens.IndexOf(o);
			h.Token = document.Tokens[h.TokenIndex];
			Point c = GetPositionFromCharIndex(o);
			h.Target = o < document.Length && new Rectangle(c.X - 2, c.Y, Font.Height, Font.Height).Contains(p) ? SyntaxEditorHitTestTarget.Text : SyntaxEditorHitTestTarget.None;
			EditorViewMouseEventArgs args = new EditorViewMouseEventArgs();
			args.HitTestResult = h;
			ViewMouseHover(this, args);
			if (!string.IsNullOrEmpty(args.ToolTipText))
				toolTip.Show(args.ToolTipText, this, p.X, p.Y + Font.Height, 5000);
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 0x000F && document != null)
			{
				using (Graphics g = CreateGraphics())
					DrawIndicators(g);
			}
		}

		private void DrawIndicators(Graphics g)
		{
			int h = Font.Height, w = ClientSize.Width;
			DocumentLine current = SelectedView.CurrentDocumentLine;
			foreach (DocumentLine line in document.Lines)
			{
				Color c = !line.BorderColor.IsEmpty ? line.BorderColor : !line.BackColor.IsEmpty ? line.BackColor : CurrentLineHighlightingVisible && line == current ? RendererResolved.CurrentLineHighlightBackColor : Color.Empty;
				if (c.IsEmpty)
					continue;
				using (Pen p = new Pen(c))
					g.DrawRectangle(p, 0, GetPositionFromCharIndex(line.StartOffset).Y, w - 1, h - 1);
			}
			List<SpanIndicatorLayer> layers = new List<SpanIndicatorLayer>(document.SpanIndicatorLayers);
			layers.Sort((x, y) => x.DisplayPriority - y.DisplayPriority);
			foreach (SpanIndicatorLayer layer in layers)
			{
				foreach (SpanIndicator si in layer)
				{
					for (int o = si.start; o < si.end && o < document.Length; )
					{
						DocumentLine line = document.Lines[document.Lines.IndexOf(o)];
						Point a = GetPositionFromCharIndex(o), b = GetPositionFromCharIndex(Math.Min(si.end, line.EndOffset));
						si.Draw(g, new Rectangle(a.X, a.Y, Math.Max(3, b.X - a.X), h));
						o = line.EndOffset + 1;
					}
				}
			}
			foreach (LineIndicator li in document.LineIndicators)
			{
				Rectangle r = new Rectangle(w - 9, GetPositionFromCharIndex(li.line.StartOffset).Y + 2, 7, h - 4);
				using (Brush b = new SolidBrush(li.BackColor))
					g.FillRectangle(b, r);
				using (Pen p = new Pen(li.ForeColor))
					g.DrawRectangle(p, r);
			}
		}
	}
}
