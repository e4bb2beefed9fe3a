/*
 * Check-box editor item that draws only the checked state, using image 47 from the main form's
 * image list; unchecked and grayed states show nothing.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace QuickBuilder.ProjectResources
{
	[Serializable]
	public class PictureCheck : RepositoryItemCheckEdit
	{
		public PictureCheck() : base()
		{
			this.PictureChecked=QBMain.MainForm.resIL.Images[47];
			this.PictureUnchecked=null;
			this.PictureGrayed=null;
			this.CheckStyle=CheckStyles.UserDefined;
		}
	}
}
