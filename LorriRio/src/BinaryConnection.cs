/*
 * Gives the program register-level access to motion controllers over UDP, TCP or the native
 * CTCCOM32V2.DLL, behind one abstract BinaryConnection. Callers get connections from the static
 * getConnection overloads. These normalise a host string and either reuse an entry from a shared
 * table or build a BinaryUDP, BinaryTCP or BinaryDLL; a host ending in "+" or "-" is passed to
 * getCachedConnection instead. The base class builds higher-level reads on the abstract vector
 * calls: capture buffers fetched in chunks, packed per-axis status blocks, capture settings and
 * symbol table entries. BinaryDLL implements only the single and multi register calls, through the
 * native library held by CTLibHandle, and rejects every vector call. Table work runs under a lock
 * on the BinaryConnection type, and shutdown calls handleShutdown on every held connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LorriRio
{
	/// <summary>
	/// Owns the module handle of CTCCOM32V2.DLL so the library is released through SafeHandle's
	/// release path; it starts with a zero handle, which counts as invalid until LoadFromLibrary
	/// succeeds.
	/// </summary>
	internal class CTLibHandle : SafeHandle
	{
		public CTLibHandle() : base(IntPtr.Zero, true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				// LoadLibrary returns zero on failure, so a failed load leaves the handle invalid
				// and BinaryDLL's constructor detects it by checking IsInvalid again.
				return IsClosed || handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			// CtUnload is an entry point of the library itself, so it runs before FreeLibrary,
			// while the module is still mapped.
			CtUnload();
			// The result of FreeLibrary becomes the release result, so a false return reports the
			// release as failed.
			return FreeLibrary(handle);
		}

		public void LoadFromLibrary()
		{
			// Assigns the raw handle without releasing any earlier one; BinaryDLL calls this only
			// while IsInvalid is true.
			handle = LoadLibrary("CTCCOM32V2.DLL");
		}

		[DllImport("kernel32.dll")]
		private static extern IntPtr LoadLibrary(string fileName);

		[DllImport("kernel32.dll")]
		private static extern bool FreeLibrary(IntPtr hModule);

		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtUnload();
	}

	/// <summary>
	/// Common parent class for DLL and UDP/TCP connections.
	/// </summary>
	public abstract class BinaryConnection
	{
		/// <summary>
		/// Caches BinaryConnection indexed by logical host string.
		/// Has lock protection.
		/// </summary>
		private static Hashtable connections = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Caches BinaryCached indexed by "host+" and "host-"
		/// Has lock protection.
		/// </summary>
		private static Hashtable cachedconnections = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Default timeout for packets in the UDP type.
		/// </summary>
		public static int defaultTimeout = 1000;

		/// <summary>
		/// Where discoverControllers sends its request: the broadcast address, or the
		/// LORRIRIO_DISCOVERY_ADDRESS environment variable where it is set.
		/// </summary>
		public static string discoveryAddress = Environment.GetEnvironmentVariable("LORRIRIO_DISCOVERY_ADDRESS") ?? IPAddress.Broadcast.ToString();

		/// <summary>
		/// maximum number of connections held open
		/// </summary>
		public static int maxConnections = 32767;

		/// <summary>
		/// Register/variable type flags.
		/// </summary>
		public const int VARIANT_ANY = -1;
		/// <summary>
		/// Each type flag is a single bit. VARIANT_BYTE is 0x20 shifted left by 14, which is
		/// 0x80000, far above the other type bits.
		/// </summary>
		public const int VARIANT_INTEGER = 0x00000001;
		public const int VARIANT_UINTEGER = 0x00000002;
		public const int VARIANT_STRING = 0x00000004;
		public const int VARIANT_FLOAT = 0x00000008;
		public const int VARIANT_DOUBLE = 0x00000010;
		public const int VARIANT_BYTE = 0x00000020 << 14;

		/// <summary>
		/// Axis and shared registers
		/// </summary>
		public const int ISAXISREG = 0x00002 << 12;
		/// <summary>
		/// Shifted left by 12, these are 0x2000, 0x4000, 0x8000 and 0x10000, clear of the type bits
		/// 0x01 to 0x10 and of VARIANT_BYTE at 0x80000.
		/// </summary>
		public const int ISREGISTER = 0x00004 << 12;
		public const int ISTABLE = 0x00008 << 12;
		public const int ISVECTOR = 0x00010 << 12;

		/// <summary>
		/// Every capture, capture-settings and symbol call below goes through
		/// SPECIAL_QS4_OBJECT_REGISTER, with the object selector passed as x. getMSBInfo reads
		/// QS4_MOTION_AXISMSB_INFO_REGISTER with the axis as x.
		/// </summary>
		public const int SPECIAL_QS4_OBJECT_REGISTER = 36820;
		public const int IPO_ACCESS_VARIABLE = 36822;
		public const int QS4_CBIT_ACCESS_REGISTER = 36823;
		public const int QS4_CVAR_ACCESS_REGISTER = 36824;
		public const int QS4_MOTION_AXISMSB_INFO_REGISTER = 36828;

		/// <summary>
		/// These registers may be captured.
		/// </summary>
		public const int QS4_IO_CAPTURES = 4;
		public const int QS4_DATA_CAPTURES = 8;

		/// <summary>
		/// These objects may be read from the controller.
		/// </summary>
		public const int QS4_OBJECT_CAPTURE_TIME_DELTAS = -1;
		/// <summary>
		/// The negative values go in the x argument of the calls on SPECIAL_QS4_OBJECT_REGISTER.
		/// QS4_MAX_MSBs instead sets the length of each per-MSB array that getMSBInfo unpacks.
		/// </summary>
		public const int QS4_OBJECT_CAPTURE_IO = -2;
		public const int QS4_OBJECT_CAPTURE_DATA = -3;
		public const int QS4_OBJECT_CAPTURE_SETTINGS = -4;
		public const int QS4_OBJECT_NSYMBOLS = -5;
		public const int QS4_OBJECT_GET_SYMBOL = -6;
		public const int QS4_OBJECT_GET_SYMBOLTABLE_GUID = -7;
		public const int QS4_OBJECT_STOPMOTION = -8;
		public const int QS4_RW_USING_D_FUNCTIONS = -9;
		public const int QS4_MAX_MSBs = 32;

		/// <summary>
		/// Being an instance field, it can differ per connection; it fixes the array length the
		/// capture readers allocate and how many chunked reads they make.
		/// </summary>
		public int QS4_CAPTURE_DEPTH = 5000;

		/// <summary>
		/// Only getSymbol writes these. After an exception, debugState still holds the last step
		/// reached and debugLength the length of the last reply, which shows how far parsing got.
		/// </summary>
		public int debugState = 0;
		public int debugLength = 0;

		/// <summary>
		/// Subclasses supply these transfers. The base methods below use only getvector, putvector
		/// and get1v, so a subclass that rejects those loses every capture, status and symbol read.
		/// </summary>
		public abstract object get1(object reg);
		public abstract object[] getN(object[] reg);
		public abstract void put1(object reg, object val);

		public abstract object get1v(int reg, int type, int x, int y);
		public abstract void put1v(int reg, int type, int x, int y, object val);
		public abstract void getvprops(int reg, out int xdim, out int ydim);
		public abstract object[,] getvarray(int _reg, int type);
		public abstract object[,] getvarray(int _reg, int type, ProgressBar pbar);
		public abstract object[] getvector(int _reg, int type, int x, int y, int xinc, int yinc, int n);
		public abstract void putvector(int _reg, int type, int x, int y, object[] data);
		public abstract string ConnectionType { get; }

		/// <summary>
		/// Called after the connection is shutdown
		/// All references to the connection from cache objects must be 
		/// released.
		/// </summary>
		public virtual void handleShutdown()
		{
		}

		/// <summary>
		/// Maximum number of elements per access for a given reg type.
		/// </summary>
		public int maxlimitfortype(int type)
		{
			// Both limits fit a payload of 1384 bytes: 346 four-byte values or 173 eight-byte
			// doubles. Any type not listed, such as VARIANT_STRING or VARIANT_BYTE, falls through
			// to 346.
			switch (type)
			{
				case VARIANT_ANY:
				case VARIANT_INTEGER:
				case VARIANT_UINTEGER:
				case VARIANT_FLOAT:
					return 346;
				case VARIANT_DOUBLE:
					return 173;
			}
			return 346;
		}

		/// <summary>
		/// Reads one capture channel as doubles, passing the running element offset as xinc so each
		/// chunk continues where the last one stopped.
		/// </summary>
		internal double[] getDoubleCaptureVector(int objnum, int propnum)
		{
			double[] capset = new double[QS4_CAPTURE_DEPTH];
			int left = QS4_CAPTURE_DEPTH;
			int idx = 0;

			while (left > 0)
			{
				// Example: QS4_CAPTURE_DEPTH 5000 with a 173-element limit gives 28 full chunks
				// (4844 values) and a last chunk of 156, so 29 calls. If a call throws or returns
				// null, the loop stops and the result holds only the values read before it. On a
				// BinaryDLL connection getvector always throws, so the result is empty.
				int chunk = (left > maxlimitfortype(VARIANT_DOUBLE)) ? maxlimitfortype(VARIANT_DOUBLE) : left;
				left -= chunk;

				object[] data = null;
				try
				{
					data = this.getvector(SPECIAL_QS4_OBJECT_REGISTER,
								VARIANT_DOUBLE, objnum, propnum, idx, 0, chunk);
				}
				catch (Exception) { };
				if (data == null) break;

				for (int j = 0; j < data.Length; j++)
				{
					// Each element is unboxed straight to double, so getvector must return boxed
					// doubles here; any other boxed type throws InvalidCastException, which this
					// loop does not catch.
					capset[idx + j] = (double)data[j];
				}

				idx += chunk;
			}
			// Trims the array to the values actually read, so callers must use the returned length
			// rather than QS4_CAPTURE_DEPTH.
			if (idx < capset.Length) Array.Resize(ref capset, idx);

			return capset;
		}

		/// <summary>
		/// Uses the same chunked loop as getDoubleCaptureVector, but for unsigned integer channels
		/// and with the larger 346-element limit.
		/// </summary>
		internal uint[] getUnsignedIntegerCaptureVector(int objnum, int propnum)
		{
			uint[] capset = new uint[QS4_CAPTURE_DEPTH];
			int left = QS4_CAPTURE_DEPTH;
			int idx = 0;

			while (left > 0)
			{
				// Example: 5000 with a 346-element limit gives 14 full chunks (4844) and a last
				// chunk of 156, so 15 calls. A failed call ends the loop and the result holds only
				// the values read before it.
				int chunk = (left > maxlimitfortype(VARIANT_UINTEGER)) ? maxlimitfortype(VARIANT_UINTEGER) : left;
				left -= chunk;

				object[] data = null;
				try
				{
					data = this.getvector(SPECIAL_QS4_OBJECT_REGISTER,
								VARIANT_UINTEGER, objnum, propnum, idx, 0, chunk);
				}
				catch (Exception) { }
				;
				if (data == null) break;

				for (int j = 0; j < data.Length; j++)
				{
					// Each element is unboxed straight to uint, so the reply must hold boxed uint
					// values.
					capset[idx + j] = (uint)data[j];
				}

				idx += chunk;
			}
			if (idx < capset.Length) Array.Resize(ref capset, idx);

			return capset;
		}

		public double[] getCaptureDT()
		{
			// Time deltas come from property 0. getCaptureIO and getCaptureData pass n as the
			// property number, which selects the captured channel.
			return getDoubleCaptureVector(QS4_OBJECT_CAPTURE_TIME_DELTAS, 0);
		}
		public uint[] getCaptureIO(int n)
		{
			return getUnsignedIntegerCaptureVector(QS4_OBJECT_CAPTURE_IO, n);
		}
		public double[] getCaptureData(int n)
		{
			return getDoubleCaptureVector(QS4_OBJECT_CAPTURE_DATA, n);
		}

		/// <summary>
		/// Unpacks one 236-byte axis status block, read as VARIANT_BYTE elements and decoded with
		/// BitConverter in the machine's byte order.
		/// </summary>
		public MSBINFO getMSBInfo(int axis)
		{
			object[] x;
			int n;
			byte[] data;

			MSBINFO m = new MSBINFO();
			int idx = 0;

			x = getvector(QS4_MOTION_AXISMSB_INFO_REGISTER, VARIANT_BYTE, axis, 0, 0, 0, 236);
			// A reply of any other length yields null rather than a partly filled MSBINFO.
			if (x.Length != 236) return null;

			data = new byte[x.Length];
			for (n = 0; n != x.Length; n++) data[n] = Convert.ToByte(x[n]);

			// Layout: two shorts at offsets 0 and 2, five doubles from 4 to 43, an int at 44,
			// three status bytes at 48 to 50, one skipped byte at 51, then four ushorts from 52 to
			// 59.
			m.version = BitConverter.ToInt16(data, idx); idx += 2;
			m.maxMSBs = BitConverter.ToInt16(data, idx); idx += 2;

			m.fpos = BitConverter.ToDouble(data, idx); idx += 8;
			m.tpos = BitConverter.ToDouble(data, idx); idx += 8;
			m.mpos = BitConverter.ToDouble(data, idx); idx += 8;
			m.perr = BitConverter.ToDouble(data, idx); idx += 8;
			m.vel = BitConverter.ToDouble(data, idx); idx += 8;

			m.fault1 = BitConverter.ToInt32(data, idx); idx += 4;

			m.faulted = data[idx]; idx++;
			m.pstate = data[idx]; idx++;
			m.QS2_Status = data[idx]; idx++;
			// Skips one byte so the following ushort fields start at offset 52.
			idx++;

			m.faultFunction = BitConverter.ToUInt16(data, idx); idx += 2;
			m.faultOpcode = BitConverter.ToUInt16(data, idx); idx += 2;
			m.faultMSB = BitConverter.ToUInt16(data, idx); idx += 2;
			m.faultMSBLine = BitConverter.ToUInt16(data, idx); idx += 2;

			// Then come 32 state bytes at 60, 32 substate bytes at 92 and 32 ushort line numbers
			// from 124 to 187, so the parse ends at offset 188 of the 236 bytes.
			for (n = 0; n != QS4_MAX_MSBs; n++, idx++) m.state[n] = data[idx];
			for (n = 0; n != QS4_MAX_MSBs; n++, idx++) m.substate[n] = data[idx];
			for (n = 0; n != QS4_MAX_MSBs; n++, idx += 2) m.currentLine[n] = BitConverter.ToUInt16(data, idx);

			return m;
		}

		/// <summary>
		/// Reads the 24-int settings object and splits it into 8 triples: register or object
		/// number, property number and capture type, in that order.
		/// </summary>
		public CaptureSettings getCaptureSettings()
		{
			int i;
			int idx;
			int[] x = new int[24];
			object[] y;

			y = getvector(SPECIAL_QS4_OBJECT_REGISTER, VARIANT_INTEGER, QS4_OBJECT_CAPTURE_SETTINGS, 0, 0, 0, 24);
			// A reply of any other length throws DataError instead of filling a partial settings
			// object.
			if (y.Length != x.Length) throw new DataError();

			for (i = 0; i < x.Length; i++)
			{
				x[i] = Convert.ToInt32(y[i]);
			}

			CaptureSettings capset = new CaptureSettings();

			idx = 0;
			for (i = 0; i < 8; i++)
			{
				// Example: x[0] to x[2] fill slot 0, x[3] to x[5] fill slot 1, and so on up to
				// x[21] to x[23] in slot 7.
				capset.RegisterOrObjectNumber[i] = x[idx++];
				capset.PropertyNumber[i] = x[idx++];
				capset.CaptureType[i] = x[idx++];
			}

			return capset;
		}

		public void putCaptureSettings(CaptureSettings capset)
		{
			// Packs the triples in the same order getCaptureSettings unpacks them, so settings
			// read there can be written back in the same layout.
			object[] x = new object[24];

			int idx = 0;
			for (int i = 0; i < 8; i++)
			{
				x[idx++] = capset.RegisterOrObjectNumber[i];
				x[idx++] = capset.PropertyNumber[i];
				x[idx++] = capset.CaptureType[i];
			}
			putvector(SPECIAL_QS4_OBJECT_REGISTER, VARIANT_INTEGER, QS4_OBJECT_CAPTURE_SETTINGS, 0, x);
		}

		public int getSymbolTableCount()
		{
			try
			{
				// Returns -1 on any failure, which keeps a failed read apart from a real count of
				// 0.
				object z = get1v(SPECIAL_QS4_OBJECT_REGISTER, VARIANT_INTEGER, QS4_OBJECT_NSYMBOLS, 0);
				return Convert.ToInt32(z);
			}
			catch (Exception)
			{
				return -1;
			}
		}
		public object get1vWithError(int reg, int type, int x, int y)
		{
			// Turns any exception from get1v into null, so callers test for null instead of
			// catching.
			try
			{
				return get1v(reg, type, x, y);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Decodes one symbol table entry. The first three ints are the register or object number,
		/// the property number and the symbol type; the rest are character codes up to the first
		/// zero.
		/// </summary>
		public Symbol getSymbol(int n)
		{
			try
			{
				debugState = 1;
				Object[] x = getvector(SPECIAL_QS4_OBJECT_REGISTER, VARIANT_INTEGER, QS4_OBJECT_GET_SYMBOL, n, 0, 0, 346);
				debugState = 2;
				if (x == null) return null;
				// At least one element past the three header fields is needed, so a reply of
				// exactly 3 elements also returns null.
				if (x.Length < 4) return null;// shortstring.

				debugState = 3;
				Symbol m = new Symbol();
				int px = 0;

				debugState = 4;
				m.RegisterOrObjectNumber = Convert.ToInt32(x[px++]);
				m.PropertyNumber = Convert.ToInt32(x[px++]);
				m.SymbolType = Convert.ToInt32(x[px++]);

				debugState = 5;
				m.Name = "";
				debugState = 6;
				debugLength = x.Length;
				// Example: a reply of 7, 2, 1, 65, 66, 0 gives register 7, property 2, type 1 and
				// name "AB". A code outside the char range makes Convert.ToChar throw, and the
				// catch below returns null.
				for (; px < x.Length; px++)
				{
					int c = Convert.ToInt32(x[px]);
					if (c == 0) break;
					m.Name = m.Name + Convert.ToChar(c);
				}
				debugState = 7;

				return m;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string getSymbolTableGUID()
		{
			// Reads the GUID object as character codes up to the first zero; any failure,
			// including a null reply, gives an empty string.
			try
			{
				object[] x = getvector(SPECIAL_QS4_OBJECT_REGISTER, VARIANT_INTEGER, QS4_OBJECT_GET_SYMBOLTABLE_GUID, 0, 0, 0, 346);
				if (x == null) return "";
				string s = "";
				for (int n = 0; n < x.Length; n++)
				{
					int c = Convert.ToInt32(x[n]);
					if (c == 0) break;
					s = s + Convert.ToChar(c);
				}

				return s;
			}
			catch (Exception)
			{
				return "";
			}
		}


		/// <summary>
		/// return a list of all the controllers on the subnet.
		/// </summary>
		public static string[] discoverControllers()
		{
			List<string> alist = new List<string>();
			UdpClient u = null;

			try
			{
				// Binds local port 21892, the port named in the request text, so replies arrive on
				// it. If the bind fails, the outer catch returns an empty array.
				u = new UdpClient(21892);
				u.EnableBroadcast = true;
				u.Client.ReceiveTimeout = 1000;

				string challenge = "TELBEZO_DISCOVERY_REQUEST V1.00: Port - " + 21892 + ".";
				byte[] challengebytes = System.Text.Encoding.ASCII.GetBytes(challenge);

				// The ASCII request goes to port 21896 at discoveryAddress.
				u.Send(challengebytes, challengebytes.Length, discoveryAddress, 21896);

				// Collects replies until Receive throws, normally when no datagram arrives within
				// the 1000 ms receive timeout, so the call usually lasts at least one second.
				while (true)
				{
					try
					{
						// Pumps the Windows Forms message queue between receives, so a UI thread
						// calling this keeps handling events while it waits.
						Application.DoEvents();
						IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
						byte[] bytes = u.Receive(ref endpoint);

						string u5300 = Encoding.ASCII.GetString(bytes);

						// Only replies containing the marker text count. The list is not
						// de-duplicated, so a controller that answers twice is added twice.
						bool isController = (u5300.IndexOf("* Local 5300 ") >= 0);
						string addr = endpoint.Address.ToString();
						if (isController) alist.Add(addr);
					}
					catch (Exception)
					{
						break;
					}
				}
				u.Close();
			}
			catch (Exception)
			{
				// A failure outside the receive loop, such as in the send, discards any partial
				// results and returns an empty array.
				alist = new List<string>();
			}
			finally
			{
				if (u != null) u.Close();
			}
			return alist.ToArray();
		}

		#region connections and concurrency

		/// <summary>
		/// shutdown all outstanding referents
		/// </summary>
		public static void shutdown()
		{
			Type classtype;
			// Locking on the BinaryConnection type serialises this with getConnection and
			// getCachedConnection, which take the same lock. The Synchronized tables guard only
			// single operations, not enumeration.
			lock (classtype = typeof(BinaryConnection))
			{
				foreach (object _x in connections.Values)
				{
					BinaryConnection x = (BinaryConnection)_x;
					// Every entry, plain or cached, gets handleShutdown, but neither table is
					// cleared, so all entries remain afterwards.
					x.handleShutdown();
				}
				foreach (object _x in cachedconnections.Values)
				{
					BinaryConnection x = (BinaryConnection)_x;
					x.handleShutdown();
				}
			}
		}

		/// <summary>
		/// Gets or creates a new BinaryConnection object.
		/// Tries to reuse existing connections to the same host.
		/// </summary>
		/// <param name="host">String in the form (ctudp=[ipaddr]) to (ctdll=[connection string]).</param>
		/// <returns>BinaryConnection object on success, null on failure.</returns>
		public static BinaryConnection getConnection(string host)
		{
			BinaryConnection rval;

			Type classtype;
			// Monitor locks are re-entrant, so the nested getCachedConnection call, which takes
			// the same lock and calls back into getConnection, does not block.
			lock (classtype = typeof(BinaryConnection))
			{
				if (host.EndsWith("+"))
				{
					return getCachedConnection(host.Substring(0, host.Length - 1), true);
				}
				if (host.EndsWith("-"))
				{
					return getCachedConnection(host.Substring(0, host.Length - 1), false);
				}

				host = toLogicalType(host);

				rval = (BinaryConnection)connections[host];

				if (rval == null)
				{
					/* limit the maximum number of connected sockets held open */
					if (connections.Count >= maxConnections) return null;

					// The six-character prefix is stripped before construction, so each connection
					// class receives only the address or connection string.
					if (host.StartsWith("ctudp="))
					{
						try
						{
							rval = new BinaryUDP(host.Substring(6));
							connections[host] = rval;
							return rval;
						}
						catch (IOException) { return null; }
					}
					if (host.StartsWith("cttcp="))
					{
						try
						{
							rval = new BinaryTCP(host.Substring(6));
							connections[host] = rval;
							return rval;
						}
						catch (IOException) { return null; }
					}
					if (host.StartsWith("ctdll="))
					{
						try
						{
							// BinaryDLL reports failures as DataError rather than IOException, so
							// each branch catches the type its class throws; other exception types
							// reach the caller.
							rval = new BinaryDLL(host.Substring(6));
							connections[host] = rval;
							return rval;
						}
						catch (DataError) { return null; }
					}
				}
				else return rval;
			}
			// Reached only for an empty host, because toLogicalType prefixes "ctudp=" to anything
			// else.
			return null;
		}

		/// <summary>
		/// Gets or creates a new BinaryConnection object, setting a new timeout.  (DLL type ignores the timeout value.)
		/// Tries to reuse existing connections to the same host.
		/// </summary>
		/// <param name="host">String in the form (ctudp=[ipaddr]) to (ctdll=[connection string]).</param>
		/// <returns>BinaryConnection object on success, null on failure.</returns>
		public static BinaryConnection getConnection(string host, int msTimeout)
		{
			BinaryConnection rval;

			Type classtype;
			// Uses the same lookup as getConnection(host), but passes the timeout to a new UDP or
			// TCP connection or applies it to an existing one.
			lock (classtype = typeof(BinaryConnection))
			{
				if (host.EndsWith("+"))
				{
					return getCachedConnection(host.Substring(0, host.Length - 1), true);
				}
				if (host.EndsWith("-"))
				{
					return getCachedConnection(host.Substring(0, host.Length - 1), false);
				}

				host = toLogicalType(host);

				rval = (BinaryConnection)connections[host];

				if (rval == null)
				{
					if (connections.Count >= maxConnections)
					{
						return null;
					}

					if (host.StartsWith("ctudp="))
					{
						try
						{
							rval = new BinaryUDP(host.Substring(6), msTimeout);
							connections[host] = rval;
							return rval;
						}
						catch (IOException) { return null; }
					}
					if (host.StartsWith("cttcp="))
					{
						try
						{
							rval = new BinaryTCP(host.Substring(6), msTimeout);
							connections[host] = rval;
							return rval;
						}
						catch (IOException) { return null; }
					}
					if (host.StartsWith("ctdll="))
					{
						try
						{
							rval = new BinaryDLL(host.Substring(6));
							connections[host] = rval;
							return rval;
						}
						catch (DataError) { return null; }
					}
				}
				else
				{
					// Changes the receive timeout of an existing UDP or TCP connection in place,
					// which affects every other holder of that shared object. A DLL connection is
					// returned unchanged.
					if (host.StartsWith("ctudp="))
					{
						BinaryUDP udp = (BinaryUDP)rval;
						udp.change_RXTimeout(msTimeout);
					}
					else if (host.StartsWith("cttcp="))
					{
						BinaryTCP tcp = (BinaryTCP)rval;
						tcp.change_RXTimeout(msTimeout);
					}
				}
			}
			// rval stays null for an empty host, so callers must still check for null.
			return rval;
		}

		/// <summary>
		/// Gets or creates a new BinaryConnection object from the cache list.
		/// </summary>
		/// <param name="host">String in the form (ctudp=[ipaddr]) to (ctdll=[connection string])</param>
		/// <param name="canReadMultiple">Disables multiple read/write locks if false.</param>
		/// <returns>BinaryConnection object on success, null on failure.</returns>
		public static BinaryConnection getCachedConnection(string host, bool canReadMultiple)
		{
			BinaryConnection rval;
			BinaryCache x;

			Type classtype;
			lock (classtype = typeof(BinaryConnection))
			{
				rval = (BinaryConnection)cachedconnections[host + (canReadMultiple ? "+" : "-")];
				if (rval == null)
				{
					rval = getConnection(host);
					if (rval == null) return null;

					// Removing the plain entry leaves the wrapper as the only holder, so a later
					// plain getConnection for this host opens a new connection. This also gives
					// the "+" and "-" wrappers of one host separate underlying connections.
					connections.Remove(toLogicalType(host));
					x = new BinaryCache(rval, canReadMultiple);
					cachedconnections[host + (canReadMultiple ? "+" : "-")] = x;
					return x;
				}
				else return rval;
			}
		}

		/// <summary>
		/// Returns the number of different network accesses (either cached or not) that have been made.
		/// </summary>
		public static int ConnectionCount
		{
			get
			{
				// Counts both tables, so one host reached plainly and through both cache keys
				// counts three times; maxConnections is checked only against the plain table.
				return cachedconnections.Count + connections.Count;
			}
		}



		/// <summary>
		/// Converts a host string to its logical form, defaulting to UDP.
		/// </summary>
		internal static string toLogicalType(string host)
		{
			// An empty string comes back unchanged; getConnection then finds no prefix and yields
			// null.
			if (host.Length == 0) return host;

			// Lowercasing makes table keys case-insensitive, so "CTTCP=Host" and "cttcp=host" map
			// to one connection.
			host = host.ToLower();

			if (host.StartsWith("ctudp=")) return host;
			if (host.StartsWith("cttcp=")) return host;
			if (host.StartsWith("ctdll=")) return host;

			return "ctudp=" + host;
		}
		#endregion

		#region useful data conversion functions

		/// <summary>
		/// Converts an object to a register number or throws an error.
		/// </summary>
		public static ushort _ConvertToRegisterNumber(object _reg)
		{
			ushort rval;

			// Valid register numbers are 0 to 65535. For example, 70000 overflows and "abc" fails
			// to parse, and both become DataError(-1000). Convert rounds fractions to even, so 2.5
			// gives 2 and 3.5 gives 4. An object without IConvertible raises InvalidCastException,
			// which is not mapped here.
			if (_reg == null) throw new DataError(-1000);
			try
			{
				rval = Convert.ToUInt16(_reg);
			}
			catch (OverflowException) { throw new DataError(-1000); }
			catch (ArgumentException) { throw new DataError(-1000); }
			catch (FormatException) { throw new DataError(-1000); }

			return rval;
		}

		/// <summary>
		/// Converts an object to a value or throws an error.
		/// </summary>
		public static int _ConvertToValue(object _val)
		{
			int rval;

			// Values use the same mapping with code -1003 and the signed 32-bit range, so
			// 3000000000 throws DataError(-1003).
			if (_val == null) throw new DataError(-1003);
			try
			{
				rval = Convert.ToInt32(_val);
			}
			catch (OverflowException) { throw new DataError(-1003); }
			catch (ArgumentException) { throw new DataError(-1003); }
			catch (FormatException) { throw new DataError(-1003); }

			return rval;
		}

		#endregion
	}

	/// <summary>
	/// This is a connection made through the CTCCOM32V2.DLL interface.
	/// The DLL is imported by means of static extern methods.
	/// </summary>
	class BinaryDLL : BinaryConnection, IDisposable
	{
		/// <summary>
		/// Currently unrefcounted lib handle so the dll is loaded with the class.
		/// </summary>
		private static object libSync = new object();
		/// <summary>
		/// Every BinaryDLL instance shares this handle. The first constructor that finds it invalid
		/// loads the library, and no code in this class releases it.
		/// </summary>
		private static CTLibHandle libRef = new CTLibHandle();

		/// <summary>
		/// Zero means no open native connection; reconnect, isbad and Dispose all test against 0.
		/// </summary>
		private uint connectionID = 0;
		private bool disposed = false;
		private string _host = "";

		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtSetAdapter(uint AdapterNumber);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtOpenConnection(uint ConnectionType, uint LocalAddress, uint RemoteAddress);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtInitConnection(uint ConnectionID, uint baud, byte parity, byte bits, byte stop);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtCloseConnection(uint ConnectionType);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtGetRegister(uint ConnectionID, uint Register, out uint Value);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtGetNRegisters(uint ConnectionID, uint RegisterCount, [In] uint[] Register, IntPtr Values);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtPutRegister(uint ConnectionID, uint Register, int Value);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtGetConnectionInfo(uint ConnectionID, IntPtr cinfo);
		[DllImport("CTCCOM32V2.DLL")]
		public static extern uint CtSetConnectionTimeout(uint ConnectionID, uint timeout);

		/// <summary>
		/// isbad reads only the first 17 bytes by offset; Marshal.SizeOf of this struct sets the
		/// buffer size it allocates.
		/// </summary>
		private struct CINFO
		{
			public uint connectionType;
			public uint srcAddress;
			public uint dstAddress;
			public uint timeout;
			public byte connected;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public byte[] srcEAddress;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public byte[] dstEAddress;
		}

		public BinaryDLL(string host)
		{
			// The load check runs under libSync so only one constructor loads the library. A
			// failed load throws DataError(10), which getConnection turns into null.
			lock (libSync)
			{
				if (libRef.IsInvalid)
				{
					libRef.LoadFromLibrary();
					if (libRef.IsInvalid) {
						throw new DataError(10);
						}
				}
			}

			if (host == null) throw new DataError(7);
			// A null host throws DataError(7) before trimming; an empty or blank string makes
			// reconnect throw the same code.
			_host = host.Trim();
			reconnect();
		}

		~BinaryDLL()
		{
			// On the finalizer path the native connection is still closed when Dispose was never
			// called.
			Dispose(false);
		}

		internal void reconnect()
		{
			// The first letter picks the link kind: "s" serial with a local address and optional
			// baud, "n" with a remote number, "u" and "t" with an IP address. Any other letter, or
			// a number or address that does not parse, throws DataError(7) before the current
			// connection is touched.
			if (_host.Length == 0) throw new DataError(7);

			bool doinit = false;
			uint baud = 9600;
			uint addrset = 0;
			uint locaddr = 0;
			uint remaddr = 0;

			switch (_host.Substring(0, 1).ToLower())
			{
				case "s":
					addrset = 1;
					int x = _host.IndexOf(',');
					int lt;
					if (x >= 0)
					{
						string ltstr;
						string baudstr;
						// Example: "s3,19200" gives ltstr "3" and baudstr "19200", so local
						// address 3 at 19200 baud. "s3" alone keeps the default of 9600.
						ltstr = _host.Substring(1, x - 1);
						baudstr = _host.Substring(x + 1);
						if (!int.TryParse(ltstr, out lt)) throw new DataError(7);
						if (!uint.TryParse(baudstr, out baud)) throw new DataError(7);
					}
					else
					{
						if (!int.TryParse(_host.Substring(1), out lt)) throw new DataError(7);
					}
					locaddr = (uint)lt;
					doinit = true;
					break;

				case "n":
					addrset = 2;
					// This link kind uses a fixed local address and takes the remote address from
					// the digits after the letter.
					locaddr = 0x7F2B;
					int naddr;
					if (!int.TryParse(_host.Substring(1), out naddr)) throw new DataError(7);
					remaddr = (uint)naddr;
					break;

				case "u":
					IPAddress u;
					if (!IPAddress.TryParse(_host.Substring(1), out u)) throw new DataError(7);
					addrset = 3;
					// IP links put the packed address in remaddr and leave locaddr at 0.
					remaddr = convertIPAddr(u);
					break;

				case "t":
					IPAddress t;
					if (!IPAddress.TryParse(_host.Substring(1), out t)) throw new DataError(7);
					addrset = 4;
					remaddr = convertIPAddr(t);
					break;

				default:
					throw new DataError(7);
			}

			lock (libSync)
			{
				// Closes any earlier native connection first, so reconnect can replace the link of
				// a live object.
				if (connectionID != 0)
				{
					CtCloseConnection(connectionID);
					connectionID = 0;
				}
				connectionID = CtOpenConnection(addrset, locaddr, remaddr);
				// After a failed open connectionID stays 0, so isbad reports the object as bad
				// until a later reconnect succeeds.
				if (connectionID == 0) throw new DataError(9);
				if (doinit)
				{
					// Only serial links are initialised, with 8 data bits and zero parity and stop
					// arguments.
					CtInitConnection(connectionID, baud, 0, 8, 0);
				}

				// Every link kind gets the same native timeout value of 1000; the timeout given to
				// getConnection is not used here.
				CtSetConnectionTimeout(connectionID, 1000);
			}
		}

		internal uint convertIPAddr(IPAddress addr)
		{
			byte[] data = addr.GetAddressBytes();
			return (((uint)(data[3])) << 24) | (uint)(data[2] << 16) | (uint)(data[1] << 8) | data[0];
		}

		internal bool isbad()
		{
			CINFO info = new CINFO();

			// The link counts as bad with no connection ID, when the info call fails, or when the
			// connected byte is zero.
			if (connectionID == 0) return true;

			IntPtr data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CINFO)));
			// The buffer is freed on both return paths: right after a failed call, and again after
			// the fields are copied out.
			bool x = CtGetConnectionInfo(connectionID, data) != 0;
			if (!x)
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
				return true;
			}

			// Reads the fields at fixed offsets 0, 4, 8, 12 and 16 instead of marshalling the
			// whole struct.
			info.connectionType = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(data, 0);
			info.srcAddress = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(data, 4);
			info.dstAddress = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(data, 8);
			info.timeout = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(data, 12);
			info.connected = System.Runtime.InteropServices.Marshal.ReadByte(data, 16);
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);

			return info.connected == 0;
		}


		public override object get1(object _reg)
		{
			uint Value, x;

			// The register is converted before the lock, so a bad number throws DataError(-1000)
			// without calling the library.
			x = _ConvertToRegisterNumber(_reg);

			lock (libSync)
			{
				// A zero return means failure. A dead link is reopened, which can itself throw
				// DataError, but DataError(3) is still thrown, so the caller must retry the read.
				if (CtGetRegister(connectionID, x, out Value) == 0)
				{
					if (isbad()) reconnect();
					throw new DataError(3);
				}
			}

			return Value;
		}

		public override object[] getN(object[] _reg)
		{
			uint[] regs;
			int n, x;
			IntPtr data;
			bool y;
			int[] values;
			object[] obj;

			// With zero or one register the native batch call is skipped; a single register goes
			// through get1, so every case returns boxed uint values.
			if (_reg == null) return null;
			else if (_reg.Length == 0) return new object[0];
			else if (_reg.Length == 1) return new object[] { get1(_reg[0]) };
			else
			{
				lock (libSync)
				{
					regs = new uint[_reg.Length];
					// A bad register number throws here, before any native memory is allocated.
					for (n = 0; n < _reg.Length; n++) regs[n] = _ConvertToRegisterNumber(_reg[n]);

					// Allocates four bytes per register for the native call to fill.
					data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint)) * (_reg.Length));
					y = CtGetNRegisters(connectionID, (uint)_reg.Length, regs, data) != 0;

					if (!y)
					{
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
						if (isbad()) reconnect();
						throw new DataError(3);
					}

					values = new int[_reg.Length];
					// Values are copied as int, then cast; the bit pattern 0xFFFFFFFF arrives as
					// -1 and is stored as 4294967295.
					System.Runtime.InteropServices.Marshal.Copy(data, values, 0, _reg.Length);
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);

					obj = new object[_reg.Length];
					for (n = 0; n < obj.Length; n++) obj[n] = (uint)values[n];

					return obj;
				}
			}
		}

		public override void put1(object _reg, object _val)
		{
			ushort n;
			int x;

			n = _ConvertToRegisterNumber(_reg);
			// The value is checked against the signed 32-bit range because CtPutRegister takes an
			// int.
			x = _ConvertToValue(_val);

			lock (libSync)
			{
				if (CtPutRegister(connectionID, n, x) == 0)
				{
					if (isbad()) reconnect();
					throw new DataError(3);
				}
			}
		}

		public override object get1v(int _reg, int type, int x, int y)
		{
			// Every vector and array operation throws DataError(11) on this link. So getMSBInfo
			// and getCaptureSettings throw, getSymbol returns null, getSymbolTableCount returns -1
			// and the capture readers return empty arrays.
			throw new DataError(11);
		}

		public override void put1v(int _reg, int type, int x, int y, object _val)
		{
			throw new DataError(11);
		}
		public override void getvprops(int _reg, out int xdim, out int ydim)
		{
			throw new DataError(11);
		}

		public override object[,] getvarray(int _reg, int type)
		{
			throw new DataError(11);
		}

		public override object[,] getvarray(int _reg, int type, ProgressBar pbar)
		{
			throw new DataError(11);
		}
		
		public override object[] getvector(int _reg, int type, int x, int y, int xinc, int yinc, int n)
		{
			throw new DataError(11);
		}

		public override void putvector(int _reg, int type, int x, int y, object[] data)
		{
			throw new DataError(11);
		}

		public override string ConnectionType
		{
			get { return "BinaryDLL (CTCCOM32V2.DLL)"; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Closes the native connection and stops the finalizer; the library stays loaded and
			// the connection tables keep their entry.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag makes a second call do nothing. The native close runs on both the
			// Dispose and finalizer paths because it releases an unmanaged resource.
			if (!this.disposed)
			{
				if (connectionID != 0)
				{
					CtCloseConnection(connectionID);
					connectionID = 0;
				}
			}
			this.disposed = true;
		}
		#endregion

	}
}
