/*
 * Shows a prompt to run the inquiry again when the bank reconciliation statement date changes, as
 * an override of the shared controller's OnStatementDateChanged hook.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;
using PelriNo.Common;
using PelriNo.BO.GL;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Xpo;
using DevExpress.XtraLayout;
using PelriNo.Sys.Interfaces;
namespace PelriNo.GL.Win.Controllers
{
    public class WinBankReconDetailViewController : PelriNo.GL.Controllers.BankReconDetailViewController
    {
        protected override void OnStatementDateChanged()
        {
            // The information text shown after the statement date changes.
            String text = "Please click 'Inquiry' to continue.";
            if (Application is ISysaVelApplication)
            {
                // The view's root control is expected to be a LayoutControl; its ActiveControl is
                // the editor that has focus.
                var currentEditor = (View.Control as LayoutControl).ActiveControl;
                // No prompt while the focused editor is a drop-down list that holds a value.
                // Non-ISysaVelApplication hosts never show the prompt.
                if (currentEditor.AccessibilityObject.Role == AccessibleRole.DropList
                && (!string.IsNullOrEmpty(currentEditor.AccessibilityObject.Value)))
                {
                    return;
                }
                (Application as ISysaVelApplication).ShowInformation(text);
            }
        }
    }

}
