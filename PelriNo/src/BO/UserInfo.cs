using DevExpress.Xpo;

namespace PelriNo.BO
{
    /// <summary>
    /// A user as the documents show who created, changed or requested them: the columns read from
    /// the security user table by the documents' queries, in that order.
    /// </summary>
    [NonPersistent]
    public class UserInfo : PersistentBase {

        private string _UserName;
        private string _FullName;
        private string _Remarks;
        private byte[] _Signature;
        private string _Email;

        public UserInfo(Session session) : base(session) { }

        public string UserName {
            get => _UserName;
            set => SetPropertyValue(nameof(UserName), ref _UserName, value);
        }

        public string FullName {
            get => _FullName;
            set => SetPropertyValue(nameof(FullName), ref _FullName, value);
        }

        public string Remarks {
            get => _Remarks;
            set => SetPropertyValue(nameof(Remarks), ref _Remarks, value);
        }

        public byte[] Signature {
            get => _Signature;
            set => SetPropertyValue(nameof(Signature), ref _Signature, value);
        }

        public string Email {
            get => _Email;
            set => SetPropertyValue(nameof(Email), ref _Email, value);
        }
    }
}
