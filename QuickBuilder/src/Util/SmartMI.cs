/*
 * Toolbar button whose key is a fresh GUID plus the caption, so buttons with equal captions still
 * get distinct keys; the overloads add a small image index, a tooltip and a tag.
 */
using System;
using Infragistics.Win.UltraWinToolbars;
using QuickBuilder.ProjectResources;


namespace QuickBuilder.Util
{
	public class SmartMI : ButtonTool
	{
		public SmartMI(string text) : base(Guid.NewGuid()+"-"+text)
		{
			this.SharedProps.Caption=text;
		}		
		public SmartMI(string text,int icon): this(text)
		{		
			this.SharedProps.AppearancesSmall.Appearance.Image=icon;		
		}

		public SmartMI(string text,string tooltip,int icon,object tag): this(text)
		{		
			this.SharedProps.ToolTipText=tooltip;		
			this.SharedProps.AppearancesSmall.Appearance.Image=icon;
			this.SharedProps.Tag=tag;
		}			
	}
}
