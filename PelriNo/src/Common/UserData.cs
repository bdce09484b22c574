/*
 * Stores per-user string settings keyed by user id and data code. Both static helpers look up the
 * row for the current security user: GetSystemData reads a value and converts it to the requested
 * type, and SetUserData writes one. Neither helper commits the session, so changes become
 * permanent only when the caller commits.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using System.Linq;
using DevExpress.Data.Filtering;
using PelriNo.Sys;

namespace PelriNo.Common
{
    [NonAuditable]
    public class UserData : XPBaseObject
    {
        public UserData(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        string fUserId;
        public string UserId
        {
            get { return fUserId; }
            set { SetPropertyValue<string>("UserId", ref fUserId, value); }
        }
        string fUserDataCode;
        [Size(50)]
        public string UserDataCode
        {
            get { return fUserDataCode; }
            set { SetPropertyValue<string>("UserDataCode", ref fUserDataCode, value); }
        }
        string fUserDataValue;
        /// <summary>
        /// Size(-1) maps to an unlimited-length text column.
        /// </summary>
        [Size(-1)]
        public string UserDataValue
        {
            get { return fUserDataValue; }
            set { SetPropertyValue<string>("UserDataValue", ref fUserDataValue, value); }
        }

        /// <summary>
        /// A null or whitespace stored value yields defaultValue. Enum types are parsed by name,
        /// and other types go through Convert.ChangeType, so a stored "12" read as int returns 12.
        /// With no current user it returns default(T).
        /// </summary>
        public static T GetSystemData<T>(Session session, string dataCode, T defaultValue = default(T))
        {
            if (SecuritySystem.CurrentUserId == null) return default(T);
            
            string v = null;
            v = session.Query<UserData>().Where(o => o.UserDataCode == dataCode && o.UserId == SecuritySystem.CurrentUserId.ToString()).Select(o => o.UserDataValue).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(v))
            {
                if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), v);
                T ret = (T)Convert.ChangeType(v, typeof(T));
                return ret;
            }
            return defaultValue;
        }

        /// <summary>
        /// A null value changes nothing. Other values are stored through ToString. The row is
        /// created only when it is missing and createNewIfNotExists is true, otherwise an existing
        /// row is updated.
        /// </summary>
        public static void SetUserData(Session session, string dataCode, object value, bool createNewIfNotExists = true)
        {
            if (SecuritySystem.CurrentUserId == null) return;
            string strV = null;
            if (value != null)
            {
                if (value is string) strV = value as string;
                else strV = value.ToString();
            }

            if (strV != null)
            {
                UserData ud = session.Query<UserData>().Where(o => o.UserDataCode == dataCode && o.UserId == SecuritySystem.CurrentUserId.ToString()).FirstOrDefault();
                if (ud == null && createNewIfNotExists) ud = new UserData(session) { UserDataCode = dataCode, UserId = SecuritySystem.CurrentUserId.ToString() };
                if (ud != null) ud.UserDataValue = strV;
            }
        }
    }

}
