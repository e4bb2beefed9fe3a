// Stand-in for Northwoods Go (Northwoods.Go): the document. It holds its objects in two layers (links
// beneath the rest), numbers its parts when asked to, raises a Changed event for each change, and
// hands the changes made inside a transaction to its undo manager as one undoable step.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Northwoods.Go
{
	public class GoLayer : IGoCollection
	{
		internal List<GoObject> objs = new List<GoObject>();

		internal GoLayer(GoDocument doc)
		{
			Document = doc;
		}

		public GoDocument Document { get; }
		public int Count => objs.Count;

		public IEnumerator GetEnumerator()
		{
			return objs.ToArray().GetEnumerator();
		}

		public void Add(GoObject obj)
		{
			obj.MoveTo(this, -1);
		}

		public void AddCollection(IGoCollection coll, bool reparentLinks)
		{
			foreach (GoObject o in coll)
				Add(o);
		}

		public void Remove(GoObject obj)
		{
			if (obj.container == this)
				obj.Delete();
		}
	}

	public class GoDocument : IGoCollection
	{
		// hints of the Changed event
		internal const int FinishedTransaction = 105, FinishedUndo = 108, FinishedRedo = 110, RepaintAll = 222;
		internal const int ChangedObject = 901, InsertedObject = 902, RemovedObject = 903;

		internal readonly GoLayer links, main;
		readonly Dictionary<int, GoObject> parts = new Dictionary<int, GoObject>();
		readonly List<GoObject> unnumbered = new List<GoObject>();
		int lastPartID;
		int level;
		GoUndoManager undoManager;

		public GoDocument()
		{
			links = new GoLayer(this);
			main = new GoLayer(this);
		}

		public event EventHandler<GoChangedEventArgs> Changed;

		public string Name { get; set; } = "";
		public object UserObject { get; set; }
		public Color PaperColor { get; set; }
		public SizeF Size { get; set; }
		// gives every node, port and link a PartID unique in this document
		public bool MaintainsPartID { get; set; }
		public GoLayer LinksLayer => links;
		public int Count => links.Count + main.Count;
		internal bool InTransaction => level > 0;

		public GoUndoManager UndoManager
		{
			get { return undoManager; }
			set
			{
				undoManager = value;
				if (value != null)
					value.Document = this;
			}
		}

		public GoLayerCollectionObjectEnumerator GetEnumerator()
		{
			List<GoObject> l = new List<GoObject>(links.objs);
			l.AddRange(main.objs);
			return new GoLayerCollectionObjectEnumerator(l);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(GoObject obj)
		{
			(obj is IGoLink ? links : main).Add(obj);
		}

		public void Clear()
		{
			foreach (GoObject o in GetEnumerator())
				o.MoveTo(null, -1);
		}

		public GoObject FindPart(int id)
		{
			GoObject o;
			parts.TryGetValue(id, out o);
			return o;
		}

		public virtual RectangleF GetAvoidableRectangle(GoObject obj)
		{
			return obj.Bounds;
		}

		internal RectangleF ComputeBounds()
		{
			RectangleF r = new RectangleF(PointF.Empty, Size);
			foreach (GoObject o in GetEnumerator())
				if (o.Visible)
					r = RectangleF.Union(r, o.Bounds);
			return r;
		}

		public void StartTransaction()
		{
			level++;
		}

		public bool FinishTransaction(string name)
		{
			if (level == 0)
				return false;
			if (--level > 0)
				return true;
			NumberParts();
			undoManager?.Commit();
			RaiseChanged(new GoChangedEventArgs(FinishedTransaction, 0, null, 0, name, GoObject.NullRect, 0, null, GoObject.NullRect));
			return true;
		}

		protected virtual void OnChanged(GoChangedEventArgs evt)
		{
			undoManager?.Record(evt);
			Changed?.Invoke(this, evt);
		}

		internal void RaiseChanged(GoChangedEventArgs e)
		{
			// a part moved into a group that is not in a document yet keeps its PartID here, so
			// the links read with it can still find it
			if (e.Hint == InsertedObject || e.Hint == RemovedObject && e.GetValue(false) == null)
				IndexParts(e.GoObject, e.Hint == InsertedObject);
			OnChanged(e);
		}

		// A part keeps its PartID unless another part has it (then it is a copy); parts without one
		// are numbered when the transaction ends, above every PartID read in it.
		void IndexParts(GoObject o, bool add)
		{
			if (!MaintainsPartID)
				return;
			if (o is IGoGraphPart)
			{
				GoObject other;
				bool found = parts.TryGetValue(o.PartID, out other);
				if (!add)
				{
					if (found && other == o)
						parts.Remove(o.PartID);
				}
				else if (o.PartID < 0 || found && other != o)
				{
					o.PartID = -1;
					unnumbered.Add(o);
				}
				else
				{
					parts[o.PartID] = o;
					lastPartID = Math.Max(lastPartID, o.PartID);
				}
			}
			GoGroup g = o as GoGroup;
			if (g != null)
				foreach (GoObject c in g.objs)
					IndexParts(c, add);
			if (level == 0)
				NumberParts();
		}

		void NumberParts()
		{
			foreach (GoObject o in unnumbered)
				if (o.PartID < 0 && o.Document == this)
				{
					o.PartID = ++lastPartID;
					parts[o.PartID] = o;
				}
			unnumbered.Clear();
		}

		// Copies the top-most objects of coll into this document, moved by offset, and with them the
		// links whose two ports were copied; env maps each original to its copy.
		public GoCopyDictionary CopyFromCollection(IGoCollection coll, bool copyableOnly, bool dragging, SizeF offset, GoCopyDictionary env)
		{
			if (env == null)
				env = new GoCopyDictionary();
			GoCollection all = new GoCollection();
			foreach (GoObject o in coll)
				all.Add(o);
			List<GoObject> copied = new List<GoObject>();
			foreach (GoObject o in all)
				if (!(o is IGoLink) && !GoToolDragging.Inside(o.Parent, all))
				{
					Copy(o, env, offset);
					copied.Add(o);
				}
			foreach (GoObject o in copied)
				foreach (GoPort p in GoObject.PortsOf(o))
					foreach (IGoLink l in p.links.ToArray())
						if (!env.ContainsKey(l.GoObject) && l.FromPort != null && l.ToPort != null && env.ContainsKey(l.FromPort) && env.ContainsKey(l.ToPort))
							Copy(l.GoObject, env, SizeF.Empty);
			foreach (DictionaryEntry e in new Hashtable(env))
			{
				IGoLink l = e.Key as IGoLink, c = e.Value as IGoLink;
				if (l != null && !(l.GoObject.Parent is GoLabeledLink) && l.FromPort != null && l.ToPort != null)
				{
					c.FromPort = env[l.FromPort] as IGoPort;
					c.ToPort = env[l.ToPort] as IGoPort;
				}
			}
			return env;
		}

		void Copy(GoObject o, GoCopyDictionary env, SizeF offset)
		{
			GoObject c = o.CopyObject(env);
			c.Position = new PointF(c.Position.X + offset.Width, c.Position.Y + offset.Height);
			Add(c);
		}
	}

	// Keeps the changes of each finished transaction; undo puts back their old values in reverse
	// order, redo their new values.
	public class GoUndoManager
	{
		readonly List<List<GoChangedEventArgs>> undos = new List<List<GoChangedEventArgs>>(), redos = new List<List<GoChangedEventArgs>>();
		List<GoChangedEventArgs> current;
		bool undoing;

		internal GoDocument Document { get; set; }
		internal bool CanUndo => undos.Count > 0;
		internal bool CanRedo => redos.Count > 0;

		public void Clear()
		{
			undos.Clear();
			redos.Clear();
			current = null;
		}

		internal void Record(GoChangedEventArgs e)
		{
			if (undoing || !Document.InTransaction || e.Hint < GoDocument.ChangedObject)
				return;
			if (current == null)
				current = new List<GoChangedEventArgs>();
			current.Add(e);
		}

		internal void Commit()
		{
			if (current == null)
				return;
			undos.Add(current);
			redos.Clear();
			current = null;
		}

		internal void Apply(bool undo)
		{
			List<List<GoChangedEventArgs>> from = undo ? undos : redos;
			if (from.Count == 0)
				return;
			List<GoChangedEventArgs> t = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			undoing = true;
			try
			{
				for (int i = 0; i < t.Count; i++)
				{
					GoChangedEventArgs e = t[undo ? t.Count - 1 - i : i];
					e.GoObject.ChangeValue(e, undo);
				}
			}
			finally
			{
				undoing = false;
			}
			(undo ? redos : undos).Add(t);
			Document.RaiseChanged(new GoChangedEventArgs(undo ? GoDocument.FinishedUndo : GoDocument.FinishedRedo, 0, null, 0, null, GoObject.NullRect, 0, null, GoObject.NullRect));
		}
	}
}
