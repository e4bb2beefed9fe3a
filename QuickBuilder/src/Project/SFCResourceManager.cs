using System;
using System.Collections.Generic;
using Northwoods.Go;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using QuickBuilder.SFC;

namespace QuickBuilder.Project
{
    /// <summary>
    /// Ties the names used on a page to the resources of the page's controller, or to the
    /// unassigned resources for a page without one: each resource knows the diagram objects that
    /// use it, and a name that matches no resource becomes an undefined resource.
    /// </summary>
    public class SFCResourceManager
    {
        private readonly SFCPageNode page;

        public SFCResourceManager(SFCPageNode page)
        {
            this.page = page;
        }

        public ResourceNode getBaseFolder()
        {
            ControllerNode c = page.Parent as ControllerNode;
            if (c != null)
                return c.Controller;
            return QBProject.Instance.UnassignedResources;
        }

        /// <summary>
        /// Records that obj uses the local names in vars. While the view pastes, a missing name is
        /// taken from the resources copied with the objects; otherwise it is added as undefined.
        /// </summary>
        public void handleIdentifiers(List<QS4ParseVar> vars, IVObject obj)
        {
            ResourceNode folder = getBaseFolder();
            if (folder == null || obj == null)
                return;
            foreach (QS4ParseVar v in vars)
            {
                // "$" names are system variables and "#" names TFE parameters, which the translator resolves
                if (!v.isLocal() || v.var[0] == '$' || v.var[0] == '#')
                    continue;
                ResourceObjectNode n = folder.getObjectInResObjs(v.var);
                if (n == null)
                {
                    n = pasted(v.var);
                    if (n == null)
                        n = new UndefinedResource(v.var);
                    folder.addUndefined(n);
                }
                n.addObjectReference(obj);
            }
        }

        private static ResourceObjectNode pasted(string name)
        {
            QBView view = QBMain.MainForm.projView;
            if (!view.InPaste || view.PasteCollectionResolver == null)
                return null;
            foreach (ResourceObjectNode r in view.PasteCollectionResolver)
            {
                if (r.FriendlyName.Equals(name))
                    return (ResourceObjectNode)r.Clone();
            }
            return null;
        }

        /// <summary>
        /// Names of the named resources of the base folder of type t (all types for null), sorted.
        /// </summary>
        public string[] getNamesByType(Type t)
        {
            List<string> names = new List<string>();
            ResourceNode folder = getBaseFolder();
            if (folder != null)
            {
                foreach (ResourceObjectNode r in folder.ResObjCollection)
                {
                    if (r.FriendlyName.Length > 0 && (t == null || t.IsInstanceOfType(r)))
                        names.Add(r.FriendlyName);
                }
            }
            names.Sort();
            return names.ToArray();
        }

        /// <summary>
        /// An object placed on the page is parsed, which records the names it uses; a group's
        /// members are handled one by one.
        /// </summary>
        public void handleObjectAdd(IVObject obj)
        {
            if (obj is SFCBase)
                (obj as SFCBase).Parse();
            else if (obj is IGoCollection)
            {
                foreach (GoObject o in (IGoCollection)obj)
                    handleObjectAdd(o as IVObject);
            }
        }

        /// <summary>
        /// An object taken off the page no longer uses any resource.
        /// </summary>
        public void handleObjectRemove(IVObject obj)
        {
            ResourceNode folder = getBaseFolder();
            if (obj == null || folder == null)
                return;
            folder.removeReference(obj);
            if (!(obj is SFCBase) && obj is IGoCollection)
            {
                foreach (GoObject o in (IGoCollection)obj)
                    handleObjectRemove(o as IVObject);
            }
        }
    }
}
