/*
 * Holds the shell32 SHGetFileInfo import and its flag values, which DocumentNode uses to get the
 * shell icon of a linked file.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace QuickBuilder.Project
{
	internal class Win32
	{
		public const uint SHGFI_ICON = 0x100;
		/// <summary>
		/// Zero means the large icon is returned when the small flag is not set.
		/// </summary>
		public const uint SHGFI_LARGEICON = 0x0;    // 'Large icon
		public const uint SHGFI_SMALLICON = 0x1;    // 'Small icon

		/// <summary>
		/// Fills psfi for the given path; cbSizeFileInfo must be the size of SHFILEINFO, and with
		/// SHGFI_ICON its hIcon field receives an icon handle.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern IntPtr SHGetFileInfo (
		                                           string pszPath, 
		                                           uint dwFileAttributes, 
		                                           ref SHFILEINFO psfi, 
		                                           uint cbSizeFileInfo, 
		                                           uint uFlags 
		                                          );
	}
}
