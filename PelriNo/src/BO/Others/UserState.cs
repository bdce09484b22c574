/*
 * Records one application logon per row: the user, the client id, the host address and name, and
 * the logon, last-activity and logoff times. Values live in XPLiteObject's internal property store
 * through GetPropertyValue and SetPropertyValue, so the class has no backing fields. Each
 * property's getter and setter use the same string name, and that name must stay equal to the
 * property name for the value to round-trip.
 */
using System;
using DevExpress.Xpo;
using PelriNo.Sys;

namespace PelriNo.BO.Others
{
    [NonAuditable]
    [NonKIVAuditable]
    public class UserState : XPLiteObject
    {
        public UserState(Session session) : base(session) { }

        /// <summary>
        /// Key(true) has XPO generate the integer key when the row is saved.
        /// </summary>
        [Key(true)]
        public int Id {
            get { return GetPropertyValue<int>("Id"); }
            set { SetPropertyValue("Id", value); }
        }

        public string ClientId {
            get { return GetPropertyValue<string>("ClientId"); }
            set { SetPropertyValue("ClientId", value); }
        }

        public string HostAddress {
            get { return GetPropertyValue<string>("HostAddress"); }
            set { SetPropertyValue("HostAddress", value); }
        }

        public string HostName {
            get { return GetPropertyValue<string>("HostName"); }
            set { SetPropertyValue("HostName", value); }
        }

        public string UserName {
            get { return GetPropertyValue<string>("UserName"); }
            set { SetPropertyValue("UserName", value); }
        }

        public DateTime LoggedOnTime {
            get { return GetPropertyValue<DateTime>("LoggedOnTime"); }
            set { SetPropertyValue("LoggedOnTime", value); }
        }

        /// <summary>
        /// Nullable, so a row can be saved with no logoff time recorded.
        /// </summary>
        public DateTime? LoggedOffTime {
            get { return GetPropertyValue<DateTime?>("LoggedOffTime"); }
            set { SetPropertyValue("LoggedOffTime", value); }
        }

        public DateTime LastActiveTime {
            get { return GetPropertyValue<DateTime>("LastActiveTime"); }
            set { SetPropertyValue("LastActiveTime", value); }
        }


        /// <summary>
        /// Tracks the app of logon time (WIN/WEB)
        /// </summary>
        [Size(20)]
        public string AppName
        {
            // Size(20) limits the stored column to 20 characters.
            get => GetPropertyValue<string>(nameof(AppName));
            set => SetPropertyValue(nameof(AppName), value);
        }
    }
}
