// Stand-in for ComponentOne C1.C1Report: a banded report read from an XML definition and drawn
// to page images. Records come from DataSource.Recordset (a DataTable, or a DataSet whose table
// DataSource.RecordSource names), sorted by the groups in order; a group with an empty GroupBy
// does nothing.
//
// Definition format (Load(doc, name) reads the Report element of that Name anywhere in doc):
//   <Report Name="n" RecordSource="table">
//     <Group Name="g" GroupBy="expression"/>...
//     <Section Name="Header|Detail|Footer|(group name)Header" Height="twips">
//       <Field Name="f" Left="twips" Top="twips" Width="twips" Height="twips" Text="t"
//         Calculated="true|false" Font="family" FontSize="points" Bold="true|false"
//         ForeColor="colour name or #RRGGBB" CanGrow="true|false" CanShrink="true|false"
//         Visible="true|false" ImageList="field name" Subreport="report name" Link="column"/>...
//     </Section>...
//   </Report>
// An expression joins column names and quoted texts ("..." or '...') with +; a calculated field
// whose text is a group's name shows that group's value. Header is drawn once
// first, Footer once last, a group's header when its value changes, Detail once a record, or once
// with no record when there is no recordset. A calculated field shows its expression's value; with
// ImageList it shows the image of that number from the Tag (a list of images) of the field of
// that name in this report or one it is a subreport of; Picture, when set, is drawn in the field.
// A subreport field draws its report at the field's Left, below the rest of the section, with the
// records whose Link column equals this record's. CanGrow wraps a text and lets the field grow;
// CanShrink drops the height of an empty field. Sections are not split; a page holds what fits
// inside the layout's margins (twips), and a page image is that part of the page at 96 dpi.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Xml;
using C1.C1Preview;

namespace C1.C1Report
{
	public class ReportLayout
	{
		public PaperKind PaperSize { get; set; } = PaperKind.Letter;
		public double MarginTop { get; set; } = 1440;
		public double MarginBottom { get; set; } = 1440;
		public double MarginLeft { get; set; } = 1440;
		public double MarginRight { get; set; } = 1440;
	}

	public class ReportDataSource
	{
		public object Recordset { get; set; }
		public string RecordSource { get; set; } = "";
	}

	public class Group
	{
		public string Name { get; set; }
		public string GroupBy { get; set; }
	}

	public class GroupCollection : List<Group>
	{
		public Group this[string name]
		{
			get
			{
				return Find(g => g.Name == name);
			}
		}

		public void Remove(string name)
		{
			RemoveAll(g => g.Name == name);
		}
	}

	public class Field
	{
		public string Name { get; set; } = "";
		public string Text { get; set; } = "";
		public double Left { get; set; }
		public bool Visible { get; set; } = true;
		public bool CanGrow { get; set; }
		public bool CanShrink { get; set; }
		public object Tag { get; set; }
		public Image Picture { get; set; }
		public C1Report Subreport { get; set; }
		internal double Top, Width, Height;
		internal bool Calculated;
		internal Font Font = new Font("Arial", 9);
		internal Color ForeColor = Color.Black;
		internal string ImageList, Link;
	}

	/// <summary>
	/// Fields by name; a section's fields also go into its report's Fields.
	/// </summary>
	public class FieldCollection : Collection<Field>
	{
		private readonly FieldCollection all;

		internal FieldCollection(FieldCollection all)
		{
			this.all = all;
		}

		public Field this[string name]
		{
			get
			{
				return this.FirstOrDefault(f => f.Name == name);
			}
		}

		protected override void InsertItem(int index, Field item)
		{
			base.InsertItem(index, item);
			all?.Add(item);
		}
	}

	public class Section
	{
		internal Section(FieldCollection all)
		{
			Fields = new FieldCollection(all);
		}

		public string Name { get; set; }
		public double Height { get; set; }
		public FieldCollection Fields { get; }
	}

	public class SectionCollection : List<Section>
	{
		public Section this[string name]
		{
			get
			{
				return Find(s => s.Name == name);
			}
		}
	}

	public class C1Report
	{
		private C1Report parent;

		public C1Report()
		{
			Fields = new FieldCollection(null);
		}

		public string ReportName { get; set; }
		public int OutlineRootLevel { get; set; }
		public ReportLayout Layout { get; } = new ReportLayout();
		public ReportDataSource DataSource { get; } = new ReportDataSource();
		public SectionCollection Sections { get; } = new SectionCollection();
		public GroupCollection Groups { get; } = new GroupCollection();
		public FieldCollection Fields { get; }
		public List<Image> PageImages { get; } = new List<Image>();

