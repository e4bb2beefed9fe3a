/*
 * Runs a motion test on axis 0 and publishes its stage in Vars["Progress"]. CSet prepares the
 * shared onmove settings object for the configured board, and Execute assigns it to the axis
 * before any motion. A jog is started and the target is stepped back and forth four thousand
 * times; during each wait, Progress shows a value derived from the axis position. A final jog is
 * then followed by re-aiming the target at FPos until the axis stops.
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
        /// <summary>This is the main funciton for the test3 task.</summary>
        public override void Execute()
        {
			// Progress is raised to fixed stage values below, except inside the oscillation, where
			// it briefly carries a position-based value.
			Vars["Progress"].Value[0]= 0.0;
			
            Ipmc ipmc = IPMC;
            IIPMCAxis Axis0 = ipmc.Axes[0];

            // This has to precede the settings assignment, since onmove can be null until CSet
            // creates it.
            CSet();
            Axis0.Settings =  onmove;
            int cnt = 0;
            double cmd_pos = 0;
	    Vars["Progress"].Value[0]= 35.0;
            // Jog at 400.0 with the second argument true; the closing jog uses false in that
            // position.
            Axis0.StartJog(400.0, true , true, false);
            // Motion must begin within 200 polls at 10 ms each, at least about 2 seconds.
            cnt = 200;
            // Even passes subtract 0.02 and odd passes add it back, so the target alternates
            // between 0.38 and 0.40.
            cmd_pos = 0.40;
			Vars["Progress"].Value[0]= 40.0;
            // Stops polling as soon as InMotion is reported or the budget runs out.
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
            // A zero counter is taken as a timeout, even if motion started during the last sleep.
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
			Vars["Progress"].Value[0]= 45.0;
            // Four thousand steps; cnt is reset to 50 at the top of each, giving about 50 ms of
            // settling per step.
            for(int i = 0; i < 4000; i++)
            {
	            double Prog;
                cnt = 50;
                if(i%2 == 0)
                    cmd_pos -= 0.02; //400 inches/s
                else
                    cmd_pos += 0.02; //400 inches/s
            	// Prog = 3.0 − (3/45)·|MPos|, and the assignment inside the condition caps it at
            	// 0.5. For example, MPos 0 gives 3.0, which is capped to 0.5; MPos 40 gives about
            	// 0.33; past 45 in either direction it goes negative. Below |MPos| 37.5 the cap
            	// always applies.
            	if( 0.5<(Prog=3.0 -(3.0/45.0)*Math.Abs(Axis0.MPos))) Prog=0.5;
		        // Progress holds Prog only until the settle wait ends, because 66.0 replaces it
		        // right after.
		        Vars["Progress"].Value[0]= Prog;
                Console.Out.WriteLine("Command Position = " + cmd_pos.ToString());
                // The new target is the only motion command in the loop; the jog keeps running
                // underneath it.
                Axis0.TargetPos = cmd_pos;
                // Settled means MPos is within 1000 × ServoCutoffBound of the target. If the axis
                // reports the 0.05 set by CSet for the dual boards, that window is 50 units, much
                // wider than the 0.02 step.
                while ((Math.Abs(Axis0.MPos - Axis0.TargetPos) > 1000 * Axis0.ServoCutoffBound) && cnt != 0)
                {
                    cnt--;
                    Thread.Sleep(1);
                }
		        Vars["Progress"].Value[0]= 66.0;
                // The distance is checked again so that a step whose last poll both used up cnt
                // and arrived is not counted as failed. A real miss stops the oscillation.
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

            // Second jog with the second argument false; cnt is reset so this jog gets its own
            // 2-second budget.
            Axis0.StartJog(400.0, false, true,false);
            cnt = 200;
            // From here cmd_pos is only logged, so every log line reads 0 regardless of the target
            // written.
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
                // Each pass sets the target to FPos and allows about 10 ms for MPos to come within
                // the window; the loop ends when motion stops or through break on a miss.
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
	/// Fills onmove with fixed settings for the configured board. The tests are independent ifs, so
	/// a controller_id match and a controller_type match can both write to the same object, and the
	/// later one wins for shared fields. If no test matches, the object is left as it was.
	/// </summary>
	public void CSet()
	{
	 // Created only on first use, from controller_axis_settings_type; later calls overwrite the
	 // same instance.
	 if (onmove == null)
     {
            onmove = (IAxisSettings)Activator.CreateInstance(controller_axis_settings_type);
     }
            // The cast throws InvalidCastException if the created object is not this board's
            // settings class.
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
        // Same values as the v5 block except MaxVel 30000 and Stepped 0.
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
        // Plus boards have their own field set, for example CutoffBound and PosLimit rather than
        // ServoCutoffBound and PosLmt.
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
        // This matches on controller_type, so it can follow the PC104_PLUS block and overwrite its
        // CutoffTime of 300 with 100, along with KillMode.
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
        // The PC104EX settings class also exposes UseAnalogForcedComm and PWMInput, both written
        // as 0.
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
