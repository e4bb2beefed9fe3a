using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuickBuilder;
using Xunit;

namespace Tests
{
	/// <summary>
	/// What the start sets up around the main window: QBApp's update check, the error dialog of
	/// QBMain.Run and the licence dialog of the licence file's events.
	/// </summary>
	public class StartTests
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// The update manifests' folder in the program's settings (the runner's here); null removes it.
		/// </summary>
		static void ManifestFolder(string folder)
		{
			Configuration settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			settings.AppSettings.Settings.Remove("UpdaterManifestFolder");
			if (folder != null)
				settings.AppSettings.Settings.Add("UpdaterManifestFolder", folder);
			settings.Save(ConfigurationSaveMode.Modified);
		}

		/// <summary>
		/// The window shown as at a start: with the update worker that QBApp builds and hands to it.
		/// </summary>
		static void Shown(QBMain m)
		{
			BackgroundWorker updater = new BackgroundWorker();
			updater.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), typeof(QBApp.QBApp).GetMethod("checkForUpdates_DoWork", Any));
			typeof(QBMain).GetField("updaterForQuickBuilder", Any).SetValue(m, updater);
			typeof(Form).GetMethod("OnShown", Any).Invoke(m, new object[] { EventArgs.Empty });
			QuickScopeTests.PumpUntil(() => !updater.IsBusy);
		}

		[Fact]
		public void ANewerVersionIsOfferedDownloadedAndActivatedAtTheNextStart()
		{
			QBMain m = MainWindowTests.Fresh();
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string program = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(folder);
			File.WriteAllLines(Path.Combine(folder, "qb.manifest"), new[] { "99.0.0.0", "update-notes.txt" });
			File.WriteAllText(Path.Combine(folder, "update-notes.txt"), "what is new");
			ManifestFolder(folder);
			try
			{
				MainWindowHost.Answers.Enqueue("Yes");
				Shown(m);
				QuickScopeTests.PumpUntil(() => MainWindowHost.Messages.Contains("The update has been downloaded.\nYou will be prompted to install it the next time you launch QuickBuilder."));
				Assert.Contains("There is an update to QuickBuilder available.\nDo you want to download the update in the background?", MainWindowHost.Messages);

				MainWindowHost.Answers.Enqueue("No");
				Shown(m);
				Assert.Equal("what is new", File.ReadAllText(Path.Combine(program, "update-notes.txt")));
				Assert.Empty(Directory.GetFiles(Path.Combine(program, "updates")));

				File.WriteAllLines(Path.Combine(folder, "qb.manifest"), new[] { typeof(QBMain).Assembly.GetName().Version.ToString(), "update-notes.txt" });
				int shown = MainWindowHost.Messages.Count;
				Shown(m);
				Assert.Equal(shown, MainWindowHost.Messages.Count);
				Assert.Equal("No updates available.", m.status.Panels["ProgressText"].Text);
			}
			finally
			{
				ManifestFolder(null);
				File.Delete(Path.Combine(program, "update-notes.txt"));
			}
		}

		/// <summary>
		/// An update that left update.msi beside the program: the start hands it to the installer
		/// (the msiexec stand-in) and ends before the window.
		/// </summary>
		[Fact]
		public void AnUpdatePackageBesideTheProgramGoesToTheInstallerAtTheStart()
		{
			MainWindowTests.Fresh();
			string program = Path.GetDirectoryName(Application.ExecutablePath);
			File.WriteAllText(Path.Combine(program, "update.msi"), "package");
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(program, "../../../../stubs/msiexec")) + ":" + path);
			try
			{
				QBMain.Run(false, null);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				File.Delete(Path.Combine(program, "_update.msi"));
			}
			Assert.Equal("About to install an update to QuickBuilder...\nYou will need to restart QuickBuilder after the installation for the update completes.\n\nPress OK to continue.", MainWindowHost.Messages.Last());
			Assert.False(File.Exists(Path.Combine(program, "update.msi")));
		}

		[Fact]
		public void AnExceptionInTheWindowShowsTheErrorDialogAndIsLogged()
		{
			QBMain m = MainWindowTests.Fresh();
			string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuickBuilder.log");
			int logged = File.Exists(log) ? File.ReadAllText(log).Length : 0;
			// as QBMain.Run registers it
			ThreadExceptionEventHandler handler = (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler), Activator.CreateInstance(typeof(QBMain).Assembly.GetType("QuickBuilder.ThreadExceptionHandler")), "OnThreadException");
			Application.ThreadException += handler;
			try
			{
				PaintEventHandler fault = null;
				fault = (s, e) =>
				{
					m.status.Paint -= fault;
					throw new InvalidOperationException("a fault in a handler");
				};
				m.status.Paint += fault;
				m.status.Invalidate();
				QuickScopeTests.PumpUntil(() => MainWindowHost.Messages.Any(t => t.StartsWith("System.InvalidOperationException: a fault in a handler")));
			}
			finally
			{
				Application.ThreadException -= handler;
			}
			Assert.Contains("ERROR Exception...\nSystem.InvalidOperationException: a fault in a handler", File.ReadAllText(log).Substring(logged));
		}

		[Fact]
		public void TheLicenceDialogShowsTheExpiredDemoAndRefusesToUnlock()
		{
			QBMain m = MainWindowTests.Fresh();
			// the licence file that QBMain's constructor opens before the window's other parts
			typeof(QBMain).GetField("licfile", Any).SetValue(m, new SKCLNET.LFile());
			string text = null;
			bool canContinue = true;
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				text = Ui.All(f).OfType<Label>().Single(l => l.Name == "lblText").Text;
				canContinue = Ui.All(f).Single(c => c.Name == "cmdContinue").Visible;
				// clicked from the dialog's own loop, where the refusal's message box is answered
				f.BeginInvoke(new MethodInvoker(() =>
				{
					Ui.All(f).OfType<Button>().Single(b => b.Name == "cmdUnlock").PerformClick();
					f.Close();
				}));
			});
			// the licence file's event at start
			typeof(QBMain).GetMethod("licfile_StatusChanged", Any).Invoke(m, new object[] { true });
			Assert.Equal("Your license or demo of QuickBuilder has expired!\nYou must purchase QuickBuilder to continue using it.", text);
			Assert.False(canContinue);
			Assert.Equal("License Trigger error 1.", MainWindowHost.Messages.Last());
		}
	}
}
