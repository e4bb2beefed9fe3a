// Stand-in for Northwoods Go (Northwoods.Go), the diagram library: the object model. An object has
// bounds and sits in a group or in a document layer; its changes go to its observers and to its
// document, which repaints the views and records them for undo.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Northwoods.Go
{
	public interface IGoCollection : IEnumerable
	{
		int Count { get; }
	}

	public interface IGoGraphPart
	{
		GoObject GoObject { get; }
	}

	public interface IGoNode : IGoGraphPart
	{
		GoNodeNodeEnumerator Sources { get; }
		GoNodeNodeEnumerator Destinations { get; }
	}

	public interface IGoPort : IGoGraphPart
	{
	}

	public interface IGoLink : IGoGraphPart
	{
		IGoPort FromPort { get; set; }
		IGoPort ToPort { get; set; }
		IGoNode FromNode { get; }
		IGoNode ToNode { get; }
		void OnPortChanged(IGoPort port, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect);
	}

	public class GoObject
	{
		// Spots name a point of a rectangle; SpotPoint turns them into coordinates.
		internal const int Middle = 1, TopLeft = 2, TopRight = 4, BottomRight = 8, BottomLeft = 16;
		public const int MiddleTop = 32, MiddleRight = 64, MiddleBottom = 128, MiddleLeft = 256;
		internal const int ChangedBounds = 1001, ChangedVisible = 1002, ChangedParent = 1003;
		public static readonly RectangleF NullRect = new RectangleF();

		internal RectangleF bounds = new RectangleF(0, 0, 10, 10);
		// the GoGroup or GoLayer that holds this object
		internal object container;
		List<GoObject> observers;
		bool visible = true;

		public int PartID { get; set; } = -1;
		public bool Selectable { get; set; } = true;
		public bool Deletable { get; set; } = true;
		public bool Editable { get; set; }
		public bool Resizable { get; set; } = true;
		public bool Reshapable { get; set; } = true;
		public bool AutoRescales { get; set; } = true;

		public RectangleF Bounds
		{
			get { return bounds; }
			set { SetBounds(value, true); }
		}

		public PointF Position
		{
			get { return bounds.Location; }
			set { Bounds = new RectangleF(value, bounds.Size); }
		}

		public virtual PointF Location
		{
			get { return Position; }
			set { Position = value; }
		}

		public PointF Center
		{
			get { return new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2); }
			set { Position = new PointF(value.X - bounds.Width / 2, value.Y - bounds.Height / 2); }
		}

		public SizeF Size
		{
			get { return bounds.Size; }
			set { Bounds = new RectangleF(bounds.Location, value); }
		}

		public float Width
		{
			get { return bounds.Width; }
			set { Size = new SizeF(value, bounds.Height); }
		}

		public float Height
		{
			get { return bounds.Height; }
			set { Size = new SizeF(bounds.Width, value); }
		}

		public float Left => bounds.X;

		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value)
					return;
				visible = value;
				Changed(ChangedVisible, 0, !value, NullRect, 0, value, NullRect);
				if (Parent != null)
					Parent.ChildChanged(this);
			}
		}

		public GoGroup Parent => container as GoGroup;

		// the nearest node at or above this object, so a port's node
		public GoObject ParentNode
		{
			get
			{
				GoObject o = this;
				while (o != null && !(o is IGoNode))
					o = o.Parent;
				return o;
			}
		}

		public GoLayer Layer
		{
			get
			{
				GoObject o = this;
				while (o.Parent != null)
					o = o.Parent;
				return o.container as GoLayer;
			}
		}

		public GoDocument Document => Layer?.Document;

		/// <summary>
		/// In this stub SelectionObject always returns this object and cannot be overridden; in
		/// Northwoods Go it is virtual, so a node can name one of its parts as the object that
		/// shows selection.
		/// </summary>
		public GoObject SelectionObject => this;

		public bool CanView()
		{
			return visible && (Parent == null || Parent.CanView());
		}

		/// <summary>
		/// This stub's CanEdit only reads Editable; in Northwoods Go the object's layer and
		/// document must also allow editing.
		/// </summary>
		public bool CanEdit()
		{
			return Editable;
		}

		internal void SetBounds(RectangleF value, bool moveChildren)
		{
			RectangleF old = bounds;
			if (old == value)
				return;
			bounds = value;
			if (moveChildren)
				OnBoundsChanged(old);
			if (old == bounds)
				return;
			Changed(ChangedBounds, 0, null, old, 0, null, bounds);
			if (Parent != null)
				Parent.ChildChanged(this);
		}

		// Runs when someone sets the bounds: groups carry their children along, ports their links.
		internal virtual void OnBoundsChanged(RectangleF old)
		{
		}

		public void AddObserver(GoObject obj)
		{
			if (observers == null)
				observers = new List<GoObject>();
			if (!observers.Contains(obj))
				observers.Add(obj);
		}

		protected virtual void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
		}

		public void Changed(int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
			GoDocument doc = Document;
			if (doc != null)
				doc.RaiseChanged(new GoChangedEventArgs(GoDocument.ChangedObject, subhint, this, oldI, oldVal, oldRect, newI, newVal, newRect));
			if (observers != null)
				foreach (GoObject o in observers.ToArray())
					o.OnObservedChanged(this, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
		}

		// Undo and redo: puts back the old or the new value of a recorded change.
		public virtual void ChangeValue(GoChangedEventArgs e, bool undo)
		{
			switch (e.SubHint)
			{
				case ChangedBounds:
					Bounds = e.GetRect(undo);
					break;
				case ChangedVisible:
					Visible = (bool)e.GetValue(undo);
					break;
				case ChangedParent:
					MoveTo(e.GetValue(undo), e.GetInt(undo));
					break;
			}
		}

		public void InvalidateViews()
		{
			Document?.RaiseChanged(new GoChangedEventArgs(GoDocument.RepaintAll, 0, this, 0, null, NullRect, 0, null, NullRect));
		}

		// Takes this object out of its container and puts it into another one (a group, a layer, or
		// none). The document hears of it as an insertion, a removal or a move.
		internal void MoveTo(object dest, int index)
		{
			object old = container;
			if (old == dest)
				return;
			GoDocument oldDoc = Document;
			int oldIndex = -1;
			if (old != null)
			{
				List<GoObject> l = ListOf(old);
				oldIndex = l.IndexOf(this);
				l.RemoveAt(oldIndex);
			}
			container = dest;
			int newIndex = -1;
			if (dest != null)
			{
				List<GoObject> l = ListOf(dest);
				newIndex = index < 0 || index > l.Count ? l.Count : index;
				l.Insert(newIndex, this);
			}
			GoDocument newDoc = Document;
			if (oldDoc != null && oldDoc != newDoc)
				oldDoc.RaiseChanged(new GoChangedEventArgs(GoDocument.RemovedObject, ChangedParent, this, oldIndex, old, NullRect, newIndex, dest, NullRect));
			if (newDoc != null)
				newDoc.RaiseChanged(new GoChangedEventArgs(newDoc == oldDoc ? GoDocument.ChangedObject : GoDocument.InsertedObject, ChangedParent, this, oldIndex, old, NullRect, newIndex, dest, NullRect));
			(old as GoGroup)?.ChildChanged(null);
			(dest as GoGroup)?.ChildChanged(this);
		}

		static List<GoObject> ListOf(object c)
		{
			GoGroup g = c as GoGroup;
			return g != null ? g.objs : ((GoLayer)c).objs;
		}

		// Removing an object for good also removes the links at its ports; a link leaves its ports.
		internal void Delete()
		{
			IGoLink l = this as IGoLink;
			if (l != null)
			{
				l.FromPort = null;
				l.ToPort = null;
			}
			else
				foreach (GoPort p in PortsOf(this))
					foreach (IGoLink pl in p.links.ToArray())
						pl.GoObject.Remove();
			MoveTo(null, -1);
		}

		public void Remove()
		{
			if (Parent != null)
				Parent.Remove(this);
			else
				(container as GoLayer)?.Remove(this);
		}

		internal static IEnumerable<GoPort> PortsOf(GoObject o)
		{
			if (o is GoPort)
				yield return (GoPort)o;
			GoGroup g = o as GoGroup;
			if (g != null)
				foreach (GoObject c in g.objs.ToArray())
					foreach (GoPort p in PortsOf(c))
						yield return p;
		}

		internal static PointF SpotPoint(RectangleF r, int spot)
		{
			float fx = (spot & (TopLeft | MiddleLeft | BottomLeft)) != 0 ? 0 : (spot & (TopRight | MiddleRight | BottomRight)) != 0 ? 1 : 0.5f;
			float fy = (spot & (TopLeft | MiddleTop | TopRight)) != 0 ? 0 : (spot & (BottomLeft | MiddleBottom | BottomRight)) != 0 ? 1 : 0.5f;
			return new PointF(r.X + fx * r.Width, r.Y + fy * r.Height);
		}

		public static GoObject FindCommonParent(GoObject a, GoObject b)
		{
			for (GoObject x = a; x != null; x = x.Parent)
				for (GoObject y = b; y != null; y = y.Parent)
					if (x == y)
						return x;
			return null;
		}

		public virtual void Paint(Graphics g, GoView view)
		{
		}

		internal virtual bool ContainsPoint(PointF p)
		{
			return bounds.Contains(p);
		}

		// The deepest visible object at p (with selectableOnly, the deepest selectable one).
		public virtual GoObject Pick(PointF p, bool selectableOnly)
		{
			return CanView() && ContainsPoint(p) && (!selectableOnly || Selectable) ? this : null;
		}

		public virtual bool OnSingleClick(GoInputEventArgs evt, GoView view)
		{
			return false;
		}

		public virtual bool OnDoubleClick(GoInputEventArgs evt, GoView view)
		{
			return false;
		}

		public virtual bool OnContextClick(GoInputEventArgs evt, GoView view)
		{
			return false;
		}

		public virtual string GetToolTip(GoView view)
		{
			return null;
		}

		// A copy is put into env under this object as key; groups copy their children after
		// themselves, so a child's observers (its group) are found in env.
		public virtual GoObject CopyObject(GoCopyDictionary env)
		{
			GoObject c = (GoObject)MemberwiseClone();
			env[this] = c;
			c.container = null;
			c.observers = null;
			if (observers != null)
				foreach (GoObject o in observers)
					if (env[o] != null)
						c.AddObserver((GoObject)env[o]);
			return c;
		}
	}

	public class GoGroup : GoObject, IGoCollection
	{
		internal List<GoObject> objs = new List<GoObject>();
		// set while this group lays out or moves its children, whose changes it then ignores
		internal bool busy;

		public int Count => objs.Count;

		public IEnumerator GetEnumerator()
		{
			return objs.ToArray().GetEnumerator();
		}

		public void Add(GoObject obj)
		{
			obj.MoveTo(this, -1);
		}

		// before == null puts obj first, so it is painted beneath the others
		public void InsertBefore(GoObject before, GoObject obj)
		{
			obj.MoveTo(this, before == null ? 0 : objs.IndexOf(before));
		}

		public virtual void Remove(GoObject obj)
		{
			if (obj.container == this)
				obj.Delete();
		}

		public virtual void LayoutChildren(GoObject childchanged)
		{
		}

		internal void ChildChanged(GoObject child)
		{
			if (busy)
				return;
			busy = true;
			LayoutChildren(child);
			busy = false;
			UpdateBounds();
		}

		internal void UpdateBounds()
		{
			SetBounds(ComputeBounds(), false);
		}

		internal virtual RectangleF ComputeBounds()
		{
			RectangleF r = Bounds;
			bool first = true;
			foreach (GoObject o in objs)
				if (o.Visible)
				{
					r = first ? o.Bounds : RectangleF.Union(r, o.Bounds);
					first = false;
				}
			return r;
		}

		internal override void OnBoundsChanged(RectangleF old)
		{
			MoveChildren(old, true);
			bounds = ComputeBounds();
		}

		// Carries the children from old to the present bounds, scaled when scale is set.
		internal void MoveChildren(RectangleF old, bool scale)
		{
			bool b = busy;
			busy = true;
			RectangleF r = Bounds;
			float sx = scale && old.Width > 0 ? r.Width / old.Width : 1;
			float sy = scale && old.Height > 0 ? r.Height / old.Height : 1;
			foreach (GoObject o in objs.ToArray())
			{
				RectangleF c = o.Bounds;
				PointF p = new PointF(r.X + (c.X - old.X) * sx, r.Y + (c.Y - old.Y) * sy);
				o.Bounds = o.AutoRescales ? new RectangleF(p.X, p.Y, c.Width * sx, c.Height * sy) : new RectangleF(p, c.Size);
			}
			LayoutChildren(null);
			busy = b;
		}

		protected void RescaleChildren(RectangleF prevRect)
		{
			MoveChildren(prevRect, true);
			UpdateBounds();
		}

		public override void Paint(Graphics g, GoView view)
		{
			foreach (GoObject o in objs)
				if (o.Visible)
					o.Paint(g, view);
		}

		public override GoObject Pick(PointF p, bool selectableOnly)
		{
			if (!CanView() || !Bounds.Contains(p))
				return null;
			for (int i = objs.Count - 1; i >= 0; i--)
			{
				GoObject o = objs[i].Pick(p, selectableOnly);
				if (o != null)
					return o;
			}
			return base.Pick(p, selectableOnly);
		}

		public override GoObject CopyObject(GoCopyDictionary env)
		{
			GoGroup g = (GoGroup)base.CopyObject(env);
			g.objs = new List<GoObject>();
			CopyChildren(g, env);
			return g;
		}

		internal static T Copied<T>(GoCopyDictionary env, T obj) where T : GoObject
		{
			return obj == null ? null : (T)env[obj];
		}

		protected virtual void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			foreach (GoObject o in objs)
			{
				GoObject c = o.CopyObject(env);
				c.container = newgroup;
				newgroup.objs.Add(c);
			}
		}
	}

	public class GoCollection : IGoCollection
	{
		internal List<GoObject> objs = new List<GoObject>();

		public int Count => objs.Count;
		public bool IsEmpty => objs.Count == 0;

		public bool Contains(GoObject obj)
		{
			return objs.Contains(obj);
		}

		public virtual void Add(GoObject obj)
		{
			if (obj != null && !objs.Contains(obj))
				objs.Add(obj);
		}

		public virtual void Remove(GoObject obj)
		{
			objs.Remove(obj);
		}

		public void Clear()
		{
			foreach (GoObject o in objs.ToArray())
				Remove(o);
		}

		public IEnumerator GetEnumerator()
		{
			return objs.ToArray().GetEnumerator();
		}
	}

	// The selection of a view: the first object is the primary one; the view hears of each change.
	public class GoSelection : GoCollection
	{
		readonly GoView view;

		public GoSelection(GoView view)
		{
			this.view = view;
		}

		public GoObject Primary => objs.Count > 0 ? objs[0] : null;

		public override void Add(GoObject obj)
		{
			if (obj == null || Contains(obj))
				return;
			base.Add(obj);
			view?.SelectionChanged(obj, true);
		}

		public override void Remove(GoObject obj)
		{
			if (!Contains(obj))
				return;
			base.Remove(obj);
			view?.SelectionChanged(obj, false);
		}

		public void Select(GoObject obj)
		{
			Clear();
			Add(obj);
		}
	}

	public class GoEnumerator<T> : IEnumerator, IEnumerable
	{
		readonly List<T> items;
		int i = -1;

		internal GoEnumerator(List<T> items)
		{
			this.items = items;
		}

		public T First => items.Count > 0 ? items[0] : default(T);
		public T Current => items[i];
		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			return ++i < items.Count;
		}

		public void Reset()
		{
			i = -1;
		}

		public GoEnumerator<T> GetEnumerator()
		{
			Reset();
			return this;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class GoNodeNodeEnumerator : GoEnumerator<IGoNode>
	{
		internal GoNodeNodeEnumerator(List<IGoNode> l) : base(l)
		{
		}
	}

	public class GoPortFilteredLinkEnumerator : GoEnumerator<IGoLink>
	{
		internal GoPortFilteredLinkEnumerator(List<IGoLink> l) : base(l)
		{
		}
	}

	public class GoLayerCollectionObjectEnumerator : GoEnumerator<GoObject>
	{
		internal GoLayerCollectionObjectEnumerator(List<GoObject> l) : base(l)
		{
		}
	}

	// Maps each copied object to its copy.
	public class GoCopyDictionary : Hashtable
	{
	}

	public class GoChangedEventArgs : EventArgs
	{
		readonly int oldI, newI;
		readonly object oldVal, newVal;
		readonly RectangleF oldRect, newRect;

		internal GoChangedEventArgs(int hint, int subhint, GoObject obj, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
			Hint = hint;
			SubHint = subhint;
			GoObject = obj;
			this.oldI = oldI;
			this.oldVal = oldVal;
			this.oldRect = oldRect;
			this.newI = newI;
			this.newVal = newVal;
			this.newRect = newRect;
		}

		public int Hint { get; }
		public int SubHint { get; }
		public GoObject GoObject { get; }

		public object GetValue(bool undo)
		{
			return undo ? oldVal : newVal;
		}

		internal int GetInt(bool undo)
		{
			return undo ? oldI : newI;
		}

		internal RectangleF GetRect(bool undo)
		{
			return undo ? oldRect : newRect;
		}
	}

	public class GoSelectionEventArgs : EventArgs
	{
		public GoSelectionEventArgs(GoObject obj)
		{
			GoObject = obj;
		}

		public GoObject GoObject { get; }
	}
}
