/*
 * Stores company details for payments and receipts (name, registration numbers, address, phone) as
 * an XPO object keyed by a generated Guid, and manages which record is the default. When a record
 * flagged as default is saved, OnSaving unflags every other default record the session's query
 * returns, so only the record just saved stays flagged. GetDefaultPaymentInfo then reads back a
 * flagged record for callers that need it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;

namespace PelriNo.BO.GL
{
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.Accounts)]
    [NavigationItem("GL")]
    [RuleObjectNotInUseAttribute]
    [System.ComponentModel.DisplayName("Payment/Receipt Info")]
    [ImageName("BO_Contact")]
    [FriendlyKeyProperty(nameof(Description))]
    public class PaymentReceiptInfo : XPBaseObject, INotifyMessage
    {
        private Guid fId;
        private string fDescription;
        private string fRegistrationNo;
        private string fGSTRegNo;
        private string fAddress;
        private string fPhoneNo;
        private bool fIsDefault;
        public PaymentReceiptInfo(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Returns the first record with IsDefault set, or null when none is flagged; the query has
        /// no ordering, so if several are flagged, which one is returned is not fixed.
        /// </summary>
        public static PaymentReceiptInfo GetDefaultPaymentInfo(Session session)
        {
            var paymentInfo= new
                    XPQuery<PaymentReceiptInfo>(session).Where(o => o.IsDefault == true)
                    .FirstOrDefault();
            return paymentInfo;
        }
        protected override void OnSaving()
        {
            // Only a record being saved as default clears the others; saving one with IsDefault
            // false leaves existing defaults alone, so ending up with no default is possible.
            if (IsDefault)
            {
                // ToArray copies the matches before the loop changes IsDefault on them, so the
                // loop does not enumerate a query whose filter it is altering.
                foreach (PaymentReceiptInfo pInfo in
                    new XPQuery<PaymentReceiptInfo>(Session).Where(o => o.IsDefault).ToArray())
                {

                    // The reference check skips this record, which can itself be among the
                    // matches.
                    if (pInfo != this) pInfo.IsDefault = false;
                }
            }
            base.OnSaving();
        }
        /// <summary>
        /// With Key(true), XPO generates the Guid itself when the record is first saved.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        [RuleRequiredField]
        [DevExpress.Xpo.DisplayName("Company Name")]
        [Size(250)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }

        [Size(20)]

        public string RegistrationNo
        {
            get { return fRegistrationNo; }
            set { SetPropertyValue(nameof(RegistrationNo), ref fRegistrationNo, value); }
        }

        [Size(20)]

        public string GSTRegNo
        {
            get { return fGSTRegNo; }
            set { SetPropertyValue(nameof(GSTRegNo), ref fGSTRegNo, value); }
        }
        [Size(-1)]
        public string Address
        {
            get { return fAddress; }
            set { SetPropertyValue(nameof(Address), ref fAddress, value); }
        }
        [Size(25)]
        public string PhoneNo
        {
            get { return fPhoneNo; }
            set { SetPropertyValue(nameof(PhoneNo), ref fPhoneNo, value); }
        }

        [XafDisplayName("Default")]
        public bool IsDefault
        {
            get { return fIsDefault; }
            set { SetPropertyValue(nameof(IsDefault), ref fIsDefault, value); }
        }

        /// <summary>
        /// Message is not stored; it is hidden in both views and styled red and bold for
        /// INotifyMessage text.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
    }
}
