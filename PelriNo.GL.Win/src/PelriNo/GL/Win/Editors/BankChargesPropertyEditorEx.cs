/*
 * A decimal property editor, selected by the alias "BankChargesPropertyEditor", that shows the
 * value in a currency-masked button edit. Its open button shows the owning object's bank charges
 * record in a modal detail view over a nested object space. The button starts enabled according to
 * AllowEdit. On enter and on each value change it is re-enabled only when the field holds a value.
 * Objects already posted to accounting do not open. When the popup's nested space commits, the
 * committed amount is copied back into the control.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.ExpressApp.Model;
using PelriNo.Interfaces;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors.Controls;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Data.Filtering;
using PelriNo.GL;
using PelriNo.Base.Win.Editors;
using DevExpress.ExpressApp.Win.Core;

namespace PelriNo.GL.Win.Editors
{
    /// <summary>
    /// False means this editor is not the default for decimals; a model member must name the alias
    /// to use it.
    /// </summary>
    [PropertyEditor(typeof(decimal), "BankChargesPropertyEditor", false)]
    public class BankChargesPropertyEditorEx : DXPropertyEditor, IComplexViewItem
    {
        #region Members

        /// <summary>
        /// The application and object space are set by Setup; ShowBankChargesPopup needs both to be
        /// set before a click.
        /// </summary>
        XafApplication application;
        IObjectSpace objectSpace;

        /// <summary>
        /// Marks the open button so ButtonClick can tell it apart from any other button.
        /// </summary>
        private const string OpenButtonTag = "OpenButtonTag";

        /// <summary>
        /// Holds the most recently opened popup view. The commit handler reads the amount from this
        /// view's current object, so it refers to whichever popup opened last.
        /// </summary>
        private View popupObjectView;

        #endregion Members

        public BankChargesPropertyEditorEx(Type objectType, IModelMemberViewItem item)
            : base(objectType, item)
        {
        }

        void IComplexViewItem.Setup(IObjectSpace objectSpace, DevExpress.ExpressApp.XafApplication application)
        {
            this.application = application;
            this.objectSpace = objectSpace;
        }

        protected override object CreateControlCore()
        {
            return new ButtonEditEx();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEditEx();
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);

            // The cast holds because CreateRepositoryItem always returns a
            // RepositoryItemButtonEditEx.
            RepositoryItemButtonEditEx edit = (RepositoryItemButtonEditEx)item;

            edit.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            edit.Mask.UseMaskAsDisplayFormat = true;
            edit.Mask.EditMask = "C";

            // These handlers are attached to the repository item, but the controls raise them, so
            // Enter, ButtonClick and EditValueChanged receive the ButtonEditEx as sender.
            edit.Enter += new EventHandler(properties_Enter);
            edit.ButtonClick += new ButtonPressedEventHandler(properties_ButtonClick);
            edit.EditValueChanged += new EventHandler(properties_EditValueChanged);

            // The Disposed handler removes all four subscriptions when the repository item is
            // disposed.
            edit.Disposed += new EventHandler(properties_Disposed);

            // Relies on the item having a button at index 0; that button becomes the open button.
            EditorButton openButton = edit.Buttons[0];
            openButton.Tag = OpenButtonTag;
            // This is only the starting state; UpdateButtons later sets Enabled from whether a
            // value is present.
            openButton.Enabled = AllowEdit.ResultValue;
            openButton.ToolTip = "Open Bank Charges";
        }

        void properties_Disposed(object sender, EventArgs e)
        {
            // Removing with new delegate instances works because delegates compare equal when they
            // share the same target and method.
            RepositoryItemButtonEditEx edit = ((RepositoryItemButtonEditEx)sender);

            edit.Enter -= new EventHandler(properties_Enter);
            edit.ButtonClick -= new ButtonPressedEventHandler(properties_ButtonClick);
            edit.EditValueChanged -= new EventHandler(properties_EditValueChanged);
            edit.Disposed -= new EventHandler(properties_Disposed);
        }

        void properties_EditValueChanged(object sender, EventArgs e)
        {
            ButtonEditEx myEdit = (ButtonEditEx)sender;
            UpdateButtons(myEdit);
        }

        private void UpdateButtons(ButtonEditEx edit)
        {
            // Only null and DBNull count as empty, so an amount of 0 still enables the button.
            bool hasValue = (edit.EditValue != null && edit.EditValue != System.DBNull.Value);

            ((RepositoryItemButtonEdit)edit.Properties).Buttons[0].Enabled = hasValue;
        }

        void properties_Enter(object sender, EventArgs e)
        {
            ButtonEditEx myEdit = (ButtonEditEx)sender;
            UpdateButtons(myEdit);
        }

        void properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ButtonEditEx edit = (ButtonEditEx)sender;
            // Convert.ToString turns a null tag into an empty string, so untagged buttons fail the
            // comparison and are ignored.
            string buttonTag = Convert.ToString(e.Button.Tag);

            if (buttonTag == OpenButtonTag)
            {
                OpenCurrentObject(edit);
            }
        }

        /// <summary>
        /// Finds the owning object: first CurrentObject, then, for in-grid editing, the grid row
        /// being edited. It returns early for posted objects, creates the bank charges record if
        /// missing, and then shows it.
        /// </summary>
        protected virtual void OpenCurrentObject(ButtonEditEx edit)
        {
            ISupportBankCharges isupportBankCharges = CurrentObject as ISupportBankCharges;
            if (isupportBankCharges == null)
                isupportBankCharges = (edit as IGridInplaceEdit).GridEditingObject as ISupportBankCharges;

            // An object already posted to accounting leaves the click with no effect, so its bank
            // charges cannot be opened from here.
            if (isupportBankCharges != null && isupportBankCharges is IPostToAccounting)
            {
                IPostToAccounting isupportPostToAccounting = isupportBankCharges as IPostToAccounting;
                if (isupportPostToAccounting.IsPostToAccounting)
                    return;
            }

            if (isupportBankCharges != null)
            {
                // The record is created only when absent, so later clicks reopen the same record.
                if (isupportBankCharges.BankCharges == null)
                    isupportBankCharges.CreateBankCharges();

                IBankCharges bankCharges = isupportBankCharges.BankCharges;

                if (bankCharges != null)
                    ShowBankChargesPopup(edit, bankCharges);
            }
        }

        private void ShowBankChargesPopup(ButtonEditEx edit, IBankCharges bankCharges)
        {
            ShowViewParameters svp = new ShowViewParameters();
            svp.TargetWindow = TargetWindow.NewModalWindow;

            // A nested object space keeps popup edits separate until they commit into the editor's
            // object space.
            IObjectSpace newObjectSpace = objectSpace.CreateNestedObjectSpace();

            // GetObject returns the nested space's counterpart of the record. If it is null, no
            // popup is shown and nothing is subscribed.
            object newObject = newObjectSpace.GetObject<IBankCharges>(bankCharges);
            if (newObject != null)
            {
                // After a commit, the popup's amount is written into the control. For example, a
                // committed BankChargesAmount of 25.00 makes the edit show 25.00.
                EventHandler committedEventHandler = (s, e) =>
                {
                    if (popupObjectView != null)
                        edit.EditValue = ((IBankCharges)popupObjectView.CurrentObject).BankChargesAmount;
                };
                EventHandler disposedEventHandler = null;
                // The handler is declared as null first so the lambda can refer to itself when
                // unsubscribing.
                disposedEventHandler = (s, e) =>
                {
                    IObjectSpace os = (IObjectSpace)s;
                    os.Disposed -= disposedEventHandler;
                    os.Committed -= committedEventHandler;
                };

                newObjectSpace.Committed += committedEventHandler;
                newObjectSpace.Disposed += disposedEventHandler;

                // True makes the popup a root view over the nested space.
                popupObjectView = application.CreateDetailView(newObjectSpace, newObject, true);
                svp.CreatedView = popupObjectView;

                DialogController dlgController = application.CreateController<DialogController>();
                // Accept commits the nested space, which raises Committed and runs the write-back
                // handler above.
                dlgController.SaveOnAccept = true;

                svp.Controllers.Add(dlgController);

                application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
            }
        }

        /// <summary>
        /// Typed access to the ButtonEditEx that CreateControlCore creates.
        /// </summary>
        public new ButtonEditEx Control
        {
            get { return (ButtonEditEx)base.Control; }
        }
    }
}
