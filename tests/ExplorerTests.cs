using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.ProjectResources;
using Xunit;

namespace Tests
{
	[Collection("publish")]
	public class ExplorerTests
	{
		readonly ControllerStandIn controller;

		public ExplorerTests(ControllerStandIn controller)
		{
			this.controller = controller;
		}

		/// <summary>
		/// Lets the window's queued work (connect, list, commands) finish.
		/// </summary>
		internal static void Settle(Form f)
		{
			CTCThreadLib.Threading.WorkQueue work = QuickScopeTests.Get<CTCThreadLib.Threading.WorkQueue>(f, "work");
			// Polls at most 400 times, 25 ms apart, so it gives up silently after about 10 s. It
			// always polls at least 4 times (100 ms), even if the queue starts empty, so that work
			// a click queues a little later is still seen. For example, a queue that empties on
			// the tenth pass stops the loop there.
			for (int i = 0; i < 400 && (work.Count > 0 || i < 4); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(25);
			}
		}

		static void Click(Form f, string button)
		{
			// Focus moves to the button before PerformClick, as it would for a user's click;
			// Settle then waits for the work the click started.
			QuickScopeTests.Get<Control>(f, button).Focus();
			((IButtonControl)QuickScopeTests.Get<Control>(f, button)).PerformClick();
			Settle(f);
		}

		/// <summary>
		/// A translated project's controller after the items of its right-click menu.
		/// </summary>
		internal static ControllerResource Opened(params string[] items)
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press;
			// Translated hands back the project's controller node in press; the node itself is the
			// ControllerResource that owns the explorer windows.
			TranslateTests.Translated(m, out press);
			foreach (string item in items)
				Ui.RightClick(m, press, item);
			return (ControllerResource)press;
		}

