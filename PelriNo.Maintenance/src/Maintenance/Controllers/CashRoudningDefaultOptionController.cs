/*
 * Gives new cash-rounding objects in a detail view a default IsRounding value, and remembers the
 * value last saved for each object type. A new object gets the default when the controller
 * activates on it or when NewObjectViewController creates one. The default comes from a strategy:
 * the global option if it is enabled, otherwise the per-type setting. The LastSaving strategy
 * reads a per-type log that is rewritten after each commit of the view's object space. Handlers
 * attached in OnActivated are detached in OnDeactivated.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using System;
using PelriNo.BO.Maint;
using PelriNo.Interfaces;

namespace PelriNo.Maintenance.Controllers
{
    public class CashRoudningDefaultOptionController : ObjectViewController<DetailView, ICashRounding>
    {
        public CashRoudningDefaultOptionController()
        {
        }
        protected override void OnDeactivated()
        {
            // Detaches the handlers added during activation so they stop firing once the view is
            // closed; the ObjectCreated handler is detached only if that controller exists in the
            // frame.
            ObjectSpace.Committed -= new EventHandler(ObjectSpace_Committed);
            NewObjectViewController newObjectController = Frame.GetController<NewObjectViewController>();
            if (newObjectController != null) newObjectController.ObjectCreated -= newObjectController_ObjectCreated;
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            ObjectSpace.Committed += new EventHandler(ObjectSpace_Committed);
            // Only new objects get the default, so an existing object opened in the view keeps its
            // stored IsRounding.
            if (View != null && ViewCurrentObject != null && ObjectSpace.IsNewObject(ViewCurrentObject))
            {
                SetDefaultRoudningOption(ObjectSpace, ViewCurrentObject);
            }
            NewObjectViewController newObjectController = Frame.GetController<NewObjectViewController>();
            if (newObjectController != null) newObjectController.ObjectCreated += newObjectController_ObjectCreated;
            base.OnActivated();
        }

        private void newObjectController_ObjectCreated(object sender, ObjectCreatedEventArgs e)
        {
            // The default is looked up in e.ObjectSpace, the created object's own object space,
            // which need not be this view's ObjectSpace.
            if (e.CreatedObject is ICashRounding) SetDefaultRoudningOption(e.ObjectSpace, e.CreatedObject as ICashRounding);
        }

        void ObjectSpace_Committed(object sender, EventArgs e)
        {
            // Runs after every commit, including saves of existing objects, so the log always
            // holds the most recently saved choice for the type.
            if ((View != null) && (ViewCurrentObject != null)) UpdateLastSavingOption(ViewCurrentObject);
        }


        protected virtual void UpdateLastSavingOption(ICashRounding cashRounding)
        {
            if (ViewCurrentObject is BS.BO.POS.POSCashSales) return;
            // The log is written and committed in its own object space, separate from the view's.
            using (IObjectSpace objectSpace = Application.CreateObjectSpace())
            {
                string objectType = cashRounding.GetType().FullName;
                bool isRounding = (cashRounding as ICashRounding).IsRounding;
                // There is one log row per full type name: an existing row is overwritten,
                // otherwise a new one is created.
                CashRoudingAdjustmentLog cashRoudningLog = objectSpace.FindObject<CashRoudingAdjustmentLog>(new BinaryOperator("ObjectType", objectType));
                if (cashRoudningLog == null) cashRoudningLog = objectSpace.CreateObject<CashRoudingAdjustmentLog>();
                cashRoudningLog.ObjectType = objectType;
                cashRoudningLog.IsRounding = isRounding;
                objectSpace.CommitChanges();
            }
        }
        protected virtual void SetDefaultRoudningOption(IObjectSpace objectSpace, ICashRounding cashRounding)
        {
            cashRounding.IsRounding = GetDefaultRoundingOption(objectSpace, cashRounding);
        }
        protected virtual bool GetDefaultRoundingOption(IObjectSpace objectSpace, ICashRounding cashRounding)
        {
            Enums.CashRoundingStrategy roundingStrategy = GetRoundingStrategy(objectSpace, cashRounding.GetType());
            // With LastSaving and no saved log for this type yet, the result falls through
            // to false.
            if (roundingStrategy == Enums.CashRoundingStrategy.LastSaving)
            {
                CashRoudingAdjustmentLog cashRoudningLog = objectSpace.FindObject<CashRoudingAdjustmentLog>(new BinaryOperator("ObjectType", cashRounding.GetType().FullName));
                if (cashRoudningLog != null) return cashRoudningLog.IsRounding;
            }else if(roundingStrategy== Enums.CashRoundingStrategy.Rounding) return true;
            return false;
        }

        private Enums.CashRoundingStrategy GetRoundingStrategy(IObjectSpace objectSpace, Type type)
        {
            RoundingOptions roundingOptions = RoundingOptions.GetInstance(objectSpace);
            // When UseGlobalOption is true, every type gets GlobalRoundingOption; otherwise the
            // strategy is looked up per type.
            if (roundingOptions != null && roundingOptions.UseGlobalOption)
                return roundingOptions.GlobalRoundingOption;
            else
            {
                // The cast requires an XPO-backed object space, because the per-type lookup takes
                // a Session.
                Session session = ((XPObjectSpace)objectSpace).Session;
                return RoundingOptionData.GetRoundingStrategy(session, type);
            }
        }
    }
}