		public void Load(XmlDocument doc, string reportName)
		{
			XmlElement e = doc.SelectSingleNode("//Report[@Name='" + reportName + "']") as XmlElement;
			if (e == null)
			{
				throw new ArgumentException("The definition has no report " + reportName);
			}
			Sections.Clear();
			Groups.Clear();
			Fields.Clear();
			DataSource.RecordSource = e.GetAttribute("RecordSource");
			foreach (XmlElement g in e.SelectNodes("Group"))
			{
				Group group = new Group();
				group.Name = g.GetAttribute("Name");
				group.GroupBy = g.GetAttribute("GroupBy");
				Groups.Add(group);
			}
			foreach (XmlElement s in e.SelectNodes("Section"))
			{
				Section section = new Section(Fields);
				section.Name = s.GetAttribute("Name");
				section.Height = Number(s, "Height");
				foreach (XmlElement f in s.SelectNodes("Field"))
				{
					Field field = new Field();
					field.Name = f.GetAttribute("Name");
					field.Text = f.GetAttribute("Text");
					field.Left = Number(f, "Left");
					field.Top = Number(f, "Top");
					field.Width = Number(f, "Width");
					field.Height = Number(f, "Height");
					field.Calculated = Flag(f, "Calculated", false);
					field.CanGrow = Flag(f, "CanGrow", false);
					field.CanShrink = Flag(f, "CanShrink", false);
					field.Visible = Flag(f, "Visible", true);
					field.Font = new Font(f.HasAttribute("Font") ? f.GetAttribute("Font") : "Arial", (float)(f.HasAttribute("FontSize") ? Number(f, "FontSize") : 9), Flag(f, "Bold", false) ? FontStyle.Bold : FontStyle.Regular);
					field.ForeColor = f.HasAttribute("ForeColor") ? ColorTranslator.FromHtml(f.GetAttribute("ForeColor")) : Color.Black;
					field.ImageList = f.GetAttribute("ImageList");
					field.Link = f.GetAttribute("Link");
					if (f.HasAttribute("Subreport"))
					{
						field.Subreport = new C1Report();
						field.Subreport.Load(doc, f.GetAttribute("Subreport"));
					}
					section.Fields.Add(field);
				}
				Sections.Add(section);
			}
		}

		public void Render()
		{
			PageImages.Clear();
			SizeF paper = Layout.PaperSize == PaperKind.A4 ? new SizeF(8.27f, 11.69f) : Layout.PaperSize == PaperKind.A3 ? new SizeF(11.69f, 16.54f) : Layout.PaperSize == PaperKind.Legal ? new SizeF(8.5f, 14) : new SizeF(8.5f, 11);
			int w = (int)((paper.Width - (Layout.MarginLeft + Layout.MarginRight) / 1440) * 96);
			int h = (int)((paper.Height - (Layout.MarginTop + Layout.MarginBottom) / 1440) * 96);
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics mg = Graphics.FromImage(b))
			{
				Graphics g = null;
				float y = 0;
				foreach (Piece band in Bands(mg, null, null))
				{
					if (g == null || (y + band.Height > h && y > 0))
					{
						g?.Dispose();
						Bitmap page = new Bitmap(w, h);
						page.SetResolution(96, 96);
						PageImages.Add(page);
						g = Graphics.FromImage(page);
						g.Clear(Color.White);
						y = 0;
					}
					band.Draw(g, band.X, y);
					y += band.Height;
				}
				g?.Dispose();
			}
		}

