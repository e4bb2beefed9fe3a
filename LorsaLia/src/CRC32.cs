using System;
using System.IO;

namespace LorsaLia
{
	/// <summary>
	/// The CRC-32 of IEEE 802.3 (reflected, polynomial 0xEDB88320, check value 0xCBF43926).
	/// </summary>
	public class CRC32
	{
		private static uint[] table = makeTable();

		private static uint[] makeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		/// <summary>
		/// The CRC of the rest of the stream, which is closed afterwards.
		/// </summary>
		public static long CRC(Stream stream)
		{
			uint crc = 0xFFFFFFFF;
			byte[] buffer = new byte[65536];
			using (stream)
			{
				int n;
				while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					for (int i = 0; i < n; i++) crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
				}
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
