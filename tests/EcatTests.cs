using System;
using System.IO;
using System.Linq;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.ProjectResources;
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

		static Button Button(Form f, string text)
		{
			return Ui.All(f).OfType<Button>().Single(b => b.Text == text);
		}

		static Form Opened(string name)
		{
			return Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == name);
		}

		/// <summary>
		/// A variable that the EtherCAT master reads and writes, translated: its slave map becomes
		/// constants, and the ESI file and the list of maps are written and loaded again.
		/// </summary>
		[Fact]
		public void ASlaveMapBecomesConstantsAndAnEsiFileWhoseListReopens()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press = TranslateTests.Controller(m, "CTL-3 (programmable controller)", "Press", "count");
			Ui.Prop(m, press, "ECATMode", ControllerResource.ecatModeTypes.TwinCAT_QBMode);
			Ui.Prop(m, Ui.Nodes(press).First(n => n.Text == "count"), "EtherCAT_Slave", ResourceObjectNode.EtherCAT_SlaveEnum.Read_Write);
			string dir = TranslateTests.Translate(m);
			string map = Path.Combine(dir, "Press", "QB_ECAT_Slave.txt");

			Ui.RightClick(m, press, "ECAT Slave Mapping Utility");
			Form mapView = Opened("ECATSlaveMapView");
			MainWindowHost.Answers.Enqueue(map);
			Button(mapView, "Browse").PerformClick();
			Ui.All(mapView).OfType<TextBox>().Single(t => !t.ReadOnly).Text = "slave";
			MainWindowHost.Answers.Enqueue("Yes");
			Button(mapView, "Import Map").PerformClick();
			mapView.Close();
			Assert.Equal("Import complete, check the XVar project folder.", MainWindowHost.Messages.Last());
			Assert.Equal(new object[] { 1, 1 }, new[] { "slave_count_read", "slave_count_write" }.Select(n => QBProject.Instance.ResourceRoot.ResObjCollection.Cast<ResourceObjectNode>().Single(x => x.FriendlyName == n).XValue));

			Ui.RightClick(m, press, "ECAT Slave ESI Creation");
			Form esi = Opened("ECATSlaveEsiCreation");
			MainWindowHost.Answers.Enqueue(map);
			Button(esi, "Browse").PerformClick();
			MainWindowHost.Answers.Enqueue("Yes");
			Button(esi, "Add to ESI").PerformClick();
			Button(esi, "Create EtherCAT ESI File").PerformClick();
			Assert.StartsWith("New CTC5300_QB.xml created in folder: " + dir, MainWindowHost.Messages.Last());
			System.Xml.Linq.XElement modules = System.Xml.Linq.XDocument.Load(Path.Combine(dir, "CTC5300_QB.xml")).Descendants("Modules").Single();
			Assert.Equal(new[] { "count", "count" }, modules.Descendants("Entry").Select(e => e.Element("Name").Value));
			Assert.Equal(new[] { map + ": ModuleIdents from 2 to 2" }, File.ReadAllLines(Path.Combine(dir, "CTC5300_MapList.txt")));

			Ui.RightClick(m, press, "ECAT Slave ESI Creation");
			esi = Opened("ECATSlaveEsiCreation");
			MainWindowHost.Answers.Enqueue(Path.Combine(dir, "CTC5300_MapList.txt"));
			Button(esi, "Load List").PerformClick();
			Assert.Equal(map + ": ModuleIdents from 2 to 2", Ui.All(esi).OfType<ListView>().Single().Items.Cast<ListViewItem>().Single().Text);
			Assert.True(Button(esi, "Create EtherCAT ESI File").Enabled);
			esi.Close();
		}
	}
}
