using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace LorsaLia
{
	/// <summary>
	/// A small window that shows a job's progress; the job runs on another thread and calls it
	/// through IProgressCallback, End() closes it. With canAbort an Abort button sets IsAborting.
	/// </summary>
	public class ProgressWindow : Form, IProgressCallback
	{
		private Label text = new Label();
		private ProgressBar bar = new ProgressBar();
		private Button abort = new Button();
		private ManualResetEvent shown = new ManualResetEvent(false);
		private Thread owner = Thread.CurrentThread;
		private volatile bool aborting = false;

		public ProgressWindow(string title, bool canAbort, object state)
		{
			Text = title;
			Tag = state;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, canAbort ? 100 : 70);
			text.SetBounds(10, 10, 340, 20);
			text.Text = title;
			bar.SetBounds(10, 36, 340, 20);
			abort.SetBounds(270, 66, 80, 25);
			abort.Text = "Abort";
			abort.Visible = canAbort;
			abort.Click += delegate { aborting = true; abort.Enabled = false; };
			Controls.AddRange(new Control[] { text, bar, abort });
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			shown.Set();
		}

		/// <summary>
		/// Runs m on the window's thread; another thread first waits until the window shows.
		/// </summary>
		private void run(MethodInvoker m)
		{
			if (Thread.CurrentThread != owner) shown.WaitOne();
			if (IsDisposed) return;
			if (InvokeRequired) Invoke(m);
			else m();
		}

		/// <summary>
		/// Begins with a range of 0 to 100.
		/// </summary>
		public void Begin()
		{
			Begin(0, 100);
		}

		public void Begin(int minimum, int maximum)
		{
			SetRange(minimum, maximum);
			StepTo(minimum);
		}

		public void SetRange(int minimum, int maximum)
		{
			run(delegate { bar.Minimum = minimum; bar.Maximum = Math.Max(minimum, maximum); });
		}

		public void SetText(string value)
		{
			run(delegate { text.Text = value; });
		}

		public void StepTo(int value)
		{
			run(delegate { bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value)); });
		}

		/// <summary>
		/// Steps to value where it is past the progress shown; progress never goes back.
		/// </summary>
		public void StepGreater(int value)
		{
			run(delegate { if (value > bar.Value) bar.Value = Math.Min(bar.Maximum, value); });
		}

		public void End()
		{
			run(Close);
		}

		public bool IsAborting
		{
			get { return aborting; }
		}
	}
}
