/*
 * Runs the base module update and then, on every database update with no version check, sets DRCR
 * to 'CR' on GL accounts whose SpecialAccountId is 14.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Utils.Extensions;
using PelriNo.BO.AP;

namespace PelriNo.AP.DatabaseUpdate
{
    public class Updater : ModuleUpdater
    {
        public Updater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            UpdateDRCRGLAccounts();
        }

        private void UpdateDRCRGLAccounts()
        {
            ExecuteNonQueryCommand($"UPDATE GLAccounts SET DRCR = 'CR' WHERE SpecialAccountId = 14", false);
        }
    }
}
