// Stand-in for the controller (a device that can't be had here). It listens on 127.0.0.1 only:
// the register link over UDP and TCP (framing in 002_LorriRio/src/BinaryNetwork.cs, port 21900 or
// --port N) and discovery on UDP 21896. Registers, objects and axis properties live in memory;
// the symbol table is read from --symbols FILE (lines "register,property,type,name"), read again
// when the file changes, and each read gives the table a new GUID.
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
	public class Controller
	{
		const int OBJ = BinaryConnection.SPECIAL_QS4_OBJECT_REGISTER;
		const int AXIS = BinaryConnection.IPO_ACCESS_VARIABLE;

		Dictionary<Tuple<int, int, int>, object> cells = new Dictionary<Tuple<int, int, int>, object>();
		int[] captureSettings = new int[24];
		List<Symbol> symbols = new List<Symbol>();
		string guid = "";
		string symbolFile;
		DateTime symbolFileTime;

		public static void Main(string[] args)
		{
			int port = BinaryNetwork.defaultPort;
			Controller c = new Controller();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--symbols") c.symbolFile = args[i + 1];
			}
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
		/// 269 function, 270 opcode, 271 MSB, 273 line.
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
			return block;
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
