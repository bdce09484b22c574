/*
 * A stored link row that ties a deposit to the sales order and the delivery order it is applied
 * against. It records the amount twice, as a plain amount and as a local amount. Each reference is
 * saved under a fixed column name, and the row has its own Guid key rather than a key built from
 * the documents it joins.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using Xpand.Persistent.Base.General;

namespace PelriNo.BO.Sales
{
    #region Classes

    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    public class SalesDepositLink : XPBaseObject
    {
        #region CTOR

        public SalesDepositLink(Session session) : base(session)
        {
        }

        #endregion CTOR

        #region Properties...
        /// <summary>
        /// Key(true) makes XPO generate this Guid when the object is first saved, so callers need
        /// not set it.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        /// <summary>
        /// The column names are fixed here, so renaming these properties does not rename the stored
        /// DepositId, SalesOrderId or DeliveryOrderId columns.
        /// </summary>
        [Persistent("DepositId")]
        public Deposits Deposit
        {
            get => _Deposit;
            set => SetPropertyValue(nameof(Deposit), ref _Deposit, value);
        }

        [Persistent("SalesOrderId")]
        public SalesOrders SalesOrder
        {
            get => _SalesOrder;
            set => SetPropertyValue(nameof(SalesOrder), ref _SalesOrder, value);
        }

        [Persistent("DeliveryOrderId")]
        public DeliveryOrders DeliveryOrder
        {
            get => _DeliveryOrder;
            set => SetPropertyValue(nameof(DeliveryOrder), ref _DeliveryOrder, value);
        }

        public decimal DepositAmount
        {
            get => _DepositAmount;
            set => SetPropertyValue(nameof(DepositAmount), ref _DepositAmount, value);
        }

        /// <summary>
        /// This is stored separately from DepositAmount, and nothing in this class converts one
        /// into the other, so callers must set both values.
        /// </summary>
        public decimal DepositAmountLocal
        {
            get => _DepositAmountLocal;
            set => SetPropertyValue(nameof(DepositAmountLocal), ref _DepositAmountLocal, value);
        }

        #endregion Properties...

        #region Fields...
        private decimal _DepositAmount;
        private decimal _DepositAmountLocal;
        private DeliveryOrders _DeliveryOrder;
        private SalesOrders _SalesOrder;
        private Deposits _Deposit;

        private Guid _Id;

        #endregion Fields...
    }

    #endregion Classes
}
