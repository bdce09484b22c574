/*
 * Stores one commission rate row belonging to a StockCommissionGroups record. Each row pairs a
 * Rate with a PaymentWithin value and carries a Pos for ordering. On import, existing rows are
 * matched by group code, PaymentWithin and Rate together.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Sys.Interfaces;
using System.Security.AccessControl;

namespace PelriNo.BO.Stock
{
    [MasterMember("CommissionGroup")]
    [ImportCompoundKey("CommissionGroup.GroupCode,PaymentWithin,Rate")]
    public class StockCommissionRate : XPLiteObject, IPosition
    {
        private int fId;
        private int fPos;

        public StockCommissionRate(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }


        /// <summary>
        /// Stored through XPO's internal property storage and persisted as CommissionGroupId.
        /// MasterMember names this as the link to the owning group.
        /// </summary>
        [Association("CommissionRateReferencesCommissionGroups"), DevExpress.Xpo.Persistent("CommissionGroupId"), VisibleInDetailView(false), VisibleInListView(false)]
        public StockCommissionGroups CommissionGroup { get => GetPropertyValue<StockCommissionGroups>(nameof(CommissionGroup)); set => SetPropertyValue(nameof(CommissionGroup), value); }

        [DevExpress.Xpo.Persistent("PaymentWithin"), VisibleInDetailView(false)]
        public int PaymentWithin { get => GetPropertyValue<int>(nameof(PaymentWithin)); set => SetPropertyValue(nameof(PaymentWithin), value); }

        /// <summary>
        /// The property is called Rate, but its database column is named CommissionRate.
        /// </summary>
        [DevExpress.Xpo.Persistent("CommissionRate"), VisibleInDetailView(false)]
        public decimal Rate { get => GetPropertyValue<decimal>(nameof(Rate)); set => SetPropertyValue(nameof(Rate), value); }

        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Ordering position of the row within its group, exposed through IPosition.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue(nameof(Pos), ref fPos, value);
            }
        }
    }
}
