// Stand-in for Northwoods Go (Northwoods.Go): links. A link runs from its FromPort's FromSpot to its
// ToPort's ToSpot, straight or in right angles with end segments; it is computed again whenever a
// port moves, and may end in an arrow. A labeled link holds a real link and a label at its start.

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Northwoods.Go
{
	public enum GoStrokeStyle
	{
		Line,
		RoundedLineWithJumpOvers
	}

	public enum GoLinkAdjustingStyle
	{
		Calculate,
		End
	}

	public class GoLink : GoShape, IGoLink
	{
		internal const int ChangedFromPort = 1301, ChangedToPort = 1302;
		internal List<PointF> points = new List<PointF>();
		GoPort from, to;

		/// <summary>
		/// Paint never reads Style in this stub and always draws straight segments, so
		/// RoundedLineWithJumpOvers gives no rounded corners and no jump-overs, unlike Northwoods
		/// Go, which draws both for that style.
		/// </summary>
		public GoStrokeStyle Style { get; set; }
		/// <summary>
		/// AdjustingStyle is stored but never read in this stub: each port change rebuilds the
		/// whole route in CalculateStroke, whatever the value.
		/// </summary>
		public GoLinkAdjustingStyle AdjustingStyle { get; set; }
		public bool Orthogonal { get; set; }
		// routes around the two end nodes when the link has to turn back
		public bool AvoidsNodes { get; set; }
		public bool ToArrow { get; set; }
		public bool ToArrowFilled { get; set; }
		public float ToArrowLength { get; set; } = 10;
		public float ToArrowShaftLength { get; set; } = 8;
		public bool Highlight { get; set; }
		public Pen HighlightPen { get; set; }

		public GoObject GoObject => this;

		public IGoPort FromPort
		{
			get { return from; }
			set { SetPort(true, value as GoPort); }
		}

		public IGoPort ToPort
		{
			get { return to; }
			set { SetPort(false, value as GoPort); }
		}

		public IGoNode FromNode => from?.ParentNode as IGoNode;
		public IGoNode ToNode => to?.ParentNode as IGoNode;

		// the link the ports know: a labeled link when this is its real link
		IGoLink Owner => Parent as GoLabeledLink ?? (IGoLink)this;

		void SetPort(bool isFrom, GoPort p)
		{
			GoPort old = isFrom ? from : to;
			if (old == p)
				return;
			IGoLink owner = Owner;
			if (old != null && (isFrom ? to : from) != old)
				old.links.Remove(owner);
			if (isFrom)
				from = p;
			else
				to = p;
			if (p != null && !p.links.Contains(owner))
				p.links.Add(owner);
			Changed(isFrom ? ChangedFromPort : ChangedToPort, 0, old, NullRect, 0, p, NullRect);
			owner.OnPortChanged(p ?? old, isFrom ? ChangedFromPort : ChangedToPort, 0, old, NullRect, 0, p, NullRect);
		}

		public override void ChangeValue(GoChangedEventArgs e, bool undo)
		{
			if (e.SubHint == ChangedFromPort)
				FromPort = (IGoPort)e.GetValue(undo);
			else if (e.SubHint == ChangedToPort)
				ToPort = (IGoPort)e.GetValue(undo);
			else
				base.ChangeValue(e, undo);
		}

		public virtual void OnPortChanged(IGoPort port, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
			CalculateStroke();
		}

		public void ClearPoints()
		{
			points.Clear();
			FitPoints();
		}

		public void CalculateStroke()
		{
			points.Clear();
			if (from != null && to != null)
			{
				PointF a = SpotPoint(from.Bounds, from.FromSpot), b = SpotPoint(to.Bounds, to.ToSpot);
				points.Add(a);
				if (Orthogonal)
					Route(a, b);
				points.Add(b);
				// drop points that lie on the line through their neighbours
				for (int i = points.Count - 2; i > 0; i--)
				{
					PointF p = points[i - 1], q = points[i], r = points[i + 1];
					if ((q.X - p.X) * (r.Y - q.Y) == (q.Y - p.Y) * (r.X - q.X))
						points.RemoveAt(i);
				}
			}
			FitPoints();
			Parent?.ChildChanged(this);
		}

		/// <summary>
		/// With AvoidsNodes set, this stub only steers around the avoidable rectangles of the
		/// link's own two end nodes, while Northwoods Go routes around the other avoidable nodes of
		/// the document as well.
		/// </summary>
		void Route(PointF a, PointF b)
		{
			PointF da = Direction(from.FromSpot), db = Direction(to.ToSpot);
			PointF a1 = new PointF(a.X + da.X * from.EndSegmentLength, a.Y + da.Y * from.EndSegmentLength);
			PointF b1 = new PointF(b.X + db.X * to.EndSegmentLength, b.Y + db.Y * to.EndSegmentLength);
			points.Add(a1);
			if (da.X == 0)
			{
				if (AvoidsNodes && da.Y * (b1.Y - a1.Y) < 0)
				{
					float x = Math.Max(Avoided(from).Right, Avoided(to).Right) + from.EndSegmentLength;
					points.Add(new PointF(x, a1.Y));
					points.Add(new PointF(x, b1.Y));
				}
				else
				{
					points.Add(new PointF(a1.X, (a1.Y + b1.Y) / 2));
					points.Add(new PointF(b1.X, (a1.Y + b1.Y) / 2));
				}
			}
			else if (AvoidsNodes && da.X * (b1.X - a1.X) < 0)
			{
				float y = Math.Max(Avoided(from).Bottom, Avoided(to).Bottom) + from.EndSegmentLength;
				points.Add(new PointF(a1.X, y));
				points.Add(new PointF(b1.X, y));
			}
			else
			{
				points.Add(new PointF((a1.X + b1.X) / 2, a1.Y));
				points.Add(new PointF((a1.X + b1.X) / 2, b1.Y));
			}
			points.Add(b1);
		}

		static PointF Direction(int spot)
		{
			switch (spot)
			{
				case MiddleTop: return new PointF(0, -1);
				case MiddleBottom: return new PointF(0, 1);
				case MiddleLeft: return new PointF(-1, 0);
				case MiddleRight: return new PointF(1, 0);
			}
			return PointF.Empty;
		}

		RectangleF Avoided(GoPort p)
		{
			GoObject n = p.ParentNode ?? p;
			return Document?.GetAvoidableRectangle(n) ?? n.Bounds;
		}

		// the bounds enclose the points, the pen and the arrow
		void FitPoints()
		{
			if (points.Count == 0)
				return;
			float minX = points[0].X, minY = points[0].Y, maxX = minX, maxY = minY;
			foreach (PointF p in points)
			{
				minX = Math.Min(minX, p.X);
				minY = Math.Min(minY, p.Y);
				maxX = Math.Max(maxX, p.X);
				maxY = Math.Max(maxY, p.Y);
			}
			float m = (Pen == null ? 1 : Pen.Width) + (ToArrow ? ToArrowLength : 0);
			SetBounds(RectangleF.FromLTRB(minX - m, minY - m, maxX + m, maxY + m), false);
		}

		// a link between two ports stays between them; a loose one moves
		internal override void OnBoundsChanged(RectangleF old)
		{
			if (from != null && to != null)
			{
				CalculateStroke();
				return;
			}
			for (int i = 0; i < points.Count; i++)
				points[i] = new PointF(points[i].X + Bounds.X - old.X, points[i].Y + Bounds.Y - old.Y);
		}

		internal override bool ContainsPoint(PointF p)
		{
			float d = (Pen == null ? 1 : Pen.Width) / 2 + 3;
			for (int i = 1; i < points.Count; i++)
			{
				PointF a = points[i - 1], b = points[i];
				float dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
				float t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
				float ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
				if (ex * ex + ey * ey <= d * d)
					return true;
			}
			return false;
		}

		public override void Paint(Graphics g, GoView view)
		{
			int n = points.Count;
			if (n < 2)
				return;
			PointF[] pts = points.ToArray();
			PointF end = pts[n - 1], prev = pts[n - 2];
			float len = (float)Math.Sqrt((end.X - prev.X) * (end.X - prev.X) + (end.Y - prev.Y) * (end.Y - prev.Y));
			bool arrow = ToArrow && len > 0;
			float ux = arrow ? (end.X - prev.X) / len : 0, uy = arrow ? (end.Y - prev.Y) / len : 0;
			// the line ends where the arrow's shaft meets it
			pts[n - 1] = new PointF(end.X - ux * ToArrowShaftLength, end.Y - uy * ToArrowShaftLength);
			if (Highlight && HighlightPen != null)
				g.DrawLines(HighlightPen, pts);
			if (Pen != null)
				g.DrawLines(Pen, pts);
			if (!arrow)
				return;
			float l = ToArrowLength, w = ToArrowLength * 0.6f;
			PointF[] head =
			{
				end,
				new PointF(end.X - ux * l - uy * w, end.Y - uy * l + ux * w),
				pts[n - 1],
				new PointF(end.X - ux * l + uy * w, end.Y - uy * l - ux * w)
			};
			if (ToArrowFilled)
				using (Brush b = Brush == null ? new SolidBrush(PenColor) : null)
					g.FillPolygon(Brush ?? b, head);
			else if (Pen != null)
				g.DrawPolygon(Pen, head);
		}

		public override GoObject CopyObject(GoCopyDictionary env)
		{
			GoLink c = (GoLink)base.CopyObject(env);
			c.points = new List<PointF>(points);
			c.from = c.to = null;
			return c;
		}
	}

	public class GoLabeledLink : GoGroup, IGoLink
	{
		GoObject fromLabel;

		public GoLabeledLink()
		{
			RealLink = new GoLink();
			RealLink.Selectable = false;
			Add(RealLink);
		}

		public GoLink RealLink { get; private set; }
		public GoObject GoObject => this;

		public GoObject FromLabel
		{
			get { return fromLabel; }
			set
			{
				if (fromLabel != null)
					Remove(fromLabel);
				fromLabel = value;
				if (value != null)
					Add(value);
			}
		}

		public IGoPort FromPort
		{
			get { return RealLink.FromPort; }
			set { RealLink.FromPort = value; }
		}

		public IGoPort ToPort
		{
			get { return RealLink.ToPort; }
			set { RealLink.ToPort = value; }
		}

		public IGoNode FromNode => RealLink.FromNode;
		public IGoNode ToNode => RealLink.ToNode;

		public GoStrokeStyle Style
		{
			get { return RealLink.Style; }
			set { RealLink.Style = value; }
		}

		public GoLinkAdjustingStyle AdjustingStyle
		{
			get { return RealLink.AdjustingStyle; }
			set { RealLink.AdjustingStyle = value; }
		}

		public bool Orthogonal
		{
			get { return RealLink.Orthogonal; }
			set { RealLink.Orthogonal = value; }
		}

		public bool AvoidsNodes
		{
			get { return RealLink.AvoidsNodes; }
			set { RealLink.AvoidsNodes = value; }
		}

		public bool ToArrow
		{
			get { return RealLink.ToArrow; }
			set { RealLink.ToArrow = value; }
		}

		public bool ToArrowFilled
		{
			get { return RealLink.ToArrowFilled; }
			set { RealLink.ToArrowFilled = value; }
		}

		public float ToArrowLength
		{
			get { return RealLink.ToArrowLength; }
			set { RealLink.ToArrowLength = value; }
		}

		public float ToArrowShaftLength
		{
			get { return RealLink.ToArrowShaftLength; }
			set { RealLink.ToArrowShaftLength = value; }
		}

		public Brush Brush
		{
			get { return RealLink.Brush; }
			set { RealLink.Brush = value; }
		}

		public Pen Pen
		{
			get { return RealLink.Pen; }
			set { RealLink.Pen = value; }
		}

		public virtual void OnPortChanged(IGoPort port, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
			RealLink.CalculateStroke();
		}

		public override void LayoutChildren(GoObject childchanged)
		{
			List<PointF> p = RealLink.points;
			if (fromLabel != null && p.Count >= 2)
				PositionEndLabel(fromLabel, false, p[0], p[1], p[Math.Min(2, p.Count - 1)]);
		}

		// a is the end of the link, b and c the next points along it; the label goes beside the
		// first segment, on the side the link heads to
		protected virtual void PositionEndLabel(GoObject lab, bool atEnd, PointF a, PointF b, PointF c)
		{
			lab.Position = new PointF(c.X >= a.X ? a.X + 12 : a.X - 12 - lab.Width, a.Y + 4);
		}

		internal override void OnBoundsChanged(RectangleF old)
		{
			MoveChildren(old, false);
			bounds = ComputeBounds();
		}

		internal override bool ContainsPoint(PointF p)
		{
			return RealLink.ContainsPoint(p);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoLabeledLink l = (GoLabeledLink)newgroup;
			l.RealLink = (GoLink)env[RealLink];
			l.fromLabel = fromLabel == null ? null : (GoObject)env[fromLabel];
		}
	}
}
