/*
 * Stores one delivery address row per customer, tied to its customer through the
 * Debtors-DeliveryAddresses association, with every field read and written through XPO's
 * GetPropertyValue and SetPropertyValue so the session tracks each change. A new row gets a fresh
 * Guid key in AfterConstruction. The IsDefault setter is the only member that calls back into the
 * owning customer, which keeps that customer's default address in step as addresses are edited.
 * DOAddressLogic reads these fields by the same names when it fills a document.
 */
using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;

namespace PelriNo.BO.Inventory
{
    /// <summary>
    /// A customer's delivery address. The one marked IsDefault is copied to a sales document's
    /// delivery fields when the customer is chosen (see DOAddressLogic).
    /// </summary>
    public class DeliveryAddresses : XPBaseObject
    {
        public DeliveryAddresses(Session session) : base(session) { }

        /// <summary>
        /// AfterConstruction runs for objects created in code, not for rows loaded from the
        /// database, so only a new address gets a fresh Guid here and a stored address keeps its
        /// key.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }

        /// <summary>
        /// The association name must match the one on the Debtors side, or XPO cannot pair the two
        /// ends of the relation.
        /// </summary>
        [Association("Debtors-DeliveryAddresses")]
        public Debtors Debtor
        {
            get { return GetPropertyValue<Debtors>(nameof(Debtor)); }
            set { SetPropertyValue(nameof(Debtor), value); }
        }

        /// <summary>
        /// Setting an address as default clears the flag on the customer's other addresses.
        /// </summary>
        public bool IsDefault
        {
            get { return GetPropertyValue<bool>(nameof(IsDefault)); }
            set
            {
                // The transition is taken before the value is stored, because afterwards IsDefault
                // already equals value. For example, false to true gives true, true to true gives
                // false so a repeated set does not notify the customer again, and clearing the
                // flag never notifies it.
                bool isNewDefault = value && !IsDefault;
                SetPropertyValue(nameof(IsDefault), value);
                // IsLoading is true while XPO restores stored values, so loading a saved default
                // is not treated as a change. An address with no Debtor yet notifies no one, so
                // Debtor must be set before IsDefault for the customer to hear of it.
                if (isNewDefault && !IsLoading && Debtor != null)
                    Debtor.UpdateDefaultDOAddress(this);
            }
        }

        public string BranchCode
        {
            get { return GetPropertyValue<string>(nameof(BranchCode)); }
            set { SetPropertyValue(nameof(BranchCode), value); }
        }

        public string BranchName
        {
            get { return GetPropertyValue<string>(nameof(BranchName)); }
            set { SetPropertyValue(nameof(BranchName), value); }
        }

        public string RegistationNo
        {
            get { return GetPropertyValue<string>(nameof(RegistationNo)); }
            set { SetPropertyValue(nameof(RegistationNo), value); }
        }

        public string GSTRegNo
        {
            get { return GetPropertyValue<string>(nameof(GSTRegNo)); }
            set { SetPropertyValue(nameof(GSTRegNo), value); }
        }

        /// <summary>
        /// Area holds a reference to an Areas object rather than text, and DOAddressLogic copies
        /// that reference as it is.
        /// </summary>
        public Areas Area
        {
            get { return GetPropertyValue<Areas>(nameof(Area)); }
            set { SetPropertyValue(nameof(Area), value); }
        }

        public string Address1
        {
            get { return GetPropertyValue<string>(nameof(Address1)); }
            set { SetPropertyValue(nameof(Address1), value); }
        }

        public string Address2
        {
            get { return GetPropertyValue<string>(nameof(Address2)); }
            set { SetPropertyValue(nameof(Address2), value); }
        }

        public string Address3
        {
            get { return GetPropertyValue<string>(nameof(Address3)); }
            set { SetPropertyValue(nameof(Address3), value); }
        }

        public string Address4
        {
            get { return GetPropertyValue<string>(nameof(Address4)); }
            set { SetPropertyValue(nameof(Address4), value); }
        }

        public string Contact
        {
            get { return GetPropertyValue<string>(nameof(Contact)); }
            set { SetPropertyValue(nameof(Contact), value); }
        }

        public string Phone
        {
            get { return GetPropertyValue<string>(nameof(Phone)); }
            set { SetPropertyValue(nameof(Phone), value); }
        }

        public string Phone2
        {
            get { return GetPropertyValue<string>(nameof(Phone2)); }
            set { SetPropertyValue(nameof(Phone2), value); }
        }

        public string Fax
        {
            get { return GetPropertyValue<string>(nameof(Fax)); }
            set { SetPropertyValue(nameof(Fax), value); }
        }

        public string Email
        {
            get { return GetPropertyValue<string>(nameof(Email)); }
            set { SetPropertyValue(nameof(Email), value); }
        }

        public string Remark
        {
            get { return GetPropertyValue<string>(nameof(Remark)); }
            set { SetPropertyValue(nameof(Remark), value); }
        }
    }
}
