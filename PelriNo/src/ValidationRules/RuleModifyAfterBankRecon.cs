/*
 * Warning rule for documents tied to a bank reconciliation. A document that reports
 * UpdateBankReconNeeded is queued in BankReconciliationHelper and passes. Otherwise, when the
 * system option is on, the rule fails if a BankReconciliation whose DocumentId equals the
 * document's id (for a journal line, its journal's id) has a clear date set. IsValidInternal
 * replaces the base logic instead of calling it, so the criteria from the properties is not
 * evaluated here.
 */
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Sales;
using PelriNo.Interfaces;
using System;

namespace PelriNo.ValidationRules
{
    public class RuleModifyAfterBankRecon : RuleCriteriaBySystemOption
    {
        public RuleModifyAfterBankRecon(IRuleCriteriaBySystemOptionProperties properties) : base(properties)
        {
        }

        /// <summary>
        /// Static so that every subscription below uses an equal delegate, which lets the removal
        /// match an earlier addition.
        /// </summary>
        static void ClearBankReconToUpdate(object sender, EventArgs e) => BankReconciliationHelper.ClearBankReconToUpdate();

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            var os = (XPObjectSpace)targetObjectSpace;
            // Returned with every result; it is shown only when the rule fails.
            errorMessageTemplate = "System option [Allow Modify After Bank Recon] is enabled. The Bank Reconciliation's Clear Date will be reset if you are proceed to save this document!";

            // A document that needs its reconciliation updated passes without the warning. The
            // reconciliation's document id (a journal line's journal) and current clear date are
            // recorded first.
            if (this.TargetObject is ISupportBankRecon documentToUpdateBankRecon)
            {
                if (documentToUpdateBankRecon.UpdateBankReconNeeded)
                {
                    // The pending list is cleared once the save is committed, so every document
                    // of the save stays queued until then.
                    os.Committed -= ClearBankReconToUpdate;
                    // The removal just above keeps a single subscription per object space even
                    // when many documents of the same save are validated.
                    os.Committed += ClearBankReconToUpdate;
                    BankReconciliationHelper.AddBankReconToUpdate(documentToUpdateBankRecon.BankRecon.DocumentId, documentToUpdateBankRecon.BankRecon.ClearDate);
                    return true;
                }
            }

            Session session = os.Session;

            // A false option value passes every document that reaches this point.
            var isSelected = SystemData.GetSystemData<bool>(session, this.Properties.SystemOption, this.Properties.DefaultOption);
            if (!isSelected)
                return true;

            // Each branch looks up the reconciliation by the owning document's id, and the true
            // argument makes FindObject also see objects not yet committed in this object space. A
            // ClearDate above DateTime.MinValue means a clear date was set, and then the rule
            // fails. Targets of any other type pass.
            if (this.TargetObject is DocBaseObject)
            {
                Guid id = ((DocBaseObject)this.TargetObject).Id;
                var bankRecon = os.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", id), true);
                if (bankRecon != null && bankRecon.ClearDate > DateTime.MinValue)
                    return false;
            }
            else if (this.TargetObject is JournalDetail)
            {
                Guid id = ((JournalDetail)this.TargetObject).Journal.Id;
                var bankRecon = os.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", id), true);
                if (bankRecon != null && bankRecon.ClearDate > DateTime.MinValue)
                    return false;
            }
            else if (this.TargetObject is SalesBaseObject)
            {
                Guid id = ((SalesBaseObject)this.TargetObject).Id;
                var bankRecon = os.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", id), true);
                if (bankRecon != null && bankRecon.ClearDate > DateTime.MinValue)
                    return false;
            }
            else if (this.TargetObject is BO.Purchase.PurchaseBaseObject)
            {
                Guid id = ((BO.Purchase.PurchaseBaseObject)this.TargetObject).Id;
                var bankRecon = os.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", id), true);
                if (bankRecon != null && bankRecon.ClearDate > DateTime.MinValue)
                    return false;
            }

            return true;
        }
    }
}