		[Fact]
		public void ControllerExplorerListsUploadsAndDeletes()
		{
			ControllerResource press = Opened("Publish", "Controller Explorer");
			Form ce = press.ceWindow;
			Settle(ce);
			UltraTree tree = QuickScopeTests.Get<UltraTree>(ce, "tree");
			Assert.Equal("Controller[_system[files[foe],project (cached)[_version.ver,V0.000],project.sym],ramdisk]", Ui.Tree(tree.Nodes[0]));
			// The second child of _system, "project (cached)"; it is expected to be drawn in bold.
			UltraTreeNode project = tree.Nodes[0].Nodes[0].Nodes[1];
			Assert.Equal(Infragistics.Win.DefaultableBoolean.True, project.Override.NodeAppearance.FontData.Bold);
			// Copy to... puts the project's archive into the folder the folder browser gives
			string copies = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(copies);
			project.Selected = true;
			MainWindowHost.Answers.Enqueue(copies);
			Click(ce, "copyToButton");
			Assert.Equal(File.ReadAllBytes(controller.Root + "/_system/project.gz"), File.ReadAllBytes(copies + "/project.gz"));

			// a file and a hidden folder dragged onto the ram disk are sent there; Delete takes the file away again
			string file = Path.Combine(Path.GetTempPath(), "recipe.txt");
			File.WriteAllText(file, "speed 12");
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), ".recipes");
			Directory.CreateDirectory(folder);
			File.WriteAllText(folder + "/a.txt", "speed 13");
			UltraTreeNode ramdisk = tree.Nodes[0].Nodes[1];
			// EnsureVisible and DoEvents come first so that Bounds gives the node's laid-out
			// position. The drop point is 5 px inside its left edge, halfway down.
			ramdisk.EnsureVisible();
			Application.DoEvents();
			System.Drawing.Rectangle r = ramdisk.Bounds;
			Ui.Drop(tree, new DataObject(DataFormats.FileDrop, new[] { file, folder }), tree.PointToScreen(new System.Drawing.Point(r.X + 5, r.Y + r.Height / 2)));
			Settle(ce);
			Assert.Equal("speed 12", File.ReadAllText(controller.Root + "/ramdisk/recipe.txt"));
			Assert.Equal("speed 13", File.ReadAllText(controller.Root + "/ramdisk/.recipes/a.txt"));
			tree.Nodes[0].Nodes[1].Nodes.Cast<UltraTreeNode>().Single(n => n.Text == "recipe.txt").Selected = true;
			// "Yes" answers the delete confirmation.
			MainWindowHost.Answers.Enqueue("Yes");
			Click(ce, "deleteButton");
			Assert.False(File.Exists(controller.Root + "/ramdisk/recipe.txt"));
			// The tooltip is "ramdisk", a carriage return, then the free and total sizes; the
			// total must not be zero.
			Assert.Matches(@"^ramdisk\r\d+kb of [1-9]\d*kb total$", ((QuickBuilder.Project.CENode)tree.Nodes[0].Nodes[1]).ToolTipText);

			// the command-line step of a refresh fails (the controller answers as the other target): Refresh stays usable and reconnects
			ControllerResource.compilerTypes compiler = press.Compiler;
			press.Compiler = ControllerResource.compilerTypes.PC_Realtime;
			ToolStripItem refresh = QuickScopeTests.Get<ToolStripItem>(ce, "refreshButton");
			refresh.PerformClick();
			Settle(ce);
			Assert.Equal("Wrong Compiler Setting for device", QuickScopeTests.Get<ToolStripItem>(ce, "statusText").Text);
			Assert.True(refresh.Enabled);
			// The original setting is put back so that the second refresh must reconnect and
			// re-enable the tree.
			press.Compiler = compiler;
			refresh.PerformClick();
			Settle(ce);
			Assert.Equal("Connected", QuickScopeTests.Get<ToolStripItem>(ce, "statusText").Text);
			Assert.True(tree.Enabled);
			Ui.Menu(ce, "File", "Exit");
			Assert.False(ce.Visible);
		}

		[Fact]
		public void BacnetExplorerUpdatesAPresentValueAndReadsItBack()
		{
			Form be = Opened("BACnet Explorer").beWindow;
			UltraTree tree = QuickScopeTests.Get<UltraTree>(be, "tree");
			Assert.Equal("Press[(device, 1234) Boiler Plant[(analog-value, 1) Supply Temp,(binary-value, 1) Pump Enable],(device, 5678) Air Handler[(analog-value, 3) Room Temp]]", Ui.Tree(tree.Nodes[0]));
			tree.Nodes[0].Nodes[0].Nodes[0].Selected = true;
			// The dialog the button opens has exactly one text box; 80 is typed into it and OK is
			// pressed.
			MainWindowHost.Dialogs.Enqueue(f =>
			{
				Ui.All(f).OfType<TextBox>().Single().Text = "80";
				Ui.All(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			});
			Click(be, "updateValueButton");
			Assert.Equal("Present value updated.", QuickScopeTests.Get<ToolStripItem>(be, "statusWindow").Text);
			Assert.Equal("SUCCESS: 80", PublishTests.Ask("get bacnet data Boiler Plant, 1234, Supply Temp, 1, 2, 85"));
			// the device changes it; Refresh Present Value shows the new value
			PublishTests.Ask("set bacnet data Boiler Plant, 1234, Supply Temp, 1, 2, 85, \"81\"");
			Click(be, "refreshValueButton");
			// The refreshed value is read from the object shown in the property grid.
			QuickBuilder.Project.CustomClass shown = (QuickBuilder.Project.CustomClass)((PropertyGrid)QuickScopeTests.Get<Control>(be, "props")).SelectedObject;
			Assert.Equal("81", shown.Cast<QuickBuilder.Project.CustomProperty>().Single(p => p.Name == "present-value").Value);
		}

		[Fact]
		public void EtherCatExplorerBuildsItsTreeAndRestartsTheNetwork()
		{
			Form ec = Opened("EtherCAT Explorer").ecWindow;
			Assert.Equal("Press[Module #1, Slot 1, CTC EtherCAT Master, 2 slaves[Slave 1 [Axis 1], CTC, Servo Drive, AX5000,"
				+ "Slave 2 [Alias 2], Beckhoff, Digital IO, EL2008[DIN    8,DOUT 8,REGR   3[INTEGERS[100,101],FLOATS[200]],REGW   2[DOUBLES[300,301]]],"
				+ "Virtual [Axis 2], CTC, Servo Drive, VIRTUAL]]", Ui.Tree(QuickScopeTests.Get<UltraTree>(ec, "tree").Nodes[0]));
			// "Yes" confirms the network restart.
			MainWindowHost.Answers.Enqueue("Yes");
			Click(ec, "restartNetworkButton");
			Assert.Equal("SUCCESS:  EtherCAT network restarted in slot 1", QuickScopeTests.Get<ToolStripItem>(ec, "statusWindow").Text);
			Click(ec, "refreshMessages_button");
			Assert.Equal("Slot 1: network restarted", QuickScopeTests.Get<Control>(ec, "messages").Text.Trim());
		}

		[Fact]
		public void FoeSendsAFileToASlaveAndFetchesItBack()
		{
			ControllerResource press = Opened("EtherCAT Explorer");
			File.WriteAllText(controller.Root + "/_system/files/foe/drive.xml", "<drive/>");
			QuickScopeTests.Get<UltraTree>(press.ecWindow, "tree").Nodes[0].Nodes[0].Nodes[0].Selected = true;
			Click(press.ecWindow, "FOE_Transfer_button");
			// FOE Transfer opens its tree in the same ceWindow field that the Controller Explorer
			// uses.
			Form foe = press.ceWindow;
			Settle(foe);
			// The path runs Controller, _system, files, foe.
			UltraTreeNode folder = QuickScopeTests.Get<UltraTree>(foe, "tree").Nodes[0].Nodes[0].Nodes[0].Nodes[0];
			Assert.Equal("foe[drive.xml]", Ui.Tree(folder));
			folder.Nodes[0].Selected = true;
			MainWindowHost.Answers.Enqueue("Yes");
			Click(foe, "FOE_Transfer_button");
			// 8 bytes is the length of "<drive/>".
			Assert.Equal("FOE transfer successful. File size = 8 bytes.", QuickScopeTests.Get<ToolStripItem>(foe, "statusText").Text);
			// the folder's upload asks for the names; the slave's file comes back beside the other
			folder.Selected = true;
			// OK keeps the names the dialog offers; the file fetched from the slave comes back as
			// driveconfig.xml.
			MainWindowHost.Dialogs.Enqueue(f => Ui.All(f).OfType<Button>().First(b => b.Text.Contains("OK")).PerformClick());
			MainWindowHost.Answers.Enqueue("Yes");
			Click(foe, "FOE_Transfer_button");
			Assert.Equal("foe[drive.xml,driveconfig.xml]", Ui.Tree(folder));
			Assert.Equal("<drive/>", File.ReadAllText(controller.Root + "/_system/files/foe/driveconfig.xml"));
		}

		[Fact]
		public void EtherCatUserOptionsAreUpdatedAndTheLicenceIsRead()
		{
			ControllerResource press = Opened("EtherCAT Explorer");
			Form ec = press.ecWindow;
			Click(ec, "user_option_button");
			Form options = press.userWindow;
			QuickScopeTests.Get<Control>(options, "PDOTimeout_textBox").Text = "500";
			MainWindowHost.Answers.Enqueue("Yes");
			Click(options, "Update_button");
			Assert.Equal("User Options update succeeded, reboot required.", QuickScopeTests.Get<Control>(options, "Status_textBox").Text);
			// The box is emptied so that only Refresh can bring 500 back.
			QuickScopeTests.Get<Control>(options, "PDOTimeout_textBox").Text = "";
			Click(options, "Refresh_button");
			Assert.Equal("500", QuickScopeTests.Get<Control>(options, "PDOTimeout_textBox").Text);
			Assert.StartsWith("SUCCESS:  User Options = 0, 500, ", PublishTests.Ask("get ethercat user options slot 1"));

			Click(ec, "license_button");
			Form licence = press.lcWindow;
			// The window fills these fields when it opens; no refresh button is pressed first.
			Assert.Equal(new[] { "00.11.22.33.44.55", "2", "16", "16", "4", "2", "1", "IO License information refreshed." },
				new[] { "MAC_textBox", "Drives_textbox", "DIN_textbox", "DOUT_textbox", "AIN_textbox", "AOUT_textbox", "Option_textBox", "Status_textBox" }.Select(b => QuickScopeTests.Get<Control>(licence, b).Text));
			// a key that is not the module's is refused
			QuickScopeTests.Get<Control>(licence, "License_textBox").Text = new string('A', 96);
			MainWindowHost.Answers.Enqueue("Yes");
			Click(licence, "Update_button");
			Assert.Equal("ERROR:  Invalid license key", QuickScopeTests.Get<Control>(licence, "Status_textBox").Text.Trim());
		}
	}
}
