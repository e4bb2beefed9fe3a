/*
 * Builds a diagram step that shows a fixed "Control Sequence" caption followed by its editable
 * step name, has no end port, and opens a "control" document for its code. The constructor clears
 * the items and adds both texts in order. When the step-name text changes, the width is measured
 * again while the step's location is kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Northwoods.Go;
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.SFC
{
    public class SFCSB : SFCBase
    {
        public List<SFCSB> related;
    }

    [Serializable()]
    public class SFCCSB : SFCSB
    {

        public SFCCSB()
        {
            // Items are cleared first so the caption and stepname are added fresh, in that order.
            init(this);
        }
        static void init(SFCCSB e)
        {
            e.ClearItems();
            e.Brush = null;
            e.BorderPen = new Pen(Color.Blue, 1);
            GoText sfctext = GoTextQB.CreateText("Control Sequence", false, -1);
            sfctext.Font = new Font("Arial", 8);
            sfctext.TextColor = Color.White;
            sfctext.BackgroundColor = Color.DarkGreen;
            sfctext.Bold = false;
            sfctext.Alignment = GoObject.MiddleLeft;
            e.AddItem(sfctext);

            e.stepname.Alignment = GoObject.MiddleLeft;
            e.AddItem(e.stepname);
        }

        /// <summary>
        /// Returning null leaves this step with no end port.
        /// </summary>
        public override GoObject CreateEndPort(bool top)
        {
            return null;
        }
        public override GoObject CopyObject(GoCopyDictionary env)
        {
            SFCCSB clone = (SFCCSB)base.CopyObject(env);
            return clone;
        }
        public override Document newDocument(SFCBase obj)
        {
            return new QuickBuilder.QS.QS4Document("control", obj);
        }
        protected override void OnObservedChanged(GoObject observed, int subhint,
           int oldI, object oldVal, RectangleF oldRect,
           int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            {
                // Only changes to the step-name text trigger a resize; all others are handled by
                // the base class alone.
                if (observed.Equals(stepname))  // Title text object
                {
                    switch (subhint)
                    {
                        case GoText.ChangedText: // text changed
                            PointF pp;
                            // Location is saved before the resize and set back afterwards, so a
                            // change in width leaves the step where it was.
                            pp = Location;
                            xLayoutChildren(observed);
                            Location = pp;
                            break;
                    }
                }
            }
        }
        private void xLayoutChildren(GoObject childchanged)
        {
            if (childchanged is GoTextQB)  // must be the text object
            {
                // minsize width must be kept up to date in case of calcSize calls
                Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle);
                if (stepname == null)
                    return;
                SizeF ss =g.MeasureString(stepname.Text, stepname.Font);
                // Width never drops below initialWidth: with initialWidth 100, text measuring 40
                // gives 100 and text measuring 150 gives 150.
                this.ItemWidth = ss.Width < initialWidth ? initialWidth : ss.Width;

            }
        }
    }
}
