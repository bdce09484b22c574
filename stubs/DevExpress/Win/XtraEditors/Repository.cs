// Stand-in for the vendor's editor settings (DevExpress.XtraEditors.Repository): the repository items
// that hold an editor's settings (Properties) and serve as in-place editors of grid and tree columns.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly;
        public string Name { get; set; }
        /// <summary>
        /// Of the setters in this stub, only ReadOnly raises Changed on its own, and CheckEdit's
        /// Caption does so through RaiseChanged. In the library, most property changes of a
        /// repository item raise a change notification.
        /// </summary>
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool AutoHeight { get; set; } = true;
        public bool AllowFocused { get; set; } = true;
        public DefaultBoolean AllowNullInput { get; set; }
        public string NullText { get; set; } = "";
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public object Tag { get; set; }

        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;
        internal event EventHandler Changed;
        internal void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The text an editor or a grid cell shows for a value.</summary>
        public virtual string GetDisplayText(object value)
        {
            string text = value == null || value == DBNull.Value ? NullText : DisplayFormat.GetDisplayText(value);
            if (CustomDisplayText == null) return text;
            var e = new CustomDisplayTextEventArgs(value, text);
            CustomDisplayText(this, e);
            return e.DisplayText;
        }

        internal bool RaiseEditValueChanging(object sender, object oldValue, object newValue)
        {
            if (EditValueChanging == null) return true;
            var e = new ChangingEventArgs(oldValue, newValue);
            EditValueChanging(sender, e);
            return !e.Cancel;
        }
        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, so a ReadOnly change made during
        /// initialization raises Changed at once. The library holds change notifications back until
        /// EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
        public int MaxLength { get; set; }
        public char PasswordChar { get; set; }
        public System.Windows.Forms.CharacterCasing CharacterCasing { get; set; }
        public event SpinEventHandler Spin;
        public override string GetDisplayText(object value)
        {
            if (Mask.UseMaskAsDisplayFormat && !string.IsNullOrEmpty(Mask.EditMask) && string.IsNullOrEmpty(DisplayFormat.FormatString)
                && value is IFormattable f && (Mask.MaskType == MaskType.Numeric || Mask.MaskType == MaskType.DateTime || Mask.MaskType == MaskType.DateTimeAdvancingCaret))
                return f.ToString(Mask.EditMask, null);
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    /// <summary>A button editor's settings; it starts with one (ellipsis) button.</summary>
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.AddDefault(new EditorButton(ButtonPredefines.Ellipsis)); }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event System.Windows.Forms.MouseEventHandler MouseUp;
        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
        internal void RaiseMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) => MouseUp?.Invoke(sender, e);
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
    }

    public class RepositoryItemCalcEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemDateEdit()
        {
            DisplayFormat.FormatType = FormatType.DateTime; DisplayFormat.FormatString = "d";
            Buttons[0].Kind = ButtonPredefines.Combo;
        }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        public RepositoryItemButtonEdit VistaTimeProperties { get; } = new RepositoryItemButtonEdit();
        public VistaCalendarViewStyle VistaCalendarViewStyle { get; set; }
        public DateTime MinValue { get; set; }
        public DateTime MaxValue { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Buttons[0].Kind = ButtonPredefines.Combo; }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    /// <summary>
    /// When ValueMember is set, this stub shows the value itself, formatted. The library's lookup
    /// instead finds the DataSource row whose ValueMember field equals the value and shows that
    /// row's DisplayMember field.
    /// </summary>
    public class RepositoryItemLookUpEditBase : RepositoryItemButtonEdit
    {
        public RepositoryItemLookUpEditBase() { Buttons[0].Kind = ButtonPredefines.Combo; }
        public object DataSource { get; set; }
        public string DisplayMember { get; set; } = "";
        public string ValueMember { get; set; } = "";
        public int DropDownRows { get; set; } = 7;

        /// <summary>An object value (with no ValueMember) shows its DisplayMember.</summary>
        public override string GetDisplayText(object value) =>
            base.GetDisplayText(value == null || string.IsNullOrEmpty(DisplayMember) || !string.IsNullOrEmpty(ValueMember) ? value : TypeDescriptor.GetProperties(value)[DisplayMember]?.GetValue(value));
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public bool ShowHeader { get; set; } = true;
        public bool ShowFooter { get; set; } = true;
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>The grid view the drop-down searches in.</summary>
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "";
        public string Caption { get => caption; set { caption = value ?? ""; RaiseChanged(); } }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get; set; }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public event OpenLinkEventHandler OpenLink;
        internal void RaiseOpenLink(object sender, OpenLinkEventArgs e) => OpenLink?.Invoke(sender, e);
    }

    public class RepositoryItemMRUEdit : RepositoryItemComboBox { }

    /// <summary>The repository items a grid or tree holds for its columns.</summary>
    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem i in items) Add(i); }
    }
}

namespace DevExpress.XtraEditors
{
    public enum VistaCalendarViewStyle { Default, MonthView, YearView, YearsGroupView, CenturyView }
    public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
}
