// The controller stand-in's networks: BACnet devices and objects and EtherCAT modules and slaves
// (read from device.txt beside the program, or --device FILE) and the command-line commands that
// read and change them: present values, user options, MAC address and licensed I/O (a key is taken
// only if it decodes, with the MAC, to a licence text whose CRC matches), config files, the message
// log, files sent to and read from slaves (FOE), the decryption key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Controller
{
	public partial class Controller
	{
		class Module
		{
			public int Board, Slot;
			public string Description, Mac, Io, Config;
			public string[] Options;
			public List<Slave> Slaves = new List<Slave>();
			public List<string> Log = new List<string>();
		}

		class Slave
		{
			public int Number;
			public List<string> Lines = new List<string>();
			public Dictionary<string, string> Registers = new Dictionary<string, string>();
			public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		}

		// BACnet: each block's lines, "{ -- New ..." first, "}" last
		List<List<string>> bacnet = new List<List<string>>();
		List<Module> modules = new List<Module>();
		string decryptionKey;
		bool networksRunning = true;

		void readDevices(string file)
		{
			Module module = null;
			Slave slave = null;
			foreach (string line in File.ReadAllLines(file).Where(l => !l.StartsWith("#")))
			{
				Match m;
				if (line.StartsWith("{ -- New")) bacnet.Add(new List<string>());
				if ((m = Regex.Match(line, @"^\*\*\* Module #(\d), Slot (\d+) \*\*\*$")).Success)
				{
					modules.Add(module = new Module { Board = int.Parse(m.Groups[1].Value), Slot = int.Parse(m.Groups[2].Value) });
					slave = null;
				}
				else if (module == null) bacnet.Last().Add(line);
				else if (module.Description == null) module.Description = line;
				else if ((m = Regex.Match(line, @"^(mac|io|options|rreg|wreg): (.*)$")).Success)
				{
					if (m.Groups[1].Value == "mac") module.Mac = m.Groups[2].Value;
					if (m.Groups[1].Value == "io") module.Io = m.Groups[2].Value;
					if (m.Groups[1].Value == "options") module.Options = m.Groups[2].Value.Split(new[] { ", " }, StringSplitOptions.None);
					if (slave != null && m.Groups[1].Value.EndsWith("reg")) slave.Registers[m.Groups[1].Value] = m.Groups[2].Value.Replace(" | ", "\r\n");
				}
				else if ((m = Regex.Match(line, @"^Slave: (\d+)$")).Success) module.Slaves.Add(slave = new Slave { Number = int.Parse(m.Groups[1].Value) });
				else if (slave != null) slave.Lines.Add(line);
			}
		}

		string summary(Module m)
		{
			return "*** Module #" + m.Board + ", Slot " + m.Slot + " ***\r\n" + m.Description
				+ string.Concat(m.Slaves.Select(s => "\r\nSlave: " + s.Number + string.Concat(s.Lines.Select(l => "\r\n" + l))));
		}

		static string value(List<string> block, string key)
		{
			string line = block.FirstOrDefault(l => l.TrimStart().StartsWith(key + ": "));
			return line == null ? null : line.Substring(line.IndexOf(": ") + 2);
		}

		static string instance(List<string> block)
		{
			return (value(block, "object-identifier") ?? "").Split(' ').Last().TrimEnd(')');
		}

		/// <summary>
		/// The reply to a command of the networks, or null for another command.
		/// </summary>
		string devices(string cmd)
		{
			Match m;
			if (cmd == "get bacnet devices")
				return string.Join("\r\n", bacnet.SelectMany(b => b));
			if ((m = Regex.Match(cmd, @"^(get|set) bacnet data (.*), (-?\d+), (.*), (-?\d+), (-?\d+), 85(?:, ""(.*)"")?$")).Success)
			{
				List<string> device = null, found = null;
				foreach (List<string> b in bacnet)
				{
					if (b[0].Contains("New Device")) device = b;
					else if (device != null && value(device, "object-name") == m.Groups[2].Value && instance(device) == m.Groups[3].Value
						&& value(b, "object-name") == m.Groups[4].Value && instance(b) == m.Groups[5].Value) found = b;
				}
				int at = found == null ? -1 : found.FindIndex(l => l.TrimStart().StartsWith("present-value: "));
				if (at < 0) return "ERROR: No such object";
				if (m.Groups[1].Value == "set") found[at] = found[at].Substring(0, found[at].IndexOf(": ") + 2) + m.Groups[7].Value;
				return "SUCCESS: " + value(found, "present-value");
			}
			if (cmd == "get ethercat info summary")
				return string.Join("\r\n", modules.Select(summary));
			if (cmd == "get ethercat expected info")
				return string.Join("\r\n", modules.Where(x => x.Config != null).Select(x => x.Config));
			if (cmd == "get ethercat messages")
				return string.Join("\r\n", modules.SelectMany(x => x.Log.Select(l => "Slot " + x.Slot + ": " + l)));
			if (cmd == "stop ethercat networks")
			{
				networksRunning = false;
				return "SUCCESS: EtherCAT networks stopped";
			}
			if ((m = Regex.Match(cmd, @"^set decryption key(?: ""([^""]*)"")?(?: ""([^""]*)"")?$")).Success)
			{
				if (!m.Groups[1].Success) return decryptionKey == null ? "ERROR: No Decryption key set" : "SUCCESS:  Decryption key set";
				string old = m.Groups[2].Success ? m.Groups[1].Value : null, key = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value;
				if (decryptionKey != null && old != decryptionKey) return "ERROR: Wrong decryption key";
				decryptionKey = key.Length > 0 ? key : null;
				return "SUCCESS:  Decryption key " + (decryptionKey == null ? "cleared" : "changed");
			}
			if ((m = Regex.Match(cmd, @"^FOE_(download|upload)File C:([^,]*), ([^,]*), (-?\d+), [^,]*, [^,]*, [^,]*, (\d+)$")).Success)
				return foe(m.Groups[1].Value == "download", onDisk(m.Groups[2].Value), m.Groups[3].Value, int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value));
			if ((m = Regex.Match(cmd, @"^get ethercat slave reg list (\d+) (\d+) (rreg|wreg)$")).Success)
			{
				Module inSlot = modules.FirstOrDefault(x => x.Slot == int.Parse(m.Groups[1].Value));
				Slave slave = inSlot == null ? null : inSlot.Slaves.FirstOrDefault(x => x.Number == int.Parse(m.Groups[2].Value));
				string list;
				return slave != null && slave.Registers.TryGetValue(m.Groups[3].Value, out list) ? list : "ERROR: No registers";
			}
			if (!(m = Regex.Match(cmd, @"^(.*) slot (\d+)(?: (.*))?$")).Success)
				return null;
			Module module = modules.FirstOrDefault(x => x.Slot == int.Parse(m.Groups[2].Value));
			string what = m.Groups[1].Value, arg = m.Groups[3].Value;
			if (module == null) return "ERROR: No EtherCAT module in slot " + m.Groups[2].Value;
			// the replies that the program cuts 16 characters from end with two empty lines
			switch (what)
			{
				case "get ethercat user options": return "SUCCESS:  User Options = " + string.Join(", ", module.Options);
				case "set ethercat user options":
					string[] options = arg.Split(new[] { ", " }, StringSplitOptions.None);
					if ((options.Length != 9 && options.Length != 17) || options.Any(o => !Regex.IsMatch(o, @"^-?\d+$"))) return "ERROR: Bad user options";
					Array.Copy(options, module.Options, options.Length);
					module.Log.Add("user options changed");
					return "SUCCESS:  User Options = " + string.Join(", ", module.Options);
				case "get ethercat mac address": return "SUCCESS:  MAC Address = " + module.Mac;
				case "set ethercat mac address":
					if (!Regex.IsMatch(arg, @"^([0-9A-Fa-f]{2}\.){5}[0-9A-Fa-f]{2}$")) return "ERROR: Invalid MAC address";
					module.Mac = arg.ToUpperInvariant();
					return "SUCCESS:  MAC Address = " + module.Mac;
				case "get ethercat IO enabled": return "SUCCESS:  IO Enabled = " + module.Io;
				case "set ethercat IO enabled":
					string licence = decodeLicence(module.Mac.Replace(".", "").ToUpperInvariant() + "120657", arg);
					if (licence == null) return "ERROR:  Invalid license key";
					module.Io = licence;
					module.Log.Add("licence changed");
					return "SUCCESS:  IO Enabled = " + module.Io;
				case "clear ethercat messages":
					module.Log.Clear();
					return "SUCCESS:  Messages cleared in slot " + module.Slot + "\r\n\r\n";
				case "generate ethercat config file":
					module.Config = summary(module);
					module.Log.Add("config file generated");
					return "SUCCESS:  Config file generated in slot " + module.Slot + "\r\n\r\n";
				case "erase ethercat config file":
					if (module.Config == null) return "ERROR:  No config file in slot " + module.Slot + "\r\n\r\n";
					module.Config = null;
					module.Log.Add("config file erased");
					return "SUCCESS:  Config file erased in slot " + module.Slot + "\r\n\r\n";
				case "restart ethercat network":
					networksRunning = true;
					module.Log.Add("network restarted");
					return "SUCCESS:  EtherCAT network restarted in slot " + module.Slot + "\r\n\r\n";
			}
			return null;
		}

		// FOE: a file of the disk sent to a slave (kept under its name without extension) or read back
		string foe(bool download, string file, string name, int number, int slot)
		{
			Module module = modules.FirstOrDefault(x => x.Slot == slot);
			Slave slave = module == null ? null : module.Slaves.FirstOrDefault(s => s.Number == number);
			byte[] content;
			if (slave == null) return "ERROR: result code 59.";
			if (download)
			{
				if (!File.Exists(file)) return "ERROR: result code 58.";
				slave.Files[name] = content = File.ReadAllBytes(file);
			}
			else
			{
				if (!slave.Files.TryGetValue(name, out content)) return "ERROR: result code 58.";
				File.WriteAllBytes(file, content);
			}
			module.Log.Add("FOE " + (download ? "download of " : "upload of ") + name + ", slave " + number);
			return "SUCCESS: File size = " + content.Length + " bytes.";
		}

		// a licence key: hex of the Blowfish-encoded licence text, the key the MAC and a constant
		static string decodeLicence(string key, string hex)
		{
			if (!Regex.IsMatch(hex, "^([0-9A-Fa-f]{16})+$")) return null;
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
			LorsaLia.BlowfishECB.decodeFileInPlace(key, file, "ecb");
			string text = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(file)).TrimEnd('\0');
			File.Delete(file);
			Match m = Regex.Match(text, @"^(\[TELBEZO-ETHERCAT: drives (\d+), din (\d+), dout (\d+), ain (\d+), aout (\d+), option (\d+) END)([0-9A-F]{4})\]$");
			if (!m.Success || LorsaLia.CRC16.CRC(m.Groups[1].Value).ToString("X4") != m.Groups[8].Value) return null;
			return "Drives " + m.Groups[2].Value + " DIN " + m.Groups[3].Value + " DOUT " + m.Groups[4].Value + " AIN " + m.Groups[5].Value + " AOUT " + m.Groups[6].Value + " OPTION " + m.Groups[7].Value;
		}
	}
}
