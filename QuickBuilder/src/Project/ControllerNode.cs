using System.Xml;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.Project
{
    /// <summary>
    /// The pages of one programmable controller in the project tree. It shows the controller's
    /// text and is saved with the controller's GUID, which resolveGUID turns back into the
    /// controller after a load.
    /// </summary>
    public class ControllerNode : ProjectNode
    {
        private ControllerResource controller;
        private string guid;

        public ControllerNode()
        {
        }

        public ControllerNode(ControllerResource controller)
        {
            Controller = controller;
        }

        public ControllerResource Controller
        {
            get { return controller; }
            set
            {
                controller = value;
                controller.pages = this;
                base.Text = controller.ToString();
            }
        }

        public override string Text
        {
            get { return controller == null ? base.Text : controller.ToString(); }
            set { base.Text = value; }
        }

        /// <summary>
        /// Publish names a controller by ControllerResource.ToString(), and compares it with this.
        /// </summary>
        public override string ToString()
        {
            return controller.ToString();
        }

        /// <summary>
        /// Links this node to the controller with the GUID read from the file.
        /// </summary>
        public void resolveGUID(ResourceNode controllers)
        {
            foreach (UltraTreeNode n in controllers.Nodes)
            {
                ControllerResource c = n as ControllerResource;
                if (c != null && c.Guid.Equals(guid))
                    Controller = c;
            }
        }

        protected override void readBaseElements(XmlReader r)
        {
            base.readBaseElements(r);
            guid = r.ReadElementString("controller");
        }

        protected override void writeBaseElements(XmlWriter w)
        {
            base.writeBaseElements(w);
            w.WriteElementString("controller", controller.Guid);
        }
    }
}
