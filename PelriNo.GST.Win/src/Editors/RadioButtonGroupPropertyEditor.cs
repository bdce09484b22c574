/*
 * Edits a YearMonth property as a radio group that lists consecutive months, starting at the
 * current object's FromDate. CreateControlCore builds the group and fills it from the object's
 * ISelectYearMonth data. PopulateMonths rebuilds the list on demand and creates the control first
 * if it does not exist yet. Reading selects the item whose value matches the property and falls
 * back to the first item. A change made in the control is written back only when it did not come
 * from a read.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PelriNo.GST.BO;

namespace PelriNo.GST.Win.Editors {
    [PropertyEditor(typeof(YearMonth), true)]
    public class
        RadioButtonGroupPropertyEditor : PropertyEditor,
            IMonthsRadioGroupPropertyEditor {

        public RadioButtonGroupPropertyEditor(Type objectType,
            IModelMemberViewItem model) : base(objectType, model) { }

        public new RadioGroup Control => (RadioGroup)base.Control;

        private void Rdg_EditValueChanged(object sender, EventArgs e) {
            // IsValueReading is true while ReadValueCore sets SelectedIndex, so those changes are
            // not written back; IsModified limits the write to edits made in the control.
            if (!IsValueReading && Control.IsModified) {
                WriteValue();
                OnControlValueChanged();
            }
        }

        protected override object CreateControlCore() {
            var rdg = new RadioGroup();
            rdg.Properties.AllowFocused = false;
            // Items are filled before the handler is attached, so setting EditValue while
            // populating cannot trigger a write-back.
            PopulateMonthsCore(rdg);
            rdg.EditValueChanged += Rdg_EditValueChanged;
            return rdg;
        }

        protected override void ReadValueCore() {
            if (Control != null) {
                // A null property value selects the first month.
                if (PropertyValue == null)
                    Control.SelectedIndex = 0;
                else {
                    var ind =
                        Control.Properties.Items.GetItemIndexByValue(PropertyValue);
                    if (ind >= 0) {
                        Control.SelectedIndex = ind;
                    }
                    else
                        Control.SelectedIndex = 0;
                }
            }
        }

        protected override object GetControlValueCore() => Control.EditValue;

        public void PopulateMonths() {
            if (Control == null)
                CreateControl();
            PopulateMonthsCore(Control);
        }

        void PopulateMonthsCore(RadioGroup editor) {
            // Without a current object, or with one that is not ISelectYearMonth, the existing
            // items stay unchanged.
            if (CurrentObject == null)
                return;

            if (!(CurrentObject is ISelectYearMonth tax))
                return;

            editor.Properties.Items.Clear();
            // The items are already cleared at this point, so this exception leaves the group
            // empty.
            if (tax.FromDate == DateTime.MinValue)
                throw new Exception("Invalid date range");
            bool stop = false;
            // Example: FromDate 2023-11-15 and Month 3 give the bound 2024-02-15, which yields Nov
            // 2023, Dec 2023 and Jan 2024. A Month of zero or less adds no items.
            for (var d = tax.FromDate;
                 d < tax.FromDate.AddMonths(tax.Month) && !stop;) {
                var item = new YearMonth(d.Year, d.Month);
                editor.Properties.Items.Add(
                    new RadioGroupItem {
                        Value = item, Description = item.ToString()
                    });
                if (item.Year == tax.MonthSelection.Year &&
                    item.Month == tax.MonthSelection.Month)
                    editor.EditValue = item;

                // December 9999 is the last month a DateTime can hold, so the loop stops there
                // instead of calling AddMonths past DateTime.MaxValue, which would throw.
                if (item.Year == 9999 && item.Month == 12) {
                    stop = true;
                }
                else {
                    d = d.AddMonths(1);
                }
            }

            // Whenever any month was added, this leaves the first one selected.
            if (editor.Properties.Items.Count > 0)
                editor.SelectedIndex = 0;
        }
    }
}
