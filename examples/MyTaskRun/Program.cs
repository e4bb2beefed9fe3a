// The runtime's part for the sample task QSApplication.MyTask: it hands the task a stand-in PC104
// dual board, runs Execute and prints each Progress value the task reports.
using System;
using QSApplication;
using SIPMC;
using SKCL;

namespace MyTaskRun
{
	public static class Program
	{
		public static void Main()
		{
			Run(new PC104_Dual_v4());
		}

		public static void Run(PC104_Dual_v4 board)
		{
			MyTask task = new MyTask();
			task.IPMC = board;
			task.controller_id = (int)common_global.controller_ids.PC104_DUAL_V4;
			task.controller_axis_settings_type = typeof(PC104_DUAL_V4_AxesSettings);
			task.Vars["Progress"] = new TaskVar();
			task.Vars["Progress"].Changed += (i, v) => Console.WriteLine("Progress " + v);
			task.Execute();
		}
	}
}
