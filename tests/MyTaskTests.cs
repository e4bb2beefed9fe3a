/*
 * Runs the sample task program on a simulated board with console output captured, then checks the
 * printed progress steps, that no line starts with Error, and that the first axis has stopped.
 */
using System;
using System.IO;
using System.Linq;
using SIPMC;
using Xunit;

namespace Tests
{
	public class MyTaskTests
	{
		[Fact]
		public void SampleTaskReachesProgress100AndLeavesTheAxisStopped()
		{
			PC104_Dual_v4 board = new PC104_Dual_v4();
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				MyTaskRun.Program.Run(board);
			}
			finally
			{
				// Restored in finally so that a throwing run still hands the real console back to
				// later tests.
				Console.SetOut(console);
			}
			string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			Assert.Equal(new[] { "Progress 0", "Progress 10", "Progress 15", "Progress 20", "Progress 30", "Progress 50", "Progress 100" }, lines.Where(l => l.StartsWith("Progress")));
			Assert.DoesNotContain(lines, l => l.StartsWith("Error"));
			Assert.False(board.Axes[0].InMotion);
		}
	}
}
