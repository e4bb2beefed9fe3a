using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using DevExpress.XtraGrid.Columns;
using Infragistics.Win.UltraWinTree;
using LorriRio;
using QuickBuilder.Project;
using Util;
using Xceed.FileSystem;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// A controller of the project, made from a catalogue (restbl) row: a programmable controller at
	/// the top of the tree, or an expansion unit inside one. Its children are its slots (modules and
	/// expansions), then, for a top-level controller, the folders of its logical objects and its
	/// unassigned folder. It holds the settings of the link (address, password, timeouts; the text
	/// command line answers with telnetPrompt()), of the build and of the download, names the
	/// physical objects in its slots (logical names such as "DIN 5") and opens the windows that
	/// work on the live controller. Saved as a "controller" element: the base elements, "fname",
	/// one element per setting named as the setting, then "nodes".
	/// </summary>
	[Serializable()]
	public class ControllerResource : ResourceNode, IXmlSerializable
	{
		public enum compilerTypes {Auto, OS5_5, CAB_Main, PC_Realtime, PC_Realtime6_3, PC_Realtime7_0}
		/// <summary>
		/// none is the legacy step byte-code; from optimized_no_debug on steps become C code, from
		/// optimized_Quickstep_no_debug on in the Quickstep layout.
		/// </summary>
		public enum optimizeTypes {none, optimized_no_debug, optimized_debug, optimized_Quickstep_no_debug, optimized_Quickstep_debug}
		public enum ecatModeTypes {None, CTC_Standalone, TwinCAT_QBMode, TwinCAT_Standalone}
		/// <summary>
		/// The controller folder a project is published to.
		/// </summary>
		public enum PublishPath {ramdisk, FLASH}
		/// <summary>
		/// common: the controller's CRC is the project's; unique: every build gets a new symbol GUID.
		/// </summary>
		public enum crcModeTypes {common, unique}

		/// <summary>
		/// Name, default value (which gives the type), category and description of each setting.
		/// </summary>
		private static readonly object[][] settingSpecs=new object[][]{
			new object[]{"Address","","Connection","Network address of the controller (ip, ctudp=ip or cttcp=ip)"},
			new object[]{"Password","","Connection","Password of the controller's 'admin' user"},
			new object[]{"Timeout_TELNET",5000,"Connection","Command line timeout (ms)"},
			new object[]{"Timeout_FTP",30000,"Connection","File transfer timeout (ms)"},
			new object[]{"Timeout_DEBUG_WINDOW",500,"Connection","Refresh period of the watch and view windows (ms)"},
			new object[]{"Compiler",compilerTypes.Auto,"Build","Target system of the controller"},
			new object[]{"Optimization",optimizeTypes.optimized_debug,"Build","Code generation"},
			new object[]{"Tick",10,"Build","Controller tick (ms)"},
			new object[]{"CaptureDepth",1000,"Build","Samples held by a capture"},
			new object[]{"EncryptionKey","","Build","Key the published program is encrypted with (empty: not encrypted)"},
			new object[]{"QB_Version",0.0,"Build","Program version; above 0 it can be increased on each build"},
			new object[]{"CRCMode",crcModeTypes.common,"Build","How the program is identified to the controller"},
			new object[]{"ECATMode",ecatModeTypes.None,"EtherCAT","EtherCAT slave mapping mode"},
			new object[]{"AutoAddEtherCAT_Devices",false,"EtherCAT","Add the EtherCAT devices found to the program"},
			new object[]{"ModuleIdent",2,"EtherCAT","First module ident of the EtherCAT slave description"},
			new object[]{"DirectoryPrefix",PublishPath.FLASH,"Publish","Controller folder to publish to"},
			new object[]{"FileName","project.gz","Publish","Program archive name on the controller"},
			new object[]{"SYMName","project.sym","Publish","Symbol file name"},
			new object[]{"StoreSourceProject",false,"Publish","Store the project in the program archive"},
			new object[]{"MakeStartupProject",true,"Publish","Make the published program the startup project"},
			new object[]{"AutoSaveProject",true,"Publish","Save the project after a successful translation"},
		};

		private Hashtable settings=new Hashtable();
		private string friendlyName="";
		private string caption="";
		private int slots;
		private ResourceGridView gridView;
		private List<ProxyResourceObject> gridList=new List<ProxyResourceObject>();

		/// <summary>
		/// The controller's unassigned folder (a top-level controller's last child), or null.
		/// </summary>
		public UnassignedFolder unassigned;
		/// <summary>
		/// The project tree node of the controller's pages; set by that node.
		/// </summary>
		public ProjectNode pages;
		/// <summary>
		/// The last translation's program archive (null until translated) and its CRC.
		/// </summary>
		public MemoryFile translatedArchive;
		public long CRC;

		public ControllerExplorer ceWindow;
		public BACnetExplorer beWindow;
		public EtherCATExplorer ecWindow;
		public EtherCATLicense lcWindow;
		public EtherCATUserOptions userWindow;
		public StatusAndConfigure scWindow;

		public ControllerResource() : base()
		{
		}

		public ControllerResource(int id) : base()
		{
			this.id=id;
			postInit();
		}

		void postInit()
		{
			DS_ResTbl.restblRow rr=GlobalData.getRowbyID(id,"id");
			type=rr.type;
			caption=rr.resource;
			slots=rr.IsslotsNull()?0:rr.slots;
			Override.NodeAppearance.Image=mapType(type);
			foreach(UltraTreeNode n in Nodes)
			{
				if(n is UnassignedFolder)
					unassigned=(UnassignedFolder)n;
			}
			updateText();
		}

		void updateText()
		{
			Text=friendlyName.Length>0?friendlyName:caption;
			if(pages!=null)
				pages.Text=ToString();
		}

		/// <summary>
		/// The name of the controller's pages: "CTL-3", and "CTL-3 [Line]" once named (the import
		/// asks for a named controller by the bracket).
		/// </summary>
		public override string ToString()
		{
			return friendlyName.Length>0?caption+" ["+friendlyName+"]":caption;
		}

		#region settings

		public override void init()
		{
			base.init();
			ptbl.Properties.Add(new PropertySpec("name",typeof(string),"General","Name of the controller"));
			foreach(object[] s in settingSpecs)
			{
				settings[s[0]]=s[1];
				ptbl.Properties.Add(new PropertySpec((string)s[0],s[1].GetType(),(string)s[2],(string)s[3],s[1]));
			}
		}

		public override void getValue(object sender,PropertySpecEventArgs e)
		{
			if(e.Property.Name.Equals("name"))
				e.Value=FriendlyName;
			else if(settings.ContainsKey(e.Property.Name))
				e.Value=settings[e.Property.Name];
			else
				base.getValue(sender,e);
		}

		public override void setValue(object sender,PropertySpecEventArgs e)
		{
			if(e.Property.Name.Equals("name"))
				FriendlyName=(string)e.Value;
			else if(settings.ContainsKey(e.Property.Name))
			{
				settings[e.Property.Name]=e.Value;
				firePropertyChange();
			}
			else
				base.setValue(sender,e);
		}

		public override string FriendlyName
		{
			get {return friendlyName;}
			set
			{
				friendlyName=value??"";
				updateText();
				firePropertyChange();
				fireUpdateFNCalled();
			}
		}

		public string Address {get {return (string)settings["Address"];} set {settings["Address"]=value;}}
		public string Password {get {return (string)settings["Password"];} set {settings["Password"]=value;}}
		public int Timeout_TELNET {get {return (int)settings["Timeout_TELNET"];} set {settings["Timeout_TELNET"]=value;}}
		public int Timeout_FTP {get {return (int)settings["Timeout_FTP"];} set {settings["Timeout_FTP"]=value;}}
		public int Timeout_DEBUG_WINDOW {get {return (int)settings["Timeout_DEBUG_WINDOW"];} set {settings["Timeout_DEBUG_WINDOW"]=value;}}
		public compilerTypes Compiler {get {return (compilerTypes)settings["Compiler"];} set {settings["Compiler"]=value;}}
		public optimizeTypes Optimization {get {return (optimizeTypes)settings["Optimization"];} set {settings["Optimization"]=value;}}
		public int Tick {get {return (int)settings["Tick"];} set {settings["Tick"]=value;}}
		public int CaptureDepth {get {return (int)settings["CaptureDepth"];} set {settings["CaptureDepth"]=value;}}
		public string EncryptionKey {get {return (string)settings["EncryptionKey"];} set {settings["EncryptionKey"]=value;}}
		public double QB_Version {get {return (double)settings["QB_Version"];} set {settings["QB_Version"]=value;}}
		public crcModeTypes CRCMode {get {return (crcModeTypes)settings["CRCMode"];} set {settings["CRCMode"]=value;}}
		public ecatModeTypes ECATMode {get {return (ecatModeTypes)settings["ECATMode"];} set {settings["ECATMode"]=value;}}
		public bool AutoAddEtherCAT_Devices {get {return (bool)settings["AutoAddEtherCAT_Devices"];} set {settings["AutoAddEtherCAT_Devices"]=value;}}
		public int ModuleIdent {get {return (int)settings["ModuleIdent"];} set {settings["ModuleIdent"]=value;}}
		public PublishPath DirectoryPrefix {get {return (PublishPath)settings["DirectoryPrefix"];} set {settings["DirectoryPrefix"]=value;}}
		public string FileName {get {return (string)settings["FileName"];} set {settings["FileName"]=value;}}
		public string SYMName {get {return (string)settings["SYMName"];} set {settings["SYMName"]=value;}}
		public bool StoreSourceProject {get {return (bool)settings["StoreSourceProject"];} set {settings["StoreSourceProject"]=value;}}
		public bool MakeStartupProject {get {return (bool)settings["MakeStartupProject"];} set {settings["MakeStartupProject"]=value;}}
		public bool AutoSaveProject {get {return (bool)settings["AutoSaveProject"];} set {settings["AutoSaveProject"]=value;}}

		/// <summary>
		/// The folder that DirectoryPrefix FLASH stands for.
		/// </summary>
		public string flashPath
		{
			get {return "_system";}
		}

		private bool isPC
		{
			get {return Compiler==compilerTypes.PC_Realtime||Compiler==compilerTypes.PC_Realtime6_3||Compiler==compilerTypes.PC_Realtime7_0;}
		}

		public string controllerFileSeparator()
		{
			return isPC?"\\":"/";
		}

		/// <summary>
		/// The prompt of the controller's command line (TCP 23): "CTC 5300> " on the controller,
		/// "CTC PCRT> " on a PC realtime target.
		/// </summary>
		public string telnetPrompt()
		{
			return isPC?"CTC PCRT> ":"CTC 5300> ";
		}

		/// <summary>
		/// The prompt of the other kind of target: seeing it means the Compiler setting is wrong.
		/// </summary>
		public string telnetBadPrompt()
		{
			return isPC?"CTC 5300> ":"CTC PCRT> ";
		}

		/// <summary>
		/// The register link to the controller, or null without an address or an answer.
		/// </summary>
		public BinaryConnection Connection
		{
			get {return string.IsNullOrEmpty(Address)?null:BinaryConnection.getConnection(Address);}
		}

		public override void ReadXml(XmlReader r)
		{
			r.Read();
			readBaseElements(r);
			friendlyName=r.ReadElementString("fname");
			while(r.LocalName!="nodes")
			{
				string name=r.LocalName;
				string text=r.ReadElementString();
				if(settings.ContainsKey(name))
					settings[name]=TypeDescriptor.GetConverter(settings[name].GetType()).ConvertFromInvariantString(text);
			}
			Nodes.Clear();
			Nodes.AddRange(readNodes("nodes",r));
			r.ReadEndElement();
			postInit();
		}

		public override void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("controller");
			writeBaseElements(w);
			w.WriteElementString("fname",friendlyName);
			foreach(object[] s in settingSpecs)
			{
				object v=settings[s[0]];
				w.WriteElementString((string)s[0],TypeDescriptor.GetConverter(v.GetType()).ConvertToInvariantString(v));
			}
			writeNodes(this,"nodes",w);
			w.WriteEndElement();
		}

		#endregion

		#region slots and folders

		/// <summary>
		/// A controller inside another one; its objects belong to that one.
		/// </summary>
		public bool isExpansion
		{
			get {return Parent is ControllerResource;}
		}

		/// <summary>
		/// Holds pages of its own; an expansion runs its parent's program.
		/// </summary>
		public bool isProgrammable
		{
			get {return !isExpansion;}
		}

		/// <summary>
		/// Number of slots (modules and expansions) the controller takes; 0 is no limit.
		/// </summary>
		public int maxslots
		{
			get {return slots;}
		}

		/// <summary>
		/// The modules and expansions in the controller's slots.
		/// </summary>
		public List<ResourceNode> Controllers
		{
			get
			{
				List<ResourceNode> l=new List<ResourceNode>();
				foreach(UltraTreeNode n in Nodes)
				{
					if(isSlot(n))
						l.Add((ResourceNode)n);
				}
				return l;
			}
		}

		private static bool isSlot(UltraTreeNode n)
		{
			return n is ModuleResource||n is ControllerResource;
		}

		public bool CanAddModule
		{
			get {return true;}
		}

		/// <summary>
		/// Expansions go into top-level controllers only.
		/// </summary>
		public bool CanAddController
		{
			get {return !isExpansion;}
		}

		/// <summary>
		/// An expansion moves among its parent's slots; a top-level controller keeps its place.
		/// </summary>
		public bool CanMoveUp
		{
			get {return isExpansion&&Index>0&&isSlot(Parent.Nodes[Index-1]);}
		}

		public bool CanMoveDown
		{
			get {return isExpansion&&Index+1<Parent.Nodes.Count&&isSlot(Parent.Nodes[Index+1]);}
		}

		/// <summary>
		/// Position among the sibling controllers.
		/// </summary>
		public int getIndex()
		{
			if(Parent==null)
				return -1;
			int x=0;
			foreach(UltraTreeNode n in Parent.Nodes)
			{
				if(n==this)
					return x;
				if(n is ControllerResource)
					x++;
			}
			return -1;
		}

		/// <summary>
		/// Where a new module or expansion goes: after the last slot, before the folders.
		/// </summary>
		public int findInsertLocation(ResourceNode node)
		{
			for(int i=0;i<Nodes.Count;i++)
			{
				if(Nodes[i] is Folder||Nodes[i] is UnassignedFolder)
					return i;
			}
			return Nodes.Count;
		}

		/// <summary>
		/// Adds a folder for every kind of logical object, then the unassigned folder.
		/// </summary>
		public void createFolders()
		{
			foreach(ResourceObject.FolderTypeEnum f in Enum.GetValues(typeof(ResourceObject.FolderTypeEnum)))
			{
				if(f!=ResourceObject.FolderTypeEnum.NULL)
					Nodes.Add(new Folder(f));
			}
			unassigned=new UnassignedFolder();
			Nodes.Add(unassigned);
		}

		/// <summary>
		/// The folder for objects of obj's kind, or null.
		/// </summary>
		public Folder findInsertFolder(ResourceObjectNode obj)
		{
			if(isExpansion)
				return ((ControllerResource)Parent).findInsertFolder(obj);
			ResourceObject.FolderTypeEnum t=ResourceObject.FolderTypeEnumForResourceObject(obj);
			foreach(UltraTreeNode n in Nodes)
			{
				if(n is Folder&&((Folder)n).FolderType==t)
					return (Folder)n;
			}
			return null;
		}

		/// <summary>
		/// Where a newly defined object goes: its folder, else the unassigned folder.
		/// </summary>
		public ResourceNode getFolderForNewlyDefined(ResourceObjectNode obj)
		{
			if(isExpansion)
				return ((ControllerResource)Parent).getFolderForNewlyDefined(obj);
			return findInsertFolder(obj)??(ResourceNode)unassigned??this;
		}

		/// <summary>
		/// Numbers the physical objects in the controller's slots (its own, its modules', its
		/// expansions', in tree order) per kind from 1: "DIN n", "DOUT n", "AIN n", "AOUT n",
		/// "axis nnn", "IPM n", "ENC n", "REG n". A named digital point keeps its logical name unless
		/// updateDigitals is set, since it may share its channel with another object.
		/// </summary>
		public void updateLogicalNames(bool updateDigitals,object pw)
		{
			if(isExpansion)
			{
				((ControllerResource)Parent).updateLogicalNames(updateDigitals,pw);
				return;
			}
			nameSlots(this,new Hashtable(),updateDigitals);
		}

		/// <summary>
		/// After objects directly in the controller moved.
		/// </summary>
		public void updateBaseLogicalNames()
		{
			updateLogicalNames(false,null);
		}

		private static void nameSlots(ResourceNode parent,Hashtable counts,bool updateDigitals)
		{
			foreach(UltraTreeNode n in parent.Nodes)
			{
				if(isSlot(n))
				{
					nameSlots((ResourceNode)n,counts,updateDigitals);
					continue;
				}
				ResourceObjectNode o=n as ResourceObjectNode;
				string prefix=logicalPrefix(o);
				if(prefix==null)
					continue;
				int k=counts.ContainsKey(prefix)?(int)counts[prefix]+1:1;
				counts[prefix]=k;
				if(!updateDigitals&&(o is DigitalInput||o is DigitalOutput)&&o.LogicalName.Length>0)
					continue;
				string name=prefix+" "+(prefix=="axis"?k.ToString("D3"):k.ToString());
				if(o.LogicalName!=name)
					o.LogicalName=name;
			}
		}

		private static string logicalPrefix(ResourceObjectNode o)
		{
			if(o is DigitalInput) return "DIN";
			if(o is DigitalOutput) return "DOUT";
			if(o is AnalogInput) return "AIN";
			if(o is AnalogOutput) return "AOUT";
			if(o is Axis||o is ECAT_Axis) return "axis";
			if(o is IPM) return "IPM";
			if(o is Encoder) return "ENC";
			if(o is Sensor) return "REG";
			return null;
		}

		/// <summary>
		/// Analog points of a network module ("41" in its name) are EtherCAT based; that is not
		/// saved, so it is set again after a load.
		/// </summary>
		public void convertAnalogIO_To_EtherCAT()
		{
			foreach(ResourceNode m in SubCollection)
			{
				if(!(m is ModuleResource)||!m.Text.Contains("41"))
					continue;
				foreach(UltraTreeNode n in m.Nodes)
				{
					if(n is AnalogInput)
						((AnalogInput)n).EtherCAT_Based=true;
					if(n is AnalogOutput)
						((AnalogOutput)n).EtherCAT_Based=true;
				}
			}
		}

		/// <summary>
		/// Sets every object of the controller back to no EtherCAT slave access.
		/// </summary>
		public void RemoveEtherCAT_Slave_References()
		{
			foreach(ResourceObjectNode o in ResObjCollection)
			{
				if(o is Variable)
					((Variable)o).EtherCAT_Slave=ResourceObjectNode.EtherCAT_SlaveEnum.NA;
				else if(o is NVVariable)
					((NVVariable)o).EtherCAT_Slave=ResourceObjectNode.EtherCAT_SlaveEnum.NA;
				else if(o is DigitalInput)
					((DigitalInput)o).EtherCAT_Slave=DigitalInput.EtherCAT_SlaveEnum.NA;
				else if(o is DigitalOutput)
					((DigitalOutput)o).EtherCAT_Slave=DigitalOutput.EtherCAT_SlaveEnum.NA;
				else if(o is AnalogInput)
					((AnalogInput)o).EtherCAT_Slave=AnalogInput.EtherCAT_SlaveEnum.NA;
				else if(o is AnalogOutput)
					((AnalogOutput)o).EtherCAT_Slave=AnalogOutput.EtherCAT_SlaveEnum.NA;
			}
			QBMain.MainForm.edited(true);
		}

		/// <summary>
		/// Removes the controller, its objects and its pages from the project.
		/// </summary>
		public void handleDelete()
		{
			ViewManager.delProxyNodes(this);
			if(pages!=null&&pages.Parent!=null)
				pages.Parent.Nodes.Remove(pages);
			if(Parent!=null)
				Parent.Nodes.Remove(this);
			dispose();
		}

		public override void dispose()
		{
			foreach(Form f in new Form[]{ceWindow,beWindow,ecWindow,lcWindow,userWindow,scWindow})
			{
				if(f!=null)
					f.Close();
			}
			if(gridView!=null)
			{
				gridView.Dispose();
				gridView=null;
			}
			base.dispose();
		}

		#endregion

		#region grid view

		/// <summary>
		/// A grid of the controller's objects, one column per ProxyResourceObject property.
		/// </summary>
		public ResourceGridView gridv
		{
			get
			{
				if(gridView==null)
				{
					List<GridColumn> columns=new List<GridColumn>();
					foreach(PropertyInfo p in typeof(ProxyResourceObject).GetProperties())
					{
						GridColumn c=new GridColumn();
						c.FieldName=p.Name;
						c.Caption=p.Name;
						c.Visible=true;
						if(p.PropertyType==typeof(bool))
							c.ColumnEdit=new PictureCheck();
						columns.Add(c);
					}
					resobjCollectionChanged();
					gridView=new ResourceGridView(gridList,columns.ToArray());
					gridView.updateTitle(Text);
				}
				return gridView;
			}
		}

		public override void resobjCollectionChanged()
		{
			gridList.Clear();
			foreach(ResourceObjectNode o in ResObjCollection)
				gridList.Add(o.proxy);
			if(gridView!=null)
				gridView.resobjCollectionChanged();
		}

		public override void resobjCollectionItemChanged(ResourceObjectNode obj)
		{
			if(gridView!=null)
				gridView.resobjCollectionItemChanged(obj);
		}

		#endregion

		#region live controller

		/// <summary>
		/// Whether the controller runs the program translated here: its symbol table (read over the
		/// register link) must equal the one of the last translation. The answer is kept in
		/// QBMain.projectVerified. A match is reported when showResult is set; on a mismatch the user
		/// may go on anyway when askToContinue is set.
		/// </summary>
		public bool VerifyProject(bool showResult,bool askToContinue)
		{
			BinaryConnection c=Connection;
			int count=c==null?-1:c.getSymbolTableCount();
			if(count<0)
			{
				QBMain.Error("Controller '"+Text+"' does not answer at '"+Address+"'.");
				return false;
			}
			ArrayList local=QBMain.MainForm.controllerSymbols;
			bool same=count==local.Count;
			for(int i=0;same&&i<count;i++)
			{
				Symbol s=c.getSymbol(i);
				Symbol l=(Symbol)local[i];
				same=s!=null&&s.Name==l.Name&&s.RegisterOrObjectNumber==l.RegisterOrObjectNumber&&s.PropertyNumber==l.PropertyNumber;
			}
			QBMain.MainForm.projectVerified=same;
			if(same)
			{
				if(showResult)
					QBMain.Info("Controller '"+Text+"' runs the project translated here.");
				return true;
			}
			string text="Controller '"+Text+"' does not run the project translated here (the symbol tables differ).";
			if(askToContinue)
				return QBMain.getYesNo(text+"\nContinue anyway?")==DialogResult.Yes;
			QBMain.Error(text);
			return false;
		}

		public void openStatusAndConfigure()
		{
			if(scWindow==null)
			{
				scWindow=new StatusAndConfigure();
				scWindow.set(this);
				scWindow.Show(QBMain.MainForm);
			}
			scWindow.Activate();
		}

		/// <summary>
		/// With isFOE the explorer transfers files to or from EtherCAT slave slave in slot slot; an
		/// open explorer is replaced then.
		/// </summary>
		public void openControllerExplorer(bool isFOE,int slave,int slot)
		{
			if(isFOE&&ceWindow!=null)
				ceWindow.Close();
			if(ceWindow==null)
			{
				ceWindow=new ControllerExplorer(isFOE,slave,slot);
				// shown first: set queues work that updates the window from another thread
				ceWindow.Show(QBMain.MainForm);
				ceWindow.set(this);
			}
			ceWindow.Activate();
		}

		public void openBACnetExplorer()
		{
			if(beWindow==null)
			{
				beWindow=new BACnetExplorer();
				beWindow.set(this);
				beWindow.Show(QBMain.MainForm);
			}
			beWindow.Activate();
		}

		public void openEtherCATExplorer()
		{
			if(ecWindow==null)
			{
				ecWindow=new EtherCATExplorer();
				ecWindow.set(this);
				ecWindow.Show(QBMain.MainForm);
			}
			ecWindow.Activate();
		}

		/// <summary>
		/// The licence of the EtherCAT module on board/slot; an open window for another module is
		/// replaced (unless it is busy).
		/// </summary>
		public void openEtherCATLicense(int board,int slot)
		{
			if(lcWindow!=null)
				lcWindow.Close();
			if(lcWindow==null)
			{
				lcWindow=new EtherCATLicense(board,slot);
				lcWindow.refresh(this);
				lcWindow.Show(QBMain.MainForm);
			}
			lcWindow.Activate();
		}

		public void openUserOptions(int board,int slot)
		{
			if(userWindow!=null)
				userWindow.Close();
			if(userWindow==null)
			{
				userWindow=new EtherCATUserOptions(board,slot);
				userWindow.refresh(this);
				userWindow.Show(QBMain.MainForm);
			}
			userWindow.Activate();
		}

		#endregion
	}
}
