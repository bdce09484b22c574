/*
 * Persists one tender line of a POSPayment: the preset used, the amount, card details and an
 * optional bank charge. It is the stored counterpart of POSPaymentDetailItem. SetDetail and
 * ClearDetail copy that editing line's values in or blank them out, while the item's own SetDetail
 * copies the other way.
 */
using System;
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
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Helpers;
using PelriNo.Sys.Interfaces;
using PelriNo.Interfaces;
using PelriNo.BO.GL;

namespace BS.BO.POS
{
    [DeferredDeletion(false)]
    [ModelDefault("HideToolbar", "True"), DefaultListViewOptions(true, NewItemRowPosition.Bottom)]
    [TableId(TableType.CashSales)]

    public class POSPaymentDetails : BaseObject, IPosition
    {
        public POSPaymentDetails(Session session) : base(session) { }

        POSPayment _POSPayment;
        /// <summary>
        /// Other end of the aggregated POSPaymentDetailsCollection, so the payment owns this row.
        /// </summary>
        [Association("POSPayment-POSPaymentDetails")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public POSPayment POSPayment
        {
            get { return _POSPayment; }
            set { SetPropertyValue("POSPayment", ref _POSPayment, value); }
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Assigns a fresh Guid key at creation, so the row has its identity before it is first
            // saved.
            Session.SetKeyValue(this, Guid.NewGuid());
        }

        POSAccountPreset _POSAccountPreset;
        [ModelDefault("AllowEdit", "false")]

        public POSAccountPreset POSAccountPreset
        {
            get { return _POSAccountPreset; }
            set { SetPropertyValue("POSAccountPreset", ref _POSAccountPreset, value); }
        }

        decimal _Amount;

        public decimal Amount
        {
            get { return _Amount; }
            set { SetPropertyValue("Amount", ref _Amount, value); }
        }

        string _Number;

        public string Number
        {
            get { return _Number; }
            set { SetPropertyValue("Number", ref _Number, value); }
        }

        string _HolderName;

        public string HolderName
        {
            get { return _HolderName; }
            set { SetPropertyValue("HolderName", ref _HolderName, value); }
        }

        string _ExpiryDate;

        public string ExpiryDate
        {
            get { return _ExpiryDate; }
            set { SetPropertyValue("ExpiryDate", ref _ExpiryDate, value); }
        }

        string _Authorisation;

        public string Authorisation
        {
            get { return _Authorisation; }
            set { SetPropertyValue("Authorisation", ref _Authorisation, value); }
        }

        int _Pos;
        [ModelDefault("AllowEdit", "False")]
        public int Pos
        {
            get { return _Pos; }
            set { SetPropertyValue("Pos", ref _Pos, value); }
        }

        BankCharges _BankCharges;

        public BankCharges BankCharges
        {
            get { return _BankCharges; }
            set { SetPropertyValue<BankCharges>("BankCharges", ref _BankCharges, value); }
        }





        /// <summary>
        /// Copies every field from the editing line through the setters, so each change is tracked;
        /// the BankCharges object is shared, not duplicated.
        /// </summary>
        public void SetDetail(POSPaymentDetailItem item)
        {
            this.POSAccountPreset = item.POSAccountPreset;
            this.Amount = item.Amount;
            this.Number = item.Number;
            this.HolderName = item.HolderName;
            this.ExpiryDate = item.ExpiryDate;
            this.Authorisation = item.Authorisation;
            this.Pos = item.Pos;
            BankCharges = item.BankCharges;
        }

        /// <summary>
        /// Keeps the preset and Pos so the row still identifies its tender type, but zeroes Amount
        /// and nulls the card fields and bank charge.
        /// </summary>
        public void ClearDetail(POSPaymentDetailItem item)
        {
            this.POSAccountPreset = item.POSAccountPreset;
            this.Amount = decimal.Zero;
            this.Number = null;
            this.HolderName = null;
            this.ExpiryDate = null;
            this.Authorisation = null;
            this.Pos = item.Pos; 
            BankCharges = null;
        }
    }
}
