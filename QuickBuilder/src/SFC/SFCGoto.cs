/*
 * A compact SFC node that shows an editable destination name on a rounded khaki background, with
 * one inbound port on its left and one outbound port on its right. init clears the base items,
 * narrows the width, inserts the background behind everything else, adds the name with its two
 * ports and starts observing the name. Each change to the name text reruns layout while keeping
 * the center fixed. Layout widens the node to fit the text, then places the ports at the edges and
 * stretches the background to match. Background swaps are recorded under a custom change hint so
 * undo and redo can replay them. Remove and the copy overrides keep the back reference in step.
 */
using System;
using System.Collections.Generic;
using Northwoods.Go;
using System.Drawing;
using System.Xml;
using QuickBuilder.QS;
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.SFC
{
    [Serializable]
    public class SFCGoto : SFCBase
    {
        /// <summary>
        /// ChangeValue sends only this subhint to Background. Every other subhint goes to the base
        /// class.
        /// </summary>
        public const int ChangedBackground = 12000;
        /// <summary>
        /// The background shape. Remove, CopyChildren and CopyObject all keep this reference
        /// consistent with the group's children.
        /// </summary>
        private GoObject back;

        public SFCGoto()
            : base()
        {
            init(this);
        }

        // initialize default values so that we're ready to go
        private static void init(SFCGoto g)
        {
            g.ClearItems();
            // 32 narrower than the base default. initialWidth records the result as the minimum
            // width that LayoutChildren keeps.
            g.ItemWidth -= 32f;     // less wide than the body
            g.initialWidth = g.ItemWidth;
            g.back = g.CreateBackground();
            // Inserted at the start of the child list, so it is drawn beneath the name and the
            // ports.
            g.InsertBefore(null, g.back);
            // With brushes and pens removed, the rounded background is the only visible outline.
            g.ListGroup.Brush = null;
            g.ListGroup.LinePen = null;
            g.LinePen = null;
            g.stepname.TextColor = Color.Black;
            g.stepname.TransparentBackground = true;
            g.stepname.Text = "destination";
            g.stepname.Bold = false;
            g.stepname.AutoResizes = true;

            // add step name and ports, and listen for name changes

            g.AddItem
                (g.stepname,
                   g.CreatePort(true, 0),    // on the left
                 g.CreatePort(false, 0));    // on the right

            // Registers the node as an observer, so OnObservedChanged sees edits to the name text.
            g.stepname.AddObserver(g);

        }

        public override System.Drawing.PointF Location
        {
            // Position is expressed by the center, so the node grows symmetrically when relaid
            // out.
            get { return this.Center; }
            set { this.Center = value; }
        }

        protected virtual GoObject CreateBackground()
        {
            GoRoundedRectangle r = new GoRoundedRectangle();
            r.Corner = new SizeF(4f, 8f);
            r.Selectable = false;
            r.Pen = null;
            r.Brush = System.Drawing.Brushes.DarkKhaki;
            return r;
        }
        /// <summary>
        /// Read any items that this class uses but SFCBase doesn't know about.
        /// </summary>
        /// <param name="r"></param>
        public override void ReadXml2(System.Xml.XmlReader r)
        {
        }

        /// <summary>
        /// Write any items that this class uses but SFCBase doesn't know about
        /// </summary>
        /// <param name="w"></param>
        public override void WriteXml2(System.Xml.XmlWriter w)
        {
        }

        public override GoObject CreateEndPort(bool top)
        {
            // Only the top end gets a port, and it is inbound. The bottom gets none, so a goto has
            // no downward exit.
            if (!top) return null;
            SFCPort n = new SFCPort(true, false, false);
            return n;
        }

        public override GoObject CreatePort(bool left, int idx)
        {
            // Index 0 is the only accepted index, which gives one port per side.
            if (idx > 0) return null;       // only one inbound and one outbound allowed
            return new SFCPort(true, true, left);

        }

        public virtual GoObject Background
        {
            get
            {
                return this.back;
            }
            set
            {
                GoObject old = this.back;
                // Assigning the same object is a no-op, so no change record is produced for it.
                if (!object.ReferenceEquals(old, value))
                {
                    if (old != null)
                        this.Remove(old);
                    this.back = value;
                    if (value != null)
                        this.InsertBefore(null, value);
                    // Records the old and new background under ChangedBackground so ChangeValue
                    // can restore either on undo or redo.
                    this.Changed(ChangedBackground, 0, old, NullRect, 0, value, NullRect);
                }
            }
        }

        protected override void OnObservedChanged(Northwoods.Go.GoObject observed, int subhint, int oldI, object oldVal, System.Drawing.RectangleF oldRect, int newI, object newVal, System.Drawing.RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if( observed.Equals(stepname))
            {
            switch (subhint)
            {
                case GoText.ChangedText:
                    PointF pt = Location;
                    // Layout can change the width, which moves the center; reassigning the saved
                    // Location recenters the node.
                    LayoutChildren(observed);
                    Location = pt;          // keep center, rather than top left, constant
                break;

            }
            }
        }

        public override void ChangeValue(GoChangedEventArgs e, bool undo)
        {
            int subhint = e.SubHint;
            if (subhint == ChangedBackground)
            {
                this.Background = (GoObject)e.GetValue(undo);
            }
            else
            {
                base.ChangeValue(e, undo);
            }
        }

        public override void Remove(GoObject obj)
        {
            base.Remove(obj);
            // Clearing the field makes LayoutChildren skip sizing once the background is gone.
            if (obj == this.back)
            {
                this.back = null;
            }
        }

        public override void LayoutChildren(GoObject childchanged)
        {
            base.LayoutChildren(childchanged);

            if (back == null) return;
            Graphics g = System.Drawing.Graphics.FromHwnd(QBMain.MainForm.Handle);
            SizeF tsize = g.MeasureString(stepname.Text, stepname.Font);
            // Width never drops below initialWidth. For example, with initialWidth 80, text
            // measuring 50 gives 80, and text measuring 120 gives 120.
            this.ItemWidth = tsize.Width < initialWidth ? initialWidth : tsize.Width;

            GoObject inbound = this.GetLeftPort(0);
            if (inbound != null)
            {
                RectangleF rf = inbound.Bounds;
                // The inbound port sits just outside the left edge of the list group.
                rf.X = this.ListGroup.Left - rf.Width;
                inbound.Bounds = rf;
            }
            GoObject outbound = this.GetRightPort(0);
            if (outbound != null)
            {
                RectangleF rf = outbound.Bounds;
                // The outbound port starts exactly at the right edge of the list group.
                rf.X = this.ListGroup.Left + this.ListGroup.Width;
                outbound.Bounds = rf;
            }
            back.Bounds = this.ListGroup.Bounds;
        }

        protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
        {
            base.CopyChildren(newgroup, env);
            SFCGoto n = (SFCGoto)newgroup;
            // The copy dictionary maps each original child to its copy, so the new node's back
            // refers to its own background, not the original's.
            n.back = (GoObject)env[this.back];
        }

        public override GoObject CopyObject(GoCopyDictionary env)
        {
            SFCGoto copy = (SFCGoto)base.CopyObject(env);
            copy.back = (GoObject)env[this.back];
            return copy;
        }

        public override ActiproSoftware.SyntaxEditor.Document newDocument(SFCBase obj)
        {
            return new QS4Document("comment", obj);
        }

        public override string GetToolTip(GoView view)
        {
            return getCodeAsText(true);
        }
    }
}
