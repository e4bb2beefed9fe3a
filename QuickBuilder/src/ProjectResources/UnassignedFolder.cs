/*
 * Tree folder labeled "Unassigned" whose children sort ascending, saved as a "ufolder" element
 * holding its base elements followed by a "nodes" list.
 */
using System.Collections.Generic;
using System.Xml;
using Infragistics.Win.UltraWinTree;
using System.Xml.Serialization;
using System.Xml.Schema;
using QuickScope;


namespace QuickBuilder.ProjectResources {
    public class UnassignedFolder : ResourceNode, IXmlSerializable {

        public UnassignedFolder() {
            Override.NodeAppearance.Image = 2;
            Nodes.Override.Sort = SortType.Ascending;
			Text = "Unassigned";
        }

        /// <summary>
        /// Reads in the order WriteXml writes, and replaces any existing children with the ones
        /// read.
        /// </summary>
        public override void ReadXml(XmlReader r) {
            r.Read(); // move past element name
            readBaseElements(r);

            Nodes.Clear();
            Nodes.AddRange((UltraTreeNode[])readNodes("nodes", r));
            r.ReadEndElement();
        }

        public override void WriteXml(XmlWriter w) {
            w.WriteStartElement("ufolder");
            writeBaseElements(w);
            writeNodes(this, "nodes", w);
            w.WriteEndElement();
        }

    }
}
