/*
 * Adds a "Mark As" drop-down to root detail views of persistent XPBaseObject types, whose items
 * switch document flags: IsCancelled, IsPostDatedCheque, IsClosed, IsReceived and IsBouncedCheque.
 * OnActivated builds the items from those flags the user may edit and holds the matching operation
 * permission for, then hides or recaptions them for the view's type. Choosing an item inverts the
 * flag directly, except for bounced cheque, which opens a modal MarkAsBouncedCheque dialog whose
 * accept handler copies the flag and date onto the current object. The action is disabled outside
 * edit mode and its activity depends on the user's rights.
 */
using PelriNo.Sys.Security;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System.Linq;
using PelriNo.Sys;
using PelriNo.Interfaces;
using System;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using PelriNo.Helpers;

namespace PelriNo.Accounting.Controllers
{
    /// <summary>
    /// The generic argument limits it to detail views; the constructor narrows it further to root
    /// views.
    /// </summary>
    public class MarkAsSingleChoiceController : ViewController<DetailView>
    {
        private SingleChoiceAction _ActionMarkAs;
        /// <summary>
        /// Key used in each item's Active list to hide items that do not apply to the current type.
        /// </summary>
        private const string HideReason = "Property exists";

        public MarkAsSingleChoiceController()
        {
            // Target required Views (via the TargetXXX properties) and create their Actions.
            TargetObjectType = typeof(XPBaseObject);
            TargetViewNesting = Nesting.Root;
            TargetViewType = ViewType.DetailView;

            // ItemIsOperation makes choosing an item run Execute rather than keep a selected item.
            _ActionMarkAs = new SingleChoiceAction(this, "Mark As", PredefinedCategory.View)
            {
                ItemType = SingleChoiceActionItemType.ItemIsOperation
            };
            _ActionMarkAs.ShowItemsOnClick = true;
            _ActionMarkAs.ImageName = "CheckBox";
            _ActionMarkAs.Execute += new SingleChoiceActionExecuteEventHandler(_ActionMarkAs_Execute);
        }

        #region Events
        /// <summary>
        /// Clears and rebuilds on every activation, so items from an earlier view's type do not
        /// carry over. Each item's Data holds the member name that Execute and OnActivated look up.
        /// </summary>
        private void AddActionItems()
        {
            if (_ActionMarkAs.Items.Any())
                _ActionMarkAs.Items.Clear();

            // Non-persistent types get an empty list.
            if (View == null || View.ObjectTypeInfo == null || !View.ObjectTypeInfo.IsPersistent) return;

            // Each item needs both edit rights on its member and its named operation permission;
            // for example, a user who can edit IsClosed but lacks MarkDocumentAsClosed gets no
            // Closed item.
            if (DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, "IsCancelled", null, null, ObjectSpace) &&
                SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsCancelled")))
            {
                _ActionMarkAs.Items.Add(new ChoiceActionItem("Cancelled", "IsCancelled"));
            }

            if (DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, "IsPostDatedCheque", null, null, ObjectSpace) &&
                SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsPDCheque")))
            {
                _ActionMarkAs.Items.Add(new ChoiceActionItem("P.D. Cheque", "IsPostDatedCheque"));
            }

            if (DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, "IsClosed", null, null, ObjectSpace) &&
                SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsClosed")))
            {
                _ActionMarkAs.Items.Add(new ChoiceActionItem("Closed", "IsClosed"));
            }

            if (DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, "IsReceived", null, null, ObjectSpace) &&
                SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsReceived")))
            {
                _ActionMarkAs.Items.Add(new ChoiceActionItem("Received", "IsReceived"));
            }

            if (DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, "IsBouncedCheque", null, null, ObjectSpace) &&
                SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsBouncedRevertCheque")))
            {
                _ActionMarkAs.Items.Add(new ChoiceActionItem("Bounced / Revert Cheque", "IsBouncedCheque"));
            }
        }

        private void _ActionMarkAs_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // The chosen item's Data is the member name; when the type has no such member, nothing
            // happens.
            IMemberInfo memberInfo = View.ObjectTypeInfo.FindMember(e.SelectedChoiceActionItem.Data as string);
            if (memberInfo != null)
            {
                // Bounced cheque goes through a dialog so a date can be entered along with the
                // flag.
                if (memberInfo.BindingName == "IsBouncedCheque")
                {
                    MarkAsBouncedCheque markAsObject = new MarkAsBouncedCheque();
                    IBouncedCheque vouCheqObject = View.CurrentObject as IBouncedCheque;
                    // The dialog date is pre-filled only when the document already has one,
                    // DateTime.MinValue meaning not set.
                    if (vouCheqObject.BouncedChequeDate > DateTime.MinValue)
                        markAsObject.BouncedChequeDate = vouCheqObject.BouncedChequeDate;

                    e.ShowViewParameters.CreatedView = Application.CreateDetailView(ObjectSpace, markAsObject, false);
                    e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                    DialogController dc = Application.CreateController<DialogController>();
                    // SaveOnAccept is false, so accepting does not commit the object space; values
                    // are only copied onto the current object in dc_Accepting.
                    dc.SaveOnAccept = false;
                    dc.Accepting += new EventHandler<DialogControllerAcceptingEventArgs>(dc_Accepting);
                    dc.WindowTemplateChanged += dc_WindowTemplateChanged;
                    e.ShowViewParameters.Controllers.Add(dc);
                }
                else
                {
                    // Other flags are inverted: true becomes false and false becomes true. The
                    // member value is cast to bool.
                    bool value = (bool)memberInfo.GetValue(e.CurrentObject);
                    memberInfo.SetValue(e.CurrentObject, !value);
                }
            }
        }

