using QuickBuilder.SFC;

namespace QuickBuilder.Project
{
    /// <summary>
    /// A task, event or function of a page, listed under the page in the project tree.
    /// SFCPageNode rebuilds these from its diagram, so they are not saved.
    /// </summary>
    public class SFCResourceNode : ProjectNode
    {
        private readonly SFCBase obj;

        public SFCResourceNode(string id, SFCBase obj) : base(id)
        {
            Key = null;
            this.obj = obj;
        }

        /// <summary>
        /// Shows the object selected on its page.
        /// </summary>
        public void handleClick()
        {
            if (obj.Page == null)
                return;
            if (!obj.Page.Equals(QBProject.Instance.SelectedPage))
                QBMain.MainForm.changePage(obj.Page);
            QBMain.MainForm.projView.Selection.Clear();
            QBMain.MainForm.projView.Selection.Add(obj);
            QBMain.MainForm.projView.ScrollRectangleToVisible(obj.Bounds);
        }
    }
}
