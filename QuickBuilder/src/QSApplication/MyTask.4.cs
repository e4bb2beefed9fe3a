/*
 * Brings axis 0 up and then drives it back and forth between two fixed targets with no set end.
 * State is reported through several shared Vars: Activate, Progress, Vel, Acc, Dec and XEn.
 * Execute applies the onmove settings from CSet, enables, energizes and starts the controller,
 * zeroes the measured position, and sets the axis to free-move mode. It then checks ownership and
 * energizing, waits, jogs, and enters the open-ended stepping loop. Only after that loop breaks
 * does it run a final jog that re-aims the target at FPos until the axis stops.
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
        /// <summary>This is the main funciton for the henrytest task.</summary>
        public override void Execute()
        {
			// Activate is 0 while setup runs, is set to 1 once the controller is started, and goes
			// back to 0 at the very end.
			Vars["Activate"].Value[0]= 0.0;
			
            Ipmc ipmc = IPMC;
            IIPMCAxis Axis0 = ipmc.Axes[0];
            // CSet must come before the settings assignment, because it creates onmove when that
            // is still null.
            CSet();
            Axis0.Settings =  onmove;
            int cnt = 0;
            double cmd_pos = 0;

            //enable and energize
            Axis0.DriveEnabled = true;
            // The drive is enabled and energized before ipmc.Start, and the energized flag is read
            // back further down.
            Axis0.DriveEnergized = true;
            ipmc.Start();
            // Writing 0 to MPos makes the current position the origin for the ±2.4 targets used
            // later.
            Axis0.MPos = 0; 
			Vars["Progress"].Value[0]= 10.0;
			Vars["Activate"].Value[0]= 1.0;
            Axis0.TargetPos = 0;
            // Free-move mode, a cleared external-signal action and Master −1 are set before Stop,
            // so the axis is idle in this mode when the jog starts.
            Axis0.Mode=(int)PlusContouring.PositionMode.FreeMove;
            Axis0.ExtSigAction=(int)PlusContouring.ExtSigTypes.Clear;
            Axis0.Master=-1;
            Axis0.Stop();
			// is_iaxis_good(0) is checked after setup; a failure is reported through error.
			if(!is_iaxis_good(0))
			{
				error("ERROR: Main task cannot move axis(0) because it has been taken from me Main. I COnnot run.");
			}
            // DriveEnergized is read back to confirm that the request made above took effect.
            if (!Axis0.DriveEnergized)
            {
                Error("Axis didnt get energized!");
            }
    	    Vars["Progress"].Value[0]= 15.0;
            SetClientCounter(5 , 5);

            Vars["Progress"].Value[0]= 20.0;
            // A fixed 3-second pause before the first jog.
            Thread.Sleep(3000); //wait a few seconds to get motor moving
	// This jog runs at 100.0, a quarter of the 400.0 used by the closing jog.
	Axis0.StartJog(100.0, true , true, false);
            // Motion must begin within 200 polls of 10 ms, at least about 2 seconds.
            cnt = 200;
			Vars["Progress"].Value[0]= 30.0;
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
			Vars["Progress"].Value[0]= 40.0;
			// Vel, Acc and Dec are only published to Vars here; nothing in this method reads them
			// back.
			Vars["Vel"].Value[0]=100000;
            Vars["Acc"].Value[0]=100000;
			Vars["Dec"].Value[0]=100000;
       		Vars["XEn"].Value[0]= 50.0;
	    cnt=0;

            // The loop has no exit condition, so the break below is its only way out, and the code
            // after the loop runs only once a step has failed.
            for(int i = 0; ; i++)
            {
			
                cnt = 50;
                // Even passes aim at −2.44 and odd passes at 1.97, so each step asks for a move of
                // 4.41 units.
                if(i%2 == 0)
                    cmd_pos = -2.44; //400 inches/s
                else
                    cmd_pos = 1.97; //400 inches/s
                Console.Out.WriteLine("Command Position = " + cmd_pos.ToString());
                Axis0.TargetPos = cmd_pos;
		        // XEn is 80 while the axis is moving toward a target and 90 after the wait for
		        // that step ends.
		        Vars["XEn"].Value[0]= 80.0;
                // The wait ends when MPos is within 100 × ServoCutoffBound of the target, 5 units
                // if the axis reports 0.05, or after about 50 ms.
                while ((Math.Abs(Axis0.MPos - Axis0.TargetPos) > 100 * Axis0.ServoCutoffBound) && cnt != 0)
                {
		          
                    cnt--;
                    Thread.Sleep(1);
                }
		        Vars["XEn"].Value[0]= 90.0;
                // The failure test uses 1000 × ServoCutoffBound, 50 units at 0.05. A timed-out
                // step that stopped between 5 and 50 units away is therefore not a failure, and
                // the loop simply sends the next target.
                if(cnt == 0 && Math.Abs(Axis0.MPos - Axis0.TargetPos)> 1000*Axis0.ServoCutoffBound)
                {
                    Error("Commanded position didnt get achieved!");
                    break;
                }
            }
            #region Decrement Moves
            #endregion
			

	        Vars["Progress"].Value[0]= 93.0;
            #region Increment Moves
            #endregion
			
			Vars["Progress"].Value[0]= 95.0;

            #region Increment Moves
            // Closing jog at 400.0 with the second argument false, the opposite of the first jog.
            Axis0.StartJog(400.0, false, true,false);
            cnt = 200;
            // cmd_pos is only logged from here, so every line prints 0 rather than the target
            // sent.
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
                // Re-aims the target at FPos each pass and allows about 10 ms to settle; it leaves
                // when InMotion goes false or through break on a miss.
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
            #endregion
	     Vars["Progress"].Value[0]= 98.0;
	     // Activate is cleared before Progress reaches 100, so the final two writes run in this
	     // order.
	     Vars["Activate"].Value[0]= 0.0;
			Vars["Progress"].Value[0]= 100.0;
        }
	/// <summary>
	/// Fills onmove with fixed settings for the configured board through independent ifs. A
	/// controller_id match and a controller_type match can both apply, and the later block
	/// overwrites the shared fields.
	/// </summary>
	public void CSet()
	{
        	// onmove is made once, from controller_axis_settings_type, and reused on every later
        	// call.
        	if (onmove == null)
        	{
               		onmove = (IAxisSettings)Activator.CreateInstance(controller_axis_settings_type);
        	}
            	// The cast assumes the created object is this board's settings class; if not, it
            	// throws InvalidCastException.
            	if (controller_id == (int)common_global.controller_ids.PC104_DUAL_V5)  
	    	{
                    	PC104_DUAL_V5_AxesSettings tmp = (PC104_DUAL_V5_AxesSettings)onmove; 
        
                     	tmp.KillMode = 65537;
			tmp.Frequency = 1000;
                     	tmp.Leg = 0;
                     	tmp.MaxAccel = 50000;
                     	tmp.MaxCurrent = 10000;
                     	tmp.MaxJerk = 40000000;
                     	tmp.MaxVel = 80000;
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
       		if (controller_id == (int)common_global.controller_ids.PC104_DUAL_V4)  
	    	{
                    	PC104_DUAL_V4_AxesSettings tmp = (PC104_DUAL_V4_AxesSettings)onmove; 
        
                     	tmp.KillMode = 65537;
				    tmp.Frequency = 1000;
                     	tmp.Leg = 0;
                     	tmp.MaxAccel = 50000;
                     	tmp.MaxCurrent = 10000;
                     	tmp.MaxJerk = 40000000;
                     	tmp.MaxVel = 80000;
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
        // Plus boards use their own settings class, with fields such as CutoffBound and PosLimit.
        if (controller_id == (int)common_global.controller_ids.PC104_PLUS)  
	    {
                    	PC104_PLUS_AxesSettings tmp = (PC104_PLUS_AxesSettings)onmove; 
        
                     tmp.CutoffBound = 0.1;
                     tmp.CutoffCmd = 0;
                     tmp.CutoffTime = 300;
                     tmp.Frequency = 1000;
                     tmp.Inhibit = 0;
                     tmp.KillMode = 65536;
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
        // This matches on controller_type, so it can run after the PC104_PLUS block and replace
        // its CutoffTime 300 with 100 and its KillMode 65536 with 65535.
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
        // The PC104EX class also takes UseAnalogForcedComm and PWMInput, both set to 0.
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
