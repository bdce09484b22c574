/*
 * Persistent row that links a TransactionCodes record, stored in column TransactionCodeId, to a
 * TableType value, stored in column TableId. It also keeps the id of the user who last saved it as
 * a string. LastSavedUser loads that user's details on first read with a direct SQL query against
 * Securitysystemuser and caches the result on the object.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using PelriNo.Common;
using DevExpress.ExpressApp.DC;
using System.Linq;
using DevExpress.Persistent.Base;
namespace PelriNo.BO.Maint
{
    public class TransactionCodeDetails : XPBaseObject
    {
        int fId;
        [Key(AutoGenerate = true)]
        [Browsable(false)]


        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        TransactionCodes fTransactionCode;

        [Persistent("TransactionCodeId")]

        public TransactionCodes TransactionCode
        {
            get { return fTransactionCode; }
            set { SetPropertyValue<TransactionCodes>(nameof(TransactionCode), ref fTransactionCode, value); }
        }

        TableType fCodeType;
        [Persistent("TableId")]
        [XafDisplayName("Table")]
        public TableType CodeType
        {
            get { return fCodeType; }
            set { SetPropertyValue<TableType>(nameof(CodeType), ref fCodeType, value); }
        }

        /// <summary>
        /// Stored as text, but it must hold a GUID because LastSavedUser parses it with Guid.Parse.
        /// </summary>
        string fLastSavedUserId;


        [Browsable(false)]
        public string LastSavedUserId
        {
            get { return fLastSavedUserId; }
            set { SetPropertyValue<string>(nameof(LastSavedUserId), ref fLastSavedUserId, value); }
        }

        UserInfo _LastSavedUser;
        [NonPersistent, ImmediatePostData]

        public UserInfo LastSavedUser
        {
            // Queries only while nothing is cached and an id is present, so later reads reuse the
            // first result. Guid.Parse throws a FormatException if the stored text is not a GUID.
            // The result is null when no user row has that Oid.
            get
            {
                if (_LastSavedUser == null && fLastSavedUserId != null)
                    _LastSavedUser = Session.GetObjectsFromQuery<UserInfo>(string.Format(
                    "Select UserName, FullName, Remarks, Signature, Email from Securitysystemuser where Oid = '{0}'",
                    Guid.Parse(fLastSavedUserId))).FirstOrDefault();
                return _LastSavedUser;
            }
        }

        public TransactionCodeDetails(Session session) : base(session) { }


    }
}
