/*
 * Runs Main twice to start the app inside a child AppDomain named QUICKBUILDER. On the first pass,
 * in the launching domain, it takes a named mutex to allow only one instance. It then creates the
 * child domain and executes the entry assembly again inside it. That rerun sees the matching
 * friendly name and calls RunApplication. RunApplication hands QBMain.Run a BackgroundWorker that
 * calls QBUpdater.CheckAndUpdate. Unless a Visual Studio domain manager hosts the code, both
 * domains route unhandled exceptions to one reporting handler.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;


namespace QBApp
{
	public class QBApp
	{
		/// <summary>
		/// Used both as the child domain's friendly name and as the mutex name; Main compares
		/// against it to tell which pass it is in.
		/// </summary>
		private const string QUICKBUILDER_APPDOMAIN = "QUICKBUILDER";

		[STAThread]
		private static void Main()
		{
			// A differing name means the launching pass, which takes the mutex and spawns the
			// child; the child's rerun of Main takes the else branch.
			if (AppDomain.CurrentDomain.FriendlyName != QUICKBUILDER_APPDOMAIN)
			{
				bool newMutexCreated;

				// Asks for initial ownership; newMutexCreated comes back false when a mutex with
				// this name already exists, such as one held by another running instance.
				Mutex instanceMutex = new Mutex(true, QUICKBUILDER_APPDOMAIN, out newMutexCreated);

				if (!newMutexCreated)
				{
					MessageBox.Show("There is another instance of QuickBuilder running.\nPlease close that instance before starting a new one.", "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

					Environment.Exit(0);
				}

				CreateDomain();

				// Keeps the mutex reachable until CreateDomain returns, so it cannot be collected
				// and released while the child domain runs.
				GC.KeepAlive(instanceMutex);
			}
			else
			{
				RunApplication();
			}
		}

		private static void CreateDomain()
		{
			// A Visual Studio domain manager is detected by its type name; the exception handler
			// is then not hooked, leaving the debugger to see the exception.
			bool isVisualStudio = (AppDomain.CurrentDomain.DomainManager != null && AppDomain.CurrentDomain.DomainManager.ToString().Contains("VisualStudio"));

			AppDomain domain = AppDomain.CurrentDomain;

			// Copies base and probing paths so the child resolves the same assemblies; shadow
			// copying is turned off, and CachePath is ApplicationBase plus "cache".
			AppDomainSetup setup = new AppDomainSetup();
			setup.PrivateBinPath = domain.SetupInformation.PrivateBinPath;
			setup.PrivateBinPathProbe = domain.SetupInformation.PrivateBinPathProbe;
			setup.ApplicationBase = domain.SetupInformation.ApplicationBase;
			setup.CachePath = setup.ApplicationBase + "cache";
			setup.ShadowCopyDirectories = null;
			setup.ShadowCopyFiles = "false";

			if (!isVisualStudio)
			{
				domain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			}

			AppDomain appDomain = AppDomain.CreateDomain(QUICKBUILDER_APPDOMAIN, domain.Evidence, setup);
			// Blocks until the entry assembly's Main returns in the child domain.
			appDomain.ExecuteAssemblyByName(Assembly.GetEntryAssembly().FullName);
		}

		private static void RunApplication()
		{
			// set the current directory...
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

			// Checked again here because each AppDomain has its own DomainManager and
			// UnhandledException event.
			bool isVisualStudio = (AppDomain.CurrentDomain.DomainManager != null && AppDomain.CurrentDomain.DomainManager.ToString().Contains("VisualStudio"));

			if(!isVisualStudio)
			{
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			}

			// set up the check for updates worker; the main window starts it once it is shown
			BackgroundWorker updateCheckWorker = new BackgroundWorker();
			// DoWork runs on a thread-pool thread, not the UI thread, so the updater must marshal
			// any UI work it does.
			updateCheckWorker.DoWork += new DoWorkEventHandler(checkForUpdates_DoWork);

			// launch the QuickBuilder application
			QuickBuilder.QBMain.Run(isVisualStudio, updateCheckWorker);
		}
		private static void checkForUpdates_DoWork(object sender, DoWorkEventArgs e)
		{
			QBUpdater.CheckAndUpdate();
		}




		/// <summary>
		/// Non-Exception objects get a plain message box. Anything thrown while reporting is
		/// swallowed so the handler itself cannot throw.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Exception ex = e.ExceptionObject as Exception;

				if (ex == null)
				{
					if (e.ExceptionObject == null)
					{
						MessageBox.Show("Unhandled and Unknown " + (e.IsTerminating ? "Fatal" : "Non-Fatal") + " Exception in QuickBuilder AppDomain", "QuickBuilder - Application Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						MessageBox.Show("Unhandled and Unknown " + (e.IsTerminating ? "Fatal" : "Non-Fatal") + " Exception in QuickBuilder AppDomain\nExceptionObject = '" + e.ExceptionObject + "'", "QuickBuilder - Application Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				else
				{
					ShowThreadExceptionDialog(ex, e.IsTerminating);
				}
			}
			catch (Exception)
			{
			}

			if (e.IsTerminating)
			{
				// Ends the process as soon as the dialog is dismissed, rather than returning
				// control to the runtime's own termination.
				Process.GetCurrentProcess().Kill();
			}
		}

		private static void ShowThreadExceptionDialog(Exception ex, bool terminating)
		{
			CTExceptionProcessing.ErrorDialog.Show(ex, "QuickBuilder - Unhandled " + (terminating ? "Fatal" : "Non-Fatal") + " Application Error");
		}
	}
}
