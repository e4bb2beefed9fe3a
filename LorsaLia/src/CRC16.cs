using System;

namespace LorsaLia
{
	/// <summary>
	/// The plain CRC-16 (ARC: reflected, polynomial 0xA001, initial 0, check value 0xBB3D) of a
	/// text's characters taken as bytes.
	/// </summary>
	public class CRC16
	{
		public static ushort CRC(string text)
		{
			ushort crc = 0;
			foreach (char ch in text)
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) crc = (ushort)((crc & 1) != 0 ? 0xA001 ^ (crc >> 1) : crc >> 1);
			}
			return crc;
		}
	}
}
