/*
 * Records one match between a payment-side document and the document it pays for, with the amounts
 * in document and local currency, and keeps the general-ledger forex gain or loss posting in step
 * with that match. Saving with a non-zero Payment posts the gain or loss through GLPostingHelper,
 * while saving with zero or deleting clears it. The read-only PayFor* properties load on first
 * access through LoadPayForDetails, which looks for a Bills, APDN or JournalDetail row and caches
 * the result behind a flag. TotalPaid and TotalPaidLocal load the same way from the other matches
 * against the same PayForId. GetPaymentObject and GetPayForObject find the linked documents by id
 * first and then by code, and the audit hook writes "code; amount" text for created and deleted
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using System.Xml.Serialization;

using DevExpress.Persistent.Validation;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.AuditTrail;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.ValidationRules;
using PelriNo.Interfaces;
using PelriNo.Common;
using System.ComponentModel;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.ExpressApp.Data;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.GL;
using DevExpress.Xpo.Metadata;
using DevExpress.Utils;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using PelriNo.BO.SharedPart;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// Persisted to the APMatched table; the property attributes below map several members to
    /// column names that differ from the property names.
    /// </summary>
    [DevExpress.Persistent.Base.ImageNameAttribute("Info")]
    [DevExpress.Xpo.PersistentAttribute("APMatched")]
    [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("AP Matched Data")]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [ImportCompoundKey("PaymentId,PayForId")]

    public class APMatchedData : XPBaseObject, IMatchedData, IObjectStatus, IAuditDataItemCreated, IAuditObjectDisplayText
    {
        /// <summary>
        /// Backing fields for the persistent properties, written only through SetPropertyValue so
        /// that XPO change tracking sees each change.
        /// </summary>
        private Guid fId;
        private string fPaymentType;
        private Guid fPaymentId;
        private string fPaymentCode;
        private string fPaymentRemark;
        private string fPayForType;
        private Guid fPayForId;
        private string fPayForCode;
        private string fPayForRemark;
        private decimal fPayment;
        private decimal fPaymentLocal;
        private decimal fPayForAmountLocal;
        private bool fIsCancelled;
        private bool fIsPostDatedCheque;
        private DateTime fForexPostingDate;

        public APMatchedData(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // XPO calls AfterConstruction only for newly created objects, so a loaded row keeps
            // its stored Id and only a new match gets a fresh Guid key.
            Id = Guid.NewGuid();
        }

        protected override void OnDeleting()
        {
            // Removes any forex gain or loss posting tied to this match before the delete goes on,
            // so the ledger keeps no entry for a match that no longer exists.
            GLPostingHelper.ClearForexGainLossPosting(Session, this);

            base.OnDeleting();
        }
        /// <summary>
        /// The posting step runs on every save, before the base save, so the ledger entry follows
        /// the current Payment value.
        /// </summary>
        protected override void OnSaving()
        {
            // A zero Payment means nothing is matched, so any earlier forex posting is cleared
            // instead of being posted again with a zero amount.
            if (Payment == 0)
            {
                GLPostingHelper.ClearForexGainLossPosting(Session, this);
            }
            else
            {
                GLPostingHelper.PostMatchedDataForexGainLoss(Session, this);
            }

            base.OnSaving();
        }

        /// <summary>
        /// Primary key of the match, set in AfterConstruction.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Stored in column APType and indexed under the name iAPType_APMatched; at most 20
        /// characters.
        /// </summary>
        [Size(20), Persistent("APType"), Indexed(Name = "iAPType_APMatched", Unique = false)]
        public string PaymentType
        {
            get { return fPaymentType; }
            set { SetPropertyValue("PaymentType", ref fPaymentType, value); }
        }

        /// <summary>
        /// Delayed property: the GLAccount reference is fetched from the database only when this
        /// getter is first read, not when the row loads.
        /// </summary>
        [VisibleInListView(false)]
        [Persistent("GLAccountId"), DelayedAttribute]
        public GLAccount GLAccount
        {
            get { return GetDelayedPropertyValue<GLAccount>("GLAccount"); }
            set { SetDelayedPropertyValue<GLAccount>("GLAccount", value); }
        }

        /// <summary>
        /// Id of the payment-side document, stored in column APTranId; GetPaymentObject looks it up
        /// across several document types.
        /// </summary>
        [Persistent("APTranId"), VisibleInListView(false), Indexed(Unique = false)]
        public Guid PaymentId
        {
            get { return fPaymentId; }
            set { SetPropertyValue("PaymentId", ref fPaymentId, value); }
        }

        [Size(30), Persistent("APCode")]
        public string PaymentCode
        {
            get { return fPaymentCode; }
            set { SetPropertyValue("PaymentCode", ref fPaymentCode, value); }
        }

        [Size(250), Persistent("APRemark")]
        public string PaymentRemark
        {
            get { return fPaymentRemark; }
            set { SetPropertyValue("PaymentRemark", ref fPaymentRemark, value); }
        }

        [Size(20), Indexed(Name = "iPayForType_APMatched", Unique = false)]
        public string PayForType
        {
            get { return fPayForType; }
            set { SetPropertyValue("PayForType", ref fPayForType, value); }
        }

        [VisibleInListView(false)]
        [Indexed(Unique = false)]
        public Guid PayForId
        {
            get { return fPayForId; }
            set { SetPropertyValue("PayForId", ref fPayForId, value); }
        }

        [Size(30)]
        public string PayForCode
        {
            get { return fPayForCode; }
            set { SetPropertyValue("PayForCode", ref fPayForCode, value); }
        }

        [Size(250)]
        public string PayForRemark
        {
            get { return fPayForRemark; }
            set { SetPropertyValue("PayForRemark", ref fPayForRemark, value); }
        }

        /// <summary>
        /// Matched amount in the document currency, stored in column Amount; OnSaving uses it to
        /// choose between posting and clearing the forex entry.
        /// </summary>
        [Persistent("Amount")]
        public decimal Payment
        {
            get { return fPayment; }
            set { SetPropertyValue("Payment", ref fPayment, value); }
        }

        /// <summary>
        /// Matched amount in local currency, stored in column APAmountLocal; ForexGainLoss
        /// subtracts it from PayForAmountLocal.
        /// </summary>
        [Persistent("APAmountLocal"), VisibleInListView(false)]
        public decimal PaymentLocal
        {
            get { return fPaymentLocal; }
            set { SetPropertyValue("APAmountLocal", ref fPaymentLocal, value); }
        }

        [VisibleInListView(false)]
        public decimal PayForAmountLocal
        {
            get { return fPayForAmountLocal; }
            set { SetPropertyValue("PayForAmountLocal", ref fPayForAmountLocal, value); }
        }

        [VisibleInListView(false)]
        public bool IsCancelled
        {
            get { return fIsCancelled; }
            set { SetPropertyValue("IsCancelled", ref fIsCancelled, value); }
        }

        [VisibleInListView(false)]
        public bool IsPostDatedCheque
        {
            get { return fIsPostDatedCheque; }
            set { SetPropertyValue("IsPostDatedCheque", ref fIsPostDatedCheque, value); }
        }

        /// <summary>
        /// Stored through XPO's keyed property store rather than a backing field, like
        /// PayForAccountAmount below.
        /// </summary>
        [VisibleInListView(false)]
        public decimal PayForProjectTotalAmount
        {
            get { return GetPropertyValue<decimal>("PayForProjectTotalAmount"); }
            set { SetPropertyValue("PayForProjectTotalAmount", value); }
        }

        [VisibleInListView(false)]
        public decimal PayForAccountAmount
        {
            get { return GetPropertyValue<decimal>("PayForAccountAmount"); }
            set { SetPropertyValue("PayForAccountAmount", value); }
        }

        /// <summary>
        /// Derived each time it is read and not persisted.
        /// </summary>
        public decimal ForexGainLoss
        {
            get
            {
                // When the pay-for and payment rates are equal there is no exchange difference, so
                // the result is 0. Otherwise, with PayForAmountLocal 1050 and PaymentLocal 1000,
                // it returns 50. If neither document is found, both rates read as 0 and the result
                // is also 0.
                if (PayForDocCurrencyRate == PaymentCurrencyRate)
                    return 0;
                else
                    return PayForAmountLocal - PaymentLocal;
            }
        }

        /// <summary>
        /// Checked on Save by the posting-period rule; the message names the PayForCode so the user
        /// can tell which match failed.
        /// </summary>
        [VisibleInListView(false)]
        [RulePostingPeriod(TargetContextIDs = "Save", CustomMessageTemplate = "{PayForCode}'s Forex Posting Date  is not in valid posting period.")]
        public DateTime ForexPostingDate
        {
            get { return fForexPostingDate; }
            set { SetPropertyValue<DateTime>("ForexPostingDate", ref fForexPostingDate, value); }

        }

        /// <summary>
        /// Null until LoadPayForDetails finds a source document; the getter then returns
        /// DateTime.MinValue.
        /// </summary>
        DateTime? _PayForDocDate;
        [NonPersistent, VisibleInListView(false)]
        public DateTime PayForDocDate
        {
            get
            {
                // An unsaved match skips the lookup, so its detail values stay at their defaults
                // until it is saved and read again.
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocDate.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Cached Bills lookup by PayForId; it is kept only when a bill is found, so a missing bill
        /// is searched for again on each read.
        /// </summary>
        Bills _Bill;
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public Bills Bill
        {
            get
            {
                if (_Bill == null)
                    _Bill = Session.FindObject<Bills>(new BinaryOperator("Id", PayForId));
                return _Bill;
            }
        }

        /// <summary>
        /// Stays null when the source document has no project.
        /// </summary>
        string _PayForProjectCode;
        [VisibleInListView(false), NonPersistent]
        public string PayForProjectCode
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForProjectCode;
            }
        }

        string _PayForProjectDescription;
        [VisibleInListView(false), NonPersistent]
        public string PayForProjectDescription
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForProjectDescription;
            }
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Sums the matches of other payments against the same pay-for document. For example, with
        /// three matches of 100, 200 and 300 on one bill, where this row's payment is the 300 one,
        /// TotalPaid becomes 300. Every row sharing this PaymentId is left out, this one included.
        /// </summary>
        private void LoadPaymentHistory()
        {
            // Grouping by PayForId after filtering on it yields at most one group, so
            // FirstOrDefault returns either that sum or null.
            var totals = Session.Query<APMatchedData>().Where(o => o.PayForId == PayForId && o.PaymentId != PaymentId)
                   .GroupBy(o => o.PayForId)
                   .Select(g => new { TotalPaid = g.Sum(m => m.Payment), TotalPaidLocal = g.Sum(m => m.PaymentLocal) })
                   .FirstOrDefault();
            // With no other matches the totals stay 0 rather than being set from an empty sum.
            if (totals != null)
            {
                _TotalPaid = totals.TotalPaid;
                _TotalPaidLocal = totals.TotalPaidLocal;
            }

            // The flag is set even when nothing was found, so the query runs only once for each
            // object instance.
            paymentHistoryLoaded = true;
        }
        string _PayForDocDescription;
        [NonPersistent, VisibleInListView(false)]
        public string PayForDocDescription
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocDescription;
            }
        }

        /// <summary>
        /// Fills every cached PayFor* field from whichever of Bills, APDN and JournalDetail
        /// matches. All three queries always run in that order, and a later hit overwrites the
        /// earlier values, except that project fields change only when the later hit has a project.
        /// </summary>
        private void LoadPayForDetails()
        {
            // Bills and APDN match on either the Id or the DocCode, so a row whose PayForId no
            // longer resolves can still be found by its code.
            var payfor = Session.Query<Bills>().Where(o => o.Id == PayForId || o.DocCode == PayForCode)
                .Select(o => new { DocDate = o.DocDate, Description = o.Description, Amount = o.NetTotalAmount, AmountLocal = o.NetTotalAmountLocal, DueAmount = o.DueAmount, DueAmountLocal = o.DueAmountLocal, TaxAmount = o.TaxTotalAmount, TaxAmountLocal = o.TaxTotalAmountLocal, Reference = o.CreditorInvNo, Ref2 = o.ReferenceNo, Project = o.Project,CurrencyRate = o.CurrencyRate })
                .FirstOrDefault();

            // When no bill matches, the fields stay as they were, null for nullable values, and
            // the getters return 0 or MinValue.
            if (payfor != null)
            {
                _PayForDocDate = payfor.DocDate;
                _PayForDocDescription = payfor.Description;
                _PayForDocNetTotalAmount = payfor.Amount;
                _PayForDocNetTotalAmountLocal = payfor.AmountLocal;
                _PayForDocDueAmount = payfor.DueAmount;
                _PayForDocDueAmountLocal = payfor.DueAmountLocal;
                _PayForDocTaxTotalAmount = payfor.TaxAmount;
                _PayForDocTaxTotalAmountLocal = payfor.TaxAmountLocal;
                _PayForReference = payfor.Reference;
                _PayForRef2 = payfor.Ref2;
                _PayForDocCurrencyRate = payfor.CurrencyRate;

                if (payfor.Project != null)
                {
                    _PayForProjectCode = payfor.Project.ProjectCode;
                    _PayForProjectDescription = payfor.Project.Description;
                }
            }

            // Debit notes are read with the same projection as bills, so the same fields are
            // filled.
            var podn = Session.Query<APDN>().Where(o => o.Id == PayForId || o.DocCode == PayForCode)
                .Select(o => new { DocDate = o.DocDate, Description = o.Description, Amount = o.NetTotalAmount, AmountLocal = o.NetTotalAmountLocal, DueAmount = o.DueAmount, DueAmountLocal = o.DueAmountLocal, TaxAmount = o.TaxTotalAmount, TaxAmountLocal = o.TaxTotalAmountLocal, Reference = o.CreditorInvNo, Ref2 = o.ReferenceNo, Project = o.Project, CurrencyRate = o.CurrencyRate })
                .FirstOrDefault();

            if (podn != null)
            {
                _PayForDocDate = podn.DocDate;
                _PayForDocDescription = podn.Description;
                _PayForDocNetTotalAmount = podn.Amount;
                _PayForDocNetTotalAmountLocal = podn.AmountLocal;
                _PayForDocDueAmount = podn.DueAmount;
                _PayForDocDueAmountLocal = podn.DueAmountLocal;
                _PayForDocTaxTotalAmount = podn.TaxAmount;
                _PayForDocTaxTotalAmountLocal = podn.TaxAmountLocal;
                _PayForReference = podn.Reference;
                _PayForRef2 = podn.Ref2;
                _PayForDocCurrencyRate = podn.CurrencyRate;

                if (podn.Project != null)
                {
                    _PayForProjectCode = podn.Project.ProjectCode;
                    _PayForProjectDescription = podn.Project.Description;
                }
            }
            // Journal lines match only on Id. Their net, due and tax amounts come from the
            // credit-side columns, the date and rate from the parent Journal, and Ref2 repeats the
            // line Description.
            var je = Session.Query<JournalDetail>().Where(o => o.Id == PayForId)
                .Select(o => new { DocDate = o.Journal.DocDate, Description = o.Description, Amount = o.NetCreditForeign, AmountLocal = o.NetCreditLocal, DueAmount = o.CreditForeign, DueAmountLocal = o.CreditLocal, TaxAmount = o.TaxCredit, TaxAmountLocal = o.TaxCreditLocal, Reference = o.ReferenceNo, Ref2 = o.Description, Project = o.Project, CurrencyRate = o.Journal.CurrencyRate })
                .FirstOrDefault();

            if (je != null)
            {
                _PayForDocDate = je.DocDate;
                _PayForDocDescription = je.Description;
                _PayForDocNetTotalAmount = je.Amount;
                _PayForDocNetTotalAmountLocal = je.AmountLocal;
                _PayForDocDueAmount = je.DueAmount;
                _PayForDocDueAmountLocal = je.DueAmountLocal;
                _PayForDocTaxTotalAmount = je.TaxAmount;
                _PayForDocTaxTotalAmountLocal = je.TaxAmountLocal;
                _PayForReference = je.Reference;
                _PayForRef2 = je.Ref2;
                _PayForDocCurrencyRate = je.CurrencyRate;

                if (je.Project != null)
                {
                    _PayForProjectCode = je.Project.ProjectCode;
                    _PayForProjectDescription = je.Project.Description;
                }
            }
            // Marks the details as loaded even if no source matched, so later getters do not query
            // again.
            paymentDetailLoaded = true;
        }

        /// <summary>
        /// Nullable so that "not found" reads as 0 through GetValueOrDefault rather than failing.
        /// </summary>
        decimal? _PayForDocNetTotalAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocNetTotalAmount
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocNetTotalAmount.GetValueOrDefault();
            }

        }

        decimal? _PayForDocNetTotalAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocNetTotalAmountLocal
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocNetTotalAmountLocal.GetValueOrDefault();
            }
        }

        decimal? _PayForDocDueAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocDueAmount
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocDueAmount.GetValueOrDefault();
            }

        }

        decimal? _PayForDocDueAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocDueAmountLocal
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocDueAmountLocal.GetValueOrDefault();
            }
        }

        decimal? _PayForDocTaxTotalAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocTaxTotalAmount
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocTaxTotalAmount.GetValueOrDefault();
            }
        }

        decimal? _PayForDocTaxTotalAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocTaxTotalAmountLocal
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForDocTaxTotalAmountLocal.GetValueOrDefault();

            }
        }

        string _PayForReference;
        [NonPersistent, VisibleInListView(false)]
        public string PayForReference
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForReference;
            }
        }

        string _PayForRef2;
        [NonPersistent, VisibleInListView(false)]
        public string PayForRef2
        {
            get
            {
                if (!paymentDetailLoaded && Session.IsNewObject(this) == false)
                    LoadPayForDetails();

                return _PayForRef2;
            }
        }

        decimal? _PayForDocCurrencyRate;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocCurrencyRate
        {
            get
            {
                // Unlike the other detail getters, this one does not check Session.IsNewObject, so
                // reading it loads details even for an unsaved match; ForexGainLoss depends on it.
                if (!paymentDetailLoaded)
                    LoadPayForDetails();

                return _PayForDocCurrencyRate.GetValueOrDefault();
            }
        }

        decimal? _PaymentCurrencyRate;
        [NonPersistent, VisibleInListView(false)]
        public decimal PaymentCurrencyRate
        {
            get
            {
                // The rate is cached only once a payment document is found; if none is found, the
                // getter returns 0 and searches again on the next read.
                if (_PaymentCurrencyRate == null)
                {
                    var payment = GetPaymentObject();
                    if (payment != null)
                    {
                        // Takes the rate from the payment's Doc rather than from this row.
                        _PaymentCurrencyRate = payment.Doc.CurrencyRate;
                    }
                }
                return _PaymentCurrencyRate.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Separate load flags for the pay-for details and the payment history, so each group of
        /// lazy properties queries only once.
        /// </summary>
        private bool paymentDetailLoaded = false;
        private bool paymentHistoryLoaded = false;

        /// <summary>
        /// Plain decimal, not nullable, so it reads 0 until LoadPaymentHistory finds other matches.
        /// </summary>
        decimal _TotalPaid;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal TotalPaid
        {
            get
            {
                // New objects are skipped because they have no stored history yet.
                if (!paymentHistoryLoaded && Session.IsNewObject(this) == false)
                    LoadPaymentHistory();

                return _TotalPaid;
            }
        }

        decimal _TotalPaidLocal;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal TotalPaidLocal
        {
            get
            {
                if (!paymentHistoryLoaded && Session.IsNewObject(this) == false)
                    LoadPaymentHistory();

                return _TotalPaidLocal;
            }
        }

        /// <summary>
        /// Cancelled takes precedence over post-dated, so a cancelled post-dated match shows only
        /// the cancelled status; with neither flag set, the status is an empty string.
        /// </summary>
        public string GetObjectStatus()
        {
            if (IsCancelled)
                return CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            else if (IsPostDatedCheque)
                return CaptionHelper.GetDisplayText(ObjectStatus.PastEntry);
            else
                return string.Empty;
        }

        /// <summary>
        /// Tries each payment-side type by PaymentId first (Payment, APCN, JournalDetail,
        /// PurchaseReturns), then the same types by PaymentCode, and returns the first hit or null.
        /// </summary>
        public IPayment GetPaymentObject()
        {
            // QueryInTransaction also sees objects created or changed in this session and not yet
            // committed, so a payment saved in the same unit of work can be found.
            var payment = Session.QueryInTransaction<Payment>().Where(o => o.Id == PaymentId).FirstOrDefault() as IPayment;
            if (payment == null)
                payment = Session.QueryInTransaction<APCN>().Where(o => o.Id == PaymentId).FirstOrDefault();

            // JournalDetail is fetched by key through GetObjectByKey rather than by query.
            if (payment == null)
                payment = Session.GetObjectByKey<JournalDetail>(PaymentId);

            if (payment == null)
                payment = Session.QueryInTransaction<BO.Purchase.PurchaseReturns>().Where(o => o.Id == PaymentId).FirstOrDefault();

            if (payment == null)
                payment = Session.QueryInTransaction<Payment>().Where(o => o.DocCode == PaymentCode).FirstOrDefault() as IPayment;

            if (payment == null)
                payment = Session.QueryInTransaction<APCN>().Where(o => o.DocCode == PaymentCode).FirstOrDefault();

            // A journal line's code is the journal DocCode, a hyphen and the line Pos, so code
            // JV001 at position 3 matches "JV001-3".
            if (payment == null)
                payment = Session.QueryInTransaction<JournalDetail>().Where(o => o.Journal.DocCode + "-" + o.Pos == PaymentCode).FirstOrDefault();

            if (payment == null)
                payment = Session.QueryInTransaction<BO.Purchase.PurchaseReturns>().Where(o => o.PurchaseReturnCode == PaymentCode).FirstOrDefault();

            return payment;
        }

        /// <summary>
        /// Same search pattern as GetPaymentObject, for the pay-for side: Bills, APDN and
        /// JournalDetail by key, then by PayForCode.
        /// </summary>
        public IPayFor GetPayForObject()
        {
            // GetObjectByKey returns null when no row of that type has this key, which moves the
            // search on to the next type.
            IPayFor payfor = Session.GetObjectByKey<Bills>(PayForId);

            if (payfor == null)
                payfor = Session.GetObjectByKey<APDN>(PayForId);

            if (payfor == null)
                payfor = Session.GetObjectByKey<JournalDetail>(PayForId);

            if (payfor == null)
                payfor = Session.QueryInTransaction<Bills>().Where(o => o.DocCode == PayForCode).FirstOrDefault();

            if (payfor == null)
                payfor = Session.QueryInTransaction<APDN>().Where(o => o.DocCode == PayForCode).FirstOrDefault();

            // Journal-line codes follow the same DocCode-Pos format as on the payment side.
            if (payfor == null)
                payfor = Session.QueryInTransaction<JournalDetail>().Where(o => o.Journal.DocCode + "-" + o.Pos == PayForCode).FirstOrDefault();

            return payfor;
        }

        #region Matched Data By Project
        /// <summary>
        /// Aggregated, so the per-project rows belong to this match and are deleted with it.
        /// </summary>
        [Association("APMatchedData-APMatchedDataByProject"), Aggregated]
        public XPCollection<APMatchedDataByProject> APMatchedDataByProject
        {
            get { return GetCollection<APMatchedDataByProject>("APMatchedDataByProject"); }
        }

        /// <summary>
        /// XPO creates each association collection through this method, so hooking the event here
        /// covers every instance of the per-project collection.
        /// </summary>
        protected override XPCollection CreateCollection(XPMemberInfo property)
        {
            XPCollection result = base.CreateCollection(property);
            if (property.Name == "APMatchedDataByProject")
            {
                result.CollectionChanged += result_CollectionChanged;
            }
            return result;
        }

        private void result_CollectionChanged(object sender, XPCollectionChangedEventArgs e)
        {
            // Skipped while the object loads, so filling the collection from the database does not
            // count as a change; later adds and removes raise a property change on the parent.
            if (!IsLoading)
            {
                RaisePropertyChangedEvent("APMatchedDataByProject");
            }
        }
        #endregion

        #region APMatched Data By WTax
        /// <summary>
        /// Aggregated like the per-project collection, but without a change hook, so edits to it
        /// raise no property change on the parent.
        /// </summary>
        [Association("APMatchedData-APMatchedDataByWTax"), Aggregated]
        public XPCollection<APMatchedDataByWTax> APMatchedDataByWTax
        {
            get { return GetCollection<APMatchedDataByWTax>("APMatchedDataByWTax"); }
        }
        #endregion




        /// <summary>
        /// Rewrites audit entries so that deletes and creates show the pay-for code and the
        /// formatted amount instead of a bare object record.
        /// </summary>
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {
            if (e.Item.OperationType == AuditOperationType.ObjectDeleted)
            {
                // When CountryCode is "PH", deleting a cancelled match produces no audit entry at
                // all.
                if (GlobalData.CountryCode == "PH")
                {
                    var data = e.Item.AuditObject as APMatchedData;
                    if (data.IsCancelled)
                        e.Cancel = true;
                }

                // The entry is attached to the Payment member so that it shows as an amount
                // change.
                e.Item.MemberInfo = this.ClassInfo.GetMember("Payment");
                // The deleted amount comes from the captured old values, since the live property
                // may no longer hold it; it stays null if Payment was not captured.
                var payment = e.OldValues?.FirstOrDefault(o => o.MemberInfo?.Name == "Payment")?.PropertyValue;

                // Formats as the pay-for code, a semicolon and the amount in currency format, with
                // the amount blank when it was not captured.
                e.Item.OldValue = $"{PayForCode}; {payment:C}";
            }
            else if (e.Item.OperationType == AuditOperationType.ObjectCreated)
            {
                // A creation entry uses the same member and format, but with the current Payment
                // value as the new value.
                e.Item.MemberInfo = this.ClassInfo.GetMember("Payment");
                e.Item.NewValue = $"{PayForCode}; {Payment:C}";
            }
        }

        /// <summary>
        /// Audit entries name this match by its payment code.
        /// </summary>
        string IAuditObjectDisplayText.GetDisplayText()
        {
            return PaymentCode;
        }
    }
}
