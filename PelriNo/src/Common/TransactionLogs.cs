/*
 * Keeps one log row per transaction record. Each row pairs a transaction id with a table id and
 * tracks who created the record and when, and who last modified and last printed it and when. It
 * also keeps a running print count. The class only stores these values; filling them in is left to
 * callers.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace PelriNo.Common
{
    public class TransactionLogs : XPBaseObject
    {
        public TransactionLogs(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        /// <summary>
        /// Key(true) makes XPO auto-generate this key on insert.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        int fTransactionID;
        public int TransactionID
        {
            get { return fTransactionID; }
            set { SetPropertyValue<int>("TransactionID", ref fTransactionID, value); }
        }
        int fTableID;
        public int TableID
        {
            get { return fTableID; }
            set { SetPropertyValue<int>("TableID", ref fTableID, value); }
        }
        /// <summary>
        /// DateTime fields that are never set hold DateTime.MinValue rather than null.
        /// </summary>
        DateTime fFirstCreatedDate;
        public DateTime FirstCreatedDate
        {
            get { return fFirstCreatedDate; }
            set { SetPropertyValue<DateTime>("FirstCreatedDate", ref fFirstCreatedDate, value); }
        }

        int fFirstCreatedUserID;
        public int FirstCreatedUserID
        {
            get { return fFirstCreatedUserID; }
            set { SetPropertyValue<int>("FirstCreatedUserID", ref fFirstCreatedUserID, value); }
        }
        DateTime fLastModifiedDate;
        public DateTime LastModifiedDate
        {
            get { return fLastModifiedDate; }
            set { SetPropertyValue<DateTime>("LastModifiedDate", ref fLastModifiedDate, value); }
        }
        int fLastModifiedUserID;
        public int LastModifiedUserID
        {
            get { return fLastModifiedUserID; }
            set { SetPropertyValue<int>("LastModifiedUserID", ref fLastModifiedUserID, value); }
        }
        DateTime fLastPrintedDate;
        public DateTime LastPrintedDate
        {
            get { return fLastPrintedDate; }
            set { SetPropertyValue<DateTime>("LastPrintedDate", ref fLastPrintedDate, value); }
        }
        int fLastPrintedUserID;
        public int LastPrintedUserID
        {
            get { return fLastPrintedUserID; }
            set { SetPropertyValue<int>("LastPrintedUserID", ref fLastPrintedUserID, value); }
        }
        /// <summary>
        /// Stored as a 16-bit short, so the count can go no higher than 32767.
        /// </summary>
        short fPrintCount;
        public short PrintCount
        {
            get { return fPrintCount; }
            set { SetPropertyValue<short>("PrintCount", ref fPrintCount, value); }
        }
    }

}
