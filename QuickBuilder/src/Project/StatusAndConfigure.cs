/*
 * Polls a controller about once a second and shows its program status, a per-axis fault summary,
 * and either a table of tasks or a table of axis faults. It also sends run, stop, step, line-step,
 * restart and stop-motion requests to the controller. Timer ticks and toolbar clicks set request
 * flags and start a BackgroundWorker. Each worker holds the inClick mutex for a whole scan, so
 * scans run one at a time and queue behind each other. A scan reads status, sends any pending
 * commands over telnet, reads fault values over the binary connection, then redraws the grid
 * through Invoke. Highlighted task handles are kept in Handles, which the UI thread and the
 * workers share under lock. set must bind a controller before scans run, and FormClosing clears
 * xrunning so that queued workers close the session and leave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.ProjectResources;
using System.Threading;
using LorriRio;
using System.Collections;
using System.Diagnostics;
using LorsaLia;
using static QuickBuilder.QS.QS4Translate;
using QuickBuilder.Util;

namespace QuickBuilder.Project
{
	/// <summary>
	/// The window is bound to one controller through set, and on close it clears node.scWindow and
	/// turns off the main form's online debugger if set started it.
	/// </summary>
	public class StatusAndConfigure : Form
	{
		private IContainer components;
		private DataGridView grid;
		private ToolStrip tools;
		private ToolStripLabel info;
		private System.Windows.Forms.Timer update;
		private ToolStripButton stopButton;
		private ToolStripButton runButton;
		private ToolStripSeparator sep1;
		private ToolStripButton restartButton;
		private ToolStripSeparator sep2;
		private ToolStripSeparator sep3;
		private ToolStripButton stopMotionButton;
		private ToolStripLabel axStatus;
		private ToolStripSeparator sep4;
		private ToolStripButton stepButton;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton lineStepButton;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton clearSlctButton;
		private ToolStripButton globalButton;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripLabel toolStripLabel1;
		private ToolStripTextBox scanDelayText;

		/// <summary>
		/// Holds the controller whose Address, Password, prompts and Connection every scan uses; it
		/// is assigned only by set.
		/// </summary>
		private ControllerResource node;
		/// <summary>
		/// Holds the most recently started worker; earlier workers may still be waiting on inClick
		/// when it is replaced.
		/// </summary>
		private BackgroundWorker worker;

		/// <summary>
		/// Holds the telnet session, opened lazily by updateTelnetSession; it is set to null after
		/// any failed connect or scan so that the next scan logs in again.
		/// </summary>
		ScriptingTelnet st;
		/// <summary>
		/// The do* request flags are raised on the UI thread and read by the worker, which clears
		/// each one right after sending its command, so one click sends the command once.
		/// </summary>
		bool doRun, doStop, doReset, doRestart, doStopAxes, doStep, doLStep, doBreakpoints, activeLineTracking, globalStepActive, editorMonitorStarted, optimizedRunning;
		/// <summary>
		/// FormClosing clears this, and the worker then only closes the session instead of
		/// scanning.
		/// </summary>
		public bool xrunning = true;
		/// <summary>
		/// Breakpoint command text and its reply; callers poll breakpointRequestBusy and read
		/// breakpointResults once it turns false.
		/// </summary>
		private string breakpointCMD = "";
		private string breakpointResult = "";
		/// <summary>
		/// Holds the Handle-column value of the task whose step is followed in the editor, and the
		/// last step it was moved to.
		/// </summary>
		private string activeLineTask = "";
		private string activeLinePriorStep = "";
		/// <summary>
		/// Counts the named, assigned axes found by set; it bounds the per-axis fault reads in
		/// every scan.
		/// </summary>
		private int naxis;
		public static char stepLineSeparator = '/';
		/// <summary>
		/// Toggled by clicking the axStatus label; true shows the task table, false shows the axis
		/// fault table.
		/// </summary>
		private bool displayTasks = true;

		/// <summary>
		/// Caps how many rows grid_CellDoubleClick lets the user highlight.
		/// </summary>
		int MAX_TASK_HANDLES_FOR_BREAKPOINTS = 16;
		/// <summary>
		/// The task grid is padded to this many rows; once it holds that many, later scans
		/// overwrite rows in place instead of adding.
		/// </summary>
		int MAX_TASKS = 96;
		/// <summary>
		/// Holds the task count shown in the title; -1 hides it, as in axis-fault mode.
		/// </summary>
		int tc = -1;
		/// <summary>
		/// Holds Handle-column strings of the highlighted rows; every access from the worker locks
		/// on this list.
		/// </summary>
		ArrayList Handles = new ArrayList();
		/// <summary>
		/// Each worker waits on this at the start and releases it after the scan delay, which
		/// serializes scans.
		/// </summary>
		Mutex inClick = new Mutex();

		public StatusAndConfigure ()
		{
			InitializeComponent ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
				components.Dispose ();
			base.Dispose (disposing);
		}

		/// <summary>
		/// Lays out a read-only grid above a bottom toolbar and wires the handlers; the one-second
		/// update timer is created disabled and only set turns it on.
		/// </summary>
		private void InitializeComponent ()
		{
			components = new Container ();
			ComponentResourceManager resources = new ComponentResourceManager (typeof (StatusAndConfigure));
			grid = new DataGridView ();
			tools = new ToolStrip ();
			toolStripLabel1 = new ToolStripLabel ();
			scanDelayText = new ToolStripTextBox ();
			runButton = new ToolStripButton ();
			stopButton = new ToolStripButton ();
			sep1 = new ToolStripSeparator ();
			restartButton = new ToolStripButton ();
			toolStripSeparator1 = new ToolStripSeparator ();
			toolStripSeparator3 = new ToolStripSeparator ();
			stepButton = new ToolStripButton ();
			sep2 = new ToolStripSeparator ();
			lineStepButton = new ToolStripButton ();
			toolStripSeparator2 = new ToolStripSeparator ();
			globalButton = new ToolStripButton ();
			toolStripSeparator4 = new ToolStripSeparator ();
			clearSlctButton = new ToolStripButton ();
			info = new ToolStripLabel ();
			sep3 = new ToolStripSeparator ();
			stopMotionButton = new ToolStripButton ();
			sep4 = new ToolStripSeparator ();
			axStatus = new ToolStripLabel ();
			update = new System.Windows.Forms.Timer (components);
			((ISupportInitialize)grid).BeginInit ();
			tools.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// grid
			// 
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			grid.Dock = DockStyle.Fill;
			grid.Location = new Point (0, 0);
			grid.Name = "grid";
			// The grid is read-only and selection is driven from Handles, so highlighting only
			// changes through double-clicks and the ClearSlct button.
			grid.ReadOnly = true;
			grid.RowHeadersWidth = 16;
			grid.Size = new Size (871, 260);
			grid.TabIndex = 0;
			grid.CellDoubleClick += new DataGridViewCellEventHandler (grid_CellDoubleClick);
			grid.MouseEnter += new EventHandler (grid_MouseEnter);
			// 
			// tools
			// 
			tools.Dock = DockStyle.Bottom;
			tools.GripStyle = ToolStripGripStyle.Hidden;
			tools.Items.AddRange (new ToolStripItem[] {
				toolStripLabel1,
				scanDelayText,
				runButton,
				stopButton,
				sep1,
				restartButton,
				toolStripSeparator1,
				toolStripSeparator3,
				stepButton,
				sep2,
				lineStepButton,
				toolStripSeparator2,
				globalButton,
				toolStripSeparator4,
				clearSlctButton,
				info,
				sep3,
				stopMotionButton,
				sep4,
				axStatus});
			tools.Location = new Point (0, 260);
			tools.Name = "tools";
			tools.Size = new Size (871, 25);
			tools.TabIndex = 2;
			tools.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			toolStripLabel1.Name = "toolStripLabel1";
			toolStripLabel1.Size = new Size (94, 22);
			toolStripLabel1.Text = "Scan Delay (ms):";
			toolStripLabel1.Click += new EventHandler (toolStripLabel1_Click);
			// 
			// scanDelayText
			// 
			scanDelayText.MaxLength = 3;
			scanDelayText.Name = "scanDelayText";
			scanDelayText.Size = new Size (30, 25);
			scanDelayText.Text = "25";
			scanDelayText.ToolTipText = "Time to delay after update all of the step information (collected each second but collection time is part of that second).";
			// 
			// runButton
			// 
			runButton.Image = (Image)resources.GetObject ("runButton.Image");
			runButton.ImageTransparentColor = Color.Magenta;
			runButton.Name = "runButton";
			runButton.Size = new Size (48, 22);
			runButton.Text = "Run";
			runButton.ToolTipText = "Run/Continue all or highlighted";
			runButton.MouseEnter += new EventHandler (runButton_MouseEnter);
			runButton.Click += new EventHandler (runButton_Click);
			// 
			// stopButton
			// 
			stopButton.Image = (Image)resources.GetObject ("stopButton.Image");
			stopButton.ImageTransparentColor = Color.Magenta;
			stopButton.Name = "stopButton";
			stopButton.Size = new Size (51, 22);
			stopButton.Text = "Stop";
			stopButton.ToolTipText = "Stop  all or highlighted";
			stopButton.MouseEnter += new EventHandler (stopButton_MouseEnter);
			stopButton.Click += new EventHandler (stopButton_Click);
			// 
			// sep1
			// 
			sep1.Name = "sep1";
			sep1.Size = new Size (6, 25);
			// 
			// restartButton
			// 
			restartButton.Image = (Image)resources.GetObject ("restartButton.Image");
			restartButton.ImageTransparentColor = Color.Magenta;
			restartButton.Name = "restartButton";
			restartButton.Size = new Size (63, 22);
			restartButton.Text = "Restart";
			restartButton.MouseEnter += new EventHandler (restartButton_MouseEnter);
			restartButton.Click += new EventHandler (restartButton_Click);
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new Size (6, 25);
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Name = "toolStripSeparator3";
			toolStripSeparator3.Size = new Size (6, 25);
			// 
			// stepButton
			// 
			stepButton.Enabled = false;
			stepButton.Image = (Image)resources.GetObject ("stepButton.Image");
			stepButton.ImageTransparentColor = Color.Magenta;
			stepButton.Name = "stepButton";
			stepButton.Size = new Size (56, 22);
			stepButton.Text = "SStep";
			stepButton.ToolTipText = "Single Step highlighted tasks";
			stepButton.MouseEnter += new EventHandler (stepButton_MouseEnter);
			stepButton.Click += new EventHandler (stepButton_Click);
			// 
			// sep2
			// 
			sep2.Name = "sep2";
			sep2.Size = new Size (6, 25);
			// 
			// lineStepButton
			// 
			lineStepButton.Enabled = false;
			lineStepButton.Image = (Image)resources.GetObject ("lineStepButton.Image");
			lineStepButton.ImageTransparentColor = Color.Magenta;
			lineStepButton.Name = "lineStepButton";
			lineStepButton.Size = new Size (56, 22);
			lineStepButton.Text = "LStep";
			lineStepButton.ToolTipText = "Single step within a step, each line";
			lineStepButton.MouseEnter += new EventHandler (lineStepButton_MouseEnter);
			lineStepButton.Click += new EventHandler (lineStep_Click);
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new Size (6, 25);
			// 
			// globalButton
			// 
			globalButton.Enabled = false;
			globalButton.Image = (Image)resources.GetObject ("globalButton.Image");
			globalButton.ImageTransparentColor = Color.Magenta;
			globalButton.Name = "globalButton";
			globalButton.Size = new Size (81, 22);
			globalButton.Text = "Global Off";
			globalButton.ToolTipText = "If enabled SStep and LStep affect all tasks if no highlights.";
			globalButton.MouseEnter += new EventHandler (globalButton_MouseEnter);
			globalButton.Click += new EventHandler (globalButton_Click);
			// 
			// toolStripSeparator4
			// 
			toolStripSeparator4.Name = "toolStripSeparator4";
			toolStripSeparator4.Size = new Size (6, 25);
			// 
			// clearSlctButton
			// 
			clearSlctButton.Enabled = false;
			clearSlctButton.Image = (Image)resources.GetObject ("clearSlctButton.Image");
			clearSlctButton.ImageTransparentColor = Color.Magenta;
			clearSlctButton.Name = "clearSlctButton";
			clearSlctButton.Size = new Size (73, 22);
			clearSlctButton.Text = "ClearSlct";
			clearSlctButton.MouseEnter += new EventHandler (clearSlctButton_MouseEnter);
			clearSlctButton.Click += new EventHandler (clearSlctButton_Click);
			// 
			// info
			// 
			info.AutoSize = false;
			info.Name = "info";
			info.Size = new Size (155, 22);
			info.Text = "UNKNOWN";
			// 
			// sep3
			// 
			sep3.Name = "sep3";
			sep3.Size = new Size (6, 25);
			// 
			// stopMotionButton
			// 
			stopMotionButton.Image = (Image)resources.GetObject ("stopMotionButton.Image");
			stopMotionButton.ImageTransparentColor = Color.Magenta;
			stopMotionButton.Name = "stopMotionButton";
			stopMotionButton.Size = new Size (90, 22);
			stopMotionButton.Text = "StopMotion";
			stopMotionButton.MouseEnter += new EventHandler (stopMotionButton_MouseEnter);
			stopMotionButton.Click += new EventHandler (stopMotionButton_Click);
			// 
			// sep4
			// 
			sep4.Name = "sep4";
			sep4.Size = new Size (6, 25);
			// 
			// axStatus
			// 
			axStatus.Name = "axStatus";
			axStatus.Size = new Size (12, 15);
			axStatus.Text = "*";
			axStatus.TextAlign = ContentAlignment.MiddleLeft;
			axStatus.Click += new EventHandler (axStatus_Click);
			// 
			// update
			// 
			update.Interval = 1000;
			update.Tick += new EventHandler (update_Tick);
			// 
			// StatusAndConfigure
			// 
			this.AutoScaleDimensions = new SizeF (6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size (871, 285);
			this.Controls.Add (grid);
			this.Controls.Add (tools);
			this.Icon = (Icon)resources.GetObject ("$this.Icon");
			this.MinimumSize = new Size (640, 38);
			this.Name = "StatusAndConfigure";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Status and Configure";
			this.FormClosing += new FormClosingEventHandler (StatusAndConfigure_FormClosing);
			((ISupportInitialize)grid).EndInit ();
			tools.ResumeLayout (false);
			tools.PerformLayout ();
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		/// <summary>
		/// Joins the highlighted handles with spaces as 0x plus eight uppercase hex digits. The
		/// first two characters of each entry are dropped and the rest is parsed as hex, so
		/// "0x1a2b" becomes "0x00001A2B". It returns an empty string when nothing is highlighted.
		/// </summary>
		public string getHighlightedHandles ()
		{
			string s = "";

			lock (Handles) // update could happen while handles are being accessed here
			{
				if (Handles.Count != 0)
					for (int i = 0; i < Handles.Count; i++)
					{
						string sd = Handles[i].ToString ();
						sd = sd.Substring (2, sd.Length - 2);

						int n = int.Parse (sd, System.Globalization.NumberStyles.AllowHexSpecifier);
						if (i != 0)
							s += " ";
						s += "0x" + String.Format ("{0:X8}", n);
					}
			}

			return s;
		}

		/// <summary>
		/// Binds the window to a controller, enables the timer and recounts naxis from the named
		/// Axis and ECAT_Axis resources that are not unassigned. When the main form is in the
		/// editor, it starts the online debugger and records whether that succeeded, so that
		/// FormClosing can undo it.
		/// </summary>
		public void set (ControllerResource cnode)
		{
			node = cnode;
			updateTitle (cnode);
			update.Enabled = true;

			naxis = 0;
			QBMain.MainForm.setStatusAndControlController (cnode.FriendlyName);
			foreach (ResourceObjectNode r in cnode.ResObjCollection)
			{
				if ((r is Axis) && r.FriendlyName.Length > 0 &&
					 !r.IsInUnassigned)
					naxis++;

				if ((r is ECAT_Axis) && r.FriendlyName.Length > 0 && 
					 !r.IsInUnassigned)
					naxis++;
			}

			if (QBMain.MainForm.isInEditor ())
			{
				editorMonitorStarted = QBMain.MainForm.onlineDebugger (node);
				QBMain.MainForm.setLineTrackingHandle ("");
			}
		}

		/// <summary>
		/// Marshals itself onto the UI thread when called from a worker. With tc = 3 the title ends
		/// in "  [Tasks: 3]", and with tc = -1 the task count is left off.
		/// </summary>
		public void updateTitle (ControllerResource cnode)
		{
			// proper thread invokation (actual problem may have been elsewhere)
			if (this.InvokeRequired)
			{
				this.Invoke ((MethodInvoker)delegate () { updateTitle (cnode); });
				return;
			}

			this.Text = "Status/Control: '" + cnode.FriendlyName + "'" +
						 (tc < 0 ? "" : ("  [Tasks: " + tc + "]"));
		}

		/// <summary>
		/// A fresh BackgroundWorker is made per request, and all of them block on inClick, so
		/// clicks and ticks that arrive during a scan each run a full scan later, in turn.
		/// </summary>
		private void doUpdate ()
		{
			worker = new BackgroundWorker ();
			worker.DoWork += new DoWorkEventHandler (worker_DoWork);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler (worker_RunWorkerCompleted);
			worker.RunWorkerAsync ();
		}

		private void worker_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Opens a session only when none exists. An empty or null address leaves st null, so the
		/// scan reports that it cannot connect. A failed Connect also leaves st null, and an
		/// exception during login closes the session.
		/// </summary>
		private void updateTelnetSession ()
		{
			if (st == null)
			{
				try
				{
					if (node.Address == null)
						return;
					if (node.Address.Length == 0)
						return;

					st = new ScriptingTelnet (node.Address, 23, node.Timeout_TELNET);

					if (st.Connect ())
					{
						// The login follows the controller's prompt texts exactly, with two
						// trailing spaces, and answers the user prompt with admin and the password
						// prompt with the node password.
						st.WaitForText ("Login:  ");
						st.SendAndWait ("admin", "Password:  ");
						st.SendText (node.Password);
						st.WaitForText_DeviceCheck (node.telnetPrompt (), node.telnetBadPrompt ());

						// Clearing the log keeps the login text from matching the first
						// FindStringBetween of the scan.
						st.ClearSessionLog ();
					}
					else
						st = null;
				}
				catch (Exception)
				{
					closeTelnetSession ();
				}
			}
		}

		/// <summary>
		/// Ends the session, if there is one, and drops it; a session that fails to quit is dropped
		/// all the same.
		/// </summary>
		private void closeTelnetSession ()
		{
			if (st != null)
				try
				{
					st.Disconnect ();
				}
				catch (Exception) { }
			st = null;
		}

		/// <summary>
		/// Returns true from processBreakpoints until the worker has stored the reply in
		/// breakpointResult.
		/// </summary>
		public bool breakpointRequestBusy ()
		{
			return doBreakpoints;
		}

		public string breakpointResults ()
		{
			return breakpointResult;
		}

		/// <summary>
		/// The result is emptied before the flag is raised, so a caller that polls
		/// breakpointResults never sees the previous reply. The command goes out in the next scan,
		/// after the status query.
		/// </summary>
		public void processBreakpoints (string cmd)
		{
			breakpointResult = "";
			breakpointCMD = cmd;
			doBreakpoints = true;
			doUpdate ();
		}

		/// <summary>
		/// Runs one scan while holding inClick, in this fixed order: status, breakpoint command,
		/// reset, restart, stop, run, step, line step, stop motion, fault flags, and then the grid.
		/// Any exception shows "Cannot connect to controller." and drops the session. The scan
		/// delay runs before the mutex is released.
		/// </summary>
		private void worker_DoWork (object sender, DoWorkEventArgs e)
		{
			inClick.WaitOne ();

			try
			{
				// Set false by FormClosing; workers still queued on the mutex close the session,
				// release it and leave without touching the closed form.
				if (!xrunning)
				{
					closeTelnetSession ();
					inClick.ReleaseMutex ();
					return;
				}

				// The session is opened on demand here, so the first scan, and the first scan
				// after any failure, pays the login cost.
				updateTelnetSession ();

				if (st != null)
				{
					// standard reporting section
					st.ClearSessionLog ();
					st.SendAndWait ("get status", node.telnetPrompt ());
					string result = st.FindStringBetween ("Program Status = ", node.telnetPrompt (), "?");
					// Invoke blocks the worker until the UI thread has applied the update.
					this.Invoke ((MethodInvoker)delegate () { info.Text = result; });

					if (doBreakpoints)
					{
						st.ClearSessionLog ();
						st.SendAndWait (breakpointCMD, node.telnetPrompt ());
						// The reply is taken from after the echoed command and its CRLF, up to the
						// next prompt.
						breakpointResult = st.FindStringBetween ((breakpointCMD + "\r\n"), node.telnetPrompt (), "?");
						// The flag is cleared only after breakpointResult is assigned, so a poller
						// that sees busy turn false reads the new reply.
						doBreakpoints = false;
					}

					// process transmitted command requests
					if (doReset)
					{
						st.ClearSessionLog ();
						st.SendAndWait ("set reset", node.telnetPrompt ());

						doReset = false;
					}

					if (doRestart)
					{
						st.ClearSessionLog ();
						st.SendAndWait ("set restart", node.telnetPrompt ());
						doRestart = false;
					}

					// Stop, run, step and line step each append every highlighted handle after a
					// space; with handles "0x10" and "0x20" the line is "set stop 0x10 0x20", and
					// with none it is the bare command.
					if (doStop)
					{
						st.ClearSessionLog ();

						string s = "";
						lock (Handles)
						{
							if (Handles.Count != 0)
								for (int i = 0; i < Handles.Count; i++)
									s = s + " " + Handles[i].ToString ();
						}

						st.SendAndWait ("set stop" + s, node.telnetPrompt ());
						doStop = false;
					}

					if (doRun)
					{
						st.ClearSessionLog ();

						string s = "";
						lock (Handles)
						{
							if (Handles.Count != 0)
								for (int i = 0; i < Handles.Count; i++)
									s = s + " " + Handles[i].ToString ();
						}

						st.SendAndWait ("set running" + s, node.telnetPrompt ());
						doRun = false;
					}

					if (doStep)
					{
						st.ClearSessionLog ();

						string s = "";
						lock (Handles)
						{
							if (Handles.Count != 0)
								for (int i = 0; i < Handles.Count; i++)
									s = s + " " + Handles[i].ToString ();
						}

						st.SendAndWait ("set step" + s, node.telnetPrompt ());
						doStep = false;
					}

					if (doLStep)
					{
						st.ClearSessionLog ();

						string s = "";
						lock (Handles)
						{
							if (Handles.Count != 0)
								for (int i = 0; i < Handles.Count; i++)
									s = s + " " + Handles[i].ToString ();
						}

						st.SendAndWait ("set lstep" + s, node.telnetPrompt ());
						doLStep = false;
					}

					// Stop motion goes over the binary connection, not telnet. A DataError is
					// swallowed and the flag is still cleared, so the request is not retried, and
					// the info label changes only when the write returned.
					if (doStopAxes)
					{
						try
						{
							BinaryConnection c = node.Connection;
							if (c != null)
							{
								c.putvector (36820, 1, -8, 1024, new object[] { 0 });

								this.Invoke ((MethodInvoker)delegate () { info.Text = "MSB's STOPPED"; });
							}
						}
						catch (DataError) { }
						doStopAxes = false;
					}

					// STATUS AND CONFIGURE SECTION
					// fault status section
					string axfaults = "AFS: ";
					if (displayTasks)
					{
						for (int i = 0; i < naxis; i++)
						{
							try
							{
								BinaryConnection c = node.Connection;
								if (c == null)
									continue;

								object re;
								re = c.get1vWithError (36822, 1, i, 74);
								if (re == null)
									axfaults += "?";
								else
								{
									if (re is int)
									{
										int ire = (int)re;
										axfaults = axfaults + ((ire > 0) ? "F" : "0");
									}
									else
										axfaults += "?";
								}
							}
							catch (DataError)
							{
								axfaults += "?";
							}
						}
					}
					else
						axfaults = "<EXIT FAULT DISPLAY>";

					this.Invoke ((MethodInvoker)delegate () 
					{
						axStatus.Text = axfaults;
						// Substring(3) skips "AFS" itself. The "<EXIT FAULT DISPLAY>" text
						// contains "FAULT" past index 3, so in that mode the label is red as well.
						if (axfaults.Substring (3).Contains ("F"))
							axStatus.ForeColor = Color.Red;
						else
							axStatus.ForeColor = Color.Black;
					});

					// detailed status section
					if (displayTasks)
					{
						// The columns are rebuilt only when the count differs, which happens on
						// the first scan and after switching back from the two-column axis view.
						string[] cols = new string[] { "Task", "Handle", "TFE", "Step", "State" };
						int[] colswidth = new int[] { 34, 68, 150, 200, 0 };
						if (grid.Columns.Count != cols.Length)
						{
							this.Invoke ((MethodInvoker)delegate () { grid.Columns.Clear (); });
							MethodInvoker add;
							for (int i = 0; i < cols.Length; ++i)
							{
								// Copying i into ll gives each delegate its own index; the
								// for-loop variable itself is shared by every closure.
								int ll = i;
								add = delegate () {
									grid.Columns.Add (cols[ll], cols[ll]);
									grid.Columns[ll].SortMode = DataGridViewColumnSortMode.NotSortable;
									if (colswidth[ll] > 0) // adjust column widths
									{
										grid.Columns[ll].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
										grid.Columns[ll].Width = colswidth[ll];
									}
								};
								try
								{
									this.Invoke (add);
								}
								catch (Exception) { }
							}
						}

						st.ClearSessionLog ();
						// Task rows are taken from the text after the header line ending in
						// "WaitFor", up to the prompt, and split on carriage returns.
						st.SendAndWait ("get tasks", node.telnetPrompt ());

						string c = st.FindStringBetween ("WaitFor\r\n", node.telnetPrompt (), "?");
						string[] lines = c.Split ('\r');

						List<object[]> rows = new List<object[]> ();
						int count = 0;
						int msbmode = 0;
						foreach (string s in lines)
						{
							string sf = s.Trim ();
							if (sf.Length > 1)
							{
								string[] columns = sf.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
								// A row needs at least 7 space-separated fields. Field 0 without
								// its first character is the task, field 2 the handle, field 4 the
								// step and field 5 the state, and any text after '<' marks the MSB
								// format.
								if (columns.Length >= 7)
								{
									int at = sf.IndexOf ('<');
									string acts = "";
									string msbstep = "";

									if (at > 0)
										msbstep = sf.Substring (at + 1);
									string handle = columns[0].Substring (1);
									string vmap = columns[2];
									string step = columns[4];

									string task = "";
									string lstep = "";
									// Standard format: a step like "a:b" is split at the colon and
									// both halves are looked up with lookupQS2Step. A step without
									// a colon leaves the task and step empty.
									if (at <= 0)
									{
										// standard 5axis ... step can be two values if map unavailable for linear
										// this step format is two 'step' names using the actual linear program step based naming convention
										if (msbmode > 0)
											if (node.Optimization != ControllerResource.optimizeTypes.optimized_debug ||
												node.Optimization != ControllerResource.optimizeTypes.optimized_Quickstep_no_debug)
											{
												try
												{
													this.Invoke((MethodInvoker)delegate () { info.Text = "No Debug Information."; });
													continue;
												}
												catch (Exception) { continue; }
											}

										int index = step.IndexOf (':');
										if (index > 0)
										{
											task = QBProject.Instance.lookupQS2Step (step.Substring (0, index));
											lstep = QBProject.Instance.lookupQS2Step (step.Substring (index + 1));
										}

										acts = reinterpretState (columns[5], lstep);
									}
									else
									{
										// optimized MSB mode single step format is current MSB indicated
										msbmode = 1;

										int in1 = msbstep.IndexOf (':');
										if (in1 < 0)
											continue;
										task = msbstep.Substring (0, in1);
										lstep = msbstep.Substring (msbstep.IndexOf (':') + 1, msbstep.IndexOf ('>') - msbstep.IndexOf (':') - 2);
										acts = columns[5] + ":  " + msbstep.Substring (msbstep.IndexOf ('>') + 1);
										// The editor's adjustMonitorLineNumber turns the MSB step
										// into the line number shown in the Step column.
										lstep = QBMain.MainForm.adjustMonitorLineNumber (task, lstep); // express step as a real line number and index
									}

									// The row order matches the Task, Handle, TFE, Step and State
									// columns, so the Handle column, and therefore Handles, holds
									// field 2.
									rows.Add (new object[] { handle, vmap, task, lstep, acts });

									// Line tracking follows only the row whose Handle matches
									// activeLineTask, and only while its state starts with
									// L_BREAK, L_STEP or S_STEP.
									if (activeLineTracking && activeLineTask.Equals (vmap))
									{
										if (acts.StartsWith ("L_BREAK") || acts.StartsWith ("L_STEP") || acts.StartsWith ("S_STEP"))
										{
											// The editor moves only when the step changes, so
											// repeated scans at the same line do not reselect it
											// each second.
											if (!lstep.Equals (activeLinePriorStep)) // to reduce jitter
											{
												// move the IDE to match any line reporting - this can generate a saving dlg and will lock things
												// up if there is a popup dlogs stack in place
												this.Invoke ((MethodInvoker)delegate ()
												{
													activeLinePriorStep = lstep;
													DocumentLine line = null;
													QBMain.MainForm.makeMonitorWindowSelectionCurrent (task, lstep, ref line);

												});
											}
										}
									}

									count++;
								}
							}
						}

						// The scan records in optimizedRunning whether it saw any MSB rows, which
						// also gates grid double-clicks. The buttons are toggled through Invoke
						// only when their state must change.
						if (msbmode > 0)
						{
							optimizedRunning = true;
							if (!lineStepButton.Enabled || !stepButton.Enabled || !clearSlctButton.Enabled || !globalButton.Enabled)
							{
								try
								{
									this.Invoke((MethodInvoker)delegate ()
									{
										lineStepButton.Enabled = true;
										stepButton.Enabled = true;
										clearSlctButton.Enabled = true;
										globalButton.Enabled = true;
									});
								}
								catch (Exception)
								{
								}
							}
						}
						else
						{
							optimizedRunning = false;
							if (lineStepButton.Enabled || stepButton.Enabled || clearSlctButton.Enabled || globalButton.Enabled)
							{
								try
								{
									this.Invoke((MethodInvoker)delegate ()
									{
										lineStepButton.Enabled = false;
										stepButton.Enabled = false;
										clearSlctButton.Enabled = false;
										globalButton.Enabled = false;
									});
								}
								catch (Exception)
								{
								}
							}
						}

						tc = count;

						// fill in the rest of the space with empty rows
						ArrayList filter = new ArrayList ();
						foreach (object[] oa in rows)
							filter.Add (oa.GetValue (1).ToString ());

						lock (Handles)
						{
							bool found = true;
							while (found)
							{
								found = false;
								foreach (string s in Handles)
									if (!filter.Contains (s))
									{
										Handles.Remove (s);
										found = true;
										break;
									}
							}
						}

						// Pads the table with numbered empty rows; with 5 tasks, rows "06" through
						// "96" are added so the grid is always MAX_TASKS rows long.
						for (int i = count; i < MAX_TASKS; i++)
						{
							string is2 = String.Format ("{0:00}", i + 1);
							rows.Add (new object[] { is2, "", "", "", "" });
						}

						// Line tracking stops when the tracked handle is no longer reported.
						if (!filter.Contains (activeLineTask))
						{
							this.Invoke ((MethodInvoker)delegate () { QBMain.MainForm.setLineTrackingHandle (""); });
							activeLineTracking = false;
						}

						try
						{
							this.Invoke ((MethodInvoker)delegate ()
							{
								updateTitle (node);

                                // On the first fill the grid has fewer than MAX_TASKS rows, so
                                // rows are appended. After that, each row is overwritten in place
                                // and its selection is reapplied from Handles.
                                int counter = 0;
                                foreach (object[] o in rows)
								{
									if (grid.Rows.Count < MAX_TASKS)
									{
										grid.Rows.Add (o);
									}
									else // this is a bit more optimized
									{
										grid.Rows[counter].SetValues (o);
										string handle = o.GetValue(1).ToString();
										lock (Handles)
										{
											if (Handles.Contains (handle))
												grid.Rows[counter].Selected = true;
											else
												grid.Rows[counter].Selected = false;
										}
									}

									counter++;
                                }
							});
						}
						catch (Exception)
						{
						}
					}
					else // minimized system reporting
					{
						// In axis-fault mode the grid is cleared and refilled every scan with
						// getAxisFaults rows for each axis, and tc = -1 drops the task count from
						// the title.
						string[] cols = new string[] { "Axis", "Fault" };
						int[] colswidth = new int[] { 34, 0 };
						if (grid.Columns.Count != cols.Length)
						{
							this.Invoke ((MethodInvoker)delegate () { grid.Columns.Clear (); });
							MethodInvoker add;
							for (int i = 0; i < cols.Length; ++i)
							{
								int ll = i;
								add = delegate () {
									grid.Columns.Add (cols[ll], cols[ll]);
									grid.Columns[ll].SortMode = DataGridViewColumnSortMode.NotSortable;
									if (colswidth[ll] > 0) // adjust column widths
									{
										grid.Columns[ll].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
										grid.Columns[ll].Width = colswidth[ll];
									}
								};
								try
								{
									this.Invoke (add);
								}
								catch (Exception) { }
							}
						}

						List<object[]> rows = new List<object[]> ();
						for (int i = 0; i < naxis; i++)
						{
							List<object[]> l = getAxisFaults (i);
							rows.AddRange (l as IEnumerable<object[]>);
						}

						try
						{
							this.Invoke ((MethodInvoker)delegate ()
							{
								tc = -1;
								updateTitle (node);
								grid.Rows.Clear ();
								foreach (object[] o in rows)
									grid.Rows.Add (o);
							});
						}
						catch (Exception) { }
					}
				}
				else
				{
					// No session could be opened, so the grid is emptied and the connection
					// message shown; the next scan tries again.
					try
					{
						this.Invoke ((MethodInvoker)delegate ()
						{
							grid.Rows.Clear ();
							info.Text = "Cannot connect to controller.";
						});
					}
					catch (Exception)
					{
					}
					st = null;
				}
			}
			catch (Exception)
			{
				try
				{
					this.Invoke ((MethodInvoker)delegate ()
					{
						grid.Rows.Clear ();
						info.Text = "Cannot connect to controller.";
					});
				}
				catch (Exception)
				{
				}
				closeTelnetSession ();
			}

			// custom scan delay
			int scanDelay = 0;
			try
			{
				scanDelay = Convert.ToInt32 (scanDelayText.Text);
			}
			catch (Exception)
			{
			}
			scanSleep (scanDelay);

			// The mutex is released only after the delay, so the delay also spaces out scans that
			// queued behind this one.
			inClick.ReleaseMutex ();
		}

		// Task waiting can release between thread time slice, it might be a problem...
		private void scanSleep (int milliseconds)
		{
			Stopwatch watch = new Stopwatch ();
			watch.Start ();

			// The target is widened to Int64 so it can be subtracted from ElapsedMilliseconds,
			// which is a long.
			Int64 sign = milliseconds;
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				int remaining = (int)(sign - watch.ElapsedMilliseconds);
				Thread.Sleep (remaining >= 0 ? remaining : 0);
			}
			watch.Stop ();
		}

		/// <summary>
		/// Builds {axis + 1, text} rows for one axis from six values read over the binary
		/// connection. It returns an empty list when the first value is an int of 0 or less. With
		/// no connection or a non-int status, the list holds only a "Cannot retrieve FAULT status"
		/// row.
		/// </summary>
		List<object[]> getAxisFaults (int axis)
		{
			List<object[]> l = new List<object[]> ();

			// access hardware
			object re1 = null;
			object re2 = null;
			object re3 = null;
			object re4 = null;
			object re5 = null;
			object re6 = null;

			BinaryConnection c = node.Connection;
			if (c != null)
			{
				re1 = c.get1vWithError (36822, 1, axis, 74); // E-MSTR.AFS
				re2 = c.get1vWithError (36822, 1, axis, 75); // E-MSTR.FLT
				re3 = c.get1vWithError (36822, 1, axis, 269); // QS.FCODE
				re4 = c.get1vWithError (36822, 1, axis, 270); // E-MSTR.SPAR[6]
				re5 = c.get1vWithError (36822, 1, axis, 271); // E-MSTR.LAP[0] - track which MSB
				re6 = c.get1vWithError (36822, 1, axis, 273); // E-MSTR.HLOC - track last line executed
			}

			// decode
			if (re1 is int) // Axis_Status:
			{
				int fault1 = (int)re1;
				if (fault1 <= 0)
					return l;
			}
			else
			{
				l.Add (new object[] { axis + 1, "Cannot retrieve FAULT status" });
				return l;
			}

			// The rows for the second value are appended by QS4FaultDecode.interpretFault1; a
			// non-int value ends the list with an error row.
			if (re2 is int) //  Axis_Fault1
			{
				QS4FaultDecode.interpretFault1 ((int)re2, axis, l);
			}
			else
			{
				l.Add (new object[] { axis + 1, "Cannot retrieve FAULT1 status" });
				return l;
			}

			if (re3 is int) // Function Error Code, function based on... AFC
			{
				int ire = (int)re3;
				// A positive function error code adds MSB detail: "MSB:  NONE" when the tracked
				// MSB index is negative, otherwise "MSB #n" plus the source line when a translated
				// name exists.
				if (ire > 0)
				{
					// MSB if in progress display
					string msbdisp;
					int msbmap = (int)re5;
					if(msbmap < 0)
					{
						msbdisp = "MSB:  NONE";
						QS4FaultDecode.interpretFaultFunction (msbdisp, ire, (int)re4, axis, l);
					}
					else
					{
						// An empty name means no translation is available, so the user is asked to
						// translate the program instead of being shown a line.
						string msbmaptitle = Translator.getLastTranslationMSBNameCrossReference (axis, msbmap);
						if (msbmaptitle == null) msbmaptitle = "";

						msbdisp = "MSB #" + msbmap;
						QS4FaultDecode.interpretFaultFunction (msbdisp, ire, (int)re4, axis, l);

						if (msbmaptitle.Length > 0)
						{
							int asdir = 0;
							int asline = 0;
							string asfullpath = null;
							// The offending line text is added only when getMSBLine finds it; the
							// line number shown comes from the sixth read value.
							string asline2 = Translator.getMSBLine (axis, msbmap, (int)re6, ref asfullpath, ref asdir, ref asline);
							if (asline2 != null)
								l.Add (new object[] { axis + 1, "ERROR in '"	+ msbmaptitle + "' at line " + (int)re6 + ":  " + asline2 });
						}
						else
						{
							l.Add (new object[] { axis + 1, "<Please translate program first for detailed MSB information>"});
						}
					}
				}
			}

			return l;
		}

		/// <summary>
		/// Maps BRANCH and NEWSTEP to WAIT when the step text contains "(Event)" and to RUNNING
		/// otherwise, and returns any other state unchanged. For example, ("NEWSTEP", "Main
		/// (Event)") gives WAIT.
		/// </summary>
		static string reinterpretState (string state, string step)
		{
			switch (state)
			{
				case "BRANCH": // special case
				case "NEWSTEP":
					{
						if (step.Contains ("(Event)"))
							return "WAIT";
						else
							return "RUNNING";
					};
			}
			return state;
		}

		/// <summary>
		/// A scan longer than the interval lets workers queue on inClick, one per tick.
		/// </summary>
		private void update_Tick (object sender, EventArgs e)
		{
			doUpdate ();
		}

		/// <summary>
		/// Disables the timer and clears xrunning before the form goes away, so that queued workers
		/// close the session and exit; the controller breakpoints are cleared first.
		/// </summary>
		private void StatusAndConfigure_FormClosing (object sender, FormClosingEventArgs e)
		{
			QBMain.MainForm.clearAllControllerBreakpoints (node);
			update.Enabled = false;
			try
			{
				if (worker != null && worker.IsBusy)
					worker.CancelAsync ();
			}
			catch (InvalidOperationException) { }
			xrunning = false;
			// This last request queues a worker that finds xrunning false, closes the telnet
			// session and releases the mutex.
			doUpdate ();
			node.scWindow = null;
			if (editorMonitorStarted)
			{
				QBMain.MainForm.offlineDebugger ();
				this.Invoke ((MethodInvoker)delegate () { QBMain.MainForm.setLineTrackingHandle (""); });
			}
		}

		private void restartButton_Click (object sender, EventArgs e)
		{
			doRestart = true;
			doUpdate ();
		}

		private void runButton_Click (object sender, EventArgs e)
		{
			doRun = true;
			doUpdate ();
		}

		private void stopButton_Click (object sender, EventArgs e)
		{
			doStop = true;
			doUpdate ();
		}

		private void stopMotionButton_Click (object sender, EventArgs e)
		{
			doStopAxes = true;
			doUpdate ();
		}

		/// <summary>
		/// Switching modes changes the column count, so the next scan rebuilds the grid columns.
		/// </summary>
		private void axStatus_Click (object sender, EventArgs e)
		{
			displayTasks = !displayTasks;
		}

		/// <summary>
		/// Acts only while MSB rows are being reported. A header double-click on the Step column
		/// clears line tracking. Column 0 or the row header toggles that row's handle in Handles,
		/// with padding rows skipped and a cap of MAX_TASK_HANDLES_FOR_BREAKPOINTS. The Step column
		/// starts tracking that row in the editor.
		/// </summary>
		private void grid_CellDoubleClick (object sender, DataGridViewCellEventArgs e)
		{
			string s = "";

			if (!optimizedRunning)
				return;

			// clear line tracking button
			if (e.RowIndex < 0 && e.ColumnIndex == 3)
			{
				activeLineTracking = false;
				activeLinePriorStep = "";
				activeLineTask = "";
				QBMain.MainForm.setLineTrackingHandle ("");
			}

			if (e.RowIndex < 0) //  no header selections
				return;

			// special line tracking column
			if (e.ColumnIndex == 0 || e.ColumnIndex == -1)
			{
				// The row is read from CurrentRow, and cell 1 is the Handle column that the worker
				// compares against.
				s = (string)grid.CurrentRow.Cells[1].Value; // handle for selection
				lock (Handles)
				{
					if (!Handles.Contains (s))
					{
						if (Handles.Count >= MAX_TASK_HANDLES_FOR_BREAKPOINTS)
						{
							QBMain.Info ("Maximum tasks selected, request ignored.");
							return;
						}
						else if (s.Length != 0)
						{
							Handles.Add (s);
							grid.CurrentRow.Selected = true;
						}
					}
					else
					{
						Handles.Remove (s);
						grid.CurrentRow.Selected = grid.CurrentCell.Selected = false;
					}
				}

				// An immediate scan reapplies the selection from Handles.
				doUpdate ();
			}
			else if (e.ColumnIndex == 3)
			{
				string task = (string)grid.CurrentRow.Cells[2].Value;
				string step = (string)grid.CurrentRow.Cells[3].Value;

				this.Invoke ((MethodInvoker)delegate ()
				{
					DocumentLine line = null;
					QBMain.MainForm.makeMonitorWindowSelectionCurrent (task, step, ref line);
				});
				grid.CurrentCell.Selected = grid.CurrentRow.Selected;

				string state = (string)grid.CurrentRow.Cells[4].Value;

				// Tracking is keyed by the Handle column, the same value the worker matches
				// against field 2 of each task row.
				activeLineTask = (string)grid.CurrentRow.Cells[1].Value;
				activeLineTracking = true;

				activeLinePriorStep = step;
				QBMain.MainForm.setLineTrackingHandle(activeLineTask);
			}
			else
			{
				grid.CurrentCell.Selected = grid.CurrentRow.Selected;
			}
		}

		/// <summary>
		/// Stepping needs either Global On or at least one highlighted task; otherwise it shows a
		/// notice and sends nothing.
		/// </summary>
		private void stepButton_Click (object sender, EventArgs e)
		{
			if (!globalStepActive && Handles.Count == 0)
			{
				QBMain.Info ("Step/Yield stepping of all tasks not enabled, click the 'Global On' button\r\nor double click a task column to highlight.");
				return;
			}

			doStep = true;
			doUpdate ();
		}

		/// <summary>
		/// Uses the same guard as stepButton_Click, but raises doLStep, so the next scan sends "set
		/// lstep".
		/// </summary>
		private void lineStep_Click (object sender, EventArgs e)
		{
			if (!globalStepActive && Handles.Count == 0)
			{
				QBMain.Info ("Line stepping of all tasks not enabled, click the 'Global On' button\r\nor double click a task column to highlight.");
				return;
			}

			doLStep = true;
			doUpdate ();
		}

		/// <summary>
		/// Empties Handles and deselects every row, so the next commands are sent without handles.
		/// </summary>
		private void clearSlctButton_Click (object sender, EventArgs e)
		{
			try
			{
				this.Invoke ((MethodInvoker)delegate ()
				{
					lock (Handles)
					{
						Handles.Clear (); // clear highlighted rows for task commands
						for (int i = 0; i != grid.Rows.Count; i++)
						{
							grid.Rows[i].Selected = false;
						}
						grid.Refresh ();
					}
				});
			}
			catch (Exception)
			{
			}
		}

		// kind of awkward campinal clearing of focus
		private void clearSlctButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void lineStepButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void stepButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void restartButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void stopButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void runButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void stopMotionButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void grid_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		/// <summary>
		/// The button text doubles as the state, so the comparison with "Global Off" must match the
		/// text set in InitializeComponent.
		/// </summary>
		private void globalButton_Click (object sender, EventArgs e)
		{
			if (globalButton.Text.Equals ("Global Off"))
			{
				globalButton.Text = "Global On";
				globalStepActive = true;
			}
			else
			{
				globalButton.Text = "Global Off";
				globalStepActive = false;
			}
		}

		private void globalButton_MouseEnter (object sender, EventArgs e)
		{
			this.Focus ();
		}

		private void toolStripLabel1_Click (object sender, EventArgs e)
		{
		}
	}
}
