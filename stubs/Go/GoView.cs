// Stand-in for Northwoods Go (Northwoods.Go): the view, a scrollable control that paints a document at
// a scale (paper, grid, objects, selection) and passes the mouse to its current tool; it also has
// the clipboard, undo and redo. The overview paints another view's document small and moves that
// view to where it is clicked.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
	public enum GoViewGridStyle
	{
		None,
		Dot,
		Lines
	}

	public enum GoViewSnapStyle
	{
		None,
		Jump,
		SnapToLines
	}

	public class GoView : ScrollableControl
	{
		GoDocument doc;
		float scale = 1;
		GoTool tool, defaultTool;
		readonly List<GoTool> mouseTools = new List<GoTool>();
		string cursorName = "default";
		// the view's own clipboard
		GoDocument clip;
		internal GoInputEventArgs FirstInput;
		// what the running tool draws over the document
		internal Action<Graphics> Feedback;

		public GoView()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			AutoScroll = true;
			Selection = new GoSelection(this);
			tool = defaultTool = new GoToolManager(this);
			mouseTools.Add(new GoToolDragging(this));
			mouseTools.Add(new GoToolLinking(this));
			mouseTools.Add(new GoToolRubberBanding(this));
			Document = new GoDocument();
		}

		public GoSelection Selection { get; }
		public ToolTip ToolTip { get; } = new ToolTip();
		public GoInputEventArgs LastInput { get; private set; }
		public Type NewLinkClass { get; set; } = typeof(GoLink);
		public GoViewGridStyle GridStyle { get; set; }
		public SizeF GridCellSize { get; set; } = new SizeF(10, 10);
		public PointF GridOrigin { get; set; }
		public Color GridLineColor { get; set; } = Color.LightGray;
		public float GridLineWidth { get; set; }
		public GoViewSnapStyle GridSnapDrag { get; set; }
		public GoViewSnapStyle GridSnapResize { get; set; }
		public float PaintGreekScale { get; set; }
		public float PaintNothingScale { get; set; }
		public SmoothingMode SmoothingMode { get; set; }
		public InterpolationMode InterpolationMode { get; set; }
		public bool DragsRealtime { get; set; }
		public Color PrimarySelectionColor { get; set; } = Color.Chartreuse;
		public Color SecondarySelectionColor { get; set; } = Color.Cyan;
		public Color NoFocusSelectionColor { get; set; } = Color.Gainsboro;
		public bool AllowCopy { get; set; } = true;
		public bool AllowDelete { get; set; } = true;
		public bool AllowDragOut { get; set; } = true;
		public bool AllowEdit { get; set; } = true;
		public bool AllowInsert { get; set; } = true;
		public bool AllowLink { get; set; } = true;
		public bool AllowReshape { get; set; } = true;
		public bool AllowResize { get; set; } = true;
		public bool AllowSelect { get; set; } = true;
		public float ArrowMoveLarge { get; set; } = 10;
		public float ArrowMoveSmall { get; set; } = 1;
		public Size AutoScrollRegion { get; set; } = new Size(16, 16);
		public bool ShowsNegativeCoordinates { get; set; } = true;

		public float GridCellSizeWidth
		{
			get { return GridCellSize.Width; }
			set { GridCellSize = new SizeF(value, GridCellSize.Height); }
		}

		public float GridCellSizeHeight
		{
			get { return GridCellSize.Height; }
			set { GridCellSize = new SizeF(GridCellSize.Width, value); }
		}

		public virtual GoDocument Document
		{
			get { return doc; }
			set
			{
				if (doc == value)
					return;
				if (doc != null)
					doc.Changed -= DocumentChanged;
				doc = value;
				if (doc != null)
					doc.Changed += DocumentChanged;
				Selection.Clear();
				UpdateScroll();
				Invalidate();
			}
		}

		void DocumentChanged(object sender, GoChangedEventArgs e)
		{
			OnDocumentChanged(sender, e);
		}

		protected virtual void OnDocumentChanged(object sender, GoChangedEventArgs e)
		{
			if (e.Hint == GoDocument.RemovedObject)
				Selection.Remove(e.GoObject);
			if (e.Hint != GoDocument.ChangedObject)
				UpdateScroll();
			Invalidate();
		}

		public virtual float DocScale
		{
			get { return scale; }
			set
			{
				if (value <= 0)
					return;
				PointF p = DocPosition;
				scale = value;
				UpdateScroll();
				DocPosition = p;
				Invalidate();
			}
		}

		public PointF DocumentTopLeft
		{
			get
			{
				if (!ShowsNegativeCoordinates || Document == null)
					return PointF.Empty;
				RectangleF r = Document.ComputeBounds();
				return new PointF(Math.Min(0, r.X), Math.Min(0, r.Y));
			}
		}

		// the document point at the view's top left corner
		public PointF DocPosition
		{
			get
			{
				PointF o = DocumentTopLeft;
				return new PointF(o.X - AutoScrollPosition.X / scale, o.Y - AutoScrollPosition.Y / scale);
			}
			set
			{
				PointF o = DocumentTopLeft;
				AutoScrollPosition = new Point((int)((value.X - o.X) * scale), (int)((value.Y - o.Y) * scale));
				Invalidate();
			}
		}

		public RectangleF DocExtent => new RectangleF(DocPosition, ConvertViewToDoc(ClientSize));

		void UpdateScroll()
		{
			if (Document == null || !AutoScroll)
				return;
			RectangleF r = Document.ComputeBounds();
			PointF o = DocumentTopLeft;
			Size s = new Size((int)Math.Ceiling((r.Right - o.X) * scale), (int)Math.Ceiling((r.Bottom - o.Y) * scale));
			if (AutoScrollMinSize != s)
				AutoScrollMinSize = s;
		}

		public PointF ConvertViewToDoc(Point p)
		{
			PointF d = DocPosition;
			return new PointF(d.X + p.X / scale, d.Y + p.Y / scale);
		}

		public SizeF ConvertViewToDoc(Size s)
		{
			return new SizeF(s.Width / scale, s.Height / scale);
		}

		public Rectangle ConvertDocToView(RectangleF r)
		{
			PointF d = DocPosition;
			return Rectangle.Round(new RectangleF((r.X - d.X) * scale, (r.Y - d.Y) * scale, r.Width * scale, r.Height * scale));
		}

		public void ScrollRectangleToVisible(RectangleF r)
		{
			RectangleF v = DocExtent;
			if (!v.Contains(r))
				DocPosition = new PointF(r.X + r.Width / 2 - v.Width / 2, r.Y + r.Height / 2 - v.Height / 2);
		}

		internal void DoAutoScroll(Point p)
		{
			Size r = AutoScrollRegion;
			int dx = p.X < r.Width ? -1 : p.X > ClientSize.Width - r.Width ? 1 : 0;
			int dy = p.Y < r.Height ? -1 : p.Y > ClientSize.Height - r.Height ? 1 : 0;
			if (dx != 0 || dy != 0)
				DocPosition = new PointF(DocPosition.X + dx * 16 / scale, DocPosition.Y + dy * 16 / scale);
		}

		internal PointF SnapPoint(PointF p)
		{
			SizeF c = GridCellSize;
			PointF o = GridOrigin;
			return new PointF(o.X + (float)Math.Round((p.X - o.X) / c.Width) * c.Width, o.Y + (float)Math.Round((p.Y - o.Y) / c.Height) * c.Height);
		}

		public string CursorName
		{
			get { return cursorName; }
			set
			{
				cursorName = value;
				Cursor = value == "wait" ? Cursors.WaitCursor : value == "pan" || value == "move" ? Cursors.SizeAll : value == "hand" ? Cursors.Hand : Cursors.Default;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			g.SmoothingMode = SmoothingMode;
			g.InterpolationMode = InterpolationMode;
			PointF d = DocPosition;
			g.ScaleTransform(scale, scale);
			g.TranslateTransform(-d.X, -d.Y);
			RectangleF clip = new RectangleF(ConvertViewToDoc(e.ClipRectangle.Location), ConvertViewToDoc(e.ClipRectangle.Size));
			if (Document != null && Document.PaperColor.A > 0)
				using (Brush b = new SolidBrush(Document.PaperColor))
					g.FillRectangle(b, new RectangleF(PointF.Empty, Document.Size));
			PaintBackgroundDecoration(g, clip);
			PaintObjects(true, true, g, clip);
			g.ResetTransform();
			base.OnPaint(e);
		}

		// the grid
		protected virtual void PaintBackgroundDecoration(Graphics g, RectangleF clipRect)
		{
			SizeF c = GridCellSize;
			if (GridStyle == GoViewGridStyle.None || c.Width * scale < 4 || c.Height * scale < 4)
				return;
			float x0 = GridOrigin.X + (float)Math.Floor((clipRect.X - GridOrigin.X) / c.Width) * c.Width;
			float y0 = GridOrigin.Y + (float)Math.Floor((clipRect.Y - GridOrigin.Y) / c.Height) * c.Height;
			using (Pen p = new Pen(GridLineColor, GridLineWidth))
			using (Brush b = new SolidBrush(GridLineColor))
				for (float x = x0; x <= clipRect.Right; x += c.Width)
					if (GridStyle == GoViewGridStyle.Lines)
						g.DrawLine(p, x, clipRect.Y, x, clipRect.Bottom);
					else
						for (float y = y0; y <= clipRect.Bottom; y += c.Height)
							g.FillRectangle(b, x, y, 1 / scale, 1 / scale);
			if (GridStyle == GoViewGridStyle.Lines)
				using (Pen p = new Pen(GridLineColor, GridLineWidth))
					for (float y = y0; y <= clipRect.Bottom; y += c.Height)
						g.DrawLine(p, clipRect.X, y, clipRect.Right, y);
		}

		// doc paints the document's objects (as plain boxes below PaintGreekScale), view the
		// selection and what a tool draws.
		public void PaintObjects(bool doc, bool view, Graphics g, RectangleF clipRect)
		{
			if (DocScale <= PaintNothingScale)
				return;
			if (doc && Document != null)
				foreach (GoObject o in Document.GetEnumerator())
					if (o.Visible && o.Bounds.IntersectsWith(clipRect))
					{
						if (DocScale < PaintGreekScale)
							g.FillRectangle(Brushes.Gray, o.Bounds);
						else
							o.Paint(g, this);
					}
			if (!view)
				return;
			foreach (GoObject o in Selection)
				using (Pen p = new Pen(!Focused ? NoFocusSelectionColor : o == Selection.Primary ? PrimarySelectionColor : SecondarySelectionColor, 2 / scale))
				{
					GoLink l = o as GoLink ?? (o as GoLabeledLink)?.RealLink;
					RectangleF r = o.SelectionObject.Bounds;
					if (l != null && l.points.Count > 1)
						g.DrawLines(p, l.points.ToArray());
					else
						g.DrawRectangle(p, r.X - 2, r.Y - 2, r.Width + 4, r.Height + 4);
				}
			Feedback?.Invoke(g);
		}

		internal GoObject PickObject(PointF p, bool selectableOnly)
		{
			if (Document != null)
				foreach (GoLayer layer in new GoLayer[] { Document.main, Document.links })
					for (int i = layer.objs.Count - 1; i >= 0; i--)
					{
						GoObject o = layer.objs[i].Pick(p, selectableOnly);
						if (o != null)
							return o;
					}
			return null;
		}

		internal GoPort PickPort(PointF p)
		{
			GoPort found = null;
			if (Document != null)
				foreach (GoObject o in Document.GetEnumerator())
					foreach (GoPort q in GoObject.PortsOf(o))
						if (q.CanView() && RectangleF.Inflate(q.Bounds, 2, 2).Contains(p))
							found = q;
			return found;
		}

		public GoTool Tool
		{
			get { return tool; }
			set
			{
				GoTool t = value ?? defaultTool, old = tool;
				if (t == old)
					return;
				tool = t;
				old.Stop();
				t.Start();
			}
		}

		public GoTool DefaultTool
		{
			get { return defaultTool; }
			set
			{
				if (tool == defaultTool)
					tool = value;
				defaultTool = value;
			}
		}

		public GoTool FindMouseTool(Type type)
		{
			return mouseTools.Find(t => type.IsInstanceOfType(t));
		}

		public void ReplaceMouseTool(Type type, GoTool newTool)
		{
			int i = mouseTools.FindIndex(t => type.IsInstanceOfType(t));
			if (i >= 0)
				mouseTools[i] = newTool;
		}

		void Input(MouseEventArgs e)
		{
			LastInput = new GoInputEventArgs(e, ConvertViewToDoc(e.Location), ModifierKeys);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Input(e);
			FirstInput = LastInput;
			tool.DoMouseDown();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Input(e);
			tool.DoMouseMove();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Input(e);
			tool.DoMouseUp();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			Input(e);
			tool.DoMouseWheel();
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (LastInput != null)
				DoToolTipObject(PickObject(LastInput.DocPoint, false));
			ResetMouseEventArgs();
		}

		// shows the tooltip of the object or of the nearest parent that has one
		public virtual void DoToolTipObject(GoObject obj)
		{
			string tip = null;
			for (; obj != null && tip == null; obj = obj.Parent)
				tip = obj.GetToolTip(this);
			if (tip != ToolTip.GetToolTip(this))
				ToolTip.SetToolTip(this, tip);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			Keys k = keyData & Keys.KeyCode;
			return k == Keys.Left || k == Keys.Right || k == Keys.Up || k == Keys.Down || base.IsInputKey(keyData);
		}

		// Delete deletes the selection; the arrows move it (by ArrowMoveLarge with Shift).
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			float d = e.Shift ? ArrowMoveLarge : ArrowMoveSmall;
			switch (e.KeyCode)
			{
				case Keys.Delete:
					DeleteSelection("Delete");
					break;
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					StartTransaction();
					MoveObjects(((GoToolDragging)FindMouseTool(typeof(GoToolDragging))).ComputeEffectiveSelection(Selection, true),
						e.KeyCode == Keys.Left ? -d : e.KeyCode == Keys.Right ? d : 0, e.KeyCode == Keys.Up ? -d : e.KeyCode == Keys.Down ? d : 0);
					FinishTransaction("Move");
					break;
			}
		}

		internal void MoveObjects(GoSelection sel, float dx, float dy)
		{
			foreach (GoObject o in sel)
				if (!(o is IGoLink))
					o.Position = new PointF(o.Position.X + dx, o.Position.Y + dy);
		}

		void DeleteSelection(string name)
		{
			if (!AllowDelete)
				return;
			StartTransaction();
			foreach (GoObject o in Selection)
				if (o.Deletable)
					o.Remove();
			FinishTransaction(name);
		}

		public void SelectAll()
		{
			Selection.Clear();
			if (Document != null)
				foreach (GoObject o in Document.GetEnumerator())
					if (o.Selectable && o.CanView())
						Selection.Add(o);
		}

		internal void SelectionChanged(GoObject obj, bool got)
		{
			if (got)
				OnObjectGotSelection(new GoSelectionEventArgs(obj));
			else
				OnObjectLostSelection(new GoSelectionEventArgs(obj));
		}

		/// <summary>
		/// Only repaints the view. Northwoods Go's GoView also raises its ObjectGotSelection event
		/// from here, but this stub declares no such event, so only a subclass that overrides this
		/// method hears of a new selection.
		/// </summary>
		protected virtual void OnObjectGotSelection(GoSelectionEventArgs evt)
		{
			Invalidate();
		}

		/// <summary>
		/// Only repaints the view. Go raises its ObjectLostSelection event from here, which this
		/// stub does not declare.
		/// </summary>
		protected virtual void OnObjectLostSelection(GoSelectionEventArgs evt)
		{
			Invalidate();
		}

		internal void RaiseLinked(GoObject link, bool relinked)
		{
			if (relinked)
				OnLinkRelinked(new GoSelectionEventArgs(link));
			else
				OnLinkCreated(new GoSelectionEventArgs(link));
		}

		/// <summary>
		/// Empty here, while Go raises its LinkCreated event from this method. With no such event
		/// in this stub, only an override sees a new link.
		/// </summary>
		protected virtual void OnLinkCreated(GoSelectionEventArgs evt)
		{
		}

		/// <summary>
		/// Empty here, while Go raises its LinkRelinked event from this method. Only an override
		/// sees a relinked link in this stub.
		/// </summary>
		protected virtual void OnLinkRelinked(GoSelectionEventArgs evt)
		{
		}

		public bool CanEditObjects()
		{
			return AllowEdit;
		}

		public void StartTransaction()
		{
			Document?.StartTransaction();
		}

		public virtual bool FinishTransaction(string tname)
		{
			return Document != null && Document.FinishTransaction(tname);
		}

		public bool CanUndo()
		{
			return Document?.UndoManager != null && Document.UndoManager.CanUndo && !Document.InTransaction;
		}

		public bool CanRedo()
		{
			return Document?.UndoManager != null && Document.UndoManager.CanRedo && !Document.InTransaction;
		}

		public virtual void Undo()
		{
			if (CanUndo())
				Document.UndoManager.Apply(true);
		}

		public virtual void Redo()
		{
			if (CanRedo())
				Document.UndoManager.Apply(false);
		}

		public virtual bool CanEditCut()
		{
			return AllowCopy && AllowDelete && !Selection.IsEmpty;
		}

		public virtual bool CanEditCopy()
		{
			return AllowCopy && !Selection.IsEmpty;
		}

		public virtual bool CanEditPaste()
		{
			return AllowInsert && clip != null && clip.Count > 0;
		}

		public virtual void CopyToClipboard(IGoCollection coll)
		{
			clip = new GoDocument();
			clip.CopyFromCollection(coll, true, false, SizeF.Empty, null);
		}

		public virtual GoCopyDictionary PasteFromClipboard()
		{
			return clip == null || Document == null ? null : Document.CopyFromCollection(clip, true, false, new SizeF(10, 10), null);
		}

		public void EditCopy()
		{
			if (CanEditCopy())
				CopyToClipboard(Selection);
		}

		public void EditCut()
		{
			if (!CanEditCut())
				return;
			CopyToClipboard(Selection);
			DeleteSelection("Cut");
		}

		// pastes in one transaction and selects what was pasted
		public virtual void EditPaste()
		{
			if (!CanEditPaste())
				return;
			StartTransaction();
			GoCopyDictionary env = PasteFromClipboard();
			Selection.Clear();
			if (env != null)
				foreach (GoObject o in env.Values)
					if (o.Parent == null && o.Document == Document)
						Selection.Add(o);
			FinishTransaction("Paste");
		}
	}

	public class GoOverview : GoView
	{
		GoView observed;

		public GoOverview()
		{
			AutoScroll = false;
		}

		public float BoundingHandlePenWidth { get; set; } = 2;

		public GoView Observed
		{
			get { return observed; }
			set
			{
				if (observed != null)
					observed.Paint -= ObservedPainted;
				observed = value;
				if (value != null)
					value.Paint += ObservedPainted;
				Invalidate();
			}
		}

		void ObservedPainted(object sender, PaintEventArgs e)
		{
			Invalidate();
		}

		public override GoDocument Document
		{
			get { return observed?.Document; }
			set { }
		}

		// the observed view's extent, drawn over the document
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (observed == null)
				return;
			PointF d = DocPosition;
			e.Graphics.ScaleTransform(DocScale, DocScale);
			e.Graphics.TranslateTransform(-d.X, -d.Y);
			RectangleF r = observed.DocExtent;
			using (Pen p = new Pen(PrimarySelectionColor, BoundingHandlePenWidth))
				e.Graphics.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (observed == null || e.Button != MouseButtons.Left)
				return;
			SizeF s = observed.DocExtent.Size;
			PointF p = ConvertViewToDoc(e.Location);
			observed.DocPosition = new PointF(p.X - s.Width / 2, p.Y - s.Height / 2);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
		}
	}
}
