/*
 * RdoDataUpdater migrates the RDOData table during both stages of the module update. Before the
 * schema update, databases at or below 2017.0.0.2 have RDOCode changed from int to varchar through
 * a temporary column, with values left-padded to three digits. After the schema update, Philippine
 * databases at or below 2018.1.0.8 lose the leading zero on codes ending in A or B.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Updating;
using DevExpress.Xpo.DB;
using System.Linq.Expressions;
using PelriNo.Common;
using System.Security.Cryptography;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class RdoDataUpdater : ModuleUpdater
    {
        public RdoDataUpdater(IObjectSpace objectSpace, Version currentDbVersion) : base(objectSpace, currentDbVersion) { }

        public override void UpdateDatabaseBeforeUpdateSchema()
        {
            // Make RDOCode column in RDOData from int to string
            if (CurrentDBVersion <= new Version("2017.0.0.2"))
            {
                if (IsTableExists("RDOData"))
                {
                    var dataType = ExecuteScalarCommand("SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'RDOData' AND COLUMN_NAME = 'RDOCode'", true);
                    // Only an int column type means the column still has the old type; after conversion
                    // the type is varchar and this block is skipped on a rerun.
                    if ("int".Equals(dataType as string, StringComparison.OrdinalIgnoreCase))
                    {
                        ExecuteNonQueryCommand("ALTER TABLE dbo.RDOData ADD StrRDOCode VARCHAR(20)", true);
                        // RTRIM turns the int into text and REPLICATE pads it with zeros, so 7
                        // becomes '007'.
                        ExecuteNonQueryCommand("UPDATE RDOData SET StrRDOCode = REPLICATE('0',3-LEN(RTRIM(RDOCode))) + RTRIM(RDOCode)", false);
                        // The index is dropped first because SQL Server will not drop a column
                        // that an index still uses.
                        DropIndex("RDOData", "iRDOCode_RDOData");
                        DropColumn("RDOData", "RDOCode");
                        RenameColumn("RDOData", "StrRDOCode", "RDOCode");
                    }
                }
            }


        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            SystemData country = ObjectSpace.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "CountryCode"));

            // If the CountryCode row is missing, country?.SystemDataValue is null, so this step is
            // skipped.
            if (CurrentDBVersion <= new Version("2018.1.0.8") && (country?.SystemDataValue == "PH"))
            {
                // STUFF removes the first character, so '07A' becomes '7A'.
                if (IsTableExists("RDOData"))
                    ExecuteNonQueryCommand(@"UPDATE RDOData SET RDOCode = STUFF(RDOCode,1,1,'') WHERE RDOCode LIKE '0%A' OR RDOCode LIKE '0%B'", false);
            }
        }
    }
}
