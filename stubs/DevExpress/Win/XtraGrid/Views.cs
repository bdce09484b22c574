// Stand-in for the vendor's grid views (DevExpress.XtraGrid.Views.*): GridView drives the columns,
// values, focus, selection and events of its GridControl (a DataGridView); rows are addressed by
// row handles, which here are the DataGridView's row indexes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>A view of a grid.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        GridControl grid;
        public string Name { get; set; }
        public string ViewCaption { get; set; }
        public object Tag { get; set; }
        public GridControl GridControl
        {
            get => grid;
            set
            {
                if (grid == value) return;
                if (grid != null) Detach(grid);
                grid = value;
                if (grid != null)
                {
                    if (grid.MainView == null) grid.MainView = this;
                    if (!grid.ViewCollection.Contains(this)) grid.ViewCollection.Add(this);
                    Attach(grid);
                }
            }
        }
        protected virtual void Attach(GridControl grid) { }
        protected virtual void Detach(GridControl grid) { }
        public bool IsMainView => grid?.MainView == this;
        public virtual void RefreshData() { }
        public void Focus() => grid?.Focus();
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginDataUpdate() { }
        public void EndDataUpdate() { RefreshData(); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A view that shows columns.</summary>
    public class ColumnView : BaseView
    {
        public ColumnView() { Columns = new GridColumnCollection(this); }
        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public string ActiveFilterString { get; set; }
        internal protected virtual void OnColumnsChanged() { }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex)
        { Column = column; Value = value; DisplayText = displayText; ListSourceRowIndex = listSourceRowIndex; }
        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FooterCellCustomDrawEventArgs : EventArgs
    {
        public FooterCellCustomDrawEventArgs(GridColumn column, Graphics graphics, Rectangle bounds) { Column = column; Graphics = graphics; Bounds = bounds; }
        public GridColumn Column { get; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool Handled { get; set; }
    }
    public delegate void FooterCellCustomDrawEventHandler(object sender, FooterCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool ShowDetailButtons { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupedColumns { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
    }

    public class GridOptionsBehavior
    {
        readonly Action changed;
        bool editable = true, readOnly;
        internal GridOptionsBehavior(Action changed) { this.changed = changed; }
        public bool Editable { get => editable; set { editable = value; changed(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; changed(); } }
        public EditorShowMode EditorShowMode { get; set; }
        public bool AllowAddRows { get; set; }
        public bool AllowDeleteRows { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AutoExpandAllGroups { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public DevExpress.Utils.DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; }
        public DevExpress.Utils.DefaultBoolean ShowCheckBoxSelectorInGroupRow { get; set; }
        public string CheckBoxSelectorField { get; set; }
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;
        public bool EnableMasterViewMode { get; set; } = true;
        public bool AllowExpandEmptyDetails { get; set; }
    }

    public class GridOptionsNavigation { public bool EnterMoveNextColumn { get; set; } public bool AutoMoveRowFocus { get; set; } }
    public class GridOptionsMenu { public bool EnableFooterMenu { get; set; } = true; public bool EnableColumnMenu { get; set; } = true; public bool EnableGroupPanelMenu { get; set; } = true; }
    public class OptionsColumnLayout { public bool StoreAllOptions { get; set; } public bool StoreAppearance { get; set; } }
    public class GridOptionsLayout { public OptionsColumnLayout Columns { get; } = new OptionsColumnLayout(); public bool StoreAllOptions { get; set; } }
    public class GridOptionsCustomization { public bool AllowGroup { get; set; } = true; public bool AllowFilter { get; set; } = true; public bool AllowSort { get; set; } = true; public bool AllowColumnMoving { get; set; } = true; }

    public class MasterRowGetChildListEventArgs : EventArgs
    {
        public MasterRowGetChildListEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public IList ChildList { get; set; }
    }
    public delegate void MasterRowGetChildListEventHandler(object sender, MasterRowGetChildListEventArgs e);

    public class MasterRowEmptyEventArgs : EventArgs
    {
        public MasterRowEmptyEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public bool IsEmpty { get; set; }
    }
    public delegate void MasterRowEmptyEventHandler(object sender, MasterRowEmptyEventArgs e);

    public class MasterRowGetRelationCountEventArgs : EventArgs
    {
        public MasterRowGetRelationCountEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public int RelationCount { get; set; }
    }
    public delegate void MasterRowGetRelationCountEventHandler(object sender, MasterRowGetRelationCountEventArgs e);

    public class MasterRowGetRelationNameEventArgs : EventArgs
    {
        public MasterRowGetRelationNameEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public string RelationName { get; set; }
    }
    public delegate void MasterRowGetRelationNameEventHandler(object sender, MasterRowGetRelationNameEventArgs e);

    /// <summary>The table view of a grid: one DataGridView column per visible GridColumn, ordered by VisibleIndex.</summary>
    public class GridView : ColumnView
    {
        bool syncing, pushing;

        public GridView() { OptionsBehavior = new GridOptionsBehavior(ApplyOptions); }
        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; }
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsLayout OptionsLayout { get; } = new GridOptionsLayout();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public AppearanceObject AppearanceFocusedRow { get; } = new AppearanceObject();
        public string GroupFormat { get; set; }
        public int GroupCount { get; set; }
        public int BestFitMaxRowCount { get; set; } = -1;
        public DrawFocusRectStyle FocusRectStyle { get; set; }

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FooterCellCustomDrawEventHandler CustomDrawFooterCell;
        public event EventHandler DataSourceChanged;
        public event EventHandler DoubleClick;
        public event EventHandler Click;
        public event EventHandler GotFocus;
        public event EventHandler SelectionChanged;
        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseClick;
        public event CancelEventHandler ShowingEditor;
        public event MasterRowGetChildListEventHandler MasterRowGetChildList;
        public event MasterRowEmptyEventHandler MasterRowEmpty;
        public event MasterRowGetRelationCountEventHandler MasterRowGetRelationCount;
        public event MasterRowGetRelationNameEventHandler MasterRowGetRelationName;

        GridControl Grid => GridControl;
        public object DataSource => Grid?.DataSource;
        public int RowCount => Grid?.Rows.Count ?? 0;
        public int DataRowCount => RowCount;

        protected override void Attach(GridControl grid)
        {
            grid.CellFormatting += OnCellFormatting;
            grid.CellValueChanged += OnGridCellValueChanged;
            grid.CurrentCellDirtyStateChanged += OnDirtyStateChanged;
            grid.CellBeginEdit += OnCellBeginEdit;
            grid.CurrentCellChanged += OnCurrentCellChanged;
            grid.SelectionChanged += OnSelectionChanged;
            grid.DoubleClick += OnDoubleClick;
            grid.Click += OnClick;
            grid.GotFocus += OnGotFocus;
            grid.KeyDown += OnKeyDown;
            grid.MouseClick += OnMouseClick;
            grid.DataError += (s, e) => e.ThrowException = false;
            SyncColumns();
        }

        protected override void Detach(GridControl grid)
        {
            grid.CellFormatting -= OnCellFormatting;
            grid.CellValueChanged -= OnGridCellValueChanged;
            grid.CurrentCellDirtyStateChanged -= OnDirtyStateChanged;
            grid.CellBeginEdit -= OnCellBeginEdit;
            grid.CurrentCellChanged -= OnCurrentCellChanged;
            grid.SelectionChanged -= OnSelectionChanged;
            grid.DoubleClick -= OnDoubleClick;
            grid.Click -= OnClick;
            grid.GotFocus -= OnGotFocus;
            grid.KeyDown -= OnKeyDown;
            grid.MouseClick -= OnMouseClick;
        }

        bool IsActive => Grid != null && Grid.MainView == this;

        internal protected override void OnColumnsChanged() { if (IsActive) SyncColumns(); }

        internal void OnGridDataSourceChanged()
        {
            if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns();
            else SyncColumns();
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Adds a visible column for each public property of the data rows.</summary>
        public void PopulateColumns()
        {
            PropertyDescriptorCollection properties = ItemProperties();
            if (properties == null) return;
            syncing = true;
            try
            {
                foreach (PropertyDescriptor p in properties)
                    if (p.IsBrowsable && Columns[p.Name] == null) Columns.AddVisible(p.Name, p.DisplayName);
            }
            finally { syncing = false; }
            SyncColumns();
        }

        PropertyDescriptorCollection ItemProperties()
        {
            object source = DataSource;
            if (source == null) return null;
            if (source is IListSource ls) source = ls.GetList();
            if (source is ITypedList typed) return typed.GetItemProperties(null);
            if (source is IList list && list.Count > 0 && list[0] != null) return TypeDescriptor.GetProperties(list[0]);
            Type itemType = source.GetType().GetInterfaces().Concat(new[] { source.GetType() })
                .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).Select(t => t.GetGenericArguments()[0]).FirstOrDefault();
            return itemType == null ? null : TypeDescriptor.GetProperties(itemType);
        }

        /// <summary>Rebuilds the DataGridView's columns from the visible columns of this view.</summary>
        internal void SyncColumns()
        {
            if (syncing || !IsActive) return;
            syncing = true;
            try
            {
                PropertyDescriptorCollection properties = ItemProperties();
                List<GridColumn> shown = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
                // Only the grid columns that differ are removed or added: the bound rows and the
                // current row stay, even when this runs while the grid changes its selection.
                foreach (DataGridViewColumn old in Grid.Columns.Cast<DataGridViewColumn>().Where(c => !shown.Contains(c.Tag as GridColumn)).ToList())
                    Grid.Columns.Remove(old);
                for (int i = 0; i < shown.Count; i++)
                {
                    GridColumn column = shown[i];
                    Type type = properties == null ? null : FindProperty(properties, column.FieldName)?.PropertyType;
                    bool check = type == typeof(bool) || type == typeof(bool?) || column.ColumnEdit is RepositoryItemCheckEdit || column.UnboundType == DevExpress.Data.UnboundColumnType.Boolean;
                    string dataProperty = type != null && !column.FieldName.Contains(".") && string.IsNullOrEmpty(column.UnboundExpression) ? column.FieldName : "";
                    DataGridViewColumn gridColumn = GridColumnOf(column);
                    if (gridColumn == null || gridColumn is DataGridViewCheckBoxColumn != check || gridColumn.DataPropertyName != dataProperty)
                    {
                        if (gridColumn != null) Grid.Columns.Remove(gridColumn);
                        gridColumn = check ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                        gridColumn.DataPropertyName = dataProperty;
                        gridColumn.Tag = column;
                        Grid.Columns.Add(gridColumn);
                    }
                    gridColumn.Name = column.Name ?? column.FieldName;
                    gridColumn.HeaderText = column.Caption;
                    gridColumn.ToolTipText = column.ToolTip;
                    if (gridColumn.DisplayIndex != i) gridColumn.DisplayIndex = i;
                    gridColumn.Frozen = column.Fixed == FixedStyle.Left;
                    if (!OptionsView.ColumnAutoWidth) gridColumn.Width = column.Width;
                    if (column.MinWidth > 2) gridColumn.MinimumWidth = column.MinWidth;
                }
                ApplyOptions();
            }
            finally { syncing = false; }
        }

        static PropertyDescriptor FindProperty(PropertyDescriptorCollection properties, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            return properties.Find(path.Split('.')[0], false);
        }

        void ApplyOptions()
        {
            if (Grid == null) return;
            Grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
            Grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.RowHeadersVisible = OptionsView.ShowIndicator;
            Grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            foreach (DataGridViewColumn c in Grid.Columns)
                if (c.Tag is GridColumn column)
                    c.ReadOnly = !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly || (column.ColumnEdit?.ReadOnly ?? false);
        }

        GridColumn ColumnAt(int index) => index >= 0 && index < (Grid?.Columns.Count ?? 0) ? Grid.Columns[index].Tag as GridColumn : null;
        DataGridViewColumn GridColumnOf(GridColumn column) => Grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
        GridColumn Resolve(string fieldName) => Columns[fieldName] ?? new GridColumn { FieldName = fieldName };

        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Grid.Rows[rowHandle].DataBoundItem : null;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public bool IsValidRowHandle(int rowHandle) => Grid != null && rowHandle >= 0 && rowHandle < Grid.Rows.Count;
        public int GetRowHandle(int dataSourceIndex) => IsValidRowHandle(dataSourceIndex) ? dataSourceIndex : GridControl.InvalidRowHandle;
        public int GetDataSourceRowIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? rowHandle : -1;
        public int GetVisibleIndex(int rowHandle) => rowHandle;
        public bool IsLastVisibleRow => FocusedRowHandle == RowCount - 1;

        public object GetRowCellValue(int rowHandle, GridColumn column) =>
            string.IsNullOrEmpty(column?.UnboundExpression) ? GetValue(GetRow(rowHandle), column?.FieldName) : Unbound(GetRow(rowHandle), column);

        /// <summary>The value of an unbound column: its expression evaluated on the row.</summary>
        static object Unbound(object row, GridColumn column) => row == null ? null
            : new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(DevExpress.Data.Filtering.Helpers.EvaluatorContextDescriptorDefault.Instance,
                DevExpress.Data.Filtering.CriteriaOperator.Parse(column.UnboundExpression)).Evaluate(row);
        public object GetRowCellValue(int rowHandle, string fieldName) => GetValue(GetRow(rowHandle), fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => DisplayText(rowHandle, column, GetRowCellValue(rowHandle, column));
        public string GetRowCellDisplayText(int rowHandle, string fieldName) => GetRowCellDisplayText(rowHandle, Resolve(fieldName));
        public string GetFocusedDisplayText() => FocusedColumn == null ? "" : GetRowCellDisplayText(FocusedRowHandle, FocusedColumn);

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null) return;
            SetValue(row, column.FieldName, value);
            Grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Resolve(fieldName), value);
        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(FocusedRowHandle, column, value);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);

        /// <summary>Reads a value from a row by a property path ("Account.Code").</summary>
        internal static object GetValue(object row, string path)
        {
            if (row == null || string.IsNullOrEmpty(path)) return null;
            object value = row;
            foreach (string part in path.Split('.'))
            {
                if (value == null) return null;
                PropertyDescriptor p = TypeDescriptor.GetProperties(value).Find(part, false);
                if (p == null) return null;
                value = p.GetValue(value);
            }
            return value;
        }

        internal static void SetValue(object row, string path, object value)
        {
            int dot = path.LastIndexOf('.');
            object owner = dot < 0 ? row : GetValue(row, path.Substring(0, dot));
            if (owner == null) return;
            PropertyDescriptor p = TypeDescriptor.GetProperties(owner).Find(dot < 0 ? path : path.Substring(dot + 1), false);
            if (p == null || p.IsReadOnly) return;
            p.SetValue(owner, ConvertTo(value, p.PropertyType));
        }

        static object ConvertTo(object value, Type type)
        {
            if (value == null || value == DBNull.Value || (value is string s && s.Length == 0 && type != typeof(string)))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum) return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (value is string text && converter.CanConvertFrom(typeof(string))) return converter.ConvertFromString(text);
            return Convert.ChangeType(value, target);
        }

        string DisplayText(int rowHandle, GridColumn column, object value)
        {
            string text;
            if (column?.ColumnEdit != null) text = column.ColumnEdit.GetDisplayText(value);
            else if (column != null && !string.IsNullOrEmpty(column.DisplayFormat.FormatString)) text = column.DisplayFormat.GetDisplayText(value);
            else text = value == null || value == DBNull.Value ? "" : value.ToString();
            if (CustomColumnDisplayText != null && column != null)
            {
                var e = new CustomColumnDisplayTextEventArgs(column, value, text, rowHandle);
                CustomColumnDisplayText(this, e);
                text = e.DisplayText;
            }
            return text;
        }

        void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            if (column == null || e.RowIndex < 0 || pushing) return;
            object value = GetRowCellValue(e.RowIndex, column);
            if (Grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn checkBox)
            {
                if (!string.IsNullOrEmpty(checkBox.DataPropertyName)) return;
                e.Value = value is bool b && b;
            }
            else e.Value = DisplayText(e.RowIndex, column, value);
            e.FormattingApplied = true;
        }

        void OnDirtyStateChanged(object sender, EventArgs e)
        {
            if (Grid.CurrentCell is DataGridViewCheckBoxCell && Grid.IsCurrentCellDirty) Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        void OnGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            if (column == null || e.RowIndex < 0 || syncing || pushing) return;
            object value = Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            pushing = true;
            try
            {
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, value));
                object row = GetRow(e.RowIndex);
                if (row != null) try { SetValue(row, column.FieldName, value); } catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { }
            }
            finally { pushing = false; }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, GetRowCellValue(e.RowIndex, column)));
        }

        void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel || !OptionsBehavior.Editable;
        }

        int lastFocused = GridControl.InvalidRowHandle;
        void OnCurrentCellChanged(object sender, EventArgs e)
        {
            int now = FocusedRowHandle;
            if (now == lastFocused) return;
            int previous = lastFocused;
            lastFocused = now;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, now));
        }
        void OnSelectionChanged(object sender, EventArgs e) => SelectionChanged?.Invoke(this, e);
        void OnDoubleClick(object sender, EventArgs e) => DoubleClick?.Invoke(this, e);
        void OnClick(object sender, EventArgs e) => Click?.Invoke(this, e);
        void OnGotFocus(object sender, EventArgs e) => GotFocus?.Invoke(this, e);
        void OnKeyDown(object sender, KeyEventArgs e) => KeyDown?.Invoke(this, e);
        void OnMouseClick(object sender, MouseEventArgs e) => MouseClick?.Invoke(this, e);

        public int FocusedRowHandle
        {
            get => Grid != null && Grid.CurrentCellAddress.Y >= 0 ? Grid.CurrentCellAddress.Y : GridControl.InvalidRowHandle;
            set
            {
                if (!IsValidRowHandle(value) || Grid.Columns.Count == 0) return;
                int column = Math.Max(0, Grid.CurrentCellAddress.X);
                Grid.CurrentCell = Grid.Rows[value].Cells[column];
            }
        }

        public GridColumn FocusedColumn
        {
            get => Grid == null ? null : ColumnAt(Grid.CurrentCellAddress.X);
            set
            {
                DataGridViewColumn c = GridColumnOf(value);
                if (c == null || Grid.Rows.Count == 0) return;
                Grid.CurrentCell = Grid.Rows[Math.Max(0, Grid.CurrentCellAddress.Y)].Cells[c.Index];
            }
        }

        public int SelectedRowsCount => Grid?.SelectedRows.Count ?? 0;
        public int[] GetSelectedRows() => Grid == null ? new int[0] : Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        public void ClearSelection() => Grid?.ClearSelection();
        public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) Grid.Rows[rowHandle].Selected = true; }
        public void SelectAll() => Grid?.SelectAll();

        public void DeleteRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle)) return;
            object source = DataSource is IListSource ls ? ls.GetList() : DataSource;
            if (source is IList list && !list.IsFixedSize && !list.IsReadOnly) list.RemoveAt(rowHandle);
            else Grid.Rows.RemoveAt(rowHandle);
            RefreshData();
        }

        public void AddNewRow()
        {
            object source = DataSource is IListSource ls ? ls.GetList() : DataSource;
            if (source is IBindingList bindingList && bindingList.AllowNew) bindingList.AddNew();
            RefreshData();
            FocusedRowHandle = RowCount - 1;
        }

        public bool IsEditing => Grid?.IsCurrentCellInEditMode ?? false;
        public bool IsEditorFocused => IsEditing;
        public void ShowEditor() => Grid?.BeginEdit(true);
        public void HideEditor() => Grid?.CancelEdit();
        public bool PostEditor() => Grid?.EndEdit() ?? true;
        public void CloseEditor() => Grid?.EndEdit();
        public bool UpdateCurrentRow() => Grid?.EndEdit() ?? true;

        public override void RefreshData()
        {
            if (Grid?.DataSource == null) return;
            if (Grid.BindingContext?[Grid.DataSource] is CurrencyManager manager)
            {
                // The focused row is gone from a shorter list: leave it before the rows are rebuilt (Mono's grid leaves it after).
                if (Grid.CurrentCellAddress.Y >= manager.List.Count) Grid.CurrentCell = null;
                manager.Refresh();
            }
            Grid.Invalidate();
        }
        public void RefreshRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) Grid.InvalidateRow(rowHandle); }
        public void BestFitColumns() => Grid?.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
        public void BestFitColumns(bool fast) => BestFitColumns();
        public void ExpandAllGroups() { }
        public void CollapseAllGroups() { }
        public void ExpandMasterRow(int rowHandle) { }
        public void MoveFirst() => FocusedRowHandle = 0;
        public void MoveLast() => FocusedRowHandle = RowCount - 1;

        /// <summary>What lies under a point of the grid.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            var info = new GridHitInfo { RowHandle = GridControl.InvalidRowHandle };
            if (Grid == null) return info;
            DataGridView.HitTestInfo hit = Grid.HitTest(point.X, point.Y);
            info.Column = ColumnAt(hit.ColumnIndex);
            info.InRowCell = hit.Type == DataGridViewHitTestType.Cell;
            info.InRow = hit.RowIndex >= 0 && (hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader);
            info.InColumn = hit.Type == DataGridViewHitTestType.ColumnHeader;
            info.InRowIndicator = hit.Type == DataGridViewHitTestType.RowHeader;
            if (hit.RowIndex >= 0) info.RowHandle = hit.RowIndex;
            return info;
        }
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>What lies under a point of a grid view.</summary>
    public class GridHitInfo
    {
        public int RowHandle { get; set; }
        public GridColumn Column { get; set; }
        public bool InRow { get; set; }
        public bool InRowCell { get; set; }
        public bool InColumn { get; set; }
        public bool InRowIndicator { get; set; }
        public bool InGroupRow { get; set; }
        public bool InDataRow => InRow;
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>The card layout view; shown by the stand-in as a grid view.</summary>
    public class LayoutView : DevExpress.XtraGrid.Views.Grid.GridView
    {
        public LayoutView() { }
        public LayoutView(GridControl grid) : base(grid) { }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum ColumnSortOrder { None, Ascending, Descending }
}
