/*
 * Builds a context menu as one popup tool on its own toolbars manager, which is docked to the main
 * form and uses the given small image list; Show pops the menu up over a control.
 */
using System;
using System.Windows.Forms;
using LorsaLia;
using Infragistics.Win.UltraWinToolbars;

namespace QuickBuilder.Util
{
	public class SmartCM
	{
		private bool nextIsGroup;
		private readonly UltraToolbarsManager tbm=new UltraToolbarsManager();
		private readonly PopupMenuTool menu=new PopupMenuTool("menu");
		public SmartCM(ImageList list)
		{
			tbm.Style=ToolbarStyle.OfficeXP;
			tbm.Tools.Add(menu);
			tbm.ImageListSmall=list;
			tbm.DockWithinContainer=QBMain.MainForm;
		}
		public void Add(ToolBase item)
		{
			string key=item.Key;
			// A SmartSMI entry is not added itself; it flags the next added tool as first in its
			// group.
			if(item is SmartSMI)
			{
				nextIsGroup=true;
				return;
			}
			// A tool is registered with the manager only once per key, but is added to the menu on
			// every call.
			if(tbm.Tools.IndexOf(item.Key)<0)
				tbm.Tools.Add(item);
			menu.Tools.Add(item);
			if(nextIsGroup)
			{
				nextIsGroup=false;
				menu.Tools[key].InstanceProps.IsFirstInGroup=true;
			}
		}
		public void AddRange(ToolBase[] items)
		{
			for(int x=0;x<items.Length;x++)
				Add(items[x]);
		}
		public void AddToManager(ToolBase item)
		{
			if(tbm.Tools.IndexOf(item.Key)<0)
				tbm.Tools.Add(item);
		}
		public void Show(Control control,int x,int y)
		{
			tbm.ShowPopup("menu",control);
		}
	}
}
