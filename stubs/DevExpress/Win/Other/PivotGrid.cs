// Stand-in for the vendor's pivot grid (DevExpress.XtraPivotGrid): PivotGridControl is a DataGridView
// that shows its rows grouped by the row-area fields with the data-area fields summed, as the
// program's pivot inquiries set it up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
    public enum PivotSortMode { Default, Value, DisplayText, Custom, None }

    public class PivotGridField
    {
        public PivotGridField() { }
        public PivotGridField(string fieldName, PivotArea area) { FieldName = fieldName; Area = area; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public PivotArea Area { get; set; }
        public int AreaIndex { get; set; }
        public PivotSortMode SortMode { get; set; }
        public bool Visible { get; set; } = true;
        public override string ToString() => string.IsNullOrEmpty(Caption) ? FieldName : Caption;
    }

    public class PivotGridFieldCollection : Collection<PivotGridField>
    {
        public PivotGridField this[string name] => this.FirstOrDefault(f => f.FieldName == name || f.Name == name);
        public PivotGridField Add(string fieldName, PivotArea area) { var f = new PivotGridField(fieldName, area); Add(f); return f; }
    }

    /// <summary>
    /// Build never reads these options, so no grand-total row or column is ever shown here, whereas
    /// the vendor's pivot grid shows both grand totals by default; the header flags have no effect
    /// either.
    /// </summary>
    public class PivotGridOptionsView
    {
        public bool ShowColumnGrandTotals { get; set; } = true;
        public bool ShowRowGrandTotals { get; set; } = true;
        public bool ShowDataHeaders { get; set; } = true;
        public bool ShowFilterHeaders { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowRowHeaders { get; set; } = true;
    }

    public class PivotGridCustomFieldSortEventArgs : EventArgs
    {
        readonly IList rows;
        internal PivotGridCustomFieldSortEventArgs(IList rows, PivotGridField field, int row1, int row2) { this.rows = rows; Field = field; ListSourceRowIndex1 = row1; ListSourceRowIndex2 = row2; }
        public PivotGridField Field { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public object Value1 => GetListSourceColumnValue(ListSourceRowIndex1, Field.FieldName);
        public object Value2 => GetListSourceColumnValue(ListSourceRowIndex2, Field.FieldName);
        public int Result { get; set; }
        public bool Handled { get; set; }
        public object GetListSourceColumnValue(int listSourceRowIndex, string fieldName) => PivotGridControl.Value(rows[listSourceRowIndex], fieldName);
    }
    public delegate void PivotGridCustomFieldSortEventHandler(object sender, PivotGridCustomFieldSortEventArgs e);

    /// <summary>The rows behind the pivot.</summary>
    public class PivotDrillDownDataSource
    {
        readonly IList rows;
        internal PivotDrillDownDataSource(IList rows) { this.rows = rows; }
        public int RowCount => rows.Count;
        public object GetValue(int rowIndex, string fieldName) => PivotGridControl.Value(rows[rowIndex], fieldName);
    }

    public class PivotFieldValueEventArgs : EventArgs
    {
        internal PivotFieldValueEventArgs(PivotGridField field, object value, bool isColumn) { Field = field; Value = value; IsColumn = isColumn; }
        public PivotGridField Field { get; }
        public object Value { get; }
        public bool IsColumn { get; }
    }

    public class PivotGridHitInfo
    {
        public PivotFieldValueEventArgs ValueInfo { get; internal set; }
    }

    /// <summary>A pivot over a DataGridView: one row per combination of row-area values, one column per row-area and data-area field.</summary>
    public class PivotGridControl : DataGridView
    {
        object dataSource;
        IList rows = new object[0];

        public PivotGridControl()
        {
            ReadOnly = true; AllowUserToAddRows = false; AutoGenerateColumns = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        }

        public PivotGridFieldCollection Fields { get; } = new PivotGridFieldCollection();
        public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();
        public event PivotGridCustomFieldSortEventHandler CustomFieldSort;

        public new object DataSource
        {
            get => dataSource;
            set { dataSource = value; RefreshData(); }
        }

        internal static object Value(object row, string fieldName) =>
            row == null || string.IsNullOrEmpty(fieldName) ? null : TypeDescriptor.GetProperties(row).Find(fieldName, false)?.GetValue(row);

        public void RefreshData()
        {
            object source = dataSource is IListSource ls ? ls.GetList() : dataSource;
            rows = (source as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            if (Fields.Count == 0 && rows.Count > 0)
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(rows[0]))
                    if (p.IsBrowsable) Fields.Add(p.Name, IsNumber(p.PropertyType) ? PivotArea.DataArea : PivotArea.RowArea);
            Build();
        }

        static bool IsNumber(Type t) { t = Nullable.GetUnderlyingType(t) ?? t; return t == typeof(decimal) || t == typeof(double) || t == typeof(int) || t == typeof(long) || t == typeof(float); }

        int Compare(PivotGridField field, int a, int b)
        {
            if (field.SortMode == PivotSortMode.Custom && CustomFieldSort != null)
            {
                var e = new PivotGridCustomFieldSortEventArgs(rows, field, a, b);
                CustomFieldSort(this, e);
                if (e.Handled) return e.Result;
            }
            return Comparer.Default.Compare(Value(rows[a], field.FieldName), Value(rows[b], field.FieldName));
        }

        void Build()
        {
            Rows.Clear();
            Columns.Clear();
            // Column-area fields become ordinary leading grid columns placed after the row-area
            // ones. In the vendor's grid, their values are spread across the top instead.
            // Filter-area fields and fields with Visible false get no column at all.
            List<PivotGridField> keys = Fields.Where(f => f.Visible && (f.Area == PivotArea.RowArea || f.Area == PivotArea.ColumnArea)).OrderBy(f => f.Area).ThenBy(f => f.AreaIndex).ToList();
            // Every data-area field is summed per group, and there is no other summary type to
            // choose. ToDecimal counts null, DBNull and non-numeric text as zero, so values 5,
            // null and "x" in one group give 5.
            List<PivotGridField> data = Fields.Where(f => f.Visible && f.Area == PivotArea.DataArea).OrderBy(f => f.AreaIndex).ToList();
            foreach (PivotGridField f in keys.Concat(data)) Columns.Add(f.FieldName, f.ToString()).ToString();
            for (int i = 0; i < keys.Count; i++) Columns[i].Tag = keys[i];
            var order = Enumerable.Range(0, rows.Count).ToList();
            order.Sort((a, b) =>
            {
                foreach (PivotGridField f in keys) { int c = Compare(f, a, b); if (c != 0) return c; }
                return 0;
            });
            foreach (var group in order.GroupBy(i => string.Join("\u0001", keys.Select(f => Convert.ToString(Value(rows[i], f.FieldName))))))
            {
                int first = group.First();
                var cells = keys.Select(f => Value(rows[first], f.FieldName))
                    .Concat(data.Select(f => (object)group.Sum(i => ToDecimal(Value(rows[i], f.FieldName))))).ToArray();
                Rows.Add(cells);
            }
        }

        static decimal ToDecimal(object v) { try { return v == null || v == DBNull.Value ? 0m : Convert.ToDecimal(v); } catch (FormatException) { return 0m; } }

        public PivotDrillDownDataSource CreateDrillDownDataSource() => new PivotDrillDownDataSource(rows);
        public void BestFit() => AutoResizeColumns();

        public PivotGridHitInfo CalcHitInfo(Point point)
        {
            HitTestInfo hit = HitTest(point.X, point.Y);
            var info = new PivotGridHitInfo();
            if (hit.RowIndex >= 0 && hit.ColumnIndex >= 0 && Columns[hit.ColumnIndex].Tag is PivotGridField field)
                info.ValueInfo = new PivotFieldValueEventArgs(field, Rows[hit.RowIndex].Cells[hit.ColumnIndex].Value, field.Area == PivotArea.ColumnArea);
            return info;
        }
    }
}
