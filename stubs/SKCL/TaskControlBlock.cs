// Stand-in for the maker's task runtime SKCL: the base class of a user task, its shared variables,
// the axis interface and the axis settings of the motion boards. The runtime sets the board, the
// controller fields and the variables, then calls Execute.
using System;
using System.Collections.Generic;

namespace SKCL
{
	public class TaskControlBlock
	{
		public SIPMC.PC104_Dual_v4 IPMC;
		public Dictionary<string, TaskVar> Vars = new Dictionary<string, TaskVar>();
		public IAxisSettings onmove;
		public Type controller_axis_settings_type;
		public int controller_id;
		public SKCL.IPMC.HW controller_type;

		public virtual void Execute()
		{
		}

		public void Error(string message)
		{
			Console.WriteLine("Error: " + message);
		}

		// the task owns every axis of its board
		public bool is_iaxis_good(int axis)
		{
			return axis >= 0 && axis < IPMC.Axes.Length;
		}

		public void SetClientCounter(int a, int b)
		{
		}
	}

	// a shared variable: Value[i] reads and writes its elements, and each write raises Changed
	public class TaskVar
	{
		private readonly double[] values = new double[1];
		public event Action<int, double> Changed;

		public TaskVar Value
		{
			get { return this; }
		}

		public double this[int i]
		{
			get { return values[i]; }
			set
			{
				values[i] = value;
				Changed?.Invoke(i, value);
			}
		}
	}

	public static class IPMC
	{
		// 0, the default, is a dual board
		public enum HW { PC104PLUS = 1, PC104EX }
	}

	public static class common_global
	{
		public enum controller_ids { PC104_DUAL_V5, PC104_DUAL_V4, PC104_PLUS }
	}

	public static class PlusContouring
	{
		public enum PositionMode { FreeMove }
		public enum ExtSigTypes { Clear }
	}

	public interface IIPMCAxis
	{
		IAxisSettings Settings { get; set; }
		double MPos { get; set; }
		double FPos { get; }
		double TargetPos { get; set; }
		int Mode { get; set; }
		int ExtSigAction { get; set; }
		int Master { get; set; }
		bool DriveEnabled { get; set; }
		bool DriveEnergized { get; set; }
		bool InMotion { get; }
		double ServoCutoffBound { get; }
		void Stop();
		void StartJog(double velocity, bool backward, bool a, bool b);
	}

	public interface IAxisSettings
	{
	}

	public class PC104_DUAL_V5_AxesSettings : IAxisSettings
	{
		public int KillMode, Frequency, Leg, MaxAccel, MaxCurrent, MaxJerk, MaxVel, MovingZone, MSBData, MSBID, MSBProfile, MSBReset, OverCurrLimit, OvrCurrTime, OvrCurrTimeLmt, OvrTemp, OvrTempLvl, PosLmt, Role, ServoCutoffTime, Sign, Stepped, StillZone, Timeout, TmpType, UseAbsEnc, UseAnalogForcedComm, UsePWMInput, UseWalking;
		public double OverCurrent, ServoCutoff, ServoCutoffBound;
	}

	public class PC104_DUAL_V4_AxesSettings : IAxisSettings
	{
		public int KillMode, Frequency, Leg, MaxAccel, MaxCurrent, MaxJerk, MaxVel, MovingZone, MSBData, MSBID, MSBProfile, MSBReset, OverCurrLimit, OvrCurrTime, OvrCurrTimeLmt, OvrTemp, OvrTempLvl, PosLmt, Role, ServoCutoffTime, Sign, Stepped, StillZone, Timeout, TmpType, UseAbsEnc, UseAnalogForcedComm, UsePWMInput, UseWalking;
		public double OverCurrent, ServoCutoff, ServoCutoffBound;
	}

	public class PC104_PLUS_AxesSettings : IAxisSettings
	{
		public int CutoffCmd, CutoffTime, Frequency, Inhibit, KillMode, Leg, MaxAccel, MaxCurrent, MaxJerk, MaxVel, MovingZone, OverCurrent, PosLimit, StillZone, Timeout, TmpType, UseAuxAsDriv, UseEnc;
		public double CutoffBound;
	}

	public class PC104PLUS_AXES_COMMON_SETTINGS : IAxisSettings
	{
		public int CutoffCmd, CutoffTime, Frequency, Inhibit, KillMode, Leg, MaxAccel, MaxCurrent, MaxJerk, MaxVel, MovingZone, OverCurrent, PosLimit, StillZone, Timeout, TmpType, UseAuxAsDriv, UseEnc, UseAnalogForcedComm, PWMInput;
		public double CutoffBound;
	}
}
