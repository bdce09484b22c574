// Stand-in for the vendor's grid (DevExpress.XtraGrid): GridControl is a DataGridView whose columns,
// values and events are driven by its main view (GridView), as the program's forms and list
// editors use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public enum FormatConditionEnum { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }

    /// <summary>A summary of a column's values (its footer).</summary>
    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(DevExpress.Data.SummaryItemType summaryType, string fieldName, string displayFormat)
        { SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat; }
        public DevExpress.Data.SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(DevExpress.Data.SummaryItemType summaryType, string fieldName, string displayFormat)
            : base(summaryType, fieldName, displayFormat) { }
    }

    public class GridColumnSummaryItemCollection : Collection<GridSummaryItem>
    {
        public void AddRange(GridSummaryItem[] items) { foreach (GridSummaryItem i in items) Add(i); }
    }

    /// <summary>A node of the grid's level tree: a relation name and the view that shows it.</summary>
    public class GridLevelNode
    {
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class GridLevelNodeCollection : Collection<GridLevelNode>
    {
        public GridLevelNode Add(string relationName, BaseView template)
        {
            var node = new GridLevelNode { RelationName = relationName, LevelTemplate = template };
            Add(node);
            return node;
        }
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (BaseView v in views) if (!Contains(v)) Add(v); }
    }

    /// <summary>A grid over a DataGridView; its MainView (a GridView) says which columns it shows.</summary>
    public class GridControl : DataGridView
    {
        public const int InvalidRowHandle = int.MinValue;
        BaseView mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersWidth = 24;
            BackgroundColor = SystemColors.Window;
        }

        public BaseView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    if (value.GridControl != this) value.GridControl = this;
                }
            }
        }
        public GridView DefaultView => mainView as GridView;
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public GridLevelNode LevelTree { get; } = new GridLevelNode();
        public bool UseEmbeddedNavigator { get; set; }
        public DevExpress.XtraEditors.ControlNavigator EmbeddedNavigator { get; } = new DevExpress.XtraEditors.ControlNavigator();
        public object StyleController { get; set; }

        /// <summary>The view under a point: the stand-in shows one view, the main view.</summary>
        public BaseView GetViewAt(Point point) => MainView;
        /// <summary>
        /// This stub always returns the main view, whereas in DevExpress FocusedView is the view
        /// that holds focus, which can be a detail view opened under a master row.
        /// </summary>
        public BaseView FocusedView => MainView;

        public void RefreshDataSource() { (MainView as GridView)?.RefreshData(); }
        public void ForceInitialize() { (MainView as GridView)?.SyncColumns(); }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);
            (MainView as GridView)?.OnGridDataSourceChanged();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            (MainView as GridView)?.SyncColumns();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    /// <summary>A column of a grid view: the field it shows, its caption, place and in-place editor.</summary>
    public class GridColumn : Component
    {
        bool visible;
        int visibleIndex = -1;
        string caption;

        public GridColumn() { }
        public string Name { get; set; }
        public string FieldName { get; set; } = "";
        public string Caption { get => string.IsNullOrEmpty(caption) ? FieldName : caption; set { caption = value; View?.OnColumnsChanged(); } }
        public string CustomizationCaption { get; set; }
        public string ToolTip { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public int GroupIndex { get; set; } = -1;
        public int SortIndex { get; set; } = -1;
        public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
        public FixedStyle Fixed { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public GridColumnSummaryItem SummaryItem { get; } = new GridColumnSummaryItem();
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public string UnboundExpression { get; set; }
        public object Tag { get; set; }
        public ColumnView View { get; internal set; }
        public int AbsoluteIndex => View?.Columns.IndexOf(this) ?? -1;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = View?.Columns.Count(c => c.Visible && c != this) ?? 0;
                if (!value) visibleIndex = -1;
                View?.OnColumnsChanged();
            }
        }

        public int VisibleIndex
        {
            get => visibleIndex;
            set { visibleIndex = value; visible = value >= 0; View?.OnColumnsChanged(); }
        }

        /// <summary>
        /// The body is empty in this stub, so Width stays as set, whereas in DevExpress BestFit
        /// resizes the column to fit its header and cell contents.
        /// </summary>
        public void BestFit() { }

        /// <summary>The text of the column's footer summary: its first summary over the view's rows, in the summary's display format.</summary>
        public string SummaryText
        {
            get
            {
                GridSummaryItem item = Summary.FirstOrDefault();
                if (item == null || !(View is GridView view)) return "";
                string member = string.IsNullOrEmpty(item.FieldName) ? FieldName : item.FieldName;
                List<object> values = Enumerable.Range(0, view.DataRowCount).Select(i => view.GetRowCellValue(i, member)).Where(v => v != null && v != DBNull.Value).ToList();
                decimal[] numbers = item.SummaryType == DevExpress.Data.SummaryItemType.Count ? null : values.Select(Convert.ToDecimal).ToArray();
                object result;
                switch (item.SummaryType)
                {
                    case DevExpress.Data.SummaryItemType.Sum: result = numbers.Sum(); break;
                    case DevExpress.Data.SummaryItemType.Min: result = numbers.DefaultIfEmpty().Min(); break;
                    case DevExpress.Data.SummaryItemType.Max: result = numbers.DefaultIfEmpty().Max(); break;
                    case DevExpress.Data.SummaryItemType.Average: result = numbers.DefaultIfEmpty().Average(); break;
                    case DevExpress.Data.SummaryItemType.Count: result = values.Count; break;
                    default: return "";
                }
                return string.IsNullOrEmpty(item.DisplayFormat) ? Convert.ToString(result) : string.Format(item.DisplayFormat, result);
            }
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] infos) { foreach (GridColumnSortInfo i in infos) Add(i); }
        public void ClearAndAddRange(GridColumnSortInfo[] infos) { Clear(); AddRange(infos); }
    }

    /// <summary>The columns of a view.</summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly ColumnView view;
        public GridColumnCollection(ColumnView view) { this.view = view; }
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
        public GridColumn ColumnByName(string name) => this.FirstOrDefault(c => c.Name == name);
        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) Add(c); }
        public GridColumn AddField(string fieldName)
        {
            var column = new GridColumn { FieldName = fieldName, Name = "col" + fieldName };
            Add(column);
            return column;
        }
        public GridColumn AddVisible(string fieldName)
        {
            GridColumn column = AddField(fieldName);
            column.Visible = true;
            return column;
        }
        public GridColumn AddVisible(string fieldName, string caption)
        {
            GridColumn column = AddVisible(fieldName);
            column.Caption = caption;
            return column;
        }
        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); item.View = view; view.OnColumnsChanged(); }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); view.OnColumnsChanged(); }
        protected override void ClearItems() { foreach (GridColumn c in this) c.View = null; base.ClearItems(); view.OnColumnsChanged(); }
    }
}
