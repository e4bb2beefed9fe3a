/*
 * Shows resource nodes grouped by their exact runtime type, with one sorted proxy folder for each
 * entry in ResourceObject.ResourceTypes, each holding proxy nodes that wrap the real nodes. The
 * pnodes table maps each real node to its proxy, so restoring a selection and deleting a node find
 * the proxy without searching the folders. The folders are created once and survive clearNodes,
 * and setView places them under whatever root it is given.
 */
using System;
using System.Collections;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;

namespace QuickBuilder.ProjectResources
{
    public class View_ByType : ViewManager
    {
        /// <summary>
        /// Indexed in step with ResourceObject.ResourceTypes, so folders[i] holds the nodes whose
        /// type equals ResourceTypes[i].
        /// </summary>
        private readonly ProxyResourceFolder[] folders;
        private readonly Hashtable pnodes = new Hashtable();
        public View_ByType()
        {
            folders = new ProxyResourceFolder[ResourceObject.ResourceTypes.Length];
            for (int i = 0; i < folders.Length; i++)
            {
                folders[i] = createProxyFolder(null, ResourceObject.ResourceTypes[i]);
                folders[i].Nodes.Override.Sort = SortType.Ascending;
            }
        }

        public override ResourceNode getRealNode(ProxyResouceNode proxy) { return proxy.node; }
        /// <summary>
        /// Returns null for a node that was never added, since a Hashtable yields null for a
        /// missing key.
        /// </summary>
        public override ProxyResouceNode getProxyNode(ResourceNode node) { return (ProxyResouceNode)pnodes[node]; }

        public override void setView(UltraTreeNode root, SelectedNodesCollection selected)
        {
            root.Nodes.Clear();
            root.Nodes.AddRange(folders);
            // Only a single selected resource object is carried over; any other selection, or one
            // with no proxy here, falls back to selecting the root.
            if (selected.Count == 1 && selected[0] is ResourceObjectNode)
            {
                ProxyResouceNode ppn = (ProxyResouceNode)pnodes[selected[0]];
                if (ppn != null) { ppn.Selected = true; ppn.BringIntoView(); return; }
            }
            root.Selected = true; root.BringIntoView();
        }

        public override void addNode(ResourceNode node)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                // This is an exact type match, so a subclass of a listed type matches no folder
                // and the node is silently not added.
                if (node.GetType().Equals(ResourceObject.ResourceTypes[i]))
                {
                    ProxyResouceNode pn = new ProxyResouceNode(node);
                    folders[i].Nodes.Add(pn);
                    pnodes[node] = pn;
                    return;
                }
            }
        }

        public override void addNodes(ResourceNode[] roots)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                ProxyResouceNode[] pns = createProxyNodes(roots, ResourceObject.ResourceTypes[i]);
                for (int j = 0; j < pns.Length; j++)
                {
                    folders[i].Nodes.Add(pns[j]);
                    pnodes[pns[j].node] = pns[j];
                }
            }
        }

        public override void delNodes(ResourceNode[] roots)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                // These proxies are built only for their node fields, which serve as keys; the
                // proxies actually in the tree are looked up in pnodes and removed.
                ProxyResouceNode[] pns = createProxyNodes(roots, ResourceObject.ResourceTypes[i]);
                for (int j = 0; j < pns.Length; j++)
                {
                    object o = pns[j].node;
                    ProxyResouceNode pp = (ProxyResouceNode)pnodes[o];
                    if (pp != null) { folders[i].Nodes.Remove(pp); pnodes.Remove(o); }
                }
            }
        }
        public override void delNode(ResourceNode node)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                if (node.GetType().Equals(ResourceObject.ResourceTypes[i]))
                {
                    ProxyResouceNode pp = (ProxyResouceNode)pnodes[node];
                    if (pp != null) { folders[i].Nodes.Remove(pp); pnodes.Remove(node); return; }
                }
            }

        }

        public override void clearNodes()
        {
            pnodes.Clear();
            for (int i = 0; i < folders.Length; i++) { folders[i].Nodes.Clear(); }
        }
    }
}
