/*
 * On every update, ensures a first-level ValidPostingPeriods row exists, inserting an active
 * default through SQL when none is found. For older databases it also fills UserName on
 * lower-level rows from SecuritySystemUser, matching each user's Oid, cast to text, against the
 * stored UserId.
 */
using System;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.BO.Maint;
using DevExpress.Data.Filtering;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class ValidPostingUserNameUpdater : ModuleUpdater
    {
        public ValidPostingUserNameUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            var vpp = ObjectSpace.FindObject<ValidPostingPeriods>(new BinaryOperator("IsFirstLevel", true));

            if (vpp == null)
                ExecuteNonQueryCommand("Insert into ValidPostingPeriods (IsFirstLevel,IsActive,UserName) values (1,1, '~ DEFAULT POSTING PERIOD')", false);

            if (CurrentDBVersion <= new Version("2016.0.1.8"))
            {
                ExecuteNonQueryCommand(@"UPDATE VPP 
SET VPP.UserName = SSU.UserName
FROM dbo.ValidPostingPeriods VPP JOIN dbo.SecuritySystemUser SSU
ON CAST(SSU.Oid AS NVARCHAR(100)) = VPP.UserId
WHERE VPP.IsFirstLevel = 0", false);
            }

        }
    }
}
