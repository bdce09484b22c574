/*
 * Stores SMTP settings: server, port, SSL flag, sender and login. New records get a key and
 * defaults. The password is typed into the non-persistent Password property and kept in the
 * StoredPassword column. OnSaving passes a non-empty Password through RijndaelCryptography.Encrypt
 * into StoredPassword, and OnLoaded passes StoredPassword through Decrypt back into Password.
 * Toggling the SSL flag resets the port to the matching default.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using SYSAVEL.ERP.Sys.Security;
using PelriNo.Sys;
using System;

namespace PelriNo.BO.BillingApprovalControl
{
    [SysaVelModuleV2((ModuleValue2.Sales)) ]
    [AutoCreatableObject]
    public class BillingApprovalEmailSettings : XPBaseObject
    {
        public BillingApprovalEmailSettings(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            // Setting IsSSLEnabled to true here already fires OnChanged, which sets port 465, and
            // the next line writes the same value again.
            Id = Guid.NewGuid();
            SenderEmail = "system@mailer.example";
            SenderName = "SYSAVEL Notification";
            IsSSLEnabled = true;
            SMTPPort = 465;
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Key(true)]
        public Guid Id
        {
            get => GetPropertyValue<Guid>(nameof(Id));
            set => SetPropertyValue(nameof(Id), value);
        }
        [XafDisplayName("SMTP Server")]
        [ToolTip("Example: smtp.gmail.com")]
        [RuleRequiredField(DefaultContexts.Save)]
        public string SMTPServer
        {
            get => GetPropertyValue<string>(nameof(SMTPServer));
            set => SetPropertyValue(nameof(SMTPServer), value);
        }

        [RuleRequiredField(DefaultContexts.Save)]
        [XafDisplayName("SMTP Port")]
        [ToolTip("Common Smtp ports are 25, 465, 587")]
        public int SMTPPort
        {
            get => GetPropertyValue<int>(nameof(SMTPPort));
            set => SetPropertyValue(nameof(SMTPPort), value);
        }

        [RuleRequiredField(DefaultContexts.Save)]
        [XafDisplayName("This server requires an encrypted connection (SSL)")]
        [ImmediatePostData]
        public bool IsSSLEnabled
        {
            get => GetPropertyValue<bool>(nameof(IsSSLEnabled));
            set => SetPropertyValue(nameof(IsSSLEnabled), value);
        }

        public string SenderEmail
        {
            get => GetPropertyValue<string>(nameof(SenderEmail));
            set => SetPropertyValue(nameof(SenderEmail), value);
        }

        public string SenderName
        {
            get => GetPropertyValue<string>(nameof(SenderName));
            set => SetPropertyValue(nameof(SenderName), value);
        }

        [VisibleInListView(false)]
        [ToolTip("Your login email address")]
        [VisibleInLookupListView(false)]
        [XafDisplayName("Username")]
        public string Username
        {
            get => GetPropertyValue<string>(nameof(Username));
            set => SetPropertyValue(nameof(Username), value);
        }

        /// <summary>
        /// The typed text lives only in memory; only StoredPassword reaches the database.
        /// </summary>
        [XafDisplayName("Password")]
        [ToolTip("Your email login password")]
        [ModelDefault("IsPassword", "true")]
        [NonPersistent]
        public string Password
        {
            get => GetPropertyValue<string>(nameof(Password));
            set => SetPropertyValue(nameof(Password), value);
        }

        [Persistent("StoredPassword")]
        protected string StoredPassword
        {
            get => GetPropertyValue<string>(nameof(StoredPassword));
            set => SetPropertyValue(nameof(StoredPassword), value);
        }

        protected override void OnSaving()
        {
            // An empty Password leaves StoredPassword as it was, so saving with the field blank
            // keeps the previously stored value.
            if (!string.IsNullOrEmpty(Password))
                StoredPassword = RijndaelCryptography.Encrypt(Password);

            base.OnSaving();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(IsSSLEnabled))
            {
                // Any toggle overwrites a custom port: true gives 465 and false gives 25. Example:
                // a server set to 587 becomes 25 when SSL is switched off.
                SMTPPort = object.Equals(newValue, true) ? 465 : 25;
            }
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Records saved without a password leave Password null.
            if (StoredPassword != null)
                Password = RijndaelCryptography.Decrypt(StoredPassword);
        }
    }
}
