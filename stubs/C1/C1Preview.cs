// Stand-in for ComponentOne C1.C1Preview: a print document of render objects (paragraphs with
// hyperlinks, tables, images, drawings, rich text) stacked down the page body between the page
// layout's header and footer, paginated by Generate() and drawn page by page. Lengths are kept in
// inches; the document unit is 1/100 inch; pages are laid out and drawn in 1/96 inch.
//
// A text line, a table row and an image slice are never split. BreakBefore/BreakAfter = Page and
// a LayoutChangeNewPage before an object start a new page (the latter with its layout). An image
// or drawing taller than the body is cut into body-high slices; one wider than the body is scaled
// to it, or with SplitHorzBehavior = SplitIfNeeded cut into body-wide columns, each on new pages.
// Texts may hold [Name] for a document tag, [PageNo] and [PageCount]. A RenderGraphics records on
// a 2500 x 2500 pixel canvas, cut to what was drawn once the next one is made or the document is
// generated. RenderRichText reads plain RTF: fonts, sizes, colours, bold, italic, underline,
// paragraphs and tabs.
//
// Save/Load format (UTF-8 XML; NUL characters after it are ignored):
//   <document><page width="W" height="H">the page as PNG at 96 dpi, base64</page>...
//   <outline text="T" page="N">nested outlines</outline>...</document>
// W and H are in 1/100 inch, N counts from 0. A loaded document holds one image a page, no links.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace C1.C1Preview
{
	public enum UnitTypeEnum
	{
		Document, Inch
	}

	public enum BreakEnum
	{
		None, Page
	}

	public enum StackingRulesEnum
	{
		BlockTopToBottom, None
	}

	public enum SplitBehaviorEnum
	{
		Never, SplitIfNeeded
	}

	public enum StretchTableEnum
	{
		None, AllVectors
	}

	public enum AlignHorzEnum
	{
		Left, Center, Right
	}

	public enum AlignVertEnum
	{
		Top, Center, Bottom
	}

	public enum ImageAlignHorzEnum
	{
		Left, Center, Right
	}

	public enum ImageAlignVertEnum
	{
		Top, Center, Bottom
	}

	/// <summary>
	/// A length such as "0.45in", "2cm", "10mm", "12pt"; a bare number is in document units.
	/// </summary>
	public class Unit
	{
		private static readonly Dictionary<string, float> perInch = new Dictionary<string, float> { { "in", 1 }, { "cm", 2.54f }, { "mm", 25.4f }, { "pt", 72 }, { "", 100 } };
		internal readonly float Inches;

		public Unit(string s)
		{
			string t = s.Trim();
			int i = t.Length;
			while (i > 0 && char.IsLetter(t[i - 1]))
			{
				i--;
			}
			Inches = float.Parse(t.Substring(0, i), CultureInfo.InvariantCulture) / perInch[t.Substring(i)];
		}

		internal Unit(float inches)
		{
			Inches = inches;
		}

		public static implicit operator Unit(string s)
		{
			return new Unit(s);
		}

		public float ConvertUnit(UnitTypeEnum type)
		{
			return type == UnitTypeEnum.Inch ? Inches : Inches * 100;
		}

		internal float Dots
		{
			get
			{
				return Inches * 96;
			}
		}
	}

	public class Spacing
	{
		public Unit Left { get; set; } = new Unit(0f);
		public Unit Top { get; set; } = new Unit(0f);
		public Unit Right { get; set; } = new Unit(0f);
		public Unit Bottom { get; set; } = new Unit(0f);

		public Unit All
		{
			get
			{
				return Left;
			}
			set
			{
				Left = Top = Right = Bottom = value;
			}
		}
	}

	/// <summary>
	/// How an object, a table row or a cell looks; an unset font or colour (null, Empty) is taken
	/// from the row, then the table.
	/// </summary>
	public class Style
	{
		public Spacing Padding { get; } = new Spacing();
		public Font Font { get; set; }
		public Color BackColor { get; set; }
		public Color TextColor { get; set; }
		public AlignHorzEnum TextAlignHorz { get; set; }
		public AlignVertEnum TextAlignVert { get; set; }
		public ImageAlign ImageAlign { get; } = new ImageAlign();
		public C1HyperlinkTextAttrs HyperlinkAttrs { get; set; }
		public C1HyperlinkTextAttrs VisitedHyperlinkAttrs { get; set; }
		public C1HyperlinkTextAttrs HoverHyperlinkAttrs { get; set; }
	}

	public class ImageAlign
	{
		public ImageAlignHorzEnum AlignHorz { get; set; }
		public ImageAlignVertEnum AlignVert { get; set; }
	}

	/// <summary>
	/// The look of link text; links are drawn with HyperlinkAttrs.
	/// </summary>
	public class C1HyperlinkTextAttrs
	{
		public C1HyperlinkTextAttrs(Color foreColor, Color backColor, bool underline)
		{
			ForeColor = foreColor;
			BackColor = backColor;
			Underline = underline;
		}

		public Color ForeColor { get; }
		public Color BackColor { get; }
		public bool Underline { get; }
	}

	public class C1LinkTarget
	{
	}

	/// <summary>
	/// A link the program handles itself: the preview raises UserHyperlinkJump for it.
	/// </summary>
	public class C1LinkTargetUser : C1LinkTarget
	{
	}

	public class C1Hyperlink
	{
		public C1Hyperlink(C1LinkTarget linkTarget)
		{
			LinkTarget = linkTarget;
		}

		public C1LinkTarget LinkTarget { get; }
		public object UserData { get; set; }
	}

	public class Tag
	{
		public Tag(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public object Value { get; set; }
	}

	/// <summary>
	/// An entry of the outline: its page is that of Location, else of its first child, else the
	/// first page.
	/// </summary>
	public class OutlineNode
	{
		public OutlineNode(string text)
		{
			Text = text;
		}

		public OutlineNode(string text, RenderObject location)
		{
			Text = text;
			Location = location;
		}

		public OutlineNode(string text, C1PrintDocument document)
		{
			Text = text;
		}

		public string Text { get; }
		public RenderObject Location { get; set; }
		public List<OutlineNode> Children { get; } = new List<OutlineNode>();
	}

	/// <summary>
	/// Paper and margins taken from printer page settings (letter and 1in margins without them,
	/// or without a printer to ask).
	/// </summary>
	public class C1PageSettings
	{
		internal float Width = 8.5f;
		internal float Height = 11f;

		public C1PageSettings(PageSettings settings)
		{
			PaperKind = PaperKind.Letter;
			TopMargin = BottomMargin = LeftMargin = RightMargin = new Unit(1f);
			if (settings == null)
			{
				return;
			}
			try
			{
				PaperSize paper = settings.PaperSize;
				Margins m = settings.Margins;
				PaperKind = paper.Kind;
				Width = (settings.Landscape ? paper.Height : paper.Width) / 100f;
				Height = (settings.Landscape ? paper.Width : paper.Height) / 100f;
				TopMargin = new Unit(m.Top / 100f);
				BottomMargin = new Unit(m.Bottom / 100f);
				LeftMargin = new Unit(m.Left / 100f);
				RightMargin = new Unit(m.Right / 100f);
			}
			catch (InvalidPrinterException)
			{
				// no printer to ask: the letter defaults stay
			}
		}

		public PaperKind PaperKind { get; set; }
		public Unit TopMargin { get; set; }
		public Unit BottomMargin { get; set; }
		public Unit LeftMargin { get; set; }
		public Unit RightMargin { get; set; }
	}

	public class PageLayout
	{
		public PageLayout(C1PageSettings pageSettings)
		{
			PageSettings = pageSettings;
		}

		public C1PageSettings PageSettings { get; set; }
		public RenderObject PageHeader { get; set; }
		public RenderObject PageFooter { get; set; }
	}

	public class LayoutChangeNewPage
	{
		public LayoutChangeNewPage(PageLayout pageLayout)
		{
			PageLayout = pageLayout;
		}

		public PageLayout PageLayout { get; }
	}

	/// <summary>
	/// Something placed in the document. Its padding surrounds its content; Height, when set, is
	/// the height of a table.
	/// </summary>
	public class RenderObject
	{
		public C1Hyperlink Hyperlink { get; set; }
		public Style Style { get; } = new Style();
		public BreakEnum BreakBefore { get; set; }
		public BreakEnum BreakAfter { get; set; }
		public LayoutChangeNewPage LayoutChangeBefore { get; set; }
		public Unit Height { get; set; }
		public List<RenderObject> Children { get; } = new List<RenderObject>();

		internal virtual List<Piece> Lay(Ctx ctx, float width)
		{
			return new List<Piece>();
		}

		/// <summary>
		/// The content cut into pieces that stack down the page, padding included.
		/// </summary>
		internal List<Piece> Pieces(Ctx ctx, float width)
		{
			Spacing p = Style.Padding;
			List<Piece> list = Lay(ctx, width - p.Left.Dots - p.Right.Dots);
			foreach (Piece piece in list)
			{
				piece.X += p.Left.Dots;
				if (Hyperlink != null)
				{
					piece.Links.Add(new KeyValuePair<RectangleF, C1Hyperlink>(new RectangleF(0, 0, width, piece.Height), Hyperlink));
				}
			}
			list.Insert(0, new Piece(p.Top.Dots));
			list.Add(new Piece(p.Bottom.Dots));
			list[list.Count > 2 ? 1 : 0].Objects.Add(this);
			return list;
		}
	}

	public class RenderEmpty : RenderObject
	{
	}

	public class ParagraphObject
	{
		public string Text { get; set; }
		public Font Font { get; set; }
		public Color Color { get; set; }
		public C1Hyperlink Hyperlink { get; set; }
	}

	public class ParagraphContent : List<ParagraphObject>
	{
		public ParagraphObject AddText(string text)
		{
			return AddText(text, null, Color.Empty);
		}

		public ParagraphObject AddText(string text, Font font, Color color)
		{
			ParagraphObject o = new ParagraphObject();
			o.Text = text;
			o.Font = font;
			o.Color = color;
			Add(o);
			return o;
		}

		public ParagraphObject AddHyperlink(string text, C1LinkTarget linkTarget)
		{
			ParagraphObject o = AddText(text);
			o.Hyperlink = new C1Hyperlink(linkTarget);
			return o;
		}
	}

	/// <summary>
	/// Text runs wrapped at the width; runs without a font or colour take the paragraph's.
	/// </summary>
	public class RenderParagraph : RenderObject
	{
		public RenderParagraph()
		{
		}

		public RenderParagraph(Font font, Color textColor)
		{
			Style.Font = font;
			Style.TextColor = textColor;
		}

		public ParagraphContent Content { get; } = new ParagraphContent();

		internal override List<Piece> Lay(Ctx ctx, float width)
		{
			List<Run> runs = new List<Run>();
			foreach (ParagraphObject o in Content)
			{
				Run r = new Run(ctx.Expand(o.Text), o.Font ?? Style.Font ?? Ctx.DefaultFont, o.Color.IsEmpty ? Style.TextColor : o.Color);
				r.Link = o.Hyperlink;
				r.Attrs = Style.HyperlinkAttrs;
				runs.Add(r);
			}
			return Run.Lines(ctx.G, runs, width, Style.TextAlignHorz);
		}
	}

	public class RenderRichText : RenderObject
	{
		public RenderRichText(string rtf)
		{
			Rtf = rtf;
		}

		public string Rtf { get; set; }

		internal override List<Piece> Lay(Ctx ctx, float width)
		{
			return Run.Lines(ctx.G, RtfReader.Read(Rtf, Style.Font ?? Ctx.DefaultFont), width, Style.TextAlignHorz);
		}
	}

	/// <summary>
	/// An image at its size (from its resolution), cut or scaled as the file header says.
	/// </summary>
	public class RenderImage : RenderObject
	{
		public RenderImage(Image image)
		{
			Image = image;
		}

		public Image Image { get; set; }

		internal override List<Piece> Lay(Ctx ctx, float width)
		{
			return Image == null ? new List<Piece>() : Slices(ctx, width, Image, Dots(Image).Width, Dots(Image).Height, false);
		}

		/// <summary>
		/// The image's size in 1/96 inch, from its resolution.
		/// </summary>
		internal static SizeF Dots(Image image)
		{
			return new SizeF(image.Width * 96 / image.HorizontalResolution, image.Height * 96 / image.VerticalResolution);
		}

		internal static List<Piece> Slices(Ctx ctx, float width, Image image, float w, float h, bool splitHorz)
		{
			if (w > width && !splitHorz)
			{
				h = h * width / w;
				w = width;
			}
			float sx = image.Width / w;
			float sy = image.Height / h;
			List<Piece> list = new List<Piece>();
			for (float left = 0; left < w; left += width)
			{
				for (float top = 0; top < h; top += ctx.BodyHeight)
				{
					float cw = Math.Min(width, w - left);
					RectangleF src = new RectangleF(left * sx, top * sy, cw * sx, Math.Min(ctx.BodyHeight, h - top) * sy);
					Piece p = new Piece(Math.Min(ctx.BodyHeight, h - top));
					p.NewPage = left > 0 && top == 0;
					p.Draw = (g, x, y) => g.DrawImage(image, new RectangleF(x, y, cw, p.Height), src, GraphicsUnit.Pixel);
					list.Add(p);
				}
			}
			return list;
		}
	}

	/// <summary>
	/// A drawing made on Graphics in pixels at 96 dpi.
	/// </summary>
	public class RenderGraphics : RenderObject
	{
		private const int CanvasSize = 2500;
		[ThreadStatic]
		private static RenderGraphics last;
		private Bitmap canvas;
		private Graphics graphics;
		private Bitmap image;

		public RenderGraphics()
		{
		}

		public RenderGraphics(C1PrintDocument document)
		{
		}

		public SplitBehaviorEnum SplitHorzBehavior { get; set; }
		public SplitBehaviorEnum SplitVertBehavior { get; set; }

		public Graphics Graphics
		{
			get
			{
				if (graphics == null)
				{
					last?.Crop();
					last = this;
					canvas = new Bitmap(CanvasSize, CanvasSize, PixelFormat.Format32bppPArgb);
					canvas.SetResolution(96, 96);
					graphics = Graphics.FromImage(canvas);
				}
				return graphics;
			}
		}

		internal override List<Piece> Lay(Ctx ctx, float width)
		{
			Crop();
			return image == null ? new List<Piece>() : RenderImage.Slices(ctx, width, image, image.Width, image.Height, SplitHorzBehavior == SplitBehaviorEnum.SplitIfNeeded);
		}

		/// <summary>
		/// Keeps the part of the canvas that was drawn on.
		/// </summary>
		private void Crop()
		{
			if (graphics == null)
			{
				return;
			}
			graphics.Dispose();
			graphics = null;
			BitmapData d = canvas.LockBits(new Rectangle(0, 0, CanvasSize, CanvasSize), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			int[] row = new int[CanvasSize];
			int x0 = CanvasSize, y0 = CanvasSize, x1 = -1, y1 = -1;
			for (int y = 0; y < CanvasSize; y++)
			{
				Marshal.Copy(d.Scan0 + y * d.Stride, row, 0, CanvasSize);
				for (int x = 0; x < CanvasSize; x++)
				{
					if (row[x] != 0)
					{
						x0 = Math.Min(x0, x);
						x1 = Math.Max(x1, x);
						y0 = Math.Min(y0, y);
						y1 = y;
					}
				}
			}
			canvas.UnlockBits(d);
			if (x1 >= 0)
			{
				image = canvas.Clone(new Rectangle(x0, y0, x1 - x0 + 1, y1 - y0 + 1), PixelFormat.Format32bppPArgb);
				image.SetResolution(96, 96);
			}
			canvas.Dispose();
			canvas = null;
		}
	}

	public class TableVector
	{
		public Style Style { get; } = new Style();
		public Unit Width { get; set; }
	}

	public class TableVectors
	{
		internal readonly List<TableVector> Items = new List<TableVector>();

		public TableVector this[int index]
		{
			get
			{
				while (Items.Count <= index)
				{
					Items.Add(new TableVector());
				}
				return Items[index];
			}
		}
	}

	public class TableCell
	{
		public string Text { get; set; }
		public Style Style { get; } = new Style();
		public int SpanCols { get; set; } = 1;
		public Image Image { get; set; }
		public RenderObject RenderObject { get; set; }
	}

	public class TableCells
	{
		internal readonly Dictionary<Point, TableCell> Items = new Dictionary<Point, TableCell>();

		public TableCell this[int row, int col]
		{
			get
			{
				TableCell c;
				if (!Items.TryGetValue(new Point(col, row), out c))
				{
					c = new TableCell();
					Items[new Point(col, row)] = c;
				}
				return c;
			}
		}
	}

	/// <summary>
	/// Rows of cells. Columns without a Width share the width left; with Height set, the rows
	/// share it evenly, else each is as high as its tallest cell.
	/// </summary>
	public class RenderTable : RenderObject
	{
		private const float Pad = 2;

		public RenderTable()
		{
		}

		public RenderTable(C1PrintDocument document)
		{
		}

		public TableVectors Rows { get; } = new TableVectors();
		public TableVectors Cols { get; } = new TableVectors();
		public TableCells Cells { get; } = new TableCells();
		public Style CellStyle { get; } = new Style();
		public StretchTableEnum StretchColumns { get; set; }

		internal override List<Piece> Lay(Ctx ctx, float width)
		{
			int rows = Math.Max(Rows.Items.Count, Cells.Items.Keys.Select(k => k.Y + 1).DefaultIfEmpty(0).Max());
			int cols = Math.Max(Cols.Items.Count, Cells.Items.Select(k => k.Key.X + k.Value.SpanCols).DefaultIfEmpty(0).Max());
			float[] widths = new float[cols];
			for (int c = 0; c < cols; c++)
			{
				widths[c] = c < Cols.Items.Count && Cols.Items[c].Width != null ? Cols.Items[c].Width.Dots : -1;
			}
			float share = (width - widths.Where(w => w >= 0).Sum()) / Math.Max(1, widths.Count(w => w < 0));
			widths = widths.Select(w => w < 0 ? share : w).ToArray();
			List<Piece> list = new List<Piece>();
			for (int r = 0; r < rows; r++)
			{
				Style rowStyle = Rows[r].Style;
				List<Action<Graphics, float, float, float>> cells = new List<Action<Graphics, float, float, float>>();
				Piece row = new Piece(0);
				float x = 0;
				for (int c = 0; c < cols; x += widths[c++])
				{
					TableCell cell;
					if (!Cells.Items.TryGetValue(new Point(c, r), out cell))
					{
						continue;
					}
					float cx = x;
					float cw = widths.Skip(c).Take(cell.SpanCols).Sum();
					c += cell.SpanCols - 1;
					x += cw - widths[c];
					Color back = cell.Style.BackColor;
					List<Piece> content;
					if (cell.RenderObject != null)
					{
						content = cell.RenderObject.Pieces(ctx, cw - 2 * Pad);
					}
					else if (cell.Image != null)
					{
						SizeF size = RenderImage.Dots(cell.Image);
						content = RenderImage.Slices(ctx, cw - 2 * Pad, cell.Image, size.Width, size.Height, false).Take(1).ToList();
						content[0].X = (int)cell.Style.ImageAlign.AlignHorz * (cw - 2 * Pad - size.Width) / 2;
					}
					else
					{
						Font font = cell.Style.Font ?? rowStyle.Font ?? CellStyle.Font ?? Style.Font ?? Ctx.DefaultFont;
						Color color = new[] { cell.Style.TextColor, rowStyle.TextColor, CellStyle.TextColor, Style.TextColor }.FirstOrDefault(k => !k.IsEmpty);
						content = Run.Lines(ctx.G, new List<Run> { new Run(ctx.Expand(cell.Text ?? ""), font, color) }, cw - 2 * Pad, cell.Style.TextAlignHorz);
					}
					float h = content.Sum(p => p.Height);
					int valign = cell.Image != null ? (int)cell.Style.ImageAlign.AlignVert : (int)cell.Style.TextAlignVert;
					row.Height = Math.Max(row.Height, h + 2 * Pad);
					row.Objects.AddRange(content.SelectMany(p => p.Objects));
					cells.Add((g, px, py, rh) =>
					{
						RectangleF rect = new RectangleF(px + cx, py, cw, rh);
						if (!back.IsEmpty)
						{
							using (Brush b = new SolidBrush(back))
							{
								g.FillRectangle(b, rect);
							}
						}
						GraphicsState state = g.Save();
						g.IntersectClip(rect);
						float top = py + Pad + valign * (rh - 2 * Pad - h) / 2;
						foreach (Piece p in content)
						{
							p.Draw?.Invoke(g, px + cx + Pad + p.X, top);
							top += p.Height;
						}
						g.Restore(state);
					});
					float linkTop = Pad;
					foreach (Piece p in content)
					{
						row.Links.AddRange(p.Links.Select(l => new KeyValuePair<RectangleF, C1Hyperlink>(new RectangleF(l.Key.X + cx + Pad + p.X, l.Key.Y + linkTop, l.Key.Width, l.Key.Height), l.Value)));
						linkTop += p.Height;
					}
				}
				if (Height != null)
				{
					row.Height = Height.Dots / rows;
				}
				row.Draw = (g, px, py) =>
				{
					if (!rowStyle.BackColor.IsEmpty)
					{
						using (Brush b = new SolidBrush(rowStyle.BackColor))
						{
							g.FillRectangle(b, px, py, width, row.Height);
						}
					}
					cells.ForEach(a => a(g, px, py, row.Height));
				};
				list.Add(row);
			}
			return list;
		}
	}

	/// <summary>
	/// The document: Body.Children are placed down the pages by Generate().
	/// </summary>
	public class C1PrintDocument
	{
		private List<Page> pages;
		private Dictionary<RenderObject, int> where = new Dictionary<RenderObject, int>();

		public RenderObject Body { get; } = new RenderObject();
		public PageLayout PageLayout { get; set; } = new PageLayout(new C1PageSettings(null));
		public StackingRulesEnum Stacking { get; set; }
		public List<Tag> Tags { get; } = new List<Tag>();
		public List<OutlineNode> Outlines { get; } = new List<OutlineNode>();

		public void Clear()
		{
			Body.Children.Clear();
			Outlines.Clear();
			Tags.Clear();
			pages = null;
		}

		public void Generate()
		{
			List<Page> made = new List<Page>();
			where = new Dictionary<RenderObject, int>();
			using (Bitmap b = Ctx.Measurer())
			using (Graphics g = Graphics.FromImage(b))
			{
				Ctx ctx = new Ctx(this, g, PageLayout, 0);
				Page page = null;
				float y = 0;
				foreach (RenderObject ro in Body.Children)
				{
					if (ro.LayoutChangeBefore != null)
					{
						ctx = new Ctx(this, g, ro.LayoutChangeBefore.PageLayout, 0);
						page = null;
					}
					if (ro.BreakBefore == BreakEnum.Page)
					{
						page = null;
					}
					foreach (Piece p in ro.Pieces(ctx, ctx.BodyWidth))
					{
						if (page == null || p.NewPage || (y + p.Height > ctx.Top + ctx.BodyHeight && y > ctx.Top))
						{
							page = new Page(ctx.Layout);
							made.Add(page);
							y = ctx.Top;
						}
						page.Items.Add(new KeyValuePair<Piece, PointF>(p, new PointF(ctx.Left + p.X, y)));
						foreach (RenderObject o in p.Objects.Where(o => !where.ContainsKey(o)))
						{
							where[o] = made.Count - 1;
						}
						y += p.Height;
					}
					if (ro.BreakAfter == BreakEnum.Page)
					{
						page = null;
					}
				}
				if (made.Count == 0)
				{
					made.Add(new Page(PageLayout));
				}
			}
			pages = made;
		}

		public void Save(Stream stream)
		{
			if (pages == null)
			{
				Generate();
			}
			XElement root = new XElement("document");
			for (int i = 0; i < pages.Count; i++)
			{
				using (Bitmap b = PageImage(i, 1))
				using (MemoryStream png = new MemoryStream())
				{
					b.Save(png, ImageFormat.Png);
					C1PageSettings s = pages[i].Layout.PageSettings;
					root.Add(new XElement("page", new XAttribute("width", s.Width * 100), new XAttribute("height", s.Height * 100), Convert.ToBase64String(png.ToArray())));
				}
			}
			root.Add(Outlines.Select(SaveOutline));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(stream, settings))
			{
				root.Save(w);
			}
		}

		public void Load(Stream stream)
		{
			MemoryStream m = new MemoryStream();
			stream.CopyTo(m);
			XElement root = XElement.Parse(Encoding.UTF8.GetString(m.ToArray()).Trim('\uFEFF'));
			Clear();
			List<RenderImage> images = new List<RenderImage>();
			foreach (XElement e in root.Elements("page"))
			{
				Bitmap b = new Bitmap(new MemoryStream(Convert.FromBase64String(e.Value)));
				b.SetResolution(96, 96);
				RenderImage ri = new RenderImage(b);
				ri.BreakBefore = images.Count > 0 ? BreakEnum.Page : BreakEnum.None;
				Body.Children.Add(ri);
				images.Add(ri);
				C1PageSettings s = new C1PageSettings(null);
				s.Width = float.Parse(e.Attribute("width").Value, CultureInfo.InvariantCulture) / 100;
				s.Height = float.Parse(e.Attribute("height").Value, CultureInfo.InvariantCulture) / 100;
				s.TopMargin = s.BottomMargin = s.LeftMargin = s.RightMargin = new Unit(0f);
				PageLayout = new PageLayout(s);
			}
			Outlines.AddRange(root.Elements("outline").Select(e => LoadOutline(e, images)));
		}

		internal bool Generated
		{
			get
			{
				return pages != null;
			}
		}

		internal int PageCount
		{
			get
			{
				return pages.Count;
			}
		}

		/// <summary>
		/// The page size in 1/96 inch.
		/// </summary>
		internal SizeF PageSize(int index)
		{
			C1PageSettings s = pages[index].Layout.PageSettings;
			return new SizeF(s.Width * 96, s.Height * 96);
		}

		internal int PageOf(OutlineNode o)
		{
			int page;
			if (o.Location != null && where.TryGetValue(o.Location, out page))
			{
				return page;
			}
			return o.Children.Count > 0 ? PageOf(o.Children[0]) : 0;
		}

		internal C1Hyperlink LinkAt(int index, PointF p)
		{
			foreach (KeyValuePair<Piece, PointF> item in pages[index].Items)
			{
				foreach (KeyValuePair<RectangleF, C1Hyperlink> link in item.Key.Links)
				{
					RectangleF r = link.Key;
					r.Offset(item.Value);
					if (r.Contains(p))
					{
						return link.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Draws a page, white, with its header and footer; g is in 1/96 inch.
		/// </summary>
		internal void DrawPage(Graphics g, int index)
		{
			Page page = pages[index];
			SizeF size = PageSize(index);
			g.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
			using (Bitmap b = Ctx.Measurer())
			using (Graphics mg = Graphics.FromImage(b))
			{
				Ctx ctx = new Ctx(this, mg, page.Layout, index + 1);
				DrawStack(g, ctx.Header, ctx.Left, ctx.Top - ctx.Header.Sum(p => p.Height));
				DrawStack(g, ctx.Footer, ctx.Left, ctx.Top + ctx.BodyHeight);
			}
			foreach (KeyValuePair<Piece, PointF> item in page.Items)
			{
				item.Key.Draw?.Invoke(g, item.Value.X, item.Value.Y);
			}
		}

		internal Bitmap PageImage(int index, float zoom)
		{
			SizeF size = PageSize(index);
			Bitmap b = new Bitmap((int)(size.Width * zoom), (int)(size.Height * zoom));
			b.SetResolution(96, 96);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.ScaleTransform(zoom, zoom);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				DrawPage(g, index);
			}
			return b;
		}

		private static void DrawStack(Graphics g, List<Piece> pieces, float x, float y)
		{
			foreach (Piece p in pieces)
			{
				p.Draw?.Invoke(g, x + p.X, y);
				y += p.Height;
			}
		}

		private XElement SaveOutline(OutlineNode o)
		{
			return new XElement("outline", new XAttribute("text", o.Text), new XAttribute("page", PageOf(o)), o.Children.Select(SaveOutline));
		}

		private static OutlineNode LoadOutline(XElement e, List<RenderImage> images)
		{
			int page = int.Parse(e.Attribute("page").Value);
			OutlineNode o = new OutlineNode(e.Attribute("text").Value, page < images.Count ? images[page] : null);
			o.Children.AddRange(e.Elements("outline").Select(c => LoadOutline(c, images)));
			return o;
		}
	}

	internal class Page
	{
		internal readonly PageLayout Layout;
		internal readonly List<KeyValuePair<Piece, PointF>> Items = new List<KeyValuePair<Piece, PointF>>();

		internal Page(PageLayout layout)
		{
			Layout = layout;
		}
	}

	/// <summary>
	/// A part of an object that goes on one page: its height, how to draw it from its top left,
	/// its links (relative to that corner) and the objects that start in it.
	/// </summary>
	internal class Piece
	{
		internal float X;
		internal float Height;
		internal bool NewPage;
		internal Action<Graphics, float, float> Draw;
		internal readonly List<KeyValuePair<RectangleF, C1Hyperlink>> Links = new List<KeyValuePair<RectangleF, C1Hyperlink>>();
		internal readonly List<RenderObject> Objects = new List<RenderObject>();

		internal Piece(float height)
		{
			Height = height;
		}
	}

	/// <summary>
	/// What laying out needs: a 96 dpi Graphics to measure with, the page layout's body and the
	/// tags, with the page number for headers and footers.
	/// </summary>
	internal class Ctx
	{
		internal static readonly Font DefaultFont = new Font("Arial", 10);
		internal readonly Graphics G;
		internal readonly PageLayout Layout;
		internal readonly float Left, Top, BodyWidth, BodyHeight;
		internal readonly List<Piece> Header, Footer;
		private readonly C1PrintDocument doc;
		private readonly int pageNo;

		internal Ctx(C1PrintDocument doc, Graphics g, PageLayout layout, int pageNo)
		{
			this.doc = doc;
			this.pageNo = pageNo;
			G = g;
			Layout = layout;
			C1PageSettings s = layout.PageSettings;
			Left = s.LeftMargin.Dots;
			BodyWidth = s.Width * 96 - Left - s.RightMargin.Dots;
			BodyHeight = s.Height * 96;
			Header = layout.PageHeader == null ? new List<Piece>() : layout.PageHeader.Pieces(this, BodyWidth);
			Footer = layout.PageFooter == null ? new List<Piece>() : layout.PageFooter.Pieces(this, BodyWidth);
			Top = s.TopMargin.Dots + Header.Sum(p => p.Height);
			BodyHeight = s.Height * 96 - Top - s.BottomMargin.Dots - Footer.Sum(p => p.Height);
		}

		internal static Bitmap Measurer()
		{
			Bitmap b = new Bitmap(1, 1);
			b.SetResolution(96, 96);
			return b;
		}

		internal string Expand(string text)
		{
			foreach (Tag t in doc.Tags)
			{
				text = text.Replace("[" + t.Name + "]", Convert.ToString(t.Value));
			}
			if (pageNo > 0)
			{
				text = text.Replace("[PageNo]", pageNo.ToString()).Replace("[PageCount]", doc.PageCount.ToString());
			}
			return text;
		}
	}

	/// <summary>
	/// A piece of text in one font and colour, maybe a link.
	/// </summary>
	internal class Run
	{
		private static readonly StringFormat format = MakeFormat();
		internal readonly string Text;
		internal readonly Font Font;
		internal readonly Color Color;
		internal C1Hyperlink Link;
		internal C1HyperlinkTextAttrs Attrs;

		internal Run(string text, Font font, Color color)
		{
			Text = text.Replace("\r", "").Replace("\t", "    ");
			Font = font;
			Color = color.IsEmpty ? Color.Black : color;
		}

		private static StringFormat MakeFormat()
		{
			StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
			f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			return f;
		}

		/// <summary>
		/// Wraps the runs at width, at spaces and line breaks; one piece a line.
		/// </summary>
		internal static List<Piece> Lines(Graphics g, List<Run> runs, float width, AlignHorzEnum align)
		{
			List<Piece> lines = new List<Piece>();
			List<Tuple<string, Run, float, float>> line = new List<Tuple<string, Run, float, float>>();
			float x = 0, height = 0;
			Action end = () =>
			{
				Piece p = new Piece(height);
				List<Tuple<string, Run, float, float>> segs = line;
				float shift = (int)align * (width - x) / 2;
				foreach (Tuple<string, Run, float, float> s in segs.Where(s => s.Item2.Link != null))
				{
					p.Links.Add(new KeyValuePair<RectangleF, C1Hyperlink>(new RectangleF(shift + s.Item3, 0, s.Item4, height), s.Item2.Link));
				}
				p.Draw = (dg, px, py) => segs.ForEach(s => s.Item2.Draw(dg, s.Item1, px + shift + s.Item3, py, s.Item4, p.Height));
				lines.Add(p);
				line = new List<Tuple<string, Run, float, float>>();
				x = height = 0;
			};
			// words are measured at ten times the size: a width measured at 96 dpi is rounded to
			// whole pixels and comes out narrower than the text drawn at the print's zoom
			GraphicsState state = g.Save();
			g.ScaleTransform(10, 10);
			foreach (Run r in runs)
			{
				float fh = r.Font.GetHeight(g);
				int i = 0;
				while (i < r.Text.Length)
				{
					if (r.Text[i] == '\n')
					{
						height = Math.Max(height, fh);
						end();
						i++;
						continue;
					}
					int j = i;
					while (j < r.Text.Length && r.Text[j] != ' ' && r.Text[j] != '\n')
					{
						j++;
					}
					while (j < r.Text.Length && r.Text[j] == ' ')
					{
						j++;
					}
					string word = r.Text.Substring(i, j - i);
					float w = g.MeasureString(word, r.Font, PointF.Empty, format).Width;
					if (x + w > width && x > 0)
					{
						end();
					}
					// the words of one run on a line are drawn as one text, so they keep their spaces
					Tuple<string, Run, float, float> last = line.Count > 0 ? line[line.Count - 1] : null;
					if (last != null && last.Item2 == r)
					{
						line[line.Count - 1] = Tuple.Create(last.Item1 + word, r, last.Item3, x + w - last.Item3);
					}
					else
					{
						line.Add(Tuple.Create(word, r, x, w));
					}
					x += w;
					height = Math.Max(height, fh);
					i = j;
				}
			}
			g.Restore(state);
			if (line.Count > 0)
			{
				end();
			}
			return lines;
		}

		private void Draw(Graphics g, string text, float x, float y, float w, float h)
		{
			Color fore = Link != null && Attrs != null ? Attrs.ForeColor : Color;
			if (Link != null && Attrs != null && !Attrs.BackColor.IsEmpty)
			{
				using (Brush back = new SolidBrush(Attrs.BackColor))
				{
					g.FillRectangle(back, x, y, w, h);
				}
			}
			using (Brush b = new SolidBrush(fore))
			{
				g.DrawString(text, Font, b, x, y + h - Font.GetHeight(g), format);
			}
			if (Link != null && (Attrs == null || Attrs.Underline))
			{
				using (Pen pen = new Pen(fore))
				{
					g.DrawLine(pen, x, y + h - 1, x + w, y + h - 1);
				}
			}
		}
	}

	/// <summary>
	/// Reads the text of plain RTF into runs: font and colour tables, \f \fs \cf \b \i \ul \plain,
	/// \par \line \tab, \'hh and \uN; other destinations are skipped.
	/// </summary>
	internal static class RtfReader
	{
		private class State
		{
			internal int Font = -1, Size, Color;
			internal bool Bold, Italic, Underline, Skip, FontTable, ColorTable;

			internal State Copy()
			{
				return (State)MemberwiseClone();
			}
		}

		internal static List<Run> Read(string rtf, Font font)
		{
			Dictionary<int, string> fonts = new Dictionary<int, string>();
			List<Color> colors = new List<Color>();
			int red = 0, green = 0, blue = 0;
			Stack<State> stack = new Stack<State>();
			State st = new State();
			st.Size = (int)(font.SizeInPoints * 2);
			StringBuilder text = new StringBuilder();
			List<Tuple<State, StringBuilder>> parts = new List<Tuple<State, StringBuilder>>();
			Action<string> put = s =>
			{
				if (st.Skip)
				{
					return;
				}
				if (st.FontTable || st.ColorTable)
				{
					text.Append(s);
					return;
				}
				if (parts.Count == 0 || !Same(parts[parts.Count - 1].Item1, st))
				{
					parts.Add(Tuple.Create(st.Copy(), new StringBuilder()));
				}
				parts[parts.Count - 1].Item2.Append(s);
			};
			for (int i = 0; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '{')
				{
					stack.Push(st.Copy());
				}
				else if (c == '}')
				{
					st = stack.Count > 0 ? stack.Pop() : st;
				}
				else if (c == ';' && (st.FontTable || st.ColorTable) && !st.Skip)
				{
					if (st.FontTable)
					{
						fonts[st.Font] = text.ToString().Trim();
					}
					else
					{
						colors.Add(Color.FromArgb(red, green, blue));
						red = green = blue = 0;
					}
					text.Clear();
				}
				else if (c == '\\' && i + 1 < rtf.Length)
				{
					char n = rtf[++i];
					if (n == '\'' && i + 2 < rtf.Length)
					{
						put(Encoding.GetEncoding(1252).GetString(new[] { Convert.ToByte(rtf.Substring(i + 1, 2), 16) }));
						i += 2;
					}
					else if (n == '*')
					{
						st.Skip = true;
					}
					else if (n == '\r' || n == '\n')
					{
						put("\n");
					}
					else if (!char.IsLetter(n))
					{
						put(n.ToString());
					}
					else
					{
						int j = i;
						while (j < rtf.Length && char.IsLetter(rtf[j]))
						{
							j++;
						}
						string word = rtf.Substring(i, j - i);
						int k = j;
						if (k < rtf.Length && rtf[k] == '-')
						{
							k++;
						}
						while (k < rtf.Length && char.IsDigit(rtf[k]))
						{
							k++;
						}
						bool hasArg = k > j;
						int arg = hasArg ? int.Parse(rtf.Substring(j, k - j)) : 1;
						i = k < rtf.Length && rtf[k] == ' ' ? k : k - 1;
						switch (word)
						{
							case "par":
							case "line":
								put("\n");
								break;
							case "tab":
								put("\t");
								break;
							case "u":
								put(((char)(arg < 0 ? arg + 65536 : arg)).ToString());
								i++;
								break;
							case "f":
								st.Font = arg;
								break;
							case "fs":
								st.Size = arg;
								break;
							case "cf":
								st.Color = arg;
								break;
							case "b":
								st.Bold = arg != 0;
								break;
							case "i":
								st.Italic = arg != 0;
								break;
							case "ul":
								st.Underline = arg != 0;
								break;
							case "ulnone":
								st.Underline = false;
								break;
							case "plain":
								st.Bold = st.Italic = st.Underline = false;
								st.Size = (int)(font.SizeInPoints * 2);
								break;
							case "red":
								red = arg;
								break;
							case "green":
								green = arg;
								break;
							case "blue":
								blue = arg;
								break;
							case "fonttbl":
								st.FontTable = true;
								break;
							case "colortbl":
								st.ColorTable = true;
								break;
							case "stylesheet":
							case "info":
							case "pict":
							case "header":
							case "footer":
								st.Skip = true;
								break;
						}
					}
				}
				else if (c != '\r' && c != '\n')
				{
					put(c.ToString());
				}
			}
			List<Run> runs = new List<Run>();
			foreach (Tuple<State, StringBuilder> p in parts)
			{
				State s = p.Item1;
				string name;
				FontStyle style = (s.Bold ? FontStyle.Bold : 0) | (s.Italic ? FontStyle.Italic : 0) | (s.Underline ? FontStyle.Underline : 0);
				Font f = new Font(fonts.TryGetValue(s.Font, out name) ? name : font.Name, s.Size / 2f, style);
				runs.Add(new Run(p.Item2.ToString(), f, s.Color > 0 && s.Color < colors.Count ? colors[s.Color] : Color.Black));
			}
			return runs;
		}

		private static bool Same(State a, State b)
		{
			return a.Font == b.Font && a.Size == b.Size && a.Color == b.Color && a.Bold == b.Bold && a.Italic == b.Italic && a.Underline == b.Underline;
		}
	}
}
