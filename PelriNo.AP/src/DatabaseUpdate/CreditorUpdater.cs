/*
 * Reshapes the Creditors table across versions. Before the schema update it drops three foreign
 * keys, fills null cycle and statement-type ids, and widens the phone, fax, registration and email
 * columns. After the schema update it folds the IsSuspended flag into the status text column. Each
 * step has an inclusive version test, so an old enough database runs every block in order. The
 * base class runs last before the schema update but first after it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using System;

namespace PelriNo.AP.DatabaseUpdate
{
    public class CreditorUpdater : SYSAVELModuleUpdater
    {
        public CreditorUpdater(IObjectSpace objectSpace, Version currentDBVersion)
            : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseBeforeUpdateSchema()
        {
            if (CurrentDBVersion <= new Version("2015.1.0.0"))
            {
                // The IsTableExists guard means a database without a Creditors table skips the
                // constraint drops and the null fills.
                if (IsTableExists("Creditors"))
                {
                    DropConstraint("Creditors", "FK_Creditors_BillingCycles");
                    DropConstraint("Creditors", "FK_Creditors_StatementCycles");
                    DropConstraint("Creditors", "FK_Creditors_StatementTypes");
                    // Each null BillingCycleId, StatementCycleId and StatementTypeId becomes 1;
                    // the fills come after their foreign keys are dropped.
                    ExecuteNonQueryCommand("UPDATE Creditors Set BillingCycleId = 1 Where BillingCycleId Is Null", true);
                    ExecuteNonQueryCommand("UPDATE Creditors Set StatementCycleId = 1 Where StatementCycleId Is Null", true);
                    ExecuteNonQueryCommand("UPDATE Creditors Set StatementTypeId = 1 Where StatementTypeId Is Null", true);
                }
            }

            if (CurrentDBVersion <= new Version("2015.1.4.5"))
            {
                // A database at 2015.1.0.0 matches both this block and the one above; one at
                // 2015.1.4.6 matches neither.
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN PhoneNo1 varchar(100)", true);
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN PhoneNo2 varchar(100)", true);
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN FaxNo1 varchar(100)", true);
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN FaxNo2 varchar(100)", true);
            }

            if (CurrentDBVersion <= new Version("2019.1.0.7"))
            {
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN RegistrationNo VARCHAR(40)", true);
            }

            if (CurrentDBVersion <= new Version("2021.1.0.3"))
            {
                ExecuteNonQueryCommand("ALTER TABLE CREDITORS ALTER COLUMN EMAIL NVARCHAR(250)", true);
            }

            base.UpdateDatabaseBeforeUpdateSchema();
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            if (CurrentDBVersion <= new Version("2018.1.1.4"))
            {
                // Once IsSuspended is dropped below, a later run finds no column and skips this
                // block.
                if (this.IsColumnExists("Creditors", "IsSuspended"))
                {
                    // IsSuspended 1 maps to SUSPENDED, and 0 or null maps to ACTIVE. Both updates
                    // must run before the column is dropped, because they read it.
                    this.ExecuteNonQueryCommand(@"update creditors set status = 'SUSPENDED' where isSuspended = 1", true);
                    this.ExecuteNonQueryCommand(@"update creditors set status = 'ACTIVE' where isSuspended = 0 or IsSuspended is null", true);

                    this.ExecuteNonQueryCommand("alter table creditors drop column IsSuspended", true);
                }
            }

            // This runs between the two 2018.1.1.4 blocks, so for an old database the width change
            // comes before the final null fill.
            if (CurrentDBVersion <= new Version("2021.1.0.5")) this.ExecuteNonQueryCommand("alter table creditors alter column status varchar(20)", false);

            if (CurrentDBVersion <= new Version("2018.1.1.4"))
            {
                // Catches rows whose status is still null, including those in databases where no
                // IsSuspended column existed to convert from.
                this.ExecuteNonQueryCommand(@"update creditors set status = 'ACTIVE' where status is null", true);
            }
        }
    }
}
