// Stand-in for Xceed's FTP library (Xceed.Ftp): a client session and FTP folders and files for the
// file system copies, on the FluentFTP client (port 21).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using FluentFTP;
using Xceed.FileSystem;

namespace Xceed.Ftp
{
	public static class Licenser
	{
		/// <summary>
		/// Only stored: nothing in this stub reads the key, whereas Xceed's components check it and
		/// refuse to run without a valid one.
		/// </summary>
		public static string LicenseKey;
	}

	public enum FtpItemType
	{
		File,
		Folder,
		Link
	}

	/// <summary>
	/// One entry of a folder listing.
	/// </summary>
	public class FtpItemInfo
	{
		public readonly string Name;
		public readonly FtpItemType Type;
		public readonly DateTime DateTime;
		public readonly long Size;

		internal FtpItemInfo(FtpListItem item)
		{
			Name = item.Name;
			Type = item.Type == FtpObjectType.Directory ? FtpItemType.Folder : item.Type == FtpObjectType.File ? FtpItemType.File : FtpItemType.Link;
			DateTime = item.Modified;
			Size = item.Size;
		}
	}

	public class FtpItemInfoList : List<FtpItemInfo>
	{
	}

	public class StringList : List<string>
	{
	}

	public class FtpReply
	{
		public readonly int ReplyCode;
		public readonly string Message;

		internal FtpReply(int replyCode, string message)
		{
			ReplyCode = replyCode;
			Message = message;
		}
	}

	public delegate void CommandSentEventHandler(object sender, CommandSentEventArgs e);

	public delegate void ReplyReceivedEventHandler(object sender, ReplyReceivedEventArgs e);

	/// <summary>
	/// Empty in this stub, so a handler learns only that some command went out, not which one as
	/// Xceed's arguments tell.
	/// </summary>
	public class CommandSentEventArgs : EventArgs
	{
	}

	public class ReplyReceivedEventArgs : EventArgs
	{
		public readonly FtpReply Reply;

		internal ReplyReceivedEventArgs(FtpReply reply)
		{
			Reply = reply;
		}
	}

	/// <summary>
	/// One FTP session. Connect only reaches the host; Login opens the session.
	/// </summary>
	public class FtpClient
	{
		public bool PassiveTransfer = true;
		/// <summary>
		/// Seconds, taken at Connect and Login.
		/// </summary>
		public int Timeout = 120;
		public string HostName;
		public event CommandSentEventHandler CommandSent;
		public event ReplyReceivedEventHandler ReplyReceived;

		private FluentFTP.FtpClient ftp;
		private bool reached;

		public bool Connected
		{
			get { return ftp != null ? ftp.IsConnected : reached; }
		}

		/// <summary>
		/// Xceed's Connect opens the FTP control connection and reads the greeting; this stub only
		/// checks that port 21 accepts a TCP connection within Timeout seconds, closes it at once
		/// and leaves the session to Login, so a timeout merely leaves Connected false.
		/// </summary>
		public void Connect(string hostName)
		{
			HostName = hostName;
			using (TcpClient probe = new TcpClient())
			{
				reached = probe.ConnectAsync(hostName, 21).Wait(Timeout * 1000);
			}
		}

		public void Login(string userName, string password)
		{
			ftp = new FluentFTP.FtpClient(HostName, userName, password);
			ftp.Config.DataConnectionType = PassiveTransfer ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
			ftp.Config.ConnectTimeout = ftp.Config.ReadTimeout = Timeout * 1000;
			ftp.Config.DataConnectionConnectTimeout = ftp.Config.DataConnectionReadTimeout = Timeout * 1000;
			ftp.LegacyLogger = Log;
			ftp.Connect();
		}

