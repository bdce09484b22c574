/*
 * Renames the TaxClassValue and TaxClassValueRef grid columns, and can show them, based on the tax
 * code of the focused row. The grid editor is taken when the view controls are created. The
 * captions are reapplied whenever the selection changes, or whenever a taxable detail item's
 * TaxCode is set to a TaxCodes object.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using PelriNo.BO;
using PelriNo.BO.GST;
using PelriNo.Common;
using PelriNo.GST.Controllers;

namespace PelriNo.GST.Win.Controllers
{
    public class WinTaxableDetailItemViewController : TaxableDetailItemViewController
    {
        /// <summary>
        /// Set in OnViewControlsCreated and cleared in OnDeactivated; while it is null,
        /// SetColumnsAppearance does nothing.
        /// </summary>
        GridListEditor gridListEditor = null;

        public WinTaxableDetailItemViewController()
        {
            this.TargetViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            View.SelectionChanged += new EventHandler(View_SelectionChanged);
            ObjectSpace.ObjectChanged += new EventHandler<ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
        }

        void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Reacts only to TaxCode changes on taxable detail items whose new value is a
            // TaxCodes. Setting the code to null does not reset the captions.
            if ((e as ObjectManipulatingEventArgs).Object is ITaxableAccountDetailItem && e.PropertyName == "TaxCode")
                if(e.NewValue is TaxCodes)
                    SetColumnsAppearance();
        }

        void View_SelectionChanged(object sender, EventArgs e)
        {
            SetColumnsAppearance();
        }

        private void SetColumnsAppearance()
        {
            if (gridListEditor != null)
            {
                // Both columns must exist; if either is missing, nothing changes.
                if (gridListEditor.GridView.Columns["TaxClassValue"] == null || gridListEditor.GridView.Columns["TaxClassValueRef"] == null)
                    return;

                // Generic captions are restored first, so any code other than ZDA ends with these.
                gridListEditor.GridView.Columns["TaxClassValue"].Caption = "Tax Class Value";
                gridListEditor.GridView.Columns["TaxClassValueRef"].Caption = "Tax Class Value Ref";

                if (View.SelectedObjects.Count > 0)
                {
                    // Only the focused row decides the captions, even when several rows are
                    // selected.
                    var taxCodeObj = gridListEditor.GridView.GetFocusedRowCellValue("TaxCode");

                    if (taxCodeObj != null && taxCodeObj is TaxCodes)
                    {
                        if ((taxCodeObj as TaxCodes).TaxDescription == TaxDescription.ZDA)
                        {
                            gridListEditor.GridView.Columns["TaxClassValue"].Caption = "Country";
                            gridListEditor.GridView.Columns["TaxClassValueRef"].Caption = "K2/Export Declaration #";
                            // Visibility is only ever set to true. A later code other than ZDA
                            // resets the captions but leaves these columns shown.
                            gridListEditor.GridView.Columns["TaxClassValue"].Visible = true;
                            gridListEditor.GridView.Columns["TaxClassValueRef"].Visible = true;
                        }
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            gridListEditor = null;
            // Removing a freshly created delegate works, because delegate equality compares the
            // target and the method.
            View.SelectionChanged -= new EventHandler(View_SelectionChanged);
            ObjectSpace.ObjectChanged -= new EventHandler<ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            gridListEditor = ((this.View as ListView).Editor as GridListEditor);
        }
    }
}
