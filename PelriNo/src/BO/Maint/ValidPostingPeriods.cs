/*
 * Persistent record that gives a user a valid posting date range, with an active flag. Rows with
 * IsFirstLevel set act as system rows. They show in bold blue, their User editor is disabled, the
 * required-field rules on user and dates do not apply, and OnDeleting refuses to delete them.
 * Inactive rows show in gray strikeout. User is not stored itself: its setter writes UserId and
 * UserName, and its getter reloads the user from SecuritySystemUser by UserId with raw SQL that
 * skips rows whose GCRecord is set.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Purchase;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.Maint
{
    [NavigationItem("Maintenance"), System.ComponentModel.DisplayName("Valid Posting Periods"), ImageName("Period"), DefaultPermissions("Read")]
    [Appearance("ValidPostingPeriod", TargetItems = "*", Criteria = "IsActive = false", FontColor = "Gray", FontStyle = System.Drawing.FontStyle.Strikeout)]
    [Appearance("GlobalValidPostingPeriod", TargetItems = "*", Criteria = "IsFirstLevel", FontColor = "Blue", FontStyle = System.Drawing.FontStyle.Bold)]

    public class ValidPostingPeriods : XPBaseObject, INotifyMessage
    {
        int fId;
        string fUserId;
        string fUserName;
        SystemUser fUser;
        DateTime fValidDateFrom;
        DateTime fValidDateTo;
        bool fIsFirstLevel;
        /// <summary>
        /// New rows start active.
        /// </summary>
        bool fIsActive = true;
        ICollection<SystemUser> _UsersLookup;

        [Key(autoGenerate: true), Browsable(false)]
        public int Id
        {
            get => fId;
            set => SetPropertyValue<int>(nameof(Id), ref fId, value);
        }

        /// <summary>
        /// Holds the selected user's Oid as text; it is written by the User setter.
        /// </summary>
        [Browsable(false), VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        public string UserId
        {
            get => fUserId;
            set => SetPropertyValue(nameof(UserId), ref fUserId, value);
        }

        /// <summary>
        /// Read-only in the UI; it is filled by the User setter.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        public string UserName
        {
            get => fUserName;
            set => SetPropertyValue(nameof(UserName), ref fUserName, value);
        }

        [NonPersistent]
        [DevExpress.Xpo.DisplayName("User")]
        [DataSourceProperty(nameof(UsersLookup))]
        [RuleRequiredField(TargetCriteria = "IsFirstLevel = false")]
        [Appearance("User", Enabled = false, Criteria = "IsFirstLevel")]
        public SystemUser User
        {
            // With a UserId present, every read runs a new query rather than reusing fUser. If no
            // live row matches, the result is null. With no UserId, it returns whatever fUser last
            // held.
            get
            {
                if (!string.IsNullOrEmpty(fUserId))
                {
                    fUser = Session.GetObjectsFromQuery<SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid And GCRecord Is Null",new string[] {"@Oid"},new object[] { fUserId }).FirstOrDefault();
                }
                return fUser;
            }
            set
            {
                // This branch writes fUserId and fUserName straight to the fields, so no change
                // notification is raised for them, and fUser stays as it was until the next read
                // re-queries by the new id.
                if (value != null)
                {
                    var sqlString = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord Is Null";
                    object oMyScalar = Session.ExecuteScalar(sqlString, new string[] { "@UserName" }, new object[] { value.UserName });
                    fUserId = oMyScalar.ToString();
                    fUserName = value.UserName;
                }
                else
                {
                    // Clearing goes through the UserId property, so that change does notify, while
                    // UserName is cleared silently.
                    UserId = string.Empty;
                    fUser = null;
                    fUserName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Supplies the User dropdown through DataSourceProperty. It lists every user whose
        /// GCRecord is null and is loaded once per object.
        /// </summary>
        ICollection<SystemUser> UsersLookup
        {
            get
            {
                if (_UsersLookup == null)
                {
                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>("Select Oid, UserName, FullName, Signature From SecuritySystemUser Where GCRecord is null");
                }
                return _UsersLookup;
            }
        }

        /// <summary>
        /// Required only on rows that are not IsFirstLevel.
        /// </summary>
        [RuleRequiredField(TargetCriteria = "IsFirstLevel = false")]
        public DateTime ValidDateFrom
        {
            get => fValidDateFrom;
            set => SetPropertyValue(nameof(ValidDateFrom), ref fValidDateFrom, value);
        }

        [RuleRequiredField(TargetCriteria = "IsFirstLevel = false")]
        public DateTime ValidDateTo
        {
            get => fValidDateTo;
            set => SetPropertyValue(nameof(ValidDateTo), ref fValidDateTo, value);
        }

        [Browsable(false)]
        public bool IsFirstLevel
        {
            get => fIsFirstLevel;
            set => SetPropertyValue<bool>(nameof(IsFirstLevel), ref fIsFirstLevel, value);
        }

        [XafDisplayName("Active")]
        public bool IsActive
        {
            get => fIsActive;
            set => SetPropertyValue(nameof(IsActive), ref fIsActive, value);
        }

        public ValidPostingPeriods(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // New rows default both ends of the range to AppData.WorkingDate. These are field
            // writes, so no change notifications are raised for them.
            fValidDateFrom = AppData.WorkingDate;
            fValidDateTo = AppData.WorkingDate;
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            // Throwing UserFriendlyException stops the delete and shows the message to the user.
            if (IsFirstLevel)
                throw new UserFriendlyException($"You are not allowed to delete system data");
        }

        /// <summary>
        /// Not stored; a bold red label for messages set on the object at run time.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontStyle = System.Drawing.FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }
    }
}