        protected override void OnViewControlsCreated()
        {
            // The action is disabled in view mode under its own key, which leaves other disable
            // reasons untouched.
            ActionMarkAs.Enabled["DisableInViewMode"] = View.ViewEditMode == ViewEditMode.Edit;
            base.OnViewControlsCreated();
        }
        #endregion

        #region Overrides
        protected override void OnActivated()
        {
            // Items must exist before the loop below can hide or recaption them.
            AddActionItems();
            if ((View != null) && (View.ObjectTypeInfo != null))
            {
                ITypeInfo typeInfo = View.ObjectTypeInfo;
                foreach (ChoiceActionItem item in _ActionMarkAs.Items)
                {
                    string memberName = item.Data as string;
                    // An item whose member is missing from this type is hidden.
                    if (typeInfo.FindMember(memberName) == null)
                    {
                        item.Active.SetItemValue(HideReason, false);
                    }
                    else
                    {
                        // In the starter pack, the post-dated and bounced cheque items are hidden
                        // for every type.
                        if(SysaVelModuleHelper.IsStarterPack() && (memberName == nameof(IPostDatedCheque.IsPostDatedCheque) || 
                            memberName == nameof(IBouncedCheque.IsBouncedCheque)))
                        {
                            // The next branch also hides both cheque items for the PastARReceipt
                            // type.
                            item.Active.SetItemValue(HideReason, false);
                        }
                        else if (View.ObjectTypeInfo.FullName == $"PelriNo.BO.AR.PastARReceipt" && 
                            (memberName == nameof(IPostDatedCheque.IsPostDatedCheque) || memberName == nameof(IBouncedCheque.IsBouncedCheque)))
                        {
                            // skip PastARReceipt
                            item.Active.SetItemValue(HideReason, false);
                        }
                        else if (memberName == nameof(IBouncedCheque.IsBouncedCheque))
                        {
                            // custom caption
                            item.Caption = "Bounced / Revert Cheque";
                        }
                        else
                        {
                            // Other items take the caption of the matching layout item when this
                            // view has one; otherwise they keep the caption given in
                            // AddActionItems.
                            IModelViewItem modelItem = View.Model.Items[memberName];
                            if (modelItem != null)
                                item.Caption = modelItem.Caption;
                        }
                    }
                }
            }
            base.OnActivated();
        }

        protected override void UpdateActionActivity(ActionBase action)
        {
            base.UpdateActionActivity(action);
            // Only persistent types with a current object update "Has rights"; otherwise the entry
            // keeps its earlier value.
            if (View.ObjectTypeInfo.IsPersistent)
            {
                if (View.CurrentObject != null)
                {
                    // Any one right suffices to show the action: edit rights on the current object
                    // or any of the five permissions. Individual items are still gated in
                    // AddActionItems.
                    bool rights = DataManipulationRight.CanEdit(View.ObjectTypeInfo.Type, null, View.CurrentObject, null, ObjectSpace) ||
                                  SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsCancelled")) ||
                                  SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsPDCheque")) ||
                                  SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsClosed")) ||
                                  SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsReceived")) ||
                                  SecuritySystem.IsGranted(new OperationPermissionRequest("MarkDocumentAsBouncedRevertCheque"));
                    action.Active.SetItemValue("Has rights", rights);
                }
            }
        }
        #endregion

        #region Events: Dialog Controller
        /// <summary>
        /// Sizes the dialog to 300 by 150 only when the application implements ISysaVelApplication;
        /// otherwise it keeps its default size.
        /// </summary>
        private void dc_WindowTemplateChanged(object sender, EventArgs e)
        {
            // set fixed sized window
            DialogController dialogController = sender as DialogController;
            if (Application is Sys.Interfaces.ISysaVelApplication)
            {
                (Application as Sys.Interfaces.ISysaVelApplication).Resize(dialogController.Window.Template, 300, 150, true);
            }
        }

        /// <summary>
        /// The dialog's IsBouncedCheque value overwrites the document's, so the dialog can set the
        /// flag or clear it, and the date is copied along with it.
        /// </summary>
        void dc_Accepting(object sender, DialogControllerAcceptingEventArgs e)
        {
            //For Bounced Cheque
            MarkAsBouncedCheque markAsObject = (MarkAsBouncedCheque)e.AcceptActionArgs.CurrentObject;
            IBouncedCheque vouCheqObject = View.CurrentObject as IBouncedCheque;
            vouCheqObject.IsBouncedCheque = markAsObject.IsBouncedCheque;
            vouCheqObject.BouncedChequeDate = markAsObject.BouncedChequeDate;
        }
        #endregion

        /// <summary>
        /// Exposes the action so other code can reach it.
        /// </summary>
        public SingleChoiceAction ActionMarkAs
        {
            get { return _ActionMarkAs; }
        }
    }
}
