/*
 * When a TransactionCodes detail view commits with IsDefault set, clears IsDefault on every other
 * code with the same CodeType before the save completes. The Committing handler is attached on
 * activation and removed on deactivation.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Maint;
using DevExpress.Xpo;

namespace PelriNo.Maintenance.Controllers
{
    public class DefaultRunningNumberViewController : ObjectViewController<DetailView,TransactionCodes>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            this.ObjectSpace.Committing += ObjectSpace_Committing;
        }

        void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            if (this.ViewCurrentObject.IsDefault)
            {
                var session = ((XPObjectSpace)this.ObjectSpace).Session;
                foreach (var i in session.Query<TransactionCodes>().Where(o=>o.Id != this.ViewCurrentObject.Id && o.CodeType == this.ViewCurrentObject.CodeType))
                {
                    // Inside this branch ViewCurrentObject.IsDefault is true, so each other code
                    // is set to false.
                    i.IsDefault = !this.ViewCurrentObject.IsDefault;
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            this.ObjectSpace.Committing -= ObjectSpace_Committing;
        }
    }
}
