using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LorriRio;
using NPOI.HSSF.UserModel;
using PdfSharp.Pdf.IO;
using QuickScope;
using Xunit;

namespace Tests
{
	[Collection("controller")]
	public class QuickScopeTests
	{
		/// <summary>
		/// Includes non-public and static members, which both Get and Call depend on.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		readonly ControllerStandIn controller;
		readonly BinaryConnection link = BinaryConnection.getConnection(ControllerStandIn.Host);

		public QuickScopeTests(ControllerStandIn controller)
		{
			this.controller = controller;
		}

		internal static T Get<T>(object o, string name)
		{
			// Looks up a field, not a property, on the runtime type; an unknown name makes
			// GetValue run on null and throw.
			return (T)o.GetType().GetField(name, Any).GetValue(o);
		}

		internal static object Call(object o, string name, params object[] args)
		{
			// A Type argument calls a static method on it; any other object calls an instance
			// method on its runtime type.
			Type t = o as Type ?? o.GetType();
			return t.GetMethod(name, Any).Invoke(o is Type ? null : o, args);
		}

		internal static void PumpUntil(Func<bool> done)
		{
			Stopwatch w = Stopwatch.StartNew();
			// Polls every 10 ms while pumping events and stops after 15 s; the last Assert checks
			// done again, so a timeout fails the test instead of returning quietly.
			while (!done() && w.ElapsedMilliseconds < 15000)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Assert.True(done());
		}

		QBQuickScope OpenScope()
		{
			QBQuickScope scope = new QBQuickScope();
			scope.initialController = ControllerStandIn.Host;
			scope.Show();
			// 30 points keeps captures short; the tests below expect exactly 30 samples.
			Get<ToolStripTextBox>(scope, "textbox_PointsOverride").Text = "30";
			return scope;
		}

		static void Select(ComboBox cb, string name)
		{
			// Takes the first item whose text matches and throws if there is none.
			cb.SelectedItem = cb.Items.Cast<object>().First(i => i.ToString() == name);
		}

		static void Capture(QBQuickScope scope)
		{
			Call(scope, "captureButton_Click", null, EventArgs.Empty);
			PumpUntil(() => !Get<ToolStripItem>(scope, "stopButton").Enabled);
		}

		[Fact]
		public void ImmediateCaptureReturnsTheChosenChannels()
		{
			// As the asserts below show, 1500 feeds the speed channel (data[0]), the double write
			// feeds tank.level (data[5]), and 2001 and 1002 feed the first input and the second
			// output.
			link.put1(1500, 250);
			link.put1v(BinaryConnection.SPECIAL_QS4_OBJECT_REGISTER, BinaryConnection.VARIANT_DOUBLE, 3, 2, 1.25);
			link.put1(2001, 0);
			link.put1(1002, 1);
			using (QBQuickScope scope = OpenScope())
			{
				Select(Get<ComboBox>(scope, "leftcb1"), "speed");
				Select(Get<ComboBox>(scope, "rightcb2"), "tank.level");
				Capture(scope);
				Assert.StartsWith("30pts", Get<ToolStripStatusLabel>(scope, "statusText").Text);
				CaptureResults r = scope.capres;
				Assert.Equal(30, r.datalength);
				Assert.Equal(30, r.time.Length);
				Assert.Equal(0.29, r.time[29], 6);
				// Only the two chosen slots, 0 and 5, of the eight are marked available.
				Assert.Equal(new[] { true, false, false, false, false, true, false, false }, r.dataAvailable);
				Assert.All(r.data[0], v => Assert.Equal(250.0, v));
				Assert.All(r.data[5], v => Assert.Equal(1.25, v));
				Assert.All(r.ins[0], v => Assert.Equal(0, v));
				Assert.All(r.outs[1], v => Assert.Equal(1, v));
				Assert.Equal("speed", scope.legendNames[0]);
			}
		}

		[Fact]
		public void TriggeredCaptureWaitsForTheTrigger()
		{
			link.put1(2001, 0);
			using (QBQuickScope scope = OpenScope())
			{
				Get<ToolStripItem>(scope, "triggerModeButton").Text = "Triggered";
				Call(scope, "captureButton_Click", null, EventArgs.Empty);
				PumpUntil(() => Get<ToolStripStatusLabel>(scope, "statusText").Text == "Wait4Trig...");
				// While it waits, the scope has written 3 to 0x8CCC; setting 2001 to 1 then fires
				// the trigger.
				Assert.Equal(3, link.get1(0x8CCC));
				link.put1(2001, 1);
				PumpUntil(() => !Get<ToolStripItem>(scope, "stopButton").Enabled);
				Assert.Equal(30, scope.capres.datalength);
				Assert.All(scope.capres.ins[0], v => Assert.Equal(1, v));
				// No channel was chosen, so no data slot is available, yet the inputs still record
				// the trigger level.
				Assert.DoesNotContain(true, scope.capres.dataAvailable);
			}
		}

		[Fact]
		public void ChangedSymbolTableIsRefused()
		{
			using (QBQuickScope scope = OpenScope())
			{
				// Moving the symbol file's write time forward after the window opened makes
				// performCapture report GUIDMISMATCH.
				File.SetLastWriteTimeUtc(controller.SymbolFile, DateTime.UtcNow.AddMinutes(1));
				Type capture = typeof(QBQuickScope).Assembly.GetType("QuickScope.QuickScopeCapture");
				// performCapture is static on an internal class, so it is called through its Type.
				Assert.Equal(QBCaptureResult.GUIDMISMATCH, Call(capture, "performCapture", scope, 1));
			}
		}

		[Fact]
		public void CaptureIsSavedAsExcelAndPdf()
		{
			link.put1(1500, 7);
			string xls = Path.GetTempFileName() + ".xls", pdf = Path.GetTempFileName() + ".pdf";
			using (QBQuickScope scope = OpenScope())
			{
				Select(Get<ComboBox>(scope, "leftcb1"), "speed");
				Capture(scope);
				Call(scope, "saveToExcel", xls);
				using (FileStream f = File.OpenRead(xls))
				{
					var sheet = new HSSFWorkbook(f).GetSheetAt(0);
					Assert.Equal("time", sheet.GetRow(0).GetCell(0).StringCellValue);
					Assert.Equal("speed", sheet.GetRow(0).GetCell(1).StringCellValue);
					Assert.Equal(" start_button", sheet.GetRow(0).GetCell(2).StringCellValue);
					Assert.Equal(7.0, sheet.GetRow(30).GetCell(1).NumericCellValue);
					// Row 0 holds headers and the 30 points fill rows 1 to 30, so row 31 must be
					// absent.
					Assert.Null(sheet.GetRow(31));
				}
				Get<SaveFileDialog>(scope, "savePDF").FileName = pdf;
				Call(scope, "saveToPDF");
				Assert.Equal(1, PdfReader.Open(pdf, PdfDocumentOpenMode.Import).PageCount);
				Assert.True(Get<C1.Win.C1Chart.C1Chart>(scope, "log1").Visible);
			}
			File.Delete(xls);
			File.Delete(pdf);
		}
	}
}
