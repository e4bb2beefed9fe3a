using System;
using System.Threading;
using System.Windows.Forms;
using CTExceptionProcessing;
using CTApplicationLogging;

namespace QuickBuilder
{
	/// <summary>
	/// Exception handler for unhandled thread exceptions. This wraps any
	/// exception handling in code without having to alter the try/catch
	/// blocks themselves.
	/// </summary>
	  
    class ThreadExceptionHandler
	{
        public void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Logging failures are swallowed so that the user still sees the error dialog.
            try
            {
                QBMain.log.Error("Exception...",e.Exception);
            }
            catch {}
           try
            {
                ErrorDialog.Show(e.Exception,"QuickBuilder - Application Error");
            }
            catch
            {
                try
                {
                    // Resets a possible wait cursor so the message box is usable.
                    Cursor.Current=Cursors.Default;
                    MessageBox.Show("Fatal Error:\n" + e.Exception.Message, "QuickBuilder - Application Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
                    // Runs whether or not the message box succeeded, so a failed error display
                    // always terminates.
                    Environment.Exit(0); //fatal error
                }
            }
		}
	}
}
