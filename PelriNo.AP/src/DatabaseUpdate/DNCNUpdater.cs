/*
 * Replaces the BillId foreign key on AP credit and debit notes with the bill code stored as text
 * in the Bill column. For databases below 2017.5.1.1 it first widens APDN.BILL to nvarchar(30).
 * The column migrations depend on BillId existing rather than on the version, so after the column
 * is dropped they are skipped.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using System;

namespace PelriNo.AP.DatabaseUpdate
{
    public class DNCNUpdater : SYSAVELModuleUpdater
    {
        public DNCNUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // The test is strict: a database at exactly 2017.5.1.1 skips the widening.
            if (base.CurrentDBVersion < new Version("2017.5.1.1"))
            {
                base.ExecuteNonQueryCommand("ALTER TABLE APDN ALTER Column BILL nvarchar(30)", false);
            }

            if (this.IsColumnExists("APCN", "BillId"))
            {
                // Copies the bill code of each note before the key goes. Because the join is
                // inner, notes whose BillId matches no bill keep their old Bill value. The
                // constraint is dropped before the column it covers.
                this.ExecuteNonQueryCommand("UPDATE CN SET CN.Bill = B.BillCode FROM APCN CN JOIN Bills B ON CN.BillId = B.Id", false);

                this.DropConstraint("APCN", "FK_APCN_BillId");
                this.DropColumn("APCN", "BillId");
            }

            if (this.IsColumnExists("APDN", "BillId"))
            {
                this.ExecuteNonQueryCommand("UPDATE DN SET DN.Bill = B.BillCode FROM APDN DN JOIN Bills B ON DN.BillId = B.Id", false);

                this.DropConstraint("APDN", "FK_APDN_BillId");
                this.DropColumn("APDN", "BillId");
            }

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
