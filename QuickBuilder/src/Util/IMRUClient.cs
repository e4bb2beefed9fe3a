/*
 * Gives a single-method contract for anything that opens a file by path when it is chosen from a
 * most-recently-used list.
 */
#region Using directives

using QuickBuilder.Project;
using QuickBuilder.QS;
using QuickBuilder.ProjectResources;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.SFC;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

#endregion

namespace QuickBuilder.Util
{
	public interface IMRUClient
	{
		void OpenMRUFile (string fileName);
	}
}
