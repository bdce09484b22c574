/*
 * Sets up cash rounding options based on the CountryCode stored in SystemData. For the listed
 * countries, a RoundingOptions record is created once if none exists. For any other or missing
 * country code, older databases have their per-type rounding settings deleted and their logged
 * rounding choices reset to not rounding.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;
using PelriNo.BO.Maint;
using DevExpress.Data.Filtering;
using PelriNo.Enums;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class RoundingOptionsUpdater : ModuleUpdater
    {
        public RoundingOptionsUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            var sd = ObjectSpace.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "CountryCode"));
            // The null-conditional operator stops a missing CountryCode row from throwing; a null
            // value is not in the list, so it takes the else branch.
            if (new[] { "MY", "BN", "SG", "KH" }.Contains(sd?.SystemDataValue))
            {
                // Default options are created once, only when none exist, with cash sales and
                // purchases both set to Rounding.
                if (RoundingOptions.GetInstance(ObjectSpace) == null)
                {
                    var obj = RoundingOptions.CreateInstance(ObjectSpace);
                    obj.CashPurchase = CashRoundingStrategy.Rounding;
                    obj.CashSales = CashRoundingStrategy.Rounding;
                    ObjectSpace.CommitChanges();
                }
            }
            else
            {
                if (CurrentDBVersion <= new Version("2019.1.0.3"))
                {
                    ExecuteNonQueryCommand("DELETE FROM RoundingOptionData", true);
                    ExecuteNonQueryCommand("Update CashRoudingAdjustmentLog set IsRounding = 0 where IsRounding = 1", true);
                }
            }

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
