/*
 * Sets up a diagram overview pane with a 16-pixel view-bounds handle, real-time dragging, red
 * selection colors, zero greek and nothing scales, and fast, low-quality drawing.
 */
using System;
using Northwoods.Go;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace QuickBuilder.Util
{
    [Serializable]
    public class BorderedGoOverview : GoOverview
    {
        public BorderedGoOverview()
            : base()
		{
            this.BoundingHandlePenWidth = 16;
            this.DragsRealtime = true;
            this.PrimarySelectionColor = Color.Red;
            this.SecondarySelectionColor = Color.DarkRed;
            this.PaintGreekScale = 0;
            this.PaintNothingScale = 0;
			this.SmoothingMode = SmoothingMode.HighSpeed;
            this.InterpolationMode = InterpolationMode.Low;
		}
	}
}
