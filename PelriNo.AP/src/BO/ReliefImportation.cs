/*
 * Holds the Philippine importation relief record and the helper objects shown with it.
 * ReliefImportation takes the lowest unused sequence number on creation, keeps Dutiable Value,
 * Exempt and VAT in step with Total Landed Cost and VAT Rate as properties change, and on save
 * re-links the supplier by seller name, checks the VAT payment date, and, for payment vouchers,
 * deletes relief records tied to the voucher's matched documents. ReliefImportationMatchDetail
 * rows are unsaved display rows held in its Details list. CreditorDepositTransfer queries supplier
 * deposits that still have a balance and wraps each in a TransferSupplierDeposit row that the user
 * ticks for transfer.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using PelriNo.BO.AP;
using PelriNo.BO.GST;
using PelriNo.BO.GL;
using PelriNo.AP.BO;
using PelriNo.BO;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Save-time rules: the release date must fall between TaxFirstDate and TaxMonth, and neither
    /// Dutiable Value nor Exempt may exceed Total Landed Cost.
    /// </summary>
    [Country("PH")]
    [RuleCriteria("ReleaseDate_Validation", DefaultContexts.Save, "TaxFirstDate <= ReleaseDate  And ReleaseDate <= TaxMonth", CustomMessageTemplate = "Assessment/Release Date must be within the Taxable Month.")]
    [RuleCriteria("Dutiable_Validation", DefaultContexts.Save, "DutiableValue <= TotalLandedCost", CustomMessageTemplate = "Dutiable Value cannot be greater than the Total Landed Cost")]
    [RuleCriteria("Exempt_Validation", DefaultContexts.Save, "Exempt <= TotalLandedCost", CustomMessageTemplate = "Exempt cannot be greater than the Total Landed Cost")]
    [XafDisplayName("Importation")]
    public class ReliefImportation : XPBaseObject
    {
        public ReliefImportation(Session session) : base(session) { }
        /// <summary>
        /// Picks the new record's SequenceNo by filling the first gap in the existing numbers, or
        /// by appending after the last one when there is no gap.
        /// </summary>
        public override void AfterConstruction()
        {
            List<ReliefImportation> SortQuery = Session.Query<ReliefImportation>().OrderBy(a => a.SequenceNo).ToList();
            if (SortQuery.Any())
            {
                Dictionary<int, int> SortNoDict = new Dictionary<int, int>();
                // Maps each existing number to its 1-based position in ascending order, so a
                // number differs from its position exactly where a gap precedes it.
                foreach (var SortNo in SortQuery) SortNoDict[SortNo.SequenceNo] = SortQuery.IndexOf(SortNo) + 1;
                // Example: existing 1, 2, 4 give {1:1, 2:2, 4:3}; the first mismatch has position
                // 3, so the new record gets 3. Existing 1, 2, 3 have no mismatch, so it gets 3 + 1
                // = 4.
                if (SortNoDict.Where(a => a.Key != a.Value).Any())
                    _SequenceNo = SortNoDict.Where(a => a.Key != a.Value).First().Value;
                else
                    _SequenceNo = SortNoDict.Last().Value + 1;
            }
            else
                _SequenceNo = 1;
            // The field is written directly, not through the setter, so no change event fires for
            // the initial number.
            base.AfterConstruction();
        }
        /// <summary>
        /// Records that the user typed a Dutiable Value on an unsaved record, so later Total Landed
        /// Cost changes leave it alone.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool isDutiableValueModified { get; set; }
        [NonPersistent, Browsable(false)]
        public bool isExemptModified { get; set; }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Edits are tracked only before the first save; once saved, the flags no longer
            // change.
            if (Session.IsNewObject(this))
            {
                if (propertyName == "DutiableValue") isDutiableValueModified = true;
                if (propertyName == "Exempt") isExemptModified = true;
            }
            if (propertyName == "TotalLandedCost" || propertyName == "VatRate" || propertyName == "Exempt")
            {
                if(propertyName == "TotalLandedCost" && Session.IsNewObject(this))
                {
                    // The assignment re-enters OnChanged and sets the flag to true, so it is
                    // cleared again to keep following Total Landed Cost. The same applies to
                    // Exempt on the next line.
                    if (!isDutiableValueModified && (DutiableValue == 0 || DutiableValue != TotalLandedCost)) { DutiableValue = TotalLandedCost; isDutiableValueModified = false; }
                    if (!isExemptModified && (Exempt == 0 || Exempt != TotalLandedCost)) { Exempt = TotalLandedCost; isExemptModified = false; }
                }
                // Example: Total Landed Cost 1000, Exempt 200, rate Twelve (12) gives TaxableGoods
                // 800 and VAT 800 × 0.12 = 96. While Exempt still mirrors Total Landed Cost,
                // TaxableGoods is 0, so VAT is 0.
                VAT = TaxableGoods * ((decimal)_VatRate / 100);
            }
            else if (propertyName == "SellerName") Supplier = Session.Query<Creditors>().Where(a => a.CompanyName.Replace(" ", "") == _SellerName.Replace(" ", "")).FirstOrDefault();
            // Any property change on a saved record, apart from XPO's optimistic-lock fields,
            // marks it as modified.
            if (propertyName != "OptimisticLockField" && propertyName != "OptimisticLockFieldInDataLayer" && !Session.IsNewObject(this)) IsModified = true;
            base.OnChanged(propertyName, oldValue, newValue);
        }
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        protected override void OnSaving()
        {
            // Re-resolves the supplier at save time by comparing company names with all spaces
            // removed. The first match wins, and no match or no seller name leaves Supplier null.
            Supplier = _SellerName == null ? null : Session.Query<Creditors>().Where(a => a.CompanyName.Replace(" ", "") == _SellerName.Replace(" ", "")).FirstOrDefault();
            // DateTime.MinValue means no payment date was entered, so the date checks are skipped.
            if(VATPaymentDate > DateTime.MinValue)
            {
                if(VATPaymentDate < TaxFirstDate) throw new UserFriendlyException("The current Tax Month your are encoding is : " + TaxMonth.ToString("MMMM") + ", " + TaxMonth.Year.ToString() + "\r\nKindly check the VAT Payment Date.");
                if(VATPaymentDate > DateTime.Now) throw new UserFriendlyException("Date of VAT Payment cannot be in the future.");
            }
            // For a payment voucher, each relief record linked to a document the voucher pays (by
            // PayForId and PayForType) is deleted in the same session before saving.
            if(TransactionType == "PV")
            {
                var PVData = Session.Query<Payment>().Where(a => a.Id == TransactionId).FirstOrDefault() as APPayment;
                if(PVData != null)
                {
                    foreach (var match in PVData.MatchedDetails)
                    {
                        var relief = Session.Query<ReliefImportation>().Where(a => a.TransactionId == match.PayForId && a.TransactionType == match.PayForType).FirstOrDefault();
                        if (relief != null)
                            Session.Delete(relief);
                    }
                }
            }
            base.OnSaving();
        }

        private int _SequenceNo;
        [Key()]
        [XafDisplayName("Sequence Number")]
        [ModelDefault("AllowEdit", "false")]
        public int SequenceNo
        {
            get => _SequenceNo;
            set => SetPropertyValue(nameof(SequenceNo), ref _SequenceNo, value);
        }
        [Browsable(false)]
        public Guid TransactionId { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Upper bound of the release-date rule; TaxFirstDate is derived from it.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        public DateTime TaxMonth { get; set; }
        public int ImportEntryNo { get; set; }
        [EditorAlias("SupplierOptionPropertyEditor")]
        [XafDisplayName("Name of Seller")]
        public string SellerName { get => _SellerName; set => _SellerName = value; }
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Persistent("CreditorId")]
        public Creditors Supplier { get => _Supplier; set => _Supplier = value; }
        [XafDisplayName("Assessment/Release Date")]
        public DateTime ReleaseDate { get; set; }
        [XafDisplayName("Date of Importation")]
        public DateTime ImportationDate { get; set; }
        [XafDisplayName("Country of Origin")]
        public string Country { get; set; }
        private string _SellerName;
        private Creditors _Supplier;
        /// <summary>
        /// Stored as the enum, whose numeric value is the percentage used in the VAT formula.
        /// </summary>
        private VATRate _VatRate;
        private decimal _TotalLandedCost, _Exempt, _VAT;
        private GLBIRClsInfo _GLBIRClsInfo;
        private List<ReliefImportationMatchDetail> _Details = new List<ReliefImportationMatchDetail>();
        [XafDisplayName("VAT Rate")]
        [ImmediatePostData()]
        public VATRate VatRate { get => _VatRate; set => SetPropertyValue(nameof(VatRate), ref _VatRate, value); }
        [ImmediatePostData()]
        public decimal TotalLandedCost { get => _TotalLandedCost; set => SetPropertyValue(nameof(TotalLandedCost), ref _TotalLandedCost, value); }
        /// <summary>
        /// DutiableValue raises a change event, so assigning it in OnChanged resets its modified
        /// flag afterwards.
        /// </summary>
        private decimal _DutiableValue;
        public decimal DutiableValue { get => _DutiableValue; set => SetPropertyValue(nameof(DutiableValue), ref _DutiableValue, value); }
        /// <summary>
        /// Example: Total Landed Cost 1000 and Dutiable Value 800 give 200; the save rule keeps
        /// this from being negative.
        /// </summary>
        [XafDisplayName("All Charges Before Release from Custom’s Custody")]
        [NonPersistent, ModelDefault("AllowEdit", "false")]
        public decimal AllCharges { get => TotalLandedCost - DutiableValue; }
        public decimal Exempt { get => _Exempt; set => SetPropertyValue(nameof(Exempt), ref _Exempt, value); }
        /// <summary>
        /// Portion of the landed cost subject to VAT; it is the base for the VAT computed in
        /// OnChanged.
        /// </summary>
        [NonPersistent, ModelDefault("AllowEdit", "false")]
        public decimal TaxableGoods { get => TotalLandedCost - Exempt; }
        [XafDisplayName("OR Number")]
        public string ORNumber { get; set; }
        [XafDisplayName("Date of VAT Payment")]
        public DateTime VATPaymentDate { get; set; }
        /// <summary>
        /// Written directly without a change event; its value comes from the calculation in
        /// OnChanged.
        /// </summary>
        [XafDisplayName("VAT")]
        [ModelDefault("AllowEdit", "false"), ImmediatePostData()]
        public decimal VAT { get => _VAT; set => _VAT = value; }
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public GLBIRClsInfo GLBIRClsInfo { get => _GLBIRClsInfo; set => _GLBIRClsInfo = value; }
        /// <summary>
        /// The setter stores a new list built from the given sequence, so passing null throws.
        /// </summary>
        [ImmediatePostData()]
        public IList<ReliefImportationMatchDetail> Details
        {
            get => _Details; set { _Details = value.ToList(); }
        }
        /// <summary>
        /// Serves as the lower bound for both the release-date rule and the VAT payment date check
        /// in OnSaving.
        /// </summary>
        [NonPersistent]
        public DateTime TaxFirstDate { get => TaxMonth.MonthStart(); }
        /// <summary>
        /// Not persisted, so it marks changes only for the lifetime of the loaded object.
        /// </summary>
        [NonPersistent]
        public bool IsModified { get; set; }
    }

    [Country("PH")]
    public class ReliefImportationDetail : XPBaseObject
    {
        public ReliefImportationDetail(Session session) : base(session) { }
        /// <summary>
        /// Assigns the Guid key on the client as soon as the object is created, so it is known
        /// before saving.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        private Guid fId;
        [Key(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }
        private ReliefImportation fReliefImportation;
        public ReliefImportation ReliefImportation
        {
            get => fReliefImportation;
            set => SetPropertyValue(nameof(ReliefImportation), ref fReliefImportation, value);
        }
        public string DocType { get; set; }
        public Guid DocId { get; set; }
    }

    /// <summary>
    /// Unsaved row for the Details grid; only Match is editable, and the user toggles it to select
    /// a document.
    /// </summary>
    [NonPersistent]
    public class ReliefImportationMatchDetail
    {
        [VisibleInDetailView(false), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public string DocType { get; set; }
        [VisibleInDetailView(false), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public Guid DocId { get; set; }
        [XafDisplayName("Doc #")]
        [ModelDefault("AllowEdit", "false")]
        public string DocCode { get; set; }
        [XafDisplayName("Date")]
        [ModelDefault("AllowEdit", "false")]
        public DateTime DocDate { get; set; }
        [XafDisplayName("GL Account")]
        [ModelDefault("AllowEdit", "false")]
        public GLAccount GLAccount { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public string Description { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public TaxCodes TaxCode { get; set; }
        [ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        public decimal TaxRate { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public decimal Amount { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public decimal NetAmount { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public decimal TaxAmount { get; set; }
        [ModelDefault("AllowEdit", "false")]
        public string ReferenceNo { get; set; }
        private bool _Match;
        [XafDisplayName(" "), ImmediatePostData()]
        public bool Match { get => _Match; set => _Match = value; }
    }

    /// <summary>
    /// Non-persistent dialog object that selects supplier deposits for transfer, optionally
    /// narrowed by supplier and date range.
    /// </summary>
    [DomainComponent]
    [XafDisplayName("Supplier Deposit Transfer")]
    public class CreditorDepositTransfer
    {
        public CreditorDepositTransfer(Session Session, Creditors currentCreditor)
        {
            session = Session;
            if(currentCreditor != null)
                _Creditor = currentCreditor;
        }
        private Creditors _Creditor;
        [XafDisplayName("Supplier")]
        [DataSourceCriteria("[StatusValue] = 'ACTIVE'")]
        [Appearance("DeliveryOrderTransfer_Creditor", Visibility = ViewItemVisibility.Show)]
        public Creditors Creditor { get => _Creditor; set => _Creditor = value; }
        private DevExpress.Xpo.Session session;
        private List<TransferSupplierDeposit> _creditorDeposits;
        /// <summary>
        /// Stays null until RefreshData is called.
        /// </summary>
        public ICollection<TransferSupplierDeposit> CreditorDeposits { get { return _creditorDeposits; } }
        public DateTime DateFrom { get; set; } 
        public DateTime DateTo { get; set; }
        public void RefreshData()
        {
            // Keeps only deposits whose transferred, refunded and forfeited amounts together are
            // still below the deposit amount.
            var dbCreditorDeposit = session.Query<CreditorDeposits>().Where(o =>
            (o.TransferredAmount + o.TotalRefund + o.TotalForfeit) < o.Amount);
            if (_Creditor != null) dbCreditorDeposit = dbCreditorDeposit.Where(o => o.Creditor == _Creditor);
            // An unset date (the default 1/1/0001) means no bound on that side.
            if (DateFrom != new DateTime(1, 1, 1))
            {
                dbCreditorDeposit = dbCreditorDeposit.Where(o => o.DocDate >= DateFrom);
            }
            if (DateTo != new DateTime(1, 1, 1))
            {
                dbCreditorDeposit = dbCreditorDeposit.Where(o => o.DocDate <= DateTo);
            }
            var temp = dbCreditorDeposit.Distinct();
            // The query is materialized first, then ordered by document code and wrapped in
            // selection rows owned by this object.
            _creditorDeposits = temp.ToList().OrderBy(o => o.DocCode).Select(o => new TransferSupplierDeposit(this, o)).ToList();
        }
    }

    /// <summary>
    /// Selection row wrapping one deposit; list views show the deposit's members expanded beside
    /// the Transfer tick box.
    /// </summary>
    [DomainComponent, DefaultListViewOptions(true, NewItemRowPosition.None)]
    public class TransferSupplierDeposit
    {
        public TransferSupplierDeposit(CreditorDepositTransfer owner, CreditorDeposits CreditorDeposits)
        {
            _FromDoc = CreditorDeposits;
            _Owner = owner;
        }
        
        protected CreditorDepositTransfer _Owner;
        internal IXPSimpleObject _FromDoc;
        
        private bool _Transfer;
        [VisibleInListView(true)]
        [ModelDefault("Index", "0"), ImmediatePostData()]
        public bool Transfer 
        { 
            get => _Transfer; 
            // Raises PropertyChanged so bound views refresh immediately when the box is ticked.
            set { _Transfer = value; RaisePropertyChanged("Transfer"); }
        }

        [ExpandObjectMembers(ExpandObjectMembers.InListView)]
        public CreditorDeposits Doc
        {
            // The wrapped object is always a CreditorDeposits, because the constructor only
            // accepts that type.
            get { return (CreditorDeposits)_FromDoc; }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
    /// <summary>
    /// Member values equal the percentage, and VAT is calculated by casting to decimal and dividing
    /// by 100.
    /// </summary>
    public enum VATRate
    {
        [XafDisplayName("10%")]
        Ten = 10,
        [XafDisplayName("12%")]
        Twelve = 12
    }
}
