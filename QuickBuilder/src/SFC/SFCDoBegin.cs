/*
 * Builds a step node for a "do" or "begin" action from a coloured title, the editable step name
 * and a task-list text, added in that order. The subclasses only fix the type string, which picks
 * the title and is returned by getDBType. fitName is shared with the decision node to widen a node
 * after a rename. The task list is saved ahead of the base data and restored in the same order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using Northwoods.Go;

namespace QuickBuilder.SFC
{
    /// <summary>
    /// A step that starts the tasks of its task list: "do" runs them and waits until they are
    /// done, "begin" runs them beside this task. The list is the task names apart by spaces, saved
    /// as a "tasklist" element.
    /// </summary>
    [Serializable]
    public class SFCDoBegin : SFCBase
    {
        /// <summary>
        /// Fixed at construction. The parameterless constructor gives "do", and any text other than
        /// "do" shows the title "Begin".
        /// </summary>
        private readonly string dbType;
        private GoText tasklist;

        public SFCDoBegin() : this("do")
        {
        }

        protected SFCDoBegin(string dbType)
        {
            this.dbType = dbType;
            ClearItems();
            // The title uses ID_unused, while the task list carries ID_tasklist.
            GoText title = GoTextQB.CreateText(dbType == "do" ? "Do" : "Begin", false, GoTextQB.ID_unused);
            title.BackgroundColor = Color.PaleGreen;
            AddItem(title, null, null);
            stepname.TextColor = Color.Black;
            stepname.BackgroundColor = Color.CornflowerBlue;
            AddItem(stepname, null, null);
            tasklist = GoTextQB.CreateText("", true, GoTextQB.ID_tasklist);
            tasklist.BackgroundColor = Color.LightGray;
            AddItem(tasklist, null, null);
        }

        public string getDBType()
        {
            return dbType;
        }

        public string getTaskList()
        {
            return tasklist.Text;
        }

        public override GoObject CreateEndPort(bool top)
        {
            return new SFCPort(top, false, false);
        }

        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if (observed.Equals(stepname) && subhint == GoText.ChangedText)
                fitName(this, stepname);
        }

        /// <summary>
        /// A renamed step keeps its place and grows to fit the name.
        /// </summary>
        internal static void fitName(SFCBase node, GoText name)
        {
            // The location is saved before the width changes and set again afterwards. The width
            // is the larger of initialWidth and the measured name, so a short name never shrinks
            // the node below its first size. For example, a name measuring 40 with initialWidth 60
            // keeps the width at 60.
            PointF loc = node.Location;
            // Measuring needs a Graphics object. One is made from the main form's window handle
            // and disposed after the single measurement.
            using (Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle))
                node.ItemWidth = Math.Max(node.initialWidth, g.MeasureString(name.Text, name.Font).Width);
            node.Location = loc;
        }

        public override void colorCodeAsError(bool err)
        {
            tasklist.BackgroundColor = err ? Color.Pink : Color.LightGray;
        }

        public override void ReadXml2(XmlReader r)
        {
            // The task list must be read first, to match the order WriteXml2 writes.
            tasklist.Text = r.ReadElementString("tasklist");
            base.ReadXml2(r);
        }

        public override void WriteXml2(XmlWriter w)
        {
            w.WriteElementString("tasklist", tasklist.Text);
            base.WriteXml2(w);
        }

        public override GoObject CopyObject(GoCopyDictionary env)
        {
            SFCDoBegin s = (SFCDoBegin)base.CopyObject(env);
            // Only tasklist is looked up in env. The title item has no field that refers to it
            // after construction.
            s.tasklist = (GoText)((Hashtable)env)[tasklist];
            return s;
        }
    }

    [Serializable]
    public class SFCDo : SFCDoBegin
    {
        public SFCDo() : base("do")
        {
        }
    }

    [Serializable]
    public class SFCBegin : SFCDoBegin
    {
        public SFCBegin() : base("begin")
        {
        }
    }
}
