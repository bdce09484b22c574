/*
 * Computes a read-only credit-control summary for one debtor and exposes it as display properties.
 * The figures mean nothing until EvaluateCreditControl is called with a session; before that every
 * stored amount is zero. Limits come from a credit control record linked to the debtor's GL
 * account or, if there is none, from the debtor's credit limit matrix. The method then fills sales
 * order, delivery order, receivable, post-dated cheque and overdue amounts through LINQ queries
 * and raw SQL. The derived properties combine these stored amounts each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using PelriNo.Sys;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using PelriNo.Common;
using PelriNo.BO.AR;
using PelriNo.BO.Sales;
using DevExpress.ExpressApp.Editors;
using PelriNo.Interfaces;

namespace PelriNo.BO.Others
{
    /// <summary>
    /// Non-persistent, so nothing here is saved; each instance holds figures for the debtor passed
    /// to the constructor.
    /// </summary>
    [SysaVelModuleV2(ModuleValue2.BusinessObject)]
    [NonPersistent]
    public class CreditLimitInfo
    {
        /// <summary>
        /// Set to the accounting date at construction.
        /// </summary>
        DateTime asOfDate;
        /// <summary>
        /// The debtor whose figures are computed; the pass-through properties and every query read
        /// it.
        /// </summary>
        Debtors Debtor;
        public CreditLimitInfo(Debtors Debtor)
        {
            asOfDate = AccountDateHelper.Today();
            this.Debtor = Debtor;
        }

        /// <summary>
        /// Read straight from the debtor on each access.
        /// </summary>
        public string CompanyCode { get { return Debtor.CompanyCode; } }
        public string CompanyName { get { return Debtor.CompanyName; } }
        [VisibleInDetailView(false)]
        public bool IsPDChequeIncluded { get; private set; }
        /// <summary>
        /// The Appearance rule shows this item when IsPDChequeIncluded is false.
        /// </summary>
        [XafDisplayName("In P.D Cheque"), Appearance("IncludePDCheque", Visibility = ViewItemVisibility.Show, Criteria = "IsPDChequeIncluded = False")]
        public decimal OutstandingInPDCheque { get; private set; }
        [Appearance("CreditRequired", FontStyle = System.Drawing.FontStyle.Bold), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditRequired { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditLimit { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal AdditionalCreditLimit { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueLimit { get; private set; }
        [XafDisplayName("In SO"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingInSO { get; private set; }
        [XafDisplayName("In DO"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingInDO { get; private set; }
        /// <summary>
        /// Ignores SO, DO and post-dated cheques. Example: limit 1000, additional 200, AR 900 gives
        /// 300.
        /// </summary>
        [XafDisplayName("Credit Limit Available Balance"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditLimitAvailableBalance { get { return CreditLimit + AdditionalCreditLimit - OutstandingInAR; } }
        [XafDisplayName("In AR"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingInAR { get; private set; }
        [XafDisplayName("In AR"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueInAR { get; private set; }
        /// <summary>
        /// Holds 0 after evaluation when no month threshold applies, although -1 is passed to the
        /// overdue query in that case.
        /// </summary>
        public int OverdueMonths { get; private set; }
        public int OverdueDays { get; private set; }
        [Appearance("OverDueAmount", FontColor = "Blue"), XafDisplayName("Overdue"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueAmount { get { if (IsPDChequeIncluded)return OverdueInAR - OutstandingInPDCheque; else return OverdueInAR; } }
        [Appearance("OutstandingAmount", FontColor = "Blue"), XafDisplayName("Outstanding"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingAmount { get { if (IsPDChequeIncluded)return OutstandingInSO + OutstandingInDO + OutstandingInAR - OutstandingInPDCheque; else return OutstandingInSO + OutstandingInDO + OutstandingInAR; } }
        [Appearance("CreditExceeded", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold, Criteria = "CreditExceeded > 0"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditExceeded { get { return OutstandingAmount + CreditRequired > CreditLimit ? OutstandingAmount + CreditRequired - CreditLimit - AdditionalCreditLimit : decimal.Zero; } }
        [Appearance("OverueExceeded", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold, Criteria = "OverdueExceeded > 0"), ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueExceeded { get { return OverdueAmount > OverdueLimit ? OverdueAmount - OverdueLimit : decimal.Zero; } }
        #region Evaluate
        /// <summary>
        /// Fills every private-set amount; the derived properties depend on these results.
        /// </summary>
        public void EvaluateCreditControl(Session session)
        {
            // With no GL account neither limit source is read, and all amounts stay at their zero
            // defaults.
            if (Debtor.GLAccount == null) return;
            // Projects only the needed columns and takes the first matching row; no ordering is
            // applied, so if several details match the account, which one is used is not fixed.
            var creditControlDetail = session.Query<CreditControlDetail>().Where(o => o.CreditControl.GLAccount.Id == Debtor.GLAccount.Id).Select(o => new
            {
                o.CreditControl.AdditionalCreditLimit,
                o.CreditControl.CreditLimit,
                o.CreditControl.OverDueLimit,
                o.CreditControl.IsPDChequeIncluded,
                o.CreditControl.OverDueDays,
                o.CreditControl.OverDueMonths,
                o.IsSuspended,
                o.SuspendReason,
                o.IfOverdueExceeds,
                o.IfCreditLimitExceeds
            }).FirstOrDefault();
            if (creditControlDetail != null)
            {
                AdditionalCreditLimit = creditControlDetail.AdditionalCreditLimit;
                IsPDChequeIncluded = creditControlDetail.IsPDChequeIncluded;
                CreditLimit = creditControlDetail.CreditLimit;
                OverdueLimit = creditControlDetail.OverDueLimit;
                // Read before the queries run and used in the final overdue adjustment.
                var creditRequired = CreditRequired;
                var paidAmount = GetPaidForCurrent(session);
                OutstandingInSO = GetAmountInSO(session);
                OutstandingInDO = GetAmountInDO(session);
                OutstandingInAR = GetOutstanding(session, Debtor.Id);
                // Totals the debtor's post-dated cheque receipts; IsNull makes the sum 0 when
                // there are none, so the decimal cast always gets a value.
                OutstandingInPDCheque = (decimal)session.ExecuteScalar("Select IsNull(SUM(NetTotalAmountLocal),0) from Receipts where IsPostDatedCheque = 1 and DebtorId = @DebtorId ", new string[] { "@DebtorId" }, new object[] { Debtor.Id });
                OverdueDays = creditControlDetail.OverDueDays;
                // A month threshold of 0 or less becomes -1. In the SQL, DATEDIFF in months is
                // greater than -1 for any document not dated after today, so this turns the month
                // test off.
                if (creditControlDetail.OverDueMonths > 0)
                    OverdueMonths = creditControlDetail.OverDueMonths;
                else OverdueMonths = -1;
                OverdueInAR = GetOverdue(session, Debtor.Id, OverdueMonths, OverdueDays);
                // Reset after the query so the displayed month count reads 0 rather than -1.
                if (OverdueMonths == -1)
                    OverdueMonths = 0;
                // Example: required 500, paid 200 in the current transaction adds 300 to the
                // overdue amount; if the paid amount is larger, nothing is added.
                if (creditRequired > paidAmount)
                    OverdueInAR += creditRequired - paidAmount;
            }
            else
            {
                // Fallback when no credit control detail matches the debtor's GL account.
                var cm = Debtor.CreditLimitMatrix;
                AdditionalCreditLimit = cm.AdditionalCreditLimit;
                IsPDChequeIncluded = cm.IncludePDCheque;
                CreditLimit = cm.CreditLimit;
                OverdueLimit = cm.OverDueLimit;
                var creditRequired = CreditRequired;
                var paidAmount = GetPaidForCurrent(session);
                OutstandingInSO = GetAmountInSO(session);
                OutstandingInDO = GetAmountInDO(session);
                OutstandingInAR = GetOutstanding(session, Debtor.Id);
                OutstandingInPDCheque = (decimal)session.ExecuteScalar("Select IsNull(SUM(NetTotalAmountLocal),0) from Receipts where IsPostDatedCheque = 1 and DebtorId = @DebtorId ", new string[] { "@DebtorId" }, new object[] { Debtor.Id });

                // The matrix holds one period and a type. Days type: days = value and months = -1,
                // so only the day test applies. Months type: days = 0 and months = value, so
                // documents must also be at least one day old.
                var overDueDays = cm.OverdueType == PeriodType.Days ? cm.OverdueMoreThan : 0;
                var overDueMonths = cm.OverdueType == PeriodType.Months ? cm.OverdueMoreThan : -1;
                OverdueDays = overDueDays;
                OverdueMonths = overDueMonths;
                OverdueInAR = GetOverdue(session, Debtor.Id, OverdueMonths, OverdueDays);
                if (OverdueMonths == -1)
                    OverdueMonths = 0;
                if (creditRequired > paidAmount)
                    OverdueInAR += creditRequired - paidAmount;
            }
        }

        /// <summary>
        /// True only when both the elapsed days and the calendar-month difference exceed their
        /// thresholds. Example: due on the 31st, checked on the 1st of the next month gives 1 day
        /// and 1 month.
        /// </summary>
        bool IsOverDue(IDueDate doc, int months, int days)
        {
            DateTime today = AccountDateHelper.Today();
            DateTime docDate = doc.DueDate;
            int totalDays = (today - docDate).Days;
            int totalMonths = (today.Year - docDate.Year) * 12 + (today.Month - docDate.Month);
            return totalDays > days && totalMonths > months;
        }
        /// <summary>
        /// QueryInTransaction includes matched payments held in the session's current transaction
        /// as well as saved ones.
        /// </summary>
        decimal GetPaidForCurrent(Session session)
        {
            var totalPaid = session.QueryInTransaction<ARMatchedData>().Sum(o => o.Payment);
            return totalPaid;
        }
        /// <summary>
        /// The debits are the debtor's uncancelled GL journal debits, invoices and ARDN, each net
        /// of withholding tax. Payments are receipt matches against those debits, plus receipts,
        /// ARCN and credit journal lines not yet matched to any item. The result is debits minus
        /// payments. ISNULL turns empty sets into 0, so a debtor with no activity gives 0, and
        /// overpayment gives a negative result.
        /// </summary>
        decimal GetOutstanding(Session session, Guid debtorId)
        {
            string sql = "DECLARE @DebtorAccountId UNIQUEIDENTIFIER\r\n" +
                        "SELECT @DebtorAccountId = GLAccountId FROM Debtors WHERE Id = @DebtorId\r\n" +
                        "DECLARE @OverDue TABLE(PayForId UNIQUEIDENTIFIER, Debit DECIMAL(28,2))\r\n" +
                        "\r\n" +
                        "INSERT INTO @OverDue\r\n" +
                        "SELECT JD.Id, JD.NetDebit - ISNULL(JD.WTaxDebit,0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId\r\n" +
                        "WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId\r\n" +
                        "UNION ALL\r\n" +
                        "\r\n" +
                        "SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM Invoices\r\n" +
                        "WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId\r\n" +
                        "UNION ALL\r\n" +
                        "\r\n" +
                        "SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM ARDN \r\n" +
                        "WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId\r\n" +
                        "\r\n" +
                        "DECLARE @DebitTotal DECIMAL(28,2), @TotalPaid DECIMAL(28,2)\r\n" +
                        "SELECT @DebitTotal = SUM(Debit) FROM @OverDue\r\n" +
                        "SELECT @TotalPaid = SUM(Amount) FROM dbo.ARMatched WHERE PayForId IN(SELECT PayForId FROM @OverDue)\r\n" +
                        "SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(NetTotalAmount + RoundingAdjustment), 0) FROM Receipts WHERE DebtorId = @DebtorId \r\n" +
                        "AND ISNULL(IsCancelled,0) = 0 AND Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)\r\n" +
                        "SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(NetTotalAmount + RoundingAdjustment), 0) FROM ARCN WHERE DebtorId = @DebtorId \r\n" +
                        "AND ISNULL(IsCancelled,0) = 0 AND Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)\r\n" +
                        "SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(JD.NetCredit), 0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId\r\n" +
                        "WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId AND JD.Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)\r\n" +
                        "\r\n" +
                        "SELECT ISNULL(@DebitTotal, 0) - ISNULL(@TotalPaid,0)";
            DateTime today = AccountDateHelper.Today();
            // Binds @Today and @DebtorId positionally; the cast relies on the final SELECT always
            // returning a non-null decimal.
            var result = (decimal)session.ExecuteScalar(sql, new string[] { "@Today", "@DebtorId" }, new object[] { today, debtorId });
            return result;
        }

        /// <summary>
        /// Same debit sources as GetOutstanding, but only those older than both thresholds, dated
        /// by DueDate or else the document date. Only payments matched to those specific debits are
        /// subtracted, so unmatched receipts and credits do not reduce the overdue amount. Example:
        /// 0 days and -1 months counts anything at least one day past due.
        /// </summary>
        decimal GetOverdue(Session session, Guid debtorId, int months, int days)
        {
            string sql = "DECLARE @DebtorAccountId UNIQUEIDENTIFIER\r\n" +
                        "SELECT @DebtorAccountId = GLAccountId FROM Debtors WHERE Id = @DebtorId\r\n" +
                        "DECLARE @OverDue TABLE(PayForId UNIQUEIDENTIFIER, Debit DECIMAL(28,2))\r\n" +
                        "\r\n" +
                        "INSERT INTO @OverDue\r\n" +
                        "SELECT JD.Id, JD.NetDebit - ISNULL(JD.WTaxDebit,0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId\r\n" +
                        "WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId\r\n" +
                        "AND DATEDIFF(DAY, J.JournalDate, @Today) > @Days AND DATEDIFF(Month, J.JournalDate, @Today) > @Months\r\n" +
                        "UNION ALL\r\n" +
                        "\r\n" +
                        "SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM Invoices\r\n" +
                        "WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId\r\n" +
                        "AND DATEDIFF(DAY, ISNULL(DueDate,InvoiceDate), @Today) > @Days AND DATEDIFF(Month, ISNULL(DueDate, InvoiceDate), @Today) > @Months\r\n" +
                        "UNION ALL\r\n" +
                        "\r\n" +
                        "SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM ARDN \r\n" +
                        "WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId\r\n" +
                        "AND DATEDIFF(DAY, ISNULL(DueDate,DNDate), @Today) > @Days AND DATEDIFF(Month, ISNULL(DueDate, DNDate), @Today) > @Months\r\n" +
                        "\r\n" +
                        "DECLARE @DebitTotal DECIMAL(28,2), @TotalPaid DECIMAL(28,2)\r\n" +
                        "SELECT @DebitTotal = SUM(Debit) FROM @OverDue\r\n" +
                        "SELECT @TotalPaid = SUM(Amount) FROM dbo.ARMatched WHERE PayForId IN(SELECT PayForId FROM @OverDue)\r\n" +
                        "\r\n" +
                        "SELECT ISNULL(@DebitTotal, 0) - ISNULL(@TotalPaid,0)";
            DateTime today = AccountDateHelper.Today();
            // The names and values arrays must stay in the same order.
            var result = (decimal)session.ExecuteScalar(sql, new string[] { "@Months", "@Days", "@Today", "@DebtorId" }, new object[] { months, days, today, debtorId });
            return result;
        }

        /// <summary>
        /// Values the undelivered part of open sales orders for this debtor. Each line counts in
        /// proportion to its untransferred base-unit quantity. Example: line amount 100, 10 base
        /// units, 4 transferred gives 100 × 6 / 10 = 60. Bundled components, lines without a UOM
        /// and fully transferred lines are excluded; Qty != 0 keeps a zero quantity out of the
        /// divisor.
        /// </summary>
        decimal GetAmountInSO(Session session)
        {
            decimal sum = 0;
            var query = session.Query<SalesOrderDetails>();
            query = session.Query<SalesOrderDetails>();
            var arr = query.Where(o => o.SalesOrder.Debtor == Debtor && !o.SalesOrder.IsCancelled && !o.SalesOrder.IsClosed && o.UOM != null && o.Qty != 0
            && (o.IsBundled == null || o.IsBundled.Value == false) && (o.TransferLink == null || o.Transferred < o.UOM.Rate * o.Qty)).Select(o => new
            {
                DocId = o.SalesOrder.Id,
                DocAmount = o.SalesOrder.NetTotalAmountLocal,
                ItemAmount = o.NetAmountLocal,
                OutstandingQty = o.UOM.Rate * o.Qty - o.Transferred,
                TotalQty = o.UOM.Rate * o.Qty
            }).ToArray();
            // ToArray has already pulled the rows into memory, so grouping and Math.Min run
            // client-side. Each order is capped at its net total. Example: lines of 60 and 50 on
            // an order of 105 give 105.
            var grouped = (from o in arr group o by new { o.DocId, o.DocAmount }).Select(g => new
            {
                DocId = g.Key.DocId,
                Outstanding = Math.Min(g.Key.DocAmount, g.Sum(o => o.ItemAmount * o.OutstandingQty / o.TotalQty))
            }).ToArray();
            sum = grouped.Sum(o => o.Outstanding);
            // CreditRequired is added on top of the summed orders.
            return sum + CreditRequired;
        }

        /// <summary>
        /// Same proportional method as GetAmountInSO, applied to open, uncancelled delivery orders
        /// and their lines.
        /// </summary>
        decimal GetAmountInDO(Session session)
        {
            decimal sum = 0;
            var processSum = new List<Guid>();
            var query = session.Query<DeliveryOrderDetails>();
            query = session.Query<DeliveryOrderDetails>();
            var arr = query.Where(o => o.DeliveryOrder.Debtor == Debtor && !o.DeliveryOrder.IsCancelled && !o.DeliveryOrder.IsClosed && o.UOM != null && o.Qty!=0
            && (o.IsBundled == null || o.IsBundled.Value == false) && (o.TransferLink == null || o.Transferred < o.UOM.Rate * o.Qty)).Select(o => new
            {
                DocId = o.DeliveryOrder.Id,
                DocAmount = o.DeliveryOrder.NetTotalAmountLocal,
                ItemAmount = o.NetAmountLocal,
                OutstandingQty = o.UOM.Rate * o.Qty - o.Transferred,
                TotalQty = o.UOM.Rate * o.Qty
            }).ToArray();
            // Groups by delivery order and caps each at the order's local net total.
            var grouped = (from o in arr group o by new { o.DocId, o.DocAmount }).Select(g => new
            {
                DocId = g.Key.DocId,
                Outstanding = Math.Min(g.Key.DocAmount, g.Sum(o => o.ItemAmount * o.OutstandingQty / o.TotalQty))
            }).ToArray();
            sum = grouped.Sum(o => o.Outstanding);
            // Adds CreditRequired to the total, as the SO figure also does.
            return sum + CreditRequired;
        }


        /// <summary>
        /// Always returns the fixed string "All".
        /// </summary>
        private string GetOwnerDocType()
        {
            return "All";
        }

        #endregion
    }
}
