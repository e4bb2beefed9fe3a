// Stand-in for the Windows shell's COM library (Shell32, "Shell Controls and Automation"): the folder
// browser, as the Windows Forms folder dialog.
using System;
using System.Windows.Forms;

namespace Shell32
{
	/// <summary>
	/// The shell's special folder numbers, the same as Environment.SpecialFolder's.
	/// </summary>
	public enum ShellSpecialFolderConstants
	{
		ssfDESKTOP = 0
	}

	public class ShellClass
	{
		/// <summary>
		/// Lets the user pick a folder under rootFolder (a ShellSpecialFolderConstants); null on cancel.
		/// The new dialog style that options asks for (a New Folder button) is the dialog's own.
		/// </summary>
		public Folder2 BrowseForFolder(int hwnd, string title, int options, object rootFolder)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = title;
				dialog.RootFolder = (Environment.SpecialFolder)Convert.ToInt32(rootFolder);
				if (dialog.ShowDialog(Control.FromHandle(new IntPtr(hwnd))) != DialogResult.OK)
				{
					return null;
				}
				Folder2 folder = new Folder2();
				folder.Self.Path = dialog.SelectedPath;
				return folder;
			}
		}
	}

	public class Folder2
	{
		public readonly FolderItem Self = new FolderItem();
	}

	public class FolderItem
	{
		public string Path;
	}
}
