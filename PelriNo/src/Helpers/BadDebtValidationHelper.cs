/*
 * Finds the documents that already refer to a transaction line or document through bad debt
 * processing and formats their codes as a message suffix. Each method runs raw SQL through the
 * session to collect distinct parent ids, loads each parent by key and gathers its DocCode. The
 * codes are then joined into bracketed groups. The relief methods look at bad debt relief details
 * and customer credit notes, the SST variants also match header id columns, and the recover method
 * looks at recover details and customer debit notes. An empty string means nothing was found.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Sales;
using System;
using System.Collections.Generic;
using System.Linq;


namespace PelriNo.Helpers
{
    public class BadDebtValidationHelper
    {
        /// <summary>
        /// Matches itemId against every source column of BadDebtReliefDetail, so the id may be a
        /// journal, bill, debit note, invoice or cash sales detail line, or a past document or bill
        /// id. A relief linked through several columns still yields its id once because of
        /// Distinct.
        /// </summary>
        public string GetBadDebtDocuments(Session session, Guid itemId)
        {
            string result = String.Empty;
            // The id is passed through the parameter names and values arrays, and the one @ItemId
            // parameter is reused in every OR branch.
            SelectedData badDebts = session.ExecuteQuery(@"Select Distinct BD.BadDebtReliefId 
        From BadDebtReliefDetail BD
        Where BD.FromJournalDetailId = @ItemId Or BD.FromBillDetailId = @ItemId Or BD.FromAPDNDetailId = @ItemId Or BD.FromInvoiceDetailId = @ItemId 
        Or BD.FromARDNDetailId = @ItemId Or BD.FromPastInvoiceId = @ItemId Or BD.FromPastARDNId = @ItemId Or BD.FromPastBillId = @ItemId Or BD.FromPastAPDNId = @ItemId
        Or BD.FromBillId = @ItemId or BD.FromCashSalesDetailId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });


            List<string> journals = new List<string>();
            // ResultSet[0] is the single result set of the one SELECT, and each row holds one
            // relief id in Values[0], cast straight to Guid.
            foreach (SelectStatementResultRow row in badDebts.ResultSet[0].Rows)
            {
                // GetObjectByKey is checked for null here, like the credit note lookup
                // further down. A missing relief record is skipped.
                BadDebtRelief badDebt = session.GetObjectByKey<BadDebtRelief>((Guid)row.Values[0]);
                if (badDebt != null && badDebt.Journal != null)
                    journals.Add(badDebt.Journal.DocCode);
            }
            
            // Credit notes are found through the bad debt link columns on their detail lines.
            // Distinct on ARCNId lists a note once even when several of its lines point at the
            // item.
            SelectedData arcns = session.ExecuteQuery(@"Select Distinct AD.ARCNId 
        From ARCNDetails AD
        Where AD.BDJournalDetailId = @ItemId Or AD.BDInvoiceDetailId = @ItemId Or AD.BDARDNDetailId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });

            List<string> creditNotes = new List<string>();
            foreach (SelectStatementResultRow row in arcns.ResultSet[0].Rows)
            {
                ARCN creditNote = session.GetObjectByKey<ARCN>((Guid)row.Values[0]);
                // GetObjectByKey returns null for an id with no loadable object, so such a note is
                // skipped rather than failing.
                if (creditNote != null)
                    creditNotes.Add(creditNote.DocCode);
            }

            // Builds a suffix with a leading space. For example, journals JV-1 and JV-2 plus note
            // CN-9 give " [Journals: JV-1, JV-2] [Customer Credit Notes: CN-9]".
            if (journals.Count > 0)
                result = String.Format(" [Journals: {0}]", String.Join(", ", journals));

            // Appends with +=, so when no journals were found the credit note group alone is
            // returned, still starting with a space.
            if (creditNotes.Count > 0)
                result += String.Format(" [Customer Credit Notes: {0}]", String.Join(", ", creditNotes));

            return result;
        }

        /// <summary>
        /// Gives the same lookup and output as the item-level GetBadDebtDocuments. The query also
        /// matches header id columns such as FromJournalId, FromInvoiceId and FromCashSalesId, so
        /// itemId may be a whole document rather than one of its lines.
        /// </summary>
        public string GetSSTBadDebtDocuments(Session session, Guid itemId)
        {
            string result = String.Empty;
            SelectedData badDebts = session.ExecuteQuery(@"Select Distinct BD.BadDebtReliefId 
        From BadDebtReliefDetail BD
        Where BD.FromJournalDetailId = @ItemId Or BD.FromBillDetailId = @ItemId Or BD.FromAPDNDetailId = @ItemId Or BD.FromInvoiceDetailId = @ItemId 
        Or BD.FromARDNDetailId = @ItemId Or BD.FromPastInvoiceId = @ItemId Or BD.FromPastARDNId = @ItemId Or BD.FromPastBillId = @ItemId Or BD.FromPastAPDNId = @ItemId
        Or BD.FromBillId = @ItemId or BD.FromCashSalesDetailId = @ItemId 
        Or BD.FromJournalId = @ItemId Or BD.FromBillId = @ItemId Or BD.FromAPDNId = @ItemId Or BD.FromInvoiceId = @ItemId 
        Or BD.FromARDNId = @ItemId Or BD.FromCashSalesId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });


            List<string> journals = new List<string>();
            foreach (SelectStatementResultRow row in badDebts.ResultSet[0].Rows)
            {
                BadDebtRelief badDebt = session.GetObjectByKey<BadDebtRelief>((Guid)row.Values[0]);
                if (badDebt.Journal != null)
                    journals.Add(badDebt.Journal.DocCode);
            }
            
            SelectedData arcns = session.ExecuteQuery(@"Select Distinct AD.ARCNId 
        From ARCNDetails AD
        Where AD.BDJournalDetailId = @ItemId Or AD.BDInvoiceDetailId = @ItemId Or AD.BDARDNDetailId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });

            List<string> creditNotes = new List<string>();
            foreach (SelectStatementResultRow row in arcns.ResultSet[0].Rows)
            {
                ARCN creditNote = session.GetObjectByKey<ARCN>((Guid)row.Values[0]);
                if (creditNote != null)
                    creditNotes.Add(creditNote.DocCode);
            }

            if (journals.Count > 0)
                result = String.Format(" [Journals: {0}]", String.Join(", ", journals));

            if (creditNotes.Count > 0)
                result += String.Format(" [Customer Credit Notes: {0}]", String.Join(", ", creditNotes));

            return result;
        }

        /// <summary>
        /// Resolves a document to its detail line ids by type, then runs the line-level relief and
        /// credit note queries once per line. All codes are gathered into one pair of lists before
        /// formatting.
        /// </summary>
        public string GetBadDebtDocuments(Session session, Guid DocId, string type)
        {
            string result = string.Empty;
            Guid[] Ids = null;
            // Type codes are matched exactly and case-sensitively against INV, ARDN, Bill, APDN
            // and CS, and any other value leaves Ids null.
            switch (type)
            {
                case "INV":
                    // Each case selects the Id of every detail row whose parent is DocId, fetched
                    // in one query.
                    Ids = session.Query<InvoiceDetails>().Where(o => o.Invoice.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "ARDN":
                    Ids = session.Query<ARDNDetails>().Where(o => o.ARDN.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "Bill":
                    Ids = session.Query<BillDetails>().Where(o => o.Bill.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "APDN":
                    Ids = session.Query<APDNDetails>().Where(o => o.APDN.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "CS":
                    Ids = session.Query<CashSalesDetails>().Where(o => o.CashSales.Id == DocId).Select(o => o.Id).ToArray();
                    break;
            }

            List<string> journals = new List<string>();
            List<string> creditNotes = new List<string>();
            // An unknown type returns empty here. A known type with no lines gives an empty array,
            // skips the loop and also ends empty.
            if (Ids == null)
                return string.Empty;
            // Distinct works within one query only, so a relief or credit note linked to two lines
            // of the document has its code added once per line.
            foreach (Guid Id in Ids)
            {
                SelectedData badDebts = session.ExecuteQuery(@"Select Distinct BD.BadDebtReliefId 
From BadDebtReliefDetail BD
Where BD.FromJournalDetailId = @ItemId Or BD.FromBillDetailId = @ItemId Or BD.FromAPDNDetailId = @ItemId Or BD.FromInvoiceDetailId = @ItemId 
Or BD.FromARDNDetailId = @ItemId Or BD.FromPastInvoiceId = @ItemId Or BD.FromPastARDNId = @ItemId Or BD.FromPastBillId = @ItemId Or BD.FromPastAPDNId = @ItemId
Or BD.FromBillId = @ItemId or BD.FromCashSalesDetailId = @ItemId",
                new string[] { "@ItemId" }, new object[] { Id });

                foreach (SelectStatementResultRow row in badDebts.ResultSet[0].Rows)
                {
                    BadDebtRelief badDebt = session.GetObjectByKey<BadDebtRelief>((Guid)row.Values[0]);
                    if (badDebt.Journal != null)
                        journals.Add(badDebt.Journal.DocCode);
                }

                SelectedData arcns = session.ExecuteQuery(@"Select Distinct AD.ARCNId 
From ARCNDetails AD
Where AD.BDJournalDetailId = @ItemId Or AD.BDInvoiceDetailId = @ItemId Or AD.BDARDNDetailId = @ItemId",
                    new string[] { "@ItemId" }, new object[] { Id });

                foreach (SelectStatementResultRow row in arcns.ResultSet[0].Rows)
                {
                    ARCN creditNote = session.GetObjectByKey<ARCN>((Guid)row.Values[0]);
                    if (creditNote != null)
                        creditNotes.Add(creditNote.DocCode);
                }
            }

            if (journals.Count > 0)
                result = String.Format(" [Journals: {0}]", string.Join(", ", journals));

            if (creditNotes.Count > 0)
                result += String.Format(" [Customer Credit Notes: {0}]", string.Join(", ", creditNotes));

            return result;
        }

        /// <summary>
        /// Unlike the line-level overload, this one queries the header table itself, so Ids holds
        /// just DocId, or nothing if no such document exists. That id is then matched against the
        /// same column set as the item-level SST method.
        /// </summary>
        public string GetSSTBadDebtDocuments(Session session, Guid DocId, string type)
        {
            string result = string.Empty;
            Guid[] Ids = null;
            switch (type)
            {
                case "INV":
                    Ids = session.Query<Invoices>().Where(o => o.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "ARDN":
                    Ids = session.Query<ARDN>().Where(o => o.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "Bill":
                    Ids = session.Query<Bills>().Where(o => o.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "APDN":
                    Ids = session.Query<APDN>().Where(o => o.Id == DocId).Select(o => o.Id).ToArray();
                    break;
                case "CS":
                    Ids = session.Query<CashSales>().Where(o => o.Id == DocId).Select(o => o.Id).ToArray();
                    break;
            }

            List<string> journals = new List<string>();
            List<string> creditNotes = new List<string>();
            if (Ids == null)
                return string.Empty;
            // Because Ids holds at most the one header id, this loop runs once or not at all.
            foreach (Guid Id in Ids)
            {
                SelectedData badDebts = session.ExecuteQuery(@"Select Distinct BD.BadDebtReliefId 
From BadDebtReliefDetail BD
Where BD.FromJournalDetailId = @ItemId Or BD.FromBillDetailId = @ItemId Or BD.FromAPDNDetailId = @ItemId Or BD.FromInvoiceDetailId = @ItemId 
Or BD.FromARDNDetailId = @ItemId Or BD.FromPastInvoiceId = @ItemId Or BD.FromPastARDNId = @ItemId Or BD.FromPastBillId = @ItemId Or BD.FromPastAPDNId = @ItemId
Or BD.FromBillId = @ItemId or BD.FromCashSalesDetailId = @ItemId Or BD.FromJournalId = @ItemId Or BD.FromBillId = @ItemId Or BD.FromAPDNId = @ItemId Or BD.FromInvoiceId = @ItemId 
Or BD.FromARDNId = @ItemId Or BD.FromCashSalesId = @ItemId",
                new string[] { "@ItemId" }, new object[] { Id });

                foreach (SelectStatementResultRow row in badDebts.ResultSet[0].Rows)
                {
                    BadDebtRelief badDebt = session.GetObjectByKey<BadDebtRelief>((Guid)row.Values[0]);
                    if (badDebt.Journal != null)
                        journals.Add(badDebt.Journal.DocCode);
                }

                SelectedData arcns = session.ExecuteQuery(@"Select Distinct AD.ARCNId 
From ARCNDetails AD
Where AD.BDJournalDetailId = @ItemId Or AD.BDInvoiceDetailId = @ItemId Or AD.BDARDNDetailId = @ItemId",
                    new string[] { "@ItemId" }, new object[] { Id });

                foreach (SelectStatementResultRow row in arcns.ResultSet[0].Rows)
                {
                    ARCN creditNote = session.GetObjectByKey<ARCN>((Guid)row.Values[0]);
                    if (creditNote != null)
                        creditNotes.Add(creditNote.DocCode);
                }
            }

            if (journals.Count > 0)
                result = String.Format(" [Journals: {0}]", string.Join(", ", journals));

            if (creditNotes.Count > 0)
                result += String.Format(" [Customer Credit Notes: {0}]", string.Join(", ", creditNotes));

            return result;
        }

        /// <summary>
        /// Collects the journals of bad debt recover records whose detail comes from the given
        /// journal detail line. It also collects customer debit notes whose lines record the given
        /// id as their RecoveredARCNDetailId.
        /// </summary>
        public string GetBadDebtRecoverDocuments(Session session, Guid itemId)
        {
            string result = String.Empty;
            SelectedData badDebts = session.ExecuteQuery(@"Select Distinct BD.BadDebtRecoverId 
From BadDebtRecoverDetail BD
Where BD.FromJournalDetailId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });


            List<string> journals = new List<string>();
            foreach (SelectStatementResultRow row in badDebts.ResultSet[0].Rows)
            {
                BadDebtRecover badDebt = session.GetObjectByKey<BadDebtRecover>((Guid)row.Values[0]);
                if (badDebt.Journal != null)
                    journals.Add(badDebt.Journal.DocCode);
            }
            
            // Rows here hold ARDN ids and are loaded as customer debit notes.
            SelectedData arcns = session.ExecuteQuery(@"Select Distinct AD.ARDNId 
From ARDNDetails AD
Where AD.RecoveredARCNDetailId = @ItemId",
            new string[] { "@ItemId" }, new object[] { itemId });

            List<string> debitNotes = new List<string>();
            foreach (SelectStatementResultRow row in arcns.ResultSet[0].Rows)
            {
                ARDN debitNote = session.GetObjectByKey<ARDN>((Guid)row.Values[0]);
                if (debitNote != null)
                    debitNotes.Add(debitNote.DocCode);
            }

            if (journals.Count > 0)
                result = String.Format(" [Journals: {0}]", String.Join(", ", journals));

            // The debit note group has its own label, giving for example " [Journals: JV-3]
            // [Customer Debit Notes: DN-4]".
            if (debitNotes.Count > 0)
                result += String.Format(" [Customer Debit Notes: {0}]", String.Join(", ", debitNotes));

            return result;
        }
    }
}
