// Stand-in for Northwoods Go's layouts (Northwoods.Go.Layout): they place the nodes of a network,
// linked as their ports' links say. The layered digraph puts them in rows by the longest path, links
// pointing down, and orders each row by its neighbours above; the tree grows to the right from its
// roots, with the comments (balloons) of a node beside it.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Northwoods.Go.Layout
{
	public enum GoLayoutDirection
	{
		// rows counted from the sources
		Down,
		// rows counted from the sinks
		DownToUp
	}

	public enum GoLayoutLayeredDigraphPack
	{
		None,
		All
	}

	public enum GoLayoutLayeredDigraphAggressive
	{
		None,
		More
	}

	public enum GoLayoutTreeAlignment
	{
		Center,
		Start,
		End
	}

	public enum GoLayoutTreeArrangement
	{
		Vertical,
		Horizontal
	}

	public enum GoLayoutTreeSorting
	{
		Forwards,
		Ascending
	}

	public enum GoLayoutTreeStyle
	{
		Layered,
		Alternating
	}

	public class GoLayoutNetwork
	{
		internal List<GoObject> nodes = new List<GoObject>();

		// the links between the nodes come from their ports
		public void AddNodesAndLinksFromCollection(IGoCollection coll, bool onlyNodes)
		{
			foreach (GoObject o in coll)
				if (o is IGoNode && !nodes.Contains(o))
					nodes.Add(o);
		}
	}

	public abstract class GoLayout
	{
		protected const float Spacing = 20;

		public GoDocument Document { get; set; }
		public GoLayoutNetwork Network { get; set; }

		public GoLayoutNetwork CreateNetwork()
		{
			return new GoLayoutNetwork();
		}

		// moves the nodes in one transaction
		public void PerformLayout()
		{
			if (Network == null || Network.nodes.Count == 0)
				return;
			Document?.StartTransaction();
			Place(Network.nodes);
			Document?.FinishTransaction("Layout");
		}

		internal abstract void Place(List<GoObject> nodes);

		internal static List<GoObject> Next(GoObject n, List<GoObject> nodes)
		{
			List<GoObject> l = new List<GoObject>();
			GoNode g = n as GoNode;
			if (g != null)
				foreach (IGoNode d in g.Destinations)
					if (nodes.Contains(d.GoObject) && !l.Contains(d.GoObject))
						l.Add(d.GoObject);
			return l;
		}

		internal static RectangleF Union(IEnumerable<GoObject> objs)
		{
			return objs.Select(o => o.Bounds).Aggregate(RectangleF.Union);
		}
	}

	public class GoLayoutLayeredDigraph : GoLayout
	{
		public GoLayoutDirection DirectionOption { get; set; }
		public GoLayoutLayeredDigraphPack PackOption { get; set; }
		// More orders the rows in more passes
		public GoLayoutLayeredDigraphAggressive AggressiveOption { get; set; }
		public float LayerSpacing { get; set; } = 100;

		internal override void Place(List<GoObject> nodes)
		{
			// links that close a cycle are left out; order is then topological
			Dictionary<GoObject, List<GoObject>> next = new Dictionary<GoObject, List<GoObject>>();
			List<GoObject> order = new List<GoObject>();
			HashSet<GoObject> done = new HashSet<GoObject>(), open = new HashSet<GoObject>();
			void Visit(GoObject n)
			{
				open.Add(n);
				next[n] = Next(n, nodes).Where(d => !open.Contains(d)).ToList();
				foreach (GoObject d in next[n])
					if (done.Add(d))
						Visit(d);
				open.Remove(n);
				order.Insert(0, n);
			}
			foreach (GoObject n in nodes)
				if (done.Add(n))
					Visit(n);
			Dictionary<GoObject, int> row = order.ToDictionary(n => n, n => 0);
			if (DirectionOption == GoLayoutDirection.Down)
			{
				foreach (GoObject n in order)
					foreach (GoObject d in next[n])
						row[d] = Math.Max(row[d], row[n] + 1);
			}
			else
			{
				for (int i = order.Count - 1; i >= 0; i--)
					foreach (GoObject d in next[order[i]])
						row[order[i]] = Math.Max(row[order[i]], row[d] + 1);
				int max = row.Values.Max();
				foreach (GoObject n in order)
					row[n] = max - row[n];
			}
			List<List<GoObject>> rows = order.GroupBy(n => row[n]).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
			// each row ordered by the mean place of its nodes' sources in the row above
			for (int pass = AggressiveOption == GoLayoutLayeredDigraphAggressive.More ? 4 : 1; pass > 0; pass--)
				for (int r = 1; r < rows.Count; r++)
				{
					List<GoObject> above = rows[r - 1];
					rows[r] = rows[r].Select((n, i) => new { n, i, s = above.Where(a => next[a].Contains(n)).Select(a => above.IndexOf(a)).DefaultIfEmpty(-1).Average() })
						.OrderBy(x => x.s < 0 ? x.i : x.s).ThenBy(x => x.i).Select(x => x.n).ToList();
				}
			RectangleF all = Union(nodes);
			float width = rows.Max(l => l.Sum(n => n.Width) + Spacing * (l.Count - 1)), y = all.Y;
			foreach (List<GoObject> l in rows)
			{
				float x = all.X + (width - l.Sum(n => n.Width) - Spacing * (l.Count - 1)) / 2, h = l.Max(n => n.Height);
				foreach (GoObject n in l)
				{
					n.Position = new PointF(x, y + (h - n.Height) / 2);
					x += n.Width + Spacing;
				}
				y += h + LayerSpacing;
			}
		}
	}

	public class GoLayoutTree : GoLayout
	{
		List<GoObject> nodes;
		HashSet<GoObject> placed;
		float right;

		public GoLayoutTreeAlignment Alignment { get; set; }
		public GoLayoutTreeArrangement Arrangement { get; set; }
		public GoLayoutTreeSorting Sorting { get; set; }
		public GoLayoutTreeStyle Style { get; set; }
		public float CommentMargin { get; set; } = 20;
		public float CommentSpacing { get; set; } = 10;

		// Roots are the nodes no other node links to; the trees are put side by side (Horizontal)
		// or one below the other.
		internal override void Place(List<GoObject> nodes)
		{
			this.nodes = nodes;
			placed = new HashSet<GoObject>();
			List<GoObject> roots = nodes.Where(n => !nodes.Any(m => Next(m, nodes).Contains(n))).ToList();
			// the trees grow from where the first root is
			PointF p = (roots.Count > 0 ? roots[0] : nodes[0]).Position;
			float x = p.X, y = p.Y;
			foreach (GoObject n in roots.Concat(nodes))
				if (!placed.Contains(n))
				{
					right = x;
					float h = Place(n, x, y);
					if (Arrangement == GoLayoutTreeArrangement.Horizontal)
						x = right + Spacing;
					else
						y += h + Spacing;
				}
		}

		// Places n at x with its subtree to its right, from y down; children are sorted by their
		// text when Sorting is Ascending, and n is aligned with the start, the middle or the end
		// of its children. Returns the subtree's height.
		float Place(GoObject n, float x, float y)
		{
			placed.Add(n);
			List<GoBalloon> comments = Document == null ? new List<GoBalloon>() : Document.GetEnumerator().OfType<GoBalloon>().Where(b => b.Anchor == n).ToList();
			float w = n.Width + comments.Sum(c => CommentMargin + c.Width), h = Math.Max(n.Height, comments.Select(c => c.Height).DefaultIfEmpty(0).Max());
			List<GoObject> children = Next(n, nodes).Where(c => !placed.Contains(c)).ToList();
			placed.UnionWith(children);
			if (Sorting == GoLayoutTreeSorting.Ascending)
				children = children.OrderBy(c => Label(c)).ToList();
			float cy = y;
			foreach (GoObject c in children)
			{
				placed.Remove(c);
				cy += Place(c, x + w + Spacing * 2, cy) + Spacing;
			}
			float total = Math.Max(h, cy - y - Spacing);
			float ny = Alignment == GoLayoutTreeAlignment.Start ? y : Alignment == GoLayoutTreeAlignment.End ? y + total - h : y + (total - h) / 2;
			n.Position = new PointF(x, ny);
			float cx = x + n.Width;
			foreach (GoBalloon c in comments)
			{
				c.Position = new PointF(cx + CommentMargin, ny);
				cx += CommentMargin + c.Width + CommentSpacing;
			}
			right = Math.Max(right, cx);
			return total;
		}

		static string Label(GoObject n)
		{
			GoText t = n is GoGroup ? ((GoGroup)n).objs.OfType<GoText>().FirstOrDefault() : null;
			return t?.Text ?? "";
		}
	}
}
