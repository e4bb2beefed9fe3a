// Stand-in for ComponentOne C1Pdf (C1.C1Pdf.C1PdfDocument): builds a PDF of letter-size pages
// (portrait or landscape) with images and text, written with PDFsharp. Coordinates are points from
// the page's top left. Pages are made when first drawn on. Off Windows, fonts are found through
// fontconfig's fc-match, which also picks a stand-in for a family that is not installed.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace C1.C1Pdf
{
	public enum ImageSizeModeEnum
	{
		Clip,
		Stretch,
		Scale
	}

	public class C1PdfDocument
	{
		private static readonly object fontLock = new object();
		private static bool fontsSet = false;

		private PdfDocument doc;
		private PdfPage page = null;
		private XGraphics gfx = null;
		private bool landscape = false;

		public C1PdfDocument()
		{
			lock (fontLock)
			{
				if (!fontsSet && GlobalFontSettings.FontResolver == null)
				{
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						GlobalFontSettings.UseWindowsFontsUnderWindows = true;
					}
					else
					{
						GlobalFontSettings.FontResolver = new FontConfigResolver();
					}
				}
				fontsSet = true;
			}
			doc = new PdfDocument();
		}

		/// <summary>
		/// The orientation of the pages made from now on.
		/// </summary>
		public bool Landscape
		{
			get
			{
				return landscape;
			}
			set
			{
				landscape = value;
			}
		}

		/// <summary>
		/// The page in points: letter, turned per Landscape.
		/// </summary>
		public RectangleF PageRectangle
		{
			get
			{
				return landscape ? new RectangleF(0, 0, 792, 612) : new RectangleF(0, 0, 612, 792);
			}
		}

		/// <summary>
		/// Drops all pages.
		/// </summary>
		public void Clear()
		{
			EndPage();
			doc = new PdfDocument();
		}

		public void NewPage()
		{
			Graphics();
			EndPage();
			Graphics();
		}

		public SizeF MeasureString(string text, Font font)
		{
			XSize s = Graphics().MeasureString(text, ToXFont(font));
			return new SizeF((float)s.Width, (float)s.Height);
		}

		/// <summary>
		/// Draws img in r: Stretch fills r, Scale fits it keeping its shape, Clip keeps its own size;
		/// the last two are placed in r per align.
		/// </summary>
		public void DrawImage(Image img, RectangleF r, ContentAlignment align, ImageSizeModeEnum mode)
		{
			XGraphics g = Graphics();
			using (MemoryStream png = new MemoryStream())
			{
				img.Save(png, ImageFormat.Png);
				png.Position = 0;
				XImage x = XImage.FromStream(png);
				double w = r.Width;
				double h = r.Height;
				if (mode == ImageSizeModeEnum.Clip)
				{
					w = img.Width * 72.0 / img.HorizontalResolution;
					h = img.Height * 72.0 / img.VerticalResolution;
				}
				else if (mode == ImageSizeModeEnum.Scale)
				{
					double f = Math.Min(r.Width / (double)img.Width, r.Height / (double)img.Height);
					w = img.Width * f;
					h = img.Height * f;
				}
				double left = r.Left;
				double top = r.Top;
				string a = align.ToString();
				if (a.EndsWith("Center"))
				{
					left += (r.Width - w) / 2;
				}
				else if (a.EndsWith("Right"))
				{
					left += r.Width - w;
				}
				if (a.StartsWith("Middle"))
				{
					top += (r.Height - h) / 2;
				}
				else if (a.StartsWith("Bottom"))
				{
					top += r.Height - h;
				}
				g.Save();
				g.IntersectClip(new XRect(r.Left, r.Top, r.Width, r.Height));
				g.DrawImage(x, left, top, w, h);
				g.Restore();
				x.Dispose();
			}
		}

		/// <summary>
		/// Draws text from the top left of r, wrapped at its width.
		/// </summary>
		public void DrawString(string text, Font font, Brush brush, RectangleF r)
		{
			SolidBrush sb = brush as SolidBrush;
			XSolidBrush xb = new XSolidBrush(XColor.FromArgb((sb != null ? sb.Color : Color.Black).ToArgb()));
			new XTextFormatter(Graphics()).DrawString(text, ToXFont(font), xb, new XRect(r.Left, r.Top, r.Width, r.Height));
		}

		public void Save(string fileName)
		{
			Graphics();
			EndPage();
			doc.Save(fileName);
		}

		// The drawing surface of the current page, making the page if there is none.
		private XGraphics Graphics()
		{
			if (gfx == null)
			{
				page = doc.AddPage();
				RectangleF pr = PageRectangle;
				page.Width = XUnit.FromPoint(pr.Width);
				page.Height = XUnit.FromPoint(pr.Height);
				gfx = XGraphics.FromPdfPage(page);
			}
			return gfx;
		}

		private void EndPage()
		{
			if (gfx != null)
			{
				gfx.Dispose();
				gfx = null;
				page = null;
			}
		}

		private static XFont ToXFont(Font font)
		{
			XFontStyleEx style = (font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (font.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
			return new XFont(font.FontFamily.Name, font.SizeInPoints, style);
		}

		// Finds font files with fontconfig: "fc-match family:weight:slant" names the best installed
		// face, falling back to a similar family.
		private class FontConfigResolver : IFontResolver
		{
			private Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

			public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
			{
				string pattern = familyName + (isBold ? ":bold" : "") + (isItalic ? ":italic" : "");
				ProcessStartInfo si = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + pattern.Replace("\"", "") + "\"");
				si.UseShellExecute = false;
				si.RedirectStandardOutput = true;
				using (Process p = Process.Start(si))
				{
					string file = p.StandardOutput.ReadToEnd().Trim();
					p.WaitForExit();
					if (file.Length == 0 || !File.Exists(file))
					{
						return null;
					}
					return new FontResolverInfo(file);
				}
			}

			public byte[] GetFont(string faceName)
			{
				lock (files)
				{
					byte[] data;
					if (!files.TryGetValue(faceName, out data))
					{
						data = File.ReadAllBytes(faceName);
						files[faceName] = data;
					}
					return data;
				}
			}
		}
	}
}
