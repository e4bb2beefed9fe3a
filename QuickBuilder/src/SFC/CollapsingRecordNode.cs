/*
 * Builds collapsible, indented text tables inside diagram nodes. A CollapsingRecordNode owns one
 * root CollapsingRecordNodeItemList; a list holds CollapsingRecordNodeItem lines and may hold
 * other lists, and it stacks its visible children top to bottom. A click on a list's heading
 * toggles that list: the other children are hidden or shown, the list is laid out again, and then
 * its enclosing list is laid out so the lines below close up or make room. After a copy, both
 * group classes point their own child references at the copied children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Northwoods.Go;

namespace QuickBuilder.SFC
{
    /// <summary>
    /// One line of a CollapsingRecordNode. Tag holds what the line stands for.
    /// </summary>
    [Serializable]
    public class CollapsingRecordNodeItem : GoText
    {
        public object Tag;

        /// <summary>
        /// A click on the heading of a list shows or hides the list's lines.
        /// </summary>
        public override bool OnSingleClick(GoInputEventArgs evt, GoView view)
        {
            // Only a click on the heading of the enclosing list toggles anything; any other line
            // reports the click as not handled.
            CollapsingRecordNodeItemList list = Parent as CollapsingRecordNodeItemList;
            if (list == null || list.heading != this)
                return false;
            if (list.expanded)
                list.Collapse();
            else
                list.Expand();
            return true;
        }
    }

    /// <summary>
    /// Lines stacked under an optional heading (Text). Collapse hides the lines below the
    /// heading, Expand shows them again.
    /// </summary>
    [Serializable]
    public class CollapsingRecordNodeItemList : GoGroup
    {
        /// <summary>
        /// Stays null until Text is first set; with no heading, show hides or shows every child and
        /// LayoutChildren indents every child.
        /// </summary>
        internal CollapsingRecordNodeItem heading;
        internal bool expanded = true;

        public string Text
        {
            get { return heading == null ? null : heading.Text; }
            set
            {
                // The heading is added when Text is first set, so it sits on top only if Text is
                // set before any lines are added.
                if (heading == null)
                {
                    heading = new CollapsingRecordNodeItem();
                    heading.Bold = true;
                    heading.Selectable = false;
                    Add(heading);
                }
                heading.Text = value;
            }
        }

        public void Expand()
        {
            show(true);
        }

        public void Collapse()
        {
            show(false);
        }

        private void show(bool on)
        {
            expanded = on;
            foreach (GoObject o in this)
            {
                if (o != heading)
                    o.Visible = on;
            }
            // Hiding or showing lines changes this list's height, so the direct parent list
            // restacks its own children too.
            LayoutChildren(null);
            CollapsingRecordNodeItemList up = Parent as CollapsingRecordNodeItemList;
            if (up != null)
                up.LayoutChildren(this);
        }

        /// <summary>
        /// Removes every line but the heading.
        /// </summary>
        public void Clear()
        {
            // The lines are gathered first so the group isn't changed while it is being
            // enumerated.
            List<GoObject> lines = new List<GoObject>();
            foreach (GoObject o in this)
            {
                if (o != heading)
                    lines.Add(o);
            }
            foreach (GoObject o in lines)
                Remove(o);
        }

        public override void LayoutChildren(GoObject childchanged)
        {
            // For example, a heading 12 high at y=100 leaves the next visible line at y=112, 8 to
            // the right; hidden lines take no space.
            float y = Position.Y;
            foreach (GoObject o in this)
            {
                if (!o.Visible)
                    continue;
                o.Position = new PointF(Position.X + (o == heading ? 0 : 8), y);
                y += o.Height;
            }
        }

        public override GoObject CopyObject(GoCopyDictionary env)
        {
            CollapsingRecordNodeItemList l = (CollapsingRecordNodeItemList)base.CopyObject(env);
            // Points the copy's heading at its copied counterpart in env, so toggling and layout
            // in the copy use the copy's own child.
            if (heading != null)
                l.heading = (CollapsingRecordNodeItem)((Hashtable)env)[heading];
            return l;
        }
    }

    /// <summary>
    /// A table of lines in groups inside a node; the lines selected in the diagram can be listed.
    /// </summary>
    [Serializable]
    public class CollapsingRecordNode : GoGroup
    {
        private CollapsingRecordNodeItemList list = new CollapsingRecordNodeItemList();

        public CollapsingRecordNode()
        {
            Add(list);
        }

        public CollapsingRecordNodeItemList List
        {
            get { return list; }
        }

        /// <summary>
        /// The item is only made, not added; the caller puts it into a list.
        /// </summary>
        public CollapsingRecordNodeItem MakeItem(string text)
        {
            CollapsingRecordNodeItem it = new CollapsingRecordNodeItem();
            it.Text = text;
            it.FontSize = 8;
            return it;
        }

        /// <summary>
        /// The lines of this table selected in the project view.
        /// </summary>
        public List<CollapsingRecordNodeItem> SelectedItems
        {
            get
            {
                List<CollapsingRecordNodeItem> l = new List<CollapsingRecordNodeItem>();
                // Climbs each selected item's parents; only items whose chain reaches this node
                // are kept, and selected objects that are not items are skipped.
                foreach (GoObject o in QBMain.MainForm.projView.Selection)
                {
                    CollapsingRecordNodeItem it = o as CollapsingRecordNodeItem;
                    GoObject p = it == null ? null : it.Parent;
                    while (p != null && p != this)
                        p = p.Parent;
                    if (p != null)
                        l.Add(it);
                }
                return l;
            }
        }

        public override GoObject CopyObject(GoCopyDictionary env)
        {
            CollapsingRecordNode n = (CollapsingRecordNode)base.CopyObject(env);
            // Points the copy at its own copied list, as the copied group contains that list and
            // not the original's.
            n.list = (CollapsingRecordNodeItemList)((Hashtable)env)[list];
            return n;
        }
    }
}
