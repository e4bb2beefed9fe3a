using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.QS
{
    /// <summary>
    /// A task editor: holds the code of the tasks and MSBs (activeEditorTask) listed in the task
    /// tree.
    /// </summary>
    public class EditorQB : Editor
    {
        /// <summary>
        /// Selects, in the task tree, the step or task the caret is in.
        /// </summary>
        public void updateTreeSelection()
        {
            if (activeEditorTask == null)
                return;
            EditorQB self = this;
            int offset = 0;
            UltraTreeNode node = null;
            QBMain.MainForm.projView.getCurrentEditorStep(ref self, ref offset, ref node);
            if (node != null)
                node.Selected = true;
        }
    }
}
