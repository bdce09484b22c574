using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using PelriNo.Sys;
using PelriNo.BO.GL;
using PelriNo.ValidationRules;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;


namespace BS.BO.POS
{
	[SysaVelModule(ModuleValue.RetailPOS)]
	[NavigationItem("POS"), DisplayName("POS Cashier"), ImageName("BO_SalesPerson")]
	[DefaultProperty("CashierCode"), FriendlyKeyProperty("CashierCode")]
	public class POSCashier : XPBaseObject
	{
		public POSCashier(Session session) : base(session) { }

		protected override void OnSaving()
		{
			// An empty DPassword skips encryption and leaves whatever Password already holds.
			if (!String.IsNullOrEmpty(DPassword))
			{
				Password = SYSAVEL.ERP.Sys.Security.RijndaelCryptography.Encrypt(DPassword);
			}

			base.OnSaving();
		}

		protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);

			// Until the next save, Password holds the entered plain text. A null or empty new value
			// leaves Password as it was.
			if (propertyName == "DPassword")
			{
				if (oldValue != newValue && !String.IsNullOrEmpty((string)newValue))
				{
					this.Password = newValue.ToString();
				}
			}
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			// Assigns the backing field directly so the decrypted value does not pass through
			// OnChanged, which would copy it into Password.
			if (this.Password != null)
				fDPassword = SYSAVEL.ERP.Sys.Security.RijndaelCryptography.Decrypt(this.Password);
		}

		private int fId;
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
		public int Id
		{
			get { return fId; }
			set { SetPropertyValue("Id", ref fId, value); }
		}

		private String fCashierCode;
		/// <summary>
		/// Uniqueness of CashierCode is checked only in the Save context.
		/// </summary>
		[Size(20), RuleRequiredField, RuleUniqueValue(DefaultContexts.Save)]
		public String CashierCode
		{
			get { return fCashierCode; }
			set { SetPropertyValue("CashierCode", ref fCashierCode, value); }
		}

		private String fName;
        [RuleRequiredField]
        public String Name
		{
			get { return fName; }
			set { SetPropertyValue("Name", ref fName, value); }
		}

		private String fDPassword;
        /// <summary>
        /// Never stored; only Password reaches the database.
        /// </summary>
        [NonPersistent, VisibleInListView(false)]
		public String DPassword
		{
			get { return fDPassword; }
			set { SetPropertyValue("DPassword", ref fDPassword, value); }
		}

		private String fPassword;
        [VisibleInListView(false), VisibleInDetailView(false)]
		public String Password
		{
			get { return fPassword; }
			set { SetPropertyValue("Password", ref fPassword, value); }
		}
	}
}
