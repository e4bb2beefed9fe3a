using System.Collections.Generic;
using System.Drawing;
using Northwoods.Go;

namespace QuickBuilder
{
    /// <summary>
    /// Drags like GoToolDragging; a move dropped inside a group (the innermost one under the
    /// mouse) makes the moved objects, with the links between them, members of that group.
    /// </summary>
    class SubGraphDraggingTool : GoToolDragging
    {
        public SubGraphDraggingTool(GoView view) : base(view)
        {
        }

        public override void DoMouseUp()
        {
            List<GoObject> moving = new List<GoObject>();
            foreach (GoObject o in View.Selection)
                moving.Add(o);
            PointF p = LastInput.DocPoint;
            base.DoMouseUp();
            GoSubGraph target = groupAt(View.Document, p, moving);
            if (target == null || moving.Count == 0 || moving[0].Parent == target)
                return;
            View.StartTransaction();
            target.AddCollection(ComputeEffectiveSelection(View.Selection, true), true);
            View.FinishTransaction("group");
        }

        private static GoSubGraph groupAt(IGoCollection col, PointF p, List<GoObject> moving)
        {
            foreach (GoObject o in col)
            {
                GoSubGraph g = o as GoSubGraph;
                if (g != null && !moving.Contains(g) && g.Bounds.Contains(p))
                    return groupAt(g, p, moving) ?? g;
            }
            return null;
        }
    }
}