		private static double Number(XmlElement e, string name)
		{
			return e.HasAttribute(name) ? double.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture) : 0;
		}

		private static bool Flag(XmlElement e, string name, bool otherwise)
		{
			return e.HasAttribute(name) ? bool.Parse(e.GetAttribute(name)) : otherwise;
		}

		/// <summary>
		/// The report's sections, one piece each, in order, for the records linked to parentRow.
		/// </summary>
		private List<Piece> Bands(Graphics g, DataRow parentRow, Field link)
		{
			List<Piece> list = new List<Piece>();
			DataSet set = DataSource.Recordset as DataSet;
			DataTable table = DataSource.Recordset as DataTable ?? (set != null && set.Tables.Contains(DataSource.RecordSource) ? set.Tables[DataSource.RecordSource] : null);
			Band(g, list, "Header", null);
			if (table == null)
			{
				Band(g, list, "Detail", null);
			}
			else
			{
				IEnumerable<DataRow> rows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
				if (parentRow != null && !string.IsNullOrEmpty(link.Link))
				{
					string key = Eval(link.Link, parentRow);
					rows = rows.Where(r => Eval(link.Link, r) == key);
				}
				List<Group> groups = Groups.Where(gr => !string.IsNullOrEmpty(gr.GroupBy)).ToList();
				IOrderedEnumerable<DataRow> sorted = null;
				foreach (Group gr in groups)
				{
					sorted = sorted == null ? rows.OrderBy(r => Eval(gr.GroupBy, r)) : sorted.ThenBy(r => Eval(gr.GroupBy, r));
				}
				string[] last = null;
				foreach (DataRow r in sorted ?? rows)
				{
					string[] keys = groups.Select(gr => Eval(gr.GroupBy, r)).ToArray();
					int changed = 0;
					while (last != null && changed < keys.Length && keys[changed] == last[changed])
					{
						changed++;
					}
					for (int i = changed; i < groups.Count; i++)
					{
						Band(g, list, groups[i].Name + "Header", r);
					}
					last = keys;
					Band(g, list, "Detail", r);
				}
			}
			Band(g, list, "Footer", null);
			return list;
		}

		private void Band(Graphics g, List<Piece> list, string name, DataRow row)
		{
			Section s = Sections[name];
			if (s == null)
			{
				return;
			}
			Piece band = new Piece((float)s.Height / 15);
			List<Action<Graphics, float, float>> draws = new List<Action<Graphics, float, float>>();
			foreach (Field f in s.Fields.Where(f => f.Visible && f.Subreport == null))
			{
				string text = f.Calculated ? Eval(Groups[f.Text]?.GroupBy ?? f.Text, row) : f.Text;
				Image image = f.Picture;
				if (!string.IsNullOrEmpty(f.ImageList))
				{
					IList images = FindField(f.ImageList)?.Tag as IList;
					int index;
					image = images != null && int.TryParse(text, out index) && index >= 0 && index < images.Count ? images[index] as Image : null;
				}
				RectangleF r = new RectangleF((float)f.Left / 15, (float)f.Top / 15, (float)f.Width / 15, (float)f.Height / 15);
				List<Piece> lines = image != null ? new List<Piece>() : Run.Lines(g, new List<Run> { new Run(f.CanGrow ? text : text.Replace("\n", " "), f.Font, f.ForeColor) }, f.CanGrow ? r.Width : float.MaxValue, AlignHorzEnum.Left);
				if (f.CanGrow)
				{
					r.Height = Math.Max(r.Height, lines.Sum(p => p.Height));
				}
				else if (f.CanShrink && image == null && text.Length == 0)
				{
					r.Height = 0;
				}
				band.Height = Math.Max(band.Height, r.Bottom);
				draws.Add((dg, x, y) =>
				{
					RectangleF at = new RectangleF(x + r.X, y + r.Y, r.Width, r.Height);
					System.Drawing.Drawing2D.GraphicsState state = dg.Save();
					dg.IntersectClip(at);
					if (image != null)
					{
						float scale = Math.Min(1, Math.Min(at.Width / image.Width, at.Height / image.Height));
						dg.DrawImage(image, at.X, at.Y, image.Width * scale, image.Height * scale);
					}
					foreach (Piece p in lines)
					{
						p.Draw(dg, at.X, at.Y);
						at.Y += p.Height;
					}
					dg.Restore(state);
				});
			}
			band.Draw = (dg, x, y) => draws.ForEach(d => d(dg, x, y));
			list.Add(band);
			foreach (Field f in s.Fields.Where(f => f.Visible && f.Subreport != null))
			{
				f.Subreport.parent = this;
				foreach (Piece p in f.Subreport.Bands(g, row, f))
				{
					p.X += (float)f.Left / 15;
					list.Add(p);
				}
			}
		}

		private Field FindField(string name)
		{
			return Fields[name] ?? parent?.FindField(name);
		}

		/// <summary>
		/// Joins the values of the column names and the quoted texts of an expression.
		/// </summary>
		private static string Eval(string expression, DataRow row)
		{
			string result = "";
			int start = 0;
			char quote = '\0';
			for (int i = 0; i <= expression.Length; i++)
			{
				char c = i < expression.Length ? expression[i] : '+';
				if (quote != '\0')
				{
					quote = c == quote ? '\0' : quote;
				}
				else if (c == '"' || c == '\'')
				{
					quote = c;
				}
				else if (c == '+')
				{
					string t = expression.Substring(start, i - start).Trim();
					if (t.Length >= 2 && (t[0] == '"' || t[0] == '\''))
					{
						result += t.Substring(1, t.Length - 2);
					}
					else if (row != null && row.Table.Columns.Contains(t))
					{
						result += Convert.ToString(row[t]);
					}
					start = i + 1;
				}
			}
			return result;
		}
	}
}
