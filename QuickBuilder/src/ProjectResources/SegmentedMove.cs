/*
 * Defines a resource node, marked with ILogical, that shows a fixed icon and reports the type name
 * "Segmented Move".
 */
using Northwoods.Go;
using System.Drawing;
using System.Xml.Serialization;

using Infragistics.Win.UltraWinTree;

using C1.C1Preview;
using QuickBuilder;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.Util;

namespace QuickBuilder.ProjectResources
{
	public class SegmentedMove : ResourceObjectNode, ILogical
    {
		public SegmentedMove()
		{
			// The virtual IconIndex resolves to the most derived override, so a subclass gets its
			// own image.
			Override.NodeAppearance.Image = IconIndex;
		}

        public override int IconIndex { get { return 32; } }

		public override string TypeName
		{
			get { return "Segmented Move"; }
		}
    }
}
