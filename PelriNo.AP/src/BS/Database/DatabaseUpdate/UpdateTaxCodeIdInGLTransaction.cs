using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;

namespace BS.Database.DatabaseUpdate
{
    /// <summary>
    /// Copies the tax code of a detail line onto the GL transactions it posted.
    /// </summary>
    public class UpdateTaxCodeIdInGLTransaction : ModuleUpdater
    {
        public UpdateTaxCodeIdInGLTransaction(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        protected void UpdateTransactionTaxCode(string detailTableName)
        {
            ExecuteNonQueryCommand(string.Format("UPDATE G SET G.TaxCodeId = D.TaxCodeId FROM GLTransactions G JOIN {0} D ON D.Id = G.TransactionId WHERE G.TaxCodeId IS NULL", detailTableName), true);
        }
    }
}
