/*
 * Records one database upgrade run per row: the machine, its domain and Windows user, IP address,
 * application user key, time, and the version moved from and to. The stored fields are read-only
 * in the UI, and the class-level appearance rule hides the new, delete, save and navigation
 * actions, so rows are viewed here rather than edited. Each new object gets a fresh Guid key on
 * construction. The display-only UserName turns the stored UserId into a login name with a direct
 * SQL lookup.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;

namespace PelriNo.BO.Others
{
    [XafDisplayName("Database Upgrade History"),
    Appearance("DBUpgradeHistory_HiddenActions", TargetItems = "New;Delete;Save;SaveAndClose;SaveAndNew;PreviousObject,NextObject,Cancel;Resave",
        AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide)]
    public class DBUpgradeHistory : XPBaseObject
    {
        public DBUpgradeHistory(Session session) : base(session) { }

        /// <summary>
        /// Runs only for newly created objects, not for ones loaded from the database, so loaded
        /// rows keep their stored key.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The key is not generated by the database, so it has to be assigned before saving, which
        /// AfterConstruction does.
        /// </summary>
        [Key]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue("Id", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public string ComputerName
        {
            get { return GetPropertyValue<string>("ComputerName"); }
            set { SetPropertyValue("ComputerName", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Domain Name")]
        public string ComputerUserDomainName
        {
            get { return GetPropertyValue<string>("ComputerUserDomainName"); }
            set { SetPropertyValue("ComputerUserDomainName", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public string ComputerUserName
        {
            get { return GetPropertyValue<string>("ComputerUserName"); }
            set { SetPropertyValue("ComputerUserName", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public string IPAddress
        {
            get { return GetPropertyValue<string>("IPAddress"); }
            set { SetPropertyValue("IPAddress", value); }
        }

        /// <summary>
        /// Stored as text rather than as a reference; UserName passes it as the Oid parameter when
        /// looking up the login name.
        /// </summary>
        [Browsable(false)]
        [ModelDefault("AllowEdit", "false")]
        public string UserId
        {
            get { return GetPropertyValue<string>("UserId"); }
            set { SetPropertyValue("UserId", value); }
        }

        /// <summary>
        /// Cache for UserName; it stays null until the getter first runs and is never saved.
        /// </summary>
        string _UserName;

        [NonPersistent]
        [XafDisplayName("DB User Name")]
        public string UserName
        {
            get
            {
                // The lookup runs only while the cache is null or empty. If a SecuritySystemUser
                // row with that Oid is named admin, admin is cached and shown. If no row matches,
                // ExecuteScalar gives null and the raw UserId is cached instead. An empty UserId
                // leaves the cache empty, so the query runs again on every read.
                if (String.IsNullOrEmpty(_UserName))
                {
                    string _Sql = "SELECT TOP 1 UserName FROM SecuritySystemUser WHERE Oid = @p0";
                    string _UserNameResult = Session.ExecuteScalar(_Sql, new QueryParameterCollection(new OperandValue(UserId)))?.ToString();
                    _UserName = _UserNameResult;
                    if (String.IsNullOrEmpty(_UserName))
                        _UserName = UserId;
                }
                return _UserName;
            }
        }

        /// <summary>
        /// G is the general date and long time format, so both the day and the time of day of the
        /// upgrade are shown.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        public DateTime UpgradeTime
        {
            get { return GetPropertyValue<DateTime>("UpgradeTime"); }
            set { SetPropertyValue("UpgradeTime", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public string FromVersion
        {
            get { return GetPropertyValue<string>("FromVersion"); }
            set { SetPropertyValue("FromVersion", value); }
        }

        [ModelDefault("AllowEdit", "false")]
        public string ToVersion
        {
            get { return GetPropertyValue<string>("ToVersion"); }
            set { SetPropertyValue("ToVersion", value); }
        }
    }
}
