using System;
using System.Collections;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// A way of showing the resource tree other than "By Connection" (the real nodes, with no
	/// ViewManager: lastView is null then). A view shows proxies of the resource objects; the
	/// statics keep every view's proxies in step as objects come and go, and switch the tree
	/// between views.
	/// </summary>
	public abstract class ViewManager
	{
		private const string byConnection="By Connection";
		/// <summary>
		/// The views by the key of their tool in the resource panel's View menu.
		/// </summary>
		private static Hashtable views=new Hashtable();
		private static string lastViewName=byConnection;
		/// <summary>
		/// The view the tree shows, or null while it shows the real nodes.
		/// </summary>
		public static ViewManager lastView;

		public abstract ResourceNode getRealNode(ProxyResouceNode proxy);
		public abstract ProxyResouceNode getProxyNode(ResourceNode node);
		public abstract void setView(UltraTreeNode root,SelectedNodesCollection selected);
		public abstract void addNode(ResourceNode node);
		public abstract void addNodes(ResourceNode[] roots);
		public abstract void delNode(ResourceNode node);
		public abstract void delNodes(ResourceNode[] roots);
		public abstract void clearNodes();

		/// <summary>
		/// A folder for the objects of type; its caption is text, or the type's name when text is
		/// null, and its image the type's.
		/// </summary>
		protected ProxyResourceFolder createProxyFolder(string text,Type type)
		{
			ResourceObjectNode n=ResourceObject.NewResourceObjectNodeByType(type);
			return new ProxyResourceFolder(text??n.TypeName,n.IconIndex);
		}

		protected ProxyResouceNode[] createProxyNodes(ResourceNode[] roots,Type type)
		{
			ResourceNode[] nodes=getAllNodes(roots,type);
			ProxyResouceNode[] proxies=new ProxyResouceNode[nodes.Length];
			for(int i=0;i<nodes.Length;i++)
				proxies[i]=new ProxyResouceNode(nodes[i]);
			return proxies;
		}

		/// <summary>
		/// Starts empty views for a new project and shows the real nodes.
		/// </summary>
		public static void initializeViews()
		{
			views=new Hashtable();
			views["By Type"]=new View_ByType();
			lastViewName=byConnection;
			lastView=null;
		}

		public static void changeToDefaultView(QBProject project)
		{
			changeView(project,byConnection,null);
		}

		/// <summary>
		/// Shows view name (the current one again when name is null) under the project's resource
		/// root, keeping a single selected resource selected; returns the key of the view shown.
		/// </summary>
		public static string changeView(QBProject project,string name,SelectedNodesCollection selected)
		{
			if(name!=null)
				lastViewName=name;
			lastView=(ViewManager)views[lastViewName];
			UltraTreeNode root=project.ResourceRoot;
			if(lastView!=null)
			{
				lastView.setView(root,selected);
				return lastViewName;
			}
			lastViewName=byConnection;
			root.Nodes.Clear();
			root.Nodes.Add(project.Controllers);
			root.Nodes.Add(project.UnassignedResources);
			if(selected!=null&&selected.Count==1&&selected[0] is ProxyResouceNode)
			{
				ResourceNode n=((ProxyResouceNode)selected[0]).node;
				n.Selected=true;
				n.BringIntoView();
			}
			return lastViewName;
		}

		/// <summary>
		/// The roots and all resource nodes below them of exactly type. With mode 1 (the targets of
		/// an assignment) an Axis and an ECAT_Axis also match each other, as objMoveAndReplace
		/// takes one for the other.
		/// </summary>
		public static ResourceNode[] getAllNodes(ResourceNode[] roots,Type type,int mode)
		{
			ArrayList found=new ArrayList();
			foreach(ResourceNode n in roots)
				collect(n,type,mode,found);
			return (ResourceNode[])found.ToArray(typeof(ResourceNode));
		}

		public static ResourceNode[] getAllNodes(ResourceNode[] roots,Type type)
		{
			return getAllNodes(roots,type,0);
		}

		private static void collect(ResourceNode n,Type type,int mode,ArrayList found)
		{
			Type t=n.GetType();
			bool axes=(t==typeof(Axis)||t==typeof(ECAT_Axis))&&(type==typeof(Axis)||type==typeof(ECAT_Axis));
			if(t==type||mode==1&&axes)
				found.Add(n);
			foreach(UltraTreeNode c in n.Nodes)
			{
				if(c is ResourceNode)
					collect((ResourceNode)c,type,mode,found);
			}
		}

		public static void addProxyNode(ResourceNode node)
		{
			foreach(ViewManager v in views.Values)
				v.addNode(node);
		}

		/// <summary>
		/// Proxies for the roots and everything below them.
		/// </summary>
		public static void addProxyNodes(params ResourceNode[] roots)
		{
			foreach(ViewManager v in views.Values)
				v.addNodes(roots);
		}

		public static void delProxyNode(ResourceNode node)
		{
			foreach(ViewManager v in views.Values)
				v.delNode(node);
		}

		public static void delProxyNodes(params ResourceNode[] roots)
		{
			foreach(ViewManager v in views.Values)
				v.delNodes(roots);
		}

		public static void clearAllNodesInViews()
		{
			foreach(ViewManager v in views.Values)
				v.clearNodes();
		}
	}
}
