/*
 * Holds one persisted point-of-sale payment: a read-only Total, an optional discount and a
 * rounding switch that together yield NetTotal, and the tendered Cash and Other amounts from which
 * Change is derived. OnChanged is the hub. Picking a DiscountItem copies its discount text into
 * Discount, and any change to the discount or rounding recomputes NetTotal. Every property change
 * re-announces Change so bound views refresh it. The tender split is kept as POSPaymentDetails
 * children, and the record is tied to a PosShift and stamped with a time on each save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.XtraPrinting;
using DevExpress.ExpressApp.Reports;
using Xpand.Persistent.Base.General;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Helpers;
using PelriNo.Sys.Interfaces;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.BO.GL;


namespace BS.BO.POS
{
    [DeferredDeletion(false)]
          
    public class POSPayment : BaseObject
    {
        public POSPayment(Session session) : base(session) { }

        decimal _Total;
        [ModelDefault("AllowEdit","false")]

        public decimal Total
        {
            get { return _Total; }
            set { SetPropertyValue("Total", ref _Total, value); }
        }

        decimal _Adjustment;
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Rounding")]

        public decimal Adjustment
        {
            // The getter ignores the stored field and always reports the rounding difference. For
            // example, NetTotal 89.95 against Total 100 less DiscountAmount 10 gives 89.95 - 90 =
            // -0.05; with rounding off it is 0.
            get { return NetTotal-(Total-DiscountAmount); }
            set { SetPropertyValue("Adjustment", ref _Adjustment, value); }
        }

        decimal _NetTotal;
        [ModelDefault("AllowEdit", "false")]
        [ImmediatePostData]
        public decimal NetTotal
        {
            get { return _NetTotal; }
            set { SetPropertyValue("NetTotal", ref _NetTotal, value); }
        }

        DiscountItems _DiscountItem;
        [ImmediatePostData]
        [XafDisplayName("Discount [F3]")]
        public DiscountItems DiscountItem
        {
            get { return _DiscountItem; }
            set { SetPropertyValue("DiscountItem", ref _DiscountItem, value); }
        }

        string _Discount;
        [ImmediatePostData]
        [Appearance("Discount", FontStyle = System.Drawing.FontStyle.Bold)]
        public string Discount
        {
            get { return _Discount; }
            set { SetPropertyValue("Discount", ref _Discount, value); }
        }

        decimal _DiscountAmount;
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public decimal DiscountAmount
        {
            // Recomputed from the Discount text and Total on every read and written back to the
            // field, so the stored value follows the last read; an empty or null Discount yields
            // zero.
            get  { return _DiscountAmount =  String.IsNullOrEmpty(this.Discount) ?
            decimal.Zero : DiscountHelper.GetDiscountAmount(this.Total, this.Discount, PelriNo.Common.DiscountMethod.ByValueAndPercentage); }
            set { SetPropertyValue("DiscountAmount", ref _DiscountAmount, value); }
        }

        decimal _Cash;
        [ImmediatePostData]
        public decimal Cash
        {
            get { return _Cash; }
            set { SetPropertyValue("Cash", ref _Cash, value); }
        }

        decimal _Other;
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Other [F2]")]
        [Appearance("Other", FontStyle = System.Drawing.FontStyle.Bold)]

        public decimal Other
        {
            get { return _Other; }
            set { SetPropertyValue("Other", ref _Other, value); }
        }

        decimal _Change;
        [ModelDefault("AllowEdit", "false")]
        [Appearance("Change", BackColor = "PINK", Criteria = "Change < 0")]

        public decimal Change
        {
            // Also derived on each read from the backing fields. For example, Cash 100 plus Other
            // 0 against NetTotal 89.95 gives 10.05. A negative result means underpayment and turns
            // the field pink through the Appearance rule above.
            get { return _Change=_Cash+_Other - _NetTotal; }
            set { SetPropertyValue("Change", ref _Change, value); }
        }

        bool _IsRounding;
        [ImmediatePostData]
        [XafDisplayName("Rounding")]

        public bool IsRounding
        {
            get { return _IsRounding; }
            set { SetPropertyValue("IsRounding", ref _IsRounding, value); }
        }

        /// <summary>
        /// Aggregated, so the detail rows are owned by this payment and deleted with it.
        /// </summary>
        [Association("POSPayment-POSPaymentDetails")]
        [Aggregated]

        public XPCollection<POSPaymentDetails> POSPaymentDetailsCollection
        {
            get
            {
                return GetCollection<POSPaymentDetails>("POSPaymentDetailsCollection");
            }
        }

        DateTime _fCreatedDateTime;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]

        public DateTime CreatedDateTime
        {
            get => _fCreatedDateTime;
            set => SetPropertyValue(nameof(CreatedDateTime), ref _fCreatedDateTime, value);
        }


        PosShift _fPosShift;

        [Browsable(false)]
        public PosShift PosShift
        {
            get => _fPosShift;
            set => SetPropertyValue(nameof(PosShift), ref _fPosShift, value);
        }

        #region Events
        /// <summary>
        /// Keeps NetTotal equal to Total minus DiscountAmount, passed through FrontEndRounding when
        /// IsRounding is set. Assigning Discount in the first branch can fire this method again for
        /// Discount, so NetTotal may be computed there and once more after it returns.
        /// </summary>
        protected override void OnChanged(String propertyName, Object oldValue, Object newValue)
        {
            if (propertyName == nameof(DiscountItem))
            {
                // A cleared DiscountItem clears Discount, which makes DiscountAmount zero.
                Discount = DiscountItem == null ? null : DiscountItem.SalesDiscount;
                this.NetTotal = IsRounding ? AdjustmentHelper.FrontEndRounding(this.Total - this.DiscountAmount)
                    : (this.Total - this.DiscountAmount);
            }

            else if (propertyName == nameof(IsRounding) || propertyName == nameof(Discount))
                this.NetTotal = IsRounding ? AdjustmentHelper.FrontEndRounding(this.Total - this.DiscountAmount)
                    : (this.Total - this.DiscountAmount);

            // Raised for every property, because Change is computed on read and nothing else
            // announces it when Cash, Other or NetTotal move.
            RaisePropertyChangedEvent(nameof(Change));
            base.OnChanged(propertyName, oldValue, newValue);
        }

        protected override void OnSaving()
        {
            // Written to the field directly, so the time is refreshed on every save, not only the
            // first, and no change notification is raised for it.
            _fCreatedDateTime = DateTime.Now;
            base.OnSaving();
        }
        #endregion
    }
}
