/*
 * Moves DefaultInterfaceAccounts to a new table layout across the schema update. Before the
 * update, old databases have the existing table renamed to DefaultInterfaceAccounts_Old with its
 * key constraints dropped, so the schema update can create a fresh table under the original name.
 * After the update, old rows whose Id is not yet present are copied in with their GLAccountId, and
 * the old table is dropped. The updater also drops InterfaceAccountTypes if present, widens a
 * permissions column, and sets GLAccounts.HasChildInCoa by version.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using DevExpress.ExpressApp.Validation;
using DevExpress.Xpo.DB;
using PelriNo.Report;
using PelriNo.Security;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Data.Filtering.Helpers;
using SYSAVEL.ERP.Sys.Plugin.Base;
using DevExpress.ExpressApp.Security.Strategy;
using PelriNo.Enums;
using DevExpress.Data;



namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class Updater : ModuleUpdater
    {

        public Updater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            if (IsTableExists("DefaultInterfaceAccounts_Old"))
            {
                // Rows already in the new table are kept, and the old row for that Id is
                // discarded.
                ExecuteNonQueryCommand("Insert into DefaultInterfaceAccounts(Id, GLAccountId) SELECT Id, GLAccountId From DefaultInterfaceAccounts_Old WHERE Id NOT IN(SELECT Id From DefaultInterfaceAccounts)", false);
                DropTable("DefaultInterfaceAccounts_Old", false);
            }

            if (IsTableExists("InterfaceAccountTypes")) DropTable("InterfaceAccountTypes", false);
            if (IsTableExists("SecuritySystemFormPermissionsObject")) ExecuteNonQueryCommand("ALTER TABLE SecuritySystemFormPermissionsObject ALTER COLUMN Permissions NVARCHAR(max)", false);

            if (CurrentDBVersion <= new Version("2019.1.0.4"))
            {
                // Marks each account that has at least one child whose SpecialAccountId is neither
                // 14 nor 15.
                string script = @"update gla
                            set gla.HasChildInCoa = 1
                            from GLAccounts gla
                            where exists (select top 1 1 from GLAccounts acc where acc.ParentId = gla.Id and acc.SpecialAccountId <> 14 and acc.SpecialAccountId <> 15)";
                ExecuteNonQueryCommand(script, false);
            }

            if (CurrentDBVersion <= new Version("2019.1.1.6"))
            {
                // For databases old enough to run both blocks, this runs after the one above, so
                // only the accounts it left NULL become 0.
                string script = @"update GLAccounts set HasChildInCoa = 0 where HasChildInCoa is null";
                ExecuteNonQueryCommand(script, false);
            }
        }


        public override void UpdateDatabaseBeforeUpdateSchema()
        {
            base.UpdateDatabaseBeforeUpdateSchema();
            if (CurrentDBVersion <= new Version("2013.4.49.0"))
            {
                // The rename happens only once: if the _Old table already exists, the current
                // table is left alone.
                if (!IsTableExists("DefaultInterfaceAccounts_Old") && IsTableExists("DefaultInterfaceAccounts"))
                {
                    RenameTable("DefaultInterfaceAccounts", "DefaultInterfaceAccounts_Old");
                }

                if (IsTableExists("DefaultInterfaceAccounts_Old"))
                {
                    DropConstraint("DefaultInterfaceAccounts_Old", "PK_DefaultInterfaceAccounts");
                    DropConstraint("DefaultInterfaceAccounts_Old", "FK_DefaultInterfaceAccounts_GLAccountId");
                }
            }
        }

    }
}
