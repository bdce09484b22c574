/*
 * Declares a list view controller for APDoc objects that only sets its target type and adds no
 * actions or handlers.
 */
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.SharedPart;

namespace PelriNo.AP.Controllers
{
    public class APTransactionsUserSettingListViewController : ViewController<ListView>
    {
        public APTransactionsUserSettingListViewController()
        {
            this.TargetObjectType = typeof(APDoc);
        }
    }
}
