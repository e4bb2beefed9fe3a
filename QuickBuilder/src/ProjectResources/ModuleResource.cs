/*
 * Represents an I/O module in the resource tree. It holds a count for each kind of object, filled
 * either from a resource table row looked up by id or from XML. createObjects turns those counts
 * into child object nodes and reports progress as it goes. Serialization packs the ipms count into
 * the axes element as a negative number. Deletion and unassignment move or drop named child
 * objects, then ask the root controller found by getRootController to recompute logical names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Infragistics.Win.UltraWinTree;

using LorsaLia;

using QuickBuilder.Util;
using Util;


namespace QuickBuilder.ProjectResources
{
	[Serializable()]
	public class ModuleResource: ResourceNode, IXmlSerializable
	{
		/// <summary>
		/// Counts of each object kind the module provides; createObjects creates that many child
		/// nodes of each kind and getTotalIO sums them.
		/// </summary>
		public int din;
		public int dout;
		public int ain;
		public int aout;
		public int enc;
		public int sensor;
		public int axes;
		/// <summary>
		/// Count of IPM objects; set to 1 when the table row's param contains "IPM", and carried on
		/// disk as a negative axes value.
		/// </summary>
		public int ipms;

		public ModuleResource() : base()
		{
		}

		/// <summary>
		/// Copies the counts from the table row whose id column matches; ipms is 0 when param is
		/// null or lacks "IPM", else 1.
		/// </summary>
		public ModuleResource(int id) : base()
		{
			this.id=id;
			DS_ResTbl.restblRow rr=GlobalData.getRowbyID(id,"id");
			type=rr.type;
			din=rr.din;
			dout=rr.dout;
			ain=rr.ain;
			aout=rr.aout;
			enc=rr.enc;
			sensor=rr.sensor;
			axes=rr.axes;
			ipms=0;
			if(!rr.IsparamNull()&&rr.param.Contains("IPM"))
				ipms=1;
			postInit();
		}
		
		/// <summary>
		/// Looks the row up again by id for the node text and maps type to an image index, so id
		/// and type must already hold their final values.
		/// </summary>
		void postInit()
		{
			DS_ResTbl.restblRow rr=GlobalData.getRowbyID(id,"id");
			Text=rr.resource;
			Override.NodeAppearance.Image=mapType(type);
		}

		public override void ReadXml(XmlReader r)
		{
			// Read moves past the module start element to its first child; the elements after the
			// base ones must come in exactly the order WriteXml writes them, because
			// ReadElementString checks each name in turn.
			r.Read();
			readBaseElements(r);
			din=XmlConvert.ToInt32(r.ReadElementString("din"));
			dout=XmlConvert.ToInt32(r.ReadElementString("dout"));
			ain=XmlConvert.ToInt32(r.ReadElementString("ain"));
			aout=XmlConvert.ToInt32(r.ReadElementString("aout"));
			enc=XmlConvert.ToInt32(r.ReadElementString("enc"));
			sensor=XmlConvert.ToInt32(r.ReadElementString("sensor"));
			axes=XmlConvert.ToInt32(r.ReadElementString("axes"));
			// A negative axes value is the stored ipms count, e.g. axes -3 gives ipms 3 and axes
			// 0; a zero or positive value is the real axes count with no ipms.
			if(axes<0)
			{
				ipms=-axes;
				axes=0;
			}
			else
				ipms=0;
			// Existing children are dropped before the saved ones are added, so reading into a
			// populated node does not duplicate them.
			Nodes.Clear();
			Nodes.AddRange(readNodes("nodes",r));
			r.ReadEndElement();
			postInit();
		}

		public override void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("module");
			writeBaseElements(w);
			w.WriteElementString("din",XmlConvert.ToString(din));
			w.WriteElementString("dout",XmlConvert.ToString(dout));
			w.WriteElementString("ain",XmlConvert.ToString(ain));
			w.WriteElementString("aout",XmlConvert.ToString(aout));
			w.WriteElementString("enc",XmlConvert.ToString(enc));
			w.WriteElementString("sensor",XmlConvert.ToString(sensor));
			// With ipms 2 the axes element holds -2, which ReadXml turns back into ipms 2 and axes
			// 0.
			if(ipms>0)
				w.WriteElementString("axes",XmlConvert.ToString(-ipms));
			else
				w.WriteElementString("axes",XmlConvert.ToString(axes));
			writeNodes(this,"nodes",w);
			w.WriteEndElement();
		}

		/// <summary>
		/// Equals the number of nodes createObjects adds, so it can be passed as totalIO.
		/// </summary>
		public int getTotalIO()
		{
			return din+dout+aout+ain+enc+sensor+axes+ipms;
		}

		// since a module can have many IOs, animating the progress bar can
		// actually slow to a crawl
		public void createObjects(ControllerResource con,object pw,int totalIO)
		{
			// count runs across all kinds and drives the progress bar, which steps only when count
			// is a multiple of 25, e.g. 60 objects step at 0, 25 and 50.
			int count=0;
			bool ethercat_type=false;
			// pw must be null or an object that is both an IProgressCallback and a ProgressWindow,
			// since it is cast to each; null skips all progress updates.
			IProgressCallback pc=(IProgressCallback)pw; // progress window
			if(pc!=null) pc.Begin(0,totalIO); // set the total amount of "ticks"
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			// A module whose text contains "41" gets ECAT_Axis nodes and its analog nodes are
			// marked EtherCAT_Based; any other module gets plain Axis nodes.
			if(!Text.Contains("41"))
			{
				if(pc!=null&&axes>0)pc.SetText("Please wait, creating axes...");
				if(pc!=null) ((ProgressWindow)pc).Refresh();
				for(int x=0,y=axes;x<y;x++)
				{
					if(count%25==0)
					{
						if(pc!=null)pc.StepTo(count);
						if(pc!=null) ((ProgressWindow)pc).Refresh();
					}
					ResourceObjectNode n=new Axis();
					Nodes.Add(n);
					((Axis)n).handleStepper();
					count++;
				}
			}
			else
			{
				ethercat_type=true;
				for(int x=0,y=axes;x<y;x++)
				{
					if(count%25==0)
					{
						if(pc!=null)pc.StepTo(count);
						if(pc!=null) ((ProgressWindow)pc).Refresh();
					}
					ResourceObjectNode n=new ECAT_Axis();
					Nodes.Add(n);
					((ECAT_Axis)n).handleStepper();
					count++;
				}
			}
			if(pc!=null&&ain>0)pc.SetText("Please wait, creating ains...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			// Kinds are created in a fixed order: axes, analog inputs, analog outputs, digital
			// inputs, digital outputs, encoders, sensors, then IPMs.
			for(int x=0,y=ain;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new AnalogInput();
				((AnalogInput)n).EtherCAT_Based=ethercat_type;
				Nodes.Add(n);
				count++;
			}
			if(pc!=null&&aout>0)pc.SetText("Please wait, creating aouts...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			for(int x=0,y=aout;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new AnalogOutput();
				((AnalogOutput)n).EtherCAT_Based=ethercat_type;
				Nodes.Add(n);
				count++;
			}
			if(pc!=null&&din>0)pc.SetText("Please wait, creating dins...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			for(int x=0,y=din;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new DigitalInput();
				Nodes.Add(n);
				count++;
			}
			if(pc!=null&&dout>0)pc.SetText("Please wait, creating douts...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			for(int x=0,y=dout;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new DigitalOutput();
				Nodes.Add(n);
				count++;
			}
			// Encoders and sensors are created without changing the progress text, so the previous
			// label stays shown.
			for(int x=0,y=enc;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new Encoder();
				Nodes.Add(n);
				count++;
			}
			for(int x=0,y=sensor;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new Sensor();
				Nodes.Add(n);
				count++;
			}
			if(pc!=null&&ipms>0)pc.SetText("Please wait, creating ipms...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			for(int x=0,y=ipms;x<y;x++)
			{
				if(count%25==0)
				{
					if(pc!=null)pc.StepTo(count);
					if(pc!=null) ((ProgressWindow)pc).Refresh();
				}
				ResourceObjectNode n=new IPM();
				Nodes.Add(n);
				count++;
			}
			if(pc!=null)pc.SetText("Please wait, updating resource tree...");
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			if(pc!=null) ((ProgressWindow)pc).Refresh();
			// Logical names are recomputed once after all nodes exist, passing the same progress
			// window on.
			updateParentLogicalNames(true,pw);
			if(pc!=null)pc.End();
		}

		/// <summary>
		/// Position among sibling modules only, skipping other node kinds: under children [module
		/// A, folder, module B], B gets 1. Returns -1 with no parent or when not found.
		/// </summary>
		public int getIndex()
		{
			if(Parent==null)
				return -1;
			TreeNodesCollection tnc=(Parent as UltraTreeNode).Nodes;
			for(int x=0,y=0,z=tnc.Count;y<z;y++)
			{
				if(tnc[y] is ModuleResource)
				{
					if(tnc[y].Equals(this))
						return x;
					x++;
				}
			}
			return -1;
		}

		/// <summary>
		/// Number of modules under the parent, counted by NodeUtils; 0 when detached.
		/// </summary>
		public int getCount()
		{
			if(Parent==null)
				return 0;
			return NodeUtils.getCount(Parent,typeof(ModuleResource));
		}

		/// <summary>
		/// Counts only direct children that are ResourceObjectNodes with IsNamed set.
		/// </summary>
		public int getAssignedCount()
		{
			TreeNodesCollection tnc=Nodes;
			int x=0;
			for(int y=0,z=tnc.Count;y<z;y++)
			{
				if(tnc[y] is ResourceObjectNode&&(tnc[y] as ResourceObjectNode).IsNamed)
					x++;
			}
			return x;
		}

		/// <summary>
		/// Unassigning runs first, while the module is still in the tree; proxy views are then
		/// removed before the module is detached from its parent.
		/// </summary>
		public void handleDelete(bool unassign,ResourceNode unassigned)
		{
			if(unassign)
				handleUnassign(unassigned,true);
			ViewManager.delProxyNodes(this);
			UltraTreeNode p=Parent;
			if(p==null)
				return;
			p.Nodes.Remove(this);
			updateParentLogicalNames(true,null);
		}

		/// <summary>
		/// Every child is cast to ResourceObjectNode. Unnamed objects stay; named ones either just
		/// lose their FriendlyName when unassigned is null, or are moved under unassigned with
		/// LogicalName cleared.
		/// </summary>
		public void handleUnassign(ResourceNode unassigned,bool delete)
		{
			ArrayList v=new ArrayList();
			TreeNodesCollection tnc=Nodes;
			for(int i=tnc.Count,j=0;j<i;j++)
			{
				ResourceObjectNode ron=(ResourceObjectNode)tnc[j];
				if(!ron.IsNamed) // don't unassign 'N/A' objects
					continue;
				if(unassigned==null)
					ron.FriendlyName="";
				else
				{
					// Removing shifts later children down, so j and i both step back: removing
					// child 2 of 5 checks the new child 2 next with bound 4.
					if(delete)
					{
						Nodes.Remove(ron);
						j--;
						i--;
					}
					else
					{
						// Without delete the slot is refilled by a fresh object of the same type,
						// collected in v so proxy nodes are added for it, while the original moves
						// to unassigned.
						tnc[j]=ResourceObject.NewResourceObjectNodeByType(ron);
						v.Add(tnc[j]);
					}
					ron.LogicalName="";
					unassigned.Nodes.Add(ron);
				}
			}
			ViewManager.addProxyNodes((ResourceNode[])v.ToArray(typeof(ResourceNode)));
			updateParentLogicalNames(true,null);
		}

		/// <summary>
		/// Looks at most one level above the direct parent: a module under controller B that sits
		/// inside controller A yields A. Returns null when the parent is not a ControllerResource.
		/// </summary>
		public ControllerResource getRootController()
		{
			if(Parent==null)
				return null;
			ControllerResource crparent=(Parent as ControllerResource);
			if(crparent==null)
				return null;
			if(crparent.Parent==null)
				return crparent;
			if(crparent.Parent is ControllerResource) // module is in another controller
				return (crparent.Parent as ControllerResource);
			return crparent;
		}

		// update this module's parents logical name
		public void updateParentLogicalNames(bool updateDigitals,object pw)
		{
			ControllerResource crParent=getRootController();
			if(crParent==null)
				return; // unassigned module
			crParent.updateLogicalNames(updateDigitals,pw);
		}
	
	}
}
