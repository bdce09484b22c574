/*
 * Records which layout id is the default for a given form name and user id, as plain stored
 * values.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace PelriNo.Common
{
    public class UserDefaultLayouts : XPBaseObject
    {
        public UserDefaultLayouts(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        /// <summary>
        /// Key(true) auto-generates the row id on insert.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        string fFormName;
        public string FormName
        {
            get { return fFormName; }
            set { SetPropertyValue<string>("FormName", ref fFormName, value); }
        }
        string fUserId;
        public string UserId
        {
            get { return fUserId; }
            set { SetPropertyValue<string>("UserId", ref fUserId, value); }
        }
        int fLayoutId;
        public int LayoutId
        {
            get { return fLayoutId; }
            set { SetPropertyValue<int>("LayoutId", ref fLayoutId, value); }
        }
    }

}
