/*
 * A stored link recording how much of one creditor deposit an AP payment takes, in both document
 * and local amounts. CreditorDepositInquiry sums DepositAmount per deposit across links whose
 * payment is not cancelled. It finds a payment's links through APPayment.
 */
using System;

using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using PelriNo.Attributes;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
	[ManagerPermissions("Navigate;Read")]
    public class CreditorDepositLink : XPBaseObject
    {
        public CreditorDepositLink(Session session) : base(session)
        {
        }

		private Guid _Id;

        /// <summary>
        /// Key(true) has XPO generate the Guid when the object is saved.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        private CreditorDeposits _Deposit;

        [Persistent("DepositId")]
        public CreditorDeposits Deposit
        {
            get { return _Deposit; }
            set { SetPropertyValue(nameof(Deposit), ref _Deposit, value); }
        }

        private APPayment _APPayment;

        /// <summary>
        /// CreditorDepositInquiry treats a null APPayment as a link not yet attached, and excludes
        /// such links from the saved totals.
        /// </summary>
        [Persistent("APPaymentId")]
        public APPayment APPayment
        {
            get { return _APPayment; }
            set { SetPropertyValue(nameof(APPayment), ref _APPayment, value); }
        }

        private decimal _DepositAmount;

        public decimal DepositAmount
        {
            get { return _DepositAmount; }
            set { SetPropertyValue(nameof(DepositAmount), ref _DepositAmount, value); }
        }

        private decimal _DepositAmountLocal;

        public decimal DepositAmountLocal
        {
            get { return _DepositAmountLocal; }
            set { SetPropertyValue(nameof(DepositAmountLocal), ref _DepositAmountLocal, value); }
        }
    }
}
