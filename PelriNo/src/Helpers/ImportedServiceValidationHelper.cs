/*
 * Finds the imported-service matches that reference a journal, bill or AP debit-note detail line.
 * It collects the document codes of their payments into a bracketed text with a leading space, or
 * returns an empty string if there are none. The save variant counts only matches whose amount
 * exceeds the new amount, while the delete variant counts every match.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO.AP;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    public class ImportedServiceValidationHelper
    {
        /// <summary>
        /// The comparison is strict: a match of 100 is reported for a new amount of 80 but not for
        /// 100. Distinct loads each match once, and matches without a payment are skipped.
        /// </summary>
        public string GetImportedServiceDocumentsOnSave(Session session, Guid itemId, decimal amount)
        {
            var result = string.Empty;
            SelectedData sd = session.ExecuteQuery(@"Select Distinct I.ImportedServiceMatchedId 
From ImportedServiceMatchedDetails I
Where (I.FromJournalDetailId = @ItemId Or I.FromBillDetailId = @ItemId Or I.FromAPDNDetailId = @ItemId) And I.Amount > @Amount", new string[] { "@ItemId", "@Amount" }, new object[] { itemId, amount });
            var docs = new List<string>();
            foreach (var r in sd.ResultSet[0].Rows)
            {
                var iMatched=session.GetObjectByKey<ImportedServiceMatched>(r.Values[0]);
                if (iMatched.Payment != null) docs.Add(iMatched.Payment.DocCode);
            }
            if (docs.Count > 0) result = string.Format(" [Pay bills: {0}]", string.Join(", ", docs));
            return result;
        }
        /// <summary>
        /// Unlike the save check, this reports every match that references the line, whatever its
        /// amount.
        /// </summary>
        public string GetImportedServiceDocumentsOnDelete(Session session, Guid itemId)
        {
            var result = string.Empty;
            SelectedData sd = session.ExecuteQuery(@"Select Distinct I.ImportedServiceMatchedId 
From ImportedServiceMatchedDetails I
Where (I.FromJournalDetailId = @ItemId Or I.FromBillDetailId = @ItemId Or I.FromAPDNDetailId = @ItemId)", new string[] { "@ItemId" }, new object[] { itemId });
            var docs = new List<string>();
            foreach (var r in sd.ResultSet[0].Rows)
            {
                var iMatched = session.GetObjectByKey<ImportedServiceMatched>(r.Values[0]);
                if (iMatched.Payment != null) docs.Add(iMatched.Payment.DocCode);
            }
            if (docs.Count > 0) result = string.Format(" [Pay bills: {0}]", string.Join(", ", docs));
            return result;
        }
    }
}
