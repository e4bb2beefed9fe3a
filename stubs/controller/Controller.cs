// Stand-in for the controller (a device that can't be had here). It listens on 127.0.0.1 only:
// the register link over UDP and TCP (framing in LorriRio/src/BinaryNetwork.cs, port 21900 or
// --port N) and discovery on UDP 21896. Registers, objects and axis properties live in memory;
// the symbol table is read from --symbols FILE (lines "register,property,type,name"), read again
// when the file changes, and each read gives the table a new GUID, until a program runs. A capture samples, once a
// tick (register 9989, ms), the eight channels named by the capture settings and the digital
// inputs 2001..2064 and outputs 1001..1064; a triggered one waits until input 2001 is set.
// The command line (TCP 23, --telnet-port) and FTP (TCP 21, --ftp-port; 0 turns either off) are
// in CommandLine.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LorriRio;

namespace Controller
{
	public partial class Controller
	{
		const int OBJ = BinaryConnection.SPECIAL_QS4_OBJECT_REGISTER;
		const int AXIS = BinaryConnection.IPO_ACCESS_VARIABLE;

		Dictionary<Tuple<int, int, int>, object> cells = new Dictionary<Tuple<int, int, int>, object>();
		int[] captureSettings = new int[24];
		List<Symbol> symbols = new List<Symbol>();
		string guid = "";
		string symbolFile;
		DateTime symbolFileTime;
		double[] captureTime = new double[0];
		uint[][] captureIO = new uint[4][];
		double[][] captureData = new double[8][];
		int captureRun = 0;

