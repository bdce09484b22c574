/*
 * After the schema update, changes the PurchaseRate and SalesRate columns of CurrencyRateByPeriod
 * to nullable NUMERIC(28,8), which holds up to 28 digits with 8 after the decimal point. These
 * statements run on every update, whatever the database version.
 */
using System;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class CurrencyUpdater : ModuleUpdater
    {
        public CurrencyUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            ExecuteNonQueryCommand("ALTER TABLE CurrencyRateByPeriod ALTER COLUMN PurchaseRate NUMERIC(28,8) NULL", false);
            ExecuteNonQueryCommand("ALTER TABLE CurrencyRateByPeriod ALTER COLUMN SalesRate NUMERIC(28,8) NULL", false);
        }
    }
}
