/*
 * Loads an embedded XML catalogue of QS4 steps once and answers XPath queries against it: a step
 * by id, the steps in a category, and the sorted list of all categories. A single shared instance
 * is created lazily by getInstance. Every query uses the qs prefix registered in the constructor.
 * Each answer is memoised in a dictionary or array, so its XPath runs only once per key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

namespace QuickBuilder.QS
{
    public class QS4Info {

        private static QS4Info qs4i;


        private readonly XmlDocument qs4steps = new XmlDocument();
        private readonly XmlNamespaceManager nsMgr;
        private readonly Dictionary<string, XmlNode> idNodes = new Dictionary<string, XmlNode>();
        private readonly Dictionary<string, XmlNodeList> categoryNodes = new Dictionary<string, XmlNodeList>();
        private string[] Cats = null;

        public QS4Info() {
            // Any failure while reading the resource is swallowed, which leaves the document
            // empty.
            try
            {
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.QS4Steps.xml");
                XmlTextReader reader = new XmlTextReader(s);
                // With no resolver set, external DTDs or entities referenced by the XML are not
                // fetched.
                reader.XmlResolver = null;
                qs4steps.Load(reader);
            }
            catch (Exception)
            {
            }

            nsMgr = new XmlNamespaceManager(qs4steps.NameTable);
            nsMgr.AddNamespace("qs", "http://ctc-control.com/xml/qs4steps.xsd");
        }


        public static QS4Info getInstance() {
            if (qs4i == null)
                qs4i = new QS4Info();
            return qs4i;
        }

        /// <summary>
        /// Quotes a value for XPath 1.0, which has no escape sequences. Plain values go in single
        /// quotes, values containing ' go in double quotes, and values holding both are split and
        /// rejoined with concat; for example, a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value) {
            if (value == null)
                return "''";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public XmlNode SelectIDNode(String id) {
            // A null result is cached as well, so an unknown id is not searched for again.
            if (!this.idNodes.ContainsKey(id)) {
                string xpathStr = "/qs:qs4steps/qs:qs4step[@id=" + XPathLiteral(id) + "]";
                this.idNodes[id] = this.qs4steps.DocumentElement.SelectSingleNode(xpathStr, this.nsMgr);
        }
            return this.idNodes[id];
        }

        public XmlNodeList SelectCategoryNodes(string category) {
            if (!this.categoryNodes.ContainsKey(category)) {
                string xpathStr = "/qs:qs4steps/qs:qs4step[@cat=" + XPathLiteral(category) + "]";
                this.categoryNodes[category] = this.qs4steps.DocumentElement.SelectNodes(xpathStr, this.nsMgr);
        }
            return this.categoryNodes[category];
    }

        public string[] Categories() {
            if (this.Cats == null) {
                ArrayList s = new ArrayList();
                string xpathStr = "/qs:qs4steps/qs:qs4step";
                XmlNodeList list = this.qs4steps.DocumentElement.SelectNodes(xpathStr, this.nsMgr);
                string cat;
                foreach (XmlNode node in list) {
                    // Collects each step's cat attribute once, then sorts the list so the cached
                    // array is alphabetical.
                    cat = node.Attributes["cat"].Value;
                    if (!s.Contains(cat))
                        s.Add(cat);
                }
                s.Sort();
                this.Cats = (string[]) s.ToArray(typeof(string));
    }
            return this.Cats;
}
}
}
