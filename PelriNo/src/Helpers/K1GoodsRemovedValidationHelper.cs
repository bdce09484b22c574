/*
 * Builds a short text naming the payment and bill documents whose K1 goods-removed records point
 * at a given journal, bill or APDN detail row. One raw SQL query through the XPO session finds the
 * matching K1GoodsRemoved ids. Each record is then loaded by key and its document code is sorted
 * into a payments list or a bills list.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System.Collections.Generic;
using PelriNo.BO.GL;
using System;
using PelriNo.BO.Purchase;
using System.Linq;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Helpers {
    public class K1GoodsRemovedValidationHelper {

        public string GetK1GoodsRemovedDocuments(Session session, Guid itemId) {
            string message = string.Empty;

            // The same id is tested against all three source-detail columns, so a match in any one
            // counts. Distinct lists a record once even when several of its detail rows match.
            SelectedData result = session.ExecuteQuery(@"Select Distinct K.K1GoodsRemovedId 
From K1GoodsRemovedDetails K
Where K.FromJournalDetailId = @ItemId Or K.FromBillDetailId = @ItemId Or K.FromAPDNDetailId = @ItemId",
            new string[] { "@ItemId" }
            , new object[] { itemId });

            List<string> payments = new List<string>();
            List<string> bills = new List<string>();
            foreach (SelectStatementResultRow row in result.ResultSet[0].Rows) {
                K1GoodsRemoved doc = session.GetObjectByKey<K1GoodsRemoved>((Guid)row.Values[0]);
                // A record with both Payment and Bill set is listed only under payments; a record
                // with neither is skipped.
                if (doc.Payment != null)
                    payments.Add(doc.Payment.DocCode);
                else if (doc.Bill != null)
                    bills.Add(doc.Bill.DocCode);
            }

            if (payments.Count > 0)
                message = string.Format(" [Payments: {0}]", string.Join(", ", payments));

            // Appends with += so bills follow payments, for example " [Payments: P1] [Bills: B1]";
            // with no matches the result stays empty.
            if (bills.Count > 0)
                message += string.Format(" [Bills: {0}]", string.Join(", ", bills));

            return message;
        }
    }
}
