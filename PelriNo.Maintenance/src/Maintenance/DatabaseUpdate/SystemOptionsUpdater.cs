/*
 * Adds and migrates SystemData settings by database version. Before the schema update it drops the
 * SystemOptions table and inserts setting rows, each guarded by NOT EXISTS so that a code already
 * present keeps its value. After the schema update it derives report date-time stamp flags from
 * ReportDateTimeStamp, then rewrites that setting's stored values. Each block runs only when
 * CurrentDBVersion is at or below its own bound, so a database several versions behind runs every
 * later block in order.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using PelriNo.BO.Maint;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class SystemOptionsUpdater : ModuleUpdater
    {
        public SystemOptionsUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseBeforeUpdateSchema()
        {
            if (CurrentDBVersion <= new Version("2015.1.2.1"))
            {
                if (IsTableExists("SystemOptions")) DropTable("SystemOptions", true);
            }

            if (CurrentDBVersion <= new Version("2017.5.2.0"))
            {
                // UseMPERS is added only when a CountryCode row exists and its value is in this
                // list.
                var countryCode = ObjectSpace.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "CountryCode"));
                string[] uam = new string[] { "PH", "MM", "VN", "TH", "LA", "KH", "ID", "US", "LK" };
                if (countryCode != null && uam.Contains(countryCode.SystemDataValue))
                {
                    // The code fills {0} twice, once for the insert and once for the NOT EXISTS
                    // check.
                    var scriptUAM = string.Format("Insert into SystemData(SystemDataCode, SystemDataValue) select '{0}', '{1}' where NOT EXISTS (SELECT  1 FROM SystemData WHERE SystemDataCode = '{0}')", "UseMPERS", "True");
                    ExecuteNonQueryCommand(scriptUAM, false);
                }
            }
            if (CurrentDBVersion <= new Version("2018.1.1.3"))
            {
                var script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'ShowCancelledWatermark','True' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'ShowCancelledWatermark')";
                ExecuteNonQueryCommand(script, false);
            }

            if (CurrentDBVersion <= new Version("2019.1.0.5"))
            {
                var script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'AllowLowerCaseInGLAccountDescription','True' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'AllowLowerCaseInGLAccountDescription')";
                ExecuteNonQueryCommand(script, false);
            }
            if (CurrentDBVersion <= new Version("2019.1.1.1"))
            {
                var script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'ForexPostingStrategy','Detailed' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'ForexPostingStrategy')";
                ExecuteNonQueryCommand(script, false);
            }

            if (CurrentDBVersion <= new Version("2019.1.1.4"))
            {
                // These three codes are inserted as a group, each with its own existence check, so
                // one that is already present does not block the others.
                var script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'UPGRADE_SERVER_DOMAIN','' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_DOMAIN')";
                ExecuteNonQueryCommand(script, false);
                script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'UPGRADE_SERVER_USERNAME','' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_USERNAME')";
                ExecuteNonQueryCommand(script, false);
                script = "insert into SystemData(SystemDataCode, SystemDataValue) select 'UPGRADE_SERVER_PASSWORD','' where not exists(SELECT 1 FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_PASSWORD')";
                ExecuteNonQueryCommand(script, false);
            }

            base.UpdateDatabaseBeforeUpdateSchema();
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            if (CurrentDBVersion <= new Version("2019.1.0.4"))
            {
                // Both report stamp flags are added as True only when ReportDateTimeStamp exists
                // with a value other than DoNotDisplay; a flag that already exists is skipped.
                var script = @"IF EXISTS (SELECT 1 FROM SystemData WHERE SystemDataCode = 'ReportDateTimeStamp' AND SystemDataValue <> 'DoNotDisplay')
BEGIN
	IF NOT EXISTS (SELECT 1 FROM SystemData WHERE SystemDataCode = 'DateTimeStampInTransactionReports')
	INSERT INTO SystemData(SystemDataCode, SystemDataValue)	SELECT 'DateTimeStampInTransactionReports', 'True'
	
	IF NOT EXISTS (SELECT 1 FROM SystemData WHERE SystemDataCode = 'DateTimeStampInOtherReports')
	INSERT INTO SystemData(SystemDataCode, SystemDataValue) SELECT 'DateTimeStampInOtherReports','True'
END";
                ExecuteNonQueryCommand(script, false);
            }
            if (CurrentDBVersion <= new Version("2019.1.1.3"))
            {
                // The insert has no column list, so it depends on SystemData having exactly three
                // columns in this order, with the third set to 0.
                var script = @"if not exists (select top 1 1 from SystemData where SystemDataCode = 'ReportDateTimeStampLocation')
                            begin
                            insert into SystemData select 'ReportDateTimeStampLocation', 'Footer', 0
                            end";
                ExecuteNonQueryCommand(script, false);
            }

            // Runs after the stamp flag block above, which still compares against DoNotDisplay, an
            // old value that this rewrite replaces.
            if (CurrentDBVersion <= new Version("2021.1.0.4"))
            {
                // Converts old single values into comma-separated lists; for example, DateAndTime
                // becomes 'Date, Time' and DateTimeAndUser becomes 'Date, Time, User'. Values with
                // no match pass through the else branch unchanged.
                var script = @"update SystemData
set SystemDataValue = 
(case when SystemDataValue = 'Date' then 'Date'
when SystemDataValue = 'Time' then 'Time'
when SystemDataValue = 'DateAndTime' then 'Date, Time'
when SystemDataValue = 'DateTimeAndUser' then 'Date, Time, User'
when SystemDataValue = 'DoNotDisplay' then ''
else SystemDataValue end)
where SystemDataCode = 'ReportDateTimeStamp'";
                ExecuteNonQueryCommand(script, false);
            }
        }
    }
}
