// The controller stand-in's text command line (TCP 23) and its FTP server (TCP 21, Debian's
// pyftpdlib run by ftp.py) over the controller's disk, a folder (--root, with _system and ramdisk).
// Session: "Login:  ", "Password:  " (user admin, --password), then the prompt "CTC 5300> " (or
// "CTC PCRT> " with --target PCRT); each command line ends with CR and is echoed with CR LF, then
// its reply lines (an empty one when it has none) and the prompt; "quit" ends the session. The versions it reports are settings
// (--firmware, --monitor, --intime, --ethercat "" for no EtherCAT slave); "run project" reads the
// program archive stored on the disk and from then on serves the program's symbol table (from its
// image, qs4.cex or qs4RSL.rsl) over the register link; "reset" starts the startup project again.
// The BACnet and EtherCAT commands are in Devices.cs, the program's tasks in Tasks.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LorriRio;
using Xceed.FileSystem;
using Xceed.GZip;

namespace Controller
{
	public partial class Controller
	{
		string root, password = "", target = "5300";
		string firmware = "V05.00.90R69.50", monitor = "V05.00.90R20", intime = "7.0.22350.1", ethercat = "CTC QB Mode";
		string startup, running;
		Process ftp;

		void serveCommandLine(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => session(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// FTP over the disk, by ftp.py beside this program; it ends when this program does.
		/// </summary>
		void serveFtp(int port)
		{
			string script = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "ftp.py");
			// kept: the child ends when its input closes, which the collector would otherwise do
			ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" \"" + root + "\" " + port + " \"" + password + "\"")
				{ UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			ftp.StandardOutput.ReadLine();
		}

		void session(TcpClient client)
		{
			try
			{
				Stream s = client.GetStream();
				Action<string> write = text => { byte[] b = Encoding.ASCII.GetBytes(text); s.Write(b, 0, b.Length); };
				write("Login:  ");
				string user = readLine(s);
				write("\r\nPassword:  ");
				if (user != "admin" || readLine(s) != password)
				{
					write("\r\nERROR: Login incorrect\r\n");
					return;
				}
				string prompt = "CTC " + target + "> ";
				write("\r\n" + prompt);
				for (string cmd = readLine(s); cmd != null && cmd != "quit"; cmd = readLine(s))
				{
					string reply;
					lock (this) reply = command(cmd);
					write(cmd + "\r\n" + reply + "\r\n" + prompt);
				}
			}
			catch (IOException) { }
			finally { client.Close(); }
		}

		// a line up to CR (LF dropped); at the end of the stream what came, or null
		static string readLine(Stream s)
		{
			StringBuilder line = new StringBuilder();
			for (int b = s.ReadByte(); b != '\r'; b = s.ReadByte())
			{
				if (b < 0) return line.Length > 0 ? line.ToString() : null;
				if (b != '\n') line.Append((char)b);
			}
			return line.ToString();
		}

		string onDisk(string path)
		{
			return root + "/" + path.Replace('\\', '/').TrimStart('/');
		}

		string command(string cmd)
		{
			Match m = Regex.Match(cmd, @"^(\w+(?: \w+)*?)(?: (\S+))?$");
			string path = m.Groups[2].Value;
			if (cmd == "get versions")
				return "Quickstep ARM9 Application " + firmware + "\r\nQuickstep ARM9 Monitor " + monitor
					+ (target == "PCRT" ? "\r\nTenasys INtime Version " + intime : "") + (ethercat.Length > 0 ? "\r\nEtherCAT Slave enabled (" + ethercat + ")" : "");
			if ((m = Regex.Match(cmd, @"^(\d+)=(-?\d+)$")).Success)
			{
				cells[Tuple.Create(int.Parse(m.Groups[1].Value), 0, 0)] = int.Parse(m.Groups[2].Value);
				return "";
			}
			switch (cmd)
			{
				case "enable ethercat twincat mode": ethercat = "TwinCAT mode"; return "SUCCESS: EtherCAT slave in " + ethercat;
				case "enable ethercat ctc qb mode": ethercat = "CTC QB Mode"; return "SUCCESS: EtherCAT slave in " + ethercat;
				case "disable ethercat mapping mode": ethercat = "standalone mode"; return "SUCCESS: EtherCAT slave in " + ethercat;
				case "get startup project": return startup == null ? "ERROR: No startup project" : "SUCCESS:  Startup project - " + startup;
				case "clear startup project": startup = null; return "SUCCESS:  Startup project cleared";
				case "get status": return "Program Status = " + (running == null ? "Stopped" : "Running " + running);
				case "set restart": return running == null ? "ERROR: No program" : run(running).Replace("Running", "Controller program restarted,");
				case "reset":
					running = null;
					tasks.Clear();
					if (startup != null) run(startup);
					return "Rebooting controller via Monitor";
			}
			if (cmd.StartsWith("md5 ") || cmd.StartsWith("set startup project ") || cmd.StartsWith("run project "))
			{
				if (!File.Exists(onDisk(path))) return "ERROR: " + path + " not found";
				if (cmd.StartsWith("md5 "))
					using (MD5 md5 = MD5.Create())
						return "SUCCESS: MD5 = " + string.Concat(md5.ComputeHash(File.ReadAllBytes(onDisk(path))).Select(b => b.ToString("x2"))) + ".";
				if (cmd.StartsWith("set startup project "))
				{
					startup = path;
					return "SUCCESS:  Startup project - " + startup;
				}
				return run(path);
			}
			return taskCommand(cmd) ?? devices(cmd) ?? "ERROR: Unknown command '" + cmd + "'";
		}

		/// <summary>
		/// Starts the program of an archive: its image's symbol table and GUID become the ones the
		/// register link serves.
		/// </summary>
		string run(string path)
		{
			string image = null;
			try
			{
				foreach (AbstractFile member in new GZipArchive(new DiskFile(onDisk(path))).GetFiles(false))
				{
					MemoryStream content = new MemoryStream();
					using (Stream s = member.OpenRead()) s.CopyTo(content);
					byte[] b = content.ToArray();
					if (member.Name == "qs4RSL.rsl") image = Encoding.ASCII.GetString(b);
					// qs4.cex: "CEX1", address and length (big-endian), the words byte-swapped
					if (member.Name == "qs4.cex")
					{
						byte[] words = new byte[(b.Length - 12) / 4 * 4];
						for (int k = 0; k < words.Length; k++) words[k] = b[12 + k - k % 4 + 3 - k % 4];
						image = Encoding.ASCII.GetString(words).TrimEnd('\0');
					}
				}
			}
			catch (InvalidDataException) { }
			if (image == null) return "ERROR: " + path + " is no program archive";
			symbolFile = null;
			symbols.Clear();
			string table = image.Split('\n').FirstOrDefault(l => l.Contains(" __QS4SYMBOLTABLE ")) ?? "";
			foreach (Match e in Regex.Matches(table, @"\{\s*(-?\d+)\s*,\s*\(?(-?\d+)\)?\s*,\s*(\d+)\s*,\s*""([^""]*)""\s*\}"))
				symbols.Add(new Symbol { RegisterOrObjectNumber = int.Parse(e.Groups[1].Value), PropertyNumber = int.Parse(e.Groups[2].Value), SymbolType = int.Parse(e.Groups[3].Value), Name = e.Groups[4].Value });
			guid = Regex.Match(image.Split('\n').FirstOrDefault(l => l.Contains(" QS4SYMBOLGUID ")) ?? "", @"""([^""]*)""").Groups[1].Value;
			loadTasks(image);
			running = path;
			return "SUCCESS: Running " + path;
		}
	}
}
