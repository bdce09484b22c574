/*
 * A non-persistent screen object that checks a debtor's credit position for a sales or receivables
 * document and doubles as a confirmation dialog. The constructor takes the document's required
 * credit. EvaluateCreditControl then picks a credit control setup, loads the limits and works out
 * open sales order, delivery order, receivables, post-dated cheque and overdue totals. It does
 * this through LINQ over the session and raw SQL scripts, then settles on a CreditControlAction
 * through CreditActionResult. The exceeded and balance properties are computed from those stored
 * figures, so they only carry meaning after EvaluateCreditControl has run. GetOutstandingInv loads
 * the invoice list on its own call, and the IConfirmation members use CreditControlAction to
 * decide whether a user name and password can let the save go ahead.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo;
using PelriNo.Accounting.BO;
using PelriNo.BO;
using PelriNo.BO.Base;
using PelriNo.BO.Inventory;
using PelriNo.BO.Stock;
using PelriNo.BO.Sales;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using PelriNo.Security;
using PelriNo.Helper;


namespace PelriNo.Accounting
{
    /// <summary>
    /// The Appearance rules here and on the properties name their targets by property name, so
    /// renaming a property also means changing the matching TargetItems or rule name strings.
    /// </summary>
    [DomainComponent]

    [Appearance("NeedPassword", Visibility = ViewItemVisibility.Show,
        Criteria = "CreditControlAction != 'NeedPassword'",
        TargetItems = "UserName;Password")]
    [Appearance("OverdueTitle", FontColor = "BLUE", FontStyle = FontStyle.Bold,
    TargetItems = "OverdueTitle")]
    public class CreditLimitViolation : IConfirmation
    {
        /// <summary>
        /// CreditRequired is a decimal read once from the document here, so later edits to the
        /// document's amounts are not picked up until a new instance is built. The application is
        /// kept only so OnConfirm can open its own object space.
        /// </summary>
        public CreditLimitViolation(XafApplication application, IDebtorCreditControl doc)
        {
            CreditRequired = doc.CreditRequired;
            Doc = doc;
            _application = application;
        }
        readonly XafApplication _application;

        
        [VisibleInDetailView(false)]
        public IDebtorCreditControl Doc { get; private set; }
        /// <summary>
        /// Read live through Doc.Debtor, so this needs a non-null Debtor whenever it is shown or
        /// used by GetOutstandingInv.
        /// </summary>
        public string CompanyCode
        {
            get
            {
                return Doc.Debtor.CompanyCode;
            }
        }
        public string CompanyName
        {
            get
            {
                return Doc.Debtor.CompanyName;
            }
        }
        /// <summary>
        /// Copied from the chosen credit control setup. It decides whether post-dated cheques
        /// reduce OverdueAmount and OutstandingAmount, and it is passed to the outstanding invoice
        /// query.
        /// </summary>
        [VisibleInDetailView(false)]
        public bool IsPDChequeIncluded { get; private set; }

        /// <summary>
        /// Sum of NetTotalAmountLocal over the debtor's receipts flagged as post-dated cheques, or
        /// zero when there is no debtor.
        /// </summary>
        [XafDisplayName("In P.D Cheque")]
        [Appearance("IncludePDCheque", "IsPDChequeIncluded = False", Visibility = ViewItemVisibility.Show)]
        public decimal OutstandingInPDCheque { get; private set; }

        [Appearance("CreditRequired", FontStyle = FontStyle.Bold)]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditRequired { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditLimit { get; private set; }

        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal AdditionalCreditLimit { get; private set; }

        /// <summary>
        /// Compared against the document date in IsOverExpiryDate. It must be assigned before that
        /// call, because the method reads this property.
        /// </summary>
        [XafDisplayName("Additional Credit Limit Expiry Date")]
        public DateTime AdditionalCreditLimitExpiryDate { get; private set; }

        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueLimit { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        [XafDisplayName("In SO")]
        public decimal OutstandingInSO { get; private set; }
        [ModelDefault("DisplayFormat", "{0:C}")]
        [XafDisplayName("In DO")]
        public decimal OutstandingInDO { get; private set; }
        [XafDisplayName("In AR")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingInAR { get; private set; }
        /// <summary>
        /// Filled by GetOverdue and measured against the transaction date given to
        /// EvaluateCreditControl.
        /// </summary>
        [XafDisplayName("In AR")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueInAR { get; private set; }

        /// <summary>
        /// Drives both AllowAccept and OnConfirm. It keeps its default value when
        /// EvaluateCreditControl returns early for a missing debtor.
        /// </summary>
        [Browsable(false)]
        public CreditControlAction CreditControlAction { get; private set; }

        /// <summary>
        /// Set to -1 when the setup has no positive month count. The SQL test DATEDIFF(Month, ...)
        /// &gt; -1 then passes for any document dated in or before the current month, which leaves
        /// the day count as the only filter.
        /// </summary>
        public int OverdueMonths { get; private set; }
        public int OverdueDays { get; private set; }

        #region Display Properties
        [Appearance("OverDueAmount", FontColor = "Blue")]
        [XafDisplayName("Overdue")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueAmount
        {
            // Example: OverdueInAR 5,000 and OutstandingInPDCheque 1,200 gives 3,800 when cheques
            // are included, and 5,000 when they are not.
            get
            {
                if (IsPDChequeIncluded)
                    return OverdueInAR - OutstandingInPDCheque;
                else
                    return OverdueInAR;
            }
        }
        [Appearance("OutstandingAmount", FontColor = "Blue")]
        [XafDisplayName("Outstanding")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OutstandingAmount
        {
            // Example: SO 2,000 + DO 1,000 + AR 6,000 = 9,000, or 7,800 after subtracting 1,200 of
            // post-dated cheques when they are included.
            get
            {
                if (IsPDChequeIncluded)
                    return OutstandingInSO + OutstandingInDO + OutstandingInAR - OutstandingInPDCheque;
                else
                    return OutstandingInSO + OutstandingInDO + OutstandingInAR;
            }
        }
     
        [Appearance("CreditExceeded", FontColor = "Red", FontStyle = FontStyle.Bold, Criteria = "CreditExceeded > 0")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal CreditExceeded
        {
            // Example: outstanding 8,000 plus required 3,000 against a limit of 10,000 gives
            // 1,000. With outstanding 6,000 the sum is 9,000, which stays within the limit, so the
            // result is 0.
            get { return OutstandingAmount + CreditRequired > CreditLimit ? (OutstandingAmount + CreditRequired - CreditLimit) : 0; }
        }

        [Appearance("AdditionalCreditExceeded", FontColor = "Red", FontStyle = FontStyle.Bold, Criteria = "AdditionalCreditExceeded > 0")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal AdditionalCreditExceeded
        {
            get 
            { 
                // Same test as CreditExceeded, but the additional limit is taken off as well. With
                // 1,000 over and an additional limit of 1,500 the result is -500, and the red
                // styling rule (> 0) does not fire.
                return OutstandingAmount + CreditRequired > CreditLimit ? OutstandingAmount + CreditRequired - CreditLimit - AdditionalCreditLimit : 0; 
            
            }
        }

        [Appearance("OverueExceeded", FontColor = "Red", FontStyle = FontStyle.Bold, Criteria = "OverdueExceeded > 0")]
        [ModelDefault("DisplayFormat", "{0:C}")]
        public decimal OverdueExceeded
        {
            // Example: overdue 3,800 against a limit of 3,000 gives 800. Any overdue at or below
            // the limit gives 0.
            get { return OverdueAmount > OverdueLimit ? (OverdueAmount - OverdueLimit) : 0; }
        }
        [ModelDefault("DisplayFormat", "{0:C}")]
        [XafDisplayName("Credit Limit Available Balance")]
        public decimal CreditLimitAvailableBalance
        {
            get 
            { 
                // Only receivables are counted here, not SO, DO or post-dated cheques. Example:
                // 10,000 + 1,500 - 6,000 = 5,500.
                return CreditLimit + AdditionalCreditLimit - OutstandingInAR; 
            
            }
        }

        #endregion

        /// <summary>
        /// Stays null until GetOutstandingInv runs, so OutstandingInvoice returns null before that.
        /// </summary>
        private List<CreditControlOutstandingInvoice> _OutstandingInvoices;

        public ICollection<CreditControlOutstandingInvoice> OutstandingInvoice
        {
            get
            {
                return _OutstandingInvoices;
            }
        }

        /// <summary>
        /// Filled by IsOverExpiryDate when the additional credit limit has expired for the document
        /// date.
        /// </summary>
        [Appearance("Warning", FontColor = "Red", FontStyle = FontStyle.Bold)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        
        public string Warning { get; private set; }

        /// <summary>
        /// Filled by EvaluateCreditControl from the suspension text or from CreditActionResult,
        /// which sets it to null when no limit is broken. UpdateActionToRequirePasswordMessage
        /// replaces it.
        /// </summary>
        [Appearance("ErrorMessage", FontColor = "Red", FontStyle = FontStyle.Bold)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        public string ErrorMessage { get; private set; }

        [EditorAlias("SysaVelLabelPropertyEditor")]
        public string ErrorMessage2 { get { return "Above are the unsettled Invoices for this customer. Saving is not allowed."; } }

        /// <summary>
        /// Checked in the DialogOK context. It is used together with Password by OnConfirm to
        /// demand the CreditControl permission.
        /// </summary>
        [RuleRequiredField(TargetContextIDs = "DialogOK")]
        public string UserName { get; set; }

        [ModelDefault("IsPassword", "True")]
        public string Password { get; set; }

        /// <summary>
        /// Moves the result to Block, which turns AllowAccept off, and swaps in the localized
        /// password-required text.
        /// </summary>
        public void UpdateActionToRequirePasswordMessage()
        {
            CreditControlAction = CreditControlAction.Block;
            ErrorMessage = CaptionHelper.GetLocalizedText("Texts/CreditControl", "PasswordRequiredUponSave");
        }

        // Build a query members collection, specifically for CreditControlOutstandingInvoice
        public void GetOutstandingInv(Session session)
        {
            // The old list is emptied in place before being replaced, so anyone still holding the
            // previous collection sees it empty.
            if (_OutstandingInvoices != null && _OutstandingInvoices.Any())
                _OutstandingInvoices.Clear();

            // Today's date is sent as a yyyy-MM-dd string taken from DateTime.Now, not from
            // AccountDateHelper.
            var stringDateValue = DateTime.Now.ToString("yyyy-MM-dd");

            // The SELECT column list is built from the same member info XPO holds for
            // CreditControlOutstandingInvoice, so the query columns follow that class's persistent
            // members.
            var queryMembers = GetQueryMembers(session, typeof(CreditControlOutstandingInvoice)).ToList();
            var sql_str_DocOutstandings = string.Format(
                @"SELECT {0} FROM QFN_CreditControl_GetAROutstandingInvoices(@Date,@PDCheque,0,@CompanyCode)", string.Join(", ", queryMembers));
            _OutstandingInvoices = session.GetObjectsFromQuery<CreditControlOutstandingInvoice>(sql_str_DocOutstandings,
                new string[] { "@Date", "@PDCheque", "@CompanyCode" },
                new object[] { stringDateValue, IsPDChequeIncluded, CompanyCode }).ToList();
        }
        /// <summary>
        /// Only members declared on the type itself count, not inherited ones, and only public,
        /// writable and persistent ones. The result is a lazy query over the class info.
        /// </summary>
        private IEnumerable<XPMemberInfo> GetQueryMembers(Session session, Type type)
        {
            var classInfo = session.GetClassInfo(type);
            var queryMembers = classInfo.OwnMembers.Where(o => o.IsPublic
            && !o.IsReadOnly && o.IsPersistent);
            return queryMembers;
        }

        public void EvaluateCreditControl(Session session, DateTime TransDate)
        {
            // Doc must implement IDocBase, or this cast throws.
            var docId = ((IDocBase)Doc).Id;
            var debtor = Doc.Debtor;

            GLAccount creditAccount = null;
            bool excludeSOCreditControl = false;
            bool excludeDOCreditControl = false;

            // Missing system data counts as false, which leads into the per-debtor branch.
            var useGlobalCreditControl = SystemData.GetSystemData<bool>(session, "UseGlobalCreditControl", false);

            // In global mode, a debtor flagged UseLocalCreditControl uses its own GL account and
            // exclusion flags. Otherwise the account stays null, which selects setups whose
            // GLAccount is null, and the system-wide SO/DO exclusion flags apply. Without global
            // mode a debtor is required, and a null debtor ends the evaluation with nothing set.
            if (useGlobalCreditControl)
            {
                if (debtor != null && debtor.UseLocalCreditControl)
                {
                    creditAccount = debtor.GLAccount;
                    excludeSOCreditControl = debtor.ExcludeSOCreditControl;
                    excludeDOCreditControl = debtor.ExcludeDOCreditControl;
                }
                else
                {
                    creditAccount = null;
                    excludeSOCreditControl = SystemData.GetSystemData<bool>(session, "ExcludeSOCreditControl", false);
                    excludeDOCreditControl = SystemData.GetSystemData<bool>(session, "ExcludeDOCreditControl", false);
                }
            }
            else
            {
                if (debtor != null)
                {
                    creditAccount = debtor.GLAccount;
                    excludeSOCreditControl = debtor.ExcludeSOCreditControl;
                    excludeDOCreditControl = debtor.ExcludeDOCreditControl;
                }
                else
                    return;
            }
            // Takes the first selected detail whose ApplyTo is the document's type code or "All".
            // No ordering is applied, so when several rows match, which one wins is up to the
            // query.
            var creditControl = session.Query<CreditControlDetail>().Where(o => o.CreditControl.GLAccount == creditAccount
                 && o.IsSelected && (o.ApplyTo == GetOwnerDocType() || o.ApplyTo == "All"))
                .Select(o => new
                {
                    o.CreditControl.AdditionalCreditLimitExpiryDate,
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
                })
                .FirstOrDefault();

            // With no matching setup the document is not blocked, and every limit and amount stays
            // zero.
            if (creditControl == null)
            {
                CreditControlAction = CreditControlAction.NoBlock;
            }
            else
            {
                AdditionalCreditLimitExpiryDate = creditControl.AdditionalCreditLimitExpiryDate;
                // Doc must implement IDocDate. An additional limit past its expiry counts as zero,
                // which is also the value later taken off CreditExceeded.
                AdditionalCreditLimit = IsOverExpiryDate(Doc as IDocDate, creditControl.AdditionalCreditLimit)
                                                    ? decimal.Zero : creditControl.AdditionalCreditLimit;

                IsPDChequeIncluded = creditControl.IsPDChequeIncluded;
                CreditLimit = creditControl.CreditLimit;
                OverdueLimit = creditControl.OverDueLimit;
                var created_credit = CreditRequired;
                var paid_for_docid = GetPaidForCurrent(session, docId);
                // Exclusion flags zero out the SO or DO component without running its query.
                var amountInSO = excludeSOCreditControl ? decimal.Zero : GetAmountInSO(session, docId);
                var amountInDO = excludeDOCreditControl ? decimal.Zero : GetAmountInDO(session, docId);
                OutstandingInSO = amountInSO;
                OutstandingInDO = amountInDO;
                // The current document's id is passed so its own postings are left out of the
                // receivables total.
                OutstandingInAR = debtor != null ? GetOutstanding(session, debtor.Id, docId) : decimal.Zero;
                OutstandingInPDCheque = debtor != null ? (decimal)session.ExecuteScalar(
                    string.Format("Select IsNull(SUM(NetTotalAmountLocal),0) from Receipts where IsPostDatedCheque = 1 and DebtorId = '{0}' ", Doc.Debtor.Id)) : decimal.Zero;

                OverdueDays = creditControl.OverDueDays;
                // Any setup value of zero or below becomes -1. See OverdueMonths for how the SQL
                // handles that.
                if (creditControl.OverDueMonths > 0)
                    OverdueMonths = creditControl.OverDueMonths;
                else
                    OverdueMonths = -1;

                OverdueInAR = debtor != null ? GetOverdue(session, debtor.Id, docId, OverdueMonths, OverdueDays, TransDate) : decimal.Zero;

                // Suspension outranks the limit checks. The amounts above are already filled, so
                // the dialog still shows them next to the suspension reason.
                if (creditControl.IsSuspended)
                {
                    CreditControlAction = CreditControlAction.Block;
                    ErrorMessage = string.Format(CaptionHelper.GetLocalizedText(@"Texts/CreditControl", @"Suspended"),
                                                            CaptionHelper.GetDisplayText(Doc.Debtor), creditControl.SuspendReason);
                    return;
                }

                string message;
                // The credit limit counts as broken only when the excess is still positive after
                // the additional limit. Example: CreditExceeded 1,000 with an additional limit of
                // 1,500 gives -500, so there is no violation.
                CreditControlAction = CreditActionResult(creditControl.IfCreditLimitExceeds,
                     creditControl.IfOverdueExceeds, (this.CreditExceeded - AdditionalCreditLimit) > 0,
                     this.OverdueExceeded > 0, out message);
                ErrorMessage = message;
            }
        }

        /// <summary>
        /// Both the whole days and the calendar months since the due date must be strictly greater
        /// than the thresholds. Example: due Jan 31 and today Mar 1 in a non-leap year gives 29
        /// days and 2 months, so a 30-day threshold is not met.
        /// </summary>
        private bool IsOverDue(IDueDate doc, int months, int days)
        {
            var today = AccountDateHelper.Today();
            var dueDate = doc.DueDate;
            var daysSpan = (today - dueDate).Days;
            var monthsSpan = (today.Year - dueDate.Year) * 12 + (today.Month - dueDate.Month);

            return daysSpan > days && monthsSpan > months;
        }

        /// <summary>
        /// The comparison is strict and includes the time of day, so a document dated exactly at
        /// the expiry still gets the additional limit. When it is past expiry, a Warning is also
        /// written as a side effect.
        /// </summary>
        private bool IsOverExpiryDate(IDocDate doc, decimal creditLimit)
        {
            var docDate = doc.DocDate;

            var expiryDate = AdditionalCreditLimitExpiryDate;

            if (docDate > expiryDate)
            {
                this.Warning =
                    string.Format(string.Format("Additional Credit Limit = {0} , Valid Until = {1}", creditLimit, expiryDate));
            }

            return docDate > expiryDate;
        }

        /// <summary>
        /// Sums Payment over the ARMatchedData rows whose PayForId is the given document, queried
        /// in transaction mode on the session.
        /// </summary>
        private decimal GetPaidForCurrent(Session session, Guid docId)
        {
            var totalPaidForDoc =
                session.QueryInTransaction<ARMatchedData>().Where(o => o.PayForId == docId).Select(o => o.Payment).Sum();
            return totalPaidForDoc;
        }
        /// <summary>
        /// The script collects debits from journal lines on the debtor's GL account, from invoices
        /// and from ARDN, all net of withholding tax and skipping cancelled rows and the current
        /// document. It then subtracts matched payments against those debits, plus unmatched
        /// receipts, credit notes and journal credits. Example: debits 10,000, matched 4,000 and an
        /// unmatched receipt of 1,000 give 5,000.
        /// </summary>
        private decimal GetOutstanding(Session session, Guid debtorId, Guid docId)
        {
            const string script = @"DECLARE @DebtorAccountId UNIQUEIDENTIFIER
SELECT @DebtorAccountId = GLAccountId FROM Debtors WHERE Id = @DebtorId
DECLARE @OverDue TABLE(PayForId UNIQUEIDENTIFIER, Debit DECIMAL(28,2))

INSERT INTO @OverDue
SELECT JD.Id, JD.NetDebit - ISNULL(JD.WTaxDebit,0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId
WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId AND JD.JournalId != @DocId
UNION ALL

SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM Invoices
WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId AND Id != @DocId
UNION ALL

SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM ARDN 
WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId AND Id != @DocId

DECLARE @DebitTotal DECIMAL(28,2), @TotalPaid DECIMAL(28,2)
SELECT @DebitTotal = SUM(Debit) FROM @OverDue
SELECT @TotalPaid = SUM(Amount) FROM dbo.ARMatched WHERE PayForId IN(SELECT PayForId FROM @OverDue)
SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(NetTotalAmount + RoundingAdjustment), 0) FROM Receipts WHERE DebtorId = @DebtorId 
AND ISNULL(IsCancelled,0) = 0 AND Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)
SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(NetTotalAmount + RoundingAdjustment), 0) FROM ARCN WHERE DebtorId = @DebtorId 
AND ISNULL(IsCancelled,0) = 0 AND Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)
SELECT @TotalPaid = ISNULL(@TotalPaid, 0) + ISNULL(SUM(JD.NetCredit), 0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId
WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId AND JD.Id NOT IN (SELECT ARTranId FROM dbo.ARMatched)

SELECT ISNULL(@DebitTotal, 0) - ISNULL(@TotalPaid,0)";
            var today = AccountDateHelper.Today();
            // The script wraps both totals in ISNULL, so the scalar is always a number and the
            // decimal cast holds even with no rows.
            var totalInAR = (decimal)session.ExecuteScalar(script, new string[]{"@Today","@DebtorId", "@DocId"}, new object[]{today, debtorId, docId});
            return totalInAR;
        }
        private decimal GetOverdue(Session session, Guid debtorId, Guid docId, int months, int days, DateTime TransDate)
        {
            const string script = @"DECLARE @DebtorAccountId UNIQUEIDENTIFIER
SELECT @DebtorAccountId = GLAccountId FROM Debtors WHERE Id = @DebtorId
DECLARE @OverDue TABLE(PayForId UNIQUEIDENTIFIER, Debit DECIMAL(28,2))

INSERT INTO @OverDue
SELECT JD.Id, JD.NetDebit - ISNULL(JD.WTaxDebit,0) FROM JournalDetails JD JOIN dbo.Journals J ON J.Id = JD.JournalId
WHERE ISNULL(J.IsCancelled, 0) = 0 AND JD.GLAccountId = @DebtorAccountId AND JD.JournalId != @DocId
AND DATEDIFF(DAY, J.JournalDate, @Today) > @Days AND DATEDIFF(Month, J.JournalDate, @Today) > @Months
UNION ALL

SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM Invoices
WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId AND Id != @DocId
AND DATEDIFF(DAY, ISNULL(DueDate,InvoiceDate), @Today) > @Days AND DATEDIFF(Month, ISNULL(DueDate, InvoiceDate), @Today) > @Months
UNION ALL

SELECT Id, NetTotalAmount + RoundingAdjustment - ISNULL(WTaxTotalAmount,0) FROM ARDN 
WHERE ISNULL(IsCancelled,0) = 0 AND DebtorId = @DebtorId AND Id != @DocId
AND DATEDIFF(DAY, ISNULL(DueDate,DNDate), @Today) > @Days AND DATEDIFF(Month, ISNULL(DueDate, DNDate), @Today) > @Months

DECLARE @DebitTotal DECIMAL(28,2), @TotalPaid DECIMAL(28,2)
SELECT @DebitTotal = SUM(Debit) FROM @OverDue
SELECT @TotalPaid = SUM(A.Amount + IsNull(B.WTaxAmount,0)) FROM dbo.ARMatched A
LEFT JOIN (SELECT ARMatchedId, SUM(WTaxAmount) as WTaxAmount FROM dbo.ARMatchedByWTax GROUP BY ARMatchedId) B ON B.ARMatchedId = A.Id
WHERE PayForId IN(SELECT PayForId FROM @OverDue)

SELECT ISNULL(@DebitTotal, 0) - ISNULL(@TotalPaid,0)";
            var totalOverdue = (decimal)session.ExecuteScalar(script, new string[]{"@Months","@Days","@Today","@DebtorId", "@DocId"}, 
                new object[]{months, days,TransDate, debtorId, docId});
            return totalOverdue;
        }

        /// <summary>
        /// Estimates the untransferred value of the debtor's open sales orders. Each order's value
        /// is the sum of line NetAmountLocal times remaining base quantity over ordered base
        /// quantity, capped at the order's NetTotalAmountLocal. Orders linked from this document's
        /// own lines are valued first, then left out of the general query so they are not counted
        /// twice.
        /// </summary>
        private decimal GetAmountInSO(Session session, Guid docId)
        {
            var _docAmount = decimal.Zero;
            var inTransactionSOId = new List<Guid>();
            var inTransactionDocItems = Doc as ISupportInventorySalesTransferByDoc;
            if (inTransactionDocItems != null)
            {
                // Bundled lines and lines with no link, no UOM or zero quantity are skipped. Each
                // line must implement IStockBundle, and its TransferLink must be a
                // SalesTransferLink.
                var inTransactionItems = inTransactionDocItems.Details.Where(o => o.TransferLink != null && o.UOM != null
                        && o.Qty != 0 && !((IStockBundle)o).IsBundled)
                    .Select(o => new Tuple<decimal, UOMs, decimal, SalesTransferLink>(o.UOM.Rate * o.Qty, o.UOM, o.Qty, (SalesTransferLink)o.TransferLink)).ToArray();

                var link_details = inTransactionItems
                            .Where(o => o.Item4.SalesOrderDetail != null && o.Item4.SalesOrderDetail.SalesOrder != null)
                            .Where(o => !o.Item4.SalesOrderDetail.SalesOrder.IsClosed).Select(o => new Tuple<decimal, SalesOrderDetails>(o.Item1, o.Item4.SalesOrderDetail))
                            .ToArray();

                // The remaining quantity here is the ordered base quantity minus this document's
                // line. Example: line net 1,000, rate 1, qty 10 and this document transferring 4
                // gives 1,000 × 6 / 10 = 600.
                var partiallyTransferred = link_details
                    .Select(o => new Tuple<Guid, decimal, decimal, decimal, decimal>(o.Item2.SalesOrder.Id, o.Item2.SalesOrder.NetTotalAmountLocal, o.Item2.NetAmountLocal, (o.Item2.UOM.Rate * o.Item2.Qty - o.Item1), o.Item2.UOM.Rate * o.Item2.Qty))
                    .ToArray();

                // Grouping by order id together with the order total puts all lines of one order
                // in one group. The Math.Min cap keeps rounding in the per-line shares from
                // exceeding the order total.
                var itemGroupings = partiallyTransferred
                    .GroupBy(o => new { docId = o.Item1, docAmount = o.Item2 })
                    .Select(g => new Tuple<Guid, decimal>(g.Key.docId,
                        Math.Min(g.Key.docAmount, g.Sum(o => (o.Item3 * o.Item4 / o.Item5)))))
                    .ToArray();
                _docAmount = itemGroupings.Sum(o => o.Item2);
                inTransactionSOId.AddRange(itemGroupings.Select(o => o.Item1));
            }

            var outstands = session.Query<SalesOrderDetails>();
            // Orders already valued from this document are left out, so their remaining amount is
            // not added twice.
            if (inTransactionSOId.Count > 0)
                outstands = outstands.Where(o => !inTransactionSOId.Contains(o.SalesOrder.Id));

            // Lines whose linked transfers already cover the full base quantity drop out, and a
            // null IsBundled is treated as not bundled. The remaining quantity uses the stored
            // Transferred figure instead of this document's line.
            var outstandings = outstands
                .Where(o => o.SalesOrder.Debtor == Doc.Debtor
                        && o.SalesOrder.Id != docId
                        && !o.SalesOrder.IsCancelled
                        && !o.SalesOrder.IsClosed
                        && o.UOM != null
                        && o.Qty != 0
                        && (o.IsBundled == null || o.IsBundled.Value == false)
                        && !(o.TransferLink != null && o.Transferred >= o.UOM.Rate * o.Qty))
                .Select(o => new Tuple<Guid, decimal, decimal, decimal, decimal>(o.SalesOrder.Id,
                    o.SalesOrder.NetTotalAmountLocal, o.NetAmountLocal, (o.UOM.Rate * o.Qty - o.Transferred), (o.UOM.Rate * o.Qty)))
                .ToArray();

            var itemGroupings2 = outstandings
                .GroupBy(o => new { docId = o.Item1, docAmount = o.Item2 })
                .Select(g => new Tuple<Guid, decimal>(g.Key.docId,
                    Math.Min(g.Key.docAmount, g.Sum(o => (o.Item3 * o.Item4 / o.Item5)))))
                .ToArray();

            var docAmount = itemGroupings2.Sum(o => o.Item2);

            return docAmount + _docAmount;
        }
        /// <summary>
        /// Mirrors GetAmountInSO for delivery orders, using the DeliveryOrderDetail side of each
        /// transfer link and the same share, grouping and cap rules.
        /// </summary>
        private decimal GetAmountInDO(Session session, Guid docId)
        {
            var _docAmount = decimal.Zero;
            var inTransactionDocList = new List<Guid>();
            var inTransactionDocItems = Doc as ISupportInventorySalesTransferByDoc;
            if (inTransactionDocItems != null)
            {
                var inTransactionItems = inTransactionDocItems.Details.Where(o => o.TransferLink != null && o.UOM != null
                        && o.Qty != 0 && !((IStockBundle)o).IsBundled)
                    .Select(o => new Tuple<decimal, UOMs, decimal, SalesTransferLink>(o.UOM.Rate * o.Qty, o.UOM, o.Qty, (SalesTransferLink)o.TransferLink)).ToArray();

                // Only links to an existing, non-closed delivery order take part in the
                // in-document valuation.
                var link_details = inTransactionItems
                            .Where(o => o.Item4.DeliveryOrderDetail != null && o.Item4.DeliveryOrderDetail.DeliveryOrder != null)
                            .Where(o => !o.Item4.DeliveryOrderDetail.DeliveryOrder.IsClosed).Select(o => new Tuple<decimal, DeliveryOrderDetails>(o.Item1, o.Item4.DeliveryOrderDetail))
                            .ToArray();

                var partiallyTransferred = link_details
                    .Select(o => new Tuple<Guid, decimal, decimal, decimal, decimal>(o.Item2.DeliveryOrder.Id, o.Item2.DeliveryOrder.NetTotalAmountLocal, o.Item2.NetAmountLocal, (o.Item2.UOM.Rate * o.Item2.Qty - o.Item1), o.Item2.UOM.Rate * o.Item2.Qty))
                    .ToArray();

                var itemGroupings = partiallyTransferred
                    .GroupBy(o => new { docId = o.Item1, docAmount = o.Item2 })
                    .Select(g => new Tuple<Guid, decimal>(g.Key.docId,
                        Math.Min(g.Key.docAmount, g.Sum(o => (o.Item3 * o.Item4 / o.Item5)))))
                    .ToArray();
                _docAmount = itemGroupings.Sum(o => o.Item2);
                inTransactionDocList.AddRange(itemGroupings.Select(o => o.Item1));
            }

            var outstands = session.Query<DeliveryOrderDetails>();
            // Delivery orders valued from this document are left out of the general query so they
            // are not counted twice.
            if (inTransactionDocList.Count > 0)
                outstands = outstands.Where(o => !inTransactionDocList.Contains(o.DeliveryOrder.Id));

            var outstandings = outstands
                    .Where(o => o.DeliveryOrder.Debtor == Doc.Debtor
                    && o.DeliveryOrder.Id != docId
                    && !o.DeliveryOrder.IsCancelled
                    && !o.DeliveryOrder.IsClosed
                    && o.UOM != null
                    && o.Qty != 0
                    && (o.IsBundled == null || o.IsBundled.Value == false)
                    && !(o.TransferLink != null && o.Transferred >= o.UOM.Rate * o.Qty))
                .Select(o => new Tuple<Guid, decimal, decimal, decimal, decimal>(
                            o.DeliveryOrder.Id,
                            o.DeliveryOrder.NetTotalAmountLocal,
                            o.NetAmountLocal,
                            (o.UOM.Rate * o.Qty - o.Transferred),
                            (o.UOM.Rate * o.Qty)))
                .ToArray();
            // Per delivery order, the line shares are summed and capped at the order's
            // NetTotalAmountLocal. Example: shares of 700 and 500 on an order worth 1,100 give
            // 1,100.
            var itemGroupings2 = outstandings
                .GroupBy(o => new { docId = o.Item1, docAmount = o.Item2 })
                .Select(g => new Tuple<Guid, decimal>(g.Key.docId,
                    Math.Min(g.Key.docAmount, g.Sum(o => (o.Item3 * o.Item4 / o.Item5)))))
                .ToArray();

            var docAmount = itemGroupings2.Sum(o => o.Item2);

            return docAmount + _docAmount;
        }

        private static CreditControlAction CreditActionResult(
              CreditControlAction IfCreditLimitExceeds, CreditControlAction IfOverdueExceeds,
              bool violateCreditLimit, bool violateOverdueLimit,
              out string message)
        {
            // When both limits are broken, Block on either side wins, with the overdue message
            // first. NeedPassword on either side comes next. If neither applies, the code falls
            // through to the single checks below, so the overdue action is returned ahead of the
            // credit action.
            if (violateOverdueLimit && violateCreditLimit)
            {
                if (IfOverdueExceeds == CreditControlAction.Block)
                {
                    message = CaptionHelper.GetLocalizedText("Texts/CreditControl", "ExceedOverdueLimitMessage");
                    return CreditControlAction.Block;
                }

                if (IfCreditLimitExceeds == CreditControlAction.Block)
                {
                    message = CaptionHelper.GetLocalizedText("Texts/CreditControl", "ExceedCreditLimitMessage");
                    return CreditControlAction.Block;
                }

                if (IfOverdueExceeds == CreditControlAction.NeedPassword ||
                    IfCreditLimitExceeds == CreditControlAction.NeedPassword)
                {
                    message = CaptionHelper.GetLocalizedText("Texts/CreditControl", "PasswordNeeded");
                    return CreditControlAction.NeedPassword;
                }
            }

            // Only one limit is broken here, or both are broken and neither action is Block or
            // NeedPassword. In both cases the configured action for that limit is returned as it
            // stands.
            if (violateOverdueLimit)
            {
                message = CaptionHelper.GetLocalizedText("Texts/CreditControl", "ExceedOverdueLimitMessage");
                // The message is set even when the configured action is NoBlock, so a violation
                // with no blocking still shows its text.
                return IfOverdueExceeds;
            }

            if (violateCreditLimit)
            {
                message = CaptionHelper.GetLocalizedText("Texts/CreditControl", "ExceedCreditLimitMessage");
                return IfCreditLimitExceeds;
            }

            // With no violation the message is null, and EvaluateCreditControl copies that null
            // into ErrorMessage.
            message = null;
            return CreditControlAction.NoBlock;
        }
        /// <summary>
        /// Matches on the exact runtime type, so subclasses of these documents get "All". In that
        /// case only details whose ApplyTo is "All" match in EvaluateCreditControl.
        /// </summary>
        private string GetOwnerDocType()
        {
            var type = Doc.GetType();

            if (type == typeof(Quotations))
                return "QT";

            if (type == typeof(SalesOrders))
                return "SO";

            if (type == typeof(DeliveryOrders))
                return "DO";

            if (type == typeof(SalesInvoices))
                return "SINV";

            if (type == typeof(CashSales))
                return "CS";

            if (type == typeof(SalesDN))
                return "DN";

            if (type == typeof(Invoices))
                return "INV";

            if (type == typeof(PelriNo.BO.AR.ARDN))
                return "ARDN";

            return "All";
        }


        #region Interface
        /// <summary>
        /// Continue is offered only for NeedPassword. Block and NoBlock leave Cancel as the only
        /// choice.
        /// </summary>
        bool IConfirmation.AllowAccept { get { return CreditControlAction == CreditControlAction.NeedPassword; } }
        bool IConfirmation.AllowCancel { get { return true; } }
        string IConfirmation.AcceptCaption { get { return "Continue"; } }
        string IConfirmation.CancelCaption{ get { return "Cancel"; }}
        /// <summary>
        /// For NeedPassword, the entered credentials are checked against the CreditControl
        /// permission on the document's type in a short-lived object space. saveAble turns true
        /// only once Demand returns, and every other action yields false.
        /// </summary>
        bool IConfirmation.OnConfirm()
        {
            var saveAble = false;
            if (CreditControlAction == CreditControlAction.NeedPassword)
            {
                using (var objectSpace = _application.CreateObjectSpace())
                {
                    SecuritySystemExtender.Demand(objectSpace, UserName, Password,
                        new PermissionRequest(null, Doc.GetType(), @"CreditControl", null, null));
                    saveAble = true;
                }
            }
            return saveAble;
        }
        #endregion
    }
}
