/*
 * Presents a tuning dialog for one servo axis, where sliders and text boxes set position gain,
 * feed-forward, loop-type blend, bandwidth, damping and inertia. After any change, recompute
 * derives the velocity gains kv and ki, refreshes the readouts, puts the model attributes on the
 * axis and raises needsUpdate. writeToAxis consumes that flag and sends the gains to the
 * controller; its own comment places it on the update thread, and the commit button also calls it.
 * UI handlers and writeToAxis share the tuning fields under lock(this). loadValues seeds the
 * fields from the controller's saved values when they are enabled and consistent, otherwise from
 * the model, then moves every slider to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CTCThreadLib;
using QuickBuilder.ProjectResources;
using NUnit.Framework;

namespace QuickBuilder {
	[TestFixture]
	public class ServoTune : Form
	{

		//------------
		// data values
		private double ppg = 3;
		/// <summary>
		/// Set from trackPIDPDF as 1 - value/100, so it runs from 1 at the PID end to 0 at the PDF
		/// end.
		/// </summary>
		private double kvf = 1;
		/// <summary>
		/// Set from trackPLFF as value/100, giving 0 to 0.8.
		/// </summary>
		private double pff = 0;
		private double zeta = 1;     // damping ratio (loop response shape)
		/// <summary>
		/// Text entries are accepted only in the open range (0, 1).
		/// </summary>
		private double inertia = 0.00001;  // inertia (kg-m^2), used to scale the loop

		#region public constants
		public const double twopi = 6.283185307179586;
		public const double defaultWN =191.63715186897738; // radians/sec used to compute default kv, ki
		#endregion

		/// <summary>
		/// trackBW sets this to 2*pi*value, doubled when highBW is on; slider 30 gives about 188.5
		/// rad/s low or 377 rad/s high.
		/// </summary>
		private double wn = ServoTune.defaultWN;     // bandwidth (radians/sec) (effectively the lower BW)
		/// <summary>
		/// loadValues divides by wnscale and, when low, multiplies by wnratio to turn wn back into
		/// a slider position.
		/// </summary>
		private const double wnscale = 2.00;  // valid values for cbHighBW.checked are [ 1x, 2x ]
		private const double wnratio = 2.00;  // valid values for cbHighBW.checked are [ 1x, 2x ]
		/// <summary>
		/// kv = 2*zeta*wn*2pi*inertia and ki = wn^2*2pi*inertia; with zeta 1, wn 100 and inertia
		/// 0.001 these are about 1.2566 and 62.832.
		/// </summary>
		private double kv, ki; // derived feedback gains
		/// <summary>
		/// Mirrors cbHighBW.Checked so that writeToAxis can read it under the lock without touching
		/// the control.
		/// </summary>
		private bool highBW;

		public bool loaded = false;
		public Axis axis;

		readonly UpdaterThread updater;

		/// <summary>
		/// Set by recompute and cleared by writeToAxis, both under lock(this).
		/// </summary>
		public bool needsUpdate;
		/// <summary>
		/// Set when the form closes; writeToAxis then stops sending.
		/// </summary>
		public bool closing;

		private IContainer components = null;
		private Label label1;
		private TextBox tbPPG;
		private Label label2;
		private Label label3;
		private Label label4;
		private TrackBar trackPIDPDF;
		private Label label5;
		private Label label6;
		private Label label7;
		private TrackBar trackBW;
		private Label label8;
		private TrackBar trackDamping;
		private Label label9;
		private Label label10;
		private TextBox tbInertia;
		private Label label11;
		private Label label12;
		private TrackBar trackPLFF;
		private Label label13;
		private TextBox info;
		private CheckBox cbHighBW;
		private Button resetDamping;
		private Button decreasePPG;
		private Button increasePPG;
		private TextBox status;
		private Label label14;
		private Label label15;
		private Label label16;
		private Label label17;
		private TextBox sliderinfo;
		private Button btnCommit;
		private Button btnClear;

		public ServoTune() {
			InitializeComponent();

			// initialize the update thread
			updater = new UpdaterThread(new ServoDataUpdater(this));
		}

		/// <summary>
		/// loadValues runs only after axis is assigned because it reads from it; the title shows
		/// the axis number one-based.
		/// </summary>
		public ServoTune(Axis axis) : this()
		{
			this.axis = axis;
			Text = Text + " - " + axis.RootController.FriendlyName + " (axis " + (axis.IPONumber+1) + ")";
			loadValues();
		}
		
		// send saved tuning values to the axis
		// only called from the update thread!!
		public void writeToAxis()
		{
			if (closing)
			{
				status.Lines = new String[] { "Closing..." };
				needsUpdate = false;
				return;
			}
			if (axis == null)
			{
				status.Lines = new String[] { "" };
				needsUpdate = false;
				return;
			}
			// A failed parse leaves 0, which the range check rejects, so the previous inertia
			// stays.
			double inertia;
			Double.TryParse(tbInertia.Text, out inertia);
			lock (this) {
				if (inertia > 0 && inertia < 1)
					this.inertia = inertia;
			}
			double[] gains;
			bool highBW;
			// The gains are copied and the flag cleared in one lock; a change made while the puts
			// run sets the flag again and is sent on the next pass, and the controller I/O happens
			// outside the lock.
			lock (this)
			{
				if (!needsUpdate)
					return;
				gains = new double[] { ppg, (double)kvf, pff, kv, ki, zeta, wn, this.inertia };
				highBW = this.highBW; // ensure getall-setall
				needsUpdate = false;
			}
			// Because &= always evaluates its right side, every put is still attempted after a
			// failure.
			bool ok = true;
			ok &= axis.putProperty("ppg",gains[0]);
			ok &= axis.putProperty("kvf", gains[1]);
			ok &= axis.putProperty("pff", gains[2]);
			ok &= axis.putProperty("kv", gains[3]);
			ok &= axis.putProperty("ki", gains[4]);
			ok &= axis.putProperty("_zeta", gains[5]);
			ok &= axis.putProperty("_wn", gains[6]);
			ok &= axis.putProperty("_inertia", gains[7]);
			if (highBW)
				ok &= axis.putProperty("_highBW", 1.0);
			else ok &= axis.putProperty("_highBW", 0.0);
			
			if (ok)
			{
				status.Lines = new String[] { "Updated at:", "  " + DateTime.Now.ToShortTimeString() };
			}
			else 
				status.Lines = new String[] { "Failed to update!", "", "Controller off-line?" };
		}


		/// <summary>
		/// Fills the fields, then sets the controls from them; setting a slider raises its
		/// ValueChanged handler when the position differs, so wn and the other values are
		/// re-derived from whole-number positions.
		/// </summary>
		internal void loadValues()
		{
			double new_nonvolatile = 0;
			bool new_nonvolatileBool = false;
			if (axis != null)
			{
				lock (this)
				{
				// load non-volatile setting
				if (axis.getRemotePropertyAsDouble("nonvolatile", ref new_nonvolatile))
				{
					// A flag of 0.5 or more counts as enabled, and a failed read counts as
					// disabled.
					if (new_nonvolatile < 0.5)
						new_nonvolatileBool = false;
					else new_nonvolatileBool = true;
				}
				else new_nonvolatileBool = false;
				
				if (new_nonvolatileBool)
				{
					// read the saved values from NV flash
					new_nonvolatileBool = false;
					// The && chain stops at the first failed read; fields already read may have
					// been overwritten, and the fallback below reloads them.
					if (axis.getRemotePropertyAsDouble("ppg", ref ppg)
						&& axis.getRemotePropertyAsDouble("kvf", ref kvf)
						&& axis.getRemotePropertyAsDouble("kv", ref kv)
						&& axis.getRemotePropertyAsDouble("ki", ref ki)
						&& axis.getRemotePropertyAsDouble("pff", ref pff)
						&& axis.getRemotePropertyAsDouble("_wn", ref wn)
						&& axis.getRemotePropertyAsDouble("_inertia", ref inertia)
						&& axis.getRemotePropertyAsDouble("_highBW", ref new_nonvolatile))
					{
						if (new_nonvolatile < 0.5)
							highBW = false;
						else highBW = true;
						if (axis.getRemotePropertyAsDouble("_zeta", ref zeta))
						{
							// check if the current values are consistent
							// with the current wn/zeta
							new_nonvolatileBool = true;
							// Saved kv and ki are trusted only if they match the gains rebuilt
							// from wn, zeta and inertia within 0.001.
							double kvx = 2 * zeta * wn * ServoTune.twopi * inertia;
							double kix = wn*wn * ServoTune.twopi * inertia;
							bool kvok = Math.Abs(kvx - kv) < 0.001;
							bool kiok = Math.Abs(kix - ki) < 0.001;
							if (!kvok || !kiok)
								new_nonvolatileBool = false;
						}
					}
				}
				// Model fallback, used when NV is off, a read fails or the saved gains disagree.
				if (!new_nonvolatileBool)
				{
					// the values on the servo card are not valid
					// read them from the model
					ppg = axis.getPropertyAsDouble("ppg");
					kvf = axis.getPropertyAsDouble("kvf");
					pff = axis.getPropertyAsDouble("pff");
					inertia = axis.getPropertyAsDouble("inertia");
					highBW = axis.getPropertyAsBoolean("highBW");
					wn = axis.getPropertyAsDouble("wn");
					zeta = axis.getPropertyAsDouble("zeta");
					// and check the model's kv/ki against the wn/zeta
					double kvx = 2 * zeta * wn * ServoTune.twopi * inertia;
					double kix = wn * wn * ServoTune.twopi * inertia;
					// If the model's gains disagree, only wn and zeta revert to defaults, while
					// the other model values are kept.
					bool kvok = Math.Abs(kvx - axis.getPropertyAsDouble("kv")) < 0.001;
					bool kiok = Math.Abs(kix - axis.getPropertyAsDouble("ki")) < 0.001;
					// and if the kv/ki aren't consistent, reload the defaults
					if (!kvok || !kiok)
					{
							wn = ServoTune.defaultWN;
							zeta = 1.0;
					}
				}
				// recompute locks this again; a Monitor lock is re-entrant on the same thread, so
				// this does not block.
				recompute();
				}
			}
			// updateInertia re-parses this text, checks its range and recomputes.
			tbInertia.Text = inertia.ToString();
			updateInertia();
			tbPPG.Text = ppg.ToString();
			updatePPG();
			// Each position is clamped to its TrackBar's Minimum and Maximum, since assigning a
			// Value outside that range throws.
			int sliderpos;

			// set the wn slider to match
			if (highBW)
				sliderpos = (int)(wn / wnscale / ServoTune.twopi);
			else sliderpos = (int)(wn * wnratio / wnscale / ServoTune.twopi);
			if (sliderpos < trackBW.Minimum)
				sliderpos = trackBW.Minimum;
			if (sliderpos > trackBW.Maximum)
				sliderpos = trackBW.Maximum;
			trackBW.Value = sliderpos;
			// Set after trackBW so that its handler, if the state changes, rebuilds wn with the
			// matching scale.
			cbHighBW.Checked = highBW;

			// set the PDF slider to match
			sliderpos = (int)(100 - 100*kvf);
			if (sliderpos < trackPIDPDF.Minimum)
				sliderpos = trackPIDPDF.Minimum;
			if (sliderpos > trackPIDPDF.Maximum)
				sliderpos = trackPIDPDF.Maximum;
			trackPIDPDF.Value = sliderpos;

			// set the zeta slider to match
			sliderpos = (int)(100 * zeta);
			if (sliderpos < trackDamping.Minimum)
				sliderpos = trackDamping.Minimum;
			if (sliderpos > trackDamping.Maximum)
				sliderpos = trackDamping.Maximum;
			trackDamping.Value = sliderpos;

			// set the PLFF slider to match
			sliderpos = (int)(100 * pff);
			if (sliderpos < trackPLFF.Minimum)
				sliderpos = trackPLFF.Minimum;
			if (sliderpos > trackPLFF.Maximum)
				sliderpos = trackPLFF.Maximum;
			trackPLFF.Value = sliderpos;

			recompute();
			loaded = true;
		}


		private void trackBW_ValueChanged(object sender, EventArgs e)
		{
			lock (this)
			{
				if (cbHighBW.Checked)
					wn = ServoTune.wnscale * trackBW.Value * ServoTune.twopi;
				else wn = ServoTune.twopi * trackBW.Value;
			}
			recompute();
		}



		/// <summary>
		/// Position 0 gives kvf 1.0 and position 100 gives kvf 0.
		/// </summary>
		private void trackPIDPDF_ValueChanged(object sender, EventArgs e)
		{
			double val = (double)trackPIDPDF.Value;
			lock (this)
			{
				kvf = 1.0 - ((double)val)/100.0;
			}
			recompute(); // this will update textbox, kv, ki
		}

		private void trackDamping_ValueChanged(object sender, EventArgs e)
		{
			double val = (double)trackDamping.Value;
			// Position 100 gives zeta 1.0.
			zeta = val / 100.0;
			recompute();
		}

		private void trackPLFF_ValueChanged(object sender, EventArgs e)
		{
			double val = (double)trackPLFF.Value;
			lock (this)
			{
				pff = val / 100.0;
			}
			recompute();

		}

		private void cbHighBW_CheckedChanged(object sender, EventArgs e)
		{
			lock (this)
			{
				highBW = cbHighBW.Checked;
				if (cbHighBW.Checked)
					wn = ServoTune.wnscale * trackBW.Value * ServoTune.twopi;
				else wn = ServoTune.twopi * trackBW.Value;
			}
			recompute();
		}

		// recompute the gain values and update the form.
		// also signals the update thread to write the new values
		internal void recompute()
		{
			// Shows wn converted back to Hz.
			sliderinfo.Lines = new String[] { "wn = " + (wn / ServoTune.twopi).ToString("####0 Hz"), "zeta = " + zeta.ToString("0.000") };
			lock (this)
			{
				// 'commit' the attributes, but 
				// the saving actually gets done by the writer thread
				// contents of these attributes remain undefined if the axis fails to execute
				if (axis != null)
				{
					// Only model attributes are put here; the controller gains are sent later by
					// writeToAxis.
					axis.putProperty("highBW", highBW);
					axis.putProperty("wn", wn);
					axis.putProperty("zeta", zeta);
					axis.putProperty("inertia", inertia);
				}

				kv = 2 * zeta * wn * ServoTune.twopi * inertia;
				ki = wn*wn * ServoTune.twopi * inertia;
				status.Lines = new String[] { "Updating..." };
				needsUpdate = true;


			}
			info.Lines = new String[] { "kv = " + kv.ToString("####0.00000"), "ki = " + ki.ToString("####0.00000"),
				"kvf = " + kvf.ToString("####0.00000"), "ppg = " + ppg.ToString("####0.000"), "pff = " + pff.ToString("####0.000") };
		}

		private void resetDamping_Click(object sender, EventArgs e)
		{
			// Raises trackDamping_ValueChanged when the position differs, which restores zeta to
			// 1.0.
			trackDamping.Value = 100;
		}

		private void tbInertia_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				updateInertia();
		}

		private void tbPPG_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				updatePPG();
		}

		internal void updateInertia()
		{
			double inertia;
			// Bad text parses to 0 and is rejected, and the box is then rewritten with the value
			// in force.
			Double.TryParse(tbInertia.Text, out inertia);
			lock (this)
			{
				if (inertia > 0 && inertia < 1)
					this.inertia = inertia;
			}
			tbInertia.Text = this.inertia.ToString("g");
			tbInertia.SelectAll();
			recompute();
		}

		internal void updatePPG()
		{
			double ppg;
			Double.TryParse(tbPPG.Text, out ppg);
			lock (this)
			{
				// The same parse rule applies here: text that fails to parse gives 0 and leaves
				// ppg unchanged.
				if (ppg > 0 && ppg <= 1000)
					this.ppg = ppg;
			}
			tbPPG.Text = this.ppg.ToString("####0.000");
			tbPPG.SelectAll();
			recompute();
		}

		private void decreasePPG_Click(object sender, EventArgs e)
		{
			lock (this)
			{
				// Steps by a factor of 1.025, so 3 becomes about 2.927; updatePPG then reformats
				// the text and recomputes.
				ppg = ppg / 1.025;
			}
			tbPPG.Text = (ppg).ToString();
			updatePPG();
		}

		private void increasePPG_Click(object sender, EventArgs e)
		{
			lock (this)
			{
				ppg = ppg * 1.025;
			}
			tbPPG.Text = (ppg).ToString();
			updatePPG();
		}

		private void ServoTune_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Set before the updater is stopped so that a pending writeToAxis call skips the send.
			closing = true;
			if (axis != null)
				axis.tuningWindow = null;
			updater.stop();
		}

		private void btnCommit_Click(object sender, EventArgs e)
		{

			// Applies any inertia text that was typed without Enter, writes the gains at once on
			// the UI thread, then enables the NV flag that loadValues checks.
			updateInertia();
			writeToAxis(); // just write now

			bool ok = true;
			ok &= axis.putProperty("nonvolatile", 1.0);
			if (ok)
			{
				status.Lines = new String[] { "NV storage updated at:", "  " + DateTime.Now.ToShortTimeString() };
			}
			else
				status.Lines = new String[] { "Failed to update!", "", "Controller off-line?" };
		}

		private void btnClear_Click(object sender, EventArgs e)
		{

			bool ok = true;
			// With the flag at 0, the next loadValues takes its values from the model.
			ok &= axis.putProperty("nonvolatile", 0.0);
			if (ok)
			{
				status.Lines = new String[] { "NV disabled  at:", "  " + DateTime.Now.ToShortTimeString() };
			}
			else
				status.Lines = new String[] { "Failed to update!", "", "Controller off-line?" };

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The slider ranges set here are the limits loadValues clamps to: trackBW 1–100,
		/// trackDamping 50–400, trackPIDPDF 0–100 and trackPLFF 0–80.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ServoTune));
			this.label1 = new Label();
			this.tbPPG = new TextBox();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.trackPIDPDF = new TrackBar();
			this.label5 = new Label();
			this.label6 = new Label();
			this.label7 = new Label();
			this.trackBW = new TrackBar();
			this.label8 = new Label();
			this.trackDamping = new TrackBar();
			this.label9 = new Label();
			this.label10 = new Label();
			this.tbInertia = new TextBox();
			this.label11 = new Label();
			this.label12 = new Label();
			this.trackPLFF = new TrackBar();
			this.label13 = new Label();
			this.info = new TextBox();
			this.cbHighBW = new CheckBox();
			this.resetDamping = new Button();
			this.decreasePPG = new Button();
			this.increasePPG = new Button();
			this.status = new TextBox();
			this.label14 = new Label();
			this.label15 = new Label();
			this.label16 = new Label();
			this.label17 = new Label();
			this.sliderinfo = new TextBox();
			this.btnCommit = new Button();
			this.btnClear = new Button();
			((ISupportInitialize)(this.trackPIDPDF)).BeginInit();
			((ISupportInitialize)(this.trackBW)).BeginInit();
			((ISupportInitialize)(this.trackDamping)).BeginInit();
			((ISupportInitialize)(this.trackPLFF)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(103, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "POSITION LOOP";
			// 
			// tbPPG
			// 
			this.tbPPG.Location = new Point(96, 25);
			this.tbPPG.Name = "tbPPG";
			this.tbPPG.Size = new Size(100, 20);
			this.tbPPG.TabIndex = 1;
			this.tbPPG.KeyDown += new KeyEventHandler(this.tbPPG_KeyDown);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(202, 28);
			this.label2.Name = "label2";
			this.label2.Size = new Size(52, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "1000/min";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(61, 28);
			this.label3.Name = "label3";
			this.label3.Size = new Size(29, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "PPG";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new Point(12, 84);
			this.label4.Name = "label4";
			this.label4.Size = new Size(104, 13);
			this.label4.TabIndex = 4;
			this.label4.Text = "VELOCITY LOOP";
			// 
			// trackPIDPDF
			// 
			this.trackPIDPDF.LargeChange = 1;
			this.trackPIDPDF.Location = new Point(96, 122);
			this.trackPIDPDF.Maximum = 100;
			this.trackPIDPDF.Name = "trackPIDPDF";
			this.trackPIDPDF.Size = new Size(268, 45);
			this.trackPIDPDF.TabIndex = 5;
			this.trackPIDPDF.TickFrequency = 5;
			this.trackPIDPDF.ValueChanged += new EventHandler(this.trackPIDPDF_ValueChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(32, 122);
			this.label5.Name = "label5";
			this.label5.Size = new Size(58, 13);
			this.label5.TabIndex = 6;
			this.label5.Text = "Loop Type";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(93, 106);
			this.label6.Name = "label6";
			this.label6.Size = new Size(25, 13);
			this.label6.TabIndex = 7;
			this.label6.Text = "PID";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new Point(336, 106);
			this.label7.Name = "label7";
			this.label7.Size = new Size(28, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "PDF";
			// 
			// trackBW
			// 
			this.trackBW.LargeChange = 1;
			this.trackBW.Location = new Point(96, 170);
			this.trackBW.Maximum = 100;
			this.trackBW.Minimum = 1;
			this.trackBW.Name = "trackBW";
			this.trackBW.Size = new Size(268, 45);
			this.trackBW.TabIndex = 9;
			this.trackBW.TickFrequency = 2;
			this.trackBW.Value = 1;
			this.trackBW.ValueChanged += new EventHandler(this.trackBW_ValueChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new Point(33, 170);
			this.label8.Name = "label8";
			this.label8.Size = new Size(57, 13);
			this.label8.TabIndex = 10;
			this.label8.Text = "Bandwidth";
			// 
			// trackDamping
			// 
			this.trackDamping.LargeChange = 1;
			this.trackDamping.Location = new Point(96, 224);
			this.trackDamping.Maximum = 400;
			this.trackDamping.Minimum = 50;
			this.trackDamping.Name = "trackDamping";
			this.trackDamping.Size = new Size(268, 45);
			this.trackDamping.TabIndex = 11;
			this.trackDamping.TickFrequency = 4;
			this.trackDamping.Value = 100;
			this.trackDamping.ValueChanged += new EventHandler(this.trackDamping_ValueChanged);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new Point(41, 224);
			this.label9.Name = "label9";
			this.label9.Size = new Size(49, 13);
			this.label9.TabIndex = 12;
			this.label9.Text = "Damping";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label10.Location = new Point(12, 278);
			this.label10.Name = "label10";
			this.label10.Size = new Size(52, 13);
			this.label10.TabIndex = 13;
			this.label10.Text = "MOTOR";
			// 
			// tbInertia
			// 
			this.tbInertia.Location = new Point(96, 295);
			this.tbInertia.Name = "tbInertia";
			this.tbInertia.Size = new Size(100, 20);
			this.tbInertia.TabIndex = 14;
			this.tbInertia.KeyDown += new KeyEventHandler(this.tbInertia_KeyDown);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new Point(54, 298);
			this.label11.Name = "label11";
			this.label11.Size = new Size(36, 13);
			this.label11.TabIndex = 15;
			this.label11.Text = "Inertia";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new Point(202, 298);
			this.label12.Name = "label12";
			this.label12.Size = new Size(42, 13);
			this.label12.TabIndex = 16;
			this.label12.Text = "kg-m^2";
			// 
			// trackPLFF
			// 
			this.trackPLFF.LargeChange = 1;
			this.trackPLFF.Location = new Point(264, 25);
			this.trackPLFF.Maximum = 80;
			this.trackPLFF.Name = "trackPLFF";
			this.trackPLFF.Size = new Size(94, 45);
			this.trackPLFF.TabIndex = 17;
			this.trackPLFF.TickFrequency = 5;
			this.trackPLFF.ValueChanged += new EventHandler(this.trackPLFF_ValueChanged);
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new Point(278, 57);
			this.label13.Name = "label13";
			this.label13.Size = new Size(66, 13);
			this.label13.TabIndex = 18;
			this.label13.Text = "feed-forward";
			// 
			// info
			// 
			this.info.Location = new Point(15, 342);
			this.info.Multiline = true;
			this.info.Name = "info";
			this.info.ReadOnly = true;
			this.info.Size = new Size(100, 76);
			this.info.TabIndex = 19;
			// 
			// cbHighBW
			// 
			this.cbHighBW.AutoSize = true;
			this.cbHighBW.Location = new Point(35, 187);
			this.cbHighBW.Name = "cbHighBW";
			this.cbHighBW.Size = new Size(46, 17);
			this.cbHighBW.TabIndex = 20;
			this.cbHighBW.Text = "high";
			this.cbHighBW.UseVisualStyleBackColor = true;
			this.cbHighBW.CheckedChanged += new EventHandler(this.cbHighBW_CheckedChanged);
			// 
			// resetDamping
			// 
			this.resetDamping.FlatStyle = FlatStyle.System;
			this.resetDamping.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.resetDamping.Location = new Point(44, 239);
			this.resetDamping.Margin = new Padding(0);
			this.resetDamping.Name = "resetDamping";
			this.resetDamping.Size = new Size(46, 16);
			this.resetDamping.TabIndex = 21;
			this.resetDamping.Text = "reset";
			this.resetDamping.UseVisualStyleBackColor = true;
			this.resetDamping.Click += new EventHandler(this.resetDamping_Click);
			// 
			// decreasePPG
			// 
			this.decreasePPG.FlatStyle = FlatStyle.System;
			this.decreasePPG.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.decreasePPG.Location = new Point(96, 48);
			this.decreasePPG.Margin = new Padding(0);
			this.decreasePPG.Name = "decreasePPG";
			this.decreasePPG.Size = new Size(46, 16);
			this.decreasePPG.TabIndex = 22;
			this.decreasePPG.Text = "less";
			this.decreasePPG.UseVisualStyleBackColor = true;
			this.decreasePPG.Click += new EventHandler(this.decreasePPG_Click);
			// 
			// increasePPG
			// 
			this.increasePPG.FlatStyle = FlatStyle.System;
			this.increasePPG.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.increasePPG.Location = new Point(150, 48);
			this.increasePPG.Margin = new Padding(0);
			this.increasePPG.Name = "increasePPG";
			this.increasePPG.Size = new Size(46, 16);
			this.increasePPG.TabIndex = 23;
			this.increasePPG.Text = "more";
			this.increasePPG.UseVisualStyleBackColor = true;
			this.increasePPG.Click += new EventHandler(this.increasePPG_Click);
			// 
			// status
			// 
			this.status.Location = new Point(227, 342);
			this.status.Multiline = true;
			this.status.Name = "status";
			this.status.ReadOnly = true;
			this.status.Size = new Size(137, 76);
			this.status.TabIndex = 24;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new Point(101, 256);
			this.label14.Name = "label14";
			this.label14.Size = new Size(34, 13);
			this.label14.TabIndex = 25;
			this.label14.Text = "under";
			this.label14.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new Point(324, 256);
			this.label15.Name = "label15";
			this.label15.Size = new Size(28, 13);
			this.label15.TabIndex = 26;
			this.label15.Text = "over";
			this.label15.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new Point(101, 202);
			this.label16.Name = "label16";
			this.label16.Size = new Size(32, 13);
			this.label16.TabIndex = 27;
			this.label16.Text = "lower";
			this.label16.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new Point(324, 202);
			this.label17.Name = "label17";
			this.label17.Size = new Size(36, 13);
			this.label17.TabIndex = 28;
			this.label17.Text = "higher";
			this.label17.TextAlign = ContentAlignment.MiddleRight;
			// 
			// sliderinfo
			// 
			this.sliderinfo.Location = new Point(121, 342);
			this.sliderinfo.Multiline = true;
			this.sliderinfo.Name = "sliderinfo";
			this.sliderinfo.ReadOnly = true;
			this.sliderinfo.Size = new Size(100, 76);
			this.sliderinfo.TabIndex = 29;
			// 
			// btnCommit
			// 
			this.btnCommit.FlatStyle = FlatStyle.System;
			this.btnCommit.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.btnCommit.Location = new Point(307, 277);
			this.btnCommit.Margin = new Padding(0);
			this.btnCommit.Name = "btnCommit";
			this.btnCommit.Size = new Size(46, 16);
			this.btnCommit.TabIndex = 30;
			this.btnCommit.Text = "commit";
			this.btnCommit.UseVisualStyleBackColor = true;
			this.btnCommit.Click += new EventHandler(this.btnCommit_Click);
			// 
			// btnClear
			// 
			this.btnClear.FlatStyle = FlatStyle.System;
			this.btnClear.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.btnClear.Location = new Point(307, 299);
			this.btnClear.Margin = new Padding(0);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new Size(46, 16);
			this.btnClear.TabIndex = 31;
			this.btnClear.Text = "clear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			// 
			// ServoTune
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(376, 430);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnCommit);
			this.Controls.Add(this.sliderinfo);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.status);
			this.Controls.Add(this.increasePPG);
			this.Controls.Add(this.decreasePPG);
			this.Controls.Add(this.resetDamping);
			this.Controls.Add(this.cbHighBW);
			this.Controls.Add(this.info);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.trackPLFF);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.tbInertia);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.trackDamping);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.trackBW);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.trackPIDPDF);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbPPG);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "ServoTune";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ServoTune";
			this.FormClosing += new FormClosingEventHandler(this.ServoTune_FormClosing);
			((ISupportInitialize)(this.trackPIDPDF)).EndInit();
			((ISupportInitialize)(this.trackBW)).EndInit();
			((ISupportInitialize)(this.trackDamping)).EndInit();
			((ISupportInitialize)(this.trackPLFF)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
