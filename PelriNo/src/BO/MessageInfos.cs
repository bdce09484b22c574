/*
 * Persists a message keyed by a database-generated integer and reaches the notifications that
 * point to it through an XPO association.
 */
using DevExpress.Xpo;

namespace PelriNo.BO
{
    /// <summary>
    /// A message that notifications to users refer to.
    /// </summary>
    public class MessageInfos : XPBaseObject
    {
        public MessageInfos(Session session)
          : base(session)
        {
        }

        private int fId;
        /// <summary>
        /// With AutoGenerate, Id stays 0 until the object is saved.
        /// </summary>
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        [Association(@"NotificationsReferencesMessageInfos")]
        public XPCollection<Notifications> Notifications
        {
            get { return GetCollection<Notifications>(nameof(Notifications)); }
        }
    }
}
