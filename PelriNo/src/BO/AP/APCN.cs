/*
 * Holds a supplier credit note: a document with detail lines, a unique document code and date, and
 * a link to the documents it is matched against. It is matched through APMatchedData rows whose
 * PaymentId is this object's Id. Those rows are loaded into MatchedData, and a lazily built
 * APKnockoff in APMatch works on them. Persistence hooks, in this order, check for a creditor and
 * assign a code before saving, refresh the knockoff after loading and saving, and delete the
 * matched rows on delete. Property changes keep the matched rows in step with the code, the date
 * and the net total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.BO.SharedPart;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using TableType = PelriNo.Common.TableType;

namespace PelriNo.BO.AP
{
    [SysaVelModule(ModuleValue.MInv)]
    [SysaVelFreeModule]
    [SysaVelStarterPackModule("")]
    [NavigationItem("AP")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Supplier Credit Notes")]
    [ImageName("BO_Note")]
    [DefaultProperty("CNCode")]
    [Appearance("PostedFromSales", TargetItems = "*", Enabled = false, Criteria = "Not IsNullOrEmpty(FromDocType)", Context = "Any")]
    [DefaultClassOptions]
    [PurchasePermissions()]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty("DocCode")]
    [JournalType("APCN"), OnlineVideo(typeof(APCN))]
    public class APCN : APDoc, IPayment, IKnockoffObject, IUserDefineField, ITaxableDoc, ISuspendedCheck, IAPKnockoffPayment, IKnockoffPayment, ISupportGroupFooter, IUniqueKey, IRecurring, IDeferredVAT
    {
        /// <summary>
        /// Stays null until APMatch is first read, so the hooks that refresh it skip the work when
        /// nothing has built it.
        /// </summary>
        private APKnockoff _APMatch;
        private XPCollection<APMatchedData> _MatchedData;
        private string _Bill;

        /// <summary>
        /// Passes DRCR.DR and the literal "CCN" to the APDoc base, which decides what they mean.
        /// </summary>
        public APCN(Session session) : base(session, DRCR.DR, "CCN")
        { }

        public override void AfterConstruction()
        {
            // Sets the default description before base setup runs, using the "Reason" member.
            Descriptions.SetDefaultDescription(this, "Reason");
            base.AfterConstruction();
        }

        protected override void OnLoaded()
        {
            if (_APMatch != null)
            {
                _APMatch.RefreshData();
            }
            base.OnLoaded();
        }
        /// <summary>
        /// Throws a localized error when no creditor is set, so a document without one never
        /// reaches the database.
        /// </summary>
        protected override void OnSaving()
        {
            if (Creditor == null)
                throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectSupplier"));

            // Runs only for root objects that are not being deleted. A nested object space
            // therefore neither clears matches nor consumes a code number.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                // A cancelled document gives up all of its matches. Reading APMatch here builds
                // the knockoff if needed, and each item's match is cleared.
                if (IsCancelled)
                {
                    foreach (KnockoffDetailItem item in APMatch.KnockoffItems)
                    {
                        item.ClearMatch();
                    }
                }

                // Fills the code only while it is empty, so a code the user typed or one already
                // generated is kept.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
            
            }
            base.OnSaving();
        }

        protected override void OnSaved()
        {
            if (_APMatch != null)
            {
                _APMatch.RefreshData();
            }
            base.OnSaved();
        }
        /// <summary>
        /// Before base deletion, removes every APMatchedData row whose PaymentId equals this Id,
        /// because those rows hold no association that would cascade.
        /// </summary>
        protected override void OnDeleted()
        {
            var matachedData = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", Id));
            Session.Delete(matachedData);
            base.OnDeleted();
        }
        [EditorAlias("DetailProperty")]
        [NonPersistent]
        [VisibleInListView(false)]
        public APKnockoff APMatch
        {
            get
            {
                // Built on first access from MatchedData and refreshed once. Later reads return
                // the same instance.
                if(_APMatch == null)
                {
                    _APMatch = new APKnockoff(this, MatchedData);
                    _APMatch.RefreshData();
                }

                return _APMatch;
            }
        }
        /// <summary>
        /// Sum of Payment over every matched row, for example 200 + 100 = 300. It is zero when
        /// there are no rows.
        /// </summary>
        protected decimal MatchedAmount
        {
            get => MatchedData.Sum(o => o.Payment);
        }

        [VisibleInListView(false),VisibleInDetailView(false)]
        [SerializationStrategy(SerializeStrategy.NoShare)]
        public XPCollection<APMatchedData> MatchedData
        {
            get
            {
                // The collection is filtered by PaymentId equal to Id and cached after the first
                // read.
                if (_MatchedData == null)
                    _MatchedData = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", Id));

                return _MatchedData;
            }
        }

        [NonPersistent, VisibleInListView(false)]
        public string KnockOffItemsInfo
        {
            get
            {
                // Each entry is the code, then the short date in brackets, then a trailing space.
                // Entries are joined with ", ", which gives text like "INV1 (d1) , INV2 (d2) ". No
                // matches gives an empty string.
                var itemsInfo = MatchedData.Select(dtl => $"{dtl.PayForCode} ({dtl.PayForDocDate.ToShortDateString()}) ").ToArray();
                return string.Join(", ", itemsInfo);
            }
        }

        [Persistent("CNCode"),
        Size(30),
        ImmediatePostData,
        NonCloneable,
        RuleUniqueValue(TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Supplier Credit Note '{DocCode}' already exists."),
        EditorAlias("SysaVelAutoCodeEditor"), AutoDocCode(DateField = "PostingDate", CodeField = "CNCode", ProjectField = "Project", TableName = "APCN"),
        Indexed(Name = "UQ__APCN__544D4CB9599B3724", Unique = true),
        ExcelTemplateMember]
        public string DocCode
        {
            get { return fDocCode; }
            set { SetPropertyValue(nameof(DocCode), ref fDocCode, value); }
        }
        /// <summary>
        /// Maps the base class's generic code onto DocCode.
        /// </summary>
        protected override string Code
        {
            get { return DocCode; }
            set { DocCode = value; }
        }

        string fDocCode;

        [Persistent("CNDate"), RuleRequiredField, NonCloneable, ImmediatePostData, ExcelTemplateMember, EditorAlias("DocDatePropertyEditor")]
        public DateTime DocDate
        {
            get { return fDocDate; }
            set { SetPropertyValue(nameof(DocDate), ref fDocDate, value); }
        }
        /// <summary>
        /// Maps the base class's generic date onto DocDate.
        /// </summary>
        protected override DateTime Date
        {
            get { return DocDate; }
            set { DocDate = value; }
        }
        DateTime fDocDate;


        [Size(SizeAttribute.Unlimited), DevExpress.Xpo.DisplayName("From"), ExcelTemplateMember]
        public string CNFrom
        {
            get
            {
                return fCNFrom;
            }
            set
            {
                SetPropertyValue<string>(nameof(CNFrom), ref fCNFrom, value);
            }
        }
        string fCNFrom;

        string _Reason;

        [EditorAlias("SysaVelPredefinedValuesPropertyEditor"),ExcelTemplateMember]
        public string Reason
        {
            get
            {
                return _Reason;
            }
            set
            {
                SetPropertyValue(nameof(Reason), ref _Reason, value);
            }
        }
        string _ExportCountry;

        public string ExportCountry
        {
            get
            {
                return _ExportCountry;
            }
            set
            {
                SetPropertyValue(nameof(ExportCountry), ref _ExportCountry, value);
            }
        }

        [Association(typeof(APCNDetails)), Aggregated, DevExpress.Xpo.DisplayName("Details"), ExcelTemplateMember]
        public XPCollection<APCNDetails> Details { get { return GetCollection<APCNDetails>(nameof(Details)); } }

        internal override IList<APDocDetail> DetailItems => Details.ToList<APDocDetail>();

        protected override IList DetailsCollection => Details;
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Copies the creditor's deferred-VAT flag only while the object is new, so changing
            // the creditor on a saved document keeps its stored flag.
            if (propertyName == nameof(Creditor))
            {
                if (Creditor!=null && Session.IsNewObject(this))
                    IsDeferredVAT = Creditor.IsDeferredVAT;
            }
            else if (propertyName == nameof(DocDate))
            {
                // Only saved documents in a foreign currency are affected. Their matched rows
                // whose local payment differs from the local pay-for amount take the new date as
                // ForexPostingDate.
                if (!Session.IsNewObject(this) && Currency != null && Currency.IsForeign == true)
                {
                    var fxMatchedData = Session.QueryInTransaction<APMatchedData>().Where(o => o.PaymentId == Id && o.PaymentLocal != o.PayForAmountLocal).ToArray();
                    foreach (var fxData in fxMatchedData)
                    {
                        fxData.ForexPostingDate = DocDate;
                    }
                }
            }
             else if (propertyName == nameof(NetTotalAmountLocal))
            {
                // A new local net total invalidates the matched amounts, so an existing knockoff
                // is rematched and the UI is told that UnmatchAmount changed.
                if (_APMatch != null)
                    _APMatch.RematchAll();

                RaisePropertyChangedEvent(nameof(UnmatchAmount));
            }

            // Runs after the branches above, so a DocDate change both updates forex dates and
            // syncs the matched data.
            if (_APMatch != null &&
                (propertyName == nameof(Id) || propertyName == nameof(DocCode) || propertyName == nameof(DocDate)))
            {
                _APMatch.SyncMatchedData();
            }
        }
        public void LoadCompanyInfo()
        {
            var supplier = Creditor;

            // Sets CNFrom to the creditor's full address, or to an empty string when there is no
            // creditor.
            CNFrom = supplier == null ? string.Empty : supplier.FullAddress;

            if (_APMatch != null)
                _APMatch.RefreshData();
        }

        [Size(100)]
        public string Bill
        {
            get
            {
                return _Bill;
            }
            set
            {
                SetPropertyValue<string>(nameof(Bill), ref _Bill, value);
            }
        }

        decimal _UnmatchAmount;

        /// <summary>
        /// For example, with NetTotalAmount 1000, RoundingAdjustment 0, WTaxTotalAmount 20 and
        /// MatchedAmount 300, the result is 1000 + 0 - 20 - 300 = 680.
        /// </summary>
        [XafDisplayName("Unmatched Amount"), ImmediatePostData, VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(CurrencyCalculator), "NetTotalAmount + RoundingAdjustment - WTaxTotalAmount - MatchedAmount", Dependencies = "NetTotalAmount")]
        public decimal UnmatchAmount
        {
            get
            {
                return _UnmatchAmount;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(UnmatchAmount), ref _UnmatchAmount, value);
            }
        }

        public override string GetObjectStatus()
        {
            string result = base.GetObjectStatus();
            // Appends the posted status to any base status, inserting ", " only when the base text
            // is not empty.
            if (!string.IsNullOrEmpty(FromDocType))
                result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.PostedFromPurchase);

            return result;
        }

        #region IKnockoffObject

        GLAccount IKnockoffObject.KnockoffAccount
        {
            get
            {
                // Returns the creditor's GL account, or null when there is no creditor.
                if (Creditor != null)
                    return Creditor.GLAccount;
                else
                    return null;
            }
        }

        Guid IKnockoffObject.KnockoffRefId => Id;

        IAccountDoc IKnockoffObject.Doc => this;

        /// <summary>
        /// Knockoff uses the due amounts, not the net totals.
        /// </summary>
        decimal IKnockoffObject.Amount => DueAmount;

        decimal IKnockoffObject.AmountLocal => DueAmountLocal;
        #endregion

        #region IAPKnockoffPayment
        public TableType[] TableTypes()
        {
            return new[] { TableType.APCN, TableType.APCNDetails };
        }
        #endregion

        #region ITaxableDoc
        /// <summary>
        /// The document counts as taxable when at least one detail line has a tax code.
        /// </summary>
        bool ITaxableDoc.IsTaxable()
        {
            return Details.Any(o => o.TaxCode != null);
        }

        #endregion

        #region ISupportGroupFooter
        public void ClearCompanyInfo()
        {
            // Also clears CNFrom and refreshes an existing knockoff, so the matching reflects the
            // missing creditor.
            Creditor = null;

            CNFrom = null;

            if (_APMatch != null)
                _APMatch.RefreshData();
        }

        #endregion

        #region ISuspendedCheck
        [NonPersistent, Browsable(false),
        RuleFromBoolProperty(CustomMessageTemplate = "Credit Note is already knocked-off. Cancel this receipt will clear all knock-off items", ResultType = ValidationResultType.Warning)]
        public bool IsCancelMatched
        {
            get
            {
                // Always true when not cancelled. When cancelled, it is true only if no knockoff
                // item has a positive Payment. A false result raises the warning rule above
                // without blocking the save.
                return IsCancelled ? APMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault() == null : true;
            }
        }

        Knockoff IKnockoffPayment.KnockoffObj => APMatch;
        #endregion

        #region IUniqueKey

        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }

        /// <summary>
        /// Unlike OnSaving, this replaces any existing code with a freshly generated one.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        string IUniqueKey.TableName => "APCN";

		string IUniqueKey.DocCodeColumnName => "CNCode";

        string IUniqueKey.DocCodePropertyName => "DocCode";

        #endregion

        #region IRecurring
        string IRecurring.DocCode { get => DocCode; set => DocCode = value; }
		/// <summary>
		/// Recurring runs use the net total, which does not include rounding or withholding tax.
		/// </summary>
		decimal IRecurring.Amount => NetTotalAmount;
		DateTime IRecurring.DocDate { get => DocDate; set => DocDate = value; }
		#endregion

		bool _IsDeferredVAT;

		/// <summary>
		/// Shown only under the deferred-VAT module and the "PH" country setting. The value is set
		/// from the creditor when the creditor is chosen on a new document.
		/// </summary>
		[SysaVelModule1Member(ModuleValue.MDeferredVAT),Country("PH"), VisibleInListView(false), DevExpress.Xpo.DisplayName("Deferred VAT"), ExcelTemplateMember(Index = 30), ImmediatePostData]
        public bool IsDeferredVAT { get => _IsDeferredVAT;
            set => SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value);
        }

        /// <summary>
        /// Returns a snapshot array of the details, so later changes to Details do not show in it.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => Details.ToArray();
    }
}
