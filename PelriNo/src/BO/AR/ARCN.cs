/*
 * Customer credit note in accounts receivable, stored through XPO with a header, aggregated detail
 * lines and a knockoff helper that matches the note against invoices and debit notes through
 * ARMatchedData rows whose PaymentId equals this note's Id. When a live root note is saved, it
 * either clears every knockoff match (if cancelled) or deletes and rebuilds the SSTMatched rows
 * that spread the note's service tax across matched service-taxed documents, then assigns a
 * document code if none is set. Changes to debtor, currency rate, date and net total keep the
 * address, matching and forex dates in step. Deleting the note removes its SSTMatched and
 * matched-data rows.
 */
using System;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.Data.Filtering;
using PelriNo.Common;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using PelriNo.Attributes;
using PelriNo.ValidationRules;
using PelriNo.Interfaces;
using PelriNo.Helpers;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.BO.Others;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Security;
using PelriNo.BO.Base;
using PelriNo.BO.SharedPart;
using PelriNo.Exceptions;
using PelriNo.Localization;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.AR
{
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(new ModuleValue[] { ModuleValue.AR })]
    [NavigationItem("AR")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Customer Credit Notes")]
    [ImageName("BO_Note")]
    [DefaultProperty("DocCode")]
    [Appearance("PostedFromSales", TargetItems = "*", Enabled = false, Criteria = "Not IsNullOrEmpty(FromDocType)", Context = "Any")]
    [DefaultClassOptions]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty("DocCode")]
    [JournalType("ARCN")]
    [OnlineVideo(typeof(ARCN))]
    public class ARCN : ARDoc, IPayment, IKnockoffObject, IUserDefineField, IBadDebt, ITaxableDoc, IARKnockoffPayment, ISupportGroupFooter, IAfterKnockoffControl, IServiceTaxAccountDoc, IUniqueKey, IRecurring, IDeferredVAT
    {
        // Per-instance store created in the constructor and emptied at the end of OnLoaded, after
        // the base load logic has run.
        private readonly LoadedValueStore _loadedValues;

        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Passes the credit side and the "CN" string to ARDoc; the loaded-value store must exist
        // before any load hook runs.
        public ARCN(Session session) : base(session, DRCR.CR, "CN")
        {
            _loadedValues = new LoadedValueStore();
        }

        string fDocCode;

        // Stored in column CNCode under a unique index. The uniqueness rule is checked only when
        // FromDocType is empty. The auto-code settings use DocDate and Project, which are the same
        // inputs OnSaving and IUniqueKey.GetNextCode pass to the generator.
        [Indexed(Name = "UQ__ARCN__544D4CB962307D25", Unique = true), Size(30)]
        [Persistent("CNCode")]
        [RuleUniqueValue(CustomMessageTemplate = "Customer Credit Note '{DocCode}' already exists.", TargetCriteria = "IsNullOrEmpty(FromDocType)")]
        [XafDisplayName("Credit Note No"), AutoDocCode(DateField = nameof(DocDate), TableName = "ARCN", ProjectField = nameof(Project))]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        public string DocCode
        {
            get { return fDocCode; }
            set { SetPropertyValue(nameof(DocCode), ref fDocCode, value); }
        }

        DateTime fDocDate;
        // Stored in column CNDate and validated against the posting period and cutoff date. A
        // change also stamps forex posting dates on matched rows and resyncs matched data (see
        // OnChanged).
        [XafDisplayName("Date"), Persistent("CNDate")]
        [RuleRequiredField, RulePostingPeriod(), RuleCutoffDate()]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime DocDate
        {
            get { return fDocDate; }
            set { SetPropertyValue(nameof(DocDate), ref fDocDate, value); }
        }

        string fCNTo;
        // Overwritten with the debtor's full address on every Debtor change, and cleared to empty
        // when the debtor is removed, so manual edits do not survive a debtor switch.
        [DevExpress.Xpo.DisplayName("To"), Size(-1), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string CNTo
        {
            get { return fCNTo; }
            set { SetPropertyValue(nameof(CNTo), ref fCNTo, value); }
        }

        string _ImportDeclarationNo;
        [NonCloneable, VisibleInListView(false)]
        public string ImportDeclarationNo
        {
            get { return _ImportDeclarationNo; }
            set { SetPropertyValue(nameof(ImportDeclarationNo), ref _ImportDeclarationNo, value); }
        }

        bool _IsBadDebt;

        // Not editable in the UI. When true, the bad-debt write-off status is added in
        // GetObjectStatusValues.
        [VisibleInListView(false), XafDisplayName("Bad Debt"), ModelDefault("AllowEdit", "False")]
        public bool IsBadDebt
        {
            get { return _IsBadDebt; }
            set { SetPropertyValue(nameof(IsBadDebt), ref _IsBadDebt, value); }
        }

        string _Reason;
        [VisibleInListView(false), EditorAlias("SysaVelPredefinedValuesPropertyEditor"), ExcelTemplateMember]
        public string Reason
        {
            get { return _Reason; }
            set { SetPropertyValue(nameof(Reason), ref _Reason, value); }
        }

        [NonPersistent, VisibleInListView(false)]
        public string KnockOffItemsInfo
        {
            get
            {
                // Each matched row becomes "code (short date) " with a trailing space, joined by
                // ", ", so two rows read "A (d1) , B (d2) ". An empty MatchedData gives an empty
                // string.
                string[] strArray = MatchedData.Select(dtl => $"{dtl.PayForCode} ({dtl.PayForDocDate.ToShortDateString()}) ").ToArray();
                return string.Join(", ", strArray);
            }
        }

        // Aggregated, so detail lines belong to the note and are deleted together with it.
        [Association(typeof(ARCNDetails)), Aggregated, XafDisplayName("Details"), ExcelTemplateMember]
        public XPCollection<ARCNDetails> Details
        {
            get
            {
                return GetCollection<ARCNDetails>(nameof(Details));
            }
        }

        public override void AfterConstruction()
        {
            // The default Reason is set before the base construction logic runs.
            Descriptions.SetDefaultDescription(this, nameof(Reason));
            base.AfterConstruction();
        }

        protected override void OnSaving()
        {
            // Runs before any other save work, so a note without a customer never reaches tax or
            // matching logic.
            if (Debtor == null)
                throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));

            // Tax and match work runs only for a root object that is not being deleted. Nested or
            // deleted saves go straight to base.OnSaving.
            if (!Session.IsObjectMarkedDeleted(this) && this.IsRoot())
            {
                // SST Changes
                var sstDelete = Session.QueryInTransaction<SSTMatched>().Where(o => o.ARCN == this).ToList();
                Session.Delete(sstDelete);

                // Uses the field rather than ARMatch so the helper is not built just to sync.
                if (_ARMatch != null)
                {
                    _ARMatch.SyncMatchedData();
                }

                // A cancelled note releases all its knockoff matches. Otherwise the service-tax
                // rows are rebuilt after refreshing and syncing the matches.
                if (IsCancelled)
                {
                    foreach(var dtl in ARMatch.KnockoffItems)
                    {
                        dtl.ClearMatch();
                    }
                }
                else GenerateCNKnockoffServicesInfo(true);

                // Gives the note a code at save time if the user left it blank, using the same
                // date and project inputs as the auto-code attribute.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
            }
            base.OnSaving();
        }

        // Rebuilds this note's SSTMatched rows like GenerateCNKnockoffServicesInfo, but without
        // the TotalServiceAmount > 0 guard. Inside the item loop it also bases the note's tax cap
        // and payment cap on TotalAmountLocal instead of TotalServiceAmount. Existing rows are
        // found with Session.Query instead of the in-transaction query.
        public void GeneratePastCNKnockoffServicesInfo(bool syncARMatch = false)
        {
            var sstDelete = Session.Query<SSTMatched>().Where(o => o.ARCN == this).ToList();
            Session.Delete(sstDelete);

            if (syncARMatch && ARMatch != null)
            {
                ARMatch.RefreshData();
                ARMatch.SyncMatchedData();
            }

            // Uses the first active service-tax code with a positive rate. The rate feeds every
            // tax amount below.
            TaxCodes tc = Session.Query<TaxCodes>().Where(o=> o.TaxDescription == TaxDescription.SVTD && o.IsActive && o.TaxRate > Decimal.Zero).FirstOrDefault();
            decimal cnTaxAmt=0.0M, matchPayment, matchTax, sumMatchPayment = 0m, sumMatchTax = 0m;
            // Extracts the tax included in an amount as amount × rate / (1 + rate), rounded to 2
            // places away from zero. With TaxRate 0.06, 106.00 gives 6.00.
            decimal cnServiceTax = AdjustmentHelper.RoundUp(TotalServiceAmount * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
            // Only knockoff items currently ticked as matched are considered, in the order
            // KnockoffItems yields them.
            foreach (var dtl in ARMatch.KnockoffItems.Where(o => o.Match))
            {
                // Skips matched documents that do not carry service tax.
                if (dtl.PayFor.Doc is IServiceTaxAccountDoc && ((IServiceTaxAccountDoc)dtl.PayFor.Doc).HasServiceTax())
                {
                    cnServiceTax = AdjustmentHelper.RoundUp(TotalAmountLocal * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                    decimal invTotSvcAmt = ((IServiceTaxAccountDoc)dtl.PayFor.Doc).TotalServiceAmount;
                    decimal invServiceTax = AdjustmentHelper.RoundUp(invTotSvcAmt * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                    // Collects service-tax rows already recorded against the same invoice or debit
                    // note by anything other than this note, such as receipts, journals or other
                    // credit notes.
                    var list = Session.QueryInTransaction<SSTMatched>().Where(o => ((o.Invoice.Id == dtl.PayFor.KnockoffRefId && o.ARDN == null) || (o.ARDN.Id == dtl.PayFor.KnockoffRefId && o.Invoice == null)) && o.ARCN.Id != Id).ToList();
                    // Totals are reset for each matched document, so caps apply per invoice or
                    // debit note.
                    sumMatchTax = 0m;
                    sumMatchPayment = 0m;
                    foreach (var obj in list)
                    {
                        // For receipt-linked rows, the payment is the receipt line's NetAmount and
                        // the tax is re-derived from it. Other live rows tied to a credit note or
                        // journal use their stored MatchPayment and MatchTax.
                        if (!obj.IsDeleted && obj.ReceiptDetail != null)
                        {
                            matchPayment = obj.ReceiptDetail.NetAmount;
                            matchTax = AdjustmentHelper.RoundUp(obj.ReceiptDetail.NetAmount * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                            sumMatchPayment += matchPayment;
                            sumMatchTax += matchTax;
                        }
                        else if (!obj.IsDeleted && (obj.ARCN != null || obj.JournalDetail != null))
                        {
                            matchPayment = obj.MatchPayment;
                            matchTax = obj.MatchTax;
                            sumMatchPayment += matchPayment;
                            sumMatchTax += matchTax;
                        }
                    }

                    // Allocates only while earlier matches have not yet covered the document's
                    // full service amount.
                    if (sumMatchPayment < invTotSvcAmt)
                    {
                        matchPayment = dtl.Payment;
                        matchTax = AdjustmentHelper.RoundUp(matchPayment * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);

                        // The caps run in order: tax is capped by this note's service tax, then by
                        // the document's remaining tax, then payment by the note's total, then by
                        // the document's remaining service amount.
                        if (matchTax > cnServiceTax)
                            matchTax = cnServiceTax;

                        if (sumMatchTax + matchTax > invServiceTax)
                            matchTax = invServiceTax - sumMatchTax;

                        if (matchPayment > TotalAmountLocal)
                            matchPayment = TotalAmountLocal;

                        //Match Payment already over invoice's Total Amount
                        if (sumMatchPayment + matchPayment > invTotSvcAmt)
                            matchPayment = invTotSvcAmt - sumMatchPayment;


                        // Only a positive tax share produces a row. The row is created in the
                        // note's session and linked to whichever of invoice or debit note the item
                        // pays.
                        if (matchTax > Decimal.Zero)
                        {
                            Invoices inv = null;
                            if (dtl.PayFor.Doc is Invoices) inv = dtl.PayFor.Doc as Invoices;
                            ARDN ardn = null;
                            if (dtl.PayFor.Doc is ARDN) ardn = dtl.PayFor.Doc as ARDN;

                            var sstMatch = new SSTMatched(Session)
                            {
                                ARCN = this,
                                MatchPayment = matchPayment,
                                MatchPaymentLocal = matchPayment * CurrencyRate,
                                MatchTax = matchTax,
                                Invoice = inv,
                                ARDN = ardn
                            };
                        }
                        // Running total of tax allocated by this note across documents.
                        cnTaxAmt += matchTax;
                    }
                    // Stops early once the allocated tax exactly equals the note's service tax. If
                    // it never matches exactly, every matched item is visited.
                    if (cnTaxAmt == cnServiceTax) break;
                }
            }
        }

        // Does nothing unless the note has a positive service amount. In that case any rows
        // already deleted by OnSaving stay deleted and none are created.
        public void GenerateCNKnockoffServicesInfo(bool syncARMatch = false)
        {
            if (TotalServiceAmount > 0)
            {
                var sstDelete = Session.Query<SSTMatched>().Where(o => o.ARCN == this).ToList();
                Session.Delete(sstDelete);

                if (syncARMatch && ARMatch != null)
                {
                    ARMatch.RefreshData();
                    ARMatch.SyncMatchedData();
                }

                TaxCodes tc = Session.Query<TaxCodes>().Where(o=> o.TaxDescription == TaxDescription.SVTD && o.IsActive && o.TaxRate > Decimal.Zero).FirstOrDefault();
                decimal cnTaxAmt=0.0M, matchPayment, matchTax, sumMatchPayment = 0m, sumMatchTax=0m;

                // The note's own service tax, used as the per-item tax cap. For example, a service
                // amount of 212.00 at 0.06 gives 12.00.
                decimal cnServiceTax = AdjustmentHelper.RoundUp(TotalServiceAmount * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                foreach (var dtl in ARMatch.KnockoffItems.Where(o => o.Match))
                {
                    if (dtl.PayFor.Doc is IServiceTaxAccountDoc && ((IServiceTaxAccountDoc)dtl.PayFor.Doc).HasServiceTax())
                    {
                        decimal invTotSvcAmt = ((IServiceTaxAccountDoc)dtl.PayFor.Doc).TotalServiceAmount;
                        decimal invServiceTax = AdjustmentHelper.RoundUp(invTotSvcAmt * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                        var list = Session.QueryInTransaction<SSTMatched>().Where(o => ((o.Invoice.Id == dtl.PayFor.KnockoffRefId && o.ARDN == null) || (o.ARDN.Id == dtl.PayFor.KnockoffRefId && o.Invoice == null)) && o.ARCN.Id != Id).ToList();
                        sumMatchTax = 0m;
                        sumMatchPayment = 0m;
                        foreach (var obj in list)
                        {
                            if (!obj.IsDeleted && obj.ReceiptDetail != null)
                            {
                                matchPayment = obj.ReceiptDetail.NetAmount;
                                matchTax = AdjustmentHelper.RoundUp(obj.ReceiptDetail.NetAmount * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);
                                sumMatchPayment += matchPayment;
                                sumMatchTax += matchTax;
                            }
                            else if (!obj.IsDeleted && (obj.ARCN != null || obj.JournalDetail != null))
                            {
                                matchPayment = obj.MatchPayment;
                                matchTax = obj.MatchTax;
                                sumMatchPayment += matchPayment;
                                sumMatchTax += matchTax;
                            }
                        }

                        // Example: invoice service 530.00 (tax 30.00), earlier matches 318.00 /
                        // 18.00, item payment 318.00 and note service 212.00 (tax 12.00). The tax
                        // 18.00 is capped to 12.00, and 18 + 12 does not exceed 30. The payment
                        // 318.00 is capped to 212.00, and 318 + 212 does not exceed 530.
                        if (sumMatchPayment < invTotSvcAmt)
                        {
                            matchPayment = dtl.Payment;
                            matchTax = AdjustmentHelper.RoundUp(matchPayment * tc.TaxRate / (Decimal.One + tc.TaxRate), 2, MidpointRounding.AwayFromZero);

                            if (matchTax > cnServiceTax)
                                matchTax = cnServiceTax;

                            if (sumMatchTax + matchTax > invServiceTax)
                                matchTax = invServiceTax - sumMatchTax;

                            if (matchPayment > TotalServiceAmount)
                                matchPayment = TotalServiceAmount;

                            //Match Payment already over invoice's Total Amount
                            if (sumMatchPayment + matchPayment > invTotSvcAmt)
                                matchPayment = invTotSvcAmt - sumMatchPayment;


                            if (matchTax > Decimal.Zero)
                            {
                                Invoices inv = null;
                                if (dtl.PayFor.Doc is Invoices) inv = dtl.PayFor.Doc as Invoices;
                                ARDN ardn = null;
                                if (dtl.PayFor.Doc is ARDN) ardn = dtl.PayFor.Doc as ARDN;

                                var sstMatch = new SSTMatched(Session)
                                {
                                    ARCN = this,
                                    MatchPayment = matchPayment,
                                    MatchPaymentLocal = matchPayment * CurrencyRate,
                                    MatchTax = matchTax,
                                    Invoice = inv,
                                    ARDN = ardn
                                };
                            }
                            cnTaxAmt += matchTax;
                        }
                        if (cnTaxAmt == cnServiceTax) break;
                    }
                }
            }
        }

        // After a save, an existing knockoff helper is refreshed so it reflects persisted state.
        // If no helper exists, none is created.
        protected override void OnSaved()
        {
            if (_ARMatch != null)
            {
                _ARMatch.RefreshData();
            }
            base.OnSaved();
        }

        // The knockoff helper is refreshed before the base load, and the loaded-value store is
        // cleared last.
        protected override void OnLoaded()
        {
            if (_ARMatch != null)
            {
                _ARMatch.RefreshData();
            }
            base.OnLoaded();
            _loadedValues.Clear();
        }

        // Removes this note's service-tax rows and every matched-data row whose PaymentId is this
        // note's Id before base deletion.
        protected override void OnDeleted()
        {
            var sstDelete = Session.Query<SSTMatched>().Where(o => o.ARCN == this).ToList();
            Session.Delete(sstDelete);

            var matched = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PaymentId", Id));
            Session.Delete(matched);
            base.OnDeleted();
        }

        // Null until ARMatch is first read. Save, load and change hooks test this field so they
        // never build the helper only to refresh or sync it.
        private ARKnockoff _ARMatch;
        private XPCollection<ARMatchedData> _MatchedData;

        [EditorAlias("DetailProperty"), NonPersistent, VisibleInListView(false), ExcelTemplateMember]
        public ARKnockoff ARMatch
        {
            get
            {
                // Built over MatchedData and refreshed once on creation. Later refreshes come from
                // the save and load hooks.
                if (_ARMatch == null)
                {
                    _ARMatch = new ARKnockoff(this, MatchedData);
                    _ARMatch.RefreshData();
                }
                return _ARMatch;
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false), SerializationStrategy(SerializeStrategy.Disallow)]
        public XPCollection<ARMatchedData> MatchedData
        {
            get
            {
                // The filter captures the Id value at first access and the collection is then
                // cached, so later reads reuse that same collection.
                if (_MatchedData == null)
                    _MatchedData = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PaymentId", Id));
                return _MatchedData;
            }
        }

        // These overrides map the base document's abstract code, date and detail members onto this
        // class's own properties.
        protected override string Code { get { return DocCode; } }

        protected override DateTime Date { get { return DocDate; } set { DocDate = value; } }

        protected override IList<ARDocDetail> DetailItems
        {
            get { return Details.ToList<ARDocDetail>(); }
        }

        protected override System.Collections.IList DetailsCollection => Details;

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            
            // Switching debtor resets the address text. Deferred VAT is copied from the debtor
            // only while the note is new, so saved notes keep their flag.
            if (propertyName == nameof(Debtor))
            {
                Debtors debtor = Debtor;
                CNTo = debtor == null ? string.Empty : debtor.FullAddress;

                if (Debtor != null && Session.IsNewObject(this))
                    IsDeferredVAT = debtor.IsDeferredVAT;
            }
            else if (propertyName == nameof(CurrencyRate))
            {
                // Reading ARMatch here builds the helper if needed, so every currency-rate change
                // rematches all items.
                ARMatch.RematchAll();
            }
            else if (propertyName == nameof(DocDate))
            {
                // For a saved foreign-currency note, matched rows whose local payment differs from
                // the local amount paid for take the new date as their forex posting date.
                if (!Session.IsNewObject(this) && Currency != null && Currency.IsForeign)
                {
                    //check see whether any payment has been matched
                    foreach(ARMatchedData match in Session.QueryInTransaction<ARMatchedData>().Where(o => o.PaymentId == Id && o.PaymentLocal != o.PayForAmountLocal).ToArray())
                    {
                        match.ForexPostingDate = DocDate;
                    }
                }

                // Captures the pre-edit date once per instance. Later date edits keep the first
                // value because the MinValue check fails.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                    DefaultTransactionDate = (DateTime)oldValue;
            }
            else if (propertyName == nameof(NetTotalAmount))
            {
                // A new net total changes what can be matched, so all items are rematched and the
                // UI is told UnmatchAmount may change.
                ARMatch.RematchAll();
                RaisePropertyChangedEvent("UnmatchAmount");
            }

            // Id, code and date changes are pushed into matched data only if the helper already
            // exists.
            if (_ARMatch != null && ((propertyName == nameof(Id) || propertyName == nameof(DocCode) || propertyName == nameof(DocDate))))
            {
                _ARMatch.SyncMatchedData();
            }
        }

        protected decimal MatchedAmount
        {
            get
            {
                // Sum of Payment over this note's matched rows. Zero when nothing is matched.
                return MatchedData.Sum(o => o.Payment);
            }
        }

        private decimal _UnmatchAmount;

        // Calculated as NetTotalAmount + RoundingAdjustment − MatchedAmount and recalculated when
        // NetTotalAmount changes. For example, 100.00 + 0.02 − 60.00 gives 40.02.
        [ImmediatePostData, XafDisplayName("Unmatched Amount"), VisibleInListView(false), CalculatedValue(typeof(CurrencyCalculator), "NetTotalAmount + RoundingAdjustment - MatchedAmount", Dependencies = "NetTotalAmount"), ModelDefault("AllowEdit", "false")]
        public decimal UnmatchAmount
        {
            get { return _UnmatchAmount; }
            set { SetPropertyValue(nameof(UnmatchAmount), ref _UnmatchAmount, value); }
        }

        #region interfaces region

        GLAccount IKnockoffObject.KnockoffAccount
        {
            get
            {
                // The account used for knockoff is the customer's GL account. There is none
                // without a customer.
                if (Debtor != null)
                    return Debtor.GLAccount;

                return null;
            }
        }

        Guid IKnockoffObject.KnockoffRefId
        {
            get { return Id; }
        }

        IAccountDoc IKnockoffObject.Doc { get { return this; } }

        decimal IKnockoffObject.Amount
        {
            // Knockoff amount excludes withholding tax. A due amount of 1000.00 with 20.00
            // withholding gives 980.00. The local-currency figure below uses the same rule.
            get { return DueAmount - WTaxTotalAmount; }
        }

        decimal IKnockoffObject.AmountLocal
        {
            get { return DueAmountLocal - WTaxTotalAmountLocal; }
        }

        // Lists the header table and the detail table for this document.
        public TableType[] TableTypes()
        {
            return new TableType[]
            {
                TableType.ARCN,
                TableType.ARCNDetails
            };
        }

        // Statuses are added in a fixed order: posted from sales, then cancelled, then bad-debt
        // write-off. An empty list means none apply.
        protected override List<string> GetObjectStatusValues()
        {
            List<string> statusValues = new List<string>();
            if (!string.IsNullOrEmpty(FromDocType))
                statusValues.Add(CaptionHelper.GetDisplayText(ObjectStatus.PostedFromSales));
            if (IsCancelled)
                statusValues.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (IsBadDebt)
                statusValues.Add(CaptionHelper.GetDisplayText(ObjectStatus.BadDebtWriteOff));
            return statusValues;
        }

        // Drives a warning rule, not an error. It is false only when the note is cancelled and at
        // least one knockoff item still has a positive payment.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(CustomMessageTemplate = "Credit Note is already knocked-off. Cancel this receipt will clear all knock-off items", ResultType = ValidationResultType.Warning)]
        public bool IsCancelMatched
        {
            get
            {
                if (IsCancelled)
                {
                    KnockoffDetailItem dtl = ARMatch.KnockoffItems.Where(o => o.Payment > Decimal.Zero).FirstOrDefault();
                    return dtl == null;
                }
                return true;
            }
        }

        bool ITaxableDoc.IsTaxable()
        {
            // A note counts as taxable when any detail line has a tax code.
            return Details.Where(o => o.TaxCode != null).Count() > 0;
        }

        Knockoff IKnockoffPayment.KnockoffObj => ARMatch;

        // Only detail lines with a GL account are handed to after-knockoff processing. There are
        // no stock lines, so StockItemDetails is null.
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => Details.Where(o => o.GLAccount != null).ToList<ARDocDetail>();

        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails => null;

        public virtual bool HasServiceTax()
        {
            // True when any detail line uses a service-tax code with a positive rate on the line.
            bool value = Details.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD && o.TaxRate > Decimal.Zero).FirstOrDefault() != null;
            return value;
        }

        private decimal _TotalServiceAmount;
        // Calculated by its own calculator and tied to country "MY". It gates
        // GenerateCNKnockoffServicesInfo and caps the payment share there.
        [VisibleInListView(false), VisibleInDetailView(false), CalculatedValue(typeof(TotalServiceAmountCalculator)), Country("MY"), ModelDefault("AllowEdit", "false")]
        public decimal TotalServiceAmount
        {
            get { return _TotalServiceAmount; }
            set { SetPropertyValue(nameof(TotalServiceAmount), ref _TotalServiceAmount, value); }
        }

        private decimal _TotalServiceAmountLocal;
        [VisibleInListView(false), VisibleInDetailView(false), CalculatedValue(typeof(TotalServiceAmountLocalCalculator)), Country("MY"), ModelDefault("AllowEdit", "false")]
        public decimal TotalServiceAmountLocal
        {
            get { return _TotalServiceAmountLocal; }
            set { SetPropertyValue(nameof(TotalServiceAmountLocal), ref _TotalServiceAmountLocal, value); }
        }

        string IUniqueKey.GetCurrentCode() => DocCode;

        // Uses the same generator and inputs as the blank-code fallback in OnSaving.
        void IUniqueKey.GetNextCode()
        {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        // Table and column names match the persistent mapping of DocCode to CNCode.
        string IUniqueKey.TableName => "ARCN";

        string IUniqueKey.DocCodeColumnName => "CNCode";

        string IUniqueKey.DocCodePropertyName => nameof(DocCode);

        string IRecurring.DocCode { get { return DocCode; } set { DocCode = value; } }

        decimal IRecurring.Amount
        {
            get
            {
                // Recurring amount is the net total, not the due or unmatched amount.
                return NetTotalAmount;
            }
        }

        DateTime IRecurring.DocDate { get { return DocDate; } set { DocDate = value; } }

        #endregion

        #region new ver 10021601
        private bool _IsDeferredVAT;
        // Tied to country "PH". It is set from the debtor when a debtor is chosen on a new note
        // and stays editable afterwards.
        [VisibleInListView(false),ImmediatePostData,DevExpress.Xpo.DisplayName("Deferred VAT"),ExcelTemplateMember(Index =30),SysaVelModule1Member(ModuleValue.CanAccessDeferVATTaxOn),Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value); }
        }

        // Every detail line is passed on as a taxable item, including lines without a tax code.
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => Details.ToArray();

        #endregion

        #region new ver 10021602

        private bool _IsESales;
        // Hidden in both list and detail views, so it changes only through code or import.
        [VisibleInListView(false),VisibleInDetailView(false),ImmediatePostData,DevExpress.Xpo.DisplayName("e-Sales"),Country("PH")]
        public bool IsESales
        {
            get
            {
                return _IsESales;
            }
            set
            {
                SetPropertyValue(nameof(IsESales), ref _IsESales, value);
            }
        }

        #endregion
    }
}
