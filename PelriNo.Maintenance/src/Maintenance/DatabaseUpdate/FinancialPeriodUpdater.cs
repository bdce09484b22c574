/*
 * For databases at or below the checked version, moves the first financial period length setting
 * in SystemData from code LengthOfFirstFiscalPeriod to FirstFinancialPeriodLength. When both codes
 * exist, the old value is copied over the new row and the old row is deleted. When only the old
 * code exists, the row's code is renamed in place. When the old code is absent, nothing changes.
 */
using System;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using Fasterflect;
using DevExpress.ExpressApp;
using PelriNo.BO.Maint;
using DevExpress.Xpo;

namespace PelriNo.Maintenance.DatabaseUpdate
{
    public class FinancialPeriodUpdater : ModuleUpdater
    {
        public FinancialPeriodUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            if (CurrentDBVersion <= new Version("2015.1.5.9"))
            {
                bool recordExists = CheckIfRecordExist();

                if (recordExists)
                {
                    // Record exist for both FirstFinancialPeriodLength and LengthOfFirstFinancialPeriod
                    if (CheckIfFirstRecordExist())
                    {
                        // The copy must run before the delete, because its subquery reads the row
                        // that the next statement removes.
                        ExecuteNonQueryCommand("UPDATE SystemData SET SystemDataValue = (SELECT SystemDataValue FROM SystemData WHERE SystemDataCode = 'LengthOfFirstFiscalPeriod') WHERE SystemDataCode = 'FirstFinancialPeriodLength'", false);
                        ExecuteNonQueryCommand("DELETE FROM SystemData WHERE SystemDataCode = 'LengthOfFirstFiscalPeriod'", false);
                    }
                    else // Record do not exist for FirstFinancialPeriodLength
                        ExecuteNonQueryCommand("UPDATE SystemData SET SystemDataCode = 'FirstFinancialPeriodLength' WHERE SystemDataCode = 'LengthOfFirstFiscalPeriod'", false);
                }
            }
        }

        /// <summary>
        /// Check for the LengthOfFirstFiscalPeriod SystemDataCode value
        /// </summary>
        private bool CheckIfRecordExist()
        {
            object exist = ExecuteScalarCommand("SELECT SystemDataValue FROM SystemData WHERE SystemDataCode = 'LengthOfFirstFiscalPeriod'", true);

            return exist != null ? true : false;
        }

        private bool CheckIfFirstRecordExist()
        {
            // Called only after CheckIfRecordExist returns true; its result decides between
            // copying onto an existing new row and renaming the old one.
            object exist = ExecuteScalarCommand("SELECT SystemDataValue FROM SystemData WHERE SystemDataCode = 'FirstFinancialPeriodLength'", true);

            return exist != null ? true : false;
        }
    }
}
