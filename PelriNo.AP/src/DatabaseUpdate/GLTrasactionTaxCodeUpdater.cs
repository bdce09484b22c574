/*
 * Runs the inherited UpdateTransactionTaxCode for the bill, AP credit-note and AP debit-note
 * detail tables, then the base after-schema step. This class adds no version test of its own.
 */
using DevExpress.ExpressApp;

namespace PelriNo.AP.DatabaseUpdate
{
    public class GLTrasactionTaxCodeUpdater : BS.Database.DatabaseUpdate.UpdateTaxCodeIdInGLTransaction
    {
        public GLTrasactionTaxCodeUpdater(IObjectSpace objectSpace, System.Version currentDBVersion)
            : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            this.UpdateTransactionTaxCode("BillDetails");
            this.UpdateTransactionTaxCode("APCNDetails");
            this.UpdateTransactionTaxCode("APDNDetails");

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
