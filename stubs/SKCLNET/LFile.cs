// Stand-in for the licence-file SDK SKCLNET (LFile). It licenses nothing: every file counts as an
// expired demo, every unlock is refused, and its self-test answer is not the vendor's.
using System;

namespace SKCLNET
{
	public enum SKLFTYPES
	{
		SKLF_ST_LICFILE
	}

	public class LFile
	{
		public delegate void __Delegate_Trigger(int event_num, int event_data);
		public delegate void __Delegate_StatusChanged(bool startup);
		public delegate void __Delegate_Error();

#pragma warning disable 67
		// nothing is ever opened or unlocked, so these never fire
		public event __Delegate_Trigger Trigger;
		public event __Delegate_StatusChanged StatusChanged;
		public event __Delegate_Error Error;
#pragma warning restore 67

		public bool EZTrial;
		public int LFOpenFlags;
		public string LFPassword;
		public SKLFTYPES LFType;
		public bool UseEZTrigger;
		public bool UseLastUsedTime;
		public string LFName;

		public readonly bool IsDemo = true;
		public readonly bool IsExpired = true;
		public readonly bool IsClockTurnedBack = false;
		public readonly string ExpireMode = "";
		public readonly string ExpireDateSoft = "";
		public readonly int DaysLeft = 0;
		public readonly int LastErrorNumber = 1;
		public readonly string LastErrorString = "no licence: this build has no licence-file library";

		/// <summary>
		/// The library self-test. The stand-in answers with its own function of the seed (the seed
		/// modulo 997), which is never the vendor's value, so a caller's self-test fails.
		/// </summary>
		public int LibTest(int seed)
		{
			return seed % 997;
		}

		/// <summary>
		/// The unlock dialog: refused at once, with LastErrorNumber in error; returns 0 (not unlocked).
		/// </summary>
		public int ShowEZTriggerDlg(int hwnd, ref int error)
		{
			error = LastErrorNumber;
			return 0;
		}
	}
}
