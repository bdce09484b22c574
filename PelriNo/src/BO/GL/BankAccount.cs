/*
 * Persistent XPO record of a bank account number and its registration number, keyed by a Guid that
 * XPO generates. The parameterless constructor binds the object to XPO's default session.
 */
namespace PelriNo.BO.GL
{
    using DevExpress.Xpo;
    using System;

    public class BankAccount : XPBaseObject
    {
        private String _BankAccountNo;
        private Guid _Id;
        private String _RegNo;

        public BankAccount()
        {

        }

        [DevExpress.Xpo.KeyAttribute(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        public String RegNo
        {
            get { return _RegNo; }
            set { SetPropertyValue("RegNo", ref _RegNo, value); }
        }

        public String BankAccountNo
        {
            get { return _BankAccountNo; }
            set { SetPropertyValue("BankAccountNo", ref _BankAccountNo, value); }
        }

    }
}
