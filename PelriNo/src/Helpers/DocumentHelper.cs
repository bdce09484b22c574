/*
 * Resolves a document, given either its object key or its document code, to the business object
 * type that represents it, or to its raw document type code. Both public methods run the same
 * two-way query against the VW_Documents view in a fresh Session: a value that converts to a key
 * is matched on DocumentId, and anything else is matched on DocumentCode. GetDocumentTypeByKey
 * then maps the returned code through a fixed switch. Two integration types are instead found by
 * name among the loaded assemblies, so the helper works without referencing them. No state is kept
 * between calls.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO.Stock;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using PelriNo.Sys.Security;
using System;
using PelriNo.BO.Sales;
using PelriNo.BO.AP;
using PelriNo.BO.Purchase;
using PelriNo.BO.GL;
using PelriNo.BO.AR;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.AdvanceCurrency;
using PelriNo.BO.PointManagement;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Maps document ids or codes to business object types using the VW_Documents view.
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// Tries the value as an object key first and falls back to matching the document code.
        /// Returns null for unknown or missing documents.
        /// </summary>
        public static Type GetDocumentTypeByKey(object keyOrUniqueCode)
        {
			// The integration types are resolved by name at run time. The lookup returns null
			// when their assembly is not loaded, so MBCB and JP then resolve to null.
			Type typeMaybank2e = FindLoadedType("BS.Integrations.BO.Maybank2eDataExport");
			// Both lookups run on every call, before the query, whatever code the document turns
			// out to have.
			Type typeJomPay = FindLoadedType("BS.Integrations.BO.JomPayDataExport");

			// Opens its own short-lived session, separate from any caller's unit of work.
			using (Session session = new Session())
            {
                // sql holds the DocumentType code returned by the query, not SQL text; the as cast
                // leaves it null when no row matches or the column is not a string.
                string sql = null;
                // ToString is called on the argument, so a null argument throws here instead of
                // returning null. A non-null key from ConvertToKey selects the DocumentId query;
                // otherwise the original value is compared with DocumentCode.
                object keyValue = ObjectKeyHelper.ConvertToKey(keyOrUniqueCode.ToString());
                if (keyValue != null)
                    sql = session.ExecuteScalar(@"SELECT DocumentType FROM VW_Documents Where DocumentId = @Id", new string[] { "@Id" }, new object[] { keyValue }) as string;
                else
                    sql = session.ExecuteScalar(@"SELECT DocumentType FROM VW_Documents Where DocumentCode = @Code", new string[] { "@Code" }, new object[] { keyOrUniqueCode }) as string;
                // A null code matches no case, because a C# string switch never matches null, so
                // control falls through to the final return null.
                switch (sql)
                {
                    // Matching is exact and case-sensitive: "SI" gives SalesInvoices, but "si"
                    // returns null.
                    case "QT":
                        return typeof(Quotations);
                    case "SO":
                        return typeof(SalesOrders);
                    case "DO":
                        return typeof(DeliveryOrders);
                    case "SI":
                        return typeof(SalesInvoices);
                    case "CS":
                        return typeof(CashSales);
                    case "SCN":
                        return typeof(SalesCN);
                    case "SDN":
                        return typeof(SalesDN);
                    case "PR":
                        return typeof(PurchaseRequisitions);
                    case "PO":
                        return typeof(PurchaseOrders);
                    case "GRN":
                        return typeof(GoodsReceivedNotes);
                    case "PI":
                        return typeof(PurchaseInvoices);
                    case "CP":
                        return typeof(CashPurchases);
                    case "CCN":
                        return typeof(PurchaseReturns);
                    case "CDN":
                        return typeof(PurchaseDN);
                    case "JV":
                        return typeof(Journal);
                    case "OR":
                        return typeof(Receipt);
                    case "PV":
                        return typeof(Payment);
                    case "INV":
                        return typeof(Invoices);
                    case "APCN":
                        return typeof(APCN);
                    case "APDN":
                        return typeof(APDN);
                    case "ARDN":
                        return typeof(ARDN);
                    case "ARCN":
                        return typeof(ARCN);
                    case "SADJ":
                        return typeof(StockAdjustments);
                    case "SIN":
                        return typeof(StockIns);
                    case "SOUT":
                        return typeof(StockOuts);
                    case "SOB":
                        return typeof(StockOB);
                    case "BIL":
                        return typeof(Bills);
                    // ST and STT both map to stock transfers.
                    case "ST":
                    case "STT":
                        return typeof(StockTransfers);
                    case "DSAM":
                        return typeof(StockDisassembly);
                    case "SAM":
                        return typeof(StockAssembly);
                    case "STA":
                        return typeof(StockTakeAdjustment);
                    case "ARDP":
                        return typeof(DebtorDeposits);
                    case "APDP":
                        return typeof(CreditorDeposits);
                    case "SAO":
                        return typeof(StockAssemblyOrder);
                    case "FAA":
                        return typeof(ForeignAccountAdjustment);
                    case "STK":
                        return typeof(StockTake);
                    case "PMA":
                        return typeof(PointAdjustment);
                    case "PMR":
                        return typeof(PointRedemption);
                    case "FGP":
                        return typeof(FinishedGoodsProduces);
					// Unlike the other cases, MBCB and JP return a Type resolved at run time that
					// may be null, so a caller cannot tell an unloaded integration from an unknown
					// code.
					case "MBCB":
						return typeMaybank2e;
					case "JP":
						return typeJomPay;
				}
            }
            // Reached for a missing document, a null code, or any code not listed above.
            return null;
        }

        private static Type FindLoadedType(string fullName)
        {
            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and the core library, so the loop below checks each loaded assembly in turn and
            // returns the first match.
            Type type = Type.GetType(fullName);
            if (type != null)
                return type;
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Returns the raw DocumentType code, or null when no document matches.
        /// </summary>
        public static string GetDocumentTypeNameByKey(object keyOrUniqueCode)
        {
            // Runs the same id-then-code query as GetDocumentTypeByKey but returns the code
            // itself, which keeps distinctions that the type mapping merges, such as ST versus
            // STT.
            using (Session session = new Session())
            {
                string sql = null;
                object keyValue = ObjectKeyHelper.ConvertToKey(keyOrUniqueCode.ToString());
                if (keyValue != null)
                    sql = session.ExecuteScalar(@"SELECT DocumentType FROM VW_Documents Where DocumentId = @Id", new string[] { "@Id" }, new object[] { keyValue }) as string;
                else
                    sql = session.ExecuteScalar(@"SELECT DocumentType FROM VW_Documents Where DocumentCode = @Code", new string[] { "@Code" }, new object[] { keyOrUniqueCode }) as string;
                // Returning inside the using block still disposes the session after the scalar is
                // read.
                return sql;
            }
        }
    }
}
