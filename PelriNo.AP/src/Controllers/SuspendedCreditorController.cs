/*
 * Watches the Creditor property on detail views of ISuspendedCheck objects and decides whether
 * company information is loaded for the chosen creditor. On each real change of Creditor, it loads
 * the info for a creditor that is not suspended and clears it when the creditor is removed. For a
 * SUSPENDED creditor it asks the user first: with a message box under ISysaVelApplication,
 * otherwise with a modal confirmation view. The private ClearCompanyInfo adds to
 * ISuspendedCheck.ClearCompanyInfo by also blanking the on-screen Creditor lookup editor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.BO.AP;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using System.Windows.Forms;


using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;

namespace PelriNo.AP.Controllers
{
    // For more information: https://documentation.devexpress.com/eXpressAppFramework/CustomDocument112621.aspx.
    public class SuspendedCreditorController : ViewController<DevExpress.ExpressApp.DetailView>
    {
        public SuspendedCreditorController()
        {
            this.TargetObjectType = typeof(ISuspendedCheck);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The handler is subscribed here and removed in OnDeactivated, so it reacts only while
            // this detail view is active.
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (e.PropertyName == "Creditor")
            {
                Creditors creditor = e.NewValue as Creditors;
                if (View.CurrentObject is ISuspendedCheck loadInfo)
                {
                    // This is a reference comparison, so assigning the same creditor object again
                    // does nothing.
                    if (e.OldValue != e.NewValue)
                    {
                        if (creditor != null)
                        {
                            if (creditor.Status == CreditorStatus.SUSPENDED)
                            {
                                // Under ISysaVelApplication the prompt is a blocking message box,
                                // so the answer is known before anything is loaded.
                                if (Application is ISysaVelApplication)
                                {
                                    if (Messaging.DefaultMessaging.Show("This creditor was suspended. Do you still want to continue?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                            DialogResult.Yes)
                                    {
                                        loadInfo.LoadCompanyInfo();
                                    }
                                    else
                                    {
                                        loadInfo.ClearCompanyInfo();
                                        ClearCompanyInfo();
                                    }
                                }
                                else
                                {
                                    // This path clears the company info up front and reloads it
                                    // only from the Accepting handler. Closing or cancelling the
                                    // dialog therefore leaves the creditor cleared.
                                    Accounting.BO.ConfirmationDialog msg = new Accounting.BO.ConfirmationDialog();
                                    msg.message = "This creditor was suspended. Do you still want to continue?";
                                    ShowViewParameters svp = new ShowViewParameters();
                                    svp.TargetWindow = TargetWindow.NewModalWindow;
                                    // The confirmation object lives in the current view's object
                                    // space. SaveOnAccept is false, so accepting does not commit
                                    // that space.
                                    DetailView dv = Application.CreateDetailView(ObjectSpace, msg, false);
                                    svp.CreatedView = dv;
                                    DialogController dc = Application.CreateController<DialogController>();
                                    dc.SaveOnAccept = false;
                                    dc.AcceptAction.Caption = "Yes";
                                    loadInfo.ClearCompanyInfo();
                                    ClearCompanyInfo();
                                    // The lambda captures loadInfo, so accepting reloads company
                                    // info on the object whose creditor changed.
                                    dc.Accepting += (s, e1) =>
                                    {
                                        loadInfo.LoadCompanyInfo();
                                    };
                                    svp.Controllers.Add(dc);
                                    Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
                                }
                            }
                            else
                            {
                                loadInfo.LoadCompanyInfo();
                            }
                        }
                        else
                        {
                            loadInfo.ClearCompanyInfo();
                            ClearCompanyInfo();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the Creditor lookup control's EditValue directly. Nothing happens when the item
        /// is missing or its control is not a LookupEdit, for example when the control has not been
        /// created.
        /// </summary>
        private void ClearCompanyInfo() 
        {
            PropertyEditor pe = ((DetailView)View).FindItem("Creditor") as PropertyEditor;
            if (pe != null)
            {
                var ge = ((ViewItem)pe).Control as LookupEdit;
                if (ge != null) 
                        ge.EditValue = null;
            }
        }
    }
}
