/*
 * Drives mouse interaction for a GoView: the default tool zooms around the cursor on wheel input
 * and, on a right-button press over empty space, swaps in a panning tool that drags the document
 * with the mouse until the button is released.
 */
#region Using directives

using Northwoods.Go;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace QuickBuilder
{
    class DefaultMouseTool : GoToolManager
    {
        public DefaultMouseTool(GoView view)
            : base(view)
        {
        }

        public override void DoMouseWheel()
        {
            GoInputEventArgs evt = this.LastInput;
            if (evt.Delta != 0)
            {
                PointF oldpos = this.View.DocPosition;
                // Each wheel step multiplies the scale by 1 + Delta/1024, so a Delta of 120 gives
                // ×1.117 and −120 gives ×0.883.
                this.View.DocScale *= 1.0f + evt.Delta / 1024.0f;
                PointF p = this.View.ConvertViewToDoc(evt.ViewPoint);
                // Shifts the view by the gap between the document point under the cursor before
                // and after scaling, so that point stays under the cursor.
                this.View.DocPosition = new PointF(oldpos.X + evt.DocPoint.X - p.X, oldpos.Y + evt.DocPoint.Y - p.Y);
            }
        }

        public override void DoMouseDown()
        {
            if (QS.Quickstep.importing)
                return;
            base.DoMouseDown();

            // Checked after base handling so CurrentObject reflects what was hit; panning starts
            // only on a right press over no object.
            if (this.LastInput.Buttons == MouseButtons.Right && this.CurrentObject == null)
            {
                this.View.Tool = new PanningTool(this.View);
            }
        }
    }
    class PanningTool : GoToolPanning
    {
        private bool isActive;
        private Point lastViewPoint;

        public PanningTool(GoView view): base(view)
        { 
        }

        public override void Start()
        {
            base.Start();
            this.isActive = true;
            this.lastViewPoint = this.LastInput.ViewPoint;
            this.View.CursorName = "pan";
        }

        public override void DoMouseMove()
        {
            if (this.isActive)
            {
                PointF oldpos = this.View.DocPosition;
                // Pixel movement since the previous move; lastViewPoint is updated below so each
                // move pans incrementally.
                Size s = new Size(this.LastInput.ViewPoint.X - this.lastViewPoint.X,
                    this.LastInput.ViewPoint.Y - this.lastViewPoint.Y);
                SizeF vsize = this.View.ConvertViewToDoc(s);
                this.lastViewPoint = this.LastInput.ViewPoint;
                // Subtracting makes the document follow the mouse: dragging right moves the
                // visible area left.
                this.View.DocPosition = new PointF(oldpos.X - vsize.Width, oldpos.Y - vsize.Height);
            }
        }

        public override void DoMouseUp()
        {
            this.isActive = false;
            this.StopTool();
        }

        public override void DoMouseWheel()
        {
            GoInputEventArgs evt = this.LastInput;
            if (evt.Delta != 0)
            {
                PointF oldpos = this.View.DocPosition;
                this.View.DocScale *= 1.0f + evt.Delta / 1024.0f;
                PointF p = this.View.ConvertViewToDoc(evt.ViewPoint);
                this.View.DocPosition = new PointF(oldpos.X + evt.DocPoint.X - p.X, oldpos.Y + evt.DocPoint.Y - p.Y);
            }
        }
    }
}
