// Stand-in for the maker's CTExceptionProcessing: the error dialog for an unhandled exception.
using System;
using System.Windows.Forms;

namespace CTExceptionProcessing
{
	public static class ErrorDialog
	{
		/// <summary>
		/// A modal box with the exception's full text.
		/// </summary>
		public static void Show(Exception exception, string title)
		{
			MessageBox.Show(exception.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
