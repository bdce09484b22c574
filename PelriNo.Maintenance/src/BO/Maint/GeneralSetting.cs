/*
 * Stores the cash-rounding settings and maps the idle-time choice to a stored duration.
 * RoundingOptions is a single row found under a fixed Guid key. It holds a global switch and a
 * global strategy, while each per-document property is not stored on it but read and written
 * through a RoundingOptionData row keyed by that document class's full type name. Reads go through
 * a per-instance cache that is filled on first access and cleared when the object reloads. Writes
 * update or create the row in the same Session and refresh the cache. QlsIdleTimeConverter turns
 * the idle-time enum into a TimeSpan of 5, 10, 20 or 30 minutes and back, with zero meaning never.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Validation;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.XtraReports.Native;
using PelriNo.Enums;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Posting;
using PelriNo.BO.GL;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// XPO value converter: the property keeps QlsIdleTime in code while the column holds a
    /// TimeSpan.
    /// </summary>
    public class QlsIdleTimeConverter : DevExpress.Xpo.Metadata.ValueConverter
    {
        public QlsIdleTimeConverter()
        {
            // StorageType tells XPO the column's type. It is a get-only auto-property, so the
            // constructor is the only place it can be set.
            StorageType = typeof(TimeSpan);
        }
        public override object ConvertToStorageType(object value)
        {
            // Null is stored as zero, the same value used for Never, so a null reads back as
            // Never.
            if (value == null)
                return TimeSpan.Zero;
            var idleTime = (QlsIdleTime)value;
            switch(idleTime)
            {
                case QlsIdleTime.Interval1:
                    return TimeSpan.FromMinutes(5);
                case QlsIdleTime.Interval2:
                    return TimeSpan.FromMinutes(10);
                case QlsIdleTime.Interval3:
                    return TimeSpan.FromMinutes(20);
                case QlsIdleTime.Interval4:
                    return TimeSpan.FromMinutes(30);
                case QlsIdleTime.Never:
                    return TimeSpan.Zero;
            }
            // Any enum value not listed above is also stored as zero.
            return TimeSpan.Zero;
        }

        public override object ConvertFromStorageType(object value)
        {
            TimeSpan timeSpan = TimeSpan.Zero;
            if (value!=null) {
                // When the text does not parse, TryParse leaves timeSpan at zero, which maps to
                // Never below.
                TimeSpan.TryParse(value.ToString(),out timeSpan);
            }
            
            // Matches on the Minutes component of the TimeSpan, not on the total. So 00:10:00
            // gives Interval2, while any value whose minutes part is not 5, 10, 20 or 30 reads as
            // Never, e.g. 00:15:00.
            if (timeSpan.Minutes == 5)
                return QlsIdleTime.Interval1;
            else if (timeSpan.Minutes == 10)
                return QlsIdleTime.Interval2;
            else if (timeSpan.Minutes == 20)
                return QlsIdleTime.Interval3;
            else if (timeSpan.Minutes == 30)
                return QlsIdleTime.Interval4;
            else
                return QlsIdleTime.Never;            
        }

        public override Type StorageType
        {
            get;
        }
    }


    /// <summary>
    /// Carries one message string that is set at construction and read-only afterwards.
    /// DomainComponent lets XAF build views for this non-XPO class.
    /// </summary>
    [DomainComponent]
    public class ReLoginMessageInfo
    {
        string _message;
        public ReLoginMessageInfo(string message)
        {
            _message = message;
        }
        public string Message { get => _message; }
    }

    /// <summary>
    /// When UseGlobalOption is on, the per-document editors are disabled and the global one is
    /// enabled; when it is off, the reverse applies. The third rule hides the create and
    /// record-navigation actions, since only one row is edited.
    /// </summary>
    [Appearance("DisableGlobalOption", Enabled = false, Criteria = "UseGlobalOption == False", TargetItems = "GlobalRoundingOption")]
    [Appearance("DisableIndividualOption", Enabled = false, Criteria = "UseGlobalOption == True", TargetItems = "Invoice;ARCN;ARDN;Bill;APCN;APDN;CashSales;SalesInvoice;SalesOrder;Quotation;DeliveryOrder;SalesCreditNote;SalesDebitNote;PurchaseInvoice;CashPurchase;PurchaseReturn;PurchaseDebitNote;PurchaseRequisition;GoodReceivedNote;PurchaseOrder;PaymentVoucher;ReceiptVoucher")]
    [Appearance("HideActions", Visibility = ViewItemVisibility.Hide, AppearanceItemType = "Action", TargetItems = "New;SaveAndNew;SaveAndClose;ShowListView;NextObject;PreviousObject")]
    [ModelDefault("HideToolBar", "True")]
    public class RoundingOptions:XPBaseObject
    {
        bool _UseGlobalOption;

        /// <summary>
        /// Per-instance cache of per-document strategies keyed by document class.
        /// GetObjectTypeStrategy fills it lazily and SetObjectTypeStrategy overwrites entries.
        /// </summary>
        Dictionary<Type, CashRoundingStrategy> cache = new Dictionary<Type, CashRoundingStrategy>();
        public RoundingOptions(Session session)
            : base(session)
        {
        }
        /// <summary>
        /// Clearing before the base load makes per-document values read after a reload come fresh
        /// from RoundingOptionData rows, not from the earlier cache.
        /// </summary>
        protected override void OnLoading()
        {
            cache.Clear();
            base.OnLoading();
        }
        /// <summary>
        /// Fixed key of the one RoundingOptions row. GetInstance looks it up and CreateInstance
        /// assigns it.
        /// </summary>
        const string INSTANCE_KEY = "{76CB13A0-28EC-43AC-9F37-DE38B0A7D7F6}";
        Guid _Id;
        [Key]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }
        /// <summary>
        /// Returns null when no row has that key, e.g. before a created instance has been saved.
        /// </summary>
        public static RoundingOptions GetInstance(Session session)
        {
            return session.Query<RoundingOptions>().Where(o => o.Id == new Guid(INSTANCE_KEY)).FirstOrDefault();
        }
        /// <summary>
        /// Same lookup done through an object space, using a criteria on Id.
        /// </summary>
        public static RoundingOptions GetInstance(IObjectSpace objectSpace)
        {
            return objectSpace.FindObject<RoundingOptions>(new BinaryOperator(nameof(Id),new Guid(INSTANCE_KEY)));
        }
        /// <summary>
        /// Creates the single row under the fixed key. Only cash sales and cash purchases get a
        /// non-default strategy; every other document type stays NoRounding until set.
        /// </summary>
        public static RoundingOptions CreateInstance(IObjectSpace objectSpace)
        {
            // The new object belongs to the object space's Session, so the strategy setters below
            // create their RoundingOptionData rows in that same Session.
            var roundingOptions = objectSpace.CreateObject<RoundingOptions>();
            roundingOptions.Id = new Guid(INSTANCE_KEY);
            //init default value to prevent loss opions
            roundingOptions.CashSales = CashRoundingStrategy.RoundTo1C;
            // Assigning CashSales and CashPurchase goes through SetObjectTypeStrategy, so their
            // RoundingOptionData rows are created immediately, not when the options are first
            // edited.
            roundingOptions.CashPurchase = CashRoundingStrategy.RoundTo1C;
            return roundingOptions;
        }
        public static RoundingOptions CreateInstance(Session session)
        {
            // The object initializer sets Id first, then the two strategies. Each strategy setter
            // creates or updates a RoundingOptionData row in this session.
            var roundingOptions = new RoundingOptions(session)
            {
                Id = new Guid(INSTANCE_KEY),

                //init default value to prevent loss opions
                CashSales = CashRoundingStrategy.RoundTo1C,
                CashPurchase = CashRoundingStrategy.RoundTo1C
            };
            return roundingOptions;
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        /// <summary>
        /// Here it is only a flag read by the appearance rules; the per-document getters still
        /// return their own stored values whatever it holds.
        /// </summary>
        [ImmediatePostData]
        [XafDisplayName("Use Global Option")]
        public bool UseGlobalOption
        {
            get { return _UseGlobalOption; }
            set
            {
                SetPropertyValue(nameof(UseGlobalOption), ref _UseGlobalOption, value);
            }
        }
        [ImmediatePostData]
        [XafDisplayName("Global Option")]
        public CashRoundingStrategy GlobalRoundingOption
        {
            // Stored through XPBaseObject's property-value storage under the name
            // GlobalRoundingOption, not through a backing field.
            get { return GetPropertyValue<CashRoundingStrategy>(nameof(GlobalRoundingOption)); }
            set
            {
                SetPropertyValue<CashRoundingStrategy>(nameof(GlobalRoundingOption), value);
            }
        }
        /// <summary>
        /// Like every per-document property below, this has no column on this object. The value
        /// lives in a RoundingOptionData row for the named class, here Payment, and is reached
        /// through the cache.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Payment Voucher")]
        public CashRoundingStrategy PaymentVoucher
        {
            get { return GetObjectTypeStrategy(typeof(Payment)); }
            set { SetObjectTypeStrategy(typeof(Payment), value, nameof(PaymentVoucher)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Receipt Voucher")]
        public CashRoundingStrategy ReceiptVoucher
        {
            get { return GetObjectTypeStrategy(typeof(Receipt)); }
            set { SetObjectTypeStrategy(typeof(Receipt), value, nameof(ReceiptVoucher)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Invoice")]
        public CashRoundingStrategy Invoice
        {
            get { return GetObjectTypeStrategy(typeof(AR.Invoices)); }
            set { SetObjectTypeStrategy(typeof(AR.Invoices), value, nameof(Invoice)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("ARCN")]
        public CashRoundingStrategy ARCN
        {
            get { return GetObjectTypeStrategy(typeof(AR.ARCN)); }
            set { SetObjectTypeStrategy(typeof(AR.ARCN), value, nameof(ARCN)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("ARDN")]
        public CashRoundingStrategy ARDN
        {
            get { return GetObjectTypeStrategy(typeof(AR.ARDN)); }
            set { SetObjectTypeStrategy(typeof(AR.ARDN), value, nameof(ARDN)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Bill")]
        public CashRoundingStrategy Bill
        {
            get { return GetObjectTypeStrategy(typeof(AP.Bills)); }
            set { SetObjectTypeStrategy(typeof(AP.Bills), value, nameof(Bill)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("APCN")]
        public CashRoundingStrategy APCN
        {
            get { return GetObjectTypeStrategy(typeof(AP.APCN)); }
            set { SetObjectTypeStrategy(typeof(AP.APCN), value, nameof(APCN)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("APDN")]
        public CashRoundingStrategy APDN
        {
            get { return GetObjectTypeStrategy(typeof(AP.APDN)); }
            set { SetObjectTypeStrategy(typeof(AP.APDN), value, nameof(APDN)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Cash Sales")]
        public CashRoundingStrategy CashSales
        {
            get { return GetObjectTypeStrategy(typeof(Sales.CashSales)); }
            set { SetObjectTypeStrategy(typeof(Sales.CashSales), value, nameof(CashSales)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Sales Invoice")]
        public CashRoundingStrategy SalesInvoice
        {
            get { return GetObjectTypeStrategy(typeof(Sales.SalesInvoices)); }
            set { SetObjectTypeStrategy(typeof(Sales.SalesInvoices), value, nameof(SalesInvoice)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Quotation")]
        public CashRoundingStrategy Quotation
        {
            get { return GetObjectTypeStrategy(typeof(Sales.Quotations)); }
            set { SetObjectTypeStrategy(typeof(Sales.Quotations), value, nameof(Quotation)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Sales Order")]
        public CashRoundingStrategy SalesOrder
        {
            get { return GetObjectTypeStrategy(typeof(Sales.SalesOrders)); }
            set { SetObjectTypeStrategy(typeof(Sales.SalesOrders), value, nameof(SalesOrder)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Delivery Order")]
        public CashRoundingStrategy DeliveryOrder
        {
            get { return GetObjectTypeStrategy(typeof(Sales.DeliveryOrders)); }
            set { SetObjectTypeStrategy(typeof(Sales.DeliveryOrders), value, nameof(DeliveryOrder)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Sales Credit Note")]
        public CashRoundingStrategy SalesCreditNote
        {
            get { return GetObjectTypeStrategy(typeof(Sales.SalesCN)); }
            set { SetObjectTypeStrategy(typeof(Sales.SalesCN), value, nameof(SalesCreditNote)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Sales Debit Note")]
        public CashRoundingStrategy SalesDebitNote
        {
            get { return GetObjectTypeStrategy(typeof(Sales.SalesDN)); }
            set { SetObjectTypeStrategy(typeof(Sales.SalesDN), value, nameof(SalesDebitNote)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Point Of Sales")]
        public CashRoundingStrategy PointOfSales
        {
            get { return GetObjectTypeStrategy(typeof(BS.BO.POS.POSCashSales)); }
            set { SetObjectTypeStrategy(typeof(BS.BO.POS.POSCashSales), value, nameof(PointOfSales)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Cash Purchase")]
        public CashRoundingStrategy CashPurchase
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.CashPurchases)); }
            set { SetObjectTypeStrategy(typeof(Purchase.CashPurchases), value, nameof(CashPurchase)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Purchase Invoice")]
        public CashRoundingStrategy PurchaseInvoice
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.PurchaseInvoices)); }
            set { SetObjectTypeStrategy(typeof(Purchase.PurchaseInvoices), value, nameof(PurchaseInvoice)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Purchase Order")]
        public CashRoundingStrategy PurchaseOrder
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.PurchaseOrders)); }
            set { SetObjectTypeStrategy(typeof(Purchase.PurchaseOrders), value, nameof(PurchaseOrder)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Good Received Note")]
        public CashRoundingStrategy GoodReceivedNote
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.GoodsReceivedNotes)); }
            set { SetObjectTypeStrategy(typeof(Purchase.GoodsReceivedNotes), value, nameof(GoodReceivedNote)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Purchase Requisition")]
        public CashRoundingStrategy PurchaseRequisition
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.PurchaseRequisitions)); }
            set { SetObjectTypeStrategy(typeof(Purchase.PurchaseRequisitions), value, nameof(PurchaseRequisition)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Purchase Return")]
        public CashRoundingStrategy PurchaseReturn
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.PurchaseReturns)); }
            set { SetObjectTypeStrategy(typeof(Purchase.PurchaseReturns), value, nameof(PurchaseReturn)); }
        }
        [NonPersistent]
        [ImmediatePostData]
        [XafDisplayName("Purchase Debit Note")]
        public CashRoundingStrategy PurchaseDebitNote
        {
            get { return GetObjectTypeStrategy(typeof(Purchase.PurchaseDN)); }
            set { SetObjectTypeStrategy(typeof(Purchase.PurchaseDN), value, nameof(PurchaseDebitNote)); }
        }
        /// <summary>
        /// Returns NoRounding when no row exists for the type. That result is cached too, so a row
        /// added outside this instance is not seen until the object reloads.
        /// </summary>
        CashRoundingStrategy GetObjectTypeStrategy(Type objectType)
        {
            // Value returned for a document class that has no row.
            CashRoundingStrategy strategy = CashRoundingStrategy.NoRounding;
            // Only the first read for each type touches the database. Later reads, including ones
            // that found no row, come from the cache.
            if (!cache.ContainsKey(objectType))
            {
                // QueryInTransaction also sees rows created or changed in this Session but not yet
                // committed, so a value set earlier in the same edit is found.
                var option = Session.QueryInTransaction<RoundingOptionData>().Where(o => o.ObjectType == objectType.FullName).FirstOrDefault();
                if (option != null)
                    strategy = option.RoundingStrategy;
                cache.Add(objectType, strategy);
            }
            return cache[objectType];
        }
        void SetObjectTypeStrategy(Type objectType, CashRoundingStrategy strategy, string propertyName)
        {
            // Uses the same transaction-aware lookup as the getter. Calling the setter twice for
            // one type before commit therefore updates the first new row instead of adding a
            // second row with the same key.
            var option = Session.QueryInTransaction<RoundingOptionData>().Where(o => o.ObjectType == objectType.FullName).FirstOrDefault();
            // With no row yet, a new RoundingOptionData is created in this object's Session, so it
            // is saved when that Session commits.
            if (option == null)
                option = new RoundingOptionData(Session)
                {
                    ObjectType = objectType.FullName,
                    RoundingStrategy = strategy,
                };
            else
                option.RoundingStrategy = strategy;
            // The indexer adds or replaces the entry, so the cache holds the new value even if the
            // type was never read.
            cache[objectType] = strategy;
            // Raised so ImmediatePostData editors and the appearance rules see the new value.
            RaisePropertyChangedEvent(propertyName);
        }
    }
    /// <summary>
    /// One row per document class, holding the class's full type name and its rounding strategy.
    /// </summary>
    public class RoundingOptionData : XPBaseObject
    {
        /// <summary>
        /// Queries without the in-transaction view, so only rows already in the database are seen.
        /// With no match, FirstOrDefault yields default(CashRoundingStrategy).
        /// </summary>
        public static CashRoundingStrategy GetRoundingStrategy(Session session, Type type)
        {
            var strategy = session.Query<RoundingOptionData>().Where(o => o.ObjectType == type.FullName).Select(o => o.RoundingStrategy).FirstOrDefault();
            return strategy;
        }
        public RoundingOptionData(Session session)
            : base(session)
        {
        }
        string _ObjectType;
        /// <summary>
        /// Key(false) makes ObjectType the primary key without auto-generation, so each type name
        /// has at most one row. Size(100) limits the stored name to 100 characters.
        /// </summary>
        [Key(false), Size(100)]
        public string ObjectType
        {
            get { return _ObjectType; }
            set { SetPropertyValue(nameof(ObjectType), ref _ObjectType, value); }
        }
        CashRoundingStrategy _RoundingStrategy;
        public CashRoundingStrategy RoundingStrategy
        {
            get { return _RoundingStrategy; }
            set { SetPropertyValue(nameof(RoundingStrategy), ref _RoundingStrategy, value); }
        }
    }

}
