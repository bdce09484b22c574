/*
 * Stores one persisted cash record through XPO. It links a shift, a cashier, a stock location and
 * a counter, and holds seven decimal amounts. Every setter goes through SetPropertyValue, so the
 * owning session sees each change before the record is saved. The class has no computing,
 * defaulting or validating logic, so whatever a caller assigns is what gets stored. Every property
 * is hidden from both the detail view and the list view.
 */
using System;
using DevExpress.Xpo;

using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.BO.Stock;
using PelriNo.Sys;
using PelriNo.ValidationRules;

using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;

using DevExpress.Utils;

using System.Xml.Serialization;


namespace BS.BO.POS
{
    /// <summary>
    /// One cash entry for a cashier on a shift, location and counter. Every member is NonCloneable,
    /// so a cloned entry starts with none of this entry's values.
    /// </summary>
    public class POSCashBalance : XPBaseObject
    {
        /// <summary>
        /// Binds the entry to the given session, which tracks its changes and later saves it; no
        /// parameterless constructor is declared here.
        /// </summary>
        public POSCashBalance(Session session)
            : base(session) { }

        private Int32 _fId;
        /// <summary>
        /// Key(true) lets XPO generate the Id. A new, unsaved entry reads 0.
        /// </summary>
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Int32 Id
        {
            get { return _fId; }
            // The string passed to SetPropertyValue names the property for change notification, so
            // it must stay equal to the property name if the property is renamed.
            set { SetPropertyValue<Int32>("Id", ref _fId, value); }
        }

        private DateTime _fPCBTime;
        /// <summary>
        /// Unset times stay at DateTime.MinValue.
        /// </summary>
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public DateTime PCBTime
        {
            get { return _fPCBTime; }
            // No default is assigned, so the time is whatever the caller sets, with its DateTime
            // kind kept as given.
            set { SetPropertyValue<DateTime>("PCBTime", ref _fPCBTime, value); }
        }

        /// <summary>
        /// Shift, cashier, location and counter are stored separately. Nothing here checks that
        /// they match the shift's own cashier, location and counter.
        /// </summary>
        private PosShift _fPosShift;
        /// <summary>
        /// No RuleRequiredField is applied here or on the other references, so a null shift,
        /// cashier, location or counter can be saved.
        /// </summary>
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public PosShift PosShift
        {
            get { return _fPosShift; }
            // Assigning a different shift does not update Cashier, Location or Counter on this
            // entry; each reference is set on its own.
            set { SetPropertyValue<PosShift>("PosShift", ref _fPosShift, value); }
        }

        private POSCashier _fCashier;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public POSCashier Cashier
        {
            get { return _fCashier; }
            // The cashier reference is stored on its own, even when PosShift is also set.
            set { SetPropertyValue<POSCashier>("Cashier", ref _fCashier, value); }
        }

        private StockLocations _fLocation;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public StockLocations Location
        {
            get { return _fLocation; }
            // Location takes a StockLocations object, the same type that PosShift uses for its
            // Location.
            set { SetPropertyValue<StockLocations>("Location", ref _fLocation, value); }
        }

        private POSCounter _fCounter;
        [NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public POSCounter Counter
        {
            get { return _fCounter; }
            set { SetPropertyValue<POSCounter>("Counter", ref _fCounter, value); }
        }

        /// <summary>
        /// Amounts are decimal, so cent values add without binary rounding.
        /// </summary>
        private decimal _fAddAmount;
        /// <summary>
        /// No validation attribute constrains any amount, so zero and negative values are accepted
        /// as assigned.
        /// </summary>
        [XafDisplayName("Added Amount"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal AddAmount
        {
            get { return _fAddAmount; }
            set { SetPropertyValue<decimal>("AddAmount", ref _fAddAmount, value); }
        }

        private decimal _fTakenAmount;
        [XafDisplayName("Taken Amount"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal TakenAmount
        {
            get { return _fTakenAmount; }
            // Taken, drop and paid-out amounts are stored as independent values; none of them
            // changes another amount when set.
            set { SetPropertyValue<decimal>("TakenAmount", ref _fTakenAmount, value); }
        }

        private decimal _fDropAmount;
        [XafDisplayName("Safe Drop Amount"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal DropAmount
        {
            get { return _fDropAmount; }
            set { SetPropertyValue<decimal>("DropAmount", ref _fDropAmount, value); }
        }

        private decimal _fPaidOutAmount;
        [XafDisplayName("Paid Out Amount"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal PaidOutAmount
        {
            get { return _fPaidOutAmount; }
            set { SetPropertyValue<decimal>("PaidOutAmount", ref _fPaidOutAmount, value); }
        }

        private decimal _fBFBalance;
        /// <summary>
        /// A new entry starts with a brought-forward balance of 0 unless a caller assigns one.
        /// </summary>
        [XafDisplayName("Balance Brought Forward"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal BFBalance
        {
            get { return _fBFBalance; }
            set { SetPropertyValue<decimal>("BFBalance", ref _fBFBalance, value); }
        }

        private decimal _fCashSalesAmount;
        [XafDisplayName("Cash Sales"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal CashSalesAmount
        {
            get { return _fCashSalesAmount; }
            // Cash sales are not read from the shift here; the value is only what is assigned.
            set { SetPropertyValue<decimal>("CashSalesAmount", ref _fCashSalesAmount, value); }
        }

        /// <summary>
        /// Stored exactly as assigned. It is not computed here from the brought-forward, sales,
        /// added, taken, drop or paid-out amounts.
        /// </summary>
        private decimal _fCashBalance;
        [XafDisplayName("Cash Balance"), NonCloneable, VisibleInDetailView(false), VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal CashBalance
        {
            get { return _fCashBalance; }
            // Setting CashBalance raises a change only for CashBalance. For example, assigning 100
            // to BFBalance and 50 to CashSalesAmount leaves CashBalance at its previous value
            // until it is set directly.
            set { SetPropertyValue<decimal>("CashBalance", ref _fCashBalance, value); }
        }
 
    }
}
