/*
 * Declares the managed layout of the shell's per-file information record, so platform-invoke calls
 * can fill in an icon handle, icon index, attribute flags and the file's display and type names.
 */
#region Using directives

using System;
using CTCThreadLib.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using QuickBuilder.ProjectResources;
using QuickBuilder.Util;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

#endregion

namespace QuickBuilder.Project
{
	public struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		/// <summary>
		/// Both strings are marshalled inline as fixed character buffers of 260 and 80 elements.
		/// </summary>
		[MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	};

}
