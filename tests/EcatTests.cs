using System;
using System.IO;
using System.Linq;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A controller's ECAT Slave Mapping Utility and ECAT Slave ESI Creation.
	/// </summary>
	public class EcatTests
	{
		[Fact]
		public void TheSlaveUtilitiesOpenOnASavedProjectOnly()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Ui.RightClick(m, press, "ECAT Slave Mapping Utility");
			Assert.Equal("The EtherCAT slave utilities need a saved project.\nPlease save the project and try again.", MainWindowHost.Messages.Last());
			MainWindowHost.Answers.Enqueue(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qbp"));
			Ui.Menu(m, "File", "Save Project As...");
			Ui.RightClick(m, press, "ECAT Slave Mapping Utility");
			Ui.RightClick(m, press, "ECAT Slave ESI Creation");
			Form[] opened = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.StartsWith("ECAT")).ToArray();
			Assert.Equal(new[] { "ECATSlaveMapView", "ECATSlaveEsiCreation" }, opened.Select(f => f.GetType().Name));
			foreach (Form f in opened)
				f.Close();
		}
	}
}
