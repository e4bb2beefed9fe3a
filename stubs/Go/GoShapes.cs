// Stand-in for Northwoods Go (Northwoods.Go): shapes, ports and text. A shape fills its path with its
// brush and outlines it with its pen; a port keeps its links; a text paints itself and is edited in
// place by a text box or a combo box laid over the view.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
	/// <summary>
	/// Each shape builds a GraphicsPath from its Bounds in an overridable AddPath, which Paint
	/// fills with the Brush and then outlines with the Pen, so subclasses only change the outline.
	/// A port passes every change of its bounds to each of its links, and a copy of a port starts
	/// with no links. A text resizes to its measured string when AutoResizes is set and reports
	/// each text change so it can be undone. While the text is being edited, a WinForms control
	/// covers it, its string is not painted, and the edit runs inside one transaction of the view.
	/// </summary>
	public enum GoPortStyle
	{
		None,
		Ellipse
	}

	public enum GoTextEditorStyle
	{
		TextBox,
		ComboBox
	}

	public class GoShape : GoObject
	{
		public Pen Pen { get; set; } = Pens.Black;
		public Brush Brush { get; set; }

		public Color PenColor
		{
			get { return Pen == null ? Color.Empty : Pen.Color; }
			set { Pen = new Pen(value, Pen == null ? 1 : Pen.Width); }
		}

		public Color BrushColor
		{
			get { return (Brush as SolidBrush)?.Color ?? Color.Empty; }
			set { Brush = new SolidBrush(value); }
		}

		internal virtual void AddPath(GraphicsPath p, RectangleF r)
		{
			p.AddRectangle(r);
		}

		public override void Paint(Graphics g, GoView view)
		{
			using (GraphicsPath p = new GraphicsPath())
			{
				AddPath(p, Bounds);
				if (Brush != null)
					g.FillPath(Brush, p);
				if (Pen != null)
					g.DrawPath(Pen, p);
			}
		}

		public static void DrawLine(Graphics g, GoView view, Pen pen, float x1, float y1, float x2, float y2)
		{
			if (pen != null)
				g.DrawLine(pen, x1, y1, x2, y2);
		}
	}

	public class GoRoundedRectangle : GoShape
	{
		public SizeF Corner { get; set; } = new SizeF(10, 10);

		internal override void AddPath(GraphicsPath p, RectangleF r)
		{
			AddRounded(p, r, Corner);
		}

		internal static void AddRounded(GraphicsPath p, RectangleF r, SizeF corner)
		{
			float w = Math.Min(corner.Width * 2, r.Width), h = Math.Min(corner.Height * 2, r.Height);
			if (w <= 0 || h <= 0)
			{
				p.AddRectangle(r);
				return;
			}
			p.AddArc(r.X, r.Y, w, h, 180, 90);
			p.AddArc(r.Right - w, r.Y, w, h, 270, 90);
			p.AddArc(r.Right - w, r.Bottom - h, w, h, 0, 90);
			p.AddArc(r.X, r.Bottom - h, w, h, 90, 90);
			p.CloseFigure();
		}
	}

	public class GoDiamond : GoShape
	{
		internal override void AddPath(GraphicsPath p, RectangleF r)
		{
			float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			p.AddPolygon(new PointF[] { new PointF(cx, r.Y), new PointF(r.Right, cy), new PointF(cx, r.Bottom), new PointF(r.X, cy) });
		}
	}

	// points down
	public class GoTriangle : GoShape
	{
		internal override void AddPath(GraphicsPath p, RectangleF r)
		{
			p.AddPolygon(new PointF[] { r.Location, new PointF(r.Right, r.Y), new PointF(r.X + r.Width / 2, r.Bottom) });
		}
	}

	class GoEllipse : GoShape
	{
		internal override void AddPath(GraphicsPath p, RectangleF r)
		{
			p.AddEllipse(r);
		}
	}

	// A port links to other ports. Its links are those whose FromPort (destination links) or ToPort
	// (source links) it is; they follow it when it moves.
	public class GoPort : GoShape, IGoPort
	{
		internal List<IGoLink> links = new List<IGoLink>();

		public GoPort()
		{
			Selectable = false;
			Size = new SizeF(8, 8);
			Brush = Brushes.White;
		}

		internal GoPort(int spot) : this()
		{
			FromSpot = ToSpot = spot;
		}

		public GoObject GoObject => this;
		public GoPortStyle Style { get; set; } = GoPortStyle.Ellipse;
		public int FromSpot { get; set; } = Middle;
		public int ToSpot { get; set; } = Middle;
		public bool IsValidFrom { get; set; } = true;
		public bool IsValidTo { get; set; } = true;
		public bool IsValidSelfNode { get; set; }
		public float EndSegmentLength { get; set; } = 10;
		public int LinksCount => links.Count;

		public GoPortFilteredLinkEnumerator SourceLinks => new GoPortFilteredLinkEnumerator(links.FindAll(l => l.ToPort == this));
		public GoPortFilteredLinkEnumerator DestinationLinks => new GoPortFilteredLinkEnumerator(links.FindAll(l => l.FromPort == this));

		public void AddSourceLink(IGoLink l)
		{
			l.ToPort = this;
		}

		public void AddDestinationLink(IGoLink l)
		{
			l.FromPort = this;
		}

		public virtual bool IsValidLink(IGoPort toPort)
		{
			GoPort to = toPort as GoPort;
			return to != null && IsValidFrom && to.IsValidTo && (IsValidSelfNode || to.ParentNode != ParentNode);
		}

		internal override void OnBoundsChanged(RectangleF old)
		{
			foreach (IGoLink l in links.ToArray())
				l.OnPortChanged(this, ChangedBounds, 0, null, old, 0, null, Bounds);
		}

		internal override void AddPath(GraphicsPath p, RectangleF r)
		{
			p.AddEllipse(r);
		}

		public override void Paint(Graphics g, GoView view)
		{
			if (Style != GoPortStyle.None)
				base.Paint(g, view);
		}

		public override GoObject CopyObject(GoCopyDictionary env)
		{
			GoPort p = (GoPort)base.CopyObject(env);
			p.links = new List<IGoLink>();
			return p;
		}
	}

	public class GoGeneralNodePort : GoPort
	{
	}

	public class GoText : GoObject
	{
		public const int ChangedText = 1501;
		public const int AlignCenter = Middle;
		static readonly Graphics measurer = Graphics.FromImage(new Bitmap(1, 1));

		string text = "";
		string family = "Arial";
		float size = 10;
		bool bold, italic;
		Font font;
		Control editor;

		public Color TextColor { get; set; } = Color.Black;
		public Color BackgroundColor { get; set; } = Color.White;
		public bool TransparentBackground { get; set; } = true;
		public bool BackgroundOpaqueWhenSelected { get; set; }
		public bool Bordered { get; set; }
		public int Alignment { get; set; } = TopLeft;
		public bool AutoResizes { get; set; } = true;
		public bool Clipping { get; set; }
		public bool Wrapping { get; set; }
		public float WrappingWidth { get; set; } = 150;
		public bool Multiline { get; set; }
		public GoTextEditorStyle EditorStyle { get; set; }
		public bool DropDownList { get; set; }
		public IList Choices { get; set; }

		public virtual string Text
		{
			get { return text; }
			set
			{
				string old = text;
				text = value ?? "";
				if (old == text)
					return;
				Fit();
				Changed(ChangedText, 0, old, NullRect, 0, text, NullRect);
			}
		}

		public Font Font
		{
			get { return font ?? (font = new Font(family, size, (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0))); }
			set
			{
				family = value.FontFamily.Name;
				size = value.Size;
				bold = value.Bold;
				italic = value.Italic;
				FontChanged();
			}
		}

		public string FamilyName
		{
			get { return family; }
			set { family = value; FontChanged(); }
		}

		public float FontSize
		{
			get { return size; }
			set { size = value; FontChanged(); }
		}

		public bool Bold
		{
			get { return bold; }
			set { bold = value; FontChanged(); }
		}

		public bool Italic
		{
			get { return italic; }
			set { italic = value; FontChanged(); }
		}

		void FontChanged()
		{
			font = null;
			Fit();
		}

		// an auto-resizing text takes the size of its text
		void Fit()
		{
			if (!AutoResizes)
				return;
			SizeF s = measurer.MeasureString(text.Length == 0 ? " " : text, Font, Wrapping ? (int)WrappingWidth : int.MaxValue);
			Size = new SizeF((float)Math.Ceiling(s.Width) + 2, (float)Math.Ceiling(s.Height));
		}

		public override void ChangeValue(GoChangedEventArgs e, bool undo)
		{
			if (e.SubHint == ChangedText)
				Text = (string)e.GetValue(undo);
			else
				base.ChangeValue(e, undo);
		}

		public override void Paint(Graphics g, GoView view)
		{
			RectangleF r = Bounds;
			if (!TransparentBackground || BackgroundOpaqueWhenSelected && view != null && view.Selection.Contains(this))
				using (Brush b = new SolidBrush(BackgroundColor))
					g.FillRectangle(b, r);
			using (Pen p = new Pen(TextColor))
			using (Brush b = new SolidBrush(TextColor))
			using (StringFormat f = new StringFormat())
			{
				if (Bordered)
					g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
				// near, center and far are 0, 1 and 2
				PointF a = SpotPoint(new RectangleF(0, 0, 2, 2), Alignment);
				f.Alignment = (StringAlignment)(int)a.X;
				f.LineAlignment = (StringAlignment)(int)a.Y;
				if (!Wrapping)
					f.FormatFlags |= StringFormatFlags.NoWrap;
				if (!Clipping)
					f.FormatFlags |= StringFormatFlags.NoClip;
				if (editor == null)
					g.DrawString(text, Font, b, r, f);
			}
		}

		public override bool OnDoubleClick(GoInputEventArgs evt, GoView view)
		{
			if (!CanEdit() || !view.CanEditObjects())
				return false;
			DoBeginEdit(view);
			return true;
		}

		// Lays a text box (or a combo box of the Choices) over the text; Enter or leaving it ends the
		// edit, Escape ends it unchanged. The edit is one transaction.
		public virtual void DoBeginEdit(GoView view)
		{
			if (view == null || editor != null)
				return;
			view.StartTransaction();
			if (EditorStyle == GoTextEditorStyle.ComboBox)
			{
				ComboBox cb = new ComboBox();
				cb.DropDownStyle = DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
				if (Choices != null)
					foreach (object o in Choices)
						cb.Items.Add(o);
				cb.SelectionChangeCommitted += (s, e) => DoEndEdit(view);
				editor = cb;
			}
			else
				editor = new TextBox { Multiline = Multiline, AcceptsReturn = Multiline };
			Control c = editor;
			c.Text = text;
			Rectangle r = view.ConvertDocToView(Bounds);
			c.Bounds = new Rectangle(r.X, r.Y, Math.Max(r.Width, 60), Math.Max(r.Height, 20));
			c.Font = new Font(Font.FontFamily, Math.Max(Font.Size * view.DocScale, 6), Font.Style);
			c.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Escape)
					c.Text = text;
				if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter && !Multiline)
					DoEndEdit(view);
			};
			c.LostFocus += (s, e) => DoEndEdit(view);
			view.Controls.Add(c);
			c.Focus();
		}

		public virtual void DoEndEdit(GoView view)
		{
			Control c = editor;
			if (c == null)
				return;
			editor = null;
			view.Controls.Remove(c);
			Text = c.Text;
			view.FinishTransaction("Text Edit");
			view.Focus();
		}
	}
}
