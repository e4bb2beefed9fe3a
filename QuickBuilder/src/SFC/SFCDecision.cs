/*
 * Builds a flowchart decision node from three stacked items: the step name, an italic wrapping
 * condition text and a diamond, with a port on the diamond. The diamond's TFValue decides whether
 * the bottom or the right port is the true exit and which is the false exit, and the getters
 * follow those ports to the object and condition beyond them. The condition and TFValue are
 * written before the base data in XML and read back in the same order. CopyObject points both
 * fields at the cloned items.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using Northwoods.Go;

namespace QuickBuilder.SFC
{
    /// <summary>
    /// A decision: its condition picks one of two exits. The diamond shows the value that leads to
    /// the bottom exit ("True" at first, inverted by a double click); the right exit takes the
    /// other value. Saved as a "condition" and a "decision" element.
    /// </summary>
    [Serializable]
    public class SFCDecision : SFCBase
    {
        /// <summary>
        /// Turned pink by colorCodeAsError when the node is flagged. It wraps at the item width the
        /// node had when init ran.
        /// </summary>
        public GoText condition;
        private GoTextDiamond diamond;

        public SFCDecision()
        {
            init(this);
        }

        private static void init(SFCDecision d)
        {
            d.ClearItems();
            d.stepname.TextColor = Color.Black;
            d.stepname.BackgroundColor = Color.LightSalmon;
            d.AddItem(d.stepname, null, null);
            d.condition = GoTextQB.CreateText("", true, GoTextQB.ID_condition);
            d.condition.BackgroundColor = Color.LightGray;
            d.condition.Wrapping = true;
            d.condition.WrappingWidth = d.ItemWidth;
            d.condition.AutoResizes = true;
            d.condition.Italic = true;
            d.AddItem(d.condition, null, null);
            d.diamond = new GoTextDiamond();
            // Only the diamond gets a port here. myRightSidePort reads it back as the right port
            // of item 2, which is the third item added.
            d.AddItem(d.diamond, null, new SFCPort(false, true, false));
        }

        public override GoObject CreateEndPort(bool top)
        {
            return new SFCPort(top, false, false);
        }

        public override GoPort myRightSidePort()
        {
            return GetRightPort(2) as GoPort;
        }

        private GoPort truePort()
        {
            // Only the exact text "True" makes the bottom exit the true one. Any other value,
            // "False" included, swaps the two exits.
            return diamond.TFValue.Equals("True") ? myBottomPort() : myRightSidePort();
        }

        private GoPort falsePort()
        {
            return diamond.TFValue.Equals("True") ? myRightSidePort() : myBottomPort();
        }

        public IVObject getTrueDestObject()
        {
            return chasePort(truePort());
        }

        public IVObject getFalseDestObject()
        {
            return chasePort(falsePort());
        }

        public string getTrueDestCondition()
        {
            return findDestinationCondition(truePort());
        }

        public string getFalseDestCondition()
        {
            return findDestinationCondition(falsePort());
        }

        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            // A rename resizes the node by the same rule the do/begin steps use.
            if (observed.Equals(stepname) && subhint == GoText.ChangedText)
                SFCDoBegin.fitName(this, stepname);
        }

        public override void colorCodeAsError(bool err)
        {
            condition.BackgroundColor = err ? Color.Pink : Color.LightGray;
        }

        public override void ReadXml2(XmlReader r)
        {
            // Elements are read in the order WriteXml2 writes them: condition, decision, then the
            // base fields. A different order would make ReadElementString fail on the wrong
            // element name.
            condition.Text = r.ReadElementString("condition");
            diamond.TFValue = r.ReadElementString("decision");
            base.ReadXml2(r);
        }

        public override void WriteXml2(XmlWriter w)
        {
            w.WriteElementString("condition", condition.Text);
            w.WriteElementString("decision", diamond.TFValue);
            base.WriteXml2(w);
        }

        public override GoObject CopyObject(GoCopyDictionary env)
        {
            // The base copy clones the items, and env maps each original item to its clone. The
            // fields are looked up in env so they refer to the clones rather than to the original
            // node's items.
            SFCDecision d = (SFCDecision)base.CopyObject(env);
            d.condition = (GoText)((Hashtable)env)[condition];
            d.diamond = (GoTextDiamond)((Hashtable)env)[diamond];
            return d;
        }
    }
}
