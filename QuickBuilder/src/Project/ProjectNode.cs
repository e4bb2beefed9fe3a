using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.Project
{
    /// <summary>
    /// A node of the project tree, and the base of its pages, documents and debug windows. Saved as
    /// a "pnode" element: class attribute, the base elements (the text), then "nodes" with the
    /// children that can be saved.
    /// </summary>
    public class ProjectNode : UltraTreeNode, IXmlSerializable
    {
        public ProjectNode() : base("")
        {
        }

        public ProjectNode(string text) : base(text)
        {
        }

        /// <summary>
        /// Builds an empty node of the named class; its ReadXml fills it in.
        /// </summary>
        public static ProjectNode newByType(string className)
        {
            return (ProjectNode)Activator.CreateInstance(Type.GetType(className, true));
        }

        public new virtual string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// The project tree shows no tip for a node whose text is null.
        /// </summary>
        public new virtual string ToolTipText
        {
            get { return null; }
        }

        public virtual void dispose()
        {
            foreach (UltraTreeNode n in Nodes)
            {
                if (n is ProjectNode)
                    (n as ProjectNode).dispose();
            }
        }

        public virtual void ReadXml(XmlReader r)
        {
            r.Read();
            readBaseElements(r);
            Nodes.Clear();
            readNodes("nodes", r);
            r.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter w)
        {
            w.WriteStartElement("pnode");
            w.WriteAttributeString("class", GetType().ToString());
            writeBaseElements(w);
            writeNodes("nodes", w);
            w.WriteEndElement();
        }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        protected virtual void readBaseElements(XmlReader r)
        {
            Text = r.ReadElementString("text");
        }

        protected virtual void writeBaseElements(XmlWriter w)
        {
            w.WriteElementString("text", Text);
        }

        /// <summary>
        /// Reads the children that writeNodes wrote and adds them to Nodes.
        /// </summary>
        protected void readNodes(string name, XmlReader r)
        {
            if (r.IsEmptyElement)
            {
                r.ReadElementString(name);
                return;
            }
            r.ReadStartElement(name);
            while (r.NodeType != XmlNodeType.EndElement)
                Nodes.Add((UltraTreeNode)Persist.deserializeObject((XmlTextReader)r));
            r.ReadEndElement();
        }

        protected void writeNodes(string name, XmlWriter w)
        {
            w.WriteStartElement(name);
            foreach (UltraTreeNode n in Nodes)
            {
                if (n is IXmlSerializable)
                    (n as IXmlSerializable).WriteXml(w);
            }
            w.WriteEndElement();
        }
    }
}
