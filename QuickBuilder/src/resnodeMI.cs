/*
 * Menu button tagged with the pair {rn, parent} and showing the small image that
 * ResourceNode.mapType picks for rn's type.
 */
using Infragistics.Win.UltraWinTree;
using QuickBuilder.ProjectResources;
using Infragistics.Win.UltraWinToolbars;
using QuickBuilder.Util;

namespace QuickBuilder
{
	public class resnodeMI : SmartMI
	{
		public resnodeMI(string text,ResourceNode rn,ResourceNode parent) : base(text)
		{
			this.SharedProps.Tag=new ResourceNode[]{rn,parent};
			this.SharedProps.AppearancesSmall.Appearance.Image=ResourceNode.mapType(rn.type);
		}

	}
}
