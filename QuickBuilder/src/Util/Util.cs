/*
 * Helpers for tree nodes that make unique names by key or by text, search a subtree for a key and
 * count children of an exact type; SmartSMI is a button keyed by a fresh GUID.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;

using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.Util
{
	public class SmartSMI : ButtonTool
	{
		public SmartSMI() : base(Guid.NewGuid().ToString())
		{
		}


	}

	public class NodeUtils
	{
		public static string generateUniqueByKey(string prefix, UltraTreeNode anode)
		{
			// Counting starts one past the child count: with prefix "Step" and 3 children it tries
			// Step4, then Step5 if that key exists.
			int nodecount=anode.GetNodeCount(false)+1;
			while (anode.Nodes.Exists(prefix+nodecount)){nodecount++;}
			return prefix+nodecount;			
		}
	
		public static bool existsInChildrenByKey(UltraTreeNode node,string key)
		{
			TreeNodesCollection nodes=node.Nodes;						
			if (nodes.Exists(key)) {return true;}
			for (int j=0;j<nodes.Count;j++)
			{
				// Recurses into each child, so the whole subtree is searched, not just the direct
				// children.
				if (existsInChildrenByKey(((UltraTreeNode) nodes.GetItem(j)),key)) {return true;}
			}			
			return false;
		}

		public static int getCount(UltraTreeNode node,Type type)
		{
			int cnt=0;
			TreeNodesCollection nodes=node.Nodes;
			for (int j=0;j<nodes.Count;j++)
			{
				if (type.Equals(nodes[j].GetType())){cnt++;}				
			}			
			return cnt;
		}

		public static string generateUniqueByText(string prefix, UltraTreeNode anode)
		{
			int nodecount=anode.GetNodeCount(false)+1;
			bool dup=true;
			while (dup)
			{
				dup=false;
				// After each match the scan restarts over all children with the next number.
				foreach (UltraTreeNode node in anode.Nodes)
				{
					if (node.Text.Equals(prefix+nodecount))
					{
						dup=true;
						nodecount++;
						break;
					}
				}
			}
			return prefix+nodecount;			
		}
	}
}