		/// <summary>
		/// Raises the events from the client's log lines "Command:  ..." and "Response: 226 text [5ms]".
		/// </summary>
		private void Log(FtpTraceLevel level, string line)
		{
			if (line.StartsWith("Command:") && CommandSent != null)
			{
				CommandSent(this, new CommandSentEventArgs());
			}
			else if (level == FtpTraceLevel.Info && line.StartsWith("Response: ") && ReplyReceived != null)
			{
				int end = line.LastIndexOf(" [");
				string message = line.Substring(14, (end > 14 ? end : line.Length) - 14);
				ReplyReceived(this, new ReplyReceivedEventArgs(new FtpReply(int.Parse(line.Substring(10, 3)), message)));
			}
		}

		public void Disconnect()
		{
			if (ftp != null)
			{
				ftp.Disconnect();
			}
			ftp = null;
			reached = false;
		}

		public void ChangeCurrentFolder(string folder)
		{
			ftp.SetWorkingDirectory(folder);
		}

		public FtpItemInfoList GetFolderContents()
		{
			FtpItemInfoList list = new FtpItemInfoList();
			foreach (FtpListItem item in ftp.GetListing("", FtpListOption.ForceList))
			{
				list.Add(new FtpItemInfo(item));
			}
			return list;
		}

		/// <summary>
		/// The LIST lines as the server sent them.
		/// </summary>
		public StringList GetRawFolderContents()
		{
			StringList list = new StringList();
			foreach (FtpListItem item in ftp.GetListing("", FtpListOption.ForceList))
			{
				list.Add(item.Input);
			}
			return list;
		}

		/// <summary>
		/// The file is stored when the stream is closed.
		/// </summary>
		public Stream GetUploadStream(string remoteFile)
		{
			return new FtpFile(ftp, remoteFile).OpenWrite(true);
		}

		public void DeleteFile(string remoteFile)
		{
			ftp.DeleteFile(remoteFile);
		}
	}

	/// <summary>
	/// A logged-in session for FtpFolder and its files.
	/// </summary>
	public class FtpConnection : IDisposable
	{
		internal FluentFTP.FtpClient ftp;

		public FtpConnection(string hostName, string userName, string password)
		{
			ftp = new FluentFTP.FtpClient(hostName, userName, password);
			ftp.Connect();
		}

		public void Dispose()
		{
			ftp.Dispose();
		}
	}

	/// <summary>
	/// A folder on the server, its path given from the root without the leading '/'.
	/// </summary>
	public class FtpFolder : AbstractFolder
	{
		private FtpConnection connection;
		private FluentFTP.FtpClient ftp;
		private string path;

		public FtpFolder(FtpConnection connection, string path)
		{
			this.connection = connection;
			ftp = connection.ftp;
			this.path = "/" + path.Trim('/');
		}

		public override string FullName
		{
			get { return path; }
		}

		public override bool Exists
		{
			get { return ftp.DirectoryExists(path); }
		}

		public void Create()
		{
			ftp.CreateDirectory(path);
		}

		public void Delete()
		{
			ftp.DeleteDirectory(path);
		}

		public override AbstractFile GetFile(string name)
		{
			return new FtpFile(ftp, path.TrimEnd('/') + "/" + name);
		}

		internal FtpFolder GetFolder(string name)
		{
			return new FtpFolder(connection, path + "/" + name);
		}
	}

	internal class FtpFile : AbstractFile
	{
		private FluentFTP.FtpClient ftp;
		private string path;

		public FtpFile(FluentFTP.FtpClient ftp, string path)
		{
			this.ftp = ftp;
			this.path = path;
		}

		public override string FullName
		{
			get { return path; }
		}

		public override bool Exists
		{
			get { return ftp.FileExists(path); }
		}

		public override Stream OpenRead()
		{
			byte[] data;
			if (!ftp.DownloadBytes(out data, path))
			{
				throw new IOException("cannot download " + path);
			}
			return new MemoryStream(data, false);
		}

		protected override Stream Write()
		{
			return new ClosingStream(bytes =>
			{
				if (ftp.UploadBytes(bytes, path) == FtpStatus.Failed)
				{
					throw new IOException("cannot upload " + path);
				}
			});
		}

		public override void Delete()
		{
			ftp.DeleteFile(path);
		}
	}
}
