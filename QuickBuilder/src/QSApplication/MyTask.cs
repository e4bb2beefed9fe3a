/*
 * Powers up axis 0, then runs two jogs in turn, following each until the axis stops, and reports
 * stages through Vars["Progress"]. CSet fills the shared onmove object for the configured board,
 * and Execute hands it to the axis before starting the controller. After setup and checks, the
 * first jog is followed by a loop that keeps setting the target to FPos and waits briefly for the
 * axis to settle. That loop is then repeated for a second jog with the second argument false.
 */
#define __MYTASK__
using System;
using SKCL;
using System.Threading;
using Ipmc = SIPMC.PC104_Dual_v4;


namespace QSApplication
{
    /// <summary>
    /// CustomTask: Example task that moves the 0 axis in a triangular motion
    /// by adjusting its goal position on the fly.
    /// </summary>
    public class MyTask:TaskControlBlock
    {
        /// <summary>This is the main funciton for the test1 task.</summary>
        public override void Execute()
        {
			// Progress goes 0, 10, 15, 20, 30, 50, 100 as the stages below complete.
			Vars["Progress"].Value[0]= 0.0;
			
            Ipmc ipmc = IPMC;
            IIPMCAxis Axis0 = ipmc.Axes[0];
            // CSet creates onmove on first use, so it must run before onmove is assigned to the
            // axis.
            CSet();
            Axis0.Settings =  onmove;
            int cnt = 0;
            double cmd_pos = 0;

            // The controller is started before the position is zeroed and the mode is set.
            ipmc.Start();
            // Zeroing MPos makes the current position the reference for every distance measured
            // later.
            Axis0.MPos = 0; 
			Vars["Progress"].Value[0]= 10.0;
            Axis0.TargetPos = 0;
            // Free-move mode, a cleared external-signal action and Master −1 are all set before
            // the drive is enabled and energized.
            Axis0.Mode=(int)PlusContouring.PositionMode.FreeMove;
            Axis0.ExtSigAction=(int)PlusContouring.ExtSigTypes.Clear;
            Axis0.Master=-1;
            //enable and energize
            Axis0.DriveEnabled = true;
            Axis0.DriveEnergized = true;
      
            // Stop leaves the axis idle in the configured mode, so each jog below starts from
            // rest.
            Axis0.Stop();
            // DriveEnergized is read back after Stop to confirm that the earlier request was
            // applied.
            if (!Axis0.DriveEnergized)
            {
                Error("Axis didnt get energized!");
            }

    	    Vars["Progress"].Value[0]= 15.0;
            // The client counter is set to 5, 5 before the ownership check and the pause.
            SetClientCounter(5 , 5);
			// is_iaxis_good(0) must hold for this task to move axis 0; otherwise Error is called.
			if(!is_iaxis_good(0))
			{
				Error("ERROR: Main task cannot move axis(0) because it has been taken from me Main. I COnnot run.");
			}
            Vars["Progress"].Value[0]= 20.0;
            // A fixed 3-second pause before the first jog.
            Thread.Sleep(3000); //wait a few seconds to get motor moving
            #region Decrement Moves
            // First jog at 400.0 with the second argument true.
            Axis0.StartJog(400.0, true, true, false);
            // Motion has to begin within 200 polls of 10 ms, at least about 2 seconds.
            cnt = 200;
            // cmd_pos is only printed in the loop below and is never sent to the axis, so every
            // log line reads −10.
            cmd_pos = -10;
            // Polls until InMotion is reported or cnt runs out; a zero counter afterwards is read
            // as a timeout.
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
			Vars["Progress"].Value[0]= 30.0;
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
            else
            {
                // Follows the jog for as long as the axis reports InMotion.
                while(Axis0.InMotion)
                {
                    cnt = 10;
                    Console.Out.WriteLine("Command Position = " + cmd_pos.ToString());
                    // Setting the target to FPos each pass keeps the target where FPos currently
                    // is.
                    Axis0.TargetPos = Axis0.FPos;
                    // Waits up to 10 polls of 1 ms for MPos to come within 1000 × ServoCutoffBound
                    // of the target, 50 units if the axis reports the 0.05 set in CSet.
                    while ((Math.Abs(Axis0.MPos - Axis0.TargetPos) > 1000 * Axis0.ServoCutoffBound) && cnt != 0)
                    {
                        cnt--;
                        Thread.Sleep(1);
                    }
                    // The distance is re-tested so that arriving on the last poll is not counted
                    // as a failure; a real miss leaves the loop through break.
                    if(cnt == 0 && Math.Abs(Axis0.MPos - Axis0.TargetPos)> 1000*Axis0.ServoCutoffBound)
                    {
                        Error("Commanded position didnt get achieved!");
                        break;
                    }
                }
            }


            #endregion

	        // Halfway mark, reached after the first jog stops or its wait fails.
	        Vars["Progress"].Value[0]= 50.0;

            #region Increment Moves
            // Second jog at the same speed with the second argument false; it reuses the same
            // wait-then-follow pattern with fresh counters.
            Axis0.StartJog(400.0, false, true,false);
            cnt = 200;
            cmd_pos = -10;
            while (!Axis0.InMotion && cnt!=0)
            {
                cnt--;
                Thread.Sleep(10);
            }
            if(cnt == 0)
            {
                Error("Timeout waiting for axis to come in motion!");
            }
            else
            {
                // Same follow loop as above: re-aim at FPos, wait about 10 ms, and break on a
                // miss.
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
            

			// Progress reaches 100 whether the jogs ended normally or through a reported error, if
			// Error returns.
			Vars["Progress"].Value[0]= 100.0;

            Console.Out.WriteLine("Done!");

        }
	/// <summary>
	/// Writes fixed settings into onmove for the configured board. The if blocks are independent,
	/// so matches on both controller_id and controller_type are applied in order to the same
	/// object; with no match, onmove is left unchanged.
	/// </summary>
	public void CSet()
	{
	 // onmove is created once, from controller_axis_settings_type, and later calls overwrite that
	 // same instance.
	 if (onmove == null)
     {
            onmove = (IAxisSettings)Activator.CreateInstance(controller_axis_settings_type);
     }
            // Each cast requires that the created object be this board's settings class; otherwise
            // InvalidCastException is thrown.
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
        // Plus boards use a separate settings class with fields such as CutoffBound and PosLimit.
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
        // Keyed on controller_type, so it can follow the PC104_PLUS block and overwrite its
        // CutoffTime 300 with 100 and its KillMode 65536 with 65535.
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
        // The PC104EX settings class adds UseAnalogForcedComm and PWMInput, which are zeroed here.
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
