// Stand-in for ComponentOne C1Chart (C1.Win.C1Chart): an XY line chart control with two chart
// groups (group 0 on the left Y axis, group 1 on the right Y2 axis), value labels drawn as marker
// lines on the axes, rubber-band zoom, an X scroll strip and a saved layout string (PropBag),
// drawn with ZedGraph. Only the members QuickScope calls are here.
//
// PropBag format: entries "Name=Value" separated by ';' or line breaks. Blanks around names and
// values are ignored, numbers use the invariant culture, True/False ignore case, unknown names are
// skipped. Setting PropBag starts from a new chart layout (axes, series, legend); reading it gives
// the current layout in the same format.
//   Legend.Visible=True|False            the legend of the series labels (default True)
//   AxisX.Visible=True|False             the axis with its ticks and labels; also AxisY, AxisY2
//                                        (default True for AxisX and AxisY, False for AxisY2)
//   AxisY.Min=number, AxisY.Max=number   a fixed end of an axis, which clears AutoMin/AutoMax
//   AxisX.ScrollBar.Visible=True|False   the strip under the plot that shows and pans the X range
//   Group0.Series=count                  that many empty series made in group 0 (Group1 likewise)
//   AxisX.ValueLabel=Text,Color[,Moveable]
//                                        one value label of the axis, in order: its text ("" for a
//                                        crosshair), a colour name or #RRGGBB, and Moveable when the
//                                        user may drag it (X axis only); repeat for more labels
//
// PropBag of the main chart:
//   Legend.Visible=True; AxisY2.Visible=True; AxisX.ScrollBar.Visible=True; AxisX.ValueLabel=A,Blue,Moveable; AxisX.ValueLabel=B,Green,Moveable; AxisX.ValueLabel=,Gray; AxisY.ValueLabel=,Gray; AxisY2.ValueLabel=,Gray
// PropBag of a logic chart (log1 .. log8):
//   Legend.Visible=False; AxisX.Visible=False; AxisY.Visible=False; AxisY.Min=-0.2; AxisY.Max=1.2; Group0.Series=1; AxisX.ValueLabel=A,Blue,Moveable; AxisX.ValueLabel=B,Green,Moveable
//
// Mouse: the left button pressed within 3 pixels of a Moveable X value label drags it (Value and
// ValueChanged follow). Otherwise, with Interaction.Enabled and a ZoomData of the form
// "Axes;Modifier;Button" (for example "AxesXY;None;Left"), dragging a rectangle with that button
// zooms the named axes and raises ChartChanged. RotateData, ScaleData and TranslationData are kept
// but do nothing. Pressing the scroll strip moves the zoomed X range.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using ZedGraph;

namespace C1.Win.C1Chart
{
	public enum SymbolShapeEnum
	{
		None,
		Box,
		Dot,
		Tri,
		Diamond,
		Star,
		Cross
	}

	public enum ChartRegionEnum
	{
		Outside,
		ChartArea,
		PlotArea,
		Legend
	}

	public class C1Chart : Control, ISupportInitialize
	{
		private const int stripHeight = 10;
		private const int grabPixels = 3;

		private Area chartArea;
		private ChartGroups chartGroups;
		private Legend legend;
		private Interaction interaction = new Interaction();
		private bool useAntiAliasedGraphics = false;
		private bool useAntiAliasedText = false;
		private bool initializing = false;

		// The pane of the last layout, and whether the model has changed since.
		private GraphPane pane = null;
		private bool dirty = true;

		// Mouse state: the value label being dragged, the zoom rectangle, and the grab point inside
		// the scroll thumb (NaN when the strip is not being dragged).
		private ValueLabel dragLabel = null;
		private bool zooming = false;
		private Point zoomStart;
		private Point zoomEnd;
		private double scrollGrab = double.NaN;

		public event EventHandler ChartChanged;

		public C1Chart()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			chartArea = new Area(this);
			chartGroups = new ChartGroups(this);
			legend = new Legend(this);
		}

		public Area ChartArea
		{
			get
			{
				return chartArea;
			}
		}

		public ChartGroups ChartGroups
		{
			get
			{
				return chartGroups;
			}
		}

		public Legend Legend
		{
			get
			{
				return legend;
			}
		}

		public Interaction Interaction
		{
			get
			{
				return interaction;
			}
		}

		public bool UseAntiAliasedGraphics
		{
			get
			{
				return useAntiAliasedGraphics;
			}
			set
			{
				useAntiAliasedGraphics = value;
				Invalidate();
			}
		}

		public bool UseAntiAliasedText
		{
			get
			{
				return useAntiAliasedText;
			}
			set
			{
				useAntiAliasedText = value;
				Invalidate();
			}
		}

