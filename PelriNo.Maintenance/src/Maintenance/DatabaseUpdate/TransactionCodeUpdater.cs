/*
 * After the schema update, resets NextNumber from 1 to 0 on every TransactionCodes row on each
 * run, and for older databases deletes the rows with TableId 102 and 104. The base update runs
 * last, after these statements.
 */
using System;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp;
using PelriNo.BO.Maint;
using DevExpress.Data.Filtering;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class TransactionCodeUpdater : ModuleUpdater
    {
        public TransactionCodeUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            ExecuteNonQueryCommand("Update TransactionCodes Set NextNumber = 0 Where NextNumber = 1", false);

            if (CurrentDBVersion <= new Version("2018.1.1.4"))
            {
                ExecuteNonQueryCommand("Delete TransactionCodes Where TableId = 102", false);
                ExecuteNonQueryCommand("Delete TransactionCodes Where TableId = 104", false);
            }

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
