/*
 * Static helpers for GoDiagram graphs. They narrow a selection to nodes and find the nodes' shared
 * parent, collect every object reachable from a root, and align selected objects on the primary
 * selection's centre. They also list the modules, functions and events in a document. No state is
 * kept between calls.
 */
namespace QuickBuilder.Util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Northwoods.Go;
    using QuickBuilder.SFC;

    public class GoUtils
    {
        /// <summary>
        /// Filter to only include node links
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
        public static GoCollection getGroupSelection(GoSelection sel)
        {
            // Keeps only IGoNode objects, in selection order; links and other objects are dropped.
            GoCollection coll = new GoCollection();
            foreach (GoObject go in sel)
            {
                IGoNode p = go as IGoNode;
                if (p != null)
                    coll.Add(go);
            }
            return coll;
        }

        /// <summary>
        /// Works through the elements in pairs: the first gives its Parent, and each later one
        /// narrows it through GoObject.FindCommonParent. An empty collection gives null, and every
        /// element must implement IGoNode or the cast throws.
        /// </summary>
        public static GoObject findCommonParent(GoCollection coll)
        {
            GoObject parent = null;
            bool first = true;

            foreach (IGoNode part in coll)
            {
                if (first)
                {
                    first = false;
                    parent = ((GoObject)part).Parent;
                }
                else
                    parent = GoObject.FindCommonParent(parent, (GoObject)part);
            }

            return parent;
        }
        /// <summary>
        /// Compute all connected nodes recursively
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static GoCollection ComputeConnections(GoObject root)
        {
            GoCollection table = new GoCollection();

            // path holds the objects on the current chain of recursive calls, and table collects
            // every object visited, which becomes the result.
            ComputeConnectionsRecursive(root, new ArrayList(), table);

            return table;
        }

        private static void ComputeConnectionsRecursive(GoObject obj,
              ArrayList path, GoCollection table)
        {
            if (obj == null)
                return;

            // check for recursion
            if (path.Contains(obj))
                return;
            // Removed again at the end, so path holds only the current call's ancestors.
            path.Add(obj);

            // no need to visit objects that have already been done
            if (!table.Contains(obj))
            {
                // add to collection
                table.Add(obj);

                // recurse over everything owned by groups
                if (obj is GoSubGraph)
                {
                    // A subgraph is followed into its members, not along its own links.
                    foreach (IGoNode part in (GoSubGraph)obj)
                        ComputeConnectionsRecursive(part.GoObject, path, table);
                }
                else if (obj is IGoNode)
                {
                    // Only outgoing links are followed. For A to B to C with C linking back to A,
                    // starting at A gives A, B, C, and starting at B gives B, C, A.
                    foreach (IGoNode node in ((IGoNode)obj).Destinations)
                    {
                        ComputeConnectionsRecursive(node.GoObject, path, table);
                    }
                }
            }
            path.Remove(obj);
        } // ComputeConnectionsRecursive

        public static void AlignVerticalCenters(GoSelection sel)
        {
            GoObject primary = sel.Primary;
            if ((object)primary == null || primary is IGoLink)
                return; // not an alignment update
            // Each non-link object's selection object takes the primary's centre Y and keeps its
            // X. With a primary centre Y of 100, an object centred at (40,60) moves to (40,100).
            float vc = primary.SelectionObject.Center.Y;
            foreach (GoObject obj in sel)
            {
                GoObject o = obj.SelectionObject;
                if (!(o is IGoLink))
                {
                    o.Center = new System.Drawing.PointF(o.Center.X, vc);
                }
            }
        }
        public static void AlignHorizontalCenters(GoSelection sel)
        {
            GoObject primary = sel.Primary;
            if (primary == null || primary is IGoLink)
                return; // not an alignment update      
            // Same as the vertical case but with X: objects take the primary's centre X and keep
            // their Y.
            float hc = primary.SelectionObject.Center.X;
            foreach (GoObject obj in sel)
            {
                GoObject o = obj.SelectionObject;
                if (!(o is IGoLink))
                {
                    o.Center = new System.Drawing.PointF(hc, o.Center.Y);
                }
            }
        }

        /// <summary>
        /// Gets all modules, functions and events in current document.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<GoObject> getTFE(GoDocument doc)
        {
            List<GoObject> li = new List<GoObject>();
            // The result keeps the order in which the document lists its objects.
            foreach (GoObject o in doc)
            {
                if (o is SFCModule || o is SFCEvent || o is SFCFunction)
                {
                    li.Add(o);
                }
            }
            return li;
        }
        
    }
}
