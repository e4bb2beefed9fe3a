// Stand-in for Xceed's gzip archive (Xceed.GZip): a file of gzip members, one a file, each keeping its
// name in the member header; members are packed and unpacked with SharpZipLib.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Xceed.FileSystem;

namespace Xceed.GZip
{
	public static class Licenser
	{
		public static string LicenseKey;
	}

	/// <summary>
	/// The members of a gzip file; a file copied into it is appended as a new member.
	/// </summary>
	public class GZipArchive : AbstractFolder
	{
		/// <summary>
		/// Unless set, an archive takes one member only.
		/// </summary>
		public static bool AllowMultipleFiles;

		private AbstractFile file;

		public GZipArchive(AbstractFile file)
		{
			this.file = file;
		}

		public override string FullName
		{
			get { return file.FullName; }
		}

		public override bool Exists
		{
			get { return file.Exists; }
		}

		/// <summary>
		/// The members in their order in the file; gzip has no folders, so recursive changes nothing.
		/// </summary>
		public AbstractFile[] GetFiles(bool recursive)
		{
			List<AbstractFile> members = new List<AbstractFile>();
			byte[] data = file.Exists ? ReadAll() : new byte[0];
			int pos = 0;
			while (pos < data.Length)
			{
				if (data[pos] != 0x1f || data[pos + 1] != 0x8b || data[pos + 2] != 8)
				{
					throw new InvalidDataException(FullName + " is not a gzip file");
				}
				int flags = data[pos + 3];
				GZipMember member = new GZipMember(this, "");
				member.LastWriteDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToUInt32(data, pos + 4)).ToLocalTime();
				pos += 10;
				if ((flags & 4) != 0)
				{
					pos += 2 + BitConverter.ToUInt16(data, pos);
				}
				if ((flags & 8) != 0)
				{
					int end = Array.IndexOf(data, (byte)0, pos);
					member.name = Encoding.GetEncoding(28591).GetString(data, pos, end - pos);
					pos = end + 1;
				}
				if ((flags & 16) != 0)
				{
					pos = Array.IndexOf(data, (byte)0, pos) + 1;
				}
				if ((flags & 2) != 0)
				{
					pos += 2;
				}

				Inflater inflater = new Inflater(true);
				inflater.SetInput(data, pos, data.Length - pos);
				MemoryStream content = new MemoryStream();
				byte[] buffer = new byte[65536];
				while (!inflater.IsFinished)
				{
					int n = inflater.Inflate(buffer);
					if (n == 0 && inflater.IsNeedingInput)
					{
						throw new InvalidDataException(FullName + " ends inside a member");
					}
					content.Write(buffer, 0, n);
				}
				member.content = content.ToArray();
				members.Add(member);
				// the member ends with its CRC and length, 8 bytes
				pos = data.Length - inflater.RemainingInput + 8;
			}
			return members.ToArray();
		}

		/// <summary>
		/// The member of that name, or a new one that is added when written.
		/// </summary>
		public override AbstractFile GetFile(string name)
		{
			foreach (AbstractFile member in GetFiles(false))
			{
				if (member.Name == name)
				{
					return member;
				}
			}
			return new GZipMember(this, name);
		}

		internal void Add(string name, byte[] content)
		{
			byte[] data = file.Exists ? ReadAll() : new byte[0];
			if (data.Length > 0 && !AllowMultipleFiles)
			{
				throw new InvalidOperationException(FullName + " takes one file only");
			}
			using (Stream s = file.OpenWrite(true))
			{
				s.Write(data, 0, data.Length);
				GZipOutputStream gzip = new GZipOutputStream(s);
				gzip.IsStreamOwner = false;
				gzip.FileName = name;
				gzip.Write(content, 0, content.Length);
				gzip.Close();
			}
		}

		private byte[] ReadAll()
		{
			using (Stream s = file.OpenRead())
			{
				MemoryStream m = new MemoryStream();
				s.CopyTo(m);
				return m.ToArray();
			}
		}
	}

	/// <summary>
	/// One member: read from the archive, or written into it on close.
	/// </summary>
	internal class GZipMember : AbstractFile
	{
		private GZipArchive archive;
		internal string name;
		internal byte[] content;

		public GZipMember(GZipArchive archive, string name)
		{
			this.archive = archive;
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

		public override Stream OpenRead()
		{
			return new MemoryStream(content, false);
		}

		protected override Stream Write()
		{
			return new ClosingStream(bytes => archive.Add(name, bytes));
		}
	}
}
