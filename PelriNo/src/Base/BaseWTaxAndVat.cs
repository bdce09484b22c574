/*
 * Two parallel abstract XPO base classes, each holding one positioned payment line together with a
 * WVat or WTax amount and its local counterpart. They differ only in the names of those two amount
 * properties. Each new object gets a fresh Guid key in AfterConstruction and stores Payment in a
 * column named Amount, which is required. The amount fields are read-only in views. PaymentOwner
 * and MatchedData link the line to its IPayment and IMatchedData in memory only, so callers must
 * set them after creating or loading a row.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.DomainLogics;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using System;
using System.ComponentModel;

namespace PelriNo.Base
{
    /// <summary>
    /// The class gets no table of its own; the persistent properties declared here are stored in
    /// each descendant's table.
    /// </summary>
    [NonPersistent]
    public abstract class MatchedDataByWVat : XPBaseObject, IPosition
    {
        public MatchedDataByWVat(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // Assigned when the object is created, so a new row already has its key before it is
            // first saved.
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<System.Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }
        #region IPosition Members

        [VisibleInListView(false)]
        public int Pos
        {
            get { return GetPropertyValue<int>(nameof(Pos)); }
            set { SetPropertyValue(nameof(Pos), value); }
        }

        #endregion
        /// <summary>
        /// Criteria and code use the name Payment; only the database column is called Amount.
        /// </summary>
        [Persistent("Amount"), RuleRequiredField()]
        public decimal Payment
        {
            get { return GetPropertyValue<decimal>(nameof(Payment)); }
            set { SetPropertyValue(nameof(Payment), value); }
        }

        /// <summary>
        /// AllowEdit false locks only the view editor; code can still assign the value.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        public decimal WVatAmount
        {
            get { return GetPropertyValue<decimal>(nameof(WVatAmount)); }
            set { SetPropertyValue(nameof(WVatAmount), value); }
        }


        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        public decimal WVatAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(WVatAmountLocal)); }
            set { SetPropertyValue(nameof(WVatAmountLocal), value); }
        }
        /// <summary>
        /// Not stored: the value lives only on this in-memory instance, so a row loaded from the
        /// database has null here until a caller sets it.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public IPayment PaymentOwner
        {
            get { return GetPropertyValue<IPayment>(nameof(PaymentOwner)); }
            set { SetPropertyValue(nameof(PaymentOwner), value); }
        }
        [NonPersistent, Browsable(false)]
        public IMatchedData MatchedData { get => GetPropertyValue<IMatchedData>(nameof(MatchedData)); set => SetPropertyValue(nameof(MatchedData), value); }
    }

    /// <summary>
    /// Mirrors MatchedDataByWVat member for member, with WTaxAmount and WTaxAmountLocal in place of
    /// the WVat amounts.
    /// </summary>
    [NonPersistent]
    public abstract class MatchedDataByWTax : XPBaseObject, IPosition
    {
        public MatchedDataByWTax(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // As in MatchedDataByWVat, the key exists from creation rather than from first save.
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }
        [Key(true), VisibleInListView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<System.Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }
        #region IPosition Members

        [VisibleInListView(false)]
        public int Pos
        {
            get { return GetPropertyValue<int>(nameof(Pos)); }
            set { SetPropertyValue(nameof(Pos), value); }
        }

        #endregion
        [Persistent("Amount"), RuleRequiredField()]
        public decimal Payment
        {
            get { return GetPropertyValue<decimal>(nameof(Payment)); }
            set { SetPropertyValue(nameof(Payment), value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public decimal WTaxAmount
        {
            get { return GetPropertyValue<decimal>(nameof(WTaxAmount)); }
            set { SetPropertyValue(nameof(WTaxAmount), value); }
        }


        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        public decimal WTaxAmountLocal
        {
            get { return GetPropertyValue<decimal>(nameof(WTaxAmountLocal)); }
            set { SetPropertyValue(nameof(WTaxAmountLocal), value); }
        }
        [NonPersistent, Browsable(false)]
        public IPayment PaymentOwner
        {
            get { return GetPropertyValue<IPayment>(nameof(PaymentOwner)); }
            set { SetPropertyValue(nameof(PaymentOwner), value); }
        }

        [NonPersistent, Browsable(false)]
        public IMatchedData MatchedData { get => GetPropertyValue<IMatchedData>(nameof(MatchedData)); set => SetPropertyValue(nameof(MatchedData), value); }
    }
}
