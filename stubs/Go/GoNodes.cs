// Stand-in for Northwoods Go (Northwoods.Go): nodes. A node is a group with ports; its sources and
// destinations are the nodes at the other ends of its ports' links. The node kinds lay out their
// parts: a column of items with side and end ports, a collapsible subgraph, a text in a box, a shape
// with a label, an icon with labels and port rows, and a balloon comment.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
	public class GoNode : GoGroup, IGoNode
	{
		public GoObject GoObject => this;
		public GoNodeNodeEnumerator Sources => Linked(false);
		public GoNodeNodeEnumerator Destinations => Linked(true);

		GoNodeNodeEnumerator Linked(bool destinations)
		{
			List<IGoNode> l = new List<IGoNode>();
			foreach (GoObject o in objs)
			{
				GoPort p = o as GoPort;
				if (p != null)
					foreach (IGoLink k in p.links)
					{
						IGoNode n = destinations ? (k.FromPort == p ? k.ToNode : null) : (k.ToPort == p ? k.FromNode : null);
						if (n != null && !l.Contains(n))
							l.Add(n);
					}
			}
			return new GoNodeNodeEnumerator(l);
		}
	}

	// The column of items of a multi-text node: background, lines between the items, border.
	public class GoListGroup : GoGroup
	{
		internal SizeF topLeftMargin, bottomRightMargin;

		public Brush Brush { get; set; } = Brushes.White;
		public Pen BorderPen { get; set; } = Pens.Black;
		public Pen LinePen { get; set; } = Pens.Gray;
		public SizeF Corner { get; set; }

		// a change of an item lays out the whole node again
		public override void LayoutChildren(GoObject childchanged)
		{
			Parent?.ChildChanged(this);
		}

		internal override RectangleF ComputeBounds()
		{
			RectangleF r = base.ComputeBounds();
			if (objs.Count == 0)
				return r;
			return RectangleF.FromLTRB(r.X - topLeftMargin.Width, r.Y - topLeftMargin.Height, r.Right + bottomRightMargin.Width, r.Bottom + bottomRightMargin.Height);
		}

		public override void Paint(Graphics g, GoView view)
		{
			RectangleF r = Bounds;
			using (GraphicsPath p = new GraphicsPath())
			{
				GoRoundedRectangle.AddRounded(p, r, Corner);
				if (Brush != null)
					g.FillPath(Brush, p);
				base.Paint(g, view);
				if (LinePen != null)
					for (int i = 1; i < objs.Count; i++)
						g.DrawLine(LinePen, r.X, objs[i].Bounds.Y, r.Right, objs[i].Bounds.Y);
				if (BorderPen != null)
					g.DrawPath(BorderPen, p);
			}
		}
	}

	// Items stacked in a list group, each ItemWidth wide, with an optional port on each side; a top
	// and a bottom port sit above and below the list.
	public class GoMultiTextNode : GoNode
	{
		GoListGroup list = new GoListGroup();
		List<GoObject> lefts = new List<GoObject>(), rights = new List<GoObject>();
		GoObject topPort, bottomPort;
		float itemWidth = 100;

		public GoMultiTextNode()
		{
			list.Selectable = false;
			Add(list);
			TopPort = CreateEndPort(true);
			BottomPort = CreateEndPort(false);
		}

		public GoListGroup ListGroup => list;
		public int ItemCount => list.Count;

		public GoObject TopPort
		{
			get { return topPort; }
			set { ReplacePort(ref topPort, value); }
		}

		public GoObject BottomPort
		{
			get { return bottomPort; }
			set { ReplacePort(ref bottomPort, value); }
		}

		void ReplacePort(ref GoObject port, GoObject value)
		{
			if (port != null)
				Remove(port);
			port = value;
			if (value != null)
				Add(value);
		}

		public float ItemWidth
		{
			get { return itemWidth; }
			set
			{
				itemWidth = value;
				if (busy)
					LayoutItems();
				else
					ChildChanged(null);
			}
		}

		public SizeF TopLeftMargin
		{
			get { return list.topLeftMargin; }
			set { list.topLeftMargin = value; ChildChanged(null); }
		}

		public SizeF BottomRightMargin
		{
			get { return list.bottomRightMargin; }
			set { list.bottomRightMargin = value; ChildChanged(null); }
		}

		public Brush Brush
		{
			get { return list.Brush; }
			set { list.Brush = value; }
		}

		public Pen BorderPen
		{
			get { return list.BorderPen; }
			set { list.BorderPen = value; }
		}

		public Pen LinePen
		{
			get { return list.LinePen; }
			set { list.LinePen = value; }
		}

		public SizeF Corner
		{
			get { return list.Corner; }
			set { list.Corner = value; }
		}

		public virtual GoObject CreateEndPort(bool top)
		{
			return new GoPort(top ? MiddleTop : MiddleBottom);
		}

		public virtual GoObject CreatePort(bool left, int idx)
		{
			return new GoPort(left ? MiddleLeft : MiddleRight);
		}

		public void AddItem(GoObject item, GoObject leftport = null, GoObject rightport = null)
		{
			lefts.Add(leftport);
			rights.Add(rightport);
			if (leftport != null)
				Add(leftport);
			if (rightport != null)
				Add(rightport);
			item.MoveTo(list, -1);
		}

		public void RemoveItem(int i)
		{
			GoObject l = lefts[i], r = rights[i];
			list.Remove(list.objs[i]);
			lefts.RemoveAt(i);
			rights.RemoveAt(i);
			if (l != null)
				Remove(l);
			if (r != null)
				Remove(r);
		}

		public GoObject GetItem(int i)
		{
			return list.objs[i];
		}

		public void SetItem(int i, GoObject obj)
		{
			list.Remove(list.objs[i]);
			obj.MoveTo(list, i);
		}

		public GoPort GetLeftPort(int i)
		{
			return i < lefts.Count ? lefts[i] as GoPort : null;
		}

		public GoPort GetRightPort(int i)
		{
			return i < rights.Count ? rights[i] as GoPort : null;
		}

		public override void LayoutChildren(GoObject childchanged)
		{
			LayoutItems();
		}

		void LayoutItems()
		{
			bool b = busy;
			busy = true;
			RectangleF lb = list.Bounds;
			float x = lb.X + list.topLeftMargin.Width, y = lb.Y + list.topLeftMargin.Height;
			foreach (GoObject it in list.objs.ToArray())
			{
				it.Bounds = new RectangleF(x, y, itemWidth, it.Height);
				y += it.Height;
			}
			list.UpdateBounds();
			lb = list.Bounds;
			float cx = lb.X + lb.Width / 2;
			for (int i = 0; i < list.Count; i++)
			{
				float cy = list.objs[i].Center.Y;
				if (lefts[i] != null)
					lefts[i].Position = new PointF(lb.X - lefts[i].Width, cy - lefts[i].Height / 2);
				if (rights[i] != null)
					rights[i].Position = new PointF(lb.Right, cy - rights[i].Height / 2);
			}
			if (topPort != null)
				topPort.Position = new PointF(cx - topPort.Width / 2, lb.Y - topPort.Height);
			if (bottomPort != null)
				bottomPort.Position = new PointF(cx - bottomPort.Width / 2, lb.Bottom);
			busy = b;
		}

		internal override void OnBoundsChanged(RectangleF old)
		{
			MoveChildren(old, false);
			bounds = ComputeBounds();
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoMultiTextNode n = (GoMultiTextNode)newgroup;
			n.lefts = lefts.ConvertAll(p => Copied(env, p));
			n.rights = rights.ConvertAll(p => Copied(env, p));
			n.topPort = Copied(env, topPort);
			n.bottomPort = Copied(env, bottomPort);
			n.list = Copied(env, list);
		}
	}

	// A group of member nodes and links under a label, with a handle that collapses (hides the
	// members) and expands it.
	public class GoSubGraph : GoNode
	{
		internal const int ChangedExpanded = 2001;
		bool expanded = true;

		public GoSubGraph()
		{
			Initializing = true;
			Handle = new GoSubGraphHandle();
			Label = new GoText { Selectable = false };
			Port = new GoPort { Visible = false };
			Add(Handle);
			Add(Label);
			Add(Port);
			Initializing = false;
		}

		public GoText Label { get; private set; }
		public GoObject Handle { get; private set; }
		public GoPort Port { get; private set; }
		public SizeF TopLeftMargin { get; set; } = new SizeF(4, 4);
		public SizeF BottomRightMargin { get; set; } = new SizeF(4, 4);
		public SizeF CollapsedTopLeftMargin { get; set; } = new SizeF(4, 4);
		public SizeF CollapsedBottomRightMargin { get; set; } = new SizeF(4, 4);
		public Pen BorderPen { get; set; } = Pens.Gray;
		public Color BackgroundColor { get; set; }
		public bool ResizesRealtime { get; set; }
		// where the label sits along the top of the members: left, middle or right
		public int LabelSpot { get; set; } = TopLeft;
		public bool Initializing { get; set; }
		public bool IsExpanded => expanded;

		/// <summary>
		/// This stub ignores reparentLinks and only adds each object of the collection to this
		/// group; in Northwoods Go that argument decides whether links connected to the added nodes
		/// are moved into the subgraph too.
		/// </summary>
		public void AddCollection(IGoCollection coll, bool reparentLinks)
		{
			foreach (GoObject o in coll)
				Add(o);
		}

		public void Expand()
		{
			SetExpanded(true);
		}

		public void Collapse()
		{
			SetExpanded(false);
		}

		void SetExpanded(bool value)
		{
			if (expanded == value)
				return;
			expanded = value;
			foreach (GoObject o in objs.ToArray())
				if (o != Label && o != Handle && o != Port)
					o.Visible = value;
			Changed(ChangedExpanded, 0, !value, NullRect, 0, value, NullRect);
			ChildChanged(null);
		}

		public override void ChangeValue(GoChangedEventArgs e, bool undo)
		{
			if (e.SubHint == ChangedExpanded)
				SetExpanded((bool)e.GetValue(undo));
			else
				base.ChangeValue(e, undo);
		}

		// The handle and the label go above the members, shown or not.
		public override void LayoutChildren(GoObject childchanged)
		{
			if (Initializing || Label == null)
				return;
			RectangleF m = RectangleF.Empty;
			foreach (GoObject o in objs)
				if (o != Label && o != Handle && o != Port)
					m = m.IsEmpty ? o.Bounds : RectangleF.Union(m, o.Bounds);
			if (m.IsEmpty)
				return;
			Handle.Position = new PointF(m.X, m.Y - Math.Max(Handle.Height, Label.Height) - 2);
			float fx = SpotPoint(new RectangleF(0, 0, 1, 1), LabelSpot).X;
			float left = m.X + Handle.Width + 2;
			Label.Position = new PointF(left + fx * Math.Max(0, m.Right - left - Label.Width), Handle.Position.Y);
		}

		internal override RectangleF ComputeBounds()
		{
			RectangleF r = base.ComputeBounds();
			SizeF tl = expanded ? TopLeftMargin : CollapsedTopLeftMargin, br = expanded ? BottomRightMargin : CollapsedBottomRightMargin;
			return RectangleF.FromLTRB(r.X - tl.Width, r.Y - tl.Height, r.Right + br.Width, r.Bottom + br.Height);
		}

		internal override void OnBoundsChanged(RectangleF old)
		{
			MoveChildren(old, false);
			bounds = ComputeBounds();
		}

		public override void Paint(Graphics g, GoView view)
		{
			if (BackgroundColor.A > 0)
				using (Brush b = new SolidBrush(BackgroundColor))
					g.FillRectangle(b, Bounds);
			if (BorderPen != null)
				g.DrawRectangle(BorderPen, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
			base.Paint(g, view);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoSubGraph s = (GoSubGraph)newgroup;
			s.Label = Copied(env, Label);
			s.Handle = Copied(env, Handle);
			s.Port = Copied(env, Port);
		}
	}

	// A click on the handle collapses or expands its subgraph; it shows - or +.
	class GoSubGraphHandle : GoShape
	{
		public GoSubGraphHandle()
		{
			Brush = Brushes.White;
			Selectable = false;
		}

		public override bool OnSingleClick(GoInputEventArgs evt, GoView view)
		{
			GoSubGraph s = (GoSubGraph)Parent;
			view.StartTransaction();
			if (s.IsExpanded)
				s.Collapse();
			else
				s.Expand();
			view.FinishTransaction(s.IsExpanded ? "Expand" : "Collapse");
			return true;
		}

		public override void Paint(Graphics g, GoView view)
		{
			base.Paint(g, view);
			RectangleF r = Bounds;
			PointF c = Center;
			g.DrawLine(Pen, r.X + 2, c.Y, r.Right - 2, c.Y);
			if (!((GoSubGraph)Parent).IsExpanded)
				g.DrawLine(Pen, c.X, r.Y + 2, c.X, r.Bottom - 2);
		}
	}

	// A text in a box, with a port at the middle of each side (as CreatePort makes them). The box
	// grows to its text; a box given another size centres the text in it.
	public class GoTextNode : GoNode
	{
		GoShape back = new GoShape { Selectable = false, Brush = Brushes.White };
		GoText label = new GoText { Selectable = false };

		public GoTextNode()
		{
			Add(back);
			Add(label);
			foreach (int spot in new int[] { MiddleTop, MiddleRight, MiddleBottom, MiddleLeft })
			{
				GoPort p = CreatePort(spot);
				if (p != null)
					Add(p);
			}
		}

		public GoText Label => label;
		public bool Shadowed { get; set; }

		public string Text
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public Pen Pen
		{
			get { return back.Pen; }
			set { back.Pen = value; }
		}

		public Brush Brush
		{
			get { return back.Brush; }
			set { back.Brush = value; }
		}

		protected virtual GoPort CreatePort(int spot)
		{
			return new GoPort(spot) { Size = new SizeF(6, 6) };
		}

		public override void LayoutChildren(GoObject childchanged)
		{
			if (childchanged == label)
				back.Bounds = RectangleF.Inflate(label.Bounds, 4, 2);
			else
				label.Center = back.Center;
			foreach (GoObject o in objs)
			{
				GoPort p = o as GoPort;
				if (p != null)
					p.Center = SpotPoint(back.Bounds, p.FromSpot);
			}
		}

		public override void Paint(Graphics g, GoView view)
		{
			if (Shadowed)
				using (Brush b = new SolidBrush(Color.FromArgb(60, Color.Black)))
					g.FillRectangle(b, back.Bounds.X + 4, back.Bounds.Y + 4, back.Width, back.Height);
			base.Paint(g, view);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoTextNode n = (GoTextNode)newgroup;
			n.back = Copied(env, back);
			n.label = Copied(env, label);
		}
	}

	public class GoBoxNode : GoTextNode
	{
	}

	// A round shape with one port over it and a label below.
	public class GoBasicNode : GoNode
	{
		public GoBasicNode()
		{
			Shape = new GoEllipse { Size = new SizeF(30, 30), Brush = Brushes.White, Selectable = false };
			Port = new GoPort { Size = new SizeF(30, 30), Style = GoPortStyle.None };
			Label = new GoText { Selectable = false };
			Add(Shape);
			Add(Port);
			Add(Label);
		}

		public GoShape Shape { get; private set; }
		public GoPort Port { get; private set; }
		public GoText Label { get; private set; }

		public string Text
		{
			get { return Label.Text; }
			set { Label.Text = value; }
		}

		public override void LayoutChildren(GoObject childchanged)
		{
			if (Label == null)
				return;
			Port.Bounds = Shape.Bounds;
			Label.Position = new PointF(Shape.Center.X - Label.Width / 2, Shape.Bounds.Bottom + 2);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoBasicNode n = (GoBasicNode)newgroup;
			n.Shape = Copied(env, Shape);
			n.Port = Copied(env, Port);
			n.Label = Copied(env, Label);
		}
	}

	// An icon from an image list with a label above and below it and rows of ports on its sides.
	public class GoGeneralNode : GoNode
	{
		GoShape icon = new GoShape { Selectable = false, Size = new SizeF(32, 32) };
		GoText top = new GoText { Selectable = false }, bottom = new GoText { Selectable = false };
		List<GoGeneralNodePort> lefts = new List<GoGeneralNodePort>(), rights = new List<GoGeneralNodePort>();
		Image image;

		public void Initialize(ImageList images, int index, string topText, string bottomText, int numLeftPorts, int numRightPorts)
		{
			if (images != null && index >= 0 && index < images.Images.Count)
			{
				image = images.Images[index];
				icon.Size = image.Size;
			}
			top.Text = topText;
			bottom.Text = bottomText;
			Add(icon);
			Add(top);
			Add(bottom);
			for (int i = 0; i < numLeftPorts + numRightPorts; i++)
			{
				GoGeneralNodePort p = new GoGeneralNodePort();
				p.FromSpot = p.ToSpot = i < numLeftPorts ? MiddleLeft : MiddleRight;
				(i < numLeftPorts ? lefts : rights).Add(p);
				Add(p);
			}
		}

		public GoGeneralNodePort GetLeftPort(int i)
		{
			return i < lefts.Count ? lefts[i] : null;
		}

		public GoGeneralNodePort GetRightPort(int i)
		{
			return i < rights.Count ? rights[i] : null;
		}

		public override void LayoutChildren(GoObject childchanged)
		{
			RectangleF r = icon.Bounds;
			top.Position = new PointF(r.X + r.Width / 2 - top.Width / 2, r.Y - top.Height);
			bottom.Position = new PointF(r.X + r.Width / 2 - bottom.Width / 2, r.Bottom);
			for (int i = 0; i < lefts.Count; i++)
				lefts[i].Position = new PointF(r.X - lefts[i].Width, r.Y + r.Height * (i + 1) / (lefts.Count + 1) - lefts[i].Height / 2);
			for (int i = 0; i < rights.Count; i++)
				rights[i].Position = new PointF(r.Right, r.Y + r.Height * (i + 1) / (rights.Count + 1) - rights[i].Height / 2);
		}

		public override void Paint(Graphics g, GoView view)
		{
			base.Paint(g, view);
			if (image != null)
				g.DrawImage(image, icon.Bounds);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoGeneralNode n = (GoGeneralNode)newgroup;
			n.icon = Copied(env, icon);
			n.top = Copied(env, top);
			n.bottom = Copied(env, bottom);
			n.lefts = lefts.ConvertAll(p => Copied(env, p));
			n.rights = rights.ConvertAll(p => Copied(env, p));
		}
	}

	// A comment in a rounded box that points at its anchor.
	public class GoBalloon : GoGroup
	{
		GoText label = new GoText { Selectable = false };
		GoObject anchor;

		public GoBalloon()
		{
			Add(label);
		}

		public string Text
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		// setting it places the balloon above and right of the anchor
		public GoObject Anchor
		{
			get { return anchor; }
			set
			{
				anchor = value;
				if (value != null)
					Position = new PointF(value.Bounds.Right + 20, value.Bounds.Y - Height - 10);
			}
		}

		internal override RectangleF ComputeBounds()
		{
			return RectangleF.Inflate(label.Bounds, 6, 4);
		}

		public override void Paint(Graphics g, GoView view)
		{
			RectangleF r = Bounds;
			using (GraphicsPath p = new GraphicsPath())
			{
				if (anchor != null)
				{
					PointF a = anchor.Center;
					p.AddPolygon(new PointF[] { new PointF(r.X + 8, r.Bottom - 1), a, new PointF(r.X + 20, r.Bottom - 1) });
				}
				GoRoundedRectangle.AddRounded(p, r, new SizeF(6, 6));
				p.FillMode = FillMode.Winding;
				g.FillPath(Brushes.LightYellow, p);
				g.DrawPath(Pens.Gray, p);
			}
			base.Paint(g, view);
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			base.CopyChildren(newgroup, env);
			GoBalloon b = (GoBalloon)newgroup;
			b.label = Copied(env, label);
			b.anchor = Copied(env, anchor) ?? anchor;
		}
	}
}
