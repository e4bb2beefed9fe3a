/*
 * A project-tree node stands for a debug view (only the watch kind exists) and owns at most one
 * open IDebugWindow. The node holds the window's data and settings strings so they outlive the
 * window. Open creates the window and passes them in, Save and the two write methods copy them
 * back, and ReadXml restores them from the project file. WriteXml emits a pnode element with the
 * class name, the base elements, debugtype, data, settings and an empty nodes element, and ReadXml
 * reads them back in that order. Setting DebugType or reading XML refreshes the tree icon.
 */
using System;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.Project
{
    public class DebugNode : ProjectNode, IXmlSerializable
    {
        public enum DebugTypeEnum { watch };
        private DebugTypeEnum debugType;
        /// <summary>
        /// Both strings start empty; ReadXml turns empty values into null, and the write methods
        /// turn null back into empty elements.
        /// </summary>
        private string data = "";
        private string settings = "";
        /// <summary>
        /// Null until Open creates a window, and null again after dispose closes it; while set, its
        /// contents are what gets saved.
        /// </summary>
        public IDebugWindow debugWindow;
        public DebugNode()
        {
            init();
        }
        public DebugNode(string text)
            : base(text)
        {
            init();
        }
        public DebugNode(string text, DebugTypeEnum debugType)
            : this(text)
        {
            DebugType = debugType;
        }
        public override void dispose()
        {
            // Closes any open window and drops the reference, so a later Open creates a new one.
            base.dispose();
            if (debugWindow != null)
            {
                debugWindow.Close();
            }
            this.debugWindow = null;
        }
        public override void ReadXml(System.Xml.XmlReader r)
        {
            // Moves past the pnode start tag; the reads that follow must keep WriteXml's element
            // order.
            r.Read();
            readBaseElements(r);
            this.debugType = (DebugTypeEnum)Enum.Parse(typeof(DebugTypeEnum), r.ReadElementString("debugtype"));
            // readData and readSettings read an element only when the reader is on it, so a file
            // without data or settings still loads, with null values.
            data = readData(r);
            if (data.Length == 0)
            {
                data = null;
            }
            settings = readSettings(r);
            if (settings.Length == 0)
            {
                settings = null;
            }
            // Existing children are removed before readNodes loads the nodes element; WriteXml
            // always writes that element empty.
            this.Nodes.Clear();
            readNodes("nodes", r);
            r.ReadEndElement();
            this.updateImage();
        }
        public string readData(XmlReader r)
        {
            if (r.LocalName.Equals("data"))
            {
                return r.ReadElementString("data");
            }
            else
            {
                return "";
            }
        }
        public string readSettings(XmlReader r)
        {
            if (r.LocalName.Equals("settings"))
            {
                return r.ReadElementString("settings");
            }
            else
            {
                return "";
            }
        }
        public override void WriteXml(System.Xml.XmlWriter w)
        {
            w.WriteStartElement("pnode");
            w.WriteAttributeString("class", this.GetType().ToString());
            writeBaseElements(w);
            w.WriteElementString("debugtype", DebugType.ToString());
            writeData(w);
            writeSettings(w);
            w.WriteStartElement("nodes");
            w.WriteEndElement();
            w.WriteEndElement();
        }
        public void writeData(System.Xml.XmlWriter w)
        {
            if (debugWindow != null)
            {
                // The open window's current Data replaces the stored copy, so the file gets what
                // the window now holds.
                data = debugWindow.Data;
            }
            w.WriteElementString("data", (data == null) ? "" : data);
        }
        public void writeSettings(System.Xml.XmlWriter w)
        {
            if (debugWindow != null)
            {
                settings = debugWindow.Settings;
            }
            w.WriteElementString("settings", (settings == null) ? "" : settings);
        }
        /// <summary>
        /// Common object initializer.
        /// </summary>
        private void init()
        {
            // Runs from every constructor, setting the icon for the default debugType, which is
            // watch, the enum's only value.
            Key = null;
            this.updateImage();
        }
        private void updateImage()
        {
            switch (debugType)
            {
                case DebugTypeEnum.watch:
                    Override.NodeAppearance.Image = 20;
                    break;
                default:
                    break;
            }
            // The fore color is reset for every type, while only watch changes the image.
            Override.NodeAppearance.ForeColor = Color.Black;
        }
        // Properties ---------------------------
        public DebugTypeEnum DebugType
        {
            get { return debugType; }
            set { debugType = value; updateImage(); }
        }
        public bool CanRename
        {
            get
            {
                switch (debugType)
                {
                    case DebugTypeEnum.watch: return true;
                    default: return false;
                }
            }
        }
        public string DebugTypeName
        {
            get
            {
                switch (debugType)
                {
                    case DebugTypeEnum.watch: return "watch";
                    default: return "unknown";
                }
            }
        }
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Renaming the node also updates the title of its open window, if there is one.
                if (debugWindow != null) debugWindow.updateTitle(value);
            }
        }
        public override string ToolTipText
        {
            get
            {
                switch (debugType)
                {
                    // For a node named "Motor1" the tooltip is "watch", a line break, then
                    // "Motor1".
                    case DebugTypeEnum.watch: return DebugTypeName + Environment.NewLine + Text;
                    default: return null;
                }
            }
        }
        /// <summary>
        /// Called by ProjectTreeWindow
        /// </summary>
        public void Open()
        {
            switch (debugType)
            {
                case DebugTypeEnum.watch:
                    // This invokes create the window and moves it forward
                    if (this.debugWindow != null)
                    {
                        // An existing window is brought forward and keeps its current contents
                        // rather than the node's stored copy.
                        this.debugWindow.ShowWindow();
                    }
                    else
                    {
                        this.debugWindow = new DebugWatchWindow(this);
                        this.debugWindow.ShowWindow();
                        // The stored data and settings are handed to a new window only after
                        // ShowWindow has run.
                        this.debugWindow.Data = this.data;
                        this.debugWindow.Settings = this.settings;
                    }
                    break;
            }
        }
        /// <summary>
        /// Called by debuteWatchWindow
        /// </summary>
        public void Save(string data, string settings)
        {
            // Stores the window's contents on the node so they survive after the window closes;
            // other debug types ignore the call.
            switch (debugType)
            {
                case DebugTypeEnum.watch:
                    this.data = data;
                    this.settings = settings;
                    break;
            }
        }
    }
}
