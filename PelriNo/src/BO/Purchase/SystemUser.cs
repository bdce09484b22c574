/*
 * A user's id, user name, full name and signature bytes, held in an XPO object marked
 * NonPersistent, so it is never stored in its own table. Only UserName and FullName show in lookup
 * lists.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;

namespace PelriNo.BO.Purchase {

    [NonPersistent]
    public class SystemUser : PersistentBase {

        private Guid _UserId;
        private string _FullName;
        private string _UserName;
        private byte[] _Signature;

        public SystemUser(Session session) : base(session) { }

        [VisibleInLookupListView(false)]
        [Size(100)]
        public Guid UserId {
            get => _UserId;
            set => SetPropertyValue(nameof(UserId), ref _UserId, value);
        }

        [VisibleInLookupListView(true)]
        [Size(100)]
        public string UserName {
            get => _UserName;
            set => SetPropertyValue(nameof(UserName), ref _UserName, value);
        }

        [VisibleInLookupListView(true)]
        [Size(100)]
        public string FullName {
            get => _FullName;
            set => SetPropertyValue(nameof(FullName), ref _FullName, value);
        }

        /// <summary>
        /// Raw bytes, assigned and returned as the same array reference.
        /// </summary>
        [VisibleInLookupListView(false)]
        public byte[] Signature {
            get => _Signature;
            set => SetPropertyValue(nameof(Signature), ref _Signature, value);
        }
    }

}
