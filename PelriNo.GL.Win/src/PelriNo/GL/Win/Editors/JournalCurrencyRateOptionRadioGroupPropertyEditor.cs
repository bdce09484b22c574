/*
 * An enum property editor, selected by the alias
 * "JournalCurrencyRateOptionRadioGroupPropertyEditor", that shows the values as a single-column
 * radio group. Any value named "NONE" is skipped. A selection is written to the property as soon
 * as it changes.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.ExpressApp.Utils;

namespace PelriNo.GL.Win.Editors
{
    [PropertyEditor(typeof(Enum), "JournalCurrencyRateOptionRadioGroupPropertyEditor", false)]
    public class JournalCurrencyRateOptionRadioGroupPropertyEditor : PropertyEditor
    {
        public JournalCurrencyRateOptionRadioGroupPropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
        }

        public new RadioGroup Control
        {
            get { return (RadioGroup)base.Control; }
        }

        /// <summary>
        /// The value written back is the selected item's enum value.
        /// </summary>
        protected override object GetControlValueCore()
        {
            return Control.EditValue;
        }

        protected override void ReadValueCore()
        {
            Control.EditValue = base.PropertyValue;
        }

        protected override object CreateControlCore()
        {
            RadioGroup radioGroup = new RadioGroup();
            // Enum.GetValues throws if the member's type is not an enum, so this editor only suits
            // enum properties.
            foreach (object value in Enum.GetValues(base.MemberInfo.MemberType))
            {
                // The comparison is exact and case-sensitive; "None" would still be listed.
                if (value.ToString().Equals("NONE"))
                {
                    continue;
                }

                // Each item stores the enum value itself, with the caption taken from the model's
                // display text for that value.
                radioGroup.Properties.Items.Add(new RadioGroupItem(value, CaptionHelper.GetDisplayText(value)));
            }
            radioGroup.Properties.Columns = 1;
            // Sets the starting selection. A value with no matching item, such as "NONE", leaves
            // nothing selected.
            radioGroup.EditValue = base.PropertyValue;
            radioGroup.EditValueChanged += new EventHandler(rdg_EditValueChanged);
            return radioGroup;
        }

        void rdg_EditValueChanged(object sender, EventArgs e)
        {
            // The change is reported first and then written straight to the property, without
            // waiting for focus to leave the control.
            OnControlValueChanged();
            this.WriteValueCore();
        }
    }
}
