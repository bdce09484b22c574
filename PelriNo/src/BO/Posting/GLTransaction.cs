/*
 * Stores one general-ledger posting line (account, dates, local and foreign debit/credit amounts,
 * source document links) as an XPO persistent object in the GLTransactions table. Callers set the
 * amounts through ApplyAmount, which keeps each line on exactly one side. When the object is
 * saved, OnSaving checks that the source and document keys are set. For accounts whose SACode is
 * BAC or BOAC it also builds or refreshes a linked BankReconciliation from the line's current
 * values. OnLoaded fetches an existing reconciliation first, so a later save updates that record
 * instead of creating another.
 */
using System;
using System.ComponentModel;
using System.Data;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo.DB;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Common;
using PelriNo.BO.GST;
using PelriNo.Interfaces;

namespace PelriNo.BO.Posting
{
    [ImageName("BO_GLTransaction")]
    [Persistent("GLTransactions")]
    [NonAuditable]
    [NonKIVAuditable]
    [NavigationItem("System")]
    [DefaultPermissions(SecurityDefaultPermissions.Read | SecurityDefaultPermissions.Write | SecurityDefaultPermissions.Create | SecurityDefaultPermissions.Delete)]
    [SerializationStrategy(SerializeStrategy.Full)]
    public class GLTransaction : XPBaseObject, ISupportZoomIn
    {
        #region Field
        /// <summary>
        /// Backing fields for the persistent properties below; each property writes through
        /// SetPropertyValue so XPO sees the change and marks the object modified.
        /// </summary>
        private GLAccount fGLAccount;
        private string fDescription;
        private Department fDepartment;
        private Currencies fCurrency;
        private decimal fCurrencyRate = 0;
        private decimal fDebit;
        private decimal fCredit;
        private decimal fDebitForeign;
        private decimal fCreditForeign;
        private Guid fSourceKey;
        private Guid fDocumentId;
        private GLAccount fFromAccount;
        private bool fIsPostDatedCheque;
        private bool fIsCancelled;
        private CostCentre fCostCentre;
        private string fJournalType;
        private string fDocType;
        private TaxCodes _TaxCode;
        private string fRef1;
        private Guid fId;
        private DateTime fTransactionDate;
        private DateTime fPostingDate;
        private string fDocumentCode;
        private string fReferenceNo;
        private string fDetailDescription;
        private Project fProject;
        private Common.TableType fTableType;
        private Common.TranxType fTransactionType;
        private BankReconciliation _BankRecon;
        bool _IsBouncedCheque = false;
        private GSTJournalDetailGLTransactionLink _GSTJournalDetailGLTransactionLink;
        #endregion Field
        public GLTransaction(Session session) : base(session) { }

