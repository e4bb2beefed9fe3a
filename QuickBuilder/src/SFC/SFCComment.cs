/*
 * Provides a free-text comment box for a chart page. It is a text node with no ports, and its
 * other interface members return null, empty or fixed values. init sets up the look: an editable
 * multiline label, a faint blue fill, no border and a default size and text. WriteXml stores a
 * vobject element with the id, the bounds as attributes and the text. ReadXml reads those parts
 * back in the same order, so the two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Northwoods.Go;
using System.Xml.Serialization;
using System.Xml.Schema;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.Project;
using QuickBuilder.QS;
using C1.C1Preview;

namespace QuickBuilder.SFC
{
    [Serializable]
    public class SFCComment : GoTextNode, IVObject, IXmlSerializable
    {
        public SFCComment()
        {
            init(); // gets around serialization issues
        }
        internal void init()
        {
            // turn on multiline editing
            Label.Multiline = true;
            Label.Editable = true;
            Label.FontSize = 8;
            Label.Alignment = GoObject.MiddleLeft;
            Label.TextColor = System.Drawing.Color.Black;
            Shadowed = false;
            Pen = null;
            // An alpha of 30 out of 255 leaves the fill mostly transparent, so items behind the
            // comment stay visible.
            Brush = new SolidBrush(Color.FromArgb(30, Color.LightSkyBlue));
            // The default size is 96 by 32, written as multiples of 16.
            Size = new SizeF(6 * 16f, 2 * 16f);
            Text = "Multi-line Comment\r\nMulti-line Comment";
        }

        /// <summary>
        /// The GUID is always empty, and any value assigned to it is discarded.
        /// </summary>
        public String GUID
        {
            get { return ""; }
            set { }
        }
        public string ResILIconName => "comment.png";
        /// <summary>
        /// The first Read steps inside vobject to the id element. The x, y, w and h values are then
        /// read as attributes of the current node, which is expected to be bounds. The second Read
        /// moves past bounds to the text element, and ReadEndElement closes vobject.
        /// </summary>
        public virtual void ReadXml(XmlReader r)
        {
            r.Read();
            PartID = XmlConvert.ToInt32(r.ReadElementString("id"));

            float x = XmlConvert.ToSingle(r["x"]);
            float y = XmlConvert.ToSingle(r["y"]);
            Position = new PointF(x, y);
            Width = XmlConvert.ToSingle(r["w"]);
            Height = XmlConvert.ToSingle(r["h"]);

            r.Read();
            Text = r.ReadElementString("text");

            r.ReadEndElement();
        }
        public virtual void WriteXml(XmlWriter w)
        {
            w.WriteStartElement("vobject");
            // The class attribute records the runtime type name alongside the data.
            w.WriteAttributeString("class", GetType().ToString());

            w.WriteElementString("id", XmlConvert.ToString(PartID));

            w.WriteStartElement("bounds");
            w.WriteAttributeString("x", XmlConvert.ToString(Position.X));
            w.WriteAttributeString("y", XmlConvert.ToString(Position.Y));
            w.WriteAttributeString("w", XmlConvert.ToString(Width));
            w.WriteAttributeString("h", XmlConvert.ToString(Height));
            w.WriteEndElement();

            w.WriteElementString("text", Text);

            w.WriteEndElement();
        }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// No port is created for any spot, and the side-port accessors below also return null.
        /// </summary>
        protected override GoPort CreatePort(int spot)
        {
            return null;
        }

        #region IGoNode Members

        /// <summary>
        /// ID is always null and ignores assignment. Named is always true.
        /// </summary>
        public string ID { get { return null; } set { } }
        public bool Named { get { return true; } }

        public GoPort myTopPort()
        {
            return null;
        }

        public GoPort myBottomPort()
        {
            return null;
        }

        public GoPort myLeftSidePort()
        {
            return null;
        }

        public GoPort myRightSidePort()
        {
            return null;
        }

        #endregion

        #region IVObject Members

        public Document Code { get { return null; } set { } }

        public SFCPageNode Page { get { return null; } }

        public QS4Parse ParseResults { get { return null; } }

        #endregion

        #region IVObject Members

        public IVObject ParentTFE { get { return null; } set { } }

        #endregion

        #region IVObject Members


        public List<RenderObject> generateRenderObjects(C1PrintDocument doc,
            List<String> options, OutlineNode parentON)
        {
            return null;
        }

        #endregion
    }
}
