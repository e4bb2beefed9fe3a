// Stand-in for ActiproSoftware SyntaxEditor's document (ActiproSoftware.SyntaxEditor): the text with LF line
// ends and offsets on it, its lines and tokens, span and line indicators, undo/redo and find/replace.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace ActiproSoftware.SyntaxEditor
{
	public enum LineTerminator { Newline, CarriageReturnNewline }

	public enum DocumentModificationType { Add, Delete, InsertText, RemoveInsertText, Replace, GroupWithPrevious, NoMerge }

	public enum DocumentModificationOptions { None }

	public enum OutliningMode { None, Automatic }

	public enum FindReplaceSearchType { Normal, RegularExpression, Wildcards }

	public delegate void UndoRedoStateChangedEventHandler(object sender, UndoRedoStateChangedEventArgs e);

	public class UndoRedoStateChangedEventArgs : EventArgs
	{
	}

	public class DocumentOutlining
	{
		public OutliningMode Mode;
	}

	public class DocumentPosition
	{
		public int Line;
	}

	public class TextRange
	{
		public int StartOffset;
		public int EndOffset;

		public TextRange(int startOffset, int endOffset)
		{
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public bool IntersectsWith(int offset)
		{
			return offset >= StartOffset && offset < EndOffset;
		}
	}

	public class Document
	{
		private string text = "";
		internal DynamicOutliningSyntaxLanguage language = new DynamicOutliningSyntaxLanguage();
		public readonly DocumentLineCollection Lines = new DocumentLineCollection();
		public readonly SpanIndicatorLayerCollection SpanIndicatorLayers = new SpanIndicatorLayerCollection();
		public readonly LineIndicatorCollection LineIndicators = new LineIndicatorCollection();
		public readonly DocumentOutlining Outlining = new DocumentOutlining();
		public readonly DocumentUndoRedo UndoRedo;
		public readonly DocumentFindReplace FindReplace;
		public TokenCollection Tokens;
		public bool Modified;
		public bool LineModificationMarkingEnabled;
		public event UndoRedoStateChangedEventHandler UndoRedoStateChanged;
		// The editors showing this document follow its text through this event.
		internal event EventHandler Changed;

		public Document()
		{
			UndoRedo = new DocumentUndoRedo(this);
			LineIndicators.document = this;
			Lines.Document = this;
			FindReplace = new DocumentFindReplace(this);
			Lines.Add(new DocumentLine(this));
			Tokens = language.Lex(text);
		}

		/// <summary>
		/// Setting the text replaces all of it and forgets the undo history; "\r" is dropped.
		/// </summary>
		public string Text
		{
			get { return text; }
			set
			{
				Change(0, text.Length, value);
				UndoRedo.Clear();
			}
		}

		public int Length
		{
			get { return text.Length; }
		}

		public string GetText(LineTerminator lineTerminator)
		{
			return lineTerminator == LineTerminator.CarriageReturnNewline ? text.Replace("\n", "\r\n") : text;
		}

		public string GetSubstring(int offset, int length)
		{
			return text.Substring(offset, length);
		}

		public string GetTokenText(IToken token)
		{
			return text.Substring(token.StartOffset, token.Length);
		}

		public TokenStream GetTokenStream(int tokenIndex)
		{
			return new TokenStream(Tokens, tokenIndex);
		}

		public DocumentPosition OffsetToPosition(int offset)
		{
			DocumentPosition p = new DocumentPosition();
			p.Line = Lines.IndexOf(offset);
			return p;
		}

		/// <summary>
		/// Reads a language in the stand-in's XML format (see DynamicOutliningSyntaxLanguage.cs)
		/// and lexes the text with it; the number is not used.
		/// </summary>
		public void LoadLanguageFromXml(Stream stream, int flags)
		{
			language = DynamicOutliningSyntaxLanguage.Load(stream);
			Tokens = language.Lex(text);
		}

		public void ReplaceText(DocumentModificationType type, int offset, int length, string text)
		{
			string removed = this.text.Substring(offset, length);
			Change(offset, length, text);
			UndoRedo.Record(type, offset, removed, text.Replace("\r", ""));
		}

		public void InsertText(DocumentModificationType type, int offset, string text)
		{
			ReplaceText(type, offset, 0, text);
		}

		public void AppendText(string text)
		{
			ReplaceText(DocumentModificationType.Add, this.text.Length, 0, text);
		}

		/// <summary>
		/// The text as RTF in one font, with lineTerminator after each paragraph mark.
		/// </summary>
		public string GetTextAsRtf(Font font, LineTerminator lineTerminator)
		{
			StringBuilder b = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 " + font.Name + @";}}\f0\fs" + (int)Math.Round(font.SizeInPoints * 2) + " ");
			foreach (char c in text)
			{
				if (c == '\n')
					b.Append(@"\par").Append(lineTerminator == LineTerminator.CarriageReturnNewline ? "\r\n" : "\n");
				else if (c == '\t')
					b.Append(@"\tab ");
				else if (c == '\\' || c == '{' || c == '}')
					b.Append('\\').Append(c);
				else if (c > 127)
					b.Append(@"\u").Append((short)c).Append('?');
				else
					b.Append(c);
			}
			return b.Append('}').ToString();
		}

		/// <summary>
		/// Replaces length characters at offset. A line keeps its object, with its colours and line
		/// indicators, while text around it changes. Lines the change joins lose their objects
		/// and line indicators: those after the first, or, when offset is at a line start, those
		/// before the last. Spans move with the text; a span's end does not grow over text
		/// inserted at it.
		/// </summary>
		internal void Change(int offset, int length, string s)
		{
			s = s.Replace("\r", "");
			int a = Lines.IndexOf(offset), b = Lines.IndexOf(offset + length);
			int at = offset == Lines[a].StartOffset ? a : a + 1;
			text = text.Substring(0, offset) + s + text.Substring(offset + length);
			for (int i = at + b - a - 1; i >= at; i--)
			{
				for (int j = LineIndicators.Count - 1; j >= 0; j--)
				{
					if (LineIndicators[j].line == Lines[i])
						LineIndicators.RemoveAt(j);
				}
				Lines.RemoveAt(i);
			}
			for (int n = s.Split('\n').Length - 1; n > 0; n--)
				Lines.Insert(at, new DocumentLine(this));
			int start = 0;
			for (int i = 0; i < Lines.Count; i++)
			{
				int end = text.IndexOf('\n', start);
				Lines[i].index = i;
				Lines[i].start = start;
				Lines[i].length = (end < 0 ? text.Length : end) - start;
				start = end + 1;
			}
			foreach (SpanIndicatorLayer layer in SpanIndicatorLayers)
			{
				foreach (SpanIndicator si in layer)
				{
					si.start = Move(si.start, false, offset, length, s.Length);
					si.end = Move(si.end, true, offset, length, s.Length);
				}
			}
			Tokens = language.Lex(text);
			Modified = true;
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private static int Move(int x, bool end, int offset, int removed, int added)
		{
			if (x < offset || (end && x == offset))
				return x;
			return x >= offset + removed ? x + added - removed : offset;
		}

		internal void OnUndoRedoStateChanged()
		{
			if (UndoRedoStateChanged != null)
				UndoRedoStateChanged(this, new UndoRedoStateChangedEventArgs());
		}
	}

	/// <summary>
	/// Each step holds one or more edits (offset, removed text, inserted text); an edit of type
	/// GroupWithPrevious joins the step before it.
	/// </summary>
	public class DocumentUndoRedo
	{
		private Document document;
		private List<List<Tuple<int, string, string>>> undo = new List<List<Tuple<int, string, string>>>();
		private List<List<Tuple<int, string, string>>> redo = new List<List<Tuple<int, string, string>>>();

		internal DocumentUndoRedo(Document document)
		{
			this.document = document;
		}

		public bool CanUndo
		{
			get { return undo.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redo.Count > 0; }
		}

		public void Clear()
		{
			undo.Clear();
			redo.Clear();
			document.OnUndoRedoStateChanged();
		}

		internal void Record(DocumentModificationType type, int offset, string removed, string inserted)
		{
			if (type != DocumentModificationType.GroupWithPrevious || undo.Count == 0)
				undo.Add(new List<Tuple<int, string, string>>());
			undo[undo.Count - 1].Add(Tuple.Create(offset, removed, inserted));
			redo.Clear();
			document.OnUndoRedoStateChanged();
		}

		public void Undo()
		{
			List<Tuple<int, string, string>> step = undo[undo.Count - 1];
			undo.RemoveAt(undo.Count - 1);
			for (int i = step.Count - 1; i >= 0; i--)
				document.Change(step[i].Item1, step[i].Item3.Length, step[i].Item2);
			redo.Add(step);
			document.OnUndoRedoStateChanged();
		}

		public void Redo()
		{
			List<Tuple<int, string, string>> step = redo[redo.Count - 1];
			redo.RemoveAt(redo.Count - 1);
			foreach (Tuple<int, string, string> edit in step)
				document.Change(edit.Item1, edit.Item2.Length, edit.Item3);
			undo.Add(step);
			document.OnUndoRedoStateChanged();
		}
	}

	public class Line
	{
		internal Document document;
		internal int start;
		internal int length;

		public string Text
		{
			get { return document.Text.Substring(start, length); }
		}

		/// <summary>
		/// The indent of the line in tab stops: a tab or four spaces each.
		/// </summary>
		public int TabStopLevel
		{
			get
			{
				string t = Text;
				int columns = 0;
				for (int i = 0; i < t.Length && (t[i] == ' ' || t[i] == '\t'); i++)
					columns = t[i] == '\t' ? columns / 4 * 4 + 4 : columns + 1;
				return columns / 4;
			}
		}
	}

	public class DocumentLine : Line
	{
		internal int index;
		public Color BackColor = Color.Empty;
		public Color BorderColor = Color.Empty;

		internal DocumentLine(Document document)
		{
			this.document = document;
		}

		public int Index
		{
			get { return index; }
		}

		public int StartOffset
		{
			get { return start; }
		}

		/// <summary>
		/// The offset of the line's end, before its line feed.
		/// </summary>
		public int EndOffset
		{
			get { return start + length; }
		}

		public int Length
		{
			get { return length; }
		}

		/// <summary>
		/// The span indicators of all layers that touch this line; removing one removes it from
		/// its layer.
		/// </summary>
		public SpanIndicatorCollection SpanIndicators
		{
			get
			{
				SpanIndicatorCollection c = new SpanIndicatorCollection();
				foreach (SpanIndicatorLayer layer in document.SpanIndicatorLayers)
				{
					foreach (SpanIndicator si in layer)
					{
						if (si.start <= EndOffset && si.end > start)
							c.Add(si);
					}
				}
				return c;
			}
		}

		public Indicator[] GetAllVisibleIndicators()
		{
			List<Indicator> all = new List<Indicator>();
			foreach (LineIndicator li in document.LineIndicators)
			{
				if (li.line == this)
					all.Add(li);
			}
			all.AddRange(SpanIndicators);
			return all.ToArray();
		}
	}

	public class DocumentLineCollection : List<DocumentLine>
	{
		public Document Document;

		/// <summary>
		/// The index of the line that holds offset.
		/// </summary>
		public int IndexOf(int offset)
		{
			int i = Count - 1;
			while (i > 0 && this[i].start > offset)
				i--;
			return i;
		}
	}

	public interface IToken
	{
		string Key { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		bool IsWhitespace { get; }
		bool IsDocumentEnd { get; }
	}

	/// <summary>
	/// A token of the document; the zero-length token at the end of the text is the document end.
	/// </summary>
	public class Token : IToken
	{
		internal Token(string key, int start, int length, bool documentEnd)
		{
			Key = key;
			StartOffset = start;
			Length = length;
			IsDocumentEnd = documentEnd;
		}

		public string Key { get; }
		public int StartOffset { get; }
		public int Length { get; }
		public bool IsDocumentEnd { get; }

		public int EndOffset
		{
			get { return StartOffset + Length; }
		}

		public bool IsWhitespace
		{
			get { return Key == "WhitespaceToken" || Key == "LineTerminatorToken"; }
		}
	}

	public class TokenCollection : List<IToken>
	{
		/// <summary>
		/// The index of the token that holds offset; offsets past the text give the document end.
		/// </summary>
		public int IndexOf(int offset)
		{
			int i = Count - 1;
			while (i > 0 && this[i].StartOffset > offset)
				i--;
			return i;
		}

		public IToken GetTokenAtOffset(int offset)
		{
			return this[IndexOf(offset)];
		}
	}

	public class TokenStream
	{
		private TokenCollection tokens;
		public int Position;

		internal TokenStream(TokenCollection tokens, int position)
		{
			this.tokens = tokens;
			Position = position;
		}

		public IToken Peek()
		{
			return tokens[Position];
		}

		public IToken Read()
		{
			return tokens[Position++];
		}

		public IToken ReadReverse()
		{
			return tokens[--Position];
		}
	}

	public class Indicator
	{
		public string Name;

		public bool HasGlyph { get; protected set; }
	}

	public class SpanIndicator : Indicator
	{
		internal int start;
		internal int end;
		internal SpanIndicatorLayer layer;
		internal Color ForeColor;
		internal Color BackColor;

		protected SpanIndicator(string name, Color foreColor, Color backColor)
		{
			Name = name;
			ForeColor = foreColor;
			BackColor = backColor;
		}

		public TextRange TextRange
		{
			get { return new TextRange(start, end); }
		}

		/// <summary>
		/// Draws the indicator over the text of one line in r.
		/// </summary>
		internal virtual void Draw(Graphics g, Rectangle r)
		{
			using (Pen p = new Pen(BackColor.IsEmpty ? ForeColor : BackColor))
				g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height - 1);
		}
	}

	public class HighlightIndicator : SpanIndicator
	{
		public HighlightIndicator(string name, Color foreColor, Color backColor) : base(name, foreColor, backColor)
		{
		}
	}

	/// <summary>
	/// The editor refuses typing, cutting and pasting that would change text under this span.
	/// </summary>
	public class ReadOnlySpanIndicator : SpanIndicator
	{
		public ReadOnlySpanIndicator(string name, Color backColor) : base(name, Color.Empty, backColor)
		{
		}
	}

	public class SquiggleLineIndicator : SpanIndicator
	{
		public SquiggleLineIndicator(string name, Color color) : base(name, color, Color.Empty)
		{
		}

		internal override void Draw(Graphics g, Rectangle r)
		{
			using (Pen p = new Pen(ForeColor))
			{
				for (int x = r.X; x < r.Right; x += 2)
					g.DrawLine(p, x, r.Bottom - 1 - x % 4 / 2, x + 2, r.Bottom - 2 + x % 4 / 2);
			}
		}
	}

	public class SpanIndicatorCollection : Collection<SpanIndicator>
	{
		protected override void RemoveItem(int index)
		{
			SpanIndicator si = this[index];
			base.RemoveItem(index);
			if (si.layer != this)
				si.layer.Remove(si);
		}
	}

	public class SpanIndicatorLayer : SpanIndicatorCollection
	{
		internal string Key;
		internal int DisplayPriority;

		public SpanIndicatorLayer(string key, int displayPriority)
		{
			Key = key;
			DisplayPriority = displayPriority;
		}

		public void Add(SpanIndicator indicator, int offset, int length)
		{
			indicator.start = offset;
			indicator.end = offset + length;
			indicator.layer = this;
			Add(indicator);
		}

		public void Add(SpanIndicator indicator, TextRange range)
		{
			Add(indicator, range.StartOffset, range.EndOffset - range.StartOffset);
		}

		public int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Name == name)
					return i;
			}
			return -1;
		}
	}

	public class SpanIndicatorLayerCollection : Collection<SpanIndicatorLayer>
	{
		public SpanIndicatorLayer this[string key]
		{
			get
			{
				foreach (SpanIndicatorLayer layer in this)
				{
					if (layer.Key == key)
						return layer;
				}
				return null;
			}
		}
	}

	public class LineIndicator : Indicator
	{
		internal DocumentLine line;
		internal Color ForeColor;
		internal Color BackColor;

		public int DocumentLineIndex
		{
			get { return line.Index; }
		}
	}

	/// <summary>
	/// Drawn as a mark at the right end of its line; the number is not used.
	/// </summary>
	public class BookmarkLineIndicator : LineIndicator
	{
		public BookmarkLineIndicator(string name, int displayPriority, Color foreColor, Color backColor)
		{
			Name = name;
			ForeColor = foreColor;
			BackColor = backColor;
			HasGlyph = true;
		}
	}

	/// <summary>
	/// Line indicators in line order; each stays on its line while lines are added or removed
	/// above it.
	/// </summary>
	public class LineIndicatorCollection : Collection<LineIndicator>
	{
		internal Document document;

		public void Add(LineIndicator indicator, int lineIndex)
		{
			indicator.line = document.Lines[lineIndex];
			int i = 0;
			while (i < Count && this[i].DocumentLineIndex <= lineIndex)
				i++;
			Insert(i, indicator);
		}
	}

	public class FindReplaceOptions
	{
		public string FindText;
		public FindReplaceSearchType SearchType;
		public bool MatchCase;
	}

	public class FindReplaceResult
	{
		public int StartOffset;
		public int Length;
	}

	public class FindReplaceResultSet : List<FindReplaceResult>
	{
	}

	public class DocumentFindReplace
	{
		private Document document;

		internal DocumentFindReplace(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// Every match in the text, ignoring case; Wildcards takes * and ? within a line.
		/// </summary>
		public FindReplaceResultSet FindAll(FindReplaceOptions options)
		{
			string p = options.FindText;
			if (options.SearchType == FindReplaceSearchType.Normal)
				p = Regex.Escape(p);
			else if (options.SearchType == FindReplaceSearchType.Wildcards)
				p = Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".");
			FindReplaceResultSet set = new FindReplaceResultSet();
			foreach (Match m in Regex.Matches(document.Text, p, options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase))
			{
				if (m.Length == 0)
					continue;
				FindReplaceResult r = new FindReplaceResult();
				r.StartOffset = m.Index;
				r.Length = m.Length;
				set.Add(r);
			}
			return set;
		}
	}
}
