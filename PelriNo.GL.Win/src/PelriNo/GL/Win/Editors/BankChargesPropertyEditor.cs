/*
 * A decimal property editor that shows the value in a currency-masked button edit. Its button
 * opens a modal detail view of the current object's bank charges record, creating that record
 * first if there is none. Setup must run before any button click, because the popup uses the
 * application and object space stored there. When the popup closes, the editor rereads the
 * property so the control reflects any change. The attribute on the class makes every reference to
 * it a compile error, and its message names BankChargesPropertyEditorEx.
 */
using System;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using PelriNo.Interfaces;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors.Repository;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraEditors.Controls;
using PelriNo.GL.Win.Controllers;
using System.Windows.Forms;
using DevExpress.Persistent.Base;
using PelriNo.BO.Maint;
using DevExpress.Xpo.DB;
using PelriNo.GL;
using PelriNo.Base.Win.Editors;

namespace PelriNo.GL.Win.Editors
{
    /// <summary>
    /// The true argument turns any use of this type into a compile error rather than a warning.
    /// </summary>
    [ObsoleteAttribute("Use BankChargesPropertyEditorEx", true)]
    public class BankChargesPropertyEditor : DXPropertyEditor, IComplexViewItem
    {

        #region Members
        /// <summary>
        /// Both fields stay null until Setup runs. FindCurrentObject's list-view fallback and the
        /// popup both depend on them.
        /// </summary>
        IObjectSpace objectSpace;
        XafApplication application;
        #endregion Members

        #region Constructor
        public BankChargesPropertyEditor(Type objectType, IModelMemberViewItem model) :
               base(objectType, model)
        {
        }
        #endregion Constructor

        #region Public Mustoverride members
        protected override RepositoryItem CreateRepositoryItem()
        {
            RepositoryItemButtonEdit item = new RepositoryItemButtonEdit();
            return item;
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);

            RepositoryItemButtonEdit edit = (RepositoryItemButtonEdit)item;
            // The numeric mask with edit mask "C" formats the amount as currency.
            // UseMaskAsDisplayFormat applies the same format while the editor is not focused.
            edit.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            edit.Mask.UseMaskAsDisplayFormat = true;
            edit.Mask.EditMask = "C";

            // Selecting all text on mouse up means a click in the field replaces the whole amount
            // instead of just placing the caret.
            edit.MouseUp += beItem_MouseUp;
            edit.ButtonClick += new ButtonPressedEventHandler(beItem_ButtonClick);
        }
        #endregion Public Must override members
        #region Event handlers
        void beItem_MouseUp(object sender, MouseEventArgs e)
        {
            (sender as ButtonEdit).SelectAll();
        }

        void beItem_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Only objects implementing ISupportBankCharges can open a popup; anything else leaves
            // the click with no effect.
            ISupportBankCharges isupportBankCharges = FindCurrentObject() as ISupportBankCharges;

            if (isupportBankCharges != null)
            {
                // The record is created only when missing, so repeated clicks reopen the same bank
                // charges object.
                if (isupportBankCharges.BankCharges == null)
                    isupportBankCharges.CreateBankCharges();

                IBankCharges bankCharges = isupportBankCharges.BankCharges;

                if (bankCharges != null)
                {
                    ShowBankChargesPopupForm(bankCharges);
                }
            }
        }

        /// <summary>
        /// Returns the editor's CurrentObject if it has one. Otherwise it uses the current row of
        /// the list view that owns the object space, which covers the editor being used inside a
        /// list. It returns null when neither is available.
        /// </summary>
        private object FindCurrentObject()
        {
            if (CurrentObject != null)
                return CurrentObject;

            if (objectSpace != null && objectSpace.Owner != null)
            {
                DevExpress.ExpressApp.ListView listView = objectSpace.Owner as DevExpress.ExpressApp.ListView;

                if (listView != null)
                    return listView.CurrentObject;
            }
            return null;
        }

        /// <summary>
        /// Shows the bank charges popup form.
        /// </summary>
        /// <param name="bankCharges">The bank charges.</param>
        private void ShowBankChargesPopupForm(IBankCharges bankCharges)
        {
            // The detail view shares the editor's own object space, so edits in the popup land
            // directly in the parent's unsaved changes.
            DetailView dv = application.CreateDetailView(objectSpace, bankCharges, false);
            ShowViewParameters svp = new ShowViewParameters(dv);
            svp.TargetWindow = TargetWindow.NewModalWindow;

            DialogController dlgController = application.CreateController<DialogController>();
            // With SaveOnAccept false, Accept only closes the dialog. Nothing is committed until
            // the owning view saves.
            dlgController.SaveOnAccept = false;
            // Cancel is switched off under the "BankChargesEditorPopup" key, leaving Accept as the
            // dialog's action.
            dlgController.CancelAction.Active["BankChargesEditorPopup"] = false;

            svp.Controllers.Add(dlgController);
            // Closing the dialog triggers ReadValue, so the amount the popup produced appears in
            // the editor.
            dlgController.ViewClosed += new EventHandler(dlc_ViewClosed);

            // The ShowViewSource has no source frame or action, and the view opens as a new modal
            // window.
            application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
        }

        /// <summary>
        /// Handles the ViewClosed event of the dlc control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void dlc_ViewClosed(object sender, EventArgs e)
        {
            ReadValue();
        }
        #endregion Event handlers

        #region IComplexViewItem Members

        /// <summary>
        /// Setups the specified object space.
        /// </summary>
        /// <param name="objectSpace">The object space.</param>
        /// <param name="application">The application.</param>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            // Must be called before a button click, since ShowBankChargesPopupForm uses
            // application without a null check.
            this.application = application;
            this.objectSpace = objectSpace;
        }

        #endregion

        protected override object CreateControlCore()
        {
            ButtonEdit edit = new ButtonEdit();
            return edit;
        }
    }
}
