/*
 * Computes late-payment interest for debtors in a chosen code range and turns the results into
 * finance-charge invoices. FinanceChargeInquiry must run first. It filters debtors through
 * GetCriteria, walks their overdue invoices and ARDN documents, fills FinanceChargeDetails with
 * one row per debtor, and records each charged document in two private lists. GenerateInvoice then
 * reads the rows marked Proceed, together with those lists, and builds one invoice per debtor,
 * committing the session after each one. Interest is simple daily interest at the
 * AnnualInterestRate system option over a 365-day year, and every switch is read as a string from
 * GlobalData.Instance.SystemOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using System.ComponentModel;

using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Common;
using PelriNo.BO.SharedPart;
using PelriNo.Helpers;
using PelriNo.Exceptions;
using PelriNo.Sys.Interfaces;


namespace PelriNo.BO.AR
{
    /// <summary>
    /// Shown under the AR navigation group. The appearance rule hides the standard record actions
    /// (New, Save, Delete, navigation, Refresh and others), so the detail view offers none of them
    /// for this object.
    /// </summary>
    [NavigationItem("AR")]
    [DefaultClassOptions]
    [ImageName("Currency")]
    [SysaVelModule(ModuleValue.AR)]
    [Appearance("FinanceCharge_HiddenActions", AppearanceItemType = "Action", TargetItems = "New;Delete;Save;SaveAndClose;SaveAndNew;NextObject;PreviousObject;Delete;ShowListView;Refresh;Cancel", Visibility = ViewItemVisibility.Hide)]
    public class FinanceCharge : IDefaultEditMode
    {
        /// <summary>
        /// Invoices charged in the last inquiry, each with the total amount interest was computed
        /// on. FinanceChargeInquiry rebuilds the list, and GenerateInvoice reads it to add a
        /// descriptive line for each entry whose TotalAmount is positive.
        /// </summary>
        private List<ChargedRecords> _ChargedInvoices;
        /// <summary>
        /// The same record for ARDN documents. These become "DN No:" lines on the debtor's
        /// finance-charge invoice.
        /// </summary>
        private List<ChargedRecords> _ChargedARDN;

        /// <summary>
        /// The session argument is not stored. Only AssessmentDate gets a default, the
        /// application's working date.
        /// </summary>
        public FinanceCharge(Session session)
        {
            AssessmentDate = AppData.WorkingDate;
            
        }

        [Key(true),VisibleInDetailView(false)]
        public Guid Id { get; set; }

        /// <summary>
        /// The date everything is measured against: documents must be due before it, interest
        /// periods run up to it, payments dated after it count as unpaid, and generated invoices
        /// carry it as their DocDate.
        /// </summary>
        [NonPersistent]
        public DateTime AssessmentDate { get; set; }

        /// <summary>
        /// Each From/To pair is an inclusive bound that GetCriteria applies to the debtor's code. A
        /// null bound leaves that side of the range open.
        /// </summary>
        [NonPersistent, XafDisplayName("Company Code"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public Debtors CompanyFrom { get; set; }

        [NonPersistent, XafDisplayName("To"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public Debtors CompanyTo { get; set; }

        [NonPersistent, XafDisplayName("Category Code"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public DebtorCategory CategoryFrom { get; set; }

        [NonPersistent, XafDisplayName("To"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public DebtorCategory CategoryTo { get; set; }

        [NonPersistent, XafDisplayName("Group Code"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public DebtorGroup GroupFrom { get; set; }

        [NonPersistent, XafDisplayName("To"), LookupEditorMode(LookupEditorMode.Search), VisibleInListView(false)]
        public DebtorGroup GroupTo { get; set; }


        /// <summary>
        /// Result of FinanceChargeInquiry, holding one row per debtor with a non-zero overdue
        /// balance. GenerateInvoice bills only the rows whose Proceed flag is set.
        /// </summary>
        public List<FinanceChargeDetail> FinanceChargeDetails { get; set; }

        /// <summary>
        /// Builds one comparison for each bound that is set and joins them with And. A debtor must
        /// therefore satisfy every chosen bound at once.
        /// </summary>
        private CriteriaOperator GetCriteria()
        {
            List<CriteriaOperator> cos = new List<CriteriaOperator>();

            // Company, category and group ranges are compared by code, as strings.
            if (CompanyFrom != null) cos.Add(new BinaryOperator("CompanyCode", CompanyFrom.CompanyCode, BinaryOperatorType.GreaterOrEqual));
            if (CompanyTo != null) cos.Add(new BinaryOperator("CompanyCode", CompanyTo.CompanyCode, BinaryOperatorType.LessOrEqual));
            if (CategoryFrom != null) cos.Add(new BinaryOperator("Category.CategoryCode", CategoryFrom.CategoryCode, BinaryOperatorType.GreaterOrEqual));
            if (CategoryTo != null) cos.Add(new BinaryOperator("Category.CategoryCode", CategoryTo.CategoryCode, BinaryOperatorType.LessOrEqual));
            if (GroupFrom != null) cos.Add(new BinaryOperator("Group.GroupCode", GroupFrom.GroupCode, BinaryOperatorType.GreaterOrEqual));
            if (GroupTo != null) cos.Add(new BinaryOperator("Group.GroupCode", GroupTo.GroupCode, BinaryOperatorType.LessOrEqual));

            return CriteriaOperator.And(cos);
        }

        /// <summary>
        /// Creates and commits one finance-charge invoice per selected row and appends each new
        /// DocCode to sb. It relies on FinanceChargeDetails and the two charged-record lists left
        /// by a prior FinanceChargeInquiry call.
        /// </summary>
        public void GenerateInvoice(Session session, StringBuilder sb)
        {
            // No invoice is created unless a finance-charge GL account is configured, because the
            // charge line is posted to it. Otherwise DefaultInterfaceAccountNotDefined is thrown.
            var egl = DefaultInterfaceAccounts.GetDIA(DIAType.FinanceChargeAccount, session);
            if (egl != null)
            {

                var FCDetail = FinanceChargeDetails.Where(a => a.Proceed).ToList();
                // Numbering defaults to "FC {n4}" with no reset. The default TransactionCodes
                // record for finance charges, when one exists, replaces both the format and the
                // reset rule.
                string DocNoFormat = "FC {n4}";
                PelriNo.Sys.Common.ResetRunningNumber rrn = PelriNo.Sys.Common.ResetRunningNumber.Never;
                var txnCode = session.Query<TransactionCodes>().Where(a => a.CodeType == TableType.FinanceCharge && a.IsDefault).FirstOrDefault();
                if (txnCode != null)
                {
                    DocNoFormat = txnCode.Format;
                    rrn = txnCode.ResetMonthly;
                }

                foreach (var dtl in FCDetail)
                {
                    Invoices inv = new Invoices(session);
                    inv.Id = Guid.NewGuid();
                    inv.Debtor = dtl.Debtor;
                    inv.InvoiceTo = dtl.Debtor.FullAddress;
                    // Finance-charge invoices use the term whose TermDays is 0.
                    inv.Term = session.FindObject<Terms>(CriteriaOperator.Parse("TermDays = 0"));
                    inv.SalesPerson = dtl.Debtor.SalesPerson;
                    inv.DocDate = AssessmentDate;
                    inv.IsDeferredVAT = dtl.Debtor.IsDeferredVAT;
                    inv.DocCode = AutoCodeGenerator.GenerateNextDocCode(session, DocNoFormat, rrn, false, null,
                        "Invoices", "InvoiceCode", AssessmentDate, 1, "0");
                    inv.IsFinanceChargeInv = true;
                    inv.Description = "Finance Charge";
                    inv.Currency = dtl.Currency;
                    inv.CurrencyRate = dtl.CurrencyRate;
                    // The header totals equal the charge, because the line below is the only line
                    // carrying an amount.
                    inv.TotalAmount = inv.NetTotalAmount = dtl.Charge;
                    inv.TotalAmountLocal = inv.NetTotalAmountLocal = dtl.ChargeLocal;

                    // The single priced line, which posts the whole charge to the finance-charge
                    // GL account.
                    InvoiceDetails invDtl = new InvoiceDetails(session)
                    {
                        Id = Guid.NewGuid(),
                        NetAmount = dtl.Charge,
                        Amount = dtl.Charge,
                        NetAmountLocal = dtl.ChargeLocal,
                        AmountLocal = dtl.ChargeLocal,
                        GLAccount = egl,
                        Description = "Interest Charges on Overdue Balance"
                    };

                    inv.Details.Add(invDtl);

                    // Adds amount-free lines naming each charged invoice. The "Invoice No: "
                    // prefix matters: FinanceChargeInquiry finds earlier charges by searching line
                    // descriptions for the document code at a position greater than 0, so a line
                    // such as "Invoice No: INV001 for 500.00 on ..." is matched later.
                    foreach (var cr in _ChargedInvoices.Where(a => a.Debtor == dtl.Debtor).ToList())
                    {

                        if (cr.TotalAmount > 0)
                        {
                            InvoiceDetails invdt = new InvoiceDetails(session)
                            {
                                Id = Guid.NewGuid(),
                                Description = "Invoice No: " + cr.DocCode + " for " + cr.TotalAmount + " on " + cr.DocDate.ToString("dd/MM/yyyy")
                            };
                            inv.Details.Add(invdt);
                        }
                    }

                    // Same for debit notes. The "DN No: " prefix also keeps the code away from
                    // position 0 for later lookups.
                    foreach (var cr in _ChargedARDN.Where(a => a.Debtor == dtl.Debtor).ToList())
                    {
                        if (cr.TotalAmount > 0)
                        {
                            InvoiceDetails invdt = new InvoiceDetails(session)
                            {
                                Id = Guid.NewGuid(),
                                Description = "DN No: " + cr.DocCode + " for " + cr.TotalAmount + " on " + cr.DocDate.ToString("dd/MM/yyyy")
                            };
                            inv.Details.Add(invdt);
                        }
                    }

                    sb.AppendLine(inv.DocCode);
                    // Commits once per invoice. If a later invoice fails, the earlier ones stay
                    // committed and their codes are already in sb.
                    session.CommitTransaction();
                }
            }
            else throw new DefaultInterfaceAccountNotDefined(DIAType.FinanceChargeAccount);
        }

        /// <summary>
        /// Rebuilds FinanceChargeDetails and both charged-record lists from scratch for the debtors
        /// matched by GetCriteria. Invoices are handled first, then ARDN documents, and both feed
        /// the same per-debtor rows.
        /// </summary>
        public void FinanceChargeInquiry(Session session)
        {
            var debtors = new XPCollection<Debtors>(session, GetCriteria());

            var fcDetails = new List<FinanceChargeDetail>();
            _ChargedInvoices = new List<ChargedRecords>();
            _ChargedARDN = new List<ChargedRecords>();
            // Each option is compared to an exact string, so any value other than "True" or
            // "InvoiceDate" leaves that switch off.
            bool latePaymentCharges = GlobalData.Instance.SystemOptions["LatePaymentCharges"] == "True";

            int graceDays = Convert.ToInt32(GlobalData.Instance.SystemOptions["GracePeriod"]);
            bool includeOverdueCharges = GlobalData.Instance.SystemOptions["IncludeOverdueLatePaymentCharges"] == "True";
            bool caculateFromInvoiceDate = GlobalData.Instance.SystemOptions["CalculateLatePaymentChargesFrom"] == "InvoiceDate";
            var latePaymentCutOffDate = Convert.ToDateTime(GlobalData.Instance.SystemOptions["LatePaymentCutOffDate"]);
            bool isAppLastCharRun = GlobalData.Instance.SystemOptions["ApplyLatePaymentCharges"] == "True";
            DateTime lastCharRunDate = Convert.ToDateTime(GlobalData.Instance.SystemOptions["LastLatePaymentGenerateDate"]);
            // With ApplyLatePaymentCharges off, the last run date becomes MinValue. This disables
            // the later-start clamp for past documents below, and the match helpers also skip
            // their per-payment charges because they read the same option.
            if (!isAppLastCharRun) lastCharRunDate = DateTime.MinValue;

            var invoices = session.Query<Invoices>()                    
                    .Where(a => !a.IsCancelled && a.DueDate < AssessmentDate && debtors.Contains(a.Debtor)).ToList();
            // Convert.ToDateTime gives MinValue for a null option, and a cutoff of MinValue keeps
            // every document.
            if (latePaymentCutOffDate > DateTime.MinValue) invoices = invoices.Where(a => a.DocDate >= latePaymentCutOffDate).ToList();

            // Finance-charge invoices are skipped here. Their amounts enter only through
            // latestCharge for the document they charged.
            foreach (Invoices inv in invoices.Where(a => !a.IsFinanceChargeInv).OrderBy(a => a.DocDate).ToList())
            {                
                DateTime dueDate = inv.DueDate;
                // The grace period pushes the due date forward. With a due date of the 1st and 7
                // grace days, an assessment on the 8th skips the invoice and one on the 9th
                // charges it.
                if (dueDate.AddDays(graceDays) < AssessmentDate)
                {

                    // Earlier finance-charge invoices whose detail lines mention this invoice's
                    // code, oldest first. The last of them sets where the next interest period
                    // starts.
                    var latestCharge = session.Query<InvoiceDetails>().Where(a => a.Invoice.IsFinanceChargeInv
                        && a.Description.IndexOf(inv.DocCode) > 0).Select(a => a.Invoice).OrderBy(a => a.DocDate);
                    var isFirstCharge = false;
                    // TotalPaid of those earlier charge invoices, summed once for every matching
                    // detail line. It is deducted from the outstanding amount below.
                    var lastChargedAmt = session.Query<InvoiceDetails>().Where(a => a.Invoice.IsFinanceChargeInv &&
                    a.Description.IndexOf(inv.DocCode) > 0).Sum(a => a.Invoice.TotalPaid);

                    var lastCalculationInv = latestCharge.LastOrDefault();
                    // By default interest restarts from the last charge invoice's due date, or
                    // from this invoice's due date if none exists. The InvoiceDate option uses
                    // document dates instead.
                    DateTime calcFrom = lastCalculationInv != null ? lastCalculationInv.DueDate : inv.DueDate;
                    if (caculateFromInvoiceDate) calcFrom = lastCalculationInv != null ? lastCalculationInv.DocDate : inv.DocDate;

                    decimal outstanding = inv.TotalAmount;

                    decimal paidAfterToday = 0;
                    // Sums this invoice's matched payments of type "INV" that are dated on or
                    // before AssessmentDate.
                    foreach (var m in session.Query<ARMatchedData>().Where(a => a.PayForId == inv.Id && a.PayForType == "INV")
                    .Where(a => a.PaymentDate != null && a.PaymentDate.Value <= AssessmentDate)
                    ) paidAfterToday += m.Payment;


                    decimal ncFromTotal = 0;
                    decimal amountAvailableToDeduct = paidAfterToday;
                    // Spreads the paid amount over the detail lines in order, each capped at its
                    // NetAmount, and strips the included tax. A payment of 110 on a line with
                    // TaxRate 0.10 removes 110 * 0.10 / 1.10 = 10 of tax, leaving 100 in
                    // ncFromTotal. Any payment beyond the lines' total is not counted.
                    if (paidAfterToday > 0)
                    {
                        foreach (var a in inv.Details)
                        {
                            decimal amt = a.NetAmount > amountAvailableToDeduct ? amountAvailableToDeduct : a.NetAmount;
                            decimal taxAmt = AdjustmentHelper.RoundUp(amt * a.TaxRate / (1 + a.TaxRate), 2, MidpointRounding.AwayFromZero);
                            amountAvailableToDeduct -= amt;
                            ncFromTotal += (amt - taxAmt);
                            if (amountAvailableToDeduct == 0) break;
                        }
                    }
                    decimal paidDeduction = ncFromTotal + lastChargedAmt;

                    // When overdue charges are included, the totals of earlier finance-charge
                    // invoices for this document are added to the base.
                    if (latePaymentCharges && includeOverdueCharges)
                    {
                        foreach (Invoices fc in latestCharge)
                        {
                            var prevDtl = latestCharge.Where(a => a.DocDate < fc.DocDate).LastOrDefault();
                            decimal amt = fc.TotalAmount;                            
                            outstanding += amt;
                        }
                    }

                    // If the deduction fits, it is taken off and isFirstCharge is set, which tells
                    // the helper to skip walking individual payments already netted out. If it
                    // would go negative, the full amount stays and the helper walks the payments
                    // instead.
                    if ((outstanding - paidDeduction) >= 0)
                    {
                        outstanding -= paidDeduction;
                        isFirstCharge = true;
                    }

                    // Debtors already in the list are accumulated into their existing row, so each
                    // debtor ends with a single row.
                    if (fcDetails.Any(a => a.Debtor == inv.Debtor))
                    {
                        var fcDtl = fcDetails.Where(a => a.Debtor == inv.Debtor).FirstOrDefault();
                        fcDtl.OverdueBalance += outstanding;
                        if (latePaymentCharges)
                        {

                            ChargedRecords cr = new ChargedRecords()
                            {
                                DocCode = inv.DocCode,
                                DocDate = inv.DocDate,
                                Debtor = inv.Debtor
                            };

                            // Past invoices start no earlier than the last run date. A calcFrom
                            // before that date is moved up to it.
                            if (inv is PastInvoices && lastCharRunDate > DateTime.MinValue)
                            {
                                if (calcFrom < lastCharRunDate) fcDtl.Charge += ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                inv.DueDate, lastCharRunDate, cr, isFirstCharge);
                                else fcDtl.Charge += ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                inv.DueDate, calcFrom, cr, isFirstCharge);
                            }
                            else fcDtl.Charge += ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                inv.DueDate, calcFrom, cr, isFirstCharge);

                       
                            // An extra charge on each payment made after the due date, from the
                            // due date to the payment date. For example, 1000 paid 30 days late at
                            // 12% gives 1000 * 0.12 * 30 / 365 = 9.86. This path does not apply
                            // MinimumLatePaymentCharge.
                            bool applyLatePaymentChargesForPaidInv = GlobalData.Instance.SystemOptions["ApplyLatePaymentChargesForPaidInv"] == "True";
                            if (applyLatePaymentChargesForPaidInv)
                            {
                                foreach (var ARMatch in inv.MatchedDataCollection)
                                {
                                    if (ARMatch.PaymentDate != null && ARMatch.PaymentDate.Value > inv.DueDate)
                                    {
                                        decimal interest = Convert.ToDecimal(GlobalData.Instance.SystemOptions["AnnualInterestRate"]);
                                        decimal noOfDays = Convert.ToDecimal((ARMatch.PaymentDate.Value - inv.DueDate).TotalDays);

                                        decimal charge = ARMatch.Payment * (interest / 100) * noOfDays / 365;

                                        fcDtl.Charge += charge;
                                        fcDtl.OverdueBalance += ARMatch.Payment;

                                        cr.TotalAmount += ARMatch.Payment;
                                    }
                                }
                            }

                            _ChargedInvoices.Add(cr);
                        }
                    }
                    else
                    {
                        // Provides the DueAmount of the debtor's most recent non-cancelled
                        // finance-charge invoice, or 0 if there is none.
                        var invoicesList = session.Query<Invoices>()
                        .Where(a => !a.IsCancelled && a.Debtor == inv.Debtor && a.IsFinanceChargeInv == true).OrderBy(b => b.DocDate);

                        FinanceChargeDetail fcd = new FinanceChargeDetail(session);
                        fcd.Debtor = inv.Debtor;
                        fcd.DebtorName = inv.Debtor.CompanyName;
                        fcd.OverdueBalance = outstanding;
                        fcd.LastLatePaymentCharges = invoicesList.Count() > 0 ? invoicesList.Last().DueAmount : 0;

                        if (latePaymentCharges)
                        {

                            ChargedRecords cr = new ChargedRecords()
                            {
                                DocCode = inv.DocCode,
                                DocDate = inv.DocDate,
                                Debtor = inv.Debtor
                            };


                            if (inv is PastInvoices && lastCharRunDate > DateTime.MinValue)
                            {
                                if (calcFrom < lastCharRunDate) fcd.Charge = ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                    inv.DueDate, lastCharRunDate, cr, isFirstCharge);
                                else fcd.Charge = ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                inv.DueDate, calcFrom, cr, isFirstCharge);
                            }
                            else fcd.Charge = ComputeChargesWithMatchInvoices(inv.MatchedDataCollection, outstanding,
                                    inv.DueDate, calcFrom, cr, isFirstCharge);

                            bool applyLatePaymentChargesForPaidInv = GlobalData.Instance.SystemOptions["ApplyLatePaymentChargesForPaidInv"] == "True";
                            if (applyLatePaymentChargesForPaidInv)
                            {
                                foreach (var ARMatch in inv.MatchedDataCollection)
                                {
                                    if (ARMatch.PaymentDate != null && ARMatch.PaymentDate.Value > inv.DueDate)
                                    {
                                        decimal interest = Convert.ToDecimal(GlobalData.Instance.SystemOptions["AnnualInterestRate"]);
                                        decimal noOfDays = Convert.ToDecimal((ARMatch.PaymentDate.Value - inv.DueDate).TotalDays);
                                        decimal charge = ARMatch.Payment * (interest / 100) * noOfDays / 365;

                                        // Each per-payment charge is rounded to two decimals
                                        // before it is added.
                                        fcd.Charge += Math.Round(charge, 2);
                                        fcd.OverdueBalance += ARMatch.Payment;

                                        cr.TotalAmount += ARMatch.Payment;
                                    }
                                }
                            }

                            _ChargedInvoices.Add(cr);
                        }


                        fcDetails.Add(fcd);
                    }
                }
            }

            // Debit notes go through the same filters, but they are not ordered and not excluded
            // by a finance-charge flag.
            var ardns = session.Query<ARDN>()
                    .Where(a => !a.IsCancelled && a.DueDate < AssessmentDate && debtors.Contains(a.Debtor)).ToList();
            if (latePaymentCutOffDate > DateTime.MinValue) ardns = ardns.Where(a => a.DocDate >= latePaymentCutOffDate).ToList();

            foreach (var ardn in ardns)
            {
                DateTime dueDate = ardn.DueDate;

                if (dueDate.AddDays(graceDays) < AssessmentDate)
                {
      
                    var latestCharge = session.Query<InvoiceDetails>().Where(a => a.Invoice.IsFinanceChargeInv
                        && a.Description.IndexOf(ardn.DocCode) > 0).Select(a => a.Invoice).OrderBy(a => a.DocDate);

                    bool isFirstCharge = false;

                    var lastCalculationInv = latestCharge.LastOrDefault();
                    DateTime calcFrom = lastCalculationInv != null ? lastCalculationInv.DueDate : ardn.DueDate;
                    if (caculateFromInvoiceDate) calcFrom = lastCalculationInv != null ? lastCalculationInv.DocDate : ardn.DocDate;

                    // Every matched payment is subtracted regardless of its date, unlike the
                    // invoice path, which only counts payments up to AssessmentDate.
                    decimal outstanding = ardn.DueAmount;
                    var matchData = session.Query<ARMatchedData>().Where(a => a.PayForId == ardn.Id);
                    foreach (var m in matchData)
                    {
                        outstanding -= m.Payment;
                    }
                    decimal chargeableAmount = outstanding;
                    // A fully settled debit note sets isFirstCharge, so ComputeChargesWithMatch
                    // skips the per-payment charges. No interest is charged on the remaining
                    // zero balance.
                    if (chargeableAmount == 0) isFirstCharge = true;

                    // Compounds the base through each earlier charge. With a base of 1000 at 12%
                    // and 30 days since the previous charge, 9.86 is added, so the next step works
                    // on 1009.86. ComputeForCharge's minimum applies to each step.
                    if (latePaymentCharges && includeOverdueCharges)
                    {
                        foreach (Invoices fc in latestCharge)
                        {

                            var prevDtl = latestCharge.Where(a => a.DocDate < fc.DocDate).LastOrDefault();
                            DateTime dueDateCalc = prevDtl != null ? prevDtl.DueDate : ardn.DueDate;
                            if (caculateFromInvoiceDate) dueDateCalc = prevDtl != null ? prevDtl.DocDate : ardn.DocDate;

                            decimal outStdAmt = ComputeForCharge(chargeableAmount, dueDateCalc, fc.DocDate);
                            chargeableAmount += outStdAmt;
                        }
                    }

                    if (fcDetails.Any(a => a.Debtor == ardn.Debtor))
                    {
                        var fcDtl = fcDetails.Where(a => a.Debtor == ardn.Debtor).FirstOrDefault();
                        // The overdue balance uses the plain outstanding amount. The compounded
                        // chargeableAmount only drives the charge.
                        fcDtl.OverdueBalance += outstanding;
                        if (latePaymentCharges)
                        {

                            ChargedRecords cr = new ChargedRecords()
                            {
                                DocCode = ardn.DocCode,
                                DocDate = ardn.DocDate,
                                Debtor = ardn.Debtor
                            };

                            // Past debit notes with a last run date start from the later of that
                            // date and calcFrom.
                            if (ardn is PastARDN && lastCharRunDate > DateTime.MinValue) fcDtl.Charge += ComputeChargesWithMatch(ardn.MatchedDataCollection, chargeableAmount,
                                ardn.DueDate, calcFrom < lastCharRunDate ? lastCharRunDate : calcFrom, cr, isFirstCharge);
                            else fcDtl.Charge += ComputeChargesWithMatch(ardn.MatchedDataCollection, chargeableAmount,
                                ardn.DueDate, calcFrom, cr, isFirstCharge);

                            _ChargedARDN.Add(cr);
                        }
                    }
                    else
                    {
                        FinanceChargeDetail fcd = new FinanceChargeDetail(session);
                        fcd.Debtor = ardn.Debtor;
                        fcd.DebtorName = ardn.Debtor.CompanyName;
                        fcd.OverdueBalance = outstanding;
                        if (latePaymentCharges)
                        {

                            ChargedRecords cr = new ChargedRecords()
                            {
                                DocCode = ardn.DocCode,
                                DocDate = ardn.DocDate,
                                Debtor = ardn.Debtor
                            };

                            if (ardn is PastARDN && lastCharRunDate > DateTime.MinValue) fcd.Charge = ComputeChargesWithMatch(ardn.MatchedDataCollection, chargeableAmount,
                                ardn.DueDate, calcFrom < lastCharRunDate ? lastCharRunDate : calcFrom, cr, isFirstCharge);
                            else fcd.Charge = ComputeChargesWithMatch(ardn.MatchedDataCollection, chargeableAmount,
                                ardn.DueDate, calcFrom, cr, isFirstCharge);

                            _ChargedARDN.Add(cr);
                        }
                        fcDetails.Add(fcd);
                    }
                }
            }

            // A copy is iterated so that rows can be removed from fcDetails inside the loop.
            var oldCharges = new List<FinanceChargeDetail>(fcDetails);

            var ChargedInv = session.Query<Invoices>()
                    .Where(a => !a.IsCancelled && a.DocDate == AssessmentDate && a.IsFinanceChargeInv == true).ToList();

            foreach (var inv in ChargedInv)
            {
                foreach (var fcd in oldCharges)
                {
                    // Drops a row when that debtor already has a finance-charge invoice dated
                    // AssessmentDate with the same total to two decimals. This stops the same
                    // day's charge from being offered twice.
                    if (fcd.Debtor == inv.Debtor && Math.Round(fcd.Charge, 2) == Math.Round(inv.TotalAmount, 2)) fcDetails.Remove(fcd);
                }
            }

            // Debtors whose balance nets to zero are left out of the result.
            fcDetails = fcDetails.Where(o => o.OverdueBalance != 0).ToList();

            FinanceChargeDetails = fcDetails;
        }

        /// <summary>
        /// Charges each qualifying payment from dateCalculatedFrom to its payment date, then
        /// charges the remaining balance up to AssessmentDate. ChargeRecord accumulates every
        /// amount interest was computed on.
        /// </summary>
        private decimal ComputeChargesWithMatchInvoices(XPCollection<ARMatchedData> matchData, decimal outstanding,
            DateTime dueDate, DateTime dateCalculatedFrom, ChargedRecords ChargeRecord = null, bool isOutstanding = false)
        {
            decimal charge = 0;

            // When isOutstanding is true, payments were already netted out by the caller, so only
            // the remaining balance is charged.
            if (matchData.Count() > 0 && !isOutstanding)
            {
                foreach (ARMatchedData data in matchData)
                {
                    // Payments dated after AssessmentDate count as still owed and are added back.
                    // A payment with no date fails both comparisons and is ignored.
                    if (data.PaymentDate > AssessmentDate) outstanding += data.Payment;
                    else
                    {
                        if (GlobalData.Instance.SystemOptions["ApplyLatePaymentCharges"] == "True" && data.PaymentDate > dueDate && data.PaymentDate > dateCalculatedFrom)
                        {
                            charge += ComputeForCharge(data.Payment, dateCalculatedFrom, data.PaymentDate.Value);
                            if (ChargeRecord != null) ChargeRecord.TotalAmount += data.Payment;
                        }
                    }
                }
            }

            // For example, a balance of 500 at 10% over 40 days adds 5.48, and an earlier payment
            // of 300 charged over 20 days adds 1.64, for a total of 7.12.
            charge += ComputeForCharge(outstanding, dateCalculatedFrom, AssessmentDate);
            if (ChargeRecord != null) ChargeRecord.TotalAmount += outstanding;

            return charge;
        }

        /// <summary>
        /// Same steps as ComputeChargesWithMatchInvoices, used for ARDN documents, with the
        /// ApplyLatePaymentCharges option read once before the loop.
        /// </summary>
        private decimal ComputeChargesWithMatch(XPCollection<ARMatchedData> matchData, decimal outstanding, DateTime dueDate,
            DateTime dateCalculatedFrom, ChargedRecords chargeRecord = null, bool isOutstanding = false)
        {
            decimal charge = 0;

            if (matchData.Count() > 0 && !isOutstanding)
            {
                var chrgApply = GlobalData.Instance.SystemOptions["ApplyLatePaymentCharges"];
                foreach (ARMatchedData data in matchData)
                {
                    if (data.PaymentDate > AssessmentDate) outstanding += data.Payment;
                    else
                    {
                        if (chrgApply == "True" && data.PaymentDate > dueDate && data.PaymentDate > dateCalculatedFrom)
                        {
                            charge += ComputeForCharge(data.Payment, dateCalculatedFrom, data.PaymentDate.Value);
                            if (chargeRecord != null) chargeRecord.TotalAmount += data.Payment;
                        }
                    }
                }
            }

            charge += ComputeForCharge(outstanding, dateCalculatedFrom, AssessmentDate);
            if (chargeRecord != null) chargeRecord.TotalAmount += outstanding;

            return charge;
        }

        /// <summary>
        /// Simple interest: outstanding * rate / 100 / 365 * days. For 1000 at 18% over 10 days
        /// this gives 4.93, returned unrounded.
        /// </summary>
        private decimal ComputeForCharge(decimal outstanding, DateTime dateCalculatedFrom, DateTime dateCalculatedTo)
        {
            decimal interest = Convert.ToDecimal(GlobalData.Instance.SystemOptions["AnnualInterestRate"]);
            decimal minCharge = Convert.ToDecimal(GlobalData.Instance.SystemOptions["MinimumLatePaymentCharge"]);
            decimal charge = 0;

            if (interest > 0)
            {
                // TotalDays keeps fractions, so dates carrying times of day give part-day
                // interest. A zero or negative span, or a non-positive amount, returns 0 before
                // the minimum is considered.
                decimal noOfDays = Convert.ToDecimal((dateCalculatedTo - dateCalculatedFrom).TotalDays);
                if (outstanding <= 0 || noOfDays <= 0) return 0;
                charge = outstanding * (interest / 100) / 365 * noOfDays;

                // The minimum is enforced on each call, so every paid slice and the remaining
                // balance each get at least the minimum charge when the amount and days are positive. With
                // an interest rate of zero or less there is no charge at all, and the minimum is
                // ignored too.
                if (minCharge > 0 && minCharge > charge) charge = minCharge;
            }

            return charge;
        }
    }
}
