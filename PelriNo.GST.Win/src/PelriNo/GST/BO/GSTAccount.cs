/*
 * A non-persistent row for one GST preset account type. It holds an existing GL account, or a
 * Create choice together with the AccountCode for a new account. Each setter goes through
 * SetPropertyValue, so editors bound to the row see every change.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// One GST preset account to set up: either an existing GL account is chosen, or Create asks
    /// for a new account with AccountCode.
    /// </summary>
    [NonPersistent]
    public class GSTAccount : XPBaseObject
    {
        public GSTAccount(Session session) : base(session) { }

        int fId;
        /// <summary>
        /// The hidden int key is not generated, so it stays 0 unless whoever builds the rows
        /// assigns it.
        /// </summary>
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        GSTPresetAccountType fPresetAccountType;
        public GSTPresetAccountType PresetAccountType
        {
            get { return fPresetAccountType; }
            set { SetPropertyValue<GSTPresetAccountType>(nameof(PresetAccountType), ref fPresetAccountType, value); }
        }

        string fAccountCode;
        public string AccountCode
        {
            get { return fAccountCode; }
            set { SetPropertyValue<string>(nameof(AccountCode), ref fAccountCode, value); }
        }

        /// <summary>
        /// Create is nullable, so besides yes and no it can be left unanswered as null. Code
        /// reading it has to handle all three values.
        /// </summary>
        bool? fCreate;
        public bool? Create
        {
            get { return fCreate; }
            set { SetPropertyValue<bool?>(nameof(Create), ref fCreate, value); }
        }

        GLAccount fGLAccount;
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>(nameof(GLAccount), ref fGLAccount, value); }
        }
    }
}
