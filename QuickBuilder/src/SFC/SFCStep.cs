/*
 * Shows a sequential-function-chart step as an item list: a blue name item with a port on each
 * side, and an empty second item. When the name text changes, the width is measured again to fit
 * the text. The width never falls below the width set at construction, and the step's location is
 * restored after the change.
 */
using System;
using System.Drawing;
using Northwoods.Go;
using QuickBuilder;

namespace QuickBuilder.SFC
{
	/// <summary>
	/// A step of a sequential function chart.
	/// </summary>
	[Serializable]
	public class SFCStep : SFCBase
	{
		public SFCStep()
		{
			init(this);
		}

		private static void init(SFCStep s)
		{
			s.ClearItems();
			// The reduced width is kept in initialWidth and serves as the lower bound in
			// xLayoutChildren.
			s.ItemWidth -= 16;
			s.initialWidth = s.ItemWidth;
			s.stepname.TextColor = Color.Black;
			s.stepname.BackgroundColor = Color.CornflowerBlue;
			s.AddItem(s.stepname, s.CreatePort(true, 0), s.CreatePort(false, 0));
			s.AddItem(GoTextQB.CreateEmpty(1, -1), null, null);
		}

		public override GoObject CreateEndPort(bool top)
		{
			return new SFCPort(top, false, false);
		}

		public override GoObject CreatePort(bool left, int idx)
		{
			// Only item index 0 gets a port, so later items have none.
			if (idx > 0)
				return null;
			return new SFCPort(true, true, left);
		}

		protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
		{
			base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
			if (observed.Equals(stepname))
			{
				if (subhint != GoText.ChangedText)
					return;
				// The location is saved before the width changes and set again afterwards, so the
				// step keeps its location.
				PointF loc = Location;
				xLayoutChildren(observed);
				Location = loc;
			}
		}

		public void xLayoutChildren(GoObject childchanged)
		{
			if (!(childchanged is GoTextQB))
				return;
			using (Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle))
			{
				if (stepname == null)
					return;
				SizeF size = g.MeasureString(stepname.Text, stepname.Font);
				// If the text measures 40 and initialWidth is 60, the width stays 60; if it
				// measures 90, the width becomes 90.
				ItemWidth = size.Width < initialWidth ? initialWidth : size.Width;
			}
		}

		public override GoObject CopyObject(GoCopyDictionary env)
		{
			SFCStep copy = (SFCStep)base.CopyObject(env);
			return copy;
		}
	}
}
