// Stand-in for the vendor's Windows property and list editors (DevExpress.ExpressApp.Win.Editors):
// property editors that show a member of the current object in an Xtra editor, and list editors
// that show a list view's objects in a grid, as the program's own editors and controllers use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.ExpressApp.Win.Editors
{
    /// <summary>An in-place editor of a grid cell: the row object it edits.</summary>
    public interface IGridInplaceEdit
    {
        object GridEditingObject { get; set; }
    }

    public class RepositoryItemStringEdit : RepositoryItemTextEdit { }

    /// <summary>A yes/no choice as a combo box (the boolean property editor's control).</summary>
    /// <summary>The look-up editor control of a reference property.</summary>
    public class LookupEdit : ButtonEdit { }

    public class BoolComboBoxEdit : ComboBoxEdit
    {
        public BoolComboBoxEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties.Items.AddRange(new object[] { true, false });
        }
    }

    /// <summary>A property editor whose control is an Xtra editor: its settings come from CreateRepositoryItem and SetupRepositoryItem.</summary>
    public class DXPropertyEditor : PropertyEditor
    {
        public DXPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        public new Control Control => base.Control as Control;

        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();

        /// <summary>Applies the model's display format, edit mask and read-only state.</summary>
        protected virtual void SetupRepositoryItem(RepositoryItem item)
        {
            item.ReadOnly = !AllowEdit.ResultValue;
            if (!string.IsNullOrEmpty(DisplayFormat)) item.DisplayFormat.FormatString = DisplayFormat;
            if (!string.IsNullOrEmpty(EditMask) && item is RepositoryItemTextEdit text) text.Mask.EditMask = EditMask;
        }

        /// <summary>The editor for the repository item's kind.</summary>
        protected override object CreateControlCore() => EditorFor(CreateRepositoryItem());

        internal static Control EditorFor(RepositoryItem item)
        {
            switch (item)
            {
                case RepositoryItemCheckEdit _: return new CheckEdit();
                case RepositoryItemDateEdit _: return new DateEdit();
                case RepositoryItemSpinEdit _: return new SpinEdit();
                case RepositoryItemLookUpEditBase _: return new LookUpEdit();
                case RepositoryItemComboBox _: return new ComboBoxEdit();
                case RepositoryItemRadioGroup _: return new RadioGroup();
                case RepositoryItemCalcEdit _: return new CalcEdit();
                case RepositoryItemHyperLinkEdit _: return new HyperLinkEdit();
                case RepositoryItemButtonEdit _: return new ButtonEdit();
                case RepositoryItemMemoEdit _: return new MemoEdit { Height = 60 };
                default: return new TextEdit();
            }
        }

        protected override void OnControlCreated()
        {
            if (base.Control is BaseEdit edit)
            {
                RepositoryItem item = CreateRepositoryItem();
                if (!EditHost.SetProperties(edit, item)) item = edit.Properties;
                SetupRepositoryItem(item);
                edit.EditValueChanged += (s, e) => OnControlValueChanged();
                AllowEdit.ResultValueChanged += (s, e) => edit.Properties.ReadOnly = !AllowEdit.ResultValue;
            }
            base.OnControlCreated();
        }

        protected override void ReadValueCore()
        {
            if (base.Control is BaseEdit edit) edit.EditValue = PropertyValue;
        }

        /// <summary>The editor's value in the member's type.</summary>
        protected override object GetControlValueCore() =>
            base.Control is BaseEdit edit ? ConvertValue(edit.EditValue, MemberInfo?.MemberType) : base.GetControlValueCore();

        internal static object ConvertValue(object value, Type type)
        {
            if (type == null || value == null || type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s && s.Length == 0) return target == type && type.IsValueType ? Activator.CreateInstance(type) : null;
            try
            {
                if (target.IsEnum) return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
                return value is IConvertible ? Convert.ChangeType(value, target) : value;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return value;
            }
        }
    }

    /// <summary>Puts a property editor's repository item into its control, where the control takes that kind.</summary>
    internal static class EditHost
    {
        public static bool SetProperties(BaseEdit edit, RepositoryItem item)
        {
            if (edit.Properties == null || !edit.Properties.GetType().IsInstanceOfType(item)) return false;
            return edit is IPropertiesHost host && host.SetProperties(item);
        }
    }

    public class StringPropertyEditor : DXPropertyEditor
    {
        public StringPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemStringEdit();
    }

    public class BooleanPropertyEditor : DXPropertyEditor
    {
        public BooleanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override RepositoryItem CreateRepositoryItem()
        {
            var item = new RepositoryItemComboBox();
            item.Items.AddRange(new object[] { true, false });
            return item;
        }
        /// <summary>
        /// This stub always gives a true/false combo box; XAF's Windows boolean editor shows a
        /// check box unless the model sets captions for true and false.
        /// </summary>
        protected override object CreateControlCore() => new BoolComboBoxEdit();
    }

    /// <summary>The default editor of a member by its type: numbers, dates, enums (as radio buttons where the EnumRadioGroupPropertyEditor alias names them), references to other objects and text.</summary>
    internal class DefaultPropertyEditor : DXPropertyEditor, IComplexViewItem
    {
        IObjectSpace objectSpace;
        public DefaultPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public void Setup(IObjectSpace objectSpace, XafApplication application) { this.objectSpace = objectSpace; }

        Type MemberType => Nullable.GetUnderlyingType(MemberInfo?.MemberType ?? typeof(string)) ?? MemberInfo?.MemberType ?? typeof(string);

        protected override RepositoryItem CreateRepositoryItem()
        {
            Type type = MemberType;
            if (type == typeof(bool)) return new RepositoryItemCheckEdit();
            if (type == typeof(DateTime)) return new RepositoryItemDateEdit();
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float) || type == typeof(int) || type == typeof(long) || type == typeof(short))
                return new RepositoryItemSpinEdit { IsFloatValue = type == typeof(decimal) || type == typeof(double) || type == typeof(float) };
            if (type.IsEnum && Model?.PropertyEditorType == "EnumRadioGroupPropertyEditor")
            {
                var radio = new RepositoryItemRadioGroup();
                foreach (object value in Enum.GetValues(type).Cast<object>().Distinct()) radio.Items.Add(value, CaptionHelper.GetDisplayText(value));
                return radio;
            }
            if (type.IsEnum)
            {
                var combo = new RepositoryItemComboBox();
                combo.Items.AddRange(Enum.GetValues(type).Cast<object>().Distinct().ToArray());
                return combo;
            }
            if (type != typeof(string) && !type.IsValueType && objectSpace != null)
                return new RepositoryItemLookUpEdit { DataSource = objectSpace.GetObjects(type), NullText = "", DisplayMember = XafTypesInfo.Instance.FindTypeInfo(type).DefaultMember?.Name ?? "" };
            return new RepositoryItemTextEdit();
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            if (item is RepositoryItemComboBox && Control is ComboBoxEdit combo) combo.DropDownStyle = ComboBoxStyle.DropDownList;
            // An enum value shows its display name, as its caption in the model.
            if (item is RepositoryItemComboBox && MemberType.IsEnum && Control is ComboBoxEdit values) { values.FormattingEnabled = true; values.Format += (s, e) => e.Value = CaptionHelper.GetDisplayText(e.ListItem); }
        }

        /// <summary>A look-up whose member names a DataSourceProperty offers the objects that member (a path, public or not) of the current object gives.</summary>
        protected override void ReadValueCore()
        {
            string source = MemberInfo?.FindAttribute<DevExpress.Persistent.Base.DataSourcePropertyAttribute>()?.DataSourceProperty;
            if (source != null && Control is LookUpEdit edit)
                edit.Properties.DataSource = source.Split('.').Aggregate(CurrentObject, (o, name) =>
                    o?.GetType().GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(o));
            base.ReadValueCore();
        }
    }

    /// <summary>A list editor with columns from the list view's model, shown in a grid.</summary>
    public class WinColumnsListEditor : ColumnsListEditor
    {
        public WinColumnsListEditor(IModelListView model) : base(model) { }
        public GridControl Grid { get; protected set; }
    }

    /// <summary>The grid of a list view: one column per model column, the focused row as the focused object.</summary>
    public class GridListEditor : WinColumnsListEditor
    {
        object focusedObject;
        bool syncing;

        public GridListEditor(IModelListView model) : base(model) { }

        public GridView GridView { get; private set; }
        public event EventHandler FocusedObjectChanged;
        public event EventHandler DataSourceChanged;

        protected override object CreateControlsCore()
        {
            Grid = new GridControl { Dock = DockStyle.Fill };
            GridView = new GridView(Grid) { Name = "GridView" };
            // The grid is never editable in this stub; in XAF, a list view's AllowEdit setting in
            // the model turns on inline editing in the grid.
            GridView.OptionsBehavior.Editable = false;
            GridView.OptionsView.ColumnAutoWidth = true;
            ApplyModel();
            GridView.FocusedRowChanged += (s, e) => { if (!syncing) FocusedObject = GridView.GetRow(e.FocusedRowHandle); };
            GridView.SelectionChanged += (s, e) => OnSelectionChanged();
            Grid.DataSource = DataSource;
            return Grid;
        }

        /// <summary>Shows the model's visible columns in their order; the hidden ones are kept out of sight.</summary>
        public override void ApplyModel()
        {
            if (GridView == null) return;
            GridView.Columns.Clear();
            int index = 0;
            foreach (ColumnWrapper column in Columns.Where(c => c.Model.MemberInfo == null || !c.Model.MemberInfo.IsList))
            {
                GridColumn gridColumn = GridView.Columns.AddField(column.PropertyName);
                gridColumn.Caption = column.Caption;
                gridColumn.Name = column.Id;
                gridColumn.VisibleIndex = index++;
                if (!string.IsNullOrEmpty(column.Model.DisplayFormat)) gridColumn.DisplayFormat.FormatString = column.Model.DisplayFormat;
                // A reference shows by its class's default member, as in its look-up.
                string display = column.Model.MemberInfo?.MemberTypeInfo?.DefaultMember?.Name;
                if (display != null) gridColumn.ColumnEdit = new RepositoryItemLookUpEdit { DisplayMember = display };
                // An enum value shows its display name, as in its editor.
                else if (column.Model.MemberInfo != null && (Nullable.GetUnderlyingType(column.Model.MemberInfo.MemberType) ?? column.Model.MemberInfo.MemberType).IsEnum)
                {
                    var names = new RepositoryItemComboBox();
                    names.CustomDisplayText += (s, e) => { if (e.Value != null) e.DisplayText = CaptionHelper.GetDisplayText(e.Value); };
                    gridColumn.ColumnEdit = names;
                }
            }
            foreach (IModelColumn column in Model.Columns.Where(c => c.Index < 0 && (c.MemberInfo == null || !c.MemberInfo.IsList)))
            {
                GridColumn gridColumn = GridView.Columns.AddField(column.PropertyName);
                gridColumn.Caption = column.Caption;
                gridColumn.Name = column.Id;
                gridColumn.Visible = false;
            }
        }

        /// <summary>Keeps the grid's column captions and order in the model.</summary>
        public override void SaveModel()
        {
            if (GridView == null || Model == null) return;
            foreach (GridColumn gridColumn in GridView.Columns)
            {
                IModelColumn column = Model.Columns[gridColumn.Name] ?? Model.Columns[gridColumn.FieldName];
                if (column == null) continue;
                column.Caption = gridColumn.Caption;
                column.Index = gridColumn.Visible ? gridColumn.VisibleIndex : -1;
            }
        }

        public override object FocusedObject
        {
            get => focusedObject;
            set
            {
                if (ReferenceEquals(focusedObject, value)) return;
                focusedObject = value;
                if (GridView != null && !syncing && value != null)
                {
                    syncing = true;
                    try
                    {
                        for (int row = 0; row < GridView.RowCount; row++)
                            if (ReferenceEquals(GridView.GetRow(row), value)) { GridView.FocusedRowHandle = row; break; }
                    }
                    finally { syncing = false; }
                }
                FocusedObjectChanged?.Invoke(this, EventArgs.Empty);
                OnSelectionChanged();
            }
        }

        public override IList GetSelectedObjects()
        {
            if (GridView == null) return base.GetSelectedObjects();
            var rows = GridView.GetSelectedRows().Select(h => GridView.GetRow(h)).Where(o => o != null).ToList();
            if (rows.Count == 0 && focusedObject != null) rows.Add(focusedObject);
            return rows;
        }

        /// <summary>Shows the list view's current list again.</summary>
        public override void Refresh()
        {
            if (Grid == null) return;
            if (!ReferenceEquals(Grid.DataSource, DataSource)) { Grid.DataSource = DataSource; DataSourceChanged?.Invoke(this, EventArgs.Empty); }
            else GridView.RefreshData();
        }
    }
}
