// Stand-in for ComponentOne C1Excel (C1.C1Excel.C1XLBook): a workbook of sheets whose cells take
// strings and numbers, saved as an Excel 97-2003 .xls file, written with NPOI (HSSFWorkbook).

using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace C1.C1Excel
{
	public class C1XLBook
	{
		private HSSFWorkbook book = new HSSFWorkbook();
		private XLSheetCollection sheets;

		/// <summary>
		/// A new book has one empty sheet.
		/// </summary>
		public C1XLBook()
		{
			sheets = new XLSheetCollection(book);
			book.CreateSheet("Sheet1");
		}

		public XLSheetCollection Sheets
		{
			get
			{
				return sheets;
			}
		}

		public void Save(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				book.Write(fs);
			}
		}
	}

	public class XLSheetCollection
	{
		private HSSFWorkbook book;

		internal XLSheetCollection(HSSFWorkbook book)
		{
			this.book = book;
		}

		public XLSheet this[int index]
		{
			get
			{
				return new XLSheet(book.GetSheetAt(index));
			}
		}

		public int Count
		{
			get
			{
				return book.NumberOfSheets;
			}
		}
	}

	public class XLSheet
	{
		private ISheet sheet;

		internal XLSheet(ISheet sheet)
		{
			this.sheet = sheet;
		}

		/// <summary>
		/// The cell at a zero-based row and column.
		/// </summary>
		public XLCell this[int row, int col]
		{
			get
			{
				return new XLCell(sheet, row, col);
			}
		}
	}

	public class XLCell
	{
		private ISheet sheet;
		private int row;
		private int col;

		internal XLCell(ISheet sheet, int row, int col)
		{
			this.sheet = sheet;
			this.row = row;
			this.col = col;
		}

		/// <summary>
		/// A string, a number (stored as double), a bool, a DateTime or null for an empty cell.
		/// </summary>
		public object Value
		{
			get
			{
				IRow r = sheet.GetRow(row);
				ICell c = r == null ? null : r.GetCell(col);
				if (c == null)
				{
					return null;
				}
				switch (c.CellType)
				{
					case CellType.String:
						return c.StringCellValue;
					case CellType.Numeric:
						return c.NumericCellValue;
					case CellType.Boolean:
						return c.BooleanCellValue;
					default:
						return null;
				}
			}
			set
			{
				IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
				ICell c = r.GetCell(col) ?? r.CreateCell(col);
				if (value == null)
				{
					c.SetBlank();
				}
				else if (value is string)
				{
					c.SetCellValue((string)value);
				}
				else if (value is bool)
				{
					c.SetCellValue((bool)value);
				}
				else if (value is DateTime)
				{
					c.SetCellValue((DateTime)value);
				}
				else
				{
					c.SetCellValue(Convert.ToDouble(value));
				}
			}
		}
	}
}
