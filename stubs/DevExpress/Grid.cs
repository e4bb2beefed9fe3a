// Stand-in for DevExpress XtraGrid: a grid control whose grid views are DataGridViews bound to the
// grid's data source through a BindingSource, and whose card view shows the first record as a
// column of caption and editor pairs. A detail level shows, in a pane under the master, the rows
// of a data relation for the focused master row. Row handles are row positions in view order.
// Group rows, footers, group summaries and the grid's own menus are not drawn: a menu event
// carries an empty menu. Changes the data source raises on another thread reach the grid on its
// own thread.
//
// Saved layout (SaveLayoutToStream): one line a column, "FieldName<TAB>VisibleIndex<TAB>Width";
// RestoreLayoutFromStream skips lines it can't read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
	public enum ColumnGroupInterval
	{
		Default, DateRange
	}

	public class GridControl : Panel, ISupportInitialize
	{
		private object data;
		private BaseView main;
		private readonly List<Control> hooked = new List<Control>();
		internal readonly BindingSource Rows;

		public GridControl()
		{
			Rows = new SyncedRows(this);
		}

		public object DataSource
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
				Rows.DataSource = value;
				main?.Bind(Rows);
			}
		}

		public BaseView MainView
		{
			get
			{
				return main;
			}
			set
			{
				if (main != null)
				{
					Controls.Remove(main.View);
				}
				main = value;
				value.GridControl = this;
				value.View.Dock = DockStyle.Fill;
				Controls.Add(value.View);
				value.View.BringToFront();
				Hook(value.View);
				value.Bind(Rows);
			}
		}

		public BaseView DefaultView
		{
			get
			{
				return main;
			}
		}

		public List<BaseView> ViewCollection { get; } = new List<BaseView>();
		public GridLevelNode LevelTree { get; } = new GridLevelNode();
		public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public Control EmbeddedNavigator { get; } = new Control();

		public override bool AllowDrop
		{
			get
			{
				return base.AllowDrop;
			}
			set
			{
				base.AllowDrop = value;
				foreach (Control c in hooked)
				{
					c.AllowDrop = value;
				}
			}
		}

		/// <summary>
		/// Reads the data source again, for lists that don't report their changes.
		/// </summary>
		public void RefreshDataSource()
		{
			Rows.ResetBindings(false);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		/// <summary>
		/// Passes drags over a view's controls on as drags over the grid.
		/// </summary>
		internal void Hook(Control c)
		{
			if (hooked.Contains(c))
			{
				return;
			}
			hooked.Add(c);
			c.AllowDrop = AllowDrop;
			c.DragEnter += (s, e) => OnDragEnter(e);
			c.DragOver += (s, e) => OnDragOver(e);
			c.DragDrop += (s, e) => OnDragDrop(e);
			c.DragLeave += (s, e) => OnDragLeave(e);
			c.Disposed += (s, e) => hooked.Remove(c);
		}

		/// <summary>
		/// Puts each detail level in a pane under the master, bound to its relation.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			foreach (GridLevelNode n in LevelTree.Nodes)
			{
				SyncedRows detail = new SyncedRows(this);
				detail.DataSource = Rows;
				detail.DataMember = n.RelationName;
				Control c = n.LevelTemplate.View;
				c.Dock = DockStyle.Bottom;
				c.Height = Height / 3;
				Splitter s = new Splitter();
				s.Dock = DockStyle.Bottom;
				Controls.Add(s);
				Controls.Add(c);
				Hook(c);
				n.LevelTemplate.GridControl = this;
				n.LevelTemplate.Bind(detail);
			}
		}
	}

	/// <summary>
	/// A BindingSource that hands list changes made on another thread to its owner's thread.
	/// </summary>
	internal class SyncedRows : BindingSource
	{
		private readonly Control owner;

		internal SyncedRows(Control owner)
		{
			this.owner = owner;
		}

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			if (owner == null || !owner.InvokeRequired)
			{
				base.OnListChanged(e);
				return;
			}
			owner.BeginInvoke((MethodInvoker)delegate
			{
				base.OnListChanged(e.NewIndex < Count ? e : new ListChangedEventArgs(ListChangedType.Reset, -1));
			});
		}
	}

	public class GridLevelNode
	{
		public GridLevelNode()
		{
		}

		public GridLevelNode(GridLevelNode parent, string relationName, BaseView levelTemplate)
		{
			RelationName = relationName;
			LevelTemplate = levelTemplate;
		}

		public string RelationName { get; set; }
		public BaseView LevelTemplate { get; set; }
		public List<GridLevelNode> Nodes { get; } = new List<GridLevelNode>();
	}

	public class GridSummaryItem
	{
	}

	/// <summary>
	/// A group row summary; the stand-in's views draw no group rows, so it is not shown.
	/// </summary>
	public class GridGroupSummaryItem : GridSummaryItem
	{
		/// <summary>
		/// All four arguments are dropped, so nothing of the item is kept. The DevExpress class
		/// stores them as its SummaryType, FieldName, ShowInGroupColumnFooter and DisplayFormat.
		/// </summary>
		public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInColumn, string displayFormat)
		{
		}
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		/// <summary>
		/// No view in this stub reads AllowFocus, so a column with it off can still take the
		/// current cell. In DevExpress such a column is skipped when focus moves.
		/// </summary>
		public bool AllowFocus { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool FixedWidth { get; set; }
	}

	/// <summary>
	/// A column: a VisibleIndex of -1 hides it. Views read the settings when they lay out.
	/// </summary>
	public class GridColumn
	{
		internal DataGridViewColumn Col;
		internal Control Editor;
		internal Label Header;

		public string Caption { get; set; } = "";
		public string Name { get; set; } = "";
		public string FieldName { get; set; } = "";
		public int VisibleIndex { get; set; } = -1;
		public int Width { get; set; } = 75;
		public int MinWidth { get; set; } = 20;
		public object Tag { get; set; }
		public string ToolTip { get; set; } = "";
		public RepositoryItem ColumnEdit { get; set; }
		public ColumnGroupInterval GroupInterval { get; set; }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public FormatInfo DisplayFormat { get; } = new FormatInfo();

		public bool Visible
		{
			get
			{
				return VisibleIndex >= 0;
			}
			set
			{
				if (!value)
				{
					VisibleIndex = -1;
				}
				else if (VisibleIndex < 0)
				{
					// Showing a hidden column stores int.MaxValue rather than a real position.
					// Sync still orders that column last, but VisibleIndex keeps reading
					// int.MaxValue until a layout is restored. In DevExpress the column gets the
					// next free index, and VisibleIndex reports it.
					VisibleIndex = int.MaxValue;
				}
			}
		}
	}

	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
		{
			Column = column;
			SortOrder = sortOrder;
		}

		public GridColumn Column { get; }
		public ColumnSortOrder SortOrder { get; }
	}

	public class GridColumnCollection : Collection<GridColumn>
	{
		private readonly BaseView view;

		internal GridColumnCollection(BaseView view)
		{
			this.view = view;
		}

		/// <summary>
		/// The column of that field name, else of that name.
		/// </summary>
		public GridColumn this[string name]
		{
			get
			{
				return this.FirstOrDefault(c => c.FieldName == name) ?? this.FirstOrDefault(c => c.Name == name);
			}
		}

		public void AddRange(GridColumn[] columns)
		{
			foreach (GridColumn c in columns)
			{
				Add(c);
			}
		}

		public GridColumn AddField(string fieldName)
		{
			GridColumn c = new GridColumn();
			c.FieldName = fieldName;
			c.Name = fieldName;
			Add(c);
			return c;
		}

		protected override void InsertItem(int index, GridColumn item)
		{
			base.InsertItem(index, item);
			view.ColumnsChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			view.ColumnsChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			view.ColumnsChanged();
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public enum ShowFilterPanelMode
	{
		Default, ShowAlways, Never
	}

	/// <summary>
	/// The option flags of all views. The grid view uses ShowColumnHeaders, ShowIndicator,
	/// ShowPreview, EnableAppearanceEvenRow/OddRow, Editable, AutoPopulateColumns, AllowSort,
	/// AllowColumnMoving and AllowColumnResizing; the card view uses ShowCardCaption; the others are
	/// kept only.
	/// </summary>
	public class ViewOptions
	{
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowColumnHeaders { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public bool ShowPreview { get; set; }
		public bool AutoCalcPreviewLineCount { get; set; }
		public bool ShowFooter { get; set; }
		public bool ShowGroupedColumns { get; set; }
		public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
		public GroupDrawMode GroupDrawMode { get; set; }
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableGroupPanelMenu { get; set; } = true;
		public bool Editable { get; set; } = true;
		public bool AutoPopulateColumns { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowColumnMoving { get; set; } = true;
		public bool AllowColumnResizing { get; set; } = true;
		public bool AllowFilter { get; set; } = true;
		public bool AllowGroup { get; set; } = true;
		public bool SmartDetailExpand { get; set; }
		public bool ShowCardCaption { get; set; } = true;
		public bool ShowCardExpandButton { get; set; } = true;
		public bool ShowQuickCustomizeButton { get; set; } = true;
		public bool ShowLines { get; set; } = true;
		public bool ShowHorzScrollBar { get; set; } = true;
		public bool AutoHorzWidth { get; set; }
		public bool UseTabKey { get; set; }
	}

	public class ViewAppearances
	{
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject GroupRow { get; } = new AppearanceObject();
		public AppearanceObject Preview { get; } = new AppearanceObject();
		public AppearanceObject CardCaption { get; } = new AppearanceObject();
	}

	public abstract class BaseView : Component, ISupportInitialize
	{
		internal BindingSource Rows;
		internal bool Initializing;

		protected BaseView()
		{
			Columns = new GridColumnCollection(this);
		}

		internal abstract Control View { get; }

		public string Name { get; set; }
		public GridControl GridControl { get; set; }
		public GridColumnCollection Columns { get; }
		public ViewOptions OptionsView { get; } = new ViewOptions();
		public ViewOptions OptionsBehavior { get; } = new ViewOptions();
		public ViewOptions OptionsMenu { get; } = new ViewOptions();
		public ViewOptions OptionsSelection { get; } = new ViewOptions();
		public ViewOptions OptionsCustomization { get; } = new ViewOptions();
		public ViewOptions OptionsDetail { get; } = new ViewOptions();
		public ViewAppearances Appearance { get; } = new ViewAppearances();
		public event CellValueChangedEventHandler CellValueChanged;
		public event KeyEventHandler KeyDown;

		public abstract int FocusedRowHandle { get; set; }
		public abstract GridColumn FocusedColumn { get; set; }
		public abstract BaseEdit ActiveEditor { get; }
		public abstract void ShowEditor();
		public abstract void CloseEditor();

		/// <summary>
		/// The master view's data source is the grid's; a detail view's is the list of the
		/// focused master row's related rows (a DataView for a DataSet relation).
		/// </summary>
		public object DataSource
		{
			get
			{
				if (Rows == null)
				{
					return null;
				}
				return GridControl != null && Rows == GridControl.Rows ? GridControl.DataSource : Rows.List;
			}
		}

		/// <summary>
		/// The index in DataSource of the row at that handle (a row of a DataTable), or -1.
		/// </summary>
		public int ViewRowHandleToDataSourceIndex(int rowHandle)
		{
			if (Rows == null || rowHandle < 0 || rowHandle >= Rows.Count)
			{
				return -1;
			}
			object item = Rows[rowHandle];
			DataTable table = DataSource as DataTable;
			if (table != null)
			{
				return table.Rows.IndexOf(((DataRowView)item).Row);
			}
			IList list = DataSource as IList;
			return list == null ? rowHandle : list.IndexOf(item);
		}

		public void LayoutChanged()
		{
			Sync();
		}

		public void BeginInit()
		{
			Initializing = true;
		}

		public void EndInit()
		{
			Initializing = false;
			Sync();
		}

		internal virtual void Bind(BindingSource rows)
		{
			if (Rows != rows)
			{
				Rows = rows;
				rows.ListChanged += (s, e) => RowsChanged();
			}
		}

		internal virtual void RowsChanged()
		{
		}

		internal virtual void ColumnsChanged()
		{
			Sync();
		}

		/// <summary>
		/// Lays the view's control out again from the columns and options.
		/// </summary>
		internal abstract void Sync();

		protected void OnCellValueChanged(CellValueChangedEventArgs e)
		{
			CellValueChanged?.Invoke(this, e);
		}

		protected void OnKeyDown(KeyEventArgs e)
		{
			KeyDown?.Invoke(this, e);
		}
	}

	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
		{
			RowHandle = rowHandle;
			Column = column;
			Value = value;
		}

		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
	}

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
		{
			PrevFocusedRowHandle = prevFocusedRowHandle;
			FocusedRowHandle = focusedRowHandle;
		}

		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }
	}

	public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

	public class FocusedColumnChangedEventArgs : EventArgs
	{
		public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn)
		{
			PrevFocusedColumn = prevFocusedColumn;
			FocusedColumn = focusedColumn;
		}

		public GridColumn PrevFocusedColumn { get; }
		public GridColumn FocusedColumn { get; }
	}

	/// <summary>
	/// Column drags; the stand-in's grid does not report them.
	/// </summary>
	public delegate void DragObjectStartEventHandler(object sender, DragObjectStartEventArgs e);

	public class DragObjectStartEventArgs : EventArgs
	{
	}

	public delegate void DragObjectDropEventHandler(object sender, DragObjectDropEventArgs e);

	public class DragObjectDropEventArgs : EventArgs
	{
	}

	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

	/// <summary>
	/// Drawing one cell: the background is drawn; Handled keeps the grid from drawing the value.
	/// </summary>
	public class RowCellCustomDrawEventArgs : EventArgs
	{
		public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance)
		{
			Graphics = graphics;
			Cache = new GraphicsCache(graphics);
			Bounds = bounds;
			RowHandle = rowHandle;
			Column = column;
			CellValue = cellValue;
			Appearance = appearance;
		}

		public Graphics Graphics { get; }
		public GraphicsCache Cache { get; }
		public Rectangle Bounds { get; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object CellValue { get; }
		public AppearanceObject Appearance { get; }
		public bool Handled { get; set; }
	}

	public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

	/// <summary>
	/// Drawing a group row; the stand-in's views have none.
	/// </summary>
	public class RowObjectCustomDrawEventArgs : EventArgs
	{
		public object Info { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum GridMenuType
	{
		Column, Row
	}

	public enum GroupDrawMode
	{
		Default, Standard, Office2003
	}

	public enum DrawFocusRectStyle
	{
		CellFocus, RowFocus, None
	}

	public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

	public class GridMenuEventArgs : EventArgs
	{
		public GridMenuEventArgs(GridMenuType menuType, DXSubMenuItem menu, Point point)
		{
			MenuType = menuType;
			Menu = menu;
			Point = point;
		}

		public GridMenuType MenuType { get; }
		public DXSubMenuItem Menu { get; }
		public Point Point { get; }
	}

	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	public class RowCellStyleEventArgs : EventArgs
	{
		public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
		{
			RowHandle = rowHandle;
			Column = column;
			Appearance = appearance;
		}

		public int RowHandle { get; }
		public GridColumn Column { get; }
		public AppearanceObject Appearance { get; }
	}

	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	public class CustomRowCellEditEventArgs : EventArgs
	{
		public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
		{
			RowHandle = rowHandle;
			Column = column;
			RepositoryItem = repositoryItem;
		}

		public int RowHandle { get; }
		public GridColumn Column { get; }
		public RepositoryItem RepositoryItem { get; set; }
	}

	/// <summary>
	/// Rows in a DataGridView. A click on a cell opens its editor; a cell whose editor is a button
	/// edit gets its first button drawn at the right, and a click there raises ButtonClick. A right
	/// click on a header or a row raises ShowGridMenu with the point in grid coordinates.
	/// </summary>
	public class GridView : BaseView
	{
		private readonly DataGridView dgv = new DataGridView();
		private int lastRow = -1;
		private int editRow = -1;
		private int editCol = -1;

		public GridView()
		{
			dgv.AutoGenerateColumns = false;
			dgv.AllowUserToAddRows = false;
			dgv.AllowUserToDeleteRows = false;
			dgv.HandleCreated += (s, e) => Sync();
			dgv.CellBeginEdit += BeginEdit;
			dgv.EditingControlShowing += (s, e) => ShownEditor?.Invoke(this, EventArgs.Empty);
			dgv.CellEndEdit += (s, e) =>
			{
				editRow = -1;
				HiddenEditor?.Invoke(this, EventArgs.Empty);
			};
			dgv.CellValueChanged += (s, e) =>
			{
				if (e.RowIndex == editRow && e.ColumnIndex == editCol)
				{
					OnCellValueChanged(new CellValueChangedEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), dgv[e.ColumnIndex, e.RowIndex].Value));
				}
			};
			dgv.CellMouseClick += CellClick;
			dgv.CellPainting += PaintCell;
			dgv.CellFormatting += FormatCell;
			dgv.CurrentCellChanged += (s, e) =>
			{
				int row = FocusedRowHandle;
				if (row != lastRow)
				{
					FocusedRowChangedEventArgs a = new FocusedRowChangedEventArgs(lastRow, row);
					lastRow = row;
					FocusedRowChanged?.Invoke(this, a);
				}
			};
			dgv.MouseDown += (s, e) => MouseDown?.Invoke(this, ToGrid(e));
			dgv.MouseMove += (s, e) => MouseMove?.Invoke(this, ToGrid(e));
			dgv.MouseUp += MenuAt;
			dgv.KeyDown += (s, e) => OnKeyDown(e);
		}

		public GridView(GridControl grid) : this()
		{
			GridControl = grid;
		}

		internal override Control View
		{
			get
			{
				return dgv;
			}
		}

		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;
		public event CustomRowCellEditEventHandler CustomRowCellEdit;
		public event GridMenuEventHandler ShowGridMenu;
		public event RowCellStyleEventHandler RowCellStyle;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event DragObjectStartEventHandler DragObjectStart;
		public event DragObjectDropEventHandler DragObjectDrop;

		public List<GridSummaryItem> GroupSummary { get; } = new List<GridSummaryItem>();
		/// <summary>
		/// SortInfo is a plain list that nothing watches. Adding or removing entries only takes
		/// effect at the next Sync, which runs from EndInit, LayoutChanged, a column change or a
		/// bind. In DevExpress, changing SortInfo sorts the view at once.
		/// </summary>
		public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
		public string PreviewFieldName { get; set; } = "";
		/// <summary>
		/// GroupCount is only stored, because this stub draws no group rows. In DevExpress, setting
		/// it groups the view by that many leading SortInfo columns.
		/// </summary>
		public int GroupCount { get; set; }
		public string GroupFormat { get; set; }
		public string PaintStyleName { get; set; }
		public BorderStyles BorderStyle { get; set; }
		public DrawFocusRectStyle FocusRectStyle { get; set; }

		public override int FocusedRowHandle
		{
			// With no current cell this stub gives -1. DevExpress gives
			// GridControl.InvalidRowHandle (int.MinValue) when no row is focused, and uses
			// negative handles other than that one for group rows.
			get
			{
				return dgv.CurrentCell == null ? -1 : dgv.CurrentCell.RowIndex;
			}
			set
			{
				DataGridViewColumn c = dgv.CurrentCell != null ? dgv.CurrentCell.OwningColumn : dgv.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
				if (value >= 0 && value < dgv.RowCount && c != null)
				{
					dgv.CurrentCell = dgv[c.Index, value];
				}
			}
		}

		public override GridColumn FocusedColumn
		{
			get
			{
				return dgv.CurrentCell == null ? null : ColumnOf(dgv.CurrentCell.ColumnIndex);
			}
			set
			{
				if (value != null && value.Col != null && value.Col.Visible && dgv.CurrentCell != null)
				{
					dgv.CurrentCell = dgv[value.Col.Index, dgv.CurrentCell.RowIndex];
				}
			}
		}

		public override BaseEdit ActiveEditor
		{
			get
			{
				return BaseEdit.Of(dgv.EditingControl);
			}
		}

		public bool IsEditing
		{
			get
			{
				return dgv.IsCurrentCellInEditMode;
			}
		}

		public override void ShowEditor()
		{
			dgv.BeginEdit(true);
		}

		public override void CloseEditor()
		{
			dgv.EndEdit();
		}

		/// <summary>
		/// Ends the edit and writes the focused row to the data source.
		/// </summary>
		public void UpdateCurrentRow()
		{
			dgv.EndEdit();
			Rows?.EndEdit();
		}

		public void RefreshData()
		{
			Rows?.ResetBindings(false);
		}

		public void RefreshRow(int rowHandle)
		{
			if (rowHandle >= 0 && rowHandle < dgv.RowCount)
			{
				dgv.InvalidateRow(rowHandle);
			}
		}

		/// <summary>
		/// The detail pane always shows the focused row's related rows, so there is nothing to
		/// collapse.
		/// </summary>
		public void CollapseMasterRow(int rowHandle)
		{
		}

		/// <summary>
		/// Group rows are not drawn, so every row is already shown.
		/// </summary>
		public void SetRowExpanded(int rowHandle, bool expanded)
		{
		}

		/// <summary>
		/// One visible column for each field of the data source, in its order.
		/// </summary>
		public void PopulateColumns()
		{
			Columns.Clear();
			if (Rows == null)
			{
				return;
			}
			int i = 0;
			foreach (PropertyDescriptor p in Rows.GetItemProperties(null))
			{
				if (typeof(IList).IsAssignableFrom(p.PropertyType))
				{
					continue;
				}
				GridColumn c = new GridColumn();
				c.FieldName = p.Name;
				c.Name = p.Name;
				c.Caption = p.DisplayName;
				c.VisibleIndex = i++;
				Columns.Add(c);
			}
		}

		public GridHitInfo CalcHitInfo(Point p)
		{
			DataGridView.HitTestInfo h = dgv.HitTest(p.X - dgv.Left, p.Y - dgv.Top);
			GridHitInfo r = new GridHitInfo();
			r.HitPoint = p;
			r.RowHandle = h.RowIndex;
			r.Column = ColumnOf(h.ColumnIndex);
			r.InRowCell = h.Type == DataGridViewHitTestType.Cell;
			r.InRow = h.RowIndex >= 0 && (r.InRowCell || h.Type == DataGridViewHitTestType.RowHeader);
			return r;
		}

		public void SaveLayoutToStream(Stream stream)
		{
			StreamWriter w = new StreamWriter(stream);
			foreach (GridColumn c in Columns)
			{
				bool shown = c.Col != null && c.Col.Visible;
				w.WriteLine(c.FieldName + "\t" + (shown ? c.Col.DisplayIndex : c.VisibleIndex) + "\t" + (shown ? c.Col.Width : c.Width));
			}
			w.Flush();
		}

		public void RestoreLayoutFromStream(Stream stream)
		{
			StreamReader r = new StreamReader(stream);
			string line;
			while ((line = r.ReadLine()) != null)
			{
				string[] f = line.Split('\t');
				GridColumn c = f.Length == 3 ? Columns[f[0]] : null;
				int index, width;
				if (c != null && int.TryParse(f[1], out index) && int.TryParse(f[2], out width))
				{
					c.VisibleIndex = index;
					c.Width = width;
				}
			}
			Sync();
		}

		internal override void Bind(BindingSource rows)
		{
			base.Bind(rows);
			if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns)
			{
				PopulateColumns();
			}
			dgv.DataSource = rows.DataMember.Length > 0 ? rows.List : rows;
			Sync();
		}

		/// <summary>
		/// A detail view shows the focused master row's related rows: Mono's grid reads no cells
		/// through a relation's binding source, so it is given the related rows themselves.
		/// </summary>
		internal override void RowsChanged()
		{
			if (Rows.DataMember.Length > 0 && dgv.DataSource != Rows.List)
			{
				dgv.DataSource = Rows.List;
				Sync();
			}
		}

		internal override void Sync()
		{
			if (Initializing)
			{
				return;
			}
			foreach (DataGridViewColumn d in dgv.Columns.Cast<DataGridViewColumn>().ToList())
			{
				if (!Columns.Any(c => c.Col == d))
				{
					dgv.Columns.Remove(d);
				}
			}
			PropertyDescriptorCollection props = Rows == null ? null : Rows.GetItemProperties(null);
			foreach (GridColumn c in Columns)
			{
				bool preview = OptionsView.ShowPreview && c.FieldName == PreviewFieldName;
				if (c.Col == null || c.Col.DataGridView != dgv)
				{
					PropertyDescriptor p = props == null ? null : props.Find(c.FieldName, true);
					c.Col = p != null && p.PropertyType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
					// Mono's grid binds a column to its property when the column is added
					c.Col.DataPropertyName = c.FieldName;
					dgv.Columns.Add(c.Col);
				}
				DataGridViewColumn d = c.Col;
				d.DataPropertyName = c.FieldName;
				d.HeaderText = c.Caption;
				d.ToolTipText = c.ToolTip;
				d.Visible = c.Visible || preview;
				d.ReadOnly |= !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
				d.MinimumWidth = Math.Max(2, c.MinWidth);
				d.FillWeight = Math.Max(1, c.Width);
				if (c.OptionsColumn.FixedWidth)
				{
					d.Width = Math.Max(d.MinimumWidth, c.Width);
				}
				d.AutoSizeMode = c.OptionsColumn.FixedWidth ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.Fill;
				d.DefaultCellStyle.Format = c.DisplayFormat.FormatString;
				d.DefaultCellStyle.WrapMode = preview ? DataGridViewTriState.True : DataGridViewTriState.NotSet;
				d.SortMode = OptionsCustomization.AllowSort ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
			}
			int i = 0;
			foreach (GridColumn c in Columns.Where(c => c.Col.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex))
			{
				c.Col.DisplayIndex = i++;
			}
			dgv.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
			dgv.RowHeadersVisible = OptionsView.ShowIndicator;
			dgv.ReadOnly = !OptionsBehavior.Editable;
			dgv.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
			dgv.AllowUserToResizeColumns = OptionsCustomization.AllowColumnResizing;
			dgv.AutoSizeRowsMode = OptionsView.ShowPreview ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
			dgv.RowsDefaultCellStyle.BackColor = OptionsView.EnableAppearanceEvenRow ? Appearance.EvenRow.BackColor : Color.Empty;
			dgv.AlternatingRowsDefaultCellStyle.BackColor = OptionsView.EnableAppearanceOddRow ? Appearance.OddRow.BackColor : Color.Empty;
			string sort = string.Join(", ", SortInfo.Select(s => s.Column.FieldName + (s.SortOrder == ColumnSortOrder.Descending ? " DESC" : "")));
			if (Rows != null && Rows.SupportsSorting && sort != (Rows.Sort ?? ""))
			{
				Rows.Sort = sort;
			}
		}

		private GridColumn ColumnOf(int index)
		{
			return index < 0 ? null : Columns.FirstOrDefault(c => c.Col != null && c.Col.Index == index && c.Col.DataGridView == dgv);
		}

		private RepositoryItem CellEdit(int row, GridColumn column)
		{
			if (row < 0 || column == null)
			{
				return null;
			}
			CustomRowCellEditEventArgs a = new CustomRowCellEditEventArgs(row, column, column.ColumnEdit);
			CustomRowCellEdit?.Invoke(this, a);
			return a.RepositoryItem;
		}

		private DXMouseEventArgs ToGrid(MouseEventArgs e)
		{
			return new DXMouseEventArgs(e.Button, e.Clicks, e.X + dgv.Left, e.Y + dgv.Top, e.Delta);
		}

		private void BeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			CancelEventArgs c = new CancelEventArgs();
			ShowingEditor?.Invoke(this, c);
			RepositoryItemButtonEdit b = CellEdit(e.RowIndex, ColumnOf(e.ColumnIndex)) as RepositoryItemButtonEdit;
			e.Cancel = c.Cancel || (b != null && b.TextEditStyle == TextEditStyles.HideTextEditor);
			if (!e.Cancel)
			{
				editRow = e.RowIndex;
				editCol = e.ColumnIndex;
			}
		}

		private void CellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0)
			{
				return;
			}
			Rectangle cell = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
			RepositoryItemButtonEdit b = CellEdit(e.RowIndex, ColumnOf(e.ColumnIndex)) as RepositoryItemButtonEdit;
			if (b != null && e.X >= cell.Width - cell.Height)
			{
				b.OnButtonClick(this);
			}
			else
			{
				dgv.BeginEdit(true);
			}
		}

		private void PaintCell(object sender, DataGridViewCellPaintingEventArgs e)
		{
			GridColumn c = ColumnOf(e.ColumnIndex);
			if (e.RowIndex < 0 || c == null)
			{
				return;
			}
			e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
			RowCellCustomDrawEventArgs a = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, e.RowIndex, c, e.Value, c.AppearanceCell);
			CustomDrawCell?.Invoke(this, a);
			if (!a.Handled)
			{
				e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentForeground);
			}
			RepositoryItemButtonEdit b = CellEdit(e.RowIndex, c) as RepositoryItemButtonEdit;
			if (b != null)
			{
				Rectangle r = new Rectangle(e.CellBounds.Right - e.CellBounds.Height, e.CellBounds.Top, e.CellBounds.Height - 1, e.CellBounds.Height - 1);
				ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
				Image image = b.Buttons[0].Image;
				if (image != null)
				{
					e.Graphics.DrawImage(image, r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
				}
				else
				{
					TextRenderer.DrawText(e.Graphics, "...", dgv.Font, r, SystemColors.ControlText);
				}
			}
			e.Handled = true;
		}

		private void FormatCell(object sender, DataGridViewCellFormattingEventArgs e)
		{
			GridColumn c = ColumnOf(e.ColumnIndex);
			if (RowCellStyle == null || e.RowIndex < 0 || c == null)
			{
				return;
			}
			AppearanceObject a = new AppearanceObject();
			a.Font = e.CellStyle.Font ?? dgv.Font;
			RowCellStyle(this, new RowCellStyleEventArgs(e.RowIndex, c, a));
			e.CellStyle.Font = a.Font;
			if (!a.BackColor.IsEmpty)
			{
				e.CellStyle.BackColor = a.BackColor;
			}
			if (!a.ForeColor.IsEmpty)
			{
				e.CellStyle.ForeColor = a.ForeColor;
			}
		}

		private void MenuAt(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			DataGridView.HitTestInfo h = dgv.HitTest(e.X, e.Y);
			if (h.Type == DataGridViewHitTestType.ColumnHeader || h.RowIndex >= 0)
			{
				GridMenuType t = h.Type == DataGridViewHitTestType.ColumnHeader ? GridMenuType.Column : GridMenuType.Row;
				ShowGridMenu?.Invoke(this, new GridMenuEventArgs(t, new DXSubMenuItem(), new Point(e.X + dgv.Left, e.Y + dgv.Top)));
			}
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public class GridHitInfo
	{
		public Point HitPoint { get; internal set; }
		public int RowHandle { get; internal set; }
		public GridColumn Column { get; internal set; }
		public bool InRow { get; internal set; }
		public bool InRowCell { get; internal set; }
	}

	/// <summary>
	/// A group row's drawing details; the stand-in's views draw no group rows.
	/// </summary>
	public class GridGroupRowInfo
	{
		public string GroupText { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Card
{
	/// <summary>
	/// One card for the first record: a caption, then a caption and an editor (made by the
	/// column's repository item, a text box when there is none) for each visible column. An
	/// editor's value is written to the record, and CellValueChanged raised, when it loses focus
	/// or the editor is closed; changes of the record show in the editors. Keys pressed in an
	/// editor are raised as the view's KeyDown; Tab, unless handled there, moves to the next editor.
	/// </summary>
	public class CardView : BaseView
	{
		private readonly Panel panel = new Panel();
		private readonly Label caption = new Label();
		private readonly TableLayoutPanel table = new TableLayoutPanel();
		private GridColumn focused;
		private bool dirty = true;

		public CardView()
		{
			panel.AutoScroll = true;
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
			table.Dock = DockStyle.Top;
			table.AutoSize = true;
			caption.Dock = DockStyle.Top;
			caption.AutoEllipsis = true;
			caption.TextAlign = ContentAlignment.MiddleLeft;
			panel.Controls.Add(table);
			panel.Controls.Add(caption);
			panel.HandleCreated += (s, e) => Sync();
			Appearance.CardCaption.Changed = Refresh;
		}

		public CardView(GridControl grid) : this()
		{
			GridControl = grid;
		}

		internal override Control View
		{
			get
			{
				return panel;
			}
		}

		public event FocusedColumnChangedEventHandler FocusedColumnChanged;

		/// <summary>
		/// The text is shown as it is set. DevExpress treats CardCaptionFormat as a format string
		/// whose placeholders, such as {0} for the record number, are filled in for each card.
		/// </summary>
		public string CardCaptionFormat
		{
			get
			{
				return caption.Text;
			}
			set
			{
				caption.Text = value;
			}
		}

		/// <summary>
		/// Both limits are only stored, since this stub lays out a single card. In DevExpress they
		/// cap how many columns and rows of cards the view arranges.
		/// </summary>
		public int MaximumCardColumns { get; set; }
		public int MaximumCardRows { get; set; }
		/// <summary>
		/// This handle is only stored. The card always shows Rows[0], whatever value it holds, and
		/// setting it raises no event. In DevExpress, setting FocusedRowHandle moves focus to that
		/// row's card.
		/// </summary>
		public override int FocusedRowHandle { get; set; }

		public override GridColumn FocusedColumn
		{
			get
			{
				return focused;
			}
			set
			{
				if (dirty)
				{
					Sync();
				}
				SetFocused(value);
			}
		}

		public override BaseEdit ActiveEditor
		{
			get
			{
				return BaseEdit.Of(focused == null ? null : focused.Editor);
			}
		}

		public override void ShowEditor()
		{
			if (dirty)
			{
				Sync();
			}
			focused?.Editor?.Focus();
		}

		public override void CloseEditor()
		{
			if (focused != null)
			{
				Commit(focused);
			}
		}

		public CardHitInfo CalcHitInfo(Point p)
		{
			Control c = table.GetChildAtPoint(table.PointToClient(GridControl.PointToScreen(p)));
			CardHitInfo h = new CardHitInfo();
			h.Column = c == null ? null : c.Tag as GridColumn;
			h.RowHandle = h.Column != null && Rows != null && Rows.Count > 0 ? 0 : -1;
			return h;
		}

		internal override void ColumnsChanged()
		{
			dirty = true;
		}

		internal override void RowsChanged()
		{
			if (dirty)
			{
				Sync();
			}
			else
			{
				ReadValues();
			}
		}

		internal override void Sync()
		{
			if (Initializing)
			{
				return;
			}
			dirty = false;
			table.SuspendLayout();
			foreach (Control c in table.Controls.Cast<Control>().ToList())
			{
				c.Dispose();
			}
			table.RowStyles.Clear();
			table.RowCount = 0;
			foreach (GridColumn c in Columns)
			{
				c.Editor = null;
				c.Header = null;
			}
			int row = 0;
			foreach (GridColumn c in Columns.Where(x => x.Visible).OrderBy(x => x.VisibleIndex))
			{
				Label h = new Label();
				h.Text = c.Caption;
				h.Dock = DockStyle.Fill;
				h.TextAlign = ContentAlignment.MiddleLeft;
				h.Tag = c;
				Control e = (c.ColumnEdit ?? new RepositoryItemTextEdit()).CreateEditor();
				e.Dock = DockStyle.Fill;
				e.Tag = c;
				e.Enter += (s, a) => SetFocused(c);
				e.Leave += (s, a) => Commit(c);
				e.PreviewKeyDown += (s, a) => a.IsInputKey |= a.KeyCode == Keys.Tab;
				e.KeyDown += (s, a) =>
				{
					OnKeyDown(a);
					if (!a.Handled && a.KeyCode == Keys.Tab)
					{
						a.Handled = table.SelectNextControl((Control)s, !a.Shift, true, true, false);
					}
				};
				table.Controls.Add(h, 0, row);
				table.Controls.Add(e, 1, row++);
				c.Header = h;
				c.Editor = e;
				c.AppearanceHeader.Changed = Refresh;
				GridControl?.Hook(h);
				GridControl?.Hook(e);
			}
			table.ResumeLayout();
			Refresh();
			ReadValues();
		}

		private void Refresh()
		{
			caption.Font = Appearance.CardCaption.Font;
			caption.Height = caption.Font.Height + 8;
			caption.Visible = OptionsView.ShowCardCaption;
			foreach (GridColumn c in Columns.Where(x => x.Header != null))
			{
				c.Header.Font = c.AppearanceHeader.Font;
				c.Header.BackColor = c.AppearanceHeader.BackColor;
			}
		}

		private PropertyDescriptor Field(GridColumn c)
		{
			return Rows == null || Rows.Count == 0 ? null : Rows.GetItemProperties(null).Find(c.FieldName, true);
		}

		private void ReadValues()
		{
			foreach (GridColumn c in Columns.Where(x => x.Editor != null))
			{
				PropertyDescriptor p = Field(c);
				string v = p == null ? "" : Convert.ToString(p.GetValue(Rows[0]));
				if (c.Editor.Text != v)
				{
					c.Editor.Text = v;
				}
			}
		}

		private void Commit(GridColumn c)
		{
			PropertyDescriptor p = Field(c);
			if (c.Editor == null || p == null || c.Editor.Text == Convert.ToString(p.GetValue(Rows[0])))
			{
				return;
			}
			string text = c.Editor.Text;
			p.SetValue(Rows[0], text);
			(Rows[0] as IEditableObject)?.EndEdit();
			OnCellValueChanged(new CellValueChangedEventArgs(0, c, text));
		}

		private void SetFocused(GridColumn c)
		{
			if (c == focused)
			{
				return;
			}
			GridColumn prev = focused;
			focused = c;
			FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, c));
		}
	}
}

namespace DevExpress.XtraGrid.Views.Card.ViewInfo
{
	public class CardHitInfo
	{
		public int RowHandle { get; internal set; }
		public GridColumn Column { get; internal set; }
	}
}
