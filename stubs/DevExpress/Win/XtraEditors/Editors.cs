// Stand-in for the vendor's editors (DevExpress.XtraEditors): each editor is a thin subclass of the
// nearest Windows Forms control, with the value (EditValue) and settings (Properties) the program's
// forms and property editors use.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>What every editor has: a value, its settings and a change event.</summary>
    public interface BaseEdit
    {
        /// <summary>
        /// BaseEdit is an interface here, so editors share no control base class, unlike
        /// DevExpress, where BaseEdit is the class all editors derive from. Code that needs Control
        /// members must cast to the concrete editor type.
        /// </summary>
        object EditValue { get; set; }
        RepositoryItem Properties { get; }
        bool IsModified { get; set; }
        ControlBindingsCollection DataBindings { get; }
        event EventHandler EditValueChanged;
    }

    /// <summary>An editor that can take another repository item (of its kind) as its settings.</summary>
    internal interface IPropertiesHost
    {
        bool SetProperties(RepositoryItem item);
    }

    /// <summary>Shared value handling of the editors: the Changing/Changed events and read-only state.</summary>
    internal static class EditHelper
    {
        public static bool TryChange(Control edit, RepositoryItem properties, ChangingEventHandler changing, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue)) return false;
            var e = new ChangingEventArgs(oldValue, newValue);
            changing?.Invoke(edit, e);
            return !e.Cancel && properties.RaiseEditValueChanging(edit, oldValue, newValue);
        }
    }

    /// <summary>A text editor over a TextBox.</summary>
    public class TextEdit : TextBox, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        object editValue;
        bool setting;
        RepositoryItemTextEdit properties;
        public TextEdit() { Use(CreateProperties()); }
        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();
        public RepositoryItemTextEdit Properties => properties;
        void Use(RepositoryItemTextEdit item)
        {
            properties = item;
            item.Changed += (s, e) => { if (properties == item) base.ReadOnly = item.ReadOnly; };
            base.ReadOnly = item.ReadOnly;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item)
        {
            Use((RepositoryItemTextEdit)item);
            ShowText();
            return true;
        }
        RepositoryItem BaseEdit.Properties => Properties;
        /// <summary>
        /// StyleController is stored and never read by any editor here. In DevExpress it gives the
        /// editor its style controller's appearance and border settings.
        /// </summary>
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public virtual object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) { ShowText(); return; }
                object old = editValue;
                editValue = value;
                ShowText();
                OnEditValueChanged();
            }
        }
        public object OldEditValue { get; private set; }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        protected void ShowText()
        {
            setting = true;
            try { base.Text = Focused ? FormatValue(editValue, Properties.EditFormat) : Properties.GetDisplayText(editValue); }
            finally { setting = false; }
        }
        static string FormatValue(object value, FormatInfo format) =>
            string.IsNullOrEmpty(format.FormatString) ? Convert.ToString(value) : format.GetDisplayText(value);

        protected virtual void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (setting) return;
            object value = ParseText(Text);
            if (!EditHelper.TryChange(this, Properties, EditValueChanging, editValue, value)) return;
            OldEditValue = editValue;
            editValue = value;
            IsModified = true;
            OnEditValueChanged();
        }

        /// <summary>Turns typed text into a value of the current value's type where it can.</summary>
        protected virtual object ParseText(string text)
        {
            if (editValue == null || editValue is string) return text;
            try { return Convert.ChangeType(text, editValue.GetType()); } catch { return text; }
        }

        protected override void OnEnter(EventArgs e) { base.OnEnter(e); ShowText(); }
        protected override void OnLeave(EventArgs e) { base.OnLeave(e); ShowText(); }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (EnterMoveNextControl && e.KeyCode == Keys.Enter) Parent?.SelectNextControl(this, true, true, true, true);
        }

        public void BeginInit() { }
        public void EndInit() { ShowText(); }
    }

    /// <summary>Clicks of an editor's buttons: F4 or a double click presses the first button, and a right click lists them all.</summary>
    internal static class EditorButtons
    {
        public static void Attach(Control edit, Func<RepositoryItemButtonEdit> currentProperties, Action<EditorButton> click)
        {
            EditorButton First() => currentProperties().Buttons.FirstOrDefault(b => b.Visible && b.Enabled);
            edit.KeyDown += (s, e) => { if (e.KeyCode == Keys.F4 && First() != null) click(First()); };
            edit.DoubleClick += (s, e) => { if (First() != null) click(First()); };
            var menu = new ContextMenuStrip();
            menu.Opening += (s, e) =>
            {
                menu.Items.Clear();
                foreach (EditorButton b in currentProperties().Buttons.Where(b => b.Visible))
                {
                    EditorButton button = b;
                    string text = !string.IsNullOrEmpty(b.Caption) ? b.Caption : !string.IsNullOrEmpty(b.ToolTip) ? b.ToolTip : b.Kind.ToString();
                    menu.Items.Add(new ToolStripMenuItem(text, null, (o, a) => click(button)) { Enabled = b.Enabled });
                }
                e.Cancel = menu.Items.Count == 0;
            };
            edit.ContextMenuStrip = menu;
        }
    }

    /// <summary>A text editor with buttons (see EditorButtons for how they are pressed).</summary>
    public class ButtonEdit : TextEdit
    {
        public ButtonEdit() { EditorButtons.Attach(this, () => Properties, b => OnClickButton(new Drawing.EditorButtonObjectInfoArgs(b))); }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
        public event ButtonPressedEventHandler ButtonClick;
        protected virtual void OnClickButton(Drawing.EditorButtonObjectInfoArgs buttonInfo)
        {
            Properties.RaiseButtonClick(this, buttonInfo.Button);
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(buttonInfo.Button));
        }
        public void PerformClick(EditorButton button) { if (button != null && button.Enabled) OnClickButton(new Drawing.EditorButtonObjectInfoArgs(button)); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); Properties.RaiseMouseUp(this, e); }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();
    }

    public class CalcEdit : ButtonEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemCalcEdit();
        public new RepositoryItemCalcEdit Properties => (RepositoryItemCalcEdit)base.Properties;
        public decimal Value { get => Convert.ToDecimal(EditValue ?? 0m); set => EditValue = value; }
        protected override object ParseText(string text) => decimal.TryParse(text, out decimal d) ? d : 0m;
    }

    public class HyperLinkEdit : ButtonEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemHyperLinkEdit();
        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;
        public event OpenLinkEventHandler OpenLink;
        /// <summary>
        /// A double click only raises OpenLink and starts nothing, unlike DevExpress, which opens
        /// the link itself unless a handler marks the event handled.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            var args = new OpenLinkEventArgs(EditValue);
            Properties.RaiseOpenLink(this, args);
            OpenLink?.Invoke(this, args);
        }
    }

    /// <summary>A number editor over a NumericUpDown.</summary>
    public class SpinEdit : NumericUpDown, BaseEdit, IPropertiesHost
    {
        bool setting;
        RepositoryItemSpinEdit properties;
        public SpinEdit()
        {
            Maximum = decimal.MaxValue; Minimum = decimal.MinValue; DecimalPlaces = 2; ThousandsSeparator = true;
            Use(new RepositoryItemSpinEdit());
        }
        public RepositoryItemSpinEdit Properties => properties;
        void Use(RepositoryItemSpinEdit item)
        {
            properties = item;
            item.Changed += (s, e) => { if (properties == item) ReadOnly = item.ReadOnly; };
            ReadOnly = item.ReadOnly;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemSpinEdit)item); return true; }
        RepositoryItem BaseEdit.Properties => Properties;
        public object StyleController { get; set; }
        /// <summary>
        /// EnterMoveNextControl is stored but not acted on, here and in CheckEdit, DateEdit,
        /// ComboBoxEdit, LookUpEdit and RadioGroup; only TextEdit and its subclasses move focus on
        /// Enter. In DevExpress every editor honours the setting.
        /// </summary>
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public object EditValue
        {
            get => Value;
            set
            {
                decimal d = value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value);
                setting = true;
                try { Value = Math.Max(Minimum, Math.Min(Maximum, d)); } finally { setting = false; }
                // EditValueChanged is raised on every set, even when the value stays the same,
                // unlike DevExpress editors, which raise it only when the value changes.
                OnEditValueChanged();
            }
        }
        public event EventHandler EditValueChanged;
        /// <summary>
        /// This event is declared but never raised, as in ComboBoxEdit, so handlers cannot cancel a
        /// change here. DevExpress raises EditValueChanging before the value changes.
        /// </summary>
        public event ChangingEventHandler EditValueChanging;
        void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (setting) return;
            IsModified = true;
            OnEditValueChanged();
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Limits, increment and decimal places are read from Properties only once, when the
            // control is created, so later changes to Properties are not applied. In DevExpress
            // such changes take effect at once.
            if (Properties.MaxValue != 0 || Properties.MinValue != 0) { Minimum = Properties.MinValue; Maximum = Properties.MaxValue; }
            Increment = Properties.Increment;
            string mask = Properties.Mask.EditMask ?? "";
            if (!Properties.IsFloatValue || mask == "d" || mask == "D") DecimalPlaces = 0;
            else if (mask.Length > 1 && "nNfF".IndexOf(mask[0]) >= 0 && int.TryParse(mask.Substring(1), out int places)) DecimalPlaces = places;
            // a mask of digit placeholders ("0000", as a year) shows whole numbers with no separator
            if (mask.Length > 0 && mask.Trim('0', '#').Length == 0) { DecimalPlaces = 0; ThousandsSeparator = false; }
        }
    }

    /// <summary>A check box editor over a CheckBox.</summary>
    public class CheckEdit : CheckBox, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        RepositoryItemCheckEdit properties;
        public CheckEdit() { Use(new RepositoryItemCheckEdit()); }
        public RepositoryItemCheckEdit Properties => properties;
        void Use(RepositoryItemCheckEdit item)
        {
            properties = item;
            item.Changed += (s, e) =>
            {
                if (properties != item) return;
                AutoCheck = !item.ReadOnly;
                if (!string.IsNullOrEmpty(item.Caption)) Text = item.Caption;
            };
            AutoCheck = !item.ReadOnly;
            if (!string.IsNullOrEmpty(item.Caption)) Text = item.Caption;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemCheckEdit)item); return true; }
        RepositoryItem BaseEdit.Properties => Properties;
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public object EditValue
        {
            get => Checked;
            set => Checked = value is bool b ? b : value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }
        public event EventHandler EditValueChanged;
        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            IsModified = true;
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        public void BeginInit() { }
        public void EndInit() { if (!string.IsNullOrEmpty(Properties.Caption)) Text = Properties.Caption; }
    }

    /// <summary>A date editor over a DateTimePicker; an empty value shows unchecked.</summary>
    public class DateEdit : DateTimePicker, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        bool setting;
        object editValue;
        RepositoryItemDateEdit properties;
        public DateEdit()
        {
            Format = DateTimePickerFormat.Short; ShowCheckBox = true; Checked = false;
            Use(new RepositoryItemDateEdit());
        }
        public RepositoryItemDateEdit Properties => properties;
        void Use(RepositoryItemDateEdit item)
        {
            properties = item;
            item.Changed += (s, e) => { if (properties == item) Enabled = !item.ReadOnly; };
            // ReadOnly disables the whole control, as in ComboBoxEdit, LookUpEdit and RadioGroup,
            // so a read-only value cannot be focused or copied. In DevExpress a read-only editor
            // stays enabled and only refuses edits.
            Enabled = !item.ReadOnly;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemDateEdit)item); return true; }
        RepositoryItem BaseEdit.Properties => Properties;
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public DateTime DateTime { get => editValue is DateTime d ? d : DateTime.MinValue; set => EditValue = value; }
        public object EditValue
        {
            get => editValue;
            set
            {
                object old = editValue;
                editValue = value is DateTime || value == null ? value : value == DBNull.Value ? null : (object)Convert.ToDateTime(value);
                setting = true;
                try
                {
                    if (editValue is DateTime d && d >= MinDate && d <= MaxDate) { Value = d; Checked = true; }
                    else Checked = false;
                }
                finally { setting = false; }
                if (!Equals(old, editValue)) OnEditValueChanged();
            }
        }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (setting) return;
            object value = Checked ? (object)Value.Date : null;
            if (!EditHelper.TryChange(this, Properties, EditValueChanging, editValue, value)) return;
            editValue = value;
            IsModified = true;
            OnEditValueChanged();
        }
        /// <summary>Mono's picker tells no change when its check box is ticked or cleared (by mouse or key): ticking gives the date shown, clearing none.</summary>
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); OnCheckedChanged(); }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); OnCheckedChanged(); }
        void OnCheckedChanged() { if (Checked != (editValue is DateTime d && d >= MinDate && d <= MaxDate)) OnValueChanged(EventArgs.Empty); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A list editor over a ComboBox.</summary>
    public class ComboBoxEdit : ComboBox, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        RepositoryItemComboBox properties;
        public ComboBoxEdit() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); Use(CreateProperties()); }
        protected virtual RepositoryItemComboBox CreateProperties() => new RepositoryItemComboBox();
        public RepositoryItemComboBox Properties => properties;
        void Use(RepositoryItemComboBox item)
        {
            properties = item;
            item.Changed += (s, e) => { if (properties == item) Enabled = !item.ReadOnly; };
            Enabled = !item.ReadOnly;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemComboBox)item); Fill(); return true; }
        public BorderStyles BorderStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;

        /// <summary>A button pressed: the first is the drop-down (opening the list), the others come from the right-click list.</summary>
        protected virtual void OnClickButton(Drawing.EditorButtonObjectInfoArgs buttonInfo)
        {
            Properties.RaiseButtonClick(this, buttonInfo.Button);
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(buttonInfo.Button));
        }
        RepositoryItem BaseEdit.Properties => Properties;
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        bool setting;
        public virtual object EditValue
        {
            get => SelectedItem ?? (string.IsNullOrEmpty(Text) ? null : Text);
            set
            {
                setting = true;
                try
                {
                    Fill();
                    SelectedItem = value;
                    if (value != null && SelectedItem == null) Text = value.ToString();
                }
                finally { setting = false; }
                // As in SpinEdit, EditValueChanged is raised even when the same value is set
                // again, unlike DevExpress.
                OnEditValueChanged();
            }
        }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        protected void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void Fill()
        {
            if (Items.Cast<object>().SequenceEqual(Properties.Items)) return;
            Items.Clear();
            foreach (object item in Properties.Items) Items.Add(item);
        }
        protected override void OnDropDown(EventArgs e)
        {
            if (Properties.Buttons.Count > 0) OnClickButton(new Drawing.EditorButtonObjectInfoArgs(Properties.Buttons[0]));
            Fill();
            base.OnDropDown(e);
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (setting) return;
            IsModified = true;
            OnEditValueChanged();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (setting || SelectedIndex >= 0) return;
            IsModified = true;
            OnEditValueChanged();
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Properties.MaxLength > 0) MaxLength = Properties.MaxLength;
            EditorButtons.Attach(this, () => Properties, b => { if (b.Index > 0) OnClickButton(new Drawing.EditorButtonObjectInfoArgs(b)); else DroppedDown = true; });
        }
        public void BeginInit() { }
        public void EndInit() { Fill(); }
    }

    public class MRUEdit : ComboBoxEdit
    {
        protected override RepositoryItemComboBox CreateProperties() => new RepositoryItemMRUEdit();
        public new RepositoryItemMRUEdit Properties => (RepositoryItemMRUEdit)base.Properties;
    }

    /// <summary>A lookup editor over a ComboBox bound to Properties.DataSource (DisplayMember/ValueMember).</summary>
    public class LookUpEdit : ComboBox, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        object editValue;
        bool setting;
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Use(CreateProperties());
        }
        void Use(RepositoryItemLookUpEditBase item)
        {
            PropertiesBase = item;
            item.Changed += (s, e) => { if (PropertiesBase == item) Enabled = !item.ReadOnly; };
            Enabled = !item.ReadOnly;
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemLookUpEditBase)item); boundSource = null; Bind(); return true; }
        protected virtual RepositoryItemLookUpEditBase CreateProperties() => new RepositoryItemLookUpEdit();
        public RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)PropertiesBase;
        protected RepositoryItemLookUpEditBase PropertiesBase { get; private set; }
        RepositoryItem BaseEdit.Properties => PropertiesBase;
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        object boundSource;

        void Bind()
        {
            if (ReferenceEquals(boundSource, PropertiesBase.DataSource) && boundSource != null) return;
            boundSource = PropertiesBase.DataSource;
            setting = true;
            try
            {
                DataSource = null;
                if (boundSource == null) return;
                DisplayMember = PropertiesBase.DisplayMember;
                ValueMember = PropertiesBase.ValueMember;
                DataSource = boundSource is IList || boundSource is IListSource ? boundSource : ((IEnumerable)boundSource).Cast<object>().ToList();
                ShowValue();
            }
            finally { setting = false; }
        }
        void ShowValue()
        {
            if (DataSource == null) return;
            setting = true;
            try
            {
                if (editValue == null) SelectedIndex = -1;
                else if (!string.IsNullOrEmpty(ValueMember)) SelectedValue = editValue;
                else SelectedItem = editValue;
            }
            catch (Exception) { SelectedIndex = -1; }
            finally { setting = false; }
        }
        public object EditValue
        {
            get => editValue;
            set
            {
                object old = editValue;
                OldEditValue = old;
                editValue = value == DBNull.Value ? null : value;
                Bind();
                ShowValue();
                if (!Equals(old, editValue)) OnEditValueChanged();
            }
        }
        /// <summary>The value before the last change.</summary>
        public object OldEditValue { get; private set; }
        /// <summary>The data row of the current value.</summary>
        public object GetSelectedDataRow() => SelectedItem;
        public object GetColumnValue(string fieldName)
        {
            object row = SelectedItem;
            return row == null ? null : TypeDescriptor.GetProperties(row)[fieldName]?.GetValue(row);
        }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        void OnEditValueChanged()
        {
            PropertiesBase.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnDropDown(EventArgs e) { Bind(); base.OnDropDown(e); }
        protected override void OnCreateControl() { base.OnCreateControl(); Bind(); }
        /// <summary>A new binding context (raised again inside, for the parent's) puts the list on its first row: the editor's own value is shown again, none written.</summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            bool was = setting;
            setting = true;
            try { base.OnBindingContextChanged(e); } finally { setting = was; }
            if (!was) ShowValue();
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (setting || DataSource == null) return;
            object value = string.IsNullOrEmpty(ValueMember) ? SelectedItem : SelectedValue;
            if (!EditHelper.TryChange(this, PropertiesBase, EditValueChanging, editValue, value)) { ShowValue(); return; }
            OldEditValue = editValue;
            editValue = value;
            IsModified = true;
            OnEditValueChanged();
        }
        public void BeginInit() { }
        public void EndInit() { Bind(); }
    }

    /// <summary>A choice of values shown as radio buttons on a panel.</summary>
    public class RadioGroup : Panel, BaseEdit, ISupportInitialize, IPropertiesHost
    {
        object editValue;
        bool building;
        RepositoryItemRadioGroup properties;
        public RadioGroup() { Use(new RepositoryItemRadioGroup()); }
        public RepositoryItemRadioGroup Properties => properties;
        void Use(RepositoryItemRadioGroup item)
        {
            properties = item;
            item.Items.CollectionChanged += (s, e) => { if (properties == item) Build(); };
            item.Changed += (s, e) => { if (properties == item) foreach (Control c in Controls) c.Enabled = !item.ReadOnly; };
        }
        bool IPropertiesHost.SetProperties(RepositoryItem item) { Use((RepositoryItemRadioGroup)item); Build(); return true; }
        RepositoryItem BaseEdit.Properties => Properties;
        public object StyleController { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public object EditValue
        {
            get => editValue;
            set
            {
                object old = editValue;
                editValue = value;
                Check();
                if (!Equals(old, value)) OnEditValueChanged();
            }
        }
        public int SelectedIndex
        {
            get => Properties.Items.GetItemIndexByValue(editValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null;
        }
        public event EventHandler EditValueChanged;
        public event EventHandler SelectedIndexChanged;
        void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>One radio button a choice, in equal columns (or Properties.Columns of them).</summary>
        void Build()
        {
            building = true;
            Controls.Clear();
            int count = Math.Max(1, Properties.Columns > 0 ? Properties.Columns : Properties.Items.Count);
            int width = Math.Max(40, (ClientSize.Width - 4) / count), index = 0;
            foreach (RadioGroupItem item in Properties.Items)
            {
                var button = new RadioButton
                {
                    Text = item.Description, Tag = item, Width = width - 4, Height = 22, Enabled = item.Enabled && !Properties.ReadOnly,
                    Location = new Point(2 + index % count * width, 2 + index / count * 22),
                };
                index++;
                button.CheckedChanged += (s, e) =>
                {
                    if (building || !button.Checked) return;
                    object old = editValue;
                    editValue = ((RadioGroupItem)button.Tag).Value;
                    IsModified = true;
                    if (!Equals(old, editValue)) OnEditValueChanged();
                };
                Controls.Add(button);
            }
            building = false;
            Check();
        }
        void Check()
        {
            building = true;
            foreach (RadioButton b in Controls.OfType<RadioButton>()) b.Checked = Equals(((RadioGroupItem)b.Tag).Value, editValue);
            building = false;
        }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (Properties.Items.Count > 0) Build(); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A label over a Label.</summary>
    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public object StyleController { get; set; }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Appearance is applied only once, when the control is created; BackColor and
            // TextOptions are never applied. DevExpress applies appearance changes at any time.
            if (Appearance.Options.UseForeColor || !Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (Appearance.Font != null) Font = Appearance.Font;
        }
    }

    public class SimpleButton : Button
    {
        public object StyleController { get; set; }
        /// <summary>
        /// Appearance is stored but never applied to the button, unlike DevExpress, where it sets
        /// the button's colours and font.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// BorderStyle is stored but no border is drawn from it, unlike DevExpress, where it sets
        /// the panel's border.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraForm : Form { }
    public class XtraUserControl : UserControl { }

    /// <summary>Message boxes, shown as Windows Forms message boxes.</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
    }
}
