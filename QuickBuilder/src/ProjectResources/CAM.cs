/*
 * Project resource node of type "CAM" whose tree icon is image 30, set when it is constructed.
 */
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.QS;

namespace QuickBuilder.ProjectResources
{
public
class CAM : ResourceObjectNode, ILogical
{
	public
	CAM()
	{
		Override.NodeAppearance.Image = IconIndex;
	}

	public override
	int IconIndex {get{return 30;}}

	public override
	string TypeName {get{return "CAM";}}
};

}