        /// <summary>
        /// The primary key; AfterConstruction assigns a new Guid, so a freshly created line already
        /// has its Id before the first save.
        /// </summary>
        [Key(true)]
        public Guid Id { get { return fId; } set { SetPropertyValue("Id", ref fId, value); } }
        [XafDisplayName("Doc Date")]
        [DbType("Date"), IndexedAttribute(Name = "iTransactionDate_GLTransactions")]
        public DateTime TransactionDate { get { return fTransactionDate; } set { SetPropertyValue("TransactionDate", ref fTransactionDate, value); } }
        /// <summary>
        /// The named composite index covers posting date together with account, the four amount
        /// columns and the post-dated flag, for queries that filter or total by account over a date
        /// range.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Date")]
        [DbType("Date"), IndexedAttribute("GLAccount", "DebitForeign", "CreditForeign", "DebitLocal", "CreditLocal", "IsPostDatedCheque", Name = "iPostingDate_GLTransactions")]
        public DateTime PostingDate { get { return fPostingDate; } set { SetPropertyValue("PostingDate", ref fPostingDate, value); } }
        [Size(20), XafDisplayName("Doc #")]
        public string DocumentCode { get { return fDocumentCode; } set { SetPropertyValue("DocumentCode", ref fDocumentCode, value); } }
        [Size(50)]
        public string ReferenceNo { get { return fReferenceNo; } set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); } }
        [XafDisplayName("Account #"), Persistent("GLAccountId"), ModelDefault("LookupProperty", "GLAccountCode")]
        public GLAccount GLAccount { get { return fGLAccount; } set { SetPropertyValue("GLAccount", ref fGLAccount, value); } }
        [Size(1000)]
        public string Description { get { return fDescription; } set { SetPropertyValue("Description", ref fDescription, value); } }
        [VisibleInListView(false), Size(SizeAttribute.Unlimited)]
        public string DetailDescription { get { return fDetailDescription; } set { SetPropertyValue("DetailDescription", ref fDetailDescription, value); } }
        [Persistent("ProjectId"), VisibleInListView(false)]
        public Project Project { get { return fProject; } set { SetPropertyValue("Project", ref fProject, value); } }
        [Persistent("DepartmentId"), VisibleInListView(false)]
        public Department Department { get { return fDepartment; } set { SetPropertyValue("Department", ref fDepartment, value); } }
        [Persistent("CurrencyId"), RuleRequiredField, VisibleInListView(false)]
        public Currencies Currency { get { return fCurrency; } set { SetPropertyValue("Currency", ref fCurrency, value); } }
        [VisibleInListView(false), ModelDefault("DisplayFormat", "n8")]
        [SysaVelModule1Member(ModuleValue.BackEnd | ModuleValue.FrontEnd)]
        public decimal CurrencyRate { get { return fCurrencyRate; } set { SetPropertyValue("CurrencyRate", ref fCurrencyRate, value); } }
        /// <summary>
        /// The C# property name differs from the column: the value is stored in the Debit column,
        /// and CreditLocal below maps to Credit the same way.
        /// </summary>
        [XafDisplayName("Debit"), Persistent("Debit"), ModelDefault("DisplayFormat", "{0:#,0.00;(#,0.00); }")]
        // store amount in DebitLocal  
        public decimal DebitLocal { get { return fDebit; } set { SetPropertyValue("Debit", ref fDebit, value); } }
        [XafDisplayName("Credit"), Persistent("Credit"), ModelDefault("DisplayFormat", "{0:#,0.00;(#,0.00); }")]
        // store amount in CreditLocal
        public decimal CreditLocal { get { return fCredit; } set { SetPropertyValue("Credit", ref fCredit, value); } }
        [VisibleInListView(false), ModelDefault("DisplayFormat", "{0:#,0.00;(#,0.00); }")]
        public decimal DebitForeign { get { return fDebitForeign; } set { SetPropertyValue("DebitForeign", ref fDebitForeign, value); } }
        [VisibleInListView(false), ModelDefault("DisplayFormat", "{0:#,0.00;(#,0.00); }")]
        public decimal CreditForeign { get { return fCreditForeign; } set { SetPropertyValue("CreditForeign", ref fCreditForeign, value); } }
        [VisibleInListView(false), Persistent("TableId")]
        public PelriNo.Common.TableType TableType { get { return fTableType; } set { SetPropertyValue("TableType", ref fTableType, value); } }
        [VisibleInListView(false), Persistent("TransactionTypeId"), IndexedAttribute(Name = "TransactionTypeId_GLTransactions")]
        public PelriNo.Common.TranxType TransactionType { get { return fTransactionType; } set { SetPropertyValue("TransactionType", ref fTransactionType, value); } }
        /// <summary>
        /// Mapped to the TransactionId column; OnSaving rejects an empty value, and CreateBankRecon
        /// copies it onto the reconciliation.
        /// </summary>
        [VisibleInListView(false), Persistent("TransactionId"), IndexedAttribute(Name = "iTransactionId_GLTransactions")]
        public Guid SourceKey { get { return fSourceKey; } set { SetPropertyValue("SourceKey", ref fSourceKey, value); } }
        /// <summary>
        /// Must be non-empty when saved; CreateBankRecon also uses it to ask
        /// BankReconciliationHelper whether a clear date should be carried over.
        /// </summary>
        [VisibleInListView(false), IndexedAttribute]
        public Guid DocumentId { get { return fDocumentId; } set { SetPropertyValue("DocumentId", ref fDocumentId, value); } }
        [Persistent("FromAccountId")]
        public GLAccount FromAccount { get { return fFromAccount; } set { SetPropertyValue("FromAccount", ref fFromAccount, value); } }
        [VisibleInListView(false)]
        public bool IsPostDatedCheque { get { return fIsPostDatedCheque; } set { SetPropertyValue("IsPostDatedCheque", ref fIsPostDatedCheque, value); } }
        [VisibleInListView(false)]
        public bool IsCancelled { get { return fIsCancelled; } set { SetPropertyValue("IsCancelled", ref fIsCancelled, value); } }
        [Persistent("CostCentreId"), VisibleInListView(false)]
        public CostCentre CostCentre { get { return fCostCentre; } set { SetPropertyValue("CostCentre", ref fCostCentre, value); } }
        [VisibleInListView(false)]
        public string JournalType { get { return fJournalType; } set { SetPropertyValue("JournalType", ref fJournalType, value); } }
        [Size(20), VisibleInListView(false)]
        public string DocType { get { return fDocType; } set { SetPropertyValue("DocType", ref fDocType, value); } }
        [Persistent("TaxCodeId"), VisibleInListView(false)]
        public TaxCodes TaxCode { get { return _TaxCode; } set { SetPropertyValue("TaxCode", ref _TaxCode, value); } }
        [Size(50), VisibleInListView(false)]
        public string Ref1 { get { return fRef1; } set { SetPropertyValue("Ref1", ref fRef1, value); } }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }
        /// <summary>
        /// Writes the amounts onto a single side. Both values are negated for CR, and the sign of
        /// amountLocal alone decides the side. Example: CR, amount 100, amountLocal 420 gives
        /// CreditForeign 100 and CreditLocal 420, and both debits become 0. DR with amountLocal -50
        /// becomes a credit of 50. A zero local amount lands on the debit side as zeros. The
        /// foreign amount follows the side chosen by the local amount, whatever its own sign.
        /// </summary>
        public void ApplyAmount(DRCR docDRCR, decimal amount, decimal amountLocal, bool isForex = false)
        {
            GLTransaction item = this;
            // The account must be set before amounts are applied; otherwise the call throws and no
            // amount fields are changed.
            if (item.GLAccount == null) { throw new Exception("GLTransaction::GLAccount must not be null."); }
            amount = (docDRCR == DRCR.DR) ? amount : -amount;
            amountLocal = (docDRCR == DRCR.DR) ? amountLocal : -amountLocal;
            if (amountLocal >= 0)
            {
                item.DebitForeign = amount;
                item.DebitLocal = amountLocal;
                item.CreditForeign = 0;
                item.CreditLocal = 0;
            }
            else
            {
                item.CreditForeign = -amount;
                item.CreditLocal = -amountLocal;
                item.DebitForeign = 0;
                item.DebitLocal = 0;
            }
            // For forex lines only the local amounts remain. Because OnSaving only reconciles
            // lines with a positive foreign amount, such a line gets no bank reconciliation from
            // that save.
            if (isForex)
            {
                item.DebitForeign = 0;
                item.CreditForeign = 0;
            }
        }
        /// <summary>
        /// Non-persistent and aggregated. The setter also points the reconciliation back at this
        /// line, so both sides of the one-to-one link agree.
        /// </summary>
        [Aggregated, NonPersistent, VisibleInListView(false)]
        public BankReconciliation BankRecon
        {
            get { return _BankRecon; }
            set
            {
                SetPropertyValue("BankRecon", ref _BankRecon, value);
                if (_BankRecon != null) _BankRecon.GLTransaction = this;
            }
        }
        /// <summary>
        /// Read-only and loaded lazily. New objects skip the lookup because nothing in the database
        /// can reference them yet. A found link is cached, but a null result is queried again on
        /// the next read.
        /// </summary>
        [Aggregated, NonPersistent, VisibleInListView(false)]
        public GSTJournalDetailGLTransactionLink GSTJournalDetailGLTransactionLink
        {
            get
            {
                if (!Session.IsNewObject(this) && _GSTJournalDetailGLTransactionLink == null)
                {
                    _GSTJournalDetailGLTransactionLink = Session.FindObject<GSTJournalDetailGLTransactionLink>(new BinaryOperator("GLTransaction", this));
                }
                return _GSTJournalDetailGLTransactionLink;
            }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool IsBouncedCheque { get { return _IsBouncedCheque; } set { SetPropertyValue("IsBouncedCheque", ref _IsBouncedCheque, value); } }
        /// <summary>
        /// Runs on every save, including saves of a deleted object, but the checks below apply only
        /// to objects not being deleted. Any thrown exception aborts the save.
        /// </summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            if (!IsDeleted)
            {
                if (SourceKey == Guid.Empty) throw new Exception("GLTransaction::SourceKey must not be Guid.Empty");
                if (DocumentId == Guid.Empty) throw new Exception("GLTransaction::DocumentId must not be Guid.Empty");


                // Bank reconciliation applies only to ordinary postings on bank-type accounts
                // (SACode BAC or BOAC). Lines marked as opening balance by either TableType or
                // TransactionType are excluded.
                if (TableType != PelriNo.Common.TableType.OpeningBalance && TransactionType != Common.TranxType.OB && GLAccount != null && (GLAccount.SACode == Common.SAType.BAC || GLAccount.SACode == Common.SAType.BOAC))
                {
                    // Triggered only by a positive foreign amount. A line with local amounts but
                    // both foreign amounts zero does not create or refresh its reconciliation
                    // here.
                    if (CreditForeign > 0 || DebitForeign > 0) CreateBankRecon();
                }
                // Caught here as a user-facing message rather than left to the database, so the
                // user sees why the save was aborted.
                if (Description?.Length > 1000) throw new DevExpress.ExpressApp.UserFriendlyException($"Length of Description field is limited to 1000 characters only. Saving Aborted.");
            }
        }
        /// <summary>
        /// Loads the reconciliation already linked to this line, assigning the field directly
        /// rather than through the BankRecon setter. CreateBankRecon then updates it instead of
        /// creating a second one.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            _BankRecon = Session.FindObject<BankReconciliation>(new BinaryOperator("GLTransaction", this));
        }
        protected override void OnSaved()
        {
            base.OnSaved();
        }
        protected override void OnDeleted()
        {
            base.OnDeleted();
        }
        /// <summary>
        /// The GST journal link is deleted first, while the property can still look it up by this
        /// line.
        /// </summary>
        protected override void OnDeleting()
        {
            if (GSTJournalDetailGLTransactionLink != null) GSTJournalDetailGLTransactionLink.Delete();
            base.OnDeleting();
        }

        /// <summary>
        /// Copies the line's current values onto the reconciliation, creating one only if none was
        /// loaded or assigned. Foreign amounts are kept only when the currency is foreign,
        /// otherwise they are zeroed. The entry date is the posting date for bounced cheques and
        /// the document date otherwise. A clear date is copied from BankReconciliationHelper only
        /// when it reports one to update for this DocumentId.
        /// </summary>
        private void CreateBankRecon()
        {
            if (_BankRecon == null) _BankRecon = new BankReconciliation(this);
            _BankRecon.Currency = Currency;
            _BankRecon.CurrencyRate = CurrencyRate;
            _BankRecon.CreditLocal = CreditLocal;
            _BankRecon.CreditForeign = (_BankRecon.Currency.IsForeign) ? CreditForeign : 0;
            _BankRecon.DebitLocal = DebitLocal;
            _BankRecon.DebitForeign = (_BankRecon.Currency.IsForeign) ? DebitForeign : 0;
            _BankRecon.Description = Description;
            _BankRecon.SourceKey = SourceKey;
            _BankRecon.DocumentCode = DocumentCode;
            _BankRecon.DocumentId = DocumentId;
            _BankRecon.EntryDate = (IsBouncedCheque) ? PostingDate : TransactionDate;
            _BankRecon.GLAccount = GLAccount;
            _BankRecon.ReferenceNo = ReferenceNo;
            _BankRecon.TableType = TableType;
            _BankRecon.TransactionType = TransactionType;
            if(BankReconciliationHelper.IsBankReconToUpdate(DocumentId)) _BankRecon.ClearDate = BankReconciliationHelper.GetClearDateToUpdate(DocumentId);
        }
        /// <summary>
        /// Zoom-in navigation identifies the source document by its document code, not by Id or
        /// DocumentId.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => DocumentCode;
    }
}
