using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QuickBuilder
{
    /// <summary>
    /// A dictionary of simple keys and values (numbers, strings) that reads and writes itself as
    /// &lt;dictionary&gt;&lt;item key="k"&gt;value&lt;/item&gt;...&lt;/dictionary&gt;. The wrapper is
    /// written even when the dictionary is empty, so the element around it always has content and
    /// ReadXml always ends on that element's end tag.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void WriteXml(XmlWriter w)
        {
            w.WriteStartElement("dictionary");
            foreach (KeyValuePair<TKey, TValue> p in this)
            {
                w.WriteStartElement("item");
                w.WriteAttributeString("key", Convert.ToString(p.Key, CultureInfo.InvariantCulture));
                w.WriteString(Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        public void ReadXml(XmlReader r)
        {
            Clear();
            r.MoveToContent();
            if (r.IsEmptyElement)
            {
                r.Read();
                return;
            }
            r.ReadStartElement("dictionary");
            while (r.MoveToContent() == XmlNodeType.Element)
            {
                TKey key = (TKey)Convert.ChangeType(r.GetAttribute("key"), typeof(TKey), CultureInfo.InvariantCulture);
                this[key] = (TValue)Convert.ChangeType(r.ReadElementString("item"), typeof(TValue), CultureInfo.InvariantCulture);
            }
            r.ReadEndElement();
        }
    }
}
