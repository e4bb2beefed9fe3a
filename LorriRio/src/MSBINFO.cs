using System;

namespace LorriRio
{
	/// <summary>
	/// An axis's motion-statement-block state, as read from the 236-byte block of register 36828
	/// (little-endian; byte offsets in the comments).
	/// </summary>
	public class MSBINFO
	{
		public short version;          // 0
		public short maxMSBs;          // 2
		public double fpos;            // 4
		public double tpos;            // 12
		public double mpos;            // 20
		public double perr;            // 28
		public double vel;             // 36
		public int fault1;             // 44
		public byte faulted;           // 48
		public byte pstate;            // 49
		public byte QS2_Status;        // 50, then one pad byte
		public ushort faultFunction;   // 52
		public ushort faultOpcode;     // 54
		public ushort faultMSB;        // 56
		public ushort faultMSBLine;    // 58
		public byte[] state = new byte[BinaryConnection.QS4_MAX_MSBs];             // 60
		public byte[] substate = new byte[BinaryConnection.QS4_MAX_MSBs];          // 92
		public ushort[] currentLine = new ushort[BinaryConnection.QS4_MAX_MSBs];   // 124..187; 188..235 unused
	}
}
