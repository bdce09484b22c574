/*
 * A non-persistent row that pairs a GST account with an Assign flag. Each setter goes through
 * SetPropertyValue, so bound views are told of changes.
 */
using System.ComponentModel;
using DevExpress.Xpo;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// A GST account offered for assignment; Assign marks the ones the user takes.
    /// </summary>
    [NonPersistent]
    public class AssignGSTAccount : XPBaseObject
    {
        public AssignGSTAccount(Session session) : base(session) { }

        int fId;
        /// <summary>
        /// Id is the object's hidden key. It is not generated, so it stays 0 unless the code that
        /// creates the row sets it.
        /// </summary>
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        bool fAssign;
        public bool Assign
        {
            get { return fAssign; }
            set { SetPropertyValue<bool>(nameof(Assign), ref fAssign, value); }
        }

        GSTAccount fGSTAccount;
        public GSTAccount GSTAccount
        {
            get { return fGSTAccount; }
            set { SetPropertyValue<GSTAccount>(nameof(GSTAccount), ref fGSTAccount, value); }
        }
    }
}
