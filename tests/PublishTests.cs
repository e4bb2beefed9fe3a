using System;
using System.IO;
using System.Linq;
using Infragistics.Win.UltraWinTree;
using QuickBuilder;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using QuickBuilder.Util;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A controller stand-in of their own: a published program replaces the symbol table that the
	/// "controller" collection's tests read.
	/// </summary>
	[CollectionDefinition("publish")]
	public class PublishCollection : ICollectionFixture<ControllerStandIn>
	{
	}

	[Collection("publish")]
	public class PublishTests
	{
		readonly ControllerStandIn controller;

		public PublishTests(ControllerStandIn controller)
		{
			this.controller = controller;
		}

		/// <summary>
		/// What the controller's command line answers to a command.
		/// </summary>
		internal static string Ask(string command)
		{
			ScriptingTelnet tel = LoggedIn();
			tel.SendText(command);
			tel.WaitForText("CTC 5300> ");
			tel.Disconnect();
			// Takes the text between the command's echo and the following CRLF; an empty reply
			// such as the answer to 'get breakpoints' gives an empty string.
			return tel.FindStringBetween(command + "\r\n", "\r\n", null);
		}

		/// <summary>
		/// A session on the controller's command line, logged in and at its prompt.
		/// </summary>
		static ScriptingTelnet LoggedIn()
		{
			ScriptingTelnet tel = new ScriptingTelnet(ControllerStandIn.Host, 23, 5000);
			Assert.True(tel.Connect());
			tel.WaitForText("Login:  ");
			tel.SendAndWait("admin", "Password:  ");
			// The password prompt is answered with an empty line.
			tel.SendText("");
			tel.WaitForText("CTC 5300> ");
			return tel;
		}

		[Fact]
		public void AReplyInBeforeTheWaitStartsIsReturned()
		{
			ScriptingTelnet tel = LoggedIn();
			tel.SendText("get status");
			// The sleep lets the reply arrive before WaitForText starts; with true it returns the
			// text it read, which must still hold the reply.
			System.Threading.Thread.Sleep(300);
			Assert.Contains("Program Status = ", tel.WaitForText("CTC 5300> ", true));
			tel.Disconnect();
		}

		[Fact]
		public void PublishSendsTheProgramAndRunsIt()
		{
			QBMain m = MainWindowTests.Fresh();
			UltraTreeNode press;
			string dir = TranslateTests.Translated(m, out press);
			Ui.Toolbar(m, "Publish and Run All");
			Assert.EndsWith("SUCCESS ['Press']:  Project downloaded and started @ Project", CodeTests.Errors());
			// The published files must arrive under _system byte for byte.
			Assert.Equal(File.ReadAllBytes(dir + "/Press/project.gz"), File.ReadAllBytes(controller.Root + "/_system/project.gz"));
			Assert.Equal(File.ReadAllBytes(dir + "/Press/project.sym"), File.ReadAllBytes(controller.Root + "/_system/project.sym"));
			Assert.Equal("SUCCESS:  Startup project - /_system/project.gz", Ask("get startup project"));
			Assert.Equal("Program Status = Running /_system/project.gz", Ask("get status"));
		}

		[Fact]
		public void VerifySaysWhetherTheControllerRunsTheProject()
		{
			QBMain m = QBMain.MainForm;
			ControllerResource press = ExplorerTests.Opened("Publish");
			MainWindowHost.Messages.Clear();
			Ui.RightClick(m, press, "Verify Project");
			Ui.Menu(m, "New", "Variable", "in Press");
			Ui.Type(m.resTree.SelectedNodes[0], "total");
			Ui.Toolbar(m, "Translate");
			Ui.RightClick(m, press, "Verify Project");
			// The first verify matches; after a new variable and a fresh translation the symbol
			// tables differ, and since the log was cleared it holds just these two messages.
			Assert.Equal(new[] { "Controller 'Press' runs the project translated here.", "Controller 'Press' does not run the project translated here (the symbol tables differ)." }, MainWindowHost.Messages);
		}
	}
}
