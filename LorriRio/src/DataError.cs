using System;

namespace LorriRio
{
	/// <summary>
	/// Error of a controller access. Codes: 3 access failed (no answer), 7 bad host string,
	/// 9 open failed, 10 DLL not loaded, 11 not supported over the DLL, 12 read-back failed (0x83),
	/// -1000 bad register number, -1003 bad value.
	/// </summary>
	public class DataError : Exception
	{
		public int error;

		public DataError() : this(0)
		{
		}

		public DataError(int code) : base("Controller data error " + code)
		{
			error = code;
		}
	}
}
