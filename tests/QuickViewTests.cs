using System;
using System.Linq;
using System.Windows.Forms;
using LorriRio;
using QuickScope;
using Xunit;

namespace Tests
{
	[Collection("controller")]
	public class QuickViewTests
	{
		readonly BinaryConnection link = BinaryConnection.getConnection(ControllerStandIn.Host);

		[Fact]
		public void WatchesWritesAndDecodesFaults()
		{
			link.put1(1500, 77);
			// Code 12 is written where axis1.fault1 is read, so its tooltip must decode as
			// MF_FOLLOWERR.
			link.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, BinaryConnection.VARIANT_INTEGER, 0, 75, 12);
			QBQuickView view = new QBQuickView();
			view.initialController = ControllerStandIn.Host;
			// A 50 ms refresh keeps the PumpUntil waits short.
			view.timerInterval = 50;
			view.Show();
			ListBox resList = QuickScopeTests.Get<ListBox>(view, "resList");
			ListView listView = QuickScopeTests.Get<ListView>(view, "listView");
			try
			{
				Assert.Equal("QuickView : " + ControllerStandIn.Host, view.Text);
				foreach (Symbol s in resList.Items.Cast<Symbol>().Where(s => s.Name == "speed" || s.Name == "axis1.fault1").ToList())
					resList.SelectedItems.Add(s);
				Func<string, ListViewItem> row = name => listView.Items.Cast<ListViewItem>().FirstOrDefault(i => i.SubItems[0].Text == name);
				// Waits until both rows exist and the fault value has arrived.
				QuickScopeTests.PumpUntil(() => row("speed") != null && row("axis1.fault1") != null && row("axis1.fault1").SubItems[1].Text == "12");
				Assert.Equal("77", row("speed").SubItems[1].Text);
				Assert.Equal("MF_FOLLOWERR (12) - Following error limit reached", row("axis1.fault1").ToolTipText);

				row("speed").Selected = true;
				QuickScopeTests.Get<ToolStripTextBox>(view, "editTB").Text = "88";
				QuickScopeTests.Call(view, "changeButton_Click", null, EventArgs.Empty);
				// The change button writes the register at once, while the list only shows the new
				// value after a later refresh.
				Assert.Equal(88, link.get1(1500));
				QuickScopeTests.PumpUntil(() => row("speed").SubItems[1].Text == "88");
			}
			finally
			{
				view.Close();
			}
		}
	}
}
