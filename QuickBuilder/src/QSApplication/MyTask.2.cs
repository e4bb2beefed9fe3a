/*
 * Runs a fixed motion test on axis 0 and reports each stage as a percentage in Vars["Progress"].
 * Execute first calls CSet, which fills the shared onmove settings object for the configured
 * board, and then hands that object to the axis. It starts a jog and steps the target back and
 * forth a thousand times, waiting briefly after each step. It then starts a second jog and keeps
 * re-aiming the target at FPos until the axis stops.
 */
#define __MYTASK__
using System;
using SKCL;
using System.Threading;
using PMath;
using Ipmc = SIPMC.PC104_Dual_v4;

using CTCUtil;

namespace QSApplication
{
    /// <summary>
    /// CustomTask: Example task that moves the 0 axis in a triangular motion
    /// by adjusting its goal position on the fly.
    /// </summary>
    public class MyTask:TaskControlBlock
    {
        /// <summary>This is the main funciton for the test2 task.</summary>
        public override void Execute()
        {
			// Progress starts at 0 and is raised to fixed values at each stage; the numbers mark
			// how far Execute has got, not a measured fraction of the motion.
			Vars["Progress"].Value[0]= 0.0;
			
            Ipmc ipmc = IPMC;
            IIPMCAxis Axis0 = ipmc.Axes[0];
            // CSet must run before the next line, because on the first call onmove may still be
            // null and CSet is what creates it.
            CSet();
            Axis0.Settings =  onmove;
            int cnt = 0;
            double cmd_pos = 0;
	    Vars["Progress"].Value[0]= 35.0;
            // Starts a jog at 400.0 with the second argument true; the closing jog near the end of
            // Execute passes false there.
            Axis0.StartJog(400.0, true , true, false);
            // Budget for motion to begin is 200 polls 10 ms apart, so at least about 2 seconds
            // before the wait gives up.
            cnt = 200;
            // Start of the oscillation: even passes subtract 0.002 and odd passes add it back, so
            // the target goes 0.398, 0.400, 0.398 and so on.
            cmd_pos = 0.40;
			Vars["Progress"].Value[0]= 40.0;
            // Ends when the axis reports InMotion or when cnt reaches 0, whichever comes first.
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
            // The timeout is judged by the counter alone, so motion that begins during the final
            // 10 ms sleep still lands here.
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
			Vars["Progress"].Value[0]= 45.0;
            // Each of the thousand steps resets cnt to 50, giving every step its own settle budget
            // of about 50 ms at 1 ms sleeps.
            for(int i = 0; i < 1000; i++)
            {
                cnt = 50;
                // The parity of i picks the direction, so the target never drifts more than one
                // step from 0.40.
                if(i%2 == 0)
                    cmd_pos -= 0.002; //400 inches/s
                else
                    cmd_pos += 0.002; //400 inches/s
				Vars["Progress"].Value[0]= 50.0;
                Console.Out.WriteLine("Command Position = " + cmd_pos.ToString());
                // Writing TargetPos while the jog runs is the only way this loop commands motion.
                Axis0.TargetPos = cmd_pos;
                // A step counts as settled once the measured position MPos is within 1000 ×
                // ServoCutoffBound of the target. If the axis reports the 0.05 that CSet writes
                // for the dual boards, that window is 50 units, far wider than the 0.002 step.
                while ((Math.Abs(Axis0.MPos - Axis0.TargetPos) > 1000 * Axis0.ServoCutoffBound) && cnt != 0)
                {
                    cnt--;
                    Thread.Sleep(1);
                }
		        Vars["Progress"].Value[0]= 66.0;
                // The distance is tested again because cnt can reach 0 on the same poll in which
                // the axis arrives. Only a timeout with the axis still outside the window counts
                // as a failure, and that failure ends the oscillation early.
                if(cnt == 0 && Math.Abs(Axis0.MPos - Axis0.TargetPos)> 1000*Axis0.ServoCutoffBound)
                {
                    Error("Commanded position didnt get achieved!");
                    break;
                }
            }
            #region Decrement Moves
            #endregion
			Vars["Progress"].Value[0]= 70.0;

	        Vars["Progress"].Value[0]= 77.0;
            #region Increment Moves
            #endregion
			Vars["Progress"].Value[0]= 80.0;
            
			Vars["Progress"].Value[0]= 90.0;

            // Second jog at the same speed with the second argument false; cnt gets a fresh
            // 2-second budget for motion to begin.
            Axis0.StartJog(400.0, false, true,false);
            cnt = 200;
            // From here on cmd_pos is only printed, so every log line shows 0 and not the target
            // actually sent.
            cmd_pos = 0;
			Vars["Progress"].Value[0]= 95.0;
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
		    Vars["Progress"].Value[0]= 100.0;
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
            else
            {
                // Repeats while the axis reports InMotion. Each pass aims the target at FPos and
                // allows about 10 ms to come within the window; a miss leaves through break.
                while(Axis0.InMotion)
                {
                    cnt = 10;
                    Console.Out.WriteLine("Command Position = " + cmd_pos.ToString());
                    Axis0.TargetPos = Axis0.FPos;
                    while ((Math.Abs(Axis0.MPos - Axis0.TargetPos) > 1000 * Axis0.ServoCutoffBound) && cnt != 0)
                    {
                        cnt--;
                        Thread.Sleep(1);
                    }
                    if(cnt == 0 && Math.Abs(Axis0.MPos - Axis0.TargetPos)> 1000*Axis0.ServoCutoffBound)
                    {
                        Error("Commanded position didnt get achieved!");
                        break;
                    }
                }
            }
            Console.Out.WriteLine("Done!");

        }
	/// <summary>
	/// Writes fixed axis settings into onmove according to the configured board. The board tests
	/// are separate ifs, not else-ifs, so when both a controller_id test and a controller_type test
	/// match, the later block overwrites the same object. When nothing matches, onmove keeps
	/// whatever values it already had.
	/// </summary>
	public void CSet()
	{
	 // onmove is created only once, from controller_axis_settings_type; every later call reuses
	 // that same object and overwrites it.
	 if (onmove == null)
     {
            onmove = (IAxisSettings)Activator.CreateInstance(controller_axis_settings_type);
     }
            // Each cast assumes the created object is this board's settings class; if it is not,
            // the cast throws InvalidCastException.
            if (controller_id == (int)common_global.controller_ids.PC104_DUAL_V5)  
	    {
                    	PC104_DUAL_V5_AxesSettings tmp = (PC104_DUAL_V5_AxesSettings)onmove; 
        
                     tmp.KillMode = 196609;
				    tmp.Frequency = 1000;
                     tmp.Leg = 0;
                     tmp.MaxAccel = 5000;
                     tmp.MaxCurrent = 10000;
                     tmp.MaxJerk = 40000000;
                     tmp.MaxVel = 40000;
                     tmp.MovingZone = 100;
                     tmp.MSBData = 0;
                     tmp.MSBID = 0;
                     tmp.MSBProfile = 0;
                     tmp.MSBReset = 0;
                     tmp.OverCurrent = 0.3;
                     tmp.OverCurrLimit = 5000;
                     tmp.OvrCurrTime = 5000;
                     tmp.OvrCurrTimeLmt = 50000;
                     tmp.OvrTemp = 0;
                     tmp.OvrTempLvl = 50;
                     tmp.PosLmt = 1000000;
                     tmp.Role = 0;
                     tmp.ServoCutoff = 0.005;
                     tmp.ServoCutoffBound = 0.05;
                     tmp.ServoCutoffTime = 300;
                     tmp.Sign = 1;
                     tmp.Stepped = 1;
                     tmp.StillZone = 200;
                     tmp.Timeout = 300;
                     tmp.TmpType = 102;
                     tmp.UseAbsEnc = 0;
                     tmp.UseAnalogForcedComm = 0;
                     tmp.UsePWMInput = 0;
                     tmp.UseWalking = 0;				 
	}		
        // Same values as the v5 block except MaxVel 30000 instead of 40000 and Stepped 0 instead
        // of 1.
        if (controller_id == (int)common_global.controller_ids.PC104_DUAL_V4)  
	    {
                    	PC104_DUAL_V4_AxesSettings tmp = (PC104_DUAL_V4_AxesSettings)onmove; 
        
                     tmp.KillMode = 196609;
				    tmp.Frequency = 1000;
                     tmp.Leg = 0;
                     tmp.MaxAccel = 5000;
                     tmp.MaxCurrent = 10000;
                     tmp.MaxJerk = 40000000;
                     tmp.MaxVel = 30000;
                     tmp.MovingZone = 100;
                     tmp.MSBData = 0;
                     tmp.MSBID = 0;
                     tmp.MSBProfile = 0;
                     tmp.MSBReset = 0;
                     tmp.OverCurrent = 0.3;
                     tmp.OverCurrLimit = 5000;
                     tmp.OvrCurrTime = 5000;
                     tmp.OvrCurrTimeLmt = 50000;
                     tmp.OvrTemp = 0;
                     tmp.OvrTempLvl = 50;
                     tmp.PosLmt = 1000000;
                     tmp.Role = 0;
                     tmp.ServoCutoff = 0.005;
                     tmp.ServoCutoffBound = 0.05;
                     tmp.ServoCutoffTime = 300;
                     tmp.Sign = 1;
                     tmp.Stepped = 0;
                     tmp.StillZone = 200;
                     tmp.Timeout = 300;
                     tmp.TmpType = 102;
                     tmp.UseAbsEnc = 0;
                     tmp.UseAnalogForcedComm = 0;
                     tmp.UsePWMInput = 0;
                     tmp.UseWalking = 0;				 
	}		
        // Plus boards use a settings class with different fields, for example CutoffBound and
        // PosLimit in place of ServoCutoffBound and PosLmt.
        if (controller_id == (int)common_global.controller_ids.PC104_PLUS)  
	    {
                    	PC104_PLUS_AxesSettings tmp = (PC104_PLUS_AxesSettings)onmove; 
        
                     tmp.CutoffBound = 0.1;
                     tmp.CutoffCmd = 0;
                     tmp.CutoffTime = 300;
                     tmp.Frequency = 1000;
                     tmp.Inhibit = 0;
                     tmp.KillMode = 196608;
                     tmp.Leg = 0;
                     tmp.MaxAccel = 1000;
                     tmp.MaxCurrent = 10000;
                     tmp.MaxJerk = 40000000;
                     tmp.MaxVel = 1500;
                     tmp.MovingZone = 100;
                     tmp.OverCurrent = 0;
                     tmp.PosLimit = 1000000;
                     tmp.StillZone = 200;
                     tmp.Timeout = 300;
                     tmp.TmpType = 102;
                     tmp.UseAuxAsDriv = 0;
                     tmp.UseEnc = 0;
				 
	}		
        // This test uses controller_type rather than controller_id, so it can run after the
        // PC104_PLUS block above. It then changes CutoffTime from 300 to 100 and replaces
        // KillMode.
        if (controller_type == SKCL.IPMC.HW.PC104PLUS)  
	    {
                    PC104_PLUS_AxesSettings tmp = (PC104_PLUS_AxesSettings)onmove; 
        
                     tmp.CutoffBound = 0.1;
                     tmp.CutoffCmd = 0;
                     tmp.CutoffTime = 100;
                     tmp.Frequency = 1000; //May not be supported 
                     tmp.Inhibit = 0;
                     tmp.KillMode = 65535;
                     tmp.Leg = 0;
                     tmp.MaxAccel = 1000;
                     tmp.MaxCurrent = 10000;
                     tmp.MaxJerk = 40000000; //May not be supported
                     tmp.MaxVel = 1500;
                     tmp.MovingZone = 100;
                     tmp.OverCurrent = 0;
                     tmp.PosLimit = 1000000;
                     tmp.StillZone = 200;
                     tmp.Timeout = 300;
                     tmp.TmpType = 102;
                     tmp.UseAuxAsDriv = 0;
                     tmp.UseEnc = 0;
	}		
        // PC104EX is cast to PC104PLUS_AXES_COMMON_SETTINGS, which has two extra fields,
        // UseAnalogForcedComm and PWMInput, both set to 0 here.
        if (controller_type == SKCL.IPMC.HW.PC104EX)  
	    {
                    PC104PLUS_AXES_COMMON_SETTINGS tmp = (PC104PLUS_AXES_COMMON_SETTINGS)onmove; 
        
                     tmp.CutoffBound = 0.1;
                     tmp.CutoffCmd = 0;
                     tmp.CutoffTime = 100;
                     tmp.Frequency = 1000; //May not be supported 
                     tmp.Inhibit = 0;
                     tmp.KillMode = 65535;
                     tmp.Leg = 0;
                     tmp.MaxAccel = 1000;
                     tmp.MaxCurrent = 10000;
                     tmp.MaxJerk = 40000000; //May not be supported
                     tmp.MaxVel = 1500;
                     tmp.MovingZone = 100;
                     tmp.OverCurrent = 0;
                     tmp.PosLimit = 1000000;
                     tmp.StillZone = 200;
                     tmp.Timeout = 300;
                     tmp.TmpType = 102;
                     tmp.UseAuxAsDriv = 0;
                     tmp.UseEnc = 0;
                     tmp.UseAnalogForcedComm = 0; //Default value
                     tmp.PWMInput = 0; 
		}
	}
    }
}
