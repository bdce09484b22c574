/*
 * Persistent row in the ConsolidatedDatabaseSettings table that describes one database by a
 * user-facing name, its database name and a connection string. In views only the display name can
 * be edited: the database name is read-only and the connection string is hidden. The class-level
 * appearance rule hides the New, SaveAndNew, Cancel, view-variant and previous/next actions for
 * this type, and users identify records by DatabaseDisplayName.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;

namespace PelriNo.BO.Maint
{
    [Persistent("ConsolidatedDatabaseSettings")]
    [FriendlyKeyProperty(nameof(DatabaseDisplayName))]
    [Appearance("HideActions", AppearanceItemType = "Action", TargetItems = "New;SaveAndNew;Cancel;UserViewVariants;ResetViewSettings;PreviousObject;NextObject;", Visibility = ViewItemVisibility.Hide)]
    public class ConsolidatedDatabaseSetting : XPBaseObject
    {
        public ConsolidatedDatabaseSetting(Session session) : base(session) { }

        int fId;
        /// <summary>
        /// Key(true) has XPO generate the int key on save, so code creating a record does not
        /// assign it.
        /// </summary>
        [Key(true), Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        string fDatabaseDisplayName;
        /// <summary>
        /// The required and unique rules run when XAF validates the object; Size(20) sets the
        /// column width to 20 characters.
        /// </summary>
        [RuleRequiredField]
        [RuleUniqueValue]
        [Size(20)]
        [ModelDefault("AllowEdit", "True")]
        public string DatabaseDisplayName
        {
            get { return fDatabaseDisplayName; }
            set
            {
                SetPropertyValue<string>(nameof(DatabaseDisplayName), ref fDatabaseDisplayName, value);
            }
        }
        string fDatabaseName;
        /// <summary>
        /// Required but read-only in views, so the code that creates the record must fill it before
        /// validation passes.
        /// </summary>
        [RuleRequiredField]
        [Size(20)]
        [ModelDefault("AllowEdit", "False")]
        public string DatabaseName
        {
            get { return fDatabaseName; }
            set { SetPropertyValue<string>(nameof(DatabaseName), ref fDatabaseName, value); }
        }

        string fConnectionString;
        /// <summary>
        /// Holds up to 500 characters. It is required yet hidden from every view, so only code can
        /// supply it.
        /// </summary>
        [RuleRequiredField]
        [Size(500)]
        [ModelDefault("AllowEdit", "False")]
        [Browsable(false)]
        public string ConnectionString
        {
            get { return fConnectionString; }
            set { SetPropertyValue<string>(nameof(ConnectionString), ref fConnectionString, value); }
        }
    }
}
