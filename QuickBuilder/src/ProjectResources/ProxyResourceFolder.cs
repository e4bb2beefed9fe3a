/*
 * Tree folder node that shows the given caption and icon and keeps its child nodes sorted in
 * ascending order.
 */
using Infragistics.Win.UltraWinTree;
using Northwoods.Go;

using QuickBuilder.QS;
using ActiproSoftware.SyntaxEditor;


namespace QuickBuilder.ProjectResources
{
public
class ProxyResourceFolder : UltraTreeNode
{
	public
	ProxyResourceFolder(string text, int iconIndex)
	{
		Text = text;
		this.Override.NodeAppearance.Image = iconIndex;
		Nodes.Override.Sort = SortType.Ascending;
	}
};

}
