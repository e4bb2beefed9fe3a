using System.Xml;
using System.Xml.Serialization;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// A controller's folder for one kind of logical resource object ("Variables", "PIDs"...).
	/// Saved as a "vfolder" element; its kind is kept in the node's type.
	/// </summary>
	public class Folder : ResourceNode, IXmlSerializable
	{
		public Folder()
		{
		}

		public Folder(ResourceObject.FolderTypeEnum folderType)
		{
			type=(int)folderType;
			postInit();
		}

		public ResourceObject.FolderTypeEnum FolderType
		{
			get {return (ResourceObject.FolderTypeEnum)type;}
		}

		void postInit()
		{
			Text=ResourceObject.FolderNameForFolderTypeEnum(FolderType);
			Override.NodeAppearance.Image=0;
			Nodes.Override.Sort=SortType.Ascending;
		}

		public override void ReadXml(XmlReader r)
		{
			r.Read();
			readBaseElements(r);
			Nodes.Clear();
			Nodes.AddRange(readNodes("nodes",r));
			r.ReadEndElement();
			postInit();
		}

		public override void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("vfolder");
			writeBaseElements(w);
			writeNodes(this,"nodes",w);
			w.WriteEndElement();
		}
	}
}
