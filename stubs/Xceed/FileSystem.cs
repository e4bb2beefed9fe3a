// Stand-in for Xceed's file system library (Xceed.FileSystem): files on disk, in memory, on FTP and in
// gzip archives, copied into one another with byte progress; also the component licence keys.
using System;
using System.IO;

namespace Xceed.FileSystem
{
	public static class Licenser
	{
		public static string LicenseKey;
	}

	/// <summary>
	/// A file or folder, named by its full path.
	/// </summary>
	public abstract class FileSystemItem
	{
		public abstract string FullName { get; }

		public abstract bool Exists { get; }

		/// <summary>
		/// The last part of FullName, after '/' or '\'.
		/// </summary>
		public string Name
		{
			get
			{
				return FullName.Substring(FullName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			}
		}
	}

	/// <summary>
	/// A folder that files are copied into by name.
	/// </summary>
	public abstract class AbstractFolder : FileSystemItem
	{
		public abstract AbstractFile GetFile(string name);
	}

	public abstract class AbstractFile : FileSystemItem
	{
		/// <summary>
		/// Set only for gzip archive members, from the member's header.
		/// </summary>
		public DateTime LastWriteDateTime { get; internal set; }

		public virtual long Size
		{
			get
			{
				using (Stream s = OpenRead())
				{
					return s.Length;
				}
			}
		}

		public abstract Stream OpenRead();

		/// <summary>
		/// A stream that replaces the file's content; without overwrite an existing file is an error.
		/// </summary>
		public Stream OpenWrite(bool overwrite)
		{
			if (!overwrite && Exists)
			{
				throw new IOException(FullName + " already exists");
			}
			return Write();
		}

		protected abstract Stream Write();

		public virtual void Delete()
		{
			throw new NotSupportedException("cannot delete " + FullName);
		}

		public FileSystemItem CopyTo(FileSystemItem destination, bool replace)
		{
			return CopyTo(null, null, destination, replace);
		}

		/// <summary>
		/// Copies into the destination file, or into a file of the same name in the destination
		/// folder, and returns that file. userData is not needed here.
		/// </summary>
		public FileSystemItem CopyTo(FileSystemEvents events, object userData, FileSystemItem destination, bool replace)
		{
			AbstractFolder folder = destination as AbstractFolder;
			AbstractFile target = folder != null ? folder.GetFile(Name) : (AbstractFile)destination;
			using (Stream from = OpenRead())
			using (Stream to = target.OpenWrite(replace))
			{
				byte[] buffer = new byte[65536];
				long done = 0;
				int n;
				while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
				{
					to.Write(buffer, 0, n);
					done += n;
					if (events != null)
					{
						events.Progress((int)(done * 100 / from.Length));
					}
				}
			}
			return target;
		}
	}

	public class DiskFile : AbstractFile
	{
		private string path;

		public DiskFile(string path)
		{
			this.path = path;
		}

		public override string FullName
		{
			get { return path; }
		}

		public override bool Exists
		{
			get { return File.Exists(path); }
		}

		public override Stream OpenRead()
		{
			return File.OpenRead(path);
		}

		protected override Stream Write()
		{
			return File.Create(path);
		}

		public override void Delete()
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// A file held in memory; it exists once created or written.
	/// </summary>
	public class MemoryFile : AbstractFile
	{
		private string name;
		private MemoryStream content;

		public MemoryFile() : this("")
		{
		}

		public MemoryFile(string name)
		{
			this.name = name;
		}

		public override string FullName
		{
			get { return name; }
		}

		public override bool Exists
		{
			get { return content != null; }
		}

		public void Create()
		{
			content = new MemoryStream();
		}

		public Stream CreateWrite()
		{
			return OpenWrite(true);
		}

		public override Stream OpenRead()
		{
			// ToArray also works once the writer has closed the stream
			return new MemoryStream(content.ToArray(), false);
		}

		protected override Stream Write()
		{
			Create();
			return content;
		}

		public override void Delete()
		{
			content = null;
		}
	}

	public class DiskFolder
	{
		private string path;

		public DiskFolder(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Copies the folder's files (and with recursive its subfolders, created as needed) into destination.
		/// </summary>
		public void CopyFilesTo(FileSystemEvents events, object userData, Xceed.Ftp.FtpFolder destination, bool recursive, bool replace)
		{
			foreach (string file in Directory.GetFiles(path))
			{
				new DiskFile(file).CopyTo(events, userData, destination, replace);
			}
			if (!recursive)
			{
				return;
			}
			foreach (string folder in Directory.GetDirectories(path))
			{
				Xceed.Ftp.FtpFolder sub = destination.GetFolder(Path.GetFileName(folder));
				if (!sub.Exists)
				{
					sub.Create();
				}
				new DiskFolder(folder).CopyFilesTo(events, userData, sub, true, replace);
			}
		}
	}

	public delegate void ByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);

	public class ByteProgressionEventArgs : EventArgs
	{
		public readonly ByteProgressionInfo CurrentFileBytes = new ByteProgressionInfo();
	}

	public class ByteProgressionInfo
	{
		public int Percent;
	}

	/// <summary>
	/// Reports the bytes copied of the current file.
	/// </summary>
	public class FileSystemEvents
	{
		public event ByteProgressionEventHandler ByteProgression;

		internal void Progress(int percent)
		{
			if (ByteProgression != null)
			{
				ByteProgressionEventArgs e = new ByteProgressionEventArgs();
				e.CurrentFileBytes.Percent = percent;
				ByteProgression(this, e);
			}
		}
	}

	/// <summary>
	/// A buffer that hands its bytes on when it is closed (a gzip member, an FTP upload).
	/// </summary>
	internal class ClosingStream : MemoryStream
	{
		private Action<byte[]> closed;

		public ClosingStream(Action<byte[]> closed)
		{
			this.closed = closed;
		}

		protected override void Dispose(bool disposing)
		{
			Action<byte[]> act = closed;
			closed = null;
			if (disposing && act != null)
			{
				act(ToArray());
			}
			base.Dispose(disposing);
		}
	}
}

namespace Xceed.Compression.Formats
{
	public static class Licenser
	{
		public static string LicenseKey;
	}
}

namespace Xceed.Zip
{
	public static class Licenser
	{
		public static string LicenseKey;
	}
}
