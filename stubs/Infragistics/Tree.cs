// Stand-in for the Infragistics tree control (Infragistics.Win.UltraWinTree), built on the
// framework's TreeView: an UltraTreeNode is a TreeNode whose Text is virtual.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinTree
{
	public enum SortType { Default, None, Ascending, Descending }
	public enum ExpandAllType { Always, OnlyNodesWithChildren }

	public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);
	public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

	public class SelectEventArgs : EventArgs
	{
		public SelectedNodesCollection NewSelections;

		public SelectEventArgs(SelectedNodesCollection newSelections)
		{
			NewSelections = newSelections;
		}
	}

	public class NodeEventArgs : EventArgs
	{
		public UltraTreeNode TreeNode;

		public NodeEventArgs(UltraTreeNode node)
		{
			TreeNode = node;
		}
	}

	/// <summary>
	/// Settings of a node, a node collection or a whole tree.
	/// </summary>
	public class Override
	{
		public readonly Appearance NodeAppearance = new Appearance();
		internal Action sortChanged;
		private SortType sort;

		public SortType Sort
		{
			get { return sort; }
			set { sort = value; if (sortChanged != null) sortChanged(); }
		}
	}

	/// <summary>
	/// The tree's selection: the framework tree selects one node at a time.
	/// </summary>
	public class SelectedNodesCollection : ReadOnlyCollectionBase
	{
		internal SelectedNodesCollection(TreeNode node)
		{
			if (node != null)
				InnerList.Add(node);
		}

		public UltraTreeNode this[int index]
		{
			get { return (UltraTreeNode)InnerList[index]; }
		}
	}

	/// <summary>
	/// The children of a node or the roots of a tree. With Override.Sort Ascending a node goes in
	/// by its Text. Each change tells the owner node and the nodes above it, or the tree, that
	/// "Nodes" changed.
	/// </summary>
	public class TreeNodesCollection : IEnumerable
	{
		private readonly TreeNodeCollection inner;
		private readonly UltraTreeNode owner;
		private readonly UltraTree tree;
		public readonly Override Override = new Override();
		public event SubObjectPropChangeEventHandler SubObjectPropChanged;

		internal TreeNodesCollection(TreeNodeCollection inner, UltraTreeNode owner, UltraTree tree)
		{
			this.inner = inner;
			this.owner = owner;
			this.tree = tree;
			Override.sortChanged = Sort;
		}

		public int Count
		{
			get { return inner.Count; }
		}

		public UltraTreeNode this[int index]
		{
			get { return (UltraTreeNode)inner[index]; }
			set
			{
				// the node replaced leaves the tree, as Remove takes it out
				((TreeNode)inner[index]).Remove();
				Insert(index, value);
			}
		}

		public UltraTreeNode this[string key]
		{
			get { return (UltraTreeNode)inner[key]; }
		}

		public UltraTreeNode GetItem(int index)
		{
			return this[index];
		}

		public bool Exists(string key)
		{
			return inner.ContainsKey(key);
		}

		public bool Contains(UltraTreeNode node)
		{
			return inner.Contains(node);
		}

		public int IndexOf(UltraTreeNode node)
		{
			return inner.IndexOf(node);
		}

		public UltraTreeNode Add(string key)
		{
			return Add(new UltraTreeNode(key));
		}

		public UltraTreeNode Add(string key, string text)
		{
			return Add(new UltraTreeNode(key, text));
		}

		public UltraTreeNode Add(UltraTreeNode node)
		{
			int i = inner.Count;
			if (Override.Sort == SortType.Ascending)
				while (i > 0 && Compare(this[i - 1], node) > 0)
					i--;
			return Insert(i, node);
		}

		public void AddRange(UltraTreeNode[] nodes)
		{
			foreach (UltraTreeNode n in nodes)
				Add(n);
		}

		public UltraTreeNode Insert(int index, string key)
		{
			return Insert(index, new UltraTreeNode(key));
		}

		public UltraTreeNode Insert(int index, UltraTreeNode node)
		{
			// a node is never listed twice: one already here stays, one elsewhere is moved here
			if (inner.Contains(node))
				return node;
			if (node.Parent != null || node.TreeView != null)
				((TreeNode)node).Remove();
			inner.Insert(index, node);
			return Changed(node);
		}

		public void Remove(UltraTreeNode node)
		{
			inner.Remove(node);
			Changed(null);
		}

		public void RemoveAt(int index)
		{
			inner.RemoveAt(index);
			Changed(null);
		}

		public void Clear()
		{
			inner.Clear();
			Changed(null);
		}

		public IEnumerator GetEnumerator()
		{
			return inner.GetEnumerator();
		}

		private static int Compare(UltraTreeNode a, UltraTreeNode b)
		{
			return string.Compare(a.Text, b.Text, StringComparison.CurrentCulture);
		}

		private void Sort()
		{
			if (Override.Sort != SortType.Ascending || inner.Count < 2)
				return;
			UltraTreeNode[] nodes = new UltraTreeNode[inner.Count];
			inner.CopyTo(nodes, 0);
			Array.Sort(nodes, Compare);
			inner.Clear();
			inner.AddRange(nodes);
		}

		private UltraTreeNode Changed(UltraTreeNode added)
		{
			if (added != null)
				added.Sync();
			PropChangeInfo info = new PropChangeInfo("Nodes");
			// the change reaches the owner and, from it, every node above
			for (UltraTreeNode n = owner; n != null; n = n.Parent)
				n.Changed(info);
			if (SubObjectPropChanged != null)
				SubObjectPropChanged(info);
			if (tree != null)
				tree.Changed(info);
			return added;
		}
	}

	/// <summary>
	/// A tree node with a key (the TreeNode's Name), a virtual Text and an appearance whose Image
	/// is an index into the tree's ImageList or an Image.
	/// </summary>
	public class UltraTreeNode : TreeNode
	{
		private TreeNodesCollection nodes;
		private Override ov;
		private bool selected, hidden;
		private UltraTreeNode hiddenIn;
		public event SubObjectPropChangeEventHandler SubObjectPropChanged;

		public UltraTreeNode()
		{
		}

		/// <summary>
		/// The key is also the text until Text is set.
		/// </summary>
		public UltraTreeNode(string key) : this(key, key)
		{
		}

		public UltraTreeNode(string key, string text) : base(text)
		{
			Name = key;
		}

		public string Key
		{
			get { return Name; }
			set { Name = value; }
		}

		public new virtual string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				Changed(new PropChangeInfo("Text"));
			}
		}

		public new TreeNodesCollection Nodes
		{
			get { return nodes ?? (nodes = new TreeNodesCollection(base.Nodes, this, null)); }
		}

		/// <summary>
		/// A node reads as its text.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

		public new UltraTreeNode Parent
		{
			get { return base.Parent as UltraTreeNode; }
		}

		public new UltraTreeNode NextVisibleNode
		{
			get { return base.NextVisibleNode as UltraTreeNode; }
		}

		public Override Override
		{
			get
			{
				if (ov == null)
				{
					ov = new Override();
					ov.NodeAppearance.changed = Sync;
				}
				return ov;
			}
		}

		public bool HasNodes
		{
			get { return base.Nodes.Count > 0; }
		}

		public bool IsRootLevelNode
		{
			get { return base.Parent == null; }
		}

		/// <summary>
		/// Outside a tree the flag is only kept; in a tree it is the tree's selected node.
		/// </summary>
		public bool Selected
		{
			get { return TreeView != null ? TreeView.SelectedNode == this : selected; }
			set
			{
				selected = value;
				if (TreeView != null && value)
					((UltraTree)TreeView).SelectNode(this);
				else if (TreeView != null && TreeView.SelectedNode == this)
					TreeView.SelectedNode = null;
			}
		}

		/// <summary>
		/// A hidden node leaves its parent's nodes and goes back to the end of them when shown.
		/// </summary>
		public bool Visible
		{
			get { return !hidden; }
			set
			{
				if (value != hidden)
					return;
				hidden = !value;
				if (hidden)
				{
					hiddenIn = Parent;
					if (hiddenIn != null)
						hiddenIn.Nodes.Remove(this);
				}
				else if (hiddenIn != null)
					hiddenIn.Nodes.Add(this);
			}
		}

		public bool Expanded
		{
			get { return IsExpanded; }
			set
			{
				if (value)
					Expand();
				else
					Collapse();
			}
		}

		public void BringIntoView()
		{
			EnsureVisible();
		}

		public void CollapseAll()
		{
			Collapse(false);
		}

		public new void BeginEdit()
		{
			if (TreeView == null)
				return;
			TreeView.LabelEdit = true;
			base.BeginEdit();
		}

		protected virtual void OnObjectPropChanged(PropChangeInfo propChange)
		{
			if (SubObjectPropChanged != null)
				SubObjectPropChanged(propChange);
		}

		internal void Changed(PropChangeInfo info)
		{
			OnObjectPropChanged(info);
		}

		/// <summary>
		/// Shows the virtual Text, the image and the colours on the framework node, for this node
		/// and the nodes below it.
		/// </summary>
		internal void Sync()
		{
			// a node is shown once it is in a tree (the derived node's Text may not be ready before)
			if (TreeView == null)
				return;
			string text = Text;
			if (base.Text != text)
				base.Text = text;
			if (ov != null)
			{
				Appearance a = ov.NodeAppearance;
				if (a.Image is int)
					ImageIndex = SelectedImageIndex = (int)a.Image;
				else if (a.Image is Image && TreeView != null && TreeView.ImageList != null)
				{
					string key = RuntimeHelpers.GetHashCode(a.Image).ToString();
					if (!TreeView.ImageList.Images.ContainsKey(key))
						TreeView.ImageList.Images.Add(key, (Image)a.Image);
					ImageKey = SelectedImageKey = key;
				}
				ForeColor = a.ForeColor;
				if (a.FontData.Bold != DefaultableBoolean.Default && TreeView != null)
					NodeFont = new Font(TreeView.Font, a.FontData.Bold == DefaultableBoolean.True ? FontStyle.Bold : FontStyle.Regular);
			}
			foreach (UltraTreeNode n in base.Nodes)
				n.Sync();
		}
	}

	public class UltraTree : TreeView, ISupportInitialize
	{
		private TreeNodesCollection nodes;
		public Override Override = new Override();
		public new event AfterNodeSelectEventHandler AfterSelect;
		public event AfterNodeChangedEventHandler AfterActivate;
		public new event AfterNodeChangedEventHandler AfterLabelEdit;
		public event EventHandler SelectionDragStart;
		public event PropertyChangedEventHandler PropertyChanged;

		public new TreeNodesCollection Nodes
		{
			get { return nodes ?? (nodes = new TreeNodesCollection(base.Nodes, null, this)); }
		}

		public SelectedNodesCollection SelectedNodes
		{
			get { return new SelectedNodesCollection(SelectedNode); }
		}

		public UltraTreeNode ActiveNode
		{
			get { return SelectedNode as UltraTreeNode; }
			set { SelectNode(value); }
		}

		public new UIElementBorderStyle BorderStyle
		{
			get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Solid; }
			set { base.BorderStyle = value == UIElementBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}

		public Infragistics.Win.UltraWinScrollBar.ScrollBarLook ScrollBarLook { get; set; }
		public bool AllowAutoDragScrolling { get; set; }

		public UltraTreeNode GetNodeFromPoint(Point point)
		{
			return GetNodeAt(point) as UltraTreeNode;
		}

		public void ExpandAll(ExpandAllType type)
		{
			ExpandAll();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal void Changed(PropChangeInfo info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

		// Infragistics raises AfterSelect when a node is selected, also before the tree is shown;
		// the TreeView raises it only once its handle exists, so it is raised here then and not again
		private TreeNode early;

		internal void SelectNode(UltraTreeNode node)
		{
			SelectedNode = node;
			if (!IsHandleCreated && node != null)
			{
				early = node;
				OnAfterSelect(new TreeViewEventArgs(node));
			}
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			if (IsHandleCreated && early != null)
			{
				bool repeated = e.Node == early;
				early = null;
				if (repeated)
					return;
			}
			if (AfterSelect != null)
				AfterSelect(this, new SelectEventArgs(SelectedNodes));
			if (AfterActivate != null)
				AfterActivate(this, new NodeEventArgs(e.Node as UltraTreeNode));
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);
			if (SelectionDragStart != null)
				SelectionDragStart(this, e);
		}

		/// <summary>
		/// The new label goes through the node's virtual Text before AfterLabelEdit, so a handler
		/// that puts the old text back is not overwritten.
		/// </summary>
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
			LabelEdit = false;
			UltraTreeNode node = e.Node as UltraTreeNode;
			if (e.CancelEdit || e.Label == null || node == null)
				return;
			e.CancelEdit = true;
			node.Text = e.Label;
			if (AfterLabelEdit != null)
				AfterLabelEdit(this, new NodeEventArgs(node));
			node.Sync();
		}
	}
}
