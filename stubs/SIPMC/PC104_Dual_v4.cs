// Stand-in for the maker's motion board library SIPMC: a PC104 dual board (version 4) with two
// axes and no hardware. An axis has an end of travel at -10 and +10; a jog moves it at the given
// speed (backward when the first flag is set) until it reaches the end or is stopped.
using System;
using SKCL;

namespace SIPMC
{
	public class PC104_Dual_v4
	{
		public readonly IIPMCAxis[] Axes = { new Axis(), new Axis() };

		// the stand-in's axes need no start
		public void Start()
		{
		}

		private class Axis : IIPMCAxis
		{
			private const double End = 10;
			private double pos, vel;
			private DateTime time = DateTime.UtcNow;

			public IAxisSettings Settings { get; set; }
			public double TargetPos { get; set; }
			public int Mode { get; set; }
			public int ExtSigAction { get; set; }
			public int Master { get; set; }
			public bool DriveEnabled { get; set; }
			public bool DriveEnergized { get; set; }

			public double MPos
			{
				get { return Move(); }
				set { Move(); pos = value; }
			}

			public double FPos
			{
				get { return Move(); }
			}

			public bool InMotion
			{
				get { Move(); return vel != 0; }
			}

			public double ServoCutoffBound
			{
				get { return ((PC104_DUAL_V4_AxesSettings)Settings).ServoCutoffBound; }
			}

			public void Stop()
			{
				Move();
				vel = 0;
			}

			public void StartJog(double velocity, bool backward, bool a, bool b)
			{
				Move();
				vel = backward ? -velocity : velocity;
			}

			// brings the position up to now; a jog that reaches the end of travel stops there
			private double Move()
			{
				DateTime now = DateTime.UtcNow;
				pos += vel * (now - time).TotalSeconds;
				time = now;
				if (pos * vel > 0 && Math.Abs(pos) >= End)
				{
					pos = Math.Sign(pos) * End;
					vel = 0;
				}
				return pos;
			}
		}
	}
}
