/*
 * Sets up a link type that draws orthogonal, node-avoiding, rounded blue lines with jump-overs and
 * a filled arrowhead at the target end.
 */
using System.Drawing;
using Northwoods.Go;

namespace QuickBuilder {
  public class FBDLink : GoLink {
    public FBDLink() : base() {
      this.AdjustingStyle = GoLinkAdjustingStyle.End;
      
      Orthogonal = true;
      AvoidsNodes = true;
      Style = GoStrokeStyle.RoundedLineWithJumpOvers;
      ToArrowFilled = true;
      ToArrowLength = 6;
      ToArrowShaftLength = 3;
      ToArrow = true;

      Pen = new Pen(Color.Blue, 2);
      // The 6-wide white highlight pen is wider than the 2-wide blue pen, so it can show as a
      // border.
      HighlightPen = new Pen(Color.White, 6);
      Highlight = true;
    }
  }
}
