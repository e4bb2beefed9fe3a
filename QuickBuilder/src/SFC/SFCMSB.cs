/*
 * A motion sequence block in the SFC diagram, showing a blue header reading Motion Sequence above
 * its step name. It has no end port and edits its content as a motion QS4Document. When the step
 * name's text changes, the block re-measures it and widens to fit while keeping its location.
 */
using ActiproSoftware.SyntaxEditor;
using System;
using System.Windows.Forms;
using Northwoods.Go;
using Northwoods.Go.Layout;

namespace QuickBuilder.SFC {
    [Serializable]
    public class SFCMSB : SFCSB {
        public SFCMSB() {
            init(this);

        }

        //initializes items for MSB objects
        private static void init(SFCMSB e) {
            // Clearing first leaves only the header and stepname in the block, in that order.
            e.ClearItems();
            e.Brush = null;
            e.BorderPen = new System.Drawing.Pen(System.Drawing.Color.Blue, 1f);
            GoText text = GoTextQB.CreateText("Motion Sequence", false, -1);
            text.Font = new System.Drawing.Font("Arial", 8f);
            text.TextColor = System.Drawing.Color.White;
            text.BackgroundColor = System.Drawing.Color.Blue;
            text.Bold = false;
            text.Alignment = GoObject.MiddleLeft;
            e.AddItem(text, null, null);
            e.stepname.Alignment = GoObject.MiddleLeft;
            e.AddItem(e.stepname, null, null);
        }

        
        /// <summary>
        /// Returning null gives this block no end port at either position.
        /// </summary>
        public override GoObject CreateEndPort(bool top) {
            return null;
        }

        public override GoObject CopyObject(GoCopyDictionary env) {
            SFCMSB copy = (SFCMSB)base.CopyObject(env);
            return copy;
        }

        /// <summary>
        /// The block's content is edited as a QS4 document named motion, bound to obj.
        /// </summary>
        public override Document newDocument(SFCBase obj) {
            return new QS.QS4Document("motion",obj);
        }

        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, System.Drawing.RectangleF oldRect, int newI, object newVal, System.Drawing.RectangleF newRect) {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            // Only text edits of stepname are handled here, after the base handler has already
            // run.
            if (observed.Equals(stepname)) {
                switch (subhint) {
                    case GoText.ChangedText:
                        // Saving and restoring Location keeps the resize from moving the block.
                        System.Drawing.PointF temp = this.Location;
                        xLayoutChildren(observed);
                        Location = temp;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets ItemWidth to the step name's measured width, never below initialWidth: with
        /// initialWidth 60, a name measuring 40 gives 60 and one measuring 90 gives 90.
        /// </summary>
        private void xLayoutChildren(GoObject childchanged) {
            if (!(childchanged is GoTextQB)) return;
            // Text is measured with a graphics context created from the main form's handle.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(QBMain.MainForm.Handle);
            
            if (stepname == null) return;
            System.Drawing.SizeF sz = g.MeasureString(stepname.Text, stepname.Font);
            ItemWidth = (sz.Width < initialWidth ? initialWidth : sz.Width);
        } 

    }
}
