/*
 * Changes the list view with id GLTransaction_ListView_JournalDialog. While it is active, the
 * frame's full-text filter action and its dialog controller are both switched off under one reason
 * key. On deactivation that key is removed, so both go back to whatever their other Active entries
 * decide.
 */
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using PelriNo.Interfaces;
using PelriNo.BO;
using PelriNo.Sys;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Base;

namespace PelriNo.Accounting.Controllers
{
    public class AccountJournalListViewController : ViewController<ListView>
    {
        public AccountJournalListViewController()
        {
            TargetViewId = "GLTransaction_ListView_JournalDialog";
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            var controller = Frame.GetController<DevExpress.ExpressApp.SystemModule.FilterController>();
            // Active is a list of reasons keyed by text, so OnDeactivated must remove this exact
            // string. If it doesn't, the reason stays and the action remains disabled in later
            // views of the same frame.
            controller?.FullTextFilterAction.Active.SetItemValue("Disabled in journals dialog", false);
            var controller2 = Frame.GetController<DevExpress.ExpressApp.SystemModule.DialogController>();
            controller2?.Active.SetItemValue("Disabled in journals dialog", false);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            var controller = Frame.GetController<DevExpress.ExpressApp.SystemModule.FilterController>();
            controller?.FullTextFilterAction.Active.RemoveItem("Disabled in journals dialog");
            var controller2 = Frame.GetController<DevExpress.ExpressApp.SystemModule.DialogController>();
            controller2?.Active.RemoveItem("Disabled in journals dialog");
        }
    }
}
