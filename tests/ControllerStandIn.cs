using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LorriRio;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Starts the controller stand-in (stubs/controller) on 127.0.0.1 with a small symbol table.
	/// </summary>
	public class ControllerStandIn : IDisposable
	{
		public const string Host = "127.0.0.1";
		public readonly string SymbolFile = Path.GetTempFileName();
		/// <summary>
		/// The controller's disk (its FTP root).
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Process process;

		public ControllerStandIn()
		{
			BinaryConnection.discoveryAddress = Host;
			// Each line is number, property, flags and name, with the flags formed by OR-ing a
			// kind with a variant type; tests read symbols by position, so the order matters.
			File.WriteAllLines(SymbolFile, new[] {
				"1500,0," + (BinaryConnection.ISREGISTER | BinaryConnection.VARIANT_INTEGER) + ",speed",
				"3,2," + BinaryConnection.VARIANT_DOUBLE + ",tank.level",
				"0,75," + (BinaryConnection.ISAXISREG | BinaryConnection.VARIANT_INTEGER) + ",axis1.fault1",
				"2010,0," + (BinaryConnection.ISREGISTER | BinaryConnection.VARIANT_INTEGER) + ",start_button",
			});
			string exe = typeof(Controller.Controller).Assembly.Location;
			process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --symbols \"" + SymbolFile + "\" --root \"" + Root + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			process.StandardOutput.ReadLine();
		}

		public void Dispose()
		{
			// Kill does not wait for the process to end, so WaitForExit makes sure it has ended
			// before the symbol file is deleted.
			process.Kill();
			process.WaitForExit();
			File.Delete(SymbolFile);
		}
	}

	[CollectionDefinition("controller")]
	public class ControllerCollection : ICollectionFixture<ControllerStandIn>
	{
	}
}
