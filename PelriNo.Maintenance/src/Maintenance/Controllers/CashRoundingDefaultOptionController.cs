/*
 * Decides whether a new cash document rounds, and records the rounding choice for its type after
 * each save. On activation of a detail view it subscribes to the object space's Committed event
 * and to the frame's NewObjectViewController.ObjectCreated event, and deactivation removes both
 * handlers. New objects get IsRounding from GetDefaultRoundingOption, which reads the strategy
 * through GetRoundingStrategy with raw SQL on the view's XPO session. After a commit,
 * UpdateLastSavingOption writes the current IsRounding to the adjustment log row keyed by the
 * object's full type name, and the LastSaving strategy reads that row back.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.BO.Maint;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Interfaces;

namespace PelriNo.Maintenance.Controllers
{
    public class CashRoundingDefaultOptionController : ObjectViewController<DetailView, ICashRounding>
    {
        protected override void OnDeactivated()
        {
            // Each unsubscription mirrors a subscription in OnActivated, so a deactivated
            // controller leaves no handler on the object space or on the new-object controller.
            ObjectSpace.Committed -= ObjectSpace_Committed;
            var newObjectController = Frame.GetController<NewObjectViewController>();
            if (newObjectController != null)
                newObjectController.ObjectCreated -=newObjectController_ObjectCreated;
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            ObjectSpace.Committed += ObjectSpace_Committed;
            // Only an unsaved object gets the default, so opening an existing record never
            // overwrites its stored IsRounding.
            if (View != null && ViewCurrentObject != null && ObjectSpace.IsNewObject(ViewCurrentObject))
            {
               
                SetDefaultRoundingOption(ObjectSpace, ViewCurrentObject);
            }
            var newObjectController = Frame.GetController<NewObjectViewController>();
            if (newObjectController != null)
                newObjectController.ObjectCreated += newObjectController_ObjectCreated;
            base.OnActivated();
        }

        void newObjectController_ObjectCreated(object sender, ObjectCreatedEventArgs e)
        {
            // Objects created through the New action get the default in the object space passed
            // with the event rather than in this view's object space.
            if (e.CreatedObject is ICashRounding)
                SetDefaultRoundingOption(e.ObjectSpace, e.CreatedObject as ICashRounding);
           
        }

        void ObjectSpace_Committed(object sender, EventArgs e)
        {
            if (View != null && ViewCurrentObject != null)
                UpdateLastSavingOption(ViewCurrentObject);
        }

        protected virtual void UpdateLastSavingOption(ICashRounding cashRounding)
        {
            // A POSCashSales object never writes to the log.
            if (ViewCurrentObject is BS.BO.POS.POSCashSales) return;

            // A separate object space commits the log row on its own, apart from the changes in
            // the view.
            using (var os = Application.CreateObjectSpace())
            {
                var typeFullName = cashRounding.GetType().FullName;
                var isRounding = cashRounding.IsRounding;
     
               
                // The row for this full type name is updated if one is found and created
                // otherwise, so repeated saves overwrite one row rather than adding rows.
                var data = os.FindObject<CashRoudingAdjustmentLog>(new BinaryOperator("ObjectType", typeFullName));
                if (data == null) data = os.CreateObject<CashRoudingAdjustmentLog>();
                data.ObjectType = typeFullName;
                data.IsRounding = isRounding;

               
                os.CommitChanges();
            }
        }

        protected virtual void SetDefaultRoundingOption(IObjectSpace objectSpace, ICashRounding cashRounding)
        {
            cashRounding.IsRounding = GetDefaultRoundingOption(objectSpace, cashRounding);
        }

        protected virtual bool GetDefaultRoundingOption(IObjectSpace objectSpace, ICashRounding cashRounding)
        {
            var type = cashRounding.GetType();
            var result = GetRoundingStrategy(objectSpace, type);

            // LastSaving reuses the choice saved for this type and falls back to false when there is
            // none; Rounding always rounds; any other strategy does not round.
            if (result == Enums.CashRoundingStrategy.LastSaving)
            {
                var session = ((XPObjectSpace)objectSpace).Session;
                // Reads the IsRounding that UpdateLastSavingOption last committed for this type;
                // the query runs directly against the database, so it sees only committed values.
                var lastSavingOption = session.ExecuteScalar("SELECT IsRounding FROM dbo.CashRoudingAdjustmentLog WHERE ObjectType = @p0", new object[] { type.FullName });
                if (lastSavingOption != null) return Convert.ToBoolean(lastSavingOption);
            }
            else if (result == Enums.CashRoundingStrategy.Rounding)
                return true;


            return false;
        }

        private Enums.CashRoundingStrategy GetRoundingStrategy(IObjectSpace objectSpace, Type type)
        {
            // Both lookups cast to XPObjectSpace, so the view must run on an XPO object space.
            var session = ((XPObjectSpace)objectSpace).Session;
            // An enabled global option takes priority over the per-type setting; with neither set,
            // LastSaving is used.
            var result = session.ExecuteScalar("SELECT GlobalRoundingOption FROM dbo.RoundingOptions WHERE UseGlobalOption = 1");
            if (result == null)
                result = session.ExecuteScalar("SELECT RoundingStrategy FROM dbo.RoundingOptionData WHERE ObjectType = @p0", new object[] { type.FullName });
            if (result != null)
                return (Enums.CashRoundingStrategy)Convert.ToInt32(result);
            else
                return Enums.CashRoundingStrategy.LastSaving;
        }
    }
}
