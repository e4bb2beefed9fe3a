// Stand-in for Microsoft's Updater Application Block (Microsoft.ApplicationBlocks.Updater), without a
// server: update manifests are read from the folder that the appSettings key "UpdaterManifestFolder"
// of the program's .config file names (read at each check). A manifest is a text file *.manifest: its first line is the description (the new version),
// each further line names a file beside it. Download copies a manifest and its files into the folder
// "updates" beside the program; Activate moves the files from there into the program's folder.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;

namespace Microsoft.ApplicationBlocks.Updater
{
	public delegate void DownloadStartedEventHandler(object sender, DownloadStartedEventArgs e);
	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
	public delegate void DownloadCompletedEventHandler(object sender, ManifestEventArgs e);

	public class DownloadStartedEventArgs : EventArgs
	{
	}

	public class ManifestEventArgs : EventArgs
	{
	}

	public class DownloadProgressEventArgs : EventArgs
	{
		public long BytesTransferred;
		public long BytesTotal;
	}

	public class Manifest
	{
		public readonly string Description;
		public bool Apply;
		internal readonly string file;
		internal readonly string[] files;

		internal Manifest(string file)
		{
			this.file = file;
			string[] lines = File.ReadAllLines(file);
			Description = lines[0];
			files = lines.Skip(1).Where(l => l.Trim().Length > 0).ToArray();
		}
	}

	/// <summary>
	/// A downloaded manifest waiting to be activated.
	/// </summary>
	public class UpdaterTask
	{
		public Manifest Manifest;
	}

	public class ApplicationUpdaterManager
	{
		private static readonly ApplicationUpdaterManager updater = new ApplicationUpdaterManager();
		private static readonly string downloads = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates");

		public event DownloadStartedEventHandler DownloadStarted;
		public event DownloadProgressEventHandler DownloadProgress;
		public event DownloadCompletedEventHandler DownloadCompleted;

		public static ApplicationUpdaterManager GetUpdater()
		{
			return updater;
		}

		public static UpdaterTask[] GetTasks()
		{
			return ReadManifests(downloads).Select(m => new UpdaterTask { Manifest = m }).ToArray();
		}

		/// <summary>
		/// The manifests in the folder that the setting names; none when it names none. The file is
		/// read again each time, so a changed setting serves the next check.
		/// </summary>
		public Manifest[] CheckForUpdates()
		{
			KeyValueConfigurationElement folder = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["UpdaterManifestFolder"];
			return ReadManifests(folder == null ? null : folder.Value);
		}

		private static Manifest[] ReadManifests(string folder)
		{
			if (folder == null || !Directory.Exists(folder))
			{
				return new Manifest[0];
			}
			return Directory.GetFiles(folder, "*.manifest").Select(f => new Manifest(f)).ToArray();
		}

		/// <summary>
		/// Copies the manifests marked Apply, and their files, into "updates" on a background thread,
		/// with the events. A local copy needs no time limit, so timeout is not used.
		/// </summary>
		public void Download(Manifest[] manifests, TimeSpan timeout)
		{
			Thread t = new Thread(() =>
			{
				try
				{
					Directory.CreateDirectory(downloads);
					foreach (Manifest m in manifests.Where(m => m.Apply))
					{
						if (DownloadStarted != null)
						{
							DownloadStarted(this, new DownloadStartedEventArgs());
						}
						string from = Path.GetDirectoryName(m.file);
						DownloadProgressEventArgs progress = new DownloadProgressEventArgs();
						progress.BytesTotal = m.files.Sum(f => new FileInfo(Path.Combine(from, f)).Length);
						foreach (string f in m.files)
						{
							File.Copy(Path.Combine(from, f), Path.Combine(downloads, f), true);
							progress.BytesTransferred += new FileInfo(Path.Combine(downloads, f)).Length;
							if (DownloadProgress != null)
							{
								DownloadProgress(this, progress);
							}
						}
						File.Copy(m.file, Path.Combine(downloads, Path.GetFileName(m.file)), true);
						if (DownloadCompleted != null)
						{
							DownloadCompleted(this, new ManifestEventArgs());
						}
					}
				}
				catch (Exception)
				{
					// a download that fails leaves no manifest in "updates", so nothing is activated
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>
		/// Moves the downloaded files of each manifest into the program's folder and drops the manifest.
		/// </summary>
		public void Activate(Manifest[] manifests)
		{
			foreach (Manifest m in manifests)
			{
				string from = Path.GetDirectoryName(m.file);
				foreach (string f in m.files)
				{
					File.Copy(Path.Combine(from, f), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), true);
					File.Delete(Path.Combine(from, f));
				}
				File.Delete(m.file);
			}
		}
	}
}
