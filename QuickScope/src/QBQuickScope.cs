/*
 * Runs a capture window for one controller. It lists the controller's symbols in eight selectors
 * for a two-axis main chart and in eight combos for din/dout bit traces, starts a capture on a
 * pool thread and shows the result. CaptureCallback receives the outcome and hands it to one of
 * the process methods on the UI thread, which fill the charts from capres and set the status. The
 * small charts copy main's X scale, plot edges and A/B markers so all traces line up. A capture
 * can be saved as a spreadsheet or drawn into a PDF by a worker that borrows log1 and logcb1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorriRio;
using C1.C1Pdf;

using NUnit.Framework;

namespace QuickScope
{
	/// <summary>
	/// The NUnit tests build synthetic capture data and show the form modally, so they need an
	/// interactive desktop.
	/// </summary>
	[TestFixture]
	public class QBQuickScope : System.Windows.Forms.Form
	{
		/// <summary>
		/// Null until openConnectionTo succeeds, and null again after it fails. updateCombos checks
		/// it before every symbol-table call.
		/// </summary>
		public BinaryConnection con = null;

		/// <summary>
		/// Holds main as well as the eight logical charts, so most loops skip main by comparing
		/// against it.
		/// </summary>
		List<C1.Win.C1Chart.C1Chart> charts = new List<C1.Win.C1Chart.C1Chart>();
		/// <summary>
		/// Only combos whose names start with "log". Each one has its chart in Tag.
		/// </summary>
		List<ComboBox> logcombos = new List<ComboBox>();
		/// <summary>
		/// The last symbol table read, or an empty list after a read failure. Quick views receive
		/// it.
		/// </summary>
		List<Symbol> syms = null;

		QuickScopeCapture cap = new QuickScopeCapture();
		/// <summary>
		/// Filled slot by slot in captureButton_Click just before each capture.
		/// </summary>
		public CaptureSettings capset = new CaptureSettings();
		/// <summary>
		/// datalength 0 means no capture is shown. clearCharts sets it, and the log combo handler
		/// checks it.
		/// </summary>
		public CaptureResults capres = new CaptureResults();

		public string controllerAddress = null;
		/// <summary>
		/// Cleared when a capture starts and set by the stop button. The form itself is passed to
		/// the capture call.
		/// </summary>
		public bool abort = false;

		List<QBQuickView> views = new List<QBQuickView>();

		/// <summary>
		/// Set by clearAndLoadMainChart and read by main_MouseMove to choose which values to show.
		/// </summary>
		public bool hasY1 = false;
		public bool hasY2 = false;

		/// <summary>
		/// The controller tick in milliseconds, read on connect, or 0 when it could not be read.
		/// </summary>
		int gtick = 0;
		/// <summary>
		/// The number of named din/dout entries in one log combo. It sets the number of traces in
		/// the PDF, and a non-zero value at load marks a test run.
		/// </summary>
		int namedLogCharts = 0;

		/// <summary>
		/// One legend label per main-chart slot: slots 0..3 are the left selectors and 4..7 the
		/// right ones.
		/// </summary>
		public String[] legendNames = new String[8];
		/// <summary>
		/// The symbol-table identifier read by updateCombos, empty while not connected. Each quick
		/// view receives it.
		/// </summary>
		public String guid = "";

		/// <summary>
		/// When set before the form loads, Load connects to this address and hides the connect
		/// controls.
		/// </summary>
		public string initialController = null;

		/// <summary>
		/// The last X axis values seen by main_ChartChanged. A change in any of the five triggers a
		/// resync.
		/// </summary>
		private double _xmin;
		private double _xmax;
		private double _xorg;
		private double _xumaj;
		private double _xumin;

		/// <summary>
		/// The order matters: InitializeComponent creates the controls that initCharts collects,
		/// and adjustAxisPositions needs the collected charts. The wait cursor is reset in the
		/// Shown handler.
		/// </summary>
		public QBQuickScope()
		{
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();
			initCharts();
			adjustAxisPositions();
		}

		[Test]
		public void Test_QuickScope()
		{
			// 100 samples across 64 inputs and 64 outputs, the same counts the combos list.
			int ndata = 100;
			capres.datalength = ndata;

			// init inputs/outputs to random 1's and 0's
			capres.ins = new List<int[]>();
			capres.outs = new List<int[]>();
			System.Random rndm = new System.Random();
			for (int i = 0; i < 64; ++i)
			{
				capres.ins.Add(new int[ndata]);
				capres.outs.Add(new int[ndata]);
				for (int n = 0; n < ndata; ++n)
				{
					// Next(100) gives 0..99, so the 49 values above 50 give 0 and the other 51
					// give 1.
					capres.ins[i][n] = (rndm.Next(100) > 50) ? 0 : 1;
					capres.outs[i][n] = (rndm.Next(100) > 50) ? 0 : 1;
				}
			}
			capres.time = new double[ndata];
			capres.data = new List<double[]>();
			capres.dataAvailable = new bool[legendNames.Length];
			for (int i = 0; i < legendNames.Length; ++i)
			{
				capres.data.Add(new double[ndata]);
				// Only channel 0 is flagged as having data, so the main chart shows one trace.
				capres.dataAvailable[i] = i == 0;
				legendNames[i] = "test";
			}

			// init the time & data axis
			for (int n = 0; n < ndata; n++)
			{
				// Time steps by 0.05, so the 100 samples span 0 to 4.95.
				capres.time[n] = n / 20.0;
				for (int i = 0; i < legendNames.Length; ++i)
				{
					// Every channel gets the same curve, sin(0.1n) + 1, which stays between 0 and
					// 2.
					capres.data[i][n] = 1.0 * Math.Sin(0.1 * n) + 1;
				}
			}

			namedLogCharts = 0;
			// Rebuilds the log combos as updateCombos does, but names the first eight inputs and
			// outputs with fixed test text.
			foreach (ComboBox b in logcombos)
			{
				b.SelectionChangeCommitted -= logcb_SelectionChangeCommitted;
				b.Items.Clear();
				b.Items.Add("<none>");
				b.SelectedIndex = 0;
				for (int i = 0; i < 64; ++i)
				{
					string name = "";
					if (i < 8)
					{
						name = " testin" + i;
						++namedLogCharts;
					}
					b.Items.Add(String.Format("(din  {0:000})" + name, i + 1));
				}
				for (int i = 0; i < 64; ++i)
				{
					string name = "";
					if (i < 8)
					{
						name = " testout" + i;
						++namedLogCharts;
					}
					b.Items.Add(String.Format("(dout {0:000})" + name, i + 1));
				}
				b.SelectionChangeCommitted += logcb_SelectionChangeCommitted;
			}
			// Each combo adds 8 input names and 8 output names, so 8 combos count 128 and the
			// division leaves 16.
			namedLogCharts /= logcombos.Count;

			// select the firsts ones
			int j = 0;
			foreach (ComboBox b in logcombos)
			{
				// Selects items 1..8, which are din 001..008, the named test inputs.
				b.SelectedIndex = ++j;
			}
			// Drawn through the same path as a real successful capture.
			processGoodCapture();

			Size = new System.Drawing.Size(600, 800);
			ShowDialog();
		}

		[Test]
		public void Test_QuickScope_WithoutDataGeneration()
		{
			// opens in its default initial state
			ShowDialog();
		}

		// =============================================

		// set various graph control to a well known state
		internal void initCharts()
		{
			// Both lists are replaced, so a repeated call drops the earlier entries.
			charts = new List<C1.Win.C1Chart.C1Chart>();
			logcombos = new List<ComboBox>();
			foreach (Control c in innerPanel.Controls)
			{
				if (c is C1.Win.C1Chart.C1Chart)
				{
					charts.Add(c as C1.Win.C1Chart.C1Chart);
				}
				if (c is ComboBox)
				{
					ComboBox cb = c as ComboBox;
					if (cb.Name.StartsWith("log"))
					{
						logcombos.Add(cb);
						cb.Sorted = false;
						cb.Items.Add("<none>");
						cb.SelectedIndex = 0;
						for (int i = 0; i < 64; ++i)
						{
							cb.Items.Add(String.Format("(din  {0:000})", (i + 1)));
						}
						for (int i = 0; i < 64; ++i)
						{
							cb.Items.Add(String.Format("(dout {0:000})", (i + 1)));
						}
						// Links each combo to its chart by name. For example "logcb3" gives
						// Substring(5) = "3", so the chart is the control named "log3".
						cb.Tag = innerPanel.Controls["log" + cb.Name.Substring(5)];
						cb.SelectionChangeCommitted += logcb_SelectionChangeCommitted;
					}
				}
			}
			// Hooks the A/B markers, shows their starting values and empties main until a capture
			// loads it.
			enableMarkerValueChange();
			updateAB();
			main.ChartGroups.Group0.ChartData.SeriesList.Clear();
			main.ChartGroups.Group1.ChartData.SeriesList.Clear();
		}


		private void QBQuickScope_NotInList(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ComboBox sel = sender as ComboBox;
			sel.SelectedIndex = 0;
			e.Cancel = true;
		}

		public void updateCombos()
		{
			syms = new List<Symbol>();

			// Keyed by offset number so the loops below can look names up by channel number. A
			// later symbol with the same number replaces an earlier one.
			SortedDictionary<int, Symbol> qs4s = new SortedDictionary<int, Symbol>();
			SortedDictionary<int, Symbol> qs2s = new SortedDictionary<int, Symbol>();
			try
			{
				// DoEvents between controller calls keeps the window painting while the symbol
				// table is read.
				Application.DoEvents();
				if (con == null)
				{
					guid = "";
				}
				else
				{
					guid = con.getSymbolTableGUID();
					Application.DoEvents();
				}
				Application.DoEvents();
				// With no connection the count is 0 and the loop reads nothing.
				int count = con == null ? 0 : con.getSymbolTableCount();
				// A negative count is treated as an empty symbol table.
				if (count < 0)
				{
					count = 0;
				}
				Application.DoEvents();
				for (int ik = 0; ik < count; ++ik)
				{
					Symbol sym = con.getSymbol(ik);
					Application.DoEvents();
					syms.Add(sym);
					if (sym.IsRegister)
					{
						if (sym.RegisterOrObjectNumber >= 2001 &&
							sym.RegisterOrObjectNumber <= 3024)
						{
							// Registers 2001..3024 become keys 1..1024 and name the din entries.
							// Registers 1001..1999 become keys 1..999 and name the dout entries.
							// Only keys 1..64 are read below.
							qs4s[sym.RegisterOrObjectNumber - 2000] = sym;
						}
						else if (sym.RegisterOrObjectNumber >= 1001 &&
							sym.RegisterOrObjectNumber <= 1999)
						{
							qs2s[sym.RegisterOrObjectNumber - 1000] = sym;
						}
					}
				}
			}
			catch (Exception)
			{
				// On any failure the symbol list is emptied, but names already collected in qs4s
				// and qs2s still label the log combos below.
				syms = new List<Symbol>();
			}

			for (int y = 0; y < 8; ++y)
			{
				// Slots 0..3 map to leftcb1..4 and slots 4..7 to rightcb1..4. For example, y = 5
				// gives rightcb2.
				string name = (y < 4 ? "leftcb" + (y + 1) : "rightcb" + (y - 3));
				ComboBox cb = mainGraphSelPanel.Controls[name] as ComboBox;
				cb.Items.Clear();
				cb.Items.Add("<none>");
				cb.SelectedIndex = 0;
				foreach (Symbol s in syms)
				{
					// String symbols are left out of the main selectors. Every other symbol is
					// added as an object, so captureButton_Click can read it back as a Symbol.
					if (!s.IsString)
					{
						cb.Items.Add(s);
					}
				}
			}

			// add in the default combo items: din/dout
			namedLogCharts = 0;
			foreach (ComboBox cb in logcombos)
			{
				cb.SelectionChangeCommitted -= logcb_SelectionChangeCommitted;
				cb.Items.Clear();
				cb.Items.Add("<none>");
				cb.SelectedIndex = 0;
				for (int i = 0; i < 64; ++i)
				{
					string qs2 = "";
					if (qs4s.ContainsKey(i + 1))
					{
						qs2 = " " + qs4s[i + 1].Name;
						++namedLogCharts;
					}
					// "(din  001)" and "(dout 001)" are both ten characters, with a space and the
					// symbol name appended when one is known. logcb_SelectionChangeCommitted and
					// the PDF loop depend on this layout.
					cb.Items.Add(String.Format("(din  {0:000})" + qs2, i + 1));
				}
				for (int i = 0; i < 64; ++i)
				{
					string qs4 = "";
					if (qs2s.ContainsKey(i + 1))
					{
						qs4 = " " + qs2s[i + 1].Name;
						++namedLogCharts;
					}
					cb.Items.Add(String.Format("(dout {0:000})" + qs4, i + 1));
				}
				cb.SelectionChangeCommitted += logcb_SelectionChangeCommitted;
			}
			// Each combo adds the same named entries, so the total is divided by the number of
			// combos to get the count for one combo. For example 8 named entries across 8 combos
			// gives 64 / 8 = 8.
			namedLogCharts /= logcombos.Count;
		}

		/// <summary>
		/// Also called directly, with null arguments, after a capture and during PDF export to
		/// reload a chart from its combo.
		/// </summary>
		private void logcb_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Nothing is drawn until a capture has samples.
			if (capres.datalength == 0)
			{
				return;
			}
			ComboBox cb = sender as ComboBox;
			// The chart was attached to the combo in initCharts.
			C1.Win.C1Chart.C1Chart chart = cb.Tag as C1.Win.C1Chart.C1Chart;
			if (cb.SelectedItem == null)
			{
				clearLogicalChart(chart);
				return;
			}
			string item = cb.SelectedItem.ToString();
			int ip = item.IndexOf('(');
			if (ip < 0)
			{
				clearLogicalChart(chart);
				return;
			}

			// Keeps the eight characters after the opening parenthesis. For example "(din  005)
			// name" becomes "din  005" and "(dout 012)" becomes "dout 012". The text from the
			// first space, " 005", parses to 5, so the zero-based index is 4.
			item = item.Substring(1, 8);
			if (item.StartsWith("din"))
			{
				int index = Int32.Parse(item.Substring(item.IndexOf(' '))) - 1;
				loadLogicalChart(chart, capres.ins[index]);
			}
			else if (item.StartsWith("dout"))
			{
				// For "dout 012" IndexOf(' ') is 4, so " 012" parses to 12 and the index is 11.
				int index = Int32.Parse(item.Substring(item.IndexOf(' '))) - 1;
				loadLogicalChart(chart, capres.outs[index]);
			}
			else
			{
				clearLogicalChart(chart);
			}
		}

		internal void clearCharts()
		{
			// Resetting datalength makes later log combo selections do nothing until the next
			// capture.
			capres.datalength = 0;
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				// this is kind of hacky
				if (chart.Equals(main))
				{
					chart.ChartGroups.Group0.ChartData.SeriesList.Clear();
					chart.ChartGroups.Group1.ChartData.SeriesList.Clear();
				}
				else
				{
					clearLogicalChart(chart);
				}
			}
		}

		/// <summary>
		/// data is one of the int arrays in capres.ins or capres.outs. It is plotted against
		/// capres.time in the first series of group 0, which must already exist.
		/// </summary>
		internal void loadLogicalChart(C1.Win.C1Chart.C1Chart chart, Object data)
		{
			chart.ChartGroups.Group0.ChartData[0].SeriesData.X.CopyDataIn(capres.time);
			chart.ChartGroups.Group0.ChartData[0].SeriesData.Y.CopyDataIn(data);
			chart.ChartGroups.Group0.ChartData[0].SeriesData.LineStyle.Color = System.Drawing.Color.Red;
			chart.ChartGroups.Group0.ChartData[0].SeriesData.SymbolStyle.Shape = C1.Win.C1Chart.SymbolShapeEnum.None;
		}

		internal void clearLogicalChart(C1.Win.C1Chart.C1Chart chart)
		{
			// Only the points are removed. The series itself stays, so loadLogicalChart can reuse
			// it.
			chart.ChartGroups.Group0.ChartData[0].SeriesData.X.Clear();
			chart.ChartGroups.Group0.ChartData[0].SeriesData.Y.Clear();
		}



		/// <summary>
		/// Runs after every successful capture. It rebuilds main from the channels marked
		/// available, sets the scroll range to the capture's time span, resets zoom, realigns the
		/// logical charts and clamps the A/B markers into the new range.
		/// </summary>
		internal void clearAndLoadMainChart()
		{
			main.ChartGroups.Group0.ChartData.SeriesList.Clear();
			main.ChartGroups.Group1.ChartData.SeriesList.Clear();
			int c = 0;
			hasY1 = false;
			hasY2 = false;
			// Slot i is drawn only when the capture marks its data as available.
			for (int i = 0; i < 8; ++i)
			{
				// selPanel1..8 supply the line colours for slots 0..7.
				Panel p = mainGraphSelPanel.Controls["selPanel" + (i + 1)] as Panel;
				if (capres.dataAvailable[i])
				{
					if (i < 4)
					{
						hasY1 = true;
					}
					else
					{
						hasY2 = true;
					}
					// Channels 0..3 go to group 0 on the left axis and 4..7 to group 1 on the
					// right axis. Each line takes the colour of its selection panel.
					C1.Win.C1Chart.ChartDataSeries ds = main.ChartGroups[i < 4 ? 0 : 1].ChartData.SeriesList.AddNewSeries();
					ds.X.CopyDataIn(capres.time);
					ds.LineStyle.Color = p.BackColor;
					ds.SymbolStyle.Shape = C1.Win.C1Chart.SymbolShapeEnum.None;
					ds.Y.CopyDataIn(capres.data[i]);
					// legendNames[i] was set from the selector when the capture started.
					ds.Label = legendNames[i];
					++c;
				}
			}
			// With no channels selected, one empty series with only time values keeps the X axis
			// spanning the capture.
			if (c == 0)
			{
				C1.Win.C1Chart.ChartDataSeries ds = main.ChartGroups[0].ChartData.SeriesList.AddNewSeries();
				ds.X.CopyDataIn(capres.time);
				ds.Label = "";
				main.Legend.Visible = false;
			}
			else
			{
				main.Legend.Visible = true;
			}
			// Uses the first and last time values, so at least one sample must be present.
			main.ChartArea.AxisX.ScrollBar.Min = capres.time[0];
			main.ChartArea.AxisX.ScrollBar.Max = capres.time[capres.datalength - 1];
			resetMainChartAxes();
			// Realigning is needed because new axis labels can change the width of main's plot
			// area.
			adjustAxisPositions();

			// let sure markers are between new ranges
			if (main.ChartArea.AxisX.ValueLabels["A"].Value < main.ChartArea.AxisX.ScrollBar.Min)
				main.ChartArea.AxisX.ValueLabels["A"].Value = main.ChartArea.AxisX.ScrollBar.Min;
			if (main.ChartArea.AxisX.ValueLabels["A"].Value > main.ChartArea.AxisX.ScrollBar.Max)
				main.ChartArea.AxisX.ValueLabels["A"].Value = main.ChartArea.AxisX.ScrollBar.Max;
			if (main.ChartArea.AxisX.ValueLabels["B"].Value < main.ChartArea.AxisX.ScrollBar.Min)
				main.ChartArea.AxisX.ValueLabels["B"].Value = main.ChartArea.AxisX.ScrollBar.Min;
			if (main.ChartArea.AxisX.ValueLabels["B"].Value > main.ChartArea.AxisX.ScrollBar.Max)
				main.ChartArea.AxisX.ValueLabels["B"].Value = main.ChartArea.AxisX.ScrollBar.Max;
		}

		/// <summary>
		/// Each call adds a handler to every chart's A and B labels. It is paired with
		/// disableMarkerValueChange.
		/// </summary>
		internal void enableMarkerValueChange()
		{
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				chart.ChartArea.AxisX.ValueLabels["A"].ValueChanged += QBQuickScope_ValueChanged;
				chart.ChartArea.AxisX.ValueLabels["B"].ValueChanged += QBQuickScope_ValueChanged;
			}
		}

		internal void disableMarkerValueChange()
		{
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				chart.ChartArea.AxisX.ValueLabels["A"].ValueChanged -= QBQuickScope_ValueChanged;
				chart.ChartArea.AxisX.ValueLabels["B"].ValueChanged -= QBQuickScope_ValueChanged;
			}
		}

		private void QBQuickScope_ValueChanged(object sender, EventArgs e)
		{
			// The sender is one chart's A or B label, and the chart it belongs to becomes the
			// source for all the others.
			C1.Win.C1Chart.C1Chart changedChart = null;
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				if (sender.Equals(chart.ChartArea.AxisX.ValueLabels["A"]) || sender.Equals(chart.ChartArea.AxisX.ValueLabels["B"]))
				{
					changedChart = chart;
					break;
				}
			}
			if (changedChart == null)
			{
				return;
			}
			// Handlers are detached while the other charts are updated; otherwise each assignment
			// would raise ValueChanged again and recurse.
			disableMarkerValueChange();
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				if (!chart.Equals(changedChart))
				{
					chart.ChartArea.AxisX.ValueLabels["A"].Value = changedChart.ChartArea.AxisX.ValueLabels["A"].Value;
					chart.ChartArea.AxisX.ValueLabels["B"].Value = changedChart.ChartArea.AxisX.ValueLabels["B"].Value;
				}
			}
			enableMarkerValueChange();
			// The status text always shows main's markers, which have just been synced like the
			// rest.
			updateAB();
		}

		internal void updateAB()
		{
			// For A = 1.2 and B = 3.5 the text reads "A=1.200 B=3.500 ΔAB=2.300". The difference
			// is always positive.
			double delta = Math.Abs(main.ChartArea.AxisX.ValueLabels["A"].Value - main.ChartArea.AxisX.ValueLabels["B"].Value);
			string msg = String.Format("A={0:#0.000} B={1:#0.000} ΔAB={2:#0.000}", main.ChartArea.AxisX.ValueLabels["A"].Value, main.ChartArea.AxisX.ValueLabels["B"].Value, delta);
			valueAB.Text = msg;
		}

		private void QBQuickScope_Resize(object sender, EventArgs e)
		{
			adjustAxisPositions();
		}

		/// <summary>
		/// Lines up the plot area of every logical chart with main's X axis so that all traces
		/// share horizontal positions.
		/// </summary>
		private void adjustAxisPositions()
		{
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				if (!chart.Equals(main))
				{
					// Margins are zeroed first so the measured rectangles are not offset by a
					// previous adjustment.
					chart.ChartArea.Margins.Left = 0;
					chart.ChartArea.Margins.Right = 0;
				}
			}
			// force other charts to grab main's label & tick widths
			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				// Rendering an image forces each chart to lay out, so GetAxisRect below returns
				// current sizes. The image itself is discarded.
				System.Drawing.Image img = chart.GetImage();
				if (img != null)
				{
					img.Dispose();
				}
			}
			// main's X axis rectangle is the reference every other chart is matched to.
			System.Drawing.Rectangle mar = main.ChartArea.AxisX.GetAxisRect();

			foreach (C1.Win.C1Chart.C1Chart chart in charts)
			{
				if (!chart.Equals(main))
				{
					// Shifts each logical chart so its plot edges match main's. For example, if
					// main's axis starts at x=60 and this chart's starts at x=10 with zero margin,
					// the left margin becomes 50.
					chart.ChartArea.Margins.Left = mar.Left - chart.ChartArea.AxisX.GetAxisRect().Left;
					// The right margin uses the same difference with the sign flipped. If main's
					// axis ends at 650 and this chart's ends at 680, the margin becomes 30.
					chart.ChartArea.Margins.Right = -(mar.Right - chart.ChartArea.AxisX.GetAxisRect().Right);
				}
			}
		}

		private void main_ChartChanged(object sender, EventArgs e)
		{
			// A null sender forces the resync, because the comparisons can then only keep same
			// false.
			bool same = true;
			// Any exception in the check or the sync is swallowed by the empty catch, leaving the
			// charts as they were when it was thrown.
			try
			{
				if (sender == null)
				{
					same = false;
				}
				// The chart raises ChartChanged for many changes. Comparing against the cached
				// axis values skips the work when the X axis is unchanged. This also stops the
				// loop below, which also writes to main, from re-syncing without end.
				same &= main.ChartArea.AxisX.Min == _xmin;
				same &= main.ChartArea.AxisX.Max == _xmax;
				same &= main.ChartArea.AxisX.Origin == _xorg;
				same &= main.ChartArea.AxisX.UnitMajor == _xumaj;
				same &= main.ChartArea.AxisX.UnitMinor == _xumin;
				if (same)
				{
					return;
				}

				_xmin = main.ChartArea.AxisX.Min;
				_xmax = main.ChartArea.AxisX.Max;
				_xorg = main.ChartArea.AxisX.Origin;
				_xumaj = main.ChartArea.AxisX.UnitMajor;
				_xumin = main.ChartArea.AxisX.UnitMinor;

				foreach (C1.Win.C1Chart.C1Chart chart in charts)
				{
					// Every chart gets main's X scale so the logical traces line up with the main
					// plot.
					chart.ChartArea.AxisX.Min = main.ChartArea.AxisX.Min;
					chart.ChartArea.AxisX.Max = main.ChartArea.AxisX.Max;
					chart.ChartArea.AxisX.Origin = main.ChartArea.AxisX.Origin;
					chart.ChartArea.AxisX.UnitMajor = main.ChartArea.AxisX.UnitMajor;
					chart.ChartArea.AxisX.UnitMinor = main.ChartArea.AxisX.UnitMinor;
				}
			}
			catch (Exception)
			{
			}
		}

		private void main_DoubleClick(object sender, EventArgs e)
		{
			resetMainChartAxes();
		}

		// factor out the common initiailzation instructions
		internal void resetMainChartAxes()
		{
			// Also used by double-click to undo zooming and return the Y axes to automatic
			// scaling.
			main.ChartArea.AxisX.ScrollBar.Scale = 1;
			main.ChartArea.AxisY.AutoMin = true;
			main.ChartArea.AxisY.AutoMax = true;
			main.ChartArea.AxisY2.AutoMin = true;
			main.ChartArea.AxisY2.AutoMax = true;
		}

		private void captureDepthButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The clicked item's text, such as "200 points", becomes the button text that
			// getCaptureDepth parses.
			captureDepthButton.Text = e.ClickedItem.Text;
		}

		private void triggerModeButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Only the two known items change the mode. captureButton_Click compares the button
			// text against "Immediate".
			switch (e.ClickedItem.Text)
			{
				case "Immediate Capture":
					triggerModeButton.Text = "Immediate";
					break;
				case "Triggered":
					triggerModeButton.Text = "Triggered";
					break;
			}
		}

		private void captureButton_Click(object sender, EventArgs e)
		{
			// The buttons go to the capturing state first, so each early return below must call
			// setButtons(false).
			setButtons(true);
			abort = false;
			// Counts the slots with capture type 2. The tick check below divides the tick among
			// them.
			int ndiv = 0;

			// prepare symbols
			for (int i = 0; i < 8; ++i)
			{
				string name = (i < 4 ? "leftcb" + (i + 1) : "rightcb" + (i - 3));
				ComboBox cb = mainGraphSelPanel.Controls[name] as ComboBox;
				Object sel = cb.SelectedItem;
				if (sel is Symbol)
				{
					// A Symbol selection fills capture slot i. Anything else marks the slot unused
					// with capture type -1 and an empty legend.
					capset.RegisterOrObjectNumber[i] = (sel as Symbol).RegisterOrObjectNumber;
					capset.PropertyNumber[i] = (sel as Symbol).PropertyNumber;
					capset.CaptureType[i] = (sel as Symbol).CaptureType;
					if (capset.CaptureType[i] == 2)
					{
						++ndiv;
					}
					// legendNames is filled before the capture so the chart and the exports label
					// channels by what was selected.
					legendNames[i] = (sel as Symbol).ToString();
				}
				else
				{
					capset.RegisterOrObjectNumber[i] = 0;
					capset.PropertyNumber[i] = 0;
					capset.CaptureType[i] = -1;
					legendNames[i] = String.Empty;
				}
			}
			if (ndiv > 0)
			{
				// Axis registers share the tick. For example, a 20 ms tick with 3 axis registers
				// gives 6.67 ms each, which is under 10, so the capture is refused. If the tick
				// could not be read, gtick is 0 and any capture with an axis register is refused.
				double period = (double)gtick / ndiv;
				if (period < 10.0)
				{
					// The warning shows the tick in ms, and no capture is started.
					MessageBox.Show(this, "Too many axis registers to capture at a " + gtick + "ms tick rate.", "QuickScope", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					setButtons(false);
					return;
				}
			}

			// kick the capture on a separate thread
			QBCaptureAsynchMethodCaller caller;
			// The text compared here is set by triggerModeButton_DropDownItemClicked; any other
			// text selects a triggered capture.
			if (triggerModeButton.Text.Equals("Immediate"))
			{
				// Both modes use the same delegate type, so the callback path is the same for
				// either.
				caller = new QBCaptureAsynchMethodCaller(cap.CaptureImmediately);
			}
			else
			{
				caller = new QBCaptureAsynchMethodCaller(cap.CaptureTriggered);
			}
			// The capture runs on a thread-pool thread. CaptureCallback receives the caller back
			// through AsyncState so it can call EndInvoke.
			caller.BeginInvoke(this, new AsyncCallback(CaptureCallback), caller);
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			// Only sets the flag. The buttons are reset by the process methods, not here.
			abort = true;
		}

		internal void setButtons(bool capturing)
		{
			// The stop button is enabled exactly while a capture runs, which FormClosing uses to
			// refuse closing.
			captureDepthButton.Enabled = !capturing;
			triggerModeButton.Enabled = !capturing;
			captureButton.Enabled = !capturing;
			stopButton.Enabled = capturing;
		}

		/// <summary>
		/// Runs on the UI thread. The log charts are reloaded before main, and the A/B markers are
		/// moved only after main's axis range covers the new data.
		/// </summary>
		internal void processGoodCapture()
		{
			setButtons(false);
			// Shows the depth followed by "pts @ " and the local time the capture finished.
			setCaptureText("" + getCaptureDepth() + "pts @ " + DateTime.Now.ToLongTimeString());
			foreach (ComboBox c in logcombos)
			{
				logcb_SelectionChangeCommitted(c, null);
			}
			clearAndLoadMainChart();
			saveCapture.Enabled = true;
			generatePDF.Enabled = true;
			main.ChartArea.AxisX.ValueLabels["A"].Value = main.ChartArea.AxisX.Min;
			main.ChartArea.AxisX.ValueLabels["B"].Value = main.ChartArea.AxisX.Max;
			// The unnamed X value label is the crosshair. It is parked at the midpoint of the span
			// while A and B sit at the ends.
			main.ChartArea.AxisX.ValueLabels[""].Value = (main.ChartArea.AxisX.Max + main.ChartArea.AxisX.Min) / 2;
		}

		/// <summary>
		/// Each failure outcome resets the buttons, shows a red status and disables saving and PDF
		/// export.
		/// </summary>
		internal void processTimeoutCapture()
		{
			setButtons(false);
			setCaptureText("*Timeout");
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;
		}

		internal void processCommFailCapture()
		{
			setButtons(false);
			setCaptureText("*Comm Err");
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;
		}

		internal void processStopCapture()
		{
			setButtons(false);
			setCaptureText("*Stopped");
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;
		}

		internal void processInvalidCapture()
		{
			setButtons(false);
			setCaptureText("*Invalid Data");
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;
		}

		internal void processGUIDMismatch()
		{
			setButtons(false);
			setCaptureText("*SymTbl Mismatch");
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;
			// Of all the outcomes, only this one also shows a message box.
			MessageBox.Show(this, "Symbol Table Mismatch -- please re-sync symbols.", "QuickScope", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public void setCaptureText(string text)
		{
			MethodInvoker o = null;
			// This may be called from the capture thread. In that case it re-posts itself to the
			// UI thread and returns without waiting.
			if (this.InvokeRequired)
			{
				if (o == null)
					o = delegate()
					{
						this.setCaptureText(text);
					};
				this.BeginInvoke(o);
				return;
			}

			// A leading '*' marks an error status. It is stripped from the text and shown in red.
			if (text.StartsWith("*"))
			{
				text = text.Substring(1);
				statusText.ForeColor = System.Drawing.Color.Red;
			}
			else
			{
				statusText.ForeColor = System.Drawing.Color.Black;
			}
			// For example, "*Timeout" shows "Timeout" in red, and "tick = 20 ms" shows in black.
			statusText.Text = text;
		}

		// not EDT
		private void CaptureCallback(IAsyncResult ar)
		{
			// Runs on a pool thread. EndInvoke collects the capture's result, and each Invoke
			// waits until the matching UI method has finished.
			QBCaptureAsynchMethodCaller caller = (QBCaptureAsynchMethodCaller)ar.AsyncState;
			QBCaptureResult res = caller.EndInvoke(ar);
			switch (res)
			{
				case QBCaptureResult.OK:
					Invoke((MethodInvoker)processGoodCapture);
					break;
				case QBCaptureResult.TIMEOUT:
					Invoke((MethodInvoker)processTimeoutCapture);
					break;
				case QBCaptureResult.COMMFAIL:
					Invoke((MethodInvoker)processCommFailCapture);
					break;
				case QBCaptureResult.STOPPED:
					Invoke((MethodInvoker)processStopCapture);
					break;
				case QBCaptureResult.INVALID:
					Invoke((MethodInvoker)processInvalidCapture);
					break;
				case QBCaptureResult.GUIDMISMATCH:
					Invoke((MethodInvoker)processGUIDMismatch);
					break;
				default: break;
			}
		}

		public int getCaptureDepth()
		{
			try
			{
				// A non-zero override from 1 to 5000 takes priority. Anything else, including 0 or
				// text that does not parse, falls back to the depth button.
				int val = Convert.ToInt32(textbox_PointsOverride.Text);
				if (val > 0 && val <= 5000)
				{
					return val;		// 2500 max for 5300, 5000 for PC
				}
			}
			catch (Exception)
			{
				//any errors will go to the default behvaior below.
			}

			string text = captureDepthButton.Text;
			int ip = text.IndexOf(' ');
			// The depth button text is "<count> points", so "100 points" gives 100.
			return Convert.ToInt32(text.Substring(0, ip));
		}

		// reset A & B to be effectively invisible
		private void valueAB_DoubleClick(object sender, EventArgs e)
		{
			// Moves A and B to the axis ends so they no longer mark a region.
			main.ChartArea.AxisX.ValueLabels["A"].Value = main.ChartArea.AxisX.Min;
			main.ChartArea.AxisX.ValueLabels["B"].Value = main.ChartArea.AxisX.Max;
			// The crosshair returns to the midpoint, as it does after a capture.
			main.ChartArea.AxisX.ValueLabels[""].Value = (main.ChartArea.AxisX.Max + main.ChartArea.AxisX.Min) / 2;
		}

		private void QBQuickScope_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing is refused while a capture is running, which is when the stop button is
			// enabled.
			e.Cancel = stopButton.Enabled;
			if (e.Cancel)
			{
				return;
			}

			// close all the views, causing them to remove themselves from our list.
			QBQuickView[] vs = views.ToArray();
			foreach (QBQuickView qv in vs)
			{
				qv.Close();
			}
		}

		private void QBQuickScope_Load(object sender, EventArgs e)
		{
			// probably unnecessary...
			con = null;

			// when running unit tests we don't want to load this side things as we're not able to control them 
			// and they may throw exceptions
			if (namedLogCharts > 0)
			{
				return;
			}

			Text = "QuickScope : not connected";
			// Capture, quick view, resync and export stay disabled until a connection opens.
			captureButton.Enabled = false;
			quickviewButton.Enabled = false;
			resyncButton.Enabled = false;
			saveCapture.Enabled = false;
			generatePDF.Enabled = false;

			//force the field to be an empty value
			textbox_PointsOverride.Text = "0";

			controllerAddress = "";
			updateCombos();

			if (initialController == null)
			{
				Application.DoEvents();
				// Each discovered address becomes a menu item below <add new>, sorted as text,
				// with the address in Tag.
				string[] address = BinaryConnection.discoverControllers();
				Application.DoEvents();
				System.Array.Sort<string>(address);
				foreach (string a in address)
				{
					ToolStripItem item = connectButton.DropDownItems.Add(a);
					item.Tag = a;
					item.Click += controllerAddress_Click;
				}
				Cursor.Current = Cursors.Default;
			}
			else
			{
				// A preset controller skips discovery, and the connect menu and <add new> are
				// hidden.
				openConnectionTo(initialController);
				connectButton.Visible = false;
				addNewController.Visible = false;
				Cursor.Current = Cursors.Default;
			}
		}

		// click on a controller address
		private void controllerAddress_Click(object sender, EventArgs e)
		{
			ToolStripItem i = sender as ToolStripItem;
			openConnectionTo(i.Tag as string);
		}

		/// <summary>
		/// Connects, reloads the symbols and enables the controls. An exception in any of these
		/// steps returns the form to the not-connected state.
		/// </summary>
		internal void openConnectionTo(string _controllerAddress)
		{
			this.Cursor = Cursors.WaitCursor;
			Application.DoEvents();
			try
			{
				con = BinaryConnection.getConnection(_controllerAddress, 2000);

				updateCombos();

				Text = "QuickScope : " + _controllerAddress;
				captureButton.Enabled = true;
				quickviewButton.Enabled = true;
				resyncButton.Enabled = true;
				controllerAddress = _controllerAddress;

				// A null result leaves gtick at 0 with an empty status.
				Object res = con.get1((Int32)9989);
				if (res == null)
				{
					gtick = 0;
					setCaptureText("");
				}
				else
				{
					// Convert.ToInt32 throws on a non-numeric value, which lands in the catch
					// below and drops the connection.
					int tick = Convert.ToInt32(res);
					gtick = tick;
					setCaptureText("tick = " + tick + " ms");
				}
				this.Cursor = Cursors.Default;
			}
			catch (Exception)
			{
				// the controller could not be reached
				con = null;
				// On failure the form returns to the not-connected state with empty charts and
				// unnamed combos.
				clearCharts();
				updateCombos();
				Text = "QuickScope : not connected";
				captureButton.Enabled = false;
				quickviewButton.Enabled = false;
				resyncButton.Enabled = false;
				controllerAddress = "";
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Adds a typed address to the connect menu unless it is already there, and connects to it.
		/// </summary>
		private void addNewController_Click(object sender, EventArgs e)
		{
			// manual address entry (can add others from our key-value pair datastore, etc.
			string address = LorsaLia.InputForm.InputBox("Address of controller?", "QuickScope - add controller", "") as string;
			if (address == null)
			{
				return; // cancel
			}
			if (address.Length == 0)
			{
				return;
			}

			// see if it is anywhere in the list... only easiest to check if this is one of the locator addresses
			foreach (ToolStripItem item in connectButton.DropDownItems)
			{
				// The <add new> item has no Tag, so it is skipped here.
				if (item == null || item.Tag == null)
				{
					continue;
				}
				// The address comparison ignores case. A known address is connected to without
				// adding a duplicate entry.
				if (item.Tag.ToString().ToLower().Equals(address.ToLower()))
				{
					openConnectionTo(address);
					return;
				}
			}

			// add to it manually
			ToolStripItem i = connectButton.DropDownItems.Add(address);
			i.Tag = address;
			i.Click += controllerAddress_Click;
			openConnectionTo(i.Tag as string);
		}

		private void quickviewButton_Click(object sender, EventArgs e)
		{
			// Each quick view shares this form's connection, symbol-table identifier and symbol
			// list, and is owned by this form.
			QBQuickView qv = new QBQuickView();
			qv.Closing += qv_Closing;
			qv.con = con;
			qv.guid = guid;
			qv.Text = qv.Text + " : " + controllerAddress;
			qv.updateSymbols(syms);
			qv.Show(this);

			// keep a reference in case we changed (resync button) or need to close (form closing)
			views.Add(qv);
		}

		private void qv_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// removed quick views from our list as they close
			views.Remove(sender as QBQuickView);
		}

		private void resyncButton_Click(object sender, EventArgs e)
		{
			clearCharts();
			// Disabled here and enabled again by openConnectionTo only if the reconnect succeeds.
			resyncButton.Enabled = false;
			// Re-reading the connection also rebuilds the combos from the controller's current
			// symbol table.
			openConnectionTo(controllerAddress);
			// Quick views are owned forms because quickviewButton_Click shows them with this form
			// as owner.
			foreach (Form f in this.OwnedForms)
			{
				if (f is QBQuickView)
				{
					QBQuickView qv = f as QBQuickView;
					qv.updateSymbols(null);
				}
			}
		}

		private void saveCapture_Click(object sender, EventArgs e)
		{
			// Nothing is written before a capture exists.
			if (capres.datalength <= 0)
			{
				return;
			}
			DialogResult dr = saveData.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				saveToExcel(saveData.FileName);
			}
		}

		/// <summary>
		/// Column 0 holds time, then one column for each channel marked available, then one for
		/// each named din/dout entry. Row 0 holds the titles and rows 1..datalength hold the
		/// samples.
		/// </summary>
		internal void saveToExcel(string filename)
		{
			C1.C1Excel.C1XLBook excel = new C1.C1Excel.C1XLBook();
			C1.C1Excel.XLSheet sheet = excel.Sheets[0];
			fillColumn(sheet, 0, "time", capres.time, capres.datalength);
			int c = 1;
			for (int i = 0; i < 8; ++i)
			{
				if (capres.dataAvailable[i])
				{
					fillColumn(sheet, c, legendNames[i], capres.data[i], capres.datalength);
					++c;
				}
			}

			for (int i = 0; i < 128; ++i)
			{
				// logcb1 is arbitrarily used, as its populated indentically to all the others.
				string title = (logcb1.Items[i + 1] as String).Substring((logcb1.Items[i + 1] as String).IndexOf(')') + 1);
				bool write = title.Length > 0;
				if (write)
				{
					// The first data column after time is 1, and columns are only used for
					// channels that have data or a name, so the column numbers do not match the
					// channel numbers.
					fillColumn(sheet, c, title, i >= 64 ? capres.outs[i - 64] : capres.ins[i], capres.datalength);
					++c;
				}
			}
			excel.Save(filename);
		}

		/// <summary>
		/// Writes title in row 0 and data[0..n-1] in rows 1..n of the column. n must not exceed the
		/// length of data.
		/// </summary>
		static internal void fillColumn(C1.C1Excel.XLSheet sheet, int col, string title, double[] data, int n)
		{
			sheet[0, col].Value = title;
			for (int i = 0; i < n; ++i)
			{
				sheet[i + 1, col].Value = data[i];
			}
		}
		/// <summary>
		/// The same layout for bit channels stored as ints.
		/// </summary>
		static internal void fillColumn(C1.C1Excel.XLSheet sheet, int col, string title, int[] data, int n)
		{
			sheet[0, col].Value = title;
			for (int i = 0; i < n; ++i)
			{
				sheet[i + 1, col].Value = data[i];
			}
		}

		/// <summary>
		/// The same guard as for saving: no PDF before a capture exists.
		/// </summary>
		private void generatePDF_Click(object sender, EventArgs e)
		{
			if (capres.datalength <= 0)
			{
				return;
			}
			DialogResult dr = savePDF.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				// saveToPDF reads the chosen file name from savePDF later, on the worker thread.
				saveToPDF();
			}
		}

		internal void saveToPDF()
		{
			Cursor = Cursors.WaitCursor;
			Application.DoEvents();
			LorsaLia.ProgressWindow pw = new LorsaLia.ProgressWindow("Generating PDF...", false, null);
			// The PDF is built on a pool thread while the progress window blocks the UI modally.
			// Control access from the worker goes through Invoke.
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(work_GeneratePDF), pw);
			// ShowDialog blocks this handler until the progress window closes, and the cursor is
			// reset only after that.
			pw.ShowDialog();
			Cursor = Cursors.Default;
		}

		private void work_GeneratePDF(Object status)
		{
			// status is the progress window queued by saveToPDF.
			LorsaLia.IProgressCallback cb = status as LorsaLia.IProgressCallback;
			// The progress range is one step per named logical channel, with at least 1 so the
			// range is never empty.
			cb.Begin(0, namedLogCharts == 0 ? 1 : namedLogCharts);
			cb.SetText("Generating PDF...");

			// we are off the EDT, so must drag information over from the controls
			C1.Win.C1Chart.C1Chart log = log1;
			ComboBox cb2 = logcb1;

			C1PdfDocument doc = new C1.C1Pdf.C1PdfDocument();
			// The PDF pages are landscape.
			doc.Landscape = true;
			doc.Clear();
			RectangleF pagerect = doc.PageRectangle;
			// Page area less 17 units each side horizontally and 22 vertically. The top 40% holds
			// logical traces and the rest holds the main chart.
			pagerect.Inflate(-17, -22);
			float logHeight = pagerect.Height * 0.4f;
			float mainHeight = pagerect.Height - logHeight;
			float top = pagerect.Top;

			// State saved before the export and restored in the final Invoke block.
			int previousSelection = -1;
			Size previousSize = Size.Empty;
			int offLeft = 0;
			int offRight = 0;

			// Invoke runs this on the UI thread and waits, so the values set inside are visible to
			// the worker afterwards.
			Invoke((MethodInvoker)delegate()
			{
				previousSize = new Size(this.Width, this.Height);
				// A fixed 800x600 form size gives the same chart layout in every report. The old
				// size is restored at the end.
				this.Size = new Size(800, 600);
				// move graph start/end points just slightly to accommodate difficult aspects
				offLeft = 5;
				offRight = 10;

				// The other logical charts and combos are hidden during export and shown again
				// afterwards.
				hideShowLogicals(false);

				log.UseAntiAliasedGraphics = true;
				log.UseAntiAliasedText = true;
				log.ChartArea.Margins.Left = 0;
				log.ChartArea.Margins.Right = 0;
				// Rendering once makes GetAxisRect report the current layout, as in
				// adjustAxisPositions.
				log.GetImage().Dispose();
				System.Drawing.Rectangle mar2 = this.main.ChartArea.AxisX.GetAxisRect();
				// Aligns log1 with main as adjustAxisPositions does, plus small offsets of 5 on
				// the left and 10 on the right.
				log.ChartArea.Margins.Left = mar2.Left - log.ChartArea.AxisX.GetAxisRect().Left + offLeft;
				log.ChartArea.Margins.Right = -(mar2.Right - log.ChartArea.AxisX.GetAxisRect().Right) + offRight;
				previousSelection = cb2.SelectedIndex;
			});

			// A failure (a locked file, say) still restores the form and closes the progress window.
			Exception failure = null;
			try
			{
			// si is the next logcb1 index to try, and n counts the traces on the current page.
			int si = 0;
			int n = 0;
			float xoff = 48;
			RectangleF mr = RectangleF.Empty;
			Image mimg = null;
			Invoke((MethodInvoker)delegate()
			{
				// force initialize to zero (see use for mechanism below)
				// main
				this.main.ChartArea.AxisX.ValueLabels[""].Value = this.main.ChartArea.AxisX.Min - 1;
				this.main.ChartArea.AxisY.ValueLabels[""].Value = this.main.ChartArea.AxisY.Min - 1;
				this.main.ChartArea.AxisY2.ValueLabels[""].Value = this.main.ChartArea.AxisY2.Min - 1;
				this.main.UseAntiAliasedGraphics = true;
				this.main.UseAntiAliasedText = true;
				// The scroll bar is hidden for the image and shown again below.
				this.main.ChartArea.AxisX.ScrollBar.Visible = false;
				this.main.GetImage().Dispose();
				// The main chart fills the lower part of the page, shifted right by half of xoff
				// to leave room for labels.
				mr = new RectangleF(pagerect.X + xoff / 2, logHeight + top, pagerect.Width - xoff / 2, mainHeight);
				// Captured once and drawn again on every page.
				mimg = GetHighResMetafile(this.main, "<main>", mr);
				// reset to normal
				this.main.ChartArea.AxisX.ValueLabels[""].Value = (this.main.ChartArea.AxisX.Max + this.main.ChartArea.AxisX.Min) / 2;
				// The Y crosshairs go to their axis midpoints, not back to their earlier
				// positions.
				this.main.ChartArea.AxisY.ValueLabels[0].Value = (this.main.ChartArea.AxisY.Max + this.main.ChartArea.AxisY.Min) / 2;
				this.main.ChartArea.AxisY2.ValueLabels[0].Value = (this.main.ChartArea.AxisY2.Max + this.main.ChartArea.AxisY2.Min) / 2;
				this.main.UseAntiAliasedGraphics = false;
				this.main.UseAntiAliasedText = false;
				this.main.ChartArea.AxisX.ScrollBar.Visible = true;
			});
			if (namedLogCharts > 0)
			{
				// do the logical charts
				float each = logHeight / 8;
				// each divides the log area into eight slots per page, and each trace uses 90% of
				// its slot. For example, a log area of 200 gives slots of 25 and traces 22.5 high.
				for (int c = 0; c < namedLogCharts; ++c)
				{
					// Advances the progress window by one named channel.
					cb.StepTo(c);

					// select the next logical
					String annot = String.Empty;
					Invoke((MethodInvoker)delegate()
					{
						// go to the named one
						do
						{
							// Steps on through the combo items until one is at least 11 characters
							// long. A bare entry such as "(din  001)" is exactly 10 characters, so
							// only entries with an appended symbol name pass. si is kept across
							// loop passes, so each page slot takes the next named entry after the
							// previous one. The loop relies on there being namedLogCharts named
							// entries.
							cb2.SelectedIndex = si++;
						} while (cb2.SelectedItem.ToString().Length < 11);	// cheap easy test for namedness

						// force update of the chart control
						logcb_SelectionChangeCommitted(cb2, null);
						// The label drawn beside the trace is the item text between the
						// parentheses, for example "din  005".
						annot = cb2.SelectedItem.ToString().Substring(1);
					});
					annot = annot.Substring(0, annot.IndexOf(')'));

					// The trace rectangle starts xoff/2 right of the page edge and is 90% of the
					// slot height.
					RectangleF r = new RectangleF(pagerect.X + xoff / 2, top, pagerect.Width - xoff / 2, each * 0.9f);
					// The label box starts at the page's left edge and is 48 units wide. It is
					// moved down by half the text height.
					RectangleF r2 = new RectangleF(pagerect.X, top + doc.MeasureString(annot, this.main.ChartArea.AxisY.Font).Height / 2, xoff, each * 0.9f);
					Image img = GetHighResMetafile(log, annot, r);
					doc.DrawImage(img, r, ContentAlignment.MiddleCenter, ImageSizeModeEnum.Stretch);
					// The label is drawn in main's Y axis font.
					doc.DrawString(annot, main.ChartArea.AxisY.Font, System.Drawing.Brushes.Black, r2);
					top += each;
					++n;
					// After the eighth trace the page is finished with the main chart and drawing
					// returns to the top.
					if (n >= 8)
					{
						// Every full page repeats the main chart in its lower part.
						if (mimg != null)
						{
							doc.DrawImage(mimg, mr, ContentAlignment.MiddleCenter, ImageSizeModeEnum.Stretch);
						}
						// A new page is started only when more channels remain, so no blank
						// trailing page is produced.
						if (c != namedLogCharts - 1)
						{
							doc.NewPage();
						}
						n = 0;
						top = pagerect.Top;
					}
				}
				// A final page that is only partly filled still gets the main chart.
				if (n > 0 && mimg != null)
				{
					doc.DrawImage(mimg, mr, ContentAlignment.MiddleCenter, ImageSizeModeEnum.Stretch);
				}
			}
			else
			{
				// With no named channels, the main chart takes the whole page.
				logHeight = 0;
				mainHeight = pagerect.Height;
				// The rectangle is rebuilt at the full height. mimg was rendered for the shorter
				// rectangle and is stretched to fit.
				mr = new RectangleF(pagerect.X + xoff / 2, logHeight + top, pagerect.Width - xoff / 2, mainHeight);
				if (mimg != null)
				{
					doc.DrawImage(mimg, mr, ContentAlignment.MiddleCenter, ImageSizeModeEnum.Stretch);
				}
			}

			// Inside the try, so a save failure is reported only after the form is restored.
			doc.Save(savePDF.FileName);
			}
			catch (Exception ex)
			{
				failure = ex;
			}

			// Runs whether or not the export failed.
			Invoke((MethodInvoker)delegate()
			{
				// Restores the user's logcb1 selection and reloads log1 with it.
				cb2.SelectedIndex = previousSelection;
				logcb_SelectionChangeCommitted(cb2, null);
				log.UseAntiAliasedGraphics = false;
				log.UseAntiAliasedText = false;

				// keep the same as main
				log.ChartArea.AxisX.ValueLabels["A"].Value = this.main.ChartArea.AxisX.ValueLabels["A"].Value;
				log.ChartArea.AxisX.ValueLabels["B"].Value = this.main.ChartArea.AxisX.ValueLabels["B"].Value;

				hideShowLogicals(true);

				if (!previousSize.Equals(Size.Empty))
				{
					Size = previousSize;
				}
				// Margins are recomputed after the size is restored, because they depend on the
				// current layout.
				log.ChartArea.Margins.Left = 0;
				log.ChartArea.Margins.Right = 0;
				log.GetImage().Dispose();
				System.Drawing.Rectangle mar2 = this.main.ChartArea.AxisX.GetAxisRect();
				log.ChartArea.Margins.Left = mar2.Left - log.ChartArea.AxisX.GetAxisRect().Left;
				log.ChartArea.Margins.Right = -(mar2.Right - log.ChartArea.AxisX.GetAxisRect().Right);
			});

			// Called before any error message, whether or not the save succeeded.
			cb.End();
			if (failure != null)
			{
				Invoke((MethodInvoker)delegate()
				{
					MessageBox.Show(this, "Unable to write the PDF: " + failure.Message, "QuickScope", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				});
			}
		}

		/// <summary>
		/// Hides or shows every logical chart and log combo. main always stays visible.
		/// </summary>
		internal void hideShowLogicals(bool show)
		{
			foreach (C1.Win.C1Chart.C1Chart c in charts)
			{
				if (!c.Equals(main))
				{
					c.Visible = show;
				}
			}
			foreach (ComboBox cb in logcombos)
			{
				cb.Visible = show;
			}
		}

		private void main_MouseMove(object sender, MouseEventArgs e)
		{
			// Outside the plot area nothing changes, so the last readout stays.
			C1.Win.C1Chart.ChartRegionEnum region = main.ChartRegionFromCoord(e.X, e.Y);
			double x = 0;
			double y1 = 0;
			double y2 = 0;


			if (region == C1.Win.C1Chart.ChartRegionEnum.PlotArea)
			{
				// Group 0 maps to the left Y axis and group 1 to the right one, as in
				// clearAndLoadMainChart.
				for (int i = 0; i < 2; ++i)
				{
					C1.Win.C1Chart.ChartGroup grp = main.ChartGroups[i] as C1.Win.C1Chart.ChartGroup;
					float retX = 0;
					float retY = 0;
					// Each chart group has its own Y axis, so the coordinate is converted once per
					// group. Group 0 gives Y1 and group 1 gives Y2.
					if (grp.CoordToDataCoord(e.X, e.Y, ref retX, ref retY))
					{
						// The X crosshair follows the mouse. Both groups set it to the same X.
						main.ChartArea.AxisX.ValueLabels[""].Value = retX;
						x = retX;
						if (i == 0)
						{
							y1 = retY;
							main.ChartArea.AxisY.ValueLabels[0].Value = retY;
						}
						else
						{
							y2 = retY;
							main.ChartArea.AxisY2.ValueLabels[0].Value = retY;
						}
					}
				}
				// Only the Y axes that have data are shown, as flagged by clearAndLoadMainChart.
				if (hasY1 && hasY2)
				{
					// X uses three decimals and Y values up to six significant digits, so
					// 0.123456789 shows as 0.123457.
					xyyValues.Text = String.Format("X={0:#0.000} Y1={1:g6} Y2={2:g6}", x, y1, y2);
				}
				else if (hasY1)
				{
					xyyValues.Text = String.Format("X={0:#0.000} Y1={1:g6}", x, y1);
				}
				else if (hasY2)
				{
					xyyValues.Text = String.Format("X={0:#0.000} Y2={1:g6}", x, y2);
				}
				else
				{
					xyyValues.Text = String.Empty;
				}
			}
		}

		/// <summary>
		/// Returns a bitmap four times the rectangle's size at 384 dpi, so it prints at the
		/// rectangle's size at 96 dpi. For example, a 700 x 200 rectangle gives a 2800 x 800
		/// bitmap.
		/// </summary>
		private static System.Drawing.Image GetHighResMetafile(C1.Win.C1Chart.C1Chart chart, String description, RectangleF rect)
		{
			// Mono has no printer measurement context and does not play back recorded metafiles,
			// so the chart is drawn into a bitmap at four times the screen resolution instead.
			System.Drawing.Size size = rect == RectangleF.Empty ? chart.Size : new System.Drawing.Size((int)rect.Width, (int)rect.Height);
			// Math.Max keeps a zero-size rectangle from producing an invalid bitmap.
			System.Drawing.Bitmap img1 = new System.Drawing.Bitmap(Math.Max(1, size.Width * 4), Math.Max(1, size.Height * 4));
			img1.SetResolution(384, 384);
			using (System.Drawing.Graphics drawingGraph = System.Drawing.Graphics.FromImage(img1))
			{
				// The scale lets the chart draw in its normal coordinates while filling the larger
				// bitmap.
				drawingGraph.ScaleTransform(4, 4);
				// Then we ask the entire control to paint itself
				if (rect == RectangleF.Empty)
				{
					// An empty rectangle means the chart is drawn at its on-screen size.
					chart.Draw(drawingGraph, new System.Drawing.Rectangle(System.Drawing.Point.Empty, chart.Size));
				}
				else
				{
					chart.Draw(drawingGraph, new System.Drawing.Rectangle(0, 0, (int)rect.Width, (int)rect.Height));
				}
			}
			return img1;
		}

		private void QBQuickScope_Shown(object sender, EventArgs e)
		{
			// Ends the wait cursor set in the constructor.
			Cursor.Current = Cursors.Default;
		}




		protected override void Dispose(bool disposing)
		{
			// Disposes the components container when there is one, then lets the base form dispose
			// its controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBQuickScope));
			this.innerPanel = new System.Windows.Forms.TableLayoutPanel();
			this.logcb8 = new System.Windows.Forms.ComboBox();
			this.logcb7 = new System.Windows.Forms.ComboBox();
			this.logcb6 = new System.Windows.Forms.ComboBox();
			this.logcb5 = new System.Windows.Forms.ComboBox();
			this.logcb4 = new System.Windows.Forms.ComboBox();
			this.log8 = new C1.Win.C1Chart.C1Chart();
			this.log7 = new C1.Win.C1Chart.C1Chart();
			this.log6 = new C1.Win.C1Chart.C1Chart();
			this.log5 = new C1.Win.C1Chart.C1Chart();
			this.log4 = new C1.Win.C1Chart.C1Chart();
			this.logcb3 = new System.Windows.Forms.ComboBox();
			this.logcb2 = new System.Windows.Forms.ComboBox();
			this.log3 = new C1.Win.C1Chart.C1Chart();
			this.log2 = new C1.Win.C1Chart.C1Chart();
			this.main = new C1.Win.C1Chart.C1Chart();
			this.log1 = new C1.Win.C1Chart.C1Chart();
			this.logcb1 = new System.Windows.Forms.ComboBox();
			this.mainGraphSelPanel = new System.Windows.Forms.TableLayoutPanel();
			this.selPanel8 = new System.Windows.Forms.Panel();
			this.selPanel7 = new System.Windows.Forms.Panel();
			this.selPanel6 = new System.Windows.Forms.Panel();
			this.selPanel5 = new System.Windows.Forms.Panel();
			this.selPanel4 = new System.Windows.Forms.Panel();
			this.selPanel3 = new System.Windows.Forms.Panel();
			this.selPanel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.selPanel1 = new System.Windows.Forms.Panel();
			this.centerPanel = new System.Windows.Forms.Panel();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.captureDepthButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.cap50pt = new System.Windows.Forms.ToolStripMenuItem();
			this.cap100pt = new System.Windows.Forms.ToolStripMenuItem();
			this.cap200pt = new System.Windows.Forms.ToolStripMenuItem();
			this.cap300pt = new System.Windows.Forms.ToolStripMenuItem();
			this.cap400pt = new System.Windows.Forms.ToolStripMenuItem();
			this.cap500pt = new System.Windows.Forms.ToolStripMenuItem();
			this.triggerModeButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.immediateTrigger = new System.Windows.Forms.ToolStripMenuItem();
			this.waitForQS4Trigger = new System.Windows.Forms.ToolStripMenuItem();
			this.captureButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.stopButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.statusText = new System.Windows.Forms.ToolStripStatusLabel();
			this.valueAB = new System.Windows.Forms.ToolStripStatusLabel();
			this.xyyValues = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.connectButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.addNewController = new System.Windows.Forms.ToolStripMenuItem();
			this.resyncButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.loadCapture = new System.Windows.Forms.ToolStripButton();
			this.generatePDF = new System.Windows.Forms.ToolStripButton();
			this.saveCapture = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.quickviewButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.textbox_PointsOverride = new System.Windows.Forms.ToolStripTextBox();
			this.saveData = new System.Windows.Forms.SaveFileDialog();
			this.savePDF = new System.Windows.Forms.SaveFileDialog();
			this.rightcb4 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.rightcb3 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.rightcb2 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.rightcb1 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.leftcb4 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.leftcb3 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.leftcb2 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.leftcb1 = new QuickBuilder.Util.AutoCompleteComboBox();
			this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			this.innerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.log8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.main)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.log1)).BeginInit();
			this.mainGraphSelPanel.SuspendLayout();
			this.centerPanel.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// innerPanel
			// 
			this.innerPanel.ColumnCount = 2;
			this.innerPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.innerPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.innerPanel.Controls.Add(this.logcb8, 0, 7);
			this.innerPanel.Controls.Add(this.logcb7, 0, 6);
			this.innerPanel.Controls.Add(this.logcb6, 0, 5);
			this.innerPanel.Controls.Add(this.logcb5, 0, 4);
			this.innerPanel.Controls.Add(this.logcb4, 0, 3);
			this.innerPanel.Controls.Add(this.log8, 1, 7);
			this.innerPanel.Controls.Add(this.log7, 1, 6);
			this.innerPanel.Controls.Add(this.log6, 1, 5);
			this.innerPanel.Controls.Add(this.log5, 1, 4);
			this.innerPanel.Controls.Add(this.log4, 1, 3);
			this.innerPanel.Controls.Add(this.logcb3, 0, 2);
			this.innerPanel.Controls.Add(this.logcb2, 0, 1);
			this.innerPanel.Controls.Add(this.log3, 1, 2);
			this.innerPanel.Controls.Add(this.log2, 1, 1);
			this.innerPanel.Controls.Add(this.main, 1, 8);
			this.innerPanel.Controls.Add(this.log1, 1, 0);
			this.innerPanel.Controls.Add(this.logcb1, 0, 0);
			this.innerPanel.Controls.Add(this.mainGraphSelPanel, 0, 8);
			this.innerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.innerPanel.Location = new System.Drawing.Point(0, 22);
			this.innerPanel.Name = "innerPanel";
			this.innerPanel.RowCount = 9;
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.innerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.innerPanel.Size = new System.Drawing.Size(792, 519);
			this.innerPanel.TabIndex = 2;
			// 
			// logcb8
			// 
			this.logcb8.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb8.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb8.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb8.DropDownWidth = 196;
			this.logcb8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb8.FormattingEnabled = true;
			this.logcb8.Location = new System.Drawing.Point(3, 199);
			this.logcb8.Name = "logcb8";
			this.logcb8.Size = new System.Drawing.Size(94, 21);
			this.logcb8.Sorted = true;
			this.logcb8.TabIndex = 18;
			// 
			// logcb7
			// 
			this.logcb7.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb7.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb7.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb7.DropDownWidth = 196;
			this.logcb7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb7.FormattingEnabled = true;
			this.logcb7.Location = new System.Drawing.Point(3, 171);
			this.logcb7.Name = "logcb7";
			this.logcb7.Size = new System.Drawing.Size(94, 21);
			this.logcb7.Sorted = true;
			this.logcb7.TabIndex = 17;
			// 
			// logcb6
			// 
			this.logcb6.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb6.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb6.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb6.DropDownWidth = 196;
			this.logcb6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb6.FormattingEnabled = true;
			this.logcb6.Location = new System.Drawing.Point(3, 143);
			this.logcb6.Name = "logcb6";
			this.logcb6.Size = new System.Drawing.Size(94, 21);
			this.logcb6.Sorted = true;
			this.logcb6.TabIndex = 16;
			// 
			// logcb5
			// 
			this.logcb5.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb5.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb5.DropDownWidth = 196;
			this.logcb5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb5.FormattingEnabled = true;
			this.logcb5.Location = new System.Drawing.Point(3, 115);
			this.logcb5.Name = "logcb5";
			this.logcb5.Size = new System.Drawing.Size(94, 21);
			this.logcb5.Sorted = true;
			this.logcb5.TabIndex = 15;
			// 
			// logcb4
			// 
			this.logcb4.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb4.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb4.DropDownWidth = 196;
			this.logcb4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb4.FormattingEnabled = true;
			this.logcb4.Location = new System.Drawing.Point(3, 87);
			this.logcb4.Name = "logcb4";
			this.logcb4.Size = new System.Drawing.Size(94, 21);
			this.logcb4.Sorted = true;
			this.logcb4.TabIndex = 14;
			// 
			// log8
			// 
			this.log8.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log8.BackColor = System.Drawing.Color.White;
			this.log8.Location = new System.Drawing.Point(100, 196);
			this.log8.Margin = new System.Windows.Forms.Padding(0);
			this.log8.Name = "log8";
			this.log8.PropBag = ((string)(resources.GetObject("log8.PropBag")));
			this.log8.Size = new System.Drawing.Size(692, 28);
			this.log8.TabIndex = 13;
			// 
			// log7
			// 
			this.log7.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log7.BackColor = System.Drawing.Color.White;
			this.log7.Location = new System.Drawing.Point(100, 168);
			this.log7.Margin = new System.Windows.Forms.Padding(0);
			this.log7.Name = "log7";
			this.log7.PropBag = ((string)(resources.GetObject("log7.PropBag")));
			this.log7.Size = new System.Drawing.Size(692, 28);
			this.log7.TabIndex = 12;
			// 
			// log6
			// 
			this.log6.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log6.BackColor = System.Drawing.Color.White;
			this.log6.Location = new System.Drawing.Point(100, 140);
			this.log6.Margin = new System.Windows.Forms.Padding(0);
			this.log6.Name = "log6";
			this.log6.PropBag = ((string)(resources.GetObject("log6.PropBag")));
			this.log6.Size = new System.Drawing.Size(692, 28);
			this.log6.TabIndex = 11;
			// 
			// log5
			// 
			this.log5.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log5.BackColor = System.Drawing.Color.White;
			this.log5.Location = new System.Drawing.Point(100, 112);
			this.log5.Margin = new System.Windows.Forms.Padding(0);
			this.log5.Name = "log5";
			this.log5.PropBag = ((string)(resources.GetObject("log5.PropBag")));
			this.log5.Size = new System.Drawing.Size(692, 28);
			this.log5.TabIndex = 10;
			// 
			// log4
			// 
			this.log4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log4.BackColor = System.Drawing.Color.White;
			this.log4.Location = new System.Drawing.Point(100, 84);
			this.log4.Margin = new System.Windows.Forms.Padding(0);
			this.log4.Name = "log4";
			this.log4.PropBag = ((string)(resources.GetObject("log4.PropBag")));
			this.log4.Size = new System.Drawing.Size(692, 28);
			this.log4.TabIndex = 9;
			// 
			// logcb3
			// 
			this.logcb3.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb3.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb3.DropDownWidth = 196;
			this.logcb3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb3.FormattingEnabled = true;
			this.logcb3.Location = new System.Drawing.Point(3, 59);
			this.logcb3.Name = "logcb3";
			this.logcb3.Size = new System.Drawing.Size(94, 21);
			this.logcb3.Sorted = true;
			this.logcb3.TabIndex = 8;
			// 
			// logcb2
			// 
			this.logcb2.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb2.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb2.DropDownWidth = 196;
			this.logcb2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb2.FormattingEnabled = true;
			this.logcb2.Location = new System.Drawing.Point(3, 31);
			this.logcb2.Name = "logcb2";
			this.logcb2.Size = new System.Drawing.Size(94, 21);
			this.logcb2.Sorted = true;
			this.logcb2.TabIndex = 7;
			// 
			// log3
			// 
			this.log3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log3.BackColor = System.Drawing.Color.White;
			this.log3.Location = new System.Drawing.Point(100, 56);
			this.log3.Margin = new System.Windows.Forms.Padding(0);
			this.log3.Name = "log3";
			this.log3.PropBag = ((string)(resources.GetObject("log3.PropBag")));
			this.log3.Size = new System.Drawing.Size(692, 28);
			this.log3.TabIndex = 6;
			// 
			// log2
			// 
			this.log2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log2.BackColor = System.Drawing.Color.White;
			this.log2.Location = new System.Drawing.Point(100, 28);
			this.log2.Margin = new System.Windows.Forms.Padding(0);
			this.log2.Name = "log2";
			this.log2.PropBag = ((string)(resources.GetObject("log2.PropBag")));
			this.log2.Size = new System.Drawing.Size(692, 28);
			this.log2.TabIndex = 5;
			// 
			// main
			// 
			this.main.BackColor = System.Drawing.Color.White;
			this.main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.main.Interaction.Enabled = true;
			this.main.Interaction.RotateData = "AxesXY;None;None";
			this.main.Interaction.ScaleData = "AxesXY;None;None";
			this.main.Interaction.TranslationData = "AxesXY;None;None";
			this.main.Interaction.ZoomData = "AxesXY;None;Left";
			this.main.Location = new System.Drawing.Point(100, 224);
			this.main.Margin = new System.Windows.Forms.Padding(0);
			this.main.Name = "main";
			this.main.PropBag = ((string)(resources.GetObject("main.PropBag")));
			this.main.Size = new System.Drawing.Size(692, 295);
			this.main.TabIndex = 4;
			this.main.DoubleClick += new System.EventHandler(this.main_DoubleClick);
			this.main.MouseMove += new System.Windows.Forms.MouseEventHandler(this.main_MouseMove);
			this.main.ChartChanged += new System.EventHandler(this.main_ChartChanged);
			// 
			// log1
			// 
			this.log1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.log1.BackColor = System.Drawing.Color.White;
			this.log1.Location = new System.Drawing.Point(100, 0);
			this.log1.Margin = new System.Windows.Forms.Padding(0);
			this.log1.Name = "log1";
			this.log1.PropBag = ((string)(resources.GetObject("log1.PropBag")));
			this.log1.Size = new System.Drawing.Size(692, 28);
			this.log1.TabIndex = 0;
			// 
			// logcb1
			// 
			this.logcb1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.logcb1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.logcb1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logcb1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logcb1.DropDownWidth = 196;
			this.logcb1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.logcb1.FormattingEnabled = true;
			this.logcb1.Location = new System.Drawing.Point(3, 3);
			this.logcb1.Name = "logcb1";
			this.logcb1.Size = new System.Drawing.Size(94, 21);
			this.logcb1.Sorted = true;
			this.logcb1.TabIndex = 1;
			// 
			// mainGraphSelPanel
			// 
			this.mainGraphSelPanel.ColumnCount = 2;
			this.mainGraphSelPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainGraphSelPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.mainGraphSelPanel.Controls.Add(this.selPanel8, 1, 9);
			this.mainGraphSelPanel.Controls.Add(this.selPanel7, 1, 8);
			this.mainGraphSelPanel.Controls.Add(this.selPanel6, 1, 7);
			this.mainGraphSelPanel.Controls.Add(this.selPanel5, 1, 6);
			this.mainGraphSelPanel.Controls.Add(this.selPanel4, 1, 4);
			this.mainGraphSelPanel.Controls.Add(this.selPanel3, 1, 3);
			this.mainGraphSelPanel.Controls.Add(this.selPanel2, 1, 2);
			this.mainGraphSelPanel.Controls.Add(this.rightcb4, 0, 9);
			this.mainGraphSelPanel.Controls.Add(this.rightcb3, 0, 8);
			this.mainGraphSelPanel.Controls.Add(this.rightcb2, 0, 7);
			this.mainGraphSelPanel.Controls.Add(this.rightcb1, 0, 6);
			this.mainGraphSelPanel.Controls.Add(this.leftcb4, 0, 4);
			this.mainGraphSelPanel.Controls.Add(this.leftcb3, 0, 3);
			this.mainGraphSelPanel.Controls.Add(this.leftcb2, 0, 2);
			this.mainGraphSelPanel.Controls.Add(this.leftcb1, 0, 1);
			this.mainGraphSelPanel.Controls.Add(this.label1, 0, 0);
			this.mainGraphSelPanel.Controls.Add(this.label2, 0, 5);
			this.mainGraphSelPanel.Controls.Add(this.selPanel1, 1, 1);
			this.mainGraphSelPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainGraphSelPanel.Location = new System.Drawing.Point(3, 227);
			this.mainGraphSelPanel.Name = "mainGraphSelPanel";
			this.mainGraphSelPanel.RowCount = 10;
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.mainGraphSelPanel.Size = new System.Drawing.Size(94, 289);
			this.mainGraphSelPanel.TabIndex = 19;
			// 
			// selPanel8
			// 
			this.selPanel8.BackColor = System.Drawing.Color.OliveDrab;
			this.selPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel8.Location = new System.Drawing.Point(88, 263);
			this.selPanel8.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel8.Name = "selPanel8";
			this.selPanel8.Size = new System.Drawing.Size(6, 26);
			this.selPanel8.TabIndex = 17;
			// 
			// selPanel7
			// 
			this.selPanel7.BackColor = System.Drawing.Color.DarkSlateGray;
			this.selPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel7.Location = new System.Drawing.Point(88, 238);
			this.selPanel7.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel7.Name = "selPanel7";
			this.selPanel7.Size = new System.Drawing.Size(6, 25);
			this.selPanel7.TabIndex = 16;
			// 
			// selPanel6
			// 
			this.selPanel6.BackColor = System.Drawing.Color.CornflowerBlue;
			this.selPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel6.Location = new System.Drawing.Point(88, 213);
			this.selPanel6.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel6.Name = "selPanel6";
			this.selPanel6.Size = new System.Drawing.Size(6, 25);
			this.selPanel6.TabIndex = 15;
			// 
			// selPanel5
			// 
			this.selPanel5.BackColor = System.Drawing.Color.Chocolate;
			this.selPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel5.Location = new System.Drawing.Point(88, 188);
			this.selPanel5.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel5.Name = "selPanel5";
			this.selPanel5.Size = new System.Drawing.Size(6, 25);
			this.selPanel5.TabIndex = 14;
			// 
			// selPanel4
			// 
			this.selPanel4.BackColor = System.Drawing.Color.DarkGreen;
			this.selPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel4.Location = new System.Drawing.Point(88, 119);
			this.selPanel4.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel4.Name = "selPanel4";
			this.selPanel4.Size = new System.Drawing.Size(6, 25);
			this.selPanel4.TabIndex = 13;
			// 
			// selPanel3
			// 
			this.selPanel3.BackColor = System.Drawing.Color.DeepPink;
			this.selPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel3.Location = new System.Drawing.Point(88, 94);
			this.selPanel3.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel3.Name = "selPanel3";
			this.selPanel3.Size = new System.Drawing.Size(6, 25);
			this.selPanel3.TabIndex = 12;
			// 
			// selPanel2
			// 
			this.selPanel2.BackColor = System.Drawing.Color.Indigo;
			this.selPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel2.Location = new System.Drawing.Point(88, 69);
			this.selPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel2.Name = "selPanel2";
			this.selPanel2.Size = new System.Drawing.Size(6, 25);
			this.selPanel2.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 44);
			this.label1.TabIndex = 0;
			this.label1.Text = "left";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(3, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 44);
			this.label2.TabIndex = 1;
			this.label2.Text = "right";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// selPanel1
			// 
			this.selPanel1.BackColor = System.Drawing.Color.Blue;
			this.selPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selPanel1.Location = new System.Drawing.Point(88, 44);
			this.selPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.selPanel1.Name = "selPanel1";
			this.selPanel1.Size = new System.Drawing.Size(6, 25);
			this.selPanel1.TabIndex = 10;
			// 
			// centerPanel
			// 
			this.centerPanel.Controls.Add(this.innerPanel);
			this.centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centerPanel.Location = new System.Drawing.Point(0, 0);
			this.centerPanel.Name = "centerPanel";
			this.centerPanel.Padding = new System.Windows.Forms.Padding(0, 22, 0, 25);
			this.centerPanel.Size = new System.Drawing.Size(792, 566);
			this.centerPanel.TabIndex = 3;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.captureDepthButton,
            this.triggerModeButton,
            this.captureButton,
            this.stopButton,
            this.statusText,
            this.valueAB,
            this.xyyValues});
			this.statusStrip.Location = new System.Drawing.Point(0, 544);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(792, 22);
			this.statusStrip.TabIndex = 4;
			// 
			// captureDepthButton
			// 
			this.captureDepthButton.AutoSize = false;
			this.captureDepthButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.captureDepthButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cap50pt,
            this.cap100pt,
            this.cap200pt,
            this.cap300pt,
            this.cap400pt,
            this.cap500pt});
			this.captureDepthButton.Image = ((System.Drawing.Image)(resources.GetObject("captureDepthButton.Image")));
			this.captureDepthButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.captureDepthButton.Name = "captureDepthButton";
			this.captureDepthButton.Size = new System.Drawing.Size(70, 20);
			this.captureDepthButton.Text = "100 points";
			this.captureDepthButton.ToolTipText = "Capture depth";
			this.captureDepthButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.captureDepthButton_DropDownItemClicked);
			// 
			// cap50pt
			// 
			this.cap50pt.Name = "cap50pt";
			this.cap50pt.Size = new System.Drawing.Size(128, 22);
			this.cap50pt.Text = "50 points";
			// 
			// cap100pt
			// 
			this.cap100pt.Name = "cap100pt";
			this.cap100pt.Size = new System.Drawing.Size(128, 22);
			this.cap100pt.Text = "100 points";
			// 
			// cap200pt
			// 
			this.cap200pt.Name = "cap200pt";
			this.cap200pt.Size = new System.Drawing.Size(128, 22);
			this.cap200pt.Text = "200 points";
			// 
			// cap300pt
			// 
			this.cap300pt.Name = "cap300pt";
			this.cap300pt.Size = new System.Drawing.Size(128, 22);
			this.cap300pt.Text = "300 points";
			// 
			// cap400pt
			// 
			this.cap400pt.Name = "cap400pt";
			this.cap400pt.Size = new System.Drawing.Size(128, 22);
			this.cap400pt.Text = "400 points";
			// 
			// cap500pt
			// 
			this.cap500pt.Name = "cap500pt";
			this.cap500pt.Size = new System.Drawing.Size(128, 22);
			this.cap500pt.Text = "500 points";
			// 
			// triggerModeButton
			// 
			this.triggerModeButton.AutoSize = false;
			this.triggerModeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.triggerModeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.immediateTrigger,
            this.waitForQS4Trigger});
			this.triggerModeButton.Image = ((System.Drawing.Image)(resources.GetObject("triggerModeButton.Image")));
			this.triggerModeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.triggerModeButton.Name = "triggerModeButton";
			this.triggerModeButton.Size = new System.Drawing.Size(75, 20);
			this.triggerModeButton.Text = "Immediate";
			this.triggerModeButton.ToolTipText = "Trigger mode";
			this.triggerModeButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.triggerModeButton_DropDownItemClicked);
			// 
			// immediateTrigger
			// 
			this.immediateTrigger.Name = "immediateTrigger";
			this.immediateTrigger.Size = new System.Drawing.Size(176, 22);
			this.immediateTrigger.Text = "Immediate Capture";
			// 
			// waitForQS4Trigger
			// 
			this.waitForQS4Trigger.Name = "waitForQS4Trigger";
			this.waitForQS4Trigger.Size = new System.Drawing.Size(176, 22);
			this.waitForQS4Trigger.Text = "Triggered";
			// 
			// captureButton
			// 
			this.captureButton.AutoSize = false;
			this.captureButton.BackColor = System.Drawing.SystemColors.ControlDark;
			this.captureButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.captureButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.captureButton.Image = ((System.Drawing.Image)(resources.GetObject("captureButton.Image")));
			this.captureButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.captureButton.Name = "captureButton";
			this.captureButton.ShowDropDownArrow = false;
			this.captureButton.Size = new System.Drawing.Size(60, 20);
			this.captureButton.Text = "Capture";
			this.captureButton.Click += new System.EventHandler(this.captureButton_Click);
			// 
			// stopButton
			// 
			this.stopButton.AutoSize = false;
			this.stopButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.stopButton.Enabled = false;
			this.stopButton.Image = ((System.Drawing.Image)(resources.GetObject("stopButton.Image")));
			this.stopButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stopButton.Name = "stopButton";
			this.stopButton.ShowDropDownArrow = false;
			this.stopButton.Size = new System.Drawing.Size(20, 20);
			this.stopButton.Text = "Stop";
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
			// 
			// statusText
			// 
			this.statusText.AutoSize = false;
			this.statusText.Name = "statusText";
			this.statusText.Size = new System.Drawing.Size(125, 17);
			this.statusText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// valueAB
			// 
			this.valueAB.AutoSize = false;
			this.valueAB.DoubleClickEnabled = true;
			this.valueAB.Name = "valueAB";
			this.valueAB.Size = new System.Drawing.Size(175, 17);
			this.valueAB.ToolTipText = "AB marker information";
			this.valueAB.DoubleClick += new System.EventHandler(this.valueAB_DoubleClick);
			// 
			// xyyValues
			// 
			this.xyyValues.Name = "xyyValues";
			this.xyyValues.Size = new System.Drawing.Size(252, 17);
			this.xyyValues.Spring = true;
			this.xyyValues.ToolTipText = "X Y1 Y2 information";
			// 
			// toolStrip
			// 
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectButton,
            this.resyncButton,
            this.toolStripSeparator1,
            this.loadCapture,
            this.generatePDF,
            this.saveCapture,
            this.toolStripSeparator2,
            this.quickviewButton,
            this.toolStripSeparator3,
            this.toolStripLabel1,
            this.textbox_PointsOverride,
            this.toolStripLabel2});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(792, 25);
			this.toolStrip.TabIndex = 5;
			// 
			// connectButton
			// 
			this.connectButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.connectButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewController});
			this.connectButton.Image = ((System.Drawing.Image)(resources.GetObject("connectButton.Image")));
			this.connectButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.connectButton.Name = "connectButton";
			this.connectButton.Size = new System.Drawing.Size(29, 22);
			this.connectButton.Text = "connect to controller";
			// 
			// addNewController
			// 
			this.addNewController.Image = ((System.Drawing.Image)(resources.GetObject("addNewController.Image")));
			this.addNewController.Name = "addNewController";
			this.addNewController.Size = new System.Drawing.Size(135, 22);
			this.addNewController.Text = "<add new>";
			this.addNewController.ToolTipText = "add a new controller to this list";
			this.addNewController.Click += new System.EventHandler(this.addNewController_Click);
			// 
			// resyncButton
			// 
			this.resyncButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.resyncButton.Image = ((System.Drawing.Image)(resources.GetObject("resyncButton.Image")));
			this.resyncButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.resyncButton.Name = "resyncButton";
			this.resyncButton.Size = new System.Drawing.Size(23, 22);
			this.resyncButton.Text = "synchronize symbols";
			this.resyncButton.ToolTipText = "synchronize symbols from controller";
			this.resyncButton.Click += new System.EventHandler(this.resyncButton_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// loadCapture
			// 
			this.loadCapture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.loadCapture.Enabled = false;
			this.loadCapture.Image = ((System.Drawing.Image)(resources.GetObject("loadCapture.Image")));
			this.loadCapture.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.loadCapture.Name = "loadCapture";
			this.loadCapture.Size = new System.Drawing.Size(23, 22);
			this.loadCapture.Text = "load captured data";
			// 
			// generatePDF
			// 
			this.generatePDF.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.generatePDF.Image = ((System.Drawing.Image)(resources.GetObject("generatePDF.Image")));
			this.generatePDF.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.generatePDF.Name = "generatePDF";
			this.generatePDF.Size = new System.Drawing.Size(23, 22);
			this.generatePDF.Text = "generate a PDF";
			this.generatePDF.ToolTipText = "generate a PDF of the captured data";
			this.generatePDF.Click += new System.EventHandler(this.generatePDF_Click);
			// 
			// saveCapture
			// 
			this.saveCapture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveCapture.Image = ((System.Drawing.Image)(resources.GetObject("saveCapture.Image")));
			this.saveCapture.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveCapture.Name = "saveCapture";
			this.saveCapture.Size = new System.Drawing.Size(23, 22);
			this.saveCapture.Text = "save captured data";
			this.saveCapture.ToolTipText = "save captured data as an Excel spreadsheet";
			this.saveCapture.Click += new System.EventHandler(this.saveCapture_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// quickviewButton
			// 
			this.quickviewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.quickviewButton.Image = ((System.Drawing.Image)(resources.GetObject("quickviewButton.Image")));
			this.quickviewButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.quickviewButton.Name = "quickviewButton";
			this.quickviewButton.Size = new System.Drawing.Size(23, 22);
			this.quickviewButton.Text = "open a quick view for this controller";
			this.quickviewButton.Click += new System.EventHandler(this.quickviewButton_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(91, 22);
			this.toolStripLabel1.Text = "Points Override:";
			// 
			// textbox_PointsOverride
			// 
			this.textbox_PointsOverride.Name = "textbox_PointsOverride";
			this.textbox_PointsOverride.Size = new System.Drawing.Size(50, 25);
			this.textbox_PointsOverride.Text = "0";
			this.textbox_PointsOverride.ToolTipText = "When 0 the combo box is used to set the number of collection data points.\r\nNon-ze" +
				"ro allows you to collect more data points, up to the max for that controller.\r\n";
			// 
			// saveData
			// 
			this.saveData.DefaultExt = "xls";
			this.saveData.Filter = "Excel Documents|*.xls";
			this.saveData.Title = "Save captured data to...";
			// 
			// savePDF
			// 
			this.savePDF.DefaultExt = "pdf";
			this.savePDF.Filter = "PDF Documents|*.pdf";
			this.savePDF.Title = "Save captured data to...";
			// 
			// rightcb4
			// 
			this.rightcb4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rightcb4.DropDownWidth = 196;
			this.rightcb4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rightcb4.FormattingEnabled = true;
			this.rightcb4.LimitToList = true;
			this.rightcb4.Location = new System.Drawing.Point(3, 266);
			this.rightcb4.Name = "rightcb4";
			this.rightcb4.Size = new System.Drawing.Size(82, 21);
			this.rightcb4.Sorted = true;
			this.rightcb4.TabIndex = 9;
			this.rightcb4.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// rightcb3
			// 
			this.rightcb3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rightcb3.DropDownWidth = 196;
			this.rightcb3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rightcb3.FormattingEnabled = true;
			this.rightcb3.LimitToList = true;
			this.rightcb3.Location = new System.Drawing.Point(3, 241);
			this.rightcb3.Name = "rightcb3";
			this.rightcb3.Size = new System.Drawing.Size(82, 21);
			this.rightcb3.Sorted = true;
			this.rightcb3.TabIndex = 8;
			this.rightcb3.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// rightcb2
			// 
			this.rightcb2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rightcb2.DropDownWidth = 196;
			this.rightcb2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rightcb2.FormattingEnabled = true;
			this.rightcb2.LimitToList = true;
			this.rightcb2.Location = new System.Drawing.Point(3, 216);
			this.rightcb2.Name = "rightcb2";
			this.rightcb2.Size = new System.Drawing.Size(82, 21);
			this.rightcb2.Sorted = true;
			this.rightcb2.TabIndex = 7;
			this.rightcb2.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// rightcb1
			// 
			this.rightcb1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rightcb1.DropDownWidth = 196;
			this.rightcb1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rightcb1.FormattingEnabled = true;
			this.rightcb1.LimitToList = true;
			this.rightcb1.Location = new System.Drawing.Point(3, 191);
			this.rightcb1.Name = "rightcb1";
			this.rightcb1.Size = new System.Drawing.Size(82, 21);
			this.rightcb1.Sorted = true;
			this.rightcb1.TabIndex = 6;
			this.rightcb1.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// leftcb4
			// 
			this.leftcb4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftcb4.DropDownWidth = 196;
			this.leftcb4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.leftcb4.FormattingEnabled = true;
			this.leftcb4.LimitToList = true;
			this.leftcb4.Location = new System.Drawing.Point(3, 122);
			this.leftcb4.Name = "leftcb4";
			this.leftcb4.Size = new System.Drawing.Size(82, 21);
			this.leftcb4.Sorted = true;
			this.leftcb4.TabIndex = 5;
			this.leftcb4.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// leftcb3
			// 
			this.leftcb3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftcb3.DropDownWidth = 196;
			this.leftcb3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.leftcb3.FormattingEnabled = true;
			this.leftcb3.LimitToList = true;
			this.leftcb3.Location = new System.Drawing.Point(3, 97);
			this.leftcb3.Name = "leftcb3";
			this.leftcb3.Size = new System.Drawing.Size(82, 21);
			this.leftcb3.Sorted = true;
			this.leftcb3.TabIndex = 4;
			this.leftcb3.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// leftcb2
			// 
			this.leftcb2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftcb2.DropDownWidth = 196;
			this.leftcb2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.leftcb2.FormattingEnabled = true;
			this.leftcb2.LimitToList = true;
			this.leftcb2.Location = new System.Drawing.Point(3, 72);
			this.leftcb2.Name = "leftcb2";
			this.leftcb2.Size = new System.Drawing.Size(82, 21);
			this.leftcb2.Sorted = true;
			this.leftcb2.TabIndex = 3;
			this.leftcb2.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// leftcb1
			// 
			this.leftcb1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftcb1.DropDownWidth = 196;
			this.leftcb1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.leftcb1.FormattingEnabled = true;
			this.leftcb1.LimitToList = true;
			this.leftcb1.Location = new System.Drawing.Point(3, 47);
			this.leftcb1.Name = "leftcb1";
			this.leftcb1.Size = new System.Drawing.Size(82, 21);
			this.leftcb1.Sorted = true;
			this.leftcb1.TabIndex = 2;
			this.leftcb1.NotInList += new System.ComponentModel.CancelEventHandler(this.QBQuickScope_NotInList);
			// 
			// toolStripLabel2
			// 
			this.toolStripLabel2.Name = "toolStripLabel2";
			this.toolStripLabel2.Size = new System.Drawing.Size(251, 22);
			this.toolStripLabel2.Text = "2500 MAX for 5300, 5000 MAX for Incentive PC";
			// 
			// QBQuickScope
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.centerPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(630, 540);
			this.Name = "QBQuickScope";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "QuickScope";
			this.Load += new System.EventHandler(this.QBQuickScope_Load);
			this.Shown += new System.EventHandler(this.QBQuickScope_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QBQuickScope_FormClosing);
			this.Resize += new System.EventHandler(this.QBQuickScope_Resize);
			this.innerPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.log8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.main)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.log1)).EndInit();
			this.mainGraphSelPanel.ResumeLayout(false);
			this.mainGraphSelPanel.PerformLayout();
			this.centerPanel.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// InitializeComponent never assigns this, so Dispose finds it null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel innerPanel;
		private System.Windows.Forms.Panel centerPanel;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStrip toolStrip;
		/// <summary>
		/// Also the drawing surface for the PDF's logical traces.
		/// </summary>
		private C1.Win.C1Chart.C1Chart log1;
		/// <summary>
		/// Its items title the spreadsheet's bit columns and drive the PDF loop.
		/// </summary>
		private System.Windows.Forms.ComboBox logcb1;
		/// <summary>
		/// The two-axis main chart. Its X scale and axis rectangle set those of the other charts.
		/// </summary>
		private C1.Win.C1Chart.C1Chart main;
		private C1.Win.C1Chart.C1Chart log2;
		private C1.Win.C1Chart.C1Chart log3;
		private System.Windows.Forms.ComboBox logcb2;
		private System.Windows.Forms.ComboBox logcb3;
		private C1.Win.C1Chart.C1Chart log5;
		private C1.Win.C1Chart.C1Chart log4;
		private C1.Win.C1Chart.C1Chart log6;
		private C1.Win.C1Chart.C1Chart log8;
		private C1.Win.C1Chart.C1Chart log7;
		private System.Windows.Forms.ComboBox logcb4;
		private System.Windows.Forms.ComboBox logcb5;
		private System.Windows.Forms.ComboBox logcb6;
		private System.Windows.Forms.ComboBox logcb8;
		private System.Windows.Forms.ComboBox logcb7;
		private System.Windows.Forms.TableLayoutPanel mainGraphSelPanel;
		private System.Windows.Forms.Label label1;
		private QuickBuilder.Util.AutoCompleteComboBox leftcb2;
		private QuickBuilder.Util.AutoCompleteComboBox leftcb1;
		private System.Windows.Forms.Label label2;
		private QuickBuilder.Util.AutoCompleteComboBox leftcb3;
		private QuickBuilder.Util.AutoCompleteComboBox rightcb4;
		private QuickBuilder.Util.AutoCompleteComboBox rightcb3;
		private QuickBuilder.Util.AutoCompleteComboBox rightcb2;
		private QuickBuilder.Util.AutoCompleteComboBox rightcb1;
		private QuickBuilder.Util.AutoCompleteComboBox leftcb4;
		/// <summary>
		/// Its text, "N points", gives the capture depth when no override is set.
		/// </summary>
		private System.Windows.Forms.ToolStripDropDownButton captureDepthButton;
		private System.Windows.Forms.ToolStripMenuItem cap50pt;
		private System.Windows.Forms.ToolStripMenuItem cap100pt;
		private System.Windows.Forms.ToolStripMenuItem cap200pt;
		private System.Windows.Forms.ToolStripMenuItem cap300pt;
		private System.Windows.Forms.ToolStripMenuItem cap400pt;
		private System.Windows.Forms.ToolStripMenuItem cap500pt;
		private System.Windows.Forms.Panel selPanel1;
		private System.Windows.Forms.Panel selPanel2;
		private System.Windows.Forms.Panel selPanel8;
		private System.Windows.Forms.Panel selPanel7;
		private System.Windows.Forms.Panel selPanel6;
		private System.Windows.Forms.Panel selPanel5;
		private System.Windows.Forms.Panel selPanel4;
		private System.Windows.Forms.Panel selPanel3;
		private System.Windows.Forms.ToolStripDropDownButton triggerModeButton;
		private System.Windows.Forms.ToolStripMenuItem immediateTrigger;
		private System.Windows.Forms.ToolStripMenuItem waitForQS4Trigger;
		private System.Windows.Forms.ToolStripDropDownButton captureButton;
		/// <summary>
		/// Enabled only while a capture runs.
		/// </summary>
		private System.Windows.Forms.ToolStripDropDownButton stopButton;
		private System.Windows.Forms.ToolStripStatusLabel valueAB;
		private System.Windows.Forms.ToolStripButton loadCapture;
		private System.Windows.Forms.ToolStripButton saveCapture;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripDropDownButton connectButton;
		private System.Windows.Forms.ToolStripMenuItem addNewController;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton quickviewButton;
		private System.Windows.Forms.ToolStripButton resyncButton;
		private System.Windows.Forms.SaveFileDialog saveData;
		private System.Windows.Forms.ToolStripButton generatePDF;
		private System.Windows.Forms.ToolStripStatusLabel xyyValues;
		private System.Windows.Forms.ToolStripStatusLabel statusText;
		private System.Windows.Forms.SaveFileDialog savePDF;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		/// <summary>
		/// A value from 1 to 5000 overrides the depth button, and 0 turns the override off.
		/// </summary>
		private System.Windows.Forms.ToolStripTextBox textbox_PointsOverride;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
	}
}