		public static void Main(string[] args)
		{
			int port = BinaryNetwork.defaultPort, telnetPort = 23, ftpPort = 21;
			string device = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "device.txt");
			Controller c = new Controller();
			c.root = Path.Combine(Path.GetTempPath(), "controller-" + System.Diagnostics.Process.GetCurrentProcess().Id);
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--symbols") c.symbolFile = args[i + 1];
				if (args[i] == "--telnet-port") telnetPort = int.Parse(args[i + 1]);
				if (args[i] == "--ftp-port") ftpPort = int.Parse(args[i + 1]);
				if (args[i] == "--root") c.root = args[i + 1];
				if (args[i] == "--password") c.password = args[i + 1];
				if (args[i] == "--target") c.target = args[i + 1];
				if (args[i] == "--firmware") c.firmware = args[i + 1];
				if (args[i] == "--monitor") c.monitor = args[i + 1];
				if (args[i] == "--intime") c.intime = args[i + 1];
				if (args[i] == "--ethercat") c.ethercat = args[i + 1];
				if (args[i] == "--device") device = args[i + 1];
			}
			c.readDevices(device);
			Directory.CreateDirectory(c.root + "/_system");
			Directory.CreateDirectory(c.root + "/ramdisk");
			// the folder for files to and from EtherCAT slaves, also linked into the ram disk
			Directory.CreateDirectory(c.root + "/_system/files/foe");
			System.Diagnostics.Process.Start("ln", "-sfn ../_system/files/foe \"" + c.root + "/ramdisk/_FOE\"").WaitForExit();
			if (telnetPort > 0) c.serveCommandLine(telnetPort);
			if (ftpPort > 0) c.serveFtp(ftpPort);
			for (int i = 0; i < 8; i++) c.captureSettings[i * 3 + 2] = -1;
			c.cells[Tuple.Create(9989, 0, 0)] = 10;	// tick, ms
			c.serve(port);
		}

		void serve(int port)
		{
			IPAddress local = IPAddress.Loopback;
			UdpClient udp = new UdpClient(new IPEndPoint(local, port));
			UdpClient discovery = new UdpClient(new IPEndPoint(local, 21896));
			TcpListener tcp = new TcpListener(local, port);
			tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			tcp.Start();
			new Thread(() => { while (true) acceptOne(tcp.AcceptTcpClient()); }) { IsBackground = true }.Start();
			new Thread(() =>
			{
				while (true)
				{
					IPEndPoint from = null;
					string text = Encoding.ASCII.GetString(discovery.Receive(ref from));
					if (!text.StartsWith("TELBEZO_DISCOVERY_REQUEST")) continue;
					byte[] answer = Encoding.ASCII.GetBytes("QuickBuilder controller stand-in * Local 5300 " + port);
					discovery.Send(answer, answer.Length, from);
				}
			}) { IsBackground = true }.Start();
			Console.WriteLine("controller stand-in on 127.0.0.1:" + port);
			while (true)
			{
				IPEndPoint from = null;
				byte[] request = udp.Receive(ref from);
				byte[] reply = answer(request);
				udp.Send(reply, reply.Length, from);
			}
		}

		void acceptOne(TcpClient client)
		{
			new Thread(() =>
			{
				try
				{
					BinaryReader r = new BinaryReader(client.GetStream());
					BinaryWriter w = new BinaryWriter(client.GetStream());
					while (true)
					{
						byte[] reply = answer(r.ReadBytes(r.ReadInt32()));
						w.Write(reply.Length);
						w.Write(reply);
						w.Flush();
					}
				}
				catch (Exception) { client.Close(); }
			}) { IsBackground = true }.Start();
		}

		byte[] answer(byte[] data)
		{
			BinaryPacket p = BinaryPacket.fromRequest(data);
			BinaryPacket reply = new BinaryPacket();
			reply.sequence = p.sequence;
			try
			{
				lock (this)
				{
					readSymbols();
					reply.values = perform(p);
				}
			}
			catch (DataError e)
			{
				reply.status = e.error;
			}
			return reply.toReply();
		}

		object[] perform(BinaryPacket p)
		{
			switch (p.op)
			{
				case BinaryPacket.OP_GET:
					if (p.reg == OBJ && p.x == BinaryConnection.QS4_OBJECT_NSYMBOLS) return new object[] { symbols.Count };
					return new object[] { cell(p.reg, p.x, p.y, p.type) };
				case BinaryPacket.OP_PUT:
					cells[Tuple.Create(p.reg, p.x, p.y)] = p.values[0];
					if (p.reg == 0x8CCC || p.reg == 501) startCapture(p.reg, Convert.ToInt32(p.values[0]));
					return new object[0];
				case BinaryPacket.OP_GETVECTOR:
					return getvector(p);
				case BinaryPacket.OP_PUTVECTOR:
					for (int k = 0; k < p.values.Length; k++)
					{
						if (p.reg == OBJ && p.x == BinaryConnection.QS4_OBJECT_CAPTURE_SETTINGS) captureSettings[p.y + k] = Convert.ToInt32(p.values[k]);
						else if (p.reg != OBJ || p.x != BinaryConnection.QS4_OBJECT_STOPMOTION) cells[Tuple.Create(p.reg, p.x, p.y + k)] = p.values[k];
					}
					return new object[0];
				case BinaryPacket.OP_GETVPROPS:
					int xdim = 1, ydim = 1;
					foreach (Tuple<int, int, int> key in cells.Keys)
					{
						if (key.Item1 != p.reg) continue;
						xdim = Math.Max(xdim, key.Item2 + 1);
						ydim = Math.Max(ydim, key.Item3 + 1);
					}
					return new object[] { xdim, ydim };
			}
			return new object[0];
		}

		object cell(int reg, int x, int y, int type)
		{
			object v;
			if (!cells.TryGetValue(Tuple.Create(reg, x, y), out v)) v = (type & BinaryConnection.VARIANT_STRING) != 0 && type != -1 ? (object)"" : 0;
			return BinaryPacket.toType(v, type);
		}

		object[] getvector(BinaryPacket p)
		{
			List<object> v = new List<object>();
			if (p.reg == OBJ && p.x == BinaryConnection.QS4_OBJECT_CAPTURE_SETTINGS)
			{
				for (int k = p.xinc; k < captureSettings.Length && v.Count < p.n; k++) v.Add(captureSettings[k]);
			}
			else if (p.reg == OBJ && p.x == BinaryConnection.QS4_OBJECT_GET_SYMBOL)
			{
				if (p.y < 0 || p.y >= symbols.Count) throw new DataError(-1000);
				Symbol s = symbols[p.y];
				v.Add(s.RegisterOrObjectNumber); v.Add(s.PropertyNumber); v.Add(s.SymbolType);
				foreach (char c in s.Name + "\0") v.Add((int)c);
			}
			else if (p.reg == OBJ && p.x == BinaryConnection.QS4_OBJECT_GET_SYMBOLTABLE_GUID)
			{
				foreach (char c in guid + "\0") v.Add((int)c);
			}
			else if (p.reg == OBJ && p.x >= BinaryConnection.QS4_OBJECT_CAPTURE_DATA && p.x <= BinaryConnection.QS4_OBJECT_CAPTURE_TIME_DELTAS)
			{
				Array column = p.x == BinaryConnection.QS4_OBJECT_CAPTURE_TIME_DELTAS ? captureTime
					: p.x == BinaryConnection.QS4_OBJECT_CAPTURE_IO ? (Array)captureIO[p.y] : captureData[p.y];
				for (int k = p.xinc; k < p.xinc + p.n; k++) v.Add(BinaryPacket.toType(column != null && k < column.Length ? column.GetValue(k) : 0, p.type));
			}
			else if (p.reg == BinaryConnection.QS4_MOTION_AXISMSB_INFO_REGISTER)
			{
				foreach (byte b in msbInfo(p.x)) v.Add(b);
			}
			else
			{
				for (int k = 0; k < p.n; k++) v.Add(cell(p.reg, p.x + k * p.xinc, p.y + k * p.yinc, p.type));
			}
			if (v.Count > p.n) v.RemoveRange(p.n, v.Count - p.n);
			return v.ToArray();
		}

		/// <summary>
		/// The 236-byte MSB block of an axis, from its properties: 74 fault status, 75 fault code,
		/// 269 function, 270 opcode, 271 MSB, 273 line; every MSB stopped (state 2). Bytes written
		/// to the block's register (x the axis, y the offset) stand over these: the MSB states at
		/// 60, their current lines at 124 (two bytes each).
		/// </summary>
		byte[] msbInfo(int axis)
		{
			byte[] block = new byte[236];
			BinaryWriter w = new BinaryWriter(new MemoryStream(block));
			Func<int, int> prop = n => Convert.ToInt32(cell(AXIS, axis, n, BinaryConnection.VARIANT_INTEGER));
			w.Write((short)1); w.Write((short)BinaryConnection.QS4_MAX_MSBs);
			w.Seek(44, SeekOrigin.Begin);
			w.Write(prop(75));
			w.Write((byte)(prop(74) > 0 ? 1 : 0));
			w.Seek(52, SeekOrigin.Begin);
			w.Write((ushort)prop(269)); w.Write((ushort)prop(270)); w.Write((ushort)prop(271)); w.Write((ushort)prop(273));
			for (int k = 0; k < BinaryConnection.QS4_MAX_MSBs; k++) block[60 + k] = 2;
			foreach (KeyValuePair<Tuple<int, int, int>, object> c in cells)
				if (c.Key.Item1 == BinaryConnection.QS4_MOTION_AXISMSB_INFO_REGISTER && c.Key.Item2 == axis && c.Key.Item3 >= 0 && c.Key.Item3 < block.Length)
					block[c.Key.Item3] = Convert.ToByte(c.Value);
			return block;
		}

		/// <summary>
		/// START written: 0 stops a capture, 1 captures at once, 3 waits for input 2001 first
		/// (START reads 3, then 2 while capturing); START reads 0 when the DEPTH samples are in.
		/// </summary>
		void startCapture(int start, int mode)
		{
			int run = ++captureRun;
			if (mode != 1 && mode != 3) return;
			int depth = Math.Min(5000, Convert.ToInt32(cell(start + 1, 0, 0, BinaryConnection.VARIANT_INTEGER)));
			int tick = Math.Max(1, Convert.ToInt32(cell(9989, 0, 0, BinaryConnection.VARIANT_INTEGER)));
			captureTime = new double[depth];
			for (int w = 0; w < 4; w++) captureIO[w] = new uint[depth];
			for (int a = 0; a < 8; a++) captureData[a] = new double[depth];
			new Thread(() =>
			{
				while (mode == 3)
				{
					lock (this)
					{
						if (run != captureRun) return;
						if (number(2001, 0, 0) != 0)
						{
							cells[Tuple.Create(start, 0, 0)] = 2;
							break;
						}
					}
					Thread.Sleep(tick);
				}
				for (int k = 0; k < depth; k++)
				{
					lock (this)
					{
						if (run != captureRun) return;
						sample(k, k * tick / 1000.0);
					}
					Thread.Sleep(tick);
				}
				lock (this)
				{
					if (run == captureRun) cells[Tuple.Create(start, 0, 0)] = 0;
				}
			}) { IsBackground = true }.Start();
		}

		void sample(int k, double time)
		{
			captureTime[k] = time;
			for (int bit = 0; bit < 64; bit++)
			{
				if (number(2001 + bit, 0, 0) != 0) captureIO[bit / 32][k] |= 1u << (bit % 32);
				if (number(1001 + bit, 0, 0) != 0) captureIO[2 + bit / 32][k] |= 1u << (bit % 32);
			}
			for (int a = 0; a < 8; a++)
			{
				int reg = captureSettings[a * 3], prop = captureSettings[a * 3 + 1];
				switch (captureSettings[a * 3 + 2])
				{
					case 0: captureData[a][k] = number(reg, 0, 0); break;
					case 1: captureData[a][k] = number(OBJ, reg, prop); break;
					case 2: captureData[a][k] = number(AXIS, reg, prop); break;
				}
			}
		}

		/// <summary>
		/// A cell as a number; text that is no number samples as 0.
		/// </summary>
		double number(int reg, int x, int y)
		{
			try
			{
				return (double)cell(reg, x, y, BinaryConnection.VARIANT_DOUBLE);
			}
			catch (DataError)
			{
				return 0;
			}
		}

		void readSymbols()
		{
			if (symbolFile == null || !File.Exists(symbolFile) || File.GetLastWriteTimeUtc(symbolFile) == symbolFileTime) return;
			symbolFileTime = File.GetLastWriteTimeUtc(symbolFile);
			symbols.Clear();
			foreach (string line in File.ReadAllLines(symbolFile))
			{
				string[] parts = line.Split(new char[] { ',' }, 4);
				if (parts.Length < 4 || line.StartsWith("#")) continue;
				Symbol s = new Symbol();
				s.RegisterOrObjectNumber = int.Parse(parts[0].Trim());
				s.PropertyNumber = int.Parse(parts[1].Trim());
				s.SymbolType = int.Parse(parts[2].Trim());
				s.Name = parts[3].Trim();
				symbols.Add(s);
			}
			guid = Guid.NewGuid().ToString();
		}
	}
}
