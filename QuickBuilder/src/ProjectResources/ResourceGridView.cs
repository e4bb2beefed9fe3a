/*
 * Shows a list of proxy resource objects in a DevExpress grid, with a property grid on the right
 * that displays the ptbl of the focused row's underlying object. Rows can be dragged onto other
 * rows. Objects of the same type are exchanged, and an UndefinedResource source is defined and
 * moved into the target; property-change notifications fire after either. Closing only hides the
 * form until Dispose sets shouldClose. Outside code calls resobjCollectionChanged to refresh, and
 * every row lookup first maps a view row handle to an index in datasource.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// A DevExpress Grid Viewer.
	/// Cache of a resourceobject used for databinding of a grid view.
	/// </summary>
	public class ResourceGridView : DevExpress.XtraEditors.XtraForm
	{
		private DevExpress.XtraGrid.GridControl grid;
		private DevExpress.XtraGrid.Views.Grid.GridView defaultView;
		private System.Windows.Forms.PropertyGrid props;
		private System.Windows.Forms.Splitter splitter;
		/// <summary>
		/// Hit info of a plain left-button press on a data row, or null; MouseMove uses it to
		/// decide when a drag begins.
		/// </summary>
		private GridHitInfo downHitInfo = null;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The same list that is bound to the grid, so indices from ViewRowHandleToDataSourceIndex
		/// can be used on it directly; it stays null with the parameterless constructor.
		/// </summary>
		private IList datasource = null;		
		/// <summary>
		/// While false, closing the form only hides it.
		/// </summary>
		public bool shouldClose = false;
		
		
		/// <summary>
		/// Creates an empty datagridview
		/// </summary>
		public ResourceGridView()
		{
			InitializeComponent();
			this.Controls.Add(this.grid);
			this.Controls.Add(this.props);
			
			// Brings the property grid in line with the focused row before any data is bound.
			updatePropertyWindow();
		}
		
		/// <summary>
		/// Creates a databound datagridview
		/// </summary>
		/// <param name="datasource">IList</param>
		/// <param name="gridcolumns">GridColumn[]</param>
		public ResourceGridView(IList datasource, GridColumn[] gridcolumns):this() {
			// Stored before the grid is bound, because binding can move row focus and raise
			// FocusedRowChanged, whose handler reads this list.
			this.datasource = datasource;
			this.defaultView.Columns.AddRange(gridcolumns);
			this.grid.DataSource = datasource;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Unbinds the grid and property grid and sets shouldClose so the Closing handler no
			// longer cancels.
			if(disposing) {
				datasource = null;
				grid.DataSource = null;
				props.SelectedObject  = null;
				shouldClose = true;
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ResourceGridView));
			this.grid = new DevExpress.XtraGrid.GridControl();
			this.defaultView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.props = new System.Windows.Forms.PropertyGrid();
			this.splitter = new System.Windows.Forms.Splitter();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultView)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AllowDrop = true;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.EmbeddedNavigator.Name = "";
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.grid.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grid.LookAndFeel.UseWindowsXPTheme = false;
			this.grid.MainView = this.defaultView;
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(720, 534);
			this.grid.TabIndex = 0;
			this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																								this.defaultView});
			this.grid.DragOver += new System.Windows.Forms.DragEventHandler(this.grid_DragOver);
			this.grid.DragDrop += new System.Windows.Forms.DragEventHandler(this.grid_DragDrop);
			// 
			// defaultView
			// 
			this.defaultView.Appearance.EvenRow.BackColor = System.Drawing.Color.WhiteSmoke;
			this.defaultView.Appearance.EvenRow.Options.UseBackColor = true;
			this.defaultView.Appearance.OddRow.BackColor = System.Drawing.Color.Gainsboro;
			this.defaultView.Appearance.OddRow.Options.UseBackColor = true;
			this.defaultView.GridControl = this.grid;
			this.defaultView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
																								 new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.None, "", null, "")});
			this.defaultView.Name = "defaultView";
			this.defaultView.OptionsView.EnableAppearanceEvenRow = true;
			this.defaultView.OptionsView.EnableAppearanceOddRow = true;
			this.defaultView.OptionsView.GroupDrawMode = DevExpress.XtraGrid.Views.Grid.GroupDrawMode.Office2003;
			this.defaultView.OptionsView.ShowFooter = true;
			this.defaultView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.defaultView_RowCellStyle);
			this.defaultView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.defaultView_MouseMove);
			this.defaultView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.defaultView_FocusedRowChanged);
			this.defaultView.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.defaultView_ShowGridMenu);
			this.defaultView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.defaultView_MouseDown);
			// 
			// props
			// 
			this.props.CommandsVisibleIfAvailable = true;
			this.props.Dock = System.Windows.Forms.DockStyle.Right;
			this.props.LargeButtons = false;
			this.props.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.props.Location = new System.Drawing.Point(488, 0);
			this.props.Name = "props";
			this.props.Size = new System.Drawing.Size(232, 534);
			this.props.TabIndex = 1;
			this.props.Text = "PropertyGrid";
			this.props.ViewBackColor = System.Drawing.SystemColors.Window;
			this.props.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter.Location = new System.Drawing.Point(485, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(3, 534);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			// 
			// ResourceGridView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(720, 534);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.props);
			this.Controls.Add(this.grid);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ResourceGridView";
			this.Text = "GridView";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.gridView_Closing);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		private void gridView_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if(shouldClose)
				return;
			// Cancels the close and hides the form instead, so the same instance can be shown
			// again.
			e.Cancel = true;
			this.Visible = false;
		}
		
		public void resobjCollectionChanged() {
			// Marshals calls from other threads onto the form's UI thread before touching
			// controls.
			if(this.InvokeRequired) {
				this.Invoke(new MethodInvoker(resobjCollectionChanged));
				return;
			}
			// Reloads the rows and re-lays out the view, then resyncs the property grid to
			// whatever row is now focused.
			this.grid.RefreshDataSource();
			this.grid.DefaultView.LayoutChanged();
			this.defaultView.LayoutChanged();
			updatePropertyWindow();
		}
		
		/// <summary>
		/// The changed item is not used; the whole grid is refreshed.
		/// </summary>
		public void resobjCollectionItemChanged(ResourceObjectNode obj) {
			resobjCollectionChanged();
		}
		
		public void updateTitle(string title) {
			this.Text = "GridView: " + title;
		}
		
		private void defaultView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
			updatePropertyWindow();
		}
		

		private void updatePropertyWindow() {
			int focusedRowHandle = this.defaultView.FocusedRowHandle;
			// A negative handle means no data row is focused, for example a group row or an empty
			// grid.
			if (focusedRowHandle < 0) {
				this.props.SelectedObject  = null;
				return;
			}
			// Sorting, grouping or filtering make view handles differ from list positions, so the
			// handle is mapped first.
			int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(focusedRowHandle);
			ProxyResourceObject robj = this.datasource[dataSourceIndex] as ProxyResourceObject;
			if (robj == null) {
				this.props.SelectedObject  = null;
				return;
			}
			this.props.SelectedObject = robj.obj.ptbl;
		}
		
		//drag starts, gridview
		private void defaultView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			GridView view = sender as GridView;
			this.downHitInfo = null;
			GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
			// Any held modifier key cancels drag tracking; downHitInfo was already cleared above.
			if (ModifierKeys != Keys.None) return;
			if (e.Button == MouseButtons.Left && hitInfo.RowHandle >= 0) {
				this.downHitInfo = hitInfo;
			}
		}
		
		//drag starts, gridview
		private void defaultView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (e.Button == MouseButtons.Left && this.downHitInfo != null) {
				Size dragSize = SystemInformation.DragSize;
				// Rectangle of the system drag size, centred on the press point. With a 4x4 drag
				// size and a press at (100,50), it spans 98–101 by 48–51, so moving to (103,50)
				// starts the drag.
				Rectangle dragRect = new Rectangle(new Point(this.downHitInfo.HitPoint.X - dragSize.Width / 2, this.downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);
				if (!dragRect.Contains(new Point(e.X, e.Y))) {
					int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(this.downHitInfo.RowHandle);
					ProxyResourceObject robj = this.datasource[dataSourceIndex] as ProxyResourceObject;
					if(robj == null) 
						return;
					DevExpress.XtraGrid.GridControl grid = (DevExpress.XtraGrid.GridControl)this.defaultView.GridControl;
					// DoDragDrop returns only when the drag ends; the press is then forgotten and
					// the move marked handled so the grid does not act on it.
					grid.DoDragDrop(robj, DragDropEffects.Move);
					this.downHitInfo = null;
					DevExpress.Utils.DXMouseEventArgs.GetMouseArgs(e).Handled = true;
				}
			}
		}
		
		//drag over, gridview
		private void grid_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			GridControl grid = sender as GridControl;
			// Ignores drags over any grid other than this form's own.
			if(!sender.Equals(this.grid)) return;
			if (e.Data.GetDataPresent(typeof(ProxyResourceObject))) {
				// Drag coordinates are in screen space and must be converted before hit-testing.
				Point p = grid.PointToClient(new Point(e.X, e.Y));
				GridHitInfo hitInfo = this.defaultView.CalcHitInfo(p);
				int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(hitInfo.RowHandle);
				// A negative index means the cursor is not over a data row.
				if(dataSourceIndex < 0) {
					e.Effect = DragDropEffects.None;
					return;
				}
				ProxyResourceObject to = this.datasource[dataSourceIndex] as ProxyResourceObject;
				if(to == null) {//undefined
					e.Effect = DragDropEffects.None;
					return;
				}
				ProxyResourceObject from = e.Data.GetData(typeof(ProxyResourceObject)) as ProxyResourceObject;
				if(from == null) {
					e.Effect = DragDropEffects.None;
					return;
				}
				// Dropping a row onto itself is refused.
				if(from.Equals(to)) {
					e.Effect = DragDropEffects.None;
					return;
				}
				//only objects of same type can be switched, except if the from object is undefined
				bool equality;
				// An undefined source may be dropped on any type; otherwise the two object types
				// must match.
				if(from.obj is UndefinedResource)
					equality = true;
				else
					equality = from.ObjectType.Equals(to.ObjectType);
				if(!equality) {
					e.Effect = DragDropEffects.None;
					return;
				} 
				e.Effect = DragDropEffects.Move;
				
				//focus the row
				if(hitInfo.RowHandle >= 0)
					this.defaultView.FocusedRowHandle = hitInfo.RowHandle;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		//drag end, gridview
		private void grid_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			GridControl grid = sender as GridControl;
			if(!sender.Equals(this.grid)) return;
			// Repeats the DragOver checks except the type match, since DragOver already refused
			// mismatched drops.
			if (e.Data.GetDataPresent(typeof(ProxyResourceObject))) {
				Point p = grid.PointToClient(new Point(e.X, e.Y));
				GridHitInfo hitInfo = this.defaultView.CalcHitInfo(p);
				int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(hitInfo.RowHandle);
				if(dataSourceIndex < 0) return;
				ProxyResourceObject to = this.datasource[dataSourceIndex] as ProxyResourceObject;
				if(to == null) return;//undefined
				ProxyResourceObject from = e.Data.GetData(typeof(ProxyResourceObject)) as ProxyResourceObject;
				if(from == null) return;//when command objects are dragged
				if(from.obj is UndefinedResource) {
					// Defines the undefined source in the target's place and notifies listeners
					// about the resulting node.
					ResourceObjectNode newObj = ResourceObjectNode.objDefineAndMove(from.obj, to.obj);
					ResourceObjectNode.objFirePropertyChange(newObj);
				} else {
					// Swaps the two objects, then notifies listeners about both of them.
					ResourceObjectNode.objExchange(from.obj, to.obj);
					ResourceObjectNode.objFirePropertyChange(from.obj);
					ResourceObjectNode.objFirePropertyChange(to.obj);
				}
			}
		}
		
		private void defaultView_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e) {
			if(e.MenuType == GridMenuType.Column) {
				//replace the caption "Runtime..."
				if(e.Menu.Items == null)
					return;
				foreach(DevExpress.Utils.Menu.DXMenuItem i in e.Menu.Items) { 
					// Only the item whose caption exactly matches this string is renamed.
					if(i.Caption.Equals("Runtime Column Customization")) 
						i.Caption = "Column Chooser (Column Customization)";
				}
			} else if(e.MenuType == GridMenuType.Row) {
				GridHitInfo hitInfo = this.defaultView.CalcHitInfo(e.Point);
				//mouse info at the specified point
				if(hitInfo.InRow) {
					// The custom context menu opens only when the click is in a row but outside
					// its cells; the row is focused first so the property grid follows it.
					if(!hitInfo.InRowCell) {
						//point is not within a row cell, but within a grid row
						if(hitInfo.RowHandle < 0)
							return;
						this.defaultView.FocusedRowHandle = hitInfo.RowHandle;
						int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(hitInfo.RowHandle);
						ProxyResourceObject robj = this.datasource[dataSourceIndex] as ProxyResourceObject;
						if(robj == null) 
							return;
						QBMain.MainForm.handleContextMenuForResObj(robj.obj, grid, e.Point, false);
					}
				}
			}
		}

		
		private void defaultView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e) {
			// Only the column captioned "Name" is styled.
			if(!e.Column.Caption.Equals("Name"))
				return;
			int dataSourceIndex = this.defaultView.ViewRowHandleToDataSourceIndex(e.RowHandle);
			if(dataSourceIndex < 0)
				return;
			ProxyResourceObject robj = this.datasource[dataSourceIndex] as ProxyResourceObject;
			if(robj == null)
				return;
			//show referenced row in bold
			if(robj.obj.HasReferences) {
				e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
			} else {
				e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Regular);
			}
		}
	}
}
