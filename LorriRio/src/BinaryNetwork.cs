// The register link over UDP and TCP (ctudp=, cttcp=).
//
// Host string: <address>[:<port>], port 21900 by default (BinaryNetwork.defaultPort).
// One request, one reply, all little-endian:
//   request: int32 sequence, int32 op, int32 reg, type, x, y, xinc, yinc, n, int32 count, values
//   reply:   int32 sequence, int32 status (0 = done, else the DataError code), int32 count, values
// Each value is int32 type code (VARIANT_INTEGER, _UINTEGER, _FLOAT, _DOUBLE, _STRING, _BYTE)
// followed by int32, uint32, float32, float64, int32 length + UTF-8 bytes, or one byte.
// Ops: 0 ping; 1 get (reg, x, y) -> 1 value of the type asked for; 2 put (reg, x, y) <- 1 value;
// 3 get vector -> up to n values; 4 put vector <- count values at (reg, x, y..y+count-1);
// 5 vector properties -> 2 int32 values (xdim, ydim).
// A vector access carries at most maxlimitfortype(type) values (346 32-bit or 173 doubles), which
// with the 8-byte value headers stays under 4 KB a datagram.
// Over UDP a request is one datagram and so is its reply; a reply whose sequence is not the
// request's is dropped. Over TCP each packet is preceded by its int32 length.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace LorriRio
{
	/// <summary>
	/// One request or reply of the register link.
	/// </summary>
	public class BinaryPacket
	{
		public const int OP_PING = 0;
		public const int OP_GET = 1;
		public const int OP_PUT = 2;
		public const int OP_GETVECTOR = 3;
		public const int OP_PUTVECTOR = 4;
		public const int OP_GETVPROPS = 5;

		public int sequence, op, reg, type, x, y, xinc, yinc, n, status;
		public object[] values = new object[0];

		public byte[] toRequest()
		{
			return write(new int[] { sequence, op, reg, type, x, y, xinc, yinc, n });
		}

		public byte[] toReply()
		{
			return write(new int[] { sequence, status });
		}

		public static BinaryPacket fromRequest(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			BinaryPacket p = new BinaryPacket();
			p.sequence = r.ReadInt32(); p.op = r.ReadInt32(); p.reg = r.ReadInt32(); p.type = r.ReadInt32();
			p.x = r.ReadInt32(); p.y = r.ReadInt32(); p.xinc = r.ReadInt32(); p.yinc = r.ReadInt32(); p.n = r.ReadInt32();
			p.values = readValues(r);
			return p;
		}

		public static BinaryPacket fromReply(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			BinaryPacket p = new BinaryPacket();
			p.sequence = r.ReadInt32(); p.status = r.ReadInt32();
			p.values = readValues(r);
			return p;
		}

		private byte[] write(int[] header)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			foreach (int h in header) w.Write(h);
			w.Write(values.Length);
			foreach (object v in values)
			{
				if (v is int) { w.Write(BinaryConnection.VARIANT_INTEGER); w.Write((int)v); }
				else if (v is uint) { w.Write(BinaryConnection.VARIANT_UINTEGER); w.Write((uint)v); }
				else if (v is float) { w.Write(BinaryConnection.VARIANT_FLOAT); w.Write((float)v); }
				else if (v is string)
				{
					byte[] s = Encoding.UTF8.GetBytes((string)v);
					w.Write(BinaryConnection.VARIANT_STRING); w.Write(s.Length); w.Write(s);
				}
				else if (v is byte) { w.Write(BinaryConnection.VARIANT_BYTE); w.Write((byte)v); }
				else { w.Write(BinaryConnection.VARIANT_DOUBLE); w.Write(Convert.ToDouble(v)); }
			}
			return m.ToArray();
		}

		private static object[] readValues(BinaryReader r)
		{
			object[] values = new object[r.ReadInt32()];
			for (int i = 0; i < values.Length; i++)
			{
				switch (r.ReadInt32())
				{
					case BinaryConnection.VARIANT_INTEGER: values[i] = r.ReadInt32(); break;
					case BinaryConnection.VARIANT_UINTEGER: values[i] = r.ReadUInt32(); break;
					case BinaryConnection.VARIANT_FLOAT: values[i] = r.ReadSingle(); break;
					case BinaryConnection.VARIANT_STRING: values[i] = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())); break;
					case BinaryConnection.VARIANT_BYTE: values[i] = r.ReadByte(); break;
					default: values[i] = r.ReadDouble(); break;
				}
			}
			return values;
		}

		/// <summary>
		/// Converts a value to a VARIANT_* type (flag bits ignored); ANY keeps the value's own type.
		/// Throws DataError(-1003) where the value does not convert.
		/// </summary>
		public static object toType(object val, int type)
		{
			try
			{
				switch (type == BinaryConnection.VARIANT_ANY ? type : type & (0x1F | BinaryConnection.VARIANT_BYTE))
				{
					case BinaryConnection.VARIANT_INTEGER: return Convert.ToInt32(val, CultureInfo.InvariantCulture);
					case BinaryConnection.VARIANT_UINTEGER: return Convert.ToUInt32(val, CultureInfo.InvariantCulture);
					case BinaryConnection.VARIANT_FLOAT: return Convert.ToSingle(val, CultureInfo.InvariantCulture);
					case BinaryConnection.VARIANT_DOUBLE: return Convert.ToDouble(val, CultureInfo.InvariantCulture);
					case BinaryConnection.VARIANT_STRING: return Convert.ToString(val, CultureInfo.InvariantCulture);
					case BinaryConnection.VARIANT_BYTE: return Convert.ToByte(val, CultureInfo.InvariantCulture);
				}
				if (val is int || val is uint || val is float || val is string || val is byte) return val;
				return Convert.ToDouble(val, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				throw new DataError(-1003);
			}
		}
	}

	/// <summary>
	/// Register and object access over a network transport; BinaryUDP and BinaryTCP carry the packets.
	/// </summary>
	public abstract class BinaryNetwork : BinaryConnection
	{
		public const int defaultPort = 21900;

		protected IPEndPoint endpoint;
		protected int rxTimeout;
		private int sequence = 0;
		private object sync = new object();

		/// <summary>
		/// Resolves "address[:port]" and pings the controller; IOException when it can't be opened,
		/// DataError(7) for a malformed host string.
		/// </summary>
		protected BinaryNetwork(string host, int msTimeout)
		{
			rxTimeout = msTimeout;
			int port = defaultPort;
			int colon = host.LastIndexOf(':');
			if (colon >= 0)
			{
				if (!int.TryParse(host.Substring(colon + 1), out port) || port <= 0 || port > 65535) throw new DataError(7);
				host = host.Substring(0, colon);
			}
			if (host.Trim().Length == 0) throw new DataError(7);
			try
			{
				IPAddress address;
				if (!IPAddress.TryParse(host, out address)) address = Dns.GetHostAddresses(host)[0];
				endpoint = new IPEndPoint(address, port);
				request(new BinaryPacket());
			}
			catch (Exception e)
			{
				throw new IOException("controller " + host + " can't be opened", e);
			}
		}

		public void change_RXTimeout(int msTimeout)
		{
			rxTimeout = msTimeout;
		}

		/// <summary>
		/// Sends one request and returns its reply; throws on a broken link or a timeout.
		/// </summary>
		protected abstract byte[] exchange(byte[] request, int sequence);

		/// <summary>
		/// Closes the link; the next request opens it again.
		/// </summary>
		protected abstract void close();

		public override void handleShutdown()
		{
			lock (sync)
			{
				close();
			}
		}

		private BinaryPacket request(BinaryPacket p)
		{
			BinaryPacket reply;
			lock (sync)
			{
				p.sequence = ++sequence;
				try
				{
					reply = BinaryPacket.fromReply(exchange(p.toRequest(), p.sequence));
				}
				catch (Exception)
				{
					close();
					throw new DataError(3);
				}
			}
			if (reply.status != 0) throw new DataError(reply.status);
			return reply;
		}

		private BinaryPacket request(int op, int reg, int type, int x, int y, int xinc, int yinc, int n, object[] values)
		{
			BinaryPacket p = new BinaryPacket();
			p.op = op; p.reg = reg; p.type = type; p.x = x; p.y = y; p.xinc = xinc; p.yinc = yinc; p.n = n;
			if (values != null) p.values = values;
			return request(p);
		}

		/// <summary>
		/// Reads a register as an Int32; null when the controller does not answer.
		/// </summary>
		public override object get1(object reg)
		{
			ushort r = _ConvertToRegisterNumber(reg);
			try
			{
				return get1v(r, VARIANT_INTEGER, 0, 0);
			}
			catch (DataError e)
			{
				if (e.error == 3) return null;
				throw;
			}
		}

		public override object[] getN(object[] reg)
		{
			if (reg == null) return null;
			object[] values = new object[reg.Length];
			for (int i = 0; i < reg.Length; i++) values[i] = get1(reg[i]);
			return values;
		}

		public override void put1(object reg, object val)
		{
			put1v(_ConvertToRegisterNumber(reg), VARIANT_INTEGER, 0, 0, _ConvertToValue(val));
		}

		public override object get1v(int reg, int type, int x, int y)
		{
			return request(BinaryPacket.OP_GET, reg, type, x, y, 0, 0, 1, null).values[0];
		}

		public override void put1v(int reg, int type, int x, int y, object val)
		{
			request(BinaryPacket.OP_PUT, reg, type, x, y, 0, 0, 1, new object[] { BinaryPacket.toType(val, type) });
		}

		public override void getvprops(int reg, out int xdim, out int ydim)
		{
			object[] v = request(BinaryPacket.OP_GETVPROPS, reg, VARIANT_INTEGER, 0, 0, 0, 0, 2, null).values;
			xdim = Convert.ToInt32(v[0]);
			ydim = Convert.ToInt32(v[1]);
		}

		public override object[,] getvarray(int reg, int type)
		{
			return getvarray(reg, type, null);
		}

		public override object[,] getvarray(int reg, int type, ProgressBar pbar)
		{
			int xdim, ydim;
			getvprops(reg, out xdim, out ydim);
			object[,] a = new object[xdim, ydim];
			if (pbar != null)
			{
				pbar.Minimum = 0;
				pbar.Maximum = xdim;
			}
			for (int i = 0; i < xdim; i++)
			{
				for (int j = 0; j < ydim; j += maxlimitfortype(type))
				{
					object[] row = getvector(reg, type, i, j, 0, 1, Math.Min(maxlimitfortype(type), ydim - j));
					for (int k = 0; k < row.Length; k++) a[i, j + k] = row[k];
				}
				if (pbar != null) pbar.Value = i + 1;
			}
			return a;
		}

		public override object[] getvector(int reg, int type, int x, int y, int xinc, int yinc, int n)
		{
			return request(BinaryPacket.OP_GETVECTOR, reg, type, x, y, xinc, yinc, n, null).values;
		}

		/// <summary>
		/// Writes data at (reg, x, y..), in as many accesses as the type's limit needs.
		/// </summary>
		public override void putvector(int reg, int type, int x, int y, object[] data)
		{
			int limit = maxlimitfortype(type);
			for (int i = 0; i < data.Length; i += limit)
			{
				object[] chunk = new object[Math.Min(limit, data.Length - i)];
				for (int k = 0; k < chunk.Length; k++) chunk[k] = BinaryPacket.toType(data[i + k], type);
				request(BinaryPacket.OP_PUTVECTOR, reg, type, x, y + i, 0, 1, chunk.Length, chunk);
			}
		}
	}
}
