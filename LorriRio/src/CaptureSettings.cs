using System;

namespace LorriRio
{
	/// <summary>
	/// The eight capture channels: what each one samples, and how (-1 = unused).
	/// </summary>
	public class CaptureSettings
	{
		public int[] RegisterOrObjectNumber = new int[BinaryConnection.QS4_DATA_CAPTURES];
		public int[] PropertyNumber = new int[BinaryConnection.QS4_DATA_CAPTURES];
		public int[] CaptureType = new int[BinaryConnection.QS4_DATA_CAPTURES];
	}
}
