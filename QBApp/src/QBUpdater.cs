/*
 * Checks for, downloads and activates QuickBuilder updates through the Updater Application Block,
 * running on the background worker. downloadUpdates reads the first manifest offered and compares
 * the version in its Description with the QBMain assembly version. If the offered version is
 * newer, it asks the user on the UI thread. After a yes, it starts a download whose events report
 * status and progress to the main form. activateUpdates then activates every task the manager
 * holds. Failures become status text or are ignored.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

using Microsoft.ApplicationBlocks.Updater;
		
namespace QBApp
{
	internal class QBUpdater
	{
		/// <summary>
		/// Download runs first, then activation; activation works over all tasks the manager holds,
		/// not only one started here.
		/// </summary>
		public static void CheckAndUpdate()
		{
			QBUpdater.downloadUpdates();

			QBUpdater.activateUpdates();
		}

		public static void activateUpdates()
		{
			try
			{
				ApplicationUpdaterManager updater = ApplicationUpdaterManager.GetUpdater();

				UpdaterTask[] tasks = ApplicationUpdaterManager.GetTasks();

				if (tasks.Length > 0)
				{
					// Each task is activated with its own one-element manifest array; an exception
					// on one task skips the rest.
					foreach(UpdaterTask task in tasks)
					{
						updater.Activate(new Manifest[] { task.Manifest });
					}
				}
			}
			catch(Exception)
			{
				QuickBuilder.QBMain.MainForm.setStatusMessage("Unable to 'activate' update.");
			}
		}
		public static void downloadUpdates()
		{
			try
			{
				ApplicationUpdaterManager updater = ApplicationUpdaterManager.GetUpdater();
				// Only the first manifest returned is considered.
				Manifest[] tasks = updater.CheckForUpdates();
				if (tasks.Length > 0)
				{
					Manifest task = tasks[0];
					// Description must hold a parsable version string. Otherwise new Version
					// throws, and the outer catch only resets the progress bar. An equal version
					// also counts as no update.
					string newVersion = task.Description;
					string curVersion = (typeof(QuickBuilder.QBMain)).Assembly.GetName().Version.ToString();
					// Compares versions as numbers, not as text.
					if (new Version(newVersion).CompareTo(new Version(curVersion)) <= 0)
					{
						QuickBuilder.QBMain.MainForm.setStatusMessage("No updates available.");
						QuickBuilder.QBMain.MainForm.setStatusProgress(0);
						return;
					}
					DialogResult dr = DialogResult.No;
					// Invoke runs the prompt on the UI thread and blocks this worker until the
					// user answers, so dr is set before it is tested below.
					QuickBuilder.QBMain.MainForm.Invoke(new MethodInvoker(delegate()
					{
						dr = MessageBox.Show(QuickBuilder.QBMain.MainForm, "There is an update to QuickBuilder available.\nDo you want to download the update in the background?", "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					}));
					if (dr == DialogResult.No)
						return;
					task.Apply = true;
					updater.DownloadStarted += new DownloadStartedEventHandler(updater_DownloadStarted);
					updater.DownloadProgress += new DownloadProgressEventHandler(updater_DownloadProgress);
					updater.DownloadCompleted += new DownloadCompletedEventHandler(updater_DownloadCompleted);
					// Gives the download up to ten minutes.
					updater.Download(new Manifest[] { task }, new TimeSpan(0, 10, 0));
					QuickBuilder.QBMain.MainForm.setStatusMessage("Downloading update...");
					QuickBuilder.QBMain.MainForm.setStatusProgress(0);
				}
				else
				{
					QuickBuilder.QBMain.MainForm.setStatusMessage("No updates available.");
					QuickBuilder.QBMain.MainForm.setStatusProgress(0);
				}
			}
			catch (Exception)
			{
				// Resetting progress can itself fail, so it is guarded separately.
				try
				{
					QuickBuilder.QBMain.MainForm.setStatusProgress(0);
				}
				catch (Exception)
				{ }
			}
		}

		private static void updater_DownloadStarted(object sender, DownloadStartedEventArgs e)
		{
			try
			{
				QuickBuilder.QBMain.MainForm.setStatusMessage("Downloading update...");
			}
			catch (Exception)
			{ }
		}

		private static void updater_DownloadProgress(object sender, DownloadProgressEventArgs e)
		{
			try
			{
				// Multiplying before dividing keeps integer precision: 512 of 2048 bytes gives
				// 51200 / 2048 = 25.
				int percentage = (int)((e.BytesTransferred * 100) / e.BytesTotal);
				QuickBuilder.QBMain.MainForm.setStatusProgress(percentage);
			}
			catch (Exception)
			{ }
		}
		/// <summary>
		/// Tells the user the update takes effect on the next launch.
		/// </summary>
		private static void updater_DownloadCompleted(object sender, ManifestEventArgs e)
		{
			try
			{
				QuickBuilder.QBMain.MainForm.setStatusMessage("Update downloaded.");
				MessageBox.Show(QuickBuilder.QBMain.MainForm, "The update has been downloaded.\nYou will be prompted to install it the next time you launch QuickBuilder.", "QuickBuilder", MessageBoxButtons.OK);
			}
			catch (Exception)
			{ }
		}
	}
}
