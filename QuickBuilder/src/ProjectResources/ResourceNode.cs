/*
 * Base tree node for the resource tree, combining an Infragistics tree node with XML persistence,
 * a property bag for the property window, cached flattened lists of descendants, and a
 * drag-and-drop data object that yields the node itself. ReadXml and WriteXml frame an element
 * around readBaseElements or writeBaseElements followed by a nodes list whose children serialize
 * themselves, and subclasses extend that sequence. When the Nodes collection changes, the node
 * rebuilds its caches and its parent's, then raises its event. nodetype marks root nodes and
 * chooses both their XML element name and their fixed text and image.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Infragistics.Win.UltraWinTree;
using Infragistics.Shared;
using LorsaLia;

using QuickBuilder.Util;

using Util;


namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// ResourceNode is a bit of a misnomer, as it in the base class for all nodes, 
	/// it is the ControllerResource class defined in the next class that is the "Resource".
	/// </summary>
	[Serializable()]
	public class ResourceNode: UltraTreeNode, IXmlSerializable, IDataObject
	{
		/// <summary>
		/// Image indexes looked up by mapType at position type-1.
		/// </summary>
		private static readonly int[] controller=new int[7]{10,11,12,13,14,74,14};
		public int type;
		public int id;
		public NodeTypeEnum nodetype;
		private static readonly Type resourceDFType=typeof(ResourceNode);
		private static readonly string resourceDFString=typeof(ResourceNode).ToString();
		/// <summary>
		/// plain is the default; the two root kinds get fixed text and image in postInit and their
		/// own element name in WriteXml.
		/// </summary>
		public enum NodeTypeEnum {plain, controller_root, unassigned_root};

		public delegate void ResourceNodeEventHandler(Object source, ResourceNodeEventArgs eventArgs);
		/// <summary>
		/// Backing delegate for ResourceNodeEvent; raised with the deleting, updateFNCalled and
		/// nodeCollectionChanged reasons.
		/// </summary>
		private ResourceNodeEventHandler cu;
		public event ResourceNodeEventHandler ResourceNodeEvent
		{ 
			add { cu += value; } 
			remove { cu -= value; } 
		}
		public PropertyBag ptbl=new PropertyBag();
		/// <summary>
		/// Caches rebuilt by buildSubCollection: all descendant resource nodes, and the
		/// ResourceObjectNodes among them.
		/// </summary>
		List<ResourceNode> subCollection=new List<ResourceNode>();
		List<ResourceObjectNode> resobjCollection=new List<ResourceObjectNode>();
		string description="";
		/// <summary>
		/// Each node gets a fresh guid when built; readBaseElements replaces it only when the saved
		/// data has a guid element.
		/// </summary>
		string guid=System.Guid.NewGuid().ToString();
		/// <summary>
		/// Set at the end of dispose so a second call returns at once.
		/// </summary>
		private bool disposed=false;
		public ResourceNode() : base("")
		{
			_init();
		}
		public ResourceNode(string name) : base(name) 
		{
			_init();
		}
		/// <summary>
		/// nodetype is set before postInit because postInit switches on it; a plain node is left
		/// with empty text.
		/// </summary>
		public ResourceNode(NodeTypeEnum nodetype) : base("")
		{
			_init();
			this.nodetype=nodetype;
			postInit();
		}

		/// <summary>
		/// init is virtual and called from the constructor, so a subclass override runs before that
		/// subclass's constructor body.
		/// </summary>
		void _init()
		{
			init();
		}

		void postInit()
		{
			switch(nodetype)
			{
				case(NodeTypeEnum.controller_root):
					Text="Controllers";
					Override.NodeAppearance.Image=1;
					break;
				case(NodeTypeEnum.unassigned_root):
					Text="Unassigned";
					Override.NodeAppearance.Image=2;
					Nodes.Override.Sort=SortType.Ascending;
					break;
			}
		}

		/// <summary>
		/// Eliminates any circular references.
		/// if a ResourceNode has a member that has an event to which the base has an event handler,
		/// that node should override dispose for the sole purpose of removing the handler(s)
		/// </summary>
		public virtual void dispose()
		{
			if(disposed)
				return;
			// Children are disposed first; for a proxy node it is the node it points to that is
			// disposed.
			foreach(UltraTreeNode n in this.Nodes)
			{
				if(n is ResourceNode)
					(n as ResourceNode).dispose(); // resource nodes
				else if(n is ProxyResouceNode)
					(n as ProxyResouceNode).node.dispose(); // proxy nodes
			}
			Nodes.Clear();
			// The event is raised after the children are cleared, so handlers see an empty node.
			if(cu!=null)
				cu(this,new ResourceNodeEventArgs(ResourceNodeEventArgs.ResourceNodeEventReasonEnum.resourceNodeDeleting,null));
			this.Selected=false;
			disposed=true;
		}

		public virtual void ReadXml(XmlReader r)
		{
			// Read steps past the opening element, whose name depends on nodetype, onto the first
			// base element.
			r.Read();
			readBaseElements(r);
			Nodes.Clear();
			Nodes.AddRange(readNodes("nodes",r));
			r.ReadEndElement();
			postInit();
		}

		public virtual void WriteXml(XmlWriter w)
		{
			// The element name records the root kind, but ReadXml does not check it and takes
			// nodetype from the nodetype element instead.
			switch(nodetype)
			{
				case(NodeTypeEnum.plain):
					w.WriteStartElement("resnode");
					break;
				case(NodeTypeEnum.controller_root):
					w.WriteStartElement("controller_root");
					break;
				case(NodeTypeEnum.unassigned_root):
					w.WriteStartElement("unassigned_root");
					break;
			}
			writeBaseElements(w);
			writeNodes(this,"nodes",w);
			w.WriteEndElement();
		}

		public virtual void readBaseElements(XmlReader r)
		{
			type=XmlConvert.ToInt32(r.ReadElementString("type"));
			// Assigning Description goes through its setter, which calls firePropertyChange and so
			// reaches QBMain.MainForm.
			Description=r.ReadElementString("description");
			id=XmlConvert.ToInt32(r.ReadElementString("id"));
			// Enum.Parse throws when the stored name is not a member of NodeTypeEnum.
			nodetype=(NodeTypeEnum)Enum.Parse(typeof(NodeTypeEnum),r.ReadElementString("nodetype"));
			// guid is optional: when the next element has another name, the generated guid is
			// kept.
			if(r.LocalName.Equals("guid")) // added later
				Guid=r.ReadElementString("guid");
		}

		public virtual void writeBaseElements(XmlWriter w)
		{
			w.WriteElementString("type",XmlConvert.ToString(type));
			w.WriteElementString("description",Description);
			w.WriteElementString("id",XmlConvert.ToString(id));
			w.WriteElementString("nodetype",nodetype.ToString());
			w.WriteElementString("guid",guid);
		}

		public virtual ResourceNode[] readNodes(string name,XmlReader r)
		{
			ArrayList al=new ArrayList();
			// An empty nodes element is consumed and yields an empty array.
			bool isempty=r.IsEmptyElement;
			if(isempty)
			{
				r.ReadElementString(name);
				return (ResourceNode[])al.ToArray(typeof(ResourceNode));
			}
			r.ReadStartElement(name);
			// Each child comes as an "i" element holding its index, which is read and discarded,
			// followed by the serialized object; objects that are not ResourceNodes are dropped.
			// The reader must be an XmlTextReader because of the cast.
			while(r.NodeType!=XmlNodeType.EndElement)
			{
				r.ReadElementString("i");
				object o=Persist.deserializeObject((XmlTextReader)r);
				if(o is ResourceNode)
					al.Add(o);
			}
			r.ReadEndElement();
			return (ResourceNode[])al.ToArray(typeof(ResourceNode));
		}

		public virtual void writeNodes(ResourceNode n,string name,XmlWriter w)
		{
			w.WriteStartElement(name);
			// Both WriteXml methods pass this as n. Children that are not IXmlSerializable are
			// skipped without renumbering, so the written indexes can have gaps, e.g. 0 and 2.
			for(int x=0;x<Nodes.Count;x++)
			{
				if(n.Nodes[x] is IXmlSerializable)
				{
					w.WriteElementString("i",x.ToString());
					IXmlSerializable ixs=(IXmlSerializable)Nodes[x];
					ixs.WriteXml(w);
				}
			}
			w.WriteEndElement();
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		#region property table accessors

		#region property stuff

		public virtual void init()
		{
			// Property reads and writes from the property window are routed to getValue and
			// setValue, which subclasses override to add their own properties.
			ptbl.GetValue+=new PropertySpecEventHandler(getValue);
			ptbl.SetValue+=new PropertySpecEventHandler(setValue);
			// resource node descirption
			ptbl.Properties.Add(new PropertySpec("description",typeof(string).ToString(),"General","A description"));
		}

		/// <summary>
		/// Marks the project edited and refreshes the property window for this node.
		/// </summary>
		public virtual void firePropertyChange()
		{
			QBMain.MainForm.edited(true);
			QBMain.MainForm.UpdatePropertyWindow(this);
		}

		public virtual void fireUpdateFNCalled()
		{
			if(cu!=null)
				cu(this,new ResourceNodeEventArgs(ResourceNodeEventArgs.ResourceNodeEventReasonEnum.updateFNCalled,null));
		}

		public string Description
		{
			get {return description;}
			set
			{
				description=value;
				firePropertyChange();
			}
		}

		public virtual void beforeSelect()
		{
		}

		/// <summary>
		/// The base node has no friendly name: it reads as empty and ignores writes.
		/// </summary>
		public virtual string FriendlyName
		{
			get 
			{
				return "";
			}
			set
			{
			}
		}

		/// <summary>
		/// Only the description property is handled here.
		/// </summary>
		public virtual void getValue(Object sender,PropertySpecEventArgs e)
		{
			if(e.Property.Name.Equals("description"))
				e.Value=Description;
		}

		public virtual void setValue(Object sender,PropertySpecEventArgs e)
		{
			if(e.Property.Name.Equals("description"))
				Description=(string)e.Value;
		}

		#endregion

		protected override void OnObjectPropChanged(PropChangeInfo propChange)
		{
			base.OnObjectPropChanged(propChange);
			// Only a change of the Nodes collection matters: the node rebuilds its caches, the
			// direct parent rebuilds too so its flattened lists include the change, then listeners
			// get nodeCollectionChanged.
			switch(propChange.PropId.ToString())
			{
				case "Nodes":
					buildSubCollection();
					if(Parent!=null)
						(Parent as ResourceNode).buildSubCollection();
					if(cu!=null)
						cu(this,new ResourceNodeEventArgs(ResourceNodeEventArgs.ResourceNodeEventReasonEnum.nodeCollectionChanged,null));
					return;
				default:
					return;
			}
		}

		// subCollection is the ResourceNodes
		// resobjCollection is the the ResourceObjectNodes contained within lists of ResourceNodes
		public void buildSubCollection()
		{
			// New lists are built rather than cleared, so a list handed out earlier through
			// SubCollection keeps its old contents.
			subCollection=new List<ResourceNode>();
			foreach(UltraTreeNode n in Nodes)
			{
				if(n is ResourceNode)
				{
					subCollection.Add(n as ResourceNode);
					// The child's own cached SubCollection is appended without rebuilding it, so
					// with A over B over C, A's list is [B, C] only if B's cache is current.
					subCollection.AddRange((n as ResourceNode).SubCollection);
				}
				else if(n is ProxyResourceFolder)
				{
					// For a proxy folder only the nodes its proxies point to are added, not their
					// descendants.
					foreach(ProxyResouceNode pn in (n as ProxyResourceFolder).Nodes)
						subCollection.Add(pn.node);
				}
			}
			resobjCollection=new List<ResourceObjectNode>();
			foreach(ResourceNode n in subCollection)
			{
				if(n is ResourceObjectNode)
					resobjCollection.Add(n as ResourceObjectNode);
			}
			// The hooks run after both lists are replaced, so overrides can read the new contents.
			subCollectionChanged();
			resobjCollectionChanged();
		}
		
		/// <summary>
		/// Empty hooks that subclasses override.
		/// </summary>
		public virtual void subCollectionChanged()
		{
		}

		public virtual void resobjCollectionChanged()
		{
		}

		public virtual void resobjCollectionItemChanged(ResourceObjectNode obj)
		{
		}

		/// <summary>
		/// Searches only the cached descendants, returning the first with an equal guid or null.
		/// </summary>
		public ResourceNode findByGuidInCollection(string guidToSearchFor)
		{
			foreach(ResourceNode rnsibling in subCollection)
			{
				if(rnsibling.Guid.Equals(guidToSearchFor))
				{
					return rnsibling;
				}
			}
			return null;
		}

		public List<ResourceNode> SubCollection
		{
			get 
			{
				return subCollection;
			}
		}

		public List<ResourceObjectNode> ResObjCollection
		{
			get 
			{
				return resobjCollection;
			}
		}

		public ResourceObjectNode getObjectInResObjs(string name)
		{
			foreach(ResourceObjectNode x in resobjCollection)
			{
				// string.Equals matches ordinally and case-sensitively; the first match wins.
				if(x.FriendlyName.Equals(name))
					return x;
			}
			return null;
		}

		public void removeReference(IVObject obj)
		{
			foreach(ResourceObjectNode n in resobjCollection)
				n.removeObjectReference(obj);
		}

		/// <summary>
		/// Under the unassigned root the node is added directly; under a controller it goes to the
		/// folder the controller picks; on any other node nothing happens.
		/// </summary>
		public void addUndefined(ResourceNode n)
		{
			if(nodetype==NodeTypeEnum.unassigned_root)
			{
				Nodes.Add(n);
				return;
			}
			if(this is ControllerResource)
			{
				ControllerResource cr=this as ControllerResource;
				cr.getFolderForNewlyDefined(n as ResourceObjectNode).Nodes.Add(n);
			}
		}

		/// <summary>
		/// Removes only objects that are UndefinedResource and have no references, gathered first
		/// and deleted in a second pass.
		/// </summary>
		public void removeUnreferencedAndUndefined()
		{
			List<ResourceObjectNode> objsToRemove=new List<ResourceObjectNode>();
			foreach(ResourceObjectNode o in ResObjCollection)
			{
				if(!o.HasReferences&&o is UndefinedResource)
					objsToRemove.Add(o);
			}
			foreach(ResourceObjectNode o in objsToRemove)
				ResourceObjectNode.objDelete(o,true);
		}

		/// <summary>
		/// Dotted path of indexes from the root, e.g. a node at index 1 under a node at index 2
		/// under a root at index 0 gives "0.2.1".
		/// </summary>
		public string ResourceID
		{
			get
			{
				if(Parent==null)
					return Index.ToString();
				return ((ResourceNode)Parent).ResourceID+"."+Index.ToString();
			}
		}

		public string Guid
		{
			get {return guid;}
			set {guid=value;}
		}

		public virtual object Value
		{
			get {return null;}
			set {}
		}
		#endregion property table accessors

		#region from propertypages

		/// <summary>
		/// Types below 10 index controller at type-1, e.g. type 3 gives 12; types 10 and above give
		/// 20.
		/// </summary>
		public static int mapType(int type)
		{
			if(type<10)
				return controller[type-1];
			return 20;
		}

		#endregion from propertypages

		#region IDataObject Members

		/// <summary>
		/// The only data format is the ResourceNode type or its full name, and the data returned is
		/// the node itself; autoConvert is ignored.
		/// </summary>
		public object GetData(Type format)
		{
			if(format.Equals(resourceDFType))
				return this;
			return null;
		}

		public object GetData(string format)
		{
			if(format.Equals(resourceDFString))
				return this;
			return null;
		}

		public object GetData(string format, bool autoConvert)
		{
			if(format.Equals(resourceDFString))
				return this;
			return null;
		}

		/// <summary>
		/// Type is compared with Equals, so only typeof(ResourceNode) matches, not a subclass type.
		/// </summary>
		public bool GetDataPresent(Type format)
		{
			return format.Equals(resourceDFType);
		}

		public bool GetDataPresent(string format)
		{
			return format.Equals(resourceDFString);
		}

		public bool GetDataPresent(string format, bool autoConvert)
		{
			return format.Equals(resourceDFString);
		}

		public string[] GetFormats()
		{
			return new string[]{resourceDFString};
		}

		public string[] GetFormats(bool autoConvert)
		{
			return new string[]{resourceDFString};
		}

		/// <summary>
		/// Setting data is not supported; these calls do nothing.
		/// </summary>
		public void SetData(object data)
		{
		}

		public void SetData(Type format, object data)
		{
		}

		public void SetData(string format, object data)
		{
		}

		public void SetData(string format, bool autoConvert, object data)
		{
		}
		#endregion

	}
}
