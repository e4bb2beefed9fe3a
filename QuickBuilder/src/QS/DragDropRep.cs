/*
 * Declares takesDrop, by which an item reports whether it accepts a drop.
 */
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.QS
{
	public interface DragDropRep
	{
		bool takesDrop();
	}


}
