// Stand-in for DevExpress XtraGrid (not the vendor's code): hands on to System.Windows.Forms.DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    // Shows its DataSource in a DataGridView, with the columns of its MainView.
    public class GridControl : Control, ISupportInitialize
    {
        private readonly DataGridView _grid;
        private object _dataSource;
        private BaseView _mainView;
        private bool _initializing;

        public GridControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            Controls.Add(_grid);
        }

        internal DataGridView Grid => _grid;

        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                BuildColumns();
            }
        }

        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                _mainView = value;
                if (value != null)
                {
                    value.GridControl = this;
                }
                BuildColumns();
            }
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            BuildColumns();
        }

        internal void BuildColumns()
        {
            if (_initializing)
            {
                return;
            }
            _grid.DataSource = null;
            _grid.Columns.Clear();
            var itemProperties = _dataSource == null ? null : ListBindingHelper.GetListItemProperties(_dataSource);
            var columns = (_mainView as Views.Grid.GridView)?.Columns ?? new List<GridColumn>();
            foreach (var column in columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var type = itemProperties?.Find(column.FieldName, false)?.PropertyType;
                // Here only bool columns get a check box and every other type gets a text cell,
                // unlike XtraGrid, which picks an editor by type, such as a date editor for
                // DateTime.
                DataGridViewColumn gridColumn = type == typeof(bool) || type == typeof(bool?)
                    ? new DataGridViewCheckBoxColumn()
                    : new DataGridViewTextBoxColumn();
                gridColumn.Name = column.Name ?? column.FieldName;
                gridColumn.DataPropertyName = column.FieldName;
                gridColumn.HeaderText = Regex.Replace(column.FieldName ?? string.Empty, "(?<=[a-z0-9])(?=[A-Z])", " ");
                gridColumn.MinimumWidth = Math.Max(2, column.MinWidth);
                gridColumn.Width = Math.Max(gridColumn.MinimumWidth, column.Width);
                gridColumn.ReadOnly = !column.OptionsColumn.AllowEdit;
                _grid.Columns.Add(gridColumn);
            }
            _grid.DataSource = _dataSource;
        }
    }

    public class ControlNavigator
    {
        public Padding Margin { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component
    {
        public GridControl GridControl { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    // Row handles are the DataGridView's row indexes.
    public class GridView : BaseView, ISupportInitialize
    {
        private const int InvalidRowHandle = int.MinValue;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();

        /// <summary>
        /// Nothing reads SortInfo here, so rows keep their data-source order, unlike GridView,
        /// which sorts by it.
        /// </summary>
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();

        public int DetailHeight { get; set; }

        public string Name { get; set; }

        public int RowCount => GridControl?.Grid.Rows.Count ?? 0;

        public int GetVisibleRowHandle(int rowVisibleIndex)
        {
            return rowVisibleIndex >= 0 && rowVisibleIndex < RowCount ? rowVisibleIndex : InvalidRowHandle;
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= RowCount)
            {
                return -1;
            }
            var item = GridControl.Grid.Rows[rowHandle].DataBoundItem;
            // The index is found with IndexOf, so equal items that repeat in the list all give the
            // first one's index here, unlike GridView, which maps each row to its own index.
            return ListBindingHelper.GetList(GridControl.DataSource) is IList list ? list.IndexOf(item) : -1;
        }

        public int GetFocusedDataSourceRowIndex()
        {
            var cell = GridControl?.Grid.CurrentCell;
            return cell == null ? -1 : GetDataSourceRowIndex(cell.RowIndex);
        }

        // The list behind the BindingSource may have changed without telling it.
        public void RefreshData()
        {
            (GridControl?.DataSource as BindingSource)?.ResetBindings(false);
        }

        public void BeginInit() { }

        public void EndInit()
        {
            GridControl?.BuildColumns();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        public string FieldName { get; set; }

        public int MinWidth { get; set; } = 20;

        public string Name { get; set; }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public bool Visible { get; set; }

        public int VisibleIndex { get; set; } = -1;

        public int Width { get; set; } = 75;
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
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
}
