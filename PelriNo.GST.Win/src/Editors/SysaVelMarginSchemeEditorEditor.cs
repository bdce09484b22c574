/*
 * Edits decimal properties marked "SysaVelMarginSchemeEditorEditor" in a button edit whose button
 * shows the Close glyph. A numeric mask with two decimals is also used as the display format, and
 * zero is shown as blank text.
 */
using System;
using DevExpress.Utils;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.GST.Win.Editors;

[PropertyEditor(typeof(decimal), "SysaVelMarginSchemeEditorEditor", false)]
public class SysaVelMarginSchemeEditorEditor : DXPropertyEditor {
    public SysaVelMarginSchemeEditorEditor(Type objectType,
        IModelMemberViewItem model) : base(objectType, model) {
    }

    protected override object CreateControlCore() {
        var res = new ButtonEdit();
        // The button only gets the Close glyph here; this editor attaches no click handler to it.
        res.Properties.Buttons[0].Kind = ButtonPredefines.Close;
        return res;
    }

    protected override RepositoryItem CreateRepositoryItem() =>
        new RepositoryItemButtonEdit();


    /// <summary>
    /// Feeds the mask "N2", so 1234.5 is displayed as 1,234.50 under the current culture's
    /// separators.
    /// </summary>
    int precision =2; 
    protected override void SetupRepositoryItem(RepositoryItem item) {
        var edit = (RepositoryItemButtonEdit)item;
        edit.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
        edit.Mask.EditMask = $"N{precision}";
        edit.Mask.UseMaskAsDisplayFormat = true;
        item.DisplayFormat.FormatType = FormatType.Numeric;
        item.CustomDisplayText += (s, e) => {
            // Only a boxed decimal zero matches here, so a zero amount shows as blank text instead
            // of 0.00.
            if (Equals(e.Value, 0M))
                e.DisplayText = string.Empty;
        };
        // The mask and blank-zero handler are set before the base setup runs on the same item.
        base.SetupRepositoryItem(item);
    }
}
