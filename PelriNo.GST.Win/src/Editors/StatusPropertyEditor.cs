/*
 * Shows a bool property marked "StatusEditor" in the boolean editor's combo box. The box is
 * restyled as borderless, transparent and right-to-left, with its drop-down button hidden. The
 * value is read back by parsing the displayed text.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.GST.Win.Editors;

[PropertyEditor(typeof(bool), "StatusEditor", false)]
public class StatusPropertyEditor : BooleanPropertyEditor {
    public StatusPropertyEditor(Type objectType,
        IModelMemberViewItem model) : base(objectType, model) { }

    //After the control is created, customize the control according to your requirements.
    protected override object CreateControlCore() {
        var control = (BoolComboBoxEdit)base.CreateControlCore();
        control.BackColor = System.Drawing.Color.Transparent;
        control.BorderStyle = BorderStyles.NoBorder;
        // Hiding the first button removes the drop-down arrow, so no value can be picked through
        // it.
        control.Properties.Buttons[0].Visible = false;
        control.RightToLeft = RightToLeft.Yes;

        return control;
    }

    protected override object GetControlValueCore() {
        bool value;
        // bool.TryParse accepts only "True" or "False", ignoring case; any other displayed text
        // yields false.
        bool.TryParse(Control.Text, out value);
        return value;
    }
}
