/*
 * Shows the shared QS4ErrorDS error list in a read-only grid. The grid binds straight to the
 * singleton's data source and refreshes whenever the list changes. A double left-click on a row
 * passes that row's entry its own double-click handling. The Severity column is owner-drawn as an
 * icon plus a label. On closing, the form detaches from its owner and from the list's change
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using QuickBuilder.Properties;

namespace QuickBuilder.QS
{
    public partial class QS4ErrorWindow : Form
    {
        public bool shouldClose = false;
        public QS4ErrorWindow()
        {
            InitializeComponent();
            // Every window binds to the same singleton list, so clearing or filling it shows up in
            // every open window.
            this.grid.DataSource = QS4ErrorDS.Instance.DataSource;
            this.gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(gridView_CustomDrawCell);
            this.gridView.MouseDown += new MouseEventHandler(gridView_MouseDown);
            this.gridView.Columns.AddRange(getGridColumns());
            // Removed again in FormClosing; without that the singleton would keep calling a closed
            // form.
            QS4ErrorDS.Instance.ListChanged += new ListChangedEventHandler(Instance_ListChanged);
        }

        static void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
			
			// Single clicks are ignored; only a second or later click of the same press sequence
			// opens an entry.
			if (e.Clicks <= 1)
				return;
			
			// Negative row handles are not data rows, so clicks on headers or empty space do
			// nothing.
			if (e.Button == MouseButtons.Left && hitInfo.RowHandle >= 0) 
			{
                // The view's row order can differ from the list's order, so the handle is
                // converted to a data source index before the singleton is indexed.
                int dataSourceIndex = view.ViewRowHandleToDataSourceIndex(hitInfo.RowHandle);
                QS4ErrorInfo errorInfo = QS4ErrorDS.Instance[dataSourceIndex];

                if (errorInfo == null)
                    return;

                errorInfo.handleDoubleClick();
			}
        }

        void Instance_ListChanged(object sender, ListChangedEventArgs e)
        {
            try
            {
                this.gridView.RefreshData();
            }
            catch (NullReferenceException)
            {
                // just catch it.  This happens briefly when the datasource is cleared.
            }

            return;
        }

        /// <summary>
        /// Field names must match the property names of the bound error entries. Severity (78 px)
        /// and Err# (44 px) have fixed widths, while Message and Component share the remaining
        /// space.
        /// </summary>
        static GridColumn[] getGridColumns()
        {
            GridColumn _severityColumn = new GridColumn();
            _severityColumn.Caption = "Severity";
            _severityColumn.Name = "Severity";
            _severityColumn.FieldName = "Severity";
            _severityColumn.Visible = true;
            _severityColumn.VisibleIndex = 0;
            _severityColumn.Width = 78;
            _severityColumn.OptionsColumn.FixedWidth = true;

            GridColumn _codeColumn = new GridColumn();
            _codeColumn.Caption = "Err#";
            _codeColumn.Name = "ErrorNo";
            _codeColumn.FieldName = "ErrorNo";
            _codeColumn.Visible = true;
            _codeColumn.VisibleIndex = 1;
            _codeColumn.Width = 44;
            _codeColumn.OptionsColumn.FixedWidth = true;

            GridColumn _messageColumn = new GridColumn();
            _messageColumn.Caption = "Message";
            _messageColumn.Name = "Message";
            _messageColumn.FieldName = "Message";
            _messageColumn.Visible = true;
            _messageColumn.VisibleIndex = 2;

            GridColumn _componentColumn = new GridColumn();
            _componentColumn.Caption = "Component";
            _componentColumn.Name = "Component";
            _componentColumn.FieldName = "Component";
            _componentColumn.Visible = true;
            _componentColumn.VisibleIndex = 3;

            return new GridColumn[] { _severityColumn, _codeColumn, _messageColumn, _componentColumn };
        }

        void gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName != "Severity")
                return;

            // Starts with the info icon and empty text, so a value outside the three known kinds
            // is drawn as an info icon with no label.
            QS4ErrorType _type = (QS4ErrorType)e.CellValue;

            Image _image = Resources.qs4error_info;
            string _text = "";

            switch (_type)
            {
                case QS4ErrorType.informational:
                    _text = "info";
                    break;
                case QS4ErrorType.warning:
                    _image = Resources.qs4error_warning;
                    _text = "warning";
                    break;
                case QS4ErrorType.error:
                    _image = Resources.qs4error_error;
                    _text = "error";
                    break;
                default:
                    break;
            }

            Brush _drawBrush = e.Appearance.GetForeBrush(e.Cache);

            // The icon is drawn at 16x16 at the cell's top-left corner, and the label starts 24 px
            // to the right of the cell's left edge.
            e.Graphics.DrawImage(_image, e.Bounds.X, e.Bounds.Y, 16, 16);
            e.Graphics.DrawString(_text, this.gridView.Columns["Severity"].AppearanceCell.Font, _drawBrush, e.Bounds.X + 24, e.Bounds.Y);

            // Tells the grid to skip its own drawing of this cell.
            e.Handled = true;
        }

        private void QS4ErrorWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unregisters the form from its owner and stops listening to the shared list before
            // the form goes away.
            this.Owner.RemoveOwnedForm(this);
            QS4ErrorDS.Instance.ListChanged -= new ListChangedEventHandler(Instance_ListChanged);
        }
    }
}