		public string PropBag
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Legend.Visible=").Append(legend.Visible);
				chartArea.AxisX.Save(sb, "AxisX");
				chartArea.AxisY.Save(sb, "AxisY");
				chartArea.AxisY2.Save(sb, "AxisY2");
				for (int i = 0; i < 2; ++i)
				{
					sb.Append("; Group").Append(i).Append(".Series=").Append(chartGroups[i].ChartData.SeriesList.Count);
				}
				return sb.ToString();
			}
			set
			{
				chartArea = new Area(this);
				chartGroups = new ChartGroups(this);
				legend = new Legend(this);
				string[] entries = (value ?? "").Split(new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string entry in entries)
				{
					int eq = entry.IndexOf('=');
					if (eq < 0)
					{
						continue;
					}
					string name = entry.Substring(0, eq).Trim();
					string val = entry.Substring(eq + 1).Trim();
					if (name == "Legend.Visible")
					{
						legend.Visible = bool.Parse(val);
					}
					else if (name == "Group0.Series" || name == "Group1.Series")
					{
						int n = int.Parse(val, CultureInfo.InvariantCulture);
						for (int i = 0; i < n; ++i)
						{
							chartGroups[name[5] - '0'].ChartData.SeriesList.AddNewSeries();
						}
					}
					else if (name.StartsWith("AxisX."))
					{
						chartArea.AxisX.Load(name.Substring(6), val);
					}
					else if (name.StartsWith("AxisY."))
					{
						chartArea.AxisY.Load(name.Substring(6), val);
					}
					else if (name.StartsWith("AxisY2."))
					{
						chartArea.AxisY2.Load(name.Substring(7), val);
					}
				}
				Changed();
			}
		}

		public void BeginInit()
		{
			initializing = true;
		}

		public void EndInit()
		{
			initializing = false;
			Changed();
		}

		/// <summary>
		/// A bitmap of the chart at its size.
		/// </summary>
		public Image GetImage()
		{
			Bitmap bmp = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(BackColor);
				Render(g, new Rectangle(0, 0, bmp.Width, bmp.Height));
			}
			return bmp;
		}

		/// <summary>
		/// Draws the chart into r of g, laid out for that rectangle.
		/// </summary>
		public void Draw(Graphics g, Rectangle r)
		{
			Render(g, r);
		}

		public ChartRegionEnum ChartRegionFromCoord(int x, int y)
		{
			GraphPane p = Current();
			if (p.Chart.Rect.Contains(x, y))
			{
				return ChartRegionEnum.PlotArea;
			}
			if (p.Legend.IsVisible && p.Legend.Rect.Contains(x, y))
			{
				return ChartRegionEnum.Legend;
			}
			return ClientRectangle.Contains(x, y) ? ChartRegionEnum.ChartArea : ChartRegionEnum.Outside;
		}

		// Marks the layout stale and repaints; called by every part of the model that changes.
		internal void Changed()
		{
			dirty = true;
			if (!initializing)
			{
				Invalidate();
			}
		}

		internal void RaiseChartChanged()
		{
			if (ChartChanged != null)
			{
				ChartChanged(this, EventArgs.Empty);
			}
		}

		// The pane of the last layout, laid out again at the control's size if the model changed.
		internal GraphPane Current()
		{
			if (pane == null || dirty)
			{
				using (Bitmap b = new Bitmap(1, 1))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						BuildPane(g, new Rectangle(0, 0, Math.Max(Width, 1), Math.Max(Height, 1)));
					}
				}
			}
			return pane;
		}

		// Pixel to data value on a linear scale, for a horizontal (X) or vertical axis.
		internal static double ToData(ZedGraph.Scale s, RectangleF plot, float pix, bool horizontal)
		{
			if (horizontal)
			{
				return s.Min + (pix - plot.Left) / plot.Width * (s.Max - s.Min);
			}
			return s.Min + (plot.Bottom - pix) / plot.Height * (s.Max - s.Min);
		}

		internal static float ToPixel(ZedGraph.Scale s, RectangleF plot, double v)
		{
			return (float)(plot.Left + (v - s.Min) / (s.Max - s.Min) * plot.Width);
		}

		// Builds a ZedGraph pane from the model for r and lays it out. The strip of the X scroll bar
		// takes the bottom of r; the margins move the plot's left and right edges.
		private GraphPane BuildPane(Graphics g, Rectangle r)
		{
			if (chartArea.AxisX.ScrollBar.Visible)
			{
				r.Height -= stripHeight;
			}
			GraphPane p = new GraphPane(new RectangleF(r.X, r.Y, Math.Max(r.Width, 1), Math.Max(r.Height, 1)), "", "", "");
			p.Title.IsVisible = false;
			p.IsFontsScaled = false;
			p.Border.IsVisible = false;
			p.Fill = new Fill(BackColor);
			p.Chart.Fill = new Fill(BackColor);
			p.Margin.Left = 6;
			p.Margin.Right = 6;
			p.Margin.Top = 2;
			p.Margin.Bottom = 2;
			p.Legend.IsVisible = legend.Visible;
			p.Legend.Border.IsVisible = false;
			p.Legend.Fill.IsVisible = false;
			p.Legend.FontSpec.Size = Pixels(Font);
			p.Legend.FontSpec.Family = Font.FontFamily.Name;
			chartArea.AxisX.Apply(p.XAxis);
			chartArea.AxisY.Apply(p.YAxis);
			chartArea.AxisY2.Apply(p.Y2Axis);

			int hiddenAxis = -1;
			for (int i = 0; i < 2; ++i)
			{
				foreach (ChartDataSeries s in chartGroups[i].ChartData.SeriesList)
				{
					LineItem c = p.AddCurve(s.Label, s.Points(), s.LineStyle.Color, s.SymbolStyle.ZedSymbol());
					c.IsY2Axis = i == 1;
					if (s.Y.Length == 0)
					{
						// X values alone still span the X axis: they go on a hidden Y axis of their own.
						if (hiddenAxis < 0)
						{
							hiddenAxis = p.AddYAxis("");
							p.YAxisList[hiddenAxis].IsVisible = false;
						}
						c.IsY2Axis = false;
						c.YAxisIndex = hiddenAxis;
						c.Line.IsVisible = false;
						c.Symbol.IsVisible = false;
					}
					c.Label.IsVisible = !String.IsNullOrEmpty(s.Label);
					c.Symbol.Fill = new Fill(s.LineStyle.Color);
				}
			}
			AddValueLabels(p, chartArea.AxisX, CoordType.XScaleYChartFraction);
			AddValueLabels(p, chartArea.AxisY, CoordType.XChartFractionYScale);
			AddValueLabels(p, chartArea.AxisY2, CoordType.XChartFractionY2Scale);

			p.AxisChange(g);
			int left = chartArea.Margins.Left;
			int right = chartArea.Margins.Right;
			if (left != 0 || right != 0)
			{
				RectangleF cr = p.Chart.Rect;
				p.Chart.Rect = new RectangleF(cr.Left + left, cr.Top, Math.Max(cr.Width - left - right, 1), cr.Height);
				p.Chart.IsRectAuto = false;
				p.AxisChange(g);
			}
			pane = p;
			dirty = false;
			return p;
		}

		// Lines across the plot at each value label, vertical on the X axis and horizontal on a Y
		// axis, with the label's text at the top of X lines. Labels outside the range are clipped.
		private void AddValueLabels(GraphPane p, Axis axis, CoordType frame)
		{
			bool x = frame == CoordType.XScaleYChartFraction;
			foreach (ValueLabel vl in axis.ValueLabels)
			{
				LineObj line = x ? new LineObj(vl.Color, vl.Value, 0, vl.Value, 1) : new LineObj(vl.Color, 0, vl.Value, 1, vl.Value);
				line.Location.CoordinateFrame = frame;
				line.IsClippedToChartRect = true;
				line.ZOrder = ZOrder.A_InFront;
				p.GraphObjList.Add(line);
				if (x && vl.Text.Length > 0)
				{
					TextObj text = new TextObj(vl.Text, vl.Value, 0, frame, AlignH.Left, AlignV.Top);
					text.FontSpec.FontColor = vl.Color;
					text.FontSpec.Family = Font.FontFamily.Name;
					text.FontSpec.Size = Pixels(Font);
					text.FontSpec.Border.IsVisible = false;
					text.FontSpec.Fill.IsVisible = false;
					text.IsClippedToChartRect = true;
					text.ZOrder = ZOrder.A_InFront;
					p.GraphObjList.Add(text);
				}
			}
		}

		// ZedGraph takes unscaled font sizes in pixels.
		internal static float Pixels(Font f)
		{
			return f.SizeInPoints * 96f / 72f;
		}

		private void Render(Graphics g, Rectangle r)
		{
			GraphPane p = BuildPane(g, r);
			g.SmoothingMode = useAntiAliasedGraphics ? SmoothingMode.AntiAlias : SmoothingMode.None;
			g.TextRenderingHint = useAntiAliasedText ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
			p.Draw(g);
			if (chartArea.AxisX.ScrollBar.Visible)
			{
				Rectangle track = StripTrack(p, r);
				using (Brush b = new SolidBrush(BackColor))
				{
					g.FillRectangle(b, r.X, r.Bottom - stripHeight, r.Width, stripHeight);
				}
				g.FillRectangle(Brushes.Gainsboro, track);
				g.FillRectangle(Brushes.DarkGray, StripThumb(p, track));
			}
		}

		// The track of the scroll strip lies under the plot, at the bottom of r.
		private static Rectangle StripTrack(GraphPane p, Rectangle r)
		{
			RectangleF plot = p.Chart.Rect;
			return new Rectangle((int)plot.Left, r.Bottom - stripHeight + 2, (int)plot.Width, stripHeight - 4);
		}

		// The thumb shows the part of the scroll range that the X axis shows.
		private Rectangle StripThumb(GraphPane p, Rectangle track)
		{
			AxisScrollBar sb = chartArea.AxisX.ScrollBar;
			double range = sb.Max - sb.Min;
			if (range <= 0)
			{
				return track;
			}
			ZedGraph.Scale s = p.XAxis.Scale;
			int x0 = track.Left + (int)Math.Round(Math.Max(0, (s.Min - sb.Min) / range) * track.Width);
			int x1 = track.Left + (int)Math.Round(Math.Min(1, (s.Max - sb.Min) / range) * track.Width);
			return new Rectangle(x0, track.Top, Math.Max(x1 - x0, 4), track.Height);
		}

		// The moveable X value label within grabPixels of x inside the plot, the nearest one first.
		private ValueLabel HitLabel(GraphPane p, int x, int y)
		{
			RectangleF plot = p.Chart.Rect;
			if (y < plot.Top || y > plot.Bottom)
			{
				return null;
			}
			ValueLabel best = null;
			float bestDist = grabPixels + 1;
			foreach (ValueLabel vl in chartArea.AxisX.ValueLabels)
			{
				float d = Math.Abs(ToPixel(p.XAxis.Scale, plot, vl.Value) - x);
				if (vl.Moveable && d <= grabPixels && d < bestDist)
				{
					best = vl;
					bestDist = d;
				}
			}
			return best;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Width > 0 && Height > 0)
			{
				e.Graphics.Clear(BackColor);
				Render(e.Graphics, ClientRectangle);
				if (zooming)
				{
					using (Pen pen = new Pen(Color.Black))
					{
						pen.DashStyle = DashStyle.Dash;
						e.Graphics.DrawRectangle(pen, ZoomRect());
					}
				}
			}
			base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			dirty = true;
			base.OnResize(e);
		}

		private Rectangle ZoomRect()
		{
			return Rectangle.FromLTRB(Math.Min(zoomStart.X, zoomEnd.X), Math.Min(zoomStart.Y, zoomEnd.Y), Math.Max(zoomStart.X, zoomEnd.X), Math.Max(zoomStart.Y, zoomEnd.Y));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			GraphPane p = Current();
			if (e.Button == MouseButtons.Left)
			{
				dragLabel = HitLabel(p, e.X, e.Y);
			}
			if (dragLabel == null && e.Button == MouseButtons.Left && chartArea.AxisX.ScrollBar.Visible && e.Y >= Height - stripHeight)
			{
				Rectangle track = StripTrack(p, ClientRectangle);
				Rectangle thumb = StripThumb(p, track);
				double x = ToData(p.XAxis.Scale, p.Chart.Rect, e.X, true);
				// Pressing the thumb keeps the grab point; pressing the track centres the range there.
				scrollGrab = thumb.Contains(e.Location) ? x - p.XAxis.Scale.Min : (p.XAxis.Scale.Max - p.XAxis.Scale.Min) / 2;
				Scroll(p, e.X);
			}
			else if (dragLabel == null && interaction.Enabled && interaction.ZoomButton() == e.Button && interaction.ZoomModifier() == ModifierKeys && p.Chart.Rect.Contains(e.Location))
			{
				zooming = true;
				zoomStart = e.Location;
				zoomEnd = e.Location;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			GraphPane p = Current();
			if (dragLabel != null)
			{
				ZedGraph.Scale s = p.XAxis.Scale;
				double v = ToData(s, p.Chart.Rect, e.X, true);
				dragLabel.Value = Math.Max(s.Min, Math.Min(s.Max, v));
			}
			else if (!double.IsNaN(scrollGrab))
			{
				Scroll(p, e.X);
			}
			else if (zooming)
			{
				zoomEnd = e.Location;
				Invalidate();
			}
			else
			{
				Cursor c = HitLabel(p, e.X, e.Y) != null ? Cursors.SizeWE : Cursors.Default;
				if (Cursor != c)
				{
					Cursor = c;
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			dragLabel = null;
			scrollGrab = double.NaN;
			if (zooming)
			{
				zooming = false;
				Invalidate();
				GraphPane p = Current();
				RectangleF plot = p.Chart.Rect;
				Rectangle z = Rectangle.Intersect(ZoomRect(), Rectangle.Round(plot));
				if (z.Width > grabPixels && z.Height > grabPixels)
				{
					string axes = interaction.ZoomAxes();
					if (axes.Contains("Y"))
					{
						chartArea.AxisY.SetRange(ToData(p.YAxis.Scale, plot, z.Bottom, false), ToData(p.YAxis.Scale, plot, z.Top, false));
						chartArea.AxisY2.SetRange(ToData(p.Y2Axis.Scale, plot, z.Bottom, false), ToData(p.Y2Axis.Scale, plot, z.Top, false));
					}
					if (axes.Contains("X"))
					{
						chartArea.AxisX.SetRange(ToData(p.XAxis.Scale, plot, z.Left, true), ToData(p.XAxis.Scale, plot, z.Right, true));
					}
				}
			}
			base.OnMouseUp(e);
		}

		// Moves the X range so the scroll grab point is under pixel x, kept inside the scroll range.
		private void Scroll(GraphPane p, int x)
		{
			AxisScrollBar sb = chartArea.AxisX.ScrollBar;
			Rectangle track = StripTrack(p, ClientRectangle);
			double width = p.XAxis.Scale.Max - p.XAxis.Scale.Min;
			if (sb.Max - sb.Min <= width || track.Width <= 0)
			{
				return;
			}
			double min = sb.Min + (double)(x - track.Left) / track.Width * (sb.Max - sb.Min) - scrollGrab;
			min = Math.Max(sb.Min, Math.Min(sb.Max - width, min));
			chartArea.AxisX.SetRange(min, min + width);
		}
	}

	public class Interaction
	{
		public bool Enabled = false;
		public string RotateData = "AxesXY;None;None";
		public string ScaleData = "AxesXY;None;None";
		public string TranslationData = "AxesXY;None;None";
		public string ZoomData = "AxesXY;None;None";

		// ZoomData is "Axes;Modifier;Button", for example "AxesXY;None;Left".
		internal string ZoomAxes()
		{
			return Field(0);
		}

		internal Keys ZoomModifier()
		{
			Keys k;
			return Enum.TryParse(Field(1), true, out k) ? k : Keys.None;
		}

		internal MouseButtons ZoomButton()
		{
			MouseButtons b;
			return Enum.TryParse(Field(2), true, out b) ? b : MouseButtons.None;
		}

		private string Field(int i)
		{
			string[] f = (ZoomData ?? "").Split(';');
			return i < f.Length ? f[i].Trim() : "";
		}
	}

	public class Legend
	{
		private C1Chart chart;
		private bool visible = true;

		internal Legend(C1Chart chart)
		{
			this.chart = chart;
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				chart.Changed();
			}
		}
	}

	public class Area
	{
		private Axis axisX;
		private Axis axisY;
		private Axis axisY2;
		private Margins margins;

		internal Area(C1Chart chart)
		{
			axisX = new Axis(chart, 0);
			axisY = new Axis(chart, 1);
			axisY2 = new Axis(chart, 2);
			margins = new Margins(chart);
		}

		public Axis AxisX
		{
			get
			{
				return axisX;
			}
		}

		public Axis AxisY
		{
			get
			{
				return axisY;
			}
		}

		public Axis AxisY2
		{
			get
			{
				return axisY2;
			}
		}

		public Margins Margins
		{
			get
			{
				return margins;
			}
		}
	}

	/// <summary>
	/// Pixels added to the plot's left edge and taken from its right edge after the automatic
	/// layout; either may be negative.
	/// </summary>
	public class Margins
	{
		private C1Chart chart;
		private int left = 0;
		private int right = 0;

		internal Margins(C1Chart chart)
		{
			this.chart = chart;
		}

		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
				chart.Changed();
			}
		}

		public int Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
				chart.Changed();
			}
		}
	}

	public class Axis
	{
		private C1Chart chart;
		private int kind;	// 0 = X, 1 = Y, 2 = Y2
		private bool visible;
		private double min = 0;
		private double max = 0;
		private double origin = 0;
		private double unitMajor = 0;
		private double unitMinor = 0;
		private bool autoMin = true;
		private bool autoMax = true;
		private bool autoOrigin = true;
		private bool autoMajor = true;
		private bool autoMinor = true;
		private Font font = null;
		private AxisScrollBar scrollBar;
		private ValueLabels valueLabels;

		internal Axis(C1Chart chart, int kind)
		{
			this.chart = chart;
			this.kind = kind;
			visible = kind != 2;
			scrollBar = new AxisScrollBar(chart, this);
			valueLabels = new ValueLabels(chart);
		}

		/// <summary>
		/// The low end in use: chosen from the data while AutoMin is set.
		/// </summary>
		public double Min
		{
			get
			{
				return autoMin ? Scale().Min : min;
			}
			set
			{
				bool change = autoMin || min != value;
				min = value;
				autoMin = false;
				Changed(change);
			}
		}

		public double Max
		{
			get
			{
				return autoMax ? Scale().Max : max;
			}
			set
			{
				bool change = autoMax || max != value;
				max = value;
				autoMax = false;
				Changed(change);
			}
		}

		public bool AutoMin
		{
			get
			{
				return autoMin;
			}
			set
			{
				bool change = autoMin != value;
				autoMin = value;
				Changed(change);
			}
		}

		public bool AutoMax
		{
			get
			{
				return autoMax;
			}
			set
			{
				bool change = autoMax != value;
				autoMax = value;
				Changed(change);
			}
		}

		/// <summary>
		/// The value the major ticks are counted from; by default the first major tick in range.
		/// </summary>
		public double Origin
		{
			get
			{
				if (!autoOrigin)
				{
					return origin;
				}
				double step = UnitMajor;
				double lo = Min;
				return step > 0 ? Math.Ceiling(lo / step - 1e-9) * step : lo;
			}
			set
			{
				bool change = autoOrigin || origin != value;
				origin = value;
				autoOrigin = false;
				Changed(change);
			}
		}

		public double UnitMajor
		{
			get
			{
				return autoMajor ? Scale().MajorStep : unitMajor;
			}
			set
			{
				bool change = autoMajor || unitMajor != value;
				unitMajor = value;
				autoMajor = !(value > 0);
				Changed(change);
			}
		}

		public double UnitMinor
		{
			get
			{
				return autoMinor ? Scale().MinorStep : unitMinor;
			}
			set
			{
				bool change = autoMinor || unitMinor != value;
				unitMinor = value;
				autoMinor = !(value > 0);
				Changed(change);
			}
		}

		public Font Font
		{
			get
			{
				return font ?? chart.Font;
			}
			set
			{
				font = value;
				chart.Changed();
			}
		}

		public AxisScrollBar ScrollBar
		{
			get
			{
				return scrollBar;
			}
		}

		public ValueLabels ValueLabels
		{
			get
			{
				return valueLabels;
			}
		}

		/// <summary>
		/// The plot rectangle in pixels after the last layout, margins included.
		/// </summary>
		public Rectangle GetAxisRect()
		{
			return Rectangle.Round(chart.Current().Chart.Rect);
		}

		// Fixes both ends at once (zoom, scroll) with automatic ticks, raising ChartChanged once.
		internal void SetRange(double lo, double hi)
		{
			min = Math.Min(lo, hi);
			max = Math.Max(lo, hi);
			autoMin = false;
			autoMax = false;
			autoOrigin = true;
			autoMajor = true;
			autoMinor = true;
			Changed(true);
		}

		// Everything automatic again: the whole data range.
		internal void ResetRange()
		{
			autoMin = true;
			autoMax = true;
			autoOrigin = true;
			autoMajor = true;
			autoMinor = true;
			Changed(true);
		}

		private void Changed(bool change)
		{
			if (change)
			{
				chart.Changed();
				if (kind == 0)
				{
					chart.RaiseChartChanged();
				}
			}
		}

		private ZedGraph.Scale Scale()
		{
			GraphPane p = chart.Current();
			return (kind == 0 ? (ZedGraph.Axis)p.XAxis : kind == 1 ? (ZedGraph.Axis)p.YAxis : p.Y2Axis).Scale;
		}

		internal void Apply(ZedGraph.Axis za)
		{
			za.IsVisible = visible;
			za.Title.IsVisible = false;
			za.MajorGrid.IsZeroLine = false;
			za.Scale.MinAuto = autoMin;
			za.Scale.MaxAuto = autoMax;
			za.Scale.MajorStepAuto = autoMajor;
			za.Scale.MinorStepAuto = autoMinor;
			if (!autoMin)
			{
				za.Scale.Min = min;
			}
			if (!autoMax)
			{
				za.Scale.Max = max;
			}
			if (!autoMajor)
			{
				za.Scale.MajorStep = unitMajor;
			}
			if (!autoMinor)
			{
				za.Scale.MinorStep = unitMinor;
			}
			if (!autoOrigin && !autoMin && !autoMajor)
			{
				// the first tick at or above Min counted from Origin
				za.Scale.BaseTic = origin + Math.Ceiling((min - origin) / unitMajor - 1e-9) * unitMajor;
			}
			if (kind == 0)
			{
				za.Scale.MinGrace = 0;
				za.Scale.MaxGrace = 0;
			}
			za.Scale.FontSpec.Family = Font.FontFamily.Name;
			za.Scale.FontSpec.Size = C1Chart.Pixels(Font);
			za.Scale.FontSpec.IsBold = Font.Bold;
		}

		internal void Load(string name, string val)
		{
			switch (name)
			{
				case "Visible":
					visible = bool.Parse(val);
					break;
				case "Min":
					min = double.Parse(val, CultureInfo.InvariantCulture);
					autoMin = false;
					break;
				case "Max":
					max = double.Parse(val, CultureInfo.InvariantCulture);
					autoMax = false;
					break;
				case "ScrollBar.Visible":
					scrollBar.Visible = bool.Parse(val);
					break;
				case "ValueLabel":
					string[] f = val.Split(',');
					Color c = f.Length > 1 && f[1].Trim().Length > 0 ? ColorTranslator.FromHtml(f[1].Trim()) : Color.Black;
					bool moveable = f.Length > 2 && f[2].Trim().Equals("Moveable", StringComparison.OrdinalIgnoreCase);
					valueLabels.Add(new ValueLabel(chart, f[0].Trim(), c, moveable));
					break;
			}
		}

		internal void Save(StringBuilder sb, string name)
		{
			sb.Append("; ").Append(name).Append(".Visible=").Append(visible);
			if (!autoMin)
			{
				sb.Append("; ").Append(name).Append(".Min=").Append(min.ToString("R", CultureInfo.InvariantCulture));
			}
			if (!autoMax)
			{
				sb.Append("; ").Append(name).Append(".Max=").Append(max.ToString("R", CultureInfo.InvariantCulture));
			}
			if (scrollBar.Visible)
			{
				sb.Append("; ").Append(name).Append(".ScrollBar.Visible=True");
			}
			foreach (ValueLabel vl in valueLabels)
			{
				sb.Append("; ").Append(name).Append(".ValueLabel=").Append(vl.Text).Append(',').Append(ColorTranslator.ToHtml(vl.Color));
				if (vl.Moveable)
				{
					sb.Append(",Moveable");
				}
			}
		}
	}

	public class AxisScrollBar
	{
		private C1Chart chart;
		private Axis axis;
		private double min = 0;
		private double max = 0;
		private bool visible = false;

		internal AxisScrollBar(C1Chart chart, Axis axis)
		{
			this.chart = chart;
			this.axis = axis;
		}

		/// <summary>
		/// The low end of the whole range that the axis scrolls over.
		/// </summary>
		public double Min
		{
			get
			{
				return min;
			}
			set
			{
				min = value;
				chart.Invalidate();
			}
		}

		public double Max
		{
			get
			{
				return max;
			}
			set
			{
				max = value;
				chart.Invalidate();
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				chart.Changed();
			}
		}

		/// <summary>
		/// The part of the scroll range the axis shows: 1 for all of it. Setting 1 or more resets
		/// the zoom; less zooms about the middle of the axis.
		/// </summary>
		public double Scale
		{
			get
			{
				double range = max - min;
				return range > 0 ? Math.Min(1, (axis.Max - axis.Min) / range) : 1;
			}
			set
			{
				if (value >= 1 || max <= min)
				{
					axis.ResetRange();
				}
				else
				{
					double centre = (axis.Min + axis.Max) / 2;
					double half = value * (max - min) / 2;
					axis.SetRange(centre - half, centre + half);
				}
			}
		}
	}

	/// <summary>
	/// The value labels of an axis, found by text or position; a missing one is null.
	/// </summary>
	public class ValueLabels : IEnumerable<ValueLabel>
	{
		private C1Chart chart;
		private List<ValueLabel> labels = new List<ValueLabel>();

		internal ValueLabels(C1Chart chart)
		{
			this.chart = chart;
		}

		public ValueLabel this[string text]
		{
			get
			{
				return labels.Find(delegate(ValueLabel vl)
				{
					return vl.Text == text;
				});
			}
		}

		public ValueLabel this[int index]
		{
			get
			{
				return index >= 0 && index < labels.Count ? labels[index] : null;
			}
		}

		public int Count
		{
			get
			{
				return labels.Count;
			}
		}

		internal void Add(ValueLabel vl)
		{
			labels.Add(vl);
			chart.Changed();
		}

		public IEnumerator<ValueLabel> GetEnumerator()
		{
			return labels.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return labels.GetEnumerator();
		}
	}

	public class ValueLabel
	{
		private C1Chart chart;
		private double value = 0;
		internal string Text;
		internal Color Color;
		internal bool Moveable;

		public event EventHandler ValueChanged;

		internal ValueLabel(C1Chart chart, string text, Color color, bool moveable)
		{
			this.chart = chart;
			Text = text;
			Color = color;
			Moveable = moveable;
		}

		public double Value
		{
			get
			{
				return value;
			}
			set
			{
				if (this.value == value)
				{
					return;
				}
				this.value = value;
				chart.Invalidate();
				if (ValueChanged != null)
				{
					ValueChanged(this, EventArgs.Empty);
				}
			}
		}
	}

	public class ChartGroups
	{
		private ChartGroup[] groups;

		internal ChartGroups(C1Chart chart)
		{
			groups = new ChartGroup[] { new ChartGroup(chart, 0), new ChartGroup(chart, 1) };
		}

		public ChartGroup Group0
		{
			get
			{
				return groups[0];
			}
		}

		public ChartGroup Group1
		{
			get
			{
				return groups[1];
			}
		}

		public ChartGroup this[int index]
		{
			get
			{
				return groups[index];
			}
		}
	}

	public class ChartGroup
	{
		private C1Chart chart;
		private int index;
		private ChartData chartData;

		internal ChartGroup(C1Chart chart, int index)
		{
			this.chart = chart;
			this.index = index;
			chartData = new ChartData(chart);
		}

		public ChartData ChartData
		{
			get
			{
				return chartData;
			}
		}

		/// <summary>
		/// Pixel to data coordinates on the X axis and this group's Y axis (Y for group 0, Y2 for
		/// group 1); false when the point is outside the plot.
		/// </summary>
		public bool CoordToDataCoord(int x, int y, ref float dataX, ref float dataY)
		{
			GraphPane p = chart.Current();
			RectangleF plot = p.Chart.Rect;
			if (!plot.Contains(x, y))
			{
				return false;
			}
			dataX = (float)C1Chart.ToData(p.XAxis.Scale, plot, x, true);
			dataY = (float)C1Chart.ToData(index == 0 ? p.YAxis.Scale : p.Y2Axis.Scale, plot, y, false);
			return true;
		}
	}

	public class ChartData
	{
		private ChartDataSeriesCollection seriesList;

		internal ChartData(C1Chart chart)
		{
			seriesList = new ChartDataSeriesCollection(chart);
		}

		public ChartDataSeriesCollection SeriesList
		{
			get
			{
				return seriesList;
			}
		}

		public ChartDataSeries this[int index]
		{
			get
			{
				return seriesList[index];
			}
		}
	}

	public class ChartDataSeriesCollection : IEnumerable<ChartDataSeries>
	{
		private static readonly Color[] palette = { Color.DarkBlue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta };

		private C1Chart chart;
		private List<ChartDataSeries> series = new List<ChartDataSeries>();

		internal ChartDataSeriesCollection(C1Chart chart)
		{
			this.chart = chart;
		}

		public ChartDataSeries this[int index]
		{
			get
			{
				return series[index];
			}
		}

		public int Count
		{
			get
			{
				return series.Count;
			}
		}

		public void Clear()
		{
			series.Clear();
			chart.Changed();
		}

		public ChartDataSeries AddNewSeries()
		{
			ChartDataSeries s = new ChartDataSeries(chart, palette[series.Count % palette.Length]);
			series.Add(s);
			chart.Changed();
			return s;
		}

		public IEnumerator<ChartDataSeries> GetEnumerator()
		{
			return series.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return series.GetEnumerator();
		}
	}

	public class ChartDataSeries
	{
		private C1Chart chart;
		private ChartDataArray x;
		private ChartDataArray y;
		private LineStyle lineStyle;
		private ChartSymbolStyle symbolStyle;
		private string label = "";

		internal ChartDataSeries(C1Chart chart, Color color)
		{
			this.chart = chart;
			x = new ChartDataArray(chart);
			y = new ChartDataArray(chart);
			lineStyle = new LineStyle(chart, color);
			symbolStyle = new ChartSymbolStyle(chart);
		}

		public ChartDataArray X
		{
			get
			{
				return x;
			}
		}

		public ChartDataArray Y
		{
			get
			{
				return y;
			}
		}

		public LineStyle LineStyle
		{
			get
			{
				return lineStyle;
			}
		}

		public ChartSymbolStyle SymbolStyle
		{
			get
			{
				return symbolStyle;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value ?? "";
				chart.Changed();
			}
		}

		/// <summary>
		/// The series itself, holding its data arrays.
		/// </summary>
		public ChartDataSeries SeriesData
		{
			get
			{
				return this;
			}
		}

		// One point per X value; X values without Y values get Y 0.
		internal PointPairList Points()
		{
			PointPairList pts = new PointPairList();
			double[] xs = x.Values;
			double[] ys = y.Values;
			int n = ys.Length == 0 ? xs.Length : Math.Min(xs.Length, ys.Length);
			for (int i = 0; i < n; ++i)
			{
				pts.Add(xs[i], i < ys.Length ? ys[i] : 0);
			}
			return pts;
		}
	}

	public class ChartDataArray
	{
		private C1Chart chart;
		private double[] values = new double[0];

		internal ChartDataArray(C1Chart chart)
		{
			this.chart = chart;
		}

		internal double[] Values
		{
			get
			{
				return values;
			}
		}

		public int Length
		{
			get
			{
				return values.Length;
			}
		}

		/// <summary>
		/// Copies in an array of numbers (double[], int[] or any other numeric array).
		/// </summary>
		public void CopyDataIn(object data)
		{
			Array a = data as Array;
			if (a == null)
			{
				throw new ArgumentException("CopyDataIn takes an array of numbers.", "data");
			}
			double[] v = new double[a.Length];
			for (int i = 0; i < v.Length; ++i)
			{
				v[i] = Convert.ToDouble(a.GetValue(i), CultureInfo.InvariantCulture);
			}
			values = v;
			chart.Changed();
		}

		public void Clear()
		{
			values = new double[0];
			chart.Changed();
		}
	}

	public class LineStyle
	{
		private C1Chart chart;
		private Color color;

		internal LineStyle(C1Chart chart, Color color)
		{
			this.chart = chart;
			this.color = color;
		}

		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
				chart.Changed();
			}
		}
	}

	public class ChartSymbolStyle
	{
		private C1Chart chart;
		private SymbolShapeEnum shape = SymbolShapeEnum.Box;

		internal ChartSymbolStyle(C1Chart chart)
		{
			this.chart = chart;
		}

		public SymbolShapeEnum Shape
		{
			get
			{
				return shape;
			}
			set
			{
				shape = value;
				chart.Changed();
			}
		}

		internal SymbolType ZedSymbol()
		{
			switch (shape)
			{
				case SymbolShapeEnum.Box:
					return SymbolType.Square;
				case SymbolShapeEnum.Dot:
					return SymbolType.Circle;
				case SymbolShapeEnum.Tri:
					return SymbolType.Triangle;
				case SymbolShapeEnum.Diamond:
					return SymbolType.Diamond;
				case SymbolShapeEnum.Star:
					return SymbolType.Star;
				case SymbolShapeEnum.Cross:
					return SymbolType.XCross;
				default:
					return SymbolType.None;
			}
		}
	}
}
