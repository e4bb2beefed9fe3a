/*
 * Keeps a named library of reusable items and moves it to and from XML. Each entry in items is a
 * list-view row: its text is the name, sub-items 1 to 3 hold description, modified and user, and
 * its Tag carries a LibraryItem with an SFC document and its resource nodes. WriteXml and ReadXml
 * use the same fixed element order, so changing one means changing the other.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using QuickBuilder.SFC;
using QuickBuilder.ProjectResources;

#endregion

namespace QuickBuilder
{
	/// <summary>
	/// Payload stored in a library row's Tag: one SFC document plus the resource nodes that travel
	/// with it.
	/// </summary>
	public class LibraryItem
	{
		public SFCDocument document = new SFCDocument();
		public List<ResourceObjectNode> resources = new List<ResourceObjectNode> ();
	}

	public class Library : IXmlSerializable
	{

		public string filename;
		public string shortname;

		public List<ListViewItem> items = new List<ListViewItem> ();

		public virtual void ReadXml (XmlReader r)
		{
			r.ReadStartElement("Library");
			// Loops while the reader is positioned on an item element; the children must come in
			// the order name, description, modified, user, document, resources.
			while (r.LocalName.Equals("item")) {
				r.Read();
				ListViewItem item = new ListViewItem(r.ReadElementString("name"));
				// Image index 0 is used for every library row.
				item.ImageIndex = 0;
				item.SubItems.Add(r.ReadElementString("description"));
				item.SubItems.Add(r.ReadElementString("modified"));
				item.SubItems.Add(r.ReadElementString("user"));
				LibraryItem li = new LibraryItem();
				li.document = new SFCDocument();
				li.document.ReadXml(r);
				// An empty resources element is consumed whole; otherwise each child is built from
				// its class attribute and then reads its own content.
				if (r.IsEmptyElement) {
   					r.ReadElementString("resources");
				}
				else {
					r.ReadStartElement("resources");
					while (r.NodeType != XmlNodeType.EndElement) {
						ResourceObjectNode ron = ResourceObject.NewResourceObjectNodeByType(r.GetAttribute("class"));
						ron.ReadXml(r);
						li.resources.Add(ron);
					}
					r.ReadEndElement();
				}
				item.Tag = li;
				items.Add(item);
				r.ReadEndElement();
			}
			// A reader already at end of file has no closing Library tag left to consume.
			if (r.ReadState == ReadState.EndOfFile)
				return;
			r.ReadEndElement();
		}
		
		public virtual void WriteXml (XmlWriter w)
		{
			w.WriteStartElement("Library");
			foreach (ListViewItem child in items) {
				w.WriteStartElement("item");
				w.WriteElementString("name", child.Text);
				// Assumes the row has three sub-items and a LibraryItem Tag, as rows built by
				// ReadXml do.
				w.WriteElementString("description", child.SubItems[1].Text);
				w.WriteElementString("modified", child.SubItems[2].Text);
				w.WriteElementString("user", child.SubItems[3].Text);
				LibraryItem li = child.Tag as LibraryItem;
				li.document.WriteXml(w);
				w.WriteStartElement("resources");
				foreach (ResourceObjectNode ron in li.resources) {
   					ron.WriteXml(w);
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		public override string ToString ()
		{
			// The extension test ignores case, for example "Pumps.QBL" displays as "Pumps".
			if (shortname.ToLower().EndsWith(".qbl"))
				return shortname.Substring(0, shortname.Length - 4);
			return shortname;
		}
	}
}
