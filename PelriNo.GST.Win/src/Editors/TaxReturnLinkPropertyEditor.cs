/*
 * Shows a decimal tax return amount as a read-only, right-aligned hyperlink with two decimals.
 * Clicking the link opens a list of tax detail lines for the return's taxable period. Setup stores
 * the application and object space. The click handler uses the stored application to create a new
 * object space and show the view, so Setup must run before any click.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using System;
using PelriNo.BO;
using PelriNo.BO.GST;
using PelriNo.GST.BO;

namespace PelriNo.GST.Win.Editors;

[PropertyEditor(typeof(decimal), "TaxReturnLinkPropertyEditor", false)]
public partial class TaxReturnLinkPropertyEditor : PropertyEditor, IComplexViewItem {

    public TaxReturnLinkPropertyEditor(Type objectType,
        IModelMemberViewItem model) : base(objectType, model) {
    }
    IObjectSpace _ObjectSpace;
    XafApplication _Application;
    public new HyperLinkEdit Control => (HyperLinkEdit)base.Control;

    protected override object CreateControlCore() {
        HyperLinkEdit lnkEdit = new();
        // Sets the amount when the control is created; ReadValueCore refreshes it later.
        lnkEdit.EditValue = PropertyValue;
        lnkEdit.Properties.Mask.MaskType = MaskType.Numeric;
        lnkEdit.Properties.Mask.EditMask = "N2";
        lnkEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
        lnkEdit.Properties.ReadOnly = true;
        lnkEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
        lnkEdit.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(lnkEdit_OpenLink);
        return lnkEdit;
    }

    public void Setup(IObjectSpace objectSpace, XafApplication application) {
        _Application = application;
        _ObjectSpace = objectSpace;
    }

    protected override object GetControlValueCore() => Control.EditValue;

    protected override void ReadValueCore() {
        Control.EditValue = PropertyValue;
    }

    /// <summary>
    /// Lists the taxable amounts behind the amount: output tax lines for OutputTax, input tax lines
    /// otherwise, of the return's period.
    /// </summary>
    private void lnkEdit_OpenLink(object sender, OpenLinkEventArgs e) {
        // Marking the event handled stops HyperLinkEdit's default handling of the link text.
        e.Handled = true;
        var taxReturn = (TaxReturns)CurrentObject;
        // The lines are loaded in a fresh object space rather than the stored one, so the list
        // view gets its own session.
        var os = _Application.CreateObjectSpace();
        // The cast throws if the new object space is not XPO-based. An OutputTax property asks for
        // transaction type 1, and any other property asks for 2, filtered from TaxableStartDate to
        // TaxableEndDate.
        var lines = new VATDetailInquiry(((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session) { transactionType = PropertyName == nameof(TaxReturns.OutputTax) ? 1 : 2 }
            .GetTaxDetail(new PelriNo.GST.Reports.Filters.GSTDetailFilter { TaxDateFrom = taxReturn.TaxableStartDate, TaxDateTo = taxReturn.TaxableEndDate });
        var listView = _Application.CreateListView(os, typeof(GSTTaxDetailItem), true);
        // The detail lines are added straight to the collection source instead of being loaded by
        // a query on the view.
        foreach (var line in lines)
            listView.CollectionSource.Add(line);
        // With null in both arguments, the view is shown without a source frame or action.
        _Application.ShowViewStrategy.ShowView(new ShowViewParameters(listView), new ShowViewSource(null, null));
    }
}
