// Stand-in for the Infragistics grid (Infragistics.Win.UltraWinGrid), built on the framework's
// DataGridView; EndInit applies the layout's editing and selection settings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
	public enum AutoFitStyle { None, ResizeAllColumns }
	public enum AllowAddNew { Default, No, Yes }
	public enum AllowColMoving { Default, NotAllowed, WithinBand, WithinGroup }
	public enum CellClickAction { Default, Edit, RowSelect, CellSelect }
	public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }
	public enum RowSelectorHeaderStyle { Default, None, SeparateElement }
	public enum SelectType { Default, None, Single, Extended }
	public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
	public enum ScrollStyle { Deferred, Immediate }
	public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }

	public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

	public class DoubleClickRowEventArgs : EventArgs
	{
		public UltraGridRow Row;

		public DoubleClickRowEventArgs(UltraGridRow row)
		{
			Row = row;
		}
	}

	/// <summary>
	/// A row of the grid; ListIndex is its place in the bound list, whatever the sort.
	/// </summary>
	public class UltraGridRow
	{
		internal readonly DataGridViewRow row;

		internal UltraGridRow(DataGridViewRow row)
		{
			this.row = row;
		}

		public int ListIndex
		{
			get
			{
				DataRowView v = row.DataBoundItem as DataRowView;
				return v != null ? v.Row.Table.Rows.IndexOf(v.Row) : row.Index;
			}
		}
	}

	public class GroupByBox
	{
		public Appearance Appearance, BandLabelAppearance, PromptAppearance;
		public UIElementBorderStyle BorderStyle;
		public bool Hidden;
	}

	public class UltraGridOverride
	{
		public Appearance ActiveCellAppearance, ActiveRowAppearance, CardAreaAppearance, CellAppearance, GroupByRowAppearance, HeaderAppearance, RowAppearance, TemplateAddRowAppearance;
		public AllowAddNew AllowAddNew;
		public AllowColMoving AllowColMoving;
		public DefaultableBoolean AllowDelete, AllowUpdate, RowSelectors;
		public UIElementBorderStyle BorderStyleCell, BorderStyleRow;
		public CellClickAction CellClickAction;
		public int CellPadding;
		public HeaderClickAction HeaderClickAction;
		public HeaderStyle HeaderStyle;
		public RowSelectorHeaderStyle RowSelectorHeaderStyle;
		public SelectType SelectTypeCell, SelectTypeCol, SelectTypeRow;
	}

	public class UltraGridLayout
	{
		public Appearance Appearance;
		public AutoFitStyle AutoFitStyle;
		public UIElementBorderStyle BorderStyle;
		public DefaultableBoolean CaptionVisible;
		public int MaxColScrollRegions, MaxRowScrollRegions;
		public ScrollBounds ScrollBounds;
		public ScrollStyle ScrollStyle;
		public ViewStyleBand ViewStyleBand;
		public readonly GroupByBox GroupByBox = new GroupByBox();
		public readonly UltraGridOverride Override = new UltraGridOverride();
	}

	public class UltraGrid : DataGridView, ISupportInitialize
	{
		public readonly UltraGridLayout DisplayLayout = new UltraGridLayout();
		public event DoubleClickRowEventHandler DoubleClickRow;

		/// <summary>
		/// Builds new UltraGridRow wrappers on every read, so rows from two reads never compare
		/// equal by reference. Infragistics keeps one row object per data row.
		/// </summary>
		public new List<UltraGridRow> Rows
		{
			get
			{
				List<UltraGridRow> rows = new List<UltraGridRow>();
				foreach (DataGridViewRow r in base.Rows)
					rows.Add(new UltraGridRow(r));
				return rows;
			}
		}

		public UltraGridRow ActiveRow
		{
			get { return CurrentRow == null ? null : new UltraGridRow(CurrentRow); }
			// A null value throws here, while Infragistics accepts null to leave no row active.
			set
			{
				ClearSelection();
				CurrentCell = value.row.Cells[0];
				value.row.Selected = true;
			}
		}

		void ISupportInitialize.BeginInit()
		{
		}

		/// <summary>
		/// Reads the layout's settings once, here. Unlike Infragistics, changing DisplayLayout
		/// later has no effect on this grid.
		/// </summary>
		void ISupportInitialize.EndInit()
		{
			UltraGridOverride o = DisplayLayout.Override;
			AllowUserToAddRows = o.AllowAddNew == AllowAddNew.Yes;
			AllowUserToDeleteRows = o.AllowDelete != DefaultableBoolean.False;
			ReadOnly = o.AllowUpdate == DefaultableBoolean.False;
			RowHeadersVisible = o.RowSelectors != DefaultableBoolean.False;
			SelectionMode = o.CellClickAction == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
			MultiSelect = o.SelectTypeRow == SelectType.Extended;
			if (DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns)
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		}

		/// <summary>
		/// A cell holding an object of the program's shows what the object says of itself.
		/// </summary>
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			base.OnCellFormatting(e);
			if (!e.FormattingApplied && e.Value != null && !(e.Value is IConvertible) && e.DesiredType == typeof(string))
			{
				e.Value = e.Value.ToString();
				e.FormattingApplied = true;
			}
		}

		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			base.OnCellDoubleClick(e);
			if (e.RowIndex >= 0 && DoubleClickRow != null)
				DoubleClickRow(this, new DoubleClickRowEventArgs(new UltraGridRow(base.Rows[e.RowIndex])));
		}
	}
}
