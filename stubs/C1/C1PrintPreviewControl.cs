// Stand-in for ComponentOne C1.Win.C1Preview: a preview control that shows a C1PrintDocument's
// pages in a scrolling pane, its outline in a tree at the left, tool strips above and a status
// strip with a progress bar below. Working tools: Save (PDF through PDFsharp, or the XML of
// C1PrintDocument.Save), Print, page navigation, zoom in and out, and the single, continuous and
// facing page views; Open, Page Setup, Reflow, the history, find, hand, text select and zoom
// tools are hidden. Clicking a link to a C1LinkTargetUser raises UserHyperlinkJump. The thumbnail
// view and the text search panel are not shown; export options are accepted and not used.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.C1Preview;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace C1.Win.C1Preview
{
	[Flags]
	public enum C1PreviewActionFlags
	{
		None = 0
	}

	public enum ImageSetEnum
	{
		Classic
	}

	public class ExporterOptions
	{
		public ExporterOptions(string providerName, string optionsFormName, bool a, bool b, bool c)
		{
		}
	}

	public class ExportOptions
	{
		public ExporterOptions[] Content { get; set; }
	}

	public delegate void HyperlinkEventHandler(object sender, HyperlinkEventArgs e);

	public class HyperlinkEventArgs : EventArgs
	{
		public HyperlinkEventArgs(C1Hyperlink hyperlink)
		{
			Hyperlink = hyperlink;
		}

		public C1Hyperlink Hyperlink { get; }
	}

	public class ToolBar
	{
		public ToolStrip ToolStrip { get; } = new ToolStrip();

		protected ToolStripButton Button(string text, bool visible)
		{
			ToolStripButton b = new ToolStripButton(text);
			b.Visible = visible;
			ToolStrip.Items.Add(b);
			return b;
		}
	}

	public class FileToolBar : ToolBar
	{
		public ToolStripButton Open { get; }
		public ToolStripButton Save { get; }
		public ToolStripButton PageSetup { get; }
		public ToolStripButton Print { get; }
		public ToolStripButton Reflow { get; }

		public FileToolBar()
		{
			Open = Button("Open", false);
			Save = Button("Save", true);
			PageSetup = Button("Page Setup", false);
			Print = Button("Print", true);
			Reflow = Button("Reflow", false);
		}
	}

	public class NavigationToolBar : ToolBar
	{
		public ToolStripButton GoFirst { get; }
		public ToolStripButton GoPrev { get; }
		public ToolStripButton GoNext { get; }
		public ToolStripButton GoLast { get; }
		public ToolStripButton HistoryPrev { get; }
		public ToolStripButton HistoryNext { get; }
		/// <summary>
		/// Stored and never shown here; the real toolbar uses this string as tooltip text for its
		/// page number.
		/// </summary>
		public string ToolTipPageNo { get; set; }

		public NavigationToolBar()
		{
			GoFirst = Button("First", true);
			GoPrev = Button("Previous", true);
			GoNext = Button("Next", true);
			GoLast = Button("Last", true);
			HistoryPrev = Button("Back", false);
			HistoryNext = Button("Forward", false);
		}
	}

	public class PageToolBar : ToolBar
	{
		public ToolStripButton Single { get; }
		public ToolStripButton Continuous { get; }
		public ToolStripButton Facing { get; }
		public ToolStripButton FacingContinuous { get; }

		public PageToolBar()
		{
			Single = Button("Single", true);
			Continuous = Button("Continuous", true);
			Facing = Button("Facing", true);
			FacingContinuous = Button("Facing Continuous", true);
		}
	}

	public class TextToolBar : ToolBar
	{
		public ToolStripButton Hand { get; }
		public ToolStripButton SelectText { get; }
		public ToolStripButton Find { get; }

		public TextToolBar()
		{
			Hand = Button("Hand", false);
			SelectText = Button("Select Text", false);
			Find = Button("Find", false);
		}
	}

	public class ZoomToolBar : ToolBar
	{
		public ToolStripButton ZoomOut { get; }
		public ToolStripButton ZoomIn { get; }
		public ToolStripDropDownButton ZoomTool { get; } = new ToolStripDropDownButton();
		public ToolStripMenuItem ZoomInTool { get; } = new ToolStripMenuItem();
		public ToolStripMenuItem ZoomOutTool { get; } = new ToolStripMenuItem();
		/// <summary>
		/// Stored and never shown here; the real toolbar uses this string as tooltip text for its
		/// zoom factor.
		/// </summary>
		public string ToolTipZoomFactor { get; set; }

		public ZoomToolBar()
		{
			ZoomOut = Button("Zoom Out", true);
			ZoomIn = Button("Zoom In", true);
			ZoomTool.Visible = false;
			ToolStrip.Items.Add(ZoomTool);
		}
	}

	public class ToolBarsCollection
	{
		public FileToolBar File { get; } = new FileToolBar();
		public NavigationToolBar Navigation { get; } = new NavigationToolBar();
		public PageToolBar Page { get; } = new PageToolBar();
		public TextToolBar Text { get; } = new TextToolBar();
		public ZoomToolBar Zoom { get; } = new ZoomToolBar();
	}

	public class ThumbnailView : Control
	{
		public bool UseImageAsThumbnail { get; set; }
	}

	public class C1PrintPreviewControl : Panel, ISupportInitialize
	{
		public C1PrintPreviewControl()
		{
			Panel outline = new Panel();
			outline.Dock = DockStyle.Left;
			outline.Width = 165;
			PreviewOutlineView.Dock = DockStyle.Fill;
			outline.Controls.Add(PreviewOutlineView);
			Splitter splitter = new Splitter();
			splitter.Dock = DockStyle.Left;
			FlowLayoutPanel tools = new FlowLayoutPanel();
			tools.Dock = DockStyle.Top;
			tools.AutoSize = true;
			StatusStrip status = new StatusStrip();
			PreviewStatusText.Spring = true;
			PreviewStatusText.TextAlign = ContentAlignment.MiddleLeft;
			PreviewProgressBar.Visible = false;
			status.Items.Add(PreviewStatusText);
			status.Items.Add(PreviewProgressBar);
			PreviewPane.Dock = DockStyle.Fill;
			Controls.Add(PreviewPane);
			Controls.Add(splitter);
			Controls.Add(outline);
			Controls.Add(tools);
			Controls.Add(status);
			foreach (ToolBar t in new ToolBar[] { ToolBars.File, ToolBars.Navigation, ToolBars.Page, ToolBars.Text, ToolBars.Zoom })
			{
				t.ToolStrip.Dock = DockStyle.None;
				tools.Controls.Add(t.ToolStrip);
			}
			ToolBars.File.Save.Click += (s, e) => PreviewPane.Save();
			ToolBars.File.Print.Click += (s, e) => PreviewPane.Print();
			ToolBars.Navigation.GoFirst.Click += (s, e) => PreviewPane.GoTo(0);
			ToolBars.Navigation.GoPrev.Click += (s, e) => PreviewPane.GoTo(PreviewPane.Current - PreviewPane.Columns);
			ToolBars.Navigation.GoNext.Click += (s, e) => PreviewPane.GoTo(PreviewPane.Current + PreviewPane.Columns);
			ToolBars.Navigation.GoLast.Click += (s, e) => PreviewPane.GoTo(int.MaxValue);
			ToolBars.Zoom.ZoomIn.Click += (s, e) => PreviewPane.Zoom *= 1.25f;
			ToolBars.Zoom.ZoomOut.Click += (s, e) => PreviewPane.Zoom /= 1.25f;
			PageToolBar p = ToolBars.Page;
			foreach (ToolStripButton b in new[] { p.Single, p.Continuous, p.Facing, p.FacingContinuous })
			{
				b.Click += (s, e) =>
				{
					PreviewPane.SetView(b == p.Facing || b == p.FacingContinuous ? 2 : 1, b == p.Continuous || b == p.FacingContinuous);
					foreach (ToolStripButton o in new[] { p.Single, p.Continuous, p.Facing, p.FacingContinuous })
					{
						o.Checked = o == b;
					}
				};
			}
			PreviewPane.DocumentChanged += (s, e) => FillOutline();
			PreviewOutlineView.AfterSelect += (s, e) => PreviewPane.GoTo((int)e.Node.Tag);
		}

		public object Document
		{
			get
			{
				return PreviewPane.Document;
			}
			set
			{
				PreviewPane.Document = value;
			}
		}

		public C1PreviewPane PreviewPane { get; } = new C1PreviewPane();
		public TreeView PreviewOutlineView { get; } = new TreeView();
		public ThumbnailView PreviewThumbnailView { get; } = new ThumbnailView();
		public Panel PreviewTextSearchPanel { get; } = new Panel();
		public ToolBarsCollection ToolBars { get; } = new ToolBarsCollection();
		public ToolStripStatusLabel PreviewStatusText { get; } = new ToolStripStatusLabel();
		public ToolStripProgressBar PreviewProgressBar { get; } = new ToolStripProgressBar();
		/// <summary>
		/// This value is stored and read by nothing here, so it hides or enables no action; in the
		/// real control these flags choose which preview actions the user is offered.
		/// </summary>
		public C1PreviewActionFlags AvailablePreviewActions { get; set; }
		/// <summary>
		/// Stored only; the buttons here carry text labels, while the real control uses this value
		/// to pick the image set for its toolbar icons.
		/// </summary>
		public ImageSetEnum ImageSet { get; set; }

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		private void FillOutline()
		{
			PreviewOutlineView.Nodes.Clear();
			C1PrintDocument doc = PreviewPane.Document as C1PrintDocument;
			if (doc != null)
			{
				AddOutlines(doc, PreviewOutlineView.Nodes, doc.Outlines);
			}
		}

		private static void AddOutlines(C1PrintDocument doc, TreeNodeCollection nodes, List<OutlineNode> outlines)
		{
			foreach (OutlineNode o in outlines)
			{
				TreeNode n = nodes.Add(o.Text);
				n.Tag = doc.PageOf(o);
				AddOutlines(doc, n.Nodes, o.Children);
			}
		}
	}

	/// <summary>
	/// The pages, drawn at Zoom (1 = actual size at 96 dpi), Columns side by side; all of them
	/// one under another when continuous, else only the row from the current page.
	/// </summary>
	public class C1PreviewPane : Panel, ISupportInitialize
	{
		private const int Gap = 10;
		private readonly Dictionary<int, Bitmap> cache = new Dictionary<int, Bitmap>();
		private C1PrintDocument doc;
		private float zoom = 1;
		private bool continuous = true;
		private int first;

		public C1PreviewPane()
		{
			AutoScroll = true;
			DoubleBuffered = true;
			BackColor = SystemColors.AppWorkspace;
		}

		public event HyperlinkEventHandler UserHyperlinkJump;
		internal event EventHandler DocumentChanged;

		public object Document
		{
			get
			{
				return doc;
			}
			set
			{
				doc = value as C1PrintDocument;
				if (doc != null && !doc.Generated)
				{
					doc.Generate();
				}
				first = 0;
				Relayout();
				DocumentChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public ExportOptions ExportOptions { get; } = new ExportOptions();
		public bool IntegrateExternalTools { get; set; }
		/// <summary>
		/// PagesPadding, PagesPaddingSmall and SidesPadding are stored and never read; pages here
		/// are spaced only by the fixed Gap of 10 pixels, while in the real pane these sizes set
		/// the space around and between pages.
		/// </summary>
		public Size PagesPadding { get; set; }
		public Size PagesPaddingSmall { get; set; }
		public Size SidesPadding { get; set; }

		internal int Columns { get; private set; } = 1;

		internal float Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				zoom = Math.Max(0.1f, Math.Min(8, value));
				Relayout();
			}
		}

		/// <summary>
		/// The first page in view.
		/// </summary>
		internal int Current
		{
			get
			{
				if (doc == null || !continuous)
				{
					return first;
				}
				int i = Shown().FirstOrDefault(p => PageRect(p).Bottom > -AutoScrollPosition.Y);
				return i;
			}
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		internal void SetView(int columns, bool continuous)
		{
			int page = Current;
			Columns = columns;
			this.continuous = continuous;
			Relayout();
			GoTo(page);
		}

		internal void GoTo(int page)
		{
			if (doc == null)
			{
				return;
			}
			page = Math.Max(0, Math.Min(doc.PageCount - 1, page));
			if (continuous)
			{
				AutoScrollPosition = new Point(0, PageRect(page).Y - Gap);
			}
			else
			{
				first = page - page % Columns;
				Relayout();
			}
		}

		internal void Print()
		{
			if (doc == null)
			{
				return;
			}
			PrintDocument pd = new PrintDocument();
			int i = 0;
			pd.PrintPage += (s, e) =>
			{
				using (Bitmap b = doc.PageImage(i, 2))
				{
					e.Graphics.DrawImage(b, e.PageBounds);
				}
				e.HasMorePages = ++i < doc.PageCount;
			};
			using (PrintDialog d = new PrintDialog())
			{
				d.Document = pd;
				d.UseEXDialog = true;
				if (d.ShowDialog(this) == DialogResult.OK)
				{
					pd.Print();
				}
			}
		}

		/// <summary>
		/// Saves a PDF of the pages (drawn at 192 dpi), or the document itself.
		/// </summary>
		internal void Save()
		{
			if (doc == null)
			{
				return;
			}
			using (SaveFileDialog d = new SaveFileDialog())
			{
				d.Filter = "PDF (*.pdf)|*.pdf|Preview document (*.xml)|*.xml";
				if (d.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				if (d.FilterIndex == 2)
				{
					using (FileStream f = File.Create(d.FileName))
					{
						doc.Save(f);
					}
					return;
				}
				PdfDocument pdf = new PdfDocument();
				for (int i = 0; i < doc.PageCount; i++)
				{
					SizeF size = doc.PageSize(i);
					PdfPage page = pdf.AddPage();
					page.Width = XUnit.FromPoint(size.Width * 0.75);
					page.Height = XUnit.FromPoint(size.Height * 0.75);
					using (XGraphics g = XGraphics.FromPdfPage(page))
					using (Bitmap b = doc.PageImage(i, 2))
					using (MemoryStream png = new MemoryStream())
					{
						b.Save(png, ImageFormat.Png);
						png.Position = 0;
						using (XImage x = XImage.FromStream(png))
						{
							g.DrawImage(x, 0, 0, page.Width.Point, page.Height.Point);
						}
					}
				}
				pdf.Save(d.FileName);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (doc == null)
			{
				return;
			}
			foreach (int i in Shown())
			{
				Rectangle r = PageRect(i);
				r.Offset(AutoScrollPosition);
				if (!r.IntersectsWith(e.ClipRectangle))
				{
					continue;
				}
				Bitmap b;
				if (!cache.TryGetValue(i, out b))
				{
					if (cache.Count > 8)
					{
						Uncache();
					}
					b = doc.PageImage(i, zoom);
					cache[i] = b;
				}
				e.Graphics.FillRectangle(Brushes.DimGray, r.X + 3, r.Y + 3, r.Width, r.Height);
				e.Graphics.DrawImage(b, r.X, r.Y, r.Width, r.Height);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = LinkAt(e.Location) != null ? Cursors.Hand : Cursors.Default;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Focus();
			C1Hyperlink link = LinkAt(e.Location);
			if (link != null && link.LinkTarget is C1LinkTargetUser)
			{
				UserHyperlinkJump?.Invoke(this, new HyperlinkEventArgs(link));
			}
		}

		private C1Hyperlink LinkAt(Point p)
		{
			if (doc == null)
			{
				return null;
			}
			p.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			foreach (int i in Shown())
			{
				Rectangle r = PageRect(i);
				if (r.Contains(p))
				{
					return doc.LinkAt(i, new PointF((p.X - r.X) / zoom, (p.Y - r.Y) / zoom));
				}
			}
			return null;
		}

		private IEnumerable<int> Shown()
		{
			return continuous ? Enumerable.Range(0, doc.PageCount) : Enumerable.Range(first, Math.Min(Columns, doc.PageCount - first));
		}

		/// <summary>
		/// Where a shown page is, before scrolling; every page gets a slot of the largest size.
		/// </summary>
		private Rectangle PageRect(int page)
		{
			Size slot = Slot();
			int k = continuous ? page : page - first;
			SizeF s = doc.PageSize(page);
			return new Rectangle(Gap + k % Columns * (slot.Width + Gap), Gap + k / Columns * (slot.Height + Gap), (int)(s.Width * zoom), (int)(s.Height * zoom));
		}

		private Size Slot()
		{
			SizeF s = Enumerable.Range(0, doc.PageCount).Select(doc.PageSize).Aggregate(SizeF.Empty, (a, b) => new SizeF(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height)));
			return new Size((int)(s.Width * zoom), (int)(s.Height * zoom));
		}

		private void Relayout()
		{
			Uncache();
			if (doc != null)
			{
				Size slot = Slot();
				int rows = (Shown().Count() + Columns - 1) / Columns;
				AutoScrollMinSize = new Size(Gap + Columns * (slot.Width + Gap), Gap + rows * (slot.Height + Gap));
			}
			Invalidate();
		}

		private void Uncache()
		{
			foreach (Bitmap b in cache.Values)
			{
				b.Dispose();
			}
			cache.Clear();
		}
	}
}
