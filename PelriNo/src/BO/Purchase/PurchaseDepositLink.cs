/*
 * Persists a deposit applied to a purchase document. It links an AP deposit to a purchase order or
 * a goods received note, with the amount in both document and local currency. Values are kept in
 * XPO's internal property storage instead of backing fields, read and written by property name.
 */
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.Sys.Security;
using System;
using PelriNo.BO.AP;

namespace PelriNo.BO.Purchase
{
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    public class PurchaseDepositLink : XPBaseObject
    {
        public PurchaseDepositLink(Session session) : base(session) { }

        /// <summary>
        /// Key(true) makes XPO generate this Guid key automatically when the record is created.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue<Guid>("Id", value); }
        }

        /// <summary>
        /// Persistent sets the database column name, so the column is DepositId while the property
        /// is named Deposit.
        /// </summary>
        [Persistent("DepositId")]
        public APDeposits Deposit
        {
            get { return GetPropertyValue<APDeposits>("Deposit"); }
            set { SetPropertyValue<APDeposits>("Deposit", value); }
        }

        [Persistent("PurchaseOrderId")]
        public PurchaseOrders PurchaseOrder
        {
            get { return GetPropertyValue<PurchaseOrders>("PurchaseOrder"); }
            set { SetPropertyValue<PurchaseOrders>("PurchaseOrder", value); }
        }

        [Persistent("GoodsReceivedNoteId")]
        public GoodsReceivedNotes GoodsReceivedNote
        {
            get { return GetPropertyValue<GoodsReceivedNotes>("GoodsReceivedNote"); }
            set { SetPropertyValue<GoodsReceivedNotes>("GoodsReceivedNote", value); }
        }

        public decimal DepositAmount
        {
            // The string passed to GetPropertyValue and SetPropertyValue must equal the property
            // name, because XPO stores the value under that name.
            get { return GetPropertyValue<decimal>("DepositAmount"); }
            set { SetPropertyValue<decimal>("DepositAmount", value); }
        }

        /// <summary>
        /// Stored separately from DepositAmount; nothing in this class derives one from the other.
        /// </summary>
        public decimal DepositAmountLocal
        {
            get { return GetPropertyValue<decimal>("DepositAmountLocal"); }
            set { SetPropertyValue<decimal>("DepositAmountLocal", value); }
        }
    }
}
