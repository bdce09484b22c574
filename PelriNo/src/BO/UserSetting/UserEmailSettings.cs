/*
 * Persistent per-user SMTP email settings, keyed by a generated Guid and tied to one SystemUserId,
 * which a unique rule enforces on save. The password is typed into the non-persistent DPassword.
 * OnSaving stores RijndaelCryptography.Encrypt of it in Password, and OnLoaded fills DPassword
 * back from Password through Decrypt. A record whose fields are all blank has its field rules
 * lifted and is deleted on save instead of being stored.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using SYSAVEL.ERP.Sys.Security;

namespace PelriNo.BO.UserSetting
{
    public class UserEmailSettings : XPBaseObject

    {
        public UserEmailSettings(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            // New records start with port 25 and SSL on, so IsSettingEmpty stays false for them
            // until the port is set to 0.
            SMTPPort = 25;
            IsSSLEnabled = true;
        }

        [Browsable(false)]
        public bool IsSettingEmpty
        {
            get
            {
                // True only when every user-entered text field is blank and the port is 0. The Not
                // IsSettingEmpty rules below skip validation in that case.
                return string.IsNullOrEmpty(Email)
                    && string.IsNullOrEmpty(SMTPServer)
                    && SMTPPort == 0
                    && string.IsNullOrEmpty(UserName)
                    && string.IsNullOrEmpty(DPassword);
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Key(true)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue<Guid>("Id", value); }
        }

        /// <summary>
        /// Only one settings row may exist for each SystemUserId.
        /// </summary>
        [RuleUniqueValue(DefaultContexts.Save, CustomMessageTemplate = "This user already has a email settings.")]
        [RuleRequiredField]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public Guid SystemUserId
        {
            get { return GetPropertyValue<Guid>("SystemUserId"); }
            set { SetPropertyValue<Guid>("SystemUserId", value); }
        }

        [RuleRequiredField(TargetCriteria ="Not IsSettingEmpty")]
        public string Email
        {
            get { return GetPropertyValue<string>("Email"); }
            set { SetPropertyValue<string>("Email", value); }
        }

        [RuleRequiredField(TargetCriteria = "Not IsSettingEmpty")]
        [XafDisplayName("SMTP Server")]
        public string SMTPServer
        {
            get { return GetPropertyValue<string>("SMTPServer"); }
            set { SetPropertyValue<string>("SMTPServer", value); }
        }

        [XafDisplayName("SMTP Port")]
        [RuleRequiredField]
        public Int32 SMTPPort
        {
            get { return GetPropertyValue<Int32>("SMTPPort"); }
            set { SetPropertyValue<Int32>("SMTPPort", value); }
        }

        [RuleRequiredField(TargetCriteria = "Not IsSettingEmpty")]
        public string UserName
        {
            get { return GetPropertyValue<string>("UserName"); }
            set { SetPropertyValue<string>("UserName", value); }
        }

        /// <summary>
        /// Holds the encrypted value written by OnSaving. It is hidden so that users edit only
        /// DPassword.
        /// </summary>
        [Browsable(false)]
        [ModelDefault("IsPassword", "true")]
        [XafDisplayName("Encrypted")]
        public string Password
        {
            get { return GetPropertyValue<string>("Password"); }
            set { SetPropertyValue<string>("Password", value); }
        }

        /// <summary>
        /// Non-persistent, so it lives only in memory: it is filled in OnLoaded and encrypted into
        /// Password on save.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false), VisibleInLookupListView(false)]
        [ModelDefault("IsPassword", "true")]
        [RuleRequiredField(TargetCriteria = "Not IsSettingEmpty")]
        [XafDisplayName("Password")]
        public string DPassword
        {
            get { return GetPropertyValue<string>("DPassword"); }
            set { SetPropertyValue<string>("DPassword", value); }
        }

        [XafDisplayName("This server requires an encrypted connection (SSL)")]
        [RuleRequiredField]
        public Boolean IsSSLEnabled
        {
            get { return GetPropertyValue<Boolean>("IsSSLEnabled"); }
            set { SetPropertyValue<Boolean>("IsSSLEnabled", value); }
        }

        /// <summary>
        /// Unlimited size and delayed, so the text is fetched only when the property is first read.
        /// It is read-only in the UI.
        /// </summary>
        [Size(-1), Browsable(false), DevExpress.Xpo.DelayedAttribute(true), ModelDefault("AllowEdit", "false")]
        public string BodyTemplate
        {
            get { return GetPropertyValue<string>("BodyTemplate"); }
            set { SetPropertyValue<string>("BodyTemplate", value); }
        }

        protected override void OnSaving()
        {
            // An empty DPassword leaves the stored Password unchanged, so clearing the field does
            // not erase the saved value.
            if (!string.IsNullOrEmpty(DPassword))
                Password = RijndaelCryptography.Encrypt(DPassword);
            // All-blank settings are deleted within the same save instead of being persisted.
            if (IsSettingEmpty)
                Session.Delete(this);
            base.OnSaving();
        }


        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Decrypt runs only when a stored value exists; otherwise DPassword stays as it was.
            if (Password != null)
                DPassword = RijndaelCryptography.Decrypt(Password);
        }
    }
}
