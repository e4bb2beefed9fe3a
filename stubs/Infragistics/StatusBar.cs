// Stand-in for the Infragistics status bar (Infragistics.Win.UltraWinStatusBar), built on the
// framework's StatusStrip: a panel is a status label, or a progress bar when its style is Progress.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinStatusBar
{
	/// <summary>
	/// Panels given to Panels.AddRange become status labels, or progress bars for the Progress
	/// style, and a one-second timer refreshes the text of Date and Time panels.
	/// </summary>
	public enum PanelSizingMode { Default, Fixed, Adjustable, Automatic, Spring }
	public enum PanelStyle { Default, Text, AutoStatusText, Progress, Date, Time }

	public class ProgressBarInfo
	{
		internal ToolStripProgressBar bar;
		private int value;
		public string PercentFormat;
		public bool ShowLabel;
		public Infragistics.Win.UltraWinProgressBar.ProgressBarStyle Style;

		/// <summary>
		/// Percent done, 0 to 100.
		/// </summary>
		public int Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (bar != null)
					bar.Value = Math.Max(0, Math.Min(100, value));
			}
		}
	}

	public class UltraStatusPanel
	{
		internal ToolStripItem item;
		private string text;
		private bool visible = true;
		public string Key;
		public int Width;
		public string ToolTipText;
		public PanelSizingMode SizingMode;
		public PanelStyle Style;
		public Appearance Appearance;
		public readonly ProgressBarInfo ProgressBarInfo = new ProgressBarInfo();

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				if (item is ToolStripStatusLabel)
					item.Text = value;
			}
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (item != null)
					item.Visible = value;
			}
		}

		/// <summary>
		/// The item that shows this panel.
		/// </summary>
		internal ToolStripItem Show()
		{
			item = Style == PanelStyle.Progress ? ProgressBarInfo.bar = new ToolStripProgressBar() : (ToolStripItem)new ToolStripStatusLabel(text);
			item.AutoSize = SizingMode == PanelSizingMode.Automatic && Style != PanelStyle.Progress;
			if (!item.AutoSize && Width > 0)
				item.Width = Width;
			item.ToolTipText = ToolTipText;
			item.Visible = visible;
			ProgressBarInfo.Value = ProgressBarInfo.Value;
			return item;
		}
	}

	public class UltraStatusPanelsCollection : List<UltraStatusPanel>
	{
		private readonly UltraStatusBar bar;

		internal UltraStatusPanelsCollection(UltraStatusBar bar)
		{
			this.bar = bar;
		}

		public UltraStatusPanel this[string key]
		{
			get { return Find(p => p.Key == key); }
		}

		/// <summary>
		/// Only this method puts panels on the strip; a panel added with the inherited Add is never
		/// shown, unlike Infragistics, where any added panel shows.
		/// </summary>
		public new void AddRange(IEnumerable<UltraStatusPanel> panels)
		{
			foreach (UltraStatusPanel p in panels)
			{
				Add(p);
				bar.Items.Add(p.Show());
			}
		}
	}

	/// <summary>
	/// Keyed panels; Date and Time panels show the clock.
	/// </summary>
	public class UltraStatusBar : StatusStrip, ISupportInitialize
	{
		public readonly UltraStatusPanelsCollection Panels;
		private readonly Timer clock = new Timer { Interval = 1000, Enabled = true };

		public UltraStatusBar()
		{
			Panels = new UltraStatusPanelsCollection(this);
			clock.Tick += delegate
			{
				foreach (UltraStatusPanel p in Panels)
				{
					if (p.Style == PanelStyle.Date)
						p.Text = DateTime.Now.ToShortDateString();
					else if (p.Style == PanelStyle.Time)
						p.Text = DateTime.Now.ToShortTimeString();
				}
			};
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				clock.Dispose();
			base.Dispose(disposing);
		}
	}
}
