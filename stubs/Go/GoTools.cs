// Stand-in for Northwoods Go (Northwoods.Go): the mouse tools of a view. The tool manager selects,
// clicks, double-clicks and context-clicks objects and, once the mouse is dragged, hands over to the
// dragging tool (moves the selection), the linking tool (draws a new link between two ports, or
// moves an end of a selected link to another port) or the rubber band (selects what it encloses).

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
	public class GoInputEventArgs : EventArgs
	{
		internal GoInputEventArgs(MouseEventArgs e, PointF docPoint, Keys modifiers)
		{
			MouseEventArgs = e;
			ViewPoint = e.Location;
			DocPoint = docPoint;
			Buttons = e.Button;
			Delta = e.Delta;
			Modifiers = modifiers;
			DoubleClick = e.Clicks > 1;
		}

		public MouseEventArgs MouseEventArgs { get; }
		public Point ViewPoint { get; }
		public PointF DocPoint { get; }
		public MouseButtons Buttons { get; }
		public int Delta { get; }
		public Keys Modifiers { get; }
		public bool DoubleClick { get; }
	}

	public class GoTool
	{
		public GoTool(GoView view)
		{
			View = view;
		}

		public GoView View { get; }
		public GoInputEventArgs LastInput => View.LastInput;
		public GoObject CurrentObject { get; set; }

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void DoMouseDown()
		{
		}

		public virtual void DoMouseMove()
		{
		}

		public virtual void DoMouseUp()
		{
			StopTool();
		}

		// the wheel scrolls
		public virtual void DoMouseWheel()
		{
			PointF d = View.DocPosition;
			View.DocPosition = new PointF(d.X, d.Y - LastInput.Delta / View.DocScale);
		}

		public void StopTool()
		{
			if (View.Tool == this)
				View.Tool = null;
		}

		internal static GoObject SelectableOf(GoObject o)
		{
			while (o != null && !o.Selectable)
				o = o.Parent;
			return o;
		}
	}

	public class GoToolManager : GoTool
	{
		public GoToolManager(GoView view) : base(view)
		{
		}

		// Picks the object under the mouse (CurrentObject) and selects it: Control toggles it, Shift
		// adds it. A double click goes to the object and then to its parents until one handles it.
		public override void DoMouseDown()
		{
			GoInputEventArgs e = LastInput;
			CurrentObject = View.PickObject(e.DocPoint, false);
			if (e.DoubleClick)
			{
				for (GoObject o = CurrentObject; o != null; o = o.Parent)
					if (o.OnDoubleClick(e, View))
						break;
				return;
			}
			GoObject sel = SelectableOf(CurrentObject);
			GoSelection s = View.Selection;
			// on the end of a selected link the linking tool may start
			if (!View.AllowSelect || GoToolLinking.LinkEnd(View, e.DocPoint) != null)
				return;
			if (sel == null)
			{
				if (e.Modifiers == Keys.None)
					s.Clear();
			}
			else if ((e.Modifiers & Keys.Control) != 0 && e.Buttons == MouseButtons.Left)
			{
				if (s.Contains(sel))
					s.Remove(sel);
				else
					s.Add(sel);
			}
			else if (!s.Contains(sel))
			{
				if ((e.Modifiers & Keys.Shift) == 0)
					s.Clear();
				s.Add(sel);
			}
		}

		public override void DoMouseMove()
		{
			GoInputEventArgs e = LastInput, f = View.FirstInput;
			if (e.Buttons != MouseButtons.Left || f == null || Math.Abs(e.ViewPoint.X - f.ViewPoint.X) + Math.Abs(e.ViewPoint.Y - f.ViewPoint.Y) < 4)
			{
				if (e.Buttons == MouseButtons.None)
					View.CursorName = "default";
				return;
			}
			GoPort p = CurrentObject as GoPort;
			GoObject sel = SelectableOf(CurrentObject);
			Type t = typeof(GoToolRubberBanding);
			if (View.AllowLink && (p != null && (p.IsValidFrom || p.IsValidTo) || GoToolLinking.LinkEnd(View, f.DocPoint) != null))
				t = typeof(GoToolLinking);
			else if (sel != null && View.Selection.Contains(sel))
				t = typeof(GoToolDragging);
			View.Tool = View.FindMouseTool(t);
			View.Tool.DoMouseMove();
		}

		// a click goes to the object under the mouse, then to its parents until one handles it
		public override void DoMouseUp()
		{
			GoInputEventArgs e = LastInput;
			for (GoObject o = CurrentObject; o != null && !e.DoubleClick; o = o.Parent)
				if (e.Buttons == MouseButtons.Right ? o.OnContextClick(e, View) : e.Buttons == MouseButtons.Left && o.OnSingleClick(e, View))
					break;
			CurrentObject = null;
		}
	}

	public class GoToolDragging : GoTool
	{
		GoSelection moving;
		PointF start, origin;

		public GoToolDragging(GoView view) : base(view)
		{
		}

		// The top-most objects of coll (none whose parent is in it too), nodes first, and the links
		// between them.
		public virtual GoSelection ComputeEffectiveSelection(IGoCollection coll, bool move)
		{
			GoCollection all = new GoCollection();
			foreach (GoObject o in coll)
				all.Add(o);
			GoSelection sel = new GoSelection(null);
			foreach (GoObject o in all)
				if (!(o is IGoLink) && !Inside(o.Parent, all))
					sel.Add(o);
			foreach (GoObject o in all)
				if (o is IGoLink && !Inside(o.Parent, all))
					sel.Add(o);
			foreach (GoObject o in sel.objs.ToArray())
				foreach (GoPort p in GoObject.PortsOf(o))
					foreach (IGoLink l in p.links)
						if (!Inside(l.GoObject, sel) && Inside(l.FromPort?.GoObject, sel) && Inside(l.ToPort?.GoObject, sel))
							sel.Add(l.GoObject);
			return sel;
		}

		// whether o or one of its parents is in c
		internal static bool Inside(GoObject o, GoCollection c)
		{
			for (; o != null; o = o.Parent)
				if (c.Contains(o))
					return true;
			return false;
		}

		public override void Start()
		{
			moving = ComputeEffectiveSelection(View.Selection, true);
			start = View.FirstInput.DocPoint;
			origin = moving.Primary == null ? start : moving.Primary.Location;
			View.StartTransaction();
		}

		public override void DoMouseMove()
		{
			View.DoAutoScroll(LastInput.ViewPoint);
			if (View.DragsRealtime)
				MoveTo(LastInput.DocPoint);
		}

		public override void DoMouseUp()
		{
			MoveTo(LastInput.DocPoint);
			StopTool();
		}

		public override void Stop()
		{
			View.FinishTransaction("Move");
		}

		// moves the selection so that its primary object's location follows the mouse, on the grid
		// when GridSnapDrag is set
		void MoveTo(PointF p)
		{
			GoObject primary = moving.Primary;
			if (primary == null)
				return;
			PointF to = new PointF(origin.X + p.X - start.X, origin.Y + p.Y - start.Y);
			if (View.GridSnapDrag != GoViewSnapStyle.None)
				to = View.SnapPoint(to);
			View.MoveObjects(moving, to.X - primary.Location.X, to.Y - primary.Location.Y);
		}
	}

	// Drags the view's document: moving the mouse moves the view over it.
	public class GoToolPanning : GoTool
	{
		Point last;

		public GoToolPanning(GoView view) : base(view)
		{
		}

		public override void Start()
		{
			last = LastInput.ViewPoint;
			View.CursorName = "move";
		}

		public override void DoMouseMove()
		{
			PointF d = View.DocPosition;
			SizeF s = View.ConvertViewToDoc(new Size(LastInput.ViewPoint.X - last.X, LastInput.ViewPoint.Y - last.Y));
			last = LastInput.ViewPoint;
			View.DocPosition = new PointF(d.X - s.Width, d.Y - s.Height);
		}

		public override void Stop()
		{
			View.CursorName = "default";
		}
	}

	class GoToolLinking : GoTool
	{
		GoPort from;
		// when an end of this link is being moved, and which
		IGoLink relink;
		bool relinkFrom;

		public GoToolLinking(GoView view) : base(view)
		{
		}

		// the end of a selected link near p, as the link and whether it is the from end
		internal static Tuple<IGoLink, bool> LinkEnd(GoView view, PointF p)
		{
			foreach (GoObject o in view.Selection)
			{
				IGoLink l = o as IGoLink;
				GoLink r = o as GoLink ?? (o as GoLabeledLink)?.RealLink;
				if (l == null || r == null || r.points.Count < 2)
					continue;
				float d = 6 / view.DocScale;
				foreach (bool atFrom in new bool[] { true, false })
				{
					PointF e = r.points[atFrom ? 0 : r.points.Count - 1];
					if (Math.Abs(e.X - p.X) <= d && Math.Abs(e.Y - p.Y) <= d)
						return Tuple.Create(l, atFrom);
				}
			}
			return null;
		}

		public override void Start()
		{
			PointF p = View.FirstInput.DocPoint;
			Tuple<IGoLink, bool> end = LinkEnd(View, p);
			relink = end?.Item1;
			relinkFrom = end != null && end.Item2;
			// a relinked link keeps its other end
			from = relink != null ? (GoPort)(relinkFrom ? relink.ToPort : relink.FromPort) : View.PickPort(p);
			View.Feedback = Draw;
		}

		void Draw(Graphics g)
		{
			if (from != null)
				using (Pen p = new Pen(Color.Gray, 1 / View.DocScale) { DashStyle = DashStyle.Dash })
					g.DrawLine(p, from.Center, LastInput.DocPoint);
		}

		public override void DoMouseMove()
		{
			View.DoAutoScroll(LastInput.ViewPoint);
			View.Invalidate();
		}

		// Links the two ports in the direction they allow; the view then raises OnLinkCreated or
		// OnLinkRelinked, and the link is selected.
		public override void DoMouseUp()
		{
			GoPort to = View.PickPort(LastInput.DocPoint);
			StopTool();
			if (from == null || to == null)
				return;
			IGoPort oldFrom = relink?.FromPort, oldTo = relink?.ToPort;
			// a relinked link's own ports do not count against it
			if (relink != null)
				relink.FromPort = relink.ToPort = null;
			GoPort a = relink != null && relinkFrom ? to : from, b = a == from ? to : from;
			bool ok = a.IsValidLink(b);
			if (!ok && relink == null)
			{
				a = to;
				b = from;
				ok = a.IsValidLink(b);
			}
			if (relink != null)
			{
				relink.FromPort = oldFrom;
				relink.ToPort = oldTo;
			}
			if (!ok)
				return;
			View.StartTransaction();
			IGoLink l = relink ?? (IGoLink)Activator.CreateInstance(View.NewLinkClass);
			l.FromPort = a;
			l.ToPort = b;
			if (relink == null)
				View.Document.Add(l.GoObject);
			View.RaiseLinked(l.GoObject, relink != null);
			View.Selection.Select(l.GoObject);
			View.FinishTransaction(relink != null ? "Relink" : "New Link");
		}

		public override void Stop()
		{
			View.Feedback = null;
			View.Invalidate();
		}
	}

	class GoToolRubberBanding : GoTool
	{
		public GoToolRubberBanding(GoView view) : base(view)
		{
		}

		RectangleF Box
		{
			get
			{
				PointF a = View.FirstInput.DocPoint, b = LastInput.DocPoint;
				return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
			}
		}

		public override void Start()
		{
			View.Feedback = g =>
			{
				RectangleF r = Box;
				using (Pen p = new Pen(Color.Gray, 1 / View.DocScale) { DashStyle = DashStyle.Dot })
					g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
			};
		}

		public override void DoMouseMove()
		{
			View.DoAutoScroll(LastInput.ViewPoint);
			View.Invalidate();
		}

		// selects the top-level objects inside the box; Shift or Control adds them to the selection
		public override void DoMouseUp()
		{
			RectangleF r = Box;
			StopTool();
			if (!View.AllowSelect)
				return;
			if ((LastInput.Modifiers & (Keys.Shift | Keys.Control)) == 0)
				View.Selection.Clear();
			foreach (GoObject o in View.Document.GetEnumerator())
				if (o.Selectable && o.CanView() && r.Contains(o.Bounds))
					View.Selection.Add(o);
		}

		public override void Stop()
		{
			View.Feedback = null;
			View.Invalidate();
		}
	}
}
